/*
 * Runs the battle scene's per-frame state machine and the player's input during it. Cat icon
 * presses open a detail or skill dialog, and a chosen equipped-item skill or a consumable item
 * runs as a player command through PlayerItemCommand_CreateAndExec, whose callback calls SkillEnd.
 * Enemy_Init builds the enemy list from a battle set or from raid event data, and ReelManager_Init
 * then builds player and enemy reel managers from the cat and enemy lists and m_BSet. OnUpdate
 * calls State_Check, which starts the coroutine for a state once State_Next has queued a different
 * one. The flags m_bSkillActive, m_bCatIconDisable, m_bTargetDisable and m_bLeftTimeDisable are
 * shared by these paths to block input while a skill or dialog is running.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class scn_Battle : SceneBase
{
	//--------

	public void SkillEnd()
	{
		TouchDisable.isDisable = false;
		m_bSkillActive = false;
		// Touch and the skill flag are released first, whatever the result. Only an eState.None
		// result (the battle goes on) re-enables the header, target, cat icons and idle timer.
		eState state = CharacterDead_Check();
		if ( state != eState.None ) return;
		
		Enemy_NameLabelSetActive(true);
		HeaderItemButton_Open();

		// Header item slots are re-enabled and the status button is un-disabled here;
		// ItemSkill_Exec also reopens the slots just before calling this method.
		CommonUI.instance.header.ItemSlot_Enable(true);
		CommonUI.instance.header.StatusButton_Disable(false);
	
		m_PressToStart.SetActive(true);
		m_bLeftTimeDisable = false;
		m_bTargetDisable = false;
		m_bCatIconDisable = false;
	}

	/// <summary>
	/// Opens the cat detail dialog in battle mode. m_bSkillActive is set before the dialog opens,
	/// so OnCatIconDidPush ignores a push that arrives for the same press; the dialog's callback
	/// calls SkillEnd, which clears the flag again.
	/// </summary>
	public void OnCatIconDidLongPress(UIButtonTween p_Button)
	{
		TADebug.Log(eTAG, "OnCatIconDidLongPress ");
		CatBattle cat = m_CatCharList[p_Button.intValue];

		if (m_bCatIconDisable) return;
		if (m_ReelManagerPlayer.isRolling_SomeReel()) return;

		m_bSkillActive = true;
		DialogCatDetail.eInfoType type = DialogCatDetail.eInfoType.InBattle;
		DialogCatDetail dlg = DialogCatDetail.Create(type, cat.NCat, true, null, 
			(Dialog dialog, string btag) =>{
			SkillEnd();
			dialog.Close();
			return;
		});

		dlg.Open();
	}

	public void OnCatIconDidPush(UIButtonTween p_Button)
	{
		CatBattle a_Cat = m_CatCharList[p_Button.intValue];
		touchedCat = a_Cat;
		
		TADebug.Log(eTAG, "OnCatIconDidPush index:" +  p_Button.intValue);
		
		// The tutorial hook fires once and is cleared before any guard below runs, so it fires
		// even when the skill dialog is then refused.
		if(onTutoCatIconDidPush != null){
			onTutoCatIconDidPush();
			onTutoCatIconDidPush = null;
		}
		
		// The skill dialog opens only if the cat's condition is not worst, no skill or long-press
		// is active, the cat's work has an effect skill, icons are enabled and no player reel is
		// rolling.
		if( a_Cat.NCat.isConditionWorst )return; //状態最悪の際はスキルつかえない。
		if(m_bSkillActive)return;	//スキルボタンを押しただけ(長押し状態)
		if( !a_Cat.work.isEffectSkill )return;
		if (m_bCatIconDisable) return;
		if (m_ReelManagerPlayer.isRolling_SomeReel()) return;
		
		// The idle timer is switched off while the dialog is up; SkillEnd turns it back on.
		m_bSkillActive = true;
		m_bLeftTimeDisable = true;
		DialogUseSkill a_Message = DialogUseSkill.Create(
				a_Cat.draw.nitemLists[0], 
				a_Cat.draw.nitemLists[1],
				a_Cat.draw.nitemLists[2],
				a_Cat.work.itemTurnRemain,
				GameInfo.instance.myInfo, 
				null,
				delegate(Dialog dialog, string buttonTag){
				
				// Any tag other than "cancel" or "close" is parsed as an item box index. A
				// "cancel" tag matches neither branch, so nothing happens here.
				if (buttonTag != "cancel" && buttonTag != "close")
				{
					int nBoxIndex;
					if( int.TryParse(buttonTag, out nBoxIndex) )
					{
						//キャンセル以外の場合は属性使用
						NItem nItem = a_Cat.draw.nitemLists[nBoxIndex];
						//残りターン数チェック
						int nRemainTurn = a_Cat.work.itemTurnRemain[nBoxIndex];
						int nItemID = nItem.itemID;
						// Only boxes 0 and 1 can fire, and only when they hold an item and have no
						// turns left. For example, tag "1" with itemTurnRemain[1] == 0 and a
						// nonzero itemID closes the dialog and runs the skill. Tag "2", or a box
						// still counting down, leaves the dialog open.
						if( nItemID != 0 &&	nRemainTurn == 0 && nBoxIndex <= 1 )
						{
							// The skill runs in the close callback, so it starts only after the
							// dialog has finished closing.
							dialog.Close(true,
								delegate(Dialog dialog_){
									ItemSkill_Exec( nItemID, a_Cat, false, nBoxIndex, nItem );
								});
						}
					}
				}
				else if( buttonTag == "close" ){
					// Closing without using a skill still goes through SkillEnd, so the skill and
					// idle-timer flags are released.
					dialog.Close();
					SkillEnd();
				}
				
			});
		a_Message.Open(true, delegate(Dialog dialog){
			
		});
		// The dialog callbacks capture a_Cat directly, so clearing touchedCat right after the
		// dialog opens does not affect them.
		touchedCat = null;
		
	}
	
	//ドリンク、ヒールスプレーのスキル発動(キャラデータに乗らないパターン)
	public void ConsumeItemSkill_Exec(SkillItemData p_SkillData, ItemTable.Data p_ItemData, bool p_bDebug, int p_nItemIndex = 0)
	{
		// Runs a consumable item as an ITEM command from work index 0, with the item's display
		// name as its message. When the command finishes, the callback calls SkillEnd. Unless the
		// use was cancelled or p_bDebug is set, it then consumes header slot p_nItemIndex and adds
		// 1 to the UseItem achievement.
		SoundHelper.instance.SePlay(SoundHelper.eNo.se_use_item);
		//バトル時のボタンをさわれなくする
		CommonUI.instance.header.StatusButton_Disable(true);
		SkillStart();
		//メッセージ出す  アイテム名↓
		StartCoroutine(PlayerItemCommand_CreateAndExec(
			0,
			p_SkillData,
			BattleCommand.eCmdType.ITEM,
			p_ItemData.Dispname,
			delegate(bool p_bUseCancel){
				SkillEnd();
				//使用数の消化
				if (!p_bUseCancel){
					if (!p_bDebug)
					{
						CommonUI.instance.header.ItemSlot_Use(p_nItemIndex);
						GameInfo.instance.myInfo.AchieveCounter_Add(NMyInfo.eAchivement.UseItem, 1);
					}
				}
				touchedCat = null;
		},false));
	}
	//猫装備アイテムのスキル発動
	public void ItemSkill_Exec(int p_nItemID, CatBattle p_Cat, bool p_bDebug, int p_nItemBoxIndex = 0, NItem p_Item = null)
	{
		// The skill is resolved in two steps, item ID to the item's Skill name and then name to
		// the skill row, and it is built at the item's mix level (0 when p_Item is null).
		TADebug.Log(eTAG, "itemID:" + p_nItemID);
		ItemTable.Data a_ItemData = def.instance.itemTable.table[p_nItemID];
		//p_ItemDataからスキル名を取得してスキルデータを作成
		SkillTable.Data a_SkillData0 = def.instance.skillTable.tableByName[a_ItemData.Skill];
		int mixLevel = 0;
		if (p_Item != null){
			mixLevel = p_Item.mixLevel;
		}
		SkillItemData a_SkillData = new SkillItemData( a_SkillData0, p_nItemID, mixLevel);

		//攻撃アイテムじゃなかったら発動しない
		if( !p_bDebug && !p_Cat.draw.IsAppealAttackItem(p_Cat.work) )
		{
			TADebug.Log(eTAG, "発動できるスキルが無いかアイテムがセットされていません");
			return;
		}
	
		// SkillStart is reached only after the attack-item check passes or p_bDebug is set. An
		// early return leaves all input flags untouched.
		SkillStart();
		StartCoroutine(CatTalk.instance.CreateAndExec(CatTalk.eTalkType.Skill, p_Cat, null));
		//スキル発動時はターンラベルを消しておきたい
		Enemy_NameLabelSetActive(false);

		// UseSkill is counted before the command runs, so a cancelled use still counts. By
		// contrast, ConsumeItemSkill_Exec adds UseItem only after an uncancelled use.
		GameInfo.instance.myInfo.AchieveCounter_Add(NMyInfo.eAchivement.UseSkill, 1);

		StartCoroutine(PlayerItemCommand_CreateAndExec(
			p_Cat.work.workIndex,
			a_SkillData,
			BattleCommand.eCmdType.SKILL,
			string.Empty,	//メッセージ↓	
			delegate(bool p_bUseCancel){
			
			// Item slots are reopened and enabled before SkillEnd, whatever the command's result.
			CommonUI.instance.header.ItemSlot_Open(true);
			CommonUI.instance.header.ItemSlot_Enable(true);

			SkillEnd();
			
			//使用数の消化
			if (!p_bDebug && !p_bUseCancel)
			{
				// The cooldown is set only for a non-debug, uncancelled use with an item. It is
				// recalculated from that item's mix level and written to the box the skill was
				// fired from.
				if( p_Item != null )
				{
					//必要ターン計算
					int nUseTurn = SkillNeedTurn_Get(a_SkillData.Name, p_Item);
					//必要ターン通知
					p_Cat.work.itemTurnRemain[p_nItemBoxIndex] = nUseTurn;
			
					// After the cooldown is written, the attack-item check is run again. If it no
					// longer holds, the cat's skillTribu object is destroyed.
					if(!p_Cat.draw.IsAppealAttackItem(p_Cat.work))
					{
						//スキルを行使するだけのアイテムアイコンは削除
						UnityEngine.GameObject.Destroy(p_Cat.draw.skillTribu);
					}
				}
			}
		}, false));
	}

	//攻撃必要ターン数計算
	public int SkillNeedTurn_Get( string p_SkillName, NItem p_Item )
	{
		// Builds a throwaway SkillItemData at the item's ID and mix level and returns its
		// Need_turn, so the cooldown depends on the mix level as well as the skill.
		SkillItemData a_SkillData = new SkillItemData( def.instance.skillTable.tableByName[p_SkillName], p_Item.itemID, p_Item.mixLevel);
		return a_SkillData.Need_turn;
	}

	//ダメージ計算用の効果値
	public float SkillEffectValue_Get( string p_SkillName, NItem p_Item )
	{
		// Same construction as SkillNeedTurn_Get, but returns Effect_value.
		SkillItemData a_SkillData = new SkillItemData( def.instance.skillTable.tableByName[p_SkillName], p_Item.itemID, p_Item.mixLevel);
		
		return a_SkillData.Effect_value;
	}

	//回復量計算用の効果値
	public float SkillEffectValue2_Get( string p_SkillName, NItem p_Item )
	{
		// Same construction again, returning Effect_value2 instead.
		SkillItemData a_SkillData = new SkillItemData( def.instance.skillTable.tableByName[p_SkillName], p_Item.itemID, p_Item.mixLevel);
		
		return a_SkillData.Effect_value2;
	}

	//---------------

	void Enemy_Init(string p_BattleSetName)
	{
		// The target index is reset to -1 before the enemy lists are rebuilt.
		m_nTargetEnemy = -1;
		//ボスバトルの時は大砲射出ポイントを非表示　敵の座標がずれるので修正
		
		if(GameInfo.instance.isBattleFinalPoint() || m_bRaidEventBattle)
			enemyField.gameObject.SetActive(false);
		
		//パラメータ、Layoutを取得
		m_BSet = def.instance.battleSetTable.battleSetList[p_BattleSetName];
		
		string Layout = m_BSet.Layout;

		List<int> monsterList = new List<int>();
		List<int> indexList = new List<int>();
		List<int>costNumList = new List<int>();
		List<string> aiList = new List<string>();
		string eventName;
		string aiName;
		int costNum;

		//レイドイベントなら上書き
		int nLoopNum = 0;
		// The raid path is taken only when this is a raid battle and a raid event exists;
		// otherwise the battle set's monsters are used.
		NEvent eventData = HotdogUtils.instance.hasEvent(NEvent.eType.raid);
		if( m_bRaidEventBattle && eventData != null )	//レイドイベントならこっち
		{
			GameInfo.EventInfo infoData = GameInfo.instance.EventInfoGet(eventData.event_no);
			
			// The raid enemy's monster number is the sum of the two arrival counters; for example
			// 3 and 10 select monster table entry 13. It takes position index 0, and its cost
			// number comes from nClearNum.
			int nNextEnemy = infoData.nEventNowArrival + infoData.nEventMaxArrival;
			
			monsterList.Add(nNextEnemy);
			indexList.Add(0);
			costNumList.Add(infoData.nClearNum);
			
			aiName = def.instance.monsterTable.tableList[nNextEnemy].MainAI;
			aiList.Add(aiName);
			
			// nLoopNum is used in the placement loop below to reduce the raid enemy's HP.
			nLoopNum = infoData.nLoopNum;
		}
		else	//通常バトルならこっち
		{
			// Slots are read in order and reading stops at the first slot MonsterGet rejects, so
			// slot i becomes position index i.
			for (int i = 0; i < def.c_MaxMonsterNumInBattleSet; i++)
			{
				//セット数だけループしてもらう
				if (!m_BSet.MonsterGet(i, out costNum, out eventName, out aiName))
				{
					break;
				}
				int monsterNo = def.instance.MonsterIDGet(eventName);
				monsterList.Add(monsterNo);
				indexList.Add(i);
				costNumList.Add(costNum);
				aiList.Add(aiName);
			}
		}
		
		//敵ユニットを配置
		m_EnemyCharList = new List<EnemyBattle>();
		m_EnemyWorkList = new List<BattleCharWork>();
		
		int nCount = 0;
		foreach(int monsterNo in monsterList){
			aiName = aiList[nCount];
			costNum= costNumList[nCount];

			//aiNameが空欄だった場合monsterTableで指定されたデフォルトのAIをつかう
			if(string.IsNullOrEmpty(aiName)){
				aiName = def.instance.monsterTable.tableList[monsterNo].MainAI;
			}
			
			int posIndex = indexList[nCount];
			
			EnemyBattle enemy;
			// nCount++ passes the current list index to Enemy_Init2 and then advances it. The
			// depth offset table is indexed first by enemy count and then by position index.
			enemy = Enemy_Init2(monsterNo, costNum, aiName, indexList[nCount], nCount++, c_EnemyDepthOffset[monsterList.Count][posIndex]);
			
			//ユニット名の表示生成
			enemy.draw.nameLabel = enemy.BattleName_Create();
			
			//レイドイベントなら上書き
			if( m_bRaidEventBattle && 0 < nLoopNum )
			{
				// HP is lowered by nLoopNum, clamped to hpMax - 1, which leaves hp at 1 when it
				// started at hpMax. For example, hpMax 50 and nLoopNum 80 turn nLoopNum into 49.
				// The clamped value stays in nLoopNum for any later enemy in the loop.
				if( enemy.work.hpMax <= nLoopNum )
					nLoopNum = enemy.work.hpMax - 1;
				enemy.work.hp -= nLoopNum;
				enemy.gage.UpdateHp((int)enemy.work.hp, true);
			}
			
			m_EnemyCharList.Add(enemy);
			m_EnemyWorkList.Add(enemy.work);
		}
		
		if (def.c_bDebugInfoDraw){
			int level = GameInfo.instance.currentMapData.areaList[GameInfo.instance.currentAreaNo].Level;
			m_DebugInfoLabel.text = string.Format("{0}\n{1}\n{2}\nLv:{3}", m_BSet.Label, m_BSet.Name, m_BSet.Area, level);
		}
	}
	/// <summary>
	/// Creates the enemy with Enemy_Dead as its death callback, then its draw, gauge, hidden target
	/// marker and battle work, and attaches them to it. The cost number from Enemy_Init arrives
	/// here as p_nLevel.
	/// </summary>
	EnemyBattle Enemy_Init2(int p_nCharID, int p_nLevel, string p_AIName, int p_nPivotIndex, int p_nIndex, int p_nDepthOffset)
	{
		EnemyBattle enemy = EnemyBattle.Create(p_nCharID, Enemy_Dead);
		enemyField.enemyRoot.AttachChild(enemy.gameObject);
		
		//キャラクターの描画を生成
		EnemyDraw draw = EnemyDraw.Create(p_nCharID, p_nIndex, enemy.charInfo, enemy.gameObject);
		
		TANGUIUtil.DepthOffset(draw.gameObject, p_nDepthOffset);

		draw.transform.localPosition = new Vector3(0, -8, 0);

		//画像のタッチ判定を付ける
		draw.onTouch = onEnemyDidTouch;
		
		//戦闘用のパラメータを設定
		BattleCharWork work = BattleCharWork.Create(p_nCharID, p_nIndex, p_nLevel);
		
		//ゲージユニットを生成 (+エネミー)
		EnemyGage gage = GameObject.Instantiate(prefEnemyGage).GetComponent<EnemyGage>();
		Vector3 pos = gage.transform.localPosition;
		gage.transform.localPosition = pos;
		// The gauge is initialised from the work's hpMax and turnMax and from the monster's
		// attribute.
		gage.Init(work.hpMax, work.turnMax, enemy.charInfo.Attr);
		gage.bar.pivot = UIWidget.Pivot.Left;
		enemy.gameObject.AttachChild(gage.gameObject);
		
		//ターゲットユニットを生成
		EnemyTarget target = GameObject.Instantiate(prefEnemyTarget).GetComponent<EnemyTarget>();
		target.Init();
		target.Visible(false);
		Vector3 posTarget = Vector3.zero;
		// The target marker is placed half the icon's height above the draw's origin.
		posTarget.y += draw.enemyIcon.height / 2;
		draw.gameObject.AttachChild(target.gameObject, posTarget);
		
		//AI名が空ならmonsterTableのデフォルトAIを使う
		if(string.IsNullOrEmpty(p_AIName)){
			p_AIName = enemy.charInfo.MainAI;
		}
		
		if(!def.instance.aiTable.aiTable.ContainsKey(p_AIName)){
			TADebug.LogError(eTAG, "AI Name Error " + p_nCharID + " / " + p_AIName);
		}

		List<AITable.AIData> aiData = def.instance.aiTable.aiTable[p_AIName];

		enemy.target = target;
		enemy.gage = gage;
		enemy.draw = draw;
		// workBuf holds three works. Slot 0 is the live work, and slots 1 and 2 start as clones of
		// it.
		enemy.workBuf[0] = work;
		enemy.workBuf[1] = work.Clone();
		enemy.workBuf[2] = work.Clone();
		enemy.work = enemy.workBuf[0];
		
		enemy.aiData = aiData;

		if (def.c_bDebugInfoDraw){
			draw.dbgLabel.text = string.Format("{0}:{1}\nLv{2}\nHPMax:{3}\nAI:{4}\n{5}/{6}", enemy.charInfo.ID, enemy.charInfo.Name, enemy.work.nLevel, work.hpMax, p_AIName, work.attack, work.guard);
		}
		return enemy;
	}

	/// <summary>
	/// Loads the reel texture once, then builds player and enemy reel managers that share it, and
	/// resets m_nReelNo.
	/// </summary>
	void ReelManager_Init()
	{
		//リール画像を一括読み込み
		m_ReelTexture = def.instance.reelTable.Texture_Load();
		//リールマネージャーの生成
		PlayerReel_Init();
		EnemyReel_Init();
		//リールの番地をリセット
		m_nReelNo = 0;
	}

	void PlayerReel_Init()
	{
		List<ReelSetTable.Data> listReelSet = new List<ReelSetTable.Data>();
		foreach(CatBattle c in m_CatCharList)
		{
			// Each cat's reel set name depends on its reel rank. An unknown name is logged and
			// replaced by reel set table entry 1.
			int nCharID = c.charID;
			int nReelRank = c.reelRank;
			CharTable.Data charData = def.instance.catTable.tableList[nCharID];
			string ReelSetName = charData.ReelSetName_Get(nReelRank);
			if( def.instance.reelSetTable.tableByName.ContainsKey(ReelSetName) )
			{
				ReelSetTable.Data data = def.instance.reelSetTable.tableByName[ReelSetName];
				listReelSet.Add(data);
			}
			else
			{
				TADebug.LogError(eTAG, "ReelSetName Error  Name=["+charData.Name+" / "+ReelSetName+"]");
				listReelSet.Add(def.instance.reelSetTable.tableList[1]);
			}
		}
		//プレイヤーリールを生成
		int num = c_nPlayerReelNum - m_CatCharList.Count;
		// The last argument is c_nPlayerReelNum minus the number of cats.
		m_ReelManagerPlayer = ReelManager.Create(ReelManager.eType.Player, "Game/ReelManagerPlayer", listReelSet, m_ReelTexture, m_ReelPlayerRoot.transform, new Vector3(0, 0 , 0), num);
		//プレイヤーユニットと対応するリールの関連付け(扱いやすいようにオブジェクトに持たせる)
		for(int i = 0; i < m_CatCharList.Count; i++){
			Reel reel = m_ReelManagerPlayer.Reel_Get(i);
			CatBattle c = m_CatCharList[i];
			c.reel = reel;
		}
		// Force-stop state is cleared every time player reels are rebuilt.
		m_bPlayerForceStop_InBattle = false;
		m_PlayerForceStop_ReelName = string.Empty;
		m_PlayerForceStopIndex = new List<int>();
	}
	/// <summary>
	/// Gives each enemy its own closed reel manager, with reel sets read from the monster table up
	/// to the first empty name, then spreads the managers across the width and applies any layout
	/// override.
	/// </summary>
	void EnemyReel_Init()
	{
		float totalReelWidth = 0;
		float interval = 640 / (m_EnemyCharList.Count + 1);
		float reelOffset = -640 / 2.0f;
		int nReelNo = 0;
		m_ReelManagerEnemy = new List<ReelManager>();
		foreach(EnemyBattle e in m_EnemyCharList){
			int nCharID = e.charID;
			List<ReelSetTable.Data> listReelSet = new List<ReelSetTable.Data>();
			//リールの登録数だけループ
			for (int i=0; i<def.c_MaxMonsterReelNum; i++)
			{
				//キャラごとのリール名取得
				string ReelSetName = def.instance.monsterTable.tableList[nCharID].ReelSetName_Get(i);
				//テーブルに何も記載ない場合は抜け
				if ( string.IsNullOrEmpty(ReelSetName) ){ break; }
				if ( def.instance.reelSetTable.tableByName.ContainsKey(ReelSetName) )
				{
					ReelSetTable.Data data = def.instance.reelSetTable.tableByName[ReelSetName];
					listReelSet.Add(data);
				}
				else
				{
					TADebug.LogError(eTAG, "ReelSetTable Error " + ReelSetName);
					listReelSet.Add(def.instance.reelSetTable.tableList[1]);
				}
			}
			nReelNo += listReelSet.Count;
			ReelManager r;
			//リールマネージャー生成
			r = ReelManager.Create(ReelManager.eType.Enemy, "Game/ReelManagerEnemy", listReelSet, m_ReelTexture, m_ReelEnemyRoot.transform, Vector3.zero, 0);
			r.Close(false);
			//リールマネージャー登録
			m_ReelManagerEnemy.Add(r);
			
			e.reelMan = r;
			totalReelWidth += r.reelWidth;
		}
		
		//暫定リールの位置調整		
		Vector3 pos = m_ReelEnemyRoot.transform.localPosition;
		float ScreenSizeY = PanelManager.instance.uiRoot.manualHeight;
		TADebug.Log(eTAG, "EnemyReel_Init ScreenSizeY = " + ScreenSizeY);
		// The root is moved up by a quarter of the height beyond 960, plus 12. For example,
		// manualHeight 1136 gives 44 + 12 = 56.
		pos.y += (ScreenSizeY - 960) /4  + 12;
		m_ReelEnemyRoot.transform.localPosition = pos;
         
		float totalScreenWidth = 640 - 40;
		//空いている空間をユニットの個数で均等になるように割る
		float miniEnemyInterval = (totalScreenWidth - totalReelWidth) / (float)m_ReelManagerEnemy.Count;
		
		//リールの拡大率
		float offsetReelScale = totalScreenWidth / totalReelWidth;
		// The scale only ever shrinks: 600 / 480 = 1.25 is capped to 1, while a total of 800 gives
		// 0.75. Positions below still use unscaled widths.
		if( 1.0f < offsetReelScale ) offsetReelScale = 1.0f;
		
		// Placement starts at minus half the total reel width. It moves a further half gap left
		// for an even count and a full gap left for an odd count above one.
		reelOffset = -(totalReelWidth / 2.0f);
		if (m_ReelManagerEnemy.Count == 1)
		{
		}
		else if ( m_ReelManagerEnemy.Count % 2 == 0 )
		{
			//偶数だったら
			reelOffset -= (miniEnemyInterval / 2);
		}
		else 
		{	
			//奇数
			reelOffset -= (miniEnemyInterval / 1);
		}
		
		
		// Each reel is centred at offset + width / 2, and the offset then advances by the width
		// plus the gap. With two 240-wide reels and a gap of 60, the offset starts at -270 and the
		// centres land at -150 and 150.
		foreach(EnemyBattle e in m_EnemyCharList){
			ReelManager r = e.reelMan;
			Vector3 reelPos = r.transform.localPosition;
			float reelWidth = r.reelWidth;
			reelPos.x = reelOffset + reelWidth / 2.0f;
			r.transform.localPosition = reelPos;
			r.transform.localScale = new Vector3(offsetReelScale, offsetReelScale, 1);
			e.transform.localPosition = reelPos;
			e.draw.transform.localPosition += new Vector3(0, 0, 0);
			// The gauge is moved 48 lower each time this runs.
			e.gage.transform.localPosition += new Vector3(0, -48, 0);
			reelOffset += reelWidth;
			reelOffset += miniEnemyInterval;
		}
		
		string Layout = m_BSet.Layout;
		// A named layout other than "自動" sets each icon's depth by list order. If the layout is
		// not Auto, it also replaces the enemy's x with posX and adds posY to its y.
		if (!string.IsNullOrEmpty(Layout) && Layout != "自動")
		{
			BattleLayoutTable.LayoutData layoutData = def.instance.battleLayoutTable.battleLayoutList[Layout];
			int i = 0;
			foreach(EnemyBattle e in m_EnemyCharList)
			{
				int posX, posY, depth;
				layoutData.posGet(i, out posX, out posY, out depth);
				
				e.draw.enemyIcon.depth = depth;

				if (!layoutData.Auto)
				{
					ReelManager r = e.reelMan;
					Vector3 reelPos = e.transform.localPosition;
					reelPos.x = posX;
					reelPos.y += posY;
					e.transform.localPosition = reelPos;
				}
				i++;
			}
		}
	}

	/// <summary>
	/// Per-frame battle work runs in OnUpdate, not here.
	/// </summary>
	void Update()
	{
		if (!m_bInitialized) return;
	}

	/// <summary>
	/// Only records the next state. With p_bContinus set, the switch happens at once instead of on
	/// the next OnUpdate.
	/// </summary>
	void State_Next(eState p_StateNext, bool p_bContinus = false)
	{
		m_StateNext = p_StateNext;
		if (p_bContinus)
		{
			State_Check();
		}
	}
	/// <summary>
	/// On a state change, resets the step, frame and time counters, stops the running state
	/// coroutine by name, starts the one named in c_StateCoroutine for the new state and returns
	/// true. Otherwise it advances the timers and returns false, so m_Time does not grow on the
	/// frame of a switch.
	/// </summary>
	bool State_Check()
	{
		//ステートの切り替え
		if (m_StateNext != m_State)
		{
			m_State = m_StateNext;
			m_nSw   = 0;
			m_nFrame= 0;
			m_Time  = 0.0f;
			//現在実行中のコルーチンを終了
			if ( !string.IsNullOrEmpty(m_Coroutine) )
			{
				StopCoroutine(m_Coroutine);
				m_Coroutine = null;
			}
			//stateに記載されている名前でstate用コルーチンを発動し、リターンを受け取った段階で次のステートシーケンスがコールされる
			m_Coroutine = c_StateCoroutine[(int)m_State];
			StartCoroutine(m_Coroutine );
			
			
			TADebug.Log(eTAG, "Call " + m_Coroutine + "()");
			
			return true;
		}
		
		m_Time  += Time.deltaTime;
		m_TotalTime += Time.deltaTime;
		m_nFrame++;
		
		return false;
	}

	public override void OnUpdate()
	{
		if (!m_bInitialized) return;
		//戦闘は基本的にこの状態を使い、ステートを切り替えながら実行していく
		State_Check();
		//放置ペナルティの動き
		LeftTime_Add();
	}

	/// <summary>
	/// For each cat whose accessory has a skill, creates a skill command aimed at the cat itself
	/// and waits for it, so the accessory skills run one after another. For example, joinWorkIndex
	/// 2 gives the target flag 1&lt;&lt;2 = 4.
	/// </summary>
	IEnumerator PlayerAttach_Item()
	{
		//CatCharList の item_Accessoryに記載されているスキルを使用
		
		foreach(CatBattle a_Cat in m_CatCharList)
		{
			int a_nWeaponItemID = a_Cat.work.equipItemID[0];
			int a_nArmerItemID = a_Cat.work.equipItemID[1];
			int a_nAccsItemID = a_Cat.work.equipItemID[2];

			string a_nAccsItemDispname = def.instance.itemTable.table[a_nAccsItemID].Dispname;
			string a_AccsSkillName = def.instance.itemTable.table[a_nAccsItemID].Skill;
			
			if (!string.IsNullOrEmpty(a_AccsSkillName)){
				
				SkillTable.Data a_SkillData0 = def.instance.skillTable.tableByName[a_AccsSkillName];
				NItem a_NItem = a_Cat.draw.nitemLists [2];
				SkillItemData a_SkillData = new SkillItemData( a_SkillData0, a_NItem.itemID, a_NItem.mixLevel );
				
				TADebug.Log(eTAG, string.Format("{0}\t武器：{1}\t防具：{2}\tアクセ：{3}", 
				                                a_Cat.charInfo.Name,
				                                a_nWeaponItemID,
				                                a_nArmerItemID,
				                                a_AccsSkillName	) );
				
				// アクセサリにあるスキルを1回だけ発動
				
				List<int> a_nTargetList = Enemy_GetIndexList();
				
				if( String.IsNullOrEmpty(a_AccsSkillName) ){ continue;}
				
				
				int a_nExeWorkIndex = a_Cat.work.joinWorkIndex;
				int a_nTargetFlag = 1<<a_nExeWorkIndex;
				m_BattleCommandPlayer.PlayerSkillCommand_Create(a_SkillData, a_nExeWorkIndex, a_nTargetFlag, true);
				yield return StartCoroutine( m_BattleCommandPlayer.BattlePlayerSkillCommand_Exec(this,
				                                                                                 a_Cat.work,
				                                                                                 BattleCommand.eCmdType.ACCESSORY,
				                                                                                 (bool p_bUseCancel) => {
				}, a_nAccsItemDispname) );
				
				
			}
		}
	}

	IEnumerator State_Init()
	{
		// PlayerAttach_Item is started without being waited on, so the next state is queued while
		// accessory skills may still be running. With no enemies the battle goes straight to Win.
		StartCoroutine( PlayerAttach_Item() );
		
		if( m_EnemyCharList.Count == 0 )
		{
			State_Next(eState.Win);
		}
		else
		{
			State_Next(eState.Intro);
		}
		yield break;
	}

	//バトル中のBGM
	public void BattleBgm_Set()
	{
		// Fever music comes first. Otherwise boss and raid battles play the boss jingle only
		// during Intro and outside the hell event. The hell event track is restarted only if it is
		// not already playing.
		if( m_bFever )
		{
			SoundHelper.instance.BgmPlay(SoundHelper.eNo.bgm_battle_fever);
		}
		else
		{
			MapTable.AreaData nMapAreaData = GameInfo.instance.currentMapData.areaList[GameInfo.instance.currentAreaNo];
			bool bIsEventHell = ((nMapAreaData!=null) && (nMapAreaData.Event) && (GameInfo.instance.currentEventType==NEvent.eType.hell)) ? true : false;
			//ボスの場合と通常戦闘の場合
			if( GameInfo.instance.isBattleFinalPoint() || m_bRaidEventBattle  )
			{
				if( m_State ==  eState.Intro && ! bIsEventHell )
				{
					SoundHelper.instance.SePlay(SoundHelper.eNo.jin_arrival_boss);
				}
				
				if( !bIsEventHell )
				{
					SoundHelper.instance.BgmPlay(SoundHelper.eNo.bgm_battle_boss);
				}
				else
				{
					if(	SoundHelper.instance.cuurentBgmNo != SoundHelper.eNo.bgm_event_hell )
					{
						SoundHelper.instance.BgmPlay(SoundHelper.eNo.bgm_event_hell);
					}
				}
			}
			else if( bIsEventHell )
			{
				if(	SoundHelper.instance.cuurentBgmNo != SoundHelper.eNo.bgm_event_hell )
				{
					SoundHelper.instance.BgmPlay(SoundHelper.eNo.bgm_event_hell);
				}
			}
			else if( this.isCatbattle )
			{
				SoundHelper.instance.BgmPlay(SoundHelper.eNo.bgm_battle_cat);
			}
			else
			{
				//人間かつ非ボスは従来通り
				SoundHelper.instance.BgmPlay(SoundHelper.eNo.bgm_battle_normal);
			}
		}
	}

	IEnumerator State_Intro()
	{
		TouchDisable.isDisable = true;

		BattleBgm_Set();
		

		if(GameInfo.instance.isBattleFinalPoint() || m_bRaidEventBattle) //ボスバトルの時は登場エフェクトと敵警告を少し長くする
		{
			Vector3 posB = new Vector3(0,160, 0);
			FxDraw fxDrawB = FxDraw.Create(prefBossBattleStartFx, PanelManager.instance.alignmanHigh.alignCenter.transform, posB, 24);
			// Boss intro: waits 2 seconds, shows the enemy field hidden in Enemy_Init, then waits
			// out the rest of the effect. For example, a resume time of 3.5 gives waits of 2 and
			// 1.5.
			float animTimeB = fxDrawB.gameObject.ParticleResumeTime_Get();

			yield return new WaitForSeconds(2f);
			animTimeB -= 2f;
			//大砲を表示する
			enemyField.gameObject.SetActive(true);
			yield return new WaitForSeconds(animTimeB);
		}
		
		//登場演出
		Vector3 pos = new Vector3(0,160, 0);
		FxDraw fxDraw = FxDraw.Create(prefBattleStartFx, PanelManager.instance.alignmanHigh.alignCenter.transform, pos, 24);
		float animTime = fxDraw.gameObject.ParticleResumeTime_Get();
		yield return new WaitForSeconds(animTime);
		
		foreach (EnemyBattle a_Enemy in m_EnemyCharList)
		{
			// Only enemies whose work is on an attack turn open their reels at the start.
			if( a_Enemy.work.isAttackTurn )
			{
				a_Enemy.reelMan.Open(true);
			}
		}

		foreach (CatBattle a_Cat in m_CatCharList)
		{
			// The return value is discarded; the call is made only for its effect on the cat's
			// draw.
			a_Cat.draw.IsAppealAttackItem(a_Cat.work);
		}
		m_bLeftTimeDisable = false;
		State_Next(eState.TurnStart);
		yield return 0;
	}

	IEnumerator State_TurnStart()
	{
		State_Next(eState.ReelRotation);
		yield break;
	}

	//----放置ペナルティここから

	//BGM鳴らしすぎで耳タコなので30秒に変更
	public void LeftTime_Add()
	{
		// Any touch, a held left mouse button or the disable flag resets the idle timer to 0.
		if(	0 < UnityEngine.Input.touchCount || UnityEngine.Input.GetMouseButton(0) || m_bLeftTimeDisable)
		{
			m_fLeftTime = 0;
			return;
		}
		
		
		m_fLeftTime += Time.deltaTime;
		float fLeftTime = 30.0f;
		// After 30 seconds of idle time, one acting cat picked at random by the
		// exclusive-upper-bound Range plays the idle talk, its CatTalk is stored in m_CatTalk, and
		// the timer restarts.
		if( m_fLeftTime >= fLeftTime )
		{
			List<CatBattle> actCatList = new List<CatBattle>();
			foreach (CatBattle a_Cat in m_CatCharList)
			{
				if( a_Cat.isAction )
				{
					actCatList.Add(a_Cat);
				}
			}
			
			int a_nCatNo = UnityEngine.Random.Range(0, actCatList.Count);
			CatBattle a_TalkCat = actCatList[a_nCatNo];
			
			StartCoroutine(CatTalk.instance.CreateAndExec( CatTalk.eTalkType.LeftSpin, a_TalkCat, (CatTalk p_CatTalk)=>{ m_CatTalk = p_CatTalk; }));
			m_fLeftTime = 0;
		}
	}
	
	//----放置ペナルティここまで

	public void Active_Set(bool p_bActive)
	{
		// Enables or disables cat icons, targeting, the header item button, the status button and
		// the press-to-start object together, with p_bActive as the switch.
		m_bCatIconDisable = !p_bActive;
		m_bTargetDisable  = !p_bActive;

		HeaderItemButton_Enable(p_bActive);

		if(p_bActive)
			HeaderItemButton_Open();
		else
			HeaderItemButton_Close(true);

		CommonUI.instance.header.StatusButton_Disable(!p_bActive);
		m_PressToStart.SetActive(p_bActive);
	}
}
