/*
 * Drives a step-by-step batter scene: the player drags ingredients onto a drop target, and each
 * completed pour or crack increments one shared counter, m_addCount. When that counter reaches 2,
 * 5, 8 and finally 11, FinishAddIngredient reveals the next group of props. After the flour, the
 * sieve is shaken three times, either by touch or by tilting the device, which Update reads
 * through Input.acceleration. The player then picks a mixing tool, and MixMananger is configured
 * to stir the bowl's food layers. Hover collisions of the tool on the bowl advance the mix and the
 * progress bar until the mix-finish event calls OnFinish, which moves to the next step once.
 */
using UnityEngine;
using System;
using DG.Tweening;

namespace DonutPage{
	/// <summary>
	/// Scene layer for adding and mixing the donut batter; all progress lives in the counters and
	/// flags below, so the order of ingredient groups is set by the thresholds in
	/// OnDragActionTrigger and FinishAddIngredient.
	/// </summary>
	public class MixFlourLayer: BaseLayer
	{
		public GameObject m_bowl;
		//add ingredient
		public GameObject m_Ingredients;
		public GameObject m_milk;
		public GameObject m_salt;
		public GameObject m_powder;
		public GameObject m_egg0;
		public GameObject m_egg1;
		public GameObject m_butter;
		public GameObject m_sugar;
		public GameObject m_vallina;
		public GameObject m_flour;
		public GameObject m_flourSpoon;
		public GameObject m_sieve;

		public GameObject m_mixToolElectric;
		public GameObject m_mixToolNormal;

		public GameObject m_mixToolElectricIcon;
		public GameObject m_mixToolNormalIcon;

		/// <summary>
		/// Set when a mixing tool is chosen in OnDragActionTrigger, to either m_mixToolElectric or
		/// m_mixToolNormal; OnFinish and OnSpriteDragToolEnd act on whichever one was assigned.
		/// </summary>
		public GameObject m_mixTool;
		public GameObject m_mixCollider;
		/// <summary>
		/// Material passed to every bowl AddFood call except sugar's, and handed to MixMananger as
		/// the mix material.
		/// </summary>
		public Material m_bowMat;
		/// <summary>
		/// Shown in Start, then reset and switched to Normal type when a mixing tool is picked;
		/// OnToolHoverCollision feeds it a manual percentage.
		/// </summary>
		public GameObject m_progress;

		int m_mixCount = 0;
		/// <summary>
		/// Shared count of finished ingredient additions: powder and salt bring it to 2, two eggs
		/// and butter to 5, vanilla, sugar and milk to 8, and three flour spoonfuls to 11.
		/// </summary>
		int m_addCount = 0;
		/// <summary>
		/// Number of completed sieve shakes; three of them end the sieve stage.
		/// </summary>
		int m_sieveCount = 0;

		/// <summary>
		/// Last accelerometer reading that counted as a movement; each new sample is compared
		/// against it, not against the first reading.
		/// </summary>
		Vector3 m_startAcc=new Vector3();

		/// <summary>
		/// Turned on only while the sieve waits for a shake, and off during each shake animation,
		/// so Update ignores the accelerometer at all other times.
		/// </summary>
		bool m_accEnable = false;
		/// <summary>
		/// Counts x-axis jumps larger than 0.3; every 40th jump triggers one sieve shake.
		/// </summary>
		int m_accCount = 0;
		/// <summary>
		/// Update samples the accelerometer only while this is 0.
		/// </summary>
		int m_accStep = 0;
		/// <summary>
		/// Guards OnFinish so that a repeated mix-finish event advances the scene only once.
		/// </summary>
		bool  finished = false;

		/// <summary>
		/// Compared as an int with BaseObject.tag on each dragged object; eFloorSpoon is pinned to
		/// 2, so the later members run from 3 (ePowder) to 10 (eSprinkle).
		/// </summary>
		enum IngredientTag
		{
			eMixToolNormal =0,
			eMixTollElectric ,
			eFloorSpoon=2,
			ePowder,
			eSalt,
			eButter,
			eEgg,
			eVallina,
			eSugar,
			eMilk,
			eSprinkle,
		}

		protected override void Start()
		{
			base.Start ();
			// The loop below wires drop, drag-begin and drag-end handlers on every child of
			// m_Ingredients that has the matching component; the mixing tool icons are wired later
			// in ShowMixTool.
			ModuleManager.Instance.EnterModule ("food1.0_core_glitterdonuts", false);
			//init drag
			foreach (Transform child in m_Ingredients.transform) {
				if (child.GetComponent<CollisionSpriteTool>()) {
					child.GetComponent<CollisionSpriteTool> ().DragActionTriggerEvent = OnDragActionTrigger;
				}
				if (child.GetComponent<SpriteDrag>()) {
					child.GetComponent<SpriteDrag> ().OnBeginDragAction += OnDragBegin;
					child.GetComponent<SpriteDrag> ().OnEndDragAction += OnDragEnd;
				}
			}

			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_tool_slide, 0.3f, 1.0f);
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_donut, 0.5f, 1.0f);
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_make_food_giltter, 3.0f, 1.0f);
			m_progress.SetActive (true);
		}
		/// <summary>
		/// Polls the accelerometer every frame to let a device shake stand in for tapping the
		/// sieve.
		/// </summary>
		protected void Update(){
			if (!m_accEnable) {
				return;
			}
			Vector3 acc = Input.acceleration;
			if(m_accStep ==0){
				// Example: readings of x = 0.1 and then 0.5 differ by 0.4, which counts one jump
				// and makes 0.5 the new reference, so only back-and-forth motion keeps the count
				// rising.
				if( Mathf.Abs(acc.x - m_startAcc.x) > 0.3f ) {
					m_startAcc = acc;
					m_accCount++;
					// The counter is reset on each 40th jump, so every further 40 jumps give one
					// more shake, and SieveFlour itself disables sampling until its shake
					// finishes.
					if (m_accCount % 40 == 0) {
						m_accCount = 0;
						SieveFlour ();
					}
				}
			}

		}
		/// <summary>
		/// Makes sure the looping mix sound does not keep playing after the layer ends.
		/// </summary>
		protected override void OnEnd ()
		{
			AudioManager.Instance.StopMusicByPath (SoundConifgs.Sound_liquid_mix);
		}

		/// <summary>
		/// Runs when a dragged ingredient or tool icon is dropped on a collision target; it picks
		/// the behavior from the object's BaseObject tag, installs pour or crack callbacks, and
		/// starts the animation.
		/// </summary>
		void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
		{
			var go=dragSprite.gameObject;
			var tag = go.GetComponent<BaseObject> ().tag;
			Debug.Log ("==========tag==" +tag);
			// Only one pour or crack may run at a time, so a second drop is rejected; the object
			// is returned and its drag is re-enabled 0.1s after the return animation ends.
			if (PourIngredient.isPouring || CrackEgg.isCracking) {
				//drop ingredient back
				dragSprite.BackPosition (true);
				var seq = DOTween.Sequence ();
				seq.AppendInterval (dragSprite.backDuring+0.1f);
				seq.AppendCallback (() => 
					{
						dragSprite.enabled = true;
					}
				);
				return;
			}
				

			// Moves the object and any Container contents to the Make sorting layer so it draws
			// over the scene during the pour, while its particles go to MakeFront.
			go.GetComponent<SpriteRenderer>().sortingLayerName = "Make";
			Container container = go.GetComponent<Container> ();
			if(container!=null)
			{
				container.SetSortLayer("Make");
			}
			// Powder and salt form the first group; whichever finishes second brings m_addCount to
			// 2 and reveals the eggs and butter.
			if (tag == (int)IngredientTag.ePowder) {
				var particle = GameObject.Instantiate (Resources.Load ("soltevan/Prefab/PourFlour") as GameObject);
				particle.transform.SetParent (go.transform.parent,false);
				particle.GetComponent<Particle2DSystem> ().sortingLayerName = "MakeFront";
				var ingredient = go.GetComponent<PourIngredient> ();
				//set callback
				ingredient.onPouring = () => {
					particle.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
					particle.GetComponent<Particle2DSystem>().Play();
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pour_flour);
					m_bowl.GetComponent<Container>().AddFood("soltevan/Ingredient/inbowl/bowl-powder.png",m_bowMat,true,3);
				};
				ingredient.onPourFinish = () => {
					particle.GetComponent<Particle2DSystem>().Stop(false);
					m_addCount++;
					if (m_addCount == 2) {
						FinishAddIngredient (0);
					} 
				};
				ingredient.DoPourIngredient ();

			} else if (tag == (int)IngredientTag.eSalt) {
				var ingredient = go.GetComponent<PourIngredient> ();
				//set callback
				var particle = GameObject.Instantiate (Resources.Load ("soltevan/Prefab/PourSugar") as GameObject);
				particle.transform.SetParent (go.transform,false);
				particle.GetComponent<Particle2DSystem> ().sortingLayerName = "MakeFront";
				// This particle is parented to the shaker itself, so its local rotation is set
				// opposite to the ingredient's rotateAngle.
				particle.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, -ingredient.rotateAngle));

				ingredient.onPouring = () => {
					
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_salt_shaker);
					m_bowl.GetComponent<Container>().AddFood("soltevan/Ingredient/inbowl/bowl-salt.png",m_bowMat,true,3);
					particle.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
					particle.GetComponent<Particle2DSystem>().Play();
				};
				ingredient.onPourFinish = () => {
					particle.GetComponent<Particle2DSystem>().Stop(false);
					m_addCount++;
					if (m_addCount == 2) {
						FinishAddIngredient (0);
					} 
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great);
				};
				ingredient.DoPourIngredient ();

			} else if (tag == (int)IngredientTag.eEgg) {
				
				// Each egg swaps to the egg sprite before cracking; its bowl layer is offset
				// horizontally by its own targetOffset.x, so two eggs land in different spots.
				go.GetComponent<DynamicAsset>().url="soltevan/Ingredient/egg.png";
				var egg = go.GetComponent<CrackEgg> ();
				egg.onCracking = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_egg_break);
				};
				egg.onCrackFinish = () => {
					m_bowl.GetComponent<Container>().AddFood("soltevan/Ingredient/inbowl/egg1.png",m_bowMat, false,1,new Vector2 (go.GetComponent<CrackEgg> ().targetOffset.x, 0));
					m_addCount++;
					// The egg and butter callbacks all test for 5 (2 earlier plus two eggs and
					// butter), so whichever of the three finishes last opens the next group; only
					// an egg doing so plays the good-job voice.
					if (m_addCount == 5) {
						FinishAddIngredient (1);
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob());
					} else {
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_smells_good);
					}
				};
				egg.DoCrackEgg ();

			} else if (tag == (int)IngredientTag.eButter) {
				var ingredient = go.GetComponent<PourIngredient> ();
				ingredient.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_spoon_icecream);
					m_bowl.GetComponent<Container>().AddFood("soltevan/Ingredient/inbowl/butter0.png",m_bowMat, true,3);
					// Empties the butter's own Container over 2.5 seconds while the butter layer
					// is added to the bowl.
					container.PourFood(true,2.5f);
				};
				ingredient.onPourFinish = () => {
					m_addCount++;
					if (m_addCount == 5) {
						FinishAddIngredient (1);
					} 
				};
				ingredient.DoPourIngredient ();
			} else if (tag == (int)IngredientTag.eVallina) {
				var ingredient = go.GetComponent<PourIngredient> ();
				var particle = GameObject.Instantiate (Resources.Load ("soltevan/Prefab/CornDrop") as GameObject);
				particle.transform.SetParent (m_vallina.transform.parent,false);
				particle.GetComponent<Particle2DSystem> ().sortingLayerName = "MakeFront";
				// The vanilla bottle's lid, if it has a child named Lid, is moved to world
				// position (0, 10) over 0.6s before pouring, and the drop particle follows
				// m_vallina's trigger point.
				var lid = go.transform.Find ("Lid");
				if (lid) {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bottle_open);
					lid.DOMove(new Vector3(0, 10f), 0.6f);
				} 
				ingredient.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_water_drop);
					particle.transform.position = m_vallina.GetComponent<PourIngredient>().triggle.transform.position;
					particle.GetComponent<Particle2DSystem>().Play();
				};
				ingredient.onPourFinish = () => {
					particle.GetComponent<Particle2DSystem>().Stop(false);
					m_addCount++;
					// Vanilla, sugar and milk share the 8 threshold (5 plus three), so the flour
					// group appears after the last of them.
					if (m_addCount == 8) {
						FinishAddIngredient (2);
					} 
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great);
				};
				ingredient.DoPourIngredient ();

			} else if (tag == (int)IngredientTag.eSugar) {
				var particle = GameObject.Instantiate (Resources.Load ("soltevan/Prefab/PourFlour") as GameObject);
				particle.transform.SetParent (go.transform.parent,false);
				particle.GetComponent<Particle2DSystem> ().sortingLayerName = "MakeFront";
				var ingredient = go.GetComponent<PourIngredient> ();
				//set callback
				ingredient.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pour_flour);
					particle.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
					particle.GetComponent<Particle2DSystem>().Play();
					// The sugar bag switches to another sprite as it pours, and its bowl layer is
					// added without the bowl material.
					m_sugar.GetComponent<DynamicAsset>().url="soltevan/Ingredient/sugar1_0.png";
					m_bowl.GetComponent<Container> ().AddFood ("soltevan/Ingredient/inbowl/pan_sugar.png",null,true,1);
				};
				ingredient.onPourFinish = () => {
					particle.GetComponent<Particle2DSystem>().Stop(false);
					m_addCount++;
					if (m_addCount == 8) {
						FinishAddIngredient (2);
					} 
				};
				ingredient.DoPourIngredient ();
			} else if (tag == (int)IngredientTag.eMilk) {
				var particle = GameObject.Instantiate (Resources.Load ("soltevan/Prefab/PourMilk") as GameObject);
				particle.transform.SetParent (go.transform.parent,false);
				particle.GetComponent<Particle2DSystem> ().sortingLayerName = "MakeFront";
				var ingredient = go.GetComponent<PourIngredient> ();
				//set callback
				ingredient.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_juice);
					m_bowl.GetComponent<Container>().AddFood("soltevan/Ingredient/inbowl/bowl-milk.png",m_bowMat,true,3);
					particle.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
					particle.GetComponent<Particle2DSystem>().Play();
				};
				ingredient.onPourFinish = () => {
					particle.GetComponent<Particle2DSystem>().Stop(false);
					m_addCount++;
					if (m_addCount == 8) {
						FinishAddIngredient (2);
					} 
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good);
				};
				//load
				ResManager.Instance.LoadAsset (new ResManager.Asset ("soltevan/Ingredient/milk1.png", ResManager.AssetType.Sprite), (ResManager.Asset asset) => 
					{
						// The milk pour starts only after the second milk sprite has loaded, so
						// the callbacks above are set before any pouring begins.
						go.GetComponent<DynamicAsset>().url="soltevan/Ingredient/milk1.png";
						ingredient.DoPourIngredient();
					}
				);

			} else if (tag == (int)IngredientTag.eFloorSpoon) {
				var particle = GameObject.Instantiate (Resources.Load ("soltevan/Prefab/PourFlour") as GameObject);
				particle.transform.SetParent (go.transform.parent,false);
				particle.GetComponent<Particle2DSystem> ().sortingLayerName = "MakeFront";
				var ingredient = go.GetComponent<PourIngredient> ();
				// m_addCount is exactly 8 when the flour stage starts, so m_addCount minus 8 gives
				// the spoonful index 0, 1 or 2.
				int preStep = 8;
				//set callback
				ingredient.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pour_flour);
					particle.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
					particle.GetComponent<Particle2DSystem>().Play();
					m_flourSpoon.GetComponent<Container>().PourFood(true,2.5f);
					int[] flourFrames = {
						4,2,1
					};
					// On the first spoonful only, a base flour layer is added to the sieve before
					// the frame for that spoonful.
					if (m_addCount == preStep) {
						m_sieve.GetComponent<Container> ().AddFood ("soltevan/Ingredient/inbowl/sieve_flour5.png",null,true,1);
					}
					Debug.Log ("==============================m_addCount==="+m_addCount);
					// Spoonful index 0, 1, 2 maps to sieve_flour4, 2 and 1; for example, with
					// m_addCount at 9 the index is 1 and sieve_flour2 is added.
					m_sieve.GetComponent<Container> ().AddFood ("soltevan/Ingredient/inbowl/sieve_flour"+flourFrames [m_addCount - preStep]+".png",null,true,1);

				};
				ingredient.onPourFinish = () => {
					particle.GetComponent<Particle2DSystem>().Stop(false);
					m_addCount++;

					// After the third spoonful (count 11) the flour bag and spoon fade out and the
					// shake stage begins; before that, the spoon returns and is refilled once its
					// return animation ends.
					if (m_addCount >= preStep + 3) {
						m_flour.GetComponent<UIEffect>().disAppear(true);
						go.GetComponent<UIEffect>().disAppear(true);
						FinishAddIngredient (3);
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_sieve_flour);
					}else{
						go.GetComponent<SpriteDrag>().BackPosition(true);
						var seq = DOTween.Sequence ();
						seq.AppendInterval (go.GetComponent<SpriteDrag>().backDuring);
						seq.AppendCallback (() =>{
							
							go.GetComponent<Container>().AddFood ("soltevan/Ingredient/flour_spoon1.png",null,false,3);

						});
					}
				};
					
				ingredient.DoPourIngredient ();

			}else if (tag == (int)IngredientTag.eMixTollElectric) {
				m_mixToolNormalIcon.GetComponent<UIEffect> ().disAppear (true);

				m_mixToolElectric.SetActive (true);
				m_mixTool = m_mixToolElectric;
				// The electric tool appears at the bowl position plus (1, 3) and the normal one at
				// plus (1, 1); the icon is restarted and hidden, and the chosen tool replaces it.
				m_mixTool.transform.position = m_bowl.transform.position + new Vector3 (1, 3);
				go.GetComponent<UIEffect>().Restart();
				go.SetActive(false);

			} else if (tag == (int)IngredientTag.eMixToolNormal) {
				m_mixToolElectricIcon.GetComponent<UIEffect> ().disAppear (true);
				m_mixToolNormal.SetActive (true);
				m_mixTool = m_mixToolNormal;
				m_mixTool.transform.position = m_bowl.transform.position + new Vector3 (1, 1);
				go.GetComponent<UIEffect>().Restart();
				go.SetActive(false);
			}
			// Shared setup for both tools: MixMananger is reset and set to 5 mixes at speed 200
			// over the bowl's food root, so a full mix needs 1000 counted steps.
			if (tag == (int)IngredientTag.eMixToolNormal || tag == (int)IngredientTag.eMixTollElectric) {
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_great_choice);

				m_mixTool.GetComponent<SpriteDrag>().enabled=true;
				MixMananger.Instance.Reset ();
				MixMananger.Instance.m_mixStartIndex = 0;
				MixMananger.Instance.m_mixNumbs = 5;
				MixMananger.Instance.m_mixSpeed = 200;
				MixMananger.Instance.m_mixRotateSpeed = 0;
				MixMananger.Instance.m_mixPath = "soltevan/donut/batter/stir";
				MixMananger.Instance.m_mixture = m_bowl.GetComponent<Container> ().foodRoot;
				MixMananger.Instance.m_material = m_bowMat;
				MixMananger.Instance.onMixFinishEvent = () => {
					Debug.Log("========mix finished =======");
					OnFinish();
				};
				// The per-step callback is set to an empty handler.
				MixMananger.Instance.onMixCallbackEvent = (step) => {
					
				};
				// Switching the progress bar to Normal and resetting it lets OnToolHoverCollision
				// drive it from zero.
				m_progress.GetComponent<Progress> ().Reset ();
				m_progress.GetComponent<Progress> ().m_type = Progress.ProgressType.Normal;
				m_progress.GetComponent<UIEffect> ().show();
			}

		}
		/// <summary>
		/// Lifts the dragged object to the Tool sorting layer; for the two mixing tool icons it
		/// also asks RewardManager first, if one is present on this layer's object.
		/// </summary>
		public void OnDragBegin(SpriteDrag go)
		{
			var spriteSort = go.GetComponent<SortLayerManager>();
			spriteSort.SetSortLayer("Tool");

			int tag =  go.GetComponent<BaseObject> ().tag;
			if (tag == (int)IngredientTag.eSugar) {
				return;
			}
			if (tag == (int)IngredientTag.eMixToolNormal || tag == (int)IngredientTag.eMixTollElectric) {
				var reward = gameObject.GetComponent<RewardManager> ();
				if (reward != null) {
					var result = reward.Requeset (go.gameObject,go.gameObject.GetComponent<BaseObject> ().tag);
					Debug.Log ("======request==="+result);
					// A true result from Requeset sends the icon straight back, so that drag does
					// not continue as a normal pick.
					if (result) {
						go.GetComponent<SpriteDrag> ().BackPosition (true);
						return;
					}
				}
			}
		}
		/// <summary>
		/// Restores the Default sorting layer only after the return animation has had time to
		/// finish, because the interval is prepended before the callback.
		/// </summary>
		public void OnDragEnd(SpriteDrag go)
		{
			var spriteSortDone = go.GetComponent<SortLayerManager>();
			var seq = DOTween.Sequence ();
			seq.AppendCallback (() =>{
				spriteSortDone.SetSortLayer("Default");
			}
			);
			seq.PrependInterval (go.backDuring);

			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
		}
		/// <summary>
		/// Called for each hover collision of a mixing tool on the mix collider; each call advances
		/// MixMananger by one DoMix.
		/// </summary>
		public void OnToolHoverCollision(Collider2D col,SpriteDrag drag)
		{
			AudioManager.Instance.PlayMusic (SoundConifgs.Sound_liquid_mix);
			MixMananger.Instance.DoMix (true);
			float totalStep = MixMananger.Instance.m_mixNumbs * MixMananger.Instance.m_mixSpeed;
			// Progress equals 100 times mixCurrentCount divided by m_mixNumbs times m_mixSpeed;
			// for example, 250 of 1000 steps gives 25%.
			m_progress.GetComponent<Progress>().UpdateManualPercent (100f * MixMananger.Instance.mixCurrentCount / totalStep);
				
		}
		public void OnToolHoverOutCollision(Collider2D col,SpriteDrag drag)
		{
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
		}
		/// <summary>
		/// Stops the electric mixer's stick animation and the mix sound when a mixing tool is
		/// released.
		/// </summary>
		public void OnSpriteDragToolEnd(SpriteDrag drag)
		{
			Debug.Log("========OnSpriteDragToolEnd =======");
			var go=drag.gameObject;
			var tag = go.GetComponent<BaseObject> ().tag;
			if (tag == (int)IngredientTag.eMixTollElectric) { //mix tool stop
				m_mixTool.GetComponent<Agitator> ().StopStickAnimation ();
			}
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
		}

		/// <summary>
		/// Touch path into the same shake that Update triggers by tilting.
		/// </summary>
		public void OnSieveClick()
		{
			SieveFlour ();
		}

		/// <summary>
		/// Plays one sieve shake: input is locked, flour drops into the bowl, and after the
		/// 2-second shake either input is reopened or the stage ends.
		/// </summary>
		void SieveFlour()
		{
			GuideManager.Instance.RemoveAllGuides();
			m_sieve.GetComponent<SpriteTouch>().enabled=false;
			// Both touch and accelerometer input are disabled for the length of the shake, so a
			// shake cannot start again while one is playing.
			m_accEnable = false;
			AudioManager.Instance.PlayMusic (SoundConifgs.Sound_shake);
			m_sieve.GetComponent<SpriteTouch>().enabled=false;
			m_sieve.GetComponent<Container> ().PourFoodLastLayer(1.6f);
			int[] flourFrames = {
				4,2,1
			};
			// The bowl frame index runs opposite to the sieve's: m_sieveCount 0, 1, 2 reads
			// flourFrames[2], [1], [0], which gives frames 1, 2 and then 4.
			m_bowl.GetComponent<Container> ().AddFood ("soltevan/Ingredient/inbowl/sieve_flour"+flourFrames [2-m_sieveCount]+".png",null,true,1);
			m_sieve.GetComponent<FlourFall> ().ShowAnimation ();
			var seq = DOTween.Sequence ();
			// The shake lasts 2 seconds with strength 0.5 and vibrato 5; the callback that counts
			// it runs only after the shake ends.
			seq.Append (m_sieve.transform.DOShakePosition (2f, 0.5f, 5, 0, false, true));
			seq.AppendCallback (() => {
				m_sieveCount++;
				m_sieve.GetComponent<FlourFall> ().StopAnimation ();
				AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_shake);
				// After the third shake the sieve fades and the mixing tools are shown; before
				// that, the guide, touch and accelerometer are turned back on for the next shake.
				if (m_sieveCount >= 3) {
					AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_good_job);
					m_sieve.GetComponent<UIEffect>().disAppear(true);
					FinishAddIngredient (4);

				} else {
					GuideManager.Instance.ShowGuideDisplay("shake",m_sieve.transform.position+new Vector3(0,1));
					m_sieve.GetComponent<SpriteTouch>().enabled=true;
					m_accEnable = true;
				}
			});
		}

		/// <summary>
		/// Reveals the next stage for step 0 to 4, as called when the thresholds in
		/// OnDragActionTrigger and SieveFlour are reached; any other value does nothing.
		/// </summary>
		void FinishAddIngredient (int step)
		{
			if (step == 0) {//last eggs
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_tool_slide);
				m_egg0.SetActive (true);
				m_egg1.SetActive (true);
				m_butter.SetActive (true);
			} else if (step == 1) {//last butter
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_tool_slide);
				m_vallina.SetActive (true);
				m_milk.SetActive (true);
				m_sugar.SetActive (true);
			} else if (step == 2) {//last vallina
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_tool_slide);
				m_flour.SetActive (true);
				m_flourSpoon.SetActive (true);
				m_sieve.SetActive (true);
				// The sieve is shown with touch disabled so it cannot be shaken before the flour
				// has been spooned in; step 3 turns it on.
				m_sieve.GetComponent<SpriteTouch> ().enabled = false;
			} else if (step == 3) { //last flour
				GuideManager.Instance.ShowGuideDisplay("shake",m_sieve.transform.position+new Vector3(0,1));
				m_sieve.GetComponent<SpriteTouch>().enabled=true; 
				m_accEnable = true;

			} else if (step == 4) { //mixtool appear
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_tool_slide);
				ShowMixTool ();

			}
		
		}
		/// <summary>
		/// Shows both tool icons and wires their drop and drag handlers, then wires hover and
		/// drag-end handlers on both real tools; it is called from step 4, after the sieve stage.
		/// </summary>
		void ShowMixTool()
		{
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_try_automatic_mixer, 0.5f, 1.0f);
			m_mixCollider.SetActive (true);
			m_mixToolElectricIcon.SetActive (true);
			m_mixToolNormalIcon.SetActive (true);
			// Icon dragging stays off until each icon's show animation reports OnShowEnd, so an
			// icon cannot be picked mid-animation.
			m_mixToolNormalIcon.GetComponent<SpriteDrag>().enabled=false;
			m_mixToolElectricIcon.GetComponent<SpriteDrag>().enabled=false;
			m_mixToolNormalIcon.GetComponent<UIEffect> ().OnShowEnd += () => 
				{
					m_mixToolNormalIcon.GetComponent<SpriteDrag>().enabled=true;
				};
			m_mixToolElectricIcon.GetComponent<UIEffect> ().OnShowEnd += () => 
				{
					m_mixToolElectricIcon.GetComponent<SpriteDrag>().enabled=true;
				};
			m_mixToolElectricIcon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
			m_mixToolNormalIcon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
			m_mixToolElectricIcon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
			m_mixToolElectricIcon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
			m_mixToolNormalIcon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
			m_mixToolNormalIcon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;

			var el = m_mixToolElectric.GetComponent<CollisionSpriteTool>();
			el.m_onHoverCollisions+=OnToolHoverCollision;
			el.m_onHoverOutCollisions+=OnToolHoverOutCollision;
			m_mixToolElectric.GetComponent<SpriteDrag> ().OnEndDragAction += OnSpriteDragToolEnd;

			var nor = m_mixToolNormal.GetComponent<CollisionSpriteTool>();
			nor.m_onHoverCollisions+=OnToolHoverCollision;
			nor.m_onHoverOutCollisions+=OnToolHoverOutCollision;
			m_mixToolNormal.GetComponent<SpriteDrag> ().OnEndDragAction += OnSpriteDragToolEnd;

		}
		/// <summary>
		/// Ends the scene once: it schedules the next step after 3 seconds, stops the mix sound,
		/// locks the chosen tool, and fades out the tool and the progress bar.
		/// </summary>
		void OnFinish()
		{
			if (finished)
				return;
			finished = true;
			OnNextStep (3.0f);
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
			m_mixTool.GetComponent<SpriteDrag>().enabled=false;
			m_mixTool.GetComponent<UIEffect>().disAppear(true);
			m_progress.GetComponent<UIEffect>().disAppear(true);
		}
	}
}
