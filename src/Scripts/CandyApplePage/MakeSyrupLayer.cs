/*
 * Runs the syrup-making step as a chain of stages that advance through FinishAddIngredient. The
 * player first pours water into the pot, which reveals the sugar and corn. Once m_addCount reaches
 * exactly 3, the flavor scroll view opens. Pouring or tapping out the chosen flavor starts
 * stirring, and finishing the mix calls OnNextStep. Dropped ingredients reach OnDragActionTrigger,
 * which sets PourIngredient onPouring and onPourFinish callbacks before starting each pour. A
 * flavor with flag 0 is poured by tilting, read in Update while m_accEnable is set; other flavors
 * are poured by repeated touches in PourFlavor.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using GameDaiTool;

namespace CandyApplePage
{
	public class MakeSyrupLayer : BaseLayer
	{
		/// <summary>
		/// Numbered from 0 in order, so eSpoon is 2, eWater is 4 and eSugar is 5; handlers compare
		/// these against the dragged object's BaseObject.tag.
		/// </summary>
		enum IngredientTag
		{
			eMixToolNormal = 0,
			eMixTollElectric,     //搅拌器
			eSpoon,         //勺子
			eCorn,           //玉米
			eWater,         //水
			eSugar,        //白糖
		}

		public GameObject m_flavorScrollView;
		public GameObject m_stove;
		public GameObject m_pot;
		public GameObject m_water;
		public GameObject m_corn;
		public GameObject m_sugar;
		public GameObject m_sugarSpoon;
		public GameObject m_flavorBottle;
		public GameObject m_chocolateButton;
		public GameObject m_spoon;
		public GameObject m_progress;
		public Material m_bowMat;

		private GameObject m_curFlavorBottle;
		/// <summary>
		/// Counts finished additions. Water, sugar, corn and the second lemon squeeze each add one,
		/// and the handler that makes it exactly 3 opens the flavor stage; the sauce pour adds one
		/// more.
		/// </summary>
		private int m_addCount;
		private int m_flavorIndex;
		/// <summary>
		/// Counts clicks on the chocolate button; only the first two squeeze a lemon.
		/// </summary>
		private int m_lemonAddCount;
		private int m_flavorType; //0:sauce 1:cholate

		//acc
		private bool m_accEnable;
		private int m_accCount;
		private int m_accStep;
		private Vector3 m_startAcc = new Vector3();

		/// <summary>
		/// Set while a flavor is being poured, so a bottle dropped from the scroll view meanwhile
		/// is sent back. Only the sauce branch's finish clears it, so after chocolate touches it
		/// stays set.
		/// </summary>
		private bool m_isPour;

		/// <summary>
		/// Scroll item whose bottle the drag guide animates; integer Random.Range excludes the
		/// upper bound, so this is 0 or 1.
		/// </summary>
		private int m_guideBottleIndex;

		/// <summary>
		/// Number of chocolate touches so far; the fourth ends the flavor stage.
		/// </summary>
		private int m_touchCount;


		public MakeSyrupLayer()
		{
		}

		/// <summary>
		/// Wires the three pourable ingredients to the drop handler and the spoon to the hover
		/// handlers, then preloads the guide bottle texture so it is ready when the scroll view
		/// finishes showing.
		/// </summary>
		protected override void Start()
		{
			base.Start ();
			//========Water============
			m_water.GetComponent<CollisionSpriteTool> ().DragActionTriggerEvent = OnDragActionTrigger;
			m_water.GetComponent<SpriteDrag> ().OnEndDragAction += OnDragEnd;
			m_water.GetComponent<SpriteDrag> ().OnBeginDragAction += OnDragBegin;
			//========Corn============
			m_corn.GetComponent<CollisionSpriteTool> ().DragActionTriggerEvent = OnDragActionTrigger;
			m_corn.GetComponent<SpriteDrag> ().OnBeginDragAction += OnDragBegin;
			m_corn.GetComponent<SpriteDrag> ().OnEndDragAction += OnDragEnd;
			//========SugarSpoon============
			m_sugarSpoon.GetComponent<CollisionSpriteTool> ().DragActionTriggerEvent = OnDragActionTrigger;
			m_sugarSpoon.GetComponent<SpriteDrag> ().OnBeginDragAction += OnDragBegin;
			m_sugarSpoon.GetComponent<SpriteDrag> ().OnEndDragAction += OnDragEnd;

			//========Spoon============
			m_spoon.GetComponent<CollisionSpriteTool> ().m_onHoverCollisions = OnToolHoverCollision;
			m_spoon.GetComponent<CollisionSpriteTool> ().m_onHoverOutCollisions = OnToolHoverOutCollision;
			m_spoon.GetComponent<SpriteDrag> ().OnBeginDragAction += OnDragBegin;
			m_spoon.GetComponent<SpriteDrag> ().OnEndDragAction += OnDragEnd;

			m_guideBottleIndex = UnityEngine.Random.Range (0, 2);
			// This path must match the one built in onFinishShow, so the preloaded texture is the
			// one the guide later shows.
			string url = m_flavorScrollView.GetComponent<FlavorScrollViewController> ().m_pathPre + "bottle/color" + (m_guideBottleIndex + 1) + "-2";
			GuideManager.Instance.LoadTexute (url, SpriteLoader.ResourceType.StreamingAssets);
		}

		/// <summary>
		/// Polls the accelerometer only while a tilt-poured bottle is placed. Tilting left past
		/// -0.3 on x pours once, because m_accEnable is cleared before PourFlavor and later frames
		/// return early.
		/// </summary>
		protected void Update()
		{
			if (!m_accEnable)
				return;
			Vector3 acce = Input.acceleration;
			if (acce.x < 0 && acce.x < -0.3f)
			{
				m_accEnable = false;

				PourFlavor ();
			}
			else
			{

			}
		}

		/// <summary>
		/// Shows the flavor picker and subscribes its events with +=, so each call adds another set
		/// of handlers.
		/// </summary>
		private void ShowFlavorScrollView()
		{
			FlavorScrollViewController scrollVC = m_flavorScrollView.GetComponent<FlavorScrollViewController> ();
			m_flavorScrollView.SetActive (true);
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_bar_in);

			//========================event===========================
			scrollVC.m_onDragBegin += (GameObject go) => {
				m_accEnable = false;
				m_flavorBottle.transform.localEulerAngles = Vector3.zero;
			};
			// Tilt detection resumes only if a bottle is still placed at the target.
			scrollVC.m_onDragEnd += (GameObject go) => {
				if(m_flavorBottle.activeSelf)
					m_accEnable = true;
			};
			// Runs when a scroll bottle is dropped on the target. The dropped item is hidden and
			// its flavor is copied onto the shared m_flavorBottle, which is the object that
			// actually pours.
			scrollVC.onDragActionTriggerEvent += (GameObject go,Collider2D col) => {
				if(m_isPour)
				{
					go.GetComponent<UGUIDrag>().BackPosition();
					return;
				}
				go.SetActive (false);
				m_flavorBottle.SetActive(true);
				Bottle bottle = go.GetComponent<Bottle>();

				//trigger acc or touch
				if (bottle.flag == 0) {
					m_accEnable = true;
					m_accStep = 1;

					// show gesture of tilt
					GuideManager.Instance.ShowGuideDisplay("tilt",m_flavorBottle.transform.position +  new Vector3(-1f,1f),true);
				} else {
					// Show guide of touch 
					GuideManager.Instance.ShowGuideTouch(m_flavorBottle.transform.position);
				}

				m_flavorIndex = go.GetComponent<BaseObject> ().tag;
				GameDatas.Instance.m_sauceIndex = m_flavorIndex;
				GameDatas.Instance.m_flavorType = bottle.flag;
				// A previously chosen bottle is re-shown at the target and sent back to the list,
				// so only one flavor is held at a time.
				if (m_curFlavorBottle != null) {
					m_curFlavorBottle.SetActive (true);
					m_curFlavorBottle.transform.position = m_flavorBottle.transform.position;
					m_curFlavorBottle.GetComponent<UGUIDrag>().BackPosition();
				}
				// The new choice becomes m_curFlavorBottle and is hidden at the end of this
				// handler, leaving only m_flavorBottle visible.
				go.transform.position = m_flavorBottle.transform.position;
				m_curFlavorBottle = go;


				GuideManager.Instance.RemoveGuideMove(-1);
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.GreateChoice());
				m_flavorBottle.SetActive (true);
				m_flavorBottle.GetComponent<Bottle>().flag = bottle.flag;
				m_flavorType = bottle.flag;
				// Sauce uses the -2 bottle sprite plus a -1 sprite. Chocolate starts at _1, which
				// PourFlavor advances to _2, _3 and _4 on touches 1 to 3.
				if(bottle.flag == 0)
					m_flavorBottle.GetComponent<Bottle> ().UpdateFlavor (m_flavorIndex,"soltevan/candyapple/flavor/bottle/color" + (m_flavorIndex + 1) + "-2.png",
						("soltevan/candyapple/flavor/bottle/color" + (m_flavorIndex + 1) + "-1.png"));
				else
					m_flavorBottle.GetComponent<Bottle> ().UpdateFlavor (m_flavorIndex,"soltevan/candyapple/flavor/chocolate/" + (m_flavorIndex + 1) + "_1.png",
						(string.Empty));
				// The cap is put back at the cappos marker because an earlier sauce pour may have
				// moved it away.
				Transform cap = m_flavorBottle.transform.Find ("Cap");
				if (cap) {
					cap.transform.localPosition = m_flavorBottle.transform.Find ("cappos").localPosition;
				}
				m_curFlavorBottle.SetActive (false);
			};
			//===========================show======================
			scrollVC.onFinishShow += () => {
				string path = m_flavorScrollView.GetComponent<FlavorScrollViewController> ().m_pathPre + "bottle/color" + (m_guideBottleIndex + 1) + "-2";
				GameObject guideBottle = scrollVC.GetItem (m_guideBottleIndex);
				Vector3 inPos = guideBottle.transform.position;
				Vector3 outPos = m_pot.transform.position + new Vector3(0,0.5f);
				GuideManager.Instance.ShowGuideMove (path,inPos,outPos);
			};
		}

		/// <summary>
		/// Starts the stirring stage. MixMananger is reset and pointed at the pot's food root, and
		/// the spoon's hover handlers then drive the mix.
		/// </summary>
		private void ShowSpoon()
		{
			CollisionSpriteTool spoonTool = m_spoon.GetComponent<CollisionSpriteTool> ();
			//=============event
			spoonTool.m_onHoverCollisions = OnToolHoverCollision;
			spoonTool.m_onHoverOutCollisions = OnToolHoverOutCollision;
			m_spoon.GetComponent<SpriteDrag> ().OnEndDragAction += OnSpriteDragToolEnd;

			MixMananger.Instance.Reset();
			MixMananger.Instance.m_mixture = m_pot.GetComponent<Container> ().foodRoot;
			MixMananger.Instance.m_mixStartIndex = 0;
			// Four mix frames at speed 300 give the total of 1200 that OnToolHoverCollision
			// divides the progress by.
			MixMananger.Instance.m_mixNumbs = 4;
			MixMananger.Instance.m_mixSpeed = 300;
			MixMananger.Instance.m_mixRotateSpeed = 0;
			// Sauce frames come from a per-flavor folder, and chocolate frames from files prefixed
			// with the flavor number; any other type keeps the path left after Reset.
			if (m_flavorType == 0)
				MixMananger.Instance.m_mixPath = "soltevan/candyapple/flavor/mixtrue/" + (m_flavorIndex + 1) + "/";
			else if (m_flavorType == 1)
				MixMananger.Instance.m_mixPath = "soltevan/candyapple/flavor/mixtrue/chocolate/" + (m_flavorIndex + 1) + "_";

			MixMananger.Instance.m_material = m_bowMat;
			MixMananger.Instance.m_mixtureOrderLayer = m_pot.GetComponent<Container> ().m_sortingLayerName;

			// When mixing finishes, the spoon is locked so further drags cannot stir, the progress
			// bar and spoon fade out, and the page advances.
			MixMananger.Instance.onMixFinishEvent = () => {
				m_spoon.GetComponent<SpriteDrag>().enabled = false;
				m_spoon.GetComponent<SpriteDrag>().canDrag = false;
				AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob());
				m_progress.GetComponent<UIEffect>().disAppear(true);
				m_spoon.GetComponent<UIEffect>().disAppear(true);
				OnNextStep(4,-1);
			};

			// progress
			MixMananger.Instance.onMixCallbackEvent = (int step) => {

				if(step == 2)
				{
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_keep_stir_smooth);
				}
			};


			//============show
			m_progress.SetActive (true);
			m_progress.GetComponent<UIEffect> ().show ();
			m_spoon.SetActive (true);
			AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_tool_slide, 0f, 1f);
		}

		//======================on girl action event
		public void OnFlavorBottleActionTrigger(GameObject go,Collider2D col)
		{
			// Hides the picker and makes the dropped object the bottle that PourFlavor and the
			// pour callbacks use.
			m_flavorScrollView.SetActive (false);
			m_flavorBottle = go;
		}

		//=====================on tool action event
		public void OnDragBegin(SpriteDrag go)
		{
			// Raises the dragged item onto the Tool layer so it draws above the scene. Dragging
			// the sugar-tagged item also shows its renderer and switches m_sugar's sprite.
			go.GetComponent<SortLayerManager>().SetSortLayer("Tool");
			int tag = go.GetComponent<BaseObject> ().tag;
			if (tag == (int)IngredientTag.eSugar) {
				go.GetComponent<SpriteRenderer> ().enabled = true;
				m_sugar.GetComponent<DynamicAsset>().url = "soltevan/Ingredient/sugar1.png";
			}
		}
		public void OnDragEnd(SpriteDrag go)
		{
			// The sort layer returns to Default only after backDuring, the time the item takes to
			// move back, so it is not drawn behind the scene while still returning.
			Sequence seq = DOTween.Sequence ();
			seq.AppendCallback (() => {
				go.GetComponent<SortLayerManager>().SetSortLayer("Default");
			});
			seq.PrependInterval (go.backDuring);
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
		}
		private void OnDragActionTrigger(SpriteDrag dragSprite,CollisionSpriteTool tool)
		{
			// Handles an ingredient dropped on the pot. Each branch assigns the PourIngredient
			// callbacks with = before starting the pour, replacing those from any earlier drop.
			GameObject go = dragSprite.gameObject;
			int tag = go.GetComponent<BaseObject>().tag;
			Debug.Log("==========tag==" + tag);
			// While any pour or egg crack is active, the item is sent back and its drag is
			// re-enabled 0.1 seconds after its return time.
			if (PourIngredient.isPouring || CrackEgg.isCracking) {
				dragSprite.BackPosition (true);
				Sequence seq = DG.Tweening.DOTween.Sequence ();
				seq.AppendInterval (dragSprite.backDuring + 0.1f);
				seq.AppendCallback (() => {
					dragSprite.enabled = true;
				});
								
				return;
			}
			// The item draws on the Make layer during the pour, while its particles use MakeFront.
			go.GetComponent<SpriteRenderer> ().sortingLayerName = "Make";
			Container container = go.GetComponent<Container> ();
			if (container != null)
				container.SetSortLayer ("Make");

			if (tag == (int)IngredientTag.eWater) {
				//===========particle
				GameObject particleWater;
				// Water particles are looked up by name under this layer and created only the
				// first time, so repeated water drops reuse them.
				if (base.transform.Find ("waterParticle"))
					particleWater = base.transform.Find ("waterParticle").gameObject;
				else {
					particleWater = GameObject.Instantiate (Resources.Load ("soltevan/Prefab/Water") as GameObject);
					particleWater.name = "waterParticle";
					particleWater.transform.SetParent (base.transform,false);
				}
				particleWater.GetComponent<Particle2DSystem> ().sortingLayerName = "MakeFront";

				GameObject particleWaterDrop;
				if (base.transform.Find ("dropParticle"))
					particleWaterDrop = base.transform.Find ("dropParticle").gameObject;
				else {
					particleWaterDrop = GameObject.Instantiate (Resources.Load ("soltevan/Prefab/WaterDrop") as GameObject);
					particleWaterDrop.name = "dropParticle";
					particleWaterDrop.transform.SetParent (base.transform,false);
				}
				particleWaterDrop.GetComponent<Particle2DSystem> ().sortingLayerName = "MakeFront";
				PourIngredient pourIngredient = go.GetComponent<PourIngredient> ();
				pourIngredient.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_pouring_juice);
					go.GetComponent<DynamicAsset>().url = "soltevan/Ingredient/kettle2.png";
					// The pot shows the partial water sprite during the pour, and onPourFinish
					// replaces it with the full one.
					m_pot.GetComponent<Container> ().AddFood ("soltevan/Ingredient/inbowl/pan_water0.png",m_bowMat);
					particleWater.transform.position = go.GetComponent<PourIngredient> ().triggle.transform.position;
					particleWater.GetComponent<Particle2DSystem> ().Play ();
					particleWaterDrop.transform.position = go.GetComponent<PourIngredient> ().triggle.transform.position;
					particleWaterDrop.GetComponent<Particle2DSystem> ().Play ();
				};
				pourIngredient.onPourFinish = () => {
					particleWater.GetComponent<Particle2DSystem>().Stop (false);
					particleWaterDrop.GetComponent<Particle2DSystem> ().Stop (false);
					// Water is the first addition, so it calls stage 0 directly without checking
					// the count, revealing the sugar, corn and sugar spoon.
					m_addCount++;
					FinishAddIngredient(0);
					go.GetComponent<DynamicAsset>().url = "soltevan/Ingredient/kettle0.png";
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good);
					m_pot.GetComponent<Container> ().AddFood ("soltevan/Ingredient/inbowl/pan_water.png",m_bowMat);
				};
				pourIngredient.DoPourIngredient ();
			} else if (tag == (int)IngredientTag.eSugar) {
				PourIngredient pourIngredient = go.GetComponent<PourIngredient> ();

				pourIngredient.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_pour_cereal);
					// Sugar is added 0.2 units to the left, with no material.
					m_pot.GetComponent<Container> ().AddFood ("soltevan/Ingredient/inbowl/pan_sugar.png",null,true,1f,new Vector2(-0.2f,0f));
					Sequence seq=DOTween.Sequence();
					seq.AppendCallback(()=>{
						m_sugarSpoon.GetComponent<DynamicAsset>().url = "soltevan/candyapple/tool/sugar_spoon1.png";
					});
					// Switches the spoon to its empty sprite 0.2 seconds before pourTime ends.
					seq.PrependInterval(m_sugarSpoon.GetComponent<PourIngredient>().pourTime - 0.2f);
				};
				pourIngredient.onPourFinish = () => {
					m_addCount++;
					// Sugar, corn and the lemon each check for exactly 3, so whichever of them
					// completes after water and one other opens the flavor stage.
					if (m_addCount == 3)
					{
						FinishAddIngredient (1);
					}
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great);
					m_sugar.GetComponent<UIEffect>()
						.disAppear(true);
					m_sugarSpoon.GetComponent<UIEffect>().disAppear(true);
				};
				pourIngredient.DoPourIngredient ();				
			} else if (tag == (int)IngredientTag.eCorn) {
				PourIngredient pourIngredient = go.GetComponent<PourIngredient> ();

				//===========particle
				GameObject particle = GameObject.Instantiate (Resources.Load ("soltevan/Prefab/CornDrop") as GameObject);
				particle.transform.SetParent (m_flavorBottle.transform.parent, false);
				particle.GetComponent<Particle2DSystem> ().sortingLayerName = "MakeFront";
				pourIngredient.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_water_drop);
					particle.transform.position = pourIngredient.triggle.transform.position;
					particle.GetComponent<Particle2DSystem> ().Play ();
					AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_water_drop);
				};
				pourIngredient.onPourFinish = () => {
					particle.GetComponent<Particle2DSystem> ().Stop (false);
					m_addCount++;
					if (m_addCount == 3)
					{
						FinishAddIngredient (1);
					}
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great);
				};
				pourIngredient.DoPourIngredient ();				
			}
		}	




		public void OnToolHoverCollision(Collider2D col, SpriteDrag drag)
		{
			BaseObject bob = drag.gameObject.GetComponent<BaseObject> ();
			int tag = bob.tag;
			// The spoon's flag marks whether it is inside the pot. The first hover swaps its
			// sprite and starts the mix sound, and each later hover advances the mix.
			if (tag == (int)IngredientTag.eSpoon) {
				if (bob.flag == 0) {
					drag.gameObject.GetComponent<DynamicAsset>().url = "soltevan/donut/tool/spoon-1.png";
					bob.flag = 1;
					AudioManager.Instance.PlayMusic(SoundConifgs.Sound_liquid_mix);
				} else
				{
					MixMananger.Instance.DoMix();

					// Example: 4 frames at speed 300 give 1200, so a mixCurrentCount of 600 shows
					// 50 percent; the float total keeps the division from truncating.
					float totalSteps = MixMananger.Instance.m_mixNumbs * MixMananger.Instance.m_mixSpeed;
					m_progress.GetComponent<Progress> ().UpdateManualPercent (100 * MixMananger.Instance.mixCurrentCount / totalSteps);
				}
			} 
		}

		public void OnToolHoverOutCollision(Collider2D col, SpriteDrag drag)
		{
			// Leaving the pot stops the sound and clears the flag, so the next entry restarts the
			// sound on a hover that does not mix.
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
			BaseObject bob = drag.gameObject.GetComponent<BaseObject> ();
			int tag = bob.tag;
			if (tag == (int)IngredientTag.eSpoon) {
				if (bob.flag == 1) {
					drag.gameObject.GetComponent<DynamicAsset>().url = "soltevan/donut/tool/spoon-2.png";
					bob.flag = 0;
				} 
			} 
		}

		public void OnSpriteDragToolEnd(SpriteDrag drag)
		{
			// ShowSpoon adds this as an extra end-drag handler for the spoon; it only stops the
			// mix sound.
			Debug.Log("========OnSpriteDragToolEnd =======");
			GameObject go = drag.gameObject;
			int tag = go.GetComponent<BaseObject>().tag;
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
		}

		public void OnChocolateClick()
		{
			// Clicks 1 and 2 switch the button to the lemon2 and then the lemon3 sprite and play a
			// juice drop after 0.3 seconds; later clicks only raise the counter.
			m_lemonAddCount++;
			Debug.Log("=========m_lemonAddCount " + m_lemonAddCount);
			if (m_lemonAddCount <= 2) {
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_water_drop);
				m_chocolateButton.GetComponent<DynamicAsset>().url = "soltevan/Ingredient/lemon" + (m_lemonAddCount + 1) + ".png";
				GameObject particle = GameObject.Instantiate (Resources.Load ("soltevan/Prefab/CornDrop") as GameObject);
				particle.GetComponent<Particle2DSystem> ().configValues.texture = Resources.Load ("soltevan/Texture/lemon_drop") as Texture2D;
				particle.transform.SetParent (base.transform);
				particle.GetComponent<Particle2DSystem> ().sortingOrder = 3;
				particle.GetComponent<Particle2DSystem> ().sortingLayerName = "MakeFront";
				Sequence seq = DOTween.Sequence ();
				seq.AppendInterval (0.3f);
				seq.AppendCallback (() => {
					particle.GetComponent<Particle2DSystem>().Play();
				});
			}
			// After the second squeeze, touch is disabled and the button slides to x 12 over 1
			// second after a 1-second wait. It is then destroyed, and only then is the count
			// checked, so this addition counts late.
			if (m_lemonAddCount == 2) {
				m_addCount++;
				m_chocolateButton.GetComponent<SpriteTouch>().enabled = false;
				m_chocolateButton.GetComponent<SpriteTouchScale>().enabled = false;
				Sequence seq = DOTween.Sequence();
				seq.PrependInterval(1.0f);
				seq.Append(m_chocolateButton.transform.DOMove(new Vector3(12f,0f,0f),1f));
				seq.AppendCallback(()=>{

					if (m_addCount == 3) {
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great);
						FinishAddIngredient (1);
					}
					Destroy(m_chocolateButton);
				});
			}
		}

		public void PourFlavor()
		{
			// Pours the chosen flavor; both the tilt in Update and touches on the bottle end here.
			// It first blocks new bottle drops, removes the guides and hides the picker.
			m_isPour = true;
			m_accEnable = false;
			m_flavorBottle.GetComponent<SpriteTouch>().enabled = false;
			GuideManager.Instance.RemoveAllGuides();
			m_flavorScrollView.transform.Find("Viewport").gameObject.GetComponent<Mask>().enabled = true;
			m_flavorScrollView.GetComponent<DragItemScrollViewController>().scrollEnable = false;
			m_flavorScrollView.GetComponent<UIEffect>().disAppear(true);
			// Sauce: the cap flies off, and a drop particle textured with the flavor colour plays
			// while drop sprites are added to the pot. Finishing counts an addition and starts
			// stirring.
			if (m_flavorType == 0) {
				Transform cap = m_flavorBottle.transform.Find ("Cap");
				if (cap) {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bottle_open);
					cap.DOMove (new Vector3 (0, 10), 0.6f);
				}


				GameObject particle;
				GameObject particleLoad = Resources.Load ("soltevan/Prefab/CornDrop") as GameObject;
				particle = GameObject.Instantiate (particleLoad);
				particle.GetComponent<Particle2DSystem> ().configValues.texture = Resources.Load ("soltevan/Texture/apple/color" + (m_flavorIndex + 1) + "_1") as Texture2D;
				particle.transform.SetParent (m_flavorBottle.transform.parent, false);
				particle.GetComponent<Particle2DSystem> ().sortingLayerName = "MakeFront";
				PourIngredient pourIngredient = m_flavorBottle.GetComponent<PourIngredient> ();

				pourIngredient.onPouring = () => {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_water_drop);
					particle.transform.position = m_flavorBottle.GetComponent<PourIngredient> ().triggle.transform.position;
					particle.GetComponent<Particle2DSystem> ().Play ();
					m_pot.GetComponent<Container> ().AddFood ("soltevan/candyapple/flavor/drop/color" + (m_flavorIndex + 1) + "-2.png",m_bowMat);
				};
				pourIngredient.onPourFinish = () => {
					m_isPour = false;
					m_addCount++;
					particle.GetComponent<Particle2DSystem> ().Stop (false);
					FinishAddIngredient(2);
				};
				pourIngredient.DoPourIngredient ();

			} else {
				// Chocolate: each touch drops 4 pieces at random offsets, with x between -1 and 1
				// and y between -0.3 and 0.3. Touches 1 to 3 re-enable touch and show the next
				// bottle sprite, and the fourth hides the bottle and starts stirring.
				m_touchCount++;
				//===========pour chocolate
				GameObject particleLoad = Resources.Load ("soltevan/Prefab/Chocolate") as GameObject;
				GameObject particle = GameObject.Instantiate (particleLoad);
				particle.GetComponent<Particle2DSystem> ().configValues.texture = Resources.Load ("soltevan/Texture/chocolate" + (m_flavorIndex + 1)) as Texture2D;
				particle.transform.SetParent (m_flavorBottle.transform.parent, false);
				particle.GetComponent<Particle2DSystem> ().sortingLayerName = "MakeFront";
				particle.transform.position = m_flavorBottle.transform.position;
				for (int i = 0; i < 4; i++) {
											m_pot.GetComponent<Container> ().AddFood ("soltevan/candyapple/flavor/chocolate/" + (m_flavorIndex + 1) + ".png",null,true,3f,new Vector2(UnityEngine.Random.value * 2f - 1f,
								UnityEngine.Random.value * 0.6f - 0.3f));
				}
				if (m_touchCount < 4) {
					m_flavorBottle.GetComponent<SpriteTouch> ().enabled = true;
					m_flavorBottle.GetComponent<DynamicAsset> ().url = "soltevan/candyapple/flavor/chocolate/" + (m_flavorIndex + 1) + "_" + (m_touchCount + 1) + ".png";
				} else if(m_touchCount >= 4)
				{
					m_flavorBottle.SetActive (false);
					FinishAddIngredient(2);
				}
			}
		}
		/// <summary>
		/// Dispatches stages: 0 reveals the sugar, corn and sugar spoon, 1 opens the flavor picker
		/// and 2 starts stirring; any other value does nothing.
		/// </summary>
		private void FinishAddIngredient(int step)
		{
			if (step == 0) {
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_tool_slide);
				m_sugar.SetActive (true);
				m_corn.SetActive (true);
				m_sugarSpoon.SetActive (true);
			} else if (step == 1) {
				ShowFlavorScrollView ();
			} else if (step == 2) {
				ShowSpoon ();
			}
		}

	}


}
