/*
 * Runs a donut step in which a large batter bowl is dragged onto small bowls, each small bowl gets
 * a flavor color poured by tilting the device, and then it is stirred with a spoon. Start wires
 * the drag and hover callbacks, and OnToolHoverCollision starts PourBatter. FinishedPourBatter
 * counts pours, and after the fifth it hides the large bowl and brings the first small bowl
 * forward with the flavor list. OnFlavorSelected arms the accelerometer check in Update, which
 * calls PourFlavor, whose finish calls ShowSpoon. The stirring finish then shows the next bowl or,
 * after five rounds, calls OnNextStep. The flags m_isPouring and m_isPour block a second pour
 * while one is running.
 */
namespace DonutPage
{
	using UnityEngine;
    using DG.Tweening;
    using System.Collections.Generic;

    public class MixFlavorLayer : BaseLayer
    {

        public GameObject m_smallBowls;//多个小碗
        public GameObject m_bowl;//一个大碗
        public GameObject m_spoon;//搅拌棒
        public GameObject m_flavorScrollview;//口味颜色选择
        public GameObject m_flavorBottle;//选择颜色的口味，紧贴碗
        public GameObject m_mixBowlCount;

        /// <summary>
        /// Indexed by the hovered small bowl's BaseObject tag, so tags must lie in 0..4; a bowl
        /// already marked is ignored on later hovers.
        /// </summary>
        private bool[] m_fulled = new bool[5];
        private GameObject m_curFlavorBottle;
        private GameObject m_curBowl;
        public Material m_bowlMat;
        public Material m_bowlSmallMat;
        /// <summary>
        /// One material copy per child of m_smallBowls, so each small bowl can be tinted on its
        /// own. Batter pours index it by m_pourCount and flavor pours by m_mixCount.
        /// </summary>
        private List<Material> m_bowlSmallMats;

        /// <summary>
        /// Batter pours finished and stirring rounds finished; five of each ends their phase.
        /// </summary>
        private int m_pourCount = 0;
        private int m_mixCount = 0;
        /// <summary>
        /// Zero-based tag of the chosen flavor item; asset paths use it plus one, e.g. tag 2 gives
        /// "color3_1.png".
        /// </summary>
        private int m_flavorIndex;
        /// <summary>
        /// 加速计
        /// </summary>
        private bool m_accEnable;
        private Vector3 m_startAcc = Vector3.zero;
        private int m_accCount = 0;
        private int m_accStep = 0;
        /// <summary>
        /// m_isPour is true from a tilt-pour until the flavor pour finishes and makes
        /// OnFlavorSelected send drops back; m_isPouring is true during a batter pour and makes
        /// bowl hovers do nothing.
        /// </summary>
        private bool m_isPour = false;
        private bool m_isPouring;
        protected override void Start()
        {
            base.Start();
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight, 0f, 1f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_pour_donut_mixture, 0.5f, 1f);

            this.m_bowlSmallMats = new List<Material>();
            for (int i = 0; i < m_smallBowls.transform.childCount; i++)
            {
                this.m_bowlSmallMats.Add(Instantiate(m_bowlSmallMat));
            }
            // The bowl and spoon share the same hover and drag handlers, which tell the tools
            // apart by comparing against m_spoon.
            m_bowl.GetComponent<CollisionSpriteTool>().m_onHoverCollisions = OnToolHoverCollision;
            m_bowl.GetComponent<CollisionSpriteTool>().m_onHoverOutCollisions = OnToolHoverOutCollision;
            m_bowl.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_bowl.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;

            m_spoon.GetComponent<CollisionSpriteTool>().m_onHoverCollisions = OnToolHoverCollision;
            m_spoon.GetComponent<CollisionSpriteTool>().m_onHoverOutCollisions = OnToolHoverOutCollision;

            m_spoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
            // Once the large bowl has appeared, a guide points from it to the first small bowl.
            m_bowl.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                GuideManager.Instance.ShowGuideMove(m_bowl.transform.position, m_smallBowls.transform.GetChild(0).position, true, 0f);
            };
            // Runs after the bowl tweens home: it restores the default sort layer and re-enables
            // dragging, which OnToolHoverCollision turned off when a pour began.
            m_bowl.GetComponent<SpriteDrag>().OnTweenBackAction += delegate (SpriteDrag drag)
            {
                drag.gameObject.GetComponent<SortLayerManager>().SetSortLayer("Default");
                drag.enabled = true;
                drag.canDrag = true;
            };

            m_bowl.GetComponent<Container>().AddFood("ccats/donut/batter/stir5.png", this.m_bowlMat, false, 3f, Vector2.zero);
            m_flavorScrollview.GetComponent<DragItemScrollViewController>().onDragActionTriggerEvent += OnFlavorSelected;
            // Starting to drag another flavor item stops tilt detection and levels the bottle, so
            // Update cannot pour while a new choice is being made.
            m_flavorScrollview.GetComponent<DragItemScrollViewController>().m_onDragBegin += delegate (GameObject go)
           {
               m_accEnable = false;
               m_flavorBottle.transform.localEulerAngles = Vector3.zero;
           };

            // Tilt detection resumes only if a bottle is already loaded and shown; an empty drop
            // leaves it off.
            m_flavorScrollview.GetComponent<DragItemScrollViewController>().m_onDragEnd += delegate (GameObject go)
            {
                if (m_flavorBottle.activeSelf && m_curFlavorBottle != null)
                {
                    m_accEnable = true;

                }
            };


            m_spoon.SetActive(true);
            // The spoon is active but cannot be dragged until its show effect ends and the handler
            // below re-enables it.
            m_spoon.GetComponent<SpriteDrag>().enabled = false;
            m_spoon.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                m_spoon.GetComponent<SpriteDrag>().enabled = true;
            };
        }
        /// <summary>
        /// Polls the accelerometer each frame while armed. An x reading of -0.5 passes the -0.3
        /// threshold and pours; -0.2 does nothing. The flag is cleared before PourFlavor so the
        /// pour starts only once.
        /// </summary>
        void Update()
        {

            if (!m_accEnable)
                return;

            Vector3 newAcc;
            newAcc = Input.acceleration;
            if (newAcc.x < 0 && newAcc.x < -0.3f)
            {
                m_accEnable = false;
                PourFlavor();
            }
            else
            {

            }
        }
        public void OnDragBegin(SpriteDrag drag)
        {
            // Moves the dragged tool to the "Tool" sorting layer; the bowl's tween-back handler
            // puts it back on "Default".
            drag.gameObject.GetComponent<SortLayerManager>().SetSortLayer("Tool");
        }
        public void OnDragEnd(SpriteDrag drag)
        {
            // Stops the stirring loop in case the spoon was released while still over a bowl, then
            // tweens the tool back to its start.
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
            GameObject item = drag.gameObject;
            drag.BackPosition(true);
        }

        /// <summary>
        /// For the spoon, flag 0 means the idle sprite and 1 the stirring sprite. The loop sound
        /// and sprite change only on first contact, but every hover call forwards DoMix(true) to
        /// the mixer.
        /// </summary>
        public void OnToolHoverCollision(Collider2D col, SpriteDrag drag)
        {

            GameObject go = col.gameObject;
            int flag = drag.gameObject.GetComponent<BaseObject>().flag;
            if (drag.gameObject == m_spoon)
            {

                if (flag == 0)
                {
                    AudioManager.Instance.PlayMusic(SoundConifgs.Sound_liquid_mix, 1f, true, false);
                    drag.gameObject.GetComponent<DynamicAsset>().url = "ccats/donut/tool/spoon-1.png";

                    drag.gameObject.GetComponent<BaseObject>().flag = 1;
                }
                MixMananger.Instance.DoMix(true);
                return;
            }
            // For the large bowl, a pour needs its flag at 0, no batter pour running and an
            // unfilled target. The target is then marked and dragging is switched off until the
            // bowl returns home.
            if (flag == 0)
            {
                if (m_isPouring)
                    return;
                int tag = col.gameObject.GetComponent<BaseObject>().tag;
                if (!m_fulled[tag])
                {
                    m_fulled[tag] = true;
                    GuideManager.Instance.RemoveAllGuides();
                    go.GetComponent<BaseObject>().flag = 1;
                    drag.enabled = false;
                    drag.canDrag = false;
                    PourBatter(go);
                }
            }


        }
        /// <summary>
        /// Leaving a bowl with the spoon stops the sound and restores the idle sprite if it was
        /// stirring; the large bowl leaving is ignored.
        /// </summary>
        public void OnToolHoverOutCollision(Collider2D col, SpriteDrag drag)
        {
            if (drag.gameObject == m_spoon)
            {
                AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
                int flag = drag.gameObject.GetComponent<BaseObject>().flag;
                if (flag == 1)
                {
                    drag.gameObject.GetComponent<DynamicAsset>().url = "ccats/donut/tool/spoon-2.png";
                    drag.gameObject.GetComponent<BaseObject>().flag = 0;
                }
                return;
            }
        }

        /// <summary>
        /// Points the bowl's PourIngredient at the chosen small bowl, which is enlarged to 0.8
        /// during the pour and shrunk to 0.6 afterwards.
        /// </summary>
        void PourBatter(GameObject toBowl)
        {
            m_isPouring = true;
            PourIngredient toolPour = m_bowl.GetComponent<PourIngredient>();
            toolPour.target = toBowl;
            toBowl.transform.DOScale(Vector3.one * 0.8f, 0.5f);
            toolPour.onPouring = () =>
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_sauce, 0f, 1f);
                m_bowl.transform.Find("Batter").gameObject.SetActive(true);
                // The large bowl empties by ten percent per pour: the first pour passes 10, the
                // fifth 50.
                m_bowl.GetComponent<Container>().PourFoodPercent(m_pourCount * 10 + 10, 0f, true, 2.5f);


                // m_pourCount is read here before FinishedPourBatter increments it, so the nth
                // pour uses material n-1.
                toBowl.GetComponent<Container>().AddFood("ccats/donut/batter/batter.png", m_bowlSmallMats[m_pourCount], true, 3f, new Vector3(0.2f, -0.1f));

            };
            toolPour.onPourFinish = () =>
            {
                m_bowl.transform.Find("Batter").gameObject.SetActive(false);
                // FinishedPourBatter runs before m_isPouring is cleared, so no hover can start
                // another pour in between.
                FinishedPourBatter();
                toBowl.transform.DOScale(Vector3.one * 0.6f, 0.5f);
                m_isPouring = false;
            };
            toolPour.DoPourIngredient();
        }
        /// <summary>
        /// 完成将batter倒入5个小碗
        /// </summary>
        void FinishedPourBatter()
        {
            m_pourCount++;
            // After the fifth pour the large bowl leaves and the first small bowl is brought
            // forward; before that, the bowl tweens home and its tween-back handler lets it be
            // dragged again.
            if (m_pourCount == 5)
            {
                m_bowl.GetComponent<UIEffect>().disAppear(true);
                ShowSmallBowl(0);
                m_flavorScrollview.SetActive(true);

                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_dye_donuts_mixture_colors, 0.5f, 1f);
            }
            else
            {
                SpriteDrag drag = m_bowl.GetComponent<SpriteDrag>();
                drag.BackPosition(true);
            }

        }

        #region 搅拌

        /// <summary>
        /// Shows the spoon for the current bowl and configures the shared MixMananger. Reset comes
        /// first so settings from the previous round do not carry over.
        /// </summary>
        void ShowSpoon()
        {
            m_mixBowlCount.SetActive(true);
            // The counter shows the round in progress, 1 to 5, so it adds one to the finished
            // count.
            m_mixBowlCount.GetComponent<MixBowlCount>().UpdateCount(m_mixCount + 1);
            m_spoon.SetActive(true);
            m_spoon.GetComponent<BaseObject>().flag = 0;
            m_spoon.GetComponent<DynamicAsset>().url = "ccats/donut/tool/spoon-2.png";
            m_spoon.GetComponent<UIEffect>().show();
            MixMananger.Instance.Reset();
            MixMananger.Instance.m_mixture = this.m_curBowl.GetComponent<Container>().foodRoot;
            MixMananger.Instance.m_mixStartIndex = 0;
            MixMananger.Instance.m_mixNumbs = 4;
            MixMananger.Instance.m_mixSpeed = 100;
            MixMananger.Instance.m_mixRotateSpeed = 0;

            // Frame path for the chosen flavor; flavor index 0 gives
            // "ccats/donut/flavor/batter/1_", from which the mixer takes four frames starting at
            // 0.
            MixMananger.Instance.m_mixPath = "ccats/donut/flavor/batter/" + (m_flavorIndex + 1) + "_";
            MixMananger.Instance.m_mixtureOrderLayer = this.m_curBowl.GetComponent<Container>().m_sortingLayerName;
            MixMananger.Instance.onMixCallbackEvent = (int step) =>
            {
                // The "keep stirring" voice plays only at step 1 of the first round.
                if (step == 1 && m_mixCount == 0)
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_keep_stir, 0f, 1f);
                }
            };
            MixMananger.Instance.onMixFinishEvent = () =>
            {
                m_mixCount++;
                m_spoon.GetComponent<SpriteDrag>().enabled = false;

                Debug.LogError("================stop mix====");
                AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
                m_spoon.GetComponent<UIEffect>().disAppear(true);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob(), 0f, 1f);
                // The fifth finished round moves on to the next step; otherwise the flavor list
                // returns and the next small bowl, at child index m_mixCount, is brought forward.
                if (m_mixCount >= 5)
                {
                    OnNextStep(2f, -1);

                }
                else
                {
                    ShowScrollView();
                    ShowSmallBowl(m_mixCount);
                }
            };
        }
        #endregion

        /// <summary>
        /// Called when a flavor item is dropped on its target. It loads the fixed m_flavorBottle
        /// with that color, stores the choice for the current round in GameDatas, and arms tilt
        /// detection.
        /// </summary>
        void OnFlavorSelected(GameObject go, Collider2D col)
        {
            // While a flavor pour runs, drops are sent back to the list unchanged.
            if (m_isPour)
            {
                go.GetComponent<UGUIDrag>().BackPosition();
                return;
            }
            go.SetActive(false);
            m_flavorBottle.SetActive(true);
            m_flavorBottle.GetComponent<SpriteTouch>().enabled = true;
            m_flavorBottle.transform.localPosition = new Vector3(0.6f, -0.17f, 0f);
            GuideManager.Instance.ShowGuideDisplay("tilt", m_flavorBottle.transform.position + new Vector3(-1f, 1f), true, 0f, Vector2.zero, Vector3.zero);
            m_accEnable = true;
            m_accStep = 1;
            m_flavorIndex = go.GetComponent<BaseObject>().tag;
            GameDatas.Instance.m_flavorsIndex[m_mixCount] = m_flavorIndex;
            // A previously chosen item is shown again and tweened back into the list before the
            // new one replaces it.
            if (m_curFlavorBottle != null)
            {
                m_curFlavorBottle.SetActive(true);
                m_curFlavorBottle.transform.position = m_flavorBottle.transform.position;
                m_curFlavorBottle.GetComponent<UGUIDrag>().BackPosition();

            }
            go.transform.position = m_flavorBottle.transform.position;
            m_curFlavorBottle = go;
            GuideManager.Instance.RemoveGuideMove(-1);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice(), 0f, 1f);
            m_flavorBottle.SetActive(true);
            m_flavorBottle.GetComponent<DynamicAsset>().url = "ccats/donut/flavor/bottle/color" + (m_flavorIndex + 1) + "_1.png";
            Transform cap = m_flavorBottle.transform.Find("Cap");
            if (cap)
            {
                cap.GetComponent<DynamicAsset>().url = "ccats/donut/flavor/bottle/color" + (m_flavorIndex + 1) + "_2.png";
                cap.transform.localPosition = m_flavorBottle.transform.Find("cappos").localPosition;
            }
            // The dropped list item stays hidden while m_flavorBottle shows its color;
            // PourFlavor's finish, or the next selection, returns it.
            m_curFlavorBottle.SetActive(false);

        }

        /// <summary>
        /// Out-of-range indexes are ignored. The chosen bowl becomes m_curBowl and, after a 0.5
        /// second delay added by PrependInterval, moves to (0, -2.2) at full scale before the
        /// flavor list is shown; the other bowls slide to x = 10.
        /// </summary>
        void ShowSmallBowl(int index)
        {
            if (index >= m_smallBowls.transform.childCount)
                return;
            foreach (Transform item in m_smallBowls.transform)
            {
                if (item == m_smallBowls.transform.GetChild(index))
                {
                    m_curBowl = item.gameObject;
                    Sequence seq = DOTween.Sequence();
                    seq.Append(item.DOMove(new Vector3(0f, -2.2f), 0.5f));
                    seq.Join(item.DOScale(Vector3.one, 0.5f));
                    seq.AppendCallback(() =>
                    {
                        ShowScrollView();
                    });
                    seq.PrependInterval(0.5f);
                }
                else
                    item.DOMoveX(10f, 0.5f);
            }

        }
        /// <summary>
        /// 显示口味列表
        /// </summary>
        void ShowScrollView()
        {
            // Enables horizontal scrolling and item dragging and turns the viewport mask off;
            // PourFlavor reverses all three.
            m_flavorScrollview.SetActive(true);
            m_flavorScrollview.GetComponent<UIEffect>().show();
            m_flavorScrollview.GetComponent<UnityEngine.UI.ScrollRect>().horizontal = true;
            m_flavorScrollview.GetComponent<DragItemScrollViewController>().scrollEnable = true;
            m_flavorScrollview.transform.Find("Viewport").gameObject.GetComponent<UnityEngine.UI.Mask>().enabled = false;
        }
        /// <summary>
        /// 给当前碗里倒
        /// </summary>
        public void PourFlavor()
        {
            m_isPour = true;
            m_accEnable = false;
            m_flavorBottle.GetComponent<SpriteTouch>().enabled = false;
            GuideManager.Instance.RemoveAllGuides();
            m_flavorScrollview.GetComponent<UnityEngine.UI.ScrollRect>().horizontal = false;
            m_flavorScrollview.GetComponent<UIEffect>().disAppear(true);
            m_flavorScrollview.transform.Find("Viewport").gameObject.GetComponent<UnityEngine.UI.Mask>().enabled = true;
            m_flavorScrollview.GetComponent<DragItemScrollViewController>().scrollEnable = false;
            m_flavorScrollview.GetComponent<UIEffect>().disAppear(true);
            Transform cap = m_flavorBottle.transform.Find("Cap");
            if (cap)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bottle_open, 0f, 1f);
                cap.DOMove(new Vector3(0f, 10f), 0.6f);
            }
            // A particle system is created for each pour, and its texture follows the flavor:
            // index 1 loads "ccats/Texture/color2".
            GameObject prefab = Resources.Load("ccats/Prefab/CornDrop") as GameObject;
            GameObject particle = Instantiate(prefab);

            particle.GetComponent<Particle2DSystem>().configValues.texture = Resources.Load("ccats/Texture/color" + (m_flavorIndex + 1)) as Texture2D;
            particle.transform.SetParent(m_flavorBottle.transform.parent, false);
            particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
            PourIngredient toolPour = m_flavorBottle.GetComponent<PourIngredient>();
            toolPour.target = m_curBowl;
            toolPour.onPouring = () =>
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_water_drop, 0f, 1f);
                particle.transform.position = m_flavorBottle.GetComponent<PourIngredient>().triggle.transform.position;
                particle.GetComponent<Particle2DSystem>().Play();
                // The flavor layer uses this round's material, m_bowlSmallMats[m_mixCount].
                m_curBowl.GetComponent<Container>().AddFood("ccats/donut/flavor/batter/" + (m_flavorIndex + 1) + ".png", m_bowlSmallMats[m_mixCount], true, 3f, Vector2.zero);
            };
            toolPour.onPourFinish = () =>
            {
                particle.GetComponent<Particle2DSystem>().Stop(false);
                if (m_curFlavorBottle != null)
                {
                    m_curFlavorBottle.SetActive(true);
                    m_curFlavorBottle.transform.position = m_flavorBottle.transform.position;
                    m_curFlavorBottle.GetComponent<UGUIDrag>().BackPosition();

                }

                // Clearing the selection and m_isPour before ShowSpoon lets the next round choose
                // a flavor again.
                m_curFlavorBottle = null;
                m_isPour = false;
                ShowSpoon();
            };
            toolPour.DoPourIngredient();
        }
    }
}
