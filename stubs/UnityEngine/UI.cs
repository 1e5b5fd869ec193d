// Stand-in for Unity's UI, event system, scene management and events (UnityEngine.UI, .EventSystems,
// .SceneManagement, .Events, .Assertions). Not Unity: UI draws nothing; events are sent by UnityEngine.Host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceCamera;
		public Camera worldCamera;
		public string sortingLayerName = "UI";
		public int sortingOrder;
		public bool overrideSorting;
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }
		public float progress => isDone ? 1 : 0;
		public bool allowSceneActivation { get; set; } = true;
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
	public static class Assert
	{
		public static void IsTrue(bool condition) { }
		public static void IsNotNull(object value) { }
	}
}

namespace UnityEngine.EventSystems
{
	public enum PointerInputButton { Left, Right, Middle }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
		public bool used { get; private set; }
		public void Use() => used = true;
	}

	public class RaycastResult
	{
		public GameObject gameObject;
		public Vector3 worldPosition;
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position;
		public Vector2 pressPosition;
		public Vector2 delta;
		public int pointerId;
		public int clickCount = 1;
		public InputButton button;
		public GameObject pointerPress;
		public GameObject pointerDrag;
		public GameObject pointerEnter;
		public GameObject rawPointerPress;
		public bool dragging;
		public Camera pressEventCamera => Camera.main;
		public Camera enterEventCamera => Camera.main;
		public RaycastResult pointerCurrentRaycast = new RaycastResult();
		public RaycastResult pointerPressRaycast = new RaycastResult();
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

	public class EventSystem : Behaviour
	{
		public static EventSystem current => Object.FindObjectOfType<EventSystem>();
		public bool IsPointerOverGameObject() => false;
		public bool IsPointerOverGameObject(int pointerId) => false;
		public void RaycastAll(PointerEventData data, List<RaycastResult> results) { }
	}

	public abstract class UIBehaviour : MonoBehaviour { }

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, BeginDrag, EndDrag }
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
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
		public virtual void SetAllDirty() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public Sprite sprite;
		public Sprite overrideSprite { get => sprite; set => sprite = value; }
		public Type type;
		public FillMethod fillMethod;
		public float fillAmount = 1;
		public bool preserveAspect;
		public override void SetNativeSize()
		{
			if (sprite) rectTransform.sizeDelta = sprite.rect.size;
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
		public override void SetNativeSize()
		{
			if (texture) rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
		}
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public bool supportRichText = true;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public void OnPointerClick(PointerEventData eventData) { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
	}

	public class Toggle : Selectable
	{
		public bool isOn;
	}

	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic = true;
	}

	public class RectMask2D : UIBehaviour { }

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public bool inertia = true;
		public float elasticity = 0.1f;
		public Vector2 normalizedPosition;
		public float horizontalNormalizedPosition { get => normalizedPosition.x; set => normalizedPosition.x = value; }
		public float verticalNormalizedPosition { get => normalizedPosition.y; set => normalizedPosition.y = value; }
		public Vector2 velocity;
		public void StopMovement() => velocity = Vector2.zero;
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

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing;
		public Constraint constraint;
		public int constraintCount = 2;
	}

	public class HorizontalLayoutGroup : LayoutGroup { public float spacing; }
	public class VerticalLayoutGroup : LayoutGroup { public float spacing; }

	public class ContentSizeFitter : UIBehaviour { }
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
		public bool IsValid() => m_data != null;
		public int rootCount => GetRootGameObjects().Length;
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
		public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; Host.s_activeScene = scene.m_data; return true; }
		public static Scene GetSceneAt(int index) => new Scene(Host.s_scenes[index]);
		public static Scene GetSceneByName(string name) => new Scene(Host.s_scenes.FirstOrDefault(s => s.name == name));
		public static void LoadScene(string sceneName) => Host.RequestLoad(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Host.RequestLoad(sceneName, mode);
		public static void LoadScene(int buildIndex) => Host.RequestLoad(Host.SceneName(buildIndex), LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName) => Host.RequestLoad(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Host.RequestLoad(sceneName, mode);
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
