/*
 * Runs the item screen: a coroutine Start waits for common scene setup and the menu_bg asset
 * bundle, sets the menu background, builds the prefab instantiator, opens the item list dialog and
 * configures the shared header and footer. It then either runs an automatic tutorial script or
 * does a login check. Tutorial commands go through onScriptCommandCallback, which focuses or waits
 * on buttons inside the item list, item detail and mix dialogs. Update and OnUpdate do no work and
 * return early until Start sets m_bInitialized. A debug window is registered in Awake, removed in
 * OnDestroy, and offers scene-change buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scn_Item : SceneBase {
	/// <summary>
	/// Used as the log tag and as the key when registering the debug GUI delegate.
	/// </summary>
	const string eTAG = "scn_Item";
	PrefInstantiater		m_Instantiator		= null;
	DialogItemList			m_DialogItemList	= null;


	//ワーク
	Rect m_TestWinRect;
	/// <summary>
	/// Kept between OnGUI calls; OnGUITest stores the rect returned by GUI.Window, so a dragged
	/// window keeps its new position.
	/// </summary>
	Vector2 m_TestScrollPos;

	//デバッグタイムスケール
	float m_DbgTimeScale = 1f;
	float m_DbgTimeScaleLast = 1f;


	public scn_Item() {
		// The window is 340 by 580, so the 320 by 500 scroll view in OnGUITestWindow fits inside
		// it.
		m_TestWinRect = new Rect(  0, 80, 340, 580 );
		m_TestScrollPos.x = 0;
		m_TestScrollPos.y = 0;
	}


	//=========================================================================
	// シーンごとに異なる可能性のある処理
	//=========================================================================
	static PrefInstantiater.Layout[] c_Prefs = new PrefInstantiater.Layout[] {};


	//=========================================================================
	// 初期化
	//=========================================================================
	void Awake() {
		TADebug.GUIDrawDelegateAppend( eTAG, OnGUITest, 1 );
	}


	//=========================================================================
	// 終了
	//=========================================================================
	void OnDestroy() {
		TADebug.Log( eTAG, "OnDestroy" );

		//デバッグ用
		TADebug.GUIDrawDelegateRemove( OnGUITest );
	}


	//=========================================================================
	// Use this for initialization
	//=========================================================================
	IEnumerator Start() {
		bool bWait;

		bWait = true;
		// CommonInit reports completion through the callback; the loop yields one frame per check
		// until the callback clears bWait.
		def.CommonInit( defSystem.Scene.ITEM, () => { bWait = false; } );
		while( bWait )	yield return 0;

		bWait = true;
		// The load status is ignored, so the scene carries on to MenuBg.Set even if the load
		// fails.
		HotdogAssetBundleLoader.LoadAsync( "menu_bg", (stat)=>{ bWait = false; } );
		while( bWait )	yield return 0;
		MenuBg.instance.Set( MenuBg.eType.Menu, 0f, null );

		//------------------------------
		//インスタンサ
		//------------------------------
		m_Instantiator = PrefInstantiater.Create();
		// c_Prefs is an empty array, so Build receives zero layouts.
		m_Instantiator.Build( c_Prefs );

		//------------------------------
		//メニュー背景
		//------------------------------
		HotdogAssetBundleLoader.Unload( "menu_bg", true );


		//------------------------------
		//アイテムリスト作成
		//------------------------------
		m_DialogItemList = DialogItemList.Create( 
			DialogItemDetail.eButtonType.USE_IN_MENU,
			ItemListDraw.eItemFilter.All,
			obvitro.consts.eEFFECT.NONE,
			obvitro.consts.eATTR.NONE,
			GameInfo.instance.myInfo.level,
			false,
			(Transform)null,
			(dialog, bTag)=>{ },
			(dialogItemList, uid)=>{ }
		);
		// The dialog is created with no-op callbacks, so choices made in the list trigger nothing
		// in this scene.
		m_DialogItemList.spaceFooter = true;
		m_DialogItemList.Open( false, _=>{ });

		//共通UI
		CommonUI.instance.header.Open( false );
		CommonUI.instance.header.DiaCoinButton_Enable( true );
		CommonUI.instance.header.ItemSlot_Enable( false );
		CommonUI.instance.header.ItemSlot_Close( false, true );

		CommonUI.instance.header.ItemSlot_PleaseEnable( false );

		CommonUI.instance.footer.Open( true, false );


		//アップデートなどでの自動起動するチュートリアル制御
		TutoHelper.eTuto tutoIDAuto = TutoHelper.eTuto.Dummy;

		// t009 is marked completed without running a script; only t017_2 can start the automatic
		// tutorial. If both are pending, t009 is completed and t017_2 still runs.
		if( TutoHelper.instance.needTutorial( TutoHelper.eTuto.t009 ) ) {
			//武器レベルアップ時の要チュートリアル
			TutoHelper.instance.Completed( TutoHelper.eTuto.t009 );
		}
		if( TutoHelper.instance.needTutorial( TutoHelper.eTuto.t017_2 ) ) {
			//ギルドガチャから戻ったときの要チュートリアル
			tutoIDAuto = TutoHelper.eTuto.t017_2;
		}

		//チュートリアルの手動起動
		if( tutoIDAuto != TutoHelper.eTuto.Dummy ) {
			// When the script finishes, the script is stopped. Each command it issues is routed to
			// onScriptCommandCallback below.
			HotdogUtils.instance.TutorialScript_Exec(
				tutoIDAuto,
				(stat)=>{
					HotdogUtils.instance.ScriptStop();
				},
				onScriptCommandCallback,
				PanelManager.instance.alignmanScript
			);
		} else {
			HotdogUtils.instance.Login_Check();		//ログイン
		}


		// Set last, so the update methods skip work for the frames Start spends yielding.
		m_bInitialized = true;
	}


	///////////////////////////////////////////////////////////////////////////
	// Update is called once per frame
	///////////////////////////////////////////////////////////////////////////
	void Update() {
		if( !m_bInitialized ) {
			return;
		}
	}
	public override void OnUpdate(){
		if( !m_bInitialized ) {
			return;
		}
	}
	public override void OnLateUpdate(){
	}
	public override void OnFixedUpdate(){
	}


	// ゲーム中イベント処理
	void onScriptCommandCallback(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, System.Action<int> p_Callback) {
		TADebug.Log( eTAG, "Cmd = " + p_Command + " / " + p_Param );

		// The shared handler goes first. If it returns true, it has dealt with the command, and
		// this method returns without calling p_Callback again.
		if( HotdogUtils.instance.onScriptCommandCallback(p_ScriptCommand, p_Command, p_Param, p_Callback) ) {
			return;
		}

		// True when p_Callback is deferred to a UI event; false lets the final check resume the
		// script at once.
		bool bWait = false;

		switch( p_Command ) {
		case "filterButton_focus":
			{
				//武器絞り込みボタン
				UIButtonTween uiButton = m_DialogItemList.itemListDraw.filterButton;
				// A p_Param of "1" turns the focus on and any other value turns it off. The same
				// rule applies to every _focus case below.
				HotdogUtils.instance.Tutorial_ButtonFocus( uiButton, p_Param == "1", 12, 0, 0, null );
			}
			break;

		case "filterWeapon_wait":
			//絞り込みメニューでの武器押下
			bWait = true;
			// The stored delegate calls p_Callback when the tutorial filter button is pressed, so
			// the script waits until the user acts.
			m_DialogItemList.itemListDraw.onTutoFilterButton = () => {
				p_Callback( 0 );
			};
			break;

		case "weapon_focus":
			{
				//リストの武器があるボタン
				UIButtonTween uiButton = m_DialogItemList.itemListDraw.tutoListItem.button;
				HotdogUtils.instance.Tutorial_ButtonFocus( uiButton, p_Param == "1", 8, 0, 0, uiButton );
			}
			break;

		case "weaponSelect_wait":
			{
				//リスト武器押下
				UIButtonTween uiButton = m_DialogItemList.itemListDraw.tutoListItem.button;
				HotdogUtils.instance.Tutorial_ButtonWait( uiButton, p_Callback );

				bWait = true;
			}
			break;

		case "weaponDetailOpen_wait":
			//リストでの武器押下から詳細ダイアログが開くまで
			bWait = true;
			// The script stays blocked until the detail dialog reports that it has opened.
			m_DialogItemList.itemListDraw.dialogItemDetail.onTutoDialogOpened = (sender)=>{
				p_Callback( 0 );
			};
			break;

		case "kyoukaButton_focus":
			{
				//アイテム詳細から強化を開くボタン
				int nIdx = 4;
				// The kyoukaButton_wait case uses the same index 4, so the highlighted button is
				// also the one the script waits on.
				UIButtonTween uiButton = m_DialogItemList.itemListDraw.dialogItemDetail.buttons[ nIdx ];
				HotdogUtils.instance.Tutorial_ButtonFocus( uiButton, p_Param == "1", 8, 0, 0, uiButton );
			}
			break;

		case "kyoukaButton_wait":
			{
				//アイテム詳細から強化を開くボタン
				int nIdx = 4;
				UIButtonTween uiButton = m_DialogItemList.itemListDraw.dialogItemDetail.buttons[ nIdx ];
				HotdogUtils.instance.Tutorial_ButtonWait( uiButton, p_Callback );

				bWait = true;
			}
			break;

		case "itemMixOpen_wait":
			//強化ダイアログが開くまで
			bWait = true;
			// The script resumes once the mix dialog reports that it has opened.
			m_DialogItemList.itemListDraw.onTutoDialogItemMixOpened = (sender)=>{
				p_Callback( 0 );
			};
			break;

		case "sozaiArea_focus":
			{
				//強化する素材選択エリア
				UIWidget uiWidget = m_DialogItemList.itemListDraw.dialogItemMixConfirm.itemListDraw.listSelectFrameWd;
				GameObject obj = uiWidget.gameObject;
				HotdogUtils.instance.Tutorial_WidgetFocus( uiWidget, p_Param == "1", 8, 0, 0, obj );
			}
			break;

		case "sozaiItemButton_focus":
			{
				//素材選択エリアに並んでいるボタン
				UIButtonTween uiButton = m_DialogItemList.itemListDraw.dialogItemMixConfirm.itemListDraw.tutoListItem.button;
				// Unlike the other focus calls, this one passes -70 as the last numeric argument.
				HotdogUtils.instance.Tutorial_ButtonFocus( uiButton, p_Param == "1", 16, 0, -70, uiButton );
			}
			break;

		case "sozaiItemButton_wait":
			{
				//素材選択エリアに並んでいるボタン
				UIButtonTween uiButton = m_DialogItemList.itemListDraw.dialogItemMixConfirm.itemListDraw.tutoListItem.button;
				GameObject obj = uiButton.gameObject;
				HotdogUtils.instance.Tutorial_ButtonWait( uiButton, p_Callback );

				bWait = true;
			}
			break;

		case "mixOkButton_focus":
			{
				//強化確認のOKボタン
				int nIdx = 0;
				UIButtonTween uiButton = m_DialogItemList.itemListDraw.dialogItemMixConfirm.buttons[ nIdx ];
				HotdogUtils.instance.Tutorial_ButtonFocus( uiButton, p_Param == "1", 8, 0, 0, null );
			}
			break;

		case "force_mixRate100":
			//強化演出１００％にする
			m_DialogItemList.itemListDraw.dialogItemMixConfirm.forceMixEffectComplete = true;
			break;

		case "mixOkButton_wait":
			{
				//強化確認のOKボタン押下
				int nIdx = 0;
				UIButtonTween uiButton = m_DialogItemList.itemListDraw.dialogItemMixConfirm.buttons[ nIdx ];
				HotdogUtils.instance.Tutorial_ButtonWait( uiButton, p_Callback );

				bWait = true;
			}
			break;

		case "mixEffect_wait":
			//強化演出ダイアログが消えるまで
			bWait = true;
			// The script resumes only when the mix effect reports its end.
			m_DialogItemList.itemListDraw.dialogItemMixConfirm.onTutoMixEffectEnd = (sender)=>{
				p_Callback( 0 );
			};
			break;
		}

		// Focus cases, the flag case and unknown commands resume the script here. The null check
		// allows a script that supplied no callback.
		if( !bWait && p_Callback != null ) {
			//演出終了で制御を返却する
			p_Callback( 0 );
		}
	}

	//=========================================================================
	//	テスト
	//=========================================================================
	// GUI表示
	public void OnGUITest( int p_nWindowID ) {
		// Stores the returned rect so that drag movement persists to the next frame.
		m_TestWinRect = GUI.Window( p_nWindowID, m_TestWinRect, OnGUITestWindow , "Room" );
	}

	public void OnGUITestWindow( int p_nWindowID ) {
		m_TestScrollPos = GUILayout.BeginScrollView( m_TestScrollPos, GUILayout.Width(320), GUILayout.Height(500) );
		GUILayout.BeginVertical( "box" );

		if( GUILayout.Button( "Change" ) ) {
			// Both buttons pass an empty completion action and a zero value to
			// GameSystem.SceneMove.
			GameSystem.SceneMove( defSystem.Scene.TITLE, () => { }, null, 0f );
		}

		if( GUILayout.Button( "Reboot" ) ) {
			GameSystem.SceneMove( defSystem.Scene.REBOOT, () => { }, null, 0f );
		}

		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		// The drag area covers the whole window, so dragging anywhere that is not a control moves
		// it.
		GUI.DragWindow( new Rect( 0,0, m_TestWinRect.width, m_TestWinRect.height ) );
	}
}
