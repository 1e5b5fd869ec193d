/*
 * Base for show and hide effects: show and disAppear here finish at once and raise OnShowEnd or
 * OnDisAppearEnd, and subclasses animate first and raise the same events through showEnd and
 * disAppearEnd. With autoShow set, Start runs show after delay seconds in a coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 特效基类：出现、消失动画及其结束事件
/// </summary>
public class Effect : MonoBehaviour
{
	public bool autoShow;	//开始时自动出现
	public float delay;	//自动出现的延迟
	public Transform effectTarget;	//动画的目标

	public event Action OnShowEnd;	//出现动画结束
	public event Action OnDisAppearEnd;	//消失动画结束

	protected virtual void Start()
	{
		if (autoShow)
		{
			delayShow(delay);
		}
	}

	protected virtual void OnEnable()
	{
		// OnEnable runs before Start, so effectTarget is set before any automatic show.
		if (effectTarget == null)
		{
			effectTarget = transform;
		}
	}

	public virtual void show()
	{
		showEnd();
	}

	public virtual void disAppear()
	{
		disAppearEnd();
	}

	//延迟出现
	public void delayShow(float seconds)
	{
		StartCoroutine(DelayShow(seconds));
	}

	IEnumerator DelayShow(float seconds)
	{
		// A delay of zero or less shows in the same frame, with no wait.
		if (seconds > 0)
		{
			yield return new WaitForSeconds(seconds);
		}
		show();
	}

	protected void showEnd()
	{
		if (OnShowEnd != null)
		{
			OnShowEnd();
		}
	}

	protected void disAppearEnd()
	{
		if (OnDisAppearEnd != null)
		{
			OnDisAppearEnd();
		}
	}
}
