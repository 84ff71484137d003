/*
 * Test scene that runs the shared scene setup, loads the "texts" bundle, and then shows one
 * draggable IMGUI window full of test buttons, registered through TADebug. Start waits for two
 * callbacks one after the other, then registers OnGUITest and sets m_bInitialized; OnDestroy
 * removes that same delegate. OnGUITest places the window, and OnGUITestWindow lays out buttons
 * inside a scroll view. Each button edits GameInfo.instance.myInfo, resets or completes TutoHelper
 * tutorials, opens a dialog, plays a script, sends a TANetworkManager request or changes scene.
 * Two buttons run local drop and gacha simulations and log the resulting percentages.
 */
using UnityEngine;
using System.Collections;
using obvitro.network;
using System.Collections.Generic;

//---------------------------------------------------------------------------
// 
//  シーンのテスト
//  
//---------------------------------------------------------------------------
public class scn_Design : SceneBase
{
	// システム用共有フォント
	public GUISkin	skin;
	/// <summary>
	/// Passed to HotdogUtils.instance.ScriptInit by the three buttons that set up script playback
	/// themselves.
	/// </summary>
	public Font		scriptFont;
	public UIFont	scriptBMFont;

	/// <summary>
	/// Starting window rectangle: left edge at 0, 80 units down, 340 wide and 580 tall. OnGUITest
	/// writes back whatever GUI.Window returns, so this field keeps the position after the user
	/// drags the window.
	/// </summary>
	Rect	m_TestWinRect = new Rect( 0f, 80, 340f, 580f );
	/// <summary>
	/// Kept between frames so the scroll view stays where the user left it.
	/// </summary>
	Vector2 m_TestScrollPos;

	float	m_DbgTimeScale		= 1f;
	float	m_DbgTimeScaleLast	= 1f;

	/// <summary>
	/// Written by the first achievement button's response and read by the second button as the uid
	/// to claim. Until the first response arrives it holds its default value.
	/// </summary>
	private long s_ResultAchievementUserClearedUid;

	/// <summary>
	/// Used as the log tag for every TADebug.Log call and as the key when the GUI delegate is
	/// registered.
	/// </summary>
	private static string eTAG = "scn_Design";
	//===========================================================================
	// WakeUp this.
	//===========================================================================
	void Awake()
	{
	}

	//===========================================================================
	// このシーンが破棄される時に処理
	//===========================================================================
	void OnDestroy()
	{
		// Logs the teardown so it can be matched against the Start sequence in the debug output.
		TADebug.Log( eTAG, "OnDestroy");
		// Removes the same OnGUITest method reference that Start appended, so the debug drawer
		// stops calling into this component.
		TADebug.GUIDrawDelegateRemove(OnGUITest);
	}
	//===========================================================================
	// このシーンが開始される時に処理
	//===========================================================================
	IEnumerator Start()
	{
		// One flag serves both waits in Start. Each callback sets it to false, and it is set back
		// to true before the next wait begins.
		bool	_bWait = true;
		// CommonInit finishes asynchronously and signals completion only through the lambda.
		def.CommonInit( defSystem.Scene.DESIGN,()=>{
			_bWait = false;
		});
		// Yielding 0 resumes the coroutine on the next frame, so the loop checks the flag once per
		// frame. If the callback never runs, Start never gets to set m_bInitialized.
		while( _bWait ){ yield return 0; }

		// デバッグＵＩの表示を行う
		TADebug.GUIDrawDelegateAppend(eTAG, OnGUITest, 1);

		// Header and footer are closed with false as the first argument. Later buttons open them
		// again when a dialog needs them.
		CommonUI.instance.header.Close( false );
		CommonUI.instance.footer.Close( false );

		//================================
		// 非同期にパックデータを読み込む場合の記法
		_bWait = true;
		// The bundle name is the only input to LoadAsync. The result flag passed to the callback
		// is ignored, so Start goes on whether or not the load succeeded.
		string	_BundleName = "texts";
		HotdogAssetBundleLoader.LoadAsync( _BundleName, ( bool stat )=>{
			_bWait = false;
		});
		// The second wait, again one flag check per frame, so GameInfo.instance.isDebug and
		// m_bInitialized are only set after the bundle callback has run.
		while( _bWait ){ yield return 0; }
		
		// Switches the shared game info into debug mode for every scene that reads it after this
		// one.
		GameInfo.instance.isDebug = true;

		//============================================================================
		m_bInitialized = true;
	}
	//===========================================================================
	// 毎フレームの処理
	//===========================================================================
	void Update ()
	{
		// Returns early until Start has finished. Once initialized there is still nothing to do
		// each frame, because all the work happens in the GUI callbacks.
		if( m_bInitialized == false ) return;
	}

	//===========================================================================
	//
	//===========================================================================
	public void OnGUITest(int p_nWindowID)
	{
		// The window id comes from the caller. OnGUITestWindow draws the contents, and the
		// returned rect replaces the stored one so dragging persists between frames.
		m_TestWinRect = GUI.Window( p_nWindowID, m_TestWinRect, OnGUITestWindow, "scn_Design");
	}
	//===========================================================================
	//
	//===========================================================================
	public void OnGUITestWindow(int p_nWindowID)
	{
		// The scroll view is 20 narrower than the window and as tall as it, so the long button
		// list scrolls inside the fixed window.
		m_TestScrollPos = GUILayout.BeginScrollView( m_TestScrollPos,
		    GUILayout.Width(m_TestWinRect.width-20), GUILayout.Height(m_TestWinRect.height));

		// Leaves room below the window title before the first button.
		GUILayout.Space( 20f );

		// In IMGUI, GUILayout.Button returns true only in the pass that handles the click, so each
		// block below runs once per press.
		if (GUILayout.Button("シナリオスキップ確認" ) )
		{
			// Opens the scenario-skip confirmation with a fixed chapter title. Every button tag
			// closes the dialog, but only "yes" logs the state of the dialog's skip-all check box.
			DialogSkipConfirm	_DialogSkipConfirm = DialogSkipConfirm.Create( "第01章「長老のいる村」", null, (dialog, btag) =>{
				if( btag == "yes" )
				{
					// スキップする
					TADebug.Log( eTAG, "スキップ=" + ((DialogSkipConfirm)dialog).skipAllChecked );
				}
				dialog.Close();
			});
			_DialogSkipConfirm.Open();
		}
		if (GUILayout.Button("キャットレベルキャップセット＆推しメンスタンプMAX" ) )
		{
			// Only the first cat in the filtered list is changed. If the list is empty the click
			// does nothing.
			List<NCat>		_cats = GameInfo.instance.myInfo.Cat_GetFiltered( false, false );
			if( _cats.Count > 0 )
			{
				NCat	_NCat = _cats[0];
				// Sets the level to exactly levelMax and maxes the stamp count at
				// def.c_OshimenLevelUpTimes.
				_NCat.level = _NCat.levelMax;
				_NCat.oshimenTimes = def.c_OshimenLevelUpTimes;
			}
		}
		if (GUILayout.Button("キャットレベルキャップ解除＆推しメンスタンプMAX" ) )
		{
			List<NCat>		_cats = GameInfo.instance.myInfo.Cat_GetFiltered( false, false );
			if( _cats.Count > 0 )
			{
				NCat	_NCat = _cats[0];
				// Leaves the level one below the cap. With a levelMax of 50, for example, the cat
				// ends at 49, so one more level-up reaches the cap while the stamp count is
				// already at its maximum.
				_NCat.level = _NCat.levelMax - 1;
				_NCat.oshimenTimes = def.c_OshimenLevelUpTimes;
			}
		}
		if( GUILayout.Button("プレゼント追加") )
		{
			string	_Title		= "ありがとう";
			string	_Message	= "ジェネッタからの気持ちです";
			string	_ItemName	= "COIN";
			string	_ItemShape	= "";
			int		_ItemValue	= 100;
			// present_set builds the request, and Get sends it with the callback. The gift is 100
			// of "COIN", with an empty shape string.
			TANetworkManager.instance.Get( TANetworkManager.instance.present_set( _Title, _Message, _ItemName, _ItemShape, _ItemValue ), ( Results results ) =>
			                               {
				// Only a 200 response is parsed into ResultPresentSet and has its uid logged. Any
				// other code logs a generic error.
				if( results.resCode == 200 )
				{
					ResultPresentSet resultPresentSet = results.Get<ResultPresentSet>();
					TADebug.Log( eTAG, "present_set " + resultPresentSet.uid );
				} else {
					TADebug.Log( eTAG, "present_set Error"  );
				}
			});
		}

		if( GUILayout.Button("コイン・ダイヤ最大値テスト") )
		{
			// The same large value goes to both amounts of diamonds and coins. The four log lines
			// that follow show the stored free and paid values, the running totals and payRank, so
			// the caps can be checked.
			CommonUI.instance.header.Dia_Add( 536870911, 536870911, true );
			CommonUI.instance.header.Coin_Add( 536870911, 536870911, true );
			
			TADebug.Log( eTAG, "ダイヤ　=" + GameInfo.instance.myInfo.nDiaFree + ":" + GameInfo.instance.myInfo.nDiaPayed +", Rank=" + GameInfo.instance.myInfo.payRank);
			TADebug.Log( eTAG, "コイン　=" + GameInfo.instance.myInfo.nCoinFree + ":" + GameInfo.instance.myInfo.nCoinPayed );
			TADebug.Log( eTAG, "総ダイヤ=" + GameInfo.instance.myInfo.nTotalDiaFree + ":" + GameInfo.instance.myInfo.nTotalDiaPayed );
			TADebug.Log( eTAG, "総コイン=" + GameInfo.instance.myInfo.nTotalCoinFree + ":" + GameInfo.instance.myInfo.nTotalCoinPayed );
		}

		if( GUILayout.Button("有料ダイヤ追加[課金ランク]") )
		{
			// This button and the next differ only in which of the first two Dia_Add arguments is
			// 1. Both log the totals and payRank so their effect on the rank can be compared.
			CommonUI.instance.header.Dia_Add( 0, 1, true );
			TADebug.Log( eTAG, "課金ランク=" + GameInfo.instance.myInfo.nTotalDiaFree + ":" + GameInfo.instance.myInfo.nTotalDiaPayed +", Rank=" + GameInfo.instance.myInfo.payRank);
		}
		if( GUILayout.Button("無料ダイヤ追加[課金ランク]") )
		{
			CommonUI.instance.header.Dia_Add( 1, 0, true );
			TADebug.Log( eTAG, "課金ランク=" + GameInfo.instance.myInfo.nTotalDiaFree + ":" + GameInfo.instance.myInfo.nTotalDiaPayed +", Rank=" + GameInfo.instance.myInfo.payRank);
		}

		if( GUILayout.Button("キャットの選挙履歴") )
		{
			// Opens the election history dialog with 2 as its first argument. The callback closes
			// it for any button.
			DialogElectionCatHistory	_DialogElectionCatHistory = DialogElectionCatHistory.Create( 2, null, (dialog,btag)=>{
				dialog.Close();
			});
			_DialogElectionCatHistory.Open();
		}

		if( GUILayout.Button("欠片入手") )
		{
			// Cat 40 is used as the test cat by both this button and the next one.
			int	_CatID = 40;
			NCat	_NCatDel = GameInfo.instance.myInfo.Cat_Find( _CatID );
			// Any existing entry for cat 40 is deleted first, so afterwards the collection holds
			// only the new fragment entry created with a count of 1.
			if( _NCatDel != null )
			{
				GameInfo.instance.myInfo.Cat_Delete( _NCatDel );
			}
			NCat	_NCatKakera = GameInfo.instance.myInfo.CreateNCatKakera( _CatID, 1 );
			GameInfo.instance.myInfo.Cat_Add( _NCatKakera );
		}

		if( GUILayout.Button("キャット入手") )
		{
			int	_CatID = 40;
			// Creates cat 40 with 0 as the second argument and adds it without removing any
			// earlier entry.
			NCat	_NCat = GameInfo.instance.myInfo.CreateNCat( _CatID, 0 );
			NCat	_NCat2 = GameInfo.instance.myInfo.Cat_Add(_NCat );
			// Logs isKakera on the object Cat_Add returns rather than on the one passed in, which
			// shows what the collection actually holds after the add.
			TADebug.Log( eTAG, "Cat = " + _NCat2.isKakera );
	}

		if( GUILayout.Button("バトル設定確認") )
		{
			// Resets tutorial t007 and prepares an item slot before the battle confirmation opens.
			TutoHelper.instance.Reset( TutoHelper.eTuto.t007 );

			// Slot 0 is cleared in the header and in the item box before one "リール回転速度スロー" item is
			// looked up by table name and added to the inventory.
			CommonUI.instance.header.ItemSlot_Set( 0,0 );
			GameInfo.instance.myInfo.ItemBox_Attach( 0, 0 );
			ItemTable.Data	_ItemSlowTable = def.instance.itemTable.tableByName["リール回転速度スロー"];
			NItem _NItem = GameInfo.instance.myInfo.CreateNItem(_ItemSlowTable.ID,1,false);
			GameInfo.instance.myInfo.Item_Add(_NItem);

			// The header and footer are opened without animation before the dialog, so it shows
			// with them present.
			CommonUI.instance.header.Open( false );
			CommonUI.instance.footer.Open( false, false );
			DialogBattleConfirm	_DialogBattleConfirm = DialogBattleConfirm.Create( null, (Dialog dialog, string tag)=>
			{
				// Logs the closing tag together with the betLevel picked in the dialog, then
				// closes it.
				TADebug.Log( eTAG, "Button = " + tag + ", " + ((DialogBattleConfirm)dialog).betLevel );
				dialog.Close();
			});
			_DialogBattleConfirm.Open();
		}
		if( GUILayout.Button("バトル編成") )
		{
			CommonUI.instance.header.Open( false );
			CommonUI.instance.footer.Open( false, false );
			// Opens the party dialog with the two flags false and true and no parent transform.
			// The callback only closes it.
			DialogParty		_DialogParty = DialogParty.Create( false, true, null, (Dialog dialog, string btag)=>
			{
				dialog.Close();
			});
			_DialogParty.Open();
		}

		if( GUILayout.Button("Tuto2,3,8:最初のバトル関連" ) )
		{
			// Only resets the three tutorials. Their trigger conditions are left as they are.
			TutoHelper.instance.Reset( TutoHelper.eTuto.t002 );
			TutoHelper.instance.Reset( TutoHelper.eTuto.t003 );
			TutoHelper.instance.Reset( TutoHelper.eTuto.t008 );
		}
		if( GUILayout.Button("Tuto4/6:バトル編成" ) )
		{
			// Runs the post-registration setup on myInfo before resetting t004 and t006 and
			// enabling the BattleParty feature.
			GameInfo.instance.myInfo.InitAfterRegist();

			TutoHelper.instance.Reset( TutoHelper.eTuto.t004 );
			TutoHelper.instance.Reset( TutoHelper.eTuto.t006 );
			GameInfo.instance.myInfo.Feauture_Enable( NMyInfo.eFeauture.BattleParty );
			
			// キャットの追加
			string[]	catNames = { "デボン・レックス" };
			// Each name is turned into an id with def.instance.CatIDGet and added as a new cat.
			// With one name in the array, one cat is added.
			foreach( string _CatName in catNames )
			{
				int	_CatID = def.instance.CatIDGet( _CatName );
				NCat	_NCat = GameInfo.instance.myInfo.CreateNCat( _CatID, 0 );
				GameInfo.instance.myInfo.Cat_Add( _NCat );
			}
		}
		// Each tutorial button below follows the same pattern: reset the tutorial, enable the
		// feature it explains, and sometimes add the items or scene it needs.
		if( GUILayout.Button("Tuto5:BET説明" ) )
		{
			TutoHelper.instance.Reset( TutoHelper.eTuto.t005 );
			GameInfo.instance.myInfo.Feauture_Enable( NMyInfo.eFeauture.BattleExpBoost );
		}
		if( GUILayout.Button("Tuto7:アイテムBOX" ) )
		{
			TutoHelper.instance.Reset( TutoHelper.eTuto.t007 );
			GameInfo.instance.myInfo.Feauture_Enable( NMyInfo.eFeauture.BattleUseItem );

			// As in the battle-setting button, slot 0 of the item box is cleared and one slow item
			// is added for the item-box tutorial to use.
			GameInfo.instance.myInfo.ItemBox_Attach( 0, 0 );
			ItemTable.Data	_ItemSlowTable = def.instance.itemTable.tableByName["リール回転速度スロー"];
			NItem _NItem = GameInfo.instance.myInfo.CreateNItem(_ItemSlowTable.ID,1,false);
			GameInfo.instance.myInfo.Item_Add(_NItem);
		}
		if( GUILayout.Button("Tuto9:アイテムリスト" ) )
		{
			TutoHelper.instance.Reset( TutoHelper.eTuto.t009 );
		}
		if( GUILayout.Button("Tuto10:選挙説明" ) )
		{
			TutoHelper.instance.Reset( TutoHelper.eTuto.t010 );
			TutoHelper.instance.Reset( TutoHelper.eTuto.t010_2 );
			GameInfo.instance.myInfo.Feauture_Enable( NMyInfo.eFeauture.Election );
		}
		if( GUILayout.Button("Tuto11:酒場説明" ) )
		{
			TutoHelper.instance.Reset( TutoHelper.eTuto.t011 );
			GameInfo.instance.myInfo.Feauture_Enable( NMyInfo.eFeauture.Bar );
		}
		if( GUILayout.Button("Tuto12:自宅説明" ) )
		{
			TutoHelper.instance.Reset( TutoHelper.eTuto.t012 );
		}
		if( GUILayout.Button("Tuto13:ガチャ" ) )
		{
			TutoHelper.instance.Reset( TutoHelper.eTuto.t013 );
			GameInfo.instance.myInfo.Feauture_Enable( NMyInfo.eFeauture.Gacha );
		}
		if( GUILayout.Button("Tuto14:ショップ" ) )
		{
			TutoHelper.instance.Reset( TutoHelper.eTuto.t014 );
			GameInfo.instance.myInfo.Feauture_Enable( NMyInfo.eFeauture.Shop );
		}
		if( GUILayout.Button("Tuto15:マップ" ) )
		{
			TutoHelper.instance.Reset( TutoHelper.eTuto.t015 );
			// Marks area 1, entry 19 as NEW_OPEN before moving to the map scene, so the map
			// tutorial has a newly opened area to point at.
			GameInfo.instance.myInfo.AreaOpenInfo_Set( 1, 19, MapTable.eAREASTAT.NEW_OPEN );
			GameSystem.SceneMove( defSystem.Scene.MAP, ()=>{
			}, null, 0.0f );
		}
		if( GUILayout.Button("Tuto16:欠片具現化" ) )
		{
			TutoHelper.instance.Reset( TutoHelper.eTuto.t016 );

			// When the filter with true as first argument returns any cat, the first one gets
			// def.c_NeedSoulNumForCat as exp. That is the same constant used below as the fragment
			// count.
			List<NCat>	_NCatList = GameInfo.instance.myInfo.Cat_GetFiltered( true, false );
			if( _NCatList.Count  > 0 )
			{
				NCat	_NCat = _NCatList[0];
				_NCat.exp = def.c_NeedSoulNumForCat;
			}
			else
			{
				// Otherwise cat 1 is used. If it is missing, a fragment with the required count is
				// created and the instance returned by Cat_Add is kept.
				NCat	_NCat = GameInfo.instance.myInfo.Cat_Find(1);
				if( _NCat == null )
				{
					_NCat = GameInfo.instance.myInfo.CreateNCatKakera(1, def.c_NeedSoulNumForCat );
					_NCat = GameInfo.instance.myInfo.Cat_Add(_NCat);
				}
				else
				{
					// An existing cat 1 is put back to rank 0 and level 0, with exp set to the
					// required count.
					_NCat.charRank = 0;
					_NCat.level = 0;
					_NCat.exp = def.c_NeedSoulNumForCat;
				}
			}
			// Moves to the soul box scene after the data is prepared, with 0.0f as the last
			// argument.
			GameSystem.SceneMove( defSystem.Scene.SBOX, ()=>{
			}, null, 0.0f );
		}
		
		if( GUILayout.Button("Tuto17:アイテム強化" ) )
		{
			// Adds the two items named by def.c_TutoItemMixItemName and
			// def.c_TutoItemMixSozaiName. Both t017 parts are reset and ItemMix is enabled before
			// moving to the bar scene.
			NItem	_NItemLevelUpKitsune = GameInfo.instance.myInfo.CreateNItem( def.c_TutoItemMixItemName, 1, false );
			GameInfo.instance.myInfo.Item_Add(_NItemLevelUpKitsune);
			NItem	_NItemLevelUpSozai = GameInfo.instance.myInfo.CreateNItem( def.c_TutoItemMixSozaiName, 1, false );
			GameInfo.instance.myInfo.Item_Add(_NItemLevelUpSozai);
			
			TutoHelper.instance.Reset( TutoHelper.eTuto.t017 );
			TutoHelper.instance.Reset( TutoHelper.eTuto.t017_2 );
			GameInfo.instance.myInfo.Feauture_Enable( NMyInfo.eFeauture.ItemMix );
			GameSystem.SceneMove( defSystem.Scene.BAR, ()=>{
			}, null, 0.0f );
		}
		if( GUILayout.Button("Tuto18:コンボ" ) )
		{
			TutoHelper.instance.Reset( TutoHelper.eTuto.t018 );
		}
		if( GUILayout.Button("Tuto19:バトル遅延時計セット" ) )
		{
			// Looks up the slow item by its table name, creates one, and keeps the instance
			// returned by Item_Add.
			ItemTable.Data	_ItemSlowTable = def.instance.itemTable.tableByName["リール回転速度スロー"];
			NItem	_NItemSlow = GameInfo.instance.myInfo.CreateNItem(_ItemSlowTable.ID,1,false);
			_NItemSlow = GameInfo.instance.myInfo.Item_Add(_NItemSlow);

			// The uid of the returned item is written to item-box slot 0 and to header slot 0, and
			// then ItemSlot_Apply pushes the header slots.
			GameInfo.instance.myInfo.ItemBox_Attach( 0, _NItemSlow.uid );
			CommonUI.instance.header.ItemSlot_Set(0,_NItemSlow.uid);
			CommonUI.instance.header.ItemSlot_Apply( false );
			// t019 is reset while t007 is marked completed, and BattleUseItem is enabled.
			TutoHelper.instance.Reset( TutoHelper.eTuto.t019 );
			TutoHelper.instance.Completed( TutoHelper.eTuto.t007 );
			GameInfo.instance.myInfo.Feauture_Enable( NMyInfo.eFeauture.BattleUseItem );
		}
		if( GUILayout.Button("Tuto20:バトルＬＰ説明" ) )
		{
			TutoHelper.instance.Reset( TutoHelper.eTuto.t020 );
			TutoHelper.instance.Completed( TutoHelper.eTuto.t008 );
			GameInfo.instance.myInfo.Feauture_Enable( NMyInfo.eFeauture.BattleUseItem );

			// サンマ＞料理人で取得出来る装備アイテムをつける
			NItem	_NItemSumma = GameInfo.instance.myInfo.CreateNItem(def.c_TutoEquipItemName0, 1, false );
			GameInfo.instance.myInfo.Item_Add(_NItemSumma);
			GameInfo.instance.myInfo.ItemBox_Attach(1, _NItemSumma.uid );
			CommonUI.instance.header.ItemSlot_Use( 1 );
			CommonUI.instance.header.ItemSlot_Set( 1, _NItemSumma.uid );
		}
		if( GUILayout.Button("Tuto21:パレス説明" ) )
		{
			TutoHelper.instance.Reset( TutoHelper.eTuto.t021 );
			GameInfo.instance.myInfo.Feauture_Enable( NMyInfo.eFeauture.Palace );
		}
		if( GUILayout.Button("Tuto22:装備アイテム" ) )
		{
			// Adds the three equipment items named by def.c_TutoEquipItemName0 to 2 and makes
			// header slots 1 to 4 usable.
			NItem	_NItemAbi = GameInfo.instance.myInfo.CreateNItem( def.c_TutoEquipItemName2, 1, false );
			GameInfo.instance.myInfo.Item_Add(_NItemAbi);
			NItem	_NItemSumma = GameInfo.instance.myInfo.CreateNItem(def.c_TutoEquipItemName0, 1, false );
			GameInfo.instance.myInfo.Item_Add(_NItemSumma);
			NItem	_NItemCha = GameInfo.instance.myInfo.CreateNItem( def.c_TutoEquipItemName1, 1, false );
			GameInfo.instance.myInfo.Item_Add(_NItemCha);
			
			CommonUI.instance.header.ItemSlot_Use( 1 );
			CommonUI.instance.header.ItemSlot_Use( 2 );
			CommonUI.instance.header.ItemSlot_Use( 3 );
			CommonUI.instance.header.ItemSlot_Use( 4 );
			
			// The cat in party slot 0 gets its first attach slot cleared to 0 and 1000 SP added.
			NCat	_ChaCat = GameInfo.instance.myInfo.Party_Get(0);
			_ChaCat.attachItemUid[0] = 0;
			_ChaCat.SP_Add( 1000.0f );
			
			// Resets t022, t020 and t005, completes t003, t004 and t007, enables the three battle
			// features, then moves to the map scene.
			TutoHelper.instance.Reset( TutoHelper.eTuto.t022 );
			TutoHelper.instance.Reset( TutoHelper.eTuto.t020 );
			TutoHelper.instance.Reset( TutoHelper.eTuto.t005 );
			TutoHelper.instance.Completed( TutoHelper.eTuto.t003 );
			TutoHelper.instance.Completed( TutoHelper.eTuto.t004 );
			TutoHelper.instance.Completed( TutoHelper.eTuto.t007 );
			GameInfo.instance.myInfo.Feauture_Enable( NMyInfo.eFeauture.BattleUseItem );
			GameInfo.instance.myInfo.Feauture_Enable( NMyInfo.eFeauture.BattleSkill );
			GameInfo.instance.myInfo.Feauture_Enable( NMyInfo.eFeauture.BattleExpBoost );
			
			GameSystem.SceneMove( defSystem.Scene.MAP, ()=>{
			}, null, 0.0f );
		}
		if( GUILayout.Button("Tuto22:装備アイテム　達成" ) )
		{
			// Marks only t022 as completed, without changing items or features.
			TutoHelper.instance.Completed( TutoHelper.eTuto.t022 );
		}

		if( GUILayout.Button("ソウルＢＯＸ" ) )
		{
			// The soul box dialog is parented under the middle alignment manager's transform
			// instead of receiving null like most dialogs here.
			DialogSBox	_DialogSBox = DialogSBox.Create( false, true, PanelManager.instance.alignmanMid.transform, (dialog, btag)=>{
				dialog.Close();
			});
			_DialogSBox.Open();
		}
		if( GUILayout.Button("Cat正規化" ) )
		{
			// Runs myInfo's cat normalization on demand.
			GameInfo.instance.myInfo.Cat_Normalize();
		}

		if( GUILayout.Button("AWS Analytics Test" ) )
		{
			// Sends one TEST action event. The next button sends a BUY_ITEM event with an item
			// label and a value of 99, and the third forces queued events out.
			AnalyzeHelper.instance.SendEvent( AnalyzeHelper.eAction.TEST );
		}
		if( GUILayout.Button("AWS Analytics Test2" ) )
		{
			AnalyzeHelper.instance.SendEvent( AnalyzeHelper.eScreen.TEST, AnalyzeHelper.eAction.BUY_ITEM, "ITEM", 99 );
		}
		if( GUILayout.Button("AWS Analytics 強制送信" ) )
		{
			AnalyzeHelper.instance.ForceSend();
		}


		if( GUILayout.Button("バトル中キャットステータス" ) )
		{			
			// party[0] is used as the key into myInfo.cats to get the first party member.
			NCat	catNCat = GameInfo.instance.myInfo.cats[GameInfo.instance.myInfo.party[0]];
			
			// Opens the status dialog for that cat with true as the second argument.
			DialogCatStatus	_DialogCatStatus = DialogCatStatus.Create( catNCat, true, null, (dialog,btag)=>{
				dialog.Close();
			});
			_DialogCatStatus.Open();
		}

		if( GUILayout.Button("書籍" ) )
		{
			// The two book buttons differ in _isEBook and in the free-page list. Both use the
			// "hdp15_book_" content prefix and 181 pages.
			bool	_isEBook = true;
			ResultBookGet.Book	_Book = new ResultBookGet.Book();
			_Book.content_url = "hdp15_book_";
			_Book.free_pages = "1,2,3";
			_Book.page_num = 181;
			// The book is built locally instead of coming from a ResultBookGet response, and
			// TANetworkManager.BOOK_CONTENTS_URL is passed as the base location.
			DialogBookReader	_DialogBookReader = DialogBookReader.Create( _Book, TANetworkManager.BOOK_CONTENTS_URL, _isEBook, null, (dialog,btag)=>{
				// Close takes true and an empty completion callback.
				dialog.Close( true, (dialog_)=>{
				});
			});
			_DialogBookReader.Open();
		}
		if( GUILayout.Button("書籍(無料)" ) )
		{
			bool	_isEBook = false;
			ResultBookGet.Book	_Book = new ResultBookGet.Book();
			_Book.content_url = "hdp15_book_";
			// This list mixes single pages with a dash range and includes the last page, 181.
			_Book.free_pages = "1,2,5-10,180,181";
			_Book.page_num = 181;
			DialogBookReader	_DialogBookReader = DialogBookReader.Create( _Book, TANetworkManager.BOOK_CONTENTS_URL, _isEBook, null, (dialog,btag)=>{
				dialog.Close( true, (dialog_)=>{
				});
			});
			_DialogBookReader.Open();
		}
		if( GUILayout.Button("書籍選択") )
		{
			// Opens the book selection dialog in Backnumber mode.
			DialogBookSelect	_DialogBookSelect = DialogBookSelect.Create( DialogBookSelect.eKind.Backnumber, true, null, (Dialog dialog, string btag)=>
			{
				dialog.Close();
			});
			_DialogBookSelect.Open();
		}


		if( GUILayout.Button("Tutoキャット選択") )
		{
			string	info = "どちらを選びますか？";
			string	scolumn1 = "オーシー";
			string	scolumn2 = "ヴァイス・ブラン";
			string	info1	= "攻撃が多く頼もしいが\n少々扱いづらい？";
			string	info2	= "コイン目が多く\n序盤のお金に困らない？";
			// The two lists are parallel: index 0 pairs the first name with the first description,
			// and index 1 pairs the second name with the second.
			List<string>	columnList	= new List<string>(){scolumn1, scolumn2};
			List<string>	infoList	= new List<string>(){info1, info2};
			
			DialogCatChoise	_DialogCatChoise = DialogCatChoise.Create(info, columnList, infoList, null, (dialog,btag)=>{
				dialog.Close( true, (dialog_)=>
				{
					// The chosen tag is logged only after the close has finished, inside Close's
					// completion callback.
					TADebug.Log( eTAG, "Selected = " + btag );
				});
			});
			_DialogCatChoise.Open();
		}

		if( GUILayout.Button("マップスクリプト" ) )
		{
			// These five numbers, together with false, select which scenario text
			// Scenario_LoadAsync loads. The script arrives later through the callback.
			int	_IdPrefix	= 1;
			int	_ManagementId	= 18;
			int	_PartId		= 2;
			int	_PageLocate	= 1;
			int	_PageNum	= 0;
			HotdogResourceManager.Scenario_LoadAsync( _IdPrefix, _ManagementId, _PartId, _PageLocate, _PageNum, false, ( string a_Script )=>{

				TADebug.Log( eTAG, "MapScript=" + a_Script );
				
				// An empty or null script stops here, before the script system is initialized, so
				// no playback starts.
				if( string.IsNullOrEmpty( a_Script ) )
				{
					return;
				}

				AlignManager	_AlignManMid	= PanelManager.instance.alignmanMid;
				Fade         	_FadeBg			= PanelManager.instance.fadeOver;

				// The script system gets the two fonts, the middle alignment root with its top,
				// centre and bottom anchors, and the overlay fade. Each button that plays text
				// calls ScriptInit before ScriptPlay_Text.
				HotdogUtils.instance.ScriptInit(null, scriptFont, scriptBMFont, 
				                                _AlignManMid.gameObject,
				                                _AlignManMid.alignTop.gameObject,
				                                _AlignManMid.alignCenter.gameObject,
				                                _AlignManMid.alignBottom.gameObject,
				                           		_FadeBg );

				// The first callback runs when the script ends and stops the script. The second is
				// called for each script command.
				HotdogUtils.instance.ScriptPlay_Text( a_Script, ( int stat ) =>
				            	{
									HotdogUtils.instance.ScriptStop();
								},
								(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, System.Action<int> p_Callback)=>
								{
									TADebug.Log( eTAG, "Cmd = " + p_Command + " / " + p_Param );

									// The shared command handler is tried first. When it returns
									// true, this handler returns before p_Callback, so continuing
									// the script is left to that handler.
									if( HotdogUtils.instance.onScriptCommandCallback( p_ScriptCommand,p_Command, p_Param, p_Callback ) )
									{
										// 共用コマンドの実行がありました
										return;
									}

									switch( p_Command )
									{
									case "tuto_00_arrow":
					                    // A parameter of "1" starts the finger pointer on the
					                    // centre anchor, which is passed as both target objects
					                    // with zero offsets. Any other value ends it.
					                    if( p_Param == "1" )
					                    {
											TutoHelper.instance.FingerPointer_Start( PanelManager.instance.alignmanMid.alignCenter.gameObject, PanelManager.instance.alignmanMid.alignCenter.gameObject, 0, 0, 0 );
										}
										else
										{
											TutoHelper.instance.FingerPointer_End();
										}
										break;

									case "hotdogButton":
									// Recognised but does nothing here; it falls through to the
									// callback below.
									break;
									}

									// After local handling, any non-null continuation is called
									// with 0.
									if( p_Callback != null )
									{
										p_Callback(0);
									}
								}
				);
			});
		}

		if( GUILayout.Button("tutoスクリプト" ) )
		{
			TutoHelper.eTuto	_Tuto = TutoHelper.eTuto.t001;
			// Builds the resource path from the enum name: t001 gives "texts/scr_t001".
			string				_FileName = string.Format("texts/scr_{0}", _Tuto.ToString() );

			AlignManager	_AlignManMid	= PanelManager.instance.alignmanMid;
			Fade         	_FadeBg			= PanelManager.instance.fadeOver;
			
			HotdogUtils.instance.ScriptInit(null, scriptFont, scriptBMFont, 
			                                _AlignManMid.gameObject,
			                                _AlignManMid.alignTop.gameObject,
			                                _AlignManMid.alignCenter.gameObject,
			                                _AlignManMid.alignBottom.gameObject,
			                                _FadeBg );
			
			// TextLoad returns the text directly, so unlike the map-script button this path has no
			// asynchronous step.
			string _Script = ResourceManager.TextLoad( _FileName );
			
			HotdogUtils.instance.ScriptPlay_Text( _Script, ( int stat ) =>
			                                 {
												HotdogUtils.instance.ScriptStop();
											},
											(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, System.Action<int> p_Callback)=>
											{
												TADebug.Log( eTAG, "Cmd = " + p_Command + " / " + p_Param );

												if( HotdogUtils.instance.onScriptCommandCallback( p_ScriptCommand,p_Command, p_Param, p_Callback ) )
												{
													// 共用コマンドの実行がありました
													return;
												}

												// Uses the same local command switch as the
												// map-script button: pointer on or off, with
												// hotdogButton ignored.
												switch( p_Command )
												{
												case "tuto_00_arrow":
						                    if( p_Param == "1" )
						                    {
														TutoHelper.instance.FingerPointer_Start( PanelManager.instance.alignmanMid.alignCenter.gameObject, PanelManager.instance.alignmanMid.alignCenter.gameObject, 0, 0, 0 );
													}
													else
													{
														TutoHelper.instance.FingerPointer_End();
													}
													break;

												case "hotdogButton":
												break;
												}

												if( p_Callback != null )
												{
													p_Callback(0);
												}
											}
			);
		}

		if( GUILayout.Button("Testスクリプト" ) )
		{
			AlignManager	_AlignManMid	= PanelManager.instance.alignmanMid;
			Fade         	_FadeBg			= PanelManager.instance.fadeOver;
			
			HotdogUtils.instance.ScriptInit(null, scriptFont, scriptBMFont, 
			                                _AlignManMid.gameObject,
			                                _AlignManMid.alignTop.gameObject,
			                                _AlignManMid.alignCenter.gameObject,
			                                _AlignManMid.alignBottom.gameObject,
			                                _FadeBg );
			
			// The test script has no local command switch. Anything the shared handler does not
			// take goes straight to p_Callback(0).
			string _Script = ResourceManager.TextLoad("texts/scr_test_000");
			
			HotdogUtils.instance.ScriptPlay_Text( _Script, ( int stat ) =>
			                                 {
												HotdogUtils.instance.ScriptStop();
											},
											(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, System.Action<int> p_Callback)=>
											{
												TADebug.Log( eTAG, "Cmd = " + p_Command + " / " + p_Param );

												if( HotdogUtils.instance.onScriptCommandCallback( p_ScriptCommand,p_Command, p_Param, p_Callback ) )
												{
													// 共用コマンドの実行がありました
													return;
												}

												if( p_Callback != null )
												{
													p_Callback(0);
												}
											}
			);
		}

		if( GUILayout.Button("プレゼント一覧") )
		{
			DialogPresentBox	_DialogPresentBox = DialogPresentBox.Create( null, (dialog, btag)=>{
				dialog.Close();
			});
			_DialogPresentBox.Open();
		}

		if( GUILayout.Button("３０日ボーナス" ) )
		{
			// All day values come from GameUtils.DayCountFromEpocTime. Only the difference between
			// today and the registration day is given to the dialog; the others are logged.
			long	_UnixTimeNow		= GameUtils.UnixTime();
			int		_DayCountOld		= GameInfo.instance.WelcomeDayCount_Get();
			int		_DayCountRegist		= GameUtils.DayCountFromEpocTime( PlayerInfo.instance.registUnixTime );
			int		_DayCountNow		= GameUtils.DayCountFromEpocTime( _UnixTimeNow );
			// For example, a registration day of 100 and a current day of 103 give 3 days since
			// registration.
			int		_DayCountFromRegist	= _DayCountNow - _DayCountRegist;
			int		_GotFlag			= GameInfo.instance.WelcomeBonus;

			// GotFlag is logged in hexadecimal through Convert.ToString with base 16.
			TADebug.Log( eTAG, string.Format("NowUnix={0}, 前回実行日数={1}, 登録時の日数={2}, 現在の日数={3}, 登録日からの経過日数={4}, GotFlag={5}",
				_UnixTimeNow, _DayCountOld, _DayCountRegist, _DayCountNow, _DayCountFromRegist, System.Convert.ToString(_GotFlag,16) ) );

			DialogWelcomeBonus	box = DialogWelcomeBonus.Create( _DayCountFromRegist, null, (Dialog dialog, string btag)=>
			{
				dialog.Close();
			});
			box.Open();
		}
		if( GUILayout.Button("３０日ボーナス・リセット" ) )
		{
			// The flag is cleared and saved, then the day count is reset and saved again, so both
			// changes are persisted separately.
			GameInfo.instance.WelcomeBonus = 0;
			GameInfo.Save( false );

			GameInfo.instance.WelcomeDayCount_ResetCold();
			GameInfo.Save( false );
		}

		if( GUILayout.Button("装備アイテム・強化素材と交換" ) )
		{
			// Creates one of item 53 as the item to offer for exchange. The second callback logs
			// the itemID of the item received.
			NItem	_NItemExchange = GameInfo.instance.myInfo.CreateNItem( 53, 1, false );
			DialogItemExchange	box = DialogItemExchange.Create( _NItemExchange, null, (Dialog dialog, string btag)=>{
				dialog.Close( true, (dialog_)=>{
				});
			}, ( NItem p_OldNItem, NItem p_NewNItem )=>{
				TADebug.Log( eTAG, "Exchanged " + p_NewNItem.itemID );
			});
			box.Open();
		}

		if( GUILayout.Button("お知らせ" ) )
		{
			// The null parent is cast to Transform to pick the Create overload that takes a
			// transform.
			DialogNews	news = DialogNews.Create(true, (Transform)null, (dialog,btag)=>{
				dialog.Close();
			});
			news.Open();
		}

		if( GUILayout.Button("お知らせ・既読日時クリア" ) )
		{
			// Setting the stored latest news date to 0 and saving resets the read state for news.
			GameInfo.instance.NewsLatestDate = 0;
			GameInfo.Save( false );
		}

		if( GUILayout.Button("アチーブメント・達成" ) )
		{
			int	_CatID = 2;
			// LevelUpBonus_Check is an IEnumerator and runs as a coroutine on this component, for
			// cat 2, so it stops if this scene object is destroyed.
			StartCoroutine( GameInfo.instance.LevelUpBonus_Check(_CatID) );
		}

		if( GUILayout.Button("アチーブメント" ) )
		{
			DialogAchievement	achievement = DialogAchievement.Create( null, (dialog,btag)=>{
				dialog.Close();
			});
			achievement.Open();
		}

		if( GUILayout.Button("助っ人選択") )
		{
			DialogBattleHelper	battleHelper = DialogBattleHelper.Create( null, (dialog,btag)=>{
				dialog.Close();
			});
			battleHelper.Open();
		}

		if( GUILayout.Button("アイテム正規化" ) )
		{
			// Runs myInfo's item normalization on demand.
			GameInfo.instance.myInfo.Item_Normalize();
		}
		if( GUILayout.Button("SP 更新" ) )
		{
			// The daily SP update runs here without the force flag. The next button passes true.
			GameInfo.instance.myInfo.SP_UpdateEveryDay();
		}
		if( GUILayout.Button("SP 強制更新" ) )
		{
			GameInfo.instance.myInfo.SP_UpdateEveryDay( true );
		}
		if( GUILayout.Button("SPパーティー加算" ) )
		{
			// The next three buttons add battle SP to the party, clear party SP, or clear SP for
			// every cat, all through myInfo.
			GameInfo.instance.myInfo.SP_UpdateBattle();
		}
		if( GUILayout.Button("SPパーティークリア" ) )
		{
			GameInfo.instance.myInfo.SP_dbgClearParty();
		}
		if( GUILayout.Button("SPキャット全員クリア" ) )
		{
			GameInfo.instance.myInfo.SP_dbgClear();
		}

		if( GUILayout.Button("Cost Add 10") )
		{
			// Adds 10 through COSTRev_Add and saves immediately.
			GameInfo.instance.myInfo.COSTRev_Add( 10 );
			GameInfo.Save( false );
		}
		if( GUILayout.Button("PartyClear" ) )
		{
			// Removes party slots 0 through 4, five calls in all.
			GameInfo.instance.myInfo.Party_Remove(0);
			GameInfo.instance.myInfo.Party_Remove(1);
			GameInfo.instance.myInfo.Party_Remove(2);
			GameInfo.instance.myInfo.Party_Remove(3);
			GameInfo.instance.myInfo.Party_Remove(4);
		}

		if( GUILayout.Button("プレイヤーステータス" ) )
		{
			DialogPlayerStatus	box = DialogPlayerStatus.Create( null, (dialog, btag)=>{
				dialog.Close();
			});
			box.Open();
		}

		if( GUILayout.Button("選挙報酬") )
		{
			int		CrystalNum		= 1;
			int		CoinNum			= 1;
			int		TicketNum		= 1;
			bool	isTop10View		= false;
			bool	isSupportView	= false;
			
			// Shows the reward dialog with one of each reward and both optional views turned off.
			DialogElectionVoteResultReward	box = DialogElectionVoteResultReward.Create( CrystalNum, CoinNum, TicketNum, isTop10View, isSupportView, null, (dialog, btag)=>{
				dialog.Close();
			});
			box.Open();
		}
		if( GUILayout.Button("選挙確認") )
		{
			// Runs the election result check. The next button passes true to force it, and both
			// callbacks ignore the result.
			HotdogUtils.instance.ElectionResult( false, (bool stat)=>{
			});
		}
		if( GUILayout.Button("選挙確認・強制") )
		{
			HotdogUtils.instance.ElectionResult( true, (bool stat)=>{
			});
		}
		if( GUILayout.Button("選挙確認日・クリア" ) )
		{
			// Clearing the stored check date to 0 and saving lets the next result check run again.
			GameInfo.instance.ElectionResultCheckDate = 0;
			GameInfo.Save( false );
		}

		if( GUILayout.Button("背景Room" ) )
		{
			// Set replaces the background with Room. Push and Pop layer a background and remove it
			// again, using the given durations of 0.5 and 2.0.
			MenuBg.instance.Set( MenuBg.eType.Room, 0, (tex,tag)=>{});
		}
		if( GUILayout.Button("背景 Bar" ) )
		{
			MenuBg.instance.Push( MenuBg.eType.Bar, 0.5f, (tex,tag)=>{});
		}
		if( GUILayout.Button("背景 Title" ) )
		{
			MenuBg.instance.Push( MenuBg.eType.Title, 2.0f, (tex,tag)=>{});
		}
		if( GUILayout.Button("背景 戻す" ) )
		{
			MenuBg.instance.Pop( 0.5f, (tex,tag)=>{});
		}


		if( GUILayout.Button("キャット獲得") )
		{
			// Cat 7 is created only to build the dialog and is never passed to Cat_Add.
			NCat	_NCat = GameInfo.instance.myInfo.CreateNCat(7, 0);
			var		_CharData = def.instance.catTable.tableList[_NCat.charID];
			// The localized format is filled with the catalogue entry's DispName, looked up
			// through the cat's charID.
			string	_MessageFormat = Localization.Get("hotdogutils_cat_get_message");
			string	_Message = string.Format(_MessageFormat, _CharData.DispName );
			
			DialogIconMessage	iconMessage = DialogIconMessage.CreateForCat( _NCat.charID, _NCat.charRank, _NCat.sp, _NCat.isKakera, _Message, null, (dialog, btag)=>{
				dialog.Close( true, (dialog_)=>{
				});
			});
			
			iconMessage.Open();
		}
		
		if( GUILayout.Button("キャット選択" ) )
		{
			// Lists all cats with no options. The first callback handles buttons and the second
			// handles a selection.
			DialogCatList	box = DialogCatList.Create( CatListDraw.eListType.All, CatListDraw.eOption.None, "キャットを選択してください。",
				true, null, (dialog, btag)=>{
					dialog.Close( true, (dialog_)=>{
					});
				}, 
				(dialog, selectedNCat)=>{
					dialog.Close( true, (dialog_)=>{
						// The selected cat's charID is logged only after the close has finished.
						TADebug.Log( eTAG, "SelectedCat = " + selectedNCat.charID );
					});
				});
			
			box.Open();
		}

		if( GUILayout.Button("TUTOスクリプト" ) )
		{
			// TutorialScript_Exec loads and runs the t001 tutorial script itself, so unlike the
			// earlier script buttons no ScriptInit call comes first.
			HotdogUtils.instance.TutorialScript_Exec( TutoHelper.eTuto.t001, ( int stat ) =>
            	{
	                HotdogUtils.instance.ScriptStop();
	            },
				(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, System.Action<int> p_Callback)=>
				{
					TADebug.Log( eTAG, "Cmd = " + p_Command + " / " + p_Param );

					if( HotdogUtils.instance.onScriptCommandCallback( p_ScriptCommand,p_Command, p_Param, p_Callback ) )
					{
						// 共用コマンドの実行がありました
						return;
					}

					switch( p_Command )
					{
					case "tuto_00_arrow":
	                    if( p_Param == "1" )
	                    {
							TutoHelper.instance.FingerPointer_Start( PanelManager.instance.alignmanMid.alignCenter.gameObject, PanelManager.instance.alignmanMid.alignCenter.gameObject, 0, 0, 0 );
						}
						else
						{
							TutoHelper.instance.FingerPointer_End();
						}
						break;

					case "hotdogButton":
					break;
					}

					if( p_Callback != null )
					{
						p_Callback(0);
					}
				}
			);
		}

		//---------------------------------------------------------------
		// マップテスト
		//---------------------------------------------------------------
		if( GUILayout.Button("バトルセット・報酬確認" ) )
		{
			// Each entry is a drop type passed to ItemCalc and KakeraCalc. The whole simulation
			// below runs once for each entry.
			string[]	ScenarioNames = {
				"0","0_COIN_A","0_RARE_A",
				"1","1_COIN_A","1_SOUL_A","1_SOZAI_A",
				"2","2_COIN_A","2_SOUL_A"
			};
			int			AreaNo = 1;
			
			// The map for area 1 is installed and every area's points are loaded before the drop
			// calculations run.
			MapTable	_MapTable	= MapTable.Create( AreaNo );
			GameInfo.instance.MapChange( AreaNo, _MapTable );
			foreach( var area in GameInfo.instance.currentMapData.areaList )
			{
				area.PointLoad();
			}

			// ドロップレートはコンフィグは見ない
			GameInfo.instance.dropLevelRevice = 1.0f;
			// The drop correction fields are fixed at 1.0 so the results do not depend on config
			// values.
			GameInfo.instance.itemDropLevelRevice = 1.0f;

			foreach( string _DropType in ScenarioNames )
			{
				TADebug.Log( eTAG, "==================================================");
				TADebug.Log( eTAG, "DropType=" + _DropType );
				TADebug.Log( eTAG, "==================================================");
				// ドロップ処理
				Dictionary<string,int>	_DebugItemCount = new Dictionary<string,int>();
				Dictionary<string,int>	_RairCount      = new Dictionary<string,int>();
				int						_nBattleCount = 0;
				int						_nAllItemNum  = 0;

				foreach( string _SetName in def.instance.battleSetTableMain.battleSetList.Keys )
				{
					TADebug.Log( eTAG, ">>>>  BSetName = " + _SetName);
					
					// Characters 1 and 2 of the set name are read as the area number, so a name
					// such as "B03x" gives "03", which is 3. If parsing fails, int.TryParse writes
					// 0 to _AreaNo.
					string	_AreaNoStr = _SetName.Substring( 1, 2 );
					int		_AreaNo = 1;
					int.TryParse( _AreaNoStr, out _AreaNo );
					
					// Sets the current area before rolling, for any calculation that reads it.
					GameInfo.instance.currentAreaNo = _AreaNo;
					BattleSetTable.BattleSet	_BSet = def.instance.battleSetTableMain.battleSetList[_SetName];
					
					// Counts for one battle set only; it is logged after that set's ten rolls.
					Dictionary<string,int>	_BonusCount = new Dictionary<string,int>();
					
					// Ten rolls per set. Every roll adds to _nBattleCount, including rolls that
					// drop nothing.
					for( int n = 0; n < 10; n++ )
					{
						_nBattleCount++;
						// An item result is tried first. Only when ItemCalc returns an empty name
						// is a soul fragment tried.
						string	_ItemName = _BSet.ItemCalc( 0, _DropType, string.Empty );
						if( string.IsNullOrEmpty( _ItemName ) == false )
						{
							ItemTable.Data	_ItemData = def.instance.itemTable.tableByName[_ItemName];
							
							// Groups item drops by type and rarity, for example a type name
							// followed by "_" and the Rair value.
							string	_RairStr = _ItemData.Type.ToString() + "_" + _ItemData.Rair;
							if( _RairCount.ContainsKey(_RairStr) == true )
							{
								_RairCount[_RairStr]++;
							}
							else
							{
								_RairCount[_RairStr] = 1;
							}
							
							if( _BonusCount.ContainsKey(_ItemName) == true )
							{
								_BonusCount[_ItemName]++;
							}
							else
							{
								_BonusCount.Add( _ItemName, 1 );
							}
							if( _DebugItemCount.ContainsKey(_ItemName) == true )
							{
								_DebugItemCount[_ItemName]++;
							}
							else
							{
								_DebugItemCount.Add( _ItemName, 1 );
							}
						
							_nAllItemNum++;
						}
						else
						{
							int	_nCatID;
							int	_nCatRank;
							// A fragment drop is recorded under the cat's name in angle brackets,
							// so it cannot share a key with an item name, and its rarity is
							// counted under a "SOUL_" key.
							if( _BSet.KakeraCalc( _DropType, null, out _nCatID, out _nCatRank ) == true )
							{
								CharTable.Data	_CatData = def.instance.catTable.tableList[_nCatID];
								
								string	_CatKakera = "<" + _CatData.Name + ">";
								
								string	_RairStr = "SOUL" + "_" + _CatData.Rair_Get(0);
								if( _RairCount.ContainsKey(_RairStr) == true )
								{
									_RairCount[_RairStr]++;
								}
								else
								{
									_RairCount[_RairStr] = 1;
								}
								if( _BonusCount.ContainsKey(_CatKakera) == true )
								{
									_BonusCount[_CatKakera]++;
								}
								else
								{
									_BonusCount.Add( _CatKakera, 1 );
								}
								if( _DebugItemCount.ContainsKey(_CatKakera) == true )
								{
									_DebugItemCount[_CatKakera]++;
								}
								else
								{
									_DebugItemCount.Add( _CatKakera, 1 );
								}
								
								_nAllItemNum++;
							}
						}
					}
					// Logs this set's per-name counts before going on to the next set.
					foreach( string _Key in _BonusCount.Keys )
					{
						TADebug.Log( eTAG, "    BONUS[" + _Key +"]=" + _BonusCount[_Key] );
					}
				}
				TADebug.Log( eTAG, "==================================");
				// Logs drops against rolls. Rolls with no drop count in the denominator but not in
				// the total.
				TADebug.Log( eTAG, "==== Total=" + _nAllItemNum + " / " + _nBattleCount + "=====");
				TADebug.Log( eTAG, "==== Kind=" + _DebugItemCount.Count + "=====");
				TADebug.Log( eTAG, "==================================");
				foreach( string _Name in _DebugItemCount.Keys )
				{
					// Each name's share is its count over all rolls, times 100. For example, 15
					// drops in 300 rolls is 5%.
					float	f = (float)_DebugItemCount[_Name] / (float)_nBattleCount * 100.0f;
					TADebug.Log( eTAG, "[" + _Name +"]=" + _DebugItemCount[_Name] + " / " + f + "%" );
				}
				TADebug.Log( eTAG, "==================================");
				foreach( string _Name in _RairCount.Keys )
				{
					// Same calculation for the rarity groups.
					float	f = (float)_RairCount[_Name] / (float)_nBattleCount * 100.0f;
					TADebug.Log( eTAG, "[" + _Name +"]=" + _RairCount[_Name] + " / " + f + "%" );
				}
			}
		}

		//---------------------------------------------------------------
		// ビンゴ抽出テスト
		//---------------------------------------------------------------
		if( GUILayout.Button("ビンゴ・取得" ) )
		{
			// Item ids and cat ids are listed separately, and each becomes one entry in the reward
			// dictionary.
			int[] itemIDs = {
				1,
				21,
				29,
				40,
				41,
			};
			int[] catIDs  = {
				1,
			};
			
			Dictionary<DialogBingoBonus.eKind, object>	getItems = new Dictionary<DialogBingoBonus.eKind, object>();
			// idx runs across both loops, so the five items get keys 0 to 4 and the cat gets key
			// 5. Because every key is distinct, Dictionary.Add does not see a duplicate.
			int	idx = 0;
			for( int n = 0; n < itemIDs.Length; n++ )
			{
				// Items here are created with true as the third argument, unlike the false used by
				// most buttons.
				NItem	_NItemGet = GameInfo.instance.myInfo.CreateNItem( itemIDs[n], 1, true );
				getItems.Add( (DialogBingoBonus.eKind)idx++, _NItemGet);
			}
			for( int n = 0; n < catIDs.Length; n++ )
			{
				NCat	_NCatGet = GameInfo.instance.myInfo.CreateNCat( catIDs[n], 0 );
				getItems.Add( (DialogBingoBonus.eKind)idx++, _NCatGet);
			}
			
			DialogBingoBonus	_DialogBingoBonus = DialogBingoBonus.Create( getItems, null, null, (dialog, btag) =>
			{
				dialog.Close();
			});
			_DialogBingoBonus.Open();
		}
		if( GUILayout.Button("ビンゴ・強制" ) )
		{
			// The forced and normal bingo buttons differ only in the first argument, true or
			// false.
			DialogBingo	d = DialogBingo.Create( true, null, NEvent.eType.Null, (dialog, btag) =>
			{
				dialog.Close();
			});
			d.Open();
		}
		if( GUILayout.Button("ビンゴ" ) )
		{
			DialogBingo	d = DialogBingo.Create( false, null, NEvent.eType.Null, (dialog, btag) =>
				{
					dialog.Close();
				});
			d.Open();
		}
		if( GUILayout.Button("ビンゴ・リセット" ) )
		{
			// Runs the bingo reset on the shared game info.
			GameInfo.instance.Bingo_ResetCold();
		}

		if( GUILayout.Button("クイズ" ) )
		{
			// The quiz dialog opens only when Gacha_canQuiz allows it. Otherwise a message is
			// shown instead.
			if( GameInfo.instance.Gacha_canQuiz() == true ) 
			{
				DialogQuiz	d = DialogQuiz.Create( null, ( Dialog dialog, string btag ) => {
					dialog.Close();
				});

				d.Open();
			}
			else
			{
				DialogHelper.InstantMessage( "既に実行済み" );
			}
		}
		if( GUILayout.Button("クイズ（実行日リセット）" ) )
		{
			// Resets the date that Gacha_canQuiz relies on. The gacha date button below makes the
			// same call.
			GameInfo.instance.Gacha_DateReset();
		}

		if( GUILayout.Button("ガチャ" ) )
		{
			DialogGacha		d = DialogGacha.Create( null, ( dialog,btag ) => {
			});
			d.Open();
		}
		if( GUILayout.Button("ガチャ確率UP1" ) )
		{
			// Applies rate-up level 1, 2 or 3. The reset button below clears it.
			GameInfo.instance.Gacha_RateUp( 1 );
		}
		if( GUILayout.Button("ガチャ確率UP2" ) )
		{
			GameInfo.instance.Gacha_RateUp( 2 );
		}
		if( GUILayout.Button("ガチャ確率UP3" ) )
		{
			GameInfo.instance.Gacha_RateUp( 3 );
		}
		if( GUILayout.Button("ガチャ確率リセット" ) )
		{
			GameInfo.instance.Gacha_RateReset();
		}
		if( GUILayout.Button("ガチャ実行日リセット" ) )
		{
			GameInfo.instance.Gacha_DateReset();
		}

		// -1 means no check was requested. One of the three buttons below can set a gacha id
		// during the same GUI pass.
		int	_GachaID = -1;
		if( GUILayout.Button("ノーマルガチャ確率確認" ) )
		{
			_GachaID = (int)GachaTable.eNAME.NORMAL;
		}
		if( GUILayout.Button("レアガチャ確率確認" ) )
		{
			_GachaID = (int)GachaTable.eNAME.RARE;
		}
		if( GUILayout.Button("激レアガチャ確率確認" ) )
		{
			_GachaID = (int)GachaTable.eNAME.SRARE;
		}
		if( _GachaID != -1 )
		{
			// The gacha table row is indexed with the enum value cast to int.
			GachaTable.Data	_GachaData = def.instance.gachaTable.table[ _GachaID ];
			int	_iGachaRate = GameInfo.instance.Gacha_RateGet();
			int	_GachaNum = 10000;
			// Draws 10000 results using the current rate-up level from Gacha_RateGet.
			List<GachaRateTable.Data>	_Rates = _GachaData.rateTable.Lotto( _GachaNum, _iGachaRate );

			int						_RateMax = _GachaData.rateTable.tableList.Count;
			// One counter per rate-table row. Each drawn row's ID is used as its array index.
			int[]					_RateCounts = new int[_RateMax];

			foreach( GachaRateTable.Data _RateData in _Rates )
			{
				_RateCounts[_RateData.ID]++;
			}
			
			for( int i = 0; i < _RateMax; i++ )
			{
				float	f = _RateCounts[i];
				// Logs each row's share as count times 100 over 10000. For example, 523 hits is
				// 5.23%.
				TADebug.Log( eTAG, "RATE [" + _GachaID + "][" + i + "] = " + f * 100.0f / (float)_GachaNum + "%");
			}
		}

		//----------------------------------------------------------------------------------

		if( GUILayout.Button("ログインボーナス・通信" ) )
		{
			// Runs the real login-bonus request and ignores the result.
			HotdogUtils.instance.LoginBonus( ( bool stat )=>{} );
		}

		if( GUILayout.Button("ログインボーナス・テスト" ) )
		{
			// Builds a fake result with today's date and a bonus value of 3, then passes it to the
			// LoginBonus overload that takes a result.
			ResultLoginBonusCheck	_ResultLoginBonusCheckTest = new ResultLoginBonusCheck( "login_bonus_check" );
			_ResultLoginBonusCheckTest.last_login_date = GameUtils.Now().ToString();
			_ResultLoginBonusCheckTest.login_bonus = 3;

			HotdogUtils.instance.LoginBonus( _ResultLoginBonusCheckTest, ( bool stat )=>{} );
		}

		if( GUILayout.Button("ログインボーナス・ダイアログ" ) )
		{
			// The item comes from CreateNItemTemporaly and is only shown in the dialog.
			NItem	_NItem = GameInfo.instance.myInfo.CreateNItemTemporaly(1, 1, false);
			
			DialogLoginBonus	d = DialogLoginBonus.Create(
				_NItem,
				"朝（6:00-9:00）のボーナスＧＥＴ！！！\n次はお昼のボーナス（12:00-13:00）忘れずにね！",
				null,
				( Dialog dialog, string btag ) => {
				dialog.Close();
			});
			d.Open();
		}

		if( GUILayout.Button("アイテム進化確認" ) )
		{
			NItem				NItemMixConfirm = GameInfo.instance.myInfo.CreateNItem( 58, 1, false );
			// The evolution and mix confirmation buttons both use one of item 58. They differ only
			// in the eKind passed.
			DialogItemMixConfirm	box = DialogItemMixConfirm.Create( DialogItemMixConfirm.eKind.Evo, NItemMixConfirm, false, null, (Dialog dialog, string btag)=>{
				dialog.Close();
			});
			box.Open();
		}
		if( GUILayout.Button("アイテム合成確認" ) )
		{
			NItem				NItemMixConfirm = GameInfo.instance.myInfo.CreateNItem( 58, 1, false );
			DialogItemMixConfirm	box = DialogItemMixConfirm.Create( DialogItemMixConfirm.eKind.LevelUp, NItemMixConfirm, false, null, (Dialog dialog, string btag)=>{
				dialog.Close();
			});
			box.Open();
		}

		if( GUILayout.Button("アイテム売却" ) )
		{
			NItem	_NItemTest = GameInfo.instance.myInfo.CreateNItem( 1, 1, false );
			// The item is added locally and then reported with myitem_add. The sell dialog opens
			// in the response callback, whatever the result.
			GameInfo.instance.myInfo.Item_Add(_NItemTest);

			TANetworkManager.instance.Get( TANetworkManager.instance.myitem_add( _NItemTest ), ( Results results ) =>
			{
				DialogItemSell	box = DialogItemSell.Create( _NItemTest, null, (Dialog dialog, string btag)=>{
					dialog.Close();
				});
				box.Open();
			}, false );
		}
		if( GUILayout.Button("アイテム売却10" ) )
		{
			// Ten of item 1 are added locally and the sell dialog opens at once, with no request.
			NItem	_NItemTest = GameInfo.instance.myInfo.CreateNItem( 1, 10, false );
			GameInfo.instance.myInfo.Item_Add(_NItemTest);
			
			DialogItemSell	box = DialogItemSell.Create( _NItemTest, null, (Dialog dialog, string btag)=>{
				dialog.Close();
			});
			box.Open();
		}

		if( GUILayout.Button("欠片リスト" ) )
		{
			// The second callback, for fragment changes, is empty.
			DialogKakeraList	box = DialogKakeraList.Create( GameInfo.instance.myInfo, true, null, (Dialog dialog, string btag)=>
			{
				dialog.Close();
			}, (NCat p_NCatChanged )=>
			{
			});
			box.Open();
		}

		if( GUILayout.Button("欠片追加" ) )
		{
			// Read in pairs of cat id and fragment count: (1,3), (2,3), (10,1), (20,1), (30,5).
			// The loop steps by 2 and reads n and n+1.
			int[]	_CatID   = { 1,3, 2,3, 10,1, 20,1, 30, 5, };
			for( int n = 0; n < _CatID.Length; n+=2 )
			{
				NCat	_NCatNew = GameInfo.instance.myInfo.CreateNCatKakera( _CatID[n], _CatID[n+1] );
				GameInfo.instance.myInfo.Cat_Add(_NCatNew);
			}
		}
		if( GUILayout.Button("欠片削除" ) )
		{
			List<NCat>	_NCatList = new List<NCat>();
			// Each palace entry's catUid is used as the key into cats, and only fragment entries
			// are collected.
			foreach( stPalace data in GameInfo.instance.myInfo.palace )
			{
				long	_NCatID = data.catUid;
				NCat	_NCat = GameInfo.instance.myInfo.cats[_NCatID];
				if( _NCat.isKakera == true )
				{
					_NCatList.Add(_NCat);
				}
			}
			// Deletion happens in a second loop, so the walk over the palace list finishes before
			// any cat is removed.
			foreach( NCat _NCat in _NCatList )
			{
				GameInfo.instance.myInfo.Cat_Delete( _NCat );
			}
		}

		if( GUILayout.Button("選挙" ) )
		{
			DialogElection	box = DialogElection.Create( null, (Dialog dialog, string btag)=>
			{
				dialog.Close();
			} );
			box.Open();
		}
		if( GUILayout.Button("投票券追加") )
		{
			// Adds 20 normal vote tickets. The next button asks VoteN_Use for 999.
			GameInfo.instance.myInfo.VoteN_Add(20);
		}
		if( GUILayout.Button("投票券クリア") )
		{
			GameInfo.instance.myInfo.VoteN_Use(999);
		}
		if( GUILayout.Button("登録時キャット選択" ) )
		{
			// Builds the registration choice list from def.c_RegistSelectCat. The chosen tag is
			// logged before the dialog closes.
			List<NCat>	_NCat = GameInfo.instance.myInfo.CreateNCats( def.c_RegistSelectCat, 0 );
			DialogUserRegistCatSelect	box = DialogUserRegistCatSelect.Create( _NCat, null, (Dialog dialog, string btag)=>
			{
				TADebug.Log( eTAG, "選択されたキャット=" + btag );
				dialog.Close( true, (dialog_)=>{
				});				
			} );
			box.Open();
		}
		
		
		if( GUILayout.Button("Config") )
		{
			DialogConfig	box = DialogConfig.Create(null, (Dialog dialog, string btag)=>
			{
				dialog.Close();
			});
			box.Open();
		}

		if( GUILayout.Button("Use Skill Item" ) )
		{
			NItem	_NItem1 = GameInfo.instance.myInfo.CreateNItem(1, 1, false);
			NItem	_NItem2 = GameInfo.instance.myInfo.CreateNItem(2, 1, false);
			NItem	_NItem3 = GameInfo.instance.myInfo.CreateNItem(3, 1, false);
			// Three scores, one for each of the three items passed in.
			int[]	_Scores = new int[]{ 1,1,0 };

			DialogUseSkill	_DialogUseSkill = DialogUseSkill.Create( _NItem1, _NItem2, _NItem3, _Scores, GameInfo.instance.myInfo, null, (Dialog dialog, string tag)=>{
				TADebug.Log( eTAG, "DialogUseSkill Deside " + tag );
				dialog.Close();
			});
			_DialogUseSkill.Open();
		}
		if( GUILayout.Button("Shop Dia" ) )
		{
			// Opens the shop on its Dia tab with true as the second argument.
			DialogShop	_DialogShop = DialogShop.Create( DialogShop.eKind.Dia, true, null, (Dialog dialog, string tag)=>{
				dialog.Close();
			});
			_DialogShop.Open();
		}

		if( GUILayout.Button("Header LevelUp" ) )
		{
			// Header experience animation for five level-ups, from level 1 to level 6.
			GameInfo.stBattleResult.stLevelUp	_LevelUp = new GameInfo.stBattleResult.stLevelUp();
			_LevelUp.levelUpCount = 5;
			_LevelUp.currentLevel = 1;
			_LevelUp.currentExp = 0;
			_LevelUp.currentMaxExp = 1000;
			_LevelUp.nextLevel = 6;
			_LevelUp.nextExp = 1100;
			_LevelUp.nextMaxExp = 1100;
			CommonUI.instance.header.ExpUpdate( _LevelUp, ()=>
	        {
	        });
		}
		if( GUILayout.Button("BattleResult Clear" ) )
		{
			GameInfo.stBattleResult	_Result = new GameInfo.stBattleResult();
			// itemIDList and itemValueList are parallel: only id 10001 carries a value, 123, and
			// ids 1 to 3 get 0.
			_Result.itemIDList   = new List<int>(){1,2,3, 10001};
			_Result.itemValueList= new List<int>(){0,0,0, 123 };
			_Result.exp = 12345;
			_Result.coin = 9999;

			// キャットレベルアップのテスト
			_Result.levelUpCats = new List<GameInfo.stBattleResult.stLevelUp>();
			_Result.catList = new List<NCat>();
			// Five new copies of cat 1 each get the same level-up record, from 1 to 6 with SP 999.
			for( int n = 0; n < 5; n++ )
			{
				NCat _NCat = GameInfo.instance.myInfo.CreateNCat(1, 0);
				_Result.catList.Add(_NCat);

				GameInfo.stBattleResult.stLevelUp	_LevelUp = new GameInfo.stBattleResult.stLevelUp();
				_LevelUp.NCat			= _NCat;
				_LevelUp.levelUpCount	= 5;
				_LevelUp.currentLevel	= 1;
				_LevelUp.currentExp		= 0;
				_LevelUp.currentMaxExp	= 1000;
				_LevelUp.nextLevel		= 6;
				_LevelUp.nextExp		= 1100;
				_LevelUp.nextMaxExp		= 1100;
				_LevelUp.sp				= 999;
				
				_Result.levelUpCats.Add( _LevelUp );
			}

			DialogBattleResult _DialogBattleResult = DialogBattleResult.Create( GameInfo.eBattleResultType.Clear, _Result, null, (Dialog dialog, string tag)=>{
				TADebug.Log( eTAG, "Button = " + tag );
				dialog.Close();
			} );
			_DialogBattleResult.Open();
		}
		if( GUILayout.Button("BattleResult Continue" ) )
		{
			GameInfo.stBattleResult	_Result = new GameInfo.stBattleResult();
			// The Continue result sets no itemValueList or levelUpCats, only ids, exp, coin and
			// one cat.
			_Result.itemIDList   = new List<int>(){1,2,3};
			_Result.exp = 12345;
			_Result.coin = 9999;
			_Result.catList = new List<NCat>();
			_Result.catList.Add( GameInfo.instance.myInfo.CreateNCat(1, 0) );
			DialogBattleResult _DialogBattleResult = DialogBattleResult.Create( GameInfo.eBattleResultType.Continue, _Result, null, (Dialog dialog, string tag)=>{
				TADebug.Log( eTAG, "Button = " + tag );
				dialog.Close();
			} );
			_DialogBattleResult.Open();
		}

		if( GUILayout.Button("Item RND Add 20" ) )
		{
			// アイテム入手テスト
			int nMin = 1;
			// Random.Range with int arguments excludes the upper bound, so the ids drawn run from
			// 1 to table.Count - 2.
			int nMax = def.instance.itemTable.table.Count - 1;
			// m limits the loop to ten draws. Each draw adds one of the drawn id through
			// dbgItemAdd.
			for( int n =0, m=10; n < m; n++ )
			{
				int nItemID = UnityEngine.Random.Range(nMin, nMax);
				GameInfo.instance.myInfo.dbgItemAdd( nItemID, 1 );
			}
		}

		if( GUILayout.Button("Coin Add 10000" ) )
		{
			CommonUI.instance.header.Coin_Add( 10000, 0, true );
			// Coin_Apply(false) is called after the change so the header shows the new coin value.
			CommonUI.instance.header.Coin_Apply( false );
		}
		if( GUILayout.Button("Coin Clear" ) )
		{
			CommonUI.instance.header.Coin_Set( 0, 0 );
			CommonUI.instance.header.Coin_Apply( false );
		}

		if( GUILayout.Button("Player LevelUp" ) )
		{
			GameInfo.stBattleResult.stLevelUp	_LevelUp = new GameInfo.stBattleResult.stLevelUp();
			// Level-up dialog from level 1 to 10, with cost going from 16 to 20.
			_LevelUp.currentLevel	= 1;
			_LevelUp.currentExp		= 10;
			_LevelUp.currentMaxExp	= 100;
			_LevelUp.currentCost	= 16;
			_LevelUp.nextLevel		= 10;
			_LevelUp.nextExp		= 500;
			_LevelUp.nextMaxExp		= 1000;
			_LevelUp.nextCost		= 20;
			
			DialogLevelUp		box = DialogLevelUp.Create( _LevelUp, null, (Dialog dialog, string tag)=>
			                                               	{
				dialog.Close();
			} );
			box.Open();
		}
		if( GUILayout.Button("Cat LevelUp" ) )
		{
			// Uses the first party member. Its level and exp are overwritten with 99 and 999
			// before the dialog opens.
			NCat			_NCat = GameInfo.instance.myInfo.cats[GameInfo.instance.myInfo.party[0]];

			GameInfo.stBattleResult.stLevelUp	_LevelUp = new GameInfo.stBattleResult.stLevelUp();
			_LevelUp.NCat			= _NCat;
			_LevelUp.currentLevel	= 5;
			_LevelUp.currentExp		= 500;
			_LevelUp.nextLevel		= 10;
			_LevelUp.nextExp		= 100;
			_LevelUp.nextMaxExp		= 1000;

			_NCat.level				= 99;
			_NCat.exp				= 999;
			
			DialogCatLevelUp		box = DialogCatLevelUp.Create( _LevelUp, null, (Dialog dialog, string tag)=>
			{
				dialog.Close();
			} );
			box.Open();
		}


		//------------------------------------------------------------
		// ユーザー登録
		//------------------------------------------------------------
		if( GUILayout.Button("ユーザー登録" ) )
		{
			// Runs the registration flow and ignores the result.
			HotdogUtils.instance.Register(
				( bool stat )=>
				{
				}
			);
		}

		if( GUILayout.Button("酒場情報更新有無" ) )
		{
			TANetworkManager.instance.Get( TANetworkManager.instance.bar_someupdate_check(), ( Results results ) =>
			                               {
				// Only a 200 response is parsed; then the present and achievement update flags are
				// logged.
				if( results.resCode == 200 )
				{
					ResultBarSomeUpdateCheckGet resultBarSomeUpdateCheckGet = results.Get<ResultBarSomeUpdateCheckGet>();
					TADebug.Log( eTAG, "present " + resultBarSomeUpdateCheckGet.is_update_present );
					TADebug.Log( eTAG, "achievement " + resultBarSomeUpdateCheckGet.is_update_achievement );
				} else {
					TADebug.Log( eTAG, "bar_someupdate_check Error"  );
				}
			});
		}

		if( GUILayout.Button("実績達成１" ) )
		{
			TANetworkManager.instance.Get( TANetworkManager.instance.achievement_user_cleared( 1 ), ( Results results ) =>
			                               {
				ResultAchievementUserCleared resultAchievementUserCleared = results.Get<ResultAchievementUserCleared>();
				// Stores the returned uid so the next button can claim the same achievement.
				s_ResultAchievementUserClearedUid = resultAchievementUserCleared.uid;
			});
		}

		if( GUILayout.Button("実績達成１・獲得" ) )
		{
			// Sends the stored uid.
			TANetworkManager.instance.Get( TANetworkManager.instance.achievement_user_got( s_ResultAchievementUserClearedUid ), ( Results results ) =>
			                               {
			});
		}

		if( GUILayout.Button("Title" ) )
		{
			GameSystem.SceneMove( defSystem.Scene.TITLE, ()=>{}, null, 0.0f );
		}
		if( GUILayout.Button("Reboot" ) )
		{
			GameSystem.SceneMove( defSystem.Scene.REBOOT, ()=>{}, null, 0.0f );
		}

		// The string "box" converts to the GUIStyle with that name in the current skin. Each
		// horizontal group places small buttons side by side.
		GUILayout.BeginHorizontal( (GUIStyle)"box" );
		{
			if( GUILayout.Button("FooterOpen"	) )	{	CommonUI.instance.footer.Open(true, false);	}
			if( GUILayout.Button("FooterClose"	) )	{	CommonUI.instance.footer.Close(true);	}
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal( (GUIStyle)"box" );
		{
			if( GUILayout.Button("HedrOp") )	{	CommonUI.instance.header.Open(true);				}
			if( GUILayout.Button("HedrCl") )	{	CommonUI.instance.header.Close(true);				}
			if( GUILayout.Button("ItmOp") )		{	CommonUI.instance.header.ItemSlot_Open(true, null, false);		}
			// ItemSlot_Close is called with true twice.
			if( GUILayout.Button("ItmCl") )		{	CommonUI.instance.header.ItemSlot_Close(true, true);	}
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal( (GUIStyle)"box" );
		{
			if( GUILayout.Button("ItmEna") )		{	CommonUI.instance.header.ItemSlot_Enable( true );	}
			if( GUILayout.Button("ItmDis") )		{	CommonUI.instance.header.ItemSlot_Enable( false );	}
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal( (GUIStyle)"box" );
		{
			if( GUILayout.Button("Ticket+") )
			{	
				// Adds 10 of each of the five ticket types. TicketClear below uses 10 of each.
				GameInfo.instance.myInfo.VoteN_Add(10);
				GameInfo.instance.myInfo.GachaN_Add(10);
				GameInfo.instance.myInfo.GachaR_Add(10);
				GameInfo.instance.myInfo.GachaS_Add(10);
				GameInfo.instance.myInfo.DogagaN_Add(10);
			}
			if( GUILayout.Button("TicketClear") )
			{
				GameInfo.instance.myInfo.VoteN_Use(10);
				GameInfo.instance.myInfo.GachaN_Use(10);
				GameInfo.instance.myInfo.GachaR_Use(10);
				GameInfo.instance.myInfo.GachaS_Use(10);
				GameInfo.instance.myInfo.DogagaN_Use(10);
			}
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal( (GUIStyle)"box" );
		{
			// Adjusts HP by 10% of def.c_HPMax, truncated to int. For example, a maximum of 1000
			// gives 100.
			if( GUILayout.Button("Life + 10%"	) )	{	CommonUI.instance.header.HP_Add( (int)(def.c_HPMax*0.1f), true ); }
			if( GUILayout.Button("Life - 10%"	) )	{	CommonUI.instance.header.HP_Add( -(int)(def.c_HPMax*0.1f), true ); }
			if( GUILayout.Button("Life = 50%"	) )	{	CommonUI.instance.header.HP_Set( (int)(def.c_HPMax/2), true );  }
			if( GUILayout.Button("Life = 100%"	) )	{	CommonUI.instance.header.HP_Set( def.c_HPMax, true );  }
		}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal( (GUIStyle)"box" );
		{
			if( GUILayout.Button("Dia + 1"	) )	{	CommonUI.instance.header.Dia_Add( 1, 0, true ); }
			if( GUILayout.Button("Dia + 10"	) )	{	CommonUI.instance.header.Dia_Add( 10, 0, true ); }
			// Dia_Use takes only an amount, while Dia_Add above takes two amounts.
			if( GUILayout.Button("Dia - 1"	) )	{	CommonUI.instance.header.Dia_Use( 1, true ); }
			if( GUILayout.Button("Dia - 10"	) )	{	CommonUI.instance.header.Dia_Use( 10, true ); }
		}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal( (GUIStyle)"box" );
		{
			if( GUILayout.Button("Coin + 1"	) )	{	CommonUI.instance.header.Coin_Add( 1, 0, true ); }
			if( GUILayout.Button("Coin - 1"	) )	{	CommonUI.instance.header.Coin_Use( 1, true ); }
		}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal( (GUIStyle)"box" );
		{
			// Level and exp changes go through the header with true.
			if( GUILayout.Button("Level + 1"	) )	{	CommonUI.instance.header.Level_Add( 1, true ); }
			if( GUILayout.Button("Level - 1"	) )	{	CommonUI.instance.header.Level_Add( -1, true ); }

			if( GUILayout.Button("Exp + 10"	) )	{	CommonUI.instance.header.Exp_Add(10, true);	}
			if( GUILayout.Button("Exp - 10"	) )	{	CommonUI.instance.header.Exp_Add(-10, true);	}
			if( GUILayout.Button("Exp = 0"	) )	{	CommonUI.instance.header.Exp_Set(0, true);		}
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal( (GUIStyle)"box" );
		{
			if( GUILayout.Button("Name Update"	) )
			{	
				// The nickname is written to myInfo, shown in the header and saved, then copied
				// into PlayerInfo under NickName before def.Keyword_Apply runs.
				GameInfo.instance.myInfo.nickname = "０１２３４５６７８９";
				CommonUI.instance.header.UserName_Apply();
				GameInfo.Save( false );

				PlayerInfo.instance.setStr( PlayerInfo.eKey.NickName, GameInfo.instance.myInfo.nickname );
				def.Keyword_Apply();
			}
		}
		GUILayout.EndHorizontal();
		

		if( GUILayout.Button("Dialog Test (OK)") )
		{
			// One-button and yes/no message dialogs. Both callbacks close on any tag.
			DialogHelper.InstantMessage( "MESSAGE", (Dialog dialog,string btag)=>
			{
				dialog.Close();
			});
		}

		if( GUILayout.Button("Dialog Test (Yes/No)") )
		{
			DialogHelper.InstantMessageYesNo( "MESSAGE", (Dialog dialog,string btag)=>
			{
				dialog.Close();
			});
		}

		if( GUILayout.Button("タイトル画面へ") )
		{
			GameSystem.SceneMove( defSystem.Scene.TITLE, ()=>{}, null, 0.0f );
		}
		else
		if( GUILayout.Button("バトル画面へ") )
		{
			GameSystem.SceneMove( defSystem.Scene.BATTLE, ()=>{}, null, 0.0f );
		}

		if( GUILayout.Button("ユーザー情報取得") )
		{
			// Requests user info and ignores the response.
			TANetworkManager.instance.Get( TANetworkManager.instance.user_info(), ( Results results ) =>
			{
			});
		}
		// Adds trailing space so the last row can scroll fully into view.
		GUILayout.Space(20f);
		GUILayout.EndScrollView();
		// DragWindow comes after every control and covers the whole window, so clicks on buttons
		// go to the buttons and the rest of the window drags.
		GUI.DragWindow(new Rect(0, 0, m_TestWinRect.width, m_TestWinRect.height));
	}
}
