/*
 * Holds the whole saved play state as one serializable singleton and persists it as a serialized
 * string under the PlayerPrefs key "GameInfo". Create or Load builds the static instance from
 * storage or from defaults, and most mutators (area, battle, gacha, bingo, stamina) end by calling
 * Save, which only marks the state dirty unless a flush is requested. SaveFlash writes only when
 * something is dirty and save pause is off, and SavePause flushes whenever the pause flag flips.
 * Area play runs MapChange, AreaInit, AreaStart_Main or AreaStart_Event, then BattleStart per
 * point, BattaleWin or BattaleLose, and AreaEnd. Nested EventInfo objects keep per-event arrival,
 * bingo, stamina and point counters inside the same saved object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

/// <summary>
/// The whole object graph is serialized by EasySerializer; NonSerialized fields are not part of the
/// stored string and must be rebuilt by code such as MapChange, AreaInit or LevelUpBonusTable_Init.
/// </summary>
[Serializable]
public class GameInfo
{
	
	/// <summary>
	/// While true, SaveFlash returns without writing, so changes marked by Save stay in memory
	/// until SavePause(false) flushes them.
	/// </summary>
	public static bool savePause{ get{ return s_bSavePause; } }

/// <summary>
/// Not stored with the save.
/// </summary>
[NonSerialized]
	public bool isDebug = false;
[NonSerialized]
	public bool isDebugBattleSet = false;

	// ユーザー情報
	public NMyInfo playMyInfo;
	/// <summary>
	/// Replaced by an empty list whenever NMyInfo_Reset(false) rebuilds the player.
	/// </summary>
	public List<int> playMySetItems;
	/// <summary>
	/// Nearly every method reads the player through this property, so it is null until DefaultSet
	/// or a deserialized string supplies playMyInfo.
	/// </summary>
	public NMyInfo myInfo{ get { return playMyInfo; } }
	public List<int> setItems{ get { return playMySetItems; } }
	[Obsolete("未使用")]
	public Dictionary<long,long> itemHasInfo = null;
	
	/// <summary>
	/// The helper cat is held only in this field; AllHP_Culc, AllAttack_Culc and AllGuard_Culc read
	/// it through the static instance when asked to include it.
	/// </summary>
	private  	NCat				m_Helper;
	public  	NCat				helper{
		get{ return m_Helper; }
		// A non-null helper gets tmpValueMake(0,0) as soon as it is assigned, before any of the
		// total calculations read its tmp values; null is stored without that call.
		set{
			m_Helper = value;
			if( m_Helper != null ){
				m_Helper.tmpValueMake(0,0);
			}
		}
	}
	
	/// <summary>
	/// UIDs of cats created by SpecialParty_Add; null means none are outstanding. InitAtLoad clears
	/// them on each Load, so these cats do not outlast a reload through Load.
	/// </summary>
	private		List<long>			m_SpecialParty = null;
	public		List<long>			specialParty    	{ get{ return m_SpecialParty; } }
	
	/// <summary>
	/// Creates the list on first use, then acts only when myInfo reports a free party slot
	/// (anything but -1): it builds the cat, registers it through Cat_Add, records the uid and
	/// places the cat in that slot. With no free slot the call does nothing beyond creating the
	/// list.
	/// </summary>
	public void	SpecialParty_Add( int p_nCatID, int p_nCatRank )
	{
		if( m_SpecialParty == null )
		{
			m_SpecialParty = new List<long>();
		}
		
		int nEmptyParty = myInfo.Party_EmptyGet();
		
		if( nEmptyParty != -1 )
		{
			NCat newCat = myInfo.CreateNCat( p_nCatID, p_nCatRank );
			// The cat returned by Cat_Add is the one whose uid is recorded and which goes into the
			// party.
			newCat = myInfo.Cat_Add( newCat );
			m_SpecialParty.Add( newCat.uid );
			myInfo.Party_Set( nEmptyParty, newCat );
		}
	}
	
	/// <summary>
	/// Deletes every recorded cat still present in myInfo.cats, skipping UIDs already gone, then
	/// drops the list so a second call returns at once.
	/// </summary>
	public void	SpecialParty_Clear()
	{
		if( m_SpecialParty == null )
		{
			return;
		}
		
		foreach( long nCatUID in m_SpecialParty )
		{
			if( myInfo.cats.ContainsKey(nCatUID) == true )
			{
				NCat cat = myInfo.cats[nCatUID];
				myInfo.Cat_Delete( cat );
			}
		}
		
		m_SpecialParty = null;
	}

	
	/// <summary>
	/// True only for a positive count; AreaInit resets revivalCard to 0 on each area entry.
	/// </summary>
	public bool HaveRevivalCard {
		get {
			if(revivalCard > 0){
				return true;
			}else {
				return false;
			}
		}
	}

	// 使用アイテムスキル持続情報を初期化する
	public void DurationItem_Init()
	{
		// One entry per item slot (def.c_ItemSlotNum), all starting null; AreaInit calls this on
		// each entry, discarding earlier names.
		DurationSkillName = new string[def.c_ItemSlotNum];
	}
	
	
	// ゲーム情報
	
	public int betLevel;            // ジョブレベル
	public int areaTurn;            // エリアターン
	public int currentMapNo;        // マップ番号
	public int currentAreaNo;       // エリア番号
	public int currentPointNo;      // ポイント番号
	public string currentBattleSetName; // 実行戦闘設定名（テーブルをリロードしても秘匿したいのでここで保持）
	public int revivalCard; // 復活カード
	/// <summary>
	/// Set by AreaStart, cleared by AreaEnd and BattleDelete, and read through isInBattle.
	/// </summary>
	public bool inBattle;
	/// <summary>
	/// Written by AreaStart_Main and AreaStart_Event, reset to Null by BattleDelete, and checked by
	/// AreaEnd for the coin event.
	/// </summary>
	[OptionalField]
	public NEvent.eType currentEventType;
	[OptionalField]
	public int currentEventDataNo;
	[OptionalField]
	public string currentEventParam;				// イベントの種類によって意味が異なるので注意
	[OptionalField]
	public bool	inBattleScene;
	/// <summary>
	/// Point numbers won in the current area, appended by BattaleWin; an empty list is what
	/// isBattleFirstPoint reports as the first point.
	/// </summary>
	public List<int> currentPoints;
	/// <summary>
	/// These loot lists are recreated empty by AreaInit and appended by BattaleWin, one coin and
	/// one exp entry per win; currentGetSps is instead built by AreaStart.
	/// </summary>
	public List<int> currentGetItems;
	public List<int> currentGetItemValues;
	public List<int> currentGetExps;
	public List<int> currentGetSps;
	public List<int> currentGetCoins;
	public List<int> currentGetCats;
	// 戦闘設定名リスト エリア進入時に全ポイント分の戦闘設定一覧を生成しておく
	public List< string > battleSetNameList;
	[NonSerialized]
	public MapTable currentMapData;		// 現在プレイ中のマップテーブル
	[NonSerialized]
	public bool dontBackSavePauseAtAreaClear = false;	// ONの時、クリア処理中にポーズ処理をすると、SavePause 0 → SavePause 1 になるのを防ぐ。SavePause 0 に戻されると、クリア確定時にセーブされて不整合が起きる可能性がある。			   
	/// <summary>
	/// AreaInit recomputes both corrections on every entry; 1.0 is the no-change value kept for
	/// event areas and for small level gaps.
	/// </summary>
	[NonSerialized]
	public float dropLevelRevice;	// レベル差補正によるドロップ率の補正値
	[NonSerialized]
	public float itemDropLevelRevice;	// レベル差補正によるアイテムドロップ率の補正値
	/// <summary>
	/// Built by Party_Apply with one row per party slot plus one, each row holding three entries
	/// that start at -1.
	/// </summary>
	public int[][] itemTurnRemain;				// 使用アイテムスキルの効果持続残りターン数
	public string[] DurationSkillName;			// 使用スキルIDの配列
	
	// 通知イベントID
	int notificationID0 = 0;
	/// <summary>
	/// Notification_Clear cancels both IDs when non-zero and then zeroes them; zero means nothing
	/// to cancel.
	/// </summary>
	int notificationID1 = 0;

	/// <summary>
	/// The single shared instance: null until Create, Load, Clear or GameInfoSet assigns it, and
	/// null again after ColdInit.
	/// </summary>
	[NonSerialized]
	private static GameInfo s_Instance;
	/// <summary>
	/// Dirty flag: Save sets it, and SaveFlash clears it only after a real write.
	/// </summary>
	private static		bool	s_bNeedSave    = false;
	private static		bool	s_bSavePause    = false;
	
	
	public GameInfo()
	{
	}

	/// <summary>
	/// Produces the string stored under "GameInfo" and parsed back by Deserialize.
	/// </summary>
	public string Serialize()
	{
		string SerializedStr = EasySerializer.SerializeObjectToString( this );
		return SerializedStr;
	}

	/// 一時保存モードのセット
	public static void SavePause( bool p_bPause ){

		// フラグを反転するタイミングでフラッシュする
		if( s_bSavePause != p_bPause ){
			// Pause is forced off before flushing so SaveFlash really writes, whichever way the
			// flag is flipping; e.g. SavePause(true) from unpaused writes pending changes and then
			// re-pauses, while repeating the current value does nothing.
			s_bSavePause = false;
			SaveFlash();
		}
		
		// 一時保存
		if( p_bPause ){
			// Set only after the flush, so changes made from here on are held until the pause is
			// lifted.
			s_bSavePause = true;
		}
	}

	/// ゲームインフォをストレージにセーブ
	private static void SaveFlash() {
		TADebug.Log( eTAG, "Saving" );
		// Without an instance or a pending Save nothing is written; two flushes in a row write
		// once, since the first one clears s_bNeedSave.
		if (s_Instance != null && s_bNeedSave ) {
		
			// While paused the dirty flag stays set, so the first flush after unpausing still
			// writes.
			if(s_bSavePause){
				TADebug.Log( eTAG, "Save Pausing" );
				return;
			}
 
			string SerializedStr = s_Instance.Serialize();
			PlayerPrefs.SetString("GameInfo", SerializedStr);
			PlayerPrefs.Save();
			s_bNeedSave = false;
			TADebug.Log( eTAG, "Save Done" );

		}
	}
	/// 静的なセーブ。フラッシュフラグをONにしてからフラッシュを呼ぶ
	/// フラッシュを省略して内部に保持するだけにすることも出来る
	public static void Save(bool p_bFlush = false){
		// Marking dirty is cheap, so most mutators call Save() without flushing; the write happens
		// at the next SaveFlash, from Save(true) or a SavePause change.
		s_bNeedSave = true;
		if( p_bFlush ){
			SaveFlash();
		}
	}
	
	// シリアライズ済みの文字列を保存して再ロードする。
	// バックアップコードからの復帰時に使う。
	public static void DeserializeAndSave( string p_SerializedStr ){
		// The string is stored before Load parses it; if it cannot be parsed, Load deletes the key
		// and starts again from defaults.
		PlayerPrefs.SetString("GameInfo", p_SerializedStr);
		PlayerPrefs.Save();
		// 再ロード
		Load();
	}
	

	/// 文字列からデシリアライズ
	private static GameInfo Deserialize( string p_SerializedStr ){
		// The cast expects the string to hold a GameInfo; a parse or cast failure throws into
		// Load's inner catch.
		GameInfo gameinfo = (GameInfo)EasySerializer.DeserializeObjectFromString( p_SerializedStr );
		return gameinfo;
	}

	// ゲームの実行途中
	public string GameInfoGet(){
		// Serializes the static instance rather than this, so the result is the shared state
		// whichever object it is called on.
		string serializedGameInfo = EasySerializer.SerializeObjectToString( s_Instance );
		return serializedGameInfo;
	}
	
	
	private static string eTAG = "GameInfo";
	
	public static GameInfo instance {
		get { return s_Instance; }
	}

	// イベント情報を取得
	public EventInfo EventInfoGet(int p_nEventDataNo)
	{
		// Creates the dictionary if a loaded string lacked it, and stores a new empty EventInfo
		// for an unseen number, so callers always get an entry they can change and have saved
		// along with this object.
		if (eventMyInfo == null) {
			eventMyInfo = new Dictionary<int, EventInfo>();
		}
		if( eventMyInfo.ContainsKey(p_nEventDataNo) == true ){
			return eventMyInfo[p_nEventDataNo];
		}
		else
		{
			eventMyInfo[p_nEventDataNo] = new EventInfo();
		}
		
		return eventMyInfo[p_nEventDataNo];
	}


	// インスタンスが無ければロードして返す。
	public static GameInfo Create(){
		// Loads only when no instance exists; later calls return the same object even if
		// PlayerPrefs changed, until ColdInit clears it.
		if( s_Instance == null ){
			Load();
		}
		return s_Instance;
	}
	
	/// <summary>
	/// After this, the next Create reloads from PlayerPrefs.
	/// </summary>
	public static void ColdInit(){
		s_Instance = null;
	}
	
	/// <summary>
	/// Starts a fresh save while keeping the current player's user uid, nickname and master uid
	/// count, zeroes tutorial progress and the news, election, welcome bonus and login markers,
	/// writes at once and reloads from storage.
	/// </summary>
	public static void Clear( bool p_bIsDebug ){
		
		// 通常起動時にデータを引き継ぐフィールド
		int			nWork_UserID			= 0;
		uint		nWork_MasterUID_Count	= 0;
		string	    nWork_NickName			= string.Empty;
		
		// 通常起動時にデータを引き継ぐ
		if( s_Instance != null &&
			s_Instance.playMyInfo != null ) 
		{
			nWork_UserID = s_Instance.playMyInfo.user_uid;
			nWork_NickName = s_Instance.playMyInfo.nickname;
			nWork_MasterUID_Count = s_Instance.playMyInfo.master_uid_count;
		}
		// DefaultSet works through the static instance, so s_Instance must be assigned before it
		// runs.
		s_Instance = new GameInfo();
		s_Instance.DefaultSet();
		
		// DefaultSet's player reset saw no previous player on the new object and wrote zeros, so
		// the kept identity is copied in here.
		s_Instance.playMyInfo.user_uid = nWork_UserID;
		s_Instance.playMyInfo.master_uid_count = nWork_MasterUID_Count;
		s_Instance.playMyInfo.nickname = nWork_NickName;
		s_Instance.playMyInfo.InitAfterRegist();
				
		s_Instance.tutoCompleteFlag = 0;
		s_Instance.tutoStep = 0;
		s_Instance.dontBackSavePauseAtAreaClear = false;	// とばしチュートリアルでやり直しは発生しないので初期化は任意で行う。
		
		s_Instance.ElectionResultCheckDate = 0;
		s_Instance.NewsLatestDate = 0;
		s_Instance.WelcomeBonus = 0;
		s_Instance.LastLoginDate = 0;
		
		// Save(true) writes unless saving is paused, and Load then deserializes the stored string,
		// so s_Instance becomes a new object on which InitAtLoad runs.
		Save(true);
		GameInfo.Load();
	}

	/// <summary>
	/// Unlike DeserializeAndSave, the string is not stored in PlayerPrefs and InitAtLoad is not
	/// run; a parse failure propagates to the caller.
	/// </summary>
	public static void GameInfoSet( string p_SerializedGameInfo ){
		
		if( s_Instance != null ){
			s_Instance = null;
		}
		
		s_Instance = (GameInfo)EasySerializer.DeserializeObjectFromString( p_SerializedGameInfo );
	}

	// ロード
	public static void Load() {
		TADebug.Log( eTAG, "Load" );
		
		
		try
		{
		
			// PlayerPrefs.GetString returns an empty string for a missing key, which is handled
			// like a first run.
			string p_work = PlayerPrefs.GetString("GameInfo");
			TADebug.Log( eTAG, "GameInfo::Load "+p_work );

			// PlayerPrefsが空っぽだったのでデフォルト値でスタート
			if( p_work == null || p_work.Length == 0 )
			{
				// First run: the defaults are only marked dirty and reach storage at the next
				// flush.
				s_Instance = new GameInfo();
				s_Instance.DefaultSet();
				Save();
			}
			else
			{
				try
				{
					// データがあった
					s_Instance = Deserialize( p_work );
				}
				catch
				{
					// Unreadable data is deleted and Load recurses; the key is now empty, so the
					// inner call takes the default branch, and InitAtLoad then runs in both the
					// inner and the outer call.
					TADebug.LogError( eTAG, "Load Error" );
					PlayerPrefs.DeleteKey("GameInfo");
					PlayerPrefs.Save();
					Load();
				}
			}
		
		}
		catch( Exception e )
		{
	        Debug.LogError("GameInfo Load Error " + e.ToString());
		}
		
		// ロード直後
		s_Instance.InitAtLoad();
		
		TADebug.Log( eTAG, "Load Done" );
	}

	// プレイ情報のデフォルト値を設定する。
	// 画面更新系の処理もあるので、DefaultSetだけを呼んでも画面に反映されないことがあります。
	private void DefaultSet(){
		// Both resets go through the static instance, which is why Load and Clear assign
		// s_Instance first. The false pass rebuilds the player keeping uid, nickname and master
		// uid count; the true pass rebuilds the six-slot debug party list; each pass calls Save.
		instance.NMyInfo_Reset( false );
		instance.NMyInfo_Reset( true );
		FeverCount_Init();
		Bingo_ResetCold();
		WelcomeDayCount_ResetCold();
		eventMyInfo = new Dictionary<int, EventInfo>();	// 初回のみ実行
		gachaFreeNextDate = 0;
	}
	
	private void InitAtLoad(){
		// Runs after each Load, removing cats added by SpecialParty_Add.
		SpecialParty_Clear();
	}

	
	// JSONテキストによるsetter
	public void GameInfoSet(JSONObject p_Member){
		
		Save();
		
		
	}

	// ローカルプッシュ関連
	
	public void Notification_Set() {
	}
	
	/// <summary>
	/// Cancels the two remembered IDs and then all notifications, zeroes the IDs and marks the
	/// state dirty so the zeros are stored.
	/// </summary>
	public void Notification_Clear() {
		
		// アクティブ状態になる時に、通知を消しておく
		if (notificationID0 != 0)
		{
			Prime31.EtceteraAndroid.cancelNotification(notificationID0);
		}

		if (notificationID1 != 0)
		{
			Prime31.EtceteraAndroid.cancelNotification(notificationID1);
		}

		Prime31.EtceteraAndroid.cancelAllNotifications();
		
		notificationID0 = 0;
		notificationID1 = 0;
		
		// プッシュの更新
		GameInfo.Save();

	}

	
	// マップとエリアの操作
	
	public void MapChange( int p_nMapNo, MapTable p_MapData ){
		// The area resets to 0 only when the map number actually changes; the table is replaced
		// either way and is not saved, so after a reload currentMapData stays null until MapChange
		// runs.
		if( currentMapNo != p_nMapNo ){
			currentMapNo = p_nMapNo;
			currentAreaNo = 0;
		}
		currentMapData = p_MapData;	// 事前にマップデータをロードしておく処理は別途
	}
	
	// エリア入場/進入時
	public void AreaInit( int p_nAreaNo, NEvent.eType p_EventType = NEvent.eType.Null ){
		
		// Needs MapChange first, since it indexes currentMapData.areaList by the area number. It
		// empties the per-area loot lists, revival cards and item skill names, then records one
		// battle-set name per point in point order, so battleSetNameList[i] is what BattleStart
		// reads for point i.
		currentAreaNo = p_nAreaNo;
		
		currentPointNo = 0;
		currentPoints = new List<int>();
		currentGetItems = new List<int>();
		currentGetItemValues = new List<int>();
		currentGetExps = new List<int>();
		currentGetCoins = new List<int>();
		currentGetCats = new List<int>();
		
		revivalCard = 0;
		DurationItem_Init();
		
		currentEventPoints = new List<int>();
		
		battleSetNameList = new List<string>();
		
		MapTable.AreaData area = currentMapData.areaList[ currentAreaNo ];
		
		// ロードしていなければ読み込む ( true = 重い！）
		if( area.pointList == null ){
			// Point data is loaded only when the area's pointList is still null.
			area.PointLoad();
		}
		
		// ポイントごとの戦闘設定名を取得リストにメモ
		for( int i = 0; i < area.pointList.Count; i++ ){
			MapTable.PointData point = area.pointList[ i ];
			
			// 通常の戦闘設定を取得
			bool complete = GameInfo.instance.myInfo.AreaOpenInfo_Get( currentMapNo, currentAreaNo ) == MapTable.eAREASTAT.CLEARED;
			string battleSetName = point.BsetGet(def.instance.battleSetTable, point.isFirst, complete);
			// イベント時はイベント用の戦闘設定に差し替える
			if( p_EventType == NEvent.eType.soul ){
				string eventBattleSetName = point.EventBsetGet( def.instance.battleSetTable );
				if( eventBattleSetName != null ){
					battleSetName = eventBattleSetName;
				}
			}
			battleSetNameList.Add(battleSetName);
			
		}
		
		dontBackSavePauseAtAreaClear = false;	// 入場時に初期化
		
		// レベル差によるドロップ補正値
		dropLevelRevice = 1.0f;
		itemDropLevelRevice = 1.0f;

		if (!area.Event) {
			int nAreaLevel	 = area.Level;
			int nPlayerLevel = instance.myInfo.level;
			
			int nGap				= nPlayerLevel - nAreaLevel;
			// In the DROP_RATE_REVICE_VALUE row, entries 0 and 1 give the level-gap range and
			// entries 2 and 3 the rates at its two ends; the gap is player level minus area level.
			int nRateRevice_MinGap	= (int)def.instance.etcTable.table["DROP_RATE_REVICE_VALUE"].Int (0);
			int nRateRevice_MaxGap	= (int)def.instance.etcTable.table["DROP_RATE_REVICE_VALUE"].Int (1);
			float fRateRevice_Max	= (float)def.instance.etcTable.table["DROP_RATE_REVICE_VALUE"].Float (2);
			float fRateRevice_Min	= (float)def.instance.etcTable.table["DROP_RATE_REVICE_VALUE"].Float (3);
			
			// Below the range the rate is 1, inside it falls linearly from entry 2 to entry 3,
			// above it stays at entry 3. E.g. range 5..15 with rates 1.0..0.2: a player 10 levels
			// above the area gets 1.0 - 0.8 * (5 / 10) = 0.6.
			if(nGap < nRateRevice_MinGap)
			{
				dropLevelRevice = 1f;
			}else if (nGap <= nRateRevice_MaxGap) {
				dropLevelRevice = fRateRevice_Max - ((fRateRevice_Max - fRateRevice_Min) * ((float)(nGap-nRateRevice_MinGap) / (float)(nRateRevice_MaxGap - nRateRevice_MinGap)));
			} else {
				dropLevelRevice = fRateRevice_Min;
			}
			
			// アイテムドロップ率補正
			nRateRevice_MinGap	= (int)def.instance.etcTable.table["DROP_RATE_REVICE_ITEM_VALUE"].Int (0);
			nRateRevice_MaxGap	= (int)def.instance.etcTable.table["DROP_RATE_REVICE_ITEM_VALUE"].Int (1);
			fRateRevice_Max		= (float)def.instance.etcTable.table["DROP_RATE_REVICE_ITEM_VALUE"].Float (2);
			fRateRevice_Min		= (float)def.instance.etcTable.table["DROP_RATE_REVICE_ITEM_VALUE"].Float (3);

			if(nGap < nRateRevice_MinGap)
			{
				itemDropLevelRevice = 1f;
			}else if (nGap <= nRateRevice_MaxGap) {
				itemDropLevelRevice = fRateRevice_Max - ((fRateRevice_Max - fRateRevice_Min) * ((float)(nGap-nRateRevice_MinGap) / (float)(nRateRevice_MaxGap - nRateRevice_MinGap)));
			} else {
				itemDropLevelRevice = fRateRevice_Min;
			}
		}
		TADebug.Log (eTAG, "レベル差ドロップ率補正値 = " + dropLevelRevice);
	}
	// エリアに入場した直後
	private void AreaStart(){
		// Shared tail of both entry paths: marks the play as in battle, makes
		// def.c_MaxPlayerPartyNum SP counters plus one for the helper, all zero, clears the
		// tutorial skip flag and marks the state dirty.
		inBattle = true;
		
		currentGetSps = new List<int>();
		for( int lp = 0; lp < def.c_MaxPlayerPartyNum; lp++ ){
			currentGetSps.Add(0);
		}
		// ヘルパーＳＰ
		currentGetSps.Add(0);
		
		tutoSkipFlag = false;
		
		Save();
	}
	
	// 通常のエリア進入（メインストーリー、育成、タワー）　
	public void AreaStart_Main(){
		// Leftover event fields are cleared through the static instance, so AreaEnd's coin check
		// does not see the previous event's type.
		instance.currentEventType = NEvent.eType.Null;
		instance.currentEventDataNo = 0;
		instance.currentEventParam = null;
		
		AreaStart();
	}
	
	// イベント系による進入
	public void AreaStart_Event(
		NEvent.eType p_EventType
		, int p_nEventDataNo
		, string p_EventParam ){
		// Records which event and data number the area belongs to; AreaEnd later uses the data
		// number to find the EventInfo whose clear count it raises.
		instance.currentEventType = p_EventType;
		instance.currentEventDataNo = p_nEventDataNo;
		instance.currentEventParam = p_EventParam;
		
		AreaStart();
	}
	
	public void Party_Apply()
	{	
		// Takes max HP from PartyStatus_Get(true), fills the player to full, and pushes the same
		// value to the header as both maximum and current before saving and applying it there.
		stPartyStatus partyStat = myInfo.PartyStatus_Get(true);
		
		myInfo.hpMaxReal = (int)partyStat.hpMax;
		
		myInfo.hp = myInfo.hpMax;
		
		CommonUI.instance.header.HPMax_Set((int)partyStat.hpMax);
		CommonUI.instance.header.HP_Set((int)partyStat.hpMax, false);
		
		CommonUI.instance.header.HP_Save();
		
		CommonUI.instance.header.HP_Apply(false);
		
		// 使用アイテムスキル持続情報の初期化
		itemTurnRemain = new int[ myInfo.party.Count + 1 ][];
		for (int i = 0; i < itemTurnRemain.GetLength (0); ++i) {
			itemTurnRemain[i] = new int[3];
			for (int j = 0;j < 3; ++j) {
				itemTurnRemain[i][j] = -1;
			}
		}
	}
	
	// 戦闘開始
	public void BattleStart( int p_nPointNo ){
		// p_nPointNo indexes battleSetNameList, so it must be below the point count recorded by
		// AreaInit.
		currentPointNo = p_nPointNo;
		currentBattleSetName = battleSetNameList[ currentPointNo ];
		inBattleScene = true;
	}
	
	// 戦闘勝利  ※次ポイントは1始まり。ひとつ前のポイントの次情報を見る
	public int BattaleWin( int p_nLife,
		                   List<int> p_GetItems, List<int> p_GetItemValues, int p_nGetCoin,
		                   int p_nGetExp, List<int> p_nGetCats
		){
		// Appends this battle's loot (null lists are skipped) and returns the won point's Next
		// field, or -1 when the area's points are not loaded; e.g. winning point 2 whose Next is 3
		// returns 3, and a Next of 0 is what isBattleFinalPoint treats as the last point.
		currentPoints.Add( currentPointNo );
		if( p_GetItems != null ) currentGetItems.AddRange( p_GetItems );
		if( p_GetItemValues != null ) currentGetItemValues.AddRange( p_GetItemValues );
		
		currentGetCoins.Add( p_nGetCoin );
		currentGetExps.Add( p_nGetExp );
		if( p_nGetCats != null ) currentGetCats.AddRange( p_nGetCats );
		int nextPoint = -1;
		if( currentMapData.areaList[ currentAreaNo ].pointList != null ){
			nextPoint = currentMapData.areaList[ currentAreaNo ].pointList[ currentPointNo ].Next;
		}
		
		// Header level, exp and HP are stored before the state is marked dirty.
		CommonUI.instance.header.Level_Save();
		CommonUI.instance.header.Exp_Save();
		CommonUI.instance.header.HP_Save();
		
		// セーブしておく。
		// 通信中に電源OFFしたとき用
		Save();
		
		return nextPoint;
	}
	
	public bool isBattleFirstPoint()
	{
		// False when no area was entered since load (lists never built); true only before the
		// first win in the current area.
		if (currentPoints == null)
		{
			return false;
		}
		
		bool first = currentPoints.Count == 0;
		return first;
	}
	
	// 最終ポイントかどうか
	public bool isBattleFinalPoint()
	{
		// If the points are not loaded Next stays 0, so the point counts as final.
		bool final = false;
		int Next = 0;
		if( currentMapData.areaList[ currentAreaNo ].pointList != null ){
			Next = currentMapData.areaList[ currentAreaNo ].pointList[ currentPointNo ].Next;
		}

		final = (Next == 0);
		return final;
	}
	
	// 戦闘敗北
	public void BattaleLose(){
		// A loss ends the area as not cleared, so no unlock or event progress is recorded.
		AreaEnd( false );
	}
	
	// 戦闘シーンの終了
	public void BattaleEnd(){
		// Only inBattleScene changes; inBattle stays set until AreaEnd or BattleDelete.
		inBattleScene = false;
		Save();
	}
	
	// エリア出場のとき
	/// p_bCleared = クリアしたかどうか
	public void AreaEnd( bool p_bCleared ){
		// On clear, opens the next area and, for event areas, raises the EventInfo clear count.
		// For the coin event the arrival counter advances until cap_level is reached and then
		// wraps to 0, while nEventMaxArrival keeps the best; e.g. with cap_level 3 arrivals go
		// 0→1→2, and the clear at 2 wraps to 0 without setting isEventBattleEnd.
		inBattle = false;
		
		if( p_bCleared ){
			
			myInfo.AreaOpenInfo_OpenNext( currentMapNo, currentAreaNo );
			
			MapTable.AreaData thisArea = currentMapData.areaList[ currentAreaNo ];
			if( thisArea.Event ){
				EventInfo eventInfo = EventInfoGet( currentEventDataNo );
				eventInfo.nClearNum++;
				
				if( currentEventType == NEvent.eType.coin ){
					NEvent ev = HotdogUtils.instance.hasEvent(NEvent.eType.coin);
					int evLap = ev.cap_level;
					if( eventInfo.nEventNowArrival + 1 > eventInfo.nEventMaxArrival ){
						eventInfo.nEventMaxArrival = eventInfo.nEventNowArrival + 1;
					}
					if( eventInfo.nEventNowArrival + 1 < evLap ){
						eventInfo.nEventNowArrival++;
						
						isEventBattleEnd = true;
					}else{
						eventInfo.nEventNowArrival = 0;
					}
				}
				
			}
		}
		
		Save();
	}

	public bool isInBattle(){
		return inBattle;
	}

	// 再開できるポイントはない。やり直し。
	public void BattleDelete(){
		// Drops the area without unlock or event progress and clears only the event type; the data
		// number and parameter keep their values.
		inBattle = false;
		
		// イベント項目のデータ
		currentEventType = NEvent.eType.Null;
		
		Save();
	}

	/// 戦闘リザルトの適用
	public void BattleResult_Apply(stBattleResult p_Result)
	{
		// キャラの情報反映
		myInfo.level    = p_Result.levelUpPlayer.nextLevel;
		// Copies the player's next level, exp, cost and required exp from the result, then each
		// cat's level, exp and SP gain, adds coins and dropped cats, converts the item drops, and
		// marks the state dirty.
		myInfo.exp      = p_Result.levelUpPlayer.nextExp;
		
		myInfo.costReal = p_Result.levelUpPlayer.nextCost;
		myInfo.needExp  = p_Result.levelUpPlayer.nextMaxExp;
		
		// キャラの情報反映
		foreach(var v in p_Result.levelUpCats)
		{
			// Each level-up entry carries its own NCat reference, so the changes land on that
			// object.
			NCat cat = v.NCat;

			cat.level = v.nextLevel;
			cat.exp = v.nextExp;
			cat.SP_Add(v.sp);
		}

		// コインを反映
		myInfo.nCoinFree += p_Result.coin;

		// ドロップしたキャットの追加
		foreach(var cat in p_Result.catList) myInfo.Cat_Add( cat );
		
		// アイテムの追加
		int nIdx = 0;
		// itemIDList and itemValueList are walked in parallel through nIdx, so they must be the
		// same length; the count is used only for fragments.
		foreach(int nID in p_Result.itemIDList)
		{
			// アイテムの個数
			int nValue = p_Result.itemValueList[nIdx];
			
			// 欠片は特別扱い
			if( nID >= 10000 )
			{
				// IDs from 10000 up are fragments of the cat whose ID is the remainder, e.g. 10023
				// gives nValue pieces for cat 23.
				int kakeraCatID = nID % 10000;
				NCat kakera = GameInfo.instance.myInfo.CreateNCatKakera( kakeraCatID, nValue );
				myInfo.Cat_Add( kakera );
			}
			else if( nID == def.instance.itemTable.ItemIDGet("マネキ") ) 
			{
				// Named items raise their counters by one each, whatever nValue says.
				myInfo.nGachaN++; 
			}
			else if( nID == def.instance.itemTable.ItemIDGet("レアマネキ") ) 
			{
				myInfo.nGachaR++; 
			}
			else if( nID == def.instance.itemTable.ItemIDGet("激レアマネキ") ) 
			{
				myInfo.nGachaS++; 
			}
			else if( nID == def.instance.itemTable.ItemIDGet("投票券") ) 
			{
				myInfo.nVoteN++; 
			}
			else if( nID == def.instance.itemTable.ItemIDGet("ドッグアーガのカギ") ) 
			{
				myInfo.nDogagaN++; 
			}
			else if( nID == def.instance.itemTable.ItemIDGet("復活カード") ||
			 nID == def.instance.itemTable.ItemIDGet("レベルアップカード") ||
			 nID == def.instance.itemTable.ItemIDGet("イベントポイント") )
			 {
				// ここでは追加しない
			} 
			else
			{
				// Any other ID becomes one new item; the count is not used here.
				NItem item = myInfo.CreateNItem( nID , 1, true);
				myInfo.Item_Add( item );
			}
			
			++nIdx;
		}
		
		Save();
	}
	
	
	/// レベルアップボーナステーブル
	[Serializable]
	public struct LevelUpBonus
	{		public LevelUpBonus( int p_nID, int p_nNeedLevel, string p_Title, string p_Message )
		{
		nID = p_nID;
			nNeedLevel = p_nNeedLevel;
		title = p_Title;
		message = p_Message;
		}
		
		/// <summary>
		/// ID handed to Achievement_Arrival; nNeedLevel is the exact player level that triggers it.
		/// </summary>
		public int nID;
		public int nNeedLevel;
		public string title;
		public string message;
	}

	[Obsolete]
	public List< LevelUpBonus >	levelUpBonusTable;
	
	[NonSerialized]
	public List< LevelUpBonus >	c_LevelUpBonusTable;	// キャッシュ
	
	public void LevelUpBonusTable_Init()
	{
		// The last three entries have level 999 and match only a player level of exactly 999;
		// their IDs come from def constants.
		c_LevelUpBonusTable = new List< LevelUpBonus >(){
			new LevelUpBonus(	0		,2    , "レベル２達成"       , "レベルが２になった"          ),
			new LevelUpBonus(	1		,3    , "レベル３達成"       , "レベルが３になった"          ),
			new LevelUpBonus(	2		,4    , "レベル４達成"       , "レベルが４になった"          ),
			new LevelUpBonus(	3		,5    , "レベル５達成"       , "レベルが５になった"   ),
			new LevelUpBonus(	4		,6    , "レベル６達成"       , "レベルが６になった"          ),
			new LevelUpBonus(	5		,7    , "レベル７達成"       , "レベルが７になった"          ),
			new LevelUpBonus(	6		,8    , "レベル８達成"       , "レベルが８になった"          ),
			new LevelUpBonus(	7		,9    , "レベル９達成"       , "レベルが９になった"          ),
			new LevelUpBonus(	8		,10   , "レベル１０達成"     , "レベルが１０になった"         ),
			new LevelUpBonus(	9		,15   , "レベル１５達成"     , "レベルが１５になった"         ),
			new LevelUpBonus(	10		,20   , "レベル２０達成"     , "レベルが２０になった"         ),
			new LevelUpBonus(	11		,25   , "レベル２５達成"     , "レベルが２５になった"         ),
			new LevelUpBonus(	12		,30   , "レベル３０達成"     , "レベルが３０になった"         ),
			new LevelUpBonus(	13		,35   , "レベル３５達成"     , "レベルが３５になった"         ),
			new LevelUpBonus(	14		,40   , "レベル４０達成"     , "レベルが４０になった"         ),
			new LevelUpBonus(	15		,45   , "レベル４５達成"     , "レベルが４５になった"         ),
			new LevelUpBonus(	16		,50   , "レベル５０達成"     , "レベルが５０になった"         ),
			new LevelUpBonus(	17		,55   , "レベル５５達成"     , "レベルが５５になった"         ),
			new LevelUpBonus(	18		,60   , "レベル６０達成"     , "レベルが６０になった"         ),
			new LevelUpBonus(	19		,65   , "レベル６５達成"     , "レベルが６５になった"         ),
			new LevelUpBonus(	20		,70   , "レベル７０達成"     , "レベルが７０になった"         ),
			new LevelUpBonus(	21		,75   , "レベル７５達成"     , "レベルが７５になった"         ),
			new LevelUpBonus(	22		,80   , "レベル８０達成"     , "レベルが８０になった"         ),
			new LevelUpBonus(	23		,85   , "レベル８５達成"     , "レベルが８５になった"         ),
			new LevelUpBonus(	24		,90   , "レベル９０達成"     , "レベルが９０になった"         ),
			new LevelUpBonus(	25		,95   , "レベル９５達成"     , "レベルが９５になった"         ),
			new LevelUpBonus(	26		,100  , "レベル１００達成"   , "レベルが１００になった"         )	,
			new LevelUpBonus(   def.c_TutoCompAchievementNo        , 999,   "チュートリアル完了", "チュートリアルを完了した"        ) 	,
			new LevelUpBonus(   def.c_EventIANAchivementNo   , 999,   "いっちー、なるのレベル２５達成", "いっちー、なるのレベル２５達成"        ) 	,
			new LevelUpBonus(   def.c_EventHellAchivementNo        , 999,   "全魔キャット、魔装を最終進化", "全魔キャット、魔装を最終進化させた"        )
		};
	}
	
	/// レベルアップでボーナスがあるか確認し、あれば表示を待つ
	public IEnumerator LevelUpBonus_Check( int p_nPlayerLevel )
	{
		// Coroutine: shows the achievement for this exact level, if any, and yields every frame
		// until its close callback fires; with no bonus it ends at once.
		int a_nBonusID = LevelUpBonus_AchivementIDGet(p_nPlayerLevel);
		if(a_nBonusID != -1)
		{
			bool a_bWait = true;
			HotdogUtils.instance.Achievement_Arrival( a_nBonusID,
				(bool p_bClose) => {
					a_bWait = false;
				}, false);
			
			while(a_bWait) yield return 0;
		}
	}
	
	// レベルに応じたレベルアップボーナスのIDを返します。無ければ -1
	public int LevelUpBonus_AchivementIDGet( int p_nPlayerLevel )
	{
		// Exact match only, so level 12 returns -1 although 10 and 15 have bonuses; the first
		// match in table order wins, and the table is built on first use because it is not saved.
		if( p_nPlayerLevel <= 0 )
		{
			return -1;
		}
		
		if(c_LevelUpBonusTable == null){ LevelUpBonusTable_Init(); }
		foreach(var data in c_LevelUpBonusTable)
		{
			if(data.nNeedLevel == p_nPlayerLevel)
			{
				TADebug.Log(eTAG, string.Format("LevelUpBonus_Check\tID:{0}\tneedLevel:{1}　PlayerLevel:{2}",data.nID,data.nNeedLevel,p_nPlayerLevel));
				return data.nID;
			}
		}
		
		return -1;
	}


	/// プレイヤー情報を初期化
	public void NMyInfo_Reset( bool p_bIsDebug ){
		// false rebuilds the player, keeping uid, nickname and master uid count, and empties the
		// set items; true only rebuilds dbgPartyList as six zeros. Either way the state is marked
		// dirty.
		if( p_bIsDebug == false ){
			int nWork_UserID		= 0;
			uint nWork_MasterUID_Count = 0;
			string nWork_NickName	= string.Empty;
			if( playMyInfo != null ) {
				nWork_UserID = playMyInfo.user_uid;
				nWork_NickName = playMyInfo.nickname;
				nWork_MasterUID_Count = playMyInfo.master_uid_count;
			}
			playMyInfo = NMyInfo.Create();
			playMyInfo.user_uid = nWork_UserID;
			playMyInfo.nickname = nWork_NickName;
			playMyInfo.master_uid_count = nWork_MasterUID_Count;
			playMySetItems = new List<int>();
		}else{
			dbgPartyList = new List<int>();
			dbgPartyList.Add(0);
			dbgPartyList.Add(0);
			dbgPartyList.Add(0);
			dbgPartyList.Add(0);
			dbgPartyList.Add(0);
			dbgPartyList.Add(0);
		}

		Save();
	}
	
	public string scenarioED;
	
	public long gachaRateUpDate;
	public long gachaQuizMadeDate;			// クイズを作成した日付
	public int gachaRate;

	[OptionalField]
	public int gachaViewCount;		// ガチャ画面を開いた回数
	[OptionalField]
	public int gachaExecCount;		// ガチャを引いた回数
	
	/// ガチャレート取得
	public int Gacha_RateGet(){
		return gachaRate;
	}
	
	/// 本日クイズが可能か
	public bool Gacha_canQuiz(){
		// Day counts are compared, so the quiz is available on any day after the one Gacha_RateUp
		// stamped; today's questions are built at most once, on the first check that finds them
		// missing.
		long p_lastDate = gachaRateUpDate;
		long p_nowDate = GameUtils.DayCountFromEpocTime(GameUtils.Now());
		TADebug.Log(eTAG,"Gacha_canQuiz Last=" + p_lastDate + " / Now=" + p_nowDate);
		if( p_lastDate < p_nowDate ){
			// 最後にとった日付と違えばクイズ可能
			// 本日分のクイズが未作成なら作成する
			if(gachaQuizMadeDate != p_nowDate){
				GachaQuiz_Init();
				gachaQuizMadeDate = p_nowDate;
				Save();
			}
			return true;
		}
		
		return false;
	}
	
	/// ガチャレート設定
	public void Gacha_RateUp( int p_nRightNum )
	{
		// Stamping today's day count blocks Gacha_canQuiz until the next day.
		gachaRate = p_nRightNum;
		
		gachaRateUpDate = GameUtils.DayCountFromEpocTime(GameUtils.Now());
		
		Save();
	}
	
	/// ガチャレートリセット
	public void Gacha_RateReset(){
		gachaRate = 0;
	}

	/// ガチャレート最終取得日リセット
	public void Gacha_DateReset(){
		// Zeroing both dates makes the next Gacha_canQuiz rebuild the questions and return true.
		gachaRateUpDate = 0;
		gachaQuizMadeDate = 0;
		Gacha_RateReset();
	}

	// ガチャクイズの問題データを作成
	int gachaQuizNo;				// 問題のインデックス番号
	/// <summary>
	/// Built by GachaQuiz_Init with def.c_QuizNum entries; entry i was chosen for difficulty i, and
	/// 2 and up all draw very difficult questions.
	/// </summary>
	List<int> gachaQuizList;		// クイズが順番に格納されている

	public void GachaQuiz_Init(){
		// 今日の問題を作成
		gachaQuizNo = 0;
		// The list is replaced before choosing, so GachaQuiz_Choose's duplicate check sees only
		// today's earlier picks.
		gachaQuizList = new List<int>();
		for(int i = 0; i < def.c_QuizNum ;++i){
			gachaQuizList.Add(GachaQuiz_Choose(i));
		}
	}
	
	// 難易度に応じて問題Noを選ぶ
	private int GachaQuiz_Choose(int p_nDiffculty){
		// Collects row positions (not IDs) whose difficulty matches, skipping rows with ID 0 and
		// positions already picked today, then picks one uniformly. Difficulty 0 accepts 0 or
		// NORMAL_GENERAL, 1 accepts DIFFICULT, 2 and above VERY_DIFFICULT.
		QuizTable qTable = QuizTable.Create();
		List<int> quizIndex = new List<int>();
		int no = 0;
		foreach( QuizTable.Data table in qTable.tableList ){
			if(table.ID != 0 ) {
				if(p_nDiffculty == 0 && (table.DIFFICULTY == 0 || table.DIFFICULTY == obvitro.consts.eDIFFICALTY.NORMAL_GENERAL ) 
				  || p_nDiffculty == 1 && table.DIFFICULTY == obvitro.consts.eDIFFICALTY.DIFFICULT
				  || p_nDiffculty >= 2 && table.DIFFICULTY == obvitro.consts.eDIFFICALTY.VERY_DIFFICULT
				){
					if(gachaQuizList.IndexOf(no) == -1){
						quizIndex.Add(no);
					}
				}
			}
			// no counts every row, skipped ones included, so it stays the row's position in
			// tableList.
			++no;
		}
		
		// ランダム選択
		int minIndex = 0;
		int maxIndex = quizIndex.Count;	// Rangeは上限を含まない範囲を取得してくるので問題ない
		int rn = UnityEngine.Random.Range(minIndex, maxIndex);
		int r = quizIndex[rn];
		
		return r;
	}
	
	// プレイヤーが今回遊んでいるクイズの問題No
	// 範囲外なら0を返す
	public int GachaQuiz_QNo(){
		// Returns the row position of the current question; once all are answered the index is
		// past the end and 0 comes back.
		if(gachaQuizNo < 0 || gachaQuizNo >= gachaQuizList.Count){
			return 0;
		}
		int no = gachaQuizList[gachaQuizNo];
		return no;
	}
	
	// 次の問題へ
	// bool : 今日の問題は全部終わっている
	public bool GachaQuiz_Next(){
		// Returns true once the index reaches the list length; e.g. with 3 questions the third
		// call returns true.
		++gachaQuizNo;
		Save();
		return gachaQuizNo >= gachaQuizList.Count;
	}
	
	// 現在終了している問題数
	public int GachaQuiz_CorrentNum(){
		// The index equals the number of questions already finished.
		return gachaQuizNo;
	}
	

	
	
	/// <summary>
	/// Monthly bingo: bingoLastMonth is the YearMonth value of the last reset, bingoLastDay the day
	/// count of the last update (-1 for none), bingoFlag a bit mask of checked cells, and bingoNo a
	/// shuffled 0..24 cell-to-item map.
	/// </summary>
	int bingoLastMonth;
	int bingoLastDay;
	int bingoFlag;
	int[] bingoNo;
	
	
	// ビンゴの情報取得：日付で新規かの判定も行います
	public int Bingo_Get( long p_Now, out bool p_bDayChanged ){
		
		// 月リセットを検査
		int lastMonth = bingoLastMonth;
		// Months only compare upward, so the first call in a later month, or after a cold reset's
		// -1, clears and reshuffles the card and saves. The out flag is true when p_Now falls on a
		// later day than the last update, e.g. last day 19000 and now 19001.
		int nowMonth = GameUtils.YearMonthFromEpocTime( p_Now );
		if( lastMonth < nowMonth )
		{
			// 月が変わっているのでリセット
			bingoLastMonth = nowMonth;
			Bingo_ResetPerMonth();
			Save();
		}
		
		int nowDay = GameUtils.DayCountFromEpocTime( p_Now );
		if( bingoLastDay >= nowDay )
		{
			// ビンゴデータを再抽出する必要がない
			p_bDayChanged = false;
			
		}else
		{
			// 新しい日なのでビンゴを抽出する必要がある
			p_bDayChanged = true;
		}

		return bingoFlag;
	}
	
	// 日付算出済みのビンゴデータを更新
	public void Bingo_Update( int p_nNo, long p_UnixTime ){
		
        if( p_nNo >= 0 )
		{
		   	// Cell numbers are masked to 0..31 before shifting, so cell 3 sets the value 8 in the
		   	// mask; a negative number only updates the day.
		   	bingoFlag |= 1 << (p_nNo & 0x1f);
		}
		
		int day = GameUtils.DayCountFromEpocTime( p_UnixTime );
		bingoLastDay = day;
		Save();
	}
	
	public int Bingo_ItemIndexGet( int p_nNo ){
		// p_nNo must be 0..24, the range Bingo_ResetPerMonth fills.
		return bingoNo[ p_nNo ];
	}

	/// 毎月のビンゴ初期化
	public void Bingo_ResetPerMonth(){
		bingoFlag = 0;
		
		// ビンゴ番号再生成
		List<int> aa = new List<int>();
		for (int i = 0; i < 25; ++i) { aa.Add(i); }
		GameUtils.RandomSort(aa);
		bingoNo = aa.ToArray ();

		// -1 makes the next Bingo_Get report a day change.
		bingoLastDay = -1; 
	}
	
	/// 最初のビンゴ初期化
	public void Bingo_ResetCold()
	{
		// -1 is below any month value, so the first Bingo_Get resets the card again and records
		// the month.
		bingoLastMonth = -1;
		Bingo_ResetPerMonth();
	}
	
	/// 同日のビンゴインフォをリセット
	public void Bingo_ResetDay()
	{
		// The next Bingo_Get then reports a new day even within the same day.
		bingoLastDay = -1;
	}

	
	/// ログインボーナス情報
	private int			lastWelcomeDayCount;
	
	public void WelcomeDayCount_ResetCold()
	{	
		// -1 means no day recorded yet; WelcomeDayCount_Update stores the day count and marks the
		// state dirty.
		lastWelcomeDayCount = -1;
	}
	
	public int WelcomeDayCount_Get()
	{
		return lastWelcomeDayCount;
	}
	
	public void WelcomeDayCount_Update( int p_nDayCount )
	{
		lastWelcomeDayCount = p_nDayCount;
		Save();
	}


	// ----------------------------------------------------------
	// フィーバー

	private int feverCount;
	private int feverAnnounceCount;
	private int feverCountMax;
	private int feverExecCount;

	/// <summary>
	/// Resets all four fever counters and takes the maximum from def.c_nFeverCountMax.
	/// </summary>
	public void FeverCount_Init(){ 
		feverCount = 0;
		FeverCountMax_Set( def.c_nFeverCountMax );
		feverExecCount = 0;
		feverAnnounceCount = 0;
	}
	
	public int FeverCount_Get(){ return feverCount; }

	public int FeverAnnounceCount_Get(){ return feverAnnounceCount; }
	public void FeverAnnounceCount_Set( int p_nFP ){ feverAnnounceCount = p_nFP; }

	/// <summary>
	/// No clamp here, so the count can pass feverCountMax.
	/// </summary>
	public void FeverCount_Add( int p_nAddFP ){ feverCount += p_nAddFP; }
	public void FeverCount_Max(){ feverCount = feverCountMax; }

	/// <summary>
	/// A zero maximum is taken as never initialised, and all four counters are reset, not only the
	/// maximum.
	/// </summary>
	public int FeverCountMax_Get(){
		if( feverCountMax == 0 ) {
			FeverCount_Init();
		}
		return feverCountMax;
	}
	public void FeverCountMax_Set( int p_nFeverCountMax ){ feverCountMax = p_nFeverCountMax; }

	// フィーバー実行
	public void FeverExec_Increment()
	{
		// A fever run counts one execution and clears both the gauge and the announce count.
		++feverExecCount;
		feverCount = 0;
		feverAnnounceCount = 0;
	}


	/// SPの減少管理

	[Obsolete]
	private int		lastSpReduceDayCount;

	private long		lastSpReduceUnixTime;

	[Obsolete]
	public int SPReduce_LastDayCountGet(){
		return lastSpReduceDayCount;
	}
	
	[Obsolete]
	public void SPReduce_LastDayCountSet( int p_nDayCount ){
		
		lastSpReduceDayCount = p_nDayCount;
		Save();
	}

	/// 最終SP減少時間の取得（未設定なら現在時刻）
	public long SPReduce_LastTimeGet(){
		// Zero means unset: the first read stamps the current time without Save, so it reaches
		// storage only when something else marks the state dirty.
		if( lastSpReduceUnixTime > 0 ){
			return lastSpReduceUnixTime;
		}
		
		lastSpReduceUnixTime = GameUtils.UnixTime ();
		return lastSpReduceUnixTime;
	}

	/// 最終SP減少時間の設定
	public void SPReduce_LastTimeSet( long p_nUnixTime ){
		lastSpReduceUnixTime = p_nUnixTime;
		Save();
	}

	/// 総配備コストを算出。 p_PartyList指定が nullの場合には通常のパーティをもとに算出。
	public int AllCost_Culc(
		List< long >		p_PartyList = null
		)
	{
		// Null uses the player's party. UID 0 marks an empty slot and is skipped; any other UID
		// must exist in myInfo.cats or the lookup throws KeyNotFoundException. The tmpCost sum is
		// floored.
		if( p_PartyList == null )
		{
			p_PartyList = GameInfo.instance.myInfo.party;
		}
		
		BattleCharWork player = BattleCharWork.Create_Player();
		float			sum = 0.0f;
		foreach(var userCatUid in p_PartyList)
		{
			if(userCatUid != 0)
			{
				NCat cat = myInfo.cats[userCatUid];
				sum += cat.tmpCost;
			}
		}
		
		return Mathf.FloorToInt( sum );
	}
	
	/// 総HP算出。p_PartyListだけ指定が　nullの場合には、通常のパターンをもとに生成。 ヘルパーを含むならp_bWithHelper
	public int AllHP_Culc(
		List< long >		p_PartyList = null
		,bool				p_bWithHelper = false
		)
	{
		if( p_PartyList == null )
		{
			p_PartyList = GameInfo.instance.myInfo.party;
		}

		BattleCharWork player = BattleCharWork.Create_Player();
		float sum = 0.0f;
		foreach(var userCatUid in p_PartyList)
		{
			if(userCatUid != 0)
			{
				NCat cat = myInfo.cats[userCatUid];
				sum += cat.tmpHpRev;
			}
		}
		
		if( p_bWithHelper &&
			GameInfo.instance.helper != null
		){
			NCat helpercat = GameInfo.instance.helper;
			sum += helpercat.tmpHpRev;
		}
		
		// Party tmpHpRev values are percentages added on the player's base max HP; e.g. base 500
		// with a total of 30 gives 500 * 1.3 = 650. The helper counts only when asked for and set.
		sum = player.hpMax * ( sum * 0.01f + 1f );
		
		sum = Mathf.FloorToInt( sum );
		return (int)sum;
	}

	/// 総攻撃力算出。p_PartyListだけ指定が　nullの場合には、通常のパターンをもとに生成。 ヘルパーを含むならp_bWithHelper
	public int AllAttack_Culc(
		List< long >		p_PartyList = null
		,bool				p_bWithHelper = false
		)
	{
		if( p_PartyList == null )
		{
			p_PartyList = GameInfo.instance.myInfo.party;
		}
		
		BattleCharWork player = BattleCharWork.Create_Player();
		int sum = 0;
		foreach(var userCatUid in p_PartyList)
		{
			if(userCatUid != 0)
			{
				NCat cat = myInfo.cats[userCatUid];
				// Each tmpAttack is truncated to int before summing, unlike the HP total, which
				// sums floats.
				sum += (int)cat.tmpAttack;
			}
		}
		
		if( p_bWithHelper &&
			GameInfo.instance.helper != null
		){
			NCat helpercat = GameInfo.instance.helper;
			sum += (int)helpercat.tmpAttack;
		}
		
		// Percentage bonus on the base attack: base 200 with a total of 25 gives floor(200 + 200 *
		// 0.25) = 250.
		sum = Mathf.FloorToInt( player.attack + player.attack * (sum * 0.01f) );
		return (int)sum;
	}

	/// 総防御力算出。p_PartyListだけ指定が　nullの場合には、通常のパターンをもとに生成。 ヘルパーを含むならp_bWithHelper
	public int AllGuard_Culc(
		List< long >		p_PartyList = null
		,bool				p_bWithHelper = false
		)
	{
		if( p_PartyList == null )
		{
			p_PartyList = GameInfo.instance.myInfo.party;
		}
		
		BattleCharWork player = BattleCharWork.Create_Player();
		int sum = 0;
		foreach(var userCatUid in p_PartyList)
		{
			if(userCatUid != 0)
			{
				NCat cat = myInfo.cats[userCatUid];
				sum += (int)cat.tmpGuard;
			}
		}
		
		if( p_bWithHelper &&
			GameInfo.instance.helper != null
		){
			NCat helpercat = GameInfo.instance.helper;
			sum += (int)helpercat.tmpGuard;
		}
		
		// Same rule as attack: base 80 with a total of 15 gives floor(80 + 12) = 92.
		sum = Mathf.FloorToInt( player.guard + player.guard * (sum * 0.01f) );
		return (int)sum;
	}

	
	/// ==============================================
	/// 与ダメ率計算
	/// ==============================================
	/// 攻撃率の計算
	public float AttackRate_Culc(
		BattleCharWork.eCulcType p_Culctype,		/// 計算タイプ
		float	p_fBase,							/// 基礎攻撃率
		float	p_fActive,							/// アクティブ攻撃率
		float	p_fReel,							/// リール攻撃率
		float	p_fAffinity,						/// 相性攻撃率
		float	p_fCombo = 1f						/// コンボの倍率
		)
	{
		// レート算出
		float fResultAttack = 0.0f;
		// The four rates are summed and floored, then clamped: cats not below -100, monsters not
		// below 1, other types unclamped. E.g. 10.5 + 3 - 20 + 0 = -6.5 floors to -7, which a
		// monster raises to 1.
		fResultAttack = p_fBase + p_fActive + p_fReel + p_fAffinity;
		fResultAttack = Mathf.Floor( fResultAttack );
		if(p_Culctype == BattleCharWork.eCulcType.Cat)
		{
			if( fResultAttack < -100 )
			{
				fResultAttack = -100;
			}
		} else if(p_Culctype == BattleCharWork.eCulcType.Monster) {
			// モンスターは最低1
			if( fResultAttack < 1 )
			{
				fResultAttack = 1;
			}
		}
		
		return fResultAttack;
	}
	
	/// 防御率の計算
	public float GuardRate_Culc(
	BattleCharWork.eCulcType p_Culctype,		/// 計算タイプ
	float p_fBase,		/// 基礎防御率
	float p_fActive,					/// アクティブ防御率
	float p_fReel,						/// リール防御率
	float p_fCombo							/// コンボの倍率(現状未使用)
	)
	{
		// レート算出
		float fResultGuard = 0.0f;
		// Same sum, floor and clamp as AttackRate_Culc, without an affinity term.
		fResultGuard = p_fBase + p_fActive + p_fReel;
		fResultGuard = Mathf.Floor( fResultGuard );
		if(p_Culctype == BattleCharWork.eCulcType.Cat)
		{
			// 下限は -100
			if( fResultGuard < -100 )
			{
				fResultGuard = -100;
			}
		} else if(p_Culctype == BattleCharWork.eCulcType.Monster) {
			// モンスターは最低1
			if( fResultGuard < 1 )
			{
				fResultGuard = 1;
			}
		}
		return fResultGuard;
	}

	/// キャットの攻撃力計算
	public int CatAttack_Culc( 
		                  float p_fPlayerAttack 	/// 使用キャットの攻撃力
		                  , float p_fCatAttackRate 	/// キャットが所持している攻撃力の補正値
		                  , float p_fAttackUpRate = 1 	/// 攻撃力アップ値
		                  , float p_fComboRate = 1 		/// コンボの倍率
		) { 
		
		// キャット側の補正計算 (((100 + キャット補正値)/100 * キャット単体攻撃値) * 100)/100
		float fCatRate = ( 100 + (int)p_fCatAttackRate) / 100f;
		// The rate is truncated to int, offset from 100 and floored at 0, so -100 or less gives
		// the minimum result of 1. E.g. attack 120, rate 25, no buffs: 1.25 * 100 = 125, 120 * 125
		// = 15000, / 100 = 150.
		if (0 > fCatRate) {
			fCatRate = 0;
		}
		float fCatAttack = p_fPlayerAttack * ( fCatRate * 100)  ;
		fCatAttack = fCatAttack * p_fAttackUpRate * p_fComboRate;
		// The cast and integer division truncate, so 199.9 gives 199 and then 1.
		int nResult = (int)(fCatAttack) / 100;
		if( 1 > nResult ) {
			nResult = 1;
		}
		
		return nResult; 
	} 

	/// キャットの防御力計算
	public int CatGuard_Culc(
		                  float	p_fPlayerGuard	/// 使用キャットの防御力
		                  , float	p_fCatGuardRate	/// キャットが所持している防御力の補正値
		                  , float	p_fComboRate = 1	/// コンボの倍率
		) {
		
		// キャット側の補正計算 (((100 + キャット補正値)/100 * キャット単体防御値) * 100)/100
		float fCatRate = ( 100 + (int)p_fCatGuardRate) / 100f;
		if (0 > fCatRate) {
			fCatRate = 0;
		}
		// Same rule without the attack-up factor: guard 50 with rate -20 gives 0.8 * 100 = 80, 50
		// * 80 = 4000, / 100 = 40.
		float fCatGuard = p_fPlayerGuard * ( fCatRate * 100) * p_fComboRate;
		int nResult = (int)(fCatGuard) / 100;
		if (1 > nResult) {
			nResult = 1;
		}
	
		return nResult;
	}



	/// ==============================================
	/// シナリオモード
	/// ==============================================


	// 一定話までのシナリオモードを開くシステム
	// ※引数 p_nForcePlayerLevel ： PlayerLvが進行にひもづかないのであえて指定できるようにしています
	// ※引数 p_bForceOpen		：	 章クリア済になる
	// ※確認ダイアログやチュートリアルは呼ばれないから、呼ぶ側で定義してね
	public void ScenarioTo(int p_nScene, int p_nForcePlayerLevel, bool p_bForceOpen,System.Action<bool> p_Callback) {
		// One status per area of the main story map, in areaList order, handed to dbgScenarioTo.
		List<MapTable.eAREASTAT> stars = new List<MapTable.eAREASTAT>();
		
		// デフォルト値はプレイヤーレベルに合わせる
		int nowPlayerLv = instance.myInfo.level;
		int originalPlayerLv = nowPlayerLv; // 巻き戻しの発生有無を確認するために使います
		
		// メインストーリーのマップID
		int mainstoryMapID = 1;
		// The loaded table is reused only when the current map is map 1; otherwise the main story
		// table is created here.
		MapTable mt = instance.currentMapData;
		if( mt == null || instance.currentMapNo != mainstoryMapID ) {
			mt = MapTable.Create( mainstoryMapID );
		}
		
		int MaxMainLevel = 1;
		// The last area whose Senario is 6 sets MaxMainLevel; if there is none, area 1 is checked.
		foreach( MapTable.AreaData ad in mt.areaList ) {
			if( ad.Senario == 6 ) {
				MaxMainLevel = ad.ID;
			}
		}

		// Unless forced, unlocking happens only while that area is still LOCKED; otherwise the
		// callback gets true and nothing changes.
		MapTable.eAREASTAT targetAreaStat = instance.myInfo.AreaOpenInfo_Get(mainstoryMapID, MaxMainLevel);
		
		// シナリオのアンロック
		if( targetAreaStat == MapTable.eAREASTAT.LOCKED || p_bForceOpen ) {
			
			// 条件を満たすステージかを確認しながらクリア済みの章か見ていく
			foreach (MapTable.AreaData v in mt.areaList)
			{
				// プレイヤーがここまで到達しているかのステータス
				MapTable.eAREASTAT result = MapTable.eAREASTAT.LOCKED;

				// Non-event areas other than ID 0 up to the target scenario become CLEARED, those
				// of the target scenario NEW_OPEN, and the level is taken from the target
				// scenario's last such area; all others stay LOCKED.
				if( v.Senario <= p_nScene && v.ID != 0 && v.Event == false ) {
					if( v.Senario == p_nScene ) {
						result = MapTable.eAREASTAT.NEW_OPEN;
						nowPlayerLv = v.Level;
					} else {
						result = MapTable.eAREASTAT.CLEARED;
					}
				}
				stars.Add( result );
			}
			
		} else {
			p_Callback(true);

			return;

		}
		
		// player の レベルを調整する
		if( p_nForcePlayerLevel > 0 ) {
			// A positive forced level overrides the computed one; without p_bForceOpen the level
			// is not lowered below the player's current level.
			nowPlayerLv = p_nForcePlayerLevel;
		}
		if( p_bForceOpen == false && originalPlayerLv > nowPlayerLv ) {
			nowPlayerLv = originalPlayerLv;
		}
		
		if(nowPlayerLv != originalPlayerLv)
		{
			// Resets level, cost, exp, required exp and HP from the growth data.
			dbgPlayerLevel_Update(nowPlayerLv);
		}
		
		// ゲームに反映する
		instance.myInfo.dbgScenarioTo( p_nScene, stars );
		
		CommonUI.instance.header.DrawUpdate();

		if(nowPlayerLv != originalPlayerLv)
		{
			// Both the level just above the old one and the new level must have bonuses; e.g. from
			// 7 to 10 the IDs for levels 8 and 10 (6 and 8) are passed, while from 10 to 12 level
			// 11 has none and the callback gets true directly.
			int beforeLvUpNo = LevelUpBonus_AchivementIDGet(originalPlayerLv + 1);
			int nowLvUpNo = LevelUpBonus_AchivementIDGet(nowPlayerLv);

			if(beforeLvUpNo != -1 && nowLvUpNo	!= -1)
			{
				HotdogUtils.instance.Achievement_Arrival(beforeLvUpNo, nowLvUpNo,
					(bool stat) => {
						p_Callback(stat);
					});
			}else{
				p_Callback(true);
			}
		}
		else
		{
			p_Callback(true);
		}
	}
	
	
	/// <summary>
	/// Sets the player to the start of the given level from Player growth data index 0: exp 0, that
	/// level's cost and required exp, and full HP at its base value. It does not call Save.
	/// </summary>
	public void dbgPlayerLevel_Update( int a_nPlayerLevel )
	{
		/// 成長データからレベルに応じた値を取得
		GrowData.Data growdata = def.instance.growDataManager.Get( GrowDataManager.eType.Player, 0 );
		
		int a_iCost = growdata.CostGet( a_nPlayerLevel, 0 );
		int a_nBossExp		= growdata.ExpGet( a_nPlayerLevel, 0 );
		
		int exp = 0;
		int a_nStartHp		= growdata.HpGet( a_nPlayerLevel, 0 );
		
		instance.myInfo.level = a_nPlayerLevel;
		instance.myInfo.costReal = a_iCost;
		instance.myInfo.exp = exp;
		instance.myInfo.needExp = a_nBossExp;
		instance.myInfo.hpMaxReal = a_nStartHp;
		instance.myInfo.hp = a_nStartHp;
	}
	



	/// ==============================================
	/// 無料ガチャを開放するための情報
	/// ==============================================




	[OptionalField]
	public long gachaFreeNextDate;		// 次の開放日
	
	/// 無料ガチャが開放されているか
	public bool CheckFreeGacha()
	{
		// Open once the current time is past the stored time; the default 0 makes the first check
		// true.
		long iNow = GameUtils.UnixTime(false);
		
		if( gachaFreeNextDate < iNow ) {
			return true;
		}
		
		return false;
	}
	
	/// 次無料ガチャ開放時間の設定
	public void SetNextFreeGacha()
	{
		// Opening times are 12:00 and 21:00 counted from UnixTimeDayStart: before noon the target
		// is today 12:00, from noon today 21:00, from 21:00 day start + 129600, i.e. the next day
		// 12:00. This does not call Save.
		long iNow = GameUtils.UnixTime(false);
		
		// 当日の０時の時間
		long iDayStartUnix = GameUtils.UnixTimeDayStart(iNow);
		
		long iTargetUnixTime = 0;
		
		// 21時以降なら翌日の12時から36時間後、12時以降なら当日21時、それ以外は当日12時
		long iFreeMissionMrnIterval = 12 * 60 * 60; // 43200; 
		long iFreeMissionEveIterval = 21 * 60 * 60; // 75600;
		
		if(iNow >= iDayStartUnix + iFreeMissionEveIterval)
		{
            iTargetUnixTime = iDayStartUnix + iFreeMissionMrnIterval * 3;
		}
		else if( iNow >= iDayStartUnix + iFreeMissionMrnIterval )
		{
			iTargetUnixTime = iDayStartUnix + iFreeMissionEveIterval;
		}
		else
		{
            iTargetUnixTime = iDayStartUnix + iFreeMissionMrnIterval;
		}
		gachaFreeNextDate = iTargetUnixTime;
	}

	// 次の無料ガチャ開放時刻を "時:00" で返す
	public string GetNextFreeGacha(){
		// Whole hours since that day's start, so a 21:00 target reads "21:00" and minutes are
		// never shown.
		long iFDUnix = GameUtils.UnixTimeDayStart(gachaFreeNextDate);
		long iDelta = gachaFreeNextDate - iFDUnix;
		return (iDelta / 3600) + ":00";
	}
	






	// 発表済みの選挙結果をチェックした日付
	[OptionalField]
	public long		ElectionResultCheckDate;	// 初期値で発表イベントが発火しないよう、現在時刻をセットしておいてください
	// 発表済みのニュースをチェックした日付
	[OptionalField]
	public long		NewsLatestDate;	// 初期値でニュースが発火しないよう、現在時刻をセットしておいてください
	// ウエルカムボーナス受け取り状況
	[OptionalField]
	public int	WelcomeBonus;		// 0が未受取り
	// 最終ログイン日時
	[OptionalField]
	public long LastLoginDate;
	
	/// <summary>
	/// Six zeros after NMyInfo_Reset(true); dbgPartyLevel and dbgPartyRank are not set anywhere
	/// here.
	/// </summary>
	public List< int >	dbgPartyList;
	public int			dbgPartyLevel;
	public int			dbgPartyRank;
	
	


	//////////////////////////////////////////
	//
	// イベント一覧情報。
	[Serializable]
	public class EventInfo {
		/// <summary>
		/// Counters for one event, kept in eventMyInfo under its data number and saved with the
		/// owning object; a fresh entry starts at zero and has no bingo card until Bingo_Get or
		/// InitEventInfo builds one.
		/// </summary>
		public int  nEventNowArrival;				// 現在の到着数
		public int  nEventMaxArrival;				// 最大到着数
		public int  nLoopNum;						// 周回回数
		public int  nClearNum;						// クリア回数
		
		/// <summary>
		/// Bit mask of checked cells, shuffled 0..24 cell-to-item map, and the Unix time after
		/// which the card may be played again.
		/// </summary>
		private int nBingoFlag;
		private int[]	nBingoNo;
		private long	nBingoNextDate;
		
		// 体力・ポイント制イベント用
		public int nStamina;				// 体力
		public int nPoint;					// 獲得ポイント
		public long	lastStaminaReduceUnixTime;	// 最終体力逓減時間
		
		public EventInfo()
		{
		}
		
		/// 内部変数をイベントの初回表示用にリセットする
		public void InitEventInfo(){
			// nClearNum is left untouched, so clear counts survive this reset.
			nEventNowArrival = 0;
			nEventMaxArrival = 0;
			nLoopNum = 0;

			// 体力・ポイント制イベント用
			nStamina = 0;
			nPoint = 0;
			lastStaminaReduceUnixTime = 0;
			
			Bingo_Reset();
		}

		/// ビンゴカードのリセット
		public void Bingo_Reset()
		{
			nBingoFlag = 0;
			
			// ビンゴ番号再生成
			List<int> aa = new List<int>();
			for (int i = 0; i < 25; ++i) { aa.Add(i); }
			
			GameUtils.RandomSort(aa);
			nBingoNo = aa.ToArray ();
			
			// 0 makes the next check due at once.
			nBingoNextDate = 0;
		}
		
		/// ビンゴカードの情報を取得
		/// p_bDayChanged = 次回実行時間を過ぎていればtrue
		public int Bingo_Get( out bool p_bDayChanged )
		{
			// Builds the card lazily for entries created without one.
			if( nBingoNo == null || nBingoNo.Length == 0 ) {
				Bingo_Reset();
			}
			
			long nowDate = GameUtils.UnixTime(false);
			// Unlike the monthly card, this compares wall-clock time with nBingoNextDate rather
			// than day counts.
			if(nBingoNextDate < nowDate)
			{
				p_bDayChanged = true;
			}else
			{
				p_bDayChanged = false;
			}
				
			return nBingoFlag;
		}
		
		/// ビンゴのチェックを行い、次回実行時間を更新
		public void Bingo_Update(
			int p_nNo						/// チェックするビンゴの番号
			)
		{
			if( p_nNo >= 0 )
			{
				// Same masking as the monthly card: cell numbers wrap to 0..31 and negatives only
				// reschedule.
				nBingoFlag |= 1 << (p_nNo & 31);
			}
			
			// 次の更新時間を設定
			SetNextBingo();
			GameInfo.Save();
		}
		
		/// ビンゴ番号に対応するアイテムのインデックスを取得
		public int Bingo_ItemIndexGet( int p_nNo )
		{
			// p_nNo must be 0..24, the range Bingo_Reset fills.
			return nBingoNo[p_nNo];
		}
		
		/// 次回ビンゴの実行確認
		public bool CheckBingoDate()
		{
			long iNow = GameUtils.UnixTime(false);

			if( nBingoNextDate < iNow ) {
				return true;
			}
			
			return false;
		}

		// 次回ビンゴの設定
		private void SetNextBingo()
		{
			// Before noon the next play is today 12:00, otherwise the next day 0:00; e.g. at 09:00
			// it opens at 12:00, at 15:00 at midnight.
			long iNow = GameUtils.UnixTime(false);
			
			// 当日の０時の時間
			long iDayStartUnix = GameUtils.UnixTimeDayStart(iNow);
			
			long iTargetUnixTime = 0;
			
			// 12時前なら当日の12時、それ以外は翌日の0時
			long iFreeMissionMrnIterval = 12 * 60 * 60; // 43200; 
			long iNextDayIterval = 24 * 60 * 60; // 86400;

			if(iNow < iDayStartUnix + iFreeMissionMrnIterval)
			{
				iTargetUnixTime = iDayStartUnix + iFreeMissionMrnIterval;
			}
			else
			{
                iTargetUnixTime = iDayStartUnix + iNextDayIterval;
			}
			nBingoNextDate = iTargetUnixTime;
		}

		// 次回ビンゴの時刻を "時:00" で返す
		public string GetNextBingo(){
			// A midnight target sits at its own day start, so it reads "0:00"; a noon target reads
			// "12:00".
			long iFDUnix = GameUtils.UnixTimeDayStart(nBingoNextDate);
			long iDelta = nBingoNextDate - iFDUnix;
			return (iDelta / 3600) + ":00";
		}
		
		/// 日付リセット
		public void BingoResetDay() 
		{
			nBingoNextDate = 0;
		}

		/// 体力加算
		public void StaminaAdd(int p_nAdd, bool p_bOver, int p_MaxStamina = 0) {

			// With p_bOver the full amount is added past any cap; otherwise it is cut to the room
			// left and skipped when there is none, e.g. 8 of max 10 plus 5 adds 2, and 12 of max
			// 10 adds nothing.
			if (true == p_bOver)
			{
				// 上限無視
				nStamina += p_nAdd;
			}
			else
			{
				// 上限を考慮して加算
				if (nStamina + p_nAdd > p_MaxStamina)
				{
					// 上限を超えるので上限-現在の値で加算
					p_nAdd = p_MaxStamina - nStamina;
				}

				if (0 < p_nAdd)
				{
					nStamina += p_nAdd;
				}
			}
		}
		
		/// 体力消費
		public int StaminaUse(int p_nUse, int p_MaxStamina) {

			// Clamps at 0 and restarts the recovery timer only when stamina drops from at or above
			// max to below it; e.g. 10→7 of max 10 stamps now, while 7→4 keeps the older stamp.
			int prevStamina = nStamina;

			nStamina -= p_nUse;
			if(0 > nStamina)
			{
				nStamina = 0;
			}

			// 体力回復タイマー制御
			if (prevStamina >= p_MaxStamina && nStamina < p_MaxStamina)
			{
				// 上限超えていたのが上限以下になった場合の最初の瞬間
				lastStaminaReduceUnixTime = GameUtils.UnixTime();
			}

			return nStamina;
		}

		/// 体力回復
		public void Stamina_Update(long p_NowUnixTime, int p_MaxStamina) {

			// 現在時刻と最終体力回復時刻を比較して、規定時間毎に体力回復します
			long seconds = p_NowUnixTime - lastStaminaReduceUnixTime;
			// Recovers one point per full def.c_EventStaminaHealMin minutes since the stamp and
			// moves the stamp back by the leftover seconds so partial progress carries over; e.g.
			// 5-minute steps and 760 s elapsed add 2 points and set the stamp to now - 160. The
			// stamp advances even when the cap lets nothing be added.
			if (seconds <= 0)
			{
				return;
			}

			int StaminaHealMin = def.c_EventStaminaHealMin;
			int StaminaHealUnixTime = (int)(StaminaHealMin * defSystem.c_MinToSec);
			int healStaminaValue = (int)(seconds / StaminaHealUnixTime);
			if (healStaminaValue > 0) {
				// 体力回復発生
				StaminaAdd(healStaminaValue, false, p_MaxStamina);
				lastStaminaReduceUnixTime = p_NowUnixTime;
				int subSec = (int)(seconds % StaminaHealUnixTime);
				lastStaminaReduceUnixTime -= subSec;
			}
		}

		/// 獲得ポイント加算
		public int PointAdd(int p_nAdd) {
			// No cap on points.
			nPoint += p_nAdd;
			return nPoint;
		}

		/// ポイント消費
		public int PointUse(int p_nUse) {
			// nPoint itself stays negative; only stamina is zeroed.
			nPoint -= p_nUse;
			if (0 > nPoint)
			{
				nStamina = 0; //　ポイントがマイナスになったら体力を0にする
			}

			return nPoint;
		}

	}

	// 戦闘リザルトの種類
	public enum eBattleResultType
	{
		Clear = 0,
		Continue = 1,
		Giveup = 2,
	}

	// 戦闘リザルト
	public struct stBattleResult
	{
		/// <summary>
		/// Input to BattleResult_Apply, which reads itemIDList and itemValueList pair by pair.
		/// </summary>
		public eBattleResultType resultType;
		public List<int> itemIDList;
		public List<int> itemValueList;
		public int exp;
		public int coin;
		public List<NCat> catList;
		public stLevelUp levelUpPlayer;
		public List<stLevelUp> levelUpCats;

		// レベルアップ情報
		public struct stLevelUp
		{
			/// <summary>
			/// BattleResult_Apply reads NCat, the next* fields and sp.
			/// </summary>
			public NCat NCat;
			public int levelUpCount;
			public int currentLevel;
			public int currentExp;
			public int currentMaxExp;
			public int currentCost;
			public int nextLevel;
			public int nextExp;
			public int nextMaxExp;
			public int nextCost;
			public int sp;
		}
	}

	[NonSerialized]
	public List< NEvent >	currentEventList;	// 当日進行可能なイベント一覧
	
	
	
	// チュートリアル進行データ
	public long tutoCompleteFlag;
	public int	tutoStep;
	[OptionalField]
	public bool	tutoAllSkipFlag;		// とばしチュートリアル
	[OptionalField]
	public bool	tutoSkipFlag;			// バトルシーンまでとばしチュートリアルを利用することによるチュートリアル省略フラグ
		
		
	//=============================================================================================
	[OptionalField]
	[Obsolete]
	public int	coinEventNowArrival;	// 現在の到着数
	[OptionalField]
	[Obsolete]
	public int	dogagaMaxArrival;		// これまでの最大数
	[OptionalField]
	[Obsolete]
	public int	dogagaNowArrival;


	/// <summary>
	/// Keyed by event data number; null when missing from a loaded string, in which case
	/// EventInfoGet creates it.
	/// </summary>
	[OptionalField]
	private Dictionary<int,EventInfo> eventMyInfo = null;
	
	//------------------------------------
	[NonSerialized]
	public bool									isEventBattleEnd = false;
	//------------------------------------

	[OptionalField]
	public List< int > currentEventPoints;
}
