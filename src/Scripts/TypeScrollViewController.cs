/*
 * Builds one button per DecorationTypeUtil in DecorationConfig.DecorationTypes[m_packageName].
 * Each button is named after its type, tagged with its index and shows m_pathPre + iconName +
 * ".png". Clicking a button calls onItemSelected with that index and entry. allowScroll reads or
 * switches a ScrollRect on the same object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 装饰分类按钮栏：按DecorationConfig.DecorationTypes[m_packageName]生成按钮
/// </summary>
public class TypeScrollViewController : MonoBehaviour
{
	public string m_packageName = DecorationConfig.m_packageCommon;
	public GameObject m_content;
	public GameObject m_itemPrefab;
	public string m_pathPre;	//按钮图片：m_pathPre + iconName + ".png"
	public bool m_autoLoad = true;

	/// <summary>
	/// 点击分类时
	/// </summary>
	public Action<int, DecorationTypeUtil> onItemSelected;

	private List<DecorationTypeUtil> m_types = new List<DecorationTypeUtil>();

	public bool allowScroll {
		get {
			ScrollRect scrollRect = gameObject.GetComponent<ScrollRect>();
			// Reads false when the object has no ScrollRect; setting the property then does
			// nothing.
			return scrollRect != null && scrollRect.enabled;
		}
		set {
			ScrollRect scrollRect = gameObject.GetComponent<ScrollRect>();
			if (scrollRect != null)
				scrollRect.enabled = value;
		}
	}

	void Start()
	{
		if (m_autoLoad)
		{
			LoadItem();
		}
	}

	public void LoadItem()
	{
		// m_packageName must be a key in DecorationTypes. The list from the config is held
		// directly, not copied.
		m_types = DecorationConfig.Instance.DecorationTypes[m_packageName];

		for (int i = 0; i < m_content.transform.childCount; i++)
		{
			GameObject go = m_content.transform.GetChild(i).gameObject;
			// The old buttons go away only at the end of the frame, after the new ones are added.
			Destroy(go);
		}
		// Unlike the decoration list, no locks are added here, so every button is always
		// selectable.
		for (int i = 0; i < m_types.Count; i++)
		{
			GameObject go = Instantiate(m_itemPrefab);
			go.name = m_types[i].typeName;
			go.transform.SetParent(m_content.transform, false);
			BaseObject baseObj = go.GetComponent<BaseObject>();
			if (baseObj == null)
				baseObj = go.AddComponent<BaseObject>();
			baseObj.tag = i;

			DynamicAsset asset = go.GetComponent<DynamicAsset>();
			if (asset != null)
				asset.url = m_pathPre + m_types[i].iconName + ".png";

			EventTriggerListener.Get(go).OnClick += OnItemClick;
		}
	}

	private void OnItemClick(GameObject go, PointerEventData data)
	{
		// The tag indexes m_types as it stood at the latest LoadItem.
		int index = go.GetComponent<BaseObject>().tag;
		if (onItemSelected != null)
			onItemSelected(index, m_types[index]);
	}
}
