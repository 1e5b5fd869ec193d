// Stand-in for Unity's UI, event system, scene management and events (UnityEngine.UI, .EventSystems,
// .SceneManagement, .Events, .Assertions). Not Unity: UI draws nothing; events are sent by UnityEngine.Host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{

	public sealed class Canvas : Behaviour
	{
		/// <summary>
		/// Unity's default is the Default layer; this stub starts at UI.
		/// </summary>
		public string sortingLayerName = "UI";
		public int sortingOrder;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }
		/// <summary>
		/// Progress jumps from 0 to 1 when done, where Unity reports partial progress along the
		/// way.
		/// </summary>
		public float progress => isDone ? 1 : 0;
		public event Action<AsyncOperation> completed;
		internal void Finish() { isDone = true; completed?.Invoke(this); }
	}
}

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		readonly List<UnityAction> m_calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => m_calls.Add(call);
		public void RemoveListener(UnityAction call) => m_calls.Remove(call);
		public void RemoveAllListeners() => m_calls.Clear();
		public void Invoke() { foreach (var c in m_calls.ToArray()) c(); }
	}

	public class UnityEvent<T>
	{
		readonly List<UnityAction<T>> m_calls = new List<UnityAction<T>>();
		public void AddListener(UnityAction<T> call) => m_calls.Add(call);
		public void RemoveListener(UnityAction<T> call) => m_calls.Remove(call);
		public void RemoveAllListeners() => m_calls.Clear();
		public void Invoke(T arg) { foreach (var c in m_calls.ToArray()) c(arg); }
	}

	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.Assertions
{
	/// <summary>
	/// This class is empty here, unlike Unity, whose Assert offers checks such as IsTrue and
	/// AreEqual.
	/// </summary>
	public static class Assert
	{
	}
}

namespace UnityEngine.EventSystems
{

	public class PointerEventData
	{
		public enum InputButton { Left, Right, Middle }
		public Vector2 position;
		public Vector2 pressPosition;
		public Vector2 delta;
		public InputButton button;
		public GameObject pointerPress;
		public GameObject pointerDrag;
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public abstract class UIBehaviour : MonoBehaviour { }

}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material;
		public RectTransform rectTransform => transform as RectTransform ?? (RectTransform)gameObject.AddComponent(typeof(RectTransform));
		public Canvas canvas => GetComponentInParent<Canvas>();
		public virtual void SetNativeSize() { }
	}

	public class Image : Graphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		public Type type;
		public float fillAmount = 1;
		public override void SetNativeSize()
		{
			if (sprite) rectTransform.sizeDelta = sprite.rect.size;
		}
	}

	public class RawImage : Graphic
	{
		public Texture texture;
		public override void SetNativeSize()
		{
			if (texture) rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
		}
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Mask : UIBehaviour
	{
	}

	/// <summary>
	/// Nothing scrolls: content, direction flags and velocity are only stored.
	/// </summary>
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public Vector2 velocity;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal => left + right;
		public int vertical => top + bottom;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();
	}

	/// <summary>
	/// No children are arranged: unlike Unity, cell size, spacing and padding are only stored.
	/// </summary>
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing;
	}

}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal readonly Host.SceneData m_data;
		internal Scene(Host.SceneData data) { m_data = data; }
		public string name => m_data?.name;
		public int buildIndex => m_data?.buildIndex ?? -1;
		public int handle => m_data?.handle ?? 0;
		public bool isLoaded => m_data != null && m_data.loaded;
		public GameObject[] GetRootGameObjects() => m_data == null ? new GameObject[0] : Host.SceneRoots(m_data);
		public static bool operator ==(Scene a, Scene b) => a.m_data == b.m_data;
		public static bool operator !=(Scene a, Scene b) => a.m_data != b.m_data;
		public override bool Equals(object o) => o is Scene s && s == this;
		public override int GetHashCode() => handle;
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static int sceneCount => Host.s_scenes.Count;
		public static Scene GetActiveScene() => new Scene(Host.s_activeScene);
		public static Scene GetSceneAt(int index) => new Scene(Host.s_scenes[index]);
		public static Scene GetSceneByName(string name) => new Scene(Host.s_scenes.FirstOrDefault(s => s.name == name));
		public static void LoadScene(string sceneName) => Host.RequestLoad(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Host.RequestLoad(sceneName, mode);
		public static void LoadScene(int buildIndex) => Host.RequestLoad(Host.SceneName(buildIndex), LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName) => Host.RequestLoad(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Host.RequestLoad(sceneName, mode);
		/// <summary>
		/// The scene unloads at once and the returned operation is already done, unlike Unity,
		/// where the unload completes over later frames.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			Host.UnloadScene(sceneName);
			var op = new AsyncOperation();
			op.Finish();
			return op;
		}
		public static bool UnloadScene(string sceneName) { Host.UnloadScene(sceneName); return true; }
		internal static void RaiseLoaded(Scene s, LoadSceneMode mode) => sceneLoaded?.Invoke(s, mode);
		internal static void ResetEvents() => sceneLoaded = null;
	}
}
