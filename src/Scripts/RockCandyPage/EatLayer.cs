/*
 * Lets the player bite the rock candy by tapping. Each first touch draws on a RenderTexturePainter
 * at the touch point, pops a flavor drop and replays a reused crumb particle. On every sixth bite,
 * or when TouchManager.TouchTimeDelt is over 0.8, CaculateTransparentPercent times 100 is checked,
 * and at 60 or less Next and Eat Again appear. OnStart and OnEnd attach and detach the touch and
 * click handlers, and the buttons replace the scene, go back or reset the canvas.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;



namespace RockCandyPage
{
    public class EatLayer : BaseLayer
    {
        public RenderTexturePainter m_foodRender;
        public GameObject m_stick;
        public GameObject m_tapEat;
        public ScreenCaptureRect m_capture;
		public GameObject m_drop;

        /// <summary>
        /// Bites since the last successful threshold check; 0 marks the first bite of a round.
        /// </summary>
        private int m_eatCount;






        protected override void Start()
        {

            base.Start();
            m_stick.GetComponent<DynamicAsset>().url = "soltevan/rockcandy/stick/stick" + (GameDatas.Instance.m_strawIndex + 1) + ".png";

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_cant_wait_try, 0.5f);



        }

        private void Update()
        {

        }

        protected override void OnStart()
        {
            m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
            TouchManager.Instance.onFirstTouchBegan += OnFirtTouchBegin;
            // Starting at zero makes the next touch take the first-bite branch that hides the tap
            // hint.
            m_eatCount = 0;
            m_foodRender.enabled = true;
            m_tapEat.SetActive(true);
            m_tapEat.GetComponent<UIEffect>().delayShow(0.5f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_claps, 0);
            m_gameUI.ShowButton("Btn_Back", true);

        }
        protected override void OnEnd()
        {
            m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
            TouchManager.Instance.onFirstTouchBegan -= OnFirtTouchBegin;
            // OnEnd restarts the tap hint effect and clears the painted canvas, so a later OnStart
            // begins with a fresh canvas.
            m_tapEat.GetComponent<UIEffect>().Restart();
            m_foodRender.ResetCanvas();
        }

        private void OnFirtTouchBegin(TouchEventArgs args)
        {
            Vector3 pos = args.touchedPos;
            Debug.Log("======DoEat====");
            AudioManager.Instance.PlayEatEffect(SoundConifgs.Sound_Eat_cream, 0.5f);
            if (m_eatCount == 0)
            {
                if (m_tapEat.activeSelf)
                {
                    m_tapEat.GetComponent<UIEffect>().disAppear(true);
                }
                // Called on the first bite with its result unused; the later check reads the value
                // again.
                m_capture.CaculateTransparentPercent(gameObject.name);
            }

            Camera cam = Camera.main;
            Vector3 screenPos = cam.WorldToScreenPoint(pos);
            // Brush scale is 0.65 divided by the painter's x scale, e.g. 0.65 / 0.5 = 1.3 for a
            // painter at half scale.
            m_foodRender.ClickDraw(screenPos, null, null, 1 / m_foodRender.transform.localScale.x * 0.65f);
            
            GameObject drop = GameObject.Instantiate(m_drop);
            drop.GetComponent<DynamicAsset>().url = "soltevan/rockcandy/flavor/rock/" + (GameDatas.Instance.m_flavorIndex + 1) + ".png";
            drop.transform.SetParent(transform, false);
            drop.transform.localScale = Vector3.zero;
            drop.transform.position = pos;
            drop.GetComponent<SpriteRenderer>().sortingLayerName = "Make";
            drop.transform.DOScale(Vector3.one, 0.3f).OnComplete(() =>
            {
                GameObject.Destroy(drop);
            });
            GameObject bit;
            // A single eat_particle child is created once, then moved and replayed on later bites.
            Transform clone = transform.Find("eat_particle");
            if (clone != null)
            {
                bit = clone.gameObject;
            }
            else
            {
                bit = GameObject.Instantiate(Resources.Load("soltevan/Prefab/Bit") as GameObject);
                bit.name = "eat_particle";
                bit.transform.SetParent(transform, false);
            }
            bit.transform.position = pos;
            bit.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
            bit.GetComponent<Particle2DSystem>().Play();
            m_eatCount++;
            // E.g. on the sixth bite the percent is computed: at 55 the count resets and Next and
            // Eat Again show, while at 70 biting goes on until the twelfth bite or a touch with
            // TouchTimeDelt above 0.8.
            if ((TouchManager.Instance.TouchTimeDelt > 0.8f) || (m_eatCount % 6 == 0))
            {
                float percent = m_capture.CaculateTransparentPercent(gameObject.name) * 100;
                Debug.Log("========percent====="+percent);
                if (percent <= 60)
                {
                    m_eatCount = 0;
                    m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", true);
                    m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", true);
                }

            }
        }

        void OnGameUIClick(GameObject go)
        {
            string name = go.name;
            if (name == "Btn_Next")
            {
                // Assigning null clears every subscriber of both touch events, not only this
                // layer's handler, before the scene is replaced.
                TouchManager.Instance.onFirstTouchBegan = null;
                TouchManager.Instance.onFirstTouchEnded = null;
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back", false);
                MySceneManager.Instance.ReplaceScene("ChooseScene");
            }
            else if (name == "Btn_Back")
            {
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", false);
				m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back", false);
               GoBack();

            }
            else if (name == "Btn_EatAgain")
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_burp, 0.3f);
                m_gameUI.ShowButton("Btn_EatAgain", false);
                // Eat Again only resets the canvas; m_eatCount was already zeroed when the buttons
                // appeared.
                m_foodRender.ResetCanvas();
            }


        }

    }
}
