/*
 * Runs the decorating step. The player picks a category in the type scroll view, then an item in
 * the decoration scroll view, then taps the screen to place that item's sprite. Taps that hit the
 * collider tree chosen by the saved shape index are parented under m_decorations, which Start
 * moves under m_fruit. Taps elsewhere spawn a sprite that drops away and is destroyed. Btn_Next
 * captures the screen, swaps the pickers for Eat and Serve buttons, and sets m_display so a later
 * OnStart shows those buttons instead. m_canTouchDec, m_curUtil and m_curIndex carry the selected
 * item from the item click to the tap handler.
 */
using UnityEngine;
using DG.Tweening;

namespace DonutPage{
    public class DecorateLayer:BaseLayer{
        public GameObject m_typeScrollView;
        public GameObject m_decorateionScrollView;
        public GameObject m_banner;
        public GameObject m_plate;
        public Transform m_decorations;
        public GameObject m_foodShapCols;
        public GameObject m_fruit;

        /// <summary>
        /// Child of m_foodShapCols at the saved shape index; ContainWorldPos only accepts taps on
        /// this object or its descendants.
        /// </summary>
        GameObject m_foodShapCol;
        public ScreenCaptureRect m_capture;
        /// <summary>
        /// False until an item is picked, and set false again by a category click, so taps after
        /// switching categories place nothing until a new item is chosen.
        /// </summary>
        bool m_canTouchDec = false;
        DecorationUtil m_curUtil;
        /// <summary>
        /// Index within the current decoration list; it is added to m_curUtil.beginIndex to build
        /// the asset file number.
        /// </summary>
        int m_curIndex;

        int m_shapeIndex;
        int m_plateIndex;
        /// <summary>
        /// Set by Btn_Next; it switches OnStart from the picker UI to the eat/serve buttons.
        /// </summary>
        bool m_display=false;

        /// <summary>
        /// One flag per guide, so each category's touch guide shows at most once until Btn_Reset
        /// replaces the array; only indexes 0 to 2 are used here.
        /// </summary>
        bool[] m_guidesShow = new bool[6];

        protected override void Start () {
            base.Start ();
            m_shapeIndex = GameDatas.Instance.m_shapeIndex;
            // Expects the shape index saved by the mold step to be a valid child index of
            // m_foodShapCols.
            m_foodShapCol = m_foodShapCols.transform.GetChild(m_shapeIndex).gameObject;

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_time_decorate, 1f, 1f);

            m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", true);

            m_typeScrollView.GetComponent<TypeScrollViewController>().allowScroll = false;
            // Plain assignment replaces any handler already set on these selection callbacks
            // instead of adding to it.
            m_typeScrollView.GetComponent<TypeScrollViewController>().onItemSelected = OnTypeButtonClick;
            m_decorateionScrollView.GetComponent<ScrollViewController>().onItemSelected = OnDecorationItemClick;

            // worldPositionStays is false so the container keeps its local layout under the fruit,
            // and its scale is reset to 1 so placed pieces follow the fruit's scale.
            m_decorations.SetParent(m_fruit.transform,false);
            m_decorations.localScale = Vector3.one;

            // Append followed by Join runs the plate's move and scale together over the same 0.5
            // s.
            Sequence seq = DOTween.Sequence();
            seq.Append(m_plate.transform.DOMove(new Vector3(0, -0.46f), 0.5f));
            seq.Join(m_plate.transform.DOScale(Vector3.one, 0.5f));

            m_plate.transform.SetParent(this.transform);

            m_fruit.GetComponent<SortLayerManager>().SetSortLayer("Default");

        }

        protected void Update () {
            
        }

        protected override void OnStart(){
            m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
            TouchManager.Instance.onFirstTouchBegan += OnFirtTouchBegin;
            // On the first entry the pickers slide in; once Btn_Next has set m_display, an OnStart
            // shows Eat and Serve instead.
            if (!m_display) {
                m_typeScrollView.SetActive(true);
                m_banner.gameObject.SetActive(true);
                m_decorateionScrollView.gameObject.SetActive(true);
                m_typeScrollView.GetComponent<UIEffect> ().show ();
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bar_in, 0.5f, 1f);
            } else {
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Eat", true);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Serve", true);
            }

        }
        
        protected override void OnEnd(){
            m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
            TouchManager.Instance.onFirstTouchBegan -= OnFirtTouchBegin;
            m_typeScrollView.SetActive(false);
            m_banner.gameObject.SetActive(false);
            m_decorateionScrollView.gameObject.SetActive(false);
        }
        
        void OnFirtTouchBegin(TouchEventArgs args){
            Vector3 pos = args.touchedPos;
            // With no item selected, or after a category change, the tap is ignored before any
            // object is created.
            if (!m_canTouchDec) {
                return;
            }
            // Example: beginIndex 10 and m_curIndex 3 give "decoration/<typePath>/13.png".
            string path = "decoration/"+m_curUtil.typePath+"/"+(m_curUtil.beginIndex+m_curIndex)+".png";
            Debug.Log("=========="+"path"+"==="+path);

            GameObject dec = GameObject.Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic") as GameObject);
            dec.GetComponent<DynamicAsset>().url = path;
            // The sprite is created before the hit test so both branches below use it.
            if (ContainWorldPos(pos)) {
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", true);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", true);
                GuideManager.Instance.RemoveAllGuides();

				// Every placed piece goes under m_decorations, which lets Btn_Reset clear them all
				// by walking its children.
				dec.transform.SetParent(m_decorations.transform,false);
                dec.GetComponent<SpriteRenderer> ().sortingOrder = 30;
				dec.GetComponent<SpriteRenderer> ().sortingLayerName = "Make";

                if (m_curUtil.typeName=="fruit") {
                    dec.transform.localScale = Vector3.one * 2f;
                }

                if (m_curUtil.typeName=="sprinkle") {

                    int pieceCount = 0;
                    dec.transform.localScale = Vector3.one * 2f;
                    // Sprinkle indexes 5, 6, 7, 9 and 10 get two extra pieces, named like
                    // "13_1.png" and "13_2.png"; every other index gets none.
                    if ((m_curIndex >= 5 && m_curIndex <= 7) || m_curIndex == 9 || m_curIndex == 10) {
                        pieceCount = 2;
                    }
                    for (int i = 0; i < pieceCount; i++) {
                        string tempPath = "decoration/"+m_curUtil.typePath+"/"+(m_curUtil.beginIndex+m_curIndex)+"_"+(i+1)+".png";
                        GameObject temp = GameObject.Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic") as GameObject);
                        temp.GetComponent<DynamicAsset>().url = tempPath;
                        // Random.Range with ints excludes the upper bound, so this gives 1..19 and
                        // a tilt from -18 to 18 degrees in steps of 2.
                        temp.transform.localRotation = Quaternion.Euler(new Vector3(0,0,-20+Random.Range(1,20)*2));
                        temp.transform.SetParent(m_decorations.transform,false);
                        // The x offset is i*0.5-0.3 plus 0.02..0.18, so it ranges from -0.28 to
                        // -0.12 for i=0 and from 0.22 to 0.38 for i=1. The y offset ranges from
                        // -0.25 to 0.15.
                        temp.transform.position = pos+new Vector3(i*0.5f-0.3f+Random.Range(1,10)*0.02f,-0.3f+Random.Range(1,10)*0.05f,0);
                        temp.GetComponent<SpriteRenderer> ().sortingOrder = 30;
                        temp.transform.localScale = Vector3.one * 2f;
                        temp.GetComponent<SpriteRenderer> ().sortingLayerName = "Make";
                    }
					
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_shake_sprinkles, 0f, 1f);
                } else {
                // Non-sprinkle pieces sort at 32, above sprinkles at 30.
                dec.GetComponent<SpriteRenderer> ().sortingOrder = 32;
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button, 0f, 1f);
                }
                
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", true);
                
            } else {
                // A miss goes under the layer on the UI sorting layer, moves 15 units down over 2
                // s, and is destroyed when the sequence ends.
                dec.transform.SetParent(base.transform,false);
				dec.GetComponent<SpriteRenderer> ().sortingLayerName = "UI";
                Sequence seq = DOTween.Sequence();
                seq.Append(dec.transform.DOLocalMove(pos+new Vector3(0,-15,0), 2.0f));
                seq.AppendCallback(()=>{
                    GameObject.Destroy(dec);
                });

            }
            // Runs for both branches after parenting, so the piece sits at the tap's world
            // position with a random tilt in the same -18..18 range.
            dec.transform.position = pos;
            dec.transform.localRotation = Quaternion.Euler(new Vector3(0,0,-20+Random.Range(1,20)*2));
        }

        /// <summary>
        /// Raises the game UI click event.
        /// </summary>
        /// <param name="go">Go.</param>
        void OnGameUIClick(GameObject go){
            Debug.Log("============="+go.name);
            if(go.name=="Btn_Next"){
                GuideManager.Instance.RemoveAllGuides();
                m_decorateionScrollView.SetActive(false);
                m_typeScrollView.SetActive(false);
                m_banner.SetActive(false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", false);
                m_canTouchDec=false;
                // The capture runs in the first callback; 0.5 s later the voice plays and the Eat
                // and Serve buttons appear.
                Sequence seq = DOTween.Sequence();
                seq.AppendCallback(()=>{
                    m_capture.Capture(true);
                });
                seq.AppendInterval(0.5f);
                seq.AppendCallback(()=>{
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_eat_serve, 0.5f, 1f);
                    m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Eat", true);
                    m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Serve", true);
                            });
                // Set immediately, before the sequence finishes, so an OnStart from here on takes
                // the eat/serve branch.
                m_display = true;
            }else if(go.name=="Btn_Reset"){
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_reset, 0f, 1f);
                // A fresh array lets every category's guide show once again.
                m_guidesShow = new bool[6];
                foreach(Transform child in m_decorations){
                    // Destroy is deferred to the end of the frame, so the loop still visits every
                    // child while removing them.
                    GameObject.DestroyObject(child.gameObject);
                }

                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_fall_down, 0.5f, 1f);

                GuideManager.Instance.RemoveAllGuides();
            }else if(go.name=="Btn_Eat"){
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Eat", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Serve", false);
                OnNextStep(1,-1);
            }else if(go.name=="Btn_Serve"){
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Eat", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Serve", false);
                // Moving m_fruit under the layer and the plate under the fruit makes the clone
                // below include the plate.
                m_fruit.transform.SetParent(base.transform);
                m_plate.transform.SetParent(m_fruit.transform,false);
                m_plate.GetComponent<UIEffect>().enabled=false;

                // Instantiate copies the fruit hierarchy with its plate and placed pieces. The
                // clone is detached, centred at the origin, given a SortLayerManager if it has
                // none, and left inactive.
                GameDatas.Instance.m_serveFood = GameObject.Instantiate(m_fruit);
                GameDatas.Instance.m_serveFood.transform.parent = null;
                GameDatas.Instance.m_serveFood.transform.position = Vector3.zero;
                if(GameDatas.Instance.m_serveFood.GetComponent<SortLayerManager>()==null){
                    GameDatas.Instance.m_serveFood.AddComponent<SortLayerManager>();
                }
                if(GameDatas.Instance.m_serveFood.GetComponent<Container>()){
                    GameDatas.Instance.m_serveFood.GetComponent<Container>().AddSpritMaskClone();
                }
                if(GameDatas.Instance.m_serveFood.GetComponent<UIEffect>()){
                    GameDatas.Instance.m_serveFood.GetComponent<UIEffect>().enabled=false;
                }
                GameDatas.Instance.m_serveFood.SetActive(false);
                OnNextStep(1,9);
            }
        }
        
        /// <summary>
        /// Switching category reloads the item list for unit.typeName and clears the selection,
        /// with m_curIndex set to -1 and placement disabled.
        /// </summary>
        void OnTypeButtonClick(int index,DecorationTypeUtil unit){
			Debug.Log("==========OnTypeButtonClick==="+index);
            m_decorateionScrollView.SetActive(true);
            m_banner.SetActive (true);
            m_banner.GetComponent<UIEffect> ().show ();
            m_decorateionScrollView.GetComponent<UIEffect> ().show ();
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button, 0f, 1f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bar_in, 0.3f, 1.0f);

            ScrollViewController svc = m_decorateionScrollView.GetComponent<ScrollViewController>();
            svc.m_decType = unit.typeName;
            svc.LoadItem();
            m_canTouchDec=false;

            m_curIndex=-1;
        }

        void OnDecorationItemClick(int index,DecorationUtil util){
            Debug.Log("==========OnDecorationItemClick==="+index);
            m_curUtil=util;
            m_curIndex=index;

            string typeName = util.typeName;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button, 0f, 1f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice(), 0.3f, 1f);
            m_canTouchDec=true;

            //guides
            if(typeName=="vegetable"){
                if(!m_guidesShow[0]){
                    m_guidesShow[0]=true;
                    GuideManager.Instance.ShowGuideTouch(new Vector3(0,0,0), true,0f);
                }
            }else if(typeName=="meat"){
                if(!m_guidesShow[1]){
                    m_guidesShow[1]=true;
                    GuideManager.Instance.ShowGuideTouch(new Vector3(0,0,0), true,0f);
                }
            }else if(typeName=="fruit"){
                if(!m_guidesShow[2]){
                    m_guidesShow[2]=true;
                    GuideManager.Instance.ShowGuideTouch(new Vector3(0,0,0), true,0f);
                }
            }

        }

        /// <summary>
        /// Casts a zero-length 2D ray at the point with the mask built below, and returns true on
        /// the first hit whose collider is m_foodShapCol or one of its descendants; no hits gives
        /// false.
        /// </summary>
        public bool ContainWorldPos(Vector3 pos)
        {
            LayerMask mask = LayerMask.NameToLayer("Default");
            mask = ~mask;
            RaycastHit2D[] hits = Physics2D.RaycastAll(pos, Vector2.zero, 0,mask);
            if (hits != null && hits.Length > 0)
            {
                foreach (RaycastHit2D hit in hits)
                {
                    if (Contain(m_foodShapCol,hit.collider.gameObject))
                    {
                        return true;
                    }
                }
                
            }
            return false;
        }

        /// <summary>
        /// Depth-first search of go's hierarchy for col, including go itself.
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
