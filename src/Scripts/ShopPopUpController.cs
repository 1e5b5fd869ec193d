/*
 * Shop popup that ShowShop creates from Resources under a given parent. Each OnClickShop handler
 * runs the click step and then starts the matching PurchaseController action. Closing lets a
 * ViewEffect on the object play its disappear, or destroys the object directly when there is none.
 */
using UnityEngine;

/// <summary>
/// 商店弹窗：商店按钮调用内购
/// </summary>
public class ShopPopUpController : PurchaseController
{
	public const string PrefabPath = "soltevan/Prefab/ShopLayer";

	private Effect m_viewEffect;

	public static void ShowShop(Transform parent)
	{
		GameObject obj = Instantiate(Resources.Load(PrefabPath) as GameObject);
		obj.transform.SetParent(parent, false);
	}

	protected override void Start()
	{
		base.Start();
		onOpen();
		// The ViewEffect component is held through its Effect base type; when it is absent, the
		// popup appears without the delayed show.
		m_viewEffect = GetComponent<ViewEffect>();
		if (m_viewEffect != null)
			m_viewEffect.delayShow(0.1f);
	}

	protected void OnClickShopBuyAll()
	{
		onClick();
		BuyAll();
	}

	protected void OnClickShopBuyFood()
	{
		onClick();
		BuyFoods();
	}

	protected void OnClickShopBuyDecoration()
	{
		onClick();
		BuyDecoration();
	}

	protected void OnClickShopBuyAds()
	{
		onClick();
		BuyAds();
	}

	protected void OnClickShopRestore()
	{
		onClick();
		Restore();
	}

	protected override void OnClickClose()
	{
		base.OnClickClose();
		onClose();
		if (m_viewEffect != null)
			m_viewEffect.disAppear();	//ViewEffect: 缩小后销毁
		else
			Destroy(gameObject);
	}
}
