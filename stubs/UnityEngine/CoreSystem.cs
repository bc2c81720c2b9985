// Stand-in for UnityEngine's Time, Input, Screen, Application, Debug, PlayerPrefs, Resources, SceneManager and the
// script attributes (Unity 5.x), headless. Input and Screen get setters for the host; PlayerPrefs live in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		internal static float frameTime, frameDelta = 0.02f;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static float deltaTime { get { return Engine.inFixed ? fixedDeltaTime : frameDelta; } }
		public static float time { get { return Engine.inFixed ? fixedTime : frameTime; } }
		public static float fixedTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		internal static void Reset()
		{
			frameTime = 0; frameDelta = 0.02f; fixedDeltaTime = 0.02f; timeScale = 1f;
			fixedTime = 0; unscaledTime = 0; unscaledDeltaTime = 0; realtimeSinceStartup = 0; frameCount = 0;
		}
	}

	/// <summary>
	/// Only three phases exist here; Unity's TouchPhase also has Ended and Canceled, so a touch
	/// can't be reported as lifted.
	/// </summary>
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public static class Input
	{
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
		static bool[] mouse = new bool[3], lastMouse = new bool[3];
		static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out var v) ? v : 0f; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }
		public static bool GetMouseButton(int button) { return mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return mouse[button] && !lastMouse[button]; }
		public static bool GetMouseButtonUp(int button) { return !mouse[button] && lastMouse[button]; }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }

		// host side
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		public static void SetMouseButton(int button, bool down) { mouse[button] = down; }
		public static void SetTouches(params Touch[] list) { touchList = list ?? new Touch[0]; }

		internal static void EndFrame() { lastKeys = new HashSet<KeyCode>(keys); lastMouse = (bool[])mouse.Clone(); }
		internal static void Reset()
		{
			axes.Clear(); keys.Clear(); lastKeys.Clear(); mouse = new bool[3]; lastMouse = new bool[3];
			touchList = new Touch[0]; mousePosition = Vector3.zero;
		}
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 96f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		internal static void Reset() { width = 1280; height = 720; dpi = 96f; sleepTimeout = SleepTimeout.SystemSetting; }
	}

	public enum RuntimePlatform
	{
		WindowsPlayer = 2, Android = 11
	}

	public static class Application
	{
		static string defaultData = Path.Combine(AppContext.BaseDirectory, "Assets");
		static string defaultPersistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JGame");
		static string persistent = defaultPersistent;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static string dataPath { get; set; } = defaultData;
		/// <summary>
		/// Unity gives this path read-only; here setting it also drops the cached PlayerPrefs, so
		/// the next access reads PlayerPrefs.json from the new folder, or starts empty if there is
		/// none.
		/// </summary>
		public static string persistentDataPath { get { return persistent; } set { persistent = value; PlayerPrefs.Reset(true); } }
		public static int targetFrameRate { get; set; } = -1;
		internal static void Reset()
		{
			platform = RuntimePlatform.WindowsPlayer; dataPath = defaultData; targetFrameRate = -1;
			persistent = Path.Combine(Path.GetTempPath(), "jgame-" + Guid.NewGuid().ToString("N"));
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Write(message?.ToString() ?? "Null"); }
		/// <summary>
		/// Warnings and errors go out exactly as Log does, to Engine.logs and the console with no
		/// type or prefix, whereas Unity keeps a separate log type for each.
		/// </summary>
		public static void LogWarning(object message) { Write(message?.ToString() ?? "Null"); }
		public static void LogError(object message) { Write(message?.ToString() ?? "Null"); }
		/// <summary>
		/// The draw calls do nothing here; Unity shows these lines in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		static void Write(string s) { Engine.logs.Add(s); Console.WriteLine(s); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
					values = System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, object>();
				return values;
			}
		}
		internal static void Reset(bool fromFile = false) { values = fromFile ? null : new Dictionary<string, object>(); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		/// <summary>
		/// Each set or delete writes the whole JSON file through Save at once, whereas Unity keeps
		/// changes in memory until Save or quit; only strings are handled, with no int or float
		/// accessors.
		/// </summary>
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Values));
		}
	}

	public static class Resources
	{
		static object As(Object asset, Type type)
		{
			if (asset == null) return null;
			if (type.IsInstanceOfType(asset)) return asset;
			return asset is GameObject g && (typeof(Component).IsAssignableFrom(type) || type.IsInterface) ? g.GetComponent(type) : null;
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type) { return Engine.resources.TryGetValue(path, out var a) ? (Object)As(a, type) : null; }
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string prefix = string.IsNullOrEmpty(path) ? "" : path.TrimEnd('/') + "/";
			return Engine.resources.Where(p => p.Key.StartsWith(prefix)).Select(p => As(p.Value, typeof(T))).OfType<T>().ToArray();
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		/// <summary>
		/// There is no three-type constructor as Unity has, so m_Type2 is never set.
		/// </summary>
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.QueueLoad(sceneName, mode, false); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.QueueLoad(sceneName, mode, true); }
		public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
	}
}

namespace UnityEngine
{
	public enum TextAnchor { UpperRight = 2 }
}
