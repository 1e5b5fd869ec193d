/*
 * Shows a sprite picked by path on this object's SpriteRenderer, its Image, or both. Setting url
 * asks ResManager for the sprite and applies it; a null or empty url clears both.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 按路径显示图片：设置url后加载，显示在本物体的SpriteRenderer或Image上
/// </summary>
public class DynamicAsset : MonoBehaviour
{
	private string m_url;

	public string url
	{
		get { return m_url; }
		set
		{
			m_url = value;
			if (string.IsNullOrEmpty(value))
			{
				SetSprite(null);
				return;
			}
			ResManager.Instance.LoadAsset(new ResManager.Asset(value, ResManager.AssetType.Sprite), (ResManager.Asset asset) => {
				//加载期间又换了图片
				if (asset.path == m_url)
					SetSprite(asset.sprite);
			});
		}
	}

	private void SetSprite(Sprite sprite)
	{
		SpriteRenderer render = GetComponent<SpriteRenderer>();
		if (render != null)
			render.sprite = sprite;
		Image image = GetComponent<Image>();
		if (image != null)
			image.sprite = sprite;
	}
}
