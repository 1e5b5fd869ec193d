/*
 * Fruit-choice step: each fruit in m_foodList can be dragged onto a collision tool. A valid drop
 * records the fruit's tag as the flavor index, sends any previous fruit back and animates the new
 * one into the basket. Only then does the Next button appear, and it advances the layer. When the
 * freezer finishes its entry effect, its door opens and a drag guide from the freezer to the
 * basket appears.
 */
using UnityEngine;
using DG.Tweening;

namespace CandyApplePage
{
	public class ChooseFruitLayer : BaseLayer
	{
		public GameObject m_freezer;
		public GameObject m_basket;

		public GameObject[] m_foodList;

		private bool canIn = true;
		private GameObject m_curFruit;
		// Use this for initialization
		protected override void Start()
		{
			base.Start();

			//初始化时加载特效模块
			ModuleManager.Instance.EnterModule("food1.0_core_glittercandyapple");

			for(int i = 0; i < m_foodList.Length; i++)
			{
				m_foodList[i].GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;

				m_foodList[i].GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
				m_foodList[i].GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
				// The trigger handler disables dragging, so a fruit that is sent back must have it
				// restored here.
				m_foodList[i].GetComponent<SpriteDrag>().OnTweenBackAction += ((SpriteDrag drag) => {
					drag.enabled = true;
					drag.canDrag = true;
				});
			}

			m_freezer.GetComponent<UIEffect>().OnShowEnd += (() =>
			{
				m_freezer.GetComponent<Freezer>().OpenDoor();

				GuideManager.Instance.ShowGuideMove(m_freezer.transform.position, m_basket.transform.position);
			});

			// The door starts disabled; OpenDoor is only called once the freezer's show animation
			// ends.
			m_freezer.GetComponent<Freezer>().SetDoorEnable(false);

			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_candyapple);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_make_together, 3);
		}
		
		// Update is called once per frame
		void Update()
		{

		}

		protected override void OnStart()
		{
			m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
		}

		protected override void OnEnd()
		{
			m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
		}

		public void OnDragBegin(SpriteDrag go)
		{
			go.GetComponent<SortLayerManager>().SetSortLayer("Tool");
		}

		public void OnDragEnd(SpriteDrag go)
		{
			Sequence sequ = DOTween.Sequence();
			sequ.AppendCallback(() => {
				go.GetComponent<SortLayerManager>().SetSortLayer("Default");
			});
			// The interval is prepended, so the sort layer returns to Default only after the
			// tween-back duration.
			sequ.PrependInterval(go.backDuring);
			AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
		}

		private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
		{
			// canIn is false while a fruit is still dropping in, and any other drop during that
			// time is sent straight back.
			if(!canIn)
			{
				dragSprite.BackPosition();
				return;
			}
			canIn = false;
			GameObject go = dragSprite.gameObject;
			int tag = go.GetComponent<BaseObject>().tag;
			GameDatas.Instance.m_flavorIndex = tag;

			GuideManager.Instance.RemoveAllGuides();
			if(m_curFruit)
			{
				m_curFruit.GetComponent<SpriteDrag>().BackPosition();
			}

			// Next stays hidden until the fruit has landed, so the step cannot advance
			// mid-animation.
			m_gameUI.ShowButton("Btn_Next", false);

			m_curFruit = dragSprite.gameObject;
			dragSprite.enabled = false;
			dragSprite.canDrag = false;

			Sequence sequ = DOTween.Sequence();
			// The drop has two stages: the fruit moves to 2 units above the basket, switches to
			// the MakeFront layer and then falls in. Each leg takes 0.5 s.
			sequ.Append(dragSprite.transform.DOMove(m_basket.transform.position + new Vector3(0, 2, 0), 0.5f));
			sequ.AppendCallback(() => {
				go.GetComponent<SortLayerManager>().SetSortLayer("MakeFront");
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bread_fall);
			});
			sequ.Append(dragSprite.transform.DOMove(m_basket.transform.position, 0.5f));
			sequ.AppendCallback(() => {
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice());
				m_gameUI.ShowButton("Btn_Next", true);
				canIn = true;
			});
		}

		private void OnGameUIClick(GameObject go)
		{
			string name = go.name;
			switch(name)
			{
				case "Btn_Next":
					OnNextStep();
					break;
				default:
					break;
			}
		}
	}
}
