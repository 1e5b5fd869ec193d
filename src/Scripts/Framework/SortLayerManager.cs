/*
 * Sets the sorting layer name on every Renderer under this object, inactive ones included.
 */
using UnityEngine;

/// <summary>
/// 设置本物体及子物体所有Renderer的排序层
/// </summary>
public class SortLayerManager : MonoBehaviour
{
	public void SetSortLayer(string sortingLayerName)
	{
		foreach (Renderer render in GetComponentsInChildren<Renderer>(true))
			render.sortingLayerName = sortingLayerName;
	}
}
