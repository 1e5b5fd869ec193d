/*
 * Lets the player pick a candy mold from a scroll view and stores the pick in
 * GameDatas.m_shapeIndex. The matching mold image slides in from the right while the previous one
 * slides out. canTouch blocks new picks until the incoming slide has finished, and the Next button
 * advances the step once a mold is chosen.
 */
using UnityEngine;
using DG.Tweening;

namespace GummyCandyPage
{
    public class ChooseModuleLayer : BaseLayer
    {
        public GameObject m_ok;
        public ScrollViewController m_scrollview;
        private GameObject m_module;
        /// <summary>
        /// -1 means nothing is chosen yet, so the first pick of any index is accepted.
        /// </summary>
        private int m_moduleIndex = -1;
        private bool canTouch = true;
       
     
        protected override void Start()
        {
            base.Start();
            m_scrollview.gameObject.SetActive(true);
            m_scrollview.onItemSelected += OnItemClick;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight,0,1f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_candy_molds_cute, 0.5f, 1);
        }
        
        void Update()
        {

        }
        protected override void OnStart()
        {
            m_scrollview.gameObject.SetActive(true);
            m_scrollview.GetComponent<UIEffect>().show();
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight, 0, 1f);
            m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
        }
        
        protected override void OnEnd()
        {
            m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
            m_scrollview.gameObject.SetActive(false);
        }
        /// <summary>
        /// 选中item回调
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="util">Util.</param>
        public void OnItemClick(int index, DecorationUtil util)
        {
            // Picking the current mold again, or clicking while a slide is running, does nothing.
            if (m_moduleIndex == index)
            {
                return;
            }
            if (!canTouch)
                return;
            canTouch = false;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slushy_cup);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice(), 0.5f, 1f);
            GameObject curItem = m_scrollview.curItem;
            m_ok.SetActive(true);
            // The check mark becomes a child of the chosen item at local offset (60, -40), so it
            // moves with that item.
            m_ok.transform.SetParent(curItem.transform);
            m_ok.transform.localPosition = new Vector3(60, -40, 0);
            int curIndex = curItem.GetComponent<BaseObject>().tag;
            Debug.Log("====choose===="+curIndex);
            // The stored shape comes from the item's BaseObject tag, not from index.
            GameDatas.Instance.m_shapeIndex = curIndex;
            m_moduleIndex = index;
            if(m_module)
            {
                // The old mold is held in a local because m_module is replaced before its
                // slide-out ends. It moves 15 units right in 0.5 seconds and is destroyed when the
                // move completes.
                GameObject oldModule = m_module;
                m_module.transform.DOMoveX(m_module.transform.position.x + 15, 0.5f).OnComplete(delegate()
                {
                    Destroy(oldModule);
                });
            }
            m_module = GameObject.Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic") as GameObject);
            m_module.GetComponent<DynamicAsset>().url = "ccats/gummycandy/tool/module/" + (index + 1) + ".png";
            m_module.transform.SetParent(this.transform, false);
            m_module.transform.localScale = Vector3.one * 1.2f;
            // The new mold starts at x = 15 and slides to x = 0 in 0.5 seconds. canTouch is set
            // again only when that slide completes.
            m_module.transform.position = new Vector3(15, -1.5f, 0);
            m_module.transform.DOMoveX(m_module.transform.position.x - 15, 0.5f).OnComplete(delegate()
            {
                canTouch = true;
            });
            m_gameUI.ShowButton("Btn_Next", true);
        }
        void OnGameUIClick(GameObject go)
        {
            string name = go.name;
            switch (name)
            {
                case "Btn_Next":
                    m_scrollview.gameObject.SetActive(false);
                    OnNextStep(1,-1);
                    break;
            }
        }
    }
}
