/*
 * Runs the syrup-making step of the gummy candy page: the player drags a flavor bottle from a
 * scroll view onto the bag spot, tilts the device to pour it into the bowl, pours water from a
 * kettle, then stirs with a spoon until the mix completes. Start wires the kettle's drag handlers
 * and shows the flavor bar, whose drop handler turns on tilt polling in Update, which in turn
 * calls PourFlavor. m_addCount is shared by the flavor and water pour callbacks, and
 * FinishAddIngredient moves between stages: step 0 reveals the kettle, step 1 sets up MixMananger
 * and the spoon, whose mix-finish callback calls OnNextStep.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace GummyCandyPage
{
	public class MakeSyrupLayer : BaseLayer
	{
        /// <summary>
        /// Values compared against BaseObject.tag on dragged objects to decide how each one is
        /// handled.
        /// </summary>
        private enum IngredientTag
        {
            eMixToolNormal = 0,
            eMixTollElectric,
            eSpoon,
            eLemon,
            eWater,
        }

        public GameObject m_flavorScrollView;
        public GameObject m_water;
        public GameObject m_flavorBag;
        public GameObject m_bowl;
        public GameObject m_spoon;
        public GameObject m_progress;
        public Material m_bowMat;

        /// <summary>
        /// Scroll item last dropped onto the bag; it stays hidden while chosen and is put back into
        /// the scroll view when another flavor is dropped.
        /// </summary>
        private GameObject m_curFlavorBottle;
        /// <summary>
        /// Counts finished pours: the flavor pour makes it 1 and the first kettle pour makes it 2,
        /// which is the value that brings out the spoon.
        /// </summary>
        private int m_addCount = 0;
        /// <summary>
        /// Chosen flavor, taken from the dropped item's tag; it picks the bag, bowl and particle
        /// images and the mix start index, and is copied to GameDatas for later steps.
        /// </summary>
        private int m_flavorIndex = 0;
        private int m_lemonAddCount = 0;

        //acc
        private bool m_accEnable = false;
        private int m_accCount = 0;
        private int m_accStep = 0;
        private Vector3 m_startAcc = Vector3.zero;

        /// <summary>
        /// True from the start of the flavor pour until it finishes; while set, bottles dropped
        /// from the scroll view bounce back.
        /// </summary>
        private bool m_isPour = false;

		protected override void Start ()
		{
            base.Start();
            ModuleManager.Instance.EnterModule("food1.0_core_gummycandies");

            m_water.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
            m_water.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_water.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_gummycandies, 0.5f, 1f);
            
            ShowFlavorScrollView();
		}

        /// <summary>
        /// Polls the accelerometer each frame while tilt is enabled; once x acceleration falls
        /// below -0.3 the gate is cleared before PourFlavor is called, so one tilt starts only one
        /// pour.
        /// </summary>
        protected void Update()
        {
            if (!m_accEnable)
            {
                return;
            }

            Vector3 acc = Input.acceleration;
            if (acc.x < 0 && acc.x < -0.3f)
            {
                m_accEnable = false;
                PourFlavor();
            }
        }

        #region flavor bottle
        /// <summary>
        /// Shows the flavor bar, hooks its drag events, and sets up a guide that drags a random
        /// item toward the bowl.
        /// </summary>
        private void ShowFlavorScrollView()
        {
            m_flavorScrollView.SetActive(true);
            DragItemScrollViewController scrollVC = m_flavorScrollView.GetComponent<DragItemScrollViewController>();

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bar_in);

            // Dragging any scroll item pauses tilt pouring and straightens the bag, so tilting
            // mid-drag cannot start a pour.
            scrollVC.m_onDragBegin += (go) =>
            {
                m_accEnable = false;
                m_flavorBag.transform.localEulerAngles = Vector3.zero;
            };

            // Tilt is resumed only if a bag is already showing, meaning a flavor was chosen before
            // this drag.
            scrollVC.m_onDragEnd += (go) =>
            {
                if (m_flavorBag.activeSelf)
                {
                    m_accEnable = true;
                }
            };

            // Runs when a scroll item is dropped on its target: the item is hidden and the bag
            // takes on its flavor.
            scrollVC.onDragActionTriggerEvent += (go, col) =>
            {
                // A pour in progress blocks switching flavors.
                if (m_isPour)
                {
                    go.GetComponent<UGUIDrag>().BackPosition();
                    return;
                }

                go.SetActive(false);
                m_flavorBag.SetActive(true);
                // Example: an item tagged 2 gives bag image jello2.png here, bowl image
                // jello2_1.png and particle texture jello2 in PourFlavor.
                m_flavorIndex = go.GetComponent<BaseObject>().tag;
				GameDatas.Instance.m_flavorIndex = m_flavorIndex;
                m_flavorBag.GetComponent<DynamicAsset>().url = "ccats/gummycandy/flavor/bag/jello" + m_flavorIndex + ".png";

                GuideManager.Instance.ShowGuideDisplay("tilt", m_flavorBag.transform.position + new Vector3(-1,1,0));
                m_accEnable = true;
                m_accStep = 1;

                // When swapping flavors, the previously chosen item is shown again at the bag and
                // sent back to its slot before the new one replaces it.
                if (m_curFlavorBottle != null)
                {
                    m_curFlavorBottle.SetActive(true);
                    m_curFlavorBottle.transform.position = m_flavorBag.transform.position;
                    m_curFlavorBottle.GetComponent<UGUIDrag>().BackPosition();
                }

                go.transform.position = m_flavorBag.transform.position;
                m_curFlavorBottle = go;

                GuideManager.Instance.RemoveGuideMove();

                AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice());
                m_flavorBag.SetActive(true);
                m_curFlavorBottle.SetActive(false);
            };

            // Random.Range with ints excludes the upper bound, so the guide uses item 0 or 1; the
            // same index picks both the guide image and the item the hand starts from.
            int index = Random.Range(0, 2);
            string imagePath = scrollVC.m_pathPre + index + scrollVC.m_pathSuf;
            GuideManager.Instance.LoadTexute(imagePath, SpriteLoader.ResourceType.StreamingAssets);
            // Positions are read only after the bar finishes its show animation, so the start
            // point is the item's settled place; the end point is half a unit above the bowl.
            scrollVC.onFinishShow += () =>
            {
                GameObject start = scrollVC.GetItem(index);
                Vector3 startPos = start.transform.position;
                Vector3 endPos = m_bowl.transform.position + new Vector3(0, 0.5f);

                GuideManager.Instance.ShowGuideMove(imagePath, startPos, endPos);
            };
        }
        #endregion

        /// <summary>
        /// Wires the spoon's hover and drag-end callbacks, resets and configures the shared
        /// MixMananger to stir the bowl's food root with the chosen flavor, and shows the progress
        /// bar and spoon. Mixing then advances only when OnToolHoverCollision calls DoMix.
        /// </summary>
        private void ShowSpoon()
        {
			CollisionSpriteTool tool = m_spoon.GetComponent<CollisionSpriteTool> ();
			tool.m_onHoverCollisions += OnToolHoverCollision;
            tool.m_onHoverOutCollisions += OnToolHoverOutCollision;
			m_spoon.GetComponent<SpriteDrag> ().OnEndDragAction += OnSpriteDragToolEnd;

            MixMananger.Instance.Reset();
            MixMananger.Instance.m_mixture = m_bowl.GetComponent<Container>().foodRoot;
            MixMananger.Instance.m_mixStartIndex = m_flavorIndex;
            MixMananger.Instance.m_mixNumbs = 1;
            // With one mix at speed 400 the progress maximum is 1 × 400 = 400 counts; see
            // OnToolHoverCollision.
            MixMananger.Instance.m_mixSpeed = 400;
            MixMananger.Instance.m_mixRotateSpeed = 0;
            MixMananger.Instance.m_mixPath = "ccats/gummycandy/flavor/syrup/stir";
            MixMananger.Instance.m_material = m_bowMat;
            MixMananger.Instance.m_mixtureOrderLayer = m_bowl.GetComponent<Container>().m_sortingLayerName;
            // On completion the spoon stops dragging, the spoon and bar fade out, the stir loop
            // stops, and the page moves on after 2 seconds.
            MixMananger.Instance.onMixFinishEvent = () =>
            {
                Debug.Log("========mix finished =======");
				m_spoon.GetComponent<SpriteDrag>().enabled = false;
                m_progress.GetComponent<UIEffect>().disAppear(true);
                m_spoon.GetComponent<UIEffect>().disAppear(true);
                AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);

                OnNextStep(2f);
            };
			// Plays a voice reminder when the mixer reports step 2.
			MixMananger.Instance.onMixCallbackEvent = (step) =>{
				if (step == 2) {
					AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_keep_stir_smooth);
				}
			};
            
            m_progress.SetActive(true);
            m_progress.GetComponent<Progress>().Reset();
            m_progress.GetComponent<UIEffect>().show();

            m_spoon.SetActive(true);                  
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);
        }

        /// <summary>
        /// Hides the flavor bar and makes the given object the bag used by later pours and the tilt
        /// check.
        /// </summary>
        public void OnFlavorBottleActionTrigger(GameObject go, Collider2D col)
        {
            m_flavorScrollView.SetActive(false);
            m_flavorBag = go;
        }

        /// <summary>
        /// Raises the dragged sprite, and its container contents, to the Tool sorting layer. For
        /// the two mix-tool tags it asks the RewardManager on this layer, if there is one, with the
        /// sprite's tag, and sends the sprite back when the request returns true.
        /// </summary>
        public void OnDragBegin(SpriteDrag go)
        {
            go.GetComponent<SpriteRenderer>().sortingLayerName = "Tool";
            Container container = go.GetComponent<Container>();
            if (container != null)
            {
                container.SetSortLayer("Tool");
            }
            int tag = go.GetComponent<BaseObject>().tag;

            if (tag == (int)IngredientTag.eMixToolNormal ||
                tag == (int)IngredientTag.eMixTollElectric)
            {
                RewardManager rwManager = base.gameObject.GetComponent<RewardManager>();
                if (rwManager != null)
                {
                    bool request = rwManager.Requeset(go.gameObject, go.GetComponent<BaseObject>().tag);
                    Debug.Log("======request===" + request);
                    if (request)
                    {
                        go.GetComponent<SpriteDrag>().BackPosition();
                    }
                }
            }
        }

        /// <summary>
        /// PrependInterval puts backDuring seconds before the callback, so the sprite stays on the
        /// Tool layer for that long before returning to Default.
        /// </summary>
        public void OnDragEnd(SpriteDrag go)
        {
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(delegate()
            {
                go.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                Container container = go.GetComponent<Container>();
                if (container != null)
                {
                    container.SetSortLayer("Default");
                }
            });
            seq.PrependInterval(go.backDuring);

            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
        }

        #region water module
        private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {
            GameObject go = dragSprite.gameObject;
			int tag = go.GetComponent<BaseObject>().tag;
            Debug.Log("==========tag==" + tag);		

            // While another pour or egg crack is running, the sprite is sent back and its
            // SpriteDrag re-enabled 0.1 s after its return time; for example backDuring 0.5
            // re-enables it at 0.6 s.
            if (PourIngredient.isPouring || CrackEgg.isCracking)
            {
                dragSprite.BackPosition();
                Sequence seq = DOTween.Sequence();
                seq.AppendInterval(dragSprite.backDuring + 0.1f);
                seq.AppendCallback(delegate() {
                    dragSprite.enabled = true;
                });
                return;
            }

            // Moves the sprite to the Make layer for the pour.
            go.GetComponent<SpriteRenderer>().sortingLayerName = "Make";
            Container container = go.GetComponent<Container>();
            if (container != null)
            {
                container.SetSortLayer("Make");
            }

			if (tag == (int)IngredientTag.eWater) {
                GameObject particleWater;
                // Particle objects are looked up by name under this layer and created only when
                // missing, so repeated pours reuse the same two systems.
                if (transform.Find("waterParticle"))
                {
                    particleWater = transform.Find("waterParticle").gameObject;
                }
                else
                {
                    particleWater = Object.Instantiate(Resources.Load("ccats/Prefab/Water") as GameObject);
                    particleWater.name = "waterParticle";
                    particleWater.transform.SetParent(transform, false);
                }
                particleWater.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";

                GameObject particleWaterDrop;
                if (transform.Find("dropParticle"))
                {
                    particleWaterDrop = transform.Find("dropParticle").gameObject;
                }
                else
                {
                    particleWaterDrop = Object.Instantiate(Resources.Load("ccats/Prefab/WaterDrop") as GameObject);
                    particleWaterDrop.name = "dropParticle";
                    particleWaterDrop.transform.SetParent(transform, false);
                }
                particleWaterDrop.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
			
				PourIngredient pour = go.GetComponent<PourIngredient>();
                // While pouring, the kettle switches to its tilted image, water is added to the
                // bowl, and both particle systems are moved to the spout trigger before playing.
                pour.onPouring = () =>
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_juice);

					go.GetComponent<DynamicAsset>().url = "ccats/Ingredient/kettle2.png";
					m_bowl.GetComponent<Container>().AddFood ("ccats/Ingredient/inbowl/pot_water0.png", m_bowMat, true, 3, Vector2.zero);

					particleWater.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
					particleWater.GetComponent<Particle2DSystem>().Play();
                    particleWaterDrop.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
                    particleWaterDrop.GetComponent<Particle2DSystem>().Play();
                };
				// Stops the particles, counts the pour and restores the kettle image. Only the
				// count reaching exactly 2 brings out the spoon, so further kettle pours don't set
				// it up again.
				pour.onPourFinish = () => {
                    particleWater.GetComponent<Particle2DSystem>().Stop(false);
                    particleWaterDrop.GetComponent<Particle2DSystem>().Stop(false);

					m_addCount++;
					if(m_addCount == 2)
					{
                        FinishAddIngredient(1);
					}

					go.GetComponent<DynamicAsset>().url = "ccats/Ingredient/kettle0.png";
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good);
                };

				pour.DoPourIngredient();
            }
        }

        /// <summary>
        /// Stirs while the spoon hovers over the bowl. The first hover call after entering only
        /// swaps in blender1 and sets flag to 1; later calls play the looping mix sound, advance
        /// the mixer and update the bar.
        /// </summary>
        public void OnToolHoverCollision(Collider2D col, SpriteDrag drag)
        {
            GameObject ingredient = drag.gameObject;
			BaseObject baseObj = ingredient.GetComponent<BaseObject>();
			int tag = baseObj.tag;

			if (tag == (int)IngredientTag.eSpoon) {
				if (baseObj.flag == 0) {
					ingredient.GetComponent<DynamicAsset> ().url = "ccats/gummycandy/tool/blender1.png";
					baseObj.flag = 1;
				} else {
					AudioManager.Instance.PlayMusic(SoundConifgs.Sound_liquid_mix, 1f , true, false);
					MixMananger.Instance.DoMix();

                    // max is m_mixNumbs × m_mixSpeed, 1 × 400 = 400 here; a mixCurrentCount of 100
                    // shows 100 × 100 / 400 = 25%.
                    float max = MixMananger.Instance.m_mixNumbs * MixMananger.Instance.m_mixSpeed;
					m_progress.GetComponent<Progress>().UpdateManualPercent(100f * MixMananger.Instance.mixCurrentCount / max);
				}
			}
        }

        /// <summary>
        /// Leaving the bowl stops the mix sound and, if the spoon was raised, swaps back to
        /// blender0 and clears flag, so the next entry needs one more hover call before stirring.
        /// </summary>
        public void OnToolHoverOutCollision(Collider2D col, SpriteDrag drag)
        {
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);

            GameObject ingredient = drag.gameObject;
            BaseObject baseObj = ingredient.GetComponent<BaseObject>();
            int tag = baseObj.tag;

            if (tag == (int)IngredientTag.eSpoon && baseObj.flag == 1)
            {
                ingredient.GetComponent<DynamicAsset>().url = "ccats/gummycandy/tool/blender0.png";
                baseObj.flag = 0;
            }
        }

        /// <summary>
        /// Only stops the looping mix sound when the spoon is released.
        /// </summary>
        public void OnSpriteDragToolEnd(SpriteDrag drag)
        {
            Debug.Log("========OnSpriteDragToolEnd =======");

			GameObject ingredient = drag.gameObject;
			int tag = ingredient.GetComponent<BaseObject> ().tag;
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
        }
        #endregion

        #region 添加糖浆
        /// <summary>
        /// Starts pouring the chosen flavor after a tilt: blocks further flavor drops, turns off
        /// touch on the bag, clears guides, locks and hides the flavor bar, lifts off the cap if
        /// the bag has one, and pours a particle stream using the flavor's texture into the bowl.
        /// </summary>
        public void PourFlavor()
        {
            m_isPour = true;

            m_accEnable = false;

            m_flavorBag.GetComponent<SpriteTouch>().enabled = false;

            GuideManager.Instance.RemoveAllGuides();

            m_flavorScrollView.transform.Find("Viewport").gameObject.GetComponent<Mask>().enabled = true;
            m_flavorScrollView.GetComponent<DragItemScrollViewController>().scrollEnable = false;

            m_flavorScrollView.GetComponent<UIEffect>().disAppear(true);

                Transform cap = m_flavorBag.transform.Find("Cap");
                if (cap)
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bottle_open);
                    // The cap moves to world position (0, 10) over 0.6 s.
                    cap.DOMove(new Vector3(0, 10f), 0.6f);
                }

            // A new particle object is created for each pour and placed under the bag's parent.
            GameObject gmPrefab = (GameObject)Resources.Load("ccats/Prefab/Cottonsugar");
            GameObject particle = Object.Instantiate(gmPrefab);
            particle.GetComponent<Particle2DSystem>().configValues.texture = Resources.Load("ccats/Texture/gummycandy/jello" + m_flavorIndex) as Texture2D;
            particle.transform.SetParent(m_flavorBag.transform.parent, false);
            particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";

            // add flavor ingredient
			PourIngredient pourIngredient = m_flavorBag.GetComponent<PourIngredient>();
			pourIngredient.onPouring = () => {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pour_cereal);

                particle.transform.position = m_flavorBag.GetComponent<PourIngredient>().triggle.transform.position;
                particle.GetComponent<Particle2DSystem>().Play();

                m_bowl.GetComponent<Container>().AddFood("ccats/gummycandy/flavor/bowl/jello" + m_flavorIndex + "_1.png", m_bowMat, true,3, new Vector3(0, -0.2f, 0));
			};
			// Finishing clears m_isPour, counts the pour (m_addCount becomes 1 after the first),
			// stops the particles and brings out the kettle.
			pourIngredient.onPourFinish = () => {
                m_isPour = false;

				m_addCount++;
                particle.GetComponent<Particle2DSystem>().Stop(false);

                FinishAddIngredient(0);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_kids_laughing1);
			};
			pourIngredient.DoPourIngredient();
        }

        /// <summary>
        /// Step 0 (flavor poured) shows the kettle; step 1 (water poured) sets up stirring; other
        /// values do nothing.
        /// </summary>
        private void FinishAddIngredient(int step)
        {
            if (step == 0)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);
                m_water.SetActive(true);
            }
            else if (step == 1)
            {
                ShowSpoon();
            }
        }
#endregion
	}
}
