/*
 * Shows the finished rock candy with its stick and offers Eat or Serve. Eat captures the candy
 * with its stick hidden and moves on. Serve stores a detached, hidden clone of the candy in
 * GameDatas and moves on with an extra argument of 7.
 */
using UnityEngine;

namespace RockCandyPage
{
	public class DisplayLayer : BaseLayer
	{
		public GameObject m_candy;

		public ScreenCaptureRect m_capture;
		protected override void Start () 
		{
		    base.Start();
		    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_eat_serve, 0.5f);
            // Both sprite paths add 1 to the zero-based indexes; the stick is added under the name
            // "stick" so OnGameUIClick can Find it.
            m_candy.GetComponent<Container>().AddFood("soltevan/rockcandy/rock/" + (GameDatas.Instance.m_flavorIndex +1) + ".png", null, false, 0,
                 new Vector3(0, -0.1f, 0));
            m_candy.GetComponent<Container>().AddOther("soltevan/rockcandy/stick/stick" + (GameDatas.Instance.m_strawIndex + 1) + ".png", "stick", 1,
               new Vector3(0, -1.7f, 0));
		}
		private void Update () 
		{

		}

        protected override void OnStart()
        {
            // The click subscription made here is removed again in OnEnd.
            m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
            m_gameUI.ShowButton("Btn_Serve", true);
            m_gameUI.ShowButton("Btn_Eat", true);
            m_gameUI.ShowButton("Btn_Next", false);
            m_gameUI.ShowButton("Btn_Back", false);
        }
        protected override void OnEnd()
        {
            
            m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
        }

        private void OnGameUIClick(GameObject go)
        {
            Debug.Log("============="+go.name);
            if (go.name == "Btn_Eat")
            {
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Eat", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Serve", false);

                // The stick renderer is off only around Capture, so the stick is hidden during the
                // capture and visible again afterwards.
                m_candy.transform.Find("stick").GetComponent<SpriteRenderer>().enabled = false;
                m_capture.Capture(true);
                OnNextStep(1.0f);
                m_candy.transform.Find("stick").GetComponent<SpriteRenderer>().enabled = true;
            }
            else if (go.name == "Btn_Serve")
            {
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Eat", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Serve", false);
                // The clone is detached, placed at the origin, scaled by 1.5 and deactivated. A
                // missing SortLayerManager is added, a Container clones its sprite mask, and any
                // UIEffect is disabled.
                GameDatas.Instance.m_serveFood = Instantiate(m_candy);
                GameDatas.Instance.m_serveFood.transform.parent = null;
                GameDatas.Instance.m_serveFood.transform.position = Vector3.zero;
                GameDatas.Instance.m_serveFood.transform.localScale = Vector3.one *1.5f;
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
                OnNextStep(1.0f, 7);

            }
        }
    }
}
