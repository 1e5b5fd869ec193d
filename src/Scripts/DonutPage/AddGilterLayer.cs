/*
 * Runs the donut glitter step. The player drops a glitter jar from a scroll view onto the bottle,
 * then tilts the device to pour it. The drop handler loads the chosen index into the bottle and
 * swaps the previously chosen jar back into the list. Update watches the accelerometer only while
 * m_accEnable is set, and the first tilt calls PourFlavor. PourFlavor locks the scroll view, plays
 * the pour with a particle effect and shows the shape- and glitter-specific overlay on the donut.
 * Reset reopens the list, and the UI click handler is tied to OnStart and OnEnd.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DonutPage 
{
    public class AddGilterLayer : BaseLayer
    {
        public GameObject m_plate;
        public GameObject m_donut;
        public GameObject m_donutGilter;
        public GameObject m_bottle;

        public GameObject m_scrollview;
		int m_type = 0;

		int m_gilterIndex;

        #region For Acclerometer

        int m_shapeIndex;

        /// <summary>
        /// The scroll item now loaded into the bottle. It stays hidden while loaded and is sent
        /// back when another item replaces it.
        /// </summary>
        GameObject m_curBottle;
		bool m_accEnable = false;
		int m_accCount = 0;
		int m_accStep = 0;

		Vector3 m_startAcc = new Vector3();

        /// <summary>
        /// True from PourFlavor until onPourFinish. Drops during this time are rejected.
        /// </summary>
        bool m_isPour = false;

        #endregion


        protected override void Start()
        {
            m_shapeIndex = GameDatas.Instance.m_shapeIndex; 
            m_donut.GetComponent<SpriteDrag>().enabled = false;

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_fancy_glitters, 0.5f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_favorite_decorate_donut, 3.5f);

			// Picking an item up pauses tilt detection and levels the bottle. Dropping re-enables
			// detection only if the bottle is shown.
			m_scrollview.GetComponent<DragItemScrollViewController>().m_onDragBegin += (GameObject go) => {
				m_accEnable = false;
				m_bottle.transform.localEulerAngles = Vector3.zero;
			};

			m_scrollview.GetComponent<DragItemScrollViewController>().m_onDragEnd += (GameObject go) => {
                if (m_bottle.gameObject.activeSelf)
                    m_accEnable = true;
			};

			m_scrollview.GetComponent<DragItemScrollViewController>().onDragActionTriggerEvent += (GameObject go,Collider2D col) => {
				if(m_isPour ==true)
				{
					go.GetComponent<UGUIDrag>().BackPosition();
					return;
				}
                // The tag gives the glitter index. The file number is the index plus one, and "_0"
                // is the closed bottle, e.g. index 2 loads sugar3_0.png.
                m_gilterIndex = go.GetComponent<BaseObject>().tag;
                go.SetActive(false);
                m_accEnable = true;
                m_accStep = 1;
                m_bottle.GetComponent<Bottle>().m_lid.SetActive(true);
                m_bottle.GetComponent<Bottle>().UpdateFlavor(m_gilterIndex, "ccats/donut/cake/gilter/sugar" + (m_gilterIndex+1) + "_0.png");
                m_bottle.transform.position = m_plate.transform.position + new Vector3(1f,2f,0f);
                m_bottle.GetComponent<SpriteTouch> ().enabled = true;
                // The previous item is reactivated at the bottle's position and then sent back, so
                // it travels from the bottle to its slot.
                if(m_curBottle!= null)
                {
                    m_curBottle.SetActive(true);
                    m_curBottle.transform.position = m_bottle.transform.position;
                    m_curBottle.GetComponent<UGUIDrag>().BackPosition();
                }
                go.transform.position = m_bottle.transform.position;
                m_curBottle = go;
                GuideManager.Instance.RemoveGuideMove();
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice());

                // The bottle takes the newly chosen item's place, and the item itself is hidden.
                m_bottle.SetActive(true);
                m_curBottle.SetActive(false);
            };


            m_scrollview.SetActive(true);
            m_donut.GetComponent<SortLayerManager>().SetSortLayer("Default");
            // Parenting the overlay to the donut at its origin makes it follow the donut.
            m_donutGilter.transform.SetParent(m_donut.transform,false);
            m_donutGilter.transform.localPosition = Vector3.zero;

            m_plate.transform.SetParent(this.transform);
            Sequence seq = DOTween.Sequence();
			seq.Append (m_plate.transform.DOMoveX (0, 0.5f));
			seq.Join (m_plate.transform.DOScale (Vector3.one*0.8f, 0.5f));

        }

		void Update()
		{
			if (!m_accEnable)
				return;
			Vector3 acce = Input.acceleration;
			// Tilting the device past -0.3 on x pours. The flag is cleared first, so one tilt
			// starts only one pour.
			if (acce.x < 0&& acce.x<-0.3f) {
				m_accEnable = false;
				PourFlavor ();
			}
		}

		/// <summary>
		/// OnStart subscribes and OnEnd unsubscribes, so the click handler is not added twice.
		/// </summary>
		protected override void OnStart ()
		{
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight);
			m_gameUI.GetComponent<GameUIManager> ().onClick += OnGameUIClick;
		}

		protected override void OnEnd()
		{
			m_gameUI.GetComponent<GameUIManager> ().onClick -= OnGameUIClick;
		}

		private void OnGameUIClick(GameObject go)
		{
			string goName = go.name;
            if (goName == "Btn_Next") {
                m_gameUI.ShowButton("Btn_Next",false);
                m_gameUI.ShowButton("Btn_Reset",false);
                OnNextStep();
			} else if (goName == "Btn_Reset") {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_reset);
                Reset ();
			}
		}

		/// <summary>
		/// Undoes the scroll-view lock set by PourFlavor and hides the overlay. The stored glitter
		/// index and m_creamIndex are kept.
		/// </summary>
		private void Reset()
		{
            m_scrollview.SetActive(true);
            m_scrollview.GetComponent<UIEffect>().show();
            m_scrollview.transform.Find("Viewport").gameObject.GetComponent<Mask>().enabled = false;
            m_scrollview.GetComponent<DragItemScrollViewController>().scrollEnable = true;
            m_donutGilter.SetActive(false);
		}

        public void PourFlavor()
        {
            m_isPour = true;
			m_accEnable = false;
			m_bottle.GetComponent<SpriteTouch> ().enabled = false;

            GuideManager.Instance.RemoveAllGuides();

            m_scrollview.transform.Find("Viewport").gameObject.GetComponent<Mask>().enabled = true;
            m_scrollview.GetComponent<DragItemScrollViewController> ().scrollEnable = false;
            m_scrollview.GetComponent<UIEffect>().disAppear(true);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bottle_open);
            m_bottle.GetComponent<Bottle>().UpdateFlavor(m_gilterIndex, "ccats/donut/cake/gilter/sugar" + (m_gilterIndex+1) + "_1.png");

            
            // Saves the chosen glitter index into shared game data as m_creamIndex.
            GameDatas.Instance.m_creamIndex = m_gilterIndex;
            GameObject particlePrefab = Resources.Load("ccats/Prefab/PourGittle") as GameObject;
            GameObject particle = GameObject.Instantiate(particlePrefab);
            // The particle texture comes from the same index, e.g. index 2 loads
            // "ccats/Texture/donut/3".
            particle.GetComponent<Particle2DSystem>().configValues.texture = Resources.Load("ccats/Texture/donut/" + (m_gilterIndex + 1)) as Texture2D;
            particle.transform.SetParent(m_bottle.transform.parent, false);
            particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";

            PourIngredient pour = m_bottle.GetComponent<PourIngredient>();
            pour.onPouring = () =>
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pour_cereal);
                particle.transform.position = m_bottle.GetComponent<PourIngredient>().triggle.transform.position;
                particle.GetComponent<Particle2DSystem>().Play();
                m_donutGilter.SetActive(true);
                // The overlay image uses shape and glitter indices, both plus one, e.g. shape 0
                // with glitter 2 loads ".../gilter/1/3.png".
                m_donutGilter.GetComponent<DynamicAsset>().url = "ccats/donut/cake/gilter/" + (m_shapeIndex+1) + "/" + (m_gilterIndex + 1) + ".png";
            };
            pour.onPourFinish = () =>
            {
                m_isPour = false;
                particle.GetComponent<Particle2DSystem>().Stop();
                // The stopped particle object is destroyed 2 s later, then the step advances.
                Destroy(particle, 2f);
                OnNextStep();
            };
            // Both callbacks are assigned before the pour starts.
            pour.DoPourIngredient();
        }
            

    }
}
