/*
 * Holds the player's saved state as one serializable object: currencies and tickets, level and
 * experience, owned cats and items keyed by generated uids, party and palace slots, item box
 * slots, map and area progress, and bit sets for features, badges and achievements. Most changing
 * methods edit these collections in place and then call GameInfo.Save, so a change is stored at
 * once; some, such as the badge and palace slot setters, do not save. Cats and items created for
 * the server are queued in temporary lists until Temporary_Send posts them and clears the queues
 * on a 200 reply. A cat is linked to the party and palace by its uid in those lists and by
 * partyIndex and palaceIndex on the cat, and the normalize methods rebuild these links.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.Serialization;
using obvitro.network;
using obvitro.consts;
using System.Xml.Linq;

// プレイヤー関連の情報
[System.Serializable]
public class NMyInfo : NBase
{
	/// <summary>
	/// Returned by the cat move, sell and exchange methods; ExchangeResult_Message maps each
	/// failure value to a localization key for a dialog.
	/// </summary>
	public enum eExchangeResult
	{
		OK,
		NoCost,			//Costオーバー
		NoMember,		//メンバー0人
		NoSp,			//SPなし
		CantPartyKakera,//かけらは不可
		CantPalaceKakera,//かけらは不可
		NotCat,			//種別が猫じゃない（空き）
		IndexOutOfRange,//index超えアクセス
		AlreadySet,		//new catが既に置かれている
	}

	// 機能解禁フラグ
	public enum eFeauture
	{
		/// <summary>
		/// Every value is a single bit so a set of features fits in the 64-bit feauture field;
		/// Dummy is 0, so enabling it sets nothing and testing it is always false.
		/// </summary>
		Dummy = 0,
		News = 1,
		Present = 2,
		LoginBonus = 4,
		WelcomeBonus = 8,
		Bingo = 16,
		Gacha = 32,
		Shop = 64,
		Bar = 128,
		BattleParty = 256,
		BattleHelper = 512,
		BattleCancel = 1024,
		ConfigAtRoom = 2048,
		Hotdog = 4096,
		Election = 8192,
		Dogaga = 16384,
		Achievement = 32768,
		ItemMix = 65536,
		BattleFever = 131072,
		Palace = 262144,
		BattleSkill = 524288,
		BattleExpBoost = 1048576,
		BattleUseItem = 2097152,
		ItemSell = 4194304,
	}
	//
	//
	private int[] AchieveCounter;		//達成状況の計測
	/// <summary>
	/// Values index AchieveCounter; Max gives the array length, and Add and Get reject Dummy and
	/// Max, so the real counters are the values between them.
	/// </summary>
	public enum eAchivement
	{
		Dummy,
		CrushEnemy,		//敵モブ撃破数
		BattleWin,		//バトル勝利数
		BattleLose,		//バトル敗北数
		UseItem,		//アイテム使用回数（スキルアイテム含む）
		UseSkill,		//スキル使用回数
		AreaClear,		//エリアクリア回数
		StopReel,		//リールストップ回数
		StopSpecialReel,//特殊リールストップ回数（「＊」リール）
		FeverRush,		//フィーバーラッシュ回数
		GetTreasureBox,	//宝箱獲得個数
		GetCoin,		//コイン獲得枚数
		ComboDirection,	//リールコンボ回数（縦or横）
		AbnormalState,	//異常発生回数（毒・火傷・緑茶のみ）
		AbnormalStated,	//異常完了回数（毒・火傷・緑茶間わず）
		ReelSealState,	//リール封印回数
		ReelSealStated,	//リール封印完了回数
		//
		Max				//残りは０
	}
	public void AchieveCounter_Init()
	{
		// Allocates only when missing and then zeroes every slot, so the same call both creates
		// and resets the counters.
		if (AchieveCounter == null)
		{
			AchieveCounter = new int[(int)(eAchivement.Max)];
		}
		for (int i = 0; i < (int)(eAchivement.Max); i++) { AchieveCounter[i] = 0; }
	}
	public void AchieveCounter_Add(eAchivement p_Achieve, int p_nAdd = 1)//カウント数の増減　プラスでも受ける
	{
		// Negative amounts are ignored, so this method never lowers a counter; each accepted
		// change saves at once.
		if (p_nAdd < 0) return;
		if ((int)(eAchivement.Dummy) == (int)(p_Achieve)) return;
		if (p_Achieve == eAchivement.Max) return;
		if (AchieveCounter == null)
		{ AchieveCounter_Init(); }
		AchieveCounter[(int)p_Achieve] += p_nAdd;
		//セーブ
        GameInfo.Save(false);
	}
	/// <summary>
	/// Requires the counter array to exist, from AchieveCounter_Init or an earlier Add, because Get
	/// does not allocate it.
	/// </summary>
	public int AchieveCounter_Get(eAchivement p_Achieve)//カウント数の増減　プラスでも受ける
	{
		if ((int)(eAchivement.Dummy) == (int)(p_Achieve)) return 0;
		if (p_Achieve == eAchivement.Max) return 0;
		return AchieveCounter[(int)p_Achieve];
	}
	//

	private static string eTAG = "NMyInfo";
    // 最大HP.
    public int hpMax 
    {
        // Effective maximum HP is the base value plus the adjustment; Init sets both to 0.
        get { return (hpMaxReal + hpMaxRev); }
    }

    // コスト値 最大値.
    public int cost
    {
        // Effective cost limit is costReal from the growth table plus costRev, which COSTRev_Add
        // keeps between 0 and c_CostRevMax.
        get { return (costReal + costRev); }
    }
    
    // パレス設置数.
    public int palaceNum
    {
        get
        {
            // Counts slots that hold a cat and have a grade above 0; slots added at grade 0 by
            // PalaceSlot_Find are not counted even when occupied.
            int rvalue = 0;

            foreach (stPalace p in palace)
            {
                long cat_uid = p.catUid;
                if (cat_uid != 0 && p.grade > 0)
                {
                    rvalue++;
                }
            }

            return rvalue;
        }
    }

    // 気になるメンバー登録数
    public int partyNum
    {
        get 
        {
            // party keeps a fixed length with 0 marking an empty slot, so this counts the filled
            // slots.
            int rvalue = 0;
            foreach (long p in party)
            {
                if (p != 0) rvalue++;
            }
            return rvalue; 
        }
    }
    // 現在のパーティ空き数
	public int partyRemainNum
	{
		get
		{
			// Starts from the slot count and subtracts each filled slot, so partyNum plus
			// partyRemainNum always equals partyMaxNum.
			int rvalue = party.Count;
			foreach (long p in party)
			{
				if (p != 0) rvalue--;
			}
			return rvalue; 
		}
	}
    // パーティ最大数
    public int partyMaxNum
    {
		get
		{
			return (party.Count);
		}
    }
	//　機能解禁
	public void Feauture_Init()
	{
		// Feature setup is simply a full reset, which also saves.
		Feauture_ResetAll();
	}
	public bool Feauture_isEnable(eFeauture p_Feauture)
	{
		// Example: with feauture 34 (Present 2 plus Gacha 32), Gacha tests 34 & 32 and is enabled,
		// while Shop tests 34 & 64 and is not.
		bool bRet = ((feauture & (ulong)p_Feauture) != 0);
		return bRet;
	}
	public void Feauture_Enable(eFeauture p_Feauture)
	{
		feauture |= ((ulong)p_Feauture);
		// Enabling Palace stamps the current Unix time as the SP reduce time, so the next
		// SP_UpdateEveryDay measures elapsed time from this moment.
		switch(p_Feauture)
		{
		case eFeauture.Palace:
			//エリアで罠に引っかかると自部屋ペナルティがあるので、一応足しておく

			GameInfo.instance.SPReduce_LastTimeSet(GameUtils.UnixTime());
			break;
		}

		GameInfo.Save(false);
	}
	public void Feauture_EnableAll()
	{
		// Enum.GetValues includes Dummy, which adds no bit; every Feauture_Enable call saves, so
		// this saves once per value and once more at the end.
		foreach (eFeauture t in Enum.GetValues(typeof(eFeauture)))
		{
			Feauture_Enable(t);
		}
		GameInfo.Save(false);
	}
	public void Feauture_Disable(eFeauture p_Feauture)
	{
		// Clears only the given bit and keeps all others.
		feauture &= ~(ulong)p_Feauture;
		GameInfo.Save(false);
	}
	public void Feauture_ResetAll()
	{
		feauture = 0;
		GameInfo.Save(false);
	}
	//　バッジ受け取り
	public bool Badge_isAccepted(int p_nBadgeNo)
	{
		// Badge numbers are masked with & 63, so badge 65 shares the bit of badge 1; none of the
		// badge methods save.
		bool bRet = ((badgeAccepted & ((long)1 << (p_nBadgeNo & 63))) != 0);
		return bRet;
	}
	public void Badge_Accept(int p_nBadgeNo)
	{
		badgeAccepted |= ((long)1 << (p_nBadgeNo & 63));
	}
	public void Badge_DeAccept(int p_nBadgeNo)
	{
		badgeAccepted &= ~((long)1 << (p_nBadgeNo & 63));
	}
	public void Badge_ResetAll()
	{
		badgeAccepted = 0;
	}
	//　実績解禁
	public void Achievement_Init()
	{
		// Sixteen 64-bit words hold achievement numbers 0 to 1023; replacing the array clears
		// every bit.
		achievement = new ulong[16];
	}
	public void Achievement_Set(int p_nAchieveNo)
	{
		// Example: achievement 130 is word 130 / 64 = 2, bit 130 % 64 = 2.
		int nIndex = p_nAchieveNo / 64;
		int nBit = p_nAchieveNo % 64;
		achievement[nIndex] |= ((ulong)1 << (nBit & 63));
		//
		GameInfo.Save(false);
	}
	public void Achievement_Clear(int p_nAchieveNo)
	{
		int nIndex = p_nAchieveNo / 64;
		int nBit = p_nAchieveNo % 64;
		achievement[nIndex] &= ~((ulong)1 << (nBit & 63));
		//
		GameInfo.Save(false);
	}
	public bool Achievement_Check(int p_nAchieveNo)
	{
		// Numbers must lie in 0 to 1023, since word 16 and beyond are outside the array.
		int nIndex = p_nAchieveNo / 64;
		int nBit = p_nAchieveNo % 64;
		bool bRet = ((achievement[nIndex] & ((ulong)1 << nBit)) != 0);
		return bRet;
	}
	//
// ------------------------------------------- //
// Temporary Data.
// ------------------------------------------- //
    //! サーバと同期を取っていない生成したデータ.

    //! 猫.
    private void TemporaryCat_Add(NCat p_NCat)
    {
        // Creates the queue on first use so adding works even when the list is null.
        if (m_TemporaryCats == null) m_TemporaryCats = new List<NCat>();
        m_TemporaryCats.Add( p_NCat );
    }

//	!アイテム
	private void TemporaryItem_Add(NItem p_NItem)
	{
		if (m_TemporaryItems == null) m_TemporaryItems = new List<NItem>();
		m_TemporaryItems.Add( p_NItem );
	}

    /// <summary>
    /// Builds one request holding an add command for each queued cat and then each queued item, and
    /// sends it in a single call; both queues must be non-null for the loops.
    /// </summary>
    public void Temporary_Send(Action<bool> p_Callback)
    {
        List<JSONObject> jArray = new List<JSONObject>();
        foreach (NCat p in m_TemporaryCats)
        {
            jArray.Add(TANetworkManager.instance.mycat_add(p));
        }
		foreach (NItem p in m_TemporaryItems)
		{
			jArray.Add(TANetworkManager.instance.myitem_add(p));
		}

        JSONObject jParam = TANetworkManager.instance.Make_RequestParams( false, jArray.ToArray() );
        TANetworkManager.instance.GetWithMakeRequestParam(jParam, (Results results) => {

            bool bResult = false;
            // Only a 200 result clears the queues and forces a real-time save; on any other code
            // both queues stay, so a later call sends the same entries again, and the callback
            // gets false.
            if (results.resCode == 200)
            {
                m_TemporaryCats.Clear();//一時リストクリア。
				m_TemporaryItems.Clear();
                GameInfo.Save( true );//プレイヤーセーブリアルタイム
                bResult = true;
            }

            p_Callback(bResult);
        });
    }
    
// ------------------------------------------- //
// Exp.
// ------------------------------------------- //
    //! 経験値加算.
    public void Exp_Add(int p_nAddExp)
    {
        GrowData.Data growData = def.instance.growDataManager.Get(GrowDataManager.eType.Player, 0);
        // Example: with exp 90 and needExp 100, adding 250 gives 340; the loop then levels up to
        // exp 240 and repeats while exp still reaches the next level's requirement.
        exp += p_nAddExp;
        // Carries extra exp across several levels in one call. At the level cap exp is pinned to
        // needExp and the loop ends.
        while (exp >= needExp)
        {
            if (level < def.c_PlayerLevelCap)
            {
                level++;
                exp -= needExp;
                // needExp for the new level comes from the player growth curve, so each pass
                // compares against that level's own requirement.
                needExp = growData.ExpGet(level, 0);
            }
            else
            {
                exp = needExp;
                break;
            }
        }
    }

// ------------------------------------------- //
// Dia.
// ------------------------------------------- //
    //! ダイヤ合計を取得.
    public int Dia_Get()
    {
        // Item_canAdd compares this sum, not the separate parts, against c_DiaMax.
        return nDiaFree + nDiaPayed;
    }

    // ダイヤの設定.
    public void Dia_Set(int p_nFree, int p_nPayed)
    {
        // Overwrites both balances without the cap check or the lifetime totals that Dia_Add
        // applies.
        nDiaFree = p_nFree;
        nDiaPayed = p_nPayed;

        //セーブ
        GameInfo.Save(false);
    }
    
    // ダイヤの加減算
    public void Dia_Add(int p_nFree, int p_nPayed)
    {
        nDiaFree += p_nFree;
        nDiaPayed += p_nPayed;

        // Excess over c_DiaMax comes off free diamonds first and only then off paid ones. With a
        // cap of 100: free 30 and paid 80 (sum 110) become free 20 and paid 80; free 5 and paid
        // 120 (sum 125) drive free to -20, so paid absorbs it down to 100 and free becomes 0.
        int sum = nDiaPayed + nDiaFree;
        if ( sum > def.c_DiaMax )
        {
            nDiaFree -= (sum - def.c_DiaMax);
            if (nDiaFree < 0)//フリーダイヤがマイナスになるということは, それでもオーバーしているということ
            {
                nDiaPayed += nDiaFree;
                nDiaFree = 0;

                if (nDiaPayed > def.c_DiaMax)
                { nDiaPayed = def.c_DiaMax; }
                else
                if (nDiaPayed < 0)
                { nDiaPayed = 0; }
            }
        }
        else
        if ( sum < 0 )
        {
            // Only a negative sum reaches here; a sum from 0 up to the cap leaves both balances as
            // computed, even if one part is negative.
            nDiaFree = 0;
            nDiaPayed = 0;
        }

        //合計加算
        Dia_TotalAdd(p_nFree, p_nPayed);

        //セーブ
        GameInfo.Save(false);
    }

    // ダイヤの合計値加算 クライアントのサーバ送信用値
    public void Dia_TotalAdd(int p_nFree, int p_nPayed)
    {
        // Positive amounts raise the lifetime totals, while negative amounts go, as positive
        // values, into the ForServer counters, so earning and spending are counted apart.
        if (p_nFree > 0)
        {
            int before = nTotalDiaFree;
            // If the old total was above 1073741823 and the addition wrapped negative, the total
            // is pinned at int.MaxValue.
            nTotalDiaFree += p_nFree;
			//オーバーフローは無視
			if ((before > 1073741823) && (nTotalDiaFree < 0)) { nTotalDiaFree = int.MaxValue; }

        }
        else
		if (p_nFree < 0)
		{
			// p_nFree is negative in this branch, so subtracting it adds the spent amount.
			nTotalDiaFreeForServer -= p_nFree;
		}
        if (p_nPayed > 0)
        {
            int before = nTotalDiaPayed;

            // Only paid diamonds move the pay rank, which is recomputed after each positive paid
            // addition.
            nTotalDiaPayed += p_nPayed;
			//オーバーフローは無視
			if ((before > 1073741823) && (nTotalDiaPayed < 0)) { nTotalDiaPayed = int.MaxValue; }

            //支払いランク更新
            PayRank_Update();
        }
        else
        if (p_nPayed < 0)
        {
            // Same as the free counter: a negative paid amount is stored here as a positive spend.
            nTotalDiaPayedForServer  -= p_nPayed;
        }

        //セーブ
        GameInfo.Save(false);
    }
	/// <summary>
	/// Zeroes only the two spend counters; the lifetime totals stay, and nothing is saved.
	/// </summary>
	public void Dia_TotalClearForServer()
	{
		nTotalDiaFreeForServer = 0;
		nTotalDiaPayedForServer = 0;
	}
    //支払ランク更新
    public void PayRank_Update()
    {
        // Scans the thresholds from highest to lowest and takes the first index the paid total
        // reaches; with no match the rank stays 1. Example: thresholds {0, 100, 1000} give rank 1
        // for a total of 500 and rank 2 for 1000.
        payRank = 1;
        for (int n = def.c_PayRankDiaNum.Length - 1; n >= 0; n--)//降順にする
        {
            if (nTotalDiaPayed >= def.c_PayRankDiaNum[n])
            {
                payRank = n;
                break;
            }
        }
    }
    
// ------------------------------------------- //
// Coin.
// ------------------------------------------- //
    //! コイン合計を取得.
    public int Coin_Get()
    {
        // Item_canAdd compares this sum against c_CoinMax.
        return nCoinFree + nCoinPayed;
    }
    
    // コインの設定.
    public void Coin_Set(int p_nFree, int p_nPayed)
    {
        // Like Dia_Set, replaces both balances with no cap and no lifetime totals.
        nCoinFree = p_nFree;
        nCoinPayed = p_nPayed;
        //セーブ
        GameInfo.Save(false);
    }

    // コインの加減算
    public void Coin_Add(int p_nFree, int p_nPayed)
    {
        nCoinFree += p_nFree;
        nCoinPayed += p_nPayed;
        int sum = nCoinPayed + nCoinFree;
        // Same cap rule as Dia_Add: the excess comes off free coins first and then off paid coins.
        if (sum > def.c_CoinMax)
        {
            nCoinFree -= (sum - def.c_CoinMax);
            if (nCoinFree < 0)//フリーコインがマイナスになるということは, それでもオーバーしているということ
            {
                nCoinPayed += nCoinFree;
                nCoinFree = 0;

                if (nCoinPayed > def.c_CoinMax)
                { nCoinPayed = def.c_CoinMax; }
                else
                if (nCoinPayed < 0)
                { nCoinPayed = 0; }
            }
        }
        else
        if ( sum < 0 )
        {
            nCoinFree = 0;
            nCoinPayed = 0;
        }

        //合計加算
        Coin_TotalAdd(p_nFree, p_nPayed);

        //セーブ
        GameInfo.Save(false);
    }

    // コインの合計値加算
    public void Coin_TotalAdd(int p_nFree, int p_nPayed)
    {
        // Unlike Dia_TotalAdd, negative amounts are ignored here and there is no spend counter; a
        // wrapped sum is pinned at int.MaxValue.
        if (p_nFree > 0)
        {
            nTotalCoinFree += p_nFree;
			//オーバーフローは無視
			if (nTotalCoinFree < 0) { nTotalCoinFree = int.MaxValue; }
        }
        if (p_nPayed > 0)
        {
            nTotalCoinPayed += p_nPayed;
			//オーバーフローは無視
			if (nTotalCoinPayed < 0) { nTotalCoinPayed = int.MaxValue; }
        }

        //セーブ
        GameInfo.Save(false);
    }

// ------------------------------------------- //
// Cost.
// ------------------------------------------- //
    //! COST増加上限値取得.
    public bool COSTRev_isMax()
    {
        return costRev >= def.c_CostRevMax;
    }

    //! COST加算.
    public int COSTRev_Add(int p_nCostAdd)
    {
        int before = costRev;
        costRev += p_nCostAdd;

        if (costRev > def.c_CostRevMax)
        {
            costRev = def.c_CostRevMax;
        }
        else
        if (costRev < 0)
        {
            costRev = 0;
        }

        // Returns the change actually kept after clamping to 0..c_CostRevMax; with a cap of 50 and
        // costRev 45, adding 10 stores 50 and returns 5. Nothing is saved.
        int real_value = costRev - before;

        return real_value;
    }

// ------------------------------------------- //
// Cat.
// ------------------------------------------- //
    //! 猫追加.
    public NCat Cat_Add(NCat p_NCat)
    {
        // Three outcomes: a uid already present is only logged; a cat whose charID is already
        // owned is merged into the owned cat by Cat_Mix and that cat is returned; otherwise the
        // cat is stored and moved into the first free palace slot, which is created if none is
        // free.
        if (cats.ContainsKey(p_NCat.uid))
        {
            TADebug.LogWarning(eTAG, "Cat_Add Error. Already added " + p_NCat.uid);
        }
        else
        {
            NCat exist_cat;
            if ((exist_cat = Cat_Find(p_NCat.charID)) != null)
            {
                Cat_Mix(new List<NCat>() { exist_cat, p_NCat });
                p_NCat = exist_cat;
            }
            else
            {
                // Palace SP is brought up to date before the new cat takes a slot, so the time
                // already elapsed is credited only to cats placed before it.
                SP_UpdateEveryDay();//パレス配置時にSP増加する

                cats.Add(p_NCat.uid, p_NCat);
                int nPalaceIndex = PalaceSlot_Find(true);
                if (nPalaceIndex != -1)
                {
                    //配置場所がなくてもインデックスを得られる　=　配置場所の新規作成
                    Cat_Move(p_NCat, (int)nPalaceIndex);
                }
                else
                {
                    TADebug.LogError(eTAG, "Cat_Add Error. Can't find empty slot");
                }
            }
        }

        //サーバと同期が取れていない一時データを登録
        TemporaryCat_Add( p_NCat );

        // The returned cat has been queued for the next Temporary_Send; the queue entry is added
        // in all three outcomes.
        return p_NCat;
    }

    //! 猫とかけら（条件指定）
    public List<NCat> Cat_GetFiltered(bool p_bOnkyKakera, bool p_bCanLevelUp)
    {
        // Both filters must pass; with both flags false every cat and fragment is returned.
        List<NCat> rvalue = new List<NCat>();
        foreach (NCat p in cats.Values)
        {
            bool add_cat = true;
            if (p_bOnkyKakera && (!p.isKakera)) add_cat = false;
            if (p_bCanLevelUp && (!p.canLevelUp)) add_cat = false;

            if (add_cat) rvalue.Add(p);
        }

        return rvalue;
    }
    // レベルアップ可能な猫枠が存在するか.
    public bool Cat_canLevelUp()
    {
        // Stops at the first cat found that can level up.
        foreach (long p_uid in cats.Keys)
        {
            NCat cat = cats[p_uid];
            if (cat.canLevelUp)
            {
                return true;
            }
        }
        return false;
    }

// パレス機能
// -----------------------------------------------------------------------
//! パレススロット.

// ------------------------------------------- //
    //! 空いているスロットのインデックスを取得.
    public int PalaceSlot_Find(bool p_bAutoExtend)
    {
        // Returns the lowest index whose catUid is 0; when none is free and p_bAutoExtend is set
        // it appends a grade-0 slot and returns its index, otherwise -1.
        int rvalue = -1;

        for (int i = 0; i < palace.Count; i++)
        {
            stPalace p = palace[i];
            if (p.catUid == 0)
            {
                rvalue = i;
                break;
            }
        }

        if (rvalue == -1 && p_bAutoExtend == true)
        {
            stPalace ps = PalaceSlot_Add(0);
            rvalue = palace.Count - 1;
        }

        return rvalue;
    }

    //! 追加.
    public stPalace PalaceSlot_Add(int p_nGrade)
    {
        stPalace ps = new stPalace(p_nGrade);
        palace.Add(ps);
        return ps;
    }

    //! 指定スロットの所持者を外す.
    public void PalaceSlot_Clear(int p_nPalaceIndex)
    {
        // Out-of-range indexes, including -1 for an unplaced cat, are ignored silently.
        if (p_nPalaceIndex < 0 || p_nPalaceIndex >= palace.Count)
        {
            return;
        }

        palace[p_nPalaceIndex].CatClear();
    }

    //! 指定スロットの所持者を外す.
    public void PalaceSlot_Clear(NCat p_NCat)
    {
        // Clears both sides of the link, the slot's cat and the cat's palaceIndex; a cat that is
        // not placed is left as it is.
        int palace_index = p_NCat.palaceIndex;
        if (palace_index != -1)
        {
            PalaceSlot_Clear(palace_index);
            p_NCat.palaceIndex = -1;
        }
    }

    //! 指定スロットに指定の猫をセット
    public void PalaceSlot_Set(NCat p_NCat, int p_nPalaceIndex)
    {
        // Out-of-range or occupied slots are logged and left unchanged; on success only the new
        // link is written, so a cat's old slot has to be cleared before this call.
        if (p_nPalaceIndex < 0 || p_nPalaceIndex >= palace.Count)
        {
            TADebug.LogError(eTAG, "PlaceSlot_Set Error. Out of range " + p_nPalaceIndex);
            return;
        }
        if (palace[p_nPalaceIndex].isEmpty == false)
        {
            TADebug.LogError(eTAG, "PlaceSlot_Set Error. Already set " + p_nPalaceIndex);
            return;
        }
        palace[p_nPalaceIndex].CatSet(p_NCat);
        p_NCat.palaceIndex = p_nPalaceIndex;
    }

    //! 指定スロットの猫を交換.
    public void PalaceSlot_Exchange(NCat p_NCat0, NCat p_NCat1)
    {
        // Both slots are cleared before either is set because PalaceSlot_Set refuses occupied
        // slots; the captured indexes are then crossed over between the two cats.
        int palace_index0 = p_NCat0.palaceIndex;
        int palace_index1 = p_NCat1.palaceIndex;
        PalaceSlot_Clear(palace_index0);
        PalaceSlot_Clear(palace_index1);
        PalaceSlot_Set(p_NCat0, palace_index1);
        PalaceSlot_Set(p_NCat1, palace_index0);
    }

    //! パレススロットを取得.
    public stPalace PalaceSlot_Get(int p_nPalaceIndex)
    {
        // Unlike Palace_Get, an invalid index returns null without logging.
        if (p_nPalaceIndex < 0 || p_nPalaceIndex >= palace.Count)
        {
            return null;
        }
        return palace[p_nPalaceIndex];
    }
    // 指定スロットに指定の猫を移動 or 交換
    public eExchangeResult Cat_Move(NCat p_NCat, int p_nPalaceIndex)
    {
        // Checks run in order: null cat, index range, ownership, same slot; moving to the slot the
        // cat already holds succeeds with no change, and an occupied target returns AlreadySet
        // with nothing moved.
        eExchangeResult rvalue = eExchangeResult.OK;
        if (p_NCat == null)
        {
            return eExchangeResult.NoMember;
        }
        if (p_nPalaceIndex >= palace.Count || p_nPalaceIndex < 0)
        {
            TADebug.LogError(eTAG, "Cat_Move Error. Index out of range. " + p_nPalaceIndex);
            return eExchangeResult.IndexOutOfRange;
        }
        if (cats.ContainsKey(p_NCat.uid) == false)
        {
            TADebug.LogError(eTAG, "Cat_Move Error. Not in cats");
            return eExchangeResult.NoMember;
        }
        if (p_NCat.palaceIndex == p_nPalaceIndex)
        {
            return eExchangeResult.OK;
        }
        if (palace[p_nPalaceIndex].catUid != 0)
        {
            //空いてない
            return eExchangeResult.AlreadySet;
        }
        else 
        {
            if (p_NCat.palaceIndex != -1)
            {
                //配置場所を消去
                PalaceSlot_Clear(p_NCat.palaceIndex);
            }
            PalaceSlot_Set(p_NCat, p_nPalaceIndex);
        }
        return rvalue;
    }

    // 指定の猫が売れるかどうか.
    public eExchangeResult Cat_canSell(NCat p_NCat)
    {
        // A uid of 0 marks an empty placeholder, not a cat; the last remaining party member cannot
        // be sold, so the party cannot be emptied this way.
        eExchangeResult rvalue = eExchangeResult.OK;
        if (p_NCat.uid == 0)
        {
            rvalue = eExchangeResult.NotCat;
        }
        else
        if (isParty(p_NCat) && partyNum == 1)
        {
            rvalue = eExchangeResult.NoMember;
        }
        return rvalue;
    }


    // 交換結果のメッセージ
    public static string ExchangeResult_Message(eExchangeResult a_Result)
    {
        // Each failure value maps to one localization key, and the shown text comes from
        // Localization.Get.
        string strErrTag = null;
        if (a_Result == eExchangeResult.NoCost)
        {
            strErrTag = "dialog_battle_setting_cost_over";
        }
        else
        if (a_Result == eExchangeResult.NoMember)
        {
            strErrTag = "dialog_battle_setting_no_member";
        }
        else
        if (a_Result == eExchangeResult.NoSp)
        {
            strErrTag = "dialog_battle_setting_no_sp";
        }
        else
        if (a_Result == eExchangeResult.CantPartyKakera)
        {
            strErrTag = "dialog_battle_setting_cant_party_kakera";
        }
        else
        if (a_Result == eExchangeResult.CantPalaceKakera)
        {
            strErrTag = "dialog_battle_setting_cant_palace_kakera";
        }
        else
        if (a_Result == eExchangeResult.NotCat)
        {
            strErrTag = "dialog_battle_setting_not_cat";
        }
        else
        if (a_Result == eExchangeResult.IndexOutOfRange)
        {
            strErrTag = "dialog_battle_setting_indexoutofrange";
        }
        else
        if (a_Result == eExchangeResult.AlreadySet)
        {
            strErrTag = "dialog_battle_setting_not_alreadyset";
        }
        string rvalue = Localization.Get(strErrTag);
        return rvalue;
    }

// ------------------------------------------- //
// Cat.
// ------------------------------------------- //
    //! 猫検索.
    public NCat Cat_Find( int p_nCatID )
    {
        // Linear search over all owned cats and fragments, returning the first with the given
        // charID in dictionary order, or null.
        foreach ( NCat cat in cats.Values )
        {
            if ( cat.charID == p_nCatID )
            {
                return cat;
            }
        }
        return null;
    }
    //! 猫検索.
    public NCat Cat_Find(string p_CatName)
    {
        // An unknown name becomes ID 0, and the search then looks for a cat whose charID is 0.
        int p_nCatId = CatNameToID(p_CatName);
        return Cat_Find(p_nCatId);
    }
    
	//猫名→ID
	public int CatNameToID(string p_CatName)
	{
	    // Returns 0 for a name the cat table does not know.
	    if (def.instance.catTable.tableByName.ContainsKey((string)p_CatName))
	    {
	        CharTable.Data cat = def.instance.catTable.tableByName[(string)p_CatName];
	        return (cat.ID);
	    }
		return (0);
	}
    //! 猫削除.
    public void Cat_Delete(NCat p_NCat)
    {
        // A cat with uid 0 cannot be removed by uid, so the dictionary is searched by reference;
        // this path returns before touching the party or palace.
        long uid = p_NCat.uid;
        if (uid == 0)
        {
            //かけらはメニューに代入されないので、種別からアクセスされる
            long key = 0;
            foreach (KeyValuePair<long, NCat> kv in cats)
            {
                if (kv.Value == p_NCat)
                {
                    key = kv.Key;
                    break;
                }
            }
            if (cats.ContainsKey(key))
            {
                cats.Remove(key);
            }
            return;
        }

        // パーティ内にいたらパーティから消す
        int party_index = party.IndexOf(uid);
        // The slot is zeroed in place so the party keeps its fixed length.
        if (party_index != -1)
        {
            party[party_index] = 0;
        }
        
        // パレスから除外
        PalaceSlot_Clear( p_NCat );

        if (cats.ContainsKey(uid))
        {
            cats.Remove(uid);
        }
    }
    
    //! 猫をランクアップ.
    public bool Cat_RankUpdate( NCat p_NCat, int p_nNextRank )
    {
        // Valid ranks run from 0 to ReelSetNum_Get() - 1; with 4 reel sets, rank 4 is refused and
        // false is returned.
        CharTable.Data charData = def.instance.catTable.tableList[p_NCat.charID];
        if ( p_nNextRank >= charData.ReelSetNum_Get() )
        {
            // ランクを超えようとしている.
            TADebug.LogError(eTAG, "Cat_RankUpdate Error (over) CatID=" + p_NCat.charID + ", uid=" + p_NCat.uid);
            return false;
        }

        // A rank at or below the current one is logged but still written and reported as success,
        // so this can also lower a rank.
        if ( p_NCat.charRank >= p_nNextRank )
        {
            TADebug.LogError(eTAG, "Cat_RankUpdate Error (already) CatID=" + p_NCat.charID + ", uid=" + p_NCat.uid);
            p_NCat.charRank = p_nNextRank;
            return true;
        }
        
        p_NCat.charRank = p_nNextRank;

        return true;
    }

    //! 猫に推しんぼを追加.
    public bool Cat_OshimenAdd( NCat p_NCat )
    {
        // Returns true once the count reaches c_OshimenLevelUpTimes; the count is not reset here
        // but reduced by Cat_LevelUpByOshimenTimes.
        p_NCat.oshimenTimes++;
        return ( p_NCat.oshimenTimes >= def.c_OshimenLevelUpTimes );
    }
    
    //! 猫をレベルアップ.
    // 
    public int Cat_LevelUp( NCat p_NCat )
    {
        // Each pass subtracts one level's expMax, adds a level and refills SP; a fragment stops
        // after one pass. Example: if canLevelUp holds for two passes with expMax 100, exp 250
        // ends at 50 and the method returns 2.
        bool bIsKakera = p_NCat.isKakera;

        int nLevelUpNum = 0;
        while (p_NCat.canLevelUp)
        {
            p_NCat.exp -= p_NCat.expMax;
            p_NCat.level++;
            nLevelUpNum++;
            p_NCat.sp = p_NCat.spMax;
            if (bIsKakera) break;//かけらの場合は, 正しいレベルを知る必要がある
        }
        return nLevelUpNum;
    }

	 public bool Cat_LevelUpByOshimenTimes( NCat p_NCat )
    {
        // Adds the bonus soul exp and removes one threshold's worth of counts, keeping any
        // surplus; it does not level the cat itself and always returns true.
        p_NCat.exp += def.c_SoulBonusAtOshimenLevelUp;
        p_NCat.oshimenTimes -= def.c_OshimenLevelUpTimes;
        return ( true );
    }

    public NCat Cat_Mix( List<NCat> p_NCatList )
    {
        // The first list element is the base and is kept; each later element adds its own exp if
        // it is a fragment, or c_NeedSoulNumForCat if it is a full cat, and is then deleted.
        NCat rvalue = p_NCatList[0];

        bool baseISKaKera = rvalue.isKakera;

        bool hasUsedCat = false;

        for( int n = 1; n< p_NCatList.Count; n ++ )
        {
			if (p_NCatList[n].isKakera)
			{
				rvalue.exp += p_NCatList[n].exp;//,猫のかけら ⇒ 経験値で
			}
			else
			{
				rvalue.exp += def.c_NeedSoulNumForCat;//, 猫の消失
				hasUsedCat = true;
			}
            Cat_Delete(p_NCatList[n]);
        }

        // When a fragment base absorbs a full cat it is levelled through Cat_LevelUp, which stops
        // after one level for fragments; that call goes through the myInfo held by
        // GameInfo.instance.
        if(baseISKaKera && hasUsedCat)
        {
            GameInfo.instance.myInfo.Cat_LevelUp(rvalue);//executeされはするが, syncすれば落ちてくる...はず...
        }

        //セーブ
        GameInfo.Save(false);

        return rvalue;
    }


// ------------------------------------------- //
// Party.
// ------------------------------------------- //
    //! 猫交換.
    public eExchangeResult Cat_Exchange(NCat p_NCat0, NCat p_NCat1, bool p_bExchangePartyToParty, int p_nCurrentCost, int p_nMaxCost)
    {
        // Swaps two cats between party slots, between a party slot and the palace, or between
        // palace slots, then swaps their temporary draw index and grade. In the mixed case the
        // cost is checked first: with a current cost of 40 and a maximum of 50, swapping out a
        // cost-10 party cat for a cost-25 cat gives 55 and returns NoCost with nothing changed.
        eExchangeResult rvalue = eExchangeResult.OK;

        //変更する項目.
        int palace_index0 = p_NCat0.palaceIndex;
        int palace_index1 = p_NCat1.palaceIndex;
        int party_index0 = p_NCat0.partyIndex;
        int party_index1 = p_NCat1.partyIndex;
        int grade0 = p_NCat0.tmpGrade;
        int grade1 = p_NCat1.tmpGrade;
        int draw_index0 = p_NCat0.tmpDrawIndex;
        int draw_index1 = p_NCat1.tmpDrawIndex;

        int before_cost = p_nCurrentCost;

        if (p_bExchangePartyToParty)
        {
            // Both are removed before either is set, so Party_Set never finds its target slot
            // still held by the other cat.
            Party_Remove(p_NCat0);
            Party_Remove(p_NCat1);
            Party_Set(party_index1, p_NCat0);
            Party_Set(party_index0, p_NCat1);
        }
        else
        if (p_NCat0.isParty || p_NCat1.isParty)
        {
            //どちらかがパーティにいる
            if (p_NCat0.isParty)
            {
                p_nCurrentCost -= p_NCat0.tmpCost;
                p_nCurrentCost += p_NCat1.tmpCost;
                if (p_nCurrentCost > p_nMaxCost)
                {
                    rvalue = eExchangeResult.NoCost;
                }
                else
                {
                    Party_Remove(p_NCat0);
                    Party_Set(party_index0, p_NCat1);
                }
            }
            else
            {
                p_nCurrentCost -= p_NCat1.tmpCost;
                p_nCurrentCost += p_NCat0.tmpCost;
                if (p_nCurrentCost > p_nMaxCost)
                {
                    rvalue = eExchangeResult.NoCost;
                }
                else
                {
                    Party_Remove(p_NCat1);
                    Party_Set(party_index1, p_NCat0);
                }
            }
        }
        else
        {
            //両方パレス
            PalaceSlot_Clear(palace_index0);
            PalaceSlot_Clear(palace_index1);
            PalaceSlot_Set(p_NCat0, palace_index1);
            PalaceSlot_Set(p_NCat1, palace_index0);
        }

        if (rvalue == eExchangeResult.OK)
        {
            // Draw index and grade belong to the slot, not the cat, so they are crossed over only
            // on success and then saved.
            p_NCat0.tmpDrawIndex = draw_index1;
            p_NCat0.tmpGrade = grade1;
            p_NCat1.tmpDrawIndex = draw_index0;
            p_NCat1.tmpGrade = grade0;

            GameInfo.Save(false);
        }

        return rvalue;
    }
    //選挙ボーナス投票

	//選挙の設定にかける　とりあえず暫定でロジックだけ
	public void Election_CatBonusVoteSet(long p_ElectionUID)
	{
		// Stores each cat's palace bonus in tmpBonusVote for the given election; BonusVote_Get
		// indexes palace by the cat's palaceIndex, so every cat here needs a valid palace slot.
		foreach (NCat c in cats.Values)
		{
			int nBonusVote = BonusVote_Get(c.palaceIndex, p_ElectionUID);
			c.tmpBonusVote = nBonusVote;
		}
	}

	private int BonusVote_Get(int p_nPalaceIndex, long p_nElectionUID)
	{
		stPalace palace = this.palace[p_nPalaceIndex];
		Palace_Get( p_nPalaceIndex );

		// A slot that already voted in this election gives no bonus; otherwise the bonus is the
		// PALACE_UPGRADE_VOTE value for the slot's grade.
		if (palace.lastElectionUID == p_nElectionUID) { return 0; }//もう選挙時間中に投票済み

		//
		int nGrade = palace.grade;
		int nVoteBonusPerGrade = def.instance.etcTable.table["PALACE_UPGRADE_VOTE"].Int(nGrade);

		return nVoteBonusPerGrade;

	}
// ------------------------------------------- //
// Item.
// ------------------------------------------- //
    // アイテムをの正規化.
    public void Item_Normalize()
    {
        // Non-stackable items, which are cat equipment, are cut to one per entry; then item box
        // slots pointing at uids missing from items are emptied.
        foreach (NItem p in items.Values)
        {
            ItemTable.Data itemData = def.instance.itemTable.table[p.itemID];

			if (!itemData.isStackable && p.num > 1)
			{
				p.num = 1;
			}
        }

        for (int i = 0; i < (int)itemBox.Count; i++)
        {
            long uid = itemBox[i];
            if (!items.ContainsKey(uid))
            {
                itemBox[i] = 0;
            }
        }

        //セーブ
        GameInfo.Save(false);
    }

    //! 猫の正規化.
    public void Cat_Normalize()
    {
        // パーティに不正がないかチェック
        List<long> checkUid = new List<long>();

        // Pass one keeps the first occurrence of each cat uid in the party, zeroes repeats and
        // uids missing from cats, and writes partyIndex for the cats that stay.
        for (int partyIndex = 0; partyIndex < party.Count; partyIndex++)
        {
            long catUid = party[partyIndex];
            if (catUid != 0)
            {
                // パーティに 同じ猫が入っていたら 後述の手順でエラー付与
                if (checkUid.Contains(catUid))
                {
                    party[partyIndex] = 0;
                    TADebug.LogError(eTAG, "party cat multi registered. uid=" + catUid);
                }
                // パーティに不正な値が入っていたら消す
                else
                if (cats.ContainsKey(catUid) == false)
                {
                    party[partyIndex] = 0;
                    TADebug.LogError(eTAG, "party cat no registered. uid=" + catUid);
                }
                else
                {
                    checkUid.Add(catUid);
                    cats[catUid].partyIndex = partyIndex;
                }
            }
        }
            
        // パレスに不正がないかチェック
        // 不正なパレスを消去する
        List<stPalace> removePalace = new List<stPalace>();
        checkUid = new List<long>();
        // Pass two collects palace slots that are empty, repeated, unknown, or hold a cat with
        // charID 0, and removes them, so later slots shift down and every remaining slot holds a
        // distinct known cat.
        for (int palaceIndex = 0; palaceIndex < palace.Count; palaceIndex++)
        {
            stPalace p = palace[palaceIndex];
            long catUid = p.catUid;
                
            if (catUid != 0)
            {
                // 複数の猫が同じパレスを使っていたら 後述の手順でエラー付与
                if (checkUid.Contains(catUid))
                {
                    removePalace.Add(p);
                    TADebug.LogError(eTAG, "palace cat multi registered. uid=" + catUid);
                }
                else if ( cats.ContainsKey( catUid ) == false )
                {
                    removePalace.Add(p);
                    TADebug.LogError(eTAG, "palace cat no registered. uid=" + catUid);
                }
                else if ( cats[catUid].charID == 0 )
                {
                    removePalace.Add(p);
                    TADebug.LogError(eTAG, "palace cat charID is zero. uid=" + catUid);
                }
            }
            else
            {
                removePalace.Add(p);
            }
        }
        for (int removeIndex = 0; removeIndex < removePalace.Count; removeIndex++)
        {
            palace.Remove(removePalace[removeIndex]);
        }


        // 猫を全走査して不正な猫がないかチェック
        List<int> charIDList = new List<int>();
        List<long> removeCat = new List<long>();
        // Pass three marks any later cat whose charID repeats an earlier one for removal, gives
        // every other cat without a slot a new palace slot, clamps rank to the last reel set, and
        // clears equipment uids missing from items.
        foreach (long uid in cats.Keys)
        {
            NCat cat = cats[uid];
            CharTable.Data charData = def.instance.catTable.tableList[cat.charID];
            if (charIDList.Contains(cat.charID))
            {
                removeCat.Add(uid);
                continue;
            }
            else
            {
                charIDList.Add(cat.charID);
            }
            bool hasPalace = false;
            foreach (stPalace p in palace)
            {
                if (p.catUid == uid)
                {
                    hasPalace = true;
                }
            }
            if (hasPalace == false)
            {
                // PalaceSlot_Find(true) always yields a valid index, appending a slot when none is
                // free, so the slot fetched next is never null.
                cat.palaceIndex = PalaceSlot_Find(true);
                stPalace p = PalaceSlot_Get(cat.palaceIndex);
                p.catUid = uid;
            }

            // とりあえずランクオーバーは矯正しとく
            if (cat.charRank >= charData.ReelSetNum_Get())
            {
                TADebug.LogWarning(eTAG, "Cat Rank Over ");
                cat.charRank = charData.ReelSetNum_Get() - 1;
            }

            // 装備にnullか不正値が入っていないか検査 ここで消しておく
            for (int slotIndex = 0; slotIndex < 3; slotIndex++)
            {
                long item_uid = cat.attachItemUid[slotIndex];
                if (item_uid != 0 && !items.ContainsKey(item_uid))
                {
                    cat.attachItemUid[slotIndex] = 0;
                }
            }
        }
        foreach (long remove_uid in removeCat)
        {
            // Removed repeat cats also lose any palace slot they held.
            palace.RemoveAll(ps => ps.catUid == remove_uid);
            cats.Remove(remove_uid);
        }

        // Every remaining slot holds a cat present in cats, so each cat's palaceIndex can be
        // rewritten from its slot position, which the removals above may have shifted.
        for (int i = 0; i < palace.Count; i++)
        {
            stPalace p = palace[i];
            long catUid = p.catUid;
            NCat c = cats[catUid];
            c.palaceIndex = i;
        }

        // セーブ
        GameInfo.Save(false);
    }

    // パーティステータス
    public stPartyStatus PartyStatus_Get(bool p_bWithHelper)
    {
        stPartyStatus rvalue = new stPartyStatus();
        // Totals come from GameInfo's calculators over the current party; the helper flag affects
        // HP, attack and guard but not cost.
        rvalue.hpMax = GameInfo.instance.AllHP_Culc(null, p_bWithHelper);
        rvalue.attack = GameInfo.instance.AllAttack_Culc(null, p_bWithHelper);
        rvalue.guard = GameInfo.instance.AllGuard_Culc(null, p_bWithHelper);
        rvalue.cost = GameInfo.instance.AllCost_Culc(null);//ヘルパーのコストはパーティに入らないゾ

        return rvalue;
    }

    //! アイテムリストを取得.
    public List<NItem> ItemList_Filtered(eITEMTYPE p_FilterType, bool p_bOnlyCanEquipToItemBox, NEvent.eType p_EventType, DialogItemDetail.eButtonType p_ButtonType)
    {
        // A filter type of 0 means no type filter. While GameInfo.savePause is set, hell event
        // equipment and materials are left out; in multi-select mode for material types, hell
        // materials appear only for the hell event and other materials only outside it.
        List<NItem> rvalue = new List<NItem>();
        
        if ( this.items != null )
        {
            if ( this.items.Values != null )
            {
                foreach (NItem item in this.items.Values)
                {
                    ItemTable.Data cData = def.instance.itemTable.table[item.itemID];
                    if ( cData.Type == p_FilterType || (int)p_FilterType == 0 )
                    {
                        //セーブ時の処理.
                        if (GameInfo.savePause == true)
                        {
                            //装備品であれば除外.
                            int index = System.Array.IndexOf(def.c_EventHellEquips, cData.ID);
                            if ( index != -1 ) continue;

                            //地獄素材であれば除外.
                            int index2 = System.Array.IndexOf(def.c_EventHellSozai, cData.ID);
                            if (index2 != -1) continue;
                        }
                        

                        if (p_ButtonType == DialogItemDetail.eButtonType.MULTI_SELECT)
                        {
                            // 地獄はみに属されているかどうか.
                            if (p_FilterType == eITEMTYPE.ATOM_LV || p_FilterType == eITEMTYPE.ATOM_EVO)
                            {

                                int index = System.Array.IndexOf(def.c_EventHellSozai, cData.ID);
                                if (index == -1 && p_EventType == NEvent.eType.hell
                                 || index != -1 && p_EventType != NEvent.eType.hell)
                                {
                                    continue;
                                }
                            }
                        }

                        if ((p_bOnlyCanEquipToItemBox == false) || cData.canEquipToItemBox == true)
                        {
                            rvalue.Add(item);
                        }
                    }
                }
            }
        }

        // 選択している種類により、アイテムを特殊増加
        if ( p_FilterType == eITEMTYPE.MENU_CONSUME )
        {
            // For the consumables view, vote tickets, keys and the two ticket kinds live in
            // counters rather than in items, so NItem views with the counter as num are appended;
            // they are neither added to items nor queued for the server.
            NItem toubcItem = GameInfo.instance.myInfo.CreateNItem(def.instance.itemTable.ItemIDGet("投票券"), GameInfo.instance.myInfo.nVoteN, false);
            rvalue.Add(toubcItem);

            // ダンジョン鍵
            NItem dungeonItem = GameInfo.instance.myInfo.CreateNItem( def.instance.itemTable.ItemIDGet("ドッグアーガのカギ"), GameInfo.instance.myInfo.nDogagaN, false );
            rvalue.Add(dungeonItem);

            NItem maneki = GameInfo.instance.myInfo.CreateNItem(def.instance.itemTable.ItemIDGet("マネキカード"), GameInfo.instance.myInfo.nGachaN, false);
            rvalue.Add(maneki);

            NItem maneki_r = GameInfo.instance.myInfo.CreateNItem(def.instance.itemTable.ItemIDGet("レアマネキカード"), GameInfo.instance.myInfo.nGachaR, false);
            rvalue.Add(maneki_r);
        }

        return rvalue;
    }


	/// <summary>
	/// Returns the uid of the first cat wearing the item in any slot, or 0 when none does.
	/// </summary>
	public long Item_isAttached(long p_ItemUid)
	{
		foreach (NCat c in cats.Values)
		{
			for (int i = 0; i < c.attachItemUid.Length; i++)
			{
				if (c.attachItemUid[i] == p_ItemUid)
				{
					return (c.uid);
				}
			}
		}
		return (0);
	}

//----

	public void ItemBox_Attach(int p_nItemSlotNo, long p_ItemUID)
	{
		// Writes the slot without any check; 0 empties it.
		itemBox[p_nItemSlotNo] = p_ItemUID;
		//猫につけてあったり、プレイヤーアイテムボックスになければ自動で外される
	}

	public void ItemBox_DetachIfShort(long p_ItemUID, int p_nHasNum)
	{
		// If the box holds the item in more slots than p_nHasNum, the surplus is removed from the
		// end of the box. Example: the item in slots 0, 2 and 5 with a count of 1 empties slots 5
		// and 2 and keeps slot 0.
		int nSetNum = 0;
		foreach (long ib in itemBox)
		{
			if (ib == p_ItemUID)
			{
				nSetNum++;
			}
		}

		if (nSetNum > p_nHasNum)
		{
			//猫装備が優先なのでアイテムボックスへの装備が多い場合は、後ろから外していく
			nSetNum -= p_nHasNum;//先につけた　⇒　猫装備のアイテムの数　⇒　先につける数を　⇒　猫の装備の数分減らす

			for (int i = (itemBox.Count - 1); i >= 0 && nSetNum > 0; i--)
			{
				if (itemBox[i] == p_ItemUID)
				{
					ItemBox_Attach(i, 0);
					nSetNum--;
				}
				
			}

		}

	}
	public int ItemBox_isAttached(long p_ItemUid)
	{
		//最初に装備を発見できた箇所を返す
		int i = 0;
		foreach (long ib in itemBox)
		{
			if (ib == p_ItemUid)
			{
				return (i);
			}
			i++;
			//size変化あり、for不適格
		}
		return (-1);
	}

	public bool ItemBox_canMoreAttach(long p_ItemUid)
	{
        // The indexer throws for a uid not in items; the result is true while fewer box slots hold
        // the item than the owned count.
        int nHaveBoosterNum = items[p_ItemUid].num;
		int nAttachedNum = 0;

		foreach (long ib in itemBox)
		{
			if (ib == p_ItemUid)
			{
				nAttachedNum++;
			}
		}
		bool bRet = (nAttachedNum < nHaveBoosterNum);
		return (bRet);
	}

	public long ItemBox_Get(int p_nItemSlotNo)
	{
		long nUid = itemBox[p_nItemSlotNo];
		return (nUid);
	}

	public int ItemBox_IndexGet(string p_ItemName)
	{
		for (int i = 0; i < itemBox.Count; i++)
		{
			long nUid = itemBox[i];

			// 0 marks an empty slot; any positive uid must exist in items.
			if (nUid > 0)
			{
				NItem itm = this.items[nUid];

                string targetName = def.instance.itemTable.table[itm.itemID].Name;

				if (targetName == p_ItemName)
				{
					return (i);
				}
			}
		}
		return (-1);
	}

//----

	public void Item_Attach(long p_CatUID, int p_nItemSlotNo, long p_ItemUID)
	{
		// Before assigning, the first cat found holding this uid in the same slot index has that
		// slot cleared; the cat's previous item in the slot is simply overwritten.
		NCat c = this.cats[p_CatUID];

		long nOldItemUid = c.attachItemUid[p_nItemSlotNo];

        foreach (NCat oc in cats.Values)
        {
            if (oc.attachItemUid[p_nItemSlotNo] == p_ItemUID)
            {
                oc.attachItemUid[p_nItemSlotNo] = 0;
                break;
            }
        }

		c.attachItemUid[p_nItemSlotNo] = p_ItemUID;
	}


	/// <summary>
	/// Clears every slot of the cat that holds the uid.
	/// </summary>
	public void Item_Detach(long p_CatUID, long p_ItemUID)
	{
		NCat c = this.cats[p_CatUID];
		int i;
		for (i = 0; i < c.attachItemUid.Length; i++)
		{
			if (c.attachItemUid[i] == p_ItemUID)
			{
				c.attachItemUid[i] = 0;
			}
		}
	}

	/// <summary>
	/// Sums num across all entries with this itemID, so separate non-stackable entries each add
	/// their own count.
	/// </summary>
	public int Item_HasCount(int p_nItemID)
	{
		int nRet = 0;
		foreach (NItem itm in items.Values)
		{
			if (itm.itemID == p_nItemID)
			{
				nRet += itm.num;
			}
		}
		return (nRet);
	}
    //! アイテム追加できるかどうか.
    public bool Item_canAdd(int p_nItemID, int p_nNum)
    {
        // Builds a throwaway NItem without queuing it so both overloads share the same capacity
        // checks.
        NItem item = CreateNItem(p_nItemID, p_nNum, false);
		return (Item_canAdd(item));
	}
	public bool Item_canAdd(NItem p_NItem)
	{
		NItem hasItem = null;

		ItemTable.Data itemData = def.instance.itemTable.table[p_NItem.itemID];
		// Currency and ticket types are counters with their own caps, so only the counter total is
		// checked. Example: with a vote ticket max of 10 and 8 held, adding 3 fails and adding 2
		// passes.
		if (itemData.Type == eITEMTYPE.DIA || itemData.Type == eITEMTYPE.COIN || itemData.Type == eITEMTYPE.VOTE || itemData.Type == eITEMTYPE.GACHA || itemData.Type == eITEMTYPE.GACHA_R || itemData.Type == eITEMTYPE.GACHA_S || itemData.Type == eITEMTYPE.KEY)
		{
			//ダイヤ・コイン・投票券・マネキチケットは装備欄に持てない
			int nHurryHasNum = 0;
			int nHurryMaxNum = 0;
			if (itemData.Type == eITEMTYPE.DIA)
			{
				nHurryHasNum = Dia_Get();
				nHurryMaxNum = def.c_DiaMax;
			}
			else
			if (itemData.Type == eITEMTYPE.COIN)
			{
				nHurryHasNum = Coin_Get();
				nHurryMaxNum = def.c_CoinMax;
			}
			else
			if (itemData.Type == eITEMTYPE.VOTE)
			{
				nHurryHasNum = VoteN_Get();
				nHurryMaxNum = def.c_VoteTicketMaxNum;
			}
			else
			if (itemData.Type == eITEMTYPE.GACHA)
			{
				nHurryHasNum = GachaN_Get();
				nHurryMaxNum = def.c_GachaTicketMaxNum;
			}
			else
			if (itemData.Type == eITEMTYPE.GACHA_R)
			{
				nHurryHasNum = GachaR_Get();
				nHurryMaxNum = def.c_GachaTicketMaxNum;
			}
			else
			if (itemData.Type == eITEMTYPE.GACHA_S)
			{
				nHurryHasNum = GachaS_Get();
				nHurryMaxNum = def.c_GachaTicketMaxNum;
			}
			else
			if (itemData.Type == eITEMTYPE.KEY)
			{
				nHurryHasNum = DogagaN_Get();
				nHurryMaxNum = def.c_DogagaKeyMaxNum;
			}
			if ((nHurryHasNum + p_NItem.num) > nHurryMaxNum)
			{
				return false;
			}
			return true;
		}
		int nBeHasNum = 0;
		int nBeMaxNum = def.c_ItemMaxStackNum;

		// An owned stackable item needs only stack room; a new stackable item, or any
		// non-stackable one, also needs an entry below c_ItemMaxNum.
		if (itemData.isStackable)
		{
			foreach (NItem t in items.Values)
			{
				if (t.itemID == p_NItem.itemID)
				{
					hasItem = t;
					break;
				}
			}

			if (hasItem == null)
			{
				if (items.Count >= (int)def.c_ItemMaxNum)
				{
					return false;
				}
				nBeHasNum = 0;
			}
			else
			{
				nBeHasNum = hasItem.num;
			}
		}
		else
		{
			if (items.Count >= (int)def.c_ItemMaxNum)
			{
				return false;
			}
			nBeHasNum = 0;
		}
		// The stack limit applies to the combined count; a non-stackable item is checked against
		// the same limit starting from 0.
		if ((nBeHasNum + p_NItem.num) > nBeMaxNum)
		{
			return false;
		}
		return true;
	}

    //! アイテム追加. 
    //! ！！！注意！！！　この関数を通さないと図鑑に入らない.
    public NItem Item_Add(NItem p_NItem)
    {
		NItem hasItem = null;

		ItemTable.Data itemData = def.instance.itemTable.table[p_NItem.itemID];

		// Item IDs listed in c_NotItemIDs are refused with null before anything changes.
		if (Array.IndexOf(def.c_NotItemIDs, itemData.ID) != -1) { return (null); }//図鑑非対象

		// Currency and ticket items go to their counters, which apply their own caps, and the
		// passed NItem is returned although it is not stored.
		if (itemData.Type == eITEMTYPE.DIA || itemData.Type == eITEMTYPE.COIN || itemData.Type == eITEMTYPE.VOTE || itemData.Type == eITEMTYPE.GACHA || itemData.Type == eITEMTYPE.GACHA_R || itemData.Type == eITEMTYPE.GACHA_S || itemData.Type == eITEMTYPE.KEY)
		{
			//ダイヤ・コイン・投票券・マネキチケットは装備欄に持てない
			if (itemData.Type == eITEMTYPE.DIA)
			{
				Dia_Add(p_NItem.num, 0);
			}
			else
			if (itemData.Type == eITEMTYPE.COIN)
			{
				Coin_Add(p_NItem.num, 0);
			}
			else
			if (itemData.Type == eITEMTYPE.VOTE)
			{
				VoteN_Add(p_NItem.num);
			}
			else
			if (itemData.Type == eITEMTYPE.GACHA)
			{
				GachaN_Add(p_NItem.num);
			}
			else
			if (itemData.Type == eITEMTYPE.GACHA_R)
			{
				GachaR_Add(p_NItem.num);
			}
			else
			if (itemData.Type == eITEMTYPE.GACHA_S)
			{
				GachaS_Add(p_NItem.num);
			}
			else
			if (itemData.Type == eITEMTYPE.KEY)
			{
				DogagaN_Add(p_NItem.num);
			}
			GameInfo.Save(false);
			return (p_NItem);
		}

		//所持アイテムに重複しているもの
		if (itemData.isStackable)
		{
			// For stackable items, the first owned entry with the same itemID takes the new count.
			foreach (NItem t in items.Values)
			{
				if (t.itemID == p_NItem.itemID)
				{
					hasItem = t;
					break;
				}
			}
		}

        if (hasItem == null)
        {
            // A new entry goes into items, keyed by its uid, while there is room; when items is
            // full it goes to the warehouse and null is returned.
            if (items.Count < (int)def.c_ItemMaxNum)
            {
				
				if (!items.ContainsKey(p_NItem.uid))
				{
					items.Add(p_NItem.uid, p_NItem);
				}
                //セーブ
                GameInfo.Save(false);
                return p_NItem;
            }
            else
            {
				//アイテム倉庫につっこむ
				ItemWarehouse_Add(p_NItem);
                //セーブ
                GameInfo.Save(false);
                return null;
            }
        }

        // Example with a stack limit of 99: 90 held plus 5 gives 95 in place; 90 plus 20 fills the
        // entry to 99, sends an NItem of 11 to the warehouse and returns the filled entry.
        if ((int)(hasItem.num + p_NItem.num) <= def.c_ItemMaxStackNum)
        {
            //追加可能
            hasItem.num += p_NItem.num;

			if (hasItem.num < 0)
			{
				hasItem.num = 0;
			}

            //セーブ
            GameInfo.Save(false);

            return hasItem;
        }

        //追加できた分
        int addNum = (int)def.c_ItemMaxStackNum - hasItem.num;

        //最大になるまで追加
        hasItem.num += addNum;
		if (hasItem.num < 0)
		{
			hasItem.num = 0;
		}
        //超過分
        p_NItem.num -= addNum;
		if (p_NItem.num < 0)
		{
			hasItem.num = 0;
		}

        //超過分はリストに再度登録
		ItemWarehouse_Add(p_NItem);

        //セーブ
        GameInfo.Save(false);

        return hasItem;
    }

    //! アイテム（条件指定）
    public List<NItem> Item_GetFiltered( eITEMTYPE p_ItemType, bool p_bOnlyCanLevelup, bool p_bOnlyCanEvo )
    {
        // Level-up candidates need a strengthen type and a mix level below c_ItemMixLevelMax;
        // evolution candidates need an evolution target and a mix level at that maximum, so both
        // flags together select nothing.
        List<NItem> rvalue = new List<NItem>();
        foreach (NItem p in items.Values)
        {
            ItemTable.Data itemData = def.instance.itemTable.table[p.itemID];
            if ( itemData.Type == p_ItemType )
            {
                bool add_item = true;

                if ( p_bOnlyCanLevelup == true )
                {
                    if ( !itemData.canLevelUp || p.mixLevel >= def.c_ItemMixLevelMax )
                    {
                        add_item = false;
                    }
                }

                if ( p_bOnlyCanEvo == true )
                {
                    if ( !itemData.canEvolution || p.mixLevel < def.c_ItemMixLevelMax )
                    {
                        add_item = false;
                    }
                }

                if (add_item==true)
                {
					rvalue.Add(p);
                }

            }
        }

        return rvalue;
    }
	//装備できないアイテムの保管所
	public void ItemWarehouse_Add(NItem p_NItem)
	{
		// Creates the warehouse on first use so adding works even when the list is null.
		if (m_ItemWarehouse == null) m_ItemWarehouse = new List<NItem>();
		m_ItemWarehouse.Add( p_NItem );
	}
	//とりあえず使われることは無いとは思う
	public void ItemWarehouse_Remove(NItem p_NItem)
	{
		if (m_ItemWarehouse == null) { return; }
		m_ItemWarehouse.Remove(p_NItem);
	}
	public List<NItem> ItemWarehouse_List()
	{
        if (m_ItemWarehouse == null) m_ItemWarehouse = new List<NItem>();//
		return (m_ItemWarehouse);
	}
    //! 倉庫整理する必要ないなら trueを返す
    public bool ItemWarehouse_Check()
	{
        if (m_ItemWarehouse == null || m_ItemWarehouse.Count == 0)
		{ return (true); }

        return (false);//整理待ち
	}
    
    //! アイテム使用.
    public bool Item_Use(long p_UID, int p_nUseNum = 1 )
    {
		// Returns false once the entry is used up and removed, and true otherwise, including for
		// an unknown uid.
		bool bRet = true;
        if (items.ContainsKey(p_UID))
        {
			// The first cat found wearing the item has it detached from all its slots before the
			// count drops.
			long nCatUid = this.Item_isAttached(p_UID);
			if (nCatUid != 0)
			{
				this.Item_Detach(nCatUid, p_UID);
			}
            NItem p = items[p_UID];
			p.num -= p_nUseNum;
            if (p.num <= 0)
            {
                p.num = 0;
                p.uid = -1;//これでitemが使え...ないかもしれないし使えるかもしれない.

				items.Remove(p_UID);

				bRet = false;
            }
			// Box slots beyond the remaining count are emptied; at a count of 0 every box slot
			// holding the uid is cleared.
			ItemBox_DetachIfShort(p_UID, p.num);

            //セーブ
            GameInfo.Save(false);
        }
		return (bRet);
    }

    //! マックス合成 デバッグ用
    public void Item_LevelUpMax(long p_ItemUID)
    {
        // Adds one mix level per call without checking the maximum.
        NItem p = items[p_ItemUID];
        p.mixLevel++;
        GameInfo.Save(false);
    }

    public void Item_LevelSetAll(int p_nLevel)
    {
        foreach (NItem p in items.Values)
        {
            ItemTable.Data itemData = def.instance.itemTable.table[p.itemID];

            if (itemData.canLevelUp == true)
            {
                p.mixLevel = p_nLevel;
            }
        }

        //セーブ
        GameInfo.Save(false);
    }


    // アイテム合成結果
    public enum eMixResult
    {
        Success,
        FailNoLost,
        FailLost,
    }

    //! アイテム強化.
    public eMixResult ItemMix_LevelUp( NItem p_NItem, List<NItem> p_NAtom, int p_SuccessRate)
    {
        // アイテム消費.
        foreach ( NItem n in p_NAtom )
        {
            Item_Use( n.uid );
        }

        // 成功判定.
        float successRate = def.c_ItemMixSuccessRateBase;
        // Materials are used before the roll, so they are gone whatever the result. The chance is
        // (c_ItemMixSuccessRateBase + p_SuccessRate) / 100; with a base of 50 and a bonus of 20, a
        // roll up to 0.7 succeeds.
        successRate += p_SuccessRate;
        successRate /= 100;

        // FailLost is only the starting value; the roll below yields either Success or FailNoLost.
        eMixResult rvalue = eMixResult.FailLost;
        if ( UnityEngine.Random.Range( 0, 1f ) > successRate )
        {
            rvalue = eMixResult.FailNoLost;
        }
        else
        {
            rvalue = eMixResult.Success;
            p_NItem.mixLevel++;
        }

        //セーブ
        GameInfo.Save(false);

        return rvalue;
    }

    //! アイテム進化.
    public eMixResult ItemMix_Evolution( NItem p_NItem, List<NItem> p_NAtom, int p_SuccessRate)
    {
        // Read before the materials are used, while p_NItem's itemID still names the item before
        // evolution.
        ItemTable.Data preItemData = def.instance.itemTable.table[p_NItem.itemID];

        // アイテム消費.
        foreach ( NItem n in p_NAtom )
        {
            Item_Use( n.uid );
        }

        // 成功判定.
        float successRate = def.c_ItemMixSuccessRateBase;
        successRate += p_SuccessRate;
        successRate /= 100;
        eMixResult rvalue = eMixResult.FailLost;
        if ( UnityEngine.Random.Range( 0, 1f ) > successRate )
        {
            rvalue = eMixResult.FailNoLost;
        }
        else
        {
            rvalue = eMixResult.Success;
            // 進化させる.
            string evoItemName = preItemData.Evo;
            // On success the item takes the ID of its evolution target, found by name in
            // tableByName, and restarts at mix level 0; its uid is kept.
            ItemTable.Data evoItemData = def.instance.itemTable.tableByName[evoItemName];
            p_NItem.itemID = evoItemData.ID;
            p_NItem.mixLevel = 0;
        }

        //セーブ
        GameInfo.Save(false);


        return rvalue;
    }

    //変換
    public int CatUIDToID(long p_CatUID)
    {
        // Unknown cat uids map to 0.
        if (cats.ContainsKey(p_CatUID))
        {
            return (cats[p_CatUID].charID);
        }
        return (0);
    }

    public int ItemUIDToID(long p_ItemUID)
    {

        if (items.ContainsKey(p_ItemUID))
        {
            return (items[p_ItemUID].itemID);
        }
        return (0);
    }

    public int ItemNameToID(string p_ItemName)
    {

        if (def.instance.itemTable.tableByName.ContainsKey((string)p_ItemName))
        {
            ItemTable.Data item = def.instance.itemTable.tableByName[(string)p_ItemName];
            return (item.ID);
        }

        return (0);

    }

    //! プレイヤー作成済みフラグをONにしたNMyInfo作る
    public static NMyInfo Create()
    {
        // Returns a new object whose fields and collections are all set up by Init.
        NMyInfo create = new NMyInfo();
        create.Init();
        return create;
    }
    
    //情報クリア
    public void Init()
    {
        // Resets every saved field to a new-player state; needExp and costReal come from the
        // player growth curve at level 1.
        GrowData.Data growData = def.instance.growDataManager.Get(GrowDataManager.eType.Player, 0);

        nDiaFree = def.c_DiaDefault;
        nDiaPayed = 0;

        nTotalDiaFree = 0;
        nTotalDiaPayed = 0;

        nCoinFree = def.c_CoinDefault;
        nCoinPayed = 0;

        nTotalCoinFree = 0;
        nTotalCoinPayed = 0;

        payRank = 1;

        iconID = 0;
        level = 1;
        exp = 0;

        needExp = growData.ExpGet(level, 0);

        costReal = growData.CostGet(level, 0);//元は75固定だったけど成長曲線を引いてみた
        costRev = 0;

        hpMaxReal = 0;
        hpMaxRev = 0;
        
        // Set after hpMaxReal and hpMaxRev, so hp starts at the full effective maximum, which is 0
        // here.
        hp = hpMax;

        cats = new Dictionary<long, NCat>();
        party = new List<long>();
        // The party always has c_MaxPlayerPartyNum slots, with 0 marking an empty one.
        for (int p = 0; p < def.c_MaxPlayerPartyNum; p++)
        {
            party.Add(0);
        }

        palace = new List<stPalace>();
        
        items = new Dictionary<long, NItem>();
		
		m_ItemWarehouse = new List<NItem>();

        itemBox = new List<long>();
        for (int i = 0; i < def.c_ItemSlotNum; i++)
        {
            itemBox.Add(0);
        }

        // Map states must exist before area states, because AreaOpenInfo_Update sizes its lists
        // from mapOpenInfo.
        MapOpenInfo_Init();
        AreaOpenInfo_Init();
        
        Feauture_Init();
		Achievement_Init();
		

		//Temporaryは、送信したのちに速やかに削除すべきであり正常ならデータが残らない想定。
		m_TemporaryCats = new List<NCat>();
		m_TemporaryItems = new List<NItem>();
    }

    // デバッグ用情報設定
    public void dbgParty_Set(List<int> p_CatIDList, int p_nDbgCharLevel, int p_nDbgCharRank)
    {
        // Replaces cats and party with newly generated debug cats at the given level and rank,
        // puts each in the party in list order with a palace index, then pads the party with zeros
        // to its fixed length.
        level = p_nDbgCharLevel;

        cats = new Dictionary<long, NCat>();
        party = new List<long>();

        foreach (int i in p_CatIDList)
        {
            CharTable.Data charData = def.instance.catTable.tableList[i];

            NCat cat = new NCat();
            long u = UidGenerate();
            cat.uid = u;
            cat.charID = i;
            cat.level = p_nDbgCharLevel;
            cat.exp = UnityEngine.Random.Range(0,100);
            cat.charRank = p_nDbgCharRank;

            cat.attachItemUid = new long[3];
            cat.attachItemId = new int[3];

            cat.palaceIndex = PalaceSlot_Find(true);

            cat.spMaxReal = charData.Sp;
            cat.sp = cat.spMax;
            
            cats.Add(u, cat);

            party.Add( u );
            u++;
        }

        for (int p = party.Count; p < def.c_MaxPlayerPartyNum; p++)
        {
            party.Add(0);
        }

    }
    // 登録後データ初期化
    public void InitAfterRegist()
    {
        // Creates the first registration cat, adds it through Cat_Add, puts it in party slot 0 and
        // forces a real-time save before the growth values are recalculated for the current level.
        NCat cat = CreateNCat(def.c_RegistSelectCat[0], 0);
        cat = GameInfo.instance.myInfo.Cat_Add(cat);
        GameInfo.instance.myInfo.Party_Set(0, cat);

        GameInfo.instance.myInfo.todo = eRegistTodo.Play;
        GameInfo.Save(true);

        GrowData.Data growData = def.instance.growDataManager.Get(GrowDataManager.eType.Player, 0);
        exp = 0;
        needExp = growData.ExpGet(level, 0);
        costReal = growData.CostGet(level, 0);
    }

    //charID配列～
    public List<int> partyIDList
    {
        get
        {
            List<int> rvalue = new List<int>();
            // Every non-empty party uid must be a key in cats; empty slots (0) are skipped.
            foreach (long p in party)
            {
                if (p == 0) continue;
                NCat cat = cats[p];
                rvalue.Add(cat.charID);
            }
            return rvalue;
        }
    }
    //! 新しく猫を作る.
    public NCat CreateNCat( int p_nCatID, int p_nCatRank )
    {
        // Builds a cat that is not yet owned: placed nowhere (both indexes -1), empty equipment,
        // full SP and a new uid; it is stored only once passed to Cat_Add.
        NCat rvalue = new NCat();

        rvalue.charID = p_nCatID;
        rvalue.charRank = p_nCatRank;
        rvalue.level = 1;
        rvalue.exp = 0;
        rvalue.palaceIndex = -1;
        rvalue.partyIndex = -1;

        rvalue.uid = UidGenerate();

        // 初期装備は空.
        rvalue.attachItemUid = new long[3];
        rvalue.attachItemUid[0] = 0;
        rvalue.attachItemUid[1] = 0;
        rvalue.attachItemUid[2] = 0;

        CharTable.Data charData = def.instance.catTable.tableList[p_nCatID];
        rvalue.spMaxRev = 0;
        rvalue.spMaxReal = charData.Sp;
        rvalue.sp = rvalue.spMax;

        // Cats listed in c_EventAchivementCats start at level 25 and rank 4 instead.
        if (Array.IndexOf(def.c_EventAchivementCats, p_nCatID) != -1)
        {
            rvalue.level = 25;
            rvalue.charRank = 4;
            rvalue.exp = 0;
        }

        return rvalue;
    }

    //! 新しく猫のかけらを作る.
    public NCat CreateNCatKakera( int p_nCatID, int p_nExp )
    {
        // Fragments start at level 0 and rank 0 with the given exp and 0 SP; otherwise they are
        // built like full cats, with a new uid.
        NCat rvalue = new NCat();

        rvalue.charID = p_nCatID;
        rvalue.charRank = 0;
        rvalue.level = 0;
        rvalue.exp = p_nExp;
        rvalue.palaceIndex = -1;
        rvalue.partyIndex = -1;

        rvalue.uid = UidGenerate();

        // 初期装備は空.
        rvalue.attachItemUid = new long[3];
        rvalue.attachItemUid[0] = 0;
        rvalue.attachItemUid[1] = 0;
        rvalue.attachItemUid[2] = 0;

        CharTable.Data charData = def.instance.catTable.tableList[p_nCatID];
        rvalue.spMaxRev = 0;
        rvalue.spMaxReal = charData.Sp;
        rvalue.sp = 0;

        return rvalue;
    }
    
    //! かけら以外の猫をすべて削除
    public void Cat_DeleteAll()
    {
        // Cats to delete are collected first because Cat_Delete removes from cats, which must not
        // change during the foreach.
        List<NCat> delCats = new List<NCat>();
        foreach (NCat p in cats.Values)
        {
            if (!p.isKakera)
            {
                delCats.Add(p);
            }
        }

        foreach (NCat p in delCats)
        {
            Cat_Delete(p);
        }
    }

    //! かけらをすべて削除
    public void Kakera_DeleteAll()
    {
        // Same collect-then-delete order as Cat_DeleteAll, keeping only full cats.
        List<NCat> delCats = new List<NCat>();
        foreach (NCat p in cats.Values)
        {
            if (p.isKakera)
            {
                delCats.Add(p);
            }
        }

        foreach (NCat p in delCats)
        {
            Cat_Delete(p);
        }
    }
    
    //! 新しく猫を作る.
    public List<NCat> CreateNCats(int[] p_nCatID, int p_nCatRank)
    {
        List<NCat> rvalue = new List<NCat>();
        foreach( int i in p_nCatID )
        {
            rvalue.Add( CreateNCat(i,p_nCatRank) );
        }
        return rvalue;
    }
    /// <summary>
    /// uid 0 marks an empty placeholder, which the sort comparers and Cat_canSell treat specially.
    /// </summary>
    public NCat CreateNCat_Empty(int p_nPalaceIndex, int p_nPartyIndex)
    {
        NCat rvalue = new NCat();
        rvalue.uid = 0;
        rvalue.palaceIndex = p_nPalaceIndex;
        rvalue.partyIndex = p_nPartyIndex;
        rvalue.date = 0;
        return rvalue;
    }
    public NCat CreateNCat_Empty()
    {
        return CreateNCat_Empty(-1, -1);
    }

// -------------------------
// Item.

    //! 新しくアイテムを作る その①
    public NItem CreateNItem(string p_ItemName, int p_nNum, bool p_bIsSendServer)
    {
        if (def.instance.itemTable.tableByName.ContainsKey((string)p_ItemName))
        {
            ItemTable.Data itemData = def.instance.itemTable.tableByName[(string)p_ItemName];
            return CreateNItem(itemData.ID, p_nNum, p_bIsSendServer);
        }
        return null;
    }

    //! 新しくアイテムを作る その②
    //! サーバと同期する場合はtrueを渡す.
    public NItem CreateNItem(int p_nItemID, int p_nNum, bool p_bIsSendServer)
    {
        // Every call builds a new item with a new uid and the current Unix time; with
        // p_bIsSendServer it is also queued for Temporary_Send.
        NItem rvalue = null;
        if (rvalue == null)
        {
            rvalue = new NItem();
            rvalue.itemID = p_nItemID;
            rvalue.uid = UidGenerate();
            rvalue.date = GameUtils.UnixTime();
            rvalue.mixLevel = 0;
            rvalue.num = p_nNum;
        }
        else
        {
            rvalue.num += p_nNum;
        }

        if (p_bIsSendServer)
        {
            TemporaryItem_Add( rvalue );
        }

        return rvalue;
    }
	//同じアイテムを作っても、日付とUidが異なるアイテムを作成　ガシャ用
	//ガシャ仕様変更中のため、使用しない。
	public NItem CreateNItemTemporaly(int p_nItemID, int p_nNum, bool p_bIsSendServer)
	{
		// Builds items the same way as CreateNItem, so each call gets its own uid and timestamp.
		NItem rvalue = null;
		if (rvalue == null)
		{
			rvalue = new NItem();
			rvalue.itemID = p_nItemID;
			rvalue.uid = UidGenerate();
			rvalue.date = GameUtils.UnixTime();
			rvalue.mixLevel = 0;
			rvalue.num = p_nNum;
		}
		else
		{
			rvalue.num += p_nNum;
		}

		if (p_bIsSendServer) 
		{
			TemporaryItem_Add( rvalue );
		}

		return rvalue;
	}

    private long UidGenerate()
    {
        // The uid is user_uid in the upper 32 bits and the running counter in the lower 32;
        // user_uid 7 with count 3 gives (7 << 32) | 3 = 30064771075, and the counter becomes 4.
        long uid64 = user_uid;
        long rvalue = (uid64 << 32) | master_uid_count;
        this.master_uid_count++;

        return rvalue;
    }

// -----------------------------------------------------------------------
//! パーティ
    //空きインデックス
    public int Party_EmptyGet()
    {
        // Returns the lowest empty slot, or -1 when the party is full.
        for (int p = 0; p < party.Count; p++)
        {
            long uid = this.party[p];
            if (uid == 0)
            {
                return p;
            }
        }
        return -1;
    }

    //! 猫情報.
    public NCat Party_Get(int p_nIndex)
    {
        // The index must be inside the party list, and a filled slot's uid must be a key in cats.
        if (party[p_nIndex] != 0)
        {
            NCat cat = cats[party[p_nIndex]];
            return cat;
        }
        return null;//"なし"だったりもできる。うまくおこないたい。
    }

    //パーティから入ってそうな猫を取得
    public NCat Party_GetRandom()
    {
        // Collects the indexes of filled slots and lets GameUtils.RandomChoose pick one; a picked
        // index of 0 gives null. party must have at least c_MaxPlayerPartyNum entries.
        List<int> rand = new List<int>();
        for (int p = 0; p < def.c_MaxPlayerPartyNum; p++)
        {
            if (party[p] != 0)
            {
                rand.Add(p);
            }
        }

        int i = GameUtils.RandomChoose( rand );

        if (i == 0) return null;

        NCat cat = cats[party[i]];
        return cat;
    }

    //! 猫設定.
    public void Party_Set(int p_nIndex, NCat p_NCat)
    {
        // -1 asks for the first empty slot, and an occupant of the target slot is removed first;
        // callers moving a cat that is already in the party remove it beforehand, as Cat_Exchange
        // does.
        if (p_nIndex == -1)
        {
            p_nIndex = Party_EmptyGet();
        }
        if (p_nIndex == -1)
        {
            TADebug.LogError(eTAG, "Party_Set Error " + p_NCat.uid);
            return;
        }

        if (party[p_nIndex] != 0)
        {
            NCat cat = cats[party[p_nIndex]];
            Party_Remove(cat);
        }
        party[p_nIndex] = p_NCat.uid;
        p_NCat.partyIndex = p_nIndex;
    }

    //! 削除
    public void Party_Remove(NCat p_NCat)
    {
        // Uses the cat's own partyIndex; a cat with -1 is left unchanged.
        int index = p_NCat.partyIndex;
        if (index == -1) return;
        p_NCat.partyIndex = -1;
        party[index] = 0;
    }
    public void Party_Remove(int p_nPartyIndex)
    {
        // Works from the slot: the cat in it, if still in cats, gets partyIndex -1, and the slot
        // is zeroed.
        if (p_nPartyIndex == -1) return;
        long uid = party[p_nPartyIndex];
        if (uid == 0) return;

        if (cats.ContainsKey(uid))
        {
            NCat cat = cats[uid];
            cat.partyIndex = -1;
        }
        party[p_nPartyIndex] = 0;
    }

    //パーティSP0チェック
    public bool Party_SPCheck()
    {
        foreach (long p in party)
        {
            // False when any party cat with a nonzero charID has SP at or below the first value of
            // c_SpConditionRate[1].
            if ((p!=0) && (cats[p].charID!=0) && cats[p].sp <= def.c_SpConditionRate[1][0] )
            {
                return false;
            }
        }
        return true;
    }
    public bool Party_CostCheck()
    {
        // Compares the party's cost total from GameInfo against the cost limit of
        // GameInfo.instance.myInfo.
        int tempAllCost = GameInfo.instance.AllCost_Culc(null);
        int myAllCost = GameInfo.instance.myInfo.cost;
        return (tempAllCost <= myAllCost);
    }

    //! パーティにいるかどうか.
    public bool isParty( NCat p_NCat )
    {
        foreach (long p_uid in party)
        {
            if (p_NCat.uid == p_uid)
            {
                return true;
            }
        }

        return false;
    }
    public void Party_Pack()
    {
        // Bubble-style passes shift each empty slot, and each slot holding a cat with charID 0,
        // toward the end, overwriting it with the next slot and updating partyIndex of cats moved
        // forward. Example: {0, A, 0, B} becomes {A, B, 0, 0}.
        for (int i = 0; i < party.Count - 1; i++)
        {
            for (int j = 0; j <= party.Count - 2 - i; j++)
            {
                long p_cat = party[j];
                if ((p_cat == 0) || (cats[p_cat].charID == 0))
                {
                    party[j] = party[j + 1];
                    party[j + 1] = 0;
                    if (party[j] != 0)
                    {
                        cats[party[j]].partyIndex = j;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Comparer sets for sorting cat lists in place by one key in either direction.
    /// </summary>
    public class NCatSort
    {
        public enum eSort
        {
            Place,
            Date,
            Level,
            Cost,
            Sp,
            Attr,
            Attack,
            Guard,
            Name,
            Hp,

            Rair,

        }
        public enum eOrder
        {
            FromSmall,
            FromLarge,
        }
        public static void Sort(List<NCat> p_List, eSort p_Sort, eOrder p_Order)
        {
            // In every comparer, placeholders with uid 0 come first when ascending and last when
            // descending, fragments come after real cats in both directions, and ties on the key
            // fall back to ascending charID unless noted.
            if (p_Order == eOrder.FromSmall)
            {
                switch (p_Sort)
                {
                    case eSort.Attack:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return 1;
                                if (a.uid == 0) return -1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = a.tmpAttack.CompareTo(b.tmpAttack);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                    case eSort.Guard:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return 1;
                                if (a.uid == 0) return -1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = a.tmpGuard.CompareTo(b.tmpGuard);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                    case eSort.Hp:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return 1;
                                if (a.uid == 0) return -1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = a.tmpHpRev.CompareTo(b.tmpHpRev);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                    case eSort.Level:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return 1;
                                if (a.uid == 0) return -1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = a.level.CompareTo(b.level);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                    case eSort.Attr:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return 1;
                                if (a.uid == 0) return -1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = a.tmpAttr.CompareTo(b.tmpAttr);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                    case eSort.Cost:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return 1;
                                if (a.uid == 0) return -1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = a.tmpCost.CompareTo(b.tmpCost);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                    case eSort.Sp:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return 1;
                                if (a.uid == 0) return -1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = a.spRate.CompareTo(b.spRate);
                                if (rvalue == 0)
                                    rvalue = a.charID-b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                    case eSort.Date:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return 1;
                                if (a.uid == 0) return -1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = a.date.CompareTo(b.date);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                    // This ascending branch puts the higher tmpGrade first, with ties by
                    // descending charID.
                    case eSort.Place:
                        {
                            //パレスにかけらは配置できない
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return 1;
                                if (a.uid == 0) return -1;
                                
                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                if (b.tmpGrade == a.tmpGrade)
                                    return b.charID - a.charID;
                                if (b.tmpGrade < a.tmpGrade) return (-1);
                                return (1);
                            });
                        }
                        break;

                    // Ties on rarity fall back to sp in this branch instead of charID.
                    case eSort.Rair:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return 1;
                                if (a.uid == 0) return -1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = a.tmpRair.CompareTo(b.tmpRair);
                                if (rvalue == 0)
                                    rvalue = a.sp - b.sp;
                                return (rvalue);
                            });
                        }
                        break;
                }
            }
            else
            {
                // Same rules as above with the key compared in reverse and placeholders moved to
                // the end.
                switch (p_Sort)
                {
                    case eSort.Attack:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return -1;
                                if (a.uid == 0) return 1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = b.tmpAttack.CompareTo(a.tmpAttack);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                    case eSort.Guard:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return -1;
                                if (a.uid == 0) return 1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = b.tmpGuard.CompareTo(a.tmpGuard);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                    case eSort.Hp:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return -1;
                                if (a.uid == 0) return 1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = b.tmpHpRev.CompareTo(a.tmpHpRev);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                    case eSort.Level:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return -1;
                                if (a.uid == 0) return 1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = b.level.CompareTo(a.level);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                    case eSort.Attr:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return -1;
                                if (a.uid == 0) return 1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = b.tmpAttr.CompareTo(a.tmpAttr);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                    case eSort.Cost:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return -1;
                                if (a.uid == 0) return 1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = b.tmpCost.CompareTo(a.tmpCost);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                    // Ties on spRate fall back to ascending sp in this branch.
                    case eSort.Sp:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return -1;
                                if (a.uid == 0) return 1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = b.spRate.CompareTo(a.spRate);
                                if (rvalue == 0)
                                    rvalue = a.sp - b.sp;
                                return (rvalue);
                            });
                        }
                        break;
                    case eSort.Date:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return -1;
                                if (a.uid == 0) return 1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = b.date.CompareTo(a.date);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
						break;
                    // This descending branch puts the lower tmpGrade first, with ties by
                    // descending charID.
                    case eSort.Place:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return -1;
								if (a.uid == 0) return 1;

								if (a.isKakera && !b.isKakera) return (1);
								if (b.isKakera && !a.isKakera) return (-1);
								
								if (a.tmpGrade == b.tmpGrade)
                                    return b.charID - a.charID;
                                if (a.tmpGrade < b.tmpGrade) return (-1);
                                return (1);
                            });
                        }
                        break;

                    case eSort.Rair:
                        {
                            p_List.Sort(delegate(NCat a, NCat b)
                            {
                                if (b.uid == a.uid) return 0;
                                if (b.uid == 0) return -1;
                                if (a.uid == 0) return 1;

                                if (a.isKakera && !b.isKakera) return (1);
                                if (b.isKakera && !a.isKakera) return (-1);

                                int rvalue = b.tmpRair.CompareTo(a.tmpRair);
                                if (rvalue == 0)
                                    rvalue = a.charID - b.charID;
                                return (rvalue);
                            });
                        }
                        break;
                }
            }
        }
    }

    // 自パレス
    public void Palace_MaxNumAdd(int p_nAddNum)
    {
        // Appends grade-1 slots until the count reaches the old count plus p_nAddNum, capped at
        // c_PalaceMaxNum. Example: with 3 slots, adding 5 under a cap of 6 appends 3; a negative
        // amount appends and removes nothing.
        int nalMaxNum = palace.Count;

        nalMaxNum += p_nAddNum;

        if (nalMaxNum > def.c_PalaceMaxNum)
        {
            nalMaxNum = def.c_PalaceMaxNum;
        }

        int grade = 1;
        int loopNum = nalMaxNum - palace.Count;
        for (int i = 0; i < loopNum; i++)
        {
            palace.Add(new stPalace(grade));
        }
    }    

    /// <summary>
    /// Unlike PalaceSlot_Get, an invalid index is logged before null is returned.
    /// </summary>
    public stPalace Palace_Get(int p_nPalaceIndex)
    {
        if (p_nPalaceIndex < 0 || p_nPalaceIndex >= palace.Count)
        {
            TADebug.LogError(eTAG, "Palace_Get Error index = " + p_nPalaceIndex);
            return null;
        }
        return palace[p_nPalaceIndex];
    }

    //! 最後に投票した選挙UIDを登録.
    public void Palace_ElectionUID_Set(int p_nPalaceIndex, long p_nElectionUID)
    {
        // Indexes palace directly, so the index must be valid.
        palace[p_nPalaceIndex].lastElectionUID = p_nElectionUID;
    }
    public long Palace_ElectionUID_Get(int p_nPalaceIndex)
    {
        return palace[p_nPalaceIndex].lastElectionUID;
    }

    //! Sp増加.
    private void SP_UpdateEveryDay(long p_NowUnixTime, int p_nIntervalTimeMin, bool p_bForceUpdate = false)
    {
        // Credits each placed cat with PALACE_UPGRADE_LP for its slot grade times the number of
        // intervals elapsed since the stored time, fractions included. Example: when
        // p_nIntervalTimeMin times c_MinToSec is 3600 and the gap is 5400, update_raw is 1.5. A
        // zero or negative gap returns without touching the stored time.
        long before_unix_time = GameInfo.instance.SPReduce_LastTimeGet();
        long def_unix_time = p_NowUnixTime - before_unix_time;
        if (def_unix_time <= 0 )
        {
            return;
        }
        // The stored time moves to now before crediting, so the same span is not credited on the
        // next call.
        GameInfo.instance.SPReduce_LastTimeSet( p_NowUnixTime );
        float update_raw = def_unix_time / ((float)(p_nIntervalTimeMin * defSystem.c_MinToSec));

        foreach( stPalace p in palace )
        {
            long catUid = p.catUid;
            if ( catUid != 0 )
            {
                int upValue = def.instance.etcTable.table["PALACE_UPGRADE_LP"].Int( p.grade );
                NCat c = cats[catUid];
                c.SP_Add( upValue * update_raw );
            }
        }

    }
    public void SP_UpdateEveryDay( bool p_bForceUpdate = false )
    {
        // Runs the update with the current Unix time and c_SpUpdateIntervalTimeMin.
        SP_UpdateEveryDay( GameUtils.UnixTime(), def.c_SpUpdateIntervalTimeMin, p_bForceUpdate );
    }

    //! SP増加 戦闘開始時
    public void SP_UpdateBattle()
    {
        // Refills each party cat's SP to its maximum at battle start.
        foreach (long p in party)
        {
            if (p != 0)
            {
                NCat c = cats[p];
                CharTable.Data cData = def.instance.catTable.tableList[c.charID];
                c.sp = c.spMax ;
            }
        }
    }

    public void SP_dbgClearParty()
    {
        foreach (long p in party)
        {
            if (p != 0)
            {
                NCat c = cats[p];
                c.sp = 0;
            }
        }
    }

    public void SP_dbgClear()
    {
        foreach (NCat c in cats.Values)
        {
              c.sp = 0;
        }
    }

    public NItem dbgItemAdd(int p_nItemID, int p_nNum)
    {
        // Returns the created NItem even when Item_Add merged it into an existing stack or sent it
        // to the warehouse.
        NItem n = CreateNItem(p_nItemID, p_nNum, false);
		Item_Add(n);
        return n;
    }
    public void dbgItemAdd(string[] p_ItemNames, int p_nNum)
    {
        foreach (string s in p_ItemNames)
        {
            ItemTable.Data itemData = def.instance.itemTable.tableByName[s];
            NItem n = CreateNItem(s, p_nNum, false);
            Item_Add(n);
        }
    }

    public void dbgItemClear()
    {
        // After items and the box are cleared, both normalize passes run, so cat equipment that
        // pointed at the removed uids is cleared too.
        this.items.Clear();

        for (int i = 0; i < itemBox.Count; i++)
        {
            this.ItemBox_Attach(i, 0);
        }

        Item_Normalize();
        Cat_Normalize();
    }


    public void dbgScenarioTo(int p_nScenario, List<MapTable.eAREASTAT> p_AreaStat)
	{
		// Rebuilds progress for a debug jump to scenario p_nScenario: features, badges, tutorials
		// and the tutorial achievement are reset, then the cats, features, tutorials and items
		// earned before that scenario are granted by thresholds, and finally area states on map 1
		// come from p_AreaStat.
		GameInfo.instance.myInfo.Feauture_ResetAll();
		GameInfo.instance.myInfo.Badge_ResetAll();
		TutoHelper.instance.ResetAll();
		Achievement_Clear(def.c_TutoCompAchievementNo);

		int lv = this.level;


		List<string> charNames = new List<string>();
		List<TutoHelper.eTuto> tutoIDs = new List<TutoHelper.eTuto>();
		List<eFeauture> feautures = new List<eFeauture>();
		List<string> itemNames = new List<string>();


		// Thresholds use strictly greater, so scenario 4 grants everything listed under > 3 and
		// below.
		if (p_nScenario > 3)
		{
			//猫クルル
			charNames.Add("クルル");

		}
		if (p_nScenario > 6)
		{
			charNames.Add("ラパーマ");
		}

		if (p_nScenario > 33)
		{
			charNames.Add("ペルシャ・コビー");
		}
		if (p_nScenario > 42)
		{
			charNames.Add("ソマリ");
		}


		if (p_nScenario > 1)
		{
			feautures.Add(eFeauture.News);
			feautures.Add(eFeauture.Present);
			feautures.Add(eFeauture.LoginBonus);//Lv2までだったのでここに移動
			feautures.Add(eFeauture.WelcomeBonus);
			feautures.Add(eFeauture.Bingo);

			feautures.Add(eFeauture.Shop);
			feautures.Add(eFeauture.Bar);

			feautures.Add(eFeauture.BattleParty);
			feautures.Add(eFeauture.BattleUseItem);
			feautures.Add(eFeauture.BattleCancel);

			feautures.Add(eFeauture.ConfigAtRoom);
			feautures.Add(eFeauture.Hotdog);
			feautures.Add(eFeauture.Achievement);
        }

		if (p_nScenario > 2)
		{

			feautures.Add(eFeauture.BattleExpBoost);
			feautures.Add(eFeauture.BattleSkill);

        }
		if (p_nScenario > 3)
		{
			feautures.Add(eFeauture.Palace);
			feautures.Add(eFeauture.ItemSell);
		}
		if (p_nScenario > 4)
		{
			feautures.Add(eFeauture.BattleSkill);
			feautures.Add(eFeauture.Gacha);
		}



        if (p_nScenario > 6)
		{
			feautures.Add(eFeauture.Election);
		}
        if (p_nScenario > 8)
        {
            feautures.Add(eFeauture.BattleFever);
		}
        if (p_nScenario > 10)
        {
            feautures.Add(eFeauture.ItemMix);
        }

        if (p_nScenario > 12)
        {
            feautures.Add(eFeauture.BattleHelper);
        }

        // Each Feauture_Enable saves; BattleSkill can appear twice in the list, which just sets
        // the same bit again.
        foreach (eFeauture f in feautures)
		{
			Feauture_Enable(f);
		}

		if (p_nScenario > 0)
		{
			tutoIDs.Add(TutoHelper.eTuto.t001);
		}

		if (p_nScenario > 1)
		{
			//最初の１
			tutoIDs.Add(TutoHelper.eTuto.t002);
			tutoIDs.Add(TutoHelper.eTuto.t003);
			tutoIDs.Add(TutoHelper.eTuto.t008);
			tutoIDs.Add(TutoHelper.eTuto.t018);

			//＃＃＃最初の２
			GameInfo.instance.myInfo.areaClearCount[1][def.c_DefaultAreaNo]++;//０個目のエリアの１回を飛ばしてるので、うまいこと抽選される改変
			itemNames.Add("リール回転速度スロー");
		}
		if (p_nScenario > 2)
		{
			tutoIDs.Add(TutoHelper.eTuto.t007);
			tutoIDs.Add(TutoHelper.eTuto.t011);
			tutoIDs.Add(TutoHelper.eTuto.t015);
			tutoIDs.Add(TutoHelper.eTuto.t015_2);
			tutoIDs.Add(TutoHelper.eTuto.t019);

            // Only an exact jump to scenario 3 grants these items and puts the named cat in party
            // slot 0, adding it through Cat_Add if not owned or clearing its first equipment slot
            // if it is.
            if (p_nScenario == 3) {
                itemNames.Add("消費回復アイテム１");
                itemNames.Add("ソウルポイント回復プリティー");
                itemNames.Add("プリティ族専用ビューティ族特化攻撃（小）");

                // 初期のジェネッタ
                int catID = CatNameToID("ジェネッタ");
                NCat cjenaeta = Cat_Find(catID);
                if (cjenaeta != null) {
                    cjenaeta.attachItemUid[0] = 0;
                    Party_Set(0, cjenaeta);
                }
                else {
                    cjenaeta = Cat_Add(CreateNCat(catID, 0));
                    Party_Set(0, cjenaeta);
                }
            }

        }
		if (p_nScenario > 3)
		{
			tutoIDs.Add(TutoHelper.eTuto.t022);
			tutoIDs.Add(TutoHelper.eTuto.t020);
		}
        if (p_nScenario > 4)
		{
			tutoIDs.Add(TutoHelper.eTuto.t004);//パレスから
			tutoIDs.Add(TutoHelper.eTuto.t005);
			tutoIDs.Add(TutoHelper.eTuto.t006);
			tutoIDs.Add(TutoHelper.eTuto.t021);
		}
		if (p_nScenario > 5)
		{
			tutoIDs.Add(TutoHelper.eTuto.t099);
		}

		if (p_nScenario > 6)
		{
			tutoIDs.Add(TutoHelper.eTuto.t010);//実績
			tutoIDs.Add(TutoHelper.eTuto.t010_2);//選挙はじめて投票しましたね

			Achievement_Set(def.c_TutoCompAchievementNo);
		}
		foreach (TutoHelper.eTuto tuto in tutoIDs)
		{
			TutoHelper.instance.Completed(tuto);
		}

		foreach (string p in charNames)
		{
			// A missing cat is created and added; an owned fragment is raised to level 1 instead.
			int catID = CatNameToID(p);

			NCat c = Cat_Find(catID);
			if (c == null)
			{
				c = CreateNCat(catID, 0);
                
				Cat_Add(c);
			}
			else
			{
				if (c.isKakera) {
					c.level = 1;
				}
			}
		}

		// These items are created with the server flag, so they are also queued for
		// Temporary_Send.
		foreach (string p in itemNames)
		{
			NItem itm = GameInfo.instance.myInfo.CreateNItem(p, 1, true);
			Item_Add(itm);
		}

		//エリア行きどまりまで開放
		int mapNo=1;
		
		int areaNo=0;
		// Locked and secret states are written before any clear is applied, so an area opened by a
		// clear in the second pass keeps NEW_OPEN; a CLEARED area has its count zeroed and then
		// raised by AreaOpenInfo_OpenNext, ending at 1.
		foreach (MapTable.eAREASTAT s in p_AreaStat)
		{
			if (s == MapTable.eAREASTAT.LOCKED || s == MapTable.eAREASTAT.SECRET)
			{
				AreaClearCount_Set(mapNo, areaNo, 0);
				AreaOpenInfo_Set(mapNo, areaNo, s);
			}
			areaNo++;

		}

		areaNo =0;
		foreach (MapTable.eAREASTAT s in p_AreaStat)
		{
			if (s == MapTable.eAREASTAT.CLEARED)
			{
				AreaClearCount_Set(mapNo, areaNo, 0);
				AreaOpenInfo_OpenNext(mapNo, areaNo);
			}
			else
			if (s == MapTable.eAREASTAT.NEW_OPEN ||s == MapTable.eAREASTAT.OPENED ||s == MapTable.eAREASTAT.AVAILABLE)
			{
				AreaClearCount_Set(mapNo, areaNo, 0);
				AreaOpenInfo_Set(mapNo, areaNo, s);
	
			}			
			areaNo++;

		}

        GameInfo.Save(false);
        // Saves both GameInfo and PlayerInfo.
        PlayerInfo.Save(false);
	}

    // マップ開放タイプ設定
    public void MapOpenInfo_Init()
    {
        // The list starts empty, so the update fills a state for every map in the world table.
        mapOpenInfo = new List<MapTable.eMAPSTAT>();
        MapOpenInfo_Update();
    }

    // マップ開放情報更新
    public void MapOpenInfo_Update()
    {
        // Appends a state only for maps beyond those already recorded, so existing progress is
        // kept when the world table grows; enabled maps start OPENED and all others SECRET.
        WorldMapTable worldTable = WorldMapTable.Create();

        if (mapOpenInfo.Count >= worldTable.mapList.Count)
        {
            return;
        }

        for (int i = mapOpenInfo.Count; i < worldTable.mapList.Count; i++)
        {
            WorldMapTable.Info info = worldTable.mapList[i];
            MapTable.eMAPSTAT setParam = MapTable.eMAPSTAT.SECRET;
            if (info.isEnabled)
            {
                setParam = MapTable.eMAPSTAT.OPENED;
            }
            else
            if (info.isSecret)
            {
                setParam = MapTable.eMAPSTAT.SECRET;
            }
            
            mapOpenInfo.Add(setParam);
        }
    }
    
    //! マップ開放設定
    public void MapOpenInfo_Set(int p_nMapNo, MapTable.eMAPSTAT p_Stat)
    {
        mapOpenInfo[p_nMapNo] = p_Stat;
    }
    //! マップ開放情報取得
    public MapTable.eMAPSTAT MapOpenInfo_Set(int p_nMapNo)
    {
        // This one-argument overload reads the state.
        return mapOpenInfo[p_nMapNo];
    }
    
    //!エリアクリア情報初期化
    public void AreaOpenInfo_Init()
    {
        // Both lists are rebuilt together so they stay parallel per map and per area.
        areaOpenInfo = new List<List<MapTable.eAREASTAT>>();
        areaClearCount = new List<List<int>>();
        AreaOpenInfo_Update();
    }

    //!エリアクリア情報更新
    public void AreaOpenInfo_Update()
    {
        // Adds one area list and one count list for each map not yet covered; only OPENED maps
        // load their MapTable, and other maps get empty lists at this point.
        if (areaOpenInfo.Count < mapOpenInfo.Count)
        {
            int nStart = areaOpenInfo.Count;
            for (int i = nStart; i < mapOpenInfo.Count; i++)
            {
                MapTable.eMAPSTAT stat = mapOpenInfo[i];

                List<MapTable.eAREASTAT> area = new List<MapTable.eAREASTAT>();
                List<int> count = new List<int>();
                if (stat == MapTable.eMAPSTAT.OPENED)
                {
                    MapTable table = MapTable.Create(i);
                    foreach (MapTable.AreaData data in table.areaList)
                    {
                        // ロック中はLOCKEDを入れるが,IDが0のエリアは例外的にOPENEDを入れる
                        MapTable.eAREASTAT setStat = MapTable.eAREASTAT.LOCKED;
                        // isStart is checked after isDisabled, so a start area is OPENED even when
                        // also disabled.
                        if (data.isDisabled) setStat = MapTable.eAREASTAT.SECRET;
                        if (data.isStart) setStat = MapTable.eAREASTAT.OPENED;

                        area.Add(setStat);
                        count.Add(0);
                    }
                }

                areaOpenInfo.Add(area);
                areaClearCount.Add(count);
                nStart++;
            }
        }
    }

    //!マップ エリアクリア情報設定
    public void AreaOpenInfo_Set(int p_nMapNo, int p_nAreaNo, MapTable.eAREASTAT p_Stat)
    {
        // Indexes are map number, then area number in MapTable's area list order.
        areaOpenInfo[p_nMapNo][p_nAreaNo] = p_Stat;
    }
    //!マップ エリアクリア情報設定
    public MapTable.eAREASTAT AreaOpenInfo_Get(int p_nMapNo, int p_nAreaNo)
    {
        return areaOpenInfo[p_nMapNo][p_nAreaNo];
    }

    //!マップ クリア回数（イベント進行条件）
    public void AreaClearCount_Set(int p_nMapNo, int p_nAreaNo, int p_nCount)
    {
        areaClearCount[p_nMapNo][p_nAreaNo] = p_nCount;
    }
    //!マップ クリア回数（イベント進行条件）取得
    public int AreaClearCount_Get(int p_nMapNo, int p_nAreaNo)
    {
        return areaClearCount[p_nMapNo][p_nAreaNo];
    }
    //!マップ クリア回数（リセット）
    public void AreaClearCount_Reset(int p_nMapNo, int p_nAreaNo)
    {
        areaClearCount[p_nMapNo][p_nAreaNo] = 0;
    }

    //! アリアを一つ開く
    public bool AreaOpenInfo_OpenNext(int p_nMapNo, int p_nAreaNo)
    {
        // Marks the area CLEARED and adds one to its clear count, then opens every other area
        // below NEW_OPEN that lists it as a dependency and whose four dependencies are each 0 or
        // CLEARED; always returns true.
        areaOpenInfo[p_nMapNo][p_nAreaNo] = MapTable.eAREASTAT.CLEARED;
        areaClearCount[p_nMapNo][p_nAreaNo]++;
        
        MapTable m = GameInfo.instance.currentMapData;	//s.changedのチュートリアルのステップ進行のために、通信の結果を先受けするといきなりOpenが始まるので、
        // The current map's table is reused when it matches the map number; otherwise the map's
        // table is loaded.
        if (m == null || p_nMapNo != GameInfo.instance.currentMapNo)
        {
            m = MapTable.Create(p_nMapNo);
        }

        List<MapTable.AreaData> areaList = m.areaList;

        int divMax = areaList.Count;
        for (int n = 0; n < divMax; n++)
        {
            if (n == p_nAreaNo)
            {
                continue;      // 自分なら処理を飛ばす
            }

            if ((int)(areaOpenInfo[p_nMapNo][n]) < (int)(MapTable.eAREASTAT.NEW_OPEN))
            {
                if(areaList[n].Depend0 == p_nAreaNo 
                || areaList[n].Depend1 == p_nAreaNo 
                || areaList[n].Depend2 == p_nAreaNo 
                || areaList[n].Depend3 == p_nAreaNo )
                {
                    // Example: an area with Depend0 2 and Depend1 3 opens only after both 2 and 3
                    // are CLEARED; a dependency value of 0 always counts as met.
                    if(areaList[n].Depend0 == 0 || areaOpenInfo[p_nMapNo][areaList[n].Depend0] == MapTable.eAREASTAT.CLEARED)
                    {
                        if(areaList[n].Depend1 == 0 || areaOpenInfo[p_nMapNo][areaList[n].Depend1] == MapTable.eAREASTAT.CLEARED)
                        {
                            if(areaList[n].Depend2 == 0 || areaOpenInfo[p_nMapNo][areaList[n].Depend2] == MapTable.eAREASTAT.CLEARED)
                            {
                                if(areaList[n].Depend3 == 0 || areaOpenInfo[p_nMapNo][areaList[n].Depend3] == MapTable.eAREASTAT.CLEARED)
                                {
                                    areaOpenInfo[p_nMapNo][n] = MapTable.eAREASTAT.NEW_OPEN;
                                }
                            }
                        }
                    }
                }
            }
        }

        return true;
    }
    
    // すべて開放
    public void AreaOpenInfo_dbgAllOpen(int p_nMapNo)
    {
        // Marks every area OPENED without touching clear counts.
        MapTable m = GameInfo.instance.currentMapData;
        if (m == null || p_nMapNo != GameInfo.instance.currentMapNo)
        {
            m = MapTable.Create(p_nMapNo);
        }
        List<MapTable.AreaData> areaList = m.areaList;

        int divMax = areaList.Count;
        for (int n = 0; n < divMax; n++)
        {
            areaOpenInfo[p_nMapNo][n] = MapTable.eAREASTAT.OPENED;
        }
    }
    
    // すべて閉じる
    public void AreaOpenInfo_dbgAllClose(int p_nMapNo)
    {
        // Start areas become OPENED, all others LOCKED, and every clear count is zeroed.
        MapTable m = GameInfo.instance.currentMapData;
        if (m == null || p_nMapNo != GameInfo.instance.currentMapNo)
        {
            m = MapTable.Create(p_nMapNo);
        }
        List<MapTable.AreaData> areaList = m.areaList;

        int divMax = areaList.Count;
        for (int n = 0; n < divMax; n++)
        {
            if (m.areaList[n].isStart)
            {
                areaOpenInfo[p_nMapNo][n] = MapTable.eAREASTAT.OPENED;

            }
            else
            {

                areaOpenInfo[p_nMapNo][n] = MapTable.eAREASTAT.LOCKED;
            }
            areaClearCount[p_nMapNo][n] = 0;
        }
    }


    //!	投票券
    public int VoteN_Add(int p_nNum)
    {
        // Adds are capped at the maximum but not floored at zero, while Use floors at zero; each
        // returns the new count and none saves by itself.
        nVoteN += p_nNum;
        if (nVoteN > def.c_VoteTicketMaxNum)
        {
            nVoteN = def.c_VoteTicketMaxNum;
        }
        return (nVoteN);
    }
    public int VoteN_Set(int p_nNum)
    {
        // The set value is capped the same way as an add.
        nVoteN = p_nNum;
        if (nVoteN > def.c_VoteTicketMaxNum)
        {
            nVoteN = def.c_VoteTicketMaxNum;
        }
        return (nVoteN);
    }
    public int VoteN_Get()
    {
        return (nVoteN);
    }
    public int VoteN_Use(int p_nNum)
    {
        nVoteN -= p_nNum;
        if (nVoteN < 0)
        {
            nVoteN = 0;
        }
        return (nVoteN);
    }
	//マネキチケット
	public int GachaN_Get()
	{
		return (nGachaN);
	}
	/// <summary>
	/// Same cap-on-add and floor-on-use pattern as the vote counter; c_GachaTicketMaxNum caps all
	/// three ticket kinds.
	/// </summary>
	public int GachaN_Add(int p_nNum)
	{
		nGachaN += p_nNum;
		if (nGachaN > def.c_GachaTicketMaxNum)
		{
			nGachaN = def.c_GachaTicketMaxNum;
		}
		return (nGachaN);
	}
	public int GachaN_Use(int p_nNum)
	{
		nGachaN -= p_nNum;
		if (nGachaN < 0)
		{
			nGachaN = 0;
		}
		return (nGachaN);
	}
	//レアマネキチケット
	public int GachaR_Get()
	{
		return (nGachaR);
	}
	public int GachaR_Add(int p_nNum)
	{
		nGachaR += p_nNum;
		if (nGachaR > def.c_GachaTicketMaxNum)
		{
			nGachaR = def.c_GachaTicketMaxNum;
		}
		return (nGachaR);
	}
	public int GachaR_Use(int p_nNum)
	{
		nGachaR -= p_nNum;
		if (nGachaR < 0)
		{
			nGachaR = 0;
		}
		return (nGachaR);
	}

    //オーナーマネキチケット
    public int GachaS_Get()
    {
        return (nGachaS);
    }
    public int GachaS_Add(int p_nNum)
    {
        nGachaS += p_nNum;
        if (nGachaS > def.c_GachaTicketMaxNum)
        {
            nGachaS = def.c_GachaTicketMaxNum;
        }
        return (nGachaS);
    }
    public int GachaS_Use(int p_nNum)
    {
        nGachaS -= p_nNum;
        if (nGachaS < 0)
        {
            nGachaS = 0;
        }
        return (nGachaS);
    }


	//ドッグアーガ
	public int DogagaN_Get()
	{
		return (nDogagaN);
	}
	/// <summary>
	/// Keys follow the same pattern with c_DogagaKeyMaxNum as the cap.
	/// </summary>
	public int DogagaN_Add(int p_nNum)
	{
		nDogagaN += p_nNum;
		if (nDogagaN > def.c_DogagaKeyMaxNum)
		{
			nDogagaN = def.c_DogagaKeyMaxNum;
		}
		return (nDogagaN);
	}
	public int DogagaN_Use(int p_nNum)
	{
		nDogagaN -= p_nNum;
		if (nDogagaN < 0)
		{
			nDogagaN = 0;
		}
		return (nDogagaN);
	}


    //! 猫名鑑.
    public void Magazine_Add( int p_nID )
    {
        // Keeps each ID at most once; magazine must be non-null here, since Init does not create
        // it.
        if( magazine.Contains( p_nID ) == false )
        {
            magazine.Add( p_nID );
        }
    }

	// 登録状態.
	public eRegistTodo todo;

	// ダイヤ・コイン.
	public int nDiaPayed;
	/// <summary>
	/// Balances are split into free and paid parts, and the caps in the Add methods apply to their
	/// sum.
	/// </summary>
	public int nDiaFree;
	public int nCoinPayed;
	public int nCoinFree;
	/// <summary>
	/// OptionalField lets serialized data lacking these fields still load, with the fields left at
	/// 0.
	/// </summary>
	[System.Runtime.Serialization.OptionalField]
	public int nTotalDiaPayed;
	[System.Runtime.Serialization.OptionalField]
	public int nTotalDiaFree;
	[System.Runtime.Serialization.OptionalField]
	public int nTotalCoinPayed;
	[System.Runtime.Serialization.OptionalField]
	public int nTotalCoinFree;
	/// <summary>
	/// Hold spent amounts as positive numbers until Dia_TotalClearForServer zeroes them.
	/// </summary>
	[System.Runtime.Serialization.OptionalField]
	public int nTotalDiaFreeForServer;
	[System.Runtime.Serialization.OptionalField]
	public int nTotalDiaPayedForServer;

    // チケット.
    public int nGachaN;//マネキチケット
	public int nGachaR;//レアマネキチケット

    public int nGachaS;//オーナーマネキチケット

	public int nVoteN;//投票券

	public int nDogagaN;//ドッグアーガ　鍵
	
	/// <summary>
	/// Forms the upper 32 bits of every uid from UidGenerate.
	/// </summary>
	public int user_uid;//全体でカウントされる
	/// <summary>
	/// Lower 32 bits of each generated uid, raised by one per uid.
	/// </summary>
	public uint master_uid_count;//UID組み立ての一部　ユーザID + カウント = UID

    // プレイヤー情報.
	public string nickname;//
    public int iconID;              //未実装プレイヤーのアイコン

	/// <summary>
	/// Index into c_PayRankDiaNum chosen by PayRank_Update; starts at 1.
	/// </summary>
	public int payRank;
	public int level;	//成長アイテムがなくなったので、レベルで管理出来ない。ＨＰから逆算して成長率を求める。	
	public int exp;
	/// <summary>
	/// Experience needed for the next level; Exp_Add subtracts it at each level-up.
	/// </summary>
	public int needExp;

	public int hp;//これが現在ＨＰであり、平常値ではない。ＨＰの増加封印などがあるため
	public int hpMaxReal;
	public int hpMaxRev;

	public int costReal;	//コストはユーザーの固定値+
	public int costRev;		//一時的なCOSTの上下分　学習コンピュータ・COST2倍スキルなど

	// 猫保持コレクション.
	public List<long> party;
	/// <summary>
	/// Position in this list is each placed cat's palaceIndex, just as a cat's partyIndex is its
	/// position in party, where 0 marks an empty slot.
	/// </summary>
	public List<stPalace> palace;
	
	/// <summary>
	/// Fixed-length list of item uids with 0 for empty; the same uid may fill several slots up to
	/// its owned count.
	/// </summary>
	public List<long> itemBox;
	/// <summary>
	/// Keyed by cat uid; holds both full cats and fragments, and Cat_Add merges a new cat into an
	/// owned one with the same charID.
	/// </summary>
	public Dictionary<long, NCat> cats;//＊キーの猫のかけらはカケラで登録する？
    
	/// <summary>
	/// Cats created since the last successful Temporary_Send.
	/// </summary>
	public List<NCat> m_TemporaryCats;
	
	public Dictionary<long, NItem> items;
	/// <summary>
	/// Items that did not fit in items or in their stack; Item_Add sends them here.
	/// </summary>
	public List<NItem> m_ItemWarehouse;
	
	/// <summary>
	/// Items created with the server flag since the last successful Temporary_Send.
	/// </summary>
	public List<NItem> m_TemporaryItems;
    
	/// <summary>
	/// Indexed by map number; areaOpenInfo and areaClearCount are indexed by map, then area.
	/// </summary>
	public List<MapTable.eMAPSTAT> mapOpenInfo;
	public List<List<MapTable.eAREASTAT>> areaOpenInfo;
	public List<List<int>> areaClearCount;
	
	public List<int> magazine;

    //! 着けてた機能を保持できないので, フラグ方式に変えます.
    public UInt64 feauture;

	//! バッジ.
	private long	badgeAccepted;
    /// <summary>
    /// Bit set of achievement numbers, 64 per word; badgeAccepted is the single 64-bit set used by
    /// the Badge methods.
    /// </summary>
    public UInt64[] achievement;
}

/// <summary>
/// Party totals returned by PartyStatus_Get.
/// </summary>
[System.Serializable]
public class stPartyStatus
{
    public int hpMax;
    public int attack;
    public int guard;
    public int cost;
};

/// <summary>
/// One palace slot: its cat uid (0 when empty), grade, last coin time, last election voted in, and
/// any build in progress.
/// </summary>
[System.Serializable]
public class stPalace
{
    public long			catUid;//猫のUID
    public int			grade;
	public long			lastGetCoinUnixTime;
    public long         lastElectionUID;

    /// <summary>
    /// CatClear leaves grade alone, so the grade is set after it.
    /// </summary>
    public stPalace( int p_nGrade )
    {
        CatClear();
        grade = p_nGrade;
    }

    public bool isEmpty
    {
        get {
            return (catUid == 0);
        }
    }

    public void CatClear()
    {
        catUid = 0;
		lastGetCoinUnixTime = 0;
        // -1 means no election recorded, so BonusVote_Get pays the bonus for any election uid
        // other than -1.
        lastElectionUID = -1;
    }

    public void CatSet(NCat p_NCat)
    {
        // Only the slot side is written; PalaceSlot_Set sets the cat's palaceIndex.
        catUid = p_NCat.uid;
    }

    // 建築（グレードアップ）. 完了時刻 0 は建築していない
    public long         buildFinishTime;

    public bool isBuilding() { return buildFinishTime != 0; }

    // 次のグレードに値段があれば建てられる
    public bool canBuild()
    {
        // Example: at grade 2 the prices for grade 3 are read; if the diamond or coin price is
        // above 0 and no build is running, a build can start.
        return !isBuilding() && (def.instance.etcTable.table["PALACE_UPGRADE_PRICE_DIA"].Int(grade + 1) > 0 || def.instance.etcTable.table["PALACE_UPGRADE_PRICE_COIN"].Int(grade + 1) > 0);
    }

    // 建築時間 0 ならすぐ完成
    public void buildStart(out int p_nHour)
    {
        p_nHour = def.instance.etcTable.table["PALACE_UPGRADE_TIME"].Int(grade + 1);
        // The finish time is now plus the hours in seconds, so 2 hours gives now + 7200; with 0 or
        // fewer hours the grade rises at once and the finish time goes back to 0.
        buildFinishTime = GameUtils.UnixTime() + p_nHour * 3600L;
        if (p_nHour <= 0) buildFinish();
    }

    public void buildFinish()
    {
        grade++;
        buildFinishTime = 0;
    }
}
