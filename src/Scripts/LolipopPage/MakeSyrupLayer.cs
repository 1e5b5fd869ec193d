/*
 * Runs the syrup-making step of the lollipop page: the player picks a flavor bottle, adds water
 * and lemon, then stirs the pot. Start wires the water and lemon drags and opens the flavor scroll
 * view. Dropping a bottle arms tilt detection in Update, which calls PourFlavor; its finish
 * reveals water and lemon. Water pours and the second lemon tap each raise m_addCount alongside
 * the flavor pour, and whichever brings it to 3 calls FinishAddIngredient(1), which opens
 * ShowSpoon. The mix-finish callback hands off with OnNextStep.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;


namespace LolipopPage
{
	public class MakeSyrupLayer : BaseLayer
	{
		public GameObject m_flavorScrollView;

		public GameObject m_stove;
		public GameObject m_pot;
		public GameObject m_water;
		public GameObject m_Lemon;
		public GameObject m_lemonButton;
		public GameObject m_flavorBottle;
		public GameObject m_spoon;
		public GameObject m_progress;
		public Material m_bowMat;

		/// <summary>
		/// The scroll-view item currently standing in for the chosen flavor; it is hidden while
		/// m_flavorBottle shows its contents, and is returned to the list when another flavor is
		/// picked.
		/// </summary>
		private GameObject m_curFlavorBottle;
		/// <summary>
		/// Shared progress counter across ingredients: the flavor pour, each water pour finish and
		/// the second lemon tap each add one, and the stirring stage starts only when it reaches
		/// exactly 3.
		/// </summary>
		private int m_addCount = 0;
		private int m_flavorIndex;
		private int m_lemonAddCount = 0;
		/// <summary>
		/// Gates the tilt check in Update; it is on only while a flavor bottle sits in the pour
		/// spot and no drag is in progress.
		/// </summary>
		private bool m_accEnable = false;
		private int m_accCount = 0;
		private int m_accStep = 0;
		/// <summary>
		/// True from the start of PourFlavor until its pour finishes, so a newly dropped bottle is
		/// sent back instead of swapping flavors mid-pour.
		/// </summary>
		private bool m_isPour = false;


		Vector3 m_startAcc = new Vector3();


		/// <summary>
		/// Values matched against BaseObject.tag on dragged objects to decide how a drag or hover
		/// is handled.
		/// </summary>
		private enum IngredientTag
		{
			eMixToolNormal = 0,
			eMixTollElectric = 1,
			eSpoon = 2,
			eLemon = 3,
			eWater = 4
		}

		/// <summary>
		/// Assigns the same trigger and drag handlers to both water and lemon, so
		/// OnDragActionTrigger tells them apart by tag.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			ModuleManager.Instance.EnterModule("food1.0_core_sparklelollipops", false);
			m_water.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = this.OnDragActionTrigger;
			m_Lemon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = this.OnDragActionTrigger;

			m_water.GetComponent<SpriteDrag>().OnBeginDragAction += this.OnDragBegin;
			m_Lemon.GetComponent<SpriteDrag>().OnBeginDragAction += this.OnDragBegin;
			m_water.GetComponent<SpriteDrag>().OnEndDragAction += this.OnDragEnd;
			m_Lemon.GetComponent<SpriteDrag>().OnEndDragAction += this.OnDragEnd;

			ShowFlavorScrollView();

			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_lollipops, 0.5f);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_lollipop2, 3.0f);
		}



		//添加Acc
		protected void Update()
		{
			// Device tilt to the left past -0.3 on the x axis pours once; the flag is cleared
			// first so later frames of the same tilt do not pour again.
			if (!m_accEnable)
				return;
			Vector3 acc = Input.acceleration;
			if (acc.x < 0 && acc.x < -0.3f)
			{
				m_accEnable = false;
				PourFlavor();
			}
		}


		//调味！
		private void ShowFlavorScrollView()
		{
			m_flavorScrollView.SetActive(true);
			CandyBottleScrollViewController scrollVC = m_flavorScrollView.GetComponent<CandyBottleScrollViewController>();

			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight);

			//CandyBottle拖动反馈
			scrollVC.m_onDragBegin += (GameObject go) =>
			{
				m_accEnable = false;
				m_flavorBottle.transform.localEulerAngles = Vector3.zero;

			};
			// Tilting is re-armed after a drag only if a flavor is already shown in the pour spot.
			scrollVC.m_onDragEnd += (GameObject go) =>
			{
				if (m_flavorBottle.activeSelf)
				{
					m_accEnable = true;
				}
			};

			//CandyBottle点击反馈
			scrollVC.onDragActionTriggerEvent += (GameObject go, Collider2D col) =>
			{
				// Handles a bottle dropped on its target: shows the generic bottle with this
				// flavor's powder, and the tag becomes the flavor index used for every asset path
				// on this page and stored in GameDatas.
				if (m_isPour)//正在Pourflavor中不能调整调味瓶
				{
					go.GetComponent<UGUIDrag>().BackPosition();
					return;
				}
				go.SetActive(false);
				m_flavorBottle.SetActive(true);
				GuideManager.Instance.ShowGuideDisplay("tilt", m_flavorBottle.transform.position + new Vector3(-1f, 1f));
				m_accEnable = true;
				m_accStep = 1;
				m_flavorIndex = go.GetComponent<BaseObject>().tag;
				GameDatas.Instance.m_flavorIndex = m_flavorIndex;

				// A previously chosen item is reactivated and sent back to its list slot before
				// the new item replaces it.
				if (m_curFlavorBottle != null)
				{
					m_curFlavorBottle.SetActive(true);
					m_curFlavorBottle.transform.position = m_flavorBottle.transform.position;
					m_curFlavorBottle.GetComponent<UGUIDrag>().BackPosition();
				}
				go.transform.position = m_flavorBottle.transform.position;
				m_curFlavorBottle = go;

				GuideManager.Instance.RemoveGuideMove();
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice(), 0f);

				m_flavorBottle.SetActive(true);
				// Asset paths are numbered from 1, so flavor index 0 loads jar_powder1.png.
				m_flavorBottle.transform.Find("Candy").GetComponent<DynamicAsset>().url = "soltevan/lolipop/flavor/jar_powder" + (m_flavorIndex + 1) + ".png";
				Transform cap = m_flavorBottle.transform.Find("Cap");
				if (cap)
				{
					// Puts the cap back on, since PourFlavor moves it away when pouring.
					cap.transform.localPosition = m_flavorBottle.transform.Find("cappos").localPosition;
				}
				m_curFlavorBottle.SetActive(false);

			};

			// Range with int bounds excludes the upper one, so index is 0 or 1; the guide hand
			// then shows dragging item 1 or 2 to above the pot once the list finishes showing.
			int index = UnityEngine.Random.Range(0, 2);
			string imagePath = scrollVC.m_pathPre + (index + 1) + scrollVC.m_pathSuf;
			GuideManager.Instance.LoadTexute(imagePath, SpriteLoader.ResourceType.StreamingAssets);
			scrollVC.onFinishShow += () =>
			{
				GameObject item = scrollVC.GetItem(index);
				Vector3 fromPos = item.transform.position;
				Vector3 toPos = m_pot.transform.position + new Vector3(0, 0.5f);
				GuideManager.Instance.ShowGuideMove(imagePath, fromPos, toPos, true, 0.5f, 0.6f);
			};
		}

		//拿取勺子继续制作
		private void ShowSpoon()
		{

			// Stirring is driven by hover events on the spoon rather than drag end; the drag end
			// handler only stops the mix sound.
			CollisionSpriteTool spoontool = m_spoon.GetComponent<CollisionSpriteTool>();
			spoontool.m_onHoverCollisions += OnToolHoverCollision;
			spoontool.m_onHoverOutCollisions += OnToolHoverOutCollision;

			m_spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnSpriteDragToolEnd;
			m_spoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;

			// Configures the shared mixer for the pot: two mix frames at speed 200, so
			// OnToolHoverCollision treats 400 as 100 percent.
			MixMananger.Instance.Reset();
			MixMananger.Instance.m_mixture = m_pot.GetComponent<Container>().foodRoot;
			MixMananger.Instance.m_mixStartIndex = 0;
			MixMananger.Instance.m_mixNumbs = 2;
			MixMananger.Instance.m_mixSpeed = 200;
			MixMananger.Instance.m_mixRotateSpeed = 0;
			// Mix frames come from the flavor's liquid sequence, for example flavor index 2 uses
			// the liquid3_ prefix.
			MixMananger.Instance.m_mixPath = "soltevan/lolipop/syrup/liquid" + (m_flavorIndex + 1) + "_";
			MixMananger.Instance.m_material = m_bowMat;
			MixMananger.Instance.m_mixtureOrderLayer = m_pot.GetComponent<Container>().m_sortingLayerName;
			// When mixing completes the spoon can no longer be dragged, the progress bar and spoon
			// fade out, and the page advances with OnNextStep(4, -1).
			MixMananger.Instance.onMixFinishEvent = () =>
			{

				Debug.Log("========mix finished =======");
				m_spoon.GetComponent<SpriteDrag>().enabled = false;

				AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);

				m_progress.GetComponent<UIEffect>().disAppear(true);
				m_spoon.GetComponent<UIEffect>().disAppear(true);

				OnNextStep(4, -1);
			};

			MixMananger.Instance.onMixCallbackEvent = (step) =>
			{
				if (step == 2)
				{
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_keep_stir_smooth);
				}
			};


			m_progress.SetActive(true);
			m_progress.GetComponent<UIEffect>().show();
			m_spoon.SetActive(true);

			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);

		}

		/// <summary>
		/// Hides the scroll view and makes the dropped object the bottle that PourFlavor and the
		/// tilt handlers act on.
		/// </summary>
		public void OnFlavorBottleActionTrigger(GameObject go, Collider2D col)
		{
			m_flavorScrollView.SetActive(false);
			m_flavorBottle = go;
		}


		//SpriteDrag拖动反馈
		public void OnDragBegin(SpriteDrag go)
		{
			// Lifts the dragged sprite to the Tool layer; OnDragEnd returns it to Default.
			go.GetComponent<SpriteRenderer>().sortingLayerName = "Tool";

			int tag = go.GetComponent<BaseObject>().tag;

			// Mix tools are checked with RewardManager first; when Requeset returns true the tool
			// is sent back and the drag does not go on.
			if (tag == (int)IngredientTag.eMixToolNormal || tag == (int)IngredientTag.eMixTollElectric)
			{
				RewardManager rm = this.gameObject.GetComponent<RewardManager>();
				if (rm != null)
				{
					bool t_bResult = rm.Requeset(go.gameObject, go.GetComponent<BaseObject>().tag);

					Debug.Log("======request===" + t_bResult);
					if (t_bResult)
					{
						go.GetComponent<SpriteDrag>().BackPosition(true);
						return;
					}
				}
			}
		}

		public void OnDragEnd(SpriteDrag go)
		{
			// The layer reset runs after go.backDuring, the prepended delay, so the sprite stays
			// on top while it slides back.
			Sequence t_sequence = DOTween.Sequence();

			t_sequence.AppendCallback(delegate()
			{
				go.GetComponent<SpriteRenderer>().sortingLayerName = "Default";

				Container childC = go.GetComponent<Container>();
				if (childC != null)
				{
					childC.SetSortLayer("Default");
				}
			});
			t_sequence.PrependInterval(go.backDuring);
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
		}


		//当sprite在tool上拖动结束
		private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
		{
			GameObject ingredient = dragSprite.gameObject;
			int tag = ingredient.GetComponent<BaseObject>().tag;

			Debug.Log("==========tag==" + tag);

			// While any pour or egg crack is running, a new drop is rejected: the sprite returns
			// and its drag is re-enabled 0.1 seconds after the return animation ends.
			if (PourIngredient.isPouring || CrackEgg.isCracking) //正在Pour， 直接返回
			{
				dragSprite.BackPosition(true);

				Sequence t_sequence = DOTween.Sequence();
				t_sequence.AppendInterval(dragSprite.backDuring + 0.1f);
				t_sequence.AppendCallback(delegate()
				{
					dragSprite.enabled = true;
				});

				return;
			}

			ingredient.GetComponent<SpriteRenderer>().sortingLayerName = "Make";

			Container childC = ingredient.GetComponent<Container>();
			if (childC != null)
			{
				childC.SetSortLayer("Make");
			}

			if (tag == (int)IngredientTag.eWater)
			{
				GameObject particleWater;
				GameObject particleWaterDrop;
				// Water particle objects are found by name under this layer and created from
				// Resources only the first time, so repeated pours reuse them.
				if (transform.Find("waterParticle"))
				{
					particleWater = transform.Find("waterParticle").gameObject;
				}
				else
				{
					particleWater = GameObject.Instantiate(Resources.Load("soltevan/Prefab/Water") as GameObject);
					particleWater.name = "waterParticle";
					particleWater.transform.SetParent(transform, false);
				}

				particleWater.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";

				if (transform.Find("dropParticle"))
				{
					particleWaterDrop = transform.Find("dropParticle").gameObject;
				}
				else
				{
					particleWaterDrop = GameObject.Instantiate(Resources.Load("soltevan/Prefab/WaterDrop") as GameObject);
					particleWaterDrop.name = "dropParticle";
					particleWaterDrop.transform.SetParent(transform, false);
				}
				particleWaterDrop.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";

				PourIngredient pourIng = ingredient.GetComponent<PourIngredient>();

				//pour water 
				pourIng.onPouring = () =>
				{
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_juice);

					ingredient.GetComponent<DynamicAsset>().url = "soltevan/Ingredient/kettle2.png";
					m_pot.GetComponent<Container>().AddFood("soltevan/Ingredient/inbowl/water1.png", m_bowMat, true, 3);

					//add particles
					particleWater.transform.position = ingredient.GetComponent<PourIngredient>().triggle.transform.position;
					particleWater.GetComponent<Particle2DSystem>().Play();
					particleWaterDrop.transform.position = ingredient.GetComponent<PourIngredient>().triggle.transform.position;
					particleWaterDrop.GetComponent<Particle2DSystem>().Play();
				};

				pourIng.onPourFinish = () =>
				{
					particleWater.GetComponent<Particle2DSystem>().Stop(false);
					particleWaterDrop.GetComponent<Particle2DSystem>().Stop(false);

					m_addCount++;

					// Only the finish that makes the count exactly 3 moves on to stirring; with
					// the flavor already counted, that happens when water and lemon are both done,
					// in either order.
					if (m_addCount == 3)
					{
						FinishAddIngredient(1);
					}
					ingredient.GetComponent<DynamicAsset>().url = "soltevan/Ingredient/kettle0.png";
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good);

				};

				pourIng.DoPourIngredient();

			}
			else if (tag == (int)IngredientTag.eLemon)
			{
				// Dropping the lemon on the pot swaps it for a tappable lemon button; the
				// squeezing happens in OnLemonClick.
				m_lemonButton.SetActive(true);
				Destroy(ingredient.gameObject);
				GuideManager.Instance.ShowGuideTouch(m_lemonButton.transform.position);
			}
		}


		//tool拖动反馈
		public void OnToolHoverCollision(Collider2D col, SpriteDrag drag)
		{
			BaseObject t_object = drag.gameObject.GetComponent<BaseObject>();
			int tag = t_object.tag;


			// The first hover over the pot only switches the spoon image and starts the loop
			// sound; later hover events advance the mix. Example: mixCurrentCount 100 of 2 * 200
			// gives 25 percent.
			if (tag == (int)IngredientTag.eSpoon)
			{
				if (t_object.flag == 0)
				{
					drag.gameObject.GetComponent<DynamicAsset>().url = "soltevan/tool/stove/spoon1.png";
					t_object.flag = 1;

					AudioManager.Instance.PlayMusic(SoundConifgs.Sound_liquid_mix);
				}
				else
				{
					//拖动生成素材
					MixMananger.Instance.DoMix(true);

					float totalCount = MixMananger.Instance.m_mixNumbs * MixMananger.Instance.m_mixSpeed;
					m_progress.GetComponent<Progress>().UpdateManualPercent(100.0f * MixMananger.Instance.mixCurrentCount / totalCount);


				}
			}

		}

		//TOOL拖动 RESET
		public void OnToolHoverOutCollision(Collider2D col, SpriteDrag drag)
		{
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);

			BaseObject t_object = drag.gameObject.GetComponent<BaseObject>();
			int tag = t_object.tag;

			// Leaving the pot resets the spoon image and flag, so the next hover again starts the
			// sound before mixing resumes.
			if (tag == (int)IngredientTag.eSpoon && t_object.flag == 1)
			{
				drag.gameObject.GetComponent<DynamicAsset>().url = "soltevan/tool/stove/spoon0.png";
				t_object.flag = 0;
			}
		}


		public void OnSpriteDragToolEnd(SpriteDrag drag)
		{
			Debug.Log("========OnSpriteDragToolEnd =======");
			GameObject go = drag.gameObject;
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
		}



		/// <summary>
		/// Each of the first two taps drops lemon juice particles after a 0.3 second delay; taps
		/// after the second add nothing.
		/// </summary>
		public void OnLemonClick()
		{
			m_lemonAddCount++;
			GuideManager.Instance.RemoveAllGuides();
			Debug.Log("=========m_lemonAddCount " + m_lemonAddCount);
			if (m_lemonAddCount <= 2)
			{
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_water_drop);

				GameObject particle = GameObject.Instantiate(Resources.Load("soltevan/Prefab/CornDrop") as GameObject);
				particle.GetComponent<Particle2DSystem>().configValues.texture = Resources.Load("soltevan/Texture/lemon_drop") as Texture2D;

				particle.transform.SetParent(this.transform);
				particle.GetComponent<Particle2DSystem>().sortingOrder = 3;
				particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
				particle.transform.position = m_lemonButton.transform.position;

				Sequence t_sequence = DOTween.Sequence();
				t_sequence.AppendInterval(0.3f);
				t_sequence.AppendCallback(delegate()
				{
					particle.GetComponent<Particle2DSystem>().Play();
				});
			}

			if (m_lemonAddCount == 2)
			{
				// The lemon counts as one ingredient and adds to m_addCount right away; whether it
				// was the last one is captured now, because the check runs only after the button's
				// two-second exit.
				bool last = ++m_addCount == 3;

				//add stage
				m_lemonButton.GetComponent<SpriteTouch>().enabled = false;
				m_lemonButton.GetComponent<SpriteTouchScale>().enabled = false;
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob());

				Sequence t_sequence = DOTween.Sequence();
				t_sequence.PrependInterval(1.0f);
				// The button waits one second, slides to x = 12 over one second, and is then
				// destroyed.
				t_sequence.Append(m_lemonButton.transform.DOMove(new Vector3(12, 0, 0), 1.0f));
				t_sequence.AppendCallback(delegate()
				{
					if (last)
					{
						AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great);
						FinishAddIngredient(1);
					}

					Destroy(m_lemonButton);
				});

			}

		}


		public void PourFlavor()
		{
			// Blocks tilt re-arming, bottle swaps and scrolling while pouring, and fades the
			// flavor list out.
			m_isPour = true;
			m_accEnable = false;
			m_flavorBottle.GetComponent<SpriteTouch>().enabled = false;

			GuideManager.Instance.RemoveAllGuides();

			m_flavorScrollView.transform.Find("Viewport").gameObject.GetComponent<Mask>().enabled = true;
			m_flavorScrollView.GetComponent<DragItemScrollViewController>().scrollEnable = false;
			m_flavorScrollView.GetComponent<UIEffect>().disAppear(true);


			Transform cap = m_flavorBottle.transform.Find("Cap");
			if (cap)
			{
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bottle_open);
				// The cap is moved to a fixed point far above; ShowFlavorScrollView puts it back
				// at cappos when a flavor is picked.
				cap.DOMove(new Vector3(0, 10), 0.6f, false);
			}

			GameObject prefab = Resources.Load("soltevan/Prefab/Cottonsugar") as GameObject;
			GameObject particle = GameObject.Instantiate(prefab);
			// Powder particles use the flavor's texture, for example index 0 loads particle1.
			particle.GetComponent<Particle2DSystem>().configValues.texture = Resources.Load("soltevan/Texture/particle" + (m_flavorIndex + 1)) as Texture2D;
			particle.transform.SetParent(m_flavorBottle.transform.parent, false);
			particle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";

			PourIngredient pourIng = m_flavorBottle.GetComponent<PourIngredient>();

			pourIng.onPouring = () =>
			{
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pour_cereal);

				particle.transform.position = m_flavorBottle.GetComponent<PourIngredient>().triggle.transform.position;
				particle.GetComponent<Particle2DSystem>().Play();
				m_pot.GetComponent<Container>().AddFood("soltevan/lolipop/syrup/pot_powder" + (m_flavorIndex + 1) + "_1.png", m_bowMat, true, 3);
			};

			// The flavor pour is the first of the three counted ingredients; its finish reveals
			// lemon and water.
			pourIng.onPourFinish = () =>
			{
				m_isPour = false;

				m_addCount++;
				particle.GetComponent<Particle2DSystem>().Stop(false);
				FinishAddIngredient(0);
			};

			pourIng.DoPourIngredient();
		}

		/// <summary>
		/// Step 0 brings out the lemon and water after the flavor is in, and step 1 starts
		/// stirring; other values do nothing.
		/// </summary>
		private void FinishAddIngredient(int step)
		{
			if (step == 0)
			{
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);
				m_Lemon.SetActive(true);
				m_water.SetActive(true);
			}
			else if (step == 1)
			{
				ShowSpoon();
			}
		}

	}
}
