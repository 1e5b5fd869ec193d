// Stands in for the toolkit's Native2dScreenUtil: world points (z = 0) of the main orthographic camera's view.
using UnityEngine;

public static class Native2dScreenUtil
{
	static Vector3 ViewPoint(float x, float y)
	{
		Vector3 p = Camera.main.ViewportToWorldPoint(new Vector3(x, y, 0));
		p.z = 0;
		return p;
	}

	public static Vector3 GetScreenCenter() { return ViewPoint(0.5f, 0.5f); }
	public static Vector3 GetScreenTopCenter() { return ViewPoint(0.5f, 1f); }
	public static Vector3 GetScreenBottomCenter() { return ViewPoint(0.5f, 0f); }
	public static Vector3 GetScreenMiddleLeft() { return ViewPoint(0f, 0.5f); }
	public static Vector3 GetScreenMiddleRight() { return ViewPoint(1f, 0.5f); }
	public static Vector3 GetScreenTopLeft() { return ViewPoint(0f, 1f); }
	public static Vector3 GetScreenTopRight() { return ViewPoint(1f, 1f); }
	public static Vector3 GetScreenBottomLeft() { return ViewPoint(0f, 0f); }
	public static Vector3 GetScreenBottomRight() { return ViewPoint(1f, 0f); }
}
