/*
 * A StayTool that, once in place, moves itself by the gap between its trigger point and the
 * collider and plays a Spine animation shifted to the same spot. Leaving hides the animation;
 * finishing turns input off and sends the tool back, and input comes back when the drag tween
 * ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AnimationTool : StayTool {

    public Transform animationTrans;
    public Transform animFixPosition;
    public string animationName;
    public bool loop;

    Vector3 toolStayPos;
    public float stayOffset = 0.3f;

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);

        // Vector2.Distance ignores z. A drag that stays within stayOffset (0.3) of the target is
        // pinned to toolStayPos, so a pull of 0.2 leaves the tool where it is.
        if (isToolInPlace && Vector2.Distance(m_drag.dragTarget.position, m_drag.dragTargetWorldPos) < stayOffset)
        {
            m_drag.dragTargetWorldPos = toolStayPos;
        }
    }

    protected override void toolInPlace(Vector3 colliderPos)
    {
        base.toolInPlace(colliderPos);  

        showAnimation(colliderPos);
        // Moves this transform by the x and y gap from triggerPos to the collider and keeps z;
        // toolStayPos is read only after this move.
        Vector3 toDis = colliderPos - m_drag.triggerPos.position;
        transform.position = new Vector3(transform.position.x + toDis.x, transform.position.y + toDis.y, transform.position.z);
        toolStayPos = m_drag.dragTarget.position;
    }

    protected override void toolLeavePlace()
    {
        base.toolLeavePlace();
        hideAnimation();
    }

    void showAnimation(Vector3 colliderPos)
    {
        animationTrans.gameObject.SetActive(true);
        
        Spine.Unity.SkeletonAnimation anim = animationTrans.GetComponent<Spine.Unity.SkeletonAnimation>();
        // Resetting the pose and clearing the tracks makes track 0 play from the start on each
        // placement.
        anim.skeleton.SetToSetupPose();
        anim.state.ClearTracks();
        anim.state.SetAnimation(0, animationName, loop);

        Vector3 toDis = colliderPos - animFixPosition.position;
        animationTrans.position = new Vector3(animationTrans.position.x + toDis.x, animationTrans.position.y + toDis.y, animationTrans.position.z);
    }

    void hideAnimation()
    {
        animationTrans.gameObject.SetActive(false);
    }

    protected override void toolDone()
    {
        base.toolDone();
		removeIndicators();
        toolLeavePlace();
        SetDragEnable(false);
        SetTouchEnable(false);
        m_drag.BackPosition();
        finishTool();
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);
        SetDragEnable(true);
        SetTouchEnable(true);
    }

}
