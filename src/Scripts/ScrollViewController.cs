/*
 * Builds a click-to-select scroll list from DecorationConfig. LoadItem destroys the old children,
 * creates totalCount items tagged with their index and pointing at m_pathPre + (beginIndex + i) +
 * m_pathSuf + ".png", and sizes the grid content. It then hands the items to a RewardManager on
 * the same object to add locks. OnItemClick lets that RewardManager claim clicks on locked items
 * first; otherwise it records the selection and calls onItemSelected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 点击选择的滚动栏：按DecorationConfig里m_decType的数量生成item，锁由RewardManager加
/// </summary>
public class ScrollViewController : MonoBehaviour
{
	#region param
	public string m_decType;
	public GameObject m_content;
	public GameObject m_itemPrefab;
	public string m_pathPre;
	public string m_pathSuf;
	public float m_scale = 1.0f;
	public int m_col_row = 1;	//网格的行数（横滑）或列数（竖滑）
	public int m_cellCount;
	public bool m_autoLoad = false;
	public bool m_animation = false;	//加载时滑入

	/// <summary>
	/// 选中item时（被锁的item点击时不调用）
	/// </summary>
	public Action<int, DecorationUtil> onItemSelected;
	#endregion

	protected List<GameObject> m_itemsList = new List<GameObject>();//item列表
	protected DecorationUtil m_decUtil;
	protected GameObject m_curItem;
	protected int m_curIndex = -1;
	protected bool m_bItemEnable = true;
	protected bool showAnimation = false;	//滑入动画已播放

	/// <summary>
	/// 最后选中的item
	/// </summary>
	public GameObject curItem {
		get {
			return m_curItem;
		}
	}

	protected virtual void Start()
	{
		if (m_autoLoad)
		{
			LoadItem();
		}
	}

	public virtual void LoadItem()
	{
		Dictionary<string, DecorationUtil> decs = DecorationConfig.Instance.Decorations;
		// m_decType must be a key in Decorations, because the indexer throws on a missing key.
		m_decUtil = decs[m_decType];
		m_cellCount = m_decUtil.totalCount;

		for (int i = 0; i < m_content.transform.childCount; i++)
		{
			GameObject go = m_content.transform.GetChild(i).gameObject;
			// Destroy takes effect at the end of the frame, so the old children still exist while
			// the new items are added after them.
			Destroy(go);
		}
		m_itemsList.Clear();
		//加载新的显示item
		for (int i = 0; i < m_cellCount; i++)
		{
			GameObject go = Instantiate(m_itemPrefab);
			go.name = "Image" + i;
			go.transform.SetParent(m_content.transform, false);
			go.transform.localScale = new Vector3(m_scale, m_scale, m_scale);
			BaseObject baseObj = go.GetComponent<BaseObject>();
			if (baseObj == null)
				baseObj = go.AddComponent<BaseObject>();
			// This index is what OnItemClick and RewardManager use to identify the item.
			baseObj.tag = i;

			DynamicAsset asset = go.GetComponent<DynamicAsset>();
			if (asset != null)
				asset.url = m_pathPre + (m_decUtil.beginIndex + i) + m_pathSuf + ".png";

			EventTriggerListener.Get(go).OnClick += OnItemClick;
			m_itemsList.Add(go);
		}
		//设置滚动栏content层的大小
		GridLayoutGroup grid = m_content.GetComponent<GridLayoutGroup>();
		ScrollRect scrollRect = gameObject.GetComponent<ScrollRect>();
		// If the ScrollRect scrolls both ways, the vertical sizing wins because it is checked
		// first.
		if (grid != null && scrollRect != null && scrollRect.vertical)
		{
			// Rows are rounded up with integer division, so m_col_row must be at least 1. For
			// example, 7 items in 3 columns give (7 + 2) / 3 = 3 rows, so the height is 3 × (cellY
			// + spacingY) + spacingY + padding.top.
			float height = (m_cellCount + m_col_row - 1) / m_col_row * (grid.cellSize.y + grid.spacing.y) + grid.spacing.y + grid.padding.top;
			// The cross axis is set to 1.2 times one line of m_col_row cells with spacing.
			float width = 1.2f * (grid.cellSize.x + grid.spacing.x) * m_col_row;
			grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
			grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		}
		else if (grid != null && scrollRect != null && scrollRect.horizontal)
		{
			// This is the horizontal mirror: item columns are rounded up, and the width is built
			// from x cell size, spacing and left padding.
			float width = (m_cellCount + m_col_row - 1) / m_col_row * (grid.cellSize.x + grid.spacing.x) + grid.spacing.x + grid.padding.left;
			float height = 1.2f * (grid.cellSize.y + grid.spacing.y) * m_col_row;
			grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
			grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		}

		RewardManager rewardManager = gameObject.GetComponent<RewardManager>();
		if (rewardManager != null)
		{
			// The RewardManager receives the same list object, not a copy of it.
			rewardManager.m_utils = m_itemsList;
			rewardManager.m_lockKey = m_decType;
			rewardManager.AddLock();
		}
	}

	public void SetItemClickedEnable(bool enable = true)
	{
		m_bItemEnable = enable;
	}

	private void OnItemClick(GameObject go, PointerEventData data)
	{
		// When items are disabled, all clicks are ignored, including clicks on locked items.
		if (!m_bItemEnable)
			return;
		//被锁的item：锁处理这次点击（解锁流程）
		RewardManager rewardManager = gameObject.GetComponent<RewardManager>();
		// Requeset returning true means the lock took this click, so the selection stays
		// unchanged.
		if (rewardManager != null && rewardManager.Requeset(go, go.GetComponent<BaseObject>().tag))
			return;

		m_curItem = go;
		m_curIndex = go.GetComponent<BaseObject>().tag;
		if (onItemSelected != null)
			onItemSelected(m_curIndex, m_decUtil);
	}
}
