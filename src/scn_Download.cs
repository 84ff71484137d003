/*
 * Runs the download step between scenes. Start waits for common scene setup and for sound loading.
 * It then keeps trying to create the asset-bundle loader, showing an error dialog and retrying
 * after each failure. Next it requests the server time, saves the returned version string into
 * player info, and moves to the static nextScene, which becomes REBOOT if that request fails. The
 * tips helpers show text entries from a "tips" resource in a timed loop, and a debug window is
 * registered for the object's lifetime.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

#pragma warning disable 0219

public class scn_Download : SceneBase
{
	////////////////////////////////////////////////////////////////
	//	定義
	////////////////////////////////////////////////////////////////
	public enum eType
	{
		App,	// アプリバージョンアップダウンロード.
		Stage,	// ステージバトル用.
	};

	private static string
		eTAG = "scn_Download";

	/// <summary>
	/// Static, so a value assigned before this scene loads is still there when Start runs.
	/// </summary>
	public static eType
		downloadType;

	/// <summary>
	/// Read once at the end of Start. Because it is static and the only assignment here is the
	/// REBOOT on failure, that value stays set for later visits until something assigns it again.
	/// </summary>
	public static defSystem.Scene
		nextScene = defSystem.Scene.TITLE;


	////////////////////////////////////////////////////////////////
	//	メンバ変数
	////////////////////////////////////////////////////////////////
	public TouchPad
		touchPad;

	public Font
		ttFont;

	public UIAtlas
		uiAtlas;

	public Fade
		uiFade;

	public Progress
		progress;

	public TipsDraw
		prefTipsDraw;

	private TipsDraw
		m_TipsDraw;

	private int
		m_nTotalNum;
	private int
		m_nCurrentNum;
	private bool
		m_bCompleted;

	///////////////////////
	//	デバッグ用.
	///////////////////////
	private Rect
		m_TestWinRect = new Rect( 0, 80, 340, 580 );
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
		//Init.
		bool bWait = true;
		// bWait is a local captured by the callback. The coroutine polls it once per frame until
		// the callback clears it, and the same flag is reused for every later wait in Start.
		def.CommonInit(
			defSystem.Scene.DOWNLOAD,
			delegate( )
			{
				bWait = false;
			}
		);
		while( bWait ) yield return 0;

		// BGM・SE読み込みが終わるまで待つ.
		while( ! SoundHelper.instance.isReady ) yield return 0;


		//遷移先がバトルだったらロードにかかる時間が長いので、ローディングUIに時間のかかる事を伝える.
		if( nextScene == defSystem.Scene.BATTLE ) Loading.longLoading = true;

		//--------
		m_bInitialized = true;


			// ネット接続のテスト.
		bool bForceDownload = false;
		// Each pass tries to set up the loader once. The loop exits only on success; after a
		// failure the error dialog must be dismissed before the next attempt, and every attempt
		// passes the same false flag.
		while( true )
		{
			// ネット・パイプテスト.
			{	bool stat = false;
				// Reset before each call, because the previous callback left it false and the wait
				// below would otherwise pass at once.
				bWait = true;
				HotdogAssetBundleLoader.Create( bForceDownload, delegate( bool stat_ )
					{
						bWait = false;
						stat = stat_;
					}
				);
				while( bWait ) yield return 0;

				// On success leave the loop; otherwise fall through to the error dialog.
				if( stat ) break;
			}

			// パイプライン確立が出来なかった場合はエラー表示.
			{	string title = Localization.Get( "dialog_net_title_error" );
				string message = Localization.Get( "dialog_net_comm_error" );
				bWait = true;
				Dialog dialog = DialogHelper.Create( title, message,
					Dialog.eType.OK,
					false,
					null,
					delegate( Dialog dialog_, string btag )
					{
						// bWait is cleared only in the close-completion callback, so the retry
						// starts after the dialog has finished closing.
						dialog_.Close( true, delegate( Dialog dialog__ )
							{
								bWait = false;
							}
						);
					}
				);
				dialog.Open();
				while( bWait ) yield return 0;
			}
		}


		// 最新バージョン情報の取得.
		{
			bWait = true;

			// The handler reads the common and time results only on status 200; the time result is
			// fetched but not used here.
			obvitro.network.TANetworkManager.instance.Get(
				obvitro.network.TANetworkManager.instance.time(),
				delegate( obvitro.network.Results results )
				{
					if( results.resCode == 200 )
					{
						obvitro.network.ResultCommon resCommon = results.Get<obvitro.network.ResultCommon>();
						obvitro.network.ResultTime resTime = results.Get<obvitro.network.ResultTime>();

						// The version is stored as a string and saved right away with Save( false
						// ).
						string version_data = resCommon.version_data.ToString();
						PlayerInfo.instance.setStr( PlayerInfo.eKey.VersionData, version_data );
						PlayerInfo.Save( false );
					}
					else
					{
						nextScene = defSystem.Scene.REBOOT;		// 失敗した場合は強制的に REBOOT へ.
					}

					// Cleared on both branches, so the wait ends whether the request succeeded or
					// failed.
					bWait = false;
				}, false
			);
			while( bWait ) yield return 0;
		}

		// 次のシーンに遷移する.
		yield return 0;
		GameSystem.SceneMove( nextScene, delegate() { }, null );
	}

	//--------
	private IEnumerator Tips_Exec()
	{
		// 始めの1個目は表示しない.
		yield return new WaitForSeconds( 2.0f );

		m_TipsDraw.TitleSet( null );		// タイトルはNULLにしておく.
		m_TipsDraw.MessageSet( null );

		// Each tips entry is an array whose element 0 is the title and element 1 is the text, both
		// passed through Keyword_Conv.
		string tipsJson = ResourceManager.TextLoad( "tips", false, false );
		JSONObject json_tips = new JSONObject( tipsJson );

		int nJsonIndex = 0;
		while( true )
		{
			JSONObject json = json_tips[ nJsonIndex ];

			string tipsTitle = def.Keyword_Conv( json[0].str );		// [ 0 ]キーワード.
			string tipsText = def.Keyword_Conv( json[1].str );		// [ 1 ]文章.

			m_TipsDraw.TitleSet( tipsTitle );
			m_TipsDraw.MessageSet( tipsText );
			yield return new WaitForSeconds( 5.0f );

			nJsonIndex ++;
			// Wraps the index: with 3 entries it runs 0, 1, 2, 0, … with 5 seconds per entry after
			// the first 2-second blank wait.
			nJsonIndex %= json_tips.Count;		// 最後まで行ったら最初に戻す.
		}
	}

	//--------
	private void Tips_Start()
	{
		m_TipsDraw = Instantiate( prefTipsDraw );
		// Started by name so that Tips_Stop can stop it with the same string.
		StartCoroutine( "Tips_Exec" );
		// Placed under the low bottom alignment, 200 units up.
		GameUtils.AttachChild( PanelManager.instance.alignmanLow.alignBottom.gameObject, m_TipsDraw.gameObject, new Vector3( 0, 200, 0 ) );
	}

	//--------
	private void Tips_Stop()
	{
		// Stops the coroutine before destroying the object it writes to.
		StopCoroutine( "Tips_Exec" );
		Destroy( m_TipsDraw.gameObject );
	}

	//--------
	//Update.
	private void Update()
	{
		// m_bInitialized is set only after common init and sound loading finish, so the update
		// hooks do nothing before then.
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
		// GUI.Window returns the dragged rectangle; storing it keeps the window where the user
		// left it on the next frame.
		m_TestWinRect = GUI.Window( p_nWindowID, m_TestWinRect, OnGUITestWindow, "Test" );
	}

	//--------
	public void OnGUITestWindow( int p_nWindowID )
	{
		m_TestScrollPos = GUILayout.BeginScrollView( m_TestScrollPos, GUILayout.Width( 320 ), GUILayout.Height( 500 ) );
		GUILayout.BeginVertical( "box" );
		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		GUI.DragWindow( new Rect( 0, 0, m_TestWinRect.width, m_TestWinRect.height ) );
	}
}
