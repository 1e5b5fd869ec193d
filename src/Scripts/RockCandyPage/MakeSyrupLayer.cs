/*
 * Runs the syrup-making step as a chain of stages. The player picks a flavor bottle from a scroll
 * view and tilts the device to pour it, then adds water from a kettle and squeezes a lemon, then
 * stirs the pot with a spoon. m_addCount counts finished additions. The flavor pour brings it to 1
 * and reveals the water and lemon. Whichever later addition brings it to exactly 3 starts
 * stirring. Stirring is delegated to the shared MixMananger, and its finish callback advances the
 * page. The chosen flavor index is written to GameDatas so the later syrup and candy layers can
 * build matching asset paths.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace RockCandyPage
{
    public class MakeSyrupLayer : BaseLayer
    {
        public GameObject m_flavorScrollView;
        public GameObject m_stove;
        public GameObject m_pot;
        public GameObject m_water;
        public GameObject m_LemonPlate;
        public GameObject m_Lemon;
        public GameObject m_lemonButton;
        public GameObject m_flavorBottle;
        public GameObject m_spoon;
        public GameObject m_progress;
        public Material m_bowMat;

        private GameObject m_curFlavorBottle;

        private int m_addCount;
        private int m_flavorIndex;
        private int m_lemonAddCount;

        private Vector3 m_startAcc = new Vector3();

        private bool m_accEnable;
        private int m_accCount;
        private int m_accStep;

        private bool m_isPour;

        /// <summary>
        /// Matched against the integer BaseObject.tag of dragged objects, so the declaration order
        /// fixes the values: eMixToolNormal=0, eMixTollElectric=1, eSpoon=2, eLemon=3, eWater=4.
        /// </summary>
        private enum IngredientTag
        {
            eMixToolNormal,
            eMixTollElectric,
            eSpoon,
            eLemon,
            eWater
        }

        protected override void Start()
        {
            base.Start();

            ModuleManager.Instance.EnterModule("food1.0_core_rockcandy");

            // Water and lemon share one drop handler, which branches on their tag.
            m_water.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
            m_Lemon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;

            m_water.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_Lemon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;

            m_water.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
            m_Lemon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;

            ShowFlavorScrollView();

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_rockcandies, 0.5f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_make_together, 3);
        }

        /// <summary>
        /// Tilt-to-pour: polled only while m_accEnable is set. m_accEnable is set once a flavor
        /// bottle is placed.
        /// </summary>
        protected void Update()
        {
            if (!m_accEnable)
                return;
            Vector3 acc = Input.acceleration;
            if (acc.x < 0)
            {
                if (acc.x < -0.3f)
                {
                    // Clearing the flag before pouring makes a sustained tilt trigger PourFlavor
                    // once, not every frame.
                    m_accEnable = false;
                    PourFlavor();
                }
            }

        }

        //加入味道
        private void ShowFlavorScrollView()
        {
            m_flavorScrollView.SetActive(true);
            var scrollVC = m_flavorScrollView.GetComponent<CandyBottleScrollViewController>();
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bar_in);
            // Picking up a bottle from the list suspends tilt pouring and straightens the placed
            // bottle, so a tilt during the drag cannot pour.
            scrollVC.m_onDragBegin += (go) => {
                //倒汁加速度失效
                m_accEnable = false;
                m_flavorBottle.transform.localEulerAngles = Vector3.zero;
            };
            scrollVC.m_onDragEnd += (go) => {
                // Tilt is re-armed only if a bottle is already placed; dropping with nothing
                // placed leaves pouring off.
                if (m_flavorBottle.activeSelf)
                {
                     m_accEnable = true;
                }
            };
            // Dropping a list item on its target swaps it into the shared m_flavorBottle. The list
            // item is hidden, the bottle shows the chosen flavor, and any previously chosen item
            // is returned to the list.
            scrollVC.onDragActionTriggerEvent += (go, col) =>
            {
                // While a pour is running, the flavor cannot be changed, so the item is sent back.
                if (m_isPour)
                {
                    go.GetComponent<UGUIDrag>().BackPosition();
                    return;
                }
               
                go.SetActive(false);
                m_flavorBottle.SetActive(true);
                GuideManager.Instance.ShowGuideDisplay("tilt", m_flavorBottle.transform.position + new Vector3(-1, 1));
                m_accEnable = true;
                m_accStep = 1;

                // Stored globally because PourSyrupLayer and StickCandyLayer read
                // GameDatas.Instance.m_flavorIndex to build their own paths.
                m_flavorIndex = go.GetComponent<BaseObject>().tag;
                GameDatas.Instance.m_flavorIndex = m_flavorIndex;
                if (m_curFlavorBottle != null)
                {
                    m_curFlavorBottle.SetActive(true);
                    m_curFlavorBottle.transform.position = m_flavorBottle.transform.position;
                    m_curFlavorBottle.GetComponent<UGUIDrag>().BackPosition();
                }
                go.transform.position = m_flavorBottle.transform.position;
                m_curFlavorBottle = go;
                GuideManager.Instance.RemoveGuideMove(-1);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice());
                m_flavorBottle.SetActive(true);
                // Asset names are 1-based: flavor tag 0 loads ".../bottle/1.png".
                m_flavorBottle.GetComponent<DynamicAsset>().url = "soltevan/rockcandy/flavor/bottle/" + (m_flavorIndex + 1) + ".png";
                Transform cap = m_flavorBottle.transform.Find("Cap");
                // Puts the cap back at the "cappos" marker, since PourFlavor moves the cap away.
                if (cap)
                    cap.transform.localPosition = m_flavorBottle.transform.Find("cappos").localPosition;
                m_curFlavorBottle.SetActive(false);
            };
            // The int overload excludes the upper bound, so index is 0 or 1. The guide
            // demonstrates with one of the first two items, whose image is ".../1..." or
            // ".../2...".
            int index = Random.Range(0, 2);
            string imagePath = scrollVC.m_pathPre + (1 + index) + scrollVC.m_pathSuf;
            GuideManager.Instance.LoadTexute(imagePath);
            // The guide move waits until the list has finished showing, so the item's position
            // read here is its final one.
            scrollVC.onFinishShow += () =>
            {
                GameObject item = scrollVC.GetItem(index);
                Vector3 from = item.transform.position;
                var to = m_pot.transform.position + new Vector3(0, 0.5f);
                GuideManager.Instance.ShowGuideMove(imagePath, from, to);
            };
        }

        //搅拌
        private void ShowSpoon()
        {
            // Stirring is driven by hover events: each hover frame of the spoon over the pot
            // advances the mix.
            CollisionSpriteTool spone = m_spoon.GetComponent<CollisionSpriteTool>();
            spone.m_onHoverCollisions += OnToolHoverCollision;
            spone.m_onHoverOutCollisions += OnToolHoverOutCollision;

            m_spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnSpriteDragToolEnd;

            // MixMananger is a shared singleton, so it is reset before this layer's settings are
            // applied.
            MixMananger.Instance.Reset();
            MixMananger.Instance.m_mixture = m_pot.GetComponent<Container>().foodRoot;
            MixMananger.Instance.m_mixStartIndex = -1;
            MixMananger.Instance.m_mixNumbs = 3;
            MixMananger.Instance.m_mixSpeed = 300;
            MixMananger.Instance.m_mixRotateSpeed = 0;
            // Prefix for this flavor's stirred-syrup frames, e.g. flavor 0 gives
            // ".../pot_water1_". PourSyrupLayer later loads "pot_water1_2.png" from the same
            // prefix.
            MixMananger.Instance.m_mixPath = "soltevan/rockcandy/flavor/syrup/pot_water" + (m_flavorIndex + 1) + "_";
            MixMananger.Instance.m_material = m_bowMat;
            MixMananger.Instance.m_mixtureOrderLayer = m_pot.GetComponent<Container>().m_sortingLayerName;
            // On finish, dragging is disabled and the stirring loop is stopped before the UI
            // leaves. The next step follows after 2 seconds.
            MixMananger.Instance.onMixFinishEvent = delegate()
            {
                Debug.Log("========mix finished =======");
                m_spoon.GetComponent<SpriteDrag>().enabled = false;
                AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);

                //搅拌完成  UI分别消失
                m_progress.GetComponent<UIEffect>().disAppear(true);
                m_spoon.GetComponent<UIEffect>().disAppear(true);

                OnNextStep(2f);
            };
            // An extra voice line plays when the mix reports step 2.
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
        /// Hides the list and replaces the m_flavorBottle reference with the dropped object.
        /// </summary>
        public void OnFlavorBottleActionTrigger(GameObject go, Collider2D col)
        {
            m_flavorScrollView.SetActive(false);
            m_flavorBottle = go;
        }

        public void OnDragBegin(SpriteDrag go)
        {
            // Raised to the "Tool" layer while dragged; OnDragEnd restores "Default".
            go.GetComponent<SortLayerManager>().SetSortLayer("Tool");
            int tag = go.GetComponent<BaseObject>().tag;
            // Only the mix-tool tags (0 and 1) go through RewardManager. If Requeset returns true,
            // the tool is sent back to its start instead of being dragged.
            if (tag == (int)IngredientTag.eMixToolNormal || tag == (int)IngredientTag.eMixTollElectric)
            {
                //判断是否符合添加条件
                RewardManager rewardMgr = gameObject.GetComponent<RewardManager>();
                if (rewardMgr != null)
                {
                    bool request = rewardMgr.Requeset(go.gameObject, go.GetComponent<BaseObject>().tag);
                    Debug.Log("======request===" + request);
                    if (request)
                    {
                        go.GetComponent<SpriteDrag>().BackPosition(true);
                    }
                }
            }
        }

        public void OnDragEnd(SpriteDrag go)
        {
            // PrependInterval delays the layer reset by backDuring seconds, so the object stays on
            // "Tool" while it animates back.
            Sequence sq = DOTween.Sequence();
            sq.AppendCallback(() =>
                {
                    go.GetComponent<SortLayerManager>().SetSortLayer("Default");
                });
            sq.PrependInterval(go.backDuring);
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
        }

        private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {
            GameObject go = dragSprite.gameObject;
            int tag = go.GetComponent<BaseObject>().tag;
            Debug.Log("==========tag==" + tag);
            // These static flags are set while any pour or egg crack is in progress. The dropped
            // item returns, and its drag is re-enabled only after its return time plus 0.1 s.
            if ((PourIngredient.isPouring) || (CrackEgg.isCracking))
            {
                dragSprite.BackPosition(true);
                Sequence sq = DOTween.Sequence();
                sq.AppendInterval(dragSprite.backDuring + 0.1f);
                sq.AppendCallback(() =>
                    {
                        dragSprite.enabled = true;
                    });
                return;
            }
            // Dropped ingredients move to the "Make" layer, as does any Container content they
            // carry.
            go.GetComponent<SpriteRenderer>().sortingLayerName = "Make";
            Container c = go.GetComponent<Container>();
            if (c != null)
                c.SetSortLayer("Make");
            if (tag == (int)IngredientTag.eWater)
            {
                GameObject particleWater;
                // The particle objects are looked up by name under this layer and created only on
                // the first pour. Repeated water pours reuse them.
                if (transform.Find("waterParticle"))
                    particleWater = transform.Find("waterParticle").gameObject;
                else
                {
                    particleWater = Instantiate(Resources.Load("soltevan/Prefab/Water") as GameObject);
                    particleWater.name = "waterParticle";
                    particleWater.transform.SetParent(transform, false);
                }
                particleWater.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
                GameObject particleWaterDrop;
                if (transform.Find("dropParticle"))
                    particleWaterDrop = transform.Find("dropParticle").gameObject;
                else
                {
                    particleWaterDrop = Instantiate(Resources.Load("soltevan/Prefab/WaterDrop") as GameObject);
                    particleWaterDrop.name = "dropParticle";
                    particleWaterDrop.transform.SetParent(transform, false);
                }
                particleWaterDrop.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";

                PourIngredient p = go.GetComponent<PourIngredient>();
                // During the pour, the kettle switches to its tilted image and a water layer is
                // added to the pot. Both particle systems start at the spout trigger position.
                p.onPouring = () =>
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_juice);
                    go.GetComponent<DynamicAsset>().url = "soltevan/Ingredient/kettle2.png";
                    m_pot.GetComponent<Container>().AddFood("soltevan/Ingredient/inbowl/water1.png", m_bowMat, true, 3);
                    particleWater.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
                    particleWater.GetComponent<Particle2DSystem>().Play();
                    particleWaterDrop.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
                    particleWaterDrop.GetComponent<Particle2DSystem>().Play();
                };
                p.onPourFinish = () =>
                {
                    particleWater.GetComponent<Particle2DSystem>().Stop();
                    particleWaterDrop.GetComponent<Particle2DSystem>().Stop();
                    // Each finished water pour counts as one addition. If this one makes the total
                    // 3, stirring starts.
                    m_addCount++;
                    if (m_addCount == 3)
                    {
                        FinishAddIngredient(1);
                    }
                    go.GetComponent<DynamicAsset>().url = "soltevan/Ingredient/kettle0.png";
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good);
                };
                p.DoPourIngredient();
            }
            else if (tag == (int)IngredientTag.eLemon)
            {
                // The dragged lemon is replaced by a tappable lemon button; squeezing continues in
                // OnLemonClick.
                m_lemonButton.SetActive(true);
                Object.Destroy(go.gameObject);
                m_LemonPlate.GetComponent<UIEffect>().disAppear(true);
                GuideManager.Instance.ShowGuideTouch(m_lemonButton.transform.position);
            }

        }

        /// <summary>
        /// The spoon's BaseObject.flag marks whether it is in the pot. The first hover frame only
        /// switches to the in-pot image and sets flag 1. Later frames each call DoMix.
        /// </summary>
        public void OnToolHoverCollision(Collider2D col, SpriteDrag drag)
        {
            GameObject go = drag.gameObject;
            BaseObject bo = go.GetComponent<BaseObject>();
            int tag = bo.tag;
            if (tag == (int)IngredientTag.eSpoon)
            {
                if (bo.flag == 0)
                {
                    go.GetComponent<DynamicAsset>().url = "soltevan/tool/stove/spoon1.png";
                    bo.flag = 1;
                }
                else
                {
                    AudioManager.Instance.PlayMusic(SoundConifgs.Sound_liquid_mix);
                    MixMananger.Instance.DoMix();

                    // The ShowSpoon settings give 3 × 300 = 900 steps in total. The division is in
                    // float, so mixCurrentCount 450 shows 50%.
                    float mixTotle = MixMananger.Instance.m_mixNumbs * MixMananger.Instance.m_mixSpeed;
                    m_progress.GetComponent<Progress>().UpdateManualPercent((100 * MixMananger.Instance.mixCurrentCount / mixTotle));
                }
            }
        }

        public void OnToolHoverOutCollision(Collider2D col, SpriteDrag drag)
        {
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
            GameObject go = drag.gameObject;
            BaseObject bo = go.GetComponent<BaseObject>();
            int tag = bo.tag;
            // Resetting the flag makes the next entry into the pot again start with the image
            // switch instead of mixing.
            if (tag == (int)IngredientTag.eSpoon && bo.flag == 1)
            {
                go.GetComponent<DynamicAsset>().url = "soltevan/tool/stove/spoon0.png";
                bo.flag = 0;
            }
        }

        /// <summary>
        /// Releasing the spoon stops the stirring sound.
        /// </summary>
        public void OnSpriteDragToolEnd(SpriteDrag drag)
        {
            Debug.Log("========OnSpriteDragToolEnd =======");
            GameObject go = drag.gameObject;
            int tag = go.GetComponent<BaseObject>().tag;
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
        }

        /// <summary>
        /// Each tap is one squeeze. Taps 1 and 2 advance the image to lemon2.png and then
        /// lemon3.png, and each drops juice particles after 0.3 s. Tap 2 also ends the lemon stage.
        /// </summary>
        public void OnLemonClick()
        {
            m_lemonAddCount++;
            GuideManager.Instance.RemoveAllGuides();
            Debug.Log("=========m_lemonAddCount " + m_lemonAddCount);
            if (m_lemonAddCount <= 2)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_water_drop);
                m_lemonButton.GetComponent<DynamicAsset>().url = "soltevan/Ingredient/lemon" + (m_lemonAddCount + 1) + ".png";
                // A new particle object is created per tap and parented to this layer.
                var particle = Object.Instantiate(Resources.Load("soltevan/Prefab/CornDrop") as GameObject);
                particle.GetComponent<Particle2DSystem>().configValues.texture = Resources.Load("soltevan/Texture/lemon_drop") as Texture2D;
                particle.transform.SetParent(transform);
                particle.GetComponent<Particle2DSystem>().sortingOrder = 3;
                particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
                particle.transform.position = m_lemonButton.transform.position;
                var sequence = DOTween.Sequence();
                sequence.AppendInterval(0.3f);
                sequence.AppendCallback(() =>
                    {
                        particle.GetComponent<Particle2DSystem>().Play();
                    });
            }
            if (m_lemonAddCount == 2)
            {
                // Whether this addition is the third is decided now, at tap time, not when the
                // delayed callback runs.
                bool last = ++m_addCount == 3;
                // Touch is disabled here, so later taps are not expected. A count above 2 would
                // match neither branch.
                m_lemonButton.GetComponent<SpriteTouch>().enabled = false;
                m_lemonButton.GetComponent<SpriteTouchScale>().enabled = false;
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob());
                var sequence = DOTween.Sequence();
                sequence.PrependInterval(1.3f);
                // After 1.3 s, the lemon slides off to world x = 12 over 1 s. It is destroyed
                // afterwards, and stirring starts then if this was the third addition.
                sequence.Append(m_lemonButton.transform.DOMove(new Vector3(12, 0, 0), 1));
                sequence.AppendCallback(() =>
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
            // m_isPour blocks swapping the bottle from the list until the pour finishes.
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
                // The cap flies to world position (0, 10), away from the bottle. Selecting a
                // bottle puts it back.
                cap.DOMove(new Vector3(0, 10), 0.6f);
            }
            GameObject pre = Resources.Load("soltevan/Prefab/Cottonsugar") as GameObject;
            GameObject particle = Instantiate(pre);
            // The falling-sugar texture is chosen by flavor, e.g. flavor 0 loads
            // "soltevan/Texture/rockcandy/1".
            particle.GetComponent<Particle2DSystem>().configValues.texture = Resources.Load("soltevan/Texture/rockcandy/" + (m_flavorIndex + 1)) as Texture2D;
            particle.transform.SetParent(m_flavorBottle.transform.parent,false);
            particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";

            PourIngredient p = m_flavorBottle.GetComponent<PourIngredient>();
            p.onPouring = () =>
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pour_cereal);
                particle.transform.position = m_flavorBottle.GetComponent<PourIngredient>().triggle.transform.position;
                particle.GetComponent<Particle2DSystem>().Play();
                m_pot.GetComponent<Container>().AddFood("soltevan/rockcandy/flavor/bowl/" + (m_flavorIndex + 1) + ".png",m_bowMat,true,3);
            };
            // Ending the flavor pour counts the first addition and reveals the water and lemon.
            p.onPourFinish = () =>
            {
                m_isPour = false;
                m_addCount++;
                particle.GetComponent<Particle2DSystem>().Stop();
                FinishAddIngredient(0);
            };
            p.DoPourIngredient();
        }

        /// <summary>
        /// Step 0 reveals the second-round ingredients and step 1 starts stirring; any other value
        /// does nothing.
        /// </summary>
        private void FinishAddIngredient(int step)
        {
            if (step == 0)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);
                m_LemonPlate.SetActive(true);
                m_water.SetActive(true);
            }
            else if (step == 1)
            {
                ShowSpoon();
            }
        }

    }
}
