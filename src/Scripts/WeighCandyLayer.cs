/*
 * Runs the weighing step. Dragging m_bag onto its target drops it onto the scale, shows a weight
 * of one unit per candy under the bag's food root, and lets candies be dragged out. A candy
 * released more than 1 unit left or right of the bag is detached and nudged outward; otherwise it
 * snaps back to the bag. Candies hitting m_ground are destroyed and the weight is recomputed, and
 * Next shows only while at least one candy remains. OnStart and OnEnd add and remove the same
 * handlers.
 */
using UnityEngine;
using DG.Tweening;

public class WeighCandyLayer : BaseLayer
{
    public GameObject m_pesare;
    public GameObject m_bag;
    public GameObject m_ground;

    private GameObject m_candyRoot;

    protected override void Start()
    {
        base.Start();
        m_bag.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent += OnDragActionTriggerEvent;
        // Scale maximum. At one unit per candy, this corresponds to 40 candies.
        m_pesare.GetComponent<Pesare>().m_maxWeight = 40f;
    }

    protected override void OnStart()
    {
        base.OnStart();
        m_bag.GetComponent<SpriteDrag>().enabled = true;
        // Cached food root; its child count is the candy count used for every weight.
        m_candyRoot = m_bag.GetComponent<Container>().foodRoot;
        m_gameUI.onClick += OnGameUIClick;
        m_bag.transform.SetParent(this.transform);
        m_ground.GetComponent<Ground>().OnCollisionGround += OnCollisionGround;
        GuideManager.Instance.ShowGuideMove(m_bag.transform.position, m_pesare.transform.position, true, 0f);

        // Candies under foodRoot get drag begin and end handlers; children without a SpriteDrag
        // are skipped.
        foreach (Transform item in m_bag.GetComponent<Container>().foodRoot.transform) {
            SpriteDrag sd = item.GetComponent<SpriteDrag>();
            if (sd)
            {
                sd.OnBeginDragAction += OnDragBegin;
                sd.OnEndDragAction += OnDragEnd;
            }
        }
    }

    protected override void OnEnd()
    {
        base.OnEnd();
        m_bag.GetComponent<SpriteDrag>().enabled = false;
        foreach (Transform item in m_candyRoot.transform) {
            item.GetComponent<SpriteDrag>().enabled = false;
        }
        m_gameUI.onClick -= OnGameUIClick;
        m_ground.GetComponent<Ground>().OnCollisionGround -= OnCollisionGround;

        // Mirrors the subscriptions made in OnStart.
        foreach (Transform item in m_bag.GetComponent<Container>().foodRoot.transform) {
            SpriteDrag sd = item.GetComponent<SpriteDrag>();
            if (sd)
            {
                sd.OnBeginDragAction -= OnDragBegin;
                sd.OnEndDragAction -= OnDragEnd;
            }
        }
        AudioManager.Instance.StopAllEffect();
    }

    void Update()
    {
     
    }

    void OnDragBegin(SpriteDrag drag)
    {
        // Next is hidden while a candy is being dragged.
        m_gameUI.ShowButton("Btn_Next", false);
    }

    void OnDragEnd(SpriteDrag drag)
    {
        // Example: with the bag at x 0, a candy released at x 1.5 is unparented, leaving foodRoot,
        // and slides to 1.6. A candy released at 0.5 snaps back to the bag.
        if (drag.transform.position.x > m_bag.transform.position.x + 1)
        {
            drag.gameObject.transform.parent = null;
            drag.transform.DOMoveX(drag.transform.position.x + 0.1f, 0.3f, false);
        }
        else if (drag.transform.position.x < m_bag.transform.position.x - 1)
        {
            drag.gameObject.transform.parent = null;
            drag.transform.DOMoveX(drag.transform.position.x - 0.1f, 0.3f, false);
        }
        else
        {
            if (m_candyRoot.transform.childCount >= 1)
            {
                m_gameUI.ShowButton("Btn_Next", true);
            }
            drag.transform.position = m_bag.transform.position;

        }
    }

    private void OnDragActionTriggerEvent(SpriteDrag go, CollisionSpriteTool tool)
    {
        GuideManager.Instance.RemoveAllGuides();
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bread_fall, 0.5f);
        // Weight is one unit per candy, so 6 candies weigh 6.
        float weight =  m_candyRoot.transform.childCount * 1f;
        Sequence sequence = DOTween.Sequence();
        // The bag rises 2 above the scale, drops to 0.5 below it, squashes to 0.9 height and
        // recovers. Only then do the candies unlock and the weight show, and the buttons appear
        // 0.5 s later.
        sequence.Append(m_bag.transform.DOMove(m_pesare.transform.position + new Vector3(0,2,0), 0.5f, false));
        sequence.Append(m_bag.transform.DOMove(m_pesare.transform.position + new Vector3(0, -0.5f, 0), 0.3f, false));
        sequence.Append(m_bag.transform.DOScaleY(0.9f, 0.2f));
        sequence.Append(m_bag.transform.DOScaleY(1, 0.3f));
        sequence.AppendCallback(delegate ()
        {
            foreach (Transform item in m_candyRoot.transform)
            {
                item.GetComponent<SpriteDrag>().enabled = true;
            }
            m_pesare.GetComponent<Pesare>().Weight(weight, true);
        });
        sequence.AppendInterval(0.5f);
        sequence.AppendCallback(delegate ()
        {
            m_gameUI.ShowButton("Btn_Next",true);
            m_gameUI.ShowButton("Btn_Back",true);
        });
    }

    private void OnGameUIClick(GameObject go)
    {
        string name = go.name;
        if (name == "Btn_Next")
        {
            m_pesare.GetComponent<Pesare>().Reset();
            OnNextStep();
        }
        else if (name == "Btn_Back")
        {
            // Back puts the bag at a fixed start position and clears the scale before GoBack.
            m_bag.transform.position = new Vector3(-0.89f, -2.06f);
            m_pesare.GetComponent<Pesare>().Reset();
            GuideManager.Instance.RemoveAllGuides();
            GoBack();
            m_gameUI.ShowButton("Btn_Next", true);
        }
    }

    public void OnCollisionGround(GameObject go)
    {
        Debug.Log("========OnCollisionGround===");
        Destroy(go);
        // Detached candies already left m_candyRoot in OnDragEnd, so the count covers only candies
        // still in the bag.
        float weight =  m_candyRoot.transform.childCount * 1f;
        m_pesare.GetComponent<Pesare>().Weight(weight, true);

        if (m_candyRoot.transform.childCount < 1)
        {
            m_gameUI.ShowButton("Btn_Next", false);
        }
        else
        {
            m_gameUI.ShowButton("Btn_Next", true);
        }
    }
}
