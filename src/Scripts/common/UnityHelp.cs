/*
 * Returns the main camera's visible world width and height from its orthographic size and the
 * screen's aspect ratio.
 */
using UnityEngine;

public class UnityHelp
{
	public static Vector2 GetMainCameraSize()
	{
		Camera cam = Camera.main;
		float hSize = cam.orthographicSize;
		float ratio = Screen.width * 1.0f / Screen.height;
		float height = hSize * 2;
		float width = height * ratio;

		return new Vector2(width, height);
	}
}
