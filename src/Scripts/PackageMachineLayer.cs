/*
 * Runs an assembly step where the player drags shuffled parts onto fixed slots in a set order.
 * Awake shuffles the parts' positions, draw orders and tilts. Start hooks each part's drag and
 * hover events and starts the blinking hint on slot 0. A drop counts only while a part is hovering
 * and its BaseObject tag equals m_addCount, the index of the next slot. The part then flies into
 * that slot, m_addCount rises and the hint moves on. After three placements the leftover parts
 * with tag above 2 disappear and the layer advances.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// Package machine layer.
/// </summary>
public class PackageMachineLayer : BaseLayer
{
    /// <summary>
    /// Draggable parts. Each needs SpriteDrag, CollisionSpriteTool, SpriteRenderer, UIEffect and
    /// BaseObject, and its BaseObject tag gives the slot it belongs in.
    /// </summary>
    public GameObject[]  m_utils;
    /// <summary>
    /// Target slots indexed by placement order. They are not shuffled, so slot i waits for the part
    /// tagged i.
    /// </summary>
    public GameObject[]  m_utilsPos;
    /// <summary>
    /// Number of parts placed so far, which is also the tag the next accepted part must carry.
    /// </summary>
    private int          m_addCount = 0;
    /// <summary>
    /// One flag shared by all parts: hover-in sets it and hover-out clears it, and OnEndTouch reads
    /// it to decide whether a drop counts.
    /// </summary>
    private bool         m_hover    = false;

    protected override void Start()
    {
        base.Start();
        foreach (GameObject item in m_utils)
        {
            item.GetComponent<SpriteDrag>().OnBeginDragAction += OnBeginTouch;
            item.GetComponent<SpriteDrag>().OnEndDragAction += OnEndTouch;
            item.GetComponent<CollisionSpriteTool>().m_onHoverCollisions = OnHoverCollisions;
            item.GetComponent<CollisionSpriteTool>().m_onHoverOutCollisions = OnHoverOutCollisions;
            item.GetComponent<SpriteDrag>().OnTweenBackAction += OnBackPosition;
        }
        showGuid(0);
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_assemble_icecream_maker,0.5f,1f);
    }

    void Update()
    {
    }

    /// <summary>
    /// Runs before Start, so the parts are already shuffled when the hint appears. Each part swaps
    /// position and sortingOrder with a random partner. The partner can be the part itself, and
    /// then nothing is swapped. Both parts then get an appear direction from the side of x = 0 they
    /// now stand on.
    /// </summary>
    void Awake()
    {
       
        // Every pass also tilts the current part: Random.Range(0, 10) gives 0..9, so the angle is
        // -100 to 80 in steps of 20; for example, 3 gives 3*20-100 = -40.
        for (int i = 0; i < m_utils.Length; i++)
        {
            GameObject thiz =  m_utils[i];
            // Random.Range(0, 100) yields 0..99, and the modulo maps it to a valid index.
            int next = Random.Range(0, 100) % m_utils.Length;
            GameObject obj = m_utils[next];
            if (obj != thiz)
            {
                Vector3 pos = obj.transform.position;
                obj.transform.position = thiz.transform.position;
                thiz.transform.position = pos;
                int order = thiz.GetComponent<SpriteRenderer>().sortingOrder;
                thiz.GetComponent<SpriteRenderer>().sortingOrder = obj.GetComponent<SpriteRenderer>().sortingOrder;
                obj.GetComponent<SpriteRenderer>().sortingOrder = order;
                if (thiz.transform.position.x < 0)
                {
                    thiz.GetComponent<UIEffect>().appearDirection = UIEffect.AppearDirection.Left;
                }
                else
                {
                    thiz.GetComponent<UIEffect>().appearDirection = UIEffect.AppearDirection.Right;
                }
                if (obj.transform.position.x < 0)
                {
                    obj.GetComponent<UIEffect>().appearDirection = UIEffect.AppearDirection.Left;
                }
                else
                {
                    obj.GetComponent<UIEffect>().appearDirection = UIEffect.AppearDirection.Right;
                }
            }
            //做随机旋转
            thiz.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0, 10) * 20 - 100);
        }

    }

    /// <summary>
    /// Shows the slot and blinks it: it fades to 0.6 and back twice with 1 s holds, then rests 3 s,
    /// so one cycle lasts 7.2 s. The id "tip" lets RemoveGuide kill it, and SetLoops(-1) repeats it
    /// without end.
    /// </summary>
    void showGuid(int index)
    {
        GameObject pos = m_utilsPos[index];
        pos.GetComponent<SpriteRenderer>().enabled = true;
        Sequence seq = DOTween.Sequence();
        seq.Append(pos.GetComponent<SpriteRenderer>().DOFade(0.6f,0.3f));
        seq.AppendInterval(1f);
        seq.Append(pos.GetComponent<SpriteRenderer>().DOFade(0,0.3f));
        seq.AppendInterval(1f);
        seq.Append(pos.GetComponent<SpriteRenderer>().DOFade(0.6f,0.3f));
        seq.AppendInterval(1f);
        seq.Append(pos.GetComponent<SpriteRenderer>().DOFade(0,0.3f));
        seq.AppendInterval(3f);
        seq.SetId("tip");
        seq.SetLoops(-1);
    }

    /// <summary>
    /// Kills every tween with id "tip" without completing it, then deactivates the slot object.
    /// </summary>
    void RemoveGuide(int index)
    {
        DOTween.Kill("tip",false);
        GameObject pos = m_utilsPos[index];
        pos.SetActive(false);
    }

    /// <summary>
    /// Hooked to SpriteDrag's OnTweenBackAction; it moves the part from the Tool layer set in
    /// OnBeginTouch back to Default.
    /// </summary>
    private void OnBackPosition(SpriteDrag go)
    {
        go.gameObject.GetComponent<SortLayerManager>().SetSortLayer("Default");
    }

    private void OnHoverCollisions(Collider2D col, SpriteDrag drag)
    {       
        m_hover = true;
    }

    private void OnHoverOutCollisions(Collider2D col, SpriteDrag drag)
    {        
        m_hover = false;
    }
    

    /// <summary>
    /// Lifts the grabbed part to the Tool sorting layer while it is dragged.
    /// </summary>
    private void OnBeginTouch(SpriteDrag go) 
    {
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_drag_corn,0f,1f); 
        go.gameObject.GetComponent<SortLayerManager>().SetSortLayer("Tool");
    }

    private void OnEndTouch(SpriteDrag go) 
    {
        bool hasPlace = false;
        if (m_hover)            
        {
            Debug.LogWarning("==============1");
            int tag = go.GetComponent<BaseObject>().tag;
            if (m_addCount == tag)
            {
                Debug.LogWarning("==============2");
                hasPlace = true;
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_magic_effect,0f,1f); 
                go.GetComponent<SpriteDrag>().enabled = false;
                go.GetComponent<CollisionSpriteTool>().enabled = false;
                // Tags 0 and 1 get orders 1 and 2, and tag 2 gets 10, so the last placed part
                // draws on top.
                if (tag == 2)
                {
                    go.GetComponent<SpriteRenderer>().sortingOrder = 10;
                }
                else
                {
                    go.GetComponent<SpriteRenderer>().sortingOrder = tag + 1;
                }
               
                if (tag == 0)
                {
                    go.transform.GetChild(0).gameObject.SetActive(true);
                }
                // The part hops to 1 unit above its slot in 0.5 s and drops to the Default layer.
                // It then spins three full turns (-1080) in 0.5 s while sliding down into the slot
                // over 0.8 s, so this last stage lasts 0.8 s.
                Sequence seq = DOTween.Sequence();
                seq.Append(go.transform.DOMove(m_utilsPos[m_addCount].transform.position + new Vector3(0,1,0) , 0.5f));
                seq.AppendCallback(() =>
                    {
                        go.gameObject.GetComponent<SortLayerManager>().SetSortLayer("Default");
                    }
                    );
                seq.Append(go.gameObject.transform.DORotate(new Vector3(0, 0, -1080), 0.5f));
                seq.Join(go.transform.DOMove(m_utilsPos[m_addCount].transform.position, 0.8f));
               
                // m_addCount is read here, after the animation, and only advanced now, so the same
                // slot index stays current during the flight.
                seq.AppendCallback(() =>
                    {
                        RemoveGuide(m_addCount);
                        m_addCount++;

                        // Reuses a child named DecParticle if one exists; otherwise it loads the
                        // Dec prefab and parents it to this layer.
                        Transform particlef = this.transform.Find("DecParticle");
                        GameObject paticle = null;
                        if (particlef)
                        {
                            paticle = particlef.gameObject;
                        }
                        else
                        {
                            paticle = GameObject.Instantiate(Resources.Load("ccats/Prefab/Dec") as GameObject);
                            paticle.transform.SetParent(this.transform);
                        }
                        paticle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
                        paticle.GetComponent<Particle2DSystem>().transform.position = go.transform.position;
                        paticle.GetComponent<Particle2DSystem>().Play();

                        // Three placements fill slots 0, 1 and 2. Parts tagged above 2 never match
                        // any slot and are hidden before OnNextStep.
                        if (m_addCount >= 3)
                        {
                            for (int i = 0; i < m_utils.Length; i++)
                            {
                                GameObject thiz = m_utils[i];
                                if (thiz.GetComponent<BaseObject>().tag > 2)
                                {
                                    thiz.GetComponent<UIEffect>().disAppear(true);
                                }
                            }       
                            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_icecream_maker_ready,0f,1f); 
                            OnNextStep(1f,-1);                            
                        }else{
                            showGuid(m_addCount);
                        }
                    }
                    );
            }           
        }
        if (!hasPlace)
        {
            Debug.LogWarning("==============3");
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_hit,0f,1f); 
        }
    }
}
