/*
 * Shows cup m_cupIndex through DynamicAsset, where index 0 loads m_pathPre + "1.png". When
 * clicked, it raises onCupClick with its own GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 杯子：显示第 m_cupIndex 个杯子，点击时通知
/// </summary>
public class UICup : MonoBehaviour, IPointerClickHandler {
	public int m_cupIndex;
	public string m_pathPre = string.Empty;	//杯子图片路径前缀

	public event Action<GameObject> onCupClick;

	void Start () {
		UpdateCup(m_cupIndex);
	}

	public void UpdateCup(int index){
		m_cupIndex = index;
		GetComponent<DynamicAsset>().url = m_pathPre + (index + 1) + ".png";
	}

	public void OnPointerClick(PointerEventData eventData){
		if (onCupClick != null)
			onCupClick(gameObject);
	}
}
