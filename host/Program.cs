// The start: does Unity's part for the boot scene (builds the objects it holds: scn_Boot, the
// PanelManager UI tree, the main camera), then runs the frame loop and reads commands on standard
// input, one a line: tap NAME-OR-PATH (tap screen: a touch anywhere), type NAME-OR-PATH TEXT, frames N, wait SECONDS, show, quit. Everything else is
// created by the game's own code (def.CommonInit and the classes it starts).
using System;
using System.IO;
using System.Linq;
using System.Text;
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
		// A debug build's boot scene (TEST, DESIGN) enters through DOWNLOAD: those scenes read bundles too.
		if (p_InitScene == defSystem.Scene.TEST || p_InitScene == defSystem.Scene.DESIGN) { scn_Download.nextScene = p_InitScene; p_InitScene = defSystem.Scene.DOWNLOAD; }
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

	/// <summary>The first active object whose name, or the end of whose path, is the given text; else the uGUI button showing that text.</summary>
	public static GameObject Find(string p_NameOrPath) => UnityEngine.Object.FindObjectsOfType<Transform>()
		.FirstOrDefault(t => t.name == p_NameOrPath || (p_NameOrPath.Contains('/') && ("/" + PathOf(t)).EndsWith("/" + p_NameOrPath)))?.gameObject
		?? UguiButtons().FirstOrDefault(b => UguiLabel(b) == p_NameOrPath)?.gameObject;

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

	/// <summary>The keyboard: the text typed into the input field of that name or path.</summary>
	public static bool Type(string p_NameOrPath, string p_Text)
	{
		UIInput input = Find(p_NameOrPath)?.GetComponents<UIInput>().FirstOrDefault();
		if (input != null) input.value = p_Text;
		return input != null;
	}

	static bool Clickable(GameObject go) => go.GetComponents<MonoBehaviour>().Any(c => c is IPointerUpHandler || c is IPointerClickHandler || c.GetType().GetMethod("OnClick",
		System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null);

	/// <summary>The active UI: each label's text with its path, each clickable object, each uGUI button's text, the IMGUI buttons of the last frame.</summary>
	public static string Show()
	{
		var sb = new StringBuilder();
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (label.enabled && label.text.Length > 0) sb.AppendLine("label " + PathOf(label.transform) + ": " + label.text.Replace("\n", "\\n"));
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (Clickable(t.gameObject)) sb.AppendLine("button " + PathOf(t));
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
