/*
 * Confirm dialog that CreateAlert loads from Resources and puts under /Canvas. Start wires OK and
 * Cancel to one handler. That handler runs the close step, reports through OnCallBack whether OK
 * was pressed, clears the listeners and destroys the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 确认弹窗：OK / Cancel
/// </summary>
public class PopupLayer : SoundView
{
	public const string PrefabPath = "soltevan/Prefab/PopupLayer";

	public Text m_text;
	public RectTransform m_bg;
	public GameObject m_okBtn;
	public GameObject m_cancelBtn;

	public event Action<bool> OnCallBack;	//true: OK

	public static PopupLayer CreateAlert()
	{
		GameObject obj = Instantiate(Resources.Load(PrefabPath) as GameObject);
		obj.transform.SetParent(GameObject.Find("/Canvas").transform, false);
		return obj.GetComponent<PopupLayer>();
	}

	protected override void Start()
	{
		base.Start();
		onOpen();
		EventTriggerListener.Get(m_okBtn).OnClick += OnClickButton;
		EventTriggerListener.Get(m_cancelBtn).OnClick += OnClickButton;
	}

	public void UpdateTexte(string text)
	{
		m_text.text = text;
	}

	public void UpdateSize(Vector2 size)
	{
		m_bg.sizeDelta = size;
	}

	void OnClickButton(GameObject go, PointerEventData eventData)
	{
		onClose();
		if (OnCallBack != null)
			OnCallBack(go == m_okBtn);
		OnCallBack = null;
		Destroy(gameObject);
	}
}
