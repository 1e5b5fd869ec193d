/*
 * Moves a UI object between an entry point and a target point with DOTween. On first OnEnable it
 * caches two points: the target, which is the current position or a screen anchor plus a scaled
 * offset, and the entry point, offset from the target by appearDirection. Start and Restart then
 * either park the object at the entry point and schedule show, or leave it at the target or the
 * entry point. show tweens it to the target and calls showEnd, while disAppear sends it to a
 * computed exit point and may deactivate or destroy it.
 */
using UnityEngine;
using DG.Tweening;


/// <summary>
/// UI动画特效（控件动画）
/// </summary>
public class UIEffect : Effect
{
	public AppearDirection appearDirection;	//出现的方向
	public TargetType targetType;	//出场这些动画的目标位置

	public Ease easeDisappear;	//消失时动画
	public Ease easeShow = Ease.InBack;

	public float tweenTime = 1;
	public float tweenTimeDisappear = 1;
	public bool disAppearAffterEffect = true;

	public DisAppearType disAppearType = DisAppearType.AppearPoint;

	public bool showScreen = true;
	public Vector2 targetOffset = Vector2.zero;	//目标坐标的偏移量---在Canvas的缩放作用下的坐标
	public float appearOffset = 1f;	//出场的位置和目标位置的偏移量
	public bool showMoveBackEffect;	//是否在动画最开始有向后移动的动画
	public bool destoryAffterDisappear;	//消失动画结束后是否销毁物体

	private Vector3 m_targetPos;	//目标坐标
	private Vector3 m_appearPos;	//进入坐标

	protected Vector3 targetPos	//目标坐标
	{
		get { return m_targetPos; }
	}
	protected Vector3 appearPos	//进入坐标
	{
		get { return m_appearPos; }
	}

	private bool inited = false;


	void Awake()
	{
	}

	protected override void Start()
	{
		if (autoShow)
		{
			effectTarget.position = m_appearPos;
			delayShow(delay);
		}
		else
		{
			if (showScreen)
			{
				effectTarget.position = m_targetPos;
			}
			else
			{
				effectTarget.position = m_appearPos;
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Positions are computed only once, so later re-enables reuse them instead of measuring
		// from wherever the object was left, such as the entry point after disAppear.
		if (!inited)
		{
			if(effectTarget == null)
			{
				// With no target assigned, the component animates its own transform.
				effectTarget = transform;
			}
			m_targetPos = getTargetPosition();
			m_appearPos = getAppearPosition(m_targetPos);
			inited = true;
		}
	}

	//计算出进入的坐标
	private Vector3 getAppearPosition(Vector3 targetPos)
	{
		Vector3 appearPos = targetPos;
		switch (appearDirection)
		{
			case AppearDirection.Left:
				// Example: a target x of 3 with appearOffset 1 gives an entry x of 2.
				appearPos.x = targetPos.x - appearOffset;
				break;
			case AppearDirection.Right:
				appearPos.x = targetPos.x + appearOffset;
				break;
			case AppearDirection.Center:
				// Center ignores appearOffset and puts x and y at the origin; None leaves the
				// entry point equal to the target.
				appearPos.x = 0;
				appearPos.y = 0;
				break;
			case AppearDirection.Up:
				appearPos.y = targetPos.y + appearOffset;
				break;
			case AppearDirection.down:
				appearPos.y = targetPos.y - appearOffset;
				break;
		}
		return appearPos;
	}

	//计算出目标坐标
	private Vector3 getTargetPosition()
	{
		Vector3 targetPos = effectTarget.position;

		switch (targetType)
		{
			case TargetType.CURRENT:
				targetPos = effectTarget.position;
				break;
			case TargetType.CENTER:
				targetPos = Native2dScreenUtil.GetScreenCenter();
				break;
			case TargetType.TOP:
				targetPos = Native2dScreenUtil.GetScreenTopCenter();
				break;
			case TargetType.BOTTOM:
				targetPos = Native2dScreenUtil.GetScreenBottomCenter();
				break;
			case TargetType.LEFT:
				targetPos = Native2dScreenUtil.GetScreenMiddleLeft();
				break;
			case TargetType.RIGHT:
				targetPos = Native2dScreenUtil.GetScreenMiddleRight();
				break;
			case TargetType.TOP_LEFT:
				targetPos = Native2dScreenUtil.GetScreenTopLeft();
				break;
			case TargetType.TOP_RIGHT:
				targetPos = Native2dScreenUtil.GetScreenTopRight();
				break;
			case TargetType.BOTTOM_LEFT:
				targetPos = Native2dScreenUtil.GetScreenBottomLeft();
				break;
			case TargetType.BOTTOM_RIGHT:
				targetPos = Native2dScreenUtil.GetScreenBottomRight();
				break;
		}

		// The offset is multiplied by the parent's x scale for both axes, so targetOffset (1, 0.5)
		// under a parent scale of 2 moves the target by (2, 1). z always stays the animated
		// object's own z.
		float scale = 1;
		if (transform.parent)
		{
			scale = transform.parent.localScale.x;
		}
		targetPos.x += targetOffset.x * scale;
		targetPos.y += targetOffset.y * scale;
		targetPos.z = effectTarget.position.z;
		return targetPos;
	}

	public void Restart()
	{
		if (autoShow)
		{
			effectTarget.position = m_appearPos;
			delayShow(delay);
		}
		else
		{
			if (showScreen)
			{
				effectTarget.position = m_targetPos;
			}
			else
			{
				effectTarget.position = m_appearPos;
			}
		}
	}

	public override void show()
	{
		// Dragging is switched off for the whole tween and turned back on in its completion
		// callback.
		SpriteDrag sd = gameObject.GetComponent<SpriteDrag>();
		if (sd != null)
		{
			sd.enabled = false;
		}
		Debug.Log("===================show 1");
		if (showMoveBackEffect)
		{
			Vector3 targetPosBack = m_targetPos;
			// The object overshoots by 10% of the travel: moving from entry x 2 to target x 3
			// gives a back point of x 3.1. It reaches that point in 0.2 s after the main tween and
			// returns to the target in 0.1 s.
			Vector3 direction = m_targetPos - m_appearPos;
			targetPosBack = m_targetPos + new Vector3(direction.x * 0.1f, direction.y * 0.1f, 0);

			Sequence sequ = DOTween.Sequence();
			sequ.Append(effectTarget.DOMove(m_targetPos, tweenTime).SetEase(easeShow));
			sequ.Append(effectTarget.DOMove(targetPosBack, 0.2f));
			sequ.Append(effectTarget.DOMove(m_targetPos, 0.1f));
			sequ.Play().OnComplete(delegate ()
			{
				if (sd != null)
				{
					sd.enabled = true;
				}
				showEnd();
			});
		}
		else
		{
			effectTarget.DOMove(m_targetPos, tweenTime).SetEase(easeShow).OnComplete(delegate ()
			{
				if (sd != null)
				{
					sd.enabled = true;
				}
				showEnd();
			});
		}
	}

	//直接消失
	public void disAppear(bool animation = true)
	{
		// Before init, m_appearPos is used as it is, without applying disAppearType.
		Vector3 appearPos = inited ? getDisAppearPosition(m_appearPos, m_targetPos) : m_appearPos;

		if (animation)
		{
			effectTarget.DOMove(appearPos, tweenTimeDisappear).SetEase(easeDisappear).OnComplete(delegate ()
			{
				disAppearEnd();
				if (disAppearAffterEffect)
				{
					// Both the animated target and this object are deactivated, and the object is
					// then destroyed if requested.
					effectTarget.gameObject.SetActive(false);
					gameObject.SetActive(false);
					if (destoryAffterDisappear)
					{
						Destroy(gameObject);
					}
				}
			});
		}
		else
		{
			// Without animation the object jumps to the exit point and the same end steps run
			// immediately.
			effectTarget.transform.position = appearPos;
			disAppearEnd();
			if (disAppearAffterEffect)
			{
				effectTarget.gameObject.SetActive(false);
				gameObject.SetActive(false);
				if (destoryAffterDisappear)
				{
					Destroy(gameObject);
				}
			}
		}
	}

	//计算出消失的坐标
	private Vector3 getDisAppearPosition(Vector3 appearPos, Vector3 targetPos)
	{
		Vector3 pos = effectTarget.position;
		switch (disAppearType)
		{
			case DisAppearType.AppearPoint:
				pos = appearPos;
				break;
			case DisAppearType.OppositeAppearPoint:
				// This mirrors the entry point through the target: entry x 2 and target x 3 give
				// an exit x of 4. None keeps the current position.
				Vector3 direction = targetPos - appearPos;
				pos = targetPos + direction;
				break;
		}

		return pos;
	}

	public enum AppearDirection	//渐入动画展示方向
	{
		None,
		Left,
		Right,
		Center,
		Up,
		down,
	}

	public enum TargetType	//对象目标位置
	{
		None,
		CURRENT,
		CENTER,
		TOP,
		BOTTOM,
		LEFT,
		RIGHT,
		TOP_LEFT,
		TOP_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_RIGHT
	}

	public enum DisAppearType	//渐出动画展示方向
	{
		None,
		AppearPoint,		//消失点是进入的起点
		OppositeAppearPoint,	//消失点是进入的相对面起点
	}
}
