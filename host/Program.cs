// The start: does Unity's part for the boot scene (builds the objects it holds: scn_Boot, the
// PanelManager UI tree, the main camera), then runs the frame loop and reads commands on standard
// input, one a line: tap NAME-OR-PATH (tap screen: a touch anywhere), drag FROM TO, type NAME-OR-PATH TEXT, frames N, wait SECONDS, show, quit;
// NAME#N names the N-th of that name or path as show numbers them. Everything else is created by the game's own code (def.CommonInit and the classes it starts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Host
{
	static readonly string[] c_Panels = { "PanelLow", "PanelMid", "PanelHigh", "PanelMask", "PanelScript", "PanelTouch" };

	/// <summary>A fresh engine and game state, then the boot scene's objects; the game starts on the next frame.</summary>
	public static void Boot(defSystem.Scene p_InitScene = defSystem.Scene.NOTICE)
	{
		EngineLoop.Reset();
		def.ColdInit();
		GameInfo.SavePause(false);		// as in a new process: no save pause left by an earlier run's tutorial
		DialogPlayerStatus.touchDisable = false;	// nor the header's status/help lock of an earlier run's battle
		DialogPlayerStatus.isEnable = false;
		ButtonProxy.ColdInit();		// nor the touch/button locks and pauses a run left mid-script, mid-dialog or mid-battle
		TouchPad.isDisable = false;
		TouchDisable.isDisable = false;
		UIButtonTween.disableAll = false;
		UIButtonTween.clearOnClick();
		UIButtonTween.MaskTarget_Clear();
		UIButtonTween.MaskTarget_Ignore(false);
		TAMonoBehaviour.Continue();
		Loading.longLoading = false;
		def.c_bForceCommError = false;		// the debug menu's toggles
		def.c_DbgForceResoureVersionUp = false;
		SceneManager.sceneLoaded -= OnSceneLoaded;
		SceneManager.sceneLoaded += OnSceneLoaded;
		BuildUI();
		// A debug build's boot scene (TEST, TEST_NET, DESIGN) enters through DOWNLOAD: those scenes (and TEST_NET's battle) read bundles too.
		if (p_InitScene == defSystem.Scene.TEST || p_InitScene == defSystem.Scene.TEST_NET || p_InitScene == defSystem.Scene.DESIGN) { scn_Download.nextScene = p_InitScene; p_InitScene = defSystem.Scene.DOWNLOAD; }
		new GameObject("scn_Boot").AddComponent<scn_Boot>().initScene = p_InitScene;
	}

	/// <summary>Every scene file carried the UI tree (PanelManager keeps the first): a scene loaded after it was torn down gets it again.</summary>
	static void OnSceneLoaded(Scene p_Scene, LoadSceneMode p_Mode)
	{
		if (PanelManager.instance == null) BuildUI();
	}

	/// <summary>The main camera (if gone) and the PanelManager UI tree: panels with align managers, fades, the UI camera.</summary>
	static void BuildUI()
	{
		if (GameObject.Find("MainCamera") == null)
		{
			var mainCamera = new GameObject("MainCamera");
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>();
		}
		var root = new GameObject("PanelManager");
		root.AddComponent<UIRoot>();
		for (int i = 0; i < c_Panels.Length; i++)
		{
			GameObject panel = Child(root, c_Panels[i]);
			panel.AddComponent<UIPanel>().depth = i * 10;
			AlignManager align = panel.AddComponent<AlignManager>();
			align.alignTop = Child(panel, "AlignTop").AddComponent<UIWidget>();
			align.alignCenter = Child(panel, "AlignCenter").AddComponent<UIWidget>();
			align.alignBottom = Child(panel, "AlignBottom").AddComponent<UIWidget>();
		}
		foreach (string fade in new[] { "FadeUnder", "FadeOver" })
		{
			GameObject go = Child(root, fade);
			go.AddComponent<UISprite>();
			go.AddComponent<Fade>();
		}
		GameObject camera = Child(root, "Camera");
		camera.tag = "UICamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
		root.AddComponent<PanelManager>().dontDestroy = true;
	}

	static GameObject Child(GameObject p_Parent, string p_Name)
	{
		var go = new GameObject(p_Name);
		go.transform.SetParent(p_Parent.transform, false);
		return go;
	}

	public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

	/// <summary>The first (NAME#N: the N-th) active object whose name, or the end of whose path, is the given text; else the uGUI button showing that text.</summary>
	public static GameObject Find(string p_NameOrPath)
	{
		Match m = Regex.Match(p_NameOrPath, @"^(.+)#(\d+)$");
		string name = m.Success ? m.Groups[1].Value : p_NameOrPath;
		int n = m.Success ? int.Parse(m.Groups[2].Value) : 1;
		return UnityEngine.Object.FindObjectsOfType<Transform>()
			.Where(t => t.name == name || (name.Contains('/') && ("/" + PathOf(t)).EndsWith("/" + name))).ElementAtOrDefault(n - 1)?.gameObject
			?? UguiButtons().Where(b => UguiLabel(b) == name).ElementAtOrDefault(n - 1)?.gameObject;
	}

	static UnityEngine.UI.Button[] UguiButtons() => UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>();
	static string UguiLabel(UnityEngine.UI.Button b) => b.GetComponentsInChildren<UnityEngine.UI.Text>().FirstOrDefault()?.text;

	/// <summary>NGUI's click on that object, else the IMGUI button of that label in the next OnGUI pass; "screen" touches the screen (Input's mouse button for one frame).</summary>
	public static bool Tap(string p_NameOrPath)
	{
		GameObject go = Find(p_NameOrPath);
		IPointerUpHandler up = go?.GetComponents<MonoBehaviour>().OfType<IPointerUpHandler>().FirstOrDefault();
		IPointerClickHandler click = go?.GetComponents<MonoBehaviour>().OfType<IPointerClickHandler>().FirstOrDefault();
		if (p_NameOrPath == "screen") Input.Touch();
		else if (up != null || click != null) { var e = new PointerEventData(); (up as IPointerDownHandler)?.OnPointerDown(e); up?.OnPointerUp(e); click?.OnPointerClick(e); }
		else if (go != null) UICamera.Click(go);
		else if (GUI.LastButtons.Contains(p_NameOrPath)) GUI.PressNext(p_NameOrPath);
		else return false;
		return true;
	}

	/// <summary>NGUI's drag of the one object, let go over the other.</summary>
	public static bool Drag(string p_From, string p_To)
	{
		GameObject from = Find(p_From), to = Find(p_To);
		if (from != null && to != null) UICamera.Drag(from, to);
		return from != null && to != null;
	}

	/// <summary>The keyboard: the text typed into the input field of that name or path.</summary>
	public static bool Type(string p_NameOrPath, string p_Text)
	{
		UIInput input = Find(p_NameOrPath)?.GetComponents<UIInput>().FirstOrDefault();
		if (input != null) input.value = p_Text;
		return input != null;
	}

	/// <summary>One of the behaviours has a handler for the NGUI message (OnClick, OnDragStart, OnDragOver); each class is looked at once.</summary>
	static bool Takes(MonoBehaviour[] p_Behaviours, string p_Message) => p_Behaviours.Any(c => s_Takes.TryGetValue((c.GetType(), p_Message), out bool takes) ? takes
		: s_Takes[(c.GetType(), p_Message)] = c.GetType().GetMethod(p_Message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null);
	static readonly Dictionary<(Type, string), bool> s_Takes = new Dictionary<(Type, string), bool>();

	/// <summary>The active UI: each label's and uGUI text's text with its path, each clickable, draggable or drop object (a path that repeats numbered #N from its second on), each uGUI button by its text, the IMGUI buttons of the last frame.</summary>
	public static string Show()
	{
		var sb = new StringBuilder();
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (label.enabled && label.text.Length > 0) sb.AppendLine("label " + PathOf(label.transform) + ": " + label.text.Replace("\n", "\\n"));
		foreach (UnityEngine.UI.Text text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
			if (text.enabled && text.text.Length > 0 && text.GetComponentInParent<UnityEngine.UI.Button>() == null) sb.AppendLine("text " + PathOf(text.transform) + ": " + text.text.Replace("\n", "\\n"));
		var count = new Dictionary<string, int>();
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			string path = PathOf(t);
			count[path] = count.GetValueOrDefault(path) + 1;
			if (count[path] > 1) path += "#" + count[path];
			MonoBehaviour[] behaviours = t.gameObject.GetComponents<MonoBehaviour>();
			if (behaviours.Any(c => c is IPointerUpHandler || c is IPointerClickHandler) || Takes(behaviours, "OnClick")) sb.AppendLine("button " + path);
			if (Takes(behaviours, "OnDragStart")) sb.AppendLine("drag " + path);
			if (Takes(behaviours, "OnDragOver")) sb.AppendLine("drop " + path);
		}
		foreach (UnityEngine.UI.Button b in UguiButtons()) sb.AppendLine("ugui " + UguiLabel(b));
		foreach (string b in GUI.LastButtons) sb.AppendLine("gui " + b);
		return sb.ToString();
	}

	/// <summary>Runs the commands until quit or the end of the input.</summary>
	public static void Run(TextReader p_In, TextWriter p_Out)
	{
		string line;
		while ((line = p_In.ReadLine()) != null)
		{
			string[] w = line.Trim().Split(' ', 2);
			string arg = w.Length > 1 ? w[1].Trim() : "";
			switch (w[0])
			{
			case "": break;
			case "quit": return;
			case "frames": EngineLoop.Frames(int.Parse(arg)); break;
			case "wait": EngineLoop.Frames((int)Math.Ceiling(float.Parse(arg) * 60f)); break;
			case "show": p_Out.Write(Show()); break;
			case "tap": if (!Tap(arg)) p_Out.WriteLine("no such object: " + arg); break;
			case "drag": if (!Drag(arg.Split(' ')[0], arg.Split(' ').Last())) p_Out.WriteLine("no such object: " + arg); break;
			case "type": if (!Type(arg.Split(' ')[0], arg.Contains(' ') ? arg.Split(' ', 2)[1] : "")) p_Out.WriteLine("no such input: " + arg); break;
			default: p_Out.WriteLine("unknown command: " + w[0]); break;
			}
			p_Out.Flush();
		}
	}

	/// <summary>Unity's quit: OnApplicationQuit to every behaviour (the game saves its data).</summary>
	public static void Quit() => EngineLoop.Broadcast("OnApplicationQuit");

	/// <summary>An argument names the boot scene's initScene (a debug build's TEST, TEST_NET); NOTICE without.</summary>
	public static void Main(string[] args)
	{
		Boot(args.Length > 0 ? Enum.Parse<defSystem.Scene>(args[0]) : defSystem.Scene.NOTICE);
		EngineLoop.Frame();
		Run(Console.In, Console.Out);
		Quit();
	}
}
