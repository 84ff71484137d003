/*
 * Holds one combatant's battle state for a player, cat or monster. Stats live in parallel arrays
 * indexed by eCOND, one array per source: base, active skill, item, reel, passive, affinity, combo
 * and prediction, with countdowns for the active and item sources. The factory methods add the
 * component to a temporary GameObject and call the matching Init, which fills the base stats from
 * growth tables. Properties combine the arrays into effective stats and status flags, and attack
 * and guard branch on culcType. CopyTurn carries state into another instance at each turn start by
 * sharing the cond arrays, clearing per-turn values and expiring timed effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleCharWork : MonoBehaviour
{
    /// <summary>
    /// Tag passed to every TADebug call in this class so its log lines can be filtered.
    /// </summary>
    static string eTAG = "BattleCharWork";
    /// <summary>
    /// Each member's integer value indexes the arrays below, all sized by MAX, so MAX must stay
    /// last. A new entry placed before MAX grows every array. It also needs a row in condNameList,
    /// otherwise condName_Get returns "None" for it and its passive effect would share the "None"
    /// key.
    /// </summary>
    public enum eCOND
    {
        None,
        HPMaxUp,
        AttackUp,
        GuardUp,
        AvoidUp,
        CriticalUp,
        AgilityUp,

        DamageCut,

        CoinUp,
        ExpUp,

        AntiPoison,
        AntiSleep,
        AntiStone,
        AntiDeath,

        Poison,
        Sleep,
        Stone,

        PerfectGuard,

        Chouhatsu,
        Tame,
        Hunbari,

        ReelSealed,
        AttackRef,
        Drain,
        DrainAttack,
        EveryTurn_Heal,
        EveryTurn_DropCoin,
        InvalidHeal,
        MAX,
    };

    /// <summary>
    /// Chooses the branch taken by attack and guard: Player uses a local floor formula, while Cat
    /// and Monster go through the GameInfo rate calculations.
    /// </summary>
    public enum eCulcType
    {
        Player,
        Cat,
        Monster,
    };

    // AIシートの WC,W0..W3 列が操作するワーク番号 (workGet/workSet)
    public enum eAIx { AICOUNT = 22, AIFLAG_0, AIFLAG_1, AIFLAG_2, AIFLAG_3 }

    // BaseBattle.workBuf の添字
    public class eWorkIndex { public const int SEND_WORK = 0, PARAM_SET_WORK = 1, SKILL_SET_WORK = 2; }

    /// <summary>
    /// Names used both in log text and as keys of m_PassiveEffectList, so each condition owns at
    /// most one passive effect object; MAX has no entry.
    /// </summary>
    private Dictionary<eCOND, string> condNameList = new Dictionary<eCOND, string>()
    {
        {eCOND.None, "None"},
        {eCOND.HPMaxUp, "HPMaxUp"},
        {eCOND.AttackUp, "AttackUp"},
        {eCOND.GuardUp, "GuardUp"},
        {eCOND.AvoidUp, "AvoidUp"},
        {eCOND.CriticalUp, "CriticalUp"},
        {eCOND.AgilityUp,"AgilityUp"},

        {eCOND.DamageCut, "DamageCut"},
        {eCOND.CoinUp, "CoinUp"},
        {eCOND.ExpUp, "ExpUp"},
        {eCOND.AntiPoison, "AntiPoison"},
        {eCOND.AntiSleep, "AntiSleep"},
        {eCOND.AntiStone, "AntiStone"},
        {eCOND.AntiDeath, "AntiDeath"},


        {eCOND.Poison, "Poison"},
        {eCOND.Sleep, "Sleep"},
        {eCOND.Stone, "Stone"},

        {eCOND.PerfectGuard, "PerfectGuard"},
        {eCOND.Chouhatsu, "Chouhatsu"},
        {eCOND.Tame, "Tame"},
        {eCOND.Hunbari, "Hunbari"},
        {eCOND.ReelSealed, "ReelSealed"},
        {eCOND.AttackRef, "AttackRef"},
        {eCOND.Drain, "Drain"},
        {eCOND.DrainAttack, "DrainAttack"},
        {eCOND.EveryTurn_Heal, "EveryTurn_Heal"},
        {eCOND.EveryTurn_DropCoin, "EveryTurn_DropCoin"},
        {eCOND.InvalidHeal, "InvalidHeal"},
    };

    /// <summary>
    /// Falls back to "None" for any value without an entry, such as MAX or an out-of-range cast
    /// integer; None itself also maps to "None", so these cases share one effect key.
    /// </summary>
    public string condName_Get(eCOND p_Cond)
    {
        if (condNameList.ContainsKey(p_Cond) == false)
        {
            return "None";
        }
        return condNameList[p_Cond];
    }

	public int nLevel { get { return m_nLevel; } }

    // 通常状態参照
    public float condBaseValue_Get(eCOND p_Cond)
    {
        // The getters and setters index the arrays with no range check, so eCOND.MAX or a larger
        // cast value throws IndexOutOfRangeException.
        return condBaseValue[(int)p_Cond];
    }
    // 通常状態設定
    public void condBaseValue_Set(eCOND p_Cond, float p_fParam)
    {
        // The value is stored floored, so 2.9 becomes 2 and -2.5 becomes -3; the other _Set
        // methods here follow the same rule.
        int fParam = Mathf.FloorToInt(p_fParam);
        this.condBaseValue[(int)p_Cond] = fParam;
    }

    // アクティブ状態参照
    public float condActiveValue_Get(eCOND p_Cond)
    {
        return condActiveValue[(int)p_Cond];
    }
    // アクティブ状態設定
    public void condActiveValue_Set(eCOND p_Cond, float p_fParam)
    {
        int fParam = Mathf.FloorToInt(p_fParam);
        this.condActiveValue[(int)p_Cond] = fParam;
    }
    // アクティブ状態参照
    public int condActiveTurn_Get(eCOND p_Cond)
    {
        return condActiveTurn[(int)p_Cond];
    }
    /// <summary>
    /// The integer overload lets callers loop from 0 to MAX-1 without casting each index to eCOND.
    /// </summary>
    public int condActiveTurn_Get(int p_nIndex)
    {
        return condActiveTurn[p_nIndex];
    }

    // 相性状態参照
    public float condAffinityValue_Get(eCOND p_Cond)
    {
        return condAffinityValue[(int)p_Cond];
    }
    // 相性状態設定
    public void condAffinityValue_Set(eCOND p_Cond, float p_fParam)
    {
        int fParam = Mathf.FloorToInt(p_fParam);
        this.condAffinityValue[(int)p_Cond] = fParam;
    }


    // アイテム状態参照
    public float condItemValue_Get(eCOND p_Cond)
    {
        return condItemValue[(int)p_Cond];
    }
    // アイテムターン参照
    public int condItemTurn_Get(eCOND p_Cond)
    {
        return condItemTurn[(int)p_Cond];
    }

    // リール状態参照
    public float condReelValue_Get(eCOND p_Cond)
    {
        return condReelValue[(int)p_Cond];
    }
    // リール状態設定
    public void condReelValue_Set(eCOND p_Cond, float p_fParam)
    {
        int fParam = Mathf.FloorToInt(p_fParam);
        this.condReelValue[(int)p_Cond] = fParam;
    }
    // リール状態設定
    public void condReelValue_Add(eCOND p_Cond, float p_fParam)
    {
        // Unlike condReelValue_Set this adds without flooring, so fractional parts can accumulate;
        // 0.5 added twice gives 1.
        this.condReelValue[(int)p_Cond] += p_fParam;
    }

    // パッシブ状態参照
    public float CondPassiveValue_Get(eCOND p_Cond)
    {
        return condPassiveValue[(int)p_Cond];
    }

    // コンボボーナス
    public float[] reelComboBonus = new float[(int)eCOND.MAX];

    // 状態値
    private int m_nLevel;		// レベル
    /// <summary>
    /// Filled by Init or CommonInit from the growth tables and used as the starting term of most
    /// effective-stat properties.
    /// </summary>
    private float[] condBaseValue = new float[(int)eCOND.MAX];	// 通常状態
    private float[] condActiveValue = new float[(int)eCOND.MAX];	// アクティブスキルリングリに依るバフ、デバフ
    /// <summary>
    /// CopyTurn counts these down. A count that reaches 0 releases the matching active value, and a
    /// count already at 0 is never decremented, so a value set with 0 turns stays until it is
    /// cleared explicitly.
    /// </summary>
    private int[] condActiveTurn = new int[(int)eCOND.MAX];	// アクティブスキルリングリに依るバフ、デバフのターン数
    private float[] condAffinityValue = new float[(int)eCOND.MAX];	// 相性状態
    private float[] condItemValue = new float[(int)eCOND.MAX];	// アイテムによるバフ、デバフ
    /// <summary>
    /// Counted down by CopyTurn independently of condActiveTurn, so an item effect and an active
    /// effect on the same condition expire on their own schedules.
    /// </summary>
    private int[] condItemTurn = new int[(int)eCOND.MAX];	// アイテムによるバフ、デバフの残りターン数
    /// <summary>
    /// Written by CondActiveExpectValue_Set and zeroed by CopyTurn at each turn start;
    /// CondValue_Init does not touch it.
    /// </summary>
    public float[] condActiveExpectValue = new float[(int)eCOND.MAX]; // 予測値
    private float[] condReelValue = new float[(int)eCOND.MAX];	// リールによるバフ、デバフ
    private float[] condPassiveValue = new float[(int)eCOND.MAX];	// パッシブによるバフ、デバフ
    /// <summary>
    /// Five AI work slots addressed through workGet and workSet by numbers 22 to 26; work number
    /// 24, for example, is m_Work[2]. CopyTurn copies it element by element, so unlike the cond
    /// arrays it is not shared between instances.
    /// </summary>
    private int[] m_Work = new int[5];

    private CharTable.Data m_CharInfo;				// キャラステータス参照用ポインタ
    public eCulcType culcType;

    public float exp;				// 提供経験値
    public float hp;					// 現在HP
    public bool isAvoidUp;			// 回避率アップ中か
    public bool isAvoidDown;			// 回避率ダウン中か

    public int turnRemain;			// ターン残数
    public int turnMax;			// ターン最大数
    public int turn_save;			// status一時保存用ターン数

    /// <summary>
    /// Also selects this combatant's row of GameInfo.instance.itemTurnRemain through the
    /// itemTurnRemain property.
    /// </summary>
    public int workIndex;			// バトル側の識別用インデックス
    public int joinWorkIndex;		// 敵プレイヤーのBattleCharWork配列が前半か後半に格納されていた場合の格納先のインデックス
    /// <summary>
    /// Keyed by condName_Get and holds the effect objects that PassiveEffect_Destroy removes when
    /// an active or item value is released. CopyTurn does not copy it, so a clone starts with an
    /// empty list.
    /// </summary>
    public Dictionary<string, GameObject> m_PassiveEffectList = new Dictionary<string, GameObject>();
    public string InvokeSkillName;
    public NCat NCat;

    public bool isEffectSkill	// 発動スキルが有効
    {
        // The exact inverse of isDisableAction: it is false while either Sleep or Stone has a
        // nonzero active value.
        get { return (isSleep || isStone) ? false : true; }
    }
    public bool isPoison {
        get {
            // Any nonzero active value counts, negative ones included; the base, item and passive
            // entries for Poison are not consulted.
            return condActiveValue[(int)eCOND.Poison] != 0;
        }
    }
    public bool isSleep {
        get {
            return condActiveValue[(int)eCOND.Sleep] != 0;
        }
    }
    public bool isStone {
        get
        {
            return condActiveValue[(int)eCOND.Stone] != 0;
        }
    }
    public bool isFunbari
    {
        get
        {
            // Active and passive are summed before the test, so +1 active and -1 passive cancel
            // out to false.
            return ( (condActiveValue[(int)eCOND.Hunbari] + condPassiveValue[(int)eCOND.Hunbari]) != 0);
        }
    }

    #region パッシブスキル効果
    // 毒を防ぐ
    public int antiPoison
    {
        get {
            // Base, active and passive are summed and truncated to int, with item values left out.
            // A sum of 0.9 truncates to 0, so isAntiPoison needs a sum of at least 1; the other
            // anti properties follow the same pattern.
            return (int)(condBaseValue[(int)eCOND.AntiPoison] + condActiveValue[(int)eCOND.AntiPoison] + condPassiveValue[(int)eCOND.AntiPoison]);
        }
    }
    public bool isAntiPoison
    {
		get {
			return (antiPoison > 0);
		}
    }
    // 睡眠を防ぐ
    public int antiSleep
    {
        get {
            return (int)(condBaseValue[(int)eCOND.AntiSleep] + condActiveValue[(int)eCOND.AntiSleep] + condPassiveValue[(int)eCOND.AntiSleep]);
        }
    }
    public bool isAntiSleep
    {
        get
        {
            return (antiSleep > 0);
        }
    }
    // 石化を防ぐ
    public int antiStone
    {
        get {
            return (int)(condBaseValue[(int)eCOND.AntiStone] + condActiveValue[(int)eCOND.AntiStone] + condPassiveValue[(int)eCOND.AntiStone]);
        }
    }
    public bool isAntiStone 
    {
        get
        {
            return (antiStone > 0);
        }
    }
    // 即死を防ぐ
    public int antiDeath
    {
        get {
            return (int)(condBaseValue[(int)eCOND.AntiDeath] + condActiveValue[(int)eCOND.AntiDeath] + condPassiveValue[(int)eCOND.AntiDeath]);
        }
    }
    public bool isAntiDeath
    {
        get
        {
            return (antiDeath > 0);
        }
    }

    // 最大HP
    public int hpMax
    {
        get {
            // The sum of base, active and passive, truncated; base 300 with an active -50 gives
            // 250. The Up and Down flags below read only the active part.
            return (int)(condBaseValue[(int)eCOND.HPMaxUp] +  condActiveValue[(int)eCOND.HPMaxUp] + condPassiveValue[(int)eCOND.HPMaxUp]);
        }
    }
    public bool isHPMaxUp 
    {
        get
        {
            return condActiveValue[(int)eCOND.HPMaxUp] > 0;
        }
    }
    public bool isHPMaxDown
    {
        get
        {
            return condActiveValue[(int)eCOND.HPMaxUp] < 0;
        }
    }
    public float EveryTurn_Heal
    {
        get
        {
            // Only the passive source feeds this value; no base, active or item entry is read.
            return condPassiveValue[(int)eCOND.EveryTurn_Heal];
        }
    }
    public bool isEveryTurn_Heal
    {
        get
        {
            return (condPassiveValue[(int)eCOND.EveryTurn_Heal] > 0);
        }
    }
    // 攻撃力
    public float attack
    {
        get {
            int nType = (int)eCOND.AttackUp;
            switch (this.culcType)
            {
                case eCulcType.Player:
                    {
                        // Player attack uses only base and reel: floor(base × condRateCulc(reel)),
                        // never below 1. Base 120 with reel 25 gives floor(120 × 1.25) = 150, and
                        // base 0 still yields 1. Active, item and affinity entries do not enter
                        // the Player result.
                        float fReelSum = Mathf.FloorToInt(condBaseValue[nType] * condRateCulc(condReelValue[nType]));
                        if (fReelSum < 1) fReelSum = 1;
                        return fReelSum;
                    }
                case eCulcType.Cat:
                    // 猫の場合
                    TADebug.Log(eTAG, String.Format("attack(%) {0}\t\tbase:{1}　active:{2}　affinity:{3}　reel:{4}　combo:{5}", this.charInfo.DispName,
                                                                                                                                condBaseValue[nType], 
                                                                                                                                condActiveValue[nType], 
                                                                                                                                condAffinityValue[nType], 
                                                                                                                                condReelValue[nType],
                                                                                                                                reelComboBonus[nType]));
                    // The Cat result comes from GameInfo.AttackRate_Culc, with base, active, reel,
                    // affinity and combo passed in that order.
                    float fAtk = GameInfo.instance.AttackRate_Culc(
                        eCulcType.Cat,
                                                condBaseValue[nType],
                                                condActiveValue[nType],
                                                condReelValue[nType],
                                                condAffinityValue[nType],
                                                reelComboBonus[nType]);
                    return fAtk;
                case eCulcType.Monster:
                    // モンスターの場合
                    TADebug.Log(eTAG, String.Format("attack {0}\t\tbase:{1}　active:{2}　affinity:{3}　reel:{4}　combo:{5}", this.charInfo.DispName,
                                                                                                                            condBaseValue[nType],
                                                                                                                            condActiveValue[nType],
                                                                                                                            condAffinityValue[nType],
                                                                                                                            condReelValue[nType],
                                                                                                                            reelComboBonus[nType]));
                    // Monster attack uses the same calculation but always passes 0 in the affinity
                    // position, so condAffinityValue never affects it.
                    float fAtkM = GameInfo.instance.AttackRate_Culc(
                        eCulcType.Monster,
                                                    condBaseValue[nType],
                                                    condActiveValue[nType],
                                                    condReelValue[nType],
                                                    0,
                                                    reelComboBonus[nType]);
                    return fAtkM;
                // Any culcType outside the three members yields an attack of 0.
                default:
                    return 0;
            }
        }
    }
    // 割合計算
    public float condRateCulc(float p_fValue)
    {
        // The input is read as a percentage, so 25 gives 1.25 and -50 gives 0.5. The zero test
        // truncates toward zero first, so any value strictly between -1 and 1 is ignored: 0.7
        // returns 1.0, while 1.5 returns 1.015.
        if ((int)p_fValue == 0)
            return 1.0f;
        else
            return (p_fValue / 100) + 1.0f;
    }
    public bool isAttackUp
    {
        get
        {
            // Tests only the two timed sources, active plus item, ignoring base, reel and passive;
            // +20 active with -30 item counts as a down state.
            return (condActiveValue[(int)eCOND.AttackUp] + condItemValue[(int)eCOND.AttackUp]) > 0;
        }
    }
    public bool isAttackDown 
    {
        get
        {
            return (condActiveValue[(int)eCOND.AttackUp] + condItemValue[(int)eCOND.AttackUp]) < 0;
        }
    }

    // 防御力
    public float guard
    {
        get {
            int nType = (int)eCOND.GuardUp;
            switch (this.culcType)
            {
                case eCulcType.Player:
                    {
                        // Player guard uses the same floor-and-minimum-1 formula as Player attack,
                        // applied to the GuardUp entries.
                        float fReelSum = Mathf.FloorToInt(condBaseValue[nType] * condRateCulc(condReelValue[nType]));
                        if (fReelSum < 1) fReelSum = 1;
                        return fReelSum;
                    }
                case eCulcType.Cat:
                    // 猫の場合
                    TADebug.Log(eTAG, String.Format("guard(%) {0}\tbase:{1}　active:{2}　affinity:{3}　reel:{4}　combo:{5}", this.charInfo.DispName,
                                                                                        condBaseValue[nType], 
                                                                                        condActiveValue[nType], 
                                                                                        condAffinityValue[nType], 
                                                                                        condReelValue[nType],
                                                                                        reelComboBonus[nType]));
                    // Unlike attack, guard passes no affinity value for either Cat or Monster; the
                    // affinity entry is only written to the log.
                    float fGuard = GameInfo.instance.GuardRate_Culc(
                        eCulcType.Cat,
                                                condBaseValue[nType],
                                                condActiveValue[nType],
                                                condReelValue[nType],
                                                reelComboBonus[nType]);
                    return fGuard;
                case eCulcType.Monster:
                    // モンスターの場合
                    TADebug.Log(eTAG, String.Format("guard {0}\tbase:{1}　active:{2}　affinity:{3}　reel:{4}　combo:{5}", this.charInfo.DispName,
                                                                                                condBaseValue[nType], 
                                                                                                condActiveValue[nType], 
                                                                                                condAffinityValue[nType], 
                                                                                                condReelValue[nType],
                                                                                                reelComboBonus[nType]));
                    float fGuardM = GameInfo.instance.GuardRate_Culc(
                        eCulcType.Monster,
                                                    condBaseValue[nType],
                                                    condActiveValue[nType],
                                                    condReelValue[nType],
                                                    reelComboBonus[nType]);
                    return fGuardM;
                default:
                    return 0;
            }
        }
    }
    public bool isGuardUp 
    {
        get
        {
            return (condActiveValue[(int)eCOND.GuardUp] + condItemValue[(int)eCOND.GuardUp]) > 0;
        }
    }
    public bool isGuardDown 
    {
        get
        {
            return (condActiveValue[(int)eCOND.GuardUp] + condItemValue[(int)eCOND.GuardUp]) < 0;
        }
    }

    // ダメージカット 他はAttackRateを使って設定するが0.1％単位になるのでそのまま利用している
    public float damageCut
    {
        get {
            // Only the active entry is read; base, item and passive DamageCut values have no
            // effect here.
            return condActiveValue[(int)eCOND.DamageCut];
        }
    }

    public bool isDamageCut 
    {
        get
        {
            return condActiveValue[(int)eCOND.DamageCut] > 0;
        }
    }

    // 素早さ
    public float agility
    {
        get {
            // Summed as a float and not truncated, unlike hpMax and the anti values.
            return condBaseValue[(int)eCOND.AgilityUp] + condActiveValue[(int)eCOND.AgilityUp] + condPassiveValue[(int)eCOND.AgilityUp];
        }
    }
    public bool isAgilityUp 
    {
        get
        {
            return condActiveValue[(int)eCOND.AgilityUp] > 0;
        }
    }
    public bool isAgilityDown
    {
        get
        {
            return condActiveValue[(int)eCOND.AgilityUp] < 0;
        }
    }
    /// <summary>
    /// This flag and the others that test "&gt; 0" treat a negative active value as off. The flags
    /// that test "!= 0" (Poison, Sleep, Stone, DrainAttack, ReelSealed) treat any nonzero value as
    /// on.
    /// </summary>
    public bool isPerfectGuard
    {
        get
        {
            return condActiveValue[(int)eCOND.PerfectGuard] > 0;
        }
    }
    public bool isChouhatsu
    {
        get
        {
            return condActiveValue[(int)eCOND.Chouhatsu] > 0;
        }
    }
    public bool isTame 
    {
        get
        {
            return condActiveValue[(int)eCOND.Tame] > 0;
        }
    }
    public bool isDrain 
    {
        get
        {
            return condActiveValue[(int)eCOND.Drain] > 0;
        }
    }
    public bool isDrainAttack 
    {
        get
        {
            return condActiveValue[(int)eCOND.DrainAttack] != 0;
        }
    }
    public bool isAttackReflect 
    {
        get
        {
            return condActiveValue[(int)eCOND.AttackRef] > 0;
        }
    }
    public bool isReelSealed
    {
        get
        {
            return condActiveValue[(int)eCOND.ReelSealed] != 0;
        }
    }
    public bool isEveryTurn_DropCoin
    {
        get
        {
            return (condPassiveValue[(int)eCOND.EveryTurn_DropCoin] > 0);
        }
    }
    public bool isInvalidHeal
    {
        get
        {
            return condActiveValue[(int)eCOND.InvalidHeal] > 0;
        }
    }


    #endregion


	/// <summary>
	/// キャラ情報（CharEntryWork::charInfoと同じ）
	/// </summary>
	public CharTable.Data charInfo
	{
		get { return m_CharInfo; }
	}

	/// <summary>
	/// 攻撃可能ターンか
	/// </summary>
	public bool isAttackTurn
	{
		// True only when the countdown is exactly 0; CopyTurn moves it down by one and wraps it
		// from below 0 back to turnMax.
		get { return (turnRemain == 0) ? true : false; }
	}

	/// <summary>
	/// 自身が属性Attrか
	/// </summary>
	public bool AttrCheck( obvitro.consts.eATTR p_Attr )
	{
		return (charInfo.Attr == p_Attr) ? true : false;
	}

    public void PassiveEffectList_Add(eCOND p_Cond, GameObject p_Effect)
    {
        string sKey = condName_Get(p_Cond);
        // A second effect for a condition that already has one, or a null effect, is not stored
        // and the incoming object is passed to Destroy instead, so the first registered effect is
        // the one that stays.
        if (m_PassiveEffectList.ContainsKey(sKey) == false && p_Effect!=null)
        {
            TADebug.Log(eTAG, String.Format("{0}\tPassiveEffect Add\tCond:{1}", this.charInfo.DispName, p_Cond));
            m_PassiveEffectList.Add(sKey, p_Effect);
        }
        else
        {
            UnityEngine.Object.Destroy(p_Effect);
        }
    }

	/// <summary>
	/// 状態異常耐性値(Buff加算値込み)を返す
	/// </summary>
	public int AntiValue_Get(eCOND p_Cond)
	{
		// Uses the same base+active+passive sum as the anti properties, but for any condition;
		// item values are excluded and the result is truncated toward zero.
		return (int)(condBaseValue[(int)p_Cond] + condActiveValue[(int)p_Cond] + condPassiveValue[(int)p_Cond]);
	}

	/// <summary>
	/// 複製
	/// </summary>
	/// <returns>複製結果</returns>
	public BattleCharWork Clone()
	{
		// Create() does not call Init, so the clone gets its calc type and character info here
		// and the rest of its state from CopyTurn.
		BattleCharWork clone = Create();
		clone.culcType = this.culcType;
		clone.m_CharInfo = this.m_CharInfo;

		// Fields that neither this method nor CopyTurn touches, such as workIndex, exp, level,
		// NCat and equipItemID, keep their defaults in the clone.
		CopyTurn( ref clone );
		return clone;
	}

	/// <summary>
	/// インスタンス生成
	/// </summary>
	public static BattleCharWork Create()
	{
		// No Init runs here, so every array holds zeros and culcType is Player, the enum's first
		// member, until the caller fills them.
		GameObject g = new GameObject();

		BattleCharWork script = g.AddComponent<BattleCharWork>();

		// Unity queues Destroy rather than running it immediately, so the component is still live
		// during this call; its C# fields remain readable on the returned object.
		UnityEngine.Object.Destroy( g.gameObject );

		return script;
	}
	public static BattleCharWork Create_Player( int p_nPlayerLevel )
	{
		GameObject g = new GameObject();
		
		BattleCharWork script = g.AddComponent< BattleCharWork >();

		// The player Init sets only the level and base stats; turns, hp and workIndex keep their
		// field defaults.
		script.Init( p_nPlayerLevel );

		UnityEngine.Object.Destroy( g.gameObject );
		
		return script;
	}

    /// <summary>
    /// Uses the logged-in player's current level from GameInfo.
    /// </summary>
    public static BattleCharWork Create_Player()
    {
        return Create_Player(GameInfo.instance.myInfo.level);
    }
	public static BattleCharWork Create( int p_nCharID, NCat p_Cat, int p_nWorkIndex )
	{
		GameObject g = new GameObject();
		
		BattleCharWork script = g.AddComponent< BattleCharWork >();

		script.Init( p_nCharID, p_Cat, p_nWorkIndex );

		UnityEngine.Object.Destroy( g.gameObject );
		
		return script;
	}
	/// <summary>
	/// In the monster overload the arguments come in the order ID, work index, level, while the cat
	/// overload puts the work index last.
	/// </summary>
	public static BattleCharWork Create( int p_nCharID, int p_nWorkIndex, int p_nLevel )
	{
		GameObject g = new GameObject();
		
		BattleCharWork script = g.AddComponent< BattleCharWork >();
		
		script.Init( p_nCharID, p_nWorkIndex, p_nLevel );

		UnityEngine.Object.Destroy( g.gameObject );
		
		return script;
	}

	/// <summary>
	/// ターン開始処理も含めてターン情報を継承
	/// </summary>
	public void CopyTurn( ref BattleCharWork p_DstWork )
	{
        // Copies hp and the turn counters, then advances the countdown by one. With turnMax 3, a
        // source at 2 gives 1, and a source at 0 gives -1, which wraps to 3. With turnMax 1 the
        // value alternates 1, 0, 1, so every other copy is an attack turn.
        p_DstWork.hp = this.hp;


        p_DstWork.turnMax = this.turnMax;
        p_DstWork.turnRemain = this.turnRemain- 1;
        p_DstWork.turn_save = this.turn_save;

        if (p_DstWork.turnRemain < 0)
        {
            p_DstWork.turnRemain = this.turnMax;
        }

		// ターン開始

		p_DstWork.condBaseValue			= this.condBaseValue;
		// These assignments copy array references, not contents, so from here on the source and
		// destination read and write the same arrays. The zeroing and countdown below therefore
		// also change the source, and any later write through either instance is seen by both.
		p_DstWork.condItemValue			= this.condItemValue;
		p_DstWork.condActiveValue		= this.condActiveValue;
		p_DstWork.condActiveExpectValue	= this.condActiveExpectValue;
		p_DstWork.condReelValue			= this.condReelValue;
		p_DstWork.reelComboBonus		= this.reelComboBonus;
		p_DstWork.condPassiveValue		= this.condPassiveValue;
		p_DstWork.condAffinityValue		= this.condAffinityValue;
		p_DstWork.condActiveTurn		= this.condActiveTurn;
		p_DstWork.condItemTurn			= this.condItemTurn;

		string sDispName;

        // Reel, combo and prediction values are zeroed for every condition at each turn start, so
        // they last only for the turn in which they were set.
        for (int i = 0; i < (int)eCOND.MAX; i++)
        {
			eCOND	cond = (eCOND)i;
			// リールボーナスを初期化する
            p_DstWork.condReelValue[i] = 0;
            p_DstWork.reelComboBonus[i] = 0;
            p_DstWork.condActiveExpectValue[i] = 0;

			sDispName = condName_Get(cond);

            // Only positive counts tick down: a count of 2 becomes 1 and keeps its value, while a
            // count of 1 becomes 0 and releases the condition.
            if (p_DstWork.condActiveTurn[i] > 0)
            {
                p_DstWork.condActiveTurn[i] = this.condActiveTurn[i]-1;

                if (p_DstWork.condActiveTurn[i] == 0)
                {
                    // アクティブ値のリリース
                    TADebug.Log(eTAG, string.Format("{0}\t{1}の効果が切れました\tアクティブスキル", this.charInfo.Name, sDispName));
                    // Called on the source instance, which shares the cond arrays with the
                    // destination, so the cleared value and count show in both; the effect object
                    // destroyed is the one in the source's own list.
                    StateRelease_ActiveValue(cond);
                }
                else
                {
                    p_DstWork.condActiveValue[i] = this.condActiveValue[i];
                }
            }
			// Item effects use the same countdown in condItemTurn. Because effects are keyed only
			// by condition name, either an item expiry or an active expiry destroys the
			// condition's single passive effect.
			if (p_DstWork.condItemTurn[i] > 0)
				{
				p_DstWork.condItemTurn[i] = this.condItemTurn[i]-1;

				if (p_DstWork.condItemTurn[i] == 0)
				{
					// アイテム値のリリース
					TADebug.Log(eTAG, string.Format("{0}\t{1}の効果が切れました\tアイテム効果", this.charInfo.Name, sDispName));
					StateRelease_ItemValue(cond);
				}
				else
				{
					p_DstWork.condItemValue[i] = this.condItemValue[i];
				}
			}
		}

		// The AI work values are copied per element, so the destination keeps its own array
		// instead of sharing the source's.
		for (int i = 0; i < this.m_Work.Length; i++)
		{
			p_DstWork.m_Work[i] = this.m_Work[i];
		}
	}

    /// <summary>
    /// パッシブエフェクト破棄
    /// </summary>
    /// <param name="p_Cond"></param>
    public void PassiveEffect_Destroy( string p_Cond )
    {
        // A missing key does nothing. Removing the key lets PassiveEffectList_Add register a fresh
        // effect for that condition later.
        if( m_PassiveEffectList.ContainsKey( p_Cond ) == true )
        {
            GameObject	p_Effect = m_PassiveEffectList[ p_Cond ];
            UnityEngine.Object.Destroy( p_Effect );
            m_PassiveEffectList.Remove( p_Cond );
        }
    }

    #region アイテム効果
    public int[] itemTurnRemain
    {
        get
        {
            // Indexed by equipment slot number in AttachItem_Reset, where -1 marks a slot with no
            // item countdown.
            return GameInfo.instance.itemTurnRemain[workIndex];	// アイテム残りのターン数
        }
    }
	  #endregion

	#region アビリティ
	/// <summary>
	/// Three slots indexed by slot number; an ID of 0 means nothing is equipped.
	/// </summary>
	public int[] equipItemID = new int[3];					// 装備アイテムID
	#endregion

    #region LEVEL_UP計算
	/// <summary>
	/// 自身をレベルアップさせられるか計算
	/// </summary>
    public static int canLevelUp(int p_nCurrentLevel, int p_nCurrentExp, int p_nAddExp, 
                                out int p_nNextLevel, out int p_nNextExp, out int p_nNextMaxExp, out int p_nNextCost)
    {
        // Player growth always uses data set 0. Each pass of the loop spends the current level's
        // requirement. Suppose level 5 with 30 exp, 100 added, and requirements of 50 at level 5
        // and 60 at level 6: 130 becomes level 6 with 80, then level 7 with 20, returning 2 if
        // level 7 needs more than 20.
        GrowData.Data mGrowData = def.instance.growDataManager.Get(GrowDataManager.eType.Player, 0);
        int nCount = 0;

        int nNextLevel = p_nCurrentLevel;			// レベルアップ後のレベル
        int nNextExp = p_nCurrentExp;				// レベルアップ後の経験値
        nNextExp += p_nAddExp;
        int nNextMaxExp = mGrowData.ExpGet(nNextLevel, 0);	// レベルアップに必要な経験値

        while (nNextLevel < def.c_PlayerLevelCap && nNextExp >= nNextMaxExp)
        {
            nCount++;
            nNextLevel++;
            nNextExp -= nNextMaxExp;
            nNextMaxExp = mGrowData.ExpGet(nNextLevel, 0);
        }
        //　次のレベルアップに足りない経験値分がMAXを超えている時は次のレベルアップに必要な経験値をMAXにする
        if (nNextLevel >= def.c_PlayerLevelCap && nNextExp > nNextMaxExp)
        {
            // At the cap, leftover exp is clamped to the cap level's requirement, so the returned
            // exp never exceeds that requirement.
            nNextExp = nNextMaxExp;
        }
        // The cost returned is the one for the resulting level, not for the starting level.
        int nNextCost = mGrowData.CostGet(nNextLevel, 0);
        p_nNextLevel = nNextLevel;
        p_nNextExp = nNextExp;
        p_nNextMaxExp = nNextMaxExp;
        p_nNextCost = nNextCost;

        return nCount; // 変化がないなら、0回が返される。
    }

    /// <summary>
    /// 自身をレベルアップさせられるか計算
    /// </summary>
    public static int canCatLevelUp(NCat p_NCat, int p_nAddExp,
                             out int p_nCurrentMaxExp, out int p_nNextLevel, out int p_nNextExp, out int p_nNextMaxExp)
    {
        // Uses the same loop as canLevelUp, but with per-cat growth data chosen by table ID and
        // capped by the table's LimitLevel rather than the player cap. p_nCurrentMaxExp reports
        // the requirement at the starting level, before any level change.
        CharTable.Data table = def.instance.catTable.tableList[p_NCat.charID];
        GrowData.Data mGrowData = def.instance.growDataManager.Get(GrowDataManager.eType.Cat, table.ID);
        int nCount = 0;

        int nNextLevel = p_NCat.level;			// レベルアップ後のレベル
        int nNextExp = p_NCat.exp;				// レベルアップ後の経験値
        nNextExp += p_nAddExp;
        int nNextMaxExp = mGrowData.ExpGet(nNextLevel, 0);	// レベルアップに必要な経験値
        p_nCurrentMaxExp = nNextMaxExp;

        while (nNextLevel < table.LimitLevel && nNextExp >= nNextMaxExp)
        {
            nCount++;
            nNextLevel++;
            nNextExp -= nNextMaxExp;
            nNextMaxExp = mGrowData.ExpGet(nNextLevel, 0);
        }
        //　次のレベルアップに足りない経験値分がMAXを超えている時は次のレベルアップに必要な経験値をMAXにする
        if (nNextLevel >= table.LimitLevel && nNextExp > nNextMaxExp)
        {
            nNextExp = nNextMaxExp;
        }
        p_nNextLevel = nNextLevel;
        p_nNextExp = nNextExp;
        p_nNextMaxExp = nNextMaxExp;

        return nCount; // 変化がないなら、0回が返される。
    }
    #endregion

	/// <summary>
	/// ステータス初期化
	/// </summary>
	/// <param name="p_bContainBase">状態異常のベースステータスも初期化するか</param>
	public void CondValue_Init( bool p_bContainBase = true )
	{
        // ステータスの初期化
        for (int i = 0; i < (int)eCOND.MAX; i++)
        {
            // With p_bContainBase false, the base values survive. The affinity, combo bonus and
            // prediction arrays are not cleared in either mode.
            if (p_bContainBase == true)
            {
                condBaseValue[i] = 0;
            }
            condActiveValue[i] = 0;
            condItemValue[i] = 0;
            condPassiveValue[i] = 0;
            condReelValue[i] = 0;

            condActiveTurn[i] = 0;
            condItemTurn[i] = 0;
        }
	}

	public void Init( int p_nPlayerLevel )
	{
		// Sets culcType, the level and the three base stats HP, attack and guard, passing 0 as the
		// revision argument; hp, turns, workIndex and charInfo are left as they were.
		CondValue_Init();

		culcType = eCulcType.Player;
		int nLevel = p_nPlayerLevel;

		GrowData.Data mGrowData = def.instance.growDataManager.Get( GrowDataManager.eType.Player, 0 );

		m_nLevel = nLevel;
		condBaseValue[(int)eCOND.HPMaxUp]	= mGrowData.HpGet		( nLevel, 0 );
		condBaseValue[(int)eCOND.AttackUp]	= mGrowData.AttackGet	( nLevel, 0 );
		condBaseValue[(int)eCOND.GuardUp]		= mGrowData.GuardGet	( nLevel, 0 );
	}
	
	public void Init( int p_nCharID, NCat p_Cat, int p_nWorkIndex )
	{
		CharTable.Data table = def.instance.catTable.tableList[ p_nCharID ];
		this.NCat = p_Cat;
		int nLevel = p_Cat.level;

        culcType = eCulcType.Cat;
        // The cat's level comes from the NCat record, not from a parameter. CommonInit already
        // sets turnMax and turnRemain to 1, and the reassignment after it keeps that value.
        CommonInit(p_nCharID, nLevel, table, GrowDataManager.eType.Cat);
        
        workIndex = p_nWorkIndex;
		turnMax		= 1;
		turnRemain	= turnMax;
	}

    public void Init(int p_nCharID, int p_nWorkIndex, int p_nLevel)
    {
        CharTable.Data mCharTable = def.instance.monsterTable.tableList[p_nCharID];

		culcType = eCulcType.Monster;
        CommonInit(p_nCharID, p_nLevel, mCharTable, GrowDataManager.eType.Monster);
        
        // CommonInit resets the turn counters to 1, so the table's Turn value has to be applied
        // after it. With AttackFast set, turnRemain starts at 1, so the first CopyTurn brings it
        // to 0 and the monster acts at once; otherwise it acts after turnMax copies.
        m_nLevel = p_nLevel;
        workIndex = p_nWorkIndex;
		turnMax = mCharTable.Turn;
		if(mCharTable.AttackFast != 0)// 先制攻撃あり
		{
			turnRemain = 1;
		}
		else
		{
			turnRemain = turnMax;
		}
    }

    public void CommonInit(int p_nCharID, int p_nLevel, CharTable.Data p_CharInfo, GrowDataManager.eType p_DataType)
    {
		// A LimitLevel of 0 or less means no cap; otherwise a higher requested level is lowered to
		// it, so 60 with a limit of 50 becomes 50.
		if (p_CharInfo.LimitLevel > 0 && p_nLevel > p_CharInfo.LimitLevel)
		{
			p_nLevel = p_CharInfo.LimitLevel;
		}
		GrowData.Data mGrowData = def.instance.growDataManager.Get(p_DataType, p_CharInfo.ID);

		// ステータスの初期化
		CondValue_Init();

        int nCharID = p_CharInfo.ID;

        // Growth values are computed with each character's revision columns. The floors further
        // down run after the monster attack scaling, so fractions from that division are dropped
        // in one place.
        condBaseValue[(int)eCOND.HPMaxUp] = mGrowData.HpGet(p_nLevel, p_CharInfo.HpRev);
        SPHalfParameter(eCOND.HPMaxUp, p_CharInfo);		// HPは適用しない
        condBaseValue[(int)eCOND.AttackUp] = mGrowData.AttackGet(p_nLevel, p_CharInfo.AttackRev);
        SPHalfParameter(eCOND.AttackUp, p_CharInfo);
        condBaseValue[(int)eCOND.GuardUp] = mGrowData.GuardGet(p_nLevel, p_CharInfo.GuardRev);
        SPHalfParameter(eCOND.GuardUp, p_CharInfo);
        exp = mGrowData.ExpGet(p_nLevel, p_CharInfo.ExpRev);
        condBaseValue[(int)eCOND.AgilityUp] = def.c_DefaultAgility
            + p_CharInfo.AgilityRev * def.c_AgilityScale
            ;

        if( p_DataType != GrowDataManager.eType.Cat )
        {
			// Non-cat characters have their attack scaled by a percentage from the etc table,
			// indexed by the character's reel set; attack 200 with a value of 80 becomes 160.
			int nReelIndex = p_CharInfo.ReelSetNum_Get();
            int nReelAtk = def.instance.etcTable.table["ENEMY_REEL_ATK_REV"].Int(nReelIndex);
			condBaseValue[(int)eCOND.AttackUp] = ((condBaseValue[(int)eCOND.AttackUp]*nReelAtk)/100);
        }
		// The CoinUp and ExpUp bases are copied straight from the table revisions; ExpRev also
		// feeds the exp calculation above.
		condBaseValue[(int)eCOND.CoinUp] = p_CharInfo.CoinRev;
		condBaseValue[(int)eCOND.ExpUp] = p_CharInfo.ExpRev;
		condBaseValue[(int)eCOND.HPMaxUp] = Mathf.FloorToInt(condBaseValue[(int)eCOND.HPMaxUp]);
		condBaseValue[(int)eCOND.AttackUp] = Mathf.FloorToInt(condBaseValue[(int)eCOND.AttackUp]);
		condBaseValue[(int)eCOND.GuardUp] = Mathf.FloorToInt(condBaseValue[(int)eCOND.GuardUp]);

		for (int i = 0; i < m_Work.Length; i++)
		{
			m_Work[i] = 0;
		}

        m_CharInfo = p_CharInfo;

		// This has to follow the base stat writes. Since CondValue_Init zeroed the active and
		// passive values, the starting hp equals the floored base HP.
		hp = hpMax;

        // ターン設定
		turnMax		= 1;
		turnRemain	= turnMax;
    }
    // 半分適用のパラメータ設定
    public void SPHalfParameter(eCOND p_Cond, CharTable.Data p_CharInfo )
    {
    }

    // AttachItem 用

    public void AttachItem(NItem p_NItem, int p_nSlotNo, int p_nItemID)
    {
        // p_nSlotNo must lie in 0..2 to match equipItemID. The slot's ID is stored before
        // AttachItem_Reset reads it, so passing 0 as p_nItemID unequips the slot.
        equipItemID[p_nSlotNo] = p_nItemID;
        AttachItem_Reset(p_nSlotNo, p_NItem);
    }
    private void AttachItem_Reset(int p_nSlotNo, NItem p_NItem)
    {
        int nItemID = equipItemID[p_nSlotNo];	// アビリティに登録されているアイテムIDを取ってくる
        // An empty slot has its countdown reset to -1, discarding any remaining count.
        if (nItemID == 0)
        {
            // 装備無し
            // 残りターン数初期化
            itemTurnRemain[p_nSlotNo] = -1;
        }
        else
        {
            ItemTable.Data mItemTable = def.instance.itemTable.table[nItemID];
            string sSkill = mItemTable.Skill;
            if (String.IsNullOrEmpty(sSkill) == true)
            {
                // When the item has no skill, the error is logged and the slot's countdown is left
                // unchanged.
                TADebug.LogError(eTAG, "AttachItemError " + mItemTable.Name);
            }
            else
            {
                SkillItemData mSkillItemData = new SkillItemData(def.instance.skillTable.tableByName[sSkill], p_NItem.itemID, p_NItem.mixLevel);

                // The countdown is set only when the skill needs turns and the slot still holds
                // -1, so re-attaching an item keeps a countdown already in progress.
                if (mSkillItemData.Need_turn != 0)
                {
                    // 残りターン数が無指定であれば設定
                    if (itemTurnRemain[p_nSlotNo] == -1)
                    {
                        itemTurnRemain[p_nSlotNo] = mSkillItemData.Need_turn;
                    }
                }
            }
        }

    }

    #region 状態異常処理

    // 状態効果初期化
    public void Cond_Init(eCOND p_Cond)
    {
        // Clears the active and item values and both countdowns for one condition, leaving base,
        // passive, reel and the effect object untouched; the StateRelease methods are the ones
        // that also destroy the effect.
        TADebug.Log(eTAG, p_Cond + "の値を初期化");
        condItemValue[(int)p_Cond] = 0;			// アイテムによるバフ、デバフ
        condActiveValue[(int)p_Cond] = 0;		// アクティブスキルによるバフ、デバフ
        condActiveTurn[(int)p_Cond] = 0;		// アクティブスキルによるバフ、デバフの残りターン数
        condItemTurn[(int)p_Cond] = 0;		// アイテムによるバフ、デバフの残りターン数
    }
	public void Cond_AllClear()
	{
        // 変数を初期化する
        for (int i = 0; i < (int)eCOND.MAX; i++)
        {
            Cond_Init((eCOND)i);
        }
	}

	public void CondActive_Init( eCOND p_Cond )
	{
        condActiveValue[(int)p_Cond] = 0;		// アクティブスキルによるバフ、デバフ
        condActiveTurn[(int)p_Cond] = 0;		// アクティブスキルによるバフ、デバフの残りターン数
	}
	public void CondItem_Init( eCOND p_Cond )
	{
        condItemValue[(int)p_Cond] = 0;		// アイテムによるバフ、デバフ
        condItemTurn[(int)p_Cond] = 0;		// アイテムによるバフ、デバフの残りターン数
	}

    // アクティブ値の変更
    public void CondActiveValue_Set(BattleCommand.BackUpData p_BackUp, eCOND p_Cond, float p_fUpParam)
    {
        if (p_Cond == eCOND.None) return;

		// The turn count comes from the backup data, so CopyTurn expires this value after that
		// many turn starts; a count of 0 keeps it until it is released.
		condActiveTurn[(int)p_Cond] = p_BackUp.nValidTurn;

		int fUpParam = Mathf.FloorToInt(p_fUpParam);
        condActiveValue[(int)p_Cond] = fUpParam;
    }
    // アイテム状態設定
    public void CondItemValue_Set(BattleCommand.BackUpData p_BackUp, eCOND p_Cond, float p_fUpParam)
    {
        if (p_Cond == eCOND.None) return;

        condItemTurn[(int)p_Cond] = p_BackUp.nValidTurn;

		int fUpParam = Mathf.FloorToInt(p_fUpParam);
        condItemValue[(int)p_Cond] = fUpParam;
    }
    // パッシブ状態設定
    public void CondPassiveValue_Set(BattleCommand.BackUpData p_BackUp, eCOND p_Cond, float p_fUpParam)
    {
        // The backup argument is not read. Passive values have no countdown and stay until
        // CondPassive_Init or CondValue_Init clears them.
        if (p_Cond == eCOND.None) return;

		int fUpParam = Mathf.FloorToInt(p_fUpParam);
        condPassiveValue[(int)p_Cond] = fUpParam;
    }
    public void CondPassive_Init(eCOND p_Cond)
    {
        condPassiveValue[(int)p_Cond] = 0;
    }
	public void CondReelValue_Init( eCOND p_Cond )
	{
		condReelValue[(int)p_Cond] = 0;
	}
	public void CondActiveExpect_Init( eCOND p_Cond )
	{
		condActiveExpectValue[(int)p_Cond] = 0;
	}
    // アクティブ値の予測
    public void CondActiveExpectValue_Set( eCOND p_Cond, float p_fUpParam)
    {
        if (p_Cond == eCOND.None) return;

        // An existing nonzero prediction is only logged and then replaced, not added to.
        if (condActiveExpectValue[(int)p_Cond] != 0)
        {
            TADebug.Log(eTAG, String.Format("{0}\t{1}は既にアップ状態です", m_CharInfo.Name, p_Cond));
        }
		int fUpParam = Mathf.FloorToInt(p_fUpParam);
        condActiveExpectValue[(int)p_Cond] = fUpParam;

    }
	public int AttrRate_Get( obvitro.consts.eATTR p_Attr )
	{
		// Looks up the attribute table with this character's own attribute as the first key and
		// the given attribute as the second.
		return def.instance.attrTable.Attr_Get( m_CharInfo.Attr, p_Attr );
	}
    // リール値の変更
    public void CondReelValue_Set(eCOND p_Cond, float p_fUpParam)
    {
        if (p_Cond == eCOND.None) return;

		int fUpParam = Mathf.FloorToInt(p_fUpParam);
        condReelValue[(int)p_Cond] = fUpParam;
    }
    // コンボボーナス初期化
    public void ReelComboBonus_Init(eCOND p_Cond)
    {
        reelComboBonus[(int)p_Cond] = 0.0f;
    }
    public void ReelComboBonus_Set(eCOND p_Cond, float p_fUpParam)
    {
        if (p_Cond == eCOND.None) return;

		int fUpParam = Mathf.FloorToInt(p_fUpParam);
        // The value is floored, but it is stored in a float array, so 2.7 is kept as 2.0.
        reelComboBonus[(int)p_Cond] = fUpParam;
    }

    // リールの状態を解除する
    public void StateRelease_Reel(Reel p_Reel, bool p_bTurnEnd)
    {
        // ターン終わり専用のなので、反映する前のActiveTurnで見ます
        if( p_Reel.bDisableState == true )
        {
            // The counts are read before CopyTurn ticks them down. A count of 1 means the state
            // ends this turn, and "<= 1" means another blocking state also ends by then or is not
            // running. The reel is re-enabled only when no sleep, stone or seal remains; the seal
            // case also clears m_bSeal.
            if( isSleep == true && condActiveTurn_Get( eCOND.Sleep ) == 1
                && condActiveTurn_Get( eCOND.ReelSealed ) <= 1
                && p_Reel.m_bSeal == false
                && condActiveTurn_Get( eCOND.Stone ) <= 1
            )
            {
                p_Reel.bDisableState = false;
            }
            if(isReelSealed == true && condActiveTurn_Get( eCOND.ReelSealed ) == 1
                && condActiveTurn_Get( eCOND.Sleep ) <= 1
				&& condActiveTurn_Get( eCOND.Stone ) <= 1
            )
            {
                p_Reel.bDisableState = false;
                p_Reel.m_bSeal = false;
            }
            if( isStone == true && condActiveTurn_Get( eCOND.Stone ) == 1
                && condActiveTurn_Get( eCOND.ReelSealed ) <= 1
                && p_Reel.m_bSeal == false
                && condActiveTurn_Get( eCOND.Sleep ) <= 1
            )
            {
                p_Reel.bDisableState = false;
            }
        }
    }
    public void StateRelease_Reel(Reel p_Reel, eCOND p_Cond)
    {
		// Handles the removal of one condition at the moment it happens. The reel comes back only
		// if the other two blockers are absent, judged by the current Sleep and Stone values and
		// the reel's own seal flag. ReelSealed always clears the seal flag, even when the reel
		// stays disabled.
		if( p_Cond == eCOND.ReelSealed )
		{
			if( isSleep == false &&
				isStone == false )
			{
                p_Reel.bDisableState = false;
            }
			p_Reel.m_bSeal = false;
        }
		else
		if( p_Cond == eCOND.Stone )
		{
			if( p_Reel.m_bSeal == false && isSleep == false )
			{
                p_Reel.bDisableState = false;
            }
        }
        if( p_Cond == eCOND.Sleep )
        {
			if(p_Reel.m_bSeal == false && isStone == false)
			{
				p_Reel.bDisableState = false;
			}
        }
    }

    // アクティブ状態をリリースする
    public void StateRelease_ActiveValue(eCOND p_Cond)
    {
        // The value and count are cleared before the effect is destroyed. Because the effect key
        // is the condition name, the same effect object serves both the active and item sources.
        if (p_Cond == eCOND.None) return;

        //状態異常値の初期化
        CondActive_Init(p_Cond);

        // パッシブエフェクト破棄
        PassiveEffect_Destroy(p_Cond);
    }

    // 状態アイテムのリリース
    public void StateRelease_ItemValue(eCOND p_Cond)
    {
        if (p_Cond == eCOND.None) return;

        //状態異常値の初期化
        CondItem_Init(p_Cond);

        // パッシブエフェクト破棄
        PassiveEffect_Destroy(p_Cond);
    }
    #endregion
    /// <summary>
    /// アニメーションを0.5秒で透過して終了コールバックを呼ぶ
    /// </summary>
    /// <returns></returns>
    public IEnumerator AlphaAnim(GameObject p_Effect, Action p_CallBack)
    {
        // A separate coroutine on this component fades each particle system's start colour and
        // each UISprite colour from alpha 1 to 0 over fTime. The per-iteration local gives each
        // lambda its own target, and the callback runs after the same 0.5 s wait.
        float fTime = 0.5f;

        ParticleSystem[] particleList = p_Effect.transform.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in particleList)
        {
            ParticleSystem target = particle;
            StartCoroutine(GameUtils.AlphaAnim(target.startColor, fTime, 1f, 0f, (Color p_Color) => { target.startColor = p_Color; }));
        }

        UISprite[] spriteList = p_Effect.transform.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in spriteList)
        {
            UISprite target = sprite;
            StartCoroutine(GameUtils.AlphaAnim(target.color, fTime, 1f, 0f, (Color p_Color) => { target.color = p_Color; }));
        }

        yield return new WaitForSeconds(fTime);

        p_CallBack();
    }

    public bool isDisableAction
    {
        get { return (this.isSleep || this.isStone); }
    }

    public void PassiveEffect_Destroy(eCOND p_Cond)
    {
        string sKey = condName_Get(p_Cond);
        PassiveEffect_Destroy(sKey);
    }

    public void PassiveEffect_AllDestroy()
    {
        // Walks every condition name from None to the last condition, destroying and removing each
        // registered effect.
        for (int i = 0; i < (int)eCOND.MAX; i++)
        {
            string sCond = condName_Get((eCOND)i);
            PassiveEffect_Destroy(sCond);
        }
    }


    [Obsolete("use workGet(workNo)")]
    public int work(int p_nWorkNo)
    {
        // Kept only as a forwarder, so existing callers get the same range check as workGet.
        return workGet(p_nWorkNo);
    }

    public int workGet(int p_nWorkNo)
    {
        // Valid numbers are 22 to 26, the eAIx values AICOUNT and AIFLAG_0 to AIFLAG_3, and
        // subtracting 22 maps them to m_Work[0..4]. Any other number logs an error and reads as 0.
        if (p_nWorkNo < 22 || p_nWorkNo > 26)
        {
            TADebug.LogError(eTAG, "work No Error " + p_nWorkNo);
            return 0;
        }
        return m_Work[p_nWorkNo - 22];
    }
    public void workSet(int p_nWorkNo, int p_nValue)
    {
        // An out-of-range number logs an error and leaves every slot unchanged.
        if (p_nWorkNo < 22 || p_nWorkNo > 26)
        {
            TADebug.LogError(eTAG, "workSet No Error " + p_nWorkNo);
            return;
        }
        m_Work[p_nWorkNo - 22] = p_nValue;
    }
}
