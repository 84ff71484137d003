/*
 * Runs one battle turn's reel phase as Unity coroutines and turns the reel stops into actions.
 * State_ReelRotation waits until the player may stop reels, starts the player reel coroutine and
 * one for each enemy whose turn it is, waits until each has entered the attack order, then plays
 * the attacks in that order and moves to the next state. PlayerReel_Start moves the shared
 * m_nReelNo across the player reels, and each stop goes through PlayerReel_Stop. Its slip count
 * comes from ReelControl, SlipData_Get and Slip_Check, using etcTable rows, the HP remain rate and
 * the previous reel's stop cell. Combo and attack-up multipliers are applied afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using System.Linq;
using UnityEngine;
using obvitro;
using obvitro.consts;

public partial class scn_Battle : SceneBase
{
#region バトルメインループ
    /// <summary>
    /// Coroutine for the reel state. It waits for the player to be able to stop reels and gathers
    /// the player and every acting enemy into the attack order. It then resolves their attacks one
    /// by one, pays any combo SP bonus and hands over to TurnEnd, or to whatever state
    /// CharacterDead_Check returned.
    /// </summary>
    private IEnumerator State_ReelRotation()
    {
        // Each entry into this state adds one to both the battle turn and the area turn.
        m_nBattleTurn++;
        GameInfo.instance.areaTurn++;
        Active_Set(true);
		if (this.IsTargetEnemy)
		{
			m_EnemyCharList[m_nTargetEnemy].draw.NameLabel_ActiveSet(true);
		}

		// With auto stop on, a one-second pause comes before touch input is enabled again below.
		if (this.m_ReelManagerPlayer.isAutoStop)
		{
			yield return new WaitForSeconds(1.0f);
		}

		TouchDisable.isDisable = false;

		// Only the first tutorial still needed is started. t008, t020 and t018 run alongside this
		// coroutine, while t019 is awaited before the wait loop begins.
		if (TutoHelper.instance.needTutorial(TutoHelper.eTuto.t008))
		{
			// スキル確認チュートリアル
			this.StartCoroutine(Tutorial_Exec(TutoHelper.eTuto.t008));
		}
		else if (TutoHelper.instance.needTutorial(TutoHelper.eTuto.t020))
		{
			this.StartCoroutine(Tutorial_Exec(TutoHelper.eTuto.t020));
		}
		else if (TutoHelper.instance.needTutorial(TutoHelper.eTuto.t018))
		{
			this.StartCoroutine(Tutorial_Exec(TutoHelper.eTuto.t018));
		}
		else if (TutoHelper.instance.needTutorial(TutoHelper.eTuto.t019))
		{
			yield return this.StartCoroutine(Tutorial_Exec(TutoHelper.eTuto.t019));
		}
		// 位置変更ボタンが押されるまでループ
		while (true)
		{
			// Polled once per frame. The loop is left only when the player reel manager reports it
			// can stop, no skill is active and the player status dialog is closed; m_fLeftTime is
			// reset to 0 on leaving.
			if (m_ReelManagerPlayer.canStop && 
			    !m_bSkillActive && 
			    !DialogPlayerStatus.isEnable)
			{
				m_bReelStart = true;
				SoundHelper.instance.SePlay(SoundHelper.eNo.se_reel_resume);
				m_fLeftTime = 0;
				break;
			}
			
			//! キャラの死亡判定
			var eLoopState = CharacterDead_Check();
			if (eLoopState != eState.None)
			{
				Active_Set(false);
				State_Next(eLoopState);
				yield break;
			}
			
			yield return 0;
		}
		
		// The cat talk object is destroyed once the reels are about to roll, and the field is
		// cleared so a later pass finds nothing to destroy.
		if(m_CatTalk != null)
		{
			GameObject.Destroy(m_CatTalk.gameObject);
			m_CatTalk = null;
		}

		Active_Set(false);
		
		// 行順リセット
		AttackOrder_Reset();
		
		// 自キャラと生きている敵子キャラカウント
		int m_nInTurnCharNum = 0;
		
		// 自キャラカウント
		m_nInTurnCharNum++;

        //-------------------------------------------------
        // プレイヤーリールの位置リセット
        if (this.onTutoPlayerReelStarted != null)
        {
            // One-shot tutorial hook: it is invoked and then cleared, so it fires only on the
            // first reel start that finds it set.
            this.onTutoPlayerReelStarted();
            this.onTutoPlayerReelStarted = null;
        }

        // The pending forced stop is handed to PlayerAutoReel_Stop before PlayerReel_Start is
        // launched, so it is in place before the player reels start rolling.
        if (m_bPlayerForceStop_InBattle)
        {
            this.PlayerAutoReel_Stop(m_PlayerForceStop_ReelName, this.m_ReelManagerPlayer.reelNum);
        }

        // Started without waiting, so the player reels and the enemy reels below roll at the same
        // time. The callback runs only when PlayerReel_Start reaches its end, and it puts the
        // player into the attack order as index 0 with the monster flag false.
        this.StartCoroutine(this.PlayerReel_Start(
            () =>
            {
                TADebug.Log(scn_Battle.eTAG, "PlayerReel_Start");
            
                // 5リール終了
                this.AttackOrder_Add(0, false);

                // Cleared here because PlayerReel_Start has already built the player commands from
                // these lists before it invokes this callback.
                this.ActionList_Clear();
            }
        ));

		// バトルキャラ処理
		foreach(EnemyBattle a_Enemy in m_EnemyCharList)
		{
			// Dead enemies are skipped before their battle command is reset. Enemies with actions
			// disabled, or without an attack turn, get a reset command but no reel.
			if(!a_Enemy.isLive) continue;

            a_Enemy.battleCommand.Init();

			// アクションの有無
			if(a_Enemy.work.isDisableAction)
			{
				continue;
			}
			
			// 攻撃差がある場合は行動
			if(a_Enemy.work.isAttackTurn)
			{
				// 生きている敵キャラカウント
				m_nInTurnCharNum++;

				// Each enemy that rolls raises the expected count. With the player counted as one,
				// two acting enemies make three attack-order entries to wait for.
				StartCoroutine(this.EnemyReel_Start(a_Enemy.work.workIndex,
				                                    (int index, bool isMonster) =>
				                                    {
														// Runs when the enemy reel finishes. If no ATTACK,
														// CRITICAL or ENEMY_SKILL cell was counted on its
														// reels, a plain attack command is created so the
														// enemy still acts.
														this.AttackOrder_Add(index, isMonster);

														EnemyBattle a_TitleEnemy = m_EnemyCharList[index];

														if (a_TitleEnemy.reelMan.ReelCmd_CountGet(eREELCMD.ATTACK) == 0 &&
														    a_TitleEnemy.reelMan.ReelCmd_CountGet(eREELCMD.CRITICAL) == 0 &&
															a_TitleEnemy.reelMan.ReelCmd_CountGet(eREELCMD.ENEMY_SKILL) == 0)
														{
															EnemyCommandCreate_Attack(a_TitleEnemy);
														}
				                                    }));
			}
			else // 攻撃の順番でない場合は行動しない
			{
				continue;
			}
		}
		
		// リールを回転していない敵は除外した
		while (AttackOrder_Num() < m_nInTurnCharNum)
		{
			// Waits frame by frame until every rolling participant has added itself through its
			// callback. Enemies that never started a reel were not counted, so they do not hold
			// this loop.
			yield return 0;
		}
		
		m_bLeftTimeDisable = true;

		foreach (BattleCharWork a_Work in m_JoinWorkList)
		{
			// Resets the first 28 condition expectation slots of every joined work before any
			// attack is resolved.
			for (int i = 0; i < 28; i++)
			{
				a_Work.condActiveExpectValue[i] = 0;
			}
		}
		
		yield return new WaitForSeconds (1.0f);
		
		//! SP回復加算用
		int m_nSpHeal = 0;
		
		//! 行動キャラ数でループさせる
		int m_nOrderNum = AttackOrder_Num();

        // The order count is read once, so the loop walks the entries recorded above in the order
        // their callbacks added them.
        for (int i = 0; i < m_nOrderNum; i++)
		{
			// 行動キャラ取る
			int m_nCharIndex;
			bool m_bIsMonster;
			AttackOrder_Get(i, out m_nCharIndex, out m_bIsMonster);
			
			// 敵処理
			if (m_bIsMonster)
			{
				// Enemy entries use the index passed by their reel callback; each attack is
				// awaited before the next entry starts.
				yield return StartCoroutine(EnemyReel_Attack(m_nCharIndex));
			}
			else
			{
                // 待機状態じゃないなら攻撃アニメーションがある
                if(!m_ReelManagerPlayer.AllDisableState())
                {
				    // AT攻撃演出
				    yield return StartCoroutine(PlayerAttackAnim());

                    // AT攻撃
                    // リールを止めていなかったら通常攻撃のリールステータスを生成
                    if(m_ReelManagerPlayer.ReelCmd_CountGet(eREELCMD.ATTACK) == 0 && 
                       m_ReelManagerPlayer.ReelCmd_CountGet(eREELCMD.CRITICAL) == 0)
                    {
                        // When the player reels are active but landed no ATTACK or CRITICAL cell,
                        // a default attack command with parameter "0" is built, so the player
                        // still attacks.
                        PlayerCommandCreate_NoAttackReel(eAIAct.ATTACK, "0", this.m_nCatWorkStart);
                    }
                }

				yield return StartCoroutine(PlayerReel_Attack(i));
                // The combo SP bonus is summed after each player attack. It is paid out only after
                // the loop, or in the early exit below.
                m_nSpHeal += this.ComboLPBonus_Get();
			}
			
			//! キャラの死亡判定
			var eLoopState = CharacterDead_Check();
			if (eLoopState != eState.None)
			{
                // On a death, the SP gathered so far is paid out before leaving. The tutorial hook
                // and any tutorial pause are then handled the same way as at the normal end of the
                // turn.
                yield return this.StartCoroutine(this.SP_Update(m_nSpHeal));

                if (this.onTutoAllReelStopped != null)
                {
                    this.onTutoAllReelStopped();
                    this.onTutoAllReelStopped = null;
                    yield return 0;
                }

                while (this.m_bTutoStatePause)
                    yield return 0;

				this.State_Next (eLoopState);
				yield break;
			}
		}
		
		if (m_nSpHeal != 0)
		{
			foreach (CatBattle a_Cat in this.m_CatCharList)
			{
				a_Cat.LabelClear();
			}

			battleLabel a_Label = battleLabel.Create(battleLabel.eFontType.CHARACTER, "Combo Bonus!", new Vector3(0f, 10f), this.catField.transform, Color.yellow);
			// The label starts at zero scale and is tweened up to 1.2 over 0.2 seconds; depth 12
			// on every widget keeps it above widgets of lower depth.
			a_Label.transform.localScale = Vector3.zero;
			UIWidget[] a_Widgets = a_Label.transform.GetComponentsInChildren<UIWidget>();
			for(int l=0; l < a_Widgets.Length; l++)
			{
				a_Widgets[l].depth = 12;
            }
			iTween.ScaleTo(a_Label.gameObject, iTween.Hash(new object[]
			                                               {
				"x", 1.2f,
				"y", 1.2f,
				"time", 0.2f,
				"easetype", iTween.EaseType.easeInOutQuart
				}));

            yield return new WaitForSeconds(0.5f);

            // The SP goes only to cats from nStartIndex through nEndIndex inclusive, so 1 and 3
            // give cats 1, 2 and 3. SP_Update is not awaited, and the label is destroyed 0.1
            // seconds later.
            int a_nStart = m_ReelManagerPlayer.comboBonusData.nStartIndex;
            int a_nEnd = m_ReelManagerPlayer.comboBonusData.nEndIndex;
            List<CatBattle> a_CatList = new List<CatBattle>();

			for (int i = a_nStart; i < a_nEnd + 1; i++)
			{
                CatBattle a_Cat = m_CatCharList[i];
                a_CatList.Add(a_Cat);
            }
            this.StartCoroutine(this.SP_Update(m_nSpHeal, true, false, a_CatList));

            yield return new WaitForSeconds(0.1f);
            
			Destroy(a_Label.gameObject);
		}

        // Same one-shot tutorial hook and pause wait as the death exit, so a tutorial sees all
        // reels stopped before TurnEnd begins.
        if (this.onTutoAllReelStopped != null)
        {
            this.onTutoAllReelStopped();
            this.onTutoAllReelStopped = null;
            yield return 0;
        }

        while (this.m_bTutoStatePause)
            yield return 0;

		State_Next(eState.TurnEnd);
    }

    // コンボLPボーナス取得
    public int ComboLPBonus_Get()
    {
        // Builds an etcTable key from the prefix mapped to the combo reel's name plus the combo
        // count, so a prefix P with nCount 3 looks up P3. The first integer of that row is the
        // bonus, and a missing mapping or row yields 0.
        int a_nCount = this.m_ReelManagerPlayer.comboBonusData.nCount;
        string a_ReelName = this.m_ReelManagerPlayer.comboBonusData.reel.Name;

        if (this.c_BonusReels.ContainsKey(a_ReelName))
        {
            string a_Key = string.Format("{0}{1}", this.c_BonusReels[a_ReelName], a_nCount);

            if (def.instance.etcTable.table.ContainsKey(a_Key))
            {
                EtcTable.Data a_Data = def.instance.etcTable.table[a_Key];
                return a_Data.Int(0);
            }
        }

        return 0;
    }

	// 敵ターン
	public void EnemyCommandCreate_Attack(EnemyBattle p_Enemy)
	{
        // Builds a target bit mask with one bit per cat work, masking the index to 0..31 so the
        // shift stays in range; join indices 1 and 3 give 2 + 8 = 10.
        int p_nTarget = 0;
        foreach (BattleCharWork a_Work in this.m_CatWorkList)
		{
			p_nTarget |= 1 << (a_Work.joinWorkIndex & 0x1f);
		}
        // The enemy's command is created as a plain attack with parameter "0" and empty parameter
        // and index lists.
        BattleAI.Result p_Result = BattleAI.Result.Init(eAIAct.ATTACK, p_nTarget, "0");

        List<string> p_ParamList = new List<string>();
        List<int> p_IndexList = new List<int>();

		p_Enemy.battleCommand.Monster_Create
        (
            p_Result, eAIAct.ATTACK, p_ParamList,
            this.m_JoinWorkList, this.m_nCatWorkStart, 
            p_IndexList
        );

        TADebug.Log(scn_Battle.eTAG, "count:" + p_Enemy.battleCommand.m_CmdList.Count);
	}
#endregion // バトルメインループ

    /// <summary>
    /// Empties the three lists that PlayerReel_Start reads when it creates player commands. It is
    /// called from the PlayerReel_Start callback, after those commands are built.
    /// </summary>
    public void ActionList_Clear()
    {
        m_IndexList.Clear();
        m_AIActParamList.Clear();
        m_ActionList.Clear();
    }

    // スタート処理
	private IEnumerator PlayerReel_Start(Action p_Callback)
    {
        // Starts the player reels and resets the shared m_nReelNo, which PlayerReel_Stop,
        // Slip_Check and ActionLabel_Exec all read. The one-frame yield lets rolling begin before
        // any stop is handled.
        m_ReelManagerPlayer.Rolling_Start();

        m_nReelNo = 0;

        yield return 0;

        // Snapshot of each cat's SP condition before any reel stops; it is compared after the loop
        // to flag cats that dropped to Worst during this turn.
        List<NCat.eSPCondition> a_CondList = new List<NCat.eSPCondition>();
        foreach (CatBattle a_Cat in this.m_CatCharList)
        {
            a_CondList.Add(a_Cat.NCat.spCondition);
        }

        PlayerInfo.eBattleAuto a_AutoType = PlayerInfo.instance.BattleAutoTypeGet();
        bool a_bIsAutoStop = false;
        int a_nStopCount = 0;
        int a_nDisableNum = m_ReelManagerPlayer.AllDisableNum();

        // Until tutorial t099 is complete, the auto type is forced to MANUAL, so every reel needs
        // a manual stop.
        if (!TutoHelper.instance.isCompleted(TutoHelper.eTuto.t099))
        {
            a_AutoType = PlayerInfo.eBattleAuto.MANUAL;
        }

        while (true)
        {
            if(m_ReelManagerPlayer.AllDisableState())
            {
                Enemy_NameLabelSetActive(false);
                break;
            }

            a_bIsAutoStop = false;
            // FULL stops every reel automatically. SEMI01 needs the first stop from the player and
            // then stops the rest. SEMI02 stops automatically while fewer than a_nDisableNum - 1
            // stops were made, so with a value of 5 the first four stops are automatic and the
            // fifth waits for the player.
            switch(a_AutoType)
            {
            case PlayerInfo.eBattleAuto.FULL:
                {
                    a_bIsAutoStop = true;
                }
                break;
            case PlayerInfo.eBattleAuto.SEMI01:
                if(a_nStopCount > 0)
                    a_bIsAutoStop = true;
                break;
            case PlayerInfo.eBattleAuto.SEMI02:
                {
                    if (a_nStopCount < a_nDisableNum - 1)
                        a_bIsAutoStop = true;
                }
                break;
            }

            // A stop happens when the manager allows one or the auto type demands it. Otherwise
            // the else branch only moves past cats whose reels are disabled.
            if (m_ReelManagerPlayer.canStop || a_bIsAutoStop)
            {
                if (this.onTutoPlayerReelStopped != null)
                {
                    this.onTutoPlayerReelStopped();
                    this.onTutoPlayerReelStopped = null;
                }

                if (m_ReelManagerPlayer.isAutoStop)
                {
                    yield return new WaitForSeconds(0.3f);
                }

                if (a_bIsAutoStop)
                {
                    // Automatic stops add a random 0.25 to 0.3 second delay, on top of the 0.3
                    // seconds used when the manager's own auto stop is on.
                    yield return new WaitForSeconds(UnityEngine.Random.Range(0.25f, 0.3f));
                }

                if(m_nReelNo < m_ReelManagerPlayer.reelNum)
                {
                    // 無効状態ならスキップするだけ
                    var a_Reel = m_ReelManagerPlayer.Reel_Get(m_nReelNo);
                    // Disabled reels are passed over without a stop, a stop count or a stop sound.
                    if(a_Reel.bDisableState)
                    {
                        m_nReelNo++;
                        continue;
                    }
                    
                    int a_nReelValue = 0;

                    a_nStopCount++;
                    // リールの回転が止まったタイミングで入りたい
                    yield return this.StartCoroutine(
                        PlayerReel_Stop(m_nReelNo,
                            (aiAct, reelValue) =>
                            {
                                int.TryParse(reelValue, out a_nReelValue);
                                ActionLabel_Exec(aiAct);
                            }
                        )
                    );
                    SoundHelper.instance.SePlay(SoundHelper.eNo.se_reel_stop);

                    if(!m_bFever)
                    {
                        // The fever sign check is started without waiting, and only outside fever.
                        StartCoroutine(FeverSign_Check());
                    }

                    // m_nReelNo has already been advanced by the stop, so m_nReelNo - 1 is the
                    // reel just stopped and the special reel runs from the second reel on. If it
                    // reports an end, this coroutine stops before the combo handling and
                    // p_Callback, so the player is not added to the attack order here.
                    if(m_bSpecialReel && m_nReelNo - 1 >= 1)
                    {
                        yield return new WaitForSeconds(1.0f);
                        
                        bool m_bBreak = false;
                        yield return StartCoroutine(SpecialReel_Exec(a_nReelValue,
                                                                     (a_bEnd) =>
                                                                     {
                                                                         m_bBreak = a_bEnd;
                                                                     }));
                        if(m_bBreak)
                        {
                            yield break;
                        }
                    }
                    
                    // Reaching the fever maximum outside fever and outside the special reel runs
                    // fever and restarts the loop, skipping the end check for this pass.
                    if(this.Fever_Get() >= FeverMax_Get() && !m_bFever && !m_bSpecialReel)
                    {
                        yield return StartCoroutine(Fever_Exec());
                        
                        continue;
                    }
                }

                if(m_nReelNo >= m_ReelManagerPlayer.reelNum)
                {
                    break;
                }
            }
            else
            {
                // With no stop allowed, a cat whose reel is disabled still gets its combo and
                // combo bonus checks, and then m_nReelNo moves on. This lets the loop get past
                // disabled reels without player input.
                var a_Cat = m_CatCharList[m_nReelNo];
                
                if (a_Cat.isReelDisable)
                {
					m_ReelManagerPlayer.Combo_Check(this.m_nReelNo, this.catField.transform);
					m_ReelManagerPlayer.ComboBonus_Check(this.m_CatCharList[this.m_nReelNo].work, this.m_nReelNo, true);
					this.m_nReelNo++;
                    if (m_nReelNo >= m_ReelManagerPlayer.reelNum)
                    {
                        break;
                    }
                    continue;
                }
            }
            
            yield return 0;
        }

        //! コンディションに変化があった場合はフラグを立てておく
        int a_nIndex = 0;
        foreach (CatBattle a_Cat in this.m_CatCharList)
        {
            // Only a change into Worst from another condition sets ChangeCondition_CurrentTurn;
            // cats that were already Worst before the reels rolled are left alone.
            if (a_CondList[a_nIndex] != NCat.eSPCondition.Worst && a_Cat.NCat.spCondition == NCat.eSPCondition.Worst)
            {
                a_Cat.ChangeCondition_CurrentTurn = true;
            }
            a_nIndex++;
        }
        
        // setFlg用のエンブレムを削除
        Destroy(m_ReelManagerPlayer.reach);

        //! コンボボーナスの取得
        PlayerComboBonus_Exec();

        // コンボアニメーション
        if (m_ReelManagerPlayer.comboAnimData.isFixed && !(m_bFever))
        {
            yield return StartCoroutine(reelManagerPlayer.ComboAnimation_Exec(catField.transform));
        }
        
        //! ゲームガード対策
        List<string> m_NameList = m_ReelManagerPlayer.ReelName_GetList();

        // Awaited with the stopped reel names, so it finishes before any player command is
        // created.
        yield return this.StartCoroutine(this.onPlayerReelStoppedAll(m_NameList));

        // One player reel command is created for each action in m_ActionList. Each uses the target
        // flag from PlayerTarget_Check and the parameter and index entries stored under that
        // action.
        foreach (eAIAct action in m_ActionList)
        {
            var a_nFlag = this.PlayerTarget_Check(action, m_IndexList[action], 0);

            this.m_BattleCommandPlayer.PlayerReelCommand_Create(action, this.m_AIActParamList[action], this.m_IndexList[action], a_nFlag);
        }

        // The forced stop positions are cleared, so later PlayerReel_Stop calls fall back to -1.
        m_PlayerForceStopIndex.Clear();

        // The callback runs last because the caller's callback clears the action lists that the
        // loop above has just read.
        p_Callback();
    }

    //! プレイヤーリールが止まったときの処理
    public IEnumerator PlayerReel_Stop(int p_nReelNo, Action<eAIAct, string> p_CallBack, bool p_bSlip = true)
    {
        // Stops one player reel and waits until its stop callback fires. A disabled reel returns
        // at once, without calling p_CallBack or advancing m_nReelNo.
        Reel a_Reel = m_ReelManagerPlayer.Reel_Get(p_nReelNo);

        if (a_Reel.bDisableState == true) yield break;
        
        // Uses the forced stop index for this reel when any are stored, otherwise -1.
        int a_nStopIndex = this.m_PlayerForceStopIndex != null && this.m_PlayerForceStopIndex.Count > 0 ? this.m_PlayerForceStopIndex[p_nReelNo] : -1;
        bool a_bWait = true;

        m_ReelManagerPlayer.Rolling_StopForPlayer(this.m_nReelNo,
                                          (p_Cell) =>
                                          {
	                                          // The stopped cell's reel type is mapped to an AI
	                                          // action through def.c_ReelToAIAct. m_nReelNo is
	                                          // advanced only after p_CallBack, so the caller's
	                                          // callback still sees the reel that stopped.
	                                          eAIAct m_Action = def.c_ReelToAIAct[(int)p_Cell.reelData.Reel];
	                                          string m_ReelValue = p_Cell.reelData.ReelValue;
	                                          
	                                          this.PlayerReel_Stop(a_Reel, m_Action, m_ReelValue);
                                              
                                              p_CallBack(m_Action, m_ReelValue);
                                              this.m_nReelNo++;
                                              a_bWait = false;
                                          },
                                          (SlipCountGet) =>
                                          {
	                                          //! スベりの計算をする
	                                          if(p_bSlip)
	                                          {
	                                              CatBattle a_Cat = m_CatCharList[p_nReelNo];
	                                              SlipCountGet(ReelControl(a_Cat));
	                                          }
                                          }, a_nStopIndex);

		// Polls every frame until the stop callback clears a_bWait.
		while(a_bWait)
		{
			yield return 0;
		}
	}

    //! リール操作
	public int ReelControl(CatBattle p_Cat)
    {
		//! フィーバー中ならスベりなし
		if(m_bFever)
		{
			// Fever forces zero slips, so the reel stays where it was stopped.
			return 0;
		}

		int a_nSearchCount;
		bool a_bAdvantage;
		// Reads how many cells to search and whether matches are favoured; Slip_Check then picks
		// the offset from the current stop position.
		SlipData_Get(p_Cat, out a_nSearchCount, out a_bAdvantage);

		TADebug.Log(scn_Battle.eTAG, "スベり数：" + a_nSearchCount);
		TADebug.Log(scn_Battle.eTAG, "Advantage:" + a_bAdvantage);

        int m_nSlipCount = 0;

		//! スベール判断
        m_nSlipCount = Slip_Check(a_nSearchCount, a_bAdvantage, p_Cat.reel);
		
		return m_nSlipCount;
    }

    // 検索数とアドバンテージのデータ取得
    private EtcTable.Data SlipData_ClearCheck(List<EtcTable.Data> p_DataList, int p_nRate)
    {
        // Rows are checked against the header's HP remain rate. Column 2 is the threshold and
        // column 3 the direction: 1 passes when the rate is at or above the threshold, and any
        // other value passes when it is at or below. Null rows are skipped.
        int a_nHPRemain = CommonUI.instance.header.HP_RemainRate();
        
        //達成Indexを検索
        int a_nClearIndex = 0; 
        foreach (EtcTable.Data kvp in p_DataList)
        {
            if (kvp == null)
                continue;

            int a_nvalue = kvp.toInt(2);
            bool a_bLess = kvp.toInt(3) == 1? true: false;

            if (a_bLess)
            {
                // 値より安い場合はIndex追加
                if (a_nHPRemain >= a_nvalue) a_nClearIndex++;
            }
            else
            {
                //　値より高い場合はIndex追加
                if (a_nHPRemain <= a_nvalue) a_nClearIndex++;
            }
        }

        // With no passing row, the group is rejected with null. If any row passes, the choice
        // below depends only on row 0's column 4, not on which row passed.
        if (a_nClearIndex == 0)
            return null;

        //Indexなら第一要素を選択
        EtcTable.Data m_DataResult =p_DataList[0];

        int a_nRateResult = m_DataResult.toInt(4);

        // Column 4 of row 0 is a percentage, and 100 always picks row 0. Otherwise p_nRate, rolled
        // from 1 to 100, picks row 0 when it is at most that value and row 1 when it is above, so
        // 30 gives row 0 for rolls 1 to 30.
        if (a_nRateResult == 100)
            return m_DataResult;
        
        //Indexだった場合ランダム
        bool a_bZero = false;
       
        if(p_nRate <= a_nRateResult)
            a_bZero = true;
        
        return a_bZero ? m_DataResult : p_DataList[1];
    }

	//! スベり数とアドバンテージを取得
	public void SlipData_Get(CatBattle p_Cat, out int p_nSearchCount, out bool p_bAdvantage)
	{
        int a_nHPRemain = CommonUI.instance.header.HP_RemainRate();

		//! 第一列は初手負け
		if(p_Cat.work.workIndex == 0)
		{
			if(p_Cat.work.NCat.spCondition == NCat.eSPCondition.Bad)
			{
				p_nSearchCount = 3;
				p_bAdvantage = false;
			}
			else
			{
				p_nSearchCount = 0;
				p_bAdvantage = true;
			}
            return;
		}

        // One roll from 1 to 100 is shared by both row groups, so both are judged with the same
        // value.
        int a_nRandomValue = UnityEngine.Random.Range(1, 101);

        List<EtcTable.Data> a_DataList = new List<EtcTable.Data>();

        for (int i=0;i<2;i++)
        {
            // Keys are built from the upper-cased condition name, so Bad gives SLIP_BAD_0 and
            // SLIP_BAD_1. Missing keys add null, so the row positions stay fixed at 0 and 1.
            string key = "SLIP_" + p_Cat.NCat.spCondition.ToString().ToUpper() + "_" + i;
            
            if (def.instance.etcTable.table.ContainsKey(key))
            {
                a_DataList.Add(def.instance.etcTable.table[key]);
            }
            else
            {
                a_DataList.Add(null);
            }

        }

        // A chosen row gives the search count in column 5 and the advantage flag in column 6.
        EtcTable.Data a_ClearCheckData = SlipData_ClearCheck(a_DataList,a_nRandomValue);

        if (a_ClearCheckData != null)
        {
            p_nSearchCount = a_ClearCheckData.toInt(5);
            p_bAdvantage = a_ClearCheckData.toInt(6) == 1? true : false;
            return;
        }

        // Rows 2 and 3 are tried the same way only when rows 0 and 1 pass no HP check. If these
        // fail too, the result is no search and no advantage.
        a_DataList.Clear();

        for (int i2 = 2; i2 < 4;  i2++ )
        {
            string key = "SLIP_" + p_Cat.NCat.spCondition.ToString().ToUpper() + "_" + i2;

            if (def.instance.etcTable.table.ContainsKey(key))
            {
                a_DataList.Add(def.instance.etcTable.table[key]);
            }
            else
            {
                a_DataList.Add(null);
            }
        }
        a_ClearCheckData = SlipData_ClearCheck(a_DataList, a_nRandomValue);
        if (a_ClearCheckData != null)
        {
            p_nSearchCount = a_ClearCheckData.toInt(5);
            p_bAdvantage = a_ClearCheckData.toInt(6) == 1 ? true : false;
            return;
        }

        p_nSearchCount = 0;
        p_bAdvantage = false;
    }

    // 一つ前のリールの停止位置から
	public int Slip_Check(int p_nSearchCount, bool p_bAdvantage, Reel p_Reel)
	{
		//! 1つ前のリールと比較する
		ReelCell m_Comparison = null;
		
		// The comparison cell is the stop cell of the reel before m_nReelNo. It stays null for the
		// first reel, or when that reel is disabled.
		if (m_nReelNo - 1 >= 0)
		{
			Reel a_PreReel = m_CatCharList[m_nReelNo - 1].reel;
			
			if (a_PreReel.bDisableState == false)
			{
				m_Comparison = a_PreReel.StopCell;
			}
		}
		
		//! 戻り値
		int m_nChangeIndex = 0;

		//! 評価用
		List<int> m_ReelValuationList = new List<int>();

		// For the first reel without advantage, the slip is a plain random offset from 0 to
		// p_nSearchCount inclusive, with no scoring.
		if(m_nReelNo == 0 && !p_bAdvantage && p_nSearchCount != 0)
		{
            m_nChangeIndex = UnityEngine.Random.Range(0, p_nSearchCount + 1);
			return m_nChangeIndex;
		}

        int a_nSearchCount = p_nSearchCount;
        // A search count of -1 means scanning up to the whole reel and stopping at the first cell
        // that scores 0 or more.
        if (p_nSearchCount == -1) a_nSearchCount = p_Reel.nCellNum_All;

        List<ReelCell> m_FrontSlips = new List<ReelCell>();

        for (int i = 0; i < a_nSearchCount + 1; i++)
        {
            // Offsets wrap using nCellNum_All - 1: with 10 cells and stop index 8, offsets 0, 1
            // and 2 read cells 8, 0 and 1.
            int m_nIndex = p_Reel.nStopIndex + (i);
            if (m_nIndex + 1 >= p_Reel.nCellNum_All)
            {
                m_nIndex = m_nIndex - (p_Reel.nCellNum_All - 1);
            }

            ReelCell Attack = p_Reel.ReelCell_Get(m_nIndex);

            int m_calcResult = SlipReelEvaluation(p_bAdvantage, Attack, m_Comparison, m_FrontSlips);

            // Score i belongs to offset i, so the chosen list position is returned directly as the
            // slip count.
            m_ReelValuationList.Add(m_calcResult);

            if (p_nSearchCount == -1 && m_calcResult >= 0) break;

            m_FrontSlips.Add(Attack);
        }

        //! 全部0点なら変更しない
        bool a_bIsAllZero = true;
        foreach (int a_nResult in m_ReelValuationList)
        {
            if (a_nResult != 0)
            {
                a_bIsAllZero = false;
                break;
            }
        }
        // If no cell scores anything other than 0, there is no slip.
        if (a_bIsAllZero) return 0;

        //! 最もやる気ゲージが高いリールに変更する
        List<int> m_BestIndexList = new List<int>();
        m_BestIndexList.Add(0);

        // Starting from -100 makes the first score the initial maximum, since scores are only -2,
        // 0 or 2. A later higher score restarts the tie list, and equal scores join it.
        var m_FirstMaxVal = -100;

        for (int i = 0; i < m_ReelValuationList.Count; i++)
        {
            if (m_FirstMaxVal < m_ReelValuationList[i])
            {
                m_FirstMaxVal = m_ReelValuationList[i];
                m_nChangeIndex = i;

                m_BestIndexList[0] = i;

                if ( m_BestIndexList.Count > 1 )
                {
                    m_BestIndexList = new List<int>();
                    m_BestIndexList.Add( i );
                }
            }
            else if (m_FirstMaxVal == m_ReelValuationList[i])
            {
                m_BestIndexList.Add(i);
            }
        }

        //! 評価が最も高い目が複数あった場合はランダムに選ばれるようにする
        if (m_BestIndexList.Count > 1 && m_nChangeIndex != 0)
        {
            int m_IndexRandom = UnityEngine.Random.Range(0, m_BestIndexList.Count);

            m_nChangeIndex = m_BestIndexList[m_IndexRandom];
        }

        return m_nChangeIndex;
      }

    public int SlipReelEvaluation(bool p_bAdvantage, ReelCell p_Cell, ReelCell p_Cell_Left, List<ReelCell> p_Cell_FrontList )
    {
		// Scores 2 when the cell matches the comparison cell in both reel type and name and the
		// comparison cell's reel type is nonzero; otherwise it scores 0. Negating without
		// advantage turns a match into -2, so Slip_Check steers away from matches instead of
		// toward them.
		int a_nResult = 0;

        // 前のリールが止まってないか、配列に何も入ってない
        if (p_Cell_Left != null && (int)p_Cell_Left.reelData.Reel != 0)
        {
            //　直前のリール成功
            if (p_Cell.reelData.Reel == p_Cell_Left.reelData.Reel &&
                p_Cell.reelData.Name == p_Cell_Left.reelData.Name)
            {
                a_nResult += 2;
            }
        }

        // アドバンテージがない場合は0を基盤に減算
        if(!p_bAdvantage) a_nResult *= -1;

        return a_nResult;
    }

	//! プレイヤーがコンボボーナスアニメーションを再生するリールに止まった場合の処理
	public void PlayerComboBonus_Exec()
	{
        // Applies the combo only when it is fixed and fever is off. ATTACK or CRITICAL combos
        // raise AttackUp from the ATK row, GUARD or GUARD_ULTRA combos raise GuardUp from the
        // GUARD row, and any other reel type adds nothing.
        ReelManager.ComboData m_Data = m_ReelManagerPlayer.comboBonusData;

		if (m_Data.isFixed && !m_bFever)
		{
			BattleCharWork.eCOND a_CondIndex = BattleCharWork.eCOND.None;
            string m_Key = "PLAYER_REEL_COMBO_REV_";

            switch (m_Data.reel.Reel)
			{
			case eREELCMD.CRITICAL:
			case eREELCMD.ATTACK:
				m_Key += "ATK";
                a_CondIndex = BattleCharWork.eCOND.AttackUp;
				break;
			case eREELCMD.GUARD_ULTRA:
			case eREELCMD.GUARD:
				m_Key += "GUARD";
                a_CondIndex = BattleCharWork.eCOND.GuardUp;
				break;
			}

            if (a_CondIndex == BattleCharWork.eCOND.None) return;

            // 攻撃のみ？防御のみ？
            if (a_CondIndex == BattleCharWork.eCOND.AttackUp || a_CondIndex == BattleCharWork.eCOND.GuardUp)
            {
                // The row entry at nCount - 1 is a percent added on top of 100, so an entry of 20
                // sets 120. Only acting cats from nStartIndex through nEndIndex inclusive receive
                // it.
                int a_nComboRate = def.instance.etcTable.table[m_Key].Int(m_Data.nCount - 1) + 100;
                int a_nStart = m_ReelManagerPlayer.comboBonusData.nStartIndex;
                int a_nEnd = m_ReelManagerPlayer.comboBonusData.nEndIndex;

                for (int i = a_nStart; i < a_nEnd + 1; i++)
                {
                    CatBattle a_Cat = m_CatCharList[i];
                    if (!a_Cat.isAction) continue;
                    a_Cat.work.ReelComboBonus_Set(a_CondIndex, a_nComboRate);
                }
            }
		}
	}
	
	//! リール停止後のアクションラベル表示
	public void ActionLabel_Exec(eAIAct p_Action)
	{
        // 止まった座標に格納されていくの値を取得
        CatBattle a_Cat = m_CatCharList[m_nReelNo];
        ReelCell m_StopCell = a_Cat.reel.StopCell;

		// Called from the stop callback before m_nReelNo advances, so it reads the cat whose reel
		// just stopped. Outside fever, the stop cell's attack and guard revisions are stored as
		// offsets from 100, so 130 becomes 30. A disabled reel still gets these values but no
		// parameter animation.
		if (!m_bFever)
		{
			a_Cat.work.condReelValue_Set (BattleCharWork.eCOND.AttackUp, a_Cat.reel.AtkRev_StopCell - 100);
			a_Cat.work.condReelValue_Set (BattleCharWork.eCOND.GuardUp, a_Cat.reel.GuardRev_StopCell - 100);
		}
        
        if (a_Cat.isReelDisable) return;

        StartCoroutine(ParamAnim(a_Cat, p_Action));
    }
    
    //! 行動値アニメーション
    // 攻撃と防御でリードが違う
    public IEnumerator CatRateAnimation_Exec(bool p_bAttack, Vector3 p_PivotPos, Action<int> p_CallBack)
    {
        // The guard pass runs only once: it sets m_bGuard at its end, and any later guard call
        // returns here at once.
        if (m_bGuard && !p_bAttack) yield break;

        bool a_bMessage = PlayerInfo.instance.IsMessage;

        BattleCharWork.eCOND a_Cond = p_bAttack ? BattleCharWork.eCOND.AttackUp : BattleCharWork.eCOND.GuardUp;
        List<CatBattle> a_CatActionList = new List<CatBattle>();
        
        foreach (CatBattle a_Cat in this.m_CatCharList)
        {
            if (a_Cat.isAction)
            {
                a_CatActionList.Add(a_Cat);
            }
        }
        
        var a_fPlayerParam = p_bAttack ? m_PlayerWork.attack : m_PlayerWork.guard;

        int a_nCount = 0;
        
        foreach (CatBattle a_Cat in m_CatCharList)
        {
            actionLabel a_ALabel = a_Cat.draw.actionLabel;
            a_ALabel.label.color = Color.white;

            // The attack pass labels only acting cats, while the guard pass labels every cat. Each
            // value is floor(player stat × (1 + summed condition percent / 100)), at least 1, so
            // player attack 200 with a 25 percent sum gives 250.
            if ((a_Cat.isAction && p_bAttack) || !p_bAttack)
            {
                a_nCount++;

				int a_nCatParam = Mathf.FloorToInt(a_Cat.work.condBaseValue_Get(a_Cond) + a_Cat.work.condActiveValue_Get(a_Cond) + a_Cat.work.condReelValue_Get(a_Cond) + a_Cat.work.condAffinityValue_Get(a_Cond));
				int a_nActionValue = Mathf.FloorToInt (a_fPlayerParam * (((float)a_nCatParam / 100f) + 1f));

				if (a_nActionValue <= 0) {
					a_nActionValue = 1;
				}

                string a_ColorTag = string.Empty;

                if (p_bAttack)
                {
                    a_ALabel.label.text = actionLabel.c_AttackIcon + actionLabel.c_TagSpace;
                    a_ColorTag = actionLabel.c_RedTag;
                }
                else
                {
                    a_ALabel.label.text = actionLabel.c_DefenceIcon + actionLabel.c_TagSpace;
                    a_ColorTag = actionLabel.c_GreenTag;
                }

                a_ALabel.label.text += a_ColorTag + a_nActionValue.ToString() + "[-]";

                // a_nCount tracks the running label animations. Each finished animation decrements
                // it, and the loop below waits for zero.
                this.StartCoroutine(a_ALabel.CatParamAnim(() => { a_nCount--; }, 1));
            }
        }

        while (a_nCount > 0)
            yield return 0;

        // コンボ状態のリールによる変動率
        float a_fComboRateValue = 1f;

        var a_ReelCmd = m_ReelManagerPlayer.comboBonusData.reel.Reel;

        // コンボ中なら
        if (m_ReelManagerPlayer.comboBonusData.isFixed)
        {
            // 攻撃的なリールで止まった場合攻撃に★コンボ倍率をかける
            if ((p_bAttack && (a_ReelCmd == eREELCMD.ATTACK || a_ReelCmd == eREELCMD.CRITICAL)) ||
                (!p_bAttack && (a_ReelCmd == eREELCMD.GUARD || a_ReelCmd == eREELCMD.GUARD_ULTRA)))
            {
                // A combo whose reel type matches the pass multiplies by 1 + rate / 100, taken
                // from the row entry at nCount - 1; the message shows rate + 100. Cats in the
                // combo range are relabelled from work.attack or work.guard, so 200 × 1.25 × 1.2
                // gives 300 for a rate of 20.
                ReelManager.ComboData a_Combo = m_ReelManagerPlayer.comboBonusData;
                string a_Key = p_bAttack ? "PLAYER_REEL_COMBO_REV_ATK" : "PLAYER_REEL_COMBO_REV_GUARD";
                int a_nComboRate = def.instance.etcTable.table[a_Key].Int(m_ReelManagerPlayer.comboBonusData.nCount - 1);
                a_fComboRateValue = 1f + ((float)a_nComboRate * 0.01f);

                if (a_bMessage)
                {
                    a_nComboRate += 100;

                    string a_Text = string.Format(Localization.Get("battlemessage_combo_attack"), a_Combo.nCount, a_nComboRate);

                    if (!p_bAttack)
                    {
                        a_Text = string.Format(Localization.Get("battlemessage_combo_guard"), a_Combo.nCount, a_nComboRate);
                    }

                    yield return StartCoroutine(ForCatRateAnim_ShowRateText(p_bAttack, a_Text, p_PivotPos));
                }

                int a_nStart = m_ReelManagerPlayer.comboBonusData.nStartIndex;
                int a_nEnd = m_ReelManagerPlayer.comboBonusData.nEndIndex;

                for (int i = a_nStart; i < a_nEnd + 1; i++)
                {
                    CatBattle a_Cat = m_CatCharList[i];

                    actionLabel a_ALabel = a_Cat.draw.actionLabel;
                    a_ALabel.label.color = Color.white;

                    a_nCount++;

                    float a_fCatParam = p_bAttack ? a_Cat.work.attack : a_Cat.work.guard;

					int a_nActionValue = Mathf.FloorToInt(a_fPlayerParam * (1f + (a_fCatParam * 0.01f)) * a_fComboRateValue);

					if (a_nActionValue <= 0) {
						a_nActionValue = 1;
					}

                    this.ForCatRateAnim_ActionLabelSet(p_bAttack, a_ALabel, a_nActionValue, () => { a_nCount--; });
                }

                while (a_nCount > 0)
                    yield return 0;
            }
        }
        
        // 攻撃リールが止まった場合乗算値取得
        if (p_bAttack)
        {
            // ATTACK_UP cells add their stop values to 100 as a percentage, so two reels with 10
            // and 15 give 125, a factor of 1.25. Acting cats are relabelled with player attack ×
            // (1 + cat attack / 100) × combo factor × this factor, with a floor of 1.
            int a_nAtkUpCount = m_ReelManagerPlayer.ReelCmd_CountGet(eREELCMD.ATTACK_UP);

            // いずれかのリールに攻撃力アップが停止している場合乗算
            if (a_nAtkUpCount > 0)
            {
                int a_nAtkUpRate = 0;

                for (int i = 0; i < m_ReelManagerPlayer.reelNum; i++)
                {
                    var a_Reel = m_ReelManagerPlayer.Reel_Get(i);
                    if (a_Reel.StopCell.ReelCmdCheck(eREELCMD.ATTACK_UP))
                    {
                        a_nAtkUpRate += a_Reel.ReelValue_StopCell;
                    }
                }
                a_nAtkUpRate += 100;

                float a_fAtkUpRateValue = (float)a_nAtkUpRate * 0.01f;
                
                if (a_bMessage)
                {
                    string a_Text = string.Format(Localization.Get("battlemessage_attackup"), a_nAtkUpCount, a_nAtkUpRate);
                    yield return StartCoroutine(ForCatRateAnim_ShowRateText(p_bAttack, a_Text, p_PivotPos));
                }

                // 行動しているキャラの行動力をかけていく
                foreach (CatBattle a_Cat in a_CatActionList)
                {
                    actionLabel a_ALabel = a_Cat.draw.actionLabel;
                    a_ALabel.label.color = Color.white;

                    a_nCount++;

					int a_nActionValue = Mathf.FloorToInt(m_PlayerWork.attack * (1f + (a_Cat.work.attack / 100f)) * a_fComboRateValue * a_fAtkUpRateValue);

					if (a_nActionValue <= 0) {
						a_nActionValue = 1;
					}

                    this.ForCatRateAnim_ActionLabelSet(p_bAttack, a_ALabel, a_nActionValue, () => { a_nCount--; });
                }

                while (a_nCount > 0)
                    yield return 0;
            }
        }
        
		// Marks the guard pass as done, which makes the early return at the top skip any later
		// guard pass.
		if (!p_bAttack)
		{
			this.m_bGuard = true;
		}

		// Unless the message speed is VERYFAST, a half-second pause ends the animation.
		if (!PlayerInfo.instance.BattleMessageTypeCheck (PlayerInfo.eMessageSpeed.VERYFAST)) {
			yield return new WaitForSeconds (0.5f);
		}
    }
}
