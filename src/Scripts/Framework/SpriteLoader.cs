/*
 * Loads a texture by path, from Resources or through ResManager's cache, and hands it to a
 * callback, an Image or a SpriteRenderer. These methods are coroutines but do all their work
 * before their only yield break, so the result is ready as soon as StartCoroutine returns.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 加载图片（协程）：Resources下的，或StreamingAssets下的（经ResManager）
/// </summary>
public class SpriteLoader
{
	public enum ResourceType
	{
		Resources,
		StreamingAssets,
	}

	public static IEnumerator LoadTexture(ResourceType type, string path, Action<Texture2D> onLoaded)
	{
		Texture2D texture = Load(type, path);
		if (onLoaded != null)
			onLoaded(texture);
		yield break;
	}

	public static IEnumerator LoadTexture(ResourceType type, string path, Image target)
	{
		Texture2D texture = Load(type, path);
		if (target != null)
			target.sprite = CreateSprite(texture);
		yield break;
	}

	public static IEnumerator LoadTexture(ResourceType type, string path, GameObject target, Action<Texture2D> onLoaded)
	{
		Texture2D texture = Load(type, path);
		if (target != null)
			target.GetComponent<SpriteRenderer>().sprite = CreateSprite(texture);
		if (onLoaded != null)
			onLoaded(texture);
		yield break;
	}

	private static Texture2D Load(ResourceType type, string path)
	{
		if (type == ResourceType.Resources)
			return Resources.Load<Texture2D>(path);
		Texture2D texture = null;
		// ResManager calls back before LoadAsset returns, so texture is already set when the next
		// line returns it.
		ResManager.Instance.LoadAsset(new ResManager.Asset(path, ResManager.AssetType.Sprite), (ResManager.Asset asset) => {
			texture = asset.sprite.texture;
		});
		return texture;
	}

	private static Sprite CreateSprite(Texture2D texture)
	{
		return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
	}
}
