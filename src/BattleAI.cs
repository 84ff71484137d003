/*
 * Picks a battle action for one fighter by walking its AI rule table in order and returning the
 * first rule that qualifies, along with a target bitmask. Fighters are addressed by their index in
 * the work list: enemies come first, and players start at p_nPlayerWorkStart. Sets of fighters
 * pass between methods as int masks with one bit per index. For each rule, CheckCategory and
 * CheckCondition narrow the mask through up to three category and condition pairs, CheckRate rolls
 * the rule's percentage, CheckTarget and CheckFilter turn the survivors into the final targets,
 * and CheckWorkFlag updates the acting fighter's turn counter and flags. Random picks for status
 * skills record the chosen fighters through CondActiveExpectValue_Set, and fighters with a nonzero
 * expected value for that status are skipped by later picks.
 */
using System.Collections.Generic;
using UnityEngine;
using obvitro.consts;

public class BattleAI : AITable
{
    /// <summary>
    /// Tag passed to TADebug.LogError for both errors this class logs.
    /// </summary>
    private static string eTAG = "BattleAI";

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Rolls a percentage. Random.Range with int bounds excludes the upper bound, so nRdm is 1 to
    /// 100, and a rate of 30 passes on rolls 1 to 30, that is 30 times in 100. A rate of 0 or less
    /// never passes, and 100 or more always does.
    /// </summary>
    private static bool CheckRate(int p_nRate)
    {
        int nRdm = UnityEngine.Random.Range(1, 101);
        if (p_nRate >= nRdm)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// バトルのAIを実行
    /// </summary>
    /// <param name="p_WorkList"></param>
    /// <param name="p_AIList"></param>
    /// <param name="p_nWorkIndex"></param>
    /// <returns></returns>
    public static Result BattleAI_Exec(int p_nWorkIndex, List<AIData> p_AIList, List<BattleCharWork> p_WorkList, int p_nPlayerWorkStart, scn_Battle p_Scene)
    {
        // Result returned when no rule fires: action NONE, target 0, no parameter.
        Result sRet = Result.Init(eAIAct.NONE, 0, null);

        int nIndexFlag = -1;//抽出したターゲットが一つもいなかったら０になる

        int nWorkCnt = p_WorkList.Count;
        // Rules are tried in list order. The first one that passes its conditions and its rate
        // roll wins, and later rules are not looked at.
        foreach (AIData aisIt in p_AIList)
        {
            // An exception from any step is logged with the rule's ID, and the loop moves on to
            // the next rule. Examples are a Rate that int.Parse cannot read, or an empty candidate
            // list in the random filter.
            try
            {

                // Starting with all 32 bits set lets the first category mask pass through the AND
                // unchanged.
                nIndexFlag = -1;

                eAICat[] eAICatArray = new eAICat[3] { aisIt.Cat0, aisIt.Cat1, aisIt.Cat2 };
                eAICond[] eAICondArray = new eAICond[3] { aisIt.Cond0, aisIt.Cond1, aisIt.Cond2 };
                int[] nAICondValueArray = new int[3] { aisIt.Val0, aisIt.Val1, aisIt.Val2 };
                // Each pair narrows the set left by the previous one: the mask is ANDed with the
                // pair's category, then fighters failing the condition are cleared. Example: a
                // category mask of 0b0110 with a condition that keeps only index 2 leaves 0b0100
                // for the next pair.
                for (int nPos = 0; nPos < 3; ++nPos)
                {
                    //カテゴリチェック
                    int nCatResult_Flag = 0;
                    nCatResult_Flag = CheckCategory(p_nWorkIndex, eAICatArray[nPos], p_WorkList, p_nPlayerWorkStart, p_Scene);
                    //許可条件チェック
                    nIndexFlag = CheckCondition(nIndexFlag & nCatResult_Flag, p_nWorkIndex, eAICondArray[nPos], nAICondValueArray[nPos], p_WorkList);
                    // Once no fighter is left, the remaining pairs cannot add any back, so they
                    // are skipped.
                    if (nIndexFlag == 0)
                        break;
                }

                if (nIndexFlag != 0)//抽出できたら確率チェック
                {
                    int nRate = int.Parse(aisIt.Rate);

                    // A failed roll moves on to the next rule instead of ending the search, so a
                    // low-rate rule falls through to the entries below it.
                    if (!CheckRate(nRate))
                    {
                        continue;
                    }

                    int nTarget = 0;//ターゲットの値を全て足したもの

                    //ターゲットに使えるキャラをチェック
                    nTarget = CheckTarget(nIndexFlag, p_nWorkIndex, aisIt, p_WorkList, p_nPlayerWorkStart, p_Scene);

                    //フラグの抽出
                    CheckWorkFlag(aisIt, p_WorkList[p_nWorkIndex]);

                    // The target mask comes from CheckTarget, and the acting fighter's counters
                    // were already updated by CheckWorkFlag. The rule fires even when that mask is
                    // 0, and the check below then reports it.
                    sRet = Result.Init(aisIt.Action, nTarget, aisIt.AParam);
                    break;
                }
            }
            catch
            {
                TADebug.LogError(eTAG, "BattleAI_Exec CheckError ID:" + aisIt.ID);
            }

        }

        // Only the target mask is tested, so this is logged both when no rule fired and when the
        // firing rule's targets were filtered down to nothing.
        if (sRet.target == 0)
        {
            TADebug.LogError(eTAG, "全てのＡＩが当てはまりませんでした");
        }

        return sRet;
    }

    /// <summary>
    /// Outcome of BattleAI_Exec: the action to take, its parameter string from the rule, and a
    /// bitmask of target work indices.
    /// </summary>
    public class Result
    {
        public eAIAct action;
        public string param;
        /// <summary>
        /// If bit i is set, the fighter at work index i is targeted.
        /// </summary>
        public int target;

        public static Result Init(eAIAct p_Action, int p_Target, string p_AParam)
        {
            Result sRet = new Result
            {
                action = p_Action,
                param = p_AParam,
                target = p_Target
            };
            return sRet;
        }
    }


    /// <summary>
    /// Draws up to a given number of distinct fighters at random from the mask p_nTarget and
    /// returns them as a new mask. A count of 0 takes the count from the skill's Effect_value. When
    /// p_Cond names a status, some candidates are dropped first: those already expected to get it,
    /// those with NCat.isConditionWorst, and those asleep, stoned or reel-sealed. Each fighter
    /// drawn is then marked, so a later draw for the same status skips it.
    /// </summary>
    private static int Random_GetIndex(scn_Battle p_Scene, int p_nTarget, SkillTable.Data p_SkillData, int p_nTargetCount = 0, List<BattleCharWork> p_WorkList = null, BattleCharWork.eCOND p_Cond = BattleCharWork.eCOND.None)
    {
        List<int> targetList = FromBinaryToList.Comvert(p_nTarget, 32);
        //ターゲット決定
        List<int> randomList = new List<int>();

        int rdmCnt = 0;
        //数が指定されていなかったら

        if (p_nTargetCount == 0)
        {
            // int.Parse throws on an unreadable Effect_value, and the exception reaches the
            // per-rule catch in BattleAI_Exec.
            rdmCnt = int.Parse(p_SkillData.Effect_value);
        }
        else
        {
            rdmCnt = p_nTargetCount;
        }
        //精密なランダム抽出

        //先に抽出候補から除外しておく
        if (p_Cond != BattleCharWork.eCOND.None)
        {
            // A copy is used so entries can be removed while the loop below still indexes the
            // unchanged targetList.
            List<int> exclusionList = new List<int>();
            foreach (int targetIt in targetList)
            {
                exclusionList.Add(targetIt);
            }

            for (int i = 0; i < targetList.Count; ++i)
            {
                int workIndex = targetList[i];
                BattleCharWork work = p_WorkList[workIndex];
                if (work.condActiveExpectValue[(int)p_Cond] != 0)
                {
                    exclusionList.Remove(workIndex);
                    continue;
                }
                if (work.NCat.isConditionWorst)
                {
                    exclusionList.Remove(workIndex);
                    continue;
                }
                if (work.isSleep || work.isStone || work.isReelSealed)
                {
                    exclusionList.Remove(workIndex);
                    continue;
                }
            }

            targetList = exclusionList;

            // Returns an empty mask at once when every candidate was excluded.
            if (targetList.Count == 0)
            {
                return 0;
            }
        }

        // Draws without replacement: each pick is removed, so no fighter is chosen twice. The loop
        // stops early when fewer candidates than rdmCnt remain. Example: candidates {4, 5, 6} with
        // rdmCnt 5 yield all three.
        for (int i = 0; i < rdmCnt && targetList.Count > 0; ++i)
        {
            int targetCnt = targetList.Count;
            int rdm = UnityEngine.Random.Range(0, targetCnt);
            int workIndex = targetList[rdm];

            randomList.Add(workIndex);

            targetList.RemoveAt(rdm);
        }

        //シーン側の値を変えたら

        if (p_Cond != BattleCharWork.eCOND.None)
        {

            // Sets each chosen fighter's expected value for this status to 1.0 on the shared work
            // objects. The exclusion step above reads this value on later calls.
            foreach (int targetIt in randomList)
            {
                BattleCharWork work = p_WorkList[targetIt];
                work.CondActiveExpectValue_Set(p_Cond, 1.0f);
            }
        }

        int nRet = FromListToBinary.Comvert(randomList);

        return nRet;
    }

    /// <summary>
    /// カテゴリーチェック
    /// </summary>
    /// <param name="p_Categoryt"></param>
    /// <param name="p_WorkList"></param>
    /// <returns></returns>
    private static int CheckCategory(int p_nWorkIndex, eAICat p_Category, List<BattleCharWork> p_WorkList, int p_nPlayerWorkStart, scn_Battle p_Scene)
    {
        // Builds the candidate mask for one rule category. Enemy indices run from 0 to
        // p_nPlayerWorkStart - 1, and player indices from there to the end of the work list. The &
        // 0x1F matches how C# masks an int shift count, so a mask holds at most 32 distinct
        // fighters, and index 32 would land on bit 0.
        int nRet_Flag = 0;
        switch (p_Category)
        {
            // Every fighter in the work list, alive or not.
            case eAICat.NONE:
                {
                    int nCnt = p_WorkList.Count;
                    for (int i = 0; i < nCnt; ++i)
                    {
                        nRet_Flag |= 1 << (i & 0x1F);
                    }
                }
                break;
            case eAICat.ME:
                // Only the acting fighter's own bit.
                nRet_Flag |= 1 << (p_nWorkIndex & 0x1F);
                break;
            // All player indices, with no life check, unlike E_PARTY.
            case eAICat.P_PARTY:
                int nPlayerTop = p_nPlayerWorkStart;
                int nPlayerTail = p_WorkList.Count;
                for (int i = nPlayerTop; i < nPlayerTail; ++i)
                {
                    nRet_Flag |= 1 << (i & 0x1F);
                }
                break;
            case eAICat.E_PARTY:
                int nEnemeyTop = 0;
                int nEnemyTail = p_nPlayerWorkStart;
                for (int i = nEnemeyTop; i < nEnemyTail; ++i)
                {
                    // Enemy work indices line up with positions in the scene's enemyCharList,
                    // which is read directly for the live flag.
                    EnemyBattle eb = p_Scene.enemyCharList[i];
                    //生きてるやつのみ
                    if (eb.isLive == false)
                    {
                        continue;
                    }
                    nRet_Flag |= 1 << (i & 0x1F);
                }
                break;
            case eAICat.ATTACKER:
                break;
            case eAICat.HEALER:
                break;
            case eAICat.SUPPORTER:
                break;
            case eAICat.BOSS:
                break;
            case eAICat.CAT:
                break;
        }
        return nRet_Flag;
    }

    /// <summary>
    /// 条件チェック
    /// </summary>
    /// <param name="p_Categoryt"></param>
    /// <param name="p_WorkList"></param>
    /// <returns></returns>
    private static int CheckCondition(int p_nFlag, int p_nWorkIndex, eAICond p_Condition, int p_nValue, List<BattleCharWork> p_WorkList)
    {
        // Clears the bit of each candidate in p_nFlag that fails the condition and returns the
        // bits that remain.
        int nRet = p_nFlag;
        // An empty set stays empty, so the loop is skipped.
        if (nRet == 0)
        {
            return nRet;
        }

        int nList = p_WorkList.Count;
        for (int i = 0; i < nList; ++i)
        {
            // Fighters not in the set are not evaluated.
            if ((nRet & (1 << i)) == 0)
            {
                continue;
            }

            BattleCharWork workIt = p_WorkList[i];

            bool bResult = false;

            switch (p_Condition)
            {
                case eAICond.NONE:
                    {
                        bResult = true;
                    }
                    break;
                // The HP threshold is a percentage of max HP, and the comparison includes it.
                // Example: hpMax 200 and p_nValue 30 give 60, so hp 60 passes J_HP_LESS and hp 61
                // does not.
                case eAICond.J_HP_LESS:
                    if (workIt.hp <= (workIt.hpMax * (p_nValue / 100f)))
                    {
                        bResult = true;
                    }
                    break;
                case eAICond.J_HP_GREATER:
                    if (workIt.hp >= (workIt.hpMax * (p_nValue / 100f)))
                    {
                        bResult = true;
                    }
                    break;
                // The turn and flag conditions (C_*) read the acting fighter's own counters and
                // can keep only its own bit. They clear every other candidate.
                case eAICond.C_TURN_LESS:
                    if ((i == p_nWorkIndex) && p_WorkList[p_nWorkIndex].workGet((int)BattleCharWork.eAIx.AICOUNT) <= p_nValue)
                    {
                        bResult = true;
                    }
                    break;
                case eAICond.C_TURN:
                    if ((i == p_nWorkIndex) && p_WorkList[p_nWorkIndex].workGet((int)BattleCharWork.eAIx.AICOUNT) == p_nValue)
                    {
                        bResult = true;
                    }
                    break;
                case eAICond.C_TURN_GREATER:
                    if ((i == p_nWorkIndex) && p_WorkList[p_nWorkIndex].workGet((int)BattleCharWork.eAIx.AICOUNT) >= p_nValue)
                    {
                        bResult = true;
                    }
                    break;
                case eAICond.C_FLAGA:
                    if ((i == p_nWorkIndex) && p_WorkList[p_nWorkIndex].workGet((int)BattleCharWork.eAIx.AIFLAG_0) == p_nValue)
                    {
                        bResult = true;
                    }
                    break;
                case eAICond.C_FLAGB:
                    if ((i == p_nWorkIndex) && p_WorkList[p_nWorkIndex].workGet((int)BattleCharWork.eAIx.AIFLAG_1) == p_nValue)
                    {
                        bResult = true;
                    }
                    break;
                case eAICond.C_FLAGC:
                    if ((i == p_nWorkIndex) && p_WorkList[p_nWorkIndex].workGet((int)BattleCharWork.eAIx.AIFLAG_2) == p_nValue)
                    {
                        bResult = true;
                    }
                    break;
                case eAICond.C_FLAGD:
                    if ((i == p_nWorkIndex) && p_WorkList[p_nWorkIndex].workGet((int)BattleCharWork.eAIx.AIFLAG_3) == p_nValue)
                    {
                        bResult = true;
                    }
                    break;
                // Status checks go through isMatching: p_nValue 0 keeps fighters without the
                // status, and any other value keeps those with it.
                case eAICond.S_POISON:
                    bResult = isMatching(workIt.isPoison, p_nValue);
                    break;
                case eAICond.S_SLEEP:
                    bResult = isMatching(workIt.isSleep, p_nValue);
                    break;
                case eAICond.S_STONE:
                    bResult = isMatching(workIt.isStone, p_nValue);
                    break;
                // S_SOME ignores p_nValue and keeps any fighter that is poisoned, asleep or
                // stoned.
                case eAICond.S_SOME:
                    if (workIt.isPoison || workIt.isSleep || workIt.isStone)
                    {
                        bResult = true;
                    }
                    break;
                case eAICond.P_ATTACK:
                    bResult = isMatching(workIt.isAttackUp, p_nValue);
                    break;
                case eAICond.P_GUARD:
                    bResult = isMatching(workIt.isGuardUp, p_nValue);
                    break;
                case eAICond.P_PERFECTGUARD:
                    bResult = isMatching(workIt.isPerfectGuard, p_nValue);
                    break;
                case eAICond.P_CHOUHATSU:
                    bResult = isMatching(workIt.isChouhatsu, p_nValue);
                    break;
                case eAICond.P_TAME:
                    bResult = isMatching(workIt.isTame, p_nValue);
                    break;
                // P_SOME also counts isAvoidUp, which has no condition of its own here, and it
                // ignores p_nValue.
                case eAICond.P_SOME:
                    if (workIt.isAttackUp || workIt.isGuardUp || workIt.isAvoidUp || workIt.isPerfectGuard || workIt.isChouhatsu || workIt.isTame)
                    {
                        bResult = true;
                    }
                    break;
                case eAICond.J_POWUPNUM:
                    break;
            }

            // A case that leaves bResult false removes the fighter from the set.
            if (!bResult)
            {
                nRet &= ~(1 << (i & 0x1F));
            }
        }

        return nRet;

    }

    /// <summary>
    /// Applies the fired rule's five work operations to the acting fighter: WC goes to its turn
    /// counter AICOUNT, and W0 to W3 go to AIFLAG_0 to AIFLAG_3. The C_* conditions compare these
    /// values on later turns, so this is where a rule advances its own turn count or sets flags.
    /// </summary>
    private static void CheckWorkFlag(AIData p_AI_Data, BattleCharWork p_Work)
    {
        // The array initializers below list five entries, and C# requires a constant array size to
        // equal that count. This line therefore only compiles when AICOUNT to AIFLAG_3 span
        // exactly five values.
        const int nCnt = (int)BattleCharWork.eAIx.AIFLAG_3 - (int)BattleCharWork.eAIx.AICOUNT + 1;
        eAIWork[] eAIVerArray = new eAIWork[nCnt] { p_AI_Data.WC, p_AI_Data.W0, p_AI_Data.W1, p_AI_Data.W2, p_AI_Data.W3 };
        int[] nIdxArray = new int[nCnt] { (int)BattleCharWork.eAIx.AICOUNT, (int)BattleCharWork.eAIx.AIFLAG_0, (int)BattleCharWork.eAIx.AIFLAG_1, (int)BattleCharWork.eAIx.AIFLAG_2, (int)BattleCharWork.eAIx.AIFLAG_3 };
        for (int i = 0; i < nCnt; ++i)
        {
            int nIdx = nIdxArray[i];
            switch (eAIVerArray[i])
            {
                case eAIWork.NONE:
                    break;
                // CLEAR and MINUS_ZERO both store 0, and PLUS_ONE stores 1 whatever the old value.
                // PLUS1 and MINUS1 step the stored value. Example: a counter at 3 becomes 4 with
                // PLUS1 and 1 with PLUS_ONE.
                case eAIWork.CLEAR:
                    p_Work.workSet(nIdx, 0);
                    break;
                case eAIWork.PLUS1:
                    {
                        int nValue = p_Work.workGet(nIdx) + 1;
                        p_Work.workSet(nIdx, nValue);
                    }
                    break;
                case eAIWork.MINUS1:
                    {
                        int nValue = p_Work.workGet(nIdx) - 1;
                        p_Work.workSet(nIdx, nValue);
                    }
                    break;
                case eAIWork.PLUS_ONE:
                    {
                        p_Work.workSet(nIdx, 1);
                    }
                    break;
                case eAIWork.MINUS_ZERO:
                    p_Work.workSet(nIdx, 0);
                    break;
                case eAIWork.SUICIDE:
                    break;
            }
        }
    }

    /// <summary>
    /// Turns the set that passed the rule's conditions into the final targets, according to the
    /// rule's Target string. An empty string keeps that set, and "自分" keeps only the acting fighter
    /// if it is in the set; neither applies the filter. The other named targets rebuild the set
    /// from scratch, ignoring the conditions, then pass it through CheckFilter. An unknown string
    /// returns the condition set unchanged.
    /// </summary>
    private static int CheckTarget(int p_nFlag, int p_nWorkIndex, AIData p_AI_Data, List<BattleCharWork> p_WorkList, int p_nPlayerWorkStart, scn_Battle p_Scene)
    {
        int nRet_Flag = p_nFlag;
        switch (p_AI_Data.Target)
        {
            case "":
                {
                }
                break;
            case "自分":
                {
                    nRet_Flag &= (1 << (p_nWorkIndex & 0x1F));
                }
                break;
            case "プレイヤー":
                {
                    int nCnt = p_WorkList.Count;
                    int nResult = 0;
                    // Same player range as the "全プレイヤー" case below.
                    for (int i = p_nPlayerWorkStart; i < nCnt; ++i)
                    {
                        nResult |= 1 << (i & 0x1F);
                    }
                    nRet_Flag = CheckFilter(p_Scene, nResult, p_nWorkIndex, p_AI_Data, p_WorkList, p_nPlayerWorkStart);
                }
                break;
            case "カテゴリ０[T]":
                {
                    // Recomputes the first category's mask, so conditions applied to it earlier do
                    // not narrow it here.
                    int nResult = CheckCategory(p_nWorkIndex, p_AI_Data.Cat0, p_WorkList, p_nPlayerWorkStart, p_Scene);
                    nResult = CheckFilter(p_Scene, nResult, p_nWorkIndex, p_AI_Data, p_WorkList, p_nPlayerWorkStart);
                    nRet_Flag = nResult;
                }
                break;
            case "全プレイヤー":
                {
                    int nStart = p_nPlayerWorkStart;
                    int nEnd = p_WorkList.Count;
                    int nResult = 0;
                    for (int i = nStart; i < nEnd; ++i)
                    {
                        nResult |= 1 << (i & 0x1F);
                    }
                    nRet_Flag = nResult;
                    nRet_Flag = CheckFilter(p_Scene, nResult, p_nWorkIndex, p_AI_Data, p_WorkList, p_nPlayerWorkStart);
                }
                break;
            case "全モンスター":
                {
                    int nStart = 0;
                    int nEnd = p_nPlayerWorkStart;
                    int nResult = 0;
                    for (int i = nStart; i < nEnd; ++i)
                    {
                        // Only living enemies are candidates, as in the E_PARTY category.
                        EnemyBattle eb = p_Scene.enemyCharList[i];
                        //生きてるやつのみ
                        if (eb.isLive == false)
                        {
                            continue;
                        }
                        nResult |= 1 << (i & 0x1F);
                    }

                    nRet_Flag = nResult;

                    nRet_Flag = CheckFilter(p_Scene, nResult, p_nWorkIndex, p_AI_Data, p_WorkList, p_nPlayerWorkStart);
                }
                break;

        }



        return nRet_Flag;
    }

    /// <summary>
    /// Narrows a target mask by the rule's TFilter. An empty filter keeps the mask, "ランダム" picks at
    /// random, and the two HP filters keep the single fighter with the lowest or highest HP
    /// percentage. An unknown filter string returns the mask unchanged.
    /// </summary>
    private static int CheckFilter(scn_Battle p_Scene, int p_nFlag, int p_nWorkIndex, AIData p_AI_Data, List<BattleCharWork> p_WorkList, int p_nPlayerWorkStart)
    {
        int nRet_Flag = p_nFlag;
        switch (p_AI_Data.TFilter)
        {
            case "":
                {
                }
                break;
            case "ランダム":
                {
                    List<int> tempList = FromBinaryToList.Comvert(nRet_Flag, 32);
                    int nRdmCnt = 1;

                    // The rule's AParam is looked up by name in the enemy skill table. Only the
                    // three status skills named below change how the random pick works.
                    SkillTable ss = def.instance.eskillTable;

                    if (ss.tableByName.ContainsKey(p_AI_Data.AParam))
                    {
                        var skillDataIt = ss.tableByName[p_AI_Data.AParam];
                        string sName = skillDataIt.Name;


                        BattleCharWork.eCOND eSelectActivateCond = BattleCharWork.eCOND.None;

                        switch (sName)
                        {
                            // The reel-seal skills may hit several fighters, with the count taken
                            // from the skill's Effect_value. Sleep and stone attacks pick one
                            // fighter.
                            case "リール封印　Lv1":
                            case "リール封印　Lv2":
                            case "リール封印　Lv3":
                                eSelectActivateCond = BattleCharWork.eCOND.ReelSealed;
                                nRdmCnt = int.Parse(skillDataIt.Effect_value);
                                break;
                            case "眠り攻撃":
                                eSelectActivateCond = BattleCharWork.eCOND.Sleep;
                                break;
                            case "石化攻撃":
                                eSelectActivateCond = BattleCharWork.eCOND.Stone;
                                break;
                        }

                        if (eSelectActivateCond != BattleCharWork.eCOND.None)
                        {
                            // Status skills use the excluding draw, so fighters already under that
                            // status, or already picked for it, are skipped.
                            nRet_Flag = Random_GetIndex(p_Scene, nRet_Flag, skillDataIt, nRdmCnt, p_WorkList, eSelectActivateCond);
                            return nRet_Flag;
                        }
                    }

                    // This loop is reached only with nRdmCnt still 1, since the one path that
                    // raises it returns above, so the mask is cut to one random set bit. With an
                    // empty candidate list, Random.Range(0, 0) returns 0 and the index throws,
                    // which the per-rule catch in BattleAI_Exec handles.
                    for (int i = 0; i < nRdmCnt; ++i)
                    {
                        int nMin = tempList.Count;
                        int nRdmIdx = UnityEngine.Random.Range(0, nMin);
                        int nValue = tempList[nRdmIdx];
                        nRet_Flag &= (1 << (nValue & 0x1F));
                    }
                }
                break;
            case "最小ＨＰ":
                {
                    int nValue = 0;
                    // Starts above any percentage, so the first candidate is always taken and a
                    // later fighter only replaces the choice when strictly below.
                    int nHp = int.MaxValue;

                    foreach (BattleCharWork workIt in p_WorkList)
                    {
                        // Candidates are matched by joinWorkIndex, not by position in the list.
                        if ((nRet_Flag & (1 << workIt.joinWorkIndex)) != 0)
                        {
                            // HP is compared as a floored whole percentage. Fighters within the
                            // same percent tie, and the earlier one in list order stays chosen.
                            int nTempHp = Mathf.FloorToInt((workIt.hp / workIt.hpMax) * 100f);
                            if (nHp > nTempHp)
                            {
                                nHp = nTempHp;
                                nValue = workIt.joinWorkIndex;
                            }
                        }
                    }
                    nRet_Flag &= (1 << (nValue & 0x1F));
                }
                break;
            case "最大ＨＰ":
                {
                    int nValue = 0;
                    // Because nHp starts at 0 and the comparison is strict, a fighter at 0% never
                    // replaces the choice. If no candidate is above 0%, nValue stays 0 and only
                    // bit 0 can survive the AND.
                    int nHp = 0;

                    foreach (BattleCharWork workIt in p_WorkList)
                    {
                        if ((nRet_Flag & (1 << workIt.joinWorkIndex)) != 0)
                        {
                            int nTempHp = Mathf.FloorToInt((workIt.hp / workIt.hpMax) * 100f);
                            if (nHp < nTempHp)
                            {
                                nHp = nTempHp;
                                nValue = workIt.joinWorkIndex;

                            }
                        }
                    }
                    nRet_Flag &= (1 << (nValue & 0x1F));
                }
                break;
        }

        return nRet_Flag;
    }

    /// <summary>
    /// Treats p_nValue as the wanted state: 0 asks for the flag to be false, and any other value
    /// asks for it to be true. Example: isMatching(true, 2) is true, and isMatching(true, 0) is
    /// false.
    /// </summary>
    private static bool isMatching(bool p_bFlag, int p_nValue)
    {
        if (p_nValue == 0 && !p_bFlag)
        {
            return true;
        }
        if (p_nValue != 0 && p_bFlag)
        {
            return true;
        }
        return false;
    }
}
