/*
 * Tracks one battle's rewards and turns them into drops and final totals. Coins and experience
 * build up through Coin_Add and Exp_Add, mostly as enemies fall in Enemy_Dead. Each bonus rate
 * keeps only the highest value it is offered. BattleBonus_Apply runs at the end: it picks item,
 * fragment and event drops, then stores final coin and experience through the FinalGet methods.
 * Drops go into the parallel lists m_GetItems/m_GetItemValues and show as treasure box entries.
 * Header item presses open a detail dialog, and m_bSkillActive blocks further presses until the
 * item skill runs or SkillEnd is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class scn_Battle : SceneBase {
	
	public GameObject prefEnemy;		// 敵プレハブ
	
	public GameObject prefCat;			// キャットプレハブ
	public GameObject prefSlotBase;		// スロットプレハブ
	public GameObject prefSlotSeparator;// スロットプレハブ
	public TreasureBox prefTreasureBox;	// 宝箱プレハブ
	public RevivalCard prefRevivalCard;	// 復活プレハブ
	public GameObject prefAttrSample;	// 属性提示
	public GameObject prefEnemyGage;	// 敵HPゲージ
	public GameObject prefEnemyTarget;	// 敵ターゲット
	public GameObject prefEnemyName;
	public GameObject prefEnemyField;	// 敵フィールド
	public GameObject prefCatField;
	public GameObject prefReelPlayerRoot;
	public GameObject prefReelEnemyRoot;
	
	public GameObject prefPressToStart;	// Pressボタン
	public GameObject prefBattleStartFx;	// BattleStart
	public GameObject prefBossBattleStartFx;	// BossBattleStart
	public GameObject prefBattleWinNextFx;	// BattleWinNext
	public GameObject prefBattleWinClearFx;	// BattleWinClear
	public GameObject prefBattleLoseFx;		// BattleLose
	
	public GameObject scene3DRoot; // 3Dルート

	[HideInInspector]
	public EnemyField enemyField;

	[HideInInspector]
	public CatField catField;

	private GameObject m_ReelPlayerRoot;// リールルート
	private GameObject m_ReelEnemyRoot;	// リールルート
	private ReelManager m_ReelManagerPlayer; // リールマネージャー
	private List<ReelManager> m_ReelManagerEnemy; // 敵リールマネージャー
	private int m_nReelNo;
	private BattleCommand m_BattleCommandPlayer;
	private BattleCharWork m_PlayerWork; // プレイヤーのワーク
	private List<CatBattle> m_CatCharList = new List<CatBattle>();
	private List<BattleCharWork> m_CatWorkList = new List<BattleCharWork>();
	private List<EnemyBattle> m_EnemyCharList = new List<EnemyBattle>();// 敵
	private List<BattleCharWork> m_EnemyWorkList = new List<BattleCharWork>();// 敵ワーク
	private List<BaseBattle> m_JoinCharList = new List<BaseBattle>();
	private List<BattleCharWork> m_JoinWorkList = new List<BattleCharWork>();
	/// <summary>
	/// Offset added to a cat's index in m_CatCharList to get its work index, as
	/// PlayerItemCommand_CreateAndExec does when it builds the skill command.
	/// </summary>
	private int m_nCatWorkStart;	// キャット開始位置
	private int m_nBattleTurn;		// ターン数

	private bool m_bFever;

	private bool m_bSkillActive;	// スキル使用OK

	/// <summary>
	/// -1 means no chosen target, so targetEnemy falls back to the first live enemy. Other values
	/// index m_EnemyCharList, and Enemy_Dead resets this to -1 when it equals the dying enemy's
	/// workIndex.
	/// </summary>
	private int m_nTargetEnemy;		// 攻撃対象

	private SlotBase mSlotBase;
	private BattleSetTable.BattleSet m_BSet;
	private TreasureBox m_TreasureBox;
	private RevivalCard m_RevivalCard;
	private MapTable.PointData m_PointData;
	private CatTalk m_CatTalk;
	private List<int> m_AttackOrder;

	public GameObject reelPlayerRoot
	{
		get { return m_ReelPlayerRoot; }
	}
	public GameObject reelEnemyRoot
	{
		get { return m_ReelEnemyRoot; }
	}
	public ReelManager reelManagerPlayer
	{
		get { return m_ReelManagerPlayer; }
	}
	public List<ReelManager> reelManagerEnemy
	{
		get { return m_ReelManagerEnemy; }
	}
	public BattleCharWork playerWork
	{
		get { return m_PlayerWork; }
	}
	public List<CatBattle> catCharList
	{
		get { return m_CatCharList; }
	}
	public List<BattleCharWork> catWorkList
	{
		get { return m_CatWorkList; }
	}
	public List<EnemyBattle> enemyCharList
	{
		get { return m_EnemyCharList; }
	}
	public List<BattleCharWork> enemyWorkList
	{
		get { return m_EnemyWorkList; }
	}
	public List<BaseBattle> joinCharList
	{
		get { return m_JoinCharList; }
	}
	public List<BattleCharWork> joinWorkList
	{
		get { return m_JoinWorkList; }
	}
	public int nCatWorkStart
	{
		get { return m_nCatWorkStart; }
	}
	public int nBattleTurn
	{
		get { return m_nBattleTurn; }
	}

	private bool IsTargetEnemy 
	{
		get { if ( m_nTargetEnemy != -1 ) return true; else return false; } 
	}
	public EnemyBattle targetEnemy
	{
		get 
		{	// 生きている先頭の敵が攻撃対象
			// With a chosen target, that enemy is returned whether alive or not. Without one, the
			// result is the first enemy whose isLive is true, or null if none is alive.
			if ( m_EnemyCharList == null )
				return null;
			if ( m_nTargetEnemy == -1 )
			{
				foreach ( EnemyBattle TE in m_EnemyCharList ) 
				{
					if ( TE.isLive )
						return TE;
				}
			}
			else
			{
				return m_EnemyCharList[m_nTargetEnemy];
			}
			return null;
		}
	}
	private void	Enemy_NameLabelSetActive( bool p_bActive )
	{
		// Does nothing while no target is chosen, even though targetEnemy would still yield the
		// first live enemy.
		if ( IsTargetEnemy )
		{
			EnemyBattle a_Enemy = m_EnemyCharList[m_nTargetEnemy];
			a_Enemy.draw.NameLabel_ActiveSet( p_bActive );
		}
	}

	/// <summary>
	/// Tag for TADebug log lines and for the debug GUI delegate registered in Awake.
	/// </summary>
	static string eTAG = "scn_Battle";

	private static int c_nPlayerReelNum = 6;

	/// <summary>
	/// Jagged table: row k holds k depth offsets for k from 1 to 6, and row 0 repeats row 1. Rows
	/// are symmetric, with 0 at both ends and inner slots down to -20.
	/// </summary>
	private static int[][] c_EnemyDepthOffset = new int[][]
	{
		new int[]{ 0 },
		new int[]{ 0 },
		new int[]{ 0, 0 },
		new int[]{ 0, -10, 0 },
		new int[]{ 0, -10, -10, 0 },
		new int[]{ 0, -10, -20, -10, 0 },
		new int[]{ 0, -10, -20, -20, -10, 0 },
	};

	// printのdbgにstateを表示する用
	private static string[] c_StateCoroutine = new string[]
	{
		"",
		"State_Init",
		"State_Intro",
		"State_TurnStart",
		"State_TurnEnd",
		"State_ReelRotation",
		"State_PlayerDead",
		"State_EnemyDead",
		"State_Win",
		"State_Lose",
		"State_Giveup",
		"State_Continue",
	};

	private bool m_bWin;						// Clear成功
	private bool m_bRematch;					// リマッチ
	private bool m_bNoEnemy;					// 敵がいない
	private bool m_bCatIconDisable;				// CatIconを無効化する
	private bool m_bTargetDisable;				// ターゲットを無効化する
	
	private string m_Coroutine = "";			// Coroutineパス

	private UILabel m_DebugInfoLabel;

	/// <summary>
	/// Declaration order must match c_StateCoroutine, whose entry at each enum value's index is
	/// that state's name. Both hold 12 entries, and None maps to the empty string.
	/// </summary>
	enum eState { None, Init, Intro, TurnStart, TurnEnd, ReelRotation, PlayerDead, EnemyDead, Win, Loose, Giveup, Continue, };
	private eState m_State;
	private eState m_StateNext;
	
	private float m_TotalTime;
	private float m_Time;
	private int m_nFrame;
	private int m_nSw;

	private Dictionary<string, Texture2D> m_ReelTexture;

	private GameObject m_PressToStart;
	private float m_fLeftTime = 0f;
	private bool m_bLeftTimeDisable = false;
	private bool m_bCantUseItemBox = false;

	/// <summary>
	/// The tutorial callbacks invoked below are cleared to null after their first call, so each
	/// fires once per assignment.
	/// </summary>
	private System.Action onTutoPlayerReelStarted;
	private System.Action onTutoPlayerReelStopped;
	private System.Action onTutoAllReelStopped;
	private System.Action onTutoHeaderItemSlotDidPush;
	private System.Action onTutoUseItemDidPush;
	public System.Action onTutoViewMessage;
	public System.Action onTutoCatIconDidPush;
	public System.Action onUseItemCheckDidPush;

	private string m_PlayerForceStop_ReelName = "";
	private bool m_bPlayerForceStop_InBattle = false;
	private List<int> m_PlayerForceStopIndex;

	/// <summary>
	/// Coins earned in this battle only. The running total shown on screen also adds the coins
	/// stored in GameInfo.currentGetCoins.
	/// </summary>
	private int m_nCoinNum;
	/// <summary>
	/// Set by BattleBonus_Apply to coins plus the percentage bonus from m_nCoinUp.
	/// </summary>
	private int m_nCoinFinalNum;
	private int m_nEventCoinNum;
	private int m_nEventLPUp;
	private int m_nEventPointNum;
	private bool m_bRaidEventBattle = false;
	private GameObject prefStageHeal;

	private UIButtonTween m_AutoButton;

	/// <summary>
	/// Percentage bonus rate. CoinUp_Set only ever raises it, and ExpUp_Set does the same for
	/// m_nExpUp.
	/// </summary>
	private int m_nCoinUp = 0;
	private bool m_bReelStart = false;
	private int m_nBonusItemGetRateUp = 0;
	private int m_nExp = 0;
	private int m_nExpFinal = 0;
	private int m_nExpUp = 0;
	// ボーナスリール
	private Dictionary<string, string> c_BonusReels = new Dictionary<string, string>()
	{
		{ "ハズレ", "REEL_COMBO_BONUS_HAZURE" },
		{ "攻撃", "REEL_COMBO_BONUS_ATTACK" },
		{ "強打", "REEL_COMBO_BONUS_POWERATTACK" },
		{ "クリティカル", "REEL_COMBO_BONUS_CRITICAL" },
		{ "防御", "REEL_COMBO_BONUS_GUARD" },
		{ "優れた防御", "REEL_COMBO_BONUS_POWERGUARD" },
		{ "コイン", "REEL_COMBO_BONUS_COIN" },
		{ "ウルトラ防護y", "REEL_COMBO_BONUS_ULTRAGUARD" },
		{ "コインBOX", "REEL_COMBO_BONUS_TREASURE" },
		{ "HP回復", "REEL_COMBO_BONUS_HEART" },
		{ "EXPUP", "REEL_COMBO_BONUS_EXP" },
	};

	/// <summary>
	/// Parallel to m_GetItemValues: entry i of both lists describes one drop. A plain item stores
	/// its item ID with value 0. A cat fragment stores cat ID + 10000 with its rate, so IDs of
	/// 10000 and above mean fragments.
	/// </summary>
	private List<int> m_GetItems;
	private List<int> m_GetItemValues;
	private List<int> m_GetCats;

	private int nDebugItemID = 223;

	public CatBattle touchedCat;
	
	private int nDebugID	= 174;
	private int nDebugAccID = 215;
	
	private bool m_bSpecialReel;
	
	private int a_nDebugCnt;

	public Dictionary<obvitro.consts.eAIAct, List<int>> m_IndexList = new Dictionary<obvitro.consts.eAIAct, List<int>>();
	public Dictionary<obvitro.consts.eAIAct, List<string>> m_AIActParamList = new Dictionary<obvitro.consts.eAIAct, List<string>>();
	public List<obvitro.consts.eAIAct> m_ActionList = new List<obvitro.consts.eAIAct>();

	private bool m_bGuard;	// 防御中

	private TutoHelper.eTuto m_Tutorial;
	private bool m_bTutoStatePause;
	private bool m_bTutoScenePause;
	private Rect m_TestWinRect = new Rect(0f, 80f, 340f, 360f );
	private Vector2 m_TestScrollPos = new Vector2(0, 0);
	private float m_DbgTimeScale = 1f;
	private float m_DbgTimeScaleLast = 1f;
	private float m_DbgReelSpd = 1f;
	private string text = string.Empty;
#region 	COIN
	public IEnumerator	Coin_Add( int p_nNum, CatBattle p_Cat = null, float p_fAniTime = 0f )
	{
		// The slot label total is computed right away, while the flying-label animation below runs
		// only when a cat is given.
		m_nCoinNum += p_nNum;
		int a_nCurrentCoin = CurrentGetCoin_Get() + m_nCoinNum;
		GameInfo.instance.myInfo.AchieveCounter_Add(NMyInfo.eAchivement.GetCoin, p_nNum);
		actionLabel a_CatLabel = p_Cat != null ? p_Cat.draw.actionLabel : null;
		if ( p_Cat != null )
		{
			actionLabel	a_CopyTo = a_CatLabel;
			// A hidden copy of the cat's action label; the copy flies to the coin counter so the
			// original can be cleared.
			actionLabel	copyLabel = actionLabel.Copy( a_CopyTo, true );
			copyLabel.gameObject.SetActive( false );
			p_fAniTime += 0.3f;
			// Waits up to p_fAniTime + 0.3 seconds, ending early once the cat's label no longer
			// shows the coin icon. With the default p_fAniTime of 0 that is at most 0.3 s.
			while ( p_fAniTime > 0f )
			{
				p_fAniTime -= Time.deltaTime;
				if ( !a_CatLabel.label.text.Contains(actionLabel.c_CoinIcon) ) { break; }
				yield return 0;
			}
			float a_fWait = 0.7f;
			actionLabel a_AnimLabel = p_Cat.draw.actionLabel;
			int a_nMessageType = (int)PlayerInfo.instance.BattleMessageTypeGet();
			// At VERYFAST message speed no copy flies; the cat's own label is faded in place
			// instead.
			if ( !PlayerInfo.instance.BattleMessageTypeCheck( PlayerInfo.eMessageSpeed.VERYFAST ) )
			{
				a_AnimLabel = copyLabel;
				copyLabel.gameObject.SetActive( true );
				if ( a_CatLabel.label.text.Contains( actionLabel.c_CoinIcon ) )
				{
					a_CatLabel.Clear();
				}
				// Reparented into catField and placed at the cat's x, then eased to the fixed
				// local point (-275, -394) over 0.7 s.
				copyLabel.transform.SetParent(catField.transform, false);
				Vector2 a_Pos = p_Cat.draw.transform.localPosition;
				copyLabel.transform.localPosition = new Vector2( a_Pos.x, copyLabel.transform.localPosition.y );
				var hash = iTween.Hash( "x", -275f, "y", -394f, "islocal", true, "time", a_fWait, "easetype", iTween.EaseType.easeOutQuad );
				iTween.MoveTo( copyLabel.gameObject, hash);
			}
			yield return new WaitForSeconds(a_fWait);
			// Fades whichever label was animated from alpha 1 to 0 over 0.2 s. The copy is
			// destroyed in both paths, even when it stayed hidden.
			yield return StartCoroutine( GameUtils.AlphaAnim( a_AnimLabel.label.color, 0.2f, 1, 0, (Color p_Color) =>
			{
				a_AnimLabel.label.color = p_Color;
			}));
			Destroy(copyLabel.gameObject);
		}
		mSlotBase.labelCoinNum.text = a_nCurrentCoin.ToString();
		// The running total is floored at zero after the label text is set; Coin_FinalGet and
		// later calls read the floored value.
		if ( m_nCoinNum < 0 )
		{
			m_nCoinNum = 0;
		}
	}

	public int	CurrentGetCoin_Get()
	{
		// Sums every entry of GameInfo.currentGetCoins and returns 0 when that list is null or
		// empty.
		int a_nCurrentGetCoin = 0;
		if ( GameInfo.instance.currentGetCoins != null )
		{
			foreach ( int a_nCoinNum in GameInfo.instance.currentGetCoins )
			{
				a_nCurrentGetCoin += a_nCoinNum;
			}
		}
		return a_nCurrentGetCoin;
	}

	public void Coin_FinalGet( out int p_nCoinNum, out int p_nCoinUpBonus, out int p_nCoinUpRate )
	{
		p_nCoinUpRate = m_nCoinUp;
		p_nCoinNum = m_nCoinNum;
		// Integer percentage: 250 coins at rate 30 give 250 * 30 / 100 = 75. The bonus is computed
		// before the coin count is clamped, then each value is clamped to zero on its own.
		p_nCoinUpBonus = p_nCoinNum * m_nCoinUp / 100;
		if ( p_nCoinNum < 0 )
		{
			p_nCoinNum = 0; 
		}
		if ( p_nCoinUpBonus < 0 )
		{
			p_nCoinUpBonus = 0;
		}
	}

	public void CoinUp_Set( int p_nCoinUp )
	{
		// Keeps the largest rate offered. Since the field starts at 0, zero or negative rates
		// never replace it.
		if ( p_nCoinUp > m_nCoinUp )
		{
			m_nCoinUp = p_nCoinUp;
		}
	}
#endregion

#region	EXP
	public void Exp_Add( int p_nExp )
	{
		// The stored total is floored at zero, but the slot display still receives the raw delta.
		m_nExp += p_nExp;
		if ( m_nExp < 0 )
		{
			m_nExp = 0;
		}
		mSlotBase.Exp_Add( p_nExp, false );
	}

	public void ExpUp_Set( int p_nExpUp )
	{
		if ( p_nExpUp > m_nExpUp )
		{
			m_nExpUp = p_nExpUp;
		}
	}

	public void Exp_FinalGet( out int p_nExp, out int p_nBonusExp, out int p_nExpUpRate )
	{
		p_nExpUpRate = m_nExpUp;
		p_nExp = m_nExp;
		// For example, 120 exp at a 50% rate gives 60 bonus. The current map point's BonusExp is
		// then added when point data exists.
		p_nBonusExp = m_nExp * m_nExpUp / 100;
		if ( m_PointData != null )
		{
			p_nBonusExp += m_PointData.BonusExp;
		}
	}
#endregion

	public void 	Item_Get( int p_nItemID )
	{
		m_GetItems.Add( p_nItemID );
		m_GetItemValues.Add( 0 );
	}
	
	public void 	Kakera_Get( int p_nCatID, int p_nKakeraRate )
	{
		// The 10000 offset marks fragments in the shared item list, matching the check in
		// TreasureBox_Init.
		m_GetItems.Add( p_nCatID + 10000 );
		m_GetItemValues.Add( p_nKakeraRate );		
	}
	
	public void 	Cat_Get( int p_nCatID )
	{
		m_GetCats.Add( p_nCatID );
	}

#region		Battle

	/// <summary>
	/// 敵死亡
	/// </summary>
	/// <param name="p_Battle"></param>
	public void	Enemy_Dead( EnemyBattle p_Battle, bool p_bDead )
	{
		// The enemy's CoinUp condition counts toward the battle's best coin rate even when p_bDead
		// is false. Only the experience grant below needs a real death.
		int a_nCoinUp = (int)p_Battle.work.condBaseValue_Get( BattleCharWork.eCOND.CoinUp );
		CoinUp_Set( a_nCoinUp );
		if ( m_nTargetEnemy == p_Battle.work.workIndex )
		{	// ターゲットの解除
			m_nTargetEnemy = -1;
		}
		// 死んでいたら
		if ( p_bDead )
		{
			SoundHelper.instance.SePlay(SoundHelper.eNo.se_monster_dead);
			int a_Exp = (int)p_Battle.work.exp;
			Exp_Add( a_Exp );
		}
		// On a rematch the enemy's cat is not recorded. Otherwise a cat name missing from the cat
		// table is logged instead of recorded.
		if ( !m_bRematch )
		{
			// ステータスに表示
			string a_Cat = p_Battle.charInfo.Cat;
			if ( !string.IsNullOrEmpty(a_Cat) )
			{
				if ( def.instance.catTable.tableByName.ContainsKey(a_Cat) )
				{
					CharTable.Data a_CatData = def.instance.catTable.tableByName[a_Cat];
					Cat_Get( a_CatData.ID );
				}
				else
				{
					TADebug.LogError( eTAG, "キャット名エラー " + p_Battle.charInfo.Name + " / " + a_Cat );
				}
			}
		}
	}
#endregion

	public bool isCatbattle
	{
		get
		{
			// True when any enemy work carries a non-empty cat name; an empty enemy list gives
			// false.
			foreach (var cw in m_EnemyWorkList)
			{
				string a_Cat = cw.charInfo.Cat;
				if ( !string.IsNullOrEmpty(a_Cat) )
				{
					return true;
				}
			}
			return false;
		}
	}

	#region	バトル後ボーナス
	private void	BattleBonus_Apply()
	{
		// Outside raids a battle bonus item takes priority: the fragment roll happens only when no
		// battle item was given and the battle had enemies. The area item is rolled on its own
		// either way.
		int a_nBattleItemID = BonusBattleItem_Get();
		if ( !m_bRaidEventBattle )
		{
			if ( a_nBattleItemID != 0 )
			{
				TreasureBox_Add( a_nBattleItemID );
			}
			else
			{
				int a_nCatID, a_nKakeraRate;
				if ( !m_bNoEnemy && BonusKakera_Get( out a_nCatID, out a_nKakeraRate ) )
				{
					TreasureBox_AddKakera( a_nCatID, a_nKakeraRate );
				}
			}

			int a_nAreaItemID = 0;
			if ( BonusAreaItem_Get( out a_nAreaItemID ) )
			{
				TreasureBox_Add( a_nAreaItemID );
			}
		}
		else
		{
			a_nBattleItemID = 0;
			NEvent evt = HotdogUtils.instance.hasEvent(NEvent.eType.raid);
			if(evt != null)
			{
				int cat_id = 0;
				if(!string.IsNullOrEmpty(evt.reward_item_name_0))
				{
					cat_id = GameInfo.instance.myInfo.CatNameToID(evt.reward_item_name_0);
				}
				if(cat_id > 0)
				{
					// Random.Range with int arguments excludes the upper bound, so this yields 1
					// to reward_item_num_0 fragments.
					int kakera_num = UnityEngine.Random.Range(1, evt.reward_item_num_0 + 1);
					TreasureBox_AddKakera( cat_id, kakera_num );
				}
			}
		}
		
		MapTable.AreaData a_Data = GameInfo.instance.currentMapData.areaList[ GameInfo.instance.currentAreaNo ];
		if ( a_Data != null && a_Data.Event )
		{
			switch ( GameInfo.instance.currentEventType )
			{
			case NEvent.eType.coin:
				GameInfo.EventInfo a_EventInfo = GameInfo.instance.EventInfoGet( GameInfo.instance.currentEventDataNo );
				List<int> a_ItemIdx = new List<int>();
				// Coin events check ten point-item slots. Slot 0 sets the event coin count and
				// slot 2 always drops. Slots 3 and above go into a pool from which one is drawn
				// below.
				for ( int m = 0; m < 10; m++ )
				{
					if ( !string.IsNullOrEmpty( m_PointData.EventItem(m) ) )
					{
						if ( m == 0 )
						{
							m_nEventCoinNum = m_PointData.EventItemNum(0);
						}
						else if ( m == 1 && (a_EventInfo.nEventNowArrival + 1) > a_EventInfo.nEventMaxArrival )
						{
							a_nBattleItemID = def.instance.itemTable.ItemIDGet( m_PointData.EventItem(m) );
							StartCoroutine( TresureBox_Adds( a_nBattleItemID, m_PointData.EventItemNum(m) ) );
							break;
						}
						else if ( m == 2 )
						{
							a_nBattleItemID = def.instance.itemTable.ItemIDGet( m_PointData.EventItem(m) );
							StartCoroutine( TresureBox_Adds( a_nBattleItemID, m_PointData.EventItemNum(m) ) );
						}
						else if ( m > 2 )
						{	// ランダム
							a_ItemIdx.Add(m);
						}
					}
				}
				if ( a_ItemIdx.Count > 0 )
				{
					int nRandIdx = a_ItemIdx[UnityEngine.Random.Range(0, a_ItemIdx.Count)];
					a_nBattleItemID = def.instance.itemTable.ItemIDGet( m_PointData.EventItem(nRandIdx) );
					StartCoroutine( TresureBox_Adds( a_nBattleItemID, m_PointData.EventItemNum(nRandIdx) ) );
				}
				break;
			case NEvent.eType.ichi_naru:
			case NEvent.eType.soul:
				// 欠片ドロップ
				int a_nCatID;
				if ( !string.IsNullOrEmpty( m_PointData.EventItem(0) ) &&
					BonusKakeraDecided_Get( out a_nCatID ) )
				{
					TreasureBox_AddKakera( a_nCatID, 1 );
				}
				break;
			case NEvent.eType.hell:
				// a_nBattleItemID still holds the bonus battle item chosen above (0 in raids), so
				// points are granted only when that drop was the event point item.
				if ( a_nBattleItemID == def.c_EventPointItemID )
				{	// 呪毒ドロップ
					// とりあえず１００ダアップ
					int a_nPoint = 100;
					// 呪毒のアップ数を決定
					int nType = 1;
					// Roll 0-99: 80 and above (20%) picks slot 3, 50-79 (30%) slot 2, and the rest
					// (50%) slot 1. The slot's text is parsed as the point amount, with 100 kept
					// when the slot is empty.
					int nRand = Random.Range(0, 100);
					if ( nRand >= 80 ) nType = 3;
					else if ( nRand >= 50 ) nType = 2;
					if ( !string.IsNullOrEmpty(m_PointData.EventItem(nType)) )
					{
						a_nPoint = int.Parse(m_PointData.EventItem(nType));
					}
					GameInfo.instance.currentEventPoints.Add( a_nPoint );
					m_nEventPointNum = a_nPoint;
				}
				break;
			}
		}
		
		int a_nCoin, a_nCoinBonus, a_nCoinUpRate;
		int a_nExp, a_nExpBonus, a_nExpUpRate;
		// Final totals are fixed only after every drop above, though none of those drops changes
		// coins or experience.
		Exp_FinalGet( out a_nExp, out a_nExpBonus, out a_nExpUpRate );
		m_nExpFinal = a_nExp + a_nExpBonus;
		
		Coin_FinalGet( out a_nCoin, out a_nCoinBonus, out a_nCoinUpRate );
		m_nCoinFinalNum = a_nCoin + a_nCoinBonus;
	}
	
	/// <summary>
	/// 可変配列設定（PublicのTableで）
	/// </summary>
	private void	TreasureBox_Init()
	{	// treasure
		if ( GameInfo.instance.currentGetItems == null )
		{
			GameInfo.instance.currentGetItems = new List<int>();
		}
		if ( GameInfo.instance.currentGetItemValues == null )
		{
			GameInfo.instance.currentGetItemValues = new List<int>();
		}
		
		// Rebuilds the treasure box from items carried in GameInfo. Items below 10000 use their
		// table rarity and fragments use 0. Raid battles leave the box untouched.
		if ( !m_bRaidEventBattle )
		{
			foreach ( int itemID in GameInfo.instance.currentGetItems )
			{
				if ( itemID < 10000 )
				{
					ItemTable.Data ItemData = def.instance.itemTable.table[itemID];
					m_TreasureBox.Add( ItemData.Rair );
				}
				else
				{
					m_TreasureBox.Add( 0 );
				}
			}
			m_TreasureBox.ResetPosition(false);
		}
	}
	
	IEnumerator TresureBox_Adds( int p_nItemID, int p_nItemNum )
	{
		// A count below 1 still drops one item.
		if ( p_nItemNum < 1 )
			p_nItemNum = 1;
		// アイテムをドロップに
		for ( int i = 0; i < p_nItemNum; i++ )
		{
			Item_Get( p_nItemID );
		}
		ItemTable.Data a_ItemData = def.instance.itemTable.table[p_nItemID];
		for ( int i = 0; i < p_nItemNum; i++ )
		{
			m_TreasureBox.AddFrom( a_ItemData.Rair, enemyField.transform );
			yield return 0;
		}
	}
	
	private void	TreasureBox_Add( int p_nItemID )
	{
		// アイテムをドロップに
		Item_Get( p_nItemID );
		// 宝箱演出
		ItemTable.Data a_ItemData = def.instance.itemTable.table[p_nItemID];
		m_TreasureBox.AddFrom( a_ItemData.Rair, enemyField.transform );
	}

	private void	TreasureBox_AddKakera( int p_nCatID, int p_nKakeraRate )
	{
		// アイテムをドロップに
		Kakera_Get( p_nCatID, p_nKakeraRate );
		// 欠片宝箱演出
		m_TreasureBox.AddFrom( 0, enemyField.transform );
	}
#endregion
	
#region HeaderItemButton

	private void	HeaderItemButton_Init()
	{
		CommonUI.instance.header.DiaCoinButton_Enable(false);
		HeaderItemButton_Close(true);
		HeaderItemButton_Enable( false );
	}
	
	public void HeaderItemButton_Enable( bool p_bEnable )
	{
		CommonUI.instance.header.ItemSlot_Enable( p_bEnable );
	}

	private void	HeaderItemButton_Open()
	{
		// When items are blocked the slot is not opened, but the press handler is still attached,
		// so a press shows the not-yet-usable message.
		if ( !m_bCantUseItemBox )
		{
			CommonUI.instance.header.ItemSlot_Open( true, onHeaderItemButtonDidPush, false );
		}
		else
		{
			CommonUI.instance.header.onItemButtonDidPush = onHeaderItemButtonDidPush;
		}
	}
	
	private void	HeaderItemButton_Close( bool p_bAnim = true )
	{
		CommonUI.instance.header.ItemSlot_Close( p_bAnim, true );
	}

	private bool Message_DontUseItem( ItemTable.Data p_ItemData )
	{
		/// @brief リールスピード操作
		bool	a_bDontUse = true;

		if ( p_ItemData.Effect_type == obvitro.consts.eEFFECT.REEL_SLOW )
		{
			// A slow-reel item counts as usable only if some player reel still spins at exactly
			// the normal speed of 360 * c_ReelRPS degrees per second. The float comparison is
			// exact.
			for ( int i = 0; i < m_ReelManagerPlayer.reelNum; i++ )
			{
				Reel	reel		= m_ReelManagerPlayer.Reel_Get(i);
				float	fSpeedNormal	= 360.0f * def.c_ReelRPS;

				if ( fSpeedNormal == reel.fRXVS )
				{	// 通常速度のリールがあれば使用できる
					a_bDontUse = false;
					break;
				}
			}
			if ( a_bDontUse )
			{
				string a_Message = string.Format( Localization.Get("consumption_item_dont_use"), p_ItemData.Dispname );
				BattleMessage.MessageData a_MessageData = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.HIGH, a_Message, BattleMessage.eWinSize.L, Color.white );
				StartCoroutine( BattleMessage.instance.LabelUpdate(a_MessageData) );
			}
		}
		else
		{
			// Every effect other than REEL_SLOW is treated as usable.
			a_bDontUse = false;
		}

		return a_bDontUse;
	}
	
	private void	onHeaderItemButtonDidPush( int p_nIndex, HeaderItem p_HeaderItem )
	{
		TADebug.Log( eTAG, "onHeaderItemButtonDidPush " + p_nIndex );
		// Ignores presses while another skill or item is already running.
		if ( m_bSkillActive ) 
		{
			return;
		}
		if ( p_HeaderItem == null || CommonUI.instance.header.ItemSlot_Get(p_nIndex) == null ) 
		{
			return;
		}
		// The tutorial hook fires before the blocked-item check, so it runs even when the item
		// cannot be used yet.
		if ( onTutoHeaderItemSlotDidPush != null )
		{	// チュートリアル
			onTutoHeaderItemSlotDidPush();
			onTutoHeaderItemSlotDidPush = null;
		}
		if ( m_bCantUseItemBox )
		{
			string a_Message = Localization.Get( "scn_battle_no_yet_use_item" );
			DialogHelper.InstantMessage( a_Message );
			return;
		}
		
		int a_nItemID = p_HeaderItem.NItem.itemID;
		if ( !def.instance.itemTable.table.ContainsKey( a_nItemID ) )
		{
			return;
		}
		ItemTable.Data a_ItemData = def.instance.itemTable.table[ p_HeaderItem.NItem.itemID ];
		// Despite its name, a_bUse is true when the item cannot be used; the message was already
		// shown.
		bool a_bUse = Message_DontUseItem( a_ItemData );
		if ( a_bUse )
		{
			return;
		}
		if ( !def.instance.skillTable.tableByName.ContainsKey(a_ItemData.Skill) )
		{
			return;
		}
		SkillTable.Data a_SkillData = def.instance.skillTable.tableByName[ a_ItemData.Skill ];
		NItem a_Item = p_HeaderItem.NItem;
		SkillItemData a_Skill = new SkillItemData( a_SkillData, a_Item.itemID, a_Item.mixLevel );

		// Set before the dialog opens so further presses are ignored while it is up. The cancel
		// tags route to SkillEnd, and any other tag leaves this flag unchanged.
		m_bSkillActive = true;
		DialogItemDetail dlg = DialogItemDetail.Create( DialogItemDetail.eButtonType.USE_IN_BATTLE, a_ItemData.ID, null, (Dialog p_Dialog, string p_ButtonTag) =>
			{
				// The button action runs only after the dialog finishes closing.
				p_Dialog.Close( true, (Dialog p_Dlg) => 
					{
						if ( p_ButtonTag == "use" ) 
						{
							if ( onTutoUseItemDidPush != null )
							{	// チュートリアル
								onTutoUseItemDidPush();
								onTutoUseItemDidPush = null;
							}
							ConsumeItemSkill_Exec( a_Skill, a_ItemData, false, p_nIndex );
						}
						else if ( p_ButtonTag == "close" || p_ButtonTag == "cancel" || p_ButtonTag == "no" ) 
						{
							SkillEnd();
						}

					});
			});
		dlg.Open();
	}
#endregion

	private void Awake()
	{
		// Matched by the removal in OnDestroy, so the debug draw delegate does not outlive the
		// scene.
		TADebug.GUIDrawDelegateAppend( eTAG, OnGUITest, 1 );
	}

	private void OnDestroy()
	{
		TADebug.Log( eTAG, "OnDestroy" );
		TADebug.GUIDrawDelegateRemove( OnGUITest );
	}
	
#region COMMAND_EXEC
	public IEnumerator PlayerItemCommand_CreateAndExec( int p_nExeIndex, SkillItemData p_SkillData, BattleCommand.eCmdType p_CmdType, string p_ItemName, System.Action<bool> p_CallBack, bool p_bNewInstance = false )
	{
		// Marks a skill as running and hides the press-to-start prompt for as long as the command
		// lasts.
		m_bSkillActive = true;
		m_PressToStart.SetActive( false );
		// 実行前に、無敵を解除
		Disable_Exec();
		// Target flags come from the current enemy indices and the skill's target and range
		// settings.
		List<int> a_nEnemyList = Enemy_GetIndexList();
		int a_nTargetFlag = PlayerTarget_Check( obvitro.consts.eAIAct.SKILL, a_nEnemyList, p_nExeIndex, 
			p_SkillData.Effect_target, p_SkillData.Effect_range );
		BattleCommand a_BC = BattleCommand.Create( "BattleCommand" );
		// The player's shared BattleCommand is used unless p_bNewInstance asks for the separately
		// created one.
		if ( !p_bNewInstance ) { a_BC = m_BattleCommandPlayer; }
		a_BC.PlayerSkillCommand_Create( p_SkillData, p_nExeIndex + m_nCatWorkStart, a_nTargetFlag, false );
		CatBattle a_Cat = m_CatCharList[ p_nExeIndex ];
		bool	a_bUseCancel = false;
		yield return StartCoroutine( a_BC.BattlePlayerSkillCommand_Exec( this, a_Cat.work, p_CmdType, (bool p_bUseCancel) =>
				{
					a_bUseCancel = p_bUseCancel;
				}, p_ItemName ));
		// The callback gets the cancel flag reported by the command, and only after the whole
		// command coroutine has finished.
		p_CallBack( a_bUseCancel );
		yield return 0;
	}
#endregion
}
