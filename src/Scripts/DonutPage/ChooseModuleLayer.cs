/*
 * Lets the player pick a donut mold from a scroll view. Each pick moves a shared check mark onto
 * the chosen item and stores that item's tag as the shape index in GameDatas. It also slides a new
 * mold sprite in from the right while the previous sprite slides out and is destroyed. The scroll
 * view's selection event is hooked once in Start, while OnStart and OnEnd add and remove the game
 * UI click handler as a pair. A canTouch flag blocks new picks until the slide-in tween completes.
 */
using UnityEngine;
using DG.Tweening;

namespace DonutPage{
    public class ChooseModuleLayer:BaseLayer{
        public GameObject m_ok;
        public ScrollViewController m_scrollview;

        GameObject m_module;
        /// <summary>
        /// -1 means nothing has been picked yet, so the first click passes the same-index check
        /// whatever its index.
        /// </summary>
        int m_moduleIndex = -1;
        /// <summary>
        /// Cleared when a pick starts and set back only in the slide-in tween's OnComplete, so
        /// clicks during the 0.5 s animation are dropped.
        /// </summary>
        bool canTouch = true;

        protected override void Start () {
            base.Start ();
            m_scrollview.gameObject.SetActive(true);
            // Subscribed in Start rather than OnStart, so this handler stays hooked after OnEnd
            // hides the scroll view.
            m_scrollview.onItemSelected += OnItemClick;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_lovely_donut_molds, 0.5f, 1f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_kids_laughing2, 0.3f, 1f);
        }
        void Update () {}

        protected override void OnStart(){
            m_scrollview.gameObject.SetActive(true);
            m_scrollview.GetComponent<UIEffect>().show();;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight, 0f, 1f);
            m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
        }
        
        protected override void OnEnd(){
            m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
            m_scrollview.gameObject.SetActive(false);
        }

        /// <summary>
        /// 形状选择点击
        /// </summary>
        /// <param name="index">索引</param>
        public void OnItemClick(int index,DecorationUtil util){
            // Clicking the mold that is already chosen does nothing: no sound, no new sprite.
            if (m_moduleIndex == index) {
                return;
            }
            if (!canTouch) {
                return;
            }
            canTouch = false;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slushy_cup, 0f, 1f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice(), 0.5f, 1f);

            //勾号
            GameObject item = m_scrollview.curItem;
            //设置好标记
            m_ok.SetActive(true);
            // Reparenting the single check mark under the clicked item means only one item shows
            // it, and the local offset puts it at the same corner of each item.
            m_ok.transform.SetParent(item.transform);
            m_ok.transform.localPosition = new Vector3 (60f, -40f, 0f);

            //设置选择的面包圈
            int shapeIndex = item.GetComponent<BaseObject>().tag;
            Debug.Log("===="+"choose"+"===="+shapeIndex);
            // The stored shape index comes from the item's tag, not from the click index;
            // DecorateLayer reads it to pick a collider child.
            GameDatas.Instance.m_shapeIndex = shapeIndex;

            //动画显示
            m_moduleIndex = index;
            if (m_module) {
                // Kept in a local so the completion callback destroys this sprite even after
                // m_module is replaced below.
                GameObject oldModule = m_module;
                oldModule.transform.DOMoveX (m_module.transform.position.x + 15f, 0.5f).OnComplete (
                () => {
                        GameObject.Destroy (oldModule);
                    });
            }
            m_module = GameObject.Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic") as GameObject);
            m_module.GetComponent<DynamicAsset>().url = "ccats/donut/module/module/"+index+".png";
            m_module.transform.SetParent(base.transform, false);
            m_module.transform.localScale = Vector3.one*1.2f;
            // Example: the new sprite starts at world x=15 and tweens to 15-15=0 over 0.5 s, while
            // the old one moves from its x to x+15.
            m_module.transform.position = new Vector3(15f, -1.8f, 0f);
            m_module.transform.DOMoveX (m_module.transform.position.x - 15f, 0.5f).OnComplete (
                () => {
                    canTouch = true;
                });
            m_gameUI.ShowButton("Btn_Next", true);

        }
        
        void OnGameUIClick(GameObject go){
            string goName = go.name;
            if(goName=="Btn_Next"){
                m_scrollview.gameObject.SetActive(false);
                // The scroll view is hidden here as well as in OnEnd before the layer advances.
                OnNextStep(1f,-1);
            }
        }
    }
}
