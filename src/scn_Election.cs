/*
 * Shows the election screen. Start waits for common scene setup, clears the menu background,
 * builds an empty prefab layout and hides the header and footer. If the election feature is
 * enabled it runs the election-result presentation and waits for it, then sets the election
 * background. It then opens the election dialog, whose button closes it, cross-fades the bar music
 * and moves to the BAR scene. After reopening the header it may start tutorial t010_2. Script
 * commands from that tutorial reach onScriptCommandCallback, which highlights or waits on buttons
 * nested inside the open election dialog.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

#pragma warning disable 0219

public class scn_Election : SceneBase
{
	////////////////////////////////////////////////////////////////
	//	定義
	////////////////////////////////////////////////////////////////
	private const string
		eTAG = "scn_Election";


	////////////////////////////////////////////////////////////////
	//	メンバ変数
	////////////////////////////////////////////////////////////////
	/////////////////////
	//	Inspector参照用.
	/////////////////////
	//----------------
	private static PrefInstantiater.Layout[]
		c_Prefs =
	{
	};

	/////////////////////
	//	通常のメンバ. 初期化は起動時に設定される.
	/////////////////////
	private PrefInstantiater
		m_Instantiator;

	/////////////////////
	//	デバッグ用.
	/////////////////////
	private Rect
		m_TestWinRect = new Rect( 0, 80, 340, 580 );
	private Vector2
		m_TestScrollPos = new Vector2( 0, 0 );
	private float
		m_DbgTimeScale = 1.0f;
	private float
		m_DbgTimeScaleLast = 1.0f;
	/// <summary>
	/// Holds the open election dialog. The tutorial command handlers reach their target buttons
	/// through it, and it is set back to null once the dialog finishes closing.
	/// </summary>
	private DialogElection
		m_DialogElection;

	////////////////////////////////////////////////////////////////
	//	Unity コールバック
	////////////////////////////////////////////////////////////////
	private void Awake()
	{
		TADebug.GUIDrawDelegateAppend( eTAG, OnGUITest, 1 );
	}

	private void OnDestroy()
	{
		TADebug.Log( eTAG, "OnDestroy" );
		TADebug.GUIDrawDelegateRemove( OnGUITest );
	}




	//--------
	private IEnumerator Start()
	{
		// Main.
		bool bWait = true;
		// Same wait pattern: the closure clears bWait when common init completes.
		def.CommonInit(
			defSystem.Scene.ELECTION,
			delegate( )
			{
				bWait = false;
			}
		);
		while( bWait )
		{
			yield return 0;
		}



		//MenuBgを設定する.
		MenuBg.instance.Clear();


		//Init InstantiateManager.
		m_Instantiator = PrefInstantiater.Create();
		// c_Prefs is empty, so Build receives no layouts.
		m_Instantiator.Build( c_Prefs );

		// Both bars are hidden during setup; only the header is reopened further down in this
		// file.
		CommonUI.instance.header.Close( false );
		CommonUI.instance.footer.Close( false );

		//--------
		m_bInitialized = true;


		//選挙演出.
		if( GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.Election ) )
		{
			bWait = false;
			bool bForceExec = true;		// 常に行ってもいいのでこっちを使ってみよう.

			// ElectionResult returns whether a presentation was started. If it was, bWait is set
			// and the coroutine waits for the callback; if not, the background is set at once.
			if( HotdogUtils.instance.ElectionResult(
					bForceExec,
					delegate( bool stat )
					{
						bWait = false;
						// 前シーンから明るくなるので、演出開始後に暗くしてFadeInしないといけない.
						MenuBg.instance.Set(
							MenuBg.eType.Election,
							1.0f,
							null
						);
					}
				)
			){
				bWait = true;
				while( bWait ) yield return 0;
			}else{
				MenuBg.instance.Set(
					MenuBg.eType.Election,
					0.0f,
					null
				);
			}
		}else{
			// Feature disabled: same background setup as when no presentation started.
			MenuBg.instance.Set(
				MenuBg.eType.Election,
				0.0f,
				null
			);
		}

		//============================================================
		//============================================================
		m_DialogElection = DialogElection.Create( null, delegate( Dialog dialog, string btag )
			{
				dialog.Close( true, delegate( Dialog dialog_ )
					{
						m_DialogElection = null;
						
						// 送り出したり、Menu遷移の時のBGMが変わらないように.
						SoundHelper.instance.BgmPlay_CrossFade( SoundHelper.eNo.bgm_bar );
						
						//============================================================
				        GameSystem.SceneMove( defSystem.Scene.BAR, delegate(){} );
			        	//============================================================
					}
				);
			}
		);
		// Opened with true and an empty completion callback; the scene does nothing further when
		// opening finishes.
		m_DialogElection.Open( true, delegate( Dialog dialog )
			{
			}
		);


		// Reopened now that the dialog exists; the calls below set the header's buttons and item
		// slot.
		CommonUI.instance.header.Open( false );
		CommonUI.instance.header.DiaCoinButton_Enable( true );	// ダイヤコインボタンを使用可能に.
		CommonUI.instance.header.ItemSlot_Enable( false );		// ItemSlot無効に.
		CommonUI.instance.header.ItemSlot_Close( false, true ); // ItemSlotはCloseしておく.
		CommonUI.instance.header.ItemSlot_PleaseEnable( false );	// ItemSlotのVisibleを設定しておく.



		//-----------------------------------
		//チュートリアル判定.
		TutoHelper.eTuto nTuto = TutoHelper.eTuto.Dummy;
		// Only t010_2 is checked; otherwise nTuto stays Dummy and no script runs.
		if( TutoHelper.instance.needTutorial( TutoHelper.eTuto.t010_2 ) )
		{
			nTuto = TutoHelper.eTuto.t010_2;
		}

		if( nTuto != TutoHelper.eTuto.Dummy )
		{
			// When the script finishes it is stopped. Each command it issues is forwarded to
			// onScriptCommandCallback, and the script UI is placed under alignmanScript.
			HotdogUtils.instance.TutorialScript_Exec(
				nTuto,
				delegate( int stat )
				{
					HotdogUtils.instance.ScriptStop();
				},
				delegate( TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, Action<int> p_Callback )
				{
					onScriptCommandCallback( p_ScriptCommand, p_Command, p_Param, p_Callback );
				},
				PanelManager.instance.alignmanScript
			);
		}
	}

	//--------
	//Update.
	private void Update()
	{
		if( m_bInitialized == false ) return;
	}

	//--------
	public override void OnUpdate()
	{
		if( m_bInitialized == false ) return;
	}

	public override void OnLateUpdate()
	{
	}

	public override void OnFixedUpdate()
	{
	}

	///////////////////////////////
	//	デバッグ用GUI.
	///////////////////////////////
	public void OnGUITest( int p_nWindowID )
	{
		// Debug window titled "Election"; its contents are drawn by OnGUITestWindow.
		m_TestWinRect = GUI.Window( p_nWindowID, m_TestWinRect, OnGUITestWindow, "Election" );
	}

	//--------
	public void OnGUITestWindow( int p_nWindowID )
	{
		m_TestScrollPos = GUILayout.BeginScrollView( m_TestScrollPos, GUILayout.Width( 320 ), GUILayout.Height( 500 ) );
		GUILayout.BeginVertical( "box" );
		// Debug shortcuts; both "Change" buttons in this window move to TITLE.
		if( GUILayout.Button( "Change" ) )
		{
			GameSystem.SceneMove(
				defSystem.Scene.TITLE,
				delegate()
				{
				},
				null
			);
		}


		if( GUILayout.Button( "Dump" ) )
		{
			// Logs which scene object, title scene and object named by eTAG can currently be
			// found.
			SceneBase scene = FindObjectOfType<SceneBase>();
			scn_Title titleScene = FindObjectOfType<scn_Title>();
			GameObject obj = GameObject.Find( eTAG );
			Debug.Log( "Dump = " + scene + ", " + titleScene + ", " + obj );
		}

		//--------
		if( GUILayout.Button( "Dialog OK" ) )
		{
			// Test dialog with fixed text that may be closed by tapping outside; the chosen button
			// tag is logged after closing.
			Dialog dialog = DialogHelper.Create(
				"title",
				"message",
				Dialog.eType.OK,
				true,	// Outside close flag.
				null,
				delegate( Dialog dialog_, string buttonTag )
				{
					dialog_.Close( true, delegate( Dialog dialog__ )
						{
							TADebug.Log( eTAG, "Dialog=" + buttonTag );
						}
					);
				}
			);
			dialog.ButtonLabelSet( 0, "OK", Dialog.eColor.Blue );
			dialog.Open();
		}

		if( GUILayout.Button( "DialogYesNo" ) )
		{
			Dialog dialog = DialogHelper.Create(
				"title",
				"message",
				Dialog.eType.YesNo,
				true,	// Outside close flag.
				null,
				delegate( Dialog dialog_, string buttonTag )
				{
					dialog_.Close( true, delegate( Dialog dialog__ )
						{
							TADebug.Log( eTAG, "DialogYesNo=" + buttonTag );
						}
					);
				}
			);
			// Index 0 is labelled No and index 1 Yes.
			dialog.ButtonLabelSet( 0, "No", Dialog.eColor.Blue );
			dialog.ButtonLabelSet( 1, "Yes", Dialog.eColor.Blue );
			dialog.Open();
		}

		if( GUILayout.Button( "DialogWebView High" ) )
		{
			DialogWebView dialog = DialogWebView.Create(
				"http://yahoo.co.jp/",
				true,	// Outside tap close flag.
				true,	// High depth flag.
				null,
				delegate( Dialog dialog_, string buttonTag )
				{
					dialog_.Close( true, delegate( Dialog dialog__ )
						{
							TADebug.Log( eTAG, "Dialog=" + buttonTag );
						}
					);
				}
			);
			dialog.Open();
		}
		if( GUILayout.Button( "DialogWebView Middle" ) )
		{
			// Same as the High variant except that the dialog is parented to the middle alignment
			// instead of null.
			Transform trans = PanelManager.instance.alignmanMid.transform;
			DialogWebView dialog = DialogWebView.Create(
				"http://yahoo.co.jp/",
				true,	// Outside tap close flag.
				true,	// High depth flag.
				trans,	// Parent Transform.
				delegate( Dialog dialog_, string buttonTag )
				{
					dialog_.Close( true, delegate( Dialog dialog__ )
						{
							TADebug.Log( eTAG, "Dialog=" + buttonTag );
						}
					);
				}
			);
			dialog.Open();
		}

		//--------
		if( GUILayout.Button( "Change" ) )
		{
			GameSystem.SceneMove(
				defSystem.Scene.TITLE,
				delegate()
				{
				},
				null
			);
		}
		if( GUILayout.Button( "Reboot" ) )
		{
			GameSystem.SceneMove(
				defSystem.Scene.REBOOT,
				delegate()
				{
				},
				null
			);
		}

		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		GUI.DragWindow( new Rect( 0, 0, m_TestWinRect.width, m_TestWinRect.height ) );
	}


	////////////////////////////////////////////////////////////////
	//	Script Command Callback.
	////////////////////////////////////////////////////////////////
	private void onScriptCommandCallback( TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, Action<int> p_Callback )
	{
		// Common commands go to the shared helper first. If it reports the command handled, this
		// method returns without calling p_Callback itself.
		TADebug.Log( eTAG, "Cmd = " + p_Command + " / " + p_Param );
		if( HotdogUtils.instance.onScriptCommandCallback( p_ScriptCommand, p_Command, p_Param, p_Callback ) )
		{
			return;
		}

		//--------
		bool bFoundCommand = false;

		switch( p_Command )
		{
		// Each *_Focus case passes true only when p_Param is exactly "1". It leaves bFoundCommand
		// false, so the script is answered with 0 at once and does not wait.
		case "trainingItem_Focus" :
			{
				UIButtonTween button = m_DialogElection.tutoItem.buttonVote;
				HotdogUtils.instance.Tutorial_ButtonFocus(
					button,
					p_Param == "1",
					8,
					0,
					0,
					button
				);
			} break;
		// Each *_wait case forwards the button's result to the script and sets bFoundCommand, so
		// the script is answered only when the button reports.
		case "trainingItemButton_wait" :
			{
				UIButtonTween button = m_DialogElection.tutoItem.buttonVote;
				HotdogUtils.instance.Tutorial_ButtonWait(
					button,
					delegate( int p_Stat )
					{
						if( p_Callback != null ) p_Callback( p_Stat );
					}
				);
				bFoundCommand = true;
			} break;

		case "catSelect_Focus" :
			{
				// Targets the button of the tutorial cat-info entry in the selection sub-dialog.
				UIButtonTween button = m_DialogElection.dialogElectionSelect.tutoCaInfoDraw.button;
				HotdogUtils.instance.Tutorial_ButtonFocus(
					button,
					p_Param == "1",
					8,
					0,
					0,
					button
				);
			} break;
		case "catSelect_wait" :
			{
				UIButtonTween button = m_DialogElection.dialogElectionSelect.tutoCaInfoDraw.button;
				HotdogUtils.instance.Tutorial_ButtonWait(
					button,
					delegate( int p_Stat )
					{
						if( p_Callback != null ) p_Callback( p_Stat );
					}
				);
				bFoundCommand = true;
			} break;
		case "catVote_Focus" :
			{
				// Targets the first button of the cat detail dialog.
				UIButtonTween button = m_DialogElection.dialogElectionSelect.dialogCatDetail.buttons[0];
				HotdogUtils.instance.Tutorial_ButtonFocus(
					button,
					p_Param == "1",
					8,
					0,
					0,
					button
				);
			} break;
		case "catVote_wait" :
			{
				UIButtonTween button = m_DialogElection.dialogElectionSelect.dialogCatDetail.buttons[0];
				HotdogUtils.instance.Tutorial_ButtonWait(
					button,
					delegate( int p_Stat )
					{
						if( p_Callback != null ) p_Callback( p_Stat );
					}
				);
				bFoundCommand = true;
			} break;
		case "plusButton_Focus" :
			{
				// Same focus call, but the last argument is null where the other focus cases pass
				// the button itself.
				UIButtonTween button = m_DialogElection.dialogElectionSelect.dialogElectionVote.plusButton;
				HotdogUtils.instance.Tutorial_ButtonFocus(
					button,
					p_Param == "1",
					8,
					0,
					0,
					null
				);
			} break;
		case "voteNum_wait" :
			{
				// Unlike the button waits, installs a hook on the vote dialog that answers the
				// script with 0 when called. Each call of this command replaces any earlier hook.
				m_DialogElection.dialogElectionSelect.dialogElectionVote.onTutoVoted = delegate()
					{
						if( p_Callback != null ) p_Callback( 0 );
					};
				bFoundCommand = true;
			} break;
		case "voteDecideButton_Focus" :
			{
				// Targets the first button of the vote dialog, the same button the wait case below
				// listens on.
				UIButtonTween button = m_DialogElection.dialogElectionSelect.dialogElectionVote.buttons[0];
				HotdogUtils.instance.Tutorial_ButtonFocus(
					button,
					p_Param == "1",
					8,
					0,
					0,
					null
				);
			} break;
		case "voteDecideButton_wait" :
			{
				UIButtonTween button = m_DialogElection.dialogElectionSelect.dialogElectionVote.buttons[0];
				HotdogUtils.instance.Tutorial_ButtonWait(
					button,
					delegate( int p_Stat )
					{
						if( p_Callback != null ) p_Callback( p_Stat );
					}
				);
				bFoundCommand = true;
			} break;
		case "confirmYesButton_Focus" :
			{
				// Targets the first button of the vote confirmation dialog.
				UIButtonTween button = m_DialogElection.dialogElectionSelect.dialogElectionVote.dialogConfirm.buttons[0];
				HotdogUtils.instance.Tutorial_ButtonFocus(
					button,
					p_Param == "1",
					8,
					0,
					0,
					button
				);
			} break;
		case "confirmYesButton_wait" :
			{
				UIButtonTween button = m_DialogElection.dialogElectionSelect.dialogElectionVote.dialogConfirm.buttons[0];
				HotdogUtils.instance.Tutorial_ButtonWait(
					button,
					delegate( int p_Stat )
					{
						if( p_Callback != null ) p_Callback( p_Stat );
					}
				);
				bFoundCommand = true;
			} break;
		}

		//--------
		if( bFoundCommand == false )
		{
			// Focus-only and unknown commands are answered with 0 here so the script can continue.
			if( p_Callback != null ) p_Callback( 0 );
		}
	}
}
