/*
 * Runs the eating step. Each first touch calls ClickDraw on a render-texture painter of the food,
 * plays a bite sound and replays a crumb particle at the touch point. On every sixth bite, or when
 * TouchManager's TouchTimeDelt exceeds 0.8, it reads CaculateTransparentPercent, and at 50 or
 * below it shows Next and Eat Again. OnStart subscribes the touch and UI handlers; OnEnd removes
 * them, restarts the tap hint and resets the canvas.
 */
using UnityEngine;
using DG.Tweening;

namespace CandyApplePage
{
    public class EatLayer : BaseLayer
    {
        public RenderTexturePainter m_foodRender;
        public GameObject m_stick;
        public GameObject m_stickMask;
        public GameObject m_plate;
        public GameObject m_tapEat;
        public ScreenCaptureRect m_capture;
        /// <summary>
        /// Counts bites since OnStart or since the finish buttons last appeared. At 0 the next
        /// touch takes the first-bite branch.
        /// </summary>
        int m_eatCount;

        protected override void Start()
        {
            base.Start();
            m_stick.GetComponent<DynamicAsset>().url = "ccats/candyapple/dec/stick/" + (GameDatas.Instance.m_strawIndex + 1) + ".png";
            // Flavor 0 shows a separate stick mask with the same stick image. Other flavors
            // instead move the stick to (0.95, -1.8) and turn it -90 degrees.
            if (GameDatas.Instance.m_flavorIndex == 0)
            {
                m_stickMask.SetActive(true);
                m_stickMask.GetComponent<DynamicAsset>().url = "ccats/candyapple/dec/stick/" + (GameDatas.Instance.m_strawIndex + 1) + ".png";
            }
            else
            {
                m_stick.transform.localPosition = new Vector3(0.95f, -1.8f);
                m_stick.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
            }
            m_foodRender.transform.position = m_plate.transform.position;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_cant_wait_try, 0.5f);
        }

        void Update()
        {

        }

        protected override void OnStart()
        {
            m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
            TouchManager.Instance.onFirstTouchBegan += OnFirtTouchBegin;
            // Resetting the count here makes the first touch after OnStart dismiss the tap hint.
            m_eatCount = 0;
            m_foodRender.enabled = true;
            m_tapEat.SetActive(true);
            m_tapEat.GetComponent<UIEffect>().delayShow(0.5f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_claps);
            m_gameUI.ShowButton("Btn_Back");
        }

        protected override void OnEnd()
        {
            m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
            TouchManager.Instance.onFirstTouchBegan -= OnFirtTouchBegin;
            m_tapEat.GetComponent<UIEffect>().Restart();
            m_foodRender.ResetCanvas();
        }

        void OnFirtTouchBegin(TouchEventArgs args)
        {
            Vector3 touchPos = args.touchedPos;
            Debug.Log("======DoEat====");
            AudioManager.Instance.PlayEatEffect(SoundConifgs.Sound_monster_eat, 1.5f);

            // On the first bite the tap hint is dismissed if it is showing, and
            // CaculateTransparentPercent is called once with its result discarded.
            if (m_eatCount == 0)
            {
                if(m_tapEat.activeSelf)
                {
                    m_tapEat.GetComponent<UIEffect>().disAppear(true);
                }
                m_capture.CaculateTransparentPercent(gameObject.name);
            }
            // The touch's world position is converted to screen space for ClickDraw. The brush
            // size is 0.65 divided by the painter's x scale, so scale 2 gives 0.325.
            var uiCam = Camera.main;
            var pos = uiCam.WorldToScreenPoint(touchPos);
            m_foodRender.ClickDraw(pos, null, null, 1f / m_foodRender.transform.localScale.x * 0.65f);

            GameObject bitParticle;
            // One particle object named "eat_particle" is created under this layer on the first
            // bite and found by name afterwards. It is moved to each touch and replayed on the
            // "UI" sorting layer.
            Transform bit = transform.Find("eat_particle");
            if (bit != null)
            {
                bitParticle = bit.gameObject;
            }
            else
            {
                bitParticle = GameObject.Instantiate(Resources.Load("ccats/Prefab/Bit") as GameObject);
                bitParticle.name = "eat_particle";
                bitParticle.transform.SetParent(transform, false);
            }
           

            bitParticle.transform.position = touchPos;
            bitParticle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
            bitParticle.GetComponent<Particle2DSystem>().Play();
        
            m_eatCount++;
            // With quick touches the check runs at bites 6, 12, 18 and so on. A reading of 0.48
            // becomes 48, which is at most 50, so the count resets to 0 and Next and Eat Again
            // appear.
            if (TouchManager.Instance.TouchTimeDelt > 0.8f || m_eatCount % 6 == 0)
            {
                float percent = m_capture.CaculateTransparentPercent(gameObject.name) * 100;
                Debug.Log("========percent=====" + percent);
                if (percent <= 50)
                {
                    m_eatCount = 0;
                    m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next");
                    m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain");
                }
            }
        }

        void OnGameUIClick(GameObject go)
        {
            var name = go.name;
            if (name == "Btn_Next")
            {
                // Assigning null removes every subscriber of both touch events, not only this
                // layer's, before ChooseScene replaces the scene.
                TouchManager.Instance.onFirstTouchBegan = null;
                TouchManager.Instance.onFirstTouchEnded = null;
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back", false);
                MySceneManager.Instance.ReplaceScene("ChooseScene", 0f);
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
                // Eat Again hides its button and resets the painter. m_eatCount is already 0 from
                // the passing check, so the next touch takes the first-bite branch again.
                m_foodRender.ResetCanvas();
            }
        }
    }
}
