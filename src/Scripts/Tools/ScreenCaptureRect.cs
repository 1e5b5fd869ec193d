/*
 * Draws the sprites inside a world rectangle into a new texture in software. Capture sizes the
 * texture by the rectangle's size on screen, blends each visible sprite in sorting order, stores
 * the result in GameDatas.m_captureDic under this object's name and passes it to the painter.
 * CaculateTransparentPercent then compares the painter canvas's count of pixels with alpha above
 * 0.1 against the first count recorded for a key.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 截取屏幕上食物所在的矩形，交给吃的画布；并计算食物还剩多少没被吃掉
/// </summary>
public class ScreenCaptureRect : MonoBehaviour {
	public Vector3 m_leftTop;		//截取区域左上角（世界坐标）
	public Vector3 m_rightBottom;	//截取区域右下角（世界坐标）
	public GameObject m_target;		//只截取这个物体（食物）的图片，为空时截取区域里所有的图片
	public RenderTexturePainter m_painter;	//吃食物的画布
	public Texture2D m_texture;		//截到的图片

	Dictionary<string, int> m_baseCounts = new Dictionary<string, int>();	//第一口前食物的像素数

	public void SetLefTopPosition(Vector3 pos){
		m_leftTop = pos;
	}

	public void SetRightBottomPosition(Vector3 pos){
		m_rightBottom = pos;
	}

	public void Capture(bool flag){
		Camera cam = Camera.main;
		Vector3 leftTop = cam.WorldToScreenPoint(m_leftTop);
		Vector3 rightBottom = cam.WorldToScreenPoint(m_rightBottom);
		// Example: corners at screen (100, 500) and (300, 200) give 200 x 300 pixels. The minimum
		// of 1 keeps the size valid when the corners meet or are swapped.
		int width = Mathf.Max(1, Mathf.RoundToInt(rightBottom.x - leftTop.x));
		int height = Mathf.Max(1, Mathf.RoundToInt(leftTop.y - rightBottom.y));
		m_texture = new Texture2D(width, height);
		// A new Color array is all zeros, so the capture starts fully transparent and blending
		// begins from nothing.
		m_texture.SetPixels(new Color[width * height]);
		m_texture.name = gameObject.name;

		//按显示顺序从下往上画
		SpriteRenderer[] renderers = m_target != null ? m_target.GetComponentsInChildren<SpriteRenderer>() : FindObjectsOfType<SpriteRenderer>();
		// Sorting by layer value and then by order draws the back sprites first, so later sprites
		// cover them.
		foreach (SpriteRenderer sprite in renderers.Where(r => r.isVisible && r.sprite != null)
			.OrderBy(r => SortingLayer.GetLayerValueFromName(r.sortingLayerName)).ThenBy(r => r.sortingOrder)) {
			Draw(sprite);
		}
		m_texture.Apply();

		// Clearing the stored counts makes the remaining share start again from this new capture.
		m_baseCounts.Clear();
		GameDatas.Instance.m_captureDic[gameObject.name] = m_texture;
		if (m_painter != null)
			m_painter.SetCanvasTexture(m_texture);
	}

	/// <summary>
	/// 食物还剩下的比例（0~1）：第一次调用时记下食物的像素数
	/// </summary>
	public float CaculateTransparentPercent(string key){
		Texture2D canvas = m_painter.canvas;
		int count = canvas.GetPixels().Count(c => c.a > 0.1f);
		if (!m_baseCounts.ContainsKey(key))
			m_baseCounts[key] = count;
		// A zero first count returns 0 instead of dividing by zero.
		if (m_baseCounts[key] == 0)
			return 0;
		return (float)count / m_baseCounts[key];
	}

	//把一张图片画到截图上（只算它盖住的像素）
	void Draw(SpriteRenderer sprite){
		// World units covered by one texture pixel on each axis.
		float unitX = (m_rightBottom.x - m_leftTop.x) / m_texture.width;
		float unitY = (m_leftTop.y - m_rightBottom.y) / m_texture.height;
		//截图像素在图片本地坐标里的位置：origin + i * stepX + j * stepY
		Transform trans = sprite.transform;
		// Row 0 is the bottom: the centre of pixel (0, 0) is half a unit in from the left and
		// bottom edges, and the steps are the local distance of one pixel.
		Vector3 origin = trans.InverseTransformPoint(new Vector3(m_leftTop.x + unitX / 2, m_rightBottom.y + unitY / 2, trans.position.z));
		Vector3 stepX = trans.InverseTransformPoint(new Vector3(m_leftTop.x + unitX * 1.5f, m_rightBottom.y + unitY / 2, trans.position.z)) - origin;
		Vector3 stepY = trans.InverseTransformPoint(new Vector3(m_leftTop.x + unitX / 2, m_rightBottom.y + unitY * 1.5f, trans.position.z)) - origin;

		Sprite image = sprite.sprite;
		Rect rect = image.rect;
		for (int j = 0; j < m_texture.height; j++) {
			for (int i = 0; i < m_texture.width; i++) {
				Vector3 local = origin + stepX * i + stepY * j;
				// Local units times pixelsPerUnit plus the pivot give the pixel inside the
				// sprite's rect; a flip mirrors around the pivot.
				float u = (sprite.flipX ? -local.x : local.x) * image.pixelsPerUnit + image.pivot.x;
				float v = (sprite.flipY ? -local.y : local.y) * image.pixelsPerUnit + image.pivot.y;
				if (u < 0 || v < 0 || u >= rect.width || v >= rect.height)
					continue;
				Color src = image.texture.GetPixel((int)(rect.x + u), (int)(rect.y + v)) * sprite.color;
				Color dst = m_texture.GetPixel(i, j);
				// Source-over blending: src.a 0.5 over dst.a 1 gives 0.5 + 1 * 0.5 = 1.
				float alpha = src.a + dst.a * (1 - src.a);
				if (alpha <= 0)
					continue;
				// Each colour is weighted by its share of alpha, then divided by the combined
				// alpha, so the stored colour is not premultiplied.
				Color color = (src * src.a + dst * (dst.a * (1 - src.a))) * (1 / alpha);
				color.a = alpha;
				m_texture.SetPixel(i, j, color);
			}
		}
	}
}
