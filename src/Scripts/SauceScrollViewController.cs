/*
 * Fills a scroll list with draggable sauce cells from two decoration types, flagging the first
 * group 0 and the second 1. LoadItem clears the old cells, sizes the content to fit both groups,
 * and plays a scroll-in animation before scrolling is allowed. AddItem continues the layout slots
 * where the first group stopped, and every cell's drag tool targets the colliders under
 * m_actionTarget2. If a RewardManager is present, the cell list is handed to it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using DG.Tweening;
public class SauceScrollViewController : DragItemScrollViewController
{
	public GameObject m_prefab2;
	public string m_decType2;
	private int m_cellCount2;
	public GameObject m_actionTarget2;

	void Update()
	{

	}
	public override void LoadItem()
	{
		var decorations = DecorationConfig.Instance.Decorations;
		DecorationUtil deco = decorations[m_decType];
		DecorationUtil deco2 = decorations[m_decType2];
		this.m_cellCount = deco.totalCount;
		this.m_cellCount2 = deco2.totalCount;

		// Destroy is deferred to the end of the frame, so childCount stays stable while this loop
		// runs.
		for (var i = 0; i < m_content.transform.childCount; i++)
		{
			GameObject cell = m_content.transform.GetChild(i).gameObject;
			Destroy(cell);
		}
		this.m_itemsList.Clear();
		AddItem(m_prefab, m_decType, m_cellCount);
		AddItem(m_prefab2, m_decType2, m_cellCount2,1);
		// Width covers both groups: for example, 6 and 4 cells of size 200 with spacing 20 give 10
		// * 220 = 2200. Height is one row plus spacing above and below.
		var width = (m_cellCount + m_cellCount2) * (m_cellSize.x+m_spacing.x);
		var height = m_spacing.y * 2 + m_cellSize.y;
		m_content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
		m_content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

		Vector2 size = UnityHelp.GetMainCameraSize();
		// Scrolling stays off during the two 3 s moves and is restored after onFinishShow, once
		// they complete.
		scrollEnable = false;
		Sequence seq = DOTween.Sequence();
		seq.Append(m_content.transform.DOMove(new Vector3(-width * 0.8f*0.01f, m_content.transform.position.y, m_content.transform.position.z), 3));
		seq.Append(m_content.transform.DOMove(new Vector3(-size.x / 2, m_content.transform.position.y, m_content.transform.position.z), 3));
		seq.Play().OnComplete(() =>
		{
			if (onFinishShow != null)
			{
				onFinishShow();
			}
			scrollEnable = true;
		});

		// The lock uses only the first type's key, though m_utils receives the cells of both
		// groups.
		RewardManager manager = gameObject.GetComponent<RewardManager>();
		if (manager != null)
		{
			manager.m_utils = m_itemsList;
			manager.m_lockKey = m_decType;
			manager.AddLock();
		}
	}
	/// <summary>
	/// Appends count cells of one type. currentCount offsets the layout slot so this group follows
	/// any earlier one, while the name, tag and asset index use the local i and restart at 0.
	/// </summary>
	private void AddItem(GameObject prefab, string type, int count, int flag = 0)
	{

		var decorations = DecorationConfig.Instance.Decorations;
		DecorationUtil deco = decorations[type];
		var currentCount = m_itemsList.Count;
		for (var i = 0; i < count; i++)
		{
			var position = Vector2.zero;
			var cellX = currentCount + i;
			if (gameObject.GetComponent<ScrollRect>().horizontal)
			{
				// Horizontal slot x = spacing.x + cellSize.x * (cellX + 1); with spacing 20 and
				// size 200, slot 0 sits at 220 and slot 1 at 420.
				position = new Vector2(m_spacing.x + m_cellSize.x * (cellX + 1), -m_spacing.y - m_cellSize.y / 2);

			}
			else
			{
				position = new Vector2(-m_spacing.x - m_cellSize.x / 2, m_spacing.y + m_cellSize.y * (cellX + 1));
			}
			GameObject cell = Instantiate(prefab);
			//给生成的食物cell安装名字
			cell.name = "Image" + i.ToString();
			//将生成的食物cell保存到_itemList中
			m_itemsList.Add(cell);
			//设置父物体ScrollRect/Viewport/Content
			cell.transform.SetParent(this.m_content.transform,false);
			//设置缩放为1
			cell.transform.localScale = new Vector3(scale, scale, scale);
			cell.GetComponent<BaseObject>().tag = i;
			string path = m_pathPre + deco.typePath + "/" + (deco.beginIndex + i) + m_pathSuf + ".png";
			RectTransform rect = cell.GetComponent<RectTransform>();
			rect.anchorMin = new Vector2(0, 1);
			rect.anchorMax = new Vector2(0, 1);
			rect.localPosition = position;

			cell.GetComponent<DynamicAsset>().url = path;

			string flavorPath = m_pathPre + deco.typePath + "/" + (deco.beginIndex + i) + "_0.png";

			cell.GetComponent<Bottle>().UpdateFlavor(i,path,flavorPath);
			// flag records which group the bottle belongs to: 0 for the first type, 1 for the
			// second.
			cell.GetComponent<Bottle>().flag = flag;
			var drag = cell.GetComponent<UGUIDrag>();
			drag.releaseAutoBack = true;
			drag.sendHoverEvent = true;
			drag.autoSendHoverEvent = true;
			// Mask value 1 selects only layer 0.
			drag.rayCastMask = 1;
			drag.backEffect = UGUIDrag.DragBackEffect.TweenPosition;
			drag.backDuring = 0.5f;
			drag.tweenEase = Ease.Linear;

			DragTool tool = cell.GetComponent<DragTool>();
			tool.collidersContainer = m_actionTarget2.transform;
			tool.isMove = m_isMove;
			tool.DragActionTriggerEvent += OnDragAction;
			tool.m_onHoverCollisions += OnHoverCollisions;
			tool.m_onHoverOutCollisions += OnHoverOutCollisions;
			cell.GetComponent<UGUIDrag>().OnBeginTouchAction += OnTouchBegin;
			cell.GetComponent<UGUIDrag>().OnEndTouchAction += OnTouchEnd;
			cell.GetComponent<UGUIDrag>().OnBeginDragAction += OnDragBegin;
			cell.GetComponent<UGUIDrag>().OnEndDragAction += OnDragEnd;
		}

	}
}
