/*
 * Stick-choice step: selecting a scroll-view item marks it with m_ok, stores its tag as the straw
 * index and swaps the preview stick. The old stick slides out to the right and the new one slides
 * in from the right. Next then hides the scroll view and advances.
 */
using UnityEngine;
using DG.Tweening;

namespace CandyApplePage
{
	public class ChooseStickLayer : BaseLayer
	{
		public GameObject m_ok;
		public ScrollViewController m_scrollview;

		private GameObject m_module;
		private int m_moduleIndex = -1;
		private bool canTouch = true;

		// Use this for initialization
		protected override void Start()
		{
			base.Start();
			m_scrollview.gameObject.SetActive(true);
			m_scrollview.onItemSelected += OnItemClick;
		}

		// Update is called once per frame
		void Update()
		{

		}

		protected override void OnStart()
		{
			m_scrollview.gameObject.SetActive(true);
			m_scrollview.GetComponent<UIEffect>().show();
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight);
			m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
		}

		protected override void OnEnd()
		{
			m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
			m_scrollview.gameObject.SetActive(false);
		}

		public void OnItemClick(int index, DecorationUtil util)
		{
			// Reselecting the current index does nothing, and canTouch blocks new picks until the
			// new stick has slid in.
			if(m_moduleIndex == index)
			{
				return;
			}
			if(!canTouch)
			{
				return;
			}
			canTouch = false;
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice(), 0.5f);
			GameObject item = m_scrollview.curItem;
			m_ok.SetActive(true);
			m_ok.transform.SetParent(item.transform);
			m_ok.transform.localPosition = new Vector3(60, -40, 0);

			int tag = item.GetComponent<BaseObject>().tag;
			Debug.Log("====choose====" + tag);
			GameDatas.Instance.m_strawIndex = tag;
			m_moduleIndex = index;
			if(m_module)
			{
				// The old object is captured because m_module is reassigned before this tween
				// completes.
				GameObject oldModule = m_module;
				m_module.transform.DOMoveX(m_module.transform.position.x + 15, 0.5f).OnComplete(() => {
					Destroy(oldModule);
				});
			}

			m_module = GameObject.Instantiate(Resources.Load("ccats/Prefab/SpriteDynamic") as GameObject);
			// The image path uses a 1-based number, so index 0 loads stick/1.png.
			m_module.GetComponent<DynamicAsset>().url = "ccats/candyapple/dec/stick/" + (index + 1) + ".png";
			m_module.transform.SetParent(transform, false);
			// The stick starts at x 15 and moves 15 units left to x 0 over 0.5 s.
			m_module.transform.position = new Vector3(15, -1.3f, 0);
			m_module.transform.localEulerAngles = new Vector3(0, 0, 20);
			m_module.transform.DOMoveX(m_module.transform.position.x - 15, 0.5f).OnComplete(() => {
				canTouch = true;
			});
			m_gameUI.ShowButton("Btn_Next", true);

		}

		private void OnGameUIClick(GameObject go)
		{
			string name = go.name;
			switch(name)
			{
				case "Btn_Next":
					m_scrollview.gameObject.SetActive(false);
					OnNextStep();
					break;
				default:
					break;
			}
		}




	}
}
