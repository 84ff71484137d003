/*
 * Drives one enemy during battle: it applies heals and damage to the shared work record, mirrors
 * the results onto the gage and draw components, releases status conditions, and cycles the
 * enemy's turn counter between attack and idle turns. Create builds the GameObject and calls Init,
 * which stores the death callback that DamageExec fires once HP reaches zero. Most methods are
 * coroutines that yield while messages or effects play, so callers run them through StartCoroutine
 * and wait on them to keep effects in order. Reel-seal effect objects are tracked by reel index so
 * they can be destroyed together when the seal ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using obvitro.consts;

public class EnemyBattle : BaseBattle
{
	/// <summary>
	/// The draw, gage, reelMan and target fields are not set by Create or Init, yet the methods
	/// below dereference them, so they must be assigned before those methods run.
	/// </summary>
	public EnemyDraw draw;
	public EnemyGage gage;
	public ReelManager reelMan;
	public EnemyTarget target;
	public List<AITable.AIData> aiData;
	public BattleCommand battleCommand;
	/// <summary>
	/// Invoked with (this, true) by DamageExec when HP reaches zero; it is set only in Init from
	/// the Create callback.
	/// </summary>
	private Action<EnemyBattle, bool> m_DeadEvent;

	/// <summary>
	/// Seal effect objects keyed by reel index; ReelSealEffect_Add rejects negative indexes and
	/// null effects, and because Dictionary.Add throws on an existing key, a reel holds at most one
	/// effect until ReelSealEffect_Clear runs.
	/// </summary>
	public Dictionary<int, GameObject> m_ReelSealEffectList = new Dictionary<int, GameObject>();

	/// <summary>
	/// HP above zero means alive; DamageExec turns anything below 1 into exactly 0, so a defeated
	/// enemy reads 0.
	/// </summary>
	public bool isLive { get { return work.hp > 0.0f; } }

	//--------------------------------------------------------------------------
	//! @brief	生成
	//--------------------------------------------------------------------------
	public static EnemyBattle Create(int p_nCharID, Action<EnemyBattle, bool> p_CallBack)
	{
		// The object name ends with the character ID, e.g. ID 105 gives "EnemyBattle105".
		GameObject obj = new GameObject("EnemyBattle"+p_nCharID);

		EnemyBattle battle = obj.AddComponent<EnemyBattle>();
		battle.Init(p_nCharID, p_CallBack);
		return battle;
	}


	public void ReelSealEffect_Add(int p_nIndex, GameObject p_Effect)
	{
		if(p_nIndex < 0 || p_Effect == null)
		{
			return;
		}
		m_ReelSealEffectList.Add(p_nIndex, p_Effect);
	}

	public void ReelSealEffect_Clear()
	{
		// Only keys 0 to reelNum-1 have their GameObject destroyed; the Clear afterwards drops
		// every entry, including any stored under other keys.
		for(int i = 0; i < reelMan.reelNum; i++)
		{
			if(m_ReelSealEffectList.ContainsKey(i) == false)
			{
				continue;
			}

			GameObject effect = m_ReelSealEffectList[i];
			UnityEngine.GameObject.Destroy(effect);
		}
		m_ReelSealEffectList.Clear();
	}


	//--------------------------------------------------------------
	/*!
	 * @brief	回復実行
	 * @param[in]	p_fHeal	回復力
	 * @parma[out]	nothing

	 *	演出に時間のかかる処理なのでコルーチン
	 */
	//--------------------------------------------------------------
	public IEnumerator HealExec(float p_fHeal)
	{
		// 回復
		if (work.isInvalidHeal)
		{
			// While healing is blocked, HP is left untouched and only the formatted message naming
			// the enemy is shown before the coroutine ends.
			string msg = String.Format(Localization.Get("invalid_heal"), work.charInfo.DispName);
			var msgData = BattleMessage.MessageData.Create(BattleMessage.eViewLevel.HIGH, msg, BattleMessage.eWinSize.L, Color.white);
			yield return StartCoroutine(BattleMessage.instance.LabelUpdate(msgData));
			yield break;
		}

		// The heal is floored before adding and then capped at hpMax; e.g. hp 90, hpMax 100,
		// p_fHeal 15.7 gives 90 + 15 = 105, clamped to 100.
		work.hp += Mathf.FloorToInt(p_fHeal);
		if (work.hp > work.hpMax)
		{
			work.hp = work.hpMax;
		}

		gage.UpdateHp((int)work.hp);

		// ダメージ表示
		draw.actionLabel.HealText(p_fHeal);

		yield return new WaitForSeconds(0.3f);
	}


	//--------------------------------------------------------------
	/*!
	 * @brief	ダメージ実行
	 * @param[in]	p_fDamage	ダメージ
	 * @parma[out]	nothing

	 *	演出に時間のかかる処理なのでコルーチン
	 */
	//--------------------------------------------------------------
	public IEnumerator DamageExec(float p_fDamage)
	{
		// Exactly zero damage returns before any HP change, gage update or damage label.
		if (p_fDamage == 0.0f)
		{
			yield break;
		}

		TADebug.Log("EnemyBattle", string.Format("●{0}\t\tHP：{1}　ダメージ：{2}　残りHP：{3}",
		                                charInfo.DispName, work.hp, p_fDamage, work.hp-p_fDamage));

		// Damage is truncated toward zero and any result below 1 becomes 0; e.g. hp 10 with 9.5
		// damage leaves 1, while 10 damage leaves 0.
		work.hp -= (int)p_fDamage;
		if (work.hp < 1.0f)
		{
			work.hp = 0.0f;
		}

		gage.UpdateHp((int)work.hp);

		// ダメージ表示
		actionLabel label = actionLabel.Copy(draw.actionLabel, true);

		// A copy of the draw's action label carries the damage number, sized to 32 with height set
		// to font size plus twice the vertical spacing, e.g. spacingY 4 gives height 40.
		int fontSize = 32;
		label.label.fontSize = fontSize;
		label.label.height = fontSize + (label.label.spacingY*2);
		
		label.EnemyDamageText(p_fDamage);

		// The 0.7 s pause before the death check is skipped when the player's message speed is
		// VERYFAST.
		if(PlayerInfo.instance.BattleMessageTypeCheck(PlayerInfo.eMessageSpeed.VERYFAST) == false) yield return new WaitForSeconds(0.7f);


		// 死亡してたら
		if (work.hp <= 0.0f)
		{
			//依代討伐数加算
			GameInfo.instance.myInfo.AchieveCounter_Add(NMyInfo.eAchivement.CrushEnemy, 1);

			// On death the command is reset and the death callback fires before the reel manager
			// is disabled, the info hidden and the vanish effect started; that effect coroutine is
			// not awaited, its callback deactivates this object when the particles finish, and
			// this coroutine waits only 0.7 s more.
			battleCommand.Init();

			// 死亡
			m_DeadEvent.Invoke(this, true);

			// ReelのCollider削除
			reelMan.gameObject.SetActive(false);

			// 敵の情報表示を消す
			this.Hidden_All();

			// 破壊
			StartCoroutine(draw.Dead_Exec( () => 
			{
				this.gameObject.SetActive(false);
			}) );
			yield return new WaitForSeconds(0.7f);
		}
	}


	//--------------------------------------------------------------
	/*!
	 * @brief	状態異常解除
	 * @param[in]	p_Scene
	 * @param[in]	p_bMessage	解除メッセージを出す
	 * @param[in]	p_Cond		解除状態
	 * @parma[out]	nothing

	 *	Game_Battleからコルーチンで呼び出される
	 *	演出に時間のかかる処理なのでコルーチン
	 *	解除、表示の切り替え処理
	 */
	//--------------------------------------------------------------
	public IEnumerator StateRelease(scn_Battle p_Scene, bool p_bMessage, BattleCharWork.eCOND p_Cond, int p_nParam = 0)
	{
		// With a specific condition, that condition's active value, item value and icon are
		// released here; with None only the reel, seal and stone steps below run.
		if(p_Cond != BattleCharWork.eCOND.None)
		{
			//例外的な専用の解除
			//リール
			work.StateRelease_ActiveValue(p_Cond);
			//効果値
			work.StateRelease_ItemValue(p_Cond);
			//アイコン
			draw.ConditionIcon_Set(this, p_Cond);
		}

		// Each reel is handed to the work record with the condition, so per-reel state is released
		// before the seal and stone checks read the condition turn counts.
		for(int reelIndex = 0; reelIndex < reelMan.reelNum; ++reelIndex)
		{
			Reel reel = reelMan.Reel_Get(reelIndex);
			work.StateRelease_Reel(reel, p_Cond);
		}

		// リール封印
		if (work.isReelSealed && work.condActiveTurn_Get(BattleCharWork.eCOND.ReelSealed) == 1)
		{
			// Seal effects are destroyed only while the seal is active and its active-turn count
			// reads 1.
			ReelSealEffect_Clear();
		}

		// 石化
		if (work.isStone && work.condActiveTurn_Get(BattleCharWork.eCOND.Stone) == 1)
		{
			// 戻す
			draw.Idle_Resume();
		}
		
		// The message coroutine gets an empty callback because the condition was already released
		// above, and it is awaited so callers resume only after the message.
		if (p_bMessage == true)
		{
			BattleMessage.MessageData msg = BattleMessage.MessageData.Create(BattleMessage.eViewLevel.LOW,
			                                                                 string.Empty,
			                                                                 BattleMessage.eWinSize.L,
			                                                                 Color.white);

			yield return StartCoroutine(BattleMessage_StateRelease(p_Scene, msg, true, p_Cond, (p_SetCond) => 
			                                                       {
			}, 0));
		}
	}

	//--------------------------------------------------------------
	/*!
	 * @brief	状態異常解除、ターン終了時
	 * @param[in]	p_Scene
	 * @parma[out]	nothing

	 *	Game_Battleからコルーチンで呼び出される
	 *	演出に時間のかかる処理なのでコルーチン
	 *	解除、表示の切り替え処理
	 */
	//--------------------------------------------------------------
	public IEnumerator StateRelease_TurnEnd(scn_Battle p_Scene)
	{
		// A dead enemy skips the whole turn-end release, including the message.
		if (isLive == false)
		{
			yield break;
		}

		//リールカウンターを計算。
		//リール行動後に使う効果は、これでは解除されず次のターンで解除される
		for(int reelIndex = 0; reelIndex < reelMan.reelNum; ++reelIndex)
		{
			Reel reel = reelMan.Reel_Get(reelIndex);
			// Unlike StateRelease, the reel pass here takes true instead of a condition.
			work.StateRelease_Reel(reel, true);
		}

		// リール封印
		if (work.isReelSealed && work.condActiveTurn_Get(BattleCharWork.eCOND.ReelSealed) == 1)
		{
			ReelSealEffect_Clear();
		}
		
		// 石化
		if (work.isStone && work.condActiveTurn_Get(BattleCharWork.eCOND.Stone) == 1)
		{
			// 戻す
			draw.Idle_Resume();
		}

		BattleMessage.MessageData msg = BattleMessage.MessageData.Create(BattleMessage.eViewLevel.LOW,
		                                                                 string.Empty,
		                                                                 BattleMessage.eWinSize.L,
		                                                                 Color.white);

		// Passing None leaves the choice of ending conditions to the message coroutine; the
		// callback receives a condition and applies the same value, item and icon release that
		// StateRelease does directly.
		yield return StartCoroutine(BattleMessage_StateRelease(p_Scene, msg, true, BattleCharWork.eCOND.None,
		                                                       (p_Cond) => 
		{
			work.StateRelease_ActiveValue(p_Cond);
			work.StateRelease_ItemValue(p_Cond);
			draw.ConditionIcon_Set(this, p_Cond);
		}, 0));
	}


	//--------------------------------------------------------------
	/*!
	 * @brief	ボス敵の情報を全部消す
	 * @parma[in[	nothing
	 * @parma[out]	nothing
	 */
	//--------------------------------------------------------------
	public void Hidden_All()
	{
		// ターゲットマーカーを消す
		target.gameObject.SetActive(false);

		// 敵のゲージを消す
		gage.gameObject.SetActive(false);

		// アイコンを消す
		for (int i = 0; i < draw.conditionIcons.Length; ++i)
		{
			// Each icon slot is emptied and then deactivated, so no condition icon stays visible.
			draw.CondIcon_Set(i, false, string.Empty);
			draw.conditionIcons[i].gameObject.SetActive(false);
		}

		// 名前ラべルを消す
		if( draw.nameLabel != null )
		{
			draw.nameLabel.gameObject.SetActive(false);
		}

		//盤面上の発動エフェクト削除
		work.PassiveEffect_AllDestroy();
	}


	//--/private method

	//	初期化
	private void Init(int p_nCharID, Action<EnemyBattle, bool> p_CallBack)
	{
		// The monster table row is looked up by the character ID, so the ID must be a valid key of
		// tableList; the command object is parented under this enemy so it moves and is destroyed
		// with it.
		charID		= p_nCharID;
		m_DeadEvent	= p_CallBack;
		charInfo	= def.instance.monsterTable.tableList[p_nCharID];

		battleCommand = BattleCommand.Create("BattleCommand");
		battleCommand.transform.parent = transform;
	}

	public BattleName BattleName_Create()
	{
		string path = "Game/BattleName";
		// The name prefab is instantiated under this object, initialised from this enemy,
		// registered on the draw component and hidden; showing it is left to NameLabel_ActiveSet.
		BattleName battleName = ResourceManager.PrefabLoadAndInstantiate(path, Vector3.zero, this.transform, false).GetComponent<BattleName>();
		battleName.Set(this);			// 名前の初期化
		draw.nameLabel = battleName;
		draw.NameLabel_ActiveSet(false);
		return battleName;
	}

	public void Turn_Update(bool p_bReelSet = true)
	{
		// Dead enemies and those with actions disabled keep their turn counter unchanged.
		if (isLive == false)
		{
			return;
		}

		if(work.isDisableAction == true)
		{
			return;
		}

		// The counter counts down and wraps to turnMax-1 after passing zero; e.g. turnMax 3 gives
		// 2, 1, 0, then 2 again.
		work.turnRemain--;
		GrowData.Data growData = def.instance.growDataManager.Get(GrowDataManager.eType.Monster, charInfo.ID);
		// The guard base comes from the monster's growth data at its current level, adjusted by
		// the character's guard revision value.
		float guardBase = growData.GuardGet(work.nLevel, charInfo.GuardRev);

		if (work.turnRemain < 0)
		{
			work.turnRemain = work.turnMax-1;
		}

		gage.UpdateTurn(work.turnRemain);

		// On attack turns the reels open unless p_bReelSet is false, and the full guard base is
		// applied.
		if (work.isAttackTurn)
		{
			if( p_bReelSet == true )
			{
				reelMan.Open(true);
			}

			//ガード値は常に戦闘基本値に適用されている
			work.condBaseValue_Set(BattleCharWork.eCOND.GuardUp, guardBase);
		}
		else if (work.turnRemain > 0)
		{
			// On idle turns with turns remaining, reels close and guard is cut to a percentage
			// read from the etc table, then floored; e.g. base 150 with a value of 60 gives 90.
			// When turnRemain is 0 on a non-attack turn, neither branch runs and the guard value
			// stays as it was.
			if( p_bReelSet )
			{
				reelMan.Close(false);
			}
			float guardVarRatio = def.instance.etcTable.table["MONSTER_NONE_REEL_GUARD"].toInt(2);
			guardBase = guardBase * (guardVarRatio * 0.01f);
			guardBase = Mathf.FloorToInt(guardBase);

			//ガード値は常に戦闘基本値に適用されている
			work.condBaseValue_Set(BattleCharWork.eCOND.GuardUp, guardBase);
		}
	}

	public IEnumerator consecutiveAttack_Message()
	{
		// Shows the enemy's attack count in a red label 200 units above the enemy, scaled from
		// zero to 1.2 over a speed-adjusted 0.2 s and held until 0.8 s have passed; a shrink tween
		// is then started and the label destroyed.
		int n_AttackTimes = work.charInfo.AttackTimes;

		Color t_LabelColor = Color.red;

		string t_Text = String.Format(Localization.Get("enemy_consecutive_attack"), n_AttackTimes);
		Vector3 pivot = new Vector3(0.0f, 200.0f, 0.0f);

		battleLabel obj = battleLabel.Create(battleLabel.eFontType.CHARACTER, t_Text, pivot, this.transform, t_LabelColor);
		obj.transform.localScale = Vector3.zero;
		obj.label.fontSize = 22;

		iTween.ScaleTo(obj.gameObject, iTween.Hash("x", 1.2f, "y", 1.2f, 
		                                                  "time", PlayerInfo.instance.MessageWaitSeconds(0.2f), 
		                                                  "easetype", iTween.EaseType.easeOutQuad));

		yield return new WaitForSeconds(0.8f);

		iTween.ScaleTo(obj.gameObject, iTween.Hash("x", 0, "y", 0, "time", PlayerInfo.instance.MessageWaitSeconds(0.2f),
		                                                 "easetype", iTween.EaseType.linear));
		UnityEngine.Object.Destroy(obj.gameObject);
	}
}
