/*
 * Purchase popup whose buy button starts the decoration or food purchase, chosen by IsDec, and
 * whose close button runs OnClickClose.
 */
using System;
using UnityEngine;

/// <summary>
/// 小商店：从锁打开，购买装饰或食物包
/// </summary>
public class MiniShopLayer : PurchaseController
{
	public GameObject m_buyBtn;
	public GameObject m_closeBtn;

	public bool IsDec { get; set; }	//true: 装饰包 false: 食物包

	public event Action<bool> unlockAction;	//购买成功后

	protected override void Start()
	{
		base.Start();
		onOpen();
		EventTriggerListener.Get(m_buyBtn).OnClick += delegate
		{
			if (IsDec)
				BuyDecoration();
			else
				BuyFoods();
		};
		EventTriggerListener.Get(m_closeBtn).OnClick += delegate
		{
			OnClickClose();
		};
	}

	protected override void OnClickClose()
	{
		base.OnClickClose();
		onClose();
		UnlockManager unlock = UnlockManager.instance;
		// On close, true is reported through unlockAction when everything is unlocked or the
		// chosen pack is. Listeners are then dropped so they fire at most once, and the popup is
		// destroyed.
		bool bought = unlock.isAllUnlocked || (IsDec ? unlock.isDecorationUnlocked : unlock.isFoodUnlocked);
		if (bought && unlockAction != null)
			unlockAction(true);
		unlockAction = null;
		Destroy(gameObject);
	}
}
