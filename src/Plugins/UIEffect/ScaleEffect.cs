/*
 * Scales effectTarget with DOTween: show snaps it to zero and grows it back to the scale recorded
 * on the first enable, and disAppear shrinks it to zero; each raises the base end event on
 * completion.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 缩放出现、缩小消失
/// </summary>
public class ScaleEffect : Effect
{
	public float tweenTime = 0.5f;

	private Vector3 m_scale = Vector3.one;
	private bool inited = false;

	protected override void OnEnable()
	{
		base.OnEnable();
		// Only the first scale is kept; after disAppear the scale is zero, and a later enable
		// would otherwise record zero.
		if (!inited)
		{
			m_scale = effectTarget.localScale;
			inited = true;
		}
	}

	public override void show()
	{
		effectTarget.localScale = Vector3.zero;
		effectTarget.DOScale(m_scale, tweenTime).SetEase(Ease.OutBack).OnComplete(showEnd);
	}

	public override void disAppear()
	{
		effectTarget.DOScale(Vector3.zero, tweenTime).SetEase(Ease.InBack).OnComplete(disAppearEnd);
	}
}
