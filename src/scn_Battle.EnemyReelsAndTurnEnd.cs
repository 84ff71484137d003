/*
 * Runs the reel-driven parts of a battle turn. On the enemy side it asks BattleAI for an action
 * and picks one stop cell per enabled reel to match it. It then spins the reels and forces each to
 * that cell, turns the stopped cells into monster commands, and sets attack and guard reel
 * bonuses. Player reel stops either run a command at once or are collected into the shared
 * m_IndexList, m_ActionList and m_AIActParamList for later execution. At turn end, State_Update
 * resets combos, labels, commands, condition durations and reel bonuses, SP_Update adjusts each
 * cat's SP condition, and State_TurnEnd picks the next state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using obvitro.consts;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class scn_Battle : SceneBase
{
	#region Virtual
	/// <summary>
	///     敵のリールの動作に関するコルーチン
	/// </summary>
	/// <param name="p_nIndex">対象のエネミーの番号</param>
	/// <returns></returns>
	private IEnumerator EnemyReel_Start(int p_nIndex, Action<int, bool> p_Callpack)
	{
		EnemyBattle a_Enemy = m_EnemyCharList[p_nIndex];
		ReelManager a_ReelMan = a_Enemy.reelMan;

		// With every reel disabled, completion is reported at once: no AI runs, no command is
		// queued and the enemy's reel bonus values are left untouched.
		if (a_ReelMan.AllDisableState())
		{
			p_Callpack(p_nIndex, true);
			yield break;
		}

		BattleAI.Result a_Res = BattleAI.BattleAI_Exec(p_nIndex, a_Enemy.aiData, m_JoinWorkList, m_nCatWorkStart, this);

		Dictionary<eAIAct, List<int>> a_IndexList = new Dictionary<eAIAct, List<int>>();
		Dictionary<eAIAct, List<string>> a_AIActParamList = new Dictionary<eAIAct, List<string>>();
		List<eAIAct> a_ActionList = new List<eAIAct>();
		// Reels only spin when the enemy is not in its isTame state and, for a SKILL action, only
		// when isEffectSkill is set; otherwise a_ActionList stays empty, so no command is created
		// below, but the reel bonus pass still runs.
		if ((a_Res.action != eAIAct.SKILL && !a_Enemy.work.isTame) ||
			(a_Res.action == eAIAct.SKILL && !a_Enemy.work.isTame && a_Enemy.work.isEffectSkill))
		{
			// 適用するリールの出目情報を作成
			List<int> a_nStopIndexList = EnemyReel_AI(a_ReelMan, a_Res);

			List<ReelCell> a_StopCellList = new List<ReelCell>();
			// EnemyReel_AI returns one entry per enabled reel, so this counter advances only on
			// enabled reels to stay aligned with that list.
			int a_nIndex = 0;
			for (int i = 0; i < a_ReelMan.reelNum; i++)
			{
				Reel a_Reel = a_ReelMan.Reel_Get(i);
				if (a_Reel.bDisableState) continue;
				int a_nCellIndex = a_nStopIndexList[a_nIndex];
				a_StopCellList.Add(a_ReelMan.Reel_Get(i).ReelCell_Get(a_nCellIndex));
				a_nIndex++;
			}

			a_ReelMan.Rolling_Start();
			// The reels roll for 0.3 seconds before the first forced stop.
			yield return new WaitForSeconds(0.3f);
			bool a_bStopped = false;
			// Counts down as stop callbacks run; the wait after the loop ends once it reaches
			// zero.
			int a_nStopCount = a_nStopIndexList.Count;

			a_nIndex = 0;
			for (int i = 0; i < a_ReelMan.reelNum; i++)
			{
				// Before each enabled reel is stopped, the loop idles while m_bSpecialReel or
				// m_bFever is set; PlayerReelStopped_Exec sets m_bSpecialReel on a special reel.
				Reel a_Reel = a_ReelMan.Reel_Get(i);

				if (a_Reel.bDisableState)
				{
					a_nStopCount--;
					continue;
				}

				while (m_bSpecialReel || m_bFever) yield return 0;

				int a_nStopIndex = a_nStopIndexList[a_nIndex];
				// The callback, not the loop body, advances a_nIndex, so the next enabled reel
				// reads the following entry of a_nStopIndexList.
				a_ReelMan.Rolling_StopForForce(i, a_nStopIndex, (p_Cell) => {
					MonsterReelStopped_Exec(a_Res, ref a_IndexList, ref a_AIActParamList, ref a_ActionList, p_Cell, a_Enemy);
					a_nStopCount--;
					a_bStopped = true;
					a_nIndex++; 
				});

				while (!a_Reel.isStopped) yield return 0;

				// Started without waiting, so the next reel can be stopped while this one
				// animates.
				StartCoroutine(a_ReelMan.Reel_Get(i).ReelStopAnim());
			}

			while (a_nStopCount > 0) yield return 0;
			// a_bStopped is true once any stop callback has run. For a SKILL action, the actions
			// gathered from the stopped cells are thrown away and replaced by a single SKILL entry
			// with parameter "0" and index 0.
			if (a_Res.action == eAIAct.SKILL && a_bStopped)
			{
				// エフェクトスキルのみのため、通常の行動を無効にするために、エフェクトスキルのみにする
				a_AIActParamList.Clear();
				a_IndexList.Clear();
				a_ActionList.Clear();
				a_ActionList.Add(a_Res.action);
				List<string> a_List = new List<string>();
				a_List.Add("0");
				a_AIActParamList.Add(a_Res.action, a_List);
				List<int> a_nList = new List<int>();
				a_nList.Add(0);
				a_IndexList.Add(a_Res.action, a_nList);
			}
		}

		// 各アクションに基づいたモンスターコマンドを生成
		foreach (eAIAct action in a_ActionList)
		{
			// Keys of a_IndexList and a_AIActParamList are added together with the action's entry
			// in a_ActionList, so both lookups find the action; REEL_HEAL cells run directly and
			// never appear here.
			a_Enemy.battleCommand.Monster_Create(a_Res, action, a_AIActParamList[action], m_JoinWorkList, m_nCatWorkStart, a_IndexList[action]);
		}

		BattleCharWork.eCOND a_AttackUp = BattleCharWork.eCOND.AttackUp;
		BattleCharWork.eCOND a_GuardUp = BattleCharWork.eCOND.GuardUp;
		int a_nAtkRateTotal = 0;
		int a_nGuardRateTotal = 0;
		for (int i = 0; i < a_ReelMan.reelNum; i++)
		{
			int a_nAtkRev = a_ReelMan.Reel_Get(i).AtkRev_StopCell;
			// Each reel's stop-cell value is a percentage where 100 means unchanged and values of
			// 0 or less count as nothing. For example, 120, 0 and 90 give 20 + 0 − 10 = 10.
			a_nAtkRateTotal += (a_nAtkRev <= 0) ? 0 : (a_nAtkRev - 100);
			int a_nGuardRev = a_ReelMan.Reel_Get(i).GuardRev_StopCell;
			a_nGuardRateTotal += (a_nGuardRev <= 0) ? 0 : (a_nGuardRev - 100);
		}
		// A total below −100 is raised to −99, while exactly −100 stays; for example, −150 becomes
		// −99.
		if (a_nAtkRateTotal < -100) a_nAtkRateTotal = -99;
		if (a_nGuardRateTotal < -100) a_nGuardRateTotal = -99;
		// The bonus is a floored share of the base value: base 50 with total 10 gives 5, and base
		// 55 with total −30 gives floor(−16.5) = −17.
		float a_fAtk = Mathf.Floor(a_Enemy.work.condBaseValue_Get(a_AttackUp) * (a_nAtkRateTotal * 0.01f));
		a_Enemy.work.condReelValue_Set(a_AttackUp, a_fAtk);
		float a_fGuard = Mathf.Floor(a_Enemy.work.condBaseValue_Get(a_GuardUp) * (a_nGuardRateTotal * 0.01f));
		a_Enemy.work.condReelValue_Set(a_GuardUp, a_fGuard);

		p_Callpack(p_nIndex, true);
	}

	/// <summary>
	/// Builds and runs a one-off command for a single cat, whose work index must be m_nCatWorkStart
	/// or above. The GameObject is destroyed in the completion callback. The target bit is 1
	/// &lt;&lt; index, so index 5 gives 32.
	/// </summary>
	public IEnumerator PlayerReelCommand_CreateAndExec(eAIAct p_AIAct, string p_AIActParam, int p_nIndex)
	{
		int a_nFlag = 1 << p_nIndex;
		List<string> a_AIActParamList = new List<string>();
		a_AIActParamList.Add(p_AIActParam);
		List<int> a_nIndexList = new List<int>();
		a_nIndexList.Add(p_nIndex);
		BattleCommand a_BattleCommand = BattleCommand.Create("BattleCommand");

		if (p_nIndex >= m_nCatWorkStart)
		{
			a_BattleCommand.PlayerReelCommand_Create(p_AIAct, a_AIActParamList, a_nIndexList, a_nFlag);
			yield return StartCoroutine(a_BattleCommand.BattlePlayerCommand_Exec(this, () =>
			{
				Object.Destroy(a_BattleCommand.gameObject);
			}));
		}
	}

	/// <summary>
	/// Unlike PlayerReelCommand_CreateAndExec, this queues the action on the shared
	/// m_BattleCommandPlayer instead of running it.
	/// </summary>
	public void PlayerCommandCreate_NoAttackReel(eAIAct p_AIAct, string p_AIActParam, int p_nIndex)
	{
		int a_nFlag = 1 << p_nIndex;
		List<string> a_AIActParamList = new List<string>();
		a_AIActParamList.Add(p_AIActParam);
		List<int> a_nIndexList = new List<int>();
		a_nIndexList.Add(p_nIndex);

		if (p_nIndex >= m_nCatWorkStart)
		{
			m_BattleCommandPlayer.PlayerReelCommand_Create(p_AIAct, a_AIActParamList, a_nIndexList, a_nFlag);
		}
	}

	private void PlayerReelStopped_Exec(eAIAct p_AIAct, string p_AIActParam, string p_ReelName)
	{
		// プレイヤーのリール停止時に行われるエフェクト等の処理はここに追加。
		int a_nIndex = m_nReelNo;
		// m_nReelNo is the cat's position in m_CatCharList; the SP gain from the reel table goes
		// only to that cat, with no talk lines and in battle mode.
		int a_nSp = def.instance.reelTable.tableByName[p_ReelName].Sp;
		List<CatBattle> a_CatList = new List<CatBattle>();
		a_CatList.Add(m_CatCharList[a_nIndex]);
		StartCoroutine(SP_Update(a_nSp, false ,true, a_CatList));

		// CRITICAL is merged into ATTACK before the switch, so both share one accumulated entry.
		if (p_AIAct == eAIAct.CRITICAL) p_AIAct = eAIAct.ATTACK;

		switch (p_AIAct)
		{
			// 即時発動されるスキル
			case eAIAct.REEL_COIN:	// ドーナツ
			case eAIAct.REEL_HEAL:	// フード
			case eAIAct.NONE:
			case eAIAct.GUARD:
				// The cat list position is shifted by m_nCatWorkStart to become the cat's work
				// index.
				StartCoroutine(PlayerReelCommand_CreateAndExec(p_AIAct, p_AIActParam, a_nIndex + m_nCatWorkStart));
				break;
			// 今回は発動しないスキル
			case eAIAct.REEL_SPECIAL:
				m_bSpecialReel = true;
				break;
			// Waiting actions accumulate per action in m_ActionList in first-seen order; indexes
			// stored here are cat list positions, not work indexes.
			default:
				// 発動を待つスキル
				List<int> a_nList = new List<int>();
				List<string> a_SkillNameList = new List<string>();
				if (!m_IndexList.ContainsKey(p_AIAct))
				{
					a_nList.Add(a_nIndex);
					m_IndexList.Add(p_AIAct, a_nList);
					m_ActionList.Add(p_AIAct);
				}
				else
				{
					m_IndexList[p_AIAct].Add(a_nIndex);
				}

				if (!m_AIActParamList.ContainsKey(p_AIAct))
				{
					// Only the first parameter for an action is replaced by "0" when empty; later
					// ones are appended as they are.
					if (string.IsNullOrEmpty(p_AIActParam)) p_AIActParam = "0";
					a_SkillNameList.Add(p_AIActParam);
					m_AIActParamList.Add(p_AIAct, a_SkillNameList);
				}
				else
				{
					m_AIActParamList[p_AIAct].Add(p_AIActParam);
				}
				break;
		}
	}

	public IEnumerator ParamAnim(CatBattle p_Cat, eAIAct p_Action)
	{
		BattleCharWork.eCOND a_Cond = BattleCharWork.eCOND.None;
		// The attribute table result minus 100 becomes the cat's AttackUp affinity against
		// targetEnemy; for example, a table value of 150 stores 50.
		int a_nAttrRate = def.instance.attrTable.Attr_Get(p_Cat.work.charInfo.Attr, targetEnemy.work.charInfo.Attr) - 100;
		p_Cat.work.condAffinityValue_Set(BattleCharWork.eCOND.AttackUp, a_nAttrRate);
		actionLabel a_CatLabel;
		a_CatLabel = p_Cat.draw.actionLabel;

		switch (p_Action)
		{
			case eAIAct.ATTACK:
			case eAIAct.CRITICAL:
				a_Cond = BattleCharWork.eCOND.AttackUp; //通常攻撃
				yield return StartCoroutine(a_CatLabel.CatAttackAnim(p_Cat.work.attack, m_ReelManagerPlayer.comboBonusData.nCount, true));
				break;

			case eAIAct.ATTACK_UP:
				a_Cond = BattleCharWork.eCOND.AttackUp; //攻撃力UP
				// For ATTACK_UP, the label shows the stopped cell's value rather than the cat's
				// combined condition value.
				float a_fAttackUp = p_Cat.reel.ReelValue_StopCell;
				yield return StartCoroutine(a_CatLabel.CatAttackUpAnim(a_fAttackUp));
				break;

			case eAIAct.GUARD:
			case eAIAct.PGUARD:
				a_Cond = BattleCharWork.eCOND.GuardUp; //ガード
				float a_fParam = p_Cat.work.condBaseValue_Get(a_Cond) + p_Cat.work.condReelValue_Get(a_Cond);
				yield return StartCoroutine(a_CatLabel.CatGuardAnim(a_fParam, m_ReelManagerPlayer.comboBonusData.nCount, true));
				break;

			case eAIAct.REEL_COIN:	// ドーナツ
				// リールによって獲得できた値をお金に変換する処理
				int a_nGetCount = p_Cat.reel.ReelValue_StopCell;
				// ドーナツリールで獲得できるコインに敵Lvをかける
				a_nGetCount = a_nGetCount * targetEnemy.work.nLevel;
				// The coin count is the stopped cell's value times the enemy level; for example, 3
				// at level 12 gives 36.
				yield return StartCoroutine(CoinGet_Anim(a_nGetCount, p_Cat));
				break;
		}

		if (a_Cond == BattleCharWork.eCOND.AttackUp || a_Cond == BattleCharWork.eCOND.GuardUp)
		{
			// After an attack or guard label animation, the label is moved under catField. One
			// frame later its x is aligned with the cat's drawn position while its y is kept.
			p_Cat.draw.actionLabel.transform.parent = catField.transform;
			yield return 0;
			p_Cat.draw.actionLabel.transform.localPosition = new Vector3(p_Cat.draw.transform.localPosition.x, a_CatLabel.transform.localPosition.y);
		}
		yield return 0;
	}

	public IEnumerator CoinGet_Anim(int p_nGetNum, CatBattle p_Cat)
	{
		float a_fAniTime = 0;
		StartCoroutine(p_Cat.draw.actionLabel.CatCoinAnim(p_nGetNum, actionLabel.c_CoinColor, m_ReelManagerPlayer.comboBonusData.nCount, (p_fAniTime) => { a_fAniTime = p_fAniTime; }));
		// Both coroutines start in the same frame. Coin_Add receives a_fAniTime's value at the
		// moment it starts, so it only gets a reported time if CatCoinAnim calls back before its
		// first yield.
		StartCoroutine(Coin_Add(p_nGetNum, p_Cat, a_fAniTime));
		yield return 0;
	}

	/// <summary>
	/// Enemy counterpart of PlayerReelCommand_CreateAndExec. It overwrites p_Res.target with the
	/// enemy's bit, acts only for indexes below m_nCatWorkStart, and does not wait for the command
	/// to finish.
	/// </summary>
	public void MonsterCommand_Create(BattleAI.Result p_Res, eAIAct p_AIAct, string p_AIActParam, int p_nIndex)
	{
		int a_nFlag = 1 << p_nIndex;
		p_Res.target = a_nFlag;
		List<string> a_AIActParamList = new List<string>();
		a_AIActParamList.Add(p_AIActParam);
		List<int> a_nIndexList = new List<int>();
		a_nIndexList.Add(p_nIndex);
		BattleCommand a_BattleCommand = BattleCommand.Create("BattleCommand");

		if (p_nIndex < m_nCatWorkStart)
		{
			a_BattleCommand.Monster_Create(p_Res, p_AIAct, a_AIActParamList, m_JoinWorkList, m_nCatWorkStart, a_nIndexList);
			StartCoroutine(a_BattleCommand.BattleMonsterCommand_Exec(this, p_nIndex, () =>
			{
				Object.Destroy(a_BattleCommand.gameObject);
			}));
		}
	}

	private void MonsterReelStopped_Exec(BattleAI.Result p_Res, ref Dictionary<eAIAct, List<int>> p_IndexList, ref Dictionary<eAIAct, List<string>> p_AIActParamList, ref List<eAIAct> p_ActionList, ReelCell p_Cell, EnemyBattle p_Enemy)
	{
		// モンスターのリール停止時に行われる処理
		eAIAct a_AIAct = def.c_ReelToAIAct[(int)p_Cell.reelData.Reel];
		// The reel type of the stopped cell is mapped to an action through def.c_ReelToAIAct, and
		// the cell's value becomes the action parameter.
		string a_AIActParam = p_Cell.reelData.ReelValue;
		// Stored indexes are the enemy's work index.
		int a_nIndex = p_Enemy.work.workIndex;

		switch (a_AIAct)
		{
			// 即時発動されるスキル
			case eAIAct.REEL_HEAL:
				MonsterCommand_Create(p_Res, a_AIAct, a_AIActParam, a_nIndex);
				break;
			default:
				List<int> a_nList = new List<int>();
				List<string> a_SkillNameList = new List<string>();

				// CRITICAL is merged into ATTACK here, inside the default branch, so it
				// accumulates under ATTACK.
				if (a_AIAct == eAIAct.CRITICAL) a_AIAct = eAIAct.ATTACK;
				if (!p_IndexList.ContainsKey(a_AIAct))
				{
					a_nList.Add(a_nIndex);
					p_IndexList.Add(a_AIAct, a_nList);
					p_ActionList.Add(a_AIAct);
				}
				else
				{
					p_IndexList[a_AIAct].Add(a_nIndex);
				}

				if (!p_AIActParamList.ContainsKey(a_AIAct))
				{
					if (string.IsNullOrEmpty(a_AIActParam)) a_AIActParam = "0";
					a_SkillNameList.Add(a_AIActParam);
					p_AIActParamList.Add(a_AIAct, a_SkillNameList);
				}
				else
				{
					p_AIActParamList[a_AIAct].Add(a_AIActParam);
				}
				break;
		}
	}

	/// <summary>
	/// Returns one stop cell index per enabled reel, in reel order; EnemyReel_Start relies on this
	/// alignment.
	/// </summary>
	private List<int> EnemyReel_AI(ReelManager p_ReelMan, BattleAI.Result p_Result)
	{
		List<int> a_nStopIndexList = new List<int>();
		int a_nReelNum = p_ReelMan.reelNum;
		// ランダムストップの個数
		int a_nRandomNum = def.instance.etcTable.table["MONSTER_RANDOM_STOP_NUM"].Int(2 + (a_nReelNum - 1));
		// The count of random reels comes from the MONSTER_RANDOM_STOP_NUM etc-table entry, with
		// reelNum + 1 passed to its Int call.
		List<int> a_nRandomIndexList = new List<int>();

		TADebug.Log(eTAG, "EnemyReel_AI action:" + p_Result.action);

		// ランダムストップの位置を決める
		if (a_nReelNum >= 2 && p_Result.action != eAIAct.SKILL)
		{
			// With two or more reels and a non-SKILL action, that many distinct reels are drawn
			// without replacement, because each pick is removed from a_TmpList.
			List<int> a_TmpList = new List<int>();
			for (int i = 0; i < a_nReelNum; i++)
			{
				a_TmpList.Add(i);
			}
			for (int i = 0; i < a_nRandomNum; i++)
			{
				int a_nIndex = UnityEngine.Random.Range(0, a_TmpList.Count);
				a_nRandomIndexList.Add(a_TmpList[a_nIndex]);
				a_TmpList.Remove(a_TmpList[a_nIndex]);
			}
		}

		for (int i = 0; i < a_nReelNum; i++)
		{
			List<int> a_CellIndexList = new List<int>();
			List<eREELCMD> a_Reels = new List<eREELCMD>();
			Reel a_Reel = p_ReelMan.Reel_Get(i);
			if (a_Reel.bDisableState) continue;

			if (a_nRandomIndexList.Contains(i))
			{
				// A randomly picked reel stops on an enemy skill, critical or guard-ultra cell,
				// whatever the AI chose. For example, with 3 reels, 1 random pick and ATTACK, one
				// reel shows such a cell and the other two show ATTACK cells.
				a_Reels.Add(eREELCMD.ENEMY_SKILL);
				a_Reels.Add(eREELCMD.CRITICAL);
				a_Reels.Add(eREELCMD.GUARD_ULTRA);
				a_CellIndexList = a_Reel.CellIndex_GetList(a_Reels, false);
			}
			else
			{
				switch (p_Result.action)
				{
					case eAIAct.NONE:
						a_Reels.Add(eREELCMD.ENEMY_SKILL);
						a_Reels.Add(eREELCMD.CRITICAL);
						a_Reels.Add(eREELCMD.GUARD_ULTRA);
						a_CellIndexList = a_Reel.CellIndex_GetList(a_Reels, false);
						break;
					case eAIAct.ATTACK:
						a_Reels.Add(eREELCMD.ATTACK);
						a_CellIndexList = a_Reel.CellIndex_GetList(a_Reels, true);
						break;
					case eAIAct.CRITICAL:
						a_Reels.Add(eREELCMD.ATTACK);
						a_Reels.Add(eREELCMD.CRITICAL);
						a_CellIndexList = a_Reel.CellIndex_GetList(a_Reels, true);
						break;
					case eAIAct.GUARD:
						a_Reels.Add(eREELCMD.GUARD);
						a_Reels.Add(eREELCMD.GUARD_ULTRA);
						a_CellIndexList = a_Reel.CellIndex_GetList(a_Reels, true);
						break;
					case eAIAct.SKILL:
						a_Reels.Add(eREELCMD.ENEMY_SKILL);
						a_CellIndexList = a_Reel.CellIndex_GetList(a_Reels, true);
						break;
					// AWAY, MAIN_SKILL and unlisted actions leave the cell list empty, so such
					// reels use the fallback below.
					case eAIAct.AWAY:
						break;
					case eAIAct.PGUARD:
						a_Reels.Add(eREELCMD.GUARD);
						a_Reels.Add(eREELCMD.GUARD_ULTRA);
						a_CellIndexList = a_Reel.CellIndex_GetList(a_Reels, true);
						break;
					case eAIAct.MAIN_SKILL:
						break;
					default:
						break;
				}
			}

			int a_IndexCount = 0;
			// 指定されたカテゴリーを持ったセルがなかった場合のためのNoneカテゴリ設定
			if (a_CellIndexList.Count > 0)
			{
				// Random.Range with int arguments excludes its upper bound, so this picks a valid
				// position in a_CellIndexList.
				a_IndexCount = UnityEngine.Random.Range(0, a_CellIndexList.Count);
				a_nStopIndexList.Add(a_CellIndexList[a_IndexCount]);
			}
			else
			{
				// When no cell matches, an error is logged and the reel falls back to a random
				// enemy skill cell.
				TADebug.LogError(eTAG, "Not Reel Type");
				a_Reels.Add(eREELCMD.ENEMY_SKILL);
				a_CellIndexList = a_Reel.CellIndex_GetList(a_Reels, false);
				a_IndexCount = UnityEngine.Random.Range(0, a_CellIndexList.Count);
				a_nStopIndexList.Add(a_CellIndexList[a_IndexCount]);
			}
		}
		return a_nStopIndexList;
	}

	public void PlayerAutoReel_Stop(string p_ReelName, int p_nAssignNum)
	{
		// Earlier forced stops are always cleared first, so a cancel leaves no forced stops.
		m_PlayerForceStopIndex.Clear();

		if (p_ReelName == "解除") return; // 途中で解除にしたのでストップ指示しない

		// The first p_nAssignNum reels are each forced to a cell showing the same picture.
		for (int i = 0; i < p_nAssignNum; i++)
		{
			m_PlayerForceStopIndex.Add(PlayerForceStopIndex_Get(i, p_ReelName));
		}
	}

	/// <summary>
	/// A random cell of reel p_nReelNo showing p_ReelName; a reel without that picture stops on
	/// an enemy skill cell instead.
	/// </summary>
	private int PlayerForceStopIndex_Get(int p_nReelNo, string p_ReelName)
	{
		List<int> a_CellIndexList = new List<int>();
		List<eREELCMD> a_Reels = new List<eREELCMD>();
		Reel a_Reel = m_ReelManagerPlayer.Reel_Get(p_nReelNo);

		a_CellIndexList = a_Reel.CellIndex_GetList(p_ReelName);
		int a_IndexCount = 0;

		if (a_CellIndexList.Count > 0)
		{
			a_IndexCount = UnityEngine.Random.Range(0, a_CellIndexList.Count);
		}
		else
		{
			a_Reels.Add(eREELCMD.ENEMY_SKILL);
			a_CellIndexList = a_Reel.CellIndex_GetList(a_Reels, false);
			a_IndexCount = UnityEngine.Random.Range(0, a_CellIndexList.Count);
		}
		return a_CellIndexList[a_IndexCount];
	}

	public void PlayerAutoReel_Stop(List<string> p_ReelNameList)
	{
		m_PlayerForceStopIndex.Clear();

		// Each name forces the reel at the same position, in order.
		for (int i = 0; i < p_ReelNameList.Count; i++)
		{
			string a_ReelName = p_ReelNameList[i];
			// A cancel entry anywhere in the list also discards entries already added.
			if (a_ReelName == "解除") { m_PlayerForceStopIndex.Clear(); return; } // 途中で解除にしたのでストップ指示しない

			m_PlayerForceStopIndex.Add(PlayerForceStopIndex_Get(i, a_ReelName));
		}
	}

	private IEnumerator EnemyReel_Attack(int p_nIndex)
	{
		EnemyBattle a_Enemy = m_EnemyCharList[p_nIndex];
		ReelManager a_ReelMan = a_Enemy.reelMan;

		// An empty command list, as after the tame or all-disabled paths of EnemyReel_Start, gets
		// a default attack command.
		if (a_Enemy.battleCommand.m_CmdList.Count == 0)
		{
			EnemyCommandCreate_Attack(a_Enemy);
		}
		yield return StartCoroutine(a_Enemy.battleCommand.BattleMonsterCommand_Exec(this, p_nIndex, () => { }));
		// The reels close only after the command has finished, followed by a 0.6-second pause.
		a_ReelMan.Close(true);
		yield return new WaitForSeconds(0.6f);            // ターンエンドまでの時間
	}
	#endregion

	#region State
	private IEnumerator State_PlayerDead()
	{
		TADebug.Log(eTAG, "State\tPlayerDead");

		Disable_Exec();
		yield return new WaitForSeconds(0.5f);
		// Moves to Loose half a second after Disable_Exec.
		State_Next(eState.Loose, false);
	}

	private IEnumerator State_TurnEnd()
	{
		// The turn-end bookkeeping is finished first. The SP change after it, the table value
		// times m_nEventLPUp, is started without waiting, and with p_bBattle false it can switch
		// to PlayerDead by itself when every cat is at Worst.
		yield return StartCoroutine(State_Update(true));

		// LPの回復
		StartCoroutine(SP_Update(def.instance.etcTable.table["LP_DECREASE_TURN"].toInt(2) * m_nEventLPUp, true));
        
		foreach (CatBattle a_Cat in m_CatCharList)
		{
			a_Cat.ChangeCondition_CurrentTurn = false;
		}
		m_bLeftTimeDisable = false;
		m_bGuard = false;

		// A death check result takes priority over starting the next turn.
		eState a_State = CharacterDead_Check();
		if (a_State != eState.None)
		{
			State_Next(a_State);
		}
		else
		{
			State_Next(eState.TurnStart);
		}
	}
	#endregion

	public void ActionLabel_AllClear()
	{
		foreach (CatBattle a_Cat in m_CatCharList)
		{
			a_Cat.draw.actionLabel.Clear();
		}
		foreach (EnemyBattle a_Enemy in m_EnemyCharList)
		{
			a_Enemy.draw.actionLabel.Clear();
		}
	}

	public IEnumerator State_Update(bool p_bMessage = true)
	{
		// Resets the player's and every enemy's combo before labels and commands are cleared.
		m_ReelManagerPlayer.Combo_Init();
		foreach (ReelManager a_ReelMan in m_ReelManagerEnemy)
		{
			a_ReelMan.Combo_Init();
		}

		ActionLabel_AllClear();

		// A pending reel change is applied here, after its message when p_bMessage is set.
		if (m_ReelManagerPlayer.isReelChange)
		{
			if (p_bMessage)
			{
				//コインリールからスペシャルリールに変更しました
				string a_Text = Localization.Get("change_from_healreel_to_specialreel");
				BattleMessage.MessageData a_Message = BattleMessage.MessageData.Create(BattleMessage.eViewLevel.LOW, a_Text, BattleMessage.eWinSize.L, Color.white);
				yield return StartCoroutine(BattleMessage.instance.LabelUpdate(a_Message));
			}
			yield return StartCoroutine(FromHealReelToSpecialReel());
		}

		// The player command is initialised before and after the poison and every-turn skill
		// steps, so commands created by those steps do not carry into the next turn.
		m_BattleCommandPlayer.Init();
		yield return StartCoroutine(PoisonDamage_Exec());
		yield return StartCoroutine(Player_EveryTurnSkill_Exec());

		// 各キャラの持続ターン数を１減算
		m_BattleCommandPlayer.Init();
		// Only living enemies have their commands reset; condition release then runs for each cat
		// and then each enemy, one after another.
		foreach (EnemyBattle a_Enemy in m_EnemyCharList)
		{
			if (!a_Enemy.isLive) continue;
			a_Enemy.battleCommand.Init();
		}
		foreach (CatBattle a_Cat in m_CatCharList)
		{
			yield return StartCoroutine(a_Cat.StateRelease_TurnEnd(this));
		}
		foreach (EnemyBattle a_Enemy in m_EnemyCharList)
		{
			yield return StartCoroutine(a_Enemy.StateRelease_TurnEnd(this));
		}

		// リールによる加算値をクリア
		m_PlayerWork.condReelValue_Set(BattleCharWork.eCOND.AttackUp, 0);
		// Clears m_PlayerWork's reel attack and guard additions so the next reel stop starts from
		// zero.
		m_PlayerWork.condReelValue_Set(BattleCharWork.eCOND.GuardUp, 0);
		foreach (CatBattle a_Player in m_CatCharList)
		{
			// workBuf[1] is snapshotted after condition release, so it holds the state at the
			// start of the next turn.
			a_Player.workBuf[1] = a_Player.work.Clone();
			PlayerConditionIcon_Check(a_Player);
		}
		foreach (EnemyBattle a_Enemy in m_EnemyCharList)
		{
			if (!a_Enemy.isLive) continue;
			a_Enemy.workBuf[1] = a_Enemy.work.Clone();
			EnemyConditionIcon_Check(a_Enemy);
		}

		foreach (CatBattle a_Cat in m_CatCharList)
		{
			a_Cat.draw.ItemRemainTurn_Check(a_Cat.work);
		}
		Monster_TurnRemain();

		// Re-enables touch and clears m_bReelStart, which SP_Update reads to cut talk lines short.
		TouchDisable.isDisable = false;
		m_bReelStart = false;
	}

	/// <summary>
	/// Applies p_nSpValue to the given cats, or to all cats when p_CatList is null, and waits for
	/// every Lp_Update. It then updates reel availability, plays condition talk lines and calls
	/// p_CallBack on each exit path.
	/// </summary>
	public IEnumerator SP_Update(int p_nSpValue, bool p_bLines = true, bool p_bBattle = false, List<CatBattle> p_CatList = null, Action p_CallBack = null)
	{
		List<CatBattle> a_SpChangeList = new List<CatBattle>();

		List<CatBattle> a_CatList = new List<CatBattle>();
		if (p_CatList != null)
		{
			a_CatList = p_CatList;
		}
		else
		{
			a_CatList = m_CatCharList;
		}

		// Counts down once per cat, either when its Lp_Update callback runs or at once for a
		// skipped cat.
		int a_nEnd = a_CatList.Count;
		Dictionary<int, int> a_nOldLpRateList = new Dictionary<int, int>();
		foreach (CatBattle a_Cat in a_CatList)
		{
			NCat a_NCat = a_Cat.NCat;
			NCat.eSPCondition a_OldCond = a_NCat.spCondition;
			// Old SP rates are keyed by work index, so each cat in the list needs a distinct
			// workIndex.
			a_nOldLpRateList.Add(a_Cat.work.workIndex, a_NCat.spRate);
			if (a_Cat.NCat.spCondition == NCat.eSPCondition.Worst && p_nSpValue < 0)
			{
				a_nEnd--;
				continue;
			}
			// StartCoroutine runs Lp_Update up to its first yield, so the condition check just
			// below only sees changes made before that point.
			StartCoroutine(a_Cat.Lp_Update(p_nSpValue, p_bBattle, () =>
			{
				a_nEnd--;
			}));
			if (a_OldCond != a_NCat.spCondition || a_Cat.ChangeCondition_CurrentTurn)
			{
				// 状態が変更された場合、表情変更の対象に
				a_SpChangeList.Add(a_Cat);
			}
		}
		while (a_nEnd > 0) yield return 0;

		// Collects the display names of cats that just became unable to act, joined with "、".
		string a_NoActionName = string.Empty;
		// 状態変化検査
		foreach (CatBattle a_Cat in a_SpChangeList)
		{
			NCat a_NCat = a_Cat.NCat;
			// A cat newly at Worst loses its reel, conditions, passive effects and skill display.
			// Any other changed cat gets its reel back unless isReelDisable is set; that includes
			// a Worst cat whose condition already changed this turn.
			if (a_NCat.spCondition == NCat.eSPCondition.Worst && !a_Cat.ChangeCondition_CurrentTurn)
			{
				// 行動不能になった場合の初期化
				a_Cat.reel.bDisableState = true;
				a_Cat.work.CondValue_Init(false);
				a_Cat.work.PassiveEffect_AllDestroy();
				Object.Destroy(a_Cat.draw.skillTribu);
				a_NoActionName += a_Cat.work.charInfo.DispName + "、";
			}
			else if (!a_Cat.isReelDisable) 
			{
				// 状態が元に戻った場合リールを動かせるように
				a_Cat.reel.bDisableState = false;
			}
		}
		if (!string.IsNullOrEmpty(a_NoActionName))
		{
			// For example, "A、B、" becomes "A、B".
			a_NoActionName = a_NoActionName.Substring(0, a_NoActionName.Length - 1);	// 最後の「、」を除く
		}

		// With p_bLines false, processing stops after reel availability and no talk lines or
		// messages are shown.
		if (!p_bLines)
		{
			if (p_CallBack != null) p_CallBack();
			yield break;
		}

		// 表情変化及びボイスリストの作成
		Dictionary<CatBattle, CatTalk.eTalkType> a_TalkList = new Dictionary<CatBattle, CatTalk.eTalkType>();
		// Each cat gets at most one talk type, checked in this order: reaching Good, dropping from
		// Good or Normal to Bad, the rate crossing from above 20 to 20 or less, then being at
		// Worst.
		foreach (CatBattle a_Cat in a_SpChangeList)
		{
			NCat a_NCat = a_Cat.NCat;
			int a_nOldLpRate = a_nOldLpRateList[a_Cat.work.workIndex];
			NCat.eSPCondition a_OldCond = HotdogUtils.LpCondition_Get(a_nOldLpRate);

			if (a_OldCond != NCat.eSPCondition.Good && a_NCat.spCondition == NCat.eSPCondition.Good)
			{
				// 余裕（Good）になったとき
				a_TalkList.Add(a_Cat, CatTalk.eTalkType.LP_Good);
			}
			else if ((a_OldCond == NCat.eSPCondition.Good || a_OldCond == NCat.eSPCondition.Normal) && 
					a_NCat.spCondition == NCat.eSPCondition.Bad)
			{
				// 不機嫌（Bad）になったとき
				a_TalkList.Add(a_Cat, CatTalk.eTalkType.LP_Bad);
			}
			else if (a_nOldLpRate > 20 && a_NCat.spRate <= 20)
			{
				// Dangerになったとき
				a_TalkList.Add(a_Cat, CatTalk.eTalkType.LP_Denger);
			}
			else if (a_NCat.spCondition == NCat.eSPCondition.Worst)
			{
				// 最悪（Worst）になったとき
				a_TalkList.Add(a_Cat, CatTalk.eTalkType.LP_Worst);
			}
		}

		// Without any talk line there is nothing more to show.
		if (a_TalkList.Count == 0)
		{
			if (p_CallBack != null) p_CallBack();
			yield break;
		}

		// 行動不能になったときのメッセージを表示
		if (a_TalkList.ContainsValue(CatTalk.eTalkType.LP_Worst) && !string.IsNullOrEmpty(a_NoActionName))
		{
			// 行動が出来なくなった
			string a_Text = string.Format(Localization.Get("cat_lovepoint_empty"), a_NoActionName);
			// The unable-to-act message only appears when some cat has a Worst talk line and at
			// least one name was collected.
			BattleMessage.MessageData a_Message = BattleMessage.MessageData.Create(BattleMessage.eViewLevel.LOW, a_Text, BattleMessage.eWinSize.L, Color.white);
			StartCoroutine(BattleMessage.instance.LabelUpdate(a_Message));
		}

		// Outside battle, a full wipe ends in PlayerDead before any talk line plays.
		if (!p_bBattle && allCatNoAction)
		{
			if (p_CallBack != null) p_CallBack();
			State_Next(eState.PlayerDead);
			yield break;
		}

		foreach (CatBattle a_Cat in a_SpChangeList)
		{
			if (!a_TalkList.ContainsKey(a_Cat)) continue;
			CatTalk.eTalkType a_Type = a_TalkList[a_Cat];
			// Talk lines play one at a time and stop early once the player starts the reels.
			yield return StartCoroutine(CatTalk.instance.CreateAndExec(a_Type, a_Cat));
			if (m_bReelStart) break;
		}

		if (p_CallBack != null) p_CallBack();
	}

	public bool allCatNoAction
	{
		// True only when every cat is at its worst condition; an empty cat list also gives true.
		get {
			foreach (CatBattle a_Cat in m_CatCharList)
			{
				if (!a_Cat.NCat.isConditionWorst) return false;
			}
			return true;
		}
	}

	public void Monster_TurnRemain()
	{
		foreach (EnemyBattle a_Enemy in m_EnemyCharList)
		{
			a_Enemy.Turn_Update();
		}
	}

	public void PlayerConditionIcon_Check(CatBattle p_Cat)
	{
		// 説明：プレイヤーが持つステータスアイコンを状態に合わせて非表示にする
		BattleCharWork.eCOND[] a_Cond = {
			BattleCharWork.eCOND.AttackUp, BattleCharWork.eCOND.GuardUp,
			BattleCharWork.eCOND.InvalidHeal
		};

		// The i-th icon is matched to the i-th entry of a_Cond, so icon order must follow
		// AttackUp, GuardUp, InvalidHeal.
		int i = 0;
		foreach (UISprite a_Icon in p_Cat.draw.conditionIcons)
		{
			BattleCharWork.eCOND a_Work = a_Cond[i];
			// A shown icon is hidden only when both its active and item values are zero; already
			// hidden icons are never shown here.
			if (a_Icon.gameObject.activeSelf && p_Cat.work.condActiveValue_Get(a_Work) == 0 && p_Cat.work.condItemValue_Get(a_Work) == 0)
			{
				a_Icon.gameObject.SetActive(false);
			}
			i++;
		}
	}
}
