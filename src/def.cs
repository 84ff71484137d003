/*
 * Holds game-wide constants and lookup tables, plus the single persistent object that loads the
 * data tables and runs the shared start-up for every scene. CommonInit creates that object once,
 * records the scene and starts a coroutine. The coroutine waits for PanelManager, does the
 * one-time system and table setup, then rebuilds the per-scene background and resource loader
 * before calling the scene's callback. ColdInit destroys this object and resets the other systems,
 * so the next CommonInit repeats the full setup. The remaining statics save data on pause or
 * restart and replace %KEYWORD% markers in text.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using obvitro.consts;
using obvitro.network;

//-----------------------------------------------------------------------
// 
//  ゲーム全体の定数とテーブル、各シーン共通の初期化
// 
//-----------------------------------------------------------------------
public class def : MonoBehaviour
{
	//----------------------------------------------
	// バージョン・通信
	public class eServer { public const int RELEASE = 1; }
	public const int c_DefaultServer = eServer.RELEASE;
	public const string c_VersionAppli = "1.0.0";
	public const string c_VersionApi = "1.0";
	public const string c_OS = "android";
	public const string c_NetApiGet = "api.php";
	public const string c_NetVersionGet = "version.php";
	public const string c_BundleVersionFileURL = "bundle_version.json";
	public const string c_AssetBundleNameExt = ".unity3d";
	public const string c_MarketURL = "http://www.game-server.example/market";
	public const string c_HelpURL = "http://www.game-server.example/help";
	public const string c_KiyakuURL = "http://www.game-server.example/kiyaku";
	public const string c_KoudokuURL = "http://www.game-server.example/koudoku";
	public const string c_TokuteiURL = "http://www.game-server.example/tokutei";
	public const string c_SupportEMail = "support@game-server.example";
	/// <summary>
	/// The minimum and maximum are equal, so a code must have exactly 9 characters.
	/// </summary>
	public const int c_UserIDLengthMin = 9;		// 引き継ぎコードの桁数
	public const int c_UserIDLengthMax = 9;
	public const int c_UserNameLengthMin = 1;
	public const int c_UserNameLengthMax = 10;

	// テーブルを Resources から読む (false) か AssetBundle を先に探す (true) か
	public const bool c_EnableTextAssetFromAssetBundle = false;
	public const bool c_EnableMapTextAssetFromAssetBundle = false;
	public const bool c_EnableScenarioTextAssetFromAssetBundle = false;
	public const string c_PlayerInfoFile = "texts/playerinfo_data";

	// デバッグ
	public const bool c_bDebugInfoDraw = false;
	public const bool c_bDbgScriptTrace = false;
	/// <summary>
	/// These are static rather than const, so the debug switches can be changed while running.
	/// </summary>
	public static bool c_bForceCommError = false;
	public static bool c_DbgForceResoureVersionUp = false;

	//----------------------------------------------
	// シーン・画面
	public const defSystem.Scene c_TitleScene = defSystem.Scene.TITLE;
	public const defSystem.Scene c_LoginScene = defSystem.Scene.TITLE;
	public static readonly Vector2 c_ScreenSize = new Vector2(640, 1136);
	public const int c_HeaderHeight = 130;
	public const int c_HeaderItemBoxHeight = 90;
	public const int c_FooterHeight = 110;

	//----------------------------------------------
	// プレイヤー
	public const int c_CoinDefault = 1000;
	public const int c_CoinMax = 99999999;
	public const int c_CoinMaxDisp = 9999999;
	public const int c_DiaDefault = 10;
	public const int c_DiaMax = 99999;
	public const int c_DiaMaxDisp = 99999;
	public const int c_HPMax = 9999;
	public const int c_LevelMax = 100;
	public const int c_PlayerLevelCap = 100;
	public const int c_CostRevMax = 10;
	public const int c_SPRevMax = 100;
	public const int c_MaxPlayerPartyNum = 5;
	public const int c_ItemSlotNum = 4;
	public const int c_PalaceMaxNum = 10;
	public const int c_GachaTicketMaxNum = 99;
	public const int c_VoteTicketMaxNum = 999;
	public const int c_DogagaKeyMaxNum = 99;
	public const int c_SpUpdateIntervalTimeMin = 60;
	/// <summary>
	/// Indexed by pay rank; ranks 0 and 1 both start at 0 diamonds.
	/// </summary>
	public static readonly int[] c_PayRankDiaNum = { 0, 0, 1000, 3000, 10000 };	// 課金ランク n になる累計課金ダイヤ
	public static readonly float[] c_BattleMessageSpeed = { 2.0f, 1.5f, 1.0f, 0.7f, 0.4f };	// PlayerInfo.eMessageSpeed 順
	public static readonly int[] c_RegistSelectCat = { 1, 2, 3 };	// 登録時に選べる猫の ID

	//----------------------------------------------
	// 猫
	public const int c_NeedSoulNumForCat = 10;
	public const int c_OshimenLevelUpTimes = 10;
	public const int c_SoulBonusAtOshimenLevelUp = 5;
	// NCat.eSPCondition 順 (None, Worst, Bad, Normal, Good) の SP 率の範囲
	public static readonly int[][] c_SpConditionRate = { new[]{ -1, -1 }, new[]{ 0, 0 }, new[]{ 1, 29 }, new[]{ 30, 69 }, new[]{ 70, 100 } };
	public static readonly Color[] c_SpConditionColor = { Color.white, Color.red, new Color(1f, 0.5f, 0f), Color.white, Color.green };
	public static readonly string[] c_SpConditionAnim = { "none", "worst", "bad", "normal", "good" };

	//----------------------------------------------
	// アイテム
	public const int c_ItemMaxNum = 300;
	public const int c_ItemMaxStackNum = 99;
	public const int c_ItemMaxStackNumDisp = 99;
	public const int c_ItemMixLevelMax = 5;
	public const int c_ItemEvoNeedLevel = 5;
	public const int c_ItemMixSuccessRateBase = 50;	// ％
	/// <summary>
	/// Index 0 is empty, so rarity values used here start at 1.
	/// </summary>
	public static readonly string[] c_EquipItemExchange = { "", "強化素材１", "強化素材２", "強化素材３", "強化素材４", "強化素材５" };	// レア度ごとの交換先
	public static readonly int[] c_NotItemIDs = { };	// 図鑑に載せないアイテム

	//----------------------------------------------
	// バトル
	public const float c_DefaultAgility = 100f;
	public const float c_AgilityScale = 1f;
	public const float c_PlayerGuardMultiply = 1f;
	public const float c_CatGuardMultiply = 1f;
	public const float c_EnemyGuardMultiply = 1f;
	public const float c_ReelRPS = 1.5f;		// リールの毎秒回転数
	public const int c_PictureNumPerReel = 21;
	public const int c_MaxMonsterReelNum = 8;
	public const int c_MaxMonsterNumInBattleSet = 6;
	public const int c_nFeverCountMax = 10;
	public const int c_NeedDiaNumContinue = 5;
	public const int c_NeedRevivalCardNum = 1;
	// eREELCMD から eAIAct へ
	public static readonly eAIAct[] c_ReelToAIAct = {
		eAIAct.NONE, eAIAct.ATTACK, eAIAct.GUARD, eAIAct.REEL_HEAL, eAIAct.REEL_COIN, eAIAct.ATTACK_UP, eAIAct.NONE, eAIAct.REEL_SPECIAL,
		eAIAct.CRITICAL, eAIAct.REEL_COIN, eAIAct.PGUARD, eAIAct.SKILL, eAIAct.NONE, eAIAct.NONE, eAIAct.NONE };

	//----------------------------------------------
	// マップ・チュートリアル
	public const int c_DefaultMapNo = 1;
	public const int c_DefaultAreaNo = 18;		// 都市部エリア (シナリオ1)
	public const int c_TutoCompAreaNo = 22;		// チュートリアル完了のエリア (シナリオ5)
	public const int c_TutoCompAchievementNo = 100;
	public const string c_TutoPartyCat = "ミケ";
	public const string c_TutoEquipItemName0 = "練習用の剣";
	public const string c_TutoEquipItemName1 = "練習用の素材";
	public const string c_TutoEquipItemName2 = "練習用のスキル";
	public const string c_TutoItemBoxItemName = "リール回転速度スロー";
	public const string c_TutoItemMixItemName = "練習用の剣";
	public const string c_TutoItemMixSozaiName = "強化素材１";
	public const long c_ElectionTrainingUID = 0;
	public const int c_TutoVoteNum = 1;
	public const int c_QuizNum = 3;		// 難易度ごとに１問

	//----------------------------------------------
	// イベント
	public const int c_EventGachaPoint = 100;
	public const int c_EventPointItemID = 235;
	public const int c_EventStaminaItemID = 901;
	public const int c_EventStaminaHealMin = 10;
	public const int c_EventHellAchivementNo = 101;
	public const int c_EventIANAchivementNo = 102;
	public static readonly int[] c_EventHellCats = { 4 };
	public static readonly int[] c_EventHellEquips = { 910, 911 };
	public static readonly int[] c_EventHellLastEquips = { 912 };
	public static readonly int[] c_EventHellSozai = { 913 };
	public static readonly int[] c_EventIANTargetCats = { 5 };
	public static readonly int[] c_EventRaidCats = { 6 };
	public static readonly int[] c_EventAchivementCats = { 4, 5, 6 };

	//----------------------------------------------
	// スプライト・画像名
	static readonly string[] c_AttrKey = { "none", "sexy", "beauty", "inteli", "cool", "prety", "animal", "mu" };	// eATTR 順
	/// <summary>
	/// Each derived name array keeps c_AttrKey's index order; for example, index 2 gives
	/// ui_icon_attr_beauty. c_AttrKey must stay declared above these fields, because static
	/// initializers run in textual order and the key array would otherwise still be null here.
	/// </summary>
	public static readonly string[] c_AttrIconName = Array.ConvertAll(c_AttrKey, s => "ui_icon_attr_" + s);
	public static readonly string[] c_AttrBgName = Array.ConvertAll(c_AttrKey, s => "ui_bg_attr_" + s);
	public static readonly string[] c_AttrCatIconBgSpName = Array.ConvertAll(c_AttrKey, s => "ui_caticon_bg_" + s);
	public static readonly string[] c_AttrKakeraIconName = Array.ConvertAll(c_AttrKey, s => "kakera_" + s);
	public static readonly string[] c_AttrSpNameForFilter = Array.ConvertAll(c_AttrKey, s => "ui_txt_filter_" + s);	// 0 は全て
	static readonly string[] c_ItemTypeKey = { "none", "consume", "weapon", "armer", "accs", "atom_lv", "atom_evo", "dia", "coin", "gacha", "gacha_r", "gacha_s", "vote", "key", "menu_consume" };	// eITEMTYPE 順
	/// <summary>
	/// Built the same way from c_ItemTypeKey; for example, index 2 gives ui_txt_itemtype_weapon and
	/// ui_icon_itemtype_weapon.
	/// </summary>
	public static readonly string[] c_ItemTypeName = Array.ConvertAll(c_ItemTypeKey, s => "ui_txt_itemtype_" + s);
	public static readonly string[] c_ItemTypeIconName = Array.ConvertAll(c_ItemTypeKey, s => "ui_icon_itemtype_" + s);
	public static readonly string[] c_TreasureBoxSp = { "ui_box_0", "ui_box_1", "ui_box_2", "ui_box_3", "ui_box_4", "ui_box_5" };	// ランク順
	public static readonly string[] c_TreasureBoxTex = { "treasure_box_0", "treasure_box_1", "treasure_box_2", "treasure_box_3", "treasure_box_4", "treasure_box_5" };	// レア度順
	public static readonly string[] c_RankIcon = { "", "ui_icon_rank_1", "ui_icon_rank_2", "ui_icon_rank_3" };
	public static readonly string[] c_RankBg = { "", "ui_bg_rank_1", "ui_bg_rank_2", "ui_bg_rank_3", "ui_bg_rank_other" };
	public static readonly string[] c_PayRankSpName = { "ui_icon_hdc_0", "ui_icon_hdc_1", "ui_icon_hdc_2", "ui_icon_hdc_3", "ui_icon_hdc_4" };

	// ガチャ排出物の種類 (ガチャ確率シートの TYPE 列)
	public enum ePresentType { NONE, CAT, ITEM }

	// ブーストのベット：段階ごとの消費コインと経験値倍率
	static readonly int[] c_BoostBetCoin = { 0, 100, 300, 500 };
	/// <summary>
	/// Paired by index with c_BoostBetCoin; for example, level 2 costs 300 coins for a 2.0
	/// multiplier.
	/// </summary>
	static readonly float[] c_BoostBetMultiply = { 1.0f, 1.5f, 2.0f, 3.0f };

	//----------------------------------------------
	// テーブル
	private static def s_Instance = null;
	/// <summary>
	/// Null until the first CommonInit, and null again after ColdInit.
	/// </summary>
	public static def instance { get { return s_Instance; } }

	public ItemTable itemTable;
	public CharTable catTable;
	public CharTable monsterTable;
	public EtcTable etcTable;
	public FxTable fxTable;
	public GrowDataManager growDataManager;
	public SkillTable skillTable;
	public SkillTable eskillTable;
	public ReelTable reelTable;
	public ReelSetTable reelSetTable;
	public BonusTable bonusTable;
	/// <summary>
	/// TableLoad sets this to battleSetTableMain.
	/// </summary>
	public BattleSetTable battleSetTable;		// 今のマップで使う方 (通常かイベント)
	public BattleSetTable battleSetTableMain;
	public BattleSetTable battleSetTableEvent;
	public AttrTable attrTable;
	public GachaTable gachaTable;
	public AITable aiTable;
	public BattleLayoutTable battleLayoutTable;

	/// <summary>
	/// Per instance, so destroying the object in ColdInit lets the next CommonInit run the one-time
	/// setup again.
	/// </summary>
	private bool m_bInitialized = false;

	void TableLoad()
	{
		etcTable = EtcTable.CreateTable();
		itemTable = ItemTable.CreateItemTable();
		catTable = CharTable.CreateCatTable();
		monsterTable = CharTable.CreateMonsterTable();
		fxTable = FxTable.Create();
		// Runs right after fxTable is created because it is given that table.
		FxDraw.Prefab_Load(fxTable);
		growDataManager = GrowDataManager.Create();
		growDataManager.transform.parent = transform;	// def と一緒にシーンをまたぐ
		skillTable = SkillTable.CreateSkillTable();
		eskillTable = SkillTable.CreateEnemySkillTable();
		reelTable = ReelTable.CreateTable();
		reelSetTable = ReelSetTable.CreateTable();
		bonusTable = BonusTable.CreateTable();
		battleSetTableMain = BattleSetTable.Create();
		battleSetTable = battleSetTableMain;
		attrTable = AttrTable.CreateTable();
		gachaTable = GachaTable.Create();
		aiTable = AITable.Create();
		battleLayoutTable = BattleLayoutTable.Create();
	}

	// 名前から ID、無ければ 0
	public int CatIDGet(string p_Name)
	{
		CharTable.Data a_Data;
		// A null name makes TryGetValue throw ArgumentNullException instead of returning 0.
		return catTable.tableByName.TryGetValue(p_Name, out a_Data) ? a_Data.ID : 0;
	}
	public int MonsterIDGet(string p_Name)
	{
		CharTable.Data a_Data;
		return monsterTable.tableByName.TryGetValue(p_Name, out a_Data) ? a_Data.ID : 0;
	}

	/// <summary>
	/// With four entries the maximum level is 3; a level outside 0 to 3 throws
	/// IndexOutOfRangeException in the two lookups below.
	/// </summary>
	public int BoostBet_MaxLevel() { return c_BoostBetCoin.Length - 1; }
	public int BoostBet_CoinNum(int p_nLevel) { return c_BoostBetCoin[p_nLevel]; }
	public float BoostBet_Multiply(int p_nLevel) { return c_BoostBetMultiply[p_nLevel]; }

	//----------------------------------------------
	// 各シーンの Start で最初に呼ぶ。共通のシステムとテーブルを一度だけ作り、今のシーンを記録して p_Callback を呼ぶ
	public static void CommonInit(defSystem.Scene p_Scene, Action p_Callback)
	{
		// The def object is created only once and kept across scenes, but GameSystem.Create and
		// the scene number run on every call.
		if (s_Instance == null) {
			s_Instance = new GameObject("def").AddComponent<def>();
			DontDestroyOnLoad(s_Instance.gameObject);
		}
		GameSystem.Create(p_Scene);
		GameSystem.currentSceneNo = p_Scene;
		// The coroutine runs on the persistent object, so a scene change does not cut it off.
		s_Instance.StartCoroutine(s_Instance.CommonInit_Exec(p_Callback));
	}

	IEnumerator CommonInit_Exec(Action p_Callback)
	{
		// PanelManager のパネルは Start で揃う
		while (PanelManager.instance == null || PanelManager.instance.panels == null) {
			// yield return 0 waits one frame per check, so everything below waits until
			// PanelManager and its panels exist.
			yield return 0;
		}
		if (!m_bInitialized) {
			m_bInitialized = true;
			Dialog.ColdInit();				// 起動時に一覧を作る
			AssetBundleManager.ColdInit();
			TADebug.Create();
			Localization.language = "UIString_jp";
			TableLoad();
			PlayerInfo.Create();
			GameInfo.Create();
			HotdogUtils.Create();
			CommonUI.Create();
			TouchPad.Create();
			// Needs PanelManager's touch panel, which the wait above makes available.
			TouchDisable.Create(PanelManager.instance.panelTouch.transform);
			// Reads the nickname, so it must come after PlayerInfo.Create.
			Keyword_Apply();
		}
		MenuBg.Create();		// 背景はシーンのロード (PanelManager.Clean) で消えるので毎回
		ResourceManager.Create();	// シーンのロードで消えるので毎回 (非同期ロードのコルーチン用)
		// If PanelManager is already ready, the coroutine reaches this call before CommonInit
		// returns; otherwise the call happens on a later frame.
		p_Callback();
	}

	// 再起動・キャッシュクリア用：CommonInit で作ったものを全て破棄する
	public static void ColdInit()
	{
		if (s_Instance != null) {
			// DestroyImmediate removes the object now, so a CommonInit later in the same frame
			// builds a fresh one without the old one still present.
			DestroyImmediate(s_Instance.gameObject);
		}
		s_Instance = null;
		if (CommonUI.instance != null) {
			DestroyImmediate(CommonUI.instance.gameObject);
		}
		GameSystem.ColdInit();
		PanelManager.ColdInit();
		HotdogUtils.Cold_Init();
		Dialog.ColdInit();
		GameInfo.ColdInit();
		PlayerInfo.ColdInit();
		TANetworkManager.ColdInit();
		TutoHelper.ColdInit();
		AnalyzeHelper.ColdInit();
		MenuBg.ColdInit();
		TADebug.ColdInit();
		FxDraw.ColdInit();
		ResourceManager.ColdInit();
		GrowDataManager.ColdInit();
		GachaTable.ColdInit();
		BonusTable.ColdInit();
		WorldMapTable.ColdInit();
		AssetBundleManager.ColdInit();
		HotdogAssetBundleLoader.Cold_Init();
	}

	// 再起動の前に：データを保存して音を止める
	public static void Restart()
	{
		GameInfo.Save(true);
		PlayerInfo.Save(true);
		SoundHelper.instance.BgmStop();
	}

	public static void onApplicationPause(bool p_bPause)
	{
		if (p_bPause) {
			// Saves only when pausing; resuming does nothing. PlayerPrefs.Save writes the
			// preferences out as well.
			GameInfo.Save(true);
			PlayerInfo.Save(true);
			PlayerPrefs.Save();
		}
	}

	public static void onApplicationQuit()
	{
		// Quitting reuses the pause path, so the same three saves run.
		onApplicationPause(true);
	}

	//----------------------------------------------
	// テキスト中の %KEYWORD% を置き換える。%NICKNAME% はプレイヤー名、それ以外は同名の Localization
	private static Dictionary<string, string> s_Keywords = new Dictionary<string, string>();

	/// <summary>
	/// Stores the nickname as it is now; call this again after the nickname changes, or
	/// Keyword_Conv keeps giving the old name.
	/// </summary>
	public static void Keyword_Apply()
	{
		s_Keywords["NICKNAME"] = PlayerInfo.instance.getStr(PlayerInfo.eKey.NickName);
	}

	public static string Keyword_Conv(string p_Str)
	{
		// Null and empty strings come back unchanged.
		if (string.IsNullOrEmpty(p_Str)) {
			return p_Str;
		}
		// A marker needs an uppercase first letter, followed by uppercase letters, digits or
		// underscores. Example: Hi %NICKNAME% gives the stored name, %TITLE_1% gives
		// Localization.Get of TITLE_1, and %nick% is left as it is.
		return Regex.Replace(p_Str, "%([A-Z][A-Z0-9_]*)%", m => {
			string a_Word;
			return s_Keywords.TryGetValue(m.Groups[1].Value, out a_Word) ? a_Word : Localization.Get(m.Groups[1].Value);
		});
	}
}
