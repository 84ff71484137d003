/*
 * Holds one owned character's saved state and derives level, experience and SP figures from it,
 * using the constants and tables held by def. SP is stored as a float and capped at spMax, which
 * is the base maximum plus a bonus capped at def.c_SPRevMax. spRate turns SP into a whole
 * percentage, and spCondition maps that percentage through def.c_SpConditionRate unless
 * forceCondition overrides it. tmpValueMake fills the NonSerialized tmp fields from the character
 * and growth tables, so it must run before anything reads them.
 */
using UnityEngine;

[System.Serializable]
public class NCat : NBase {

	public long	date;			//取得日時
	public int charID;			//キャラID
	public int	charRank;		//覚醒ランク 0始まりだよ。ここから取得した情報を使う際は注意してくだされ～
	public int	level;			//レベル
	public int	exp;			//経験値

	public int hpRev;			//HP補正

	//↓SP
	public float	sp_float;			//基本変化現在値
	public eSPCondition	forceCondition;
	public int spMaxReal;	//基本変化最大値
	public int spMaxRev;		//追加分(特殊クエスト報酬)

	public long[]	attachItemUid;	//装備アイテム
	public int palaceIndex;

	public int partyIndex;		//パーティ所属中にその数字が入ってる。所属していないなら０
	public int oshimenTimes;	//お試し実験体で実験できる回数
	public string helperNickname;

	//↓それ以外の付属パラメータ
	public int[]	attachItemId;



	// テンポラリ情報
	[System.NonSerialized] public float	tmpAttack;		//攻撃力作業用
	[System.NonSerialized] public float tmpGuard;		//防御力作業用
	[System.NonSerialized] public string tmpName;		//名前
	[System.NonSerialized] public obvitro.consts.eATTR tmpAttr;			//属性
	[System.NonSerialized] public int tmpCost;		//コスト作業用
	[System.NonSerialized] public int tmpHpRev;		//HP補正値作業用
	[System.NonSerialized] public int tmpGrade;		//勢力クラス
	[System.NonSerialized] public int tmpDrawIndex;		//描画指定用
	[System.NonSerialized] public bool tmpSelected;		//何かを追加するためにブラした時、選択状態として表示しておきたいフラグ

	[System.NonSerialized] public int tmpBonusVote;		//勘の人物ボーナスのため
	[System.NonSerialized] public int tmpRair;			//アイテム効果 ネズミ取りのため レアリティによって効果が変わる

	#region プロパティ

	/// <summary>
	/// 最大レベル.
	/// </summary>
	/// <value>The level max.</value>
	public int levelMax {
		get{
			// The cap grows in steps of five: rank 0 gives 5 and rank 2 gives 15.
			return (charRank + 1) * 5;
		}
	}

	/// <summary>
	/// レベルアップする要件を満たしているのか
	/// </summary>
	/// <value><c>true</c> if this instance can level up; otherwise, <c>false</c>.</value>
	public bool canLevelUp {
		get{
			if (level >= levelMax)
				return false;

			// Both sides are whole soul counts after integer division, so a partial soul never
			// counts toward a level.
			int levelNedes = expMax / def.c_NeedSoulNumForCat;
			int soulNum = exp / def.c_NeedSoulNumForCat;

			return (soulNum >= levelNedes);
		}
	}

	/// <summary>
	/// 勢力戦お試し実験体
	/// </summary>
	/// <value><c>true</c> if this instance can level up by oshimen; otherwise, <c>false</c>.</value>
	public bool canLevelUpByOshimen {
		get{
			if (level >= levelMax)
				return false;

			return (oshimenTimes >= def.c_OshimenLevelUpTimes);
		}
	}

	public bool isLevelMax {
		get{ return (this.level >= this.levelMax); }
	}

	public bool isKakera {
		get{ return (level == 0); }
	}

	public int expMax {
		get{
			CharTable.Data charData = def.instance.catTable.tableList[charID];

			GrowData.Data growData = def.instance.growDataManager.Get( GrowDataManager.eType.Cat, 0);
			// 指定レベルに必要なEXP取得
			int expMax = growData.ExpGet( this.level, 0 );
			// This replaces the growth-table value. Level 3 gives 8/5 = 1 soul's worth, and level
			// 5 gives 10/5 = 2.
			expMax = (this.level + 5) / 5 * def.c_NeedSoulNumForCat;;

			if ( expMax == 0 )
				expMax = def.c_NeedSoulNumForCat;

		
			return expMax;
		}
	}

	// SP
	public int sp {
		get{ return (int)sp_float; }
		set{ sp_float = value; }
	}

	public int spMax {
		get{
			return spMaxReal + spMaxRev;
		}
	}

	public int spRate {
		get{
			// Returning 0 early also avoids dividing by a zero spMax.
			if ( sp_float == 0 || spMax==0) {
				return 0;
			}
			float num = sp_float / (float)spMax * 100f;
			int rate = Mathf.FloorToInt(num);
			// Any SP of at least 1 shows as at least 1%. For example, 1 out of 200 is 0.5, which
			// floors to 0 and is raised to 1.
			if ( sp_float >= 1f && rate == 0 ) {
				rate = 1;
			}
			return rate;
		}
	}
	
	public eSPCondition	spCondition {
		get{ 
			if ( forceCondition != eSPCondition.None ) {
				return forceCondition;
			}
			eSPCondition condition = eSPCondition.None;
			int i = 0;
			// Each row's position is the enum value it yields. If ranges overlap, the last
			// matching row wins, and no match leaves None.
			foreach( int[] row in def.c_SpConditionRate ) {
				int start = row[0];
				int end = row[1];
				if ( this.spRate >= start && this.spRate <= end ) {
					condition = (eSPCondition)i;
				}
				i++;
			}
			return condition; 
		}
	}
	public bool isConditionWorst {
		get{
			return spCondition == eSPCondition.Worst;
		}
	}

	public bool isParty {
		// A partyIndex of -1 marks a character that is not in a party.
		get { return !(this.partyIndex == -1);}
	}

	public bool isHelper {
		get { return !string.IsNullOrEmpty(helperNickname); }
	}

	#endregion



	public enum eSPCondition {
		None = 0,
		Worst,			// 最悪
		Bad,			// 悪い
		Normal,			// 普通
		Good,			// 良い
	}

	//---------------------------------------------------------
	// SP上下
	public int SP_Add( float p_nAddSP ) {
		
		float sp_last = sp_float;
		
		this.sp_float += p_nAddSP;

		// The result is kept within 0 to spMax.
		if ( this.sp_float > spMax ) {
			this.sp_float = spMax;
		}
		else if ( this.sp_float < 0 ) {
			this.sp_float = 0;
		}

		// This returns the change actually applied, truncated. SP 95.5 plus 10 clamps to 100 and
		// returns 4.
		return (int)(sp_float - sp_last);
	}

	//---------------------------------------------------------
	// SP限界か
	public bool SP_isMax() {
		return ( sp >= spMax );
	}

	//---------------------------------------------------------
	// 最大SP上下
	// 最大SPは減らないように調整
	public int SPMax_Add(int p_nAddSP) {
		
		int spMaxRev_last = this.spMaxRev;
		
		this.spMaxRev += p_nAddSP;

		// Only the upper cap is enforced, so a negative argument can lower the bonus.
		if ( this.spMaxRev > def.c_SPRevMax ) {
			this.spMaxRev = def.c_SPRevMax;
		}

		// SPアドオン後再計算(addしてない)
		this.sp = this.spMax;

		// This returns the bonus change after capping.
		return this.spMaxRev - spMaxRev_last;
	}

	//---------------------------------------------------------
	// 最大SPが増減限界か
	public bool SPMax_isMax() {
		return ( spMaxRev >= def.c_SPRevMax );
	}

	//---------------------------------------------------------
	// コスト取得
	//
	// 現在レベルから
	public int Cost_Get() {
		int num = 0;

		GrowData.Data growData = def.instance.growDataManager.Get( GrowDataManager.eType.Cat, this.charID);
		// 指定レベルのコスト取得
		num = growData.CostGet( this.level, 0 );

		return num;
	}

	//---------------------------------------------------------
	// 協力用ヘルパーの初期設定
	//
	// ステータスを初期化しないといけない
	public void InitAsHelper() {
		CharTable.Data charData = def.instance.catTable.tableList[charID];
		// Only the base maximum is reset from the table, and the bonus part is left unchanged.
		spMaxReal = charData.Sp;
		this.sp = this.spMaxReal;
	}
	
	public void tmpValueMake( int p_nIndex, int p_nDrawIndex ) {		
		this.tmpDrawIndex = p_nDrawIndex;

		if ( this.palaceIndex != -1 ) {
			// This value is discarded when charID is 0, because that branch sets tmpGrade to -1.
			tmpGrade = GameInfo.instance.myInfo.palace[ this.palaceIndex ].grade;
		}

		// A charID of 0 is treated as an empty slot, and its display values are cleared.
		if ( this.charID == 0 ) {
			this.tmpName = string.Empty;
			this.tmpAttr = obvitro.consts.eATTR.NONE;
			this.tmpAttack = 0;
			this.tmpGuard = 0;
			this.tmpHpRev = 0;
			this.tmpCost = 0;
			this.tmpGrade = -1;
			return;
		}

		CharTable.Data charData = def.instance.catTable.tableList[this.charID];

		tmpName = charData.DispName;
		tmpAttr = charData.Attr;

		GrowData.Data growData = def.instance.growDataManager.Get( GrowDataManager.eType.Cat, this.charID);
		this.tmpAttack = growData.AttackGet( this.level, charData.AttackRev );
		this.tmpGuard = growData.GuardGet( this.level, charData.GuardRev );
		this.tmpHpRev = growData.HpGet( this.level, charData.HpRev );
		// The cost comes from the same per-character growth data, taken at the current level.
		this.tmpCost = this.Cost_Get();
		this.tmpRair = charData.Rair_Get(this.charRank);
	}
}
