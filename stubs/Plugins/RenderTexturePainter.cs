// Stands in for the toolkit's RenderTexturePainter: a canvas over the captured food that is erased bite by bite.
// Not drawn: the canvas is a Texture2D with real pixels, so what is left can be counted (alpha 0 = eaten).
using UnityEngine;

public class RenderTexturePainter : MonoBehaviour
{
	[SerializeField] Texture2D m_source;	// the uneaten food; a blank opaque canvas when none is given
	public float pixelsPerUnit = 100f;
	/// <summary>Bite radius in canvas pixels at penScale 1 when no pen is given.</summary>
	public float penRadius = 100f;

	Texture2D m_canvas;

	/// <summary>What is left of the food, centred on this transform.</summary>
	public Texture2D canvas
	{
		get
		{
			if (m_canvas == null) ResetCanvas();
			return m_canvas;
		}
	}

	/// <summary>The picture of the uneaten food (the capture); the canvas starts again from it.</summary>
	public void SetCanvasTexture(Texture2D texture)
	{
		m_source = texture;
		ResetCanvas();
	}

	/// <summary>Restores the uneaten food.</summary>
	public void ResetCanvas()
	{
		Texture2D src = m_source != null ? m_source : new Texture2D(256, 256);
		if (m_canvas == null || m_canvas.width != src.width || m_canvas.height != src.height)
			m_canvas = new Texture2D(src.width, src.height);
		m_canvas.SetPixels(src.GetPixels());
		m_canvas.Apply();
	}

	/// <summary>Erases a round bite at a screen point.</summary>
	public void ClickDraw(Vector3 screenPos, Camera cam = null, Texture pen = null, float penScale = 1f)
	{
		if (cam == null) cam = Camera.main;
		Texture2D tex = canvas;
		Vector3 local = transform.InverseTransformPoint(cam.ScreenToWorldPoint(screenPos));
		float cx = local.x * pixelsPerUnit + tex.width / 2f, cy = local.y * pixelsPerUnit + tex.height / 2f;
		float r = (pen != null ? pen.width / 2f : penRadius) * penScale;
		for (int y = Mathf.Max(0, (int)(cy - r)); y <= Mathf.Min(tex.height - 1, (int)(cy + r)); y++)
		{
			for (int x = Mathf.Max(0, (int)(cx - r)); x <= Mathf.Min(tex.width - 1, (int)(cx + r)); x++)
			{
				float dx = x + 0.5f - cx, dy = y + 0.5f - cy;
				if (dx * dx + dy * dy > r * r) continue;
				Color c = tex.GetPixel(x, y);
				c.a = 0;
				tex.SetPixel(x, y, c);
			}
		}
		tex.Apply();
	}
}
