/*
 * Shows the gacha screen. Start waits for common scene setup, loads the "menu_bg" asset bundle,
 * sets the gacha background, builds an empty prefab layout and then unloads the bundle. It opens
 * the gacha dialog with empty callbacks and opens the header and footer. Then it either starts
 * tutorial t013 or, when that tutorial is not needed, runs the login check. m_bInitialized is set
 * only after all of this has been started. The script command handler adds no commands of its own,
 * so anything the shared helper does not handle is answered with 0.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

#pragma warning disable 0219

public class scn_Gacha : SceneBase
{
	////////////////////////////////////////////////////////////////
	//	定義
	////////////////////////////////////////////////////////////////
	private const string
		eTAG = "scn_Gacha";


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
	/// <summary>
	/// The debug fields below keep the debug window's position and scroll state between frames.
	/// </summary>
	private Vector2
		m_TestScrollPos = new Vector2( 0, 0 );
	private float
		m_DbgTimeScale = 1.0f;
	private float
		m_DbgTimeScaleLast = 1.0f;


	////////////////////////////////////////////////////////////////
	//	Unity コールバック
	////////////////////////////////////////////////////////////////
	private void Awake()
	{
		// Paired with the removal in OnDestroy, so the debug drawer stops calling OnGUITest once
		// this object is gone.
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
		// The closure clears bWait when common init completes; the loop polls it once per frame.
		def.CommonInit(
			defSystem.Scene.GACHA,
			delegate( )
			{
				bWait = false;
			}
		);
		while( bWait )
		{
			yield return 0;
		}



		//Menu_bgをロードする.
		bWait = true;
		// The load result stat is ignored; the coroutine continues whether or not the bundle
		// loaded.
		HotdogAssetBundleLoader.LoadAsync( "menu_bg", delegate( bool stat )
			{
				bWait = false;
			}
		);
		while( bWait )
		{
			yield return 0;
		}
		
		//MenuBgを設定する.
		MenuBg.instance.Set( MenuBg.eType.Gacha, 0.0f, null );


		//Init InstantiateManager.
		m_Instantiator = PrefInstantiater.Create();
		// c_Prefs is empty, so Build receives no layouts.
		m_Instantiator.Build( c_Prefs );


		// 終わったらUnload.
		HotdogAssetBundleLoader.Unload( "menu_bg", true );



		// ガチャダイアログを開く.
		DialogGacha dialog = DialogGacha.Create( null, delegate( Dialog dialog_, string btag )
			{
			}
		);
		dialog.Open( false, delegate( Dialog dialog_ )
			{
			}
		);


		CommonUI.instance.header.Open( false );
		CommonUI.instance.header.DiaCoinButton_Enable( true );	// ダイヤコインボタンを使用可能に.
		CommonUI.instance.header.ItemSlot_Enable( false );		// ItemSlot無効に.
		CommonUI.instance.header.ItemSlot_Close( false, true ); // ItemSlotはCloseしておく.
		CommonUI.instance.header.ItemSlot_PleaseEnable( false );	// ItemSlotのVisibleを設定しておく.

		// Unlike the election scene, the footer is opened here as well as the header.
		CommonUI.instance.footer.Open( true, false );


		//-----------------------------------
		//チュートリアル判定.
		TutoHelper.eTuto nTuto = TutoHelper.eTuto.Dummy;
		// Only t013 is checked; otherwise nTuto stays Dummy and the login check runs instead.
		if( TutoHelper.instance.needTutorial( TutoHelper.eTuto.t013 ) )
		{
			nTuto = TutoHelper.eTuto.t013;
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
		}else{
			// Runs only when no tutorial script was started.
			HotdogUtils.instance.Login_Check();
		}

		//--------
		m_bInitialized = true;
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
		// Debug window titled "Room"; its contents are drawn by OnGUITestWindow.
		m_TestWinRect = GUI.Window( p_nWindowID, m_TestWinRect, OnGUITestWindow, "Room" );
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
		TADebug.Log( eTAG, "Cmd = " + p_Command + " / " + p_Param );
		// If the shared helper handles the command, it owns the reply, and this method returns
		// without calling p_Callback.
		if( HotdogUtils.instance.onScriptCommandCallback( p_ScriptCommand, p_Command, p_Param, p_Callback ) )
		{
			return;	// Util通知.
		}

		//--------
		bool bFoundCommand = false;

		// No cases, so bFoundCommand stays false for every command that reaches here.
		switch( p_Command )
		{
		}

		//--------
		if( bFoundCommand == false )
		{
			// Every remaining command is answered with 0 right away, so the tutorial script never
			// waits on this scene.
			if( p_Callback != null ) p_Callback( 0 );
		}
	}
}
