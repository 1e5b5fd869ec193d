// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour).
// Not Unity: the lifecycle, coroutines and invokes are driven by UnityEngine.Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		internal bool m_destroyed;
		string m_name = "";
		static int s_nextId = 1;
		readonly int m_id = s_nextId++;

		public virtual string name { get => m_name; set => m_name = value ?? ""; }
		public int GetInstanceID() => m_id;

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = !x, yNull = !y;
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) => !(x == y);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
		public override int GetHashCode() => m_id;
		public override string ToString() => name + " (" + GetType().Name + ")";

		public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null, false, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Host.Clone(original, parent, false, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Host.Clone(original, parent, worldPositionStays, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Host.Clone(original, null, false, (position, rotation));
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Host.Clone(original, parent, false, (position, rotation));
		public static Object Instantiate(Object original) => Host.Clone(original, null, false, null);
		public static Object Instantiate(Object original, Transform parent) => Host.Clone(original, parent, false, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Host.Clone(original, null, false, (position, rotation));

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (obj) Host.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (obj) Host.DestroyNow(obj); }
		public static void DestroyObject(Object obj) => Destroy(obj);
		public static void DestroyObject(Object obj, float t) => Destroy(obj, t);
		public static void DontDestroyOnLoad(Object target) => Host.KeepOnLoad(target);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in Host.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type == typeof(GameObject)) { list.Add(go); continue; }
				foreach (var c in go.m_components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) list.Add(c);
			}
			return list.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_active = true;
		internal bool m_isAsset;
		internal Scene m_scene;
		Transform m_transform;

		public string tag = "Untagged";
		/// <summary>
		/// Any int is accepted here, while Unity rejects a layer outside 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Array.Empty<Type>()) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_isAsset = Host.BuildingAsset;
			m_transform = new Transform();
			m_transform.Attach(this);
			m_components.Add(m_transform);
			Host.Register(this);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public Scene scene => m_scene;
		public bool activeSelf => m_active;
		public bool activeInHierarchy => !m_destroyed && !m_isAsset && m_active && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			Host.ChangeActive(this, () => m_active = value);
		}

		/// <summary>
		/// Plain string comparison, while Unity reports an error for a tag that is not defined in
		/// the project.
		/// </summary>
		public bool CompareTag(string t) => tag == t;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) || type.IsSubclassOf(typeof(Transform)))
			{
				if (type.IsInstanceOfType(m_transform)) return m_transform;
				var rt = (Transform)Activator.CreateInstance(type, true);
				rt.TakeOver(m_transform);
				m_components[m_components.IndexOf(m_transform)] = rt;
				m_transform = rt;
				return rt;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			m_components.Add(c);
			Host.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in m_components) if (!c.m_destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed && c is T).Cast<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy && !go.m_isAsset) return;
			if (!includeInactive && go.m_isAsset && !go.m_active) return;
			foreach (var c in go.m_components) if (!c.m_destroyed && c is T t) list.Add(t);
			foreach (var child in go.transform.Children) Collect(child.gameObject, includeInactive, list);
		}
		/// <summary>
		/// Checks every ancestor whether active or not, while Unity's GetComponentInParent by
		/// default skips components on inactive GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null && !c.Equals(null)) return c;
			}
			return default;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in m_components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_destroyed) received |= Host.Call(mb, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (var go in Host.LiveObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.parent;
					ok = t != null && t.name == parts[i];
				}
				if (ok && (!rooted || t.parent == null)) return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		GameObject m_gameObject;

		internal virtual void Attach(GameObject go) { m_gameObject = go; }
		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject.transform;
		public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
		public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
		public bool CompareTag(string t) => m_gameObject.tag == t;

		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
		public Component GetComponent(string type) => m_gameObject.GetComponent(type);
		public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
		public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => m_gameObject.SendMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				Host.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started, m_enableCalled;

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Host.FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return Host.StartCoroutine(this, e, methodName);
		}
		public void StopCoroutine(string methodName) => Host.StopCoroutines(this, c => c.m_methodName == methodName);
		public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(this, c => c.m_root == routine);
		public void StopCoroutine(Coroutine routine) => Host.StopCoroutines(this, c => c == routine);

		public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time, -1);
		public void CancelInvoke() => Host.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => Host.CancelInvoke(this, methodName);
		public bool IsInvoking() => Host.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => Host.IsInvoking(this, methodName);
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal string m_methodName;
		internal IEnumerator m_root;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_waitUntil;
		internal bool m_done;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

}
