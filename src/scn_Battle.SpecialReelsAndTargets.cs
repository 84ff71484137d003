/*
 * Runs the battle scene's special-reel events and the fever rush as Unity coroutines. It also has
 * helpers that show achievement-rate labels, put cat reels back to their default cells, build
 * action targets and report who is dead. SpecialReel_Exec and Fever_Exec share the scene's reel
 * state (m_nReelNo, m_bSpecialReel, m_bFever, the combo and command state). Each one forces reels
 * to stop, rewrites their cells or angles, and then resets that state before the reels spin again.
 * PlayerTarget_Check collects work indices for an action into a list and turns it into one int
 * through FromListToBinary.Comvert. Callers wait on nested coroutines with yield return
 * StartCoroutine, so each step finishes before the next one begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using obvitro.consts;
using System;

/// <summary>
/// Battleシーン
/// </summary>
public partial class scn_Battle : SceneBase
{
    /// <summary>
    /// キャラクター攻撃　達成率演出
    /// </summary>
    /// <param name="p_Pivot">left-top</param>
    /// <returns></returns>
    public IEnumerator ForCatRateAnim_ShowRateText(bool p_bAttack, string p_Text, Vector3 p_Pivot)
    {
        // Attack rates use yellow text and guard rates use green.
        Color aColor = ( p_bAttack ) ? Color.yellow : Color.green;

        // The label is parented to catField, so p_Pivot is read in that field's local space.
        battleLabel a_Label = battleLabel.Create(battleLabel.eFontType.CHARACTER,p_Text, p_Pivot, catField.transform, aColor);

        // The label starts at zero scale so the tween below makes it pop in, growing to 1.2.
        a_Label.transform.localScale = Vector3.zero;

        // The grow time goes through MessageWaitSeconds(0.2f), so it follows the player's
        // message-speed setting. The 1.75 s hold after it is fixed.
        iTween.ScaleTo(a_Label.gameObject, iTween.Hash("x", 1.2f, "y", 1.2f,
                                                        "time", PlayerInfo.instance.MessageWaitSeconds(0.2f),
                                                        "easetype", iTween.EaseType.easeOutQuad)
                                                        );
        yield return new WaitForSeconds(1.75f);
        // Shrinks the label back to zero. Only 0.1 s passes before Destroy, so a longer shrink
        // time is cut off by the destroy.
        iTween.ScaleTo(a_Label.gameObject, iTween.Hash("x", 00, "y", 00,
                                                        "time", PlayerInfo.instance.MessageWaitSeconds(0.2f),
                                                        "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(0.1f);
        Destroy(a_Label.gameObject);
    }
    /// <summary>
    /// キャラクター攻撃　達成率数値設定
    /// </summary>
    /// <param name="p_Label"></param>
    /// <param name="p_nSetValue"></param>
    /// <returns></returns>
    public void ForCatRateAnim_ActionLabelSet(bool p_bAttack, actionLabel p_Label, int p_nSetValue, Action p_CallBack)
    {
        // The colour tag is picked together with the icon, so the number reads red for attack and
        // green for defence.
        string a_Tag = string.Empty;

        if (p_bAttack)
        {
            // Plain assignment, not +=, so text left from an earlier rate is thrown away.
            p_Label.label.text = actionLabel.c_AttackIcon + actionLabel.c_TagSpace;
            a_Tag = actionLabel.c_RedTag;
        }
        else
        {
            p_Label.label.text = actionLabel.c_DefenceIcon + actionLabel.c_TagSpace;
            a_Tag = actionLabel.c_GreenTag;
        }

        // For example, an attack with 80 gives AttackIcon + TagSpace + RedTag + "80" + TagEnd.
        p_Label.label.text += (a_Tag + p_nSetValue.ToString() + actionLabel.c_TagEnd);
        
        // The animation runs in its own coroutine, so this method returns at once. p_CallBack runs
        // only when CatParamAnim calls its completion action, and the lambda calls it without a
        // null check.
        StartCoroutine(p_Label.CatParamAnim(() => { p_CallBack.Invoke(); }, 1));
    }
    /// <summary>
    /// プレイヤー攻撃アニメーション
    /// </summary>
    public IEnumerator PlayerAttackAnim()
    {

		float a_fMSpeed = PlayerInfo.instance.BattleMessageGet();
		bool a_bMessage = PlayerInfo.instance.IsMessage;

		Vector3 a_PivotPos = new Vector2(0f, 340f);
		// The pivot starts at y 340 and moves down by half the gap between the design screen
		// height and the UI root's manualHeight + 1. For example, a gap of 100 puts it at y 290.
		float a_fSub = def.c_ScreenSize.y - (PanelManager.instance.uiRoot.manualHeight + 1);
		a_PivotPos.y -= a_fSub / 2f;

		int a_nAtkRate = 0;

        //---------

        yield return StartCoroutine(CatRateAnimation_Exec(true, a_PivotPos, (p_nAtkRate) => { a_nAtkRate = p_nAtkRate; }));

        // Moves the pivot 50 units below the rate text.
        a_PivotPos.y += -50f;
        
        List<GameObject> a_RootList = new List<GameObject>();
    }
    /// <summary>
    /// プレイヤー防御アニメーション
    /// </summary>
    public IEnumerator PlayerGuardAnim()
    {
        float a_fMSpeed = PlayerInfo.instance.BattleMessageGet();
        bool a_bMessage = PlayerInfo.instance.IsMessage;

        // The guard pivot is fixed and gets no screen-height adjustment, unlike the attack pivot.
        Vector3 a_PivotPos = new Vector2(0f, -205f );

        int a_nGuardRate = 0;

        //---------

        yield return StartCoroutine(CatRateAnimation_Exec(false, a_PivotPos, (p_nGuardRate) => { a_nGuardRate = p_nGuardRate; }));

        // Moves the pivot 60 units below the rate text.
        a_PivotPos.y += -60f;

        List<GameObject> a_RootList = new List<GameObject>();
    }
    private void PlayerReel_Stop(Reel p_Reel, eAIAct p_Action, string p_ActionParam)
    {
        // During the fever rush the combo, combo-bonus and fever checks are skipped, so stops in
        // the rush add nothing to them.
        if( !m_bFever )
        {
            // コンボ
            m_ReelManagerPlayer.Combo_Check(m_nReelNo, catField.transform);

            // リール絵柄コンボボーナス判定
            m_ReelManagerPlayer.ComboBonus_Check(m_CatCharList[m_nReelNo].work, m_nReelNo, true);

            // フィーバーラッシュ判定
            ReelCell a_ReelCell = m_ReelManagerPlayer.Reel_Get(m_nReelNo).StopCell;
            // The name of the stopped cell's reel data is what counts toward the fever rush.
            Fever_Add(a_ReelCell.reelData.Name);
        }

        // The stop animation is started but not awaited. The action below is resolved in the same
        // frame.
        StartCoroutine(p_Reel.ReelStopAnim());
        {
            string a_StopName = p_Reel.StopCell.reelData.Name;
            // The action is resolved from the name of the cell the reel stopped on.
            PlayerReelStopped_Exec(p_Action, p_ActionParam, a_StopName);

            // 敵名前非表示
            Enemy_NameLabelSetActive(false);
        }

    }
    /// <summary>
    /// スペシャルリールからHP回復リールへ変更
    /// </summary>
    /// <returns></returns>
    public IEnumerator FromSpecialReelToHealReel()
    {
        // リセット
        string a_ReelName = "HP回復";
        // The SPECIAL command swaps special cells for the "HP回復" cell and texture. If
        // m_ReelTexture has no such key, the indexer throws KeyNotFoundException.
        m_ReelManagerPlayer.CellChange(eREELCMD.SPECIAL, a_ReelName, m_ReelTexture[a_ReelName]);
        // Half a second pause so the change can be seen.
        yield return new WaitForSeconds(0.5f);
    }
    /// <summary>
    /// HP回復リールからスペシャルリールへ変更
    /// </summary>
    /// <returns></returns>
    public IEnumerator FromHealReelToSpecialReel()
    {
        // a_nIndex pairs each cat with the reel at the same list position. Both branches increment
        // it.
        int a_nIndex = 0;
        foreach (CatBattle a_Cat in m_CatCharList)
        {
            Reel a_Reel = m_ReelManagerPlayer.Reel_Get(a_nIndex);
            if (a_Reel.isReelChange == false)
                a_nIndex++;
            else
            {
                // Only reels flagged isReelChange are restored. CatReel_SetDefault clears that
                // flag again.
                CatReel_SetDefault(a_Cat);
                a_nIndex++;
            }
        }
        yield return new WaitForSeconds(0.5f);
    }
    /// <summary>
    /// 指定した位置までリールストップ。
    /// </summary>
    /// <param name="p_nSpcType"></param>
    /// <param name="p_CallBack"></param>
    /// <returns></returns>
    public IEnumerator SpecialReel_Exec(int p_nSpcType, Action<bool> p_CallBack )
    {
        // The target reel index is one below m_nReelNo. It holds the countdown label and is left
        // out of the manual slide in case 1.
        int a_nReelNo = m_nReelNo-1;
        // The achievement is counted before the range check, so an unknown type still counts.
        GameInfo.instance.myInfo.AchieveCounter_Add(NMyInfo.eAchivement.StopSpecialReel, 1);

        // If p_nSpcType is outside eSPCREED_table, the flag is cleared and the coroutine ends
        // without calling p_CallBack.
        if (eSPCREED_table.table.Count <= p_nSpcType )
        {
            m_bSpecialReel = false;
            yield break;
        }
        string a_SkillName = eSPCREED_table.table[p_nSpcType];

        // メッセージ
        string a_Text = string.Format(Localization.Get("change_from_specialreel_to_healreel"), a_SkillName);
        // The message is shown and awaited, and the heal-reel swap follows. This happens for every
        // valid type before the switch.
        var a_Message = BattleMessage.MessageData.Create(BattleMessage.eViewLevel.HIGH, a_Text, BattleMessage.eWinSize.L, Color.white);
        yield return StartCoroutine(BattleMessage.instance.LabelUpdate(a_Message));
        yield return StartCoroutine(FromSpecialReelToHealReel());


        // a_bEnd is passed to p_CallBack. Only case 2's restart path sets it to true.
        bool a_bEnd = false;
        switch (p_nSpcType)
        {
            case 1:
                {
                    // The BGM is halved during the countdown and set back to 1 after the loop.
                    SoundManager.instance.BgmVolumeSet(0.5f);

                    // With a_nReelNo of 0 or less, the coroutine ends here without calling
                    // p_CallBack and without restoring the volume.
                    if (a_nReelNo <= 0)
                        yield break;

                    ActionList_Clear();

                    // 個数設定
                    Transform a_Parent = m_ReelManagerPlayer.Reel_Get(a_nReelNo).transform;
                    int a_nFontSize = 64;
                    // The countdown label sits centred on reel a_nReelNo.
                    actionLabel a_TimeLabel = actionLabel.Create(a_Parent, Vector3.zero, a_nFontSize, string.Empty);
                    a_TimeLabel.label.pivot = UIWidget.Pivot.Center;

                    a_TimeLabel.transform.localPosition = Vector3.zero;
                    a_TimeLabel.transform.localScale = Vector3.one;

                    // The height fits one line: the font size plus spacingY above and below.
                    a_TimeLabel.label.height = a_TimeLabel.label.fontSize + a_TimeLabel.label.spacingY * 2;
                    a_TimeLabel.label.effectDistance = Vector2.zero;

                    List<GameObject> a_EffectList = new List<GameObject>();
                    // The keys are reel indices. a_EffectList and a_nStopRXList are parallel lists
                    // filled in the same ascending key order.
                    Dictionary<int, Reel> a_TargetReelList = new Dictionary<int, Reel>();
                    List<int> a_nStopRXList = new List<int>();

                    int a_nIndex = 0;
                    // a_nIndex always equals i here. Disabled reels and reel a_nReelNo are
                    // skipped, so the keys fall within 0 to a_nReelNo-1.
                    for (int i = 0; i < m_nReelNo; ++i)
                    {
                        CatBattle a_Cat = m_CatCharList[i];
                        string a_FxName = "リールスライド";
                        if (a_Cat.reel.bDisableState==false && a_nIndex != a_nReelNo)
                        {
                            GameObject a_Effect = FxDraw.Create(def.instance.fxTable.table[a_FxName], a_Cat.reel.transform, Vector3.zero).gameObject;
                            a_EffectList.Add(a_Effect);

                            a_TargetReelList.Add(a_nIndex, a_Cat.reel);
                            // stopRX is saved before manual control starts. It is the centre the
                            // reel may be slid around.
                            a_nStopRXList.Add((int)a_Cat.reel.stopRX);

                            a_Cat.reel.enableManual = true;

                            a_nIndex++;
                        }
                        else
                            a_nIndex++;
                    }
                    // The stop counter, commands, combos and labels are cleared so the re-stop
                    // below starts from zero.
                    m_nReelNo = 0;
                    m_BattleCommandPlayer.Init();
                    m_ReelManagerPlayer.Combo_Init();

                    ActionLabel_AllClear();

                    // シュミレーション
                    float a_fTimeLimit = 10;
                    float a_fBufTime = a_fTimeLimit;
                    int a_nCellNo = 0;
                    while (a_fTimeLimit > 0.0F)
                    {
                        a_fTimeLimit -= Time.deltaTime;

                        // a_fBufTime drops by one per whole second, so the sound and punch play
                        // once a second. For example, 8.98 left with a buffer of 10 fires and sets
                        // the buffer to 9.
                        if (a_fTimeLimit <= a_fBufTime - 1)
                        {
                            SoundHelper.instance.SePlay(SoundHelper.eNo.se_text_display);
                            iTween.PunchScale(a_TimeLabel.gameObject, iTween.Hash("x", 1.3f, "y", 1.3f, "time", 0.7f, "easetype", iTween.EaseType.linear));
                            a_fBufTime--;
                        }

                        // The last three seconds turn red.
                        if (a_fTimeLimit <= 3)
                            a_TimeLabel.label.color = Color.red;

                        // The cast truncates, so 9.4 s left shows "9".
                        a_TimeLabel.label.text = ((int)a_fTimeLimit).ToString();

                        // a_nListIndex moves only on keys that exist, so it keeps step with the
                        // parallel effect and stopRX lists.
                        int a_nListIndex = -1;
                        for (int i = 0; i < a_nReelNo; ++i)
                        {
                            if (!a_TargetReelList.ContainsKey(i))
                                continue;

                            ++a_nListIndex;
                            int a_nStopRX = a_nStopRXList[a_nListIndex];
                            Reel a_ReelNow = a_TargetReelList[i];

                            int a_nCellRX = (int)a_ReelNow.cellR;
                            int a_nReelfRX = (int)a_ReelNow.fRX;

                            GameObject a_Effect = a_EffectList[a_nListIndex];

                            // fRX is clamped to one cell radius either side of stopRX. For
                            // example, stopRX 120 and cellR 40 keep it within 80 to 160. At 160 or
                            // more, child 1 hides. At 80 or less, child 0 hides. In between, both
                            // show.
                            if (a_nReelfRX >= a_nStopRX + a_nCellRX)
                            {
                                a_nCellNo = 1;
                                a_ReelNow.fRX = a_nStopRX + a_nCellRX;
                            }
                            else if (a_nReelfRX <= a_nStopRX - a_nCellRX)
                            {
                                a_nCellNo = 2;
                                a_ReelNow.fRX = a_nStopRX - a_nCellRX;
                            }
                            else
                                a_nCellNo = 0;

                            if (a_nCellNo == 0)
                            {
                                a_Effect.transform.GetChild(0).gameObject.SetActive(true);
                                a_Effect.transform.GetChild(1).gameObject.SetActive(true);
                            }
                            else if (a_nCellNo == 1)
                                a_Effect.transform.GetChild(1).gameObject.SetActive(false);
                            else if (a_nCellNo == 2)
                                a_Effect.transform.GetChild(0).gameObject.SetActive(false);

                            // Rotate_Apply pushes the possibly clamped fRX to the reel every
                            // frame.
                            a_ReelNow.Rotate_Apply();
                        }

                        // Yielding 0 waits one frame, so the loop runs once per frame.
                        yield return 0;
                    }

                    Destroy(a_TimeLabel.gameObject);
                    SoundManager.instance.BgmVolumeSet(1f);

                    foreach (GameObject a_Effect in a_EffectList)
                        Destroy(a_Effect);

                    // When time runs out, manual control ends and each slid reel stops where it
                    // is.
                    for ( int i = 0; i < a_nReelNo; ++i )
                    {
                        if( !a_TargetReelList.ContainsKey(i) )
                            continue;
                            
                        Reel a_Reel = a_TargetReelList[i];
                        a_Reel.enableManual = false;
                        a_Reel.bPointerMoved = false;
                        
                        a_Reel.Rotate_ApplyStop(false);
                    }

                    // Reel a_nReelNo is added so the re-stop loop includes it. Every earlier key
                    // is lower, so no key is added twice.
                    a_TargetReelList.Add(a_nReelNo, m_ReelManagerPlayer.Reel_Get(a_nReelNo));

                    // Reels are stopped again in index order from 0 to a_nReelNo, with 0.3 s
                    // between them. An index missing from the dictionary only bumps m_nReelNo, so
                    // the counter stays equal to the reel index.
                    for (int i = 0; i <= a_nReelNo; ++i)
                    {
                        if( !a_TargetReelList.ContainsKey(i) )
                        {
                            m_nReelNo++;
                            continue;
                        }
                        Reel a_Reel = a_TargetReelList[i];

                        yield return StartCoroutine(PlayerReel_Stop(m_nReelNo, (eAIAct aiAct, string aiActParam) =>
                        {
                            // Each re-stop result is passed to ActionLabel_Exec.
                            ActionLabel_Exec(aiAct);
                        }, 
                        false));

                        yield return new WaitForSeconds(0.3f );
                    }               
                    
                    // Case 1 always reports false.
                    m_bSpecialReel = false;
                    a_bEnd = false;
                }break;
            case 2:
                {
                    if (a_nReelNo <= 0)
                        yield break;

                    // リール強制ストップ
                    for (int i = 0; i < m_ReelManagerPlayer.reelNum; ++i)
                    {
                        Reel a_Reel = m_ReelManagerPlayer.Reel_Get(i);
                        a_Reel.bForcedStop = true;
                    }

                    string a_FxName = "リールアクティブ";
                    GameObject a_Effect = FxDraw.Create(def.instance.fxTable.table[a_FxName], m_ReelPlayerRoot.transform, Vector3.zero).gameObject;

                    {
                        // A 4 s window. The message shows the limit minus one, so it says 3.
                        float a_fTimeLimit = 4f;

                        a_Text = string.Format( Localization.Get("specialreel_active_start"), a_fTimeLimit-1 );
                        a_Message = BattleMessage.MessageData.Create(BattleMessage.eViewLevel.HIGH, a_Text, BattleMessage.eWinSize.S, Color.white);
                        // The message is not awaited. The loop below polls isViewing while it is
                        // shown.
                        StartCoroutine(BattleMessage.instance.LabelUpdate(a_Message));

                        // 個数設定
                        Transform a_Parent = m_ReelManagerPlayer.Reel_Get(a_nReelNo).transform;
                        int a_nFontSize = 64;
                        actionLabel a_TimeLabel = actionLabel.Create(a_Parent, Vector3.zero, a_nFontSize, string.Empty);
                        a_TimeLabel.label.pivot = UIWidget.Pivot.Center;

                        a_TimeLabel.transform.localPosition = Vector3.zero;
                        a_TimeLabel.transform.localScale = Vector3.one;

                        a_TimeLabel.label.height = a_TimeLabel.label.fontSize + a_TimeLabel.label.spacingY * 2;
                        a_TimeLabel.label.effectDistance = Vector2.zero;

                        float a_fBufTime = a_fTimeLimit;
                        while (a_fTimeLimit > 0.0F)
                        {
                            a_fTimeLimit -= Time.deltaTime;
                            // The label shows a_fBufTime, so it reads 4 first and then counts down
                            // once a second.
                            a_TimeLabel.label.text = ((int)a_fBufTime).ToString();

                            if (a_fTimeLimit <= a_fBufTime - 1)
                            {
                                SoundHelper.instance.SePlay(SoundHelper.eNo.se_text_display);
                                iTween.PunchScale(a_TimeLabel.gameObject, iTween.Hash("x", 1.3f, "y", 1.3f, "time", 0.7f, "easetype", iTween.EaseType.linear));
                                a_fBufTime--;
                            }

                            // The loop ends early once the message is no longer shown and no skill
                            // is active. In that case a_fTimeLimit stays above 0.
                            if (!BattleMessage.instance.isViewing && !m_bSkillActive)
                                break;

                            yield return 0;
                        }
                        Destroy(a_TimeLabel.gameObject);
                        Destroy(a_Effect);

                        // Waits for the message to close, then half a second, before the forced
                        // stop is lifted.
                        yield return StartCoroutine(BattleMessage.instance.Close(true));

                        yield return new WaitForSeconds(0.5f);

                        // リール強制ストップ解除
                        for (int i = 0; i < m_ReelManagerPlayer.reelNum; ++i)
                        {
                            Reel a_Reel = m_ReelManagerPlayer.Reel_Get(i);
                            a_Reel.bForcedStop = false;
                        }

                        m_bSpecialReel = false;
                        // If the full window ran out, a_bEnd is set but the coroutine ends without
                        // calling p_CallBack.
                        if (a_fTimeLimit <= 0f)
                        {
                            a_bEnd = false;
                            yield break;
                        }
                    }
                    // After an early break, the turn state is reset and the reels are started
                    // again.
                    m_BattleCommandPlayer.Init();
                    m_ReelManagerPlayer.Combo_Init();
                    ActionList_Clear();
                    ActionLabel_AllClear();
                    m_nReelNo = 0;
                    m_bReelStart = true;
                    SoundHelper.instance.SePlay(SoundHelper.eNo.se_reel_resume);
                    // Once PlayerReel_Start calls this lambda, it adds an attack order with 0 and
                    // false and clears the action list again.
                    yield return StartCoroutine(PlayerReel_Start(() => {
                        AttackOrder_Add( 0, false );
                        ActionList_Clear();
                    }));
                    // The only path that reports true.
                    a_bEnd = true;
                }
                break;
        }
        // Reached by case 1, by case 2 after a restart, and by any other valid type (such as 0),
        // which reports false.
        p_CallBack.Invoke(a_bEnd);
        yield return 0;
    }
    /// <summary>
    /// フィーバーラッシュ
    /// </summary>
    /// <returns></returns>
    public IEnumerator Fever_Exec()
    {
        // While m_bFever is set, PlayerReel_Stop skips the combo and fever checks.
        m_bFever = true;
        GameInfo.instance.myInfo.AchieveCounter_Add(NMyInfo.eAchivement.FeverRush, 1);

        m_ReelManagerPlayer.Combo_Init();

        // m_bLeftTimeDisable is set for the whole rush and cleared near the end.
        m_bLeftTimeDisable = true;

        //------------------------------------------------------
        foreach (CatBattle a_Cat in m_CatCharList)
            a_Cat.draw.actionLabel.Clear();

        // フィーバー突入時のおしゃべり
        int a_nRandom = UnityEngine.Random.Range(0, m_CatCharList.Count);
        CatBattle a_Battle = m_CatCharList[a_nRandom];
        StartCoroutine(CatTalk.instance.CreateAndExec(CatTalk.eTalkType.Fever, a_Battle));
        // Waits the talk display time minus 0.5 s, so the shutter starts just before the talk
        // ends.
        yield return new WaitForSeconds(CatTalk.c_fViewTime - 0.5f);

        // シャッター操作
        //------------------------------------------------------
        // リール強制ストップ
        m_ReelManagerPlayer.AllReel_ForcedStop(true);

        // ターゲット戻す
        int a_nTargetEnemy = m_nTargetEnemy;
        TargetEnemySet(m_nTargetEnemy);

        // シャッター起動
        string a_ShutterPath = "Animations/PA_fever_shutter";
        // The shutter is placed just below the header frame, under the top anchor.
        GameObject a_Shutter = ResourceManager.PrefabLoadAndInstantiate(a_ShutterPath, new Vector3(0f, -CommonUI.instance.header.outerFrame.localSize.y + 1, 0f), PanelManager.instance.alignmanMid.alignTop.transform, false);

        // 画面に合わせて縮小
        // 画面高さ取得
        float a_fSub = def.c_ScreenSize.y - PanelManager.instance.uiRoot.manualHeight;
        UISprite a_SLeft = a_Shutter.transform.GetComponentInChildren<UISprite>();
        // The vertical scale removes the screen-height gap from the sprite height. For example, a
        // sprite 1000 tall with a gap of 200 scales to 0.8.
        float a_fScreenY = (a_SLeft.localSize.y - a_fSub) / a_SLeft.localSize.y;
        a_Shutter.transform.localScale = new Vector2(1f, a_fScreenY);

        Animator a_Animator = a_Shutter.GetComponentInChildren<Animator>();
        // Waits for the length of the current clip on animator layer 0, plus one more frame.
        float a_fAniTime = GameUtils.CurrentAnimatorTimeGet(a_Animator, 0);
        yield return new WaitForSeconds(a_fAniTime);
        yield return 0;

        //------------------------------------------------------
        // 敵スロット系非表示
        foreach (EnemyBattle a_Enemy in m_EnemyCharList)
            a_Enemy.reelMan.gameObject.SetActive(false);
        enemyField.gameObject.SetActive(false);

        GameObject a_Fever = ResourceManager.PrefabLoadAndInstantiate("Animations/PA_fever_all", new Vector3(0, 160, 0), PanelManager.instance.alignmanLow.alignCenter.transform, false);
        yield return new WaitForSeconds(0.5f);

        //------------------------------------------------------
        // プレイヤースロット変動
        // 全リールを共有リールに切り替え
        string a_ToReelName = "コインBOX";
        // Every reel first gets "コインBOX" cells. The loop below then overwrites some of them at
        // random.
        m_ReelManagerPlayer.AllCellChange(a_ToReelName, m_ReelTexture[a_ToReelName]);

        // 残りを変動
        for (int i = 0; i < m_CatCharList.Count; ++i)
        {
            Reel a_Reel = m_ReelManagerPlayer.Reel_Get(i);
            if (a_Reel.bDisableState)
                continue;

            // A pool of unused cell indices. Each pick is removed, so two "ハズレ" and five "コイン"
            // land on seven different cells. A reel with fewer than seven cells would index an
            // empty list and throw.
            List<int> a_nIndexList = new List<int>();
            for (int j = 0; j < a_Reel.nCellNum_All; ++j)
                a_nIndexList.Add(j);

            ReelTable a_ReelTable = def.instance.reelTable;
            a_ToReelName = "ハズレ";
            ReelTable.Data a_ToReelData = a_ReelTable.tableByName[a_ToReelName];

            // 外れを２つ入れる
            for( int j = 0; j < 2; ++j )
            {
                a_nRandom = UnityEngine.Random.Range(0, a_nIndexList.Count);
                int a_nIndex = a_nIndexList[a_nRandom];
                ReelCell a_Cell = a_Reel.ReelCell_Get(a_nIndex);
                a_Cell.Set(a_ToReelData, m_ReelTexture[a_ToReelName]);
                a_nIndexList.Remove(a_nIndex);

            }

            a_ToReelName = "コイン";
            a_ToReelData = a_ReelTable.tableByName[a_ToReelName];

            for (int j = 0; j < 5; ++j)
            {
                a_nRandom = UnityEngine.Random.Range(0, a_nIndexList.Count);
                int a_nIndex = a_nIndexList[a_nRandom];
                ReelCell a_Cell = a_Reel.ReelCell_Get(a_nIndex);
                a_Cell.Set(a_ToReelData, m_ReelTexture[a_ToReelName]);
                a_nIndexList.Remove(a_nIndex);
            }
        }

        // 戦況シーン以下を非表示
        scene3DRoot.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        //------------------------------------------------------
        // BGM変更
        BattleBgm_Set();

        // シャッター開閉
        string a_OpenTrig = "open";
        // The open trigger runs, and the shutter is destroyed half a second later.
        a_Animator.SetTrigger(a_OpenTrig);
        yield return new WaitForSeconds(0.5f);

        Destroy(a_Shutter);
        // リール強制ストップ解除
        m_ReelManagerPlayer.AllReel_ForcedStop(false);



        //------------------------------------------------------
        // 全プレイヤー　リール回転開始
        // リールスタートコマンド
        m_BattleCommandPlayer.Init();
        // Five rush turns. Each one waits for PlayerReel_Start with an empty callback, waits 1 s,
        // then clears the cats' action labels.
        int a_nFeverTurn = 5;
        m_nReelNo = 0;
        for (int i = 0; i < a_nFeverTurn; ++i)
        {
            yield return StartCoroutine(PlayerReel_Start(() =>
            {
            }));

            yield return new WaitForSeconds(1);

			// 猫たちのアクションラベルをクリアする
			foreach(CatBattle a_Cat in m_CatCharList )
				a_Cat.draw.actionLabel.Clear();
        }
        yield return new WaitForSeconds(0.5f);

        //------------------------------------------------------
        // もとに戻す
        // シャッター起動
        a_Shutter = ResourceManager.PrefabLoadAndInstantiate(a_ShutterPath, new Vector3(0f, -CommonUI.instance.header.outerFrame.localSize.y + 1, 0f), PanelManager.instance.alignmanMid.alignTop.transform, false);

        // 画面に合わせて縮小
        // 画面高さ取得
        a_fSub = def.c_ScreenSize.y - PanelManager.instance.uiRoot.manualHeight;
        a_SLeft = a_Shutter.transform.GetComponentInChildren<UISprite>();
        a_fScreenY = (a_SLeft.localSize.y - a_fSub) / a_SLeft.localSize.y;
        a_Shutter.transform.localScale = new Vector2(1f, a_fScreenY);

        a_Animator = a_Shutter.GetComponentInChildren<Animator>();
        yield return new WaitForSeconds(1);
        // The fever animation is removed while the shutter covers the screen.
        Destroy(a_Fever);

        scene3DRoot.SetActive(true);
        enemyField.gameObject.SetActive(true);

        // 各色々リセット
        m_nReelNo = 0;
        m_ReelManagerPlayer.Combo_Init();
        yield return new WaitForSeconds(0.5f);

        //------------------------------------------------------
        // 敵表示
        foreach (EnemyBattle a_Enemy in m_EnemyCharList)
            a_Enemy.reelMan.gameObject.SetActive(true);

        // Applies the target saved before the rush.
        TargetEnemySet(a_nTargetEnemy);

        yield return 0;

        //------------------------------------------------------
        // シャッター開閉
        a_Animator.SetTrigger(a_OpenTrig);

        foreach (CatBattle a_Cat in m_CatCharList)
        {
            // Disabled reels keep their cells.
            if (a_Cat.reel.bDisableState)
                continue;

            CatReel_SetDefault(a_Cat);
        }

        a_fAniTime = GameUtils.CurrentAnimatorTimeGet(a_Animator, 0);
        yield return new WaitForSeconds(a_fAniTime);
        Destroy(a_Shutter);
        
        //------------------------------------------------------
        foreach (EnemyBattle a_Enemy in m_EnemyCharList)
            a_Enemy.reelMan.AllReel_ForcedStop(false);

        m_bLeftTimeDisable = false;

        m_nReelNo = 0;
        // The player reels roll again with fresh combo, command and action state.
        m_ReelManagerPlayer.Rolling_Start();
        m_ReelManagerPlayer.Combo_Init();
        m_BattleCommandPlayer.Init();
        ActionList_Clear();

        FeverExec_Add();

        //------------------------------------------------------
        // BGM変更
        BattleBgm_Set();
    }
    /// <summary>
    /// 猫リールを初期に戻す
    /// </summary>
    /// <param name="p_Cat"></param>
    public void CatReel_SetDefault(CatBattle p_Cat)
    {
        int a_nCharID = p_Cat.charID;
        int a_nRank = p_Cat.reelRank;

        // The cat's reel set comes from its charID row in catTable and its reelRank.
        CharTable.Data a_CatData = def.instance.catTable.tableList[a_nCharID];
        string a_SetName = a_CatData.ReelSetName_Get(a_nRank);

        // If the set name is unknown, nothing changes, and isReelChange keeps its value.
        if (def.instance.reelSetTable.tableByName.ContainsKey(a_SetName))
        {
            ReelSetTable.Data a_ReelSet = def.instance.reelSetTable.tableByName[a_SetName];
            int a_nIndex = p_Cat.work.workIndex;
            // The reel is chosen by the cat's workIndex, not by its position in m_CatCharList.
            Reel a_Reel = m_ReelManagerPlayer.Reel_Get(a_nIndex);
            a_Reel.isReelChange = false;
            int i = 0;
            // Cells are filled in set order from cell 0. Each name must exist in reelTable and
            // m_ReelTexture. Cells beyond the set's length keep their current content.
            foreach (string s in a_ReelSet.ReelNameList())
            {
                ReelCell a_Cell = a_Reel.ReelCell_Get(i);
                ReelTable.Data a_Data = def.instance.reelTable.tableByName[s];
                Texture2D a_Tex = m_ReelTexture[s];
                a_Cell.Set(a_Data, a_Tex);
                ++i;
            }
        }
    }

    /// <summary>
    /// プレイヤー対象判定
    /// </summary>
    /// <returns></returns>
    public int PlayerTarget_Check(eAIAct p_AIAct, List<int> p_nIndexList, int p_nExeIndex, string p_SkillTarget = "", string p_SkillRange = "")
    {
        // The result is built by FromListToBinary.Comvert from a_nDataList. It stays 0 for NONE
        // and REEL_HEAL, and is 0 when a skill string is missing.
        int a_nTarget = 0;
        List<int> a_nDataList = new List<int>();
        switch (p_AIAct)
        {
            case eAIAct.NONE:
                break;
            case eAIAct.ATTACK:
            case eAIAct.CRITICAL: //攻撃
                {
                    // With no chosen target, targetEnemy's workIndex is used. With one,
                    // m_nTargetEnemy is used if that enemy is alive, otherwise it falls back the
                    // same way.
                    if (!IsTargetEnemy)
                    {
                        a_nDataList.Add(targetEnemy.work.workIndex);
                    }
                    else
                    {
                        EnemyBattle a_Enemy = m_EnemyCharList[m_nTargetEnemy];
                        if (a_Enemy.isLive)
                            a_nDataList.Add(m_nTargetEnemy);
                        else
                            a_nDataList.Add(targetEnemy.work.workIndex );
                    }

                    a_nTarget = FromListToBinary.Comvert(a_nDataList);
                }
                break;
            case eAIAct.GUARD: //防御
                {
                    // A guard targets exactly the indices passed in p_nIndexList.
                    foreach (int a_nIndex in p_nIndexList)
                        a_nDataList.Add(a_nIndex);

                    a_nTarget = FromListToBinary.Comvert(a_nDataList);
                }
                break;
            case eAIAct.REEL_HEAL:
                a_nTarget = 0;
                break;
            case eAIAct.SKILL:
                {
                    // A skill needs both a target type and a range. Otherwise the result is 0.
                    if (string.IsNullOrEmpty(p_SkillRange) || string.IsNullOrEmpty(p_SkillTarget))
                        return 0;

                    // The first entry of eTARGET_table is the opponent side.
                    if (p_SkillTarget == eTARGET_table.table[0]) //相手キャラターン
                    {
                        if (p_SkillRange == eRANGE_table.table[1]) // 単体
                        {
                            // A single-target skill on the opponent follows the same choice as a
                            // normal attack: a living chosen target, otherwise targetEnemy.
                            if (p_nIndexList.Count > 0)
                            {
                                if (!IsTargetEnemy || !m_EnemyCharList[m_nTargetEnemy].isLive)
                                    a_nDataList.Add(targetEnemy.work.workIndex);
                                else if (IsTargetEnemy)
                                    a_nDataList.Add(m_nTargetEnemy);
                            }
                            else if (p_nIndexList.Count == 1)
                            {
                                EnemyBattle a_Enemy = m_EnemyCharList[m_nTargetEnemy];
                                if( a_Enemy.isLive )
                                    a_nDataList.Add(m_nTargetEnemy);
                                else
                                    a_nDataList.Add(targetEnemy.work.workIndex);
                            }

                        }
                        else if (p_SkillRange == eRANGE_table.table[0]) // 全体
                        {
                            foreach (EnemyBattle enemyBattle in m_EnemyCharList)
                            {
                                if (!enemyBattle.isLive)
                                    continue;

                                // The all-enemies range uses each living enemy's joinWorkIndex.
                                // The single range uses workIndex or the list index.
                                a_nDataList.Add(enemyBattle.work.joinWorkIndex);
                            }
                        }
                    }

                    else if (p_SkillTarget == eTARGET_table.table[1]) //自キャラターン
                    {
                        if (p_SkillRange == eRANGE_table.table[1]) // 単体
                        {
                            // A single target on the own side is the acting cat, offset by
                            // m_nCatWorkStart into the shared work numbering.
                            a_nDataList.Add(p_nExeIndex + m_nCatWorkStart);
                        }

                        // This is a separate if, not an else-if. The range strings decide which
                        // branch runs.
                        if (p_SkillRange == eRANGE_table.table[0]) // 全体
                        {
                            foreach (BattleCharWork a_work in m_CatWorkList)
                                a_nDataList.Add(a_work.joinWorkIndex);
                        }
                    }
                    a_nTarget = FromListToBinary.Comvert(a_nDataList);
                    break;
                }
        }
        return a_nTarget;
    }

    /// <summary>
    /// Player death is checked first, so if both sides are down the result is PlayerDead.
    /// </summary>
    eState CharacterDead_Check()
    {
        // プレイヤー死亡チェック
        if (CommonUI.instance.header.isPlayerDead == true)
            return eState.PlayerDead;

        // 敵死亡チェック
        {
            bool a_bLive = false;

            // The first living enemy ends the scan, and the result is None.
            for (int i = 0; i < m_EnemyCharList.Count; ++i)
            {
                EnemyBattle a_EnemyTorapple = m_EnemyCharList[i];
                if (a_EnemyTorapple.isLive)
                {
                    a_bLive = true;
                    break;
                }
            }

            if (a_bLive == false)
                return eState.EnemyDead;
        }

        return eState.None;
    }

    IEnumerator PlayerReel_Attack(int p_nIndex)
    {
        // Waits for the player's command run with an empty completion callback.
        yield return StartCoroutine(m_BattleCommandPlayer.BattlePlayerCommand_Exec(this, () =>
        {
        }));

    }

    /// <summary>
    /// リストに敵のIndexを取得する
    /// </summary>
    /// <returns></returns>
    public List<int> Enemy_GetIndexList()
    {
        // Builds the list in ascending order and leaves out enemies that are not alive. It loops
        // to m_EnemyWorkList.Count but indexes m_EnemyCharList, so both lists need the same
        // length.
        List<int> a_IndexList = new List<int>();
        // 生きている敵識別
        for (int i = 0; i < m_EnemyWorkList.Count; ++i)
        {
            if ( ((1 << i ) | m_nTargetEnemy)==0 )
                continue;

            if (!m_EnemyCharList[i].isLive)
                continue;

            a_IndexList.Add(i);
        }
        return a_IndexList;
    }

    /// <summary>
    /// リストにプレイヤーのIndexを取得する
    /// </summary>
    /// <returns></returns>
    public List<int> Player_GetIndexList()
    {
        List<int> a_IndexList = new List<int>();
        // Gives consecutive indices from m_nCatWorkStart, one per cat work. For example, a start
        // of 3 with 4 works gives 3, 4, 5, 6.
        for (int i = m_nCatWorkStart; i < m_nCatWorkStart + m_CatWorkList.Count; ++i)
        {
            a_IndexList.Add(i);
        }
        return a_IndexList;
    }
}
