/*
 * Runs the SBox scene. A Start coroutine goes through shared initialization, the background asset
 * load, header and footer setup and the opening of a DialogSBox, and it waits on each asynchronous
 * callback before it moves on. It then either launches a tutorial script or performs a login
 * check. Tutorial scripts call back into onScriptCommandCallback, which focuses or waits on
 * buttons inside the opened dialog, so the dialog must exist before any script runs. Update and
 * OnUpdate stay idle until Start sets m_bInitialized. A debug window, registered with TADebug in
 * Awake and removed in OnDestroy, offers SP, cost, item, dialog and scene-change test buttons.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Debug = UnityEngine.Debug;

/// <summary>
/// ミックスシーン
/// </summary>
public class scn_SBox : SceneBase
{
	/// <summary>
	/// Serves as the log tag, as the key when the GUI delegate is registered, and as the object
	/// name that the Dump button searches for.
	/// </summary>
	private const string eTAG = "scn_SBox";

	/// <summary>
	/// プレハブインスタンス化管理.
	/// </summary>
	private PrefInstantiater m_Instantiator = null; //!< プレハブインスタンス化管理.

	/// <summary>
	/// ダイアログ.
	/// </summary>
	private DialogSBox m_DialogSBox = null; //!< ダイアログ.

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
		// Unregisters the window added in Awake, so TADebug no longer calls OnGUITest on this
		// destroyed scene.
		TADebug.GUIDrawDelegateRemove(OnGUITest);
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	IEnumerator Start()
	{
		// コモンイニシャライズ.
		bool a_bWait = true;
		// Each asynchronous step below follows the same pattern: set a_bWait, start the call, let
		// its callback clear the flag, then yield one frame at a time until it does. This keeps
		// the steps in strict order.
		def.CommonInit
		(
			defSystem.Scene.SBOX,
			delegate()
			{
				a_bWait = false;
			}
		);
		while (a_bWait)
		{
			// Yields a frame and checks again, so nothing below runs before CommonInit reports
			// completion.
			yield return 0;
		}

		// アセットのロード.
		a_bWait = true;
		// The background bundle has to be loaded before MenuBg.Set and the prefab build. It is
		// unloaded right after them.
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
		MenuBg.instance.Set(MenuBg.eType.SBox);
		
		// プレハブインスタンス化.
		m_Instantiator = PrefInstantiater.Create();
		// Builds the scene's prefabs from the static c_Prefs layout list.
		m_Instantiator.Build (c_Prefs);

		// アセットのアンロード.
		HotdogAssetBundleLoader.Unload("menu_bg");

		// ヘッダフッタの設定
		CommonUI.instance.header.Open(false);
		CommonUI.instance.header.DiaCoinButton_Enable(true);
		CommonUI.instance.header.ItemSlot_Enable(false);
		CommonUI.instance.header.ItemSlot_Close(false, true);
		CommonUI.instance.header.ItemSlot_PleaseEnable(false);
		CommonUI.instance.footer.Open(true, false);
		
		// スペシャルパーティー情報をクリアする（シーンを移動するたび）
		GameInfo.instance.SpecialParty_Clear();
			
		// ダイアログ定義が一個なので若干無理あり？
		a_bWait = true;
		// The dialog is kept in m_DialogSBox because onScriptCommandCallback reaches its buttons,
		// its kakera list and its cat info draws. Its button callback is left empty.
		m_DialogSBox = DialogSBox.Create
		(
			true, 
			false, 
			null,
			(dialog, btag) =>
			{
			}
		);
		// Start does not continue until the open callback fires, so a tutorial never starts while
		// the dialog is still opening.
		m_DialogSBox.Open
		(
			false,
			delegate(Dialog dialog)
			{
				a_bWait = false;
			}
		);
		while (a_bWait)
		{
			yield return 0;
		}

		// チュートリアルの実行
		TutoHelper.eTuto a_Tuto = TutoHelper.eTuto.Dummy;
		// Both tutorials are checked in turn, and the later check overwrites the earlier one. If
		// t021 and t016 are both needed, a_Tuto ends as t016. If neither is needed, it stays
		// Dummy.
		if (TutoHelper.instance.needTutorial(TutoHelper.eTuto.t021))
		{
			a_Tuto = TutoHelper.eTuto.t021;
		}
		if(TutoHelper.instance.needTutorial(TutoHelper.eTuto.t016))
		{
			a_Tuto = TutoHelper.eTuto.t016;
		}
		
		// The login check runs only when no tutorial is started.
		if (a_Tuto != TutoHelper.eTuto.Dummy )
		{
			// When the script finishes, its completion callback stops the script runner. Commands
			// the script issues along the way go to onScriptCommandCallback.
			HotdogUtils.instance.TutorialScript_Exec(a_Tuto, (stat) => {
				HotdogUtils.instance.ScriptStop();
			},
			onScriptCommandCallback,
			PanelManager.instance.alignmanScript
			);
		}
		else
		{
			// ログインチェック.
			HotdogUtils.instance.Login_Check();
		}

		// Runs after the tutorial or login choice, whichever path was taken. OnSceneMoving stops
		// it when the scene is left.
		HotdogUtils.instance.Sp_Update_Start();

		// Set last, so Update and OnUpdate do nothing until every step above has finished.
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
	/// 次のシーンに移動時、動作停止のための関数
	/// ロビー画面でキックを連続で飛ばしていると、
	/// APIを連続で呼び出してしまうバグを防ぐ
	/// </summary>
	public override void OnSceneMoving ()
	{
		// Pairs with the Sp_Update_Start call at the end of Start.
		HotdogUtils.instance.Sp_Update_Stop();
	}


	/// <summary>
	/// 共通のスクリプトコマンドコールバック.
	/// </summary>
	private void onScriptCommandCallback(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, System.Action<int> p_Callback)
	{
		TADebug.Log(eTAG, "Cmd = " + p_Command + " / " + p_Param);

		// Commands shared across scenes are offered to HotdogUtils first. A true return means it
		// handled the command, including resuming the script, so this method stops here.
		if( HotdogUtils.instance.onScriptCommandCallback(p_ScriptCommand, p_Command, p_Param, p_Callback) == true )
		{
			return;
		}

		// Set by each wait case that hands p_Callback on to a button wait or an effect hook. When
		// it stays false, the script is resumed at the end of the method.
		bool isWaiting = false;

		switch(p_Command)
		{
		// ソウルリストを開くボタンをフォーカスする.
		case "soulListButton_focus":
			{
				UIButtonTween a_KakeraDrawItemToGodButton	= m_DialogSBox.buttons[0] as UIButtonTween;
				// Focus is turned on when p_Param is "1" and off for any other value. The target
				// is buttons[0] of the SBox dialog.
				HotdogUtils.instance.Tutorial_ButtonFocus(a_KakeraDrawItemToGodButton, p_Param == "1", 8);
			}
			break;

		// ソウルリストを開くボタンを押させる.
		case "soulListButton_wait":
			{
				UIButtonTween a_KakeraDrawItemToGodButton	= m_DialogSBox.buttons[0] as UIButtonTween;
				// Hands p_Callback to the button wait, so the script resumes only when the player
				// presses this button.
				HotdogUtils.instance.Tutorial_ButtonWait(a_KakeraDrawItemToGodButton, p_Callback);
				isWaiting	= true;
			}
			break;

		// 指定したソウルをフォーカスする.
		case "soulItem_focus":
			{
				// Gets the tutorial item from the kakera list inside the SBox dialog through
				// TutoKakeraItemDraw_Get.
				KakeraListDrawItemL a_KakeraListDrawItemL	= m_DialogSBox.dialogKakeraList.kakeraListDraw.TutoKakeraItemDraw_Get();
				UIButtonTween a_KakeraDrawItemToGodButton	= a_KakeraListDrawItemL.button as UIButtonTween;
				HotdogUtils.instance.Tutorial_ButtonFocus(a_KakeraDrawItemToGodButton, p_Param == "1", 8, 0, 0, a_KakeraDrawItemToGodButton);				
			}
			break;
		
		// 指定したソウルのボタンを押させる.
		case "soulItemButton_wait":
			{
				KakeraListDrawItemL a_KakeraListDrawItemL	= m_DialogSBox.dialogKakeraList.kakeraListDraw.TutoKakeraItemDraw_Get();
				UIButtonTween a_KakeraDrawItemToGodButton	= a_KakeraListDrawItemL.button as UIButtonTween;
				HotdogUtils.instance.Tutorial_ButtonWait(a_KakeraDrawItemToGodButton, p_Callback);
				isWaiting	= true;
			}
			break;

		// 庭の枠をフォーカスする.
		case "garden_focus":
			{
				// Focuses the background widget of the first cat info draw (index 0). It passes 16
				// here, where the button focus calls pass 8.
				UIWidget a_CatInfoDrawBg	= m_DialogSBox.CatInfoDraw_Get(0).backgroundTex.GetComponent<UIWidget>();
				GameObject a_GameObject		= a_CatInfoDrawBg.gameObject;
				HotdogUtils.instance.Tutorial_WidgetFocus(a_CatInfoDrawBg, p_Param == "1", 16, 0, 0, a_GameObject);
			}
			break;

		// 限界突破ボタンをフォーカスする.
		case "greadeUpButton_focus":
			{
				UIButtonTween a_CatInfoDrawBg	= m_DialogSBox.CatInfoDraw_Get(0).gradeupButton;
				// Targets the grade-up button of the same first cat info draw and passes the
				// button itself as the trailing argument.
				HotdogUtils.instance.Tutorial_ButtonFocus(a_CatInfoDrawBg, p_Param == "1", 16, 0, 0, a_CatInfoDrawBg);
			}
			break;

		// 限界突破ボタンを押させる.
		case "gradeUpButton_wait":
			{
				UIButtonTween a_Button	= m_DialogSBox.CatInfoDraw_Get(0).gradeupButton;
				HotdogUtils.instance.Tutorial_ButtonWait(a_Button, p_Callback);
				isWaiting	= true;
			}
			break;

		// コインを購入させるボタンをフォーカスする
		case "coinButton_focus":
			{
				// Finds the shop confirm dialog by its cloned object name under the panel mask, so
				// that dialog must already be open when this command arrives.
				Transform a_Transform	= GameUtils.FindChildRecursive(PanelManager.instance.panelMask.transform, "DialogShopPalaceConfirm(Clone)");
				
				// When the dialog is absent, focus is cleared with a null button and the break
				// skips the rest. isWaiting stays false, so the script continues at once.
				if( a_Transform == null )
				{//見つからなかった場合にフォーカスを外すため処理を追加.
					HotdogUtils.instance.Tutorial_ButtonFocus(null, false, 8);
					break;
				}

				DialogShopConfirm a_DialogShopConfirm	= a_Transform.GetComponent<DialogShopConfirm>();
				// The target is buttons[1] of the confirm dialog.
				UIButtonTween a_KakeraMixLeftButton		= a_DialogShopConfirm.buttons[1];
				HotdogUtils.instance.Tutorial_ButtonFocus(a_KakeraMixLeftButton, p_Param == "1", 8, 0, 0, a_KakeraMixLeftButton);
			}
			break;

		// コインを購入させるボタンを押させるボタンをフォーカスする
		case "coinButton_wait":
			{
				Transform a_Transform	= GameUtils.FindChildRecursive(PanelManager.instance.panelMask.transform, "DialogShopPalaceConfirm(Clone)");
				// If the dialog is absent, the break comes before isWaiting is set, so the script
				// continues right away instead of waiting for a press.
				if( a_Transform == null )
				{//見つからなかった場合にフォーカスを外すため処理を追加.
					HotdogUtils.instance.Tutorial_ButtonFocus(null, false, 8);
					break;
				}
				DialogShopConfirm a_DialogShopConfirm	= a_Transform.GetComponent<DialogShopConfirm>();
				UIButtonTween a_KakeraMixLeftButton		= a_DialogShopConfirm.buttons[1];
				HotdogUtils.instance.Tutorial_ButtonWait(a_KakeraMixLeftButton, p_Callback);
				isWaiting	= true;
			}
			break;

		// 強化演出が終わるまで待つ。
		case "catEffect_wait":
			{
				// Completion waits for the kakera list's mix-effect end hook, which calls
				// p_Callback(0) when the effect finishes.
				isWaiting	= true;
				
				m_DialogSBox.dialogKakeraList.onTutoMixEffectEnd	=
					delegate(Dialog sender)
					{
						// コンプリート.
						p_Callback(0);
					};
			}
			break;

		}

		// 処理の継続.
		if( !isWaiting && p_Callback != null )
		{
			// Reached by every case that does not wait, and by commands that match no case. It
			// resumes the script immediately with 0. A null callback is skipped.
			p_Callback(0);
		}
	}

	/// <summary>
	/// OneOnGUITestGUI this instance.
	/// </summary>
	public void OnGUITest(int p_nWindowID)
	{
		// GUI.Window returns the window rect after any drag. Storing it keeps the new position for
		// the next frame.
		m_TestWinRect = GUI.Window(p_nWindowID, m_TestWinRect, OnGUITestWindow, "Election");
	}

	/// <summary>
	/// OneOnGUITestGUI this instance.
	/// </summary>
	public void OnGUITestWindow(int p_nWindowID)
	{
		// The scroll position is stored the same way so scrolling persists. Each Begin call here
		// is closed by its matching End call at the bottom.
		m_TestScrollPos = GUILayout.BeginScrollView(m_TestScrollPos, GUILayout.Width(320.0f), GUILayout.Height(500.0f));
		GUILayout.BeginVertical("box");

		if (GUILayout.Button("SP 更新"))
		{		
			// This button passes false, and the next button passes true.
			GameInfo.instance.myInfo.SP_UpdateEveryDay(false);
		}
		if (GUILayout.Button("SP 強制更新")) 
		{		
			GameInfo.instance.myInfo.SP_UpdateEveryDay(true);
		}
		if (GUILayout.Button("SPパーティークリア")) 
		{		
			GameInfo.instance.myInfo.SP_dbgClear();
		}
		if (GUILayout.Button("ハーレムコスト補正追加")) 
		{		
			// Each press adds 10 to costRev. The clear button below resets it to 0.
			GameInfo.instance.myInfo.costRev += 10;
		}
		if (GUILayout.Button("ハーレムコスト補正クリア")) 
		{		
			GameInfo.instance.myInfo.costRev = 0;
		}
		if (GUILayout.Button("宝箱追加")) 
		{		
			string[] a_GachaNameList	= new string[3];
			a_GachaNameList[0]	= "ブロンズの宝箱";
			a_GachaNameList[1]	= "シルバーの宝箱";
			a_GachaNameList[2]	= "ゴールドの宝箱";
			// Passes the three chest names with a count of 5.
			GameInfo.instance.myInfo.dbgItemAdd(a_GachaNameList, 5);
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

			// Labels button index 0. The YesNo test below labels 0 as No and 1 as Yes.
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
		
		// タイトルに戻る.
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
