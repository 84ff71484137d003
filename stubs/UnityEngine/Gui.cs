// Stand-in for the Unity engine: immediate-mode GUI (GUI, GUILayout) for the debug menus. Nothing is drawn; the
// buttons drawn in each OnGUI pass are recorded, and the host can press one by its label for the next pass.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI
	{
		static readonly List<string> s_Drawing = new List<string>();
		static string s_Press;
		/// <summary>Button labels drawn in the last OnGUI pass.</summary>
		public static List<string> LastButtons { get; private set; } = new List<string>();
		/// <summary>The button with this label returns true once, in the next OnGUI pass.</summary>
		public static void PressNext(string label) { s_Press = label; }

		internal static void BeginPass() { s_Drawing.Clear(); }
		internal static void EndPass() { LastButtons = new List<string>(s_Drawing); }
		internal static void Reset() { s_Drawing.Clear(); LastButtons = new List<string>(); s_Press = null; }
		internal static bool Pressed(string label)
		{
			s_Drawing.Add(label);
			if (s_Press == null || s_Press != label) return false;
			s_Press = null;
			return true;
		}

		public delegate void WindowFunction(int id);
		public static GUISkin skin { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		/// <summary>
		/// The window function runs at once, inside this call, while Unity runs window functions
		/// later in the OnGUI pass.
		/// </summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { func(id); return clientRect; }
		public static void DragWindow(Rect position) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static int SelectionGrid(Rect position, int selected, GUIContent[] content, int xCount, GUIStyle style)
		{
			for (int i = 0; i < content.Length; i++) if (Pressed(content[i].text)) selected = i;
			return selected;
		}
	}

	public class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
		{
			for (int i = 0; i < texts.Length; i++) if (GUI.Pressed(texts[i])) selected = i;
			return selected;
		}
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Space(float pixels) { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
	}

	public sealed class GUILayoutOption { }

	public class GUIStyle
	{
		public static implicit operator GUIStyle(string str) { return new GUIStyle(); }
		/// <summary>
		/// Always 20 here; Unity measures the content's text at the given width.
		/// </summary>
		public float CalcHeight(GUIContent content, float width) { return 20f; }
	}

	public sealed class GUISkin : ScriptableObject { }
	public class ScriptableObject : Object { }

	public class GUIContent
	{
		public string text = "";
	}

	public class GUIUtility
	{
		public static int hotControl { get; set; }
		/// <summary>
		/// Returns the hint itself; Unity hands out a distinct ID for each control.
		/// </summary>
		public static int GetControlID(int hint, FocusType focus) { return hint; }
	}

	public class Event
	{
		public static Event current { get; } = new Event();
		public Vector2 mousePosition { get; set; }
		/// <summary>
		/// Always Repaint here; Unity gives the type of the event being processed.
		/// </summary>
		public EventType GetTypeForControl(int controlID) { return EventType.Repaint; }
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, Repaint = 7 }
	public enum FocusType { Passive = 2 }
}
