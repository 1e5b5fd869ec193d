/*
 * Supplies sprites by path and caches them in one plain class instance made on first use.
 * LoadAsset answers from the cache or builds the sprite, stores it on the Asset and calls back
 * before it returns, so callers get the result at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 图片资源的加载和缓存（StreamingAssets下的相对路径，如 ccats/donut/tool/spoon-1.png）
/// </summary>
public class ResManager
{
	public enum AssetType
	{
		Sprite,
	}

	public enum AssetPath
	{
		StreamingAssets,
	}

	public class Asset
	{
		public string path;
		public AssetType type;
		public AssetPath where;
		public bool flag;

		public Sprite sprite { get; internal set; }

		public Asset(string path, AssetType type, AssetPath where = AssetPath.StreamingAssets, bool flag = false)
		{
			this.path = path;
			this.type = type;
			this.where = where;
			this.flag = flag;
		}
	}

	private static ResManager m_instance;

	public static ResManager Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = new ResManager();
			return m_instance;
		}
	}

	private Dictionary<string, Sprite> m_cache = new Dictionary<string, Sprite>();

	/// <summary>
	/// 加载（或从缓存取）图片后回调；缓存里有的立即回调
	/// </summary>
	public void LoadAsset(Asset asset, Action<Asset> onLoaded)
	{
		Sprite sprite;
		// An entry whose sprite is null, such as a destroyed Unity object, which compares equal to
		// null, is built again and replaced.
		if (!m_cache.TryGetValue(asset.path, out sprite) || sprite == null)
		{
			sprite = LoadSprite(asset.path);
			m_cache[asset.path] = sprite;
		}
		asset.sprite = sprite;
		if (onLoaded != null)
			onLoaded(asset);
	}

	// 脚本里没有图片文件：用100x100像素（每单位100像素）的空白图代替
	private Sprite LoadSprite(string path)
	{
		Texture2D texture = new Texture2D(100, 100);
		texture.name = path;
		// The pivot is at the centre, and 100 pixels per unit makes the 100x100 texture span 1 x 1
		// world units.
		return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100);
	}
}
