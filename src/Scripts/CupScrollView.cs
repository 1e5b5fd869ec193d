/*
 * Builds a scrolling grid of cups from the DecorationConfig entry for m_decType. It clears the old
 * content, creates one RectTransform cell per item holding a prefab instance tagged with its
 * index, and sizes the grid so every row or column fits. If a RewardManager is present, it also
 * receives the items so it can add locks. Cup clicks reach OnClick, which ignores them while item
 * clicks are disabled and lets the RewardManager take the click first. Otherwise it records the
 * current item and index and raises onCupClick.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CupScrollView : ScrollViewController
{
    public event System.Action<GameObject,int> onCupClick;
    protected override void Start()
    {
        base.Start();
    }

    void Update()
    {
    }

    public override void LoadItem()
    {

        Debug.Log("========loadItem==="+m_decType);
        var config = DecorationConfig.Instance.Decorations;
        var itemUtil = config[m_decType];
        m_decUtil = itemUtil;
        Debug.Log("===========x,y,z ==" + itemUtil.beginIndex + "," + itemUtil.totalCount + "," + itemUtil.freeCount);
        m_cellCount = itemUtil.totalCount;
        // Iterates by index while destroying, which works because Destroy is deferred to the end
        // of the frame and childCount does not shrink during the loop.
        for (int i = 0; i < m_content.transform.childCount; i++)
        {
            GameObject go = m_content.transform.GetChild(i).gameObject;
            Destroy(go);
        }
        m_itemsList.Clear();
        for (int i = 0; i < m_cellCount; i++)
        {
            GameObject cell = new GameObject("item" + i);
            cell.transform.SetParent(m_content.transform, false);
            cell.AddComponent<RectTransform>();

            GameObject item = Instantiate(m_itemPrefab);
            // This index is read back in OnClick, both for the RewardManager request and as the
            // selected index.
            item.GetComponent<BaseObject>().tag= i;
            item.transform.SetParent(cell.transform, false);
            UICup cup = item.GetComponent<UICup>();
            cup.transform.localScale = Vector3.one * m_scale;
            m_itemsList.Add(item);
            cup.m_cupIndex = i;
            // Every cup forwards its click to OnClick, which applies the enable and reward checks
            // before onCupClick is raised.
            cup.onCupClick += OnClick;
        }

        GridLayoutGroup grid = m_content.GetComponent<GridLayoutGroup>();
        if (gameObject.GetComponent<ScrollRect>().vertical)
        {
            m_content.transform.localPosition = new Vector2(m_content.transform.localPosition.x, 0);
            // Row count is (cells + m_col_row - 1) / m_col_row, a ceiling when both are integers:
            // 7 cells and 3 per row give 3 rows. Height is then 3 * (cellSize.y + spacing.y) +
            // spacing.y + padding.top.
            float height = ((m_cellCount + m_col_row - 1) / m_col_row) * (grid.cellSize.y + grid.spacing.y) + grid.spacing.y + grid.padding.top;
            // The cross-axis size is 1.2 times one full row, leaving extra room around the cells.
            float width = 1.2f * (grid.cellSize.x + grid.spacing.x) * m_col_row;
            grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
        else if (gameObject.GetComponent<ScrollRect>().horizontal)
        {
            float width = ((m_cellCount + m_col_row - 1) / m_col_row) * (grid.cellSize.x + grid.spacing.x) + grid.spacing.x + grid.padding.left;
            float height = 1.2f * (grid.cellSize.y + grid.spacing.y) * m_col_row;
            grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            // Scrolls the content back to its start on the scrolling axis after a rebuild.
            m_content.transform.localPosition = new Vector2(0, m_content.transform.localPosition.y);
        }
        RewardManager rewardmanager = gameObject.GetComponent<RewardManager>();
        if (rewardmanager != null)
        {
            // Handing over the new items and the m_decType key must happen after the list is
            // rebuilt, so AddLock sees the current items.
            rewardmanager.m_utils = m_itemsList;
            rewardmanager.m_lockKey = m_decType;
            rewardmanager.AddLock();
        }
    }
    void OnClick(GameObject go)
    {
        ScrollRect tmpScrollRect = gameObject.GetComponent<ScrollRect>();
        Debug.Log("======OnClickCallback====m_bItemEnable==" + m_bItemEnable);
        if (!m_bItemEnable)
        {
            return;
        }
        RewardManager rewardmanager = gameObject.GetComponent<RewardManager>();
        if (rewardmanager != null)
        {
            // A true result consumes the click, so neither the current item nor onCupClick is
            // updated.
            bool tmp = rewardmanager.Requeset(go.gameObject, go.GetComponent<BaseObject>().tag);
            Debug.Log("======request==="+tmp);
            if (tmp)
                return;
        }


        int itemIndex = go.GetComponent<BaseObject>().tag;

        // These inherited fields hold the selection that other code reads, such as curItem in the
        // mold layer.
        m_curItem = go;
        m_curIndex = itemIndex;

        if (onCupClick != null)
        {
            onCupClick(go, m_curIndex);
        }
    }

}
