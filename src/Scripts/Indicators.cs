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
		ToolTips toolTips2 = UnityEngine.Object.Instantiate(toolTips);
		toolTips2.transform.SetParent(base.transform, false);
		if (dire == ToolTips.Direction.FACE_DEFAULT)
		{
			toolTips2.showIndicator(pos, name);
		}
		else
		{
			toolTips2.showIndicator(pos, dire, name);
		}
	}

	public void removeIndicators()
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			GameObject gameObject = base.transform.GetChild(i).gameObject;
			UnityEngine.Object.Destroy(gameObject);
		}
	}

	public void removeIndicator(string indicatorName)
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			GameObject gameObject = base.transform.GetChild(i).gameObject;
			if (gameObject.name.Equals(indicatorName))
			{
				UnityEngine.Object.Destroy(gameObject);
				break;
			}
		}
	}
}
