// Stand-in for Unity's runtime services: Time, Input, Screen, Application, PlayerPrefs, Debug, Resources,
// attributes, audio and the Android bridge. Not Unity: values are kept in memory and driven by UnityEngine.Host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeScale { get; set; } = 1;
		internal static void Reset() { time = deltaTime = unscaledTime = 0; timeScale = 1; }
		internal static void Advance(float dt)
		{
			unscaledTime += dt;
			deltaTime = dt * timeScale; time += deltaTime;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	/// <summary>
	/// Only one pointer, button 0, exists. Unlike Unity on desktop, a mouse press also shows as one
	/// touch, and a held touch reports Moved even when still, where Unity gives Stationary.
	/// </summary>
	public static class Input
	{
		static bool s_down, s_up, s_held;
		static Vector2 s_last;
		public static Vector3 acceleration { get; internal set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButtonDown(int button) => button == 0 && s_down;
		public static bool GetMouseButtonUp(int button) => button == 0 && s_up;
		public static bool GetMouseButton(int button) => button == 0 && (s_held || s_down);
		public static int touchCount => s_down || s_held || s_up ? 1 : 0;
		public static Touch GetTouch(int index) => new Touch
		{
			position = mousePosition, deltaPosition = (Vector2)mousePosition - s_last, tapCount = 1,
			phase = s_down ? TouchPhase.Began : s_up ? TouchPhase.Ended : TouchPhase.Moved
		};
		public static Touch[] touches => touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) };

		internal static void Reset() { s_down = s_up = s_held = false; acceleration = Vector3.zero; mousePosition = Vector3.zero; multiTouchEnabled = true; }
		internal static void SetPointer(Vector3 screen, int phase)
		{
			s_last = mousePosition;
			mousePosition = screen;
			if (phase == 0) { s_down = true; s_held = true; }
			else if (phase == 2) { s_up = true; s_held = false; }
		}
		internal static void EndFrame() { s_down = s_up = false; s_last = mousePosition; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		/// <summary>The URLs the game asked to open, in order (not Unity: a record for the host).</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static int targetFrameRate { get; set; } = -1;
		public static bool isPlaying => true;
		public static bool isEditor => platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor;
		/// <summary>
		/// This value is fixed, unlike Unity, which returns the version set in the player settings.
		/// </summary>
		public static string version => "1.0";
		public static void OpenURL(string url) => OpenedURLs.Add(url);
		internal static void Reset() { OpenedURLs.Clear(); platform = RuntimePlatform.Android; targetFrameRate = -1; }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue = 0) => s_values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => s_values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => s_values[key] = value;
		public static void SetString(string key, string value) => s_values[key] = value;
		public static bool HasKey(string key) => s_values.ContainsKey(key);
		public static void DeleteAll() => s_values.Clear();
		/// <summary>
		/// This does nothing: values live only in memory for this process, whereas Unity writes
		/// them to disk.
		/// </summary>
		public static void Save() { }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>Not Unity: where log lines go (null: nowhere).</summary>
		public static Action<LogType, string> Sink;
		public static void Log(object message) => Sink?.Invoke(LogType.Log, message?.ToString());
		public static void LogWarning(object message) => Sink?.Invoke(LogType.Warning, message?.ToString());
		public static void LogError(object message) => Sink?.Invoke(LogType.Error, message?.ToString());
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		/// <summary>
		/// A false condition is ignored, unlike Unity, which logs an assertion error.
		/// </summary>
		public static void Assert(bool condition) { }
	}

	public static class Resources
	{
		public static Object Load(string path) => Host.LoadAsset(path, null);
		public static Object Load(string path, Type type) => Host.LoadAsset(path, type);
		public static T Load<T>(string path) where T : Object => Host.LoadAsset(path, typeof(T)) as T;
	}

	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { public MultilineAttribute(int lines = 3) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
	}

	public sealed class AudioSource : Behaviour
	{
		float m_playStart = -1;
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public float time => isPlaying ? Time.unscaledTime - m_playStart : 0;
		public bool isPlaying => m_playStart >= 0 && clip != null && gameObject.activeInHierarchy && (loop || Time.unscaledTime - m_playStart < clip.length);
		public void Play() { m_playStart = Time.unscaledTime; }
		/// <summary>
		/// The delay is ignored, whereas Unity starts the clip after that many samples.
		/// </summary>
		public void Play(ulong delay) => Play();
		public void Stop() { m_playStart = -1; }
		/// <summary>
		/// Unlike Unity, which keeps the play position so playback can resume, this forgets it, as
		/// Stop does.
		/// </summary>
		public void Pause() { m_playStart = -1; }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1;
		public static bool pause { get; set; }
	}

	public class AndroidJavaObject : IDisposable
	{
		internal static readonly Dictionary<string, object> s_statics = new Dictionary<string, object>();
		public AndroidJavaObject(string className, params object[] args) { }
		/// <summary>
		/// Fields are looked up by name alone in one shared table, whatever the class, and no Java
		/// code runs.
		/// </summary>
		public T GetStatic<T>(string fieldName) => s_statics.TryGetValue(fieldName, out var v) ? (T)v : default;
		public T Get<T>(string fieldName) => GetStatic<T>(fieldName);
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) => default;
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => default;
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
