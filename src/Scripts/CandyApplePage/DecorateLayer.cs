/*
 * Runs the decorating step for the finished candy apple. It builds the stick and fruit sprites
 * from the choices stored in GameDatas, then lets the player pick a category in one scroll view
 * and an item in another, and tap to place the chosen sprite. Start sets up the sprites and the
 * callbacks, and OnStart and OnEnd add and remove the UI and touch handlers. OnTypeButtonClick
 * blocks placement until OnDecorationItemClick fills m_curUtil and m_curIndex. OnFirtTouchBegin
 * then tests each tap with ContainWorldPos against m_foodShapCol. OnGameUIClick handles the Next,
 * Reset, Eat and Serve buttons.
 */
using UnityEngine;
using CandyApplePage;
using System;
using DG.Tweening;

namespace CandyApplePage
{
    public class DecorateLayer : BaseLayer
    {
        public GameObject m_typeScrollView;
        public GameObject m_decorateionScrollView;
        public GameObject m_banner;
        public GameObject m_stick;
        public GameObject m_stickMask;
        public Transform m_decorations;
        public GameObject m_foodShapCols;
        public GameObject m_fruit;
        public GameObject m_plate;
        /// <summary>
        /// The child of m_foodShapCols that matches the current shape. Taps only count as landing
        /// on the food when they hit this object or one of its descendants.
        /// </summary>
        private GameObject m_foodShapCol;
        public ScreenCaptureRect m_capture;
        /// <summary>
        /// Only true once an item has been picked in the decoration scroll view. Picking a new
        /// category or pressing Next sets it back to false.
        /// </summary>
        private bool m_canTouchDec;
        private DecorationUtil m_curUtil;
        /// <summary>
        /// Index of the picked item within its category, or -1 after a category change. It is added
        /// to m_curUtil.beginIndex to form the sprite file number.
        /// </summary>
        private int m_curIndex;

        int m_flavorIndex;
        int m_shapeIndex;
        int m_stickIndex;

        /// <summary>
        /// Set to true when Next is pressed, so a later OnStart shows Eat and Serve instead of the
        /// decorating panels.
        /// </summary>
        bool m_display;


        /// <summary>
        /// One flag per category for whether its touch guide has been shown. Only slots 0 to 2 are
        /// used, for vegetable, meat and fruit, and Reset clears them all.
        /// </summary>
        bool[] m_guidesShow = new bool[6];
        public DecorateLayer()
        {

        }
        protected override void Start()
        {
            base.Start();
            // m_flavorIndex is read from m_sauceIndex and m_shapeIndex from m_flavorIndex. The two
            // are then used as the flavor and shape folder numbers in the fruit path below.
            m_flavorIndex = GameDatas.Instance.m_sauceIndex;
            m_shapeIndex = GameDatas.Instance.m_flavorIndex;
            m_stickIndex = GameDatas.Instance.m_strawIndex;
            // Shape 0 shows the stick together with its mask copy. Any other shape hides the mask,
            // turns the stick -90 degrees onto its side and moves the fruit and collider group to
            // fit.
            if (m_shapeIndex == 0)
            {
                m_stick.GetComponent<DynamicAsset>().url = "ccats/candyapple/dec/stick/" + (GameDatas.Instance.m_strawIndex + 1) + ".png";
                m_stickMask.GetComponent<DynamicAsset>().url = "ccats/candyapple/dec/stick/" + (GameDatas.Instance.m_strawIndex + 1) + ".png";
                m_fruit.transform.localPosition = new Vector3(0, -0.87f, 0);
            }
            else
            {
                m_stick.GetComponent<DynamicAsset>().url = "ccats/candyapple/dec/stick/" + (GameDatas.Instance.m_strawIndex + 1) + ".png";
                m_stickMask.SetActive(false);
                m_stick.transform.position = new Vector3(0.93f, -0.89f);
                m_fruit.transform.localPosition = new Vector3(0, -0.67f, 0);
                m_stick.transform.localEulerAngles = new Vector3(0, 0, -90);
                m_foodShapCols.transform.localPosition = new Vector3(-0.1f, -1f, 0f);
            }
            // Flavor type 0 uses the plain sprite and any other value uses the "chocolate"
            // variant. For example, shape index 1 and flavor index 2 give ".../fruit/2/3.png" or
            // ".../fruit/2/chocolate3.png".
            if (GameDatas.Instance.m_flavorType == 0)
            {
                m_fruit.GetComponent<DynamicAsset>().url = "ccats/candyapple/flavor/fruit/" + (m_shapeIndex + 1) + "/" + ((m_flavorIndex + 1)) + ".png";

            }
            else
            {
                m_fruit.GetComponent<DynamicAsset>().url = "ccats/candyapple/flavor/fruit/" + (m_shapeIndex + 1) + "/chocolate" + ((m_flavorIndex + 1)) + ".png";
            }
            m_stick.GetComponent<DynamicAsset>().url = "ccats/candyapple/dec/stick/" + (m_stickIndex + 1) + ".png";

            // GetChild throws if m_foodShapCols has fewer than m_shapeIndex + 1 children. The
            // order of its children therefore has to match the shape numbering.
            m_foodShapCol = m_foodShapCols.transform.GetChild(m_shapeIndex).gameObject;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_time_decorate);
            m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", true);
            // The category list is fixed in place, and both scroll views forward their selections
            // to the handlers below.
            m_typeScrollView.GetComponent<TypeScrollViewController>().allowScroll = false;
            m_typeScrollView.GetComponent<TypeScrollViewController>().onItemSelected = OnTypeButtonClick;
            m_decorateionScrollView.GetComponent<ScrollViewController>().onItemSelected = OnDecorationItemClick;
        }



        // Update is called once per frame
        protected void Update()
        {

        }

        /// <summary>
        /// Handlers added here are removed in OnEnd, so each OnStart needs a matching OnEnd.
        /// Without it a second OnStart would make every tap and click run twice.
        /// </summary>
        protected override void OnStart()
        {
            m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
            TouchManager.Instance.onFirstTouchBegan += OnFirtTouchBegin;
            if (m_display)
            {
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Eat", true);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Serve", true);
            }
            else
            {
                m_typeScrollView.SetActive(true);
                m_banner.gameObject.SetActive(true);
                m_decorateionScrollView.gameObject.SetActive(true);

                m_typeScrollView.GetComponent<UIEffect>().show();
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bar_in, 0.5f);
            }
        }


        protected override void OnEnd()
        {
            m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
            TouchManager.Instance.onFirstTouchBegan -= OnFirtTouchBegin;
            m_typeScrollView.SetActive(false);
            m_banner.gameObject.SetActive(false);
            m_decorateionScrollView.gameObject.SetActive(false);
        }
        /// <summary>
        /// Handles each first touch. It places a decoration on the fruit when the tap hits the
        /// shape collider. Otherwise it lets a copy fall off screen and destroys it.
        /// </summary>
        void OnFirtTouchBegin(TouchEventArgs args)
        {
            Vector3 touchPos = args.touchedPos;
            // A tap before any item is chosen is ignored, because m_curUtil would not yet match
            // the current category.
            if (!m_canTouchDec)
                return;
            // File number is beginIndex + m_curIndex. For example, beginIndex 10 and item 3 load
            // "decoration/<typePath>/13.png".
            string path = "decoration/" + m_curUtil.typePath + "/" + (m_curUtil.beginIndex + m_curIndex) + ".png";
            Debug.Log("==========path===" + path);
            // The sprite is created before the hit test, so both the placed branch and the falling
            // branch work on the same object.
            GameObject decoration = GameObject.Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic") as GameObject);
            decoration.GetComponent<DynamicAsset>().url = path;
            if (ContainWorldPos(touchPos))
            {
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", true);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", true);
                GuideManager.Instance.RemoveAllGuides();
                // Placed pieces are children of m_decorations, which is what Reset clears and what
                // stays on the plate for the capture and serve copies.
                decoration.transform.SetParent(m_decorations.transform, false);
                decoration.GetComponent<SpriteRenderer>().sortingOrder = 10;
                decoration.GetComponent<SpriteRenderer>().sortingLayerName = "Make";

                if (m_curUtil.typeName == "fruit")
                {
                    decoration.transform.localScale = Vector3.one * 1.5f;
                }
                if (m_curUtil.typeName == "sprinkle")
                {
                    int count = 0;
                    // Sprinkle items 5, 6, 7, 9 and 10 add two extra pieces. For item 6 these load
                    // "<n>_1.png" and "<n>_2.png" next to "<n>.png". Every other sprinkle item
                    // adds none.
                    if (m_curIndex >= 5 && m_curIndex <= 7 || m_curIndex == 9 || m_curIndex == 10)
                    {
                        count = 2;
                    }
                    decoration.transform.localScale = Vector3.one * 1.5f;
                    for (int i = 0; i < count; i++)
                    {
                        string path2 = "decoration/" + m_curUtil.typePath + "/" + (m_curUtil.beginIndex + m_curIndex) + "_" + (i + 1) + ".png";
                        GameObject extraPiece = GameObject.Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic") as GameObject);
                        extraPiece.GetComponent<DynamicAsset>().url = path2;
                        extraPiece.transform.SetParent(m_decorations.transform, false);
                        // Scatters each extra piece near the tap. The x offset lies between i*0.01
                        // - 0.05 and i*0.01, and the y offset between -0.01 and 0.04.
                        extraPiece.transform.position = touchPos + new Vector3((i * 0.01f - UnityEngine.Random.value * 0.05f), -0.01f + UnityEngine.Random.value * 0.05f, 0);
                        // Range(1, 20) returns an int from 1 to 19, so the tilt is one of -18, -16
                        // and so on up to 18 degrees.
                        extraPiece.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -20 + (UnityEngine.Random.Range(1, 20) * 2)));
                        extraPiece.GetComponent<SpriteRenderer>().sortingOrder = 10;
                        extraPiece.transform.localScale = Vector3.one * 1.5f;
                    }
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_shake_sprinkles);
                }
                else
                {
                    // Non-sprinkle pieces sort at 12, above the sprinkles at 10, so they are drawn
                    // on top of them.
                    decoration.GetComponent<SpriteRenderer>().sortingOrder = 12;
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
                }
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", true);
            }
            else
            {
                // A miss puts the sprite on this layer in the UI sorting layer. It then slides 15
                // units down over 2 seconds and is destroyed when the sequence ends.
                decoration.transform.SetParent(transform, false);
                decoration.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
                Sequence sequence = DOTween.Sequence();
                sequence.Append(decoration.transform.DOLocalMove(touchPos + new Vector3(0, -15f, 0), 2f));
                sequence.AppendCallback(delegate ()
                {
                    Destroy(decoration);
                });

            }
            // Position and tilt are set after the branch, so they apply to both placed and falling
            // sprites.
            decoration.transform.position = touchPos;
            decoration.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -20 + (UnityEngine.Random.Range(1, 20) * 2)));
        }

        /// <summary>
        /// Dispatches on the clicked object's name, so the buttons have to keep the names
        /// "Btn_Next", "Btn_Reset", "Btn_Eat" and "Btn_Serve".
        /// </summary>
        void OnGameUIClick(GameObject go)
        {
            Debug.Log("=============" + go.name);
            if (go.name == "Btn_Next")
            {
                GuideManager.Instance.RemoveAllGuides();
                m_decorateionScrollView.SetActive(false);
                m_typeScrollView.SetActive(false);
                m_banner.SetActive(false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", false);

                // Placement is turned off at once, while the capture waits 1.2 seconds. The area
                // is a 4 by 4 unit square centred on the plate, from -2,+2 to +2,-2. Eat and Serve
                // appear 0.5 seconds later.
                m_canTouchDec = false;
                Sequence sequence = DOTween.Sequence();
                sequence.AppendInterval(1.2f);
                sequence.AppendCallback(delegate ()
                {
                    m_capture.SetLefTopPosition(m_plate.transform.position + new Vector3(-2f, 2f));
                    m_capture.SetRightBottomPosition(m_plate.transform.position + new Vector3(2f, -2f));
                    m_capture.Capture(true);
                });
                sequence.AppendInterval(0.5f);
                sequence.AppendCallback(delegate ()
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_eat_serve, 0.5f);
                    m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Eat", true);
                    m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Serve", true);
                });
                m_display = true;
            }
            else if (go.name == "Btn_Reset")
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_reset);
                // Clearing the flags lets each category's touch guide show again after a reset.
                m_guidesShow = new bool[6];
                // Destroy is deferred to the end of the frame, so the children are still there
                // while this loop walks m_decorations.
                foreach (Transform tran in m_decorations)
                {
                    GameObject.DestroyObject(tran.gameObject);
                }
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_fall_down, 0.5f);
                GuideManager.Instance.RemoveAllGuides();
            }
            else if (go.name == "Btn_Eat")
            {
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Eat", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Serve", false);
                OnNextStep(1, -1);

            }
            else if (go.name == "Btn_Serve")
            {
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Eat", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Serve", false);
                // Builds the served item by cloning the stick and putting a plate clone under it.
                // The result is detached to world root at the origin with double scale. It is then
                // stored inactive in GameDatas.m_serveFood for a later step.
                GameDatas.Instance.m_serveFood = GameObject.Instantiate(m_stick);
                GameObject plateCopy = Instantiate(m_plate);
                plateCopy.transform.SetParent(GameDatas.Instance.m_serveFood.transform);
                GameDatas.Instance.m_serveFood.transform.parent = null;
                GameDatas.Instance.m_serveFood.transform.position = Vector3.zero;
                GameDatas.Instance.m_serveFood.transform.localScale = Vector3.one * 2;
                // A SortLayerManager is added only when the clone lacks one. The clone's UIEffect,
                // if it has one, is disabled.
                if (GameDatas.Instance.m_serveFood.GetComponent<SortLayerManager>() == null)
                {
                    GameDatas.Instance.m_serveFood.AddComponent<SortLayerManager>();
                }
                if (GameDatas.Instance.m_serveFood.GetComponent<Container>())
                {
                    GameDatas.Instance.m_serveFood.GetComponent<Container>().AddSpritMaskClone();
                }
                if (GameDatas.Instance.m_serveFood.GetComponent<UIEffect>())
                {
                    GameDatas.Instance.m_serveFood.GetComponent<UIEffect>().enabled = false;
                }
                GameDatas.Instance.m_serveFood.SetActive(false);
                OnNextStep(1, 8);
            }
        }


        /// <summary>
        /// Opening a category reloads the item list for unit.typeName. It also resets the current
        /// item to -1 and blocks placement until a new item is picked.
        /// </summary>
        void OnTypeButtonClick(int index, DecorationTypeUtil unit)
        {
            Debug.Log("==========OnTypeButtonClick===" + index);
            m_decorateionScrollView.SetActive(true);
            m_banner.SetActive(true);
            m_banner.GetComponent<UIEffect>().show();
            m_decorateionScrollView.GetComponent<UIEffect>().show();
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bar_in);
            ScrollViewController con = m_decorateionScrollView.GetComponent<ScrollViewController>();
            con.m_decType = unit.typeName;
            con.LoadItem();
            m_canTouchDec = false;
            m_curIndex = -1;

        }
        /// <summary>
        /// Stores the picked item for OnFirtTouchBegin and allows placement. The first pick in the
        /// vegetable, meat or fruit category shows a touch guide once. Other categories show none.
        /// </summary>
        void OnDecorationItemClick(int index, DecorationUtil util)
        {
            Debug.Log("==========OnDecorationItemClick===" + index);
            m_curUtil = util;
            m_curIndex = index;
            string type = util.typeName;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice(),0.3f);
            m_canTouchDec = true;
            if (type == "vegetable")
            {
                if (!m_guidesShow[0])
                {
                    m_guidesShow[0] = true;
                    GuideManager.Instance.ShowGuideTouch(new Vector3(0, 0, 0), true);
                }
            }
            else if (type == "meat")
            {
                if (!m_guidesShow[1])
                {
                    m_guidesShow[1] = true;
                    GuideManager.Instance.ShowGuideTouch(new Vector3(0, 0, 0), true);
                }
            }
            else if (type == "fruit")
            {
                if (!m_guidesShow[2])
                {
                    m_guidesShow[2] = true;
                    GuideManager.Instance.ShowGuideTouch(new Vector3(0, 0, 0), true);
                }
            }
        }
        /// <summary>
        /// A RaycastAll with a zero direction and zero distance acts as a point test at pos. The -1
        /// mask covers all layers. It returns true as soon as any collider under the point is
        /// m_foodShapCol or one of its descendants.
        /// </summary>
        public bool ContainWorldPos(Vector3 pos)
        {
            int pickLayerMask = -1;
            RaycastHit2D[] hit = Physics2D.RaycastAll(pos, Vector2.zero, 0, pickLayerMask);
            if (hit != null && hit.Length > 0)
            {
                foreach (RaycastHit2D h in hit)
                {
                    if (Contain(m_foodShapCol, h.collider.gameObject))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Depth-first search for whether col is go itself or any object below it in the hierarchy.
        /// </summary>
        bool Contain(GameObject go, GameObject col)
        {
            if (go == col)
            {
                return true;
            }
            foreach (Transform child in go.transform)
            {
                if (Contain(child.gameObject, col))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
