/*
 * Fills a scroll list with two groups of draggable items: bottles of m_decType followed by plates
 * of m_decType2, with counts taken from DecorationConfig. LoadItem clears the content, adds both
 * groups, sizes the content to fit them and plays a 6 s scroll-in tween. Scrolling stays disabled
 * until the tween ends and onFinishShow fires. Each item tweens back on release, and its DragTool
 * checks collisions against m_actionTarget and sends drag, hover and touch events to the
 * controller's handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class FlavorScrollViewController : DragItemScrollViewController
{
    public GameObject m_prefab2;
    public string m_decType2;

    int m_cellCount2;
    /// <summary>
    /// Extra gap used only by the second group. Each of its items gains m_spacing2 * (i + 0.5) in
    /// x, and the content width gains m_spacing2 * (2 + m_cellCount2).
    /// </summary>
    public float m_spacing2;

    void Update()
    {
    }

    public override void LoadItem()
    {
        var decorations = DecorationConfig.Instance.Decorations;
        var decor = decorations[m_decType];
        var decor2 = decorations[m_decType2];

        m_cellCount = decor.totalCount;
        m_cellCount2 = decor2.totalCount;

        // Destroy is deferred to the end of the frame, so childCount stays fixed through the loop
        // and every old child is reached.
        for (int i = 0; i < m_content.transform.childCount; i++)
        {
            GameObject go = m_content.transform.GetChild(i).gameObject;
            Destroy(go);
        }
        m_itemsList.Clear();

        // The plates are added after the bottles, so their position index continues from
        // m_itemsList.Count.
        AddItem(m_prefab, m_decType, m_cellCount, 0);
        AddItem(m_prefab2, m_decType2, m_cellCount2, 1);

        // Example: 4 bottles and 3 plates with cell width 100, spacing 10 and m_spacing2 20 give 7
        // * 110 + 20 * 5 = 870. The height is two vertical spacings plus one cell.
        float width = (m_cellCount + m_cellCount2) * (m_cellSize.x + m_spacing.x) + m_spacing2 * (2 + m_cellCount2);
        float height = m_spacing.y * 2 + m_cellSize.y;

        m_content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

        m_content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        Vector2 s = UnityHelp.GetMainCameraSize();

        scrollEnable = false;
        Sequence seq = DOTween.Sequence();
        // The content first moves to x = -width * 0.008 (-6.96 for width 870), then to minus half
        // the main camera width, taking 3 s each. OnComplete on the whole sequence re-enables
        // scrolling.
        seq.Append(m_content.transform.DOMove(new Vector3(-width*0.8f*0.01f, m_content.transform.position.y, m_content.transform.position.z), 3f));
        seq.Append(m_content.transform.DOMove(new Vector3(-s.x / 2, m_content.transform.position.y, m_content.transform.position.z), 3f)).OnComplete(() =>
        {
            if (onFinishShow != null)
            {
                onFinishShow();
            }
            scrollEnable = true;
        }).Play();

        // The RewardManager receives the list of both groups but only the first group's type as
        // its lock key.
        RewardManager reward = gameObject.GetComponent<RewardManager>();
        if (reward != null)
        {
            reward.m_utils = m_itemsList;
            reward.m_lockKey = m_decType;
            reward.AddLock();
        }
    }

    void AddItem(GameObject prefab, string type, int count, int flag = 0)
    {
        var decorations = DecorationConfig.Instance.Decorations;
        var decor = decorations[type];

        int index = m_itemsList.Count;
        float space = 0;
        if (flag == 1)
        {
            space = m_spacing2;
        }

        for (int i = 0; i < count; i++)
        {
            Vector2 pos = new Vector2();
            int itemIndex = index + i;
            if (gameObject.GetComponent<ScrollRect>().horizontal)
            {
                // x = spacing + (cell + spacing) * (itemIndex + 1) + space * (i + 0.5). For
                // example, cell 100, spacing 10, space 20, itemIndex 5 and i 1 give 10 + 660 + 30
                // = 700. y centers the cell one spacing below the top.
                pos = new Vector2(m_spacing.x + (m_cellSize.x + m_spacing.x) * (itemIndex + 1) + space * (i + 0.5f), -m_spacing.y - m_cellSize.y / 2);
            }
            else
            {
                pos = new Vector2(-m_spacing.x - m_cellSize.x / 2, m_spacing.y + m_cellSize.y * (itemIndex + 1));
            }

            GameObject go = GameObject.Instantiate(prefab);
            // Names and BaseObject tags restart at 0 in each group, so the two groups share them;
            // bottle.flag tells the groups apart.
            go.name = "Image" + i;
            m_itemsList.Add(go);
            go.transform.SetParent(m_content.transform, false);
            go.transform.localScale = new Vector3(scale, scale, scale);
            go.GetComponent<BaseObject>().tag = i;
            var path = "";
            var path2 = "";
            if (flag == 0)
            {
                // Bottles get color{n}-2 as their image and color{n}-1 as a second path, where n
                // is beginIndex + i. Plates get one image and an empty second path.
                path = m_pathPre + "bottle/color" + (decor.beginIndex + i) + "-2.png";
                path2 = m_pathPre + "bottle/color" + (decor.beginIndex + i) + "-1.png";
            }
            else if (flag == 1)
            {
                path = m_pathPre + "chocolate/plate" + (decor.beginIndex + i) + ".png";
                path2 = "";
            }
            RectTransform rect = go.GetComponent<RectTransform>();
            rect.anchorMin = new Vector2(0, 1);
            rect.anchorMax = new Vector2(0, 1);
            rect.localPosition = pos;
            DynamicAsset d_asset = go.GetComponent<DynamicAsset>();
            d_asset.url = path;

            Bottle bottle = go.GetComponent<Bottle>();
            bottle.UpdateFlavor(i, path, path2);
            bottle.flag = flag;

            var drag = go.GetComponent<UGUIDrag>();
            // Released items tween back linearly over 0.5 s, and hover raycasts use layer mask
            // value 1.
            drag.releaseAutoBack = true;
            drag.sendHoverEvent = true;
            drag.autoSendHoverEvent = true;
            drag.rayCastMask = 1;
            drag.backEffect = UGUIDrag.DragBackEffect.TweenPosition;
            drag.backDuring = 0.5f;
            drag.tweenEase = Ease.Linear;

            DragTool trigger = go.GetComponent<DragTool>();
            trigger.collidersContainer = m_actionTarget.transform;
            trigger.isMove = m_isMove;
            trigger.DragActionTriggerEvent += OnDragAction;
            trigger.m_onHoverCollisions += OnHoverCollisions;
            trigger.m_onHoverOutCollisions += OnHoverOutCollisions;

            go.GetComponent<UGUIDrag>().OnBeginTouchAction += OnTouchBegin;
            go.GetComponent<UGUIDrag>().OnEndTouchAction += OnTouchEnd;
            go.GetComponent<UGUIDrag>().OnBeginDragAction += OnDragBegin;
            go.GetComponent<UGUIDrag>().OnEndDragAction += OnDragEnd;
        }
    }
}
