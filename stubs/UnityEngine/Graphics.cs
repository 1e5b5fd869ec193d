// Stand-in for Unity's rendering types: textures with real pixels, sprites, materials, renderers and an
// orthographic camera. Not Unity: nothing is drawn; sizes, bounds and pixels are computed for real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum SpriteDrawMode { Simple, Sliced, Tiled }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width; this.height = height; this.format = format;
			m_pixels = new Color[width * height];
			for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = Color.white;
		}
		Texture2D() { }
		public TextureFormat format { get; private set; }
		/// <summary>
		/// Coordinates outside the texture are always clamped to the edge here, while Unity clamps
		/// or repeats them by the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) => m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c; }
		public Color[] GetPixels() => (Color[])m_pixels.Clone();
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			var r = new Color[w * h];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = GetPixel(x + i, y + j);
			return r;
		}
		public void SetPixels(Color[] colors) => Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length));
		public void SetPixels(int x, int y, int w, int h, Color[] colors)
		{
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]);
		}
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100;
		public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit),
			new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
			new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture ? texture.name : "" };
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader here, while Unity's Shader.Find returns null when no shader
		/// has that name.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		readonly HashSet<string> m_keywords = new HashSet<string>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name;
			foreach (var p in source.m_props) m_props[p.Key] = p.Value;
			m_keywords.UnionWith(source.m_keywords);
		}
		Material() { }
		public Shader shader { get; set; }
		public void SetTexture(string n, Texture t) => m_props[n] = t;
		public void SetVector(string n, Vector4 v) => m_props[n] = v;
		public void EnableKeyword(string k) => m_keywords.Add(k);
	}

	public static class SortingLayer
	{
		static readonly string[] s_layers = { "MakeBack", "Default", "Make", "MakeFront", "Tool", "UI", "Guide" };
		public static int GetLayerValueFromName(string name) => Math.Max(0, Array.IndexOf(s_layers, name));
	}

	public class Renderer : Component
	{
		bool m_enabled = true;
		Material m_material;
		public bool enabled { get => m_enabled; set => m_enabled = value; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		/// <summary>
		/// Only enabled and active count here, while Unity's isVisible asks whether any camera
		/// renders the object.
		/// </summary>
		public bool isVisible => m_enabled && gameObject.activeInHierarchy;
		public Material material
		{
			get => m_material;
			set => m_material = value;
		}
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public sealed class SpriteRenderer : Renderer
	{
		Vector2 m_size = Vector2.one;
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public SpriteDrawMode drawMode { get; set; }
		public Vector2 size
		{
			get => drawMode == SpriteDrawMode.Simple && sprite ? (Vector2)sprite.bounds.size : m_size;
			set => m_size = value;
		}
		public override Bounds bounds
		{
			get
			{
				if (!sprite) return new Bounds(transform.position, Vector3.zero);
				Bounds b = sprite.bounds;
				Vector3 s = transform.lossyScale;
				// The box follows position and scale but ignores rotation, and Sliced or Tiled
				// modes still use the sprite's own size, while Unity's bounds cover the rotated,
				// resized sprite.
				return new Bounds(transform.TransformPoint(b.center), new Vector3(Math.Abs(b.size.x * s.x), Math.Abs(b.size.y * s.y), 0));
			}
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class Camera : Behaviour
	{
		internal static Camera s_main;
		public bool orthographic = true;
		public float orthographicSize = 3.84f;

		/// <summary>The first enabled camera; when the scene has none, a default orthographic one at z = -10.</summary>
		public static Camera main
		{
			get
			{
				// In Unity, Camera.main is null unless an enabled camera is tagged MainCamera;
				// here an untagged camera is taken, and if there is none at all, one is made and
				// kept.
				var cam = Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? Object.FindObjectOfType<Camera>();
				if (cam) return cam;
				if (!s_main)
				{
					var go = new GameObject("Main Camera") { tag = "MainCamera" };
					go.transform.position = new Vector3(0, 0, -10);
					s_main = go.AddComponent<Camera>();
					Object.DontDestroyOnLoad(go);
				}
				return s_main;
			}
		}
		/// <summary>
		/// Conversions always map orthographically around the camera position, ignoring the
		/// orthographic flag and the camera's rotation, unlike Unity.
		/// </summary>
		float UnitsPerPixel => orthographicSize * 2 / Screen.height;
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
		public void Render() { }
	}
}
