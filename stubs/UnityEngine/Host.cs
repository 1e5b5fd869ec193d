// Not part of Unity: the host loop of the engine stand-in. It keeps every object, runs the frame's messages in
// Unity's order (Awake/OnEnable, Start, FixedUpdate and 2D physics, mouse messages, Update, invokes, coroutines,
// tweens, LateUpdate, destroys), loads the scenes the host registered and delivers the player's pointer input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		internal class SceneData { public string name; public int buildIndex; public int handle; public bool loaded = true; }
		class Invocation { public MonoBehaviour mb; public string name; public float time; public float repeat; }
		class PendingLoad { public string name; public LoadSceneMode mode; public AsyncOperation op; }

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_invokes = new List<Invocation>();
		static readonly List<(Object obj, float time)> s_destroys = new List<(Object, float)>();
		static readonly List<GameObject> s_deferred = new List<GameObject>();
		static readonly Dictionary<string, (Action build, int index)> s_sceneBuilders = new Dictionary<string, (Action, int)>();
		static readonly Dictionary<string, Func<GameObject>> s_prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
		static readonly List<PendingLoad> s_loads = new List<PendingLoad>();
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		internal static readonly List<SceneData> s_scenes = new List<SceneData>();
		internal static SceneData s_activeScene, s_creationScene;
		static SceneData s_keepScene;
		static int s_deferDepth, s_sceneHandle;
		static Action s_pointer;
		static GameObject s_mouseTarget;

		/// <summary>Length of one frame, used by Run and by the pointer calls.</summary>
		public static float FrameTime = 1f / 60f;
		/// <summary>The scenes loaded so far, by name, in order.</summary>
		public static readonly List<string> LoadedScenes = new List<string>();

		internal static bool BuildingAsset;

		static Host() { Reset(); }

		/// <summary>Clears every object, scene, prefab, tween and preference.</summary>
		public static void Reset()
		{
			// what the last run left behind is gone: singletons that test for null make themselves anew
			foreach (var go in s_objects) { go.m_destroyed = true; foreach (var c in go.m_components) c.m_destroyed = true; }
			foreach (var a in s_assets.Values) if (a is GameObject g) { g.m_destroyed = true; foreach (var c in g.m_components) c.m_destroyed = true; }
			Messenger.Reset();
			s_objects.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroys.Clear(); s_deferred.Clear();
			s_sceneBuilders.Clear(); s_prefabBuilders.Clear(); s_assets.Clear(); s_loads.Clear(); s_scenes.Clear();
			LoadedScenes.Clear();
			s_deferDepth = 0; s_pointer = null; s_mouseTarget = null; BuildingAsset = false;
			s_keepScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, handle = ++s_sceneHandle };
			s_activeScene = s_creationScene = new SceneData { name = "", buildIndex = -1, handle = ++s_sceneHandle };
			s_scenes.Add(s_activeScene);
			Time.Reset(); Physics2D.Reset(); PlayerPrefs.DeleteAll(); Input.Reset(); Application.Reset(); Camera.s_main = null;
			AudioListener.volume = 1; AudioListener.pause = false;
			SceneManager.ResetEvents();
			DG.Tweening.DOTween.HostReset();
		}

		// ---- registration by the host's part (tests, example) ----

		/// <summary>Registers a scene: loading it runs the builder, which creates the scene's objects.</summary>
		public static void RegisterScene(string name, Action build, int buildIndex = -1)
		{
			s_sceneBuilders[name] = (build, buildIndex >= 0 ? buildIndex : s_sceneBuilders.Count);
		}
		/// <summary>Registers a prefab by its Resources path; the builder runs once, at the first load.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build) { s_prefabBuilders[path] = build; s_assets.Remove(path); }

		/// <summary>Runs one frame.</summary>
		public static void Step() => Step(FrameTime);
		public static void Step(float dt)
		{
			Time.Advance(dt);
			ProcessLoads();
			ForEachBehaviour(mb => mb.enabled && !mb.m_started && mb.m_awoken, mb => { mb.m_started = true; Call(mb, "Start", null, false); });
			// FixedUpdate and 2D physics run exactly once per Step with the frame's delta time,
			// while Unity runs them zero or more times per frame at the fixed time step.
			ForEachBehaviour(mb => mb.enabled && mb.m_started, mb => Call(mb, "FixedUpdate", null, false));
			Physics2D.Simulate(Time.deltaTime);
			var pointer = s_pointer; s_pointer = null; pointer?.Invoke();
			ForEachBehaviour(mb => mb.enabled && mb.m_started, mb => Call(mb, "Update", null, false));
			RunInvokes();
			RunCoroutines();
			DG.Tweening.DOTween.HostUpdate(Time.deltaTime);
			ForEachBehaviour(mb => mb.enabled && mb.m_started, mb => Call(mb, "LateUpdate", null, false));
			foreach (var d in s_destroys.Where(d => d.time <= Time.time).ToList()) { s_destroys.Remove(d); if (d.obj) DestroyNow(d.obj); }
			Input.EndFrame();
		}
		/// <summary>Runs frames for the given seconds of game time.</summary>
		public static void Run(float seconds)
		{
			float end = Time.unscaledTime + seconds - FrameTime / 2;
			while (Time.unscaledTime < end) Step(FrameTime);
		}

		// ---- pointer input ----

		/// <summary>Finger down at a world point: OnMouseDown on the collider hit there, and Input's mouse button.</summary>
		public static void PointerDown(Vector3 world) => Pointer(world, 0);
		public static void PointerMove(Vector3 world) => Pointer(world, 1);
		public static void PointerUp(Vector3 world) => Pointer(world, 2);
		static void Pointer(Vector3 world, int phase)
		{
			Input.SetPointer(Camera.main.WorldToScreenPoint(world), phase);
			s_pointer = () =>
			{
				if (phase == 0)
				{
					// Only 2D colliders under the point are tested, while Unity's mouse messages
					// also reach 3D colliders hit by a ray from the camera.
					var hit = Physics2D.PointHits(world).FirstOrDefault();
					s_mouseTarget = hit ? hit.gameObject : null;
					if (s_mouseTarget) s_mouseTarget.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
				}
				else if (s_mouseTarget)
				{
					var target = s_mouseTarget;
					// OnMouseDrag comes once per PointerMove here, while Unity sends it every
					// frame the button stays down; OnMouseEnter, OnMouseOver and OnMouseExit are
					// never sent here.
					if (phase == 1) target.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
					else
					{
						s_mouseTarget = null;
						target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
						if (target && Physics2D.PointHits(world).Any(c => c.gameObject == target))
							target.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
					}
				}
			};
			Step(FrameTime);
		}
		/// <summary>Drags a world sprite from where it is to a world point, in frames.</summary>
		public static void DragSprite(GameObject go, Vector3 to, int steps = 6)
		{
			Vector3 from = go.transform.position;
			PointerDown(from);
			for (int i = 1; i <= steps; i++) PointerMove(Vector3.Lerp(from, to, (float)i / steps));
			PointerUp(to);
		}
		/// <summary>Tilts the device: what Input.acceleration reads.</summary>
		public static void Tilt(Vector3 acceleration) => Input.acceleration = acceleration;
		/// <summary>Taps a world point: down then up.</summary>
		public static void Tap(Vector3 world) { PointerDown(world); PointerUp(world); }

		/// <summary>What the EventSystem sends for a click on a UI object: pointer down, up and click.</summary>
		public static void Click(GameObject ui)
		{
			// Events go straight to this object or its nearest handling parent with no raycast,
			// while Unity's EventSystem sends them to the topmost raycast target at that screen
			// point, so a covered object would not get them there.
			var data = new PointerEventData() { position = Camera.main.WorldToScreenPoint(ui.transform.position) };
			data.pressPosition = data.position;
			data.pointerPress = Execute<IPointerDownHandler>(ui, h => h.OnPointerDown(data));
			Execute<IPointerUpHandler>(ui, h => h.OnPointerUp(data));
			Execute<IPointerClickHandler>(ui, h => h.OnPointerClick(data));
			Step(FrameTime);
		}
		/// <summary>What the EventSystem sends for a drag of a UI object to a world point.</summary>
		public static void DragUI(GameObject ui, Vector3 to, int steps = 6)
		{
			Vector3 from = ui.transform.position;
			var cam = Camera.main;
			var data = new PointerEventData() { position = cam.WorldToScreenPoint(from) };
			data.pressPosition = data.position;
			data.pointerPress = Execute<IPointerDownHandler>(ui, h => h.OnPointerDown(data));
			Step(FrameTime);
			data.pointerDrag = Execute<IBeginDragHandler>(ui, h => h.OnBeginDrag(data));
			for (int i = 1; i <= steps; i++)
			{
				Vector2 p = cam.WorldToScreenPoint(Vector3.Lerp(from, to, (float)i / steps));
				data.delta = p - data.position; data.position = p;
				Execute<IDragHandler>(data.pointerDrag ?? ui, h => h.OnDrag(data));
				Step(FrameTime);
			}
			Execute<IEndDragHandler>(data.pointerDrag ?? ui, h => h.OnEndDrag(data));
			Execute<IPointerUpHandler>(ui, h => h.OnPointerUp(data));
			Step(FrameTime);
		}
		static GameObject Execute<T>(GameObject go, Action<T> send) where T : class
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				var handlers = t.gameObject.m_components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
				if (handlers.Count == 0) continue;
				foreach (var h in handlers) send(h);
				return t.gameObject;
			}
			return null;
		}

		// ---- objects and the lifecycle ----

		internal static IEnumerable<GameObject> LiveObjects() => s_objects.Where(g => !g.m_destroyed && !g.m_isAsset).ToList();

		internal static void Register(GameObject go)
		{
			go.m_scene = new Scene(s_creationScene ?? s_activeScene);
			s_objects.Add(go);
		}

		internal static void ComponentAdded(Component c)
		{
			InitSerialized(c);
			if (c is MonoBehaviour && c.gameObject.activeInHierarchy) Activate(c.gameObject, false);
		}

		internal static void ChangeActive(GameObject go, Action change)
		{
			var before = Subtree(go).Select(g => (g, g.activeInHierarchy)).ToList();
			change();
			foreach (var (g, was) in before)
			{
				bool now = g.activeInHierarchy;
				if (!was && now) Activate(g, false);
				else if (was && !now) Deactivate(g);
			}
		}

		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (var c in go.transform.Children) foreach (var g in Subtree(c.gameObject)) yield return g;
		}

		static void Activate(GameObject go, bool flushing)
		{
			if (s_deferDepth > 0 && !flushing) { if (!s_deferred.Contains(go)) s_deferred.Add(go); return; }
			foreach (var c in go.m_components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
				if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake", null, false); }
				if (mb.enabled && !mb.m_enableCalled && go.activeInHierarchy) { mb.m_enableCalled = true; Call(mb, "OnEnable", null, false); }
			}
		}

		static void Deactivate(GameObject go)
		{
			foreach (var c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour mb)) continue;
				StopCoroutines(mb, x => true);
				if (mb.m_enableCalled) { mb.m_enableCalled = false; Call(mb, "OnDisable", null, false); }
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !mb.m_awoken || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabled && !mb.m_enableCalled) { mb.m_enableCalled = true; Call(mb, "OnEnable", null, false); }
			else if (!mb.enabled && mb.m_enableCalled) { mb.m_enableCalled = false; Call(mb, "OnDisable", null, false); }
		}

		/// <summary>Runs an action with Awake/OnEnable held back until it ends, as a scene load does.</summary>
		internal static void Deferred(Action build)
		{
			s_deferDepth++;
			try { build(); }
			finally { s_deferDepth--; }
			if (s_deferDepth == 0)
			{
				var list = s_deferred.ToList();
				s_deferred.Clear();
				foreach (var root in list)
					foreach (var g in Subtree(root).ToList())
						if (!g.m_destroyed && g.activeInHierarchy) Activate(g, true);
			}
		}

		static void ForEachBehaviour(Func<MonoBehaviour, bool> when, Action<MonoBehaviour> run)
		{
			foreach (var go in LiveObjects())
				foreach (var c in go.m_components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_destroyed && go.activeInHierarchy && when(mb)) run(mb);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (s_methods.TryGetValue((type, name), out var m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
			return s_methods[(type, name)] = m;
		}

		/// <summary>Calls a message method by name, as Unity does (any access; an IEnumerator result runs as a coroutine).</summary>
		internal static bool Call(MonoBehaviour mb, string name, object arg, bool withArg)
		{
			var m = FindMethod(mb.GetType(), name);
			if (m == null) return false;
			object result;
			try
			{
				var ps = m.GetParameters();
				result = m.Invoke(mb, ps.Length == 0 ? null : new[] { withArg ? arg : (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) });
			}
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			if (result is IEnumerator routine) StartCoroutine(mb, routine, name);
			return true;
		}

		internal static void ScheduleDestroy(Object obj, float t) => s_destroys.Add((obj, Time.time + t));

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				foreach (var child in go.transform.Children) DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy;
				foreach (var c in go.m_components.ToArray()) DestroyComponent(c, active);
				go.transform.parent?.m_children.Remove(go.transform);
				go.m_destroyed = true;
				s_objects.Remove(go);
				if (s_mouseTarget == go) s_mouseTarget = null;
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c) { DestroyComponent(c, c.gameObject.activeInHierarchy); c.gameObject.m_components.Remove(c); }
			else obj.m_destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.m_destroyed) return;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb, x => true);
				CancelInvoke(mb, null);
				if (mb.m_enableCalled && active) { mb.m_enableCalled = false; Call(mb, "OnDisable", null, false); }
				c.m_destroyed = true;
				if (mb.m_awoken) Call(mb, "OnDestroy", null, false);
			}
			c.m_destroyed = true;
		}

		internal static void KeepOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			foreach (var g in Subtree(go.transform.root.gameObject)) g.m_scene = new Scene(s_keepScene);
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? at)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is Component comp)
			{
				var copy = (GameObject)Clone(comp.gameObject, parent, worldStays, at);
				return copy.m_components[comp.gameObject.m_components.IndexOf(comp)];
			}
			if (!(original is GameObject source))
			{
				var o = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, o, new Dictionary<object, object>(), true);
				o.name = original.name + "(Clone)";
				return o;
			}
			GameObject result = null;
			Deferred(() =>
			{
				var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				bool asset = BuildingAsset;
				BuildingAsset = false;
				try { result = CloneTree(source, map); }
				finally { BuildingAsset = asset; }
				foreach (var pair in map.ToList())
					if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map, IsEngine(from.GetType()));
				result.name = source.name + "(Clone)";
				if (parent != null) result.transform.SetParent(parent, worldStays);
				if (at.HasValue) { result.transform.position = at.Value.pos; result.transform.rotation = at.Value.rot; }
				if (result.activeInHierarchy) Activate(result, false);
			});
			return result;
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			go.m_active = source.m_active;
			var st = source.transform;
			if (st is RectTransform srt)
			{
				var rt = go.AddComponent<RectTransform>();
				rt.sizeDelta = srt.sizeDelta; rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax; rt.pivot = srt.pivot;
			}
			go.transform.localPosition = st.localPosition; go.transform.localRotation = st.localRotation; go.transform.localScale = st.localScale;
			map[source] = go; map[st] = go.transform;
			foreach (var c in source.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.Attach(go);
				InitSerialized(nc);
				go.m_components.Add(nc);
				map[c] = nc;
			}
			foreach (var child in st.Children)
			{
				SetParentRaw(CloneTree(child.gameObject, map).transform, go.transform);
			}
			return go;
		}
		static void SetParentRaw(Transform child, Transform parent)
		{
			typeof(Transform).GetField("m_parent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(child, parent);
			parent.m_children.Add(child);
		}

		static bool IsEngine(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

		static readonly HashSet<Type> s_baseTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(MonoBehaviour) };

		static void CopyFields(object from, object to, Dictionary<object, object> map, bool all)
		{
			if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
			for (Type t = from.GetType(); t != null && !s_baseTypes.Contains(t) && t != typeof(Behaviour); t = t.BaseType)
			{
				bool engine = all || IsEngine(t);
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !engine) continue;
					if (!engine && !((f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField)))) continue;
					if (!engine && !Serializable(f.FieldType)) continue;
					f.SetValue(to, Remap(f.GetValue(from), map, engine));
				}
			}
		}

		// Unity's serializer gives a script's serialized fields a value: empty lists and arrays, "" for strings
		static void InitSerialized(object o)
		{
			for (Type t = o.GetType(); t != null && !IsEngine(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.GetValue(o) != null || !((f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType)) continue;
					// Fields of a custom serializable class type stay null here, while Unity's
					// serializer gives such a field a new instance.
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(o, "");
					else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
				}
		}

		static bool Serializable(Type t)
		{
			// Every struct counts here, while Unity's serializer takes its own built-in structs
			// and custom ones only when marked [Serializable].
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object Remap(object value, Dictionary<object, object> map, bool engine)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return value;
				case Array a:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map, engine), i);
					return arr;
				case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var nl = (IList)Activator.CreateInstance(value.GetType());
					foreach (var e in list) nl.Add(Remap(e, map, engine));
					return nl;
			}
			var type = value.GetType();
			if (type.IsValueType || engine || !type.IsSerializable) return value;
			var copy = Activator.CreateInstance(type, true);
			CopyFields(value, copy, map, false);
			return copy;
		}

		// ---- scenes ----

		internal static AsyncOperation RequestLoad(string name, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			if (!s_sceneBuilders.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return op;
			}
			s_loads.Add(new PendingLoad { name = name, mode = mode, op = op });
			return op;
		}
		internal static string SceneName(int buildIndex) => s_sceneBuilders.FirstOrDefault(p => p.Value.index == buildIndex).Key;

		static void ProcessLoads()
		{
			while (s_loads.Count > 0)
			{
				var load = s_loads[0];
				s_loads.RemoveAt(0);
				// Each queued load completes within this one step: building, Awake and OnEnable,
				// and sceneLoaded. A Unity asynchronous load may span several frames.
				var (build, index) = s_sceneBuilders[load.name];
				if (load.mode == LoadSceneMode.Single)
				{
					foreach (var go in LiveObjects().Where(g => g.transform.parent == null && g.m_scene.m_data != s_keepScene))
						if (!go.m_destroyed) DestroyNow(go);
					foreach (var s in s_scenes) s.loaded = false;
					s_scenes.Clear();
				}
				var data = new SceneData { name = load.name, buildIndex = index, handle = ++s_sceneHandle };
				s_scenes.Add(data);
				if (load.mode == LoadSceneMode.Single) s_activeScene = data;
				var previous = s_creationScene;
				s_creationScene = data;
				try { Deferred(build); }
				finally { s_creationScene = previous == null || !s_scenes.Contains(previous) ? null : previous; }
				LoadedScenes.Add(load.name);
				load.op.Finish();
				SceneManager.RaiseLoaded(new Scene(data), load.mode);
			}
		}

		internal static void UnloadScene(string name)
		{
			var data = s_scenes.FirstOrDefault(s => s.name == name);
			if (data == null) return;
			foreach (var go in LiveObjects().Where(g => g.transform.parent == null && g.m_scene.m_data == data))
				if (!go.m_destroyed) DestroyNow(go);
			data.loaded = false;
			s_scenes.Remove(data);
			if (s_activeScene == data && s_scenes.Count > 0) s_activeScene = s_scenes[0];
		}

		internal static GameObject[] SceneRoots(SceneData data) =>
			LiveObjects().Where(g => g.transform.parent == null && g.m_scene.m_data == data).ToArray();

		// ---- assets ----

		internal static Object LoadAsset(string path, Type type)
		{
			if (s_prefabBuilders.TryGetValue(path, out var build))
			{
				if (!s_assets.TryGetValue(path, out var asset) || !asset)
				{
					BuildingAsset = true;
					try { asset = build(); }
					finally { BuildingAsset = false; }
					s_assets[path] = asset;
				}
				var prefab = (GameObject)asset;
				if (type == null || type == typeof(Object) || type == typeof(GameObject)) return prefab;
				return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
			}
			if (type == typeof(GameObject) || (type != null && typeof(Component).IsAssignableFrom(type))) return null;
			string folder = path.Contains("/") ? path : "";
			// With no type given, the asset kind is guessed from folder names in the path, while
			// Unity's Resources.Load returns whatever asset the path holds.
			if (type == null || type == typeof(Object))
				type = folder.Contains("Prefab/") ? null : folder.Contains("Material/") ? typeof(Material) : typeof(Texture2D);
			if (type == null) return null;
			string key = type.Name + ":" + path;
			// A path with no asset still yields a made-up one, cached per type and path: a white
			// 4×4 texture or sprite, an empty material, or a one-second mono clip. Unity's
			// Resources.Load returns null there.
			if (!s_assets.TryGetValue(key, out var placeholder))
			{
				string name = path.Substring(path.LastIndexOf('/') + 1);
				if (type == typeof(Sprite)) placeholder = Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
				else if (type == typeof(Material)) placeholder = new Material((Shader)null);
				else if (type == typeof(AudioClip)) placeholder = AudioClip.Create(name, 44100, 1, 44100, false);
				else placeholder = new Texture2D(4, 4);
				placeholder.name = name;
				s_assets[key] = placeholder;
			}
			return placeholder;
		}

		// ---- coroutines and invokes ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = owner, m_methodName = name, m_root = routine };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in s_coroutines.Where(c => c.m_owner == (object)owner && which(c)).ToList()) { c.m_done = true; s_coroutines.Remove(c); }
		}

		static void Advance(Coroutine co)
		{
			co.m_wait = null;
			while (co.m_stack.Count > 0 && !co.m_done)
			{
				var top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch { co.m_done = true; s_coroutines.Remove(co); throw; }
				if (!more) { co.m_stack.Pop(); continue; }
				object cur = top.Current;
				if (cur is IEnumerator nested) { co.m_stack.Push(nested); continue; }
				co.m_wait = cur;
				if (cur is WaitForSeconds w) co.m_waitUntil = Time.time + w.m_seconds;
				return;
			}
			co.m_done = true;
			s_coroutines.Remove(co);
		}

		static void RunCoroutines()
		{
			foreach (var co in s_coroutines.ToList())
			{
				if (co.m_done) continue;
				if (!co.m_owner || !co.m_owner.gameObject.activeInHierarchy) { co.m_done = true; s_coroutines.Remove(co); continue; }
				bool ready;
				switch (co.m_wait)
				{
					case WaitForSeconds _: ready = Time.time >= co.m_waitUntil - 1e-5f; break;
					case Coroutine other: ready = other.m_done; break;
					case AsyncOperation op: ready = op.isDone; break;
					// A value not named here, such as null, resumes at the next frame's coroutine
					// pass; there is no end-of-frame pass like the one Unity runs for
					// WaitForEndOfFrame.
					default: ready = true; break;
				}
				if (ready) Advance(co);
			}
		}

		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat) =>
			s_invokes.Add(new Invocation { mb = mb, name = name, time = Time.time + time, repeat = repeat });
		internal static void CancelInvoke(MonoBehaviour mb, string name) =>
			s_invokes.RemoveAll(i => i.mb == (object)mb && (name == null || i.name == name));
		internal static bool IsInvoking(MonoBehaviour mb, string name) =>
			s_invokes.Any(i => i.mb == (object)mb && (name == null || i.name == name));

		static void RunInvokes()
		{
			foreach (var inv in s_invokes.Where(i => i.time <= Time.time + 1e-5f).ToList())
			{
				if (!s_invokes.Contains(inv)) continue;
				if (inv.repeat > 0) inv.time += inv.repeat; else s_invokes.Remove(inv);
				if (inv.mb && inv.mb.gameObject.activeInHierarchy) Call(inv.mb, inv.name, null, false);
			}
		}
	}
}
