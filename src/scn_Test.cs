/*
 * Debug test scene. Start loads the shared tables and the "texts" bundle, then fills mainPanel
 * with one button per category. Pressing a category fills subPanel from the matching table, and
 * each subPanel press goes to a handler chosen by the current m_nMain. The handlers can jump to
 * map or battle scenes, open detail dialogs, or edit a debug party that is saved in GameInfo.
 * m_bDebugMenuVisible is shared state: dialogs clear it, Update hides the canvas while it is
 * false, and the dialog close callbacks set it again. A separate IMGUI window, registered with
 * TADebug in Awake, adjusts header values and moves to other scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class scn_Test : SceneBase {
	public GUISkin skin;			// Skin

	/// <summary>
	/// GUI.Window returns the rect after any drag, and OnGUITest stores it back here, so the window
	/// stays where the user left it from frame to frame.
	/// </summary>
	private Rect	m_TestWinRect = new Rect( 0, 80, 340, 580 );
	private Vector2	m_TestScrollPos = new Vector2( 0, 0 );

	public Canvas			canvas;

	public uGUIScrollPanel	mainPanel;
	public uGUIScrollPanel	subPanel;

	/// <summary>
	/// Used both as the log tag and as the key when the GUI draw delegate is registered.
	/// </summary>
	static string	eTAG = "scn_Test";

	/// <summary>
	/// The values must stay in the same order as c_MainMenu. MainMenuCreate tags each button with
	/// its list position, and onMainButtonDidPush casts that tag back to eMain, so adding a
	/// category means updating both lists in step.
	/// </summary>
	enum eMain {

		map = 0,
		area,
		battle_set,
		cat,
		monster,
		item,
		skill,
		eskill,
		party,
	};
	static List<string>	c_MainMenu = new List<string> { "地図", "エリア", "バトルセット", "キャット", "モンスター", "アイテム", "スキル", "敵スキル", "編成" };

	/// <summary>
	/// Decides which category handler onSubButtonDidPush calls, so it must always match what
	/// subPanel is currently showing.
	/// </summary>
	eMain		m_nMain;
	int			m_nSub;

	float		m_DbgTimeScale	= 1.0f;
	float		m_DbgTimeScaleLast	= 1.0f;
	/// <summary>
	/// Set by the map and area categories and read by AreaMenu to decide whether the map scene gets
	/// the "debug" argument.
	/// </summary>
	bool		isAreaDebug;

	bool		m_bDebugMenuVisible;

	/// <summary>
	/// Rarity picked by the cat menu's first button, cycling 0 to 4. m_CatRankButton keeps that
	/// button so its label can be rewritten without rebuilding the panel.
	/// </summary>
	int		m_nCatRank;
	Button	m_CatRankButton;

	//------------------------------------------------------------------------
	void Awake() {

		// Removed again in OnDestroy, so the test window is drawn only while this scene object
		// exists.
		TADebug.GUIDrawDelegateAppend(eTAG, OnGUITest, 1);
		canvas.gameObject.SetActive(true);
	}

	//------------------------------------------------------------------------
	void OnDestroy() {

		TADebug.Log( eTAG, "OnDestroy" );
		TADebug.GUIDrawDelegateRemove(OnGUITest);
	}

	//------------------------------------------------------------------------
	IEnumerator Start() {

		// 共通のテーブルをロード
		bool	waitFlag	= true;
		// Start is a coroutine that polls this flag each frame until CommonInit's callback clears
		// it. The panel handlers are hooked only after the tables are ready.
		def.CommonInit( defSystem.Scene.TEST, () => { waitFlag = false; } );

		while( waitFlag ) yield return 0;

		mainPanel.onButtonDidPush	= onMainButtonDidPush;
		subPanel.onButtonDidPush	= onSubButtonDidPush;

		// ヘッダーとフッターの表示を抑止
		CommonUI.instance.header.Close(false);
		CommonUI.instance.footer.Close(false);
		CommonUI.instance.header.DiaCoinButton_Enable(true);

		// テキスト
		{
			// The same flag is reused to wait for the "texts" bundle, whatever load status the
			// callback reports.
			waitFlag	= true;
			string	BundleName	= "texts";
			HotdogAssetBundleLoader.LoadAsync( BundleName, delegate(bool stat) { waitFlag = false; } );

			while( waitFlag ) yield return 0;
		}

        GameInfo.instance.isDebug = true;

		m_nCatRank	= 0;
		MainMenuCreate();

		m_bDebugMenuVisible	= true;

		// Update does nothing until this is set, so the canvas is not toggled while loading is
		// still in progress.
		m_bInitialized	= true;
	}

	// Update is called once per frame
	void Update () {

		if( !m_bInitialized ) return;

		// While a dialog or battle confirmation hides the menu, the canvas is forced off.
		if( m_bDebugMenuVisible == false ) {

			// メニュー非表示中、Canvas表示中
			if( canvas.isActiveAndEnabled ) {
				canvas.gameObject.SetActive(false);
			}
		}
		else {

			// メニュー表示中、Canvasの表示をデバッグ表示と逆にする
			if( canvas.isActiveAndEnabled == TADebug.visible ) {
				// When the menu is visible, the canvas is shown opposite to the TADebug overlay.
				// For example, if the overlay is visible and the canvas is active, both are true,
				// so the canvas is switched off.
				canvas.gameObject.SetActive(!TADebug.visible);
			}
			
		}
    }

	//------------------------------------------------------------------------
	void OnGUI() {

		GUI.skin	= skin;

		// Debug Field
		TADebug.GUIMatrixSet();

		// An empty vertical group between the matrix set and clear; it draws nothing itself.
		GUILayout.BeginVertical();
		GUILayout.EndVertical();

		TADebug.GUIMatrixClear();
	}

	//------------------------------------------------------------------------
	void MainMenuCreate() {

		int		i	= 0;
		foreach( var m in c_MainMenu ) {
			mainPanel.AddButton( m, i++, null );
		}
	}

	//------------------------------------------------------------------------
	void onMainButtonDidPush( Button p_Button, int p_nTag, string p_StringValue ) {

		TADebug.Log( eTAG, "onMainButtonDidPush " + p_nTag + ", " + p_StringValue );

		// パーティ設定画面から移動する場合
		if( m_nMain == eMain.party && p_nTag != (int)eMain.party ) {

			dbgPartyApply();
		}

		m_nMain		= (eMain)p_nTag;
		m_nSub		= 0;

		switch( m_nMain ) {

		// 地図
		case eMain.map:
			// Map clears both debug flags. Area sets isAreaDebug and goes straight to the areas of
			// map 1. Battle set turns on the battle-set flag.
			GameInfo.instance.isDebugBattleSet = false;
			isAreaDebug = false;
			MapMenuCreate();
			break;

		// エリア
		case eMain.area:
			GameInfo.instance.isDebugBattleSet = false;
			isAreaDebug = true;
			AreaMenuCreate(1);
			break;

		// バトルセット
		case eMain.battle_set:
			GameInfo.instance.isDebugBattleSet = true;
			BattleSetMenuCreate();
			break;

		// キャット
		case eMain.cat:
			CatMenuCreate();
			break;

		// モンスター
		case eMain.monster:
			MonsterMenuCreate();
			break;

		// アイテム
		case eMain.item:
			ItemMenuCreate();
			break;

		// スキル
		case eMain.skill:
			SkillMenuCreate();
			break;

		// 敵スキル
		case eMain.eskill:
			ESkillMenuCreate();
			break;

		// 編成
		case eMain.party:
			PartyMenuCreate();
			break;
		}
	}

	//------------------------------------------------------------------------
	void onSubButtonDidPush( Button p_Button, int p_nTag, string p_StringValue ) {

		TADebug.Log( eTAG, "onSubButtonDidPush " + p_nTag + ", " + p_StringValue );

		switch( m_nMain ) {

		// 地図
		case eMain.map:
			MapMenu( p_nTag, p_StringValue );
			break;

		// エリア
		case eMain.area:
			AreaMenu( p_nTag, p_StringValue );
			break;

		// バトルセット
		case eMain.battle_set:
			BattleSetMenu( p_nTag, p_StringValue );
			break;

		// キャット
		case eMain.cat:
			CatMenu( p_nTag, p_StringValue );
			break;

		// モンスター
		case eMain.monster:
			MonsterMenu( p_nTag, p_StringValue );
			break;

		// アイテム
		case eMain.item:
			ItemMenu( p_nTag, p_StringValue );
			break;

		// スキル
		case eMain.skill:
			SkillMenu( p_nTag, p_StringValue );
			break;

		// 敵スキル
		case eMain.eskill:
			ESkillMenu( p_nTag, p_StringValue );
			break;

		// 編成
		case eMain.party:
			PartyMenu( p_nTag, p_StringValue );
			break;
		}
	}

	//------------------------------------------------------------------------
	// マップ画面メニュー
	//------------------------------------------------------------------------
	WorldMapTable	m_MapTable;
	/// <summary>
	/// Loads the "texts" bundle, builds the world map table from it, unloads the bundle, and only
	/// then runs the callback. The callback runs whatever load status was reported.
	/// </summary>
	void MapMenuLoad( System.Action p_Callback ) {

		string	AssetBundleName	= "texts";
		HotdogAssetBundleLoader.LoadAsync( AssetBundleName, delegate(bool stat) {

			m_MapTable	= WorldMapTable.Create();
			HotdogAssetBundleLoader.Unload( AssetBundleName, true );

			p_Callback();

		} );

	}

	//------------------------------------------------------------------------
	void MapMenuCreate() {

		MapMenuLoad( delegate() {

			subPanel.Clear();
			subPanel.columnNum	= 1;
			// Each button's tag is the map ID, which MapMenu later passes to AreaMenuCreate as the
			// map number.
			foreach( var m in m_MapTable.mapList ) {
				subPanel.AddButton( m.Name, m.ID, null );
			}
		} );
	}
	
	//------------------------------------------------------------------------
	// エリア画面メニュー
	//------------------------------------------------------------------------
	void AreaMenuCreate( int p_nMapNo ) {

		// If the map table is not loaded yet, this loads it and calls itself again from the
		// callback; the second call finds the table set and continues.
		if( m_MapTable == null ) {

			// 地図テーブルがロードされていないので、先にロードさせる
			MapMenuLoad( delegate() {

				AreaMenuCreate( p_nMapNo );

			} );

			return;
		}

		// AssetBundle設定
		string	MapBundleName	= string.Format( "map_{0:000}", p_nMapNo );
		HotdogAssetBundleLoader.LoadAsync( MapBundleName, delegate(bool stat) {

			// 地図テーブル
			WorldMapTable.Info	mapInfo	= m_MapTable.mapList[p_nMapNo];

			// エリアテーブル
			MapTable	mapTable	= MapTable.Create( p_nMapNo );

			// 画面表示
			subPanel.Clear();
			subPanel.columnNum	= 2;
			foreach( var m in mapTable.areaList ) {
				subPanel.AddButton( m.ID.ToString(), m.ID, null );
			}

			// The bundle is released only after the area table is built and the buttons are added.
			// MapChange then makes this map and table current for the area handler.
			HotdogAssetBundleLoader.Unload( MapBundleName, true );

			GameInfo.instance.MapChange( p_nMapNo, mapTable );

		} );
	}

	//------------------------------------------------------------------------
	// バトルセットメニュー
	//------------------------------------------------------------------------
	BattleSetTable	m_BattleSetTable;
	void BattleSetMenuCreate() {

		// バトルセットテーブル
		m_BattleSetTable	= BattleSetTable.Create( null );
		subPanel.Clear();
		subPanel.columnNum	= 2;
		foreach( var m in m_BattleSetTable.battleSetList.Values ) {
			subPanel.AddButton( m.Label, m.ID, m.Label );
		}
	}

	//------------------------------------------------------------------------
	// キャットメニュー
	//------------------------------------------------------------------------
	void CatMenuCreate() {

		CharTable	table	= CharTable.CreateCatTable();
		subPanel.Clear();
		subPanel.columnNum	= 1;
		foreach( var m in table.tableList ) {

			// The entry with ID 0 is replaced by the rarity toggle button. Other entries are
			// labelled with a three-digit ID, for example "007:Name".
			if( m.ID == 0 ) {

				m_CatRankButton	= subPanel.AddButton( "Rair = " + m_nCatRank, m.ID, null );
			}
			else {
				subPanel.AddButton( string.Format( "{0:D3}:{1}", m.ID, m.Name ), m.ID, null );
			}
		}
	}

	//------------------------------------------------------------------------
	// モンスターメニュー
	//------------------------------------------------------------------------
	void MonsterMenuCreate() {

		CharTable	table	= CharTable.CreateMonsterTable();
		subPanel.Clear();
		subPanel.columnNum	= 1;
		foreach( var m in table.tableList ) {
			subPanel.AddButton( string.Format( "{0:D3}:{1}", m.ID, m.Name ), m.ID, null );
		}
	}

	//------------------------------------------------------------------------
	// アイテムメニュー
	//------------------------------------------------------------------------
	void ItemMenuCreate() {

		ItemTable	table	= ItemTable.CreateItemTable();
		subPanel.Clear();
		subPanel.columnNum	= 1;
		foreach( var m in table.table.Values ) {
			subPanel.AddButton( string.Format( "{0:D3}:{1}", m.ID, m.Name ), m.ID, null );
		}
	}
	
	//------------------------------------------------------------------------
	// スキルメニュー
	//------------------------------------------------------------------------
	void SkillMenuCreate() {

		SkillTable	table	= SkillTable.CreateSkillTable();
		subPanel.Clear();
		subPanel.columnNum	= 1;
		foreach( var m in table.table.Values ) {
			subPanel.AddButton( m.Name, m.ID, null );
		}
	}

	//------------------------------------------------------------------------
	// 敵スキルメニュー
	//------------------------------------------------------------------------
	void ESkillMenuCreate() {

		SkillTable	table	= SkillTable.CreateEnemySkillTable();
		subPanel.Clear();
		subPanel.columnNum	= 1;
		foreach( var m in table.table.Values ) {
			// Enemy skills pass their name as the string value, while the other tables pass null.
			subPanel.AddButton( m.Name, m.ID, m.Name );
		}
	}

	//------------------------------------------------------------------------
	// 編成メニュー
	//------------------------------------------------------------------------
	static List<int>			s_ItemBox;

	/// <summary>
	/// s_CatList is given the same list object as GameInfo.dbgPartyList. Its entries are positions
	/// in catTable.tableList, not character IDs.
	/// </summary>
	static List<int>			s_CatList;
	static int					s_CatLevel;
	static int					s_CatRank;
	List<Button>				m_CatButton;
	void PartyMenuCreate() {

		if( GameInfo.instance.dbgPartyList == null ) {
			GameInfo.instance.dbgPartyList	= new List<int>();
			// Default party when none exists: six slots holding 1 to 6. dbgPartyApply builds the
			// same default.
			for( int i=0; i<6; i++ ) {
				GameInfo.instance.dbgPartyList.Add(i+1);
			}
		}
		s_CatList	= GameInfo.instance.dbgPartyList;

		s_CatLevel	= GameInfo.instance.dbgPartyLevel;
		s_CatRank	= GameInfo.instance.dbgPartyRank;

		m_CatButton	= new List<Button>();
		subPanel.Clear();
		subPanel.columnNum	= 3;

		// The panel has three columns, so each row is a label button followed by "+" and "-", all
		// sharing the row tag. With six cats, tags 0 to 5 are cat rows, 6 is the level row and 7
		// is the rank row, which matches PartyMenu's checks against Count and Count+1. m_CatButton
		// is indexed by the same tag.
		int	BtnCnt	= 0;
		foreach( var index in s_CatList ) {
			string	strCat	= def.instance.catTable.tableList[index].Name;
			int		nCatID	= def.instance.catTable.tableList[index].ID;
			// The label button's string value is its row number, not a sign. PartyMenu therefore
			// takes its else branch: on a cat row it adds 9, and on the level or rank row it
			// resets to 0.
			Button	TmpButton	= subPanel.AddButton( strCat, BtnCnt, BtnCnt.ToString() );
			PartMenuButtonLabel_Set( TmpButton, index );
			Button	btn_protu	= subPanel.AddButton( "+", BtnCnt, "+" );
			Button	btn_miner	= subPanel.AddButton( "-", BtnCnt, "-" );
			m_CatButton.Add( TmpButton );
			BtnCnt++;
		}

		// Level row: the value button resets, "+" adds 1 and "+10" adds 10.
		Button	CatLevelBtn	= subPanel.AddButton( s_CatLevel.ToString(), BtnCnt, s_CatLevel.ToString() );
		subPanel.AddButton( "+", BtnCnt, "+" );
		subPanel.AddButton( "+10", BtnCnt, "+10" );
		PartMenuButtonLevelLabel_Set( CatLevelBtn, "Level", s_CatLevel ); 
		m_CatButton.Add( CatLevelBtn );
		BtnCnt++;

		// ランク
		CatLevelBtn	= subPanel.AddButton( s_CatRank.ToString(), BtnCnt, s_CatRank.ToString() );
		subPanel.AddButton( "+", BtnCnt, "+" );
		subPanel.AddButton( "-", BtnCnt, "-" );
		PartMenuButtonLevelLabel_Set( CatLevelBtn, "Rank", s_CatRank );
		m_CatButton.Add( CatLevelBtn );
		BtnCnt++;
	}

	//------------------------------------------------------------------------
	void MapMenu( int p_nTag, string p_StringValue ) {

		// The sub panel is about to show areas, so the category switches to area and the next
		// press reaches AreaMenu. isAreaDebug keeps the false value the map category set.
		m_nMain		= eMain.area;

		AreaMenuCreate( p_nTag );
	}

	//------------------------------------------------------------------------
	void AreaMenu( int p_nTag, string p_StringValue ) {

		TADebug.Log( eTAG, "AreaMenu " + p_nTag + ", " + p_StringValue );

		// Sets up the chosen area with no event, then pushes the map scene. The scene gets "debug"
		// only when it was entered through the area category.
		GameInfo.instance.AreaInit( p_nTag, NEvent.eType.Null );
		GameInfo.instance.AreaStart_Main();

		GameSystem.ScenePush( defSystem.Scene.MAP, delegate() { }, isAreaDebug ? "debug" : null, 0.0f );
	}

	//------------------------------------------------------------------------
	void BattleSetMenu( int p_nTag, string p_StringValue ) {

		GameInfo.instance.currentBattleSetName	= p_StringValue;

		// Battles started here use the main battle set table.
		def.instance.battleSetTable	= def.instance.battleSetTableMain;

		// A map number of 0 is treated as unset and replaced with map 1.
		if( GameInfo.instance.currentMapNo == 0 ) {
			GameInfo.instance.currentMapNo	= 1;
		}

		// Area 0 makes dbgPartyApply use the stored debug level instead of an area's level.
		GameInfo.instance.currentAreaNo	= 0;

		CommonUI.instance.header.HP_Full( true );
		dbgPartyApply();

		// Hides the menu and opens the header while the confirmation dialog is shown. Every close
		// path sets the flag back.
		m_bDebugMenuVisible	= false;
		CommonUI.instance.header.Open( false );

		DialogBattleConfirm dialog = DialogBattleConfirm.Create(null, (dialog_, btag) => {

			dialog_.Close(true, dialog_2=> {

				if(btag == "yes") {

					// On "yes", the party is applied and the header HP is synced from myInfo
					// before the battle scene starts with "debug". On any other answer the canvas
					// returns and the header closes again.
					GameInfo.instance.Party_Apply();
					CommonUI.instance.header.HPMax_Set( GameInfo.instance.myInfo.hpMax );
					CommonUI.instance.header.HP_Set( GameInfo.instance.myInfo.hp, true );
					CommonUI.instance.header.HP_Apply( false );

					GameInfo.instance.AreaStart_Main();

					GameSystem.SceneMove( defSystem.Scene.BATTLE, delegate() {}, "debug", 0.0f );
				}
				else {
					canvas.gameObject.SetActive(true);

					CommonUI.instance.header.Close( true );
					CommonUI.instance.header.ItemSlot_Enable(true);
				}

				m_bDebugMenuVisible	= true;
			});
		});

		dialog.Open();
	}

	/// <summary>
	/// Turns the stored debug party into myInfo's party. The base level comes from dbgPartyLevel
	/// when the current area is 0, otherwise from that area's Level in the current map data.
	/// </summary>
	void dbgPartyApply() {

		if( GameInfo.instance.dbgPartyList == null ) {
			GameInfo.instance.dbgPartyList	= new List<int>();
			for( int i=0; i<6; i++ ) {
				GameInfo.instance.dbgPartyList.Add(i+1);
			}
		}

		int	LevelBase;

		int	AreaNo	= GameInfo.instance.currentAreaNo;
		if( AreaNo == 0 ) {
			LevelBase	= GameInfo.instance.dbgPartyLevel;
		}
		else {
			LevelBase	= GameInfo.instance.currentMapData.areaList[AreaNo].Level;
		}

		// 0は除外
		List<int>	dbgPartyList	= new List<int>();

		foreach( var m in GameInfo.instance.dbgPartyList ) {
			if( m != 0 ) {
				dbgPartyList.Add( m );
			}
		}

		GameInfo.instance.myInfo.dbgParty_Set( dbgPartyList, LevelBase, GameInfo.instance.dbgPartyRank );

		GameInfo.instance.isDebug	= true;
	}

	//------------------------------------------------------------------------
	void CatMenu( int p_nTag, string p_StringValue ) {

		TADebug.Log( eTAG, "CatMenu " + p_nTag + "/" + p_StringValue );

		// Tag 0 is the rarity button. Pressing it at 4 gives 5, which wraps back to 0.
		if( p_nTag == 0 ) {

			m_nCatRank++;
			if( m_nCatRank >= 5 ) {
				m_nCatRank	= 0;
			}

			subPanel.SetButtonText( m_CatRankButton, "Rair = " + m_nCatRank );
		}
		else {

			m_bDebugMenuVisible	= false;

			// Any other tag creates a cat with that ID and the chosen rarity and shows its detail
			// dialog. The menu stays hidden until the dialog finishes closing.
			int	RairID	= m_nCatRank;

			NCat	nCat	= GameInfo.instance.myInfo.CreateNCat( p_nTag, RairID );
			DialogCatDetail dialog = DialogCatDetail.Create(DialogCatDetail.eInfoType.BOXCat, nCat, true, null, (dialog_, btag) => {

				dialog_.Close(true, dialog2=> {

					m_bDebugMenuVisible	= true;
				});
			});

			dialog.Open();
		}
	}

	//------------------------------------------------------------------------
	void MonsterMenu( int p_nTag, string p_StringValue ) {

		TADebug.Log( eTAG, "MonsterMenu " + p_nTag + "/" + p_StringValue );
	}

	//------------------------------------------------------------------------
	void ItemMenu( int p_nTag, string p_StringValue ) {

		TADebug.Log( eTAG, "ItemMenu " + p_nTag + "/" + p_StringValue );

		m_bDebugMenuVisible	= false;

		// Shows the item's detail dialog with the pressed item ID, hiding the menu until the close
		// callback runs.
		DialogItemDetail dialog = DialogItemDetail.Create( DialogItemDetail.eButtonType.BS, p_nTag, (Transform)null, (dialog_, btag) => {

			dialog_.Close(true, dialog2=> {

				m_bDebugMenuVisible	= true;
			});
		});

		dialog.Open();

		// アイテムリストを書き換え
		if( s_ItemBox != null ) {
			s_ItemBox.Add( p_nTag );
			s_ItemBox.RemoveAt(0);
			UpdateItemBoxList();
		}
	}

	//------------------------------------------------------------------------
	void UpdateItemBoxList() {

		foreach( var index in s_ItemBox ) {

			// Looks up each remembered item by ID in the item table.
			string	strItem	= def.instance.itemTable.table[index].Name;
		}
	}

	//------------------------------------------------------------------------
	void SkillMenu( int p_nTag, string p_StringValue ) {

	}

	//------------------------------------------------------------------------
	void ESkillMenu( int p_nTag, string p_StringValue ) {

	}

	//------------------------------------------------------------------------
	void PartyMenu( int p_nTag, string p_StringValue ) {

		// Level row. A value above c_LevelMax wraps to 0 and a value below 0 wraps to c_LevelMax.
		// For example, adding 10 when 5 below the maximum goes past it and gives 0. Each change is
		// saved at once.
		if( p_nTag == s_CatList.Count ) {
			if( p_StringValue == "+" ) {
				s_CatLevel	+= 1;
			}
			else if( p_StringValue == "+10" ) {
				s_CatLevel	+= 10;
			}
			else if( p_StringValue == "-" ) {
				s_CatLevel	-= 1;
			}
			else if( p_StringValue == "-10" ) {
				s_CatLevel	-= 10;
			}
			else {
				s_CatLevel	= 0;
			}

			if( s_CatLevel > def.c_LevelMax ) s_CatLevel = 0;
			if( s_CatLevel < 0 ) s_CatLevel = def.c_LevelMax;

			GameInfo.instance.dbgPartyLevel	= s_CatLevel;

			GameInfo.Save( false );

			Button	btn	= m_CatButton[p_nTag];
			PartMenuButtonLevelLabel_Set( btn, "Level", s_CatLevel );
		}
		else if( p_nTag == s_CatList.Count+1 ) {

			if( p_StringValue == "+" ) {
				s_CatRank	+= 1;
			}
			else if( p_StringValue == "-" ) {
				s_CatRank	-= 1;
			}
			else {
				s_CatRank	= 0;
			}

			// Rank row: wraps within 0 to 4, so "-" at 0 gives 4 and "+" at 4 gives 0.
			if( s_CatRank > 4 ) s_CatRank = 0;
			if( s_CatRank < 0 ) s_CatRank = 4;

			GameInfo.instance.dbgPartyRank	= s_CatRank;

			GameInfo.Save( false );

			Button	btn	= m_CatButton[p_nTag];
			PartMenuButtonLevelLabel_Set( btn, "Rank", s_CatRank );
		}
		else {

			// Cat row: "+" and "-" step the table position and the label button jumps 9. Going
			// past the end resets to 0 rather than wrapping by the remainder; with 20 entries,
			// position 15 plus 9 gives 0.
			int	nCatNo	= s_CatList[p_nTag];

			if( p_StringValue == "+" ) {
				nCatNo	+= 1;
			}
			else if( p_StringValue == "-" ) {
				nCatNo	-= 1;
			}
			else {
				nCatNo	+= 9;
			}

			if( nCatNo >= def.instance.catTable.tableList.Count ) {
				nCatNo	= 0;
			}
			else if( nCatNo < 0 ) {
				nCatNo	= def.instance.catTable.tableList.Count - 1;
			}

			s_CatList[p_nTag]	= nCatNo;

			// Written to GameInfo as well, then saved so the party survives leaving the scene.
			GameInfo.instance.dbgPartyList[p_nTag]	= nCatNo;
			GameInfo.Save( false );

			Button	btn	= m_CatButton[p_nTag];
			PartMenuButtonLabel_Set( btn, nCatNo );
		}
	}

	/// <summary>
	/// The second argument is a position in catTable.tableList. The label shows that entry's ID,
	/// name and attribute on three lines at font size 14.
	/// </summary>
	void PartMenuButtonLabel_Set( Button a_Button, int a_nCatID ) {

		Text	btnText	= a_Button.transform.FindChild("Text").GetComponent<Text>();

		btnText.fontSize	= 14;

		CharTable.Data	charData	= def.instance.catTable.tableList[a_nCatID];
		btnText.text	= charData.ID.ToString() + "\n" + charData.Name + "\n" + charData.Attr.ToString();
	}

	/// <summary>
	/// Shows the row's name above its current value, for example "Level\n12".
	/// </summary>
	void PartMenuButtonLevelLabel_Set( Button a_Button, string a_Label, int a_nLevel ) {

		Text	btnText	= a_Button.transform.FindChild("Text").GetComponent<Text>();

		btnText.fontSize	= 14;

		btnText.text	= a_Label + "\n" + a_nLevel.ToString();
	}

	//------------------------------------------------------------------------
	public void OnGUITest( int p_nWindowID ) {

		m_TestWinRect	= GUI.Window( p_nWindowID, m_TestWinRect, OnGUITestWindow, "scn_Test" );
	}

	//------------------------------------------------------------------------
	public void OnGUITestWindow( int p_nWindowID ) {

		// A 320 by 320 scroll area inside the 340 by 580 window, so the button list scrolls
		// vertically.
		m_TestScrollPos	= GUILayout.BeginScrollView( m_TestScrollPos, GUILayout.Width(320), GUILayout.Height(320) );

		GUILayout.BeginVertical("box");

		// サウンド
		if( GUILayout.Button( "音量　最大" ) ) {
			SoundManager.instance.SeVolumeSet( 1.0f );
			SoundManager.instance.BgmVolumeSet( 1.0f );
		}

		// コイン
		if( GUILayout.Button( "Coin Clear" ) ) {
			CommonUI.instance.header.Coin_Set( 0, 0 );
			CommonUI.instance.header.Coin_Apply( false );
		}

		// キャッシュクリア
		if( GUILayout.Button( "CahceClear" ) ) {
			GameSystem.SceneMove( defSystem.Scene.CACHECLEAR, delegate() {}, null, 0.0f );
		}

		// リブート
		if( GUILayout.Button( "Reboot" ) ) {
			GameSystem.SceneMove( defSystem.Scene.REBOOT, delegate() {}, null, 0.0f );
		}

		// フッター
		GUILayout.BeginHorizontal("box");
		if( GUILayout.Button( "FooterOpen" ) ) {
			CommonUI.instance.footer.Open(true, false);
		}
		if( GUILayout.Button( "FooterClose" ) ) {
			CommonUI.instance.footer.Close(true);
		}
		GUILayout.EndHorizontal();

		// アイテムスロット
		GUILayout.BeginHorizontal("box");
		if( GUILayout.Button( "ItmEna" ) ) {
			CommonUI.instance.header.ItemSlot_Enable( true );
		}
		if( GUILayout.Button( "ItmDis" ) ) {
			CommonUI.instance.header.ItemSlot_Enable( false );
		}
		GUILayout.EndHorizontal();

		// HP
		GUILayout.BeginHorizontal("box");
		if( GUILayout.Button( "Life + 10%" ) ) {
			// Adds or removes a tenth of c_HPMax, truncated to an int.
			CommonUI.instance.header.HP_Add( (int)(def.c_HPMax * 0.1f), true );
		}
		if( GUILayout.Button( "Life - 10%" ) ) {
			CommonUI.instance.header.HP_Add( -(int)(def.c_HPMax * 0.1f), true );
		}
		if( GUILayout.Button( "Life = 50%" ) ) {
			CommonUI.instance.header.HP_Set( def.c_HPMax / 2, true );
		}
		if( GUILayout.Button( "Life = 100%" ) ) {
			CommonUI.instance.header.HP_Set( def.c_HPMax, true );
		}
		GUILayout.EndHorizontal();

		// ダイヤ
		GUILayout.BeginHorizontal("box");
		if( GUILayout.Button( "Dia + 1" ) ) {
			CommonUI.instance.header.Dia_Add( 1, 0, true );
		}
		if( GUILayout.Button( "Dia - 1" ) ) {
			CommonUI.instance.header.Dia_Use( 1, true );
		}
		GUILayout.EndHorizontal();

		// コイン
		GUILayout.BeginHorizontal("box");
		if( GUILayout.Button( "Coin + 1" ) ) {
			CommonUI.instance.header.Coin_Add( 1, 0, true );
		}
		if( GUILayout.Button( "Coin - 1" ) ) {
			CommonUI.instance.header.Coin_Use( 1, true );
		}
		GUILayout.EndHorizontal();

		// レベル
		GUILayout.BeginHorizontal("box");
		if( GUILayout.Button( "Level + 1" ) ) {
			// The header level always changes, but myInfo.level only moves within 1 to 100, so the
			// two can differ at the limits.
			CommonUI.instance.header.Level_Add( 1, true );
			if(GameInfo.instance.myInfo.level < 100)
			{
				GameInfo.instance.myInfo.level++;
				Debug.Log("現在のレベル：" + GameInfo.instance.myInfo.level);
			}
		}
		if( GUILayout.Button( "Level - 1" ) ) {
			CommonUI.instance.header.Level_Add( -1, true );
			if(GameInfo.instance.myInfo.level > 1)
			{
				GameInfo.instance.myInfo.level--;
			}
		}

        // 経験値
        if ( GUILayout.Button( "Exp + 10" ) ) {
			CommonUI.instance.header.Exp_Add( 10, true );
        }
        if ( GUILayout.Button( "Exp - 10" ) ) {
			CommonUI.instance.header.Exp_Add( -10, true );
        }
        if ( GUILayout.Button( "Exp = 0" ) ) {
			CommonUI.instance.header.Exp_Set( 0, true );
        }
		GUILayout.EndHorizontal();

        // タイトルへ移動
        if ( GUILayout.Button( "タイトル画面へ" ) ) {
	    	GameSystem.SceneMove( defSystem.Scene.TITLE, delegate() {}, null, 0.0f );
        }
        // バトル画面へ移動
        else if ( GUILayout.Button( "バトル画面へ" ) ) {
            GameSystem.SceneMove( defSystem.Scene.BATTLE, delegate() {}, null, 0.0f );
        }
        // デザイン属性画面へ移動
        else if ( GUILayout.Button( "Design画面へ" ) ) {
            GameSystem.SceneMove( defSystem.Scene.DESIGN, delegate() {}, null, 0.0f );
        }

		GUILayout.EndVertical();

        GUILayout.EndScrollView();

        // The drag area covers the whole window, so the window can be dragged from any point not
        // taken by a control.
        GUI.DragWindow( new Rect( 0, 0, m_TestWinRect.width, m_TestWinRect.height ) );
	}
}
