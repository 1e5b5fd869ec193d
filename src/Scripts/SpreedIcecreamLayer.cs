/*
 * Runs one staged cooking scene in Unity: the knife is rubbed across a cake until it splits, both
 * halves are dragged onto a plate, plastic wrap is pulled into a pan, and then two rounds follow,
 * each laying one half in the pan, adding three spoonfuls of cream and stirring with a stick. Drag
 * and collision events from SpriteDrag and CollisionSpriteTool are subscribed in Start and
 * ShowPlasticwrap. They land in OnDragActionTrigger, OnToolHoverCollision and
 * OnToolHoverOutCollision, which branch on which object was dragged and on m_step. Progress lives
 * in shared counters and in each tool's BaseObject.flag. DOTween sequences run each animation and
 * enable the next draggable when it ends, which fixes the order the player must follow.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class SpreedIcecreamLayer : BaseLayer {

    public GameObject m_stand;
    public GameObject m_cake;
    /// <summary>
    /// The two cake halves: both go to the plate during cutting, and later one half is laid in the
    /// pan in each cream round (m_cakeDown in round 0, m_cakeUp in round 1).
    /// </summary>
    public GameObject m_cakeUp;
    public GameObject m_cakeDown;

    public GameObject m_knife;
    public GameObject m_plate;
    public GameObject m_pan;
    public GameObject m_plasticwrapBox;
    public GameObject m_plasticwrap;
    public GameObject m_spoon;
    public GameObject m_stick;
    /// <summary>
    /// Its m_top children are the visible scoops; they are reactivated each round and hidden one
    /// per spoonful.
    /// </summary>
    public Drink m_cream;
    /// <summary>
    /// Food layer added at the 30th stick contact; its alpha and scale then grow with m_alpha until
    /// the stir finishes.
    /// </summary>
    GameObject m_curIcecream;

    private enum Step
    {
        eStepCutCake = 0,
        eStepAddPlasticwrap,
        eStepAddCream,

    }

    /// <summary>
    /// Current stage, read by every handler to decide what a drop means; GoStep sets it before
    /// doing anything else.
    /// </summary>
    Step m_step;
    /// <summary>
    /// Cream round, 0 or 1; chooses the half to place and, as m_creamStep + 1, the number in every
    /// icecream image path.
    /// </summary>
    int m_creamStep;

    /// <summary>
    /// Counts knife hover calls during cutting (the 100th splits the cake); reset to 0 in
    /// ShowPlasticwrap and then counted up by plastic wrap drags.
    /// </summary>
    int m_moveCount;
    /// <summary>
    /// Spoonfuls dropped in the current round, reset in GoStep; it positions each blob and picks
    /// which scoop to hide, and 3 ends the round.
    /// </summary>
    int m_addCount;
    /// <summary>
    /// Counts stick hover calls during stirring; reset to 0 when the third spoonful lands.
    /// </summary>
    int m_alpha;

	/// <summary>
	/// Subscribes the drag and collision handlers. Cake halves and spoon start undraggable and are
	/// enabled later by the sequences that make them usable.
	/// </summary>
	protected override void Start () {
        base.Start();

        CollisionSpriteTool collision = m_knife.GetComponent<CollisionSpriteTool>();
        collision.m_onHoverCollisions += OnToolHoverCollision;
        collision.m_onHoverOutCollisions += OnToolHoverOutCollision;
        m_knife.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
        m_knife.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;   

        m_cakeUp.GetComponent<SpriteDrag>().enabled = false;
        m_cakeUp.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent += OnDragActionTrigger;
        m_cakeUp.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
        m_cakeUp.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;

        m_cakeDown.GetComponent<SpriteDrag>().enabled = false;
        m_cakeDown.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent += OnDragActionTrigger;
        m_cakeDown.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
        m_cakeDown.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;

        m_spoon.GetComponent<SpriteDrag>().enabled = false;
        m_spoon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent += OnDragActionTrigger;
        m_spoon.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
        m_spoon.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;

        CollisionSpriteTool stickCol = m_stick.GetComponent<CollisionSpriteTool>();
        stickCol.m_onHoverCollisions += OnToolHoverCollision;
        stickCol.m_onHoverOutCollisions += OnToolHoverOutCollision;
        m_stick.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
        m_stick.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;   

        // Knife and stick become draggable only when their show animation ends, together with a
        // guide from the tool to its target.
        m_knife.GetComponent<UIEffect>().OnShowEnd += () => 
        {
            GuideManager.Instance.ShowGuideMove(m_knife.transform.position, m_cake.transform.position, true);
            m_knife.GetComponent<SpriteDrag>().enabled = true;
        };

        m_stick.GetComponent<UIEffect>().OnShowEnd += () => 
        {
            GuideManager.Instance.ShowGuideMove(m_stick.transform.position, m_pan.transform.position, true);
            m_stick.GetComponent<SpriteDrag>().enabled = true;
        };

        // The plate is shown at the start of each cream round. The half for the round is
        // redirected to collide with the pan, so its drop trigger fires over the pan and not over
        // the plate.
        m_plate.GetComponent<UIEffect>().OnShowEnd += () => 
        {
            if (m_step == Step.eStepAddCream)
            {
                GuideManager.Instance.ShowGuideMove(m_plate.transform.position, m_pan.transform.position, true);
                if (m_creamStep == 0)
                {
                    m_cakeDown.GetComponent<SpriteDrag>().enabled = true;
                    m_cakeDown.GetComponent<CollisionSpriteTool>().collidersContainer = m_pan.transform;
                    m_cakeDown.GetComponent<CollisionSpriteTool>().updateContainer();
                }
                else
                {
                    m_cakeUp.GetComponent<SpriteDrag>().enabled = true;
                    m_cakeUp.GetComponent<CollisionSpriteTool>().collidersContainer = m_pan.transform;
                    m_cakeUp.GetComponent<CollisionSpriteTool>().updateContainer();
                }
            }
        };

        m_spoon.GetComponent<UIEffect>().OnShowEnd += () => 
        {
            GuideManager.Instance.ShowGuideMove(m_spoon.transform.position, m_cream.transform.position, true);
            m_spoon.GetComponent<SpriteDrag>().enabled = true;
        };
	}

	void Update () {
	
	}

    /// <summary>
    /// Setting m_step first matters because the plate show handler and the drop handlers read it.
    /// The cut stage has no entry work, since the knife show handler starts it.
    /// </summary>
    void GoStep(Step step)
    {
        m_step = step;
        switch (step)
        {
            case Step.eStepCutCake:
                {
                    
                }
                break;

            case Step.eStepAddPlasticwrap:
                {
                    ShowPlasticwrap();
                }
                break;

            case Step.eStepAddCream:
                {
                    // Reset here because the spoon branch counts to 3 for each round.
                    m_addCount = 0;
                    m_plate.GetComponent<UIEffect>().show();
                }
                break;
        }

    }

    /// <summary>
    /// Subscribes the wrap's drag handlers when this step begins, and resets m_moveCount, which the
    /// knife used during cutting.
    /// </summary>
    void ShowPlasticwrap()
    {
        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);

        m_pan.SetActive(true);
        m_plasticwrapBox.SetActive(true);
        m_plasticwrap.GetComponent<SpriteDrag>().enabled = true;
        m_plasticwrap.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
        m_plasticwrap.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
        m_plasticwrap.GetComponent<SpriteDrag>().OnDragAction += OnDragAction;
        m_plasticwrap.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent += OnDragActionTrigger;
        m_moveCount = 0;
        m_plasticwrapBox.GetComponent<UIEffect>().OnShowEnd += () => 
        {
            GuideManager.Instance.ShowGuideMove(m_plasticwrapBox.transform.position, m_pan.transform.position, true);
        };
    }


    /// <summary>
    /// Raises whatever is being carried to the Tool sort layer, so it draws above the scene while
    /// dragged.
    /// </summary>
    public void OnDragBegin(SpriteDrag go)
    {
        go.GetComponent<SortLayerManager>().SetSortLayer("Tool");
    }

    /// <summary>
    /// Stops the looping pour and wrap sounds on any release, so they never outlive a drag.
    /// </summary>
    public void OnDragEnd(SpriteDrag go)
    {
        AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_pouring_sauce);
        AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_pull_plasticwrap);
    }

    /// <summary>
    /// Keeps the wrap at local x 0.05 and lets it move only one way. A positive dragOffset.y of 0.2
    /// lowers it by 0.2, while zero or negative offsets leave y unchanged.
    /// </summary>
    public void OnDragAction(SpriteDrag drag)
    {
        if (drag.gameObject == m_plasticwrap)
        {
            m_moveCount++;

            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_pull_plasticwrap, 1, true);

            Vector3 pos = m_plasticwrap.transform.localPosition;
            pos.x = 0.05f;
            if (drag.dragOffset.y > 0)
            {
                pos.y -= drag.dragOffset.y;
            }

            m_plasticwrap.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Fires when a dragged object meets a collider in its CollisionSpriteTool container. The
    /// dragged object and m_step then decide what the drop does.
    /// </summary>
    public void OnDragActionTrigger(SpriteDrag drag, CollisionSpriteTool tool)
    {

        GameObject go = drag.gameObject;
        if (go == m_cakeUp)
        {
            // During cutting the upper half goes to the plate first, at sorting order 1, so the
            // lower half placed later at order 5 draws in front of it.
            if (m_step == Step.eStepCutCake)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_drag_corn);

                drag.transform.SetParent(m_plate.transform);
                drag.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                drag.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 1;

                GuideManager.Instance.RemoveAllGuides();
                // The lower half becomes draggable only after the upper one has settled at local y
                // 0.22 on the plate.
                drag.transform.DOLocalMove(new Vector3(0, 0.22f, 0), 0.5f).OnComplete(()=> 
                {
                    GuideManager.Instance.ShowGuideMove(m_cake.transform.position, m_plate.transform.position, true);
                    m_cakeDown.GetComponent<SpriteDrag>().enabled = true;
                });
            }
            else if (m_step == Step.eStepAddCream)
            {

                // Cream round: the dragged half is hidden and replaced by its image inside the
                // pan. The spoon is locked until the cream appears.
                go.SetActive(false);
                GuideManager.Instance.RemoveAllGuides();
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bread_fall);

                m_pan.GetComponent<Container>().AddFood("ccats/cake/mod/cake1.png");
                m_spoon.GetComponent<SpriteDrag>().enabled = false;
                // Reactivates every scoop on the cream and sets it to this round's image, so round
                // 1 shows icecream2_1.
                foreach (Transform t in m_cream.m_top.transform)
                {
                    t.gameObject.SetActive(true);
                    t.GetComponent<DynamicAsset>().url = "ccats/cake/cream/icecream" + (m_creamStep + 1) + "_1.png";
                }

                DG.Tweening.Sequence seq = DOTween.Sequence();
                seq.AppendInterval(1);
                // After one second the cream and spoon appear. The spoon is pointed at the cream
                // and its flag set to 0, which is the empty state that scooping expects.
                seq.AppendCallback(() => 
                {
                    m_plate.GetComponent<UIEffect>().disAppear(true);
                    m_cream.gameObject.GetComponent<UIEffect>().show();
                    m_spoon.gameObject.GetComponent<UIEffect>().show();

                    m_spoon.GetComponent<CollisionSpriteTool>().collidersContainer = m_cream.transform;
                    m_spoon.GetComponent<CollisionSpriteTool>().updateContainer();

                    m_spoon.GetComponent<BaseObject>().flag = 0;
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_sweet);
                });
            }

        }
        else if (go == m_cakeDown)
        {

            if (m_step == Step.eStepCutCake)
            {
                // Dragging is disabled at once so the lower half cannot be dropped twice while its
                // sequence runs.
                drag.enabled = false;
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_drag_corn);

                drag.transform.SetParent(m_plate.transform);
                drag.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                drag.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 5;

                GuideManager.Instance.RemoveAllGuides();
                // Slides the half to local y 0.75, clears plate and stand after one second, then
                // moves to the wrap step one second later.
                Sequence seq = DOTween.Sequence();
                seq.Append(drag.transform.DOLocalMove(new Vector3(0, 0.75f, 0), 0.5f));
                seq.AppendInterval(1);
                seq.AppendCallback(() =>
                {
                    m_plate.GetComponent<UIEffect>().disAppear(true);
                    m_stand.GetComponent<UIEffect>().disAppear(true);
                });
                seq.AppendInterval(1);
                seq.AppendCallback(() =>
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_sweet);
                    GoStep(Step.eStepAddPlasticwrap);
                });
            }
            else if (m_step == Step.eStepAddCream)
            {
                // Same as the upper half's cream branch but with the cake2 image. Cream and spoon
                // are shown with SetActive, and the spoon's flag and container are not changed
                // here.
                go.SetActive(false);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bread_fall);
                GuideManager.Instance.RemoveAllGuides();

                m_pan.GetComponent<Container>().AddFood("ccats/cake/mod/cake2.png");
                m_spoon.GetComponent<SpriteDrag>().enabled = false;

                foreach (Transform t in m_cream.m_top.transform)
                {
                    t.gameObject.SetActive(true);
                    t.GetComponent<DynamicAsset>().url = "ccats/cake/cream/icecream" + (m_creamStep + 1) + "_1.png";
                }

                DG.Tweening.Sequence seq = DOTween.Sequence();
                seq.AppendInterval(1);
                seq.AppendCallback(() => 
                {
                    m_plate.GetComponent<UIEffect>().disAppear(true);
                    m_cream.gameObject.SetActive(true);
                    m_spoon.SetActive(true);
                });
            }
        }
        else if (go == m_plasticwrap)
        {
            drag.enabled = false;

            GuideManager.Instance.RemoveAllGuides();

            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_pull_plasticwrap);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_paper_tear);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_plastic_bag, 0.8f);

            // Moves the wrap onto the pan, then squashes and stretches it four times before the
            // pan receives it.
            Sequence seq = DOTween.Sequence();
            seq.Append(drag.gameObject.transform.DOMove(m_pan.transform.position, 0.3f));
            seq.Append(drag.gameObject.transform.DOScale(new Vector3(0.8f, 0.7f, 1), 0.2f));
            seq.Append(drag.gameObject.transform.DOScale(new Vector3(0.7f, 0.8f, 1), 0.1f));
            seq.Append(drag.gameObject.transform.DOScale(new Vector3(0.8f, 0.7f, 1), 0.2f));
            seq.Append(drag.gameObject.transform.DOScale(new Vector3(0.7f, 0.8f, 1), 0.1f));
            seq.AppendCallback(() =>
            {
                // The pan gets two wrap images, named PlasticBack and PlasticFront, passed the
                // numbers 2 and 101. The loose wrap and its box then go away and the first cream
                // round starts.
                m_pan.GetComponent<Container>().AddOther("ccats/cake/tool/plasticwrap2_0.png", "PlasticBack", 2, Vector3.zero);
                m_pan.GetComponent<Container>().AddOther("ccats/cake/tool/plasticwrap2_1.png", "PlasticFront", 101, Vector3.zero);
                drag.gameObject.SetActive(false);
                m_plasticwrapBox.GetComponent<UIEffect>().disAppear(true);

                GoStep(Step.eStepAddCream);
            });
        }
        else if (m_spoon == go)
        {
            m_spoon.GetComponent<SpriteDrag>().enabled = false;
            // The spoon's flag works as a small state machine: 0 means empty and waiting to scoop
            // at the cream, 1 means loaded and waiting to drop in the pan, and -1 means busy. A
            // trigger that fires mid-animation matches neither branch and does nothing.
            BaseObject obj = m_spoon.GetComponent<BaseObject>();
            Debug.LogWarning("==============" + obj.flag);
            if (obj.flag == 0)
            {
                // Marked busy before any animation starts, so a repeated trigger during the
                // sequence cannot start a second scoop.
                obj.flag = -1;
                if (m_addCount == 0)
                {
                    GuideManager.Instance.RemoveAllGuides();
                }

                m_spoon.GetComponent<SpriteDrag>().enabled = false;
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pour_cereal);
                Sequence seq = DOTween.Sequence();
                // Moves the spoon to a fixed offset above the cream, lowers its sort layer, and
                // rocks it to +10 and -5 degrees to mimic scooping.
                seq.Append(m_spoon.transform.DOMove(m_cream.transform.position + new Vector3(0.8f, 1.2f), 0.5f));
                seq.AppendCallback(() =>
                {
                    m_spoon.GetComponent<SortLayerManager>().SetSortLayer("Default");
                });
                seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, 10), 0.5f));
                seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, -5), 0.5f));

                seq.AppendCallback(() =>
                {
                    // Scoops are removed from the highest name down. Spoonful 0 hides cream2, then
                    // cream1, then cream0, and a missing child is skipped.
                    Transform creamScoop = m_cream.m_top.transform.Find("cream" + (2 - m_addCount));
                    if (creamScoop)
                    {
                        creamScoop.gameObject.SetActive(false);
                    }

                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_spoon_icecream);

                    // Shows the spoon's Cream child with this round's image at order 20. It starts
                    // transparent and fades in over 0.5 s.
                    if (m_spoon.transform.Find("Cream"))
                    {
                        GameObject spoonCream = m_spoon.transform.Find("Cream").gameObject;
                        spoonCream.GetComponent<DynamicAsset>().url = "ccats/cake/cream/icecream" + (m_creamStep + 1) + "_1.png";
                        spoonCream.SetActive(true);
                        spoonCream.GetComponent<SpriteRenderer>().sortingLayerName = m_spoon.GetComponent<SpriteRenderer>().sortingLayerName;
                        spoonCream.GetComponent<SpriteRenderer>().sortingOrder = 20;
                        Color c = spoonCream.GetComponent<SpriteRenderer>().color;
                        c.a = 0;
                        spoonCream.GetComponent<SpriteRenderer>().color = c;
                        spoonCream.GetComponent<SpriteRenderer>().DOFade(1, 0.5f);
                    }

                });
                seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, 0), 0.2f));

                // Loaded: flag becomes 1 and the collision target switches to the pan. colliders
                // is cleared before updateContainer, so no cream collider is left in it.
                seq.AppendCallback(() => 
                {
                    obj.flag = 1;
                    m_spoon.GetComponent<SortLayerManager>().SetSortLayer("Tool");
                    m_spoon.GetComponent<CollisionSpriteTool>().colliders = null;
                    m_spoon.GetComponent<CollisionSpriteTool>().collidersContainer = m_pan.transform;
                    m_spoon.GetComponent<CollisionSpriteTool>().updateContainer();

                    m_spoon.GetComponent<SpriteDrag>().enabled = true;

                    // The guide toward the pan is shown only for the first spoonful of a round.
                    if (m_addCount == 0)
                    {
                        GuideManager.Instance.ShowGuideMove(m_spoon.transform.position, m_pan.transform.position, true);
                    }

                });
            }
            else if (obj.flag == 1)
            {
                obj.flag = -1;
                m_spoon.GetComponent<SpriteDrag>().enabled = false;

                if (m_addCount == 0)
                {
                    GuideManager.Instance.RemoveAllGuides();
                }

                // Spreads the three blobs side by side: x is -0.7, 0 and 0.7 for spoonfuls 0, 1
                // and 2. y is -0.3 plus a random value from 0 to 1.
                Vector3 offset = new Vector3(-0.7f + m_addCount * 0.7f, -0.3f + UnityEngine.Random.value);

				// The particle object is found by name under this layer and reused. On first use
				// it is created from the Win prefab and named so later searches find it.
				Transform particleTrans = transform.Find ("eat_particle");
				GameObject particle = null;
				if (particleTrans != null) {
					particle = particleTrans.gameObject;
				} else {
					particle = GameObject.Instantiate (Resources.Load ("ccats/Prefab/Win") as GameObject);
					particle.name = "eat_particle";
					particle.transform.SetParent (this.transform, false);
				}
					
                particle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";

                // ball starts as the pan and is replaced by the object AddFood returns. Half a
                // second later the particle plays at that object's position.
                GameObject ball = m_pan;

                Sequence seq = DOTween.Sequence();
                seq.Append(m_spoon.transform.DOMove(m_pan.transform.position + new Vector3(1.5f, 1.6f) + offset, 0.5f));
                seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, 10), 0.5f));
                seq.AppendCallback(() => 
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit);

                    GameObject icecream = m_spoon.transform.Find("Cream").gameObject;
                    icecream.GetComponent<SpriteRenderer>().DOFade(0, 0.5f);

                    ball = m_pan.GetComponent<Container>().AddFood("cake/cream/icecream" + (m_creamStep + 1) + "_1.png", null, true, 0.5f, offset);
                });

                seq.AppendInterval(0.5f);
                seq.AppendCallback(() => 
                {
                    particle.transform.position = ball.transform.position;
                    particle.GetComponent<Particle2DSystem>().Play();
                });
                seq.AppendInterval(1);
                seq.Append(m_spoon.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
                seq.AppendCallback(() => 
                {
                    // Incremented only at the end of the sequence, so the offset and scoop index
                    // above used the value from before this spoonful.
                    ++m_addCount;

                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob());

                    // After the third spoonful the spoon and cream leave and the stick slides in
                    // undraggable. Its show handler from Start enables it, and m_alpha is reset
                    // for the stir count.
                    if (m_addCount >= 3)
                    {
                        m_spoon.GetComponent<UIEffect>().disAppear(true);
                        m_cream.gameObject.GetComponent<UIEffect>().disAppear(true);

                        m_stick.SetActive(true);
                        m_stick.GetComponent<UIEffect>().Restart();
                        m_stick.GetComponent<SpriteDrag>().enabled = false;
                        m_alpha = 0;

                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide);
                    }
                    else
                    {
                        // With spoonfuls left the spoon returns empty. After 0.5 s it flies back
                        // over the cream, is pointed at the cream again and can be dragged.
                        obj.flag = 0;
                        m_spoon.transform.DOMove(m_cream.transform.position + new Vector3(0.5f, 1.5f), 1).SetDelay(0.5f).OnComplete(() =>
                            {
                                m_spoon.GetComponent<CollisionSpriteTool>().collidersContainer = m_cream.transform;
                                m_spoon.GetComponent<CollisionSpriteTool>().updateContainer();
                                m_spoon.GetComponent<SpriteDrag>().enabled = true;
                        });
                    }
                });
            }


        }
    }

    /// <summary>
    /// Called on every collision update while a dragged tool overlaps a collider, so counters here
    /// measure how long the tool is rubbed, not how many separate contacts occur.
    /// </summary>
    public void OnToolHoverCollision(Collider2D col, SpriteDrag drag)
    {
        GameObject go = drag.gameObject;
        if (m_knife == go)
        {
            // flag 1 marks the knife as in contact, so the Default layer and guide removal happen
            // only once per contact. Hover out sets the flag back to 0.
            if (go.GetComponent<BaseObject>().flag == 0)
            {
                go.GetComponent<BaseObject>().flag = 1;
                go.GetComponent<SortLayerManager>().SetSortLayer("Default");

                GuideManager.Instance.RemoveAllGuides();
            }
                
            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_rubbing, 1, true);

            // Holds the knife 0.8 below the cake's centre, so it slides along a horizontal cutting
            // line whatever the pointer's y.
            Vector3 pos = go.transform.position;
            pos.y = m_cake.transform.position.y - 0.8f;
            go.transform.position = pos;

            ++m_moveCount;
            // Exact match, so only the 100th hover call splits the cake. The knife sweeps past,
            // the upper half lifts to local y 0.2, and then it becomes draggable.
            if (m_moveCount == 100)
            {
                drag.enabled = false;
                m_plate.SetActive(true);
                go.GetComponent<UIEffect>().disAppear(true);

                Sequence seq = DOTween.Sequence();
                seq.Append(go.transform.DOMove(m_cakeUp.transform.position + new Vector3(1,-1.5f), 0.3f));
                seq.Append(go.transform.DOMove(m_cakeUp.transform.position + new Vector3(-3, -1.5f), 1));
                seq.AppendCallback(() => 
                {
                    AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_rubbing);
                });
                seq.Append(m_cakeUp.transform.DOLocalMoveY(0.2f, 0.5f));
                seq.AppendCallback(() => 
                {
                    go.GetComponent<SortLayerManager>().SetSortLayer("Tool");
                    GuideManager.Instance.ShowGuideMove(m_cake.transform.position, m_plate.transform.position, true);
                    m_cakeUp.GetComponent<SpriteDrag>().enabled = true;

                });
            }

        }
        else if (m_stick == go)
        {
			AudioManager.Instance.PlayMusic(SoundConifgs.Sound_pouring_sauce, 1, true);

            if (m_alpha == 0)
            {
                GuideManager.Instance.RemoveAllGuides();
            }

            // alphaConst scales stirring time: the stir completes at 180 × 5 = 900 hover calls.
            ++m_alpha;
            int alphaConst = 5;
            // At call 30 the next layer appears, fading toward 0.3 alpha over 0.3 s.
            if (m_alpha == 30)
            {

                m_curIcecream = m_pan.GetComponent<Container>().AddFood("ccats/cake/cream/icecream" + (m_creamStep + 1) + "_2.png");
                m_curIcecream.GetComponent<SpriteRenderer>().DOFade(0.3f, 0.3f);
            }

            // At call 900 the last layer is poured and the _3 image added. One second later the
            // stick leaves and m_creamStep advances: round 0 loops back to the cream step, and
            // round 1 calls OnNextStep(1).
            if (m_alpha == 180 * alphaConst)
            {
                m_pan.GetComponent<Container>().PourFoodLastLayer(1f);
                m_pan.GetComponent<Container>().AddFood("ccats/cake/cream/icecream" + (m_creamStep + 1) + "_3.png", null, true, 0.5f);

                Sequence seq = DOTween.Sequence();
                seq.AppendInterval(1);
                seq.AppendCallback(() => 
                {
                    
                    m_stick.GetComponent<SpriteDrag>().enabled = false;
                    m_stick.GetComponent<UIEffect>().disAppear(true);
                    AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_pouring_sauce);
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_magic_effect);

                    ++m_creamStep;
                    if (m_creamStep < 2)
                    {
                        GoStep(Step.eStepAddCream);
                    }
                    else
                    {
                        OnNextStep(1);
                    }
                });
            }
            else if (m_curIcecream != null)
            {
                Color c = m_curIcecream.GetComponent<SpriteRenderer>().color;
                Debug.Log ("==========" + c.a);
                // Waits until the fade to 0.3 has nearly finished. After that, alpha is 0.3 +
                // m_alpha / 5 / 255 and scale is m_alpha / 5 × 0.01, so m_alpha 100 gives alpha
                // about 0.378 and scale 0.2, and 500 gives scale 1.0.
                if (c.a >= 0.29f)
                {
                    c.a = (0.3f + 1f * m_alpha / alphaConst / 255f);
                    m_curIcecream.GetComponent<SpriteRenderer>().color = c;
                   
                    m_curIcecream.transform.DOScale((Vector3.one) * (float)m_alpha / alphaConst * 0.01f, 0.5f);
                }

                // 0.5 is the alpha the formula gives for m_alpha 255 (0.3 + 51/255). At that point
                // the three food children just below the two newest are poured with 3.5: with
                // count 8 these are indices 6, 5 and 4.
                if (c.a == 0.5f)
                {
                    int count = m_pan.GetComponent<Container>().foodRoot.transform.childCount;

                    for (int i = 0; i < 3; ++i)
                    {
                        m_pan.GetComponent<Container>().PourFoodByIndex(count - 2 - i, 3.5f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Leaving a collider returns the knife to flag 0 and the Tool layer, so the next contact
    /// counts as new. Both looping sounds stop for whichever tool leaves.
    /// </summary>
    public void OnToolHoverOutCollision(Collider2D col, SpriteDrag drag)
    {
        GameObject go = drag.gameObject;
        if (m_knife == go)
        {
            if (go.GetComponent<BaseObject>().flag == 1)
            {
                go.GetComponent<BaseObject>().flag = 0;
                go.GetComponent<SortLayerManager>().SetSortLayer("Tool");
            }
        }

        AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_pouring_sauce);
        AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_rubbing);
    }

}
