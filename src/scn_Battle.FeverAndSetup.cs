/*
 * Sets up the battle scene and handles combo bonuses and fever points for scn_Battle. Start runs
 * as a coroutine: it waits for common initialisation, picks a background bundle, waits for the
 * bundles to load, and then calls the init helpers in a fixed order before building the joint
 * enemy-then-cat lists and the header UI. Fever points live in GameInfo, and the Fever_ methods
 * read and write them there. FeverSign_Check compares the current points with the last announced
 * amount to choose a threshold effect. onPlayerReelStoppedAll turns the combo cell and combo count
 * into an etc-table row and grants that row's rewards one after another.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// scn_Battle
public partial class scn_Battle : SceneBase
{
	// Use this for initialization
	IEnumerator Start()
	{
		// Revival cards start from zero in each battle; combo bonuses in onPlayerReelStoppedAll
		// add to this count.
		GameInfo.instance.revivalCard = 0;
		
		//--------------
		
		bool wait = true;
		// The callback only clears the flag, and the loop below yields one frame at a time until
		// it does, so no scene setup runs before CommonInit reports completion.
		def.CommonInit(defSystem.Scene.BATTLE, delegate() {
			wait = false;
		});
		while( wait ){ yield return 0; }
		
		// One more frame passes after common init completes before scene setup starts.
		yield return 0;
		
		//--------------

		
		m_bCantUseItemBox = false;
		 
		// 戦闘中アイテム使用トーストをまだクリアしていない時ならば不可にする.
		if((TutoHelper.instance.isCompleted(TutoHelper.eTuto.t019)==true) && (TutoHelper.instance.isCompleted(TutoHelper.eTuto.t020)==false))
		{
			// The item box is locked only while tutorial t019 is completed and t020 is not.
			m_bCantUseItemBox = true;	
		}

		// 背景指定.
		int nBgType = 0;
		// Without map data, or in a debug battle set (no map point), background 0 is used and m_PointData is left unset.
		if(GameInfo.instance.currentMapData!=null && !GameInfo.instance.isDebugBattleSet)
		{
			// The area's background is the default and the point's background overrides it unless
			// it is -1; for example, area BG 2 with point BG -1 gives 2, and point BG 4 gives 4.
			m_PointData = GameInfo.instance.currentMapData.areaList[GameInfo.instance.currentAreaNo].pointList[GameInfo.instance.currentPointNo];
			nBgType = GameInfo.instance.currentMapData.areaList[GameInfo.instance.currentAreaNo].BG;
			int nBgTypeOfPoint = m_PointData.BG;
			if(nBgTypeOfPoint!=-1) 
			{
				nBgType = nBgTypeOfPoint;
			}
		}
		
		// リマッチ
		m_bRematch = false;
		// A rematch is any battle in an area whose status is already CLEARED.
		if(GameInfo.instance.myInfo.AreaOpenInfo_Get(GameInfo.instance.currentMapNo,GameInfo.instance.currentAreaNo)==MapTable.eAREASTAT.CLEARED)
		{
			m_bRematch = true;
		}
		
		// レイドバトル背景.
		m_bRaidEventBattle = HotdogUtils.instance.EventRaidBattleCheck();
		if( m_bRaidEventBattle )
		{
			// A raid battle replaces whatever area or point background was chosen above.
			nBgType = 6;		// ( バトル背景は一つに絞る )
		}

		// シーン情報初期化.
		string BGAssetBundle = string.Format("battlebg{0:D2}", nBgType);
		// The type is formatted with two digits, so type 7 gives "battlebg07"; if that bundle is
		// not in the catalog, background 0 and "battlebg00" are used instead.
		if(!HotdogAssetBundleLoader.existsInCatalog(BGAssetBundle))
		{
			nBgType = 0;
			BGAssetBundle = string.Format("battlebg{0:D2}", nBgType);
		}
		
		string[] AssetBundles = new string[]{
			// キャラチップ等 
			"monster",
			
			// 背景
			BGAssetBundle,
		};
		
		// The same wait flag is reused; the load result is ignored, so setup continues whether or
		// not the load succeeded.
		wait = true;
		HotdogAssetBundleLoader.LoadAsync( AssetBundles, delegate (bool stat) {
			wait = false;
		});
		while( wait ){ yield return 0; }

		//---------------------

		m_nCoinNum = 0;
		m_nCoinUp = 0;
		m_nEventCoinNum = 0;
		m_nExp = 0;
		m_nExpUp = 0;
		m_nBonusItemGetRateUp = 0;
		m_bReelStart = false;
		// The event LP multiplier starts at 1, while the other per-battle counters start at 0.
		m_nEventLPUp = 1;
		m_nEventPointNum = 0;
		

		
		m_GetItems = new List<int>();
		m_GetItemValues = new List<int>();
		m_GetCats = new List<int>();

		// The order matters: Scene_Init creates catField, mSlotBase and m_PressToStart, which
		// Cat_Init and the rest of Start use, and Player_Init creates m_PlayerWork, which Cat_Init
		// reads.
		Scene3D_Init( BGAssetBundle, nBgType );
		Scene_Init();
		Tutorial_Init();
		AttackOrder_Init();
		Player_Init();
		Fever_Init();
		Cat_Init();
		TADebug.Log(eTAG, "GameInfo.instance.currentBattleSetName = " + GameInfo.instance.currentBattleSetName);
		// Enemy_Init fills m_EnemyCharList and m_EnemyWorkList, which the no-enemy flag and the
		// joint lists below depend on.
		Enemy_Init(GameInfo.instance.currentBattleSetName);

		// keystonesの効果で敵が出現しない戦闘
		m_bNoEnemy = (m_EnemyCharList.Count == 0);

		ReelManager_Init();

		// システムからの付与情報処理（本来はUpdateで回すべきではない処理）
		StartCoroutine(SP_Update(0, false));

		// スロット更新中をトータルで管理したいので、今回は配列を作成する.
		m_JoinCharList = new List<BaseBattle>();
		// Enemies are added before cats, so in the joint lists the cats follow all enemies.
		foreach( EnemyBattle EB in m_EnemyCharList )
		{
			m_JoinCharList.Add(EB);
		}
		foreach( CatBattle PB in m_CatCharList )
		{
			m_JoinCharList.Add(PB);
		}

		// 戦闘シーン内の全てのキャラワーク.
		m_JoinWorkList = new List<BattleCharWork>();
		m_JoinWorkList.AddRange(m_EnemyWorkList);
		m_JoinWorkList.AddRange(m_CatWorkList);
		// Cat works begin at the enemy count; with 3 enemies and 4 cats, the cats occupy joint
		// indices 3 to 6.
		m_nCatWorkStart = m_EnemyWorkList.Count;

		int nIndex = 0;
		foreach( BattleCharWork AWork in m_JoinWorkList )
		{
			// Each work records its own position in m_JoinWorkList.
			AWork.joinWorkIndex = nIndex;
			nIndex++;
		}
		
		

		// ゲーム開始時の小計.
		if(m_bRaidEventBattle == false)
		{
			// Shows the coins earned before this battle; a list of {120, 80} displays 200.
			// Experience below is summed the same way.
			if(GameInfo.instance.currentGetCoins!=null)
			{
				int Coin = 0;
				foreach(int num in GameInfo.instance.currentGetCoins)
				{
					Coin += num;
				}
				mSlotBase.labelCoinNum.text = Coin.ToString();
			}

			if(GameInfo.instance.currentGetExps!=null)
			{
				int Exp = 0;
				foreach(int num in GameInfo.instance.currentGetExps)
				{
					Exp += num;
				}
                mSlotBase.labelExpNum.text = Exp.ToString();
			}
		}
		// レイドバトルの場合は、HPを最大値まで回復させる.
		else
		{
			// Adding the full maximum HP restores HP to its maximum at the start of a raid battle.
			CommonUI.instance.header.HP_Add( CommonUI.instance.header.HPMax_Get() );
		}

		// スロットヘッダー：アイテムボタンの初期化.
		HeaderItemButton_Init();

		CommonUI.instance.header.Open( true );
		CommonUI.instance.header.DiaCoinButton_Enable( false );
		CommonUI.instance.header.ItemSlot_Enable( false );	// 戦闘開始時は、使用不可にすし、演出が終わったら演出が更新する.
		CommonUI.instance.header.ItemSlot_Close( false, true );
		CommonUI.instance.header.ItemSlot_PleaseEnable( false );
		
		// The bundles are unloaded only after every prefab that needs them has been instantiated
		// above.
		HotdogAssetBundleLoader.Unload(AssetBundles);
		
		m_bInitialized = true;
		m_bSkillActive = false;

		// The timer display starts disabled; SkillStart sets this flag again.
		m_bLeftTimeDisable = true;
		
		// 所持リバイバル数を表示.
		prefStageHeal = ResourceManager.PrefabLoadAndInstantiate("Game/StageClearHeal", new Vector3(40, -50, 0), PanelManager.instance.alignmanHigh.alignTop.transform, false);
		if(prefStageHeal!=null)
		{
			// The revival counter prefab is created hidden.
			prefStageHeal.SetActive(false);
		}
		
		//=================================================
		// オートボタンを生成する.
		//=================================================
		if( TutoHelper.instance.isCompleted( TutoHelper.eTuto.t099 ) )
		{
			// The auto button exists only after tutorial t099 is completed; if its LabelSp or
			// Label child is missing, the button is hidden and gets no click handler.
			GameObject prefAutoButton = ResourceManager.PrefabLoadAndInstantiate("Common/ButtonTemplate", new Vector3(240,490,0), PanelManager.instance.alignmanMid.alignBottom.transform, false);
			m_AutoButton = prefAutoButton.GetComponent<UIButtonTween>();
			Transform LabelSp = GameUtils.FindChildRecursive(prefAutoButton.transform, "LabelSp");
			Transform Label   = GameUtils.FindChildRecursive(prefAutoButton.transform, "Label");
			if( LabelSp!=null && Label!=null )
			{
				LabelSp.gameObject.SetActive(false);
				Label.gameObject.SetActive(true);
				
				m_AutoButton.onClickEventSet( this, "onAutoButtonDidPush", "autoBattle" );                
				AutoButtonTextChange();
			}else{
				prefAutoButton.SetActive(false);
			}
		}
		
		//=================================================
		
		MenuBg.instance.Set( MenuBg.eType.None, 0.0f, null );
		
		//=================================================
		// バトル前のリール減速入力.
		//=================================================
		if(((GameInfo.instance.DurationSkillName!=null)&&(GameInfo.instance.isDebugBattleSet==false)))
		{
			// Each non-empty skill name applies Reel_Slow to all cats; the first name missing from
			// the skill table ends the loop, so later names are skipped.
			foreach( string SkillName in GameInfo.instance.DurationSkillName )
			{
				if(string.IsNullOrEmpty(SkillName)==false)
				{
					Dictionary<string, SkillTable.Data> SkillTable = def.instance.skillTable.tableByName;
					if(SkillTable.ContainsKey(SkillName)==false)
					{
						break;
					}
					SkillTable.Data Skill = SkillTable[SkillName];
					
					m_BattleCommandPlayer.Reel_Slow( Skill, m_CatCharList );
				}
			}
		}
		
		//=================================================

		// 敵が最初に出現した際のターンカウント更新（ここはEnemy_Init()の共通部にしないための処理）
		foreach( EnemyBattle Enemy in m_EnemyCharList )
		{
			// Each enemy's turn count is updated once here when it first appears.
			Enemy.Turn_Update(false);
		}
		
		// The state machine starts from None with Init queued next, and its frame and time
		// counters are zeroed.
		m_StateNext = eState.Init;
		m_State		= eState.None;
		m_nSw = 0;
		m_nFrame = 0;
		m_Time = 0.0f;
		m_TotalTime = 0.0f;
	}

	#region コンボボーナス.
	//-------------------------------------
	// プレイヤー部分からコルーチンで呼び出される関数.
	//-------------------------------------
	public IEnumerator onPlayerReelStoppedAll( List<string> p_ReelPictNames )
	{
		// Every reward defaults to zero or empty, so a combo cell with no table row grants
		// nothing.
		int nFever = 0;
		int nCoin = 0;
		int nGachaN = 0;
		int nGachaR = 0;
		int nGachaS = 0;
		int nReviveItem = 0;
		string Item = string.Empty;
		int nTreasureUp = 0;
		int nHPHeal = 0;
		
		int nCombo = m_ReelManagerPlayer.comboAnimData.nCount;
		string ComboCell = m_ReelManagerPlayer.comboBonusData.reel.Name;

		if(c_BonusReels.ContainsKey(ComboCell)==true)
		{
			// The row key is the cell's prefix from c_BonusReels followed by the combo count; a
			// count of 4 appends "4". Columns 1 to 9 hold fever, coins, the three card counts,
			// revival cards, item, treasure rate and heal percent.
			string Tbl = string.Format( "{0}{1}", c_BonusReels[ComboCell], nCombo );
			if(def.instance.etcTable.table.ContainsKey(Tbl)==true)
			{
				EtcTable.Data BonusTable = def.instance.etcTable.table[Tbl];
				nFever  = BonusTable.Int(1);
				nCoin   = BonusTable.Int(2);
				nGachaN = BonusTable.Int(3);
				nGachaR = BonusTable.Int(4);
				nGachaS = BonusTable.Int(5);
				nReviveItem = BonusTable.Int(6);
				Item    = BonusTable.Str(7);
				nTreasureUp = BonusTable.Int(8);
				nHPHeal = BonusTable.Int(9);
			}
		}

		// コンボボーナスFP.
		if(nFever>0)
		{
			TADebug.Log( eTAG, "コンボボーナス・FP = " + nFever );
			this.Fever_Add( nFever );
		}
		
		// コンボボーナスコイン.
		if(nCoin>0)
		{
			TADebug.Log( eTAG, "コンボボーナス・コイン = " + nCoin );
			
			// For these three cells the table value acts as a percentage of the target enemy's
			// level; a value of 250 against level 12 gives 2.5 × 12 = 30 coins, and any result
			// below 1 becomes 1.
			if(ComboCell == "ハズレ" || ComboCell == "コイン" || ComboCell == "コインBOX" )
			{
				// レベルで大きく倍率が掛かってしまう（レベルの100分率掛ける）を適応する.
 				// =ROUNDDOWN( $D97 * B101 * 0.01, 0 )
				float rev = nCoin * 0.01f;
				nCoin = Mathf.FloorToInt( rev * targetEnemy.work.nLevel );
				if( nCoin <= 0 ){ nCoin = 1; }
			}
			
			// コインの獲得.
			SoundHelper.instance.SePlay(SoundHelper.eNo.se_payout_coin_little);
			
			// The cat at the combo's end index anchors the coin effect, and the coin animation
			// coroutine is awaited before the next reward is handled.
			CatBattle cat = m_CatCharList[m_ReelManagerPlayer.comboAnimData.nEndIndex];

			#region コインゲットパーティクル.
			Transform parent = cat.reel.transform;

			if ( def.instance.fxTable.table.ContainsKey( "コイン宝箱" ) ) {
				FxDraw Effect = FxDraw.Create( def.instance.fxTable.table[ "コイン宝箱" ], parent, Vector3.zero );
				float Wait = GameUtils.ParticleResumeTime_Get( Effect.gameObject );
			}
			#endregion
			
			// コインを宝箱から飛び出させる！.
			yield return StartCoroutine( CoinGet_Anim( nCoin, cat ) );
		}

		// HP回復.
		if(nHPHeal>0)
		{
			CatBattle cat = m_CatCharList[m_ReelManagerPlayer.comboAnimData.nEndIndex];
			Transform parent = cat.draw.attrIcon.transform;
			SoundHelper.instance.SePlay( SoundHelper.eNo.se_reel_heal );

			// HP is added halfway through the heal particle's duration.
			GameObject Effect = FxDraw.Create( def.instance.fxTable.table[ "回復" ], parent, Vector3.zero ).gameObject;
			float Wait = GameUtils.ParticleResumeTime_Get( Effect );
			yield return new WaitForSeconds( Wait / 2 );
			
			// The heal is a percentage of maximum HP; with a maximum of 1200 and a value of 5 that
			// is 60, floored, with a minimum of 1.
			float fHeal = (CommonUI.instance.header.HPMax_Get() * (nHPHeal * 0.01f));
			if(fHeal<=0.0f){ fHeal = 1.0f; }
			CommonUI.instance.header.HP_Add( Mathf.FloorToInt( fHeal ), cat, true );
		}
		
		// 復活アイテム.
		if(nReviveItem>0)
		{
			GameInfo.instance.revivalCard += nReviveItem;
			// The card count rises at once, and the animation runs without being awaited;
			// RevivalCard_Anim refreshes the visible counter only when it finishes.
			StartCoroutine(RevivalCard_Anim());
		}

		// 「マネキカード」獲得.
		if(nGachaN>0)
		{
			TADebug.Log( eTAG, "コンボボーナス・マネキ = " + nGachaN );
		}
		// Each card adds one entry through TreasureBox_Add, so a count of 3 makes three calls.
		for( int n=0; n<nGachaN; n++ )
		{
			int nItemID = def.instance.itemTable.ItemIDGet( "マネキカード" );
			TreasureBox_Add( nItemID );
		}

		// 「レアマネキカード」獲得.
		if(nGachaR>0)
		{
			TADebug.Log( eTAG, "コンボボーナス・レアマネキ = " + nGachaR );
		}
		for( int n=0; n<nGachaR; n++ )
		{
			int nItemID = def.instance.itemTable.ItemIDGet( "レアマネキカード" );
			TreasureBox_Add( nItemID );
		}

		// 「激レアマネキカード」獲得.
		if(nGachaS>0)
		{
			TADebug.Log( eTAG, "コンボボーナス・激レアマネキ = " + nGachaS );
		}
		for( int n=0; n<nGachaS; n++ )
		{
			int nItemID = def.instance.itemTable.ItemIDGet( "激レアマネキカード" );
			TreasureBox_Add( nItemID );
		}

		// アイテム.
		if(string.IsNullOrEmpty(Item)==false)
		{
			int nItemNum = 1;
			// A value written as "name@N" grants N copies of the named item, so "@3" gives three
			// calls. Without '@' one copy is granted, and if N fails to parse, TryParse sets the
			// count to 0 and nothing is added.
			int ch = Item.IndexOf('@');
			if(ch!=-1)
			{
				string NumStr = Item.Substring(ch+1);
				int.TryParse( NumStr, out nItemNum );				// 最大獲得量.
				Item = Item.Substring(0,ch);		// リールのセル名.
			}
			int nItemID = def.instance.itemTable.ItemIDGet( Item );
			for( int n=0; n<nItemNum; n++ )
			{
				TreasureBox_Add( nItemID );
			}
		}
		
		// 宝箱レートアップ.
		m_nBonusItemGetRateUp += nTreasureUp;
		if(nTreasureUp>0)
		{
			TADebug.Log( eTAG, "コンボボーナス・宝箱UP = " + nTreasureUp + " => " + m_nBonusItemGetRateUp );
		}
	}

	// 蘇生カードの増減をアニメ表示.
	public IEnumerator RevivalCard_Anim()
	{
		// A copy of the card prefab appears enlarged at the top of the screen, then moves to the
		// persistent card icon while shrinking to normal scale. Its count label then fades out and
		// the copy is destroyed.
		RevivalCard CardItem = Instantiate( prefRevivalCard );

		GameUtils.AttachChild( PanelManager.instance.alignmanMid.alignTop.gameObject, CardItem.gameObject, new Vector3(0,-568,0) );
		CardItem.transform.localScale = new Vector3( 1.5f, 1.5f, 1.0f ); 
		yield return new WaitForSeconds(0.75f);

		// 蘇生カードアイコンの位置まで移動.
		iTween.MoveTo( CardItem.gameObject,
			iTween.Hash(
				"x", m_RevivalCard.transform.localPosition.x,
				"y", m_RevivalCard.transform.localPosition.y,
				"islocal", true,
				"time", 1.0f
			)
		);
		// One frame passes between starting the move tween and the scale tween.
		yield return 0;
		
		iTween.ScaleTo( CardItem.gameObject,
			iTween.Hash(
				"x", 1.0f,
				"y", 1.0f,
				"time" , 1.0f
			)
		);

		yield return new WaitForSeconds(1);
		
		// フェードアウト.
		yield return StartCoroutine(GameUtils.AlphaAnim( CardItem.countLabel.color, 0.2f, 1, 0, delegate( Color p_Color ) {
			CardItem.countLabel.color = p_Color;
		}));

		// The persistent icon's count is refreshed only after the flying copy is gone.
		Destroy(CardItem.gameObject);
		
		m_RevivalCard.CountUpdate();
		
		yield return 0;
	}
	
	#endregion

	/// <summary>
	/// Counts runs of exactly p_nRepeatNum adjacent equal names, so longer runs do not count. For
	/// [A,A,B,B,B] with 2: the A pair counts at the change to B, and the run of three B ends with
	/// nSame 2, which is not 1, so the result is 1. With p_PictName set, only runs of that name
	/// grow, and an equal pair of any other name closes the current run.
	/// </summary>
	private int SP_ReelRepeatNum( List<string> p_ReelPictNames, int p_nRepeatNum, string p_PictName = null ) {
		int nNum = 0;
		int nSame = 0;
		
		for ( int i = 0; i < p_ReelPictNames.Count - 1 ; i++ ) {
			if ( p_ReelPictNames[ i ] != p_ReelPictNames[ i + 1 ] ) {
				if ( nSame == p_nRepeatNum - 1 ) {
					nNum++;
				}
				
				nSame = 0;
			} else if ( p_PictName == null || p_ReelPictNames[ i ] == p_PictName ) {
				nSame++;
			} else {
				if ( nSame == p_nRepeatNum - 1 ) {
					nNum++;
				}

				nSame = 0;
			}
		}
		
		// 同じ物で埋まっている場合は成立.
		string FirstValue = string.Empty;
		foreach( string Line in p_ReelPictNames )
		{
			if( FirstValue == string.Empty ){ FirstValue = Line; continue; }
			if( FirstValue != Line )
			{
				FirstValue = string.Empty;
				break;
			}
		}
		// When every entry is the same, nSame becomes the list length minus one, so a list of exactly
		// p_nRepeatNum equal names counts as one run.
		if( FirstValue != string.Empty )
		{
			nSame = p_ReelPictNames.Count - 1;
		}
		
		// A run that reaches the end of the list is checked here, because the loop closes a run
		// only when it meets a change.
		if ( nSame == p_nRepeatNum - 1 ) {
			nSame = 0;
			nNum++;
		}
		
		return nNum;
	}
	
	#region フィーバ―.
	
	public void Fever_Init()
	{
		m_bFever = false;
	}
	/// <summary>
	/// Counts one more fever execution in GameInfo and clears the scene's fever flag.
	/// </summary>
	public void FeverExec_Add()
	{
		GameInfo.instance.FeverExec_Increment();
		m_bFever = false;
	}
	
	/// <summary>
	/// Fever_Add.
	/// GameInfo.instance.FeverCount += p_nAddFP;
	/// </summary>
	/// <param name="p_nAddFP">P_n add F.</param>
	public void Fever_Add(int p_nAddFP=1)	// 増減する人（1だろうが100だろうが）渡された値をそのまま、貯めている値に加算する.
	{
		GameInfo.instance.FeverCount_Add(p_nAddFP);
	}
	
	/// <summary>
	/// The Fever_Add.
	/// リルの図柄から、表記されている指定分量を加算する.
	/// </summary>
	/// <param name="p_ReelPictName">P_reel picture name.</param>
	public void Fever_Add(string p_ReelPictName)	// リール名から、リールマスター.
	{
		// Fever points from reel symbols are ignored unless the BattleFever feature is unlocked,
		// except in debug mode.
		if( !GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.BattleFever ) && !GameInfo.instance.isDebug ) 
		{
			// フィーバー機能解放フラグがない時は加算させない（デバッグ時を除く）.
			return;
		}
		
		// リールの図柄を取得する.
		// 図柄名から、必要な更新情報を拾ってくる.
		int nFP = def.instance.reelTable.tableByName[p_ReelPictName].Fever;

		// 0の場合は、処理コスト内でカットする.
		if( nFP == 0 ) { return; }
		
		// The symbol's Fever value from the reel table goes through the int overload into
		// GameInfo.
		Fever_Add( nFP );
	}
	
	/// <summary>
	/// The Fever_ Get.
	/// </summary>
	/// <returns>The fever.</returns>
	public int Fever_Get()
	{
		// Fever points are held in GameInfo, not on this scene.
		return GameInfo.instance.FeverCount_Get();
	}
	
	public int FeverAnnounce_Get()
	{
		return GameInfo.instance.FeverAnnounceCount_Get();
	}
	
	public void FeverAnnounce_Set( int p_nFP )
	{
		GameInfo.instance.FeverAnnounceCount_Set(p_nFP);
	}
	
	// FPが規定値を超えているかを調べる.
	public IEnumerator FeverSign_Check()
	{
		int nFever = Fever_Get();
		int nFeverAnnounce = FeverAnnounce_Get();
		int nFeverMax = FeverMax_Get();

		string PrefabName = "Particle/P_fever_sign0";
		
		float fWait = 0.0f;

		Transform parent = PanelManager.instance.alignmanMid.alignCenter.transform;
		GameObject effect = null;
		
		bool bView = false;
		SoundHelper.eNo SeNo = SoundHelper.eNo.Dummy;
		int nType = 0;

		// With a maximum of 100 the stages are 70, 80 and 90. Each stage needs the current points
		// at or above its threshold and the last announced amount inside the band just below it.
		if( nFever >= Mathf.FloorToInt(nFeverMax * 0.7f) && nFeverAnnounce < Mathf.FloorToInt(nFeverMax * 0.7f) ) {
			bView = true;
			SeNo = SoundHelper.eNo.se_fever_notice1;
			nType = 1;
		}else
		if( nFever >= (int)(nFeverMax * 0.8) && nFeverAnnounce >= Mathf.FloorToInt(nFeverMax * 0.7f) && nFeverAnnounce < Mathf.FloorToInt(nFeverMax * 0.8f) ) {
			bView = true;
			SeNo = SoundHelper.eNo.se_fever_notice2;
			nType = 2;
		}else
		if( nFever >= (int)(nFeverMax * 0.9) && nFeverAnnounce >= Mathf.FloorToInt(nFeverMax * 0.8f) && nFeverAnnounce < Mathf.FloorToInt(nFeverMax * 0.9f) ) {
			bView = true;
			SeNo = SoundHelper.eNo.se_fever_notice3;
			nType = 3;
		}
		
		if( !bView ){ yield break; }
		
		// パーティクルの表示と、音.
		effect = ResourceManager.PrefabLoadAndInstantiate(PrefabName + nType.ToString(), Vector3.zero, parent, false );
		SoundHelper.instance.SePlay(SeNo);
		// Recording the current points as announced keeps a stage from repeating. With a maximum
		// of 100, 85 points and 0 announced, stage 1 plays and 85 is stored, and a later call at
		// 85 points matches none of the three stages.
		FeverAnnounce_Set(nFever);

		// The coroutine waits for the particle's full duration before destroying it, so a caller
		// that yields on it resumes only after the effect ends.
		fWait = GameUtils.ParticleResumeTime_Get(effect);
		yield return new WaitForSeconds(fWait);
		
		Destroy(effect);
	}
	
	public int FeverMax_Get()
	{
		return GameInfo.instance.FeverCountMax_Get();
	}
	#endregion
	
	//
	private void Scene3D_Init( string p_BGAssetBundle, int p_nBgType )
	{
		// キャラチップ前に出現している（2.5D.）.
		string Scene3DName = string.Format( "Scene3D_{0:D2}", p_nBgType );
		// The prefab path is the bundle name followed by the scene name, for example
		// "battlebg03/Scene3D_03".
		string Name = string.Format( "{0}/{1}", p_BGAssetBundle, Scene3DName );
		
		// Battle2D画像が1000x960なので、4:3画像が合わない為のオフセットをかける.
		UIRoot Root = scene3DRoot.GetComponent<UIRoot>();
		// A manual height of 1136 gives an offset of (1136 − 960) / 2 = 88, so the scene sits at y
		// = −102.
		float fOffsetY = (Root.manualHeight - 960) / 2;
		Vector3	v = new Vector3( 0,-190+fOffsetY,0 );
		
		GameObject obj = ResourceManager.PrefabLoadAndInstantiate( Name, v, scene3DRoot.transform, true );
		// The model is scaled by 2048 on every axis and given a random yaw from 0 to 359 degrees.
		obj.transform.localScale = new Vector3( 2048/1,2048/1,2048/1 );
		float fRot = UnityEngine.Random.Range( 0, 360 );
		obj.transform.localRotation = Quaternion.Euler(new Vector3( 0, fRot, 0 ));
	}
	
	private void Scene_Init() {
		// The enemy root moves up by a quarter of any height above 960; a height of 1136 adds 44.
		enemyField = GameUtils.InstantiateAndAttach<EnemyField>(prefEnemyField, PanelManager.instance.alignmanLow.alignBottom.gameObject, new Vector3(0,454,0));

		// 画面の高さに合わせて敵の位置を調整する.
		Vector3 v = enemyField.enemyRoot.transform.localPosition;
		float fHeight = PanelManager.instance.uiRoot.manualHeight;
		v.y += (fHeight-960f)/4f;
		enemyField.enemyRoot.transform.localPosition = v;

		catField   = GameUtils.InstantiateAndAttach<CatField>(prefCatField, PanelManager.instance.alignmanMid.alignBottom.gameObject, new Vector3(0,388,0));

		m_ReelPlayerRoot = GameUtils.InstantiateAndAttach( prefReelPlayerRoot, PanelManager.instance.alignmanMid.alignBottom.gameObject, new Vector3( 0, 178, 0 ) );
		// The enemy reel root sits 382 units above the player reel root.
		m_ReelEnemyRoot  = GameUtils.InstantiateAndAttach( prefReelEnemyRoot,  PanelManager.instance.alignmanMid.alignBottom.gameObject, new Vector3( 0, 178+382, 0 ) );

		// キャラ属性サンプル.
		GameObject addObject = (GameObject)Instantiate(prefAttrSample);
		GameUtils.AttachChild(PanelManager.instance.alignmanMid.alignTop.gameObject, addObject, new Vector3(-270,-170,0));
		UIButtonTween Button = addObject.GetComponent<UIButtonTween>();
		Button.onClickEventSet( this, "onAttrSampleDidPush", "attrSample" );

		// 入手アイテム確認.
		m_TreasureBox = Instantiate(prefTreasureBox);
		GameUtils.AttachChild(PanelManager.instance.alignmanMid.alignTop.gameObject, m_TreasureBox.gameObject, new Vector3(290,-140,0));
		// TreasureBox_Init runs only after m_TreasureBox has been instantiated and attached.
		TreasureBox_Init();

		// 死から蘇生した回数.
		m_RevivalCard = Instantiate(prefRevivalCard);
		GameUtils.AttachChild(PanelManager.instance.alignmanMid.alignTop.gameObject, m_RevivalCard.gameObject, new Vector3(290, -210, 0));
		m_RevivalCard.Init();

		// スロットベース.
		addObject = Instantiate(prefSlotBase) as GameObject;
		GameUtils.AttachChild(PanelManager.instance.alignmanMid.alignBottom.gameObject, addObject, new Vector3(0, 0+27.5f, 0));

		mSlotBase = addObject.GetComponent<SlotBase>();
		mSlotBase.Init();
		mSlotBase.pauseButton.onClickEventSet( this, "onPauseButtonDidPush", "pause" );

		// ハート、FP、BattleTimer、予告なしの区切り画像.
		addObject = Instantiate( prefSlotSeparator ) as GameObject;
		GameUtils.AttachChild(PanelManager.instance.alignmanMid.alignBottom.gameObject, addObject, new Vector3( 0, 262+50, 0 ) );
		
		m_PressToStart = Instantiate( prefPressToStart ) as GameObject;
		GameUtils.AttachChild( m_ReelPlayerRoot, m_PressToStart, new Vector3( 0, 0, 0 ) );
		// The press-to-start prompt stays hidden until SkillStart shows it.
		m_PressToStart.SetActive( false );

		if ( def.c_bDebugInfoDraw == true ) {
			m_DebugInfoLabel = ResourceManager.PrefabLoadAndInstantiate< UILabel >( "Common/LabelTemplate", new Vector3(0,-120,0), PanelManager.instance.alignmanLow.alignTop.transform );
			m_DebugInfoLabel.alignment = NGUIText.Alignment.Right;
			m_DebugInfoLabel.color = Color.red;
		}
	}

	#region 敵味方順列管理.
	private void AttackOrder_Init() {
		m_AttackOrder = new List< int >();
	}
	private void AttackOrder_Add(int p_nIndex, bool p_bIsMonster) {
		if (p_bIsMonster == true) {
			// A monster entry stores its index and is appended; any other call inserts the value
			// 100 at the front, whatever p_nIndex is.
			m_AttackOrder.Add(p_bIsMonster ? p_nIndex : 100);
		}else{
			m_AttackOrder.Insert(0, 100);
		}
	}

	private void AttackOrder_Reset() {
		m_AttackOrder.Clear();
	}

	private int AttackOrder_Num() {
		return m_AttackOrder.Count;
	}

	private void AttackOrder_Get(int p_nOrder, out int p_nIndex, out bool p_bIsMonster) {
		int nData = m_AttackOrder[p_nOrder];
		// Values of 100 or more decode as a non-monster with index value − 100, so 100 gives index
		// 0; smaller values are monster indices.
		if (nData >= 100) {
			p_nIndex = nData - 100;
			p_bIsMonster = false;
		} else {
			p_nIndex = nData;
			p_bIsMonster = true;
		}
	}
	#endregion
	
	//
	private void Player_Init() {
		TADebug.Log( eTAG, "PlayerLevel:" + GameInfo.instance.myInfo.level );
		// m_PlayerWork must exist before Cat_Init reads its HPMaxUp condition value.
		m_PlayerWork = BattleCharWork.Create_Player();
	}

	//
	private void Cat_Init() {
		// キャット初期化
		int MapNo = GameInfo.instance.currentMapNo;
		int AreaNo = GameInfo.instance.currentAreaNo;

		// Without map data, the current map is rebuilt from the map table.
		if( GameInfo.instance.currentMapData == null ){
			GameInfo.instance.MapChange( MapNo, MapTable.Create(MapNo) );
		}
		
		NMyInfo myInfo = GameInfo.instance.myInfo;

		float wid = 107 ;
		// Centres the row of slots; if c_nPlayerReelNum were 5, the first x would be −(107 × 4 /
		// 2) − 0.5 = −214.5, and each slot then steps 107 to the right.
		Vector3 offPos = new Vector3( -(wid * (c_nPlayerReelNum-1)/2) -0.5f ,0 ,0);
		Vector3 offScale = new Vector3( 1,1,1 );

		m_CatCharList = new List<CatBattle>();
		m_CatWorkList = new List<BattleCharWork>();

		List<NCat> CatParties = new List<NCat>();
		foreach(long i in myInfo.party)
		{
			// A party value of 0 is an empty slot; UIDs with no cat entry, or with charID 0, are
			// logged and skipped.
			if( i == 0 ){ continue; }
			
			// データが無い、またはキャラIDがゼロの場合はエラー.
			if( myInfo.cats.ContainsKey(i)==true && myInfo.cats[i].charID!=0 )
			{
				NCat cat = myInfo.cats[i];
				CatParties.Add( cat );
			} else {
				TADebug.LogError( eTAG, "パーティーUIDエラー " + i );
			}
		}
		
		// キャラ生成.
		if(GameInfo.instance.helper!=null)
		{
			// 攻略中に、助っ人が呼ばれた際に1度だけSP満タンにする.
			if(GameInfo.instance.isBattleFirstPoint())
			{
				// The helper's SP is filled only at the battle's first point, and the helper is
				// appended after the party, so it takes the last index.
				GameInfo.instance.helper.SP_Add( GameInfo.instance.helper.spMax );
			}
			
			CatParties.Add( GameInfo.instance.helper );
		}

		// プレイヤー側コマンドを作成.
		m_BattleCommandPlayer = BattleCommand.Create("battleCommandPlayer");

		int num = 0;
		int ParamHpSum = 0;
		foreach(NCat NCat in CatParties)
		{
			int charID = NCat.charID;
			// num is the cat's slot index, and the same index goes to its button callbacks and its
			// work.
			CatBattle Cat = Cat_Init2(num, NCat, offPos);
			TADebug.Log( eTAG, string.Format("{0}" + "\t" + "NCat.sp:{1}" + "　" + "NCat.spMax:{2}" + "　" + "charinfo.Sp:{3}"
				, Cat.work.charInfo.DispName
				, Cat.NCat.sp
				, Cat.NCat.spMax
				, Cat.work.charInfo.Sp ));
			Cat.draw.transform.localScale = offScale;
			offPos.x += wid;

			m_CatCharList.Add(Cat);
			m_CatWorkList.Add(Cat.work);
			ParamHpSum += Mathf.FloorToInt( Cat.work.hp );

			// キャラ頭に出している情報.
			if( def.c_bDebugInfoDraw == true )
			{
				string ReelSetName = Cat.charInfo.ReelSetName_Get( NCat.charRank );
				Cat.draw.dbgLabel.text = string.Format("{6}\nLV:{0}/{5}\nHP:{1}\nA:{2}\nG:{3}\nR:{4}",
															NCat.level,
															Cat.work.hpMax, 
															Cat.work.attack, 
															Cat.work.guard, 
															ReelSetName,
															NCat.charRank,
															Cat.charInfo.Name);
			}

			num++;
		}
		
		// nilで埋め.
		for(int i = num; i < c_nPlayerReelNum; ++i) {
			CatDraw Cat = CatDraw.Create( null, null, i, 0 );
			GameUtils.AttachChild( catField.catRoot, Cat.gameObject, offPos );
			Cat.transform.localScale = offScale;
			offPos.x += wid;
		}
		
		int nHPMaxAddValue = (int)m_PlayerWork.condBaseValue_Get(BattleCharWork.eCOND.HPMaxUp);
		nHPMaxAddValue += Mathf.FloorToInt(nHPMaxAddValue * (ParamHpSum / 100.0f));
	}

	//
	private CatBattle Cat_Init2(int p_nIndex, NCat p_Cat, Vector3 p_Pos) {
		int charID = p_Cat.charID;
		int nCatRank = p_Cat.charRank;
		CatBattle Cat = CatBattle.Create(charID, nCatRank, p_Cat);

		// BattleCharWork	初期化のために必要.
		CharTable.Data charInfo = def.instance.catTable.tableList[charID];
		int nRank = p_Cat.charRank;
		CatDraw Draw = CatDraw.Create( p_Cat, charInfo, p_nIndex, p_Cat.sp );
		Draw.catButton.onClickEventSet(this, "OnCatIconDidPush", "cat", p_nIndex);
		Draw.catButton.onLongPressEventSet(this, "OnCatIconDidLongPress", "cat", p_nIndex);
		GameUtils.AttachChild( catField.catRoot, Draw.gameObject, p_Pos );
		
		BattleCharWork work = BattleCharWork.Create(charID, p_Cat, p_nIndex);

		// キャラがもつアイテム情報.
		for( int nSlotIndex=0; nSlotIndex<3; ++nSlotIndex ){
			// Three equipment slots are read; when the UID array is present, its UIDs are
			// converted to item IDs, otherwise the stored IDs are used directly.
			int nAttachedItemId = 0;
			if( p_Cat.attachItemUid != null ) {
				nAttachedItemId = GameInfo.instance.myInfo.ItemUIDToID( p_Cat.attachItemUid[nSlotIndex] );
			} else {
				nAttachedItemId = p_Cat.attachItemId[nSlotIndex];
			}
			
			NItem currentBaseItem = Draw.nitemLists[nSlotIndex];
			
			// 装備情報起動.
			work.AttachItem( currentBaseItem, nSlotIndex, nAttachedItemId );
		}

		// ワークを複製.
		Cat.workBuf[BattleCharWork.eWorkIndex.SEND_WORK] = work;
		// SEND_WORK is the same object that Cat.work points to, while the other two buffers start
		// as separate clones.
		Cat.workBuf[BattleCharWork.eWorkIndex.PARAM_SET_WORK] = work.Clone();	// 演出固定用.
		Cat.workBuf[BattleCharWork.eWorkIndex.SKILL_SET_WORK] = work.Clone();	// スキル上書き用.
		Cat.work = Cat.workBuf[BattleCharWork.eWorkIndex.SEND_WORK];
		Cat.draw = Draw;

		return Cat;
	}
	
	// コンボ完了後に、▲を表示させ、入力待ちになるスタイル.
	public void SkillStart()
	{
		// Touch is re-enabled, the item slot is closed and disabled, enemy names and the status
		// button are turned off, cat icons are enabled, and the timer and target are disabled.
		TouchDisable.isDisable = false;
		
		m_bSkillActive = true;

		// スロットヘッダー：アイテムボタンの使用許可.
		CommonUI.instance.header.ItemSlot_Close(true, true);
		CommonUI.instance.header.ItemSlot_Enable(false);


		Enemy_NameLabelSetActive(false);
		
		//=========================
		CommonUI.instance.header.StatusButton_Disable(true);
		//=========================
		
		// To Start 文字の発生に伴い、各リールの絵柄ソートを可能にする.
		m_PressToStart.SetActive( true );

		m_bLeftTimeDisable = true;
		m_bTargetDisable = true;
		m_bCatIconDisable = false;
	}
}
