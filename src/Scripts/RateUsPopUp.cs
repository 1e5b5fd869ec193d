/*
 * Rate-us dialog, created from Resources under /Canvas. Either button closes it. The rate button
 * also records the rating through UnlockManager and opens m_rateUrl when it is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 评价弹窗：评价后不再弹出
/// </summary>
public class RateUsPopUp : SoundView
{
	public const string PrefabPath = "soltevan/Prefab/RateUsPopUp";

	public string m_rateUrl;	//商店评价页
	public GameObject m_rateBtn;
	public GameObject m_laterBtn;

	public static RateUsPopUp CreateAlert()
	{
		GameObject obj = Instantiate(Resources.Load(PrefabPath) as GameObject);
		obj.transform.SetParent(GameObject.Find("/Canvas").transform, false);
		return obj.GetComponent<RateUsPopUp>();
	}

	protected override void Start()
	{
		base.Start();
		onOpen();
		EventTriggerListener.Get(m_rateBtn).OnClick += OnClickButton;
		EventTriggerListener.Get(m_laterBtn).OnClick += OnClickButton;
	}

	void OnClickButton(GameObject go, PointerEventData eventData)
	{
		onClose();
		if (go == m_rateBtn)
		{
			UnlockManager.instance.SaveRateused();
			if (!string.IsNullOrEmpty(m_rateUrl))
				Application.OpenURL(m_rateUrl);
		}
		Destroy(gameObject);
	}
}
