/*
 * Produces the battle log lines for one character's status conditions as Unity coroutines.
 * BattleMessage_StateRelease either announces one given condition, or scans every condition for
 * turn counters that have reached 1 and announces each in turn. For each condition it hands off to
 * BattleMessage_StateSkill. That coroutine picks a localized text from the condition and from
 * whether the condition starts or ends, writes it into the shared MessageData, removes that
 * condition's passive effect and waits for BattleMessage's label update. Both coroutines read the
 * character's state through work and mostly read the display name through charInfo, so both fields
 * must be set before either runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseBattle : MonoBehaviour
{
    /// <summary>キャラクタID</summary>
    public int charID;

    /// <summary>リーチランク</summary>
    public int reelRank;

    /// <summary>キャラクタ情報</summary>
    public CharTable.Data charInfo;

    /// <summary>
    /// Per-character battle state read by both coroutines: condition turn counters, the attack and
    /// guard up/down flags, and joinWorkIndex, which is compared with the scene's first cat index
    /// to tell the player side from the enemy side.
    /// </summary>
    public BattleCharWork work;

    /// <summary>キャラクタ情報</summary>
    public BattleCharWork[] workBuf = new BattleCharWork[3];


    //状態異常ダメージ、状態異常解放
    public IEnumerator BattleMessage_StateRelease(scn_Battle p_Scene, BattleMessage.MessageData p_Message, bool p_bEnd, BattleCharWork.eCOND p_Cond, Action<BattleCharWork.eCOND> p_CallBack, int p_nParam = 0)
    {
        // With a condition given, only that one is announced, and p_nParam is passed through so
        // AttackUp and GuardUp can choose between up and down text.
        if (p_Cond != BattleCharWork.eCOND.None)
        {
            yield return StartCoroutine(BattleMessage_StateSkill(p_Message, p_Cond, p_Scene.nCatWorkStart, p_bEnd, p_nParam: p_nParam));
        }
        else
        {
            // With None, every condition from Poison up to but not including MAX is checked, so
            // the enum order sets the message order. p_nParam is not forwarded here, so starting
            // texts for AttackUp and GuardUp would see 0; ending texts use the work flags instead.
            for (int i = (int)BattleCharWork.eCOND.Poison; i < (int)BattleCharWork.eCOND.MAX; i++)
            {
                BattleCharWork.eCOND a_Cond = (BattleCharWork.eCOND)i;
                // A counter equal to 1 in either the active-turn or the item-turn count selects
                // the condition. Example: Sleep with condActiveTurn 1 and condItemTurn 0 is
                // announced; with 2 and 0 it is skipped.
                if (work.condActiveTurn_Get(a_Cond) == 1 || work.condItemTurn_Get(a_Cond) == 1)
                {
                    // When this character is on the player side (joinWorkIndex at or past
                    // nCatWorkStart), poison is cleared from every cat in catWorkList, not just
                    // this one, before the message plays.
                    if (work.joinWorkIndex >= p_Scene.nCatWorkStart && a_Cond == BattleCharWork.eCOND.Poison)
                    {
                        foreach (BattleCharWork a_Cat in p_Scene.catWorkList)
                        {
                            a_Cat.CondActive_Init(BattleCharWork.eCOND.Poison);
                            a_Cat.PassiveEffect_Destroy(BattleCharWork.eCOND.Poison);
                        }
                    }

                    // Each message is awaited before the loop continues, so several expiring
                    // conditions are shown one after another.
                    yield return StartCoroutine(BattleMessage_StateSkill(p_Message, a_Cond, p_Scene.nCatWorkStart, p_bEnd));
                }
            }
        }
    }

    public IEnumerator BattleMessage_StateSkill(BattleMessage.MessageData p_Message, BattleCharWork.eCOND p_Cond, int p_nPlayerWorkStart, bool p_bEnd, int p_nParam = 0)
    {
        // None produces no message and leaves the passive effect in place.
        if (p_Cond == BattleCharWork.eCOND.None)
        {
            yield break;
        }

        string a_Text = string.Empty;
        // Conditions not listed here fall to default and end silently. Listed conditions leave
        // a_Text empty for phases they do not cover, and that case is caught after the switch.
        switch (p_Cond)
        {
            //毒
            case BattleCharWork.eCOND.Poison:
                // Poison, Sleep, Stone and ReelSealed only have an ending text, so a start call
                // for them reaches the empty-text check.
                if (p_bEnd)
                {
                    // Player-side poison uses a text with no name, while enemy-side poison passes
                    // the name from work.charInfo.
                    if (work.joinWorkIndex >= p_nPlayerWorkStart)
                    {
                        a_Text = string.Format(Localization.Get("player_expire_poison"));
                    }
                    else
                    {
                        a_Text = string.Format(Localization.Get("enemy_expire_poison"), work.charInfo.DispName);
                    }
                }
                break;

            //睡眠
            case BattleCharWork.eCOND.Sleep:
                if (p_bEnd)
                {
                    a_Text = string.Format(Localization.Get("expire_sleep"), charInfo.DispName);
                }
                break;

            //石化
            case BattleCharWork.eCOND.Stone:
                if (p_bEnd)
                {
                    a_Text = string.Format(Localization.Get("expire_stone"), charInfo.DispName);
                }
                break;

            //リール封印
            case BattleCharWork.eCOND.ReelSealed:
                if (p_bEnd)
                {
                    a_Text = string.Format(Localization.Get("expire_reelseal"), charInfo.DispName);
                }
                break;

            //攻撃ＵＰ
            case BattleCharWork.eCOND.AttackUp:
                // On start, the sign of p_nParam picks up or down text, and 0 yields no text. On
                // end, the work flags decide, and with neither flag set the generic negation text
                // is used.
                if (!p_bEnd)
                {
                    if (p_nParam > 0)
                    {
                        a_Text = string.Format(Localization.Get("attack_up"), charInfo.DispName);
                    }
                    else if (p_nParam < 0)
                    {
                        a_Text = string.Format(Localization.Get("attack_down"), charInfo.DispName);
                    }
                }
                else
                {
                    if(work.isAttackUp)
                    {
                        a_Text = string.Format(Localization.Get("expire_attack_up"), charInfo.DispName);
                    }
                    else if(work.isAttackDown)
                    {
                        a_Text = string.Format(Localization.Get("expire_attack_down"), charInfo.DispName);
                    }
                    else
                    {
                        a_Text = string.Format(Localization.Get("negation_effect"), charInfo.DispName);
                    }

                }
                break;

            //防御ＵＰ
            case BattleCharWork.eCOND.GuardUp:
                if (!p_bEnd)
                {
                    if (p_nParam > 0)
                    {
                        a_Text = string.Format(Localization.Get("guard_up"), charInfo.DispName);
                    }
                    else if (p_nParam < 0)
                    {
                        a_Text = string.Format(Localization.Get("guard_down"), charInfo.DispName);
                    }
                }
                else
                {
                    if(work.isGuardUp)
                    {
                        a_Text = string.Format(Localization.Get("expire_guard_up"), charInfo.DispName);
                    }
                    else if(work.isGuardDown)
                    {
                        a_Text = string.Format(Localization.Get("expire_guard_down"), charInfo.DispName);
                    }
                    else
                    {
                        a_Text = string.Format(Localization.Get("negation_effect"), charInfo.DispName);
                    }

                }
                break;

            //回復不可
            case BattleCharWork.eCOND.InvalidHeal:
                if (!p_bEnd)
                {
                    a_Text = string.Format(Localization.Get("invalid_heal"), charInfo.DispName);
                }
                else
                {
                    a_Text = string.Format(Localization.Get("expire_invalid_heal"), charInfo.DispName);
                }
                break;

            //見切り
            case BattleCharWork.eCOND.Hunbari:
                if (!p_bEnd)
                {
                    a_Text = string.Format(Localization.Get("withstand_attack"), charInfo.DispName);
                }
                else
                {
                    a_Text = string.Format(Localization.Get("expire_hunbari"), charInfo.DispName);
                }
                break;

            //反撃
            case BattleCharWork.eCOND.AttackRef:
                if (!p_bEnd)
                {
                    a_Text = string.Format(Localization.Get("attackreflect"), charInfo.DispName);
                }
                else
                {
                    a_Text = string.Format(Localization.Get("expire_attackreflect"), charInfo.DispName);
                }
                break;

            case BattleCharWork.eCOND.Drain:
                if (!p_bEnd)
                {
                    a_Text = string.Format(Localization.Get("drainattack"), charInfo.DispName);
                }
                else
                {
                    a_Text = string.Format(Localization.Get("expire_drainattack"), charInfo.DispName);
                }
                break;
            default:
                yield break;

        }

        // An empty text is logged, and the coroutine ends without touching the message or the
        // passive effect.
        if (String.IsNullOrEmpty(a_Text))
        {
            TADebug.LogError(string.Empty, string.Format("BattleMessage_StateSkill\tメッセージが設定されていません"));
            yield break;
        }

        p_Message.text = a_Text;
        // The condition's passive effect is removed in both the start and the end phase, after the
        // text has been set.
        work.PassiveEffect_Destroy(p_Cond);

        // Waits for the label to finish updating, so callers that yield on this coroutine resume
        // only once the message is shown.
        yield return StartCoroutine(BattleMessage.instance.LabelUpdate(p_Message));

    }

}
