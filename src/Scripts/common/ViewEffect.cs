/*
 * A UIEffect variant for whole views: it drops in from above with a back-eased local move while an
 * optional mask fades to half alpha. It disappears by fading the mask and shrinking to zero, then
 * destroys itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 视图动画效果
/// </summary>
public class ViewEffect : UIEffect
{
	public Image mask;

	// Use this for initialization
	void Awake()
	{
		// These are set in Awake because UIEffect.OnEnable computes the cached positions from
		// them.
		autoShow = false;
		disAppearAffterEffect = false;
		appearDirection = AppearDirection.Up;
		targetType = TargetType.CURRENT;
		appearOffset = 9;
		tweenTime = 0.8f;
	}

	protected override void Start()
	{
		base.Start();
		if (mask != null)
		{
			Color color = mask.color;
			color.a = 0;
			mask.color = color;
		}
	}

	public override void show()
	{
		if (mask != null)
		{
			mask.DOFade(0.5f, 0.25f);
		}
		effectTarget.DOLocalMove(targetPos, tweenTime).SetEase(Ease.OutBack).OnComplete(delegate ()
		{
			showEnd();
		});
	}

	//直接消失
	public override void disAppear()
	{
		if (mask != null)
		{
			mask.DOFade(0, 0.25f);
		}
		effectTarget.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(delegate ()
		{
			disAppearEnd();
			Destroy(gameObject);
		});
	}
}
