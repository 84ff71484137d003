// Stand-in for the Unity engine: Debug, Application, PlayerPrefs, Screen, Input and the inert device, rendering,
// physics, animation and audio components (present for the game's calls, doing nothing visible).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Engine services run without a device: folders come from the GAME_DATA_DIR setting, prefs sit
	/// in a JSON file, screen and platform are fixed, and most components only hold their
	/// properties.
	/// </summary>
	public class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogFormat(string format, params object[] args) { Console.WriteLine(format, args); }
	}

	public enum RuntimePlatform { Android = 11 }
	public enum ThreadPriority { Low, BelowNormal, Normal, High = 4 }

	public class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Always reports Android, whichever machine runs the code.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		public static string persistentDataPath { get { return Dir(""); } }
		public static string temporaryCachePath { get { return Dir("cache"); } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		internal static string Dir(string sub)
		{
			string root = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			if (string.IsNullOrEmpty(root)) root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".catslot");
			string d = Path.Combine(root, sub);
			Directory.CreateDirectory(d);
			return d;
		}
	}

	/// <summary>Kept in prefs.json in the data folder (GAME_DATA_DIR); written by Save().</summary>
	public class PlayerPrefs
	{
		static Dictionary<string, string> s_Data;
		static Dictionary<string, string> Data
		{
			get
			{
				if (s_Data != null) return s_Data;
				string f = Path.Combine(Application.Dir(""), "prefs.json");
				// Every value is kept as a string, so GetInt or GetFloat can read a key written by
				// SetString, where Unity keeps the types apart and returns the default.
				s_Data = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : new Dictionary<string, string>();
				return s_Data;
			}
		}
		internal static void Reset() { s_Data = null; }

		public static void SetString(string key, string value) { Data[key] = value ?? ""; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Data.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Data[key] = value.ToString(); }
		public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
		public static void SetFloat(string key, float value) { Data[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Data.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
		}
		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static void DeleteKey(string key) { Data.Remove(key); }
		public static void DeleteAll() { Data.Clear(); }
		/// <summary>
		/// Only this call writes the file; unlike Unity, nothing saves the prefs when the program
		/// quits.
		/// </summary>
		public static void Save() { File.WriteAllText(Path.Combine(Application.Dir(""), "prefs.json"), JsonSerializer.Serialize(Data)); }
	}

	public class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
	}

	public class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Device"; } }
		public static string operatingSystem { get { return "Android OS 6.0 / API-23"; } }
	}

	public class QualitySettings : Object
	{
		public static int vSyncCount { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>No touch and no mouse: the host's taps go through NGUI's click path instead.</summary>
	public class Input
	{
		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		// A screen touch (the host's "tap screen"): pressed during the next frame, released in the one after
		static int s_PressFrame = -2;
		public static void Touch() { s_PressFrame = Time.frameCount + 1; }
		internal static void Reset() { s_PressFrame = -2; }
		/// <summary>
		/// Unlike Unity, where the button stays down while held, a press from Touch is down for
		/// exactly one frame and released on the next.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && Time.frameCount == s_PressFrame; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == s_PressFrame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Time.frameCount == s_PressFrame + 1; }
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			// Falls back to an object named MainCamera, which Unity's tag lookup does not do.
			get { GameObject go = GameObject.FindGameObjectWithTag("MainCamera") ?? GameObject.Find("MainCamera"); return go?.GetComponent<Camera>(); }
		}
		public float fieldOfView { get; set; } = 60f;
		public float orthographicSize { get; set; } = 1f;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		/// <summary>
		/// Maps as if the camera were orthographic and filled the screen; fieldOfView and rect play
		/// no part.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p);
			float s = Screen.height / (2f * orthographicSize);
			return new Vector3(Screen.width / 2f + l.x * s, Screen.height / 2f + l.y * s, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float s = (2f * orthographicSize) / Screen.height;
			return transform.TransformPoint(new Vector3((p.x - Screen.width / 2f) * s, (p.y - Screen.height / 2f) * s, p.z));
		}
	}

	public class Material : Object { public Color color { get; set; } = Color.white; }
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public Material material { get { return m_Material ?? (m_Material = new Material { name = name }); } set { m_Material = value; } }
		Material m_Material;
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer { public Color color { get; set; } = Color.white; }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}
	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
	}
	public class Collider2D : Behaviour { }
	public struct RaycastHit { public Collider collider { get; set; } }
	public class BoxCollider2D : Collider2D { }

	public struct AnimatorStateInfo { public float length { get; set; } }
	public class Animator : Behaviour
	{
		public float speed { get; set; } = 1f;
		public void SetTrigger(string name) { }
		public void ResetTrigger(string name) { }
		public void SetInteger(string name, int value) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
	}

	public class ParticleSystem : Component
	{
		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float time { get; set; }
		public void Simulate(float t, bool withChildren, bool restart) { time = restart ? t : time + t; }
	}

	public enum FFTWindow { Rectangular }
	/// <summary>Clips are blank: a one-shot ends at once, a looping one plays until stopped.</summary>
	public class AudioSource : Behaviour
	{
		bool m_Playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get { return m_Playing && loop && clip != null; } }
		public void Play() { m_Playing = true; }
		public void Stop() { m_Playing = false; }
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
	}
	public class AudioListener : Behaviour
	{
		public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
	}

	public class Canvas : Behaviour { }
	public class CanvasRenderer : Component { }

	/// <summary>No Java runtime here: like Unity off-Android, every call fails.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { throw new Exception("AndroidJavaObject: Java is only available on Android"); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { throw new Exception("Java is only available on Android"); }
		public FieldType Get<FieldType>(string fieldName) { throw new Exception("Java is only available on Android"); }
		public FieldType GetStatic<FieldType>(string fieldName) { throw new Exception("Java is only available on Android"); }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
