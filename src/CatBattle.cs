/*
 * Holds one cat's battle-side state and drives its display updates during a battle. Create builds
 * the object in code, and Init binds the character ID, reel rank, NCat data and table entry; draw
 * and reel are not set by Create and are used by the later methods. Lp_Update changes SP on NCat,
 * recolors the LP label through SpCondition_Set, toggles the reel and animates the number.
 * StateRelease, StateRelease_TurnEnd and Recover clear conditions in work and refresh the icons on
 * draw.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// バトル中、キャラの情報を管理する
/// </summary>
public class CatBattle : BaseBattle {


	public CatDraw draw;

	public NCat NCat;

	public Reel reel;


	/// <summary>
	/// No prefab is used: a bare GameObject named after the character ID and reel rank gets this
	/// component added, and Init then runs on it.
	/// </summary>
	public static CatBattle Create(int p_nCharID, int p_nReelRank, NCat p_NCat)
	{
		// プレハブにするのもめんどくさいので、コードで　
		GameObject objCat = new GameObject("CatBattle "+p_nCharID + " / Rank=" + p_nReelRank);
		CatBattle instance = objCat.AddComponent<CatBattle>();
		instance.Init(p_nCharID, p_nReelRank, p_NCat);
		return instance;
	}


	private void Init(int p_nCharID, int p_nReelRank, NCat p_NCat)
	{
		this.charID = p_nCharID;
		this.reelRank = p_nReelRank;
		this.NCat = p_NCat;
		// Clearing the forced condition makes Lp_Update color the LP by the SP-derived spCondition
		// until something sets forceCondition again.
		this.NCat.forceCondition = NCat.eSPCondition.None;

		// The character ID is used directly as an index into the cat table list.
		charInfo = def.instance.catTable.tableList[p_nCharID];
	}
	
	/// <summary>
	/// リール無効
	/// </summary>
	public bool isReelDisable
	{
		get{
			// Any one of stone, sleep, a sealed reel or the worst SP condition disables the reel.
			if(work.isStone || work.isSleep || work.isReelSealed || NCat.isConditionWorst)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Set by Lp_Update when SP falls from above zero to zero in battle; isAction reads it so a cat
	/// in the worst condition can still act.
	/// </summary>
	public bool ChangeCondition_CurrentTurn;
	
	/// <summary>
	/// 行動可能か
	/// </summary>
	public bool isAction
	{
		// ターンの最初である、かつ、SP切れでLP3だった場合は行動可能
		get{ return (!NCat.isConditionWorst || (NCat.isConditionWorst && ChangeCondition_CurrentTurn)) && !work.isDisableAction;}
	}


	/// <summary>
	/// actionLabelを全てクリアする
	/// </summary>
	public void LabelClear()
	{
		actionLabel[] labels = this.transform.GetComponentsInChildren<actionLabel>();
		foreach(actionLabel l in labels)
		{
			l.Clear();
		}
	}


	/// <summary>
	/// 猫側の状態異常解除処理
	/// </summary>
	/// <returns>The release.</returns>
	public IEnumerator StateRelease(scn_Battle p_Scene, bool p_bMessage, BattleCharWork.eCOND p_Cond, int p_nParam=0) 
	{
		// With None, no values or icons are touched and no message is shown, but the reels are
		// still passed to StateRelease_Reel.
		if(p_Cond != BattleCharWork.eCOND.None)
		{	// 各効果を解除
			work.StateRelease_ActiveValue(p_Cond);
			work.StateRelease_ItemValue(p_Cond);
			// NOTE:本来はicon_chenge_effectならここ
			draw.ConditionIcon_Set(this, p_Cond);
		}
		
		// リールを解除
		work.StateRelease_Reel(reel, p_Cond);

		if(p_bMessage && p_Cond != BattleCharWork.eCOND.None)
		{
			BattleMessage.MessageData msg;
			{
				// 状態回復メッセージ
				msg = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.LOW,
				                                       string.Empty,
				                                       BattleMessage.eWinSize.L,
				                                       Color.white
				                                      );
			}

			// The callback passed here is empty, so nothing extra runs for the condition handed
			// back.
			yield return StartCoroutine(BattleMessage_StateRelease(p_Scene, msg, true, p_Cond, 
			                                                         (BattleCharWork.eCOND p_SetCond)=>{
			}, p_nParam));
		}
	}

	/// <summary>
	/// LP更新
	/// </summary>
	/// <returns>The update.</returns>
	public IEnumerator Lp_Update(int p_nAddSP, bool p_bBattle, System.Action p_CallBack)
	{
		// Without a visible LP object, SP is left unchanged and the callback runs at once.
		if(draw.lpObj == null || !draw.lpObj.activeSelf)
		{
			p_CallBack();
			yield break;
		}
		int a_nFromLp = NCat.sp;

		NCat.SP_Add(p_nAddSP);
		if(NCat.forceCondition == NCat.eSPCondition.None)
		{
			SpCondition_Set(NCat.spCondition);
		}
		else
		{
			SpCondition_Set(NCat.forceCondition);

		}
		if(reel != null){
			if(NCat.isConditionWorst && !p_bBattle)
			{ // バトルじゃない状態でSPが切れたら
				reel.bDisableState = true;
			}
		}

		// The shown value is clamped to 0..spMax. For example, SP 3 with -5 gives -2, which is
		// shown as 0; in battle that drop from 3 to 0 sets ChangeCondition_CurrentTurn.
		int a_nToLp = a_nFromLp + p_nAddSP;
		if(a_nToLp < 0)
		{
			a_nToLp = 0;
		}
		if(a_nToLp > NCat.spMax)
		{
			a_nToLp = NCat.spMax;
		}
		if(reel != null)
		{
			if(a_nFromLp > 0 && a_nToLp == 0 && p_bBattle)
			{
				this.ChangeCondition_CurrentTurn = true;
			}
			else if(a_nFromLp == 0 && a_nToLp > 0 &&  !p_bBattle)
			{
				// Outside battle, going from 0 back above 0 re-enables the reel that the worst
				// condition disabled above.
				reel.bDisableState = false;
			}
		}

		// The floating SP change label appears only when SP started above zero, so a recovery from
		// 0 is shown by the lerped number alone.
		if(p_nAddSP != 0 && a_nFromLp > 0)
		{
			Vector3 a_Pos = new Vector3(0, draw.lpObj.transform.localPosition.y+2);
			actionLabel label = actionLabel.Create(draw.pivot, a_Pos, 24);
			label.transform.localScale = new Vector3(1.3f, 1.3f);
			StartCoroutine(label.CatSpAnim(p_nAddSP, draw.lpLabel.color));
		}

		// The lerp can hand back a label, which replaces draw.lpLabel; the callback runs only
		// after the animation finishes.
		yield return StartCoroutine(GameUtils.LabelUpdate_Lerp(draw.lpLabel, a_nFromLp, a_nToLp, (UILabel p_Label)=>{
			draw.lpLabel = p_Label;
		}));

		p_CallBack();
	}

	/// <summary>
	/// 条件に応じて色を
	/// </summary>
	/// <param name="p_Cond">P_ cond.</param>
	public void SpCondition_Set(NCat.eSPCondition p_Cond)
	{// こんな処理どっかにあるだろ。
		// The condition's enum value indexes both the color table and the face animation trigger
		// table, so both need an entry for every condition.
		draw.lpLabel.color = def.c_SpConditionColor[(int)p_Cond];
		draw.faceAnim.SetTrigger(def.c_SpConditionAnim[(int)p_Cond]);
	}
	
	/// <summary>
	/// ターン終了時
	/// </summary>
	/// <returns></returns>
	public IEnumerator StateRelease_TurnEnd(scn_Battle p_Scene){

		if(!NCat.isConditionWorst){
			// In the worst condition the reels stay locked at turn end.
			work.StateRelease_Reel(reel, true);
		}

		BattleMessage.MessageData msg;
		{
			// 状態回復メッセージ
			msg = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.LOW,
			                                       string.Empty,
			                                       BattleMessage.eWinSize.L,
			                                       Color.white
			                                      );
		}
		// Started with None; the callback gets each condition reported back and clears its active
		// and item values and its icon.
		yield return StartCoroutine(BattleMessage_StateRelease(p_Scene, msg, true, BattleCharWork.eCOND.None, 
		                                                       (BattleCharWork.eCOND p_Cond)=>{
			// NOTE:本来はicon_chenge_effectならここ
			work.StateRelease_ActiveValue(p_Cond);
			work.StateRelease_ItemValue(p_Cond);
			draw.ConditionIcon_Set(this, p_Cond);

		}));
	}

	/// <summary>
	/// 回復
	/// </summary>
	public void Recover()
	{
		// 状態回復処理
		work.Cond_AllClear();
		draw.ConditionIcon_AllReset(this);
		draw.actionLabel.Clear();
		// Unlike Lp_Update, this assumes reel is set.
		reel.bDisableState = false;
	}

	/// <summary>
	/// HP%計算
	/// </summary>
	/// <returns></returns>
	public int LP_GetRate()
	{
		return 0;
	}


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
