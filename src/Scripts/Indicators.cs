/*
 * Spawns animated tooltip indicators as children of this object and removes them, either by name
 * or all at once. Other code reaches it through the static Instance, which is set while the
 * component is alive.
 */
using UnityEngine;

public class Indicators : MonoBehaviour
{
	public ToolTips tipsPrefab;

	public static Indicators Instance;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	/// <summary>
	/// The explicit prefab argument wins over tipsPrefab, and with neither set nothing is spawned.
	/// FACE_DEFAULT lets the tooltip choose its own direction from where pos lies relative to the
	/// screen center.
	/// </summary>
	public void showIndicator(Vector3 pos, string name, ToolTips.Direction dire = ToolTips.Direction.FACE_DEFAULT, ToolTips prefab = null)
	{
		ToolTips toolTips = null;
		if (prefab != null)
		{
			toolTips = prefab;
		}
		else if (tipsPrefab != null)
		{
			toolTips = tipsPrefab;
		}
		if (toolTips == null)
		{
			return;
		}
		ToolTips indicator = UnityEngine.Object.Instantiate(toolTips);
		indicator.transform.SetParent(base.transform, false);
		if (dire == ToolTips.Direction.FACE_DEFAULT)
		{
			indicator.showIndicator(pos, name);
		}
		else
		{
			indicator.showIndicator(pos, dire, name);
		}
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so childCount stays fixed during the loop and
	/// every child is removed.
	/// </summary>
	public void removeIndicators()
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			GameObject child = base.transform.GetChild(i).gameObject;
			UnityEngine.Object.Destroy(child);
		}
	}

	/// <summary>
	/// Only the first child whose name matches is destroyed. Children get their names from the name
	/// passed to showIndicator.
	/// </summary>
	public void removeIndicator(string indicatorName)
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			GameObject child = base.transform.GetChild(i).gameObject;
			if (child.name.Equals(indicatorName))
			{
				UnityEngine.Object.Destroy(child);
				break;
			}
		}
	}
}
