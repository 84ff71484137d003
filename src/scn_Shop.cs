/*
 * Runs the shop scene. A Start coroutine waits in turn on shared initialization and the background
 * bundle load, then sets the menu background, builds prefabs and unloads the bundle. It then opens
 * an item-kind DialogShop and configures the header and footer without waiting for the dialog to
 * finish opening. If tutorial t014 is needed, its script runs with commands routed through
 * onScriptCommandCallback; otherwise a login check runs. Update and OnUpdate do nothing until
 * m_bInitialized is set at the end of Start. A debug window registered with TADebug in Awake
 * offers scene-change and dialog test buttons.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Debug = UnityEngine.Debug;

/// <summary>
/// ショップシーン.
/// </summary>
public class scn_Shop : SceneBase
{
	/// <summary>
	/// Serves as the log tag, as the GUI delegate key, and as the object name that the Dump button
	/// searches for.
	/// </summary>
	private const string eTAG = "scn_Shop";

	/// <summary>
	/// プレハブインスタンス化管理.
	/// </summary>
	private PrefInstantiater m_Instantiator = null; //!< プレハブインスタンス化管理.

	/// <summary>
	/// カワイイ子作成プレハブリスト.
	/// </summary>
	private static PrefInstantiater.Layout[] c_Prefs =
	{
	};

	/// <summary>
	/// デバッグ表示ウィンドウの矩形.
	/// </summary>
	private Rect m_TestWinRect = new Rect(0.0f, 80.0f, 340.0f, 580.0f); //!< デバッグ表示ウィンドウの矩形.

	/// <summary>
	/// スクロール対象位置.
	/// </summary>
	private Vector2 m_TestScrollPos = new Vector2(0.0f, 0.0f); //!< スクロール対象位置.
	
	/// <summary>
	/// タイムスケール.
	/// </summary>
	private float m_DbgTimeScale = 1.0f; //!< タイムスケール.
	
	/// <summary>
	/// タイムスケール制御.
	/// </summary>
	private float m_DbgTimeScaleLast = 1.0f; //!< タイムスケール制御用.

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// draw GUI.
		TADebug.GUIDrawDelegateAppend(eTAG, OnGUITest, 1);
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		TADebug.Log(eTAG, "OnDestroy");
		// Unregisters the window added in Awake, so TADebug no longer calls OnGUITest after
		// destruction.
		TADebug.GUIDrawDelegateRemove(OnGUITest);
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	IEnumerator Start()
	{
		// コモンイニシャライズ.
		bool a_bWait = true;
		// Sets a_bWait, lets the callback clear it, and yields each frame until then. The bundle
		// load below uses the same pattern, which keeps the steps in order.
		def.CommonInit
		(
			defSystem.Scene.SHOP,
			delegate()
			{
				a_bWait = false;
			}
		);
		while (a_bWait)
		{
			yield return 0;
		}

		// アセットのロード.
		a_bWait = true;
		// The bundle has to be loaded for MenuBg.Set and the prefab build. It is unloaded right
		// after them.
		HotdogAssetBundleLoader.LoadAsync
		(
			"menu_bg",
			delegate(bool stat)
			{
				a_bWait = false;
			}
		);
		while (a_bWait)
		{
			yield return 0;
		}
		
		// 背景設定
		MenuBg.instance.Set(MenuBg.eType.Menu);

		// プレハブインスタンス化.
		m_Instantiator = PrefInstantiater.Create();
		// Builds the scene's prefabs from the static c_Prefs layout list.
		m_Instantiator.Build (c_Prefs);

		// アセットのアンロード.
		HotdogAssetBundleLoader.Unload("menu_bg");
		
		// 最初のダイアログ.
		DialogShop a_Dialog = DialogShop.Create
		(
			DialogShop.eKind.Item,
			false, 
			null, 
			delegate(Dialog dialog, string btag)
			{
			}
		);
		// Unlike the waits above, the open callback is empty and Start moves on at once. The
		// header setup and the tutorial can therefore begin while the dialog is still opening.
		a_Dialog.Open
		(
			false,
			delegate(Dialog dialog)
			{
			}
		);
		
		// ヘッダフッタの設定
		CommonUI.instance.header.Open(false);
		CommonUI.instance.header.DiaCoinButton_Enable(true);
		CommonUI.instance.header.ItemSlot_Enable(false);
		CommonUI.instance.header.ItemSlot_Close(false, true);
		CommonUI.instance.header.ItemSlot_PleaseEnable(false);
		CommonUI.instance.footer.Open(true, false);
		
		// チュートリアルの実行（通常一度だけ）
		TutoHelper.eTuto a_Tuto = TutoHelper.eTuto.Dummy;
		// Only t014 is checked. When it is not needed, a_Tuto stays Dummy and the login check runs
		// instead.
		if (TutoHelper.instance.needTutorial(TutoHelper.eTuto.t014))
		{
			a_Tuto = TutoHelper.eTuto.t014;
		}
		
		if (a_Tuto != TutoHelper.eTuto.Dummy )
		{
			// When the script finishes, its completion callback stops the script runner.
			HotdogUtils.instance.TutorialScript_Exec(a_Tuto, (stat) => {
				HotdogUtils.instance.ScriptStop();
			},
			onScriptCommandCallback,
			PanelManager.instance.alignmanScript
			);
		}
		else
		{
			HotdogUtils.instance.Login_Check();
		}

		// Set last, so Update and OnUpdate do nothing until Start has finished.
		m_bInitialized = true;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		// 初期化待ち.
		if (m_bInitialized == false)
		{
			return;
		}
	}

	/// <summary>
	/// Updates the scene step in Update.
	/// </summary>
	public override void OnUpdate()
	{
		// 初期化待ち.
		if (m_bInitialized == false)
		{
			return;
		}
	}
	
	/// <summary>
	/// Updates the scene step in LateUpdate.
	/// </summary>
	public override void OnLateUpdate ()
	{
		
	}

	/// <summary>
	/// Ons the fixed update.
	/// </summary>
	public override void OnFixedUpdate()
	{
	}

	/// <summary>
	/// 共通のスクリプトコマンドコールバック.
	/// </summary>
	private void onScriptCommandCallback(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, System.Action<int> p_Callback)
	{
		TADebug.Log(eTAG, "Cmd = " + p_Command + " / " + p_Param);

		// Commands shared across scenes are offered to HotdogUtils first. A true return means it
		// handled them and resumed the script.
		if( HotdogUtils.instance.onScriptCommandCallback(p_ScriptCommand, p_Command, p_Param, p_Callback) == true )
		{
			return;
		}

		// Never set to true in this method, so the default branch always resumes.
		bool isWaiting = false;

		switch(p_Command)
		{

		// 処理の継続.
		default:
			{
				// The switch has only a default branch, so every command HotdogUtils does not
				// handle resumes the script immediately with 0. A null callback is skipped.
				if( !isWaiting && p_Callback != null )
				{
					p_Callback(0);
				}
			}
			break;
		}
	}

	/// <summary>
	/// OneOnGUITestGUI this instance.
	/// </summary>
	public void OnGUITest(int p_nWindowID)
	{
		// GUI.Window returns the dragged rect. Storing it keeps the window position from frame to
		// frame.
		m_TestWinRect = GUI.Window(p_nWindowID, m_TestWinRect, OnGUITestWindow, "Room");
	}

	/// <summary>
	/// OneOnGUITestGUI this instance.
	/// </summary>
	public void OnGUITestWindow(int p_nWindowID)
	{
		// Stores the scroll position so it persists. Each Begin call is closed by its matching End
		// call at the bottom.
		m_TestScrollPos = GUILayout.BeginScrollView(m_TestScrollPos, GUILayout.Width(320.0f), GUILayout.Height(500.0f));
		GUILayout.BeginVertical("box");
		
		// タイトルに変更.
		if (GUILayout.Button("Change"))
		{
			GameSystem.SceneMove(
				defSystem.Scene.TITLE, 
				() =>
				{
				}
			);
		}

		// ダンプ.
		if (GUILayout.Button("Dump"))
		{
			// Logs the first SceneBase found, any scn_Title, and the GameObject named by eTAG.
			SceneBase item = FindObjectOfType<SceneBase>();
			scn_Title title = FindObjectOfType<scn_Title>() as scn_Title;
			GameObject go = GameObject.Find(eTAG);
			Debug.Log("Dump = " + item + ", " + title + ", " + go);
		}

		// ダイアログテスト
		if (GUILayout.Button("Dialog OK"))
		{
			Dialog a_Dialog = DialogHelper.Create
			(
				"title",
				"message",
				Dialog.eType.OK,
				true, 
				null,
				delegate(Dialog dialog, string buttonTag)
				{
					// Pressing any button closes the dialog. The button tag is logged only after
					// the close completes.
					dialog.Close
					(
						true, 
						delegate(Dialog dialog_)
						{
							TADebug.Log(eTAG, "Dialog=" + buttonTag);
						}
					);
				}
			);

			a_Dialog.ButtonLabelSet(0, "OK", Dialog.eColor.Blue);
			
			a_Dialog.Open();
		}

		// ダイアログ(YesNo)テスト
		if (GUILayout.Button("DialogYesNo"))
		{
			Dialog a_Dialog = DialogHelper.Create
			(
				"title",
				"message",
				Dialog.eType.YesNo,
				true, 
				null,
				delegate(Dialog dialog, string buttonTag)
				{
					dialog.Close
					(
						true, 
						delegate(Dialog dialog_)
						{
							TADebug.Log(eTAG, "DialogYesNo=" + buttonTag);
						}
					);
				}
			);

			// Index 0 is labelled No and index 1 Yes.
			a_Dialog.ButtonLabelSet(0, "No", Dialog.eColor.Blue);
			a_Dialog.ButtonLabelSet(1, "Yes", Dialog.eColor.Blue);
			
			a_Dialog.Open();
		}

		// ダイアログ(WebView High)テスト
		if (GUILayout.Button("DialogWebView High"))
		{
			// Passes a null parent, whereas the Middle test parents the web view under
			// alignmanMid.
			DialogWebView a_Dialog = DialogWebView.Create
			(
				"http://yahoo.co.jp/",
				true,
				true, 
				null, 
				delegate(Dialog dialog, string buttonTag)
				{
					dialog.Close
					(
						true, 
						delegate(Dialog dialog_)
						{
							TADebug.Log(eTAG, "Dialog=" + buttonTag);
						}
					);
				}
			);

			a_Dialog.Open();
		}

		// ダイアログ(WebView Middle)テスト
		if (GUILayout.Button("DialogWebView Middle"))
		{
			Transform a_Parent = PanelManager.instance.alignmanMid.transform;
			DialogWebView a_Dialog = DialogWebView.Create
			(
				"http://yahoo.co.jp/",
				true,
				true, 
				a_Parent, 
				delegate(Dialog dialog, string buttonTag)
				{
					dialog.Close
					(
						true, 
						delegate(Dialog dialog_)
						{
							TADebug.Log(eTAG, "Dialog=" + buttonTag);
						}
					);
				}
			);

			a_Dialog.Open();
		}
		
		// タイトルに変更.
		if (GUILayout.Button("Change"))
		{
			GameSystem.SceneMove(
				defSystem.Scene.TITLE, 
				() =>
				{
				}
			);
		}

		// リブートに戻る.
		if (GUILayout.Button("Reboot"))
		{
			GameSystem.SceneMove(
				defSystem.Scene.REBOOT, 
				() =>
				{
				}
			);
		}

		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		// The drag rect covers the whole window, so the window can be dragged from anywhere inside
		// it.
		GUI.DragWindow(new Rect(0.0f, 0.0f, m_TestWinRect.width, m_TestWinRect.height));
	}
}
