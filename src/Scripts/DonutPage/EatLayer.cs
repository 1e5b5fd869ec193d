/*
 * Runs the eating step. Each tap while the layer is active erases part of the food render texture
 * at the tap, plays a bite sound and a reused crumb particle, and counts taps inside the plate's
 * bounds. Every sixth counted tap, or after a long touch gap, it measures the capture's
 * transparent percentage and may offer Btn_Next and Btn_EatAgain. OnStart and OnEnd subscribe and
 * unsubscribe the UI click and first-touch handlers as a pair, and OnEnd also resets the canvas.
 */
using UnityEngine;
using DG.Tweening;

namespace DonutPage{
    public class EatLayer:BaseLayer{
        public RenderTexturePainter m_foodRender;
        public ScreenCaptureRect m_capture;
        public GameObject m_plate;
        public GameObject m_tapEat;
        /// <summary>
        /// Counts taps inside the plate rect since the last reset; 0 also marks the first tap.
        /// </summary>
        int m_eatCount=0;


        protected override void Start () {
            base.Start ();
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_cant_wait_try, 0.5f, 1f);
        }

        void Update () {
            
        }

        protected override void OnStart(){
            m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;

            TouchManager.Instance.onFirstTouchBegan += OnFirtTouchBegin;
            m_eatCount = 0;
            m_foodRender.enabled = true;
            m_tapEat.SetActive(true);
            m_tapEat.GetComponent<UIEffect>().delayShow(0.5f);

			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_claps, 0f, 1f);

            m_gameUI.ShowButton("Btn_Back", true);
           
        }
        
        protected override void OnEnd(){
            m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
            TouchManager.Instance.onFirstTouchBegan -= OnFirtTouchBegin;
            m_tapEat.GetComponent<UIEffect>().Restart();
            m_foodRender.ResetCanvas();

        }
        
        void OnFirtTouchBegin(TouchEventArgs args){
            Vector3 pos = args.touchedPos;

            Debug.Log("======DoEat====");
            AudioManager.Instance.PlayEatEffect(SoundConifgs.Sound_monster_eat, 1.5f);

            // On the first tap the hint is dismissed and one measurement is taken whose result is
            // not used.
            if (m_eatCount == 0) {
                if(m_tapEat.activeSelf){
                    m_tapEat.GetComponent<UIEffect>().disAppear(true);
                }
                
                m_capture.CaculateTransparentPercent(this.gameObject.name);
            }

            Camera camera = Camera.main;
            // ClickDraw takes screen coordinates; the last argument is 0.4 divided by the render's
            // x scale, so a scale of 2 gives 0.2.
            Vector3 p = camera.WorldToScreenPoint(pos);
            m_foodRender.ClickDraw(p, null, null, 1.0f/m_foodRender.transform.localScale.x * 0.4f);

            GameObject go;
            // The particle is created once under this layer as "eat_particle" and found by name on
            // later taps, so every tap reuses it.
            Transform tra = this.transform.Find ("eat_particle");
            if (tra != null) {
                go = tra.gameObject;
            } else {
                go =GameObject.Instantiate(Resources.Load("ccats/Prefab/Bit") as GameObject);
                go.name = "eat_particle";
                go.transform.SetParent (this.transform,false);
            }
            go.transform.position = pos;
            go.GetComponent<Particle2DSystem> ().sortingLayerName = "UI";
            go.GetComponent<Particle2DSystem> ().Play ();

            Rect rect=Rect.zero;
            // The size is the plate texture's pixel size times 0.01, so a 512x256 texture gives
            // 5.12 by 2.56 units, centred on the plate's position.
            rect.size=new Vector2(m_plate.GetComponent<SpriteRenderer>().sprite.texture.width*0.01f,m_plate.GetComponent<SpriteRenderer>().sprite.texture.height*0.01f);
            
            rect.center=m_plate.transform.position;
            Debug.Log("========rect====="+rect);
            if (rect.Contains (pos)) {

                m_eatCount++;
                Debug.Log("========m_eatCount====="+m_eatCount);
            }

            // A count of 0 also satisfies count%6==0, so taps before any counted bite trigger the
            // check too.
            if(TouchManager.Instance.TouchTimeDelt>0.8f||m_eatCount%6==0){
                float percent=m_capture.CaculateTransparentPercent(this.gameObject.name)*100;
                Debug.Log("========percent=====" + percent);
                // At 50 percent or less, or on the 24th counted tap, the count resets and the Next
                // and EatAgain buttons appear.
                if(percent<=50||m_eatCount==24){
                    m_eatCount= 0;
                    m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", true);
				m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", true);
                }
            }
            
        }

        /// <summary>
        /// Raises the game UI click event.
        /// </summary>
        /// <param name="go">Go.</param>
        void OnGameUIClick(GameObject go){
            string goName = go.name;
            if(goName=="Btn_Next"){
                // Assigning null clears every handler on these TouchManager delegates, not only
                // this layer's, before the scene is replaced.
                TouchManager.Instance.onFirstTouchBegan = null;
				TouchManager.Instance.onFirstTouchEnded = null;
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", false);
				m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back", false);
                MySceneManager.Instance.ReplaceScene ("ChooseScene");
                
            }else if(goName=="Btn_Back"){
				m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", false);
				m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back", false);
				m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", true);
				m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", true);
                // Back hides the eat buttons and restores Next and Reset before GoBack.
                GoBack();
            }else if(goName=="Btn_EatAgain"){
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button, 0f, 1f);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_burp, 0.3f, 1.0f);
                m_gameUI.ShowButton("Btn_EatAgain", false);
                // Eating again clears the bites but leaves m_eatCount, which was already reset
                // when these buttons appeared.
                m_foodRender.ResetCanvas();
            }
        }
        


    }
}
