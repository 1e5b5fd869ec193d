/*
 * Shows the finished box and offers Eat or Serve. Start moves m_box under this layer to (0, -1.5)
 * and turns on its Slice1 to Slice4 children where they exist. Eat advances with OnNextStep(1,
 * -1). Serve stores an inactive copy of the box in GameDatas.m_serveFood and calls OnNextStep(1,
 * 9).
 */
using UnityEngine;
using DG.Tweening;

namespace GummyCandyPage
{
    public class DisplayLayer : BaseLayer
    {
        public GameObject m_box;
        protected override void Start()
        {
            base.Start();
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_eat_serve, 0.5f, 1f);
            //m_box 改成自己父类
            m_box.transform.SetParent(this.transform);
            m_box.transform.DOMove(new Vector3(0, -1.5f), 0.5f);

            // Transform.Find returns null for a missing child, so absent slices are skipped.
            for (int i = 0; i < 4; i++)
            {
                Transform slice = m_box.transform.Find("Slice" + (i + 1));
                if (slice)
                {
                    slice.gameObject.SetActive(true);
                }
            }
        }

        void Update()
        {

        }
        protected override void OnStart()
        {
            m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;

            // Only Serve and Eat are offered here; Next and Back are hidden.
            m_gameUI.ShowButton("Btn_Serve", true);
            m_gameUI.ShowButton("Btn_Eat", true);
            m_gameUI.ShowButton("Btn_Next", false);
            m_gameUI.ShowButton("Btn_Back", false);
            m_box.transform.parent = this.transform;
        }
        
        protected override void OnEnd()
        {
            m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
        }


        void OnGameUIClick(GameObject go)
        {
            Debug.Log("=============" + go.name);
            if (go.name == "Btn_Eat")
            {
                // Both choice buttons are hidden before advancing, so only one choice is taken.
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Eat", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Serve", false);
                OnNextStep(1,-1);
            }
            else if (go.name == "Btn_Serve")
            {
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Eat", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Serve", false);
                // The copy goes to the scene root at the origin and 1.5 scale and gets a
                // SortLayerManager if it lacks one. ResetFood is called on its Container and its
                // UIEffect is disabled when present, then it is deactivated and kept in GameDatas.
                GameDatas.Instance.m_serveFood = GameObject.Instantiate(m_box);
                GameDatas.Instance.m_serveFood.transform.parent = null;
                GameDatas.Instance.m_serveFood.transform.position = Vector3.zero;
                GameDatas.Instance.m_serveFood.transform.localScale = Vector3.one * 1.5f;
                if (GameDatas.Instance.m_serveFood.GetComponent<SortLayerManager>() == null)
                {
                    GameDatas.Instance.m_serveFood.AddComponent<SortLayerManager>();
                }
                if(GameDatas.Instance.m_serveFood.GetComponent<Container>())
                GameDatas.Instance.m_serveFood.GetComponent<Container>().ResetFood();
                if(GameDatas.Instance.m_serveFood.GetComponent<UIEffect>()) GameDatas.Instance.m_serveFood.GetComponent<UIEffect>().enabled = false;
                GameDatas.Instance.m_serveFood.SetActive(false);
                OnNextStep(1,9);
            }
        }
    }
}
