/*
 * Builds and sizes a grid of candy box items inside a scroll view. LoadItem looks up a decoration
 * entry by m_decType and replaces every child of m_content with m_cellCount fresh items. It then
 * resizes the content rect along the scroll axis, may play a one-time slide, and passes the items
 * to a RewardManager on the same object. AddBox lets other code insert an extra box at the front
 * of the grid later and grows the content rect to fit, counting those boxes in m_newAddCount on
 * top of m_cellCount.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class CandyBoxScrollViewController : ScrollViewController
{
    /// <summary>
    /// Counts boxes inserted through AddBox. It only increases and LoadItem leaves it as it is, so
    /// the size computed in AddBox includes every box added since this component was created.
    /// </summary>
    private int m_newAddCount;//新添加数量
    // Use this for initialization
    void Start()
    {
        // Items are built here only when m_autoLoad is set; otherwise LoadItem must be called from
        // outside.
        if (m_autoLoad)
        {
            LoadItem();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
    public override void LoadItem()
    {
        m_itemsList.Clear();
        Dictionary<string, DecorationUtil> dictdata = DecorationConfig.Instance.Decorations;
        // The Dictionary indexer throws KeyNotFoundException when m_decType has no entry.
        DecorationUtil decData = dictdata[m_decType];
        m_cellCount = decData.totalCount;
        // 先删除原来的item
        for (int j = 0; j < m_content.transform.childCount; j++)
        {
            // Destroy is deferred to the end of the frame, so childCount does not change during
            // this loop and every old child is reached by index.
            GameObject destoryGo = m_content.transform.GetChild(j).gameObject;
            GameObject.Destroy(destoryGo);
        }
        // 实例item 布局
        for (int i = 0; i < m_cellCount; i++)
        {
            GameObject go = GameObject.Instantiate(m_itemPrefab);
            go.AddComponent<BaseObject>();
            // Passing false keeps the prefab's local position, rotation and scale rather than its
            // world position, leaving placement to the GridLayoutGroup.
            go.transform.SetParent(m_content.transform, false);
            go.transform.localScale = new Vector3(m_scale, m_scale, m_scale);
            // The BaseObject tag is the item's position in this list, 0 to m_cellCount - 1.
            go.GetComponent<BaseObject>().tag = i;
            // Example: with beginIndex 5, the third item (i = 2) gets m_pathPre + "7" + m_pathSuf
            // + ".png".
            string path = m_pathPre + (decData.beginIndex + i) + m_pathSuf + ".png";
            CandyBox box = go.GetComponent<CandyBox>();
            box.UpdateFlavor(i, path);
            m_itemsList.Add(go);
        }
        GridLayoutGroup grid = m_content.GetComponent<GridLayoutGroup>();
        if (gameObject.GetComponent<ScrollRect>().vertical)
        {
            // The row count is (count + per-row - 1) / per-row, which rounds up when the counts
            // are integers: 10 items at 4 per row gives 13 / 4 = 3 rows. The height adds one extra
            // spacing plus the top padding, and the width is 1.2 times one row of cells and gaps.
            float height = (m_cellCount + m_col_row - 1) / m_col_row * (grid.cellSize.y + grid.spacing.y) + grid.spacing.y + grid.padding.top;
            float width = 1.2f * (grid.cellSize.x + grid.spacing.x) * m_col_row;

            grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
        else if (gameObject.GetComponent<ScrollRect>().horizontal)
        {
            // Horizontal scrolling mirrors the vertical case, with columns in place of rows and
            // left padding in place of top. If neither axis is enabled, the content keeps its
            // size.
            float width = (m_cellCount + m_col_row - 1) / m_col_row * (grid.cellSize.x + grid.spacing.x) + grid.spacing.x + grid.padding.left;
            float height = 1.2f * (grid.cellSize.y + grid.spacing.y) * m_col_row;
            grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
        if (m_animation)
        {
            Vector2 cameraSize = UnityHelp.GetMainCameraSize();
            // showAnimation limits the slide to the first load. It moves right to half the camera
            // width less a share of the content width, then to the left edge, 3 seconds each.
            // Later loads jump straight to the end position.
            if (!showAnimation)
            {
                Sequence seq = DOTween.Sequence();
                seq.Append(m_content.transform.DOMove(new Vector3(cameraSize.x / 2 - m_content.GetComponent<RectTransform>().sizeDelta.x * 0.8f * 0.01f, m_content.transform.position.y, m_content.transform.position.z), 3f));
                seq.Append(m_content.transform.DOMove(new Vector3(-cameraSize.x / 2, m_content.transform.position.y, m_content.transform.position.z), 3f));
                showAnimation = true;
            }
            else
            {
                m_content.transform.position = (new Vector3(-cameraSize.x / 2, m_content.transform.position.y, m_content.transform.position.z));
            }
        }
        // A RewardManager on the same object gets the new item list and m_decType as its lock key
        // before AddLock runs.
        RewardManager manager = this.gameObject.GetComponent<RewardManager>();
        if (manager != null)
        {
            manager.m_utils = m_itemsList;
            manager.m_lockKey = m_decType;
            manager.AddLock();
        }
        return;
    }

    public void AddBox(GameObject box)
    {
        m_newAddCount++;
        box.transform.SetParent(m_content.transform);
        // As the first sibling, the box is laid out by the grid as the first cell, ahead of the
        // loaded items.
        box.transform.SetAsFirstSibling();
        box.transform.localScale = Vector3.one;
        GridLayoutGroup grid = m_content.GetComponent<GridLayoutGroup>();
        if (gameObject.GetComponent<ScrollRect>().vertical)
        {
            // Same sizing as LoadItem with the added boxes counted: 10 loaded plus 3 added at 4
            // per row gives (10 + 3 + 3) / 4 = 4 rows.
            float height = (m_cellCount + m_newAddCount + m_col_row - 1) / m_col_row * (grid.cellSize.y + grid.spacing.y) + grid.spacing.y + grid.padding.top;
            float width = 1.2f * (grid.cellSize.x + grid.spacing.x) * m_col_row;

            grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
        else if (gameObject.GetComponent<ScrollRect>().horizontal)
        {
            float width = (m_cellCount + m_newAddCount + m_col_row - 1) / m_col_row * (grid.cellSize.x + grid.spacing.x) + grid.spacing.x + grid.padding.left;
            float height = 1.2f * (grid.cellSize.y + grid.spacing.y) * m_col_row;
            grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
    }
}
