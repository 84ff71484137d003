/*
 * Runs the battle scene's tutorial-script hooks, its defeat, give-up and continue flow, the reward
 * summary, and the pause, affinity and auto buttons. Tutorial_Exec runs a script through
 * HotdogUtils and sends each command to onScriptCommandCallback. That method either acts at once
 * and answers the script, or stores the answer in a delegate field so the script waits for a reel,
 * button or dialog event. On defeat, State_Lose builds a result with Result_Create and opens a
 * result dialog. Its buttons lead to Continue_OK, which pays and sets the next state to Continue,
 * or to SceneEnd, which settles raid damage and moves scenes. The pause and affinity dialogs set
 * Time.timeScale to 0 while they are open, and the pause dialog can lead into the give-up state.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class scn_Battle : SceneBase
{
    #region チュートリアル

    /// <summary>
    /// Handles one command from a running tutorial script. The script moves on only when p_Callback
    /// is invoked with 0. Commands ending in "_wait" store it in a delegate field and set bWait so
    /// it fires later from that event. Every other command gets it at the end of this method, and
    /// so does any command name not listed here. Focus commands treat a parameter of "1" as on and
    /// any other string as off.
    /// </summary>
    private void onScriptCommandCallback(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, Action<int> p_Callback)
    {
        TADebug.Log(eTAG, "Cmd = " + p_Command + " / " + p_Param);

        if (HotdogUtils.instance.onScriptCommandCallback(p_ScriptCommand, p_Command, p_Param, p_Callback) == true)
        {
            //HotdogUtils.instance.onScriptCommandCallbackで処理しているためreturn
            return;
        }

        // bWait true means the callback now lives in a hook and must not fire here, or the script
        // would pass the step it is meant to wait on.
        bool bWait = false;
        switch (p_Command)
        {
            case "reelboxFocus":
            {
                // The focus target is looked up by child name under the player reel root; if it is
                // not found nothing is highlighted, and the script still advances at the end.
                Transform targetObj = GameUtils.FindChildRecursive((m_ReelPlayerRoot.transform), "DummyRect");
                if (targetObj != null)
                {
                    bool focusOn = p_Param == "1";
                    UIWidget widget = targetObj.GetComponent<UIWidget>();

                    HotdogUtils.instance.Tutorial_WidgetFocus(widget, focusOn, 8);
                }
                break;
            }
            case "lpFocus":
            {
                // Targets the first cat in the party list, reading its love-point object.
                GameObject targetObj = m_CatCharList[0].draw.lpObj;
                bool focusOn = p_Param == "1";
                UIWidget widget = targetObj.transform.GetComponent<UIWidget>();

                HotdogUtils.instance.Tutorial_WidgetFocus(widget, focusOn, 8);
                break;
            }
            case "catIconFocus":
            {
                Transform targetObj = GameUtils.FindChildRecursive(m_CatCharList[0].draw.catIcon.transform, "Background");

                if (targetObj != null)
                {
                    bool focusOn = p_Param == "1";
                    UITexture widget = targetObj.GetComponent<UITexture>();
                    // The highlight is given to the cat's button component rather than to the
                    // found texture, so the focused control is the pressable cat button.
                    UIButtonTween btn = (UIButtonTween)(m_CatCharList[0].draw.catButton).GetComponent<UIButtonTween>();

                    HotdogUtils.instance.Tutorial_ButtonFocus(btn, focusOn, 12, 0, 0, btn);
                }
                break;
            }
            case "spConditionIcon":
            {
                Transform targetObj = GameUtils.FindChildRecursive(m_CatCharList[0].draw.catIcon.transform, "Background");

                if (targetObj != null)
                {
                    bool focusOn = p_Param == "1";
                    UIWidget widget = GameUtils.FindChildRecursive(m_CatCharList[0].draw.catIcon.transform, "Background").GetComponent<UIWidget>();

                    HotdogUtils.instance.Tutorial_WidgetFocus(widget, focusOn, 8);
                }
                break;
            }
            case "lpCondition": //LP回復のランダムをそろえてあげる
            {
                TADebug.Log(eTAG, "lpCondition param:" + p_Param);
                // Parameter mapping: "bad", "worst" and "good" select that condition, while "none"
                // or any other string leaves None. The choice is written both as the cat data's
                // forced condition and applied to the battle cat, so the tutorial gets a fixed
                // outcome.
                NCat.eSPCondition cond = NCat.eSPCondition.None;
                if (p_Param == "none")
                {
                    cond = NCat.eSPCondition.None;
                }
                if (p_Param == "bad")
                {
                    cond = NCat.eSPCondition.Bad;
                }
                else if (p_Param == "worst")
                {
                    cond = NCat.eSPCondition.Worst;
                }
                else if (p_Param == "good")
                {
                    cond = NCat.eSPCondition.Good;
                }

                CatBattle cat = m_CatCharList[0];
                cat.NCat.forceCondition = cond;
                cat.SpCondition_Set(cond);
                break;
            }

            // Blocks the player's touch on the reels until a later rotationEnable command clears
            // the flag.
            case "rotationDisable":
            {
                m_ReelManagerPlayer.isTouchDisable = true;
                break;
            }
            case "rotationEnable":
            {
                m_ReelManagerPlayer.isTouchDisable = false;
                break;
            }
            case "reelStart_wait":
            {
                // The hook holds a single delegate, so a new wait on the same event replaces any
                // earlier pending one.
                onTutoPlayerReelStarted = () =>
                {
                    p_Callback(0);
                };

                bWait = true;
                break;
            }
            case "reelStop_wait":
            {
                onTutoPlayerReelStopped = () =>
                {
                    p_Callback(0);
                };

                bWait = true;
                break;
            }
            case "reelAllStop_wait":
            {
                onTutoAllReelStopped = () =>
                {
                    p_Callback(0);
                };

                bWait = true;
                break;
            }
            case "monsterFocus":
            {
                // Focuses the gauge background of the first enemy in the list.
                Transform targetObj = GameUtils.FindChildRecursive(m_EnemyCharList[0].gage.transform, "Background");
                if (targetObj != null)
                {
                    bool focusOn = p_Param == "1";
                    UIWidget widget = targetObj.GetComponent<UIWidget>();

                    HotdogUtils.instance.Tutorial_WidgetFocus(widget, focusOn, 8);
                }
                break;
            }
            case "lifeFocus":
            {
                UIWidget widget = CommonUI.instance.header.lifeGage;
                bool focusOn = p_Param == "1";

                HotdogUtils.instance.Tutorial_WidgetFocus(widget, focusOn, 8);
                break;
            }
            case "statePause":
            {
                // Only sets a flag from the parameter; the code that reads m_bTutoStatePause and
                // m_bTutoScenePause decides what pausing means.
                m_bTutoStatePause = (p_Param == "1");
                break;
            }
            case "scenePause":
            {
                m_bTutoScenePause = (p_Param == "1");
                break;
            }
            case "reelStop_Manual":
            {
                // Switches the player reel manager to auto-stop and stops the reel named by the
                // parameter straight away.
                m_ReelManagerPlayer.isAutoStop = true;
                PlayerAutoReel_Stop(p_Param, m_ReelManagerPlayer.reelNum);
                break;
            }
            case "reelStop_Auto":
            {
                // Only records the reel name; the forced stop happens wherever
                // m_PlayerForceStop_ReelName is read.
                m_PlayerForceStop_ReelName = p_Param;
                break;
            }
            case "reelStop_Auto_InBattle":
            {
                m_bPlayerForceStop_InBattle = p_Param == "1";
                break;
            }
            case "itemboxFocus":
            {
                CommonUI.instance.header.ItemSlot_TutoSelectFrame(p_Param == "1");
                break;
            }
            case "itembox_item_select_focus":
            {
                // The item comes from the command's named "name" parameter, while the positional
                // parameter still carries the on/off flag.
                string itemName     = p_ScriptCommand.ParamString("name");
                UIButtonTween btn   = CommonUI.instance.header.ItemSlot_ButtonGet(itemName);

                HotdogUtils.instance.Tutorial_ButtonFocus(btn, p_Param == "1", 12, 0, 0, btn);
                break;
            }
            case "itembox_item_select_wait":
            {
                bWait = true;
                onTutoHeaderItemSlotDidPush = () =>
                {
                    if (p_Callback != null)
                    {
                        p_Callback(0);
                    }
                };
                break;
            }
            case "useButton_focus":
            {
                // The item detail dialog is found by its instantiated object name under the panel
                // mask. If it is not open, the focus call is made with no button and off.
                Transform panel = PanelManager.instance.panelMask.transform.FindChild("DialogItemDetail(Clone)");

                if (panel == null)
                {
                    HotdogUtils.instance.Tutorial_ButtonFocus(null, false);
                }
                else
                {
                    DialogItemDetail dialog = panel.GetComponent<DialogItemDetail>();
                    // The dialog's first button is the one focused as the use button.
                    UIButtonTween btn = dialog.buttons[0];

                    HotdogUtils.instance.Tutorial_ButtonFocus(btn, p_Param == "1", 12, 0, 0, btn);
                }
                break;
            }
            case "useButton_wait":
            {
                bWait = true;
                onTutoUseItemDidPush = () =>
                {
                    if (p_Callback != null)
                    {
                        p_Callback(0);
                    }
                };
                break;
            }
            case "catIconButton_wait":
            {
                bWait = true;

                onTutoCatIconDidPush = () =>
                {
                    if (p_Callback != null)
                    {
                        p_Callback(0);
                    }
                };
                break;
            }
            case "LpHealConfirmOpen_wait":
            {
                bWait = true;
                // This hook lives on the player battle command object rather than on the scene.
                m_BattleCommandPlayer.onTutoDialogLpHeadOpened = () =>
                {
                    if (p_Callback != null)
                    {
                        p_Callback(0);
                    }
                };
                break;
            }
            case "LpHealItemUseCheckButton_focus":
            {
                // The LP heal dialog is found by object name; its first button is focused, or the
                // focus is turned off when the dialog is absent.
                Transform panel = PanelManager.instance.panelMask.transform.FindChild("DialogLpHeal");

                if (panel == null)
                {
                    HotdogUtils.instance.Tutorial_ButtonFocus(null, false);
                }
                else
                {
                    Dialog dialog = panel.GetComponent<Dialog>();
                    UIButtonTween btn = dialog.buttons[0];

                    HotdogUtils.instance.Tutorial_ButtonFocus(btn, p_Param == "1", 12, 0, 0, btn);
                }
                break;
            }
            case "LpHealItemUseCheckButton_wait":
            {
                bWait = true;
                onUseItemCheckDidPush = () =>
                {
                    if (p_Callback != null)
                    {
                        p_Callback(0);
                    }
                };
                break;
            }
            case "viewMessage_wait":
            {
                bWait = true;
                onTutoViewMessage = () =>
                {
                    if (p_Callback != null)
                    {
                        p_Callback(0);
                    }
                };
                break;
            }
            case "messageWindowFocus":
            {
              // The message window is found by its clone name under the bottom alignment, and its
              // BattleMessage button is the focus target.
              Transform target = GameUtils.FindChildRecursive((PanelManager.instance.alignmanMid.alignBottom.transform), "A_message(Clone)");
                if (target == null)
                {
                    HotdogUtils.instance.Tutorial_ButtonFocus(null, false);
                }
                else
                {
                    UIButtonTween button = target.GetComponent<BattleMessage>().btn.GetComponent<UIButtonTween>();
                    HotdogUtils.instance.Tutorial_ButtonFocus(button, p_Param == "1", 20, 0, 0, button);
                }
                break;
            }
            case "cantUseItemBox":
            {
                // Any parameter other than "1" allows the item box again, and the header item
                // buttons are reopened at once.
                m_bCantUseItemBox = p_Param == "1";

                if( !m_bCantUseItemBox )
                {
                    HeaderItemButton_Open();
                }
                break;
            }
        }

        // Answers immediately for every command that did not park the callback, unknown commands
        // included.
        if (bWait == false)
        {
            if (p_Callback != null)
            {
                p_Callback(0);
            }
        }
    }

    #endregion

    #region 結果
    /// <summary>
    /// Strips battle-time visuals before a result is shown. It hides the start prompt and destroys
    /// each cat's skill tribute object. It un-darkens every player and enemy reel, clears action
    /// labels and destroys the passive effects of every joined work. State_Lose calls it before its
    /// effects and dialogs.
    /// </summary>
    public void ResultStart()
    {
        m_PressToStart.SetActive(false);

        for (int i = 0; i < m_CatCharList.Count; i++)
        {
            Destroy(m_CatCharList[i].draw.skillTribu);
        }

        for (int i = 0; i < m_CatCharList.Count; i++)
        {
            m_CatCharList[i].reel.Darken(false);
        }

        for (int i = 0; i < m_ReelManagerEnemy.Count; ++i)
        {
            m_ReelManagerEnemy[i].AllReel_Darken(false);
        }

        ActionLabel_AllClear();

        for (int i = 0; i < m_JoinWorkList.Count; i++)
        {
            BattleCharWork work = m_JoinWorkList[i];

            work.PassiveEffect_AllDestroy();
        }
    }

    /// <summary>
    /// Defeat sequence. Buttons stay disabled through the cat talk and are re-enabled just before a
    /// dialog appears. The coroutine then loops until bWait clears, which only the "no" path does
    /// after SceneEnd. The continue paths instead call Continue_OK, which sets m_StateNext.
    /// </summary>
    IEnumerator State_Lose()
    {
        //ボタン無効化
        TouchDisable.isDisable = true;
        mSlotBase.pauseButton.forceDisable();

        //バトル負け回数追加
        GameInfo.instance.myInfo.AchieveCounter_Add(NMyInfo.eAchivement.BattleLose, 1);

        m_bWin = false;
        TADebug.Log(eTAG, "負け");

        SoundHelper.instance.BgmPlay(SoundHelper.eNo.jin_battle_lose, false);

        ResultStart();

        Vector3 pos = new Vector3(0, 160, 0);
        Transform parent = PanelManager.instance.alignmanHigh.alignCenter.transform;
        // The lose effect is kept in fxDraw so Continue_OK can destroy it if the player revives.
        FxDraw fxDraw = FxDraw.Create(prefBattleLoseFx, parent, pos, 24);

        // ランダムで猫を一人選んで煽らせる
        int nRandom = UnityEngine.Random.Range(0, m_CatCharList.Count);
        CatBattle catChar = m_CatCharList[nRandom];

        // ネコがパーティに居たらおかえりしてダイアログ出現処理までの動作
        yield return StartCoroutine(CatTalk.instance.CreateAndExec(CatTalk.eTalkType.Continue, catChar));

        GameInfo.stBattleResult result = Result_Create(false);
        // ダイアログ出現時にタッチ解除
        TouchDisable.isDisable = false;

        // When no cat could act, no continue is offered: a message is shown and the scene ends
        // after a short delay without the result dialog.
        if( allCatNoAction )
        {
            string message = string.Format(Localization.Get("battle_allcat_lovepoint_empty"));
            BattleMessage.MessageData data = BattleMessage.MessageData.Create(BattleMessage.eViewLevel.HIGH, message, BattleMessage.eWinSize.L, Color.white);
            yield return StartCoroutine(BattleMessage.instance.LabelUpdate(data));

            yield return new WaitForSeconds(0.3f);
            SceneEnd();
            yield break;
        }

        yield return new WaitForSeconds(1f);

        bool bWait = true;
        // The dialog answers with button tags: "continue" pays with diamonds, "continue_card" with
        // revival cards, and "no" quits the battle.
        DialogBattleResult resultDialog = DialogBattleResult.Create(GameInfo.eBattleResultType.Continue, result, null, (dialog, btag) =>
        {
            if (btag == "continue")
            {
                int nNeedDiaNum = def.c_NeedDiaNumContinue;
                // If the held diamonds are below the continue cost, a yes/no prompt offers the
                // diamond shop instead of continuing.
                if (CommonUI.instance.header.Dia_Get() < nNeedDiaNum)
                {
                    string message = Localization.Get("dialog_shop_coin_notenough_dia");
                    DialogHelper.InstantMessageYesNo(message, null, (dialog3, tag) =>
                    {
                        dialog3.Close(true, (dialog_closed) =>
                        {
                            if (tag == "yes")
                            {
                                // バトル爆死ダイアログ：(宝石不足→)宝石購入画面
                                DialogShop shopDialog = DialogShop.Create(DialogShop.eKind.Dia, true, null, (shop, shopTag) =>
                                {
                                    shop.Close(true, (shop_closed) =>
                                    {
                                        // 宝石が足りていたら、復活させる
                                        if (CommonUI.instance.header.Dia_Get() >= nNeedDiaNum)
                                        {
                                            // The map number packs area and point: area 3, point 5
                                            // gives 3 * 100 + 5 = 305.
                                            int mapNo2 = (GameInfo.instance.currentAreaNo * 100 + GameInfo.instance.currentPointNo);

                                            // 宝石最終所持数(No)
                                            AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BATTLE,
                                                                        AnalyzeHelper.eAction.BATTLE_CONTINUE_DIA,
                                                                        GameInfo.instance.currentMapNo.ToString(),
                                                                        mapNo2);

                                            dialog.Close(true, (dialog_) =>
                                            {
                                                //バトル復帰
                                                Continue_OK(btag, fxDraw, nNeedDiaNum);
                                            });
                                        }
                                    });
                                });
                                shopDialog.Open();
                            }
                        });
                    });
                }
                else
                {
                    int mapNo2 = (GameInfo.instance.currentAreaNo * 100 + GameInfo.instance.currentPointNo);

                    // 宝石最終所持数(No)
                    AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BATTLE,
                                                    AnalyzeHelper.eAction.BATTLE_CONTINUE_DIA,
                                                    GameInfo.instance.currentMapNo.ToString(),
                                                    mapNo2);

                    dialog.Close(true, (dialog_) =>
                    {
                        //バトル復帰
                        Continue_OK(btag, fxDraw, nNeedDiaNum);
                    });
                }
            }
            else if (btag == "continue_card")
            {
                // The card cost comes from def.c_NeedRevivalCardNum and is deducted inside
                // Continue_OK.
                int nNeedRevivalCard = def.c_NeedRevivalCardNum;

                dialog.Close(true, (dialog_) =>
                {
                    //バトル復帰
                    Continue_OK(btag, fxDraw, nNeedRevivalCard);
                });
            }
            else if (btag == "no")
            {
                // A pending save-pause flag is cleared and GameInfo.SavePause(false) is called
                // once before leaving.
                if (GameInfo.instance.dontBackSavePauseAtAreaClear)
                {
                    GameInfo.instance.dontBackSavePauseAtAreaClear = false;
                    GameInfo.SavePause(false);
                }
                //ゲーム終了
                int mapNo2 = (GameInfo.instance.currentAreaNo * 100 + GameInfo.instance.currentPointNo);

                // 敗北(1)
                AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BATTLE,
                                                AnalyzeHelper.eAction.BATTLE_LOSE,
                                                GameInfo.instance.currentMapNo.ToString(),
                                                mapNo2);

                dialog.Close(true, (dialog_) =>
                {
                    SceneEnd();

                    // bWait is cleared only after SceneEnd has started the scene move, which lets
                    // the waiting loop below end the coroutine.
                    bWait = false;
                });
            }
        });
        resultDialog.Open();

        while (bWait)
        {
            yield return 0;
        }

        yield break;
    }

    /// <summary>
    /// Leaves the battle after a loss. A non-raid battle records the loss through BattaleLose and
    /// resets areaTurn. A raid battle stores the damage dealt and restores the header HP instead.
    /// Both then call BattaleEnd and move to TEST with the BGM stopped in debug mode, or otherwise
    /// to MAP with a cross-faded BGM chosen by the current event type.
    /// </summary>
    public void SceneEnd()
    {
        defSystem.Scene NextScene;

        if(m_bRaidEventBattle == false)
        {
            GameInfo.instance.BattaleLose();
        }
        else
        {
            //倒したぶんだけのダメージを記憶する
            NEvent nevent = HotdogUtils.instance.hasEvent(NEvent.eType.raid);

            if (nevent != null)
            {    
                GameInfo.EventInfo evInfo = GameInfo.instance.EventInfoGet(nevent.event_no);

                // The loop breaks after its first pass, so only the first enemy's damage is kept.
                // hpMax 1000 and hp 250.7 give 1000 - 250 = 750, since the cast truncates.
                foreach(EnemyBattle eb in m_EnemyCharList)
                {
                    evInfo.nLoopNum = eb.work.hpMax - (int)eb.work.hp;
                    break;
                }

                //現在ポイントを戻す
                CommonUI.instance.header.HP_Set(evInfo.nPoint);
                evInfo.nPoint   = 0;
            }
        }

        GameInfo.instance.BattaleEnd();

        if(m_bRaidEventBattle == false)
        {
            GameInfo.instance.areaTurn = 0;
        }

        //各シーンに飛ぶ
        if (GameInfo.instance.isDebug)
        {
            NextScene = defSystem.Scene.TEST;
            SoundHelper.instance.BgmStop();
        }
        else
        {
            if (GameInfo.instance.currentEventType == NEvent.eType.hell)
            {
                NextScene = defSystem.Scene.MAP;
                SoundHelper.instance.BgmPlay_CrossFade(SoundHelper.eNo.bgm_event_hell);
            }
            else
            {
                NextScene = defSystem.Scene.MAP;
                SoundHelper.instance.BgmPlay_CrossFade(SoundHelper.eNo.bgm_parallelworld);
            }
        }
        // The load-complete callback does nothing.
        GameSystem.SceneMove(NextScene, new GameSystem.OnSceneLoadComplete( ()=>
        {
            return;
        }));
    }

    /// <summary>
    /// Pays for a revival and schedules the continue state. "continue" spends p_nNeedNum diamonds
    /// through the header. "continue_card" subtracts p_nNeedNum from the revival card count and
    /// refreshes its display. Any other tag pays nothing. In every case, the defeat effect passed
    /// from State_Lose is destroyed and m_StateNext becomes Continue.
    /// </summary>
    public void Continue_OK(string p_ButtonTag, FxDraw p_FxDraw, int p_nNeedNum)
    {
        switch (p_ButtonTag)
        {
            case "continue": //宝石
            {
                CommonUI.instance.header.Dia_Use(p_nNeedNum);
                break;
            }
            case "continue_card": //復活カードを使う
            {
                GameInfo.instance.revivalCard -= p_nNeedNum;
                m_RevivalCard.CountUpdate();
                break;
            }
        }

        Destroy(p_FxDraw.gameObject);
        m_StateNext = eState.Continue;
    }
    #endregion 結果

    #region あきらめる
    /// <summary>
    /// Give-up state entered from the pause dialog. It settles the battle the same way SceneEnd
    /// does for raid and non-raid battles, but it leaves areaTurn as it is. Outside debug it always
    /// cross-fades to the parallel-world BGM, whatever the event type.
    /// </summary>
    IEnumerator State_Giveup()
    {
        m_bWin = false;

        TADebug.Log(eTAG, "バトル放棄");

        if(m_bRaidEventBattle == false)
        {
            GameInfo.instance.BattaleLose();
        }
        else
        {
            //倒したぶんだけのダメージを記憶する
            NEvent nevent = HotdogUtils.instance.hasEvent( NEvent.eType.raid);

            if (nevent != null)
            {    
                GameInfo.EventInfo evInfo = GameInfo.instance.EventInfoGet(nevent.event_no);

                // As in SceneEnd, only the first enemy's damage is stored before the loop breaks.
                foreach(EnemyBattle eb in m_EnemyCharList)
                {
                    evInfo.nLoopNum = eb.work.hpMax - (int)eb.work.hp;
                    break;
                }

                //現在ポイントを戻す
                CommonUI.instance.header.HP_Set(evInfo.nPoint);
                evInfo.nPoint   = 0;
            }
        }

        GameInfo.instance.BattaleEnd();

        defSystem.Scene NextScene;
        if(GameInfo.instance.isDebug)
        {
            NextScene = defSystem.Scene.TEST;
            SoundHelper.instance.BgmStop();
        }
        else
        {
            NextScene = defSystem.Scene.MAP;
            if(NextScene == defSystem.Scene.MAP)
            {
                SoundHelper.instance.BgmPlay_CrossFade(SoundHelper.eNo.bgm_parallelworld);
            }
        }
        GameSystem.SceneMove(NextScene, new GameSystem.OnSceneLoadComplete( ()=>
        {
            return;
        }));
        yield break;
    }
    #endregion あきらめる

    #region コンティニュー
    /// <summary>
    /// Revives the party and restarts the fight. It fully recovers the party, then waits in order
    /// for the SP refresh and the state refresh. It sets the battle BGM and re-initialises the
    /// player and enemy command objects and the attack order. Finally it returns to TurnStart.
    /// </summary>
    IEnumerator State_Continue()
    {
        TADebug.Log(eTAG, "コンティニュー");

        Player_RecoverAll();

        yield return StartCoroutine(SP_Update( 0 ));
        yield return StartCoroutine(State_Update( true ));

        BattleBgm_Set();

        m_BattleCommandPlayer.Init();
        foreach (EnemyBattle enemyChar in m_EnemyCharList)
        {
            enemyChar.battleCommand.Init();
        }

        AttackOrder_Init();

        // バトルスタートに戻す
        State_Next(eState.TurnStart);
    }

    /// <summary>
    /// Calls Recover on every cat, clears its action label, and refills the header HP.
    /// </summary>
    private void Player_RecoverAll()
    {
        foreach (CatBattle cat in m_CatCharList)
        {
            NCat ncat = cat.NCat;
             cat.Recover();

            cat.draw.actionLabel.Clear();
        }
        CommonUI.instance.header.HP_Full();
    }
    #endregion コンティニュー

    #region result
    /// <summary>
    /// Rolls the battle-set item drop from the rate-up value and the point's soul drop values. It
    /// returns the item ID, or 0 when nothing was rolled or the rolled name is missing from the
    /// item table, which is logged as an error.
    /// </summary>
    private int BonusBattleItem_Get()
    {
        int nItemID = 0;

        string itemName = m_BSet.ItemCalc( m_nBonusItemGetRateUp, m_PointData.SoulDrop, m_PointData.SoulDropSub );
        if( string.IsNullOrEmpty( itemName ) == false )
        {
            if( def.instance.itemTable.tableByName.ContainsKey( itemName ) == true )
            {
                nItemID = def.instance.itemTable.tableByName[itemName].ID;
            }
            else
            {
                TADebug.LogError(eTAG, "BonusItem_Get Error " + m_BSet.ID + " / " + itemName );
            }
        }
        return nItemID;
    }

    /// <summary>
    /// An area bonus item is given only when the battle is not a rematch and the point data names a
    /// bonus item. It returns true when that name resolves to a non-zero ID. p_nItemID is always
    /// assigned, and is 0 otherwise.
    /// </summary>
    private bool BonusAreaItem_Get( out int p_nItemID )
    {
        bool bGet = false;

        p_nItemID = 0;

        if( m_bRematch == false && m_PointData != null && string.IsNullOrEmpty( m_PointData.BonusItem ) == false )
        {
            p_nItemID = def.instance.itemTable.ItemIDGet( m_PointData.BonusItem );
            if( p_nItemID != 0 )
            {
                bGet = true;
            }
        }
        return bGet;
    }

    /// <summary>
    /// Delegates to m_BSet.KakeraCalc with the point's soul drop values; the zeroed outs are
    /// overwritten by that call.
    /// </summary>
    private bool BonusKakera_Get(out int p_nCatID, out int p_nKakeraRate)
    {
        p_nCatID = 0;
        p_nKakeraRate = 0;
        bool bGet = m_BSet.KakeraCalc( m_PointData.SoulDrop, m_PointData.SoulDropSub, out p_nCatID, out p_nKakeraRate );
        return bGet;
    }

    /// <summary>
    /// Same pattern as BonusKakera_Get, using m_BSet.KakeraCalcDecided, which takes no drop values.
    /// </summary>
    private bool BonusKakeraDecided_Get(out int p_nCatID)
    {
        p_nCatID = 0;
        bool bGet = m_BSet.KakeraCalcDecided( out p_nCatID );
        return bGet;
    }

    /// <summary>
    /// Builds the result shown in the result dialog. Non-raid battles sum the per-enemy coin and
    /// exp lists, while raid battles start at zero. A loss adds the first two parts from
    /// Exp_FinalGet and Coin_FinalGet, and a raid win adds the final amounts. Exp is then scaled by
    /// the BoostBet multiplier for the bet level. Items and cats come from GameInfo, or from the
    /// scene's own lists for raids, and event coins are added on a win.
    /// </summary>
    private GameInfo.stBattleResult Result_Create(bool p_bWin)
    {
        NMyInfo myInfo = GameInfo.instance.myInfo;

        int nCoin = 0;

        if( GameInfo.instance.currentGetCoins != null && m_bRaidEventBattle == false)
        {
            foreach (int nGetCoinNum in GameInfo.instance.currentGetCoins)
            {
                nCoin += nGetCoinNum;
            }
        }

        int nExp = 0;

        if( GameInfo.instance.currentGetExps != null && m_bRaidEventBattle == false)
        {
            foreach (int nGetExpNum in GameInfo.instance.currentGetExps)
            {
                nExp += nGetExpNum;
            }
        }


        // 負けた場合はボーナスがバグにより付与されないので付与する
        if( p_bWin == false )
        {
            int nBudExp1;
            int nBudExp2;
            int nBudExpTotal;
            // Only the first two parts are added; the total out value is not used.
            Exp_FinalGet(out nBudExp1, out nBudExp2, out nBudExpTotal);
            nExp += nBudExp1 + nBudExp2;

            int nBudCoin1;
            int nBudCoin2;
            int nBudCoinTotal;
            Coin_FinalGet(out nBudCoin1, out nBudCoin2, out nBudCoinTotal);
            nCoin += nBudCoin1 + nBudCoin2;
        }
        else if( m_bRaidEventBattle == true )
        {
            nExp += m_nExpFinal;
            nCoin += m_nCoinFinalNum;
        }

        // BoostBet 反映
        nExp = (int)(nExp * def.instance.BoostBet_Multiply( GameInfo.instance.betLevel ));

        // ネコ
        // アイテム
        // 敵のアイテムのアイテムレート加算
        List<int> itemIDList = null;
        List<int> itemValueList = null;

        List<NCat> catList = new List<NCat>();

        if( m_bRaidEventBattle == false )
        {
            // new List copies the entries, so later changes to the GameInfo lists do not alter
            // this result.
            itemIDList = new List<int>(GameInfo.instance.currentGetItems);
            itemValueList = new List<int>(GameInfo.instance.currentGetItemValues);

            foreach (int nCatID in GameInfo.instance.currentGetCats)
            {
                int nCatLevel = 0;
                // Every gained cat is created at level 0.
                NCat nCat = myInfo.CreateNCat(nCatID, nCatLevel);

                catList.Add(nCat);
            }
        }
        else
        {
            itemIDList = new List<int>(m_GetItems);
            itemValueList = new List<int>(m_GetItemValues);

            foreach (int nCatID in m_GetCats)
            {
                int nCatLevel = 0;
                NCat nCat = myInfo.CreateNCat(nCatID, nCatLevel);

                catList.Add(nCat);
            }
        }
        
        //イベントコインについても回収
        if(p_bWin == true && m_nEventCoinNum > 0)
        {
            nCoin += m_nEventCoinNum;
        }

        GameInfo.stBattleResult battleResult;
        battleResult = new GameInfo.stBattleResult();
        // A loss is labelled Giveup, the same as quitting from the pause dialog.
        battleResult.resultType = (p_bWin ? GameInfo.eBattleResultType.Clear : GameInfo.eBattleResultType.Giveup);
        battleResult.itemIDList = itemIDList;
        battleResult.itemValueList = itemValueList;
        battleResult.exp = nExp;
        battleResult.coin = nCoin;
        battleResult.catList = catList;

        int nNextLevel;
        int nNextExp;
        int nNextMaxExp;
        int nNextCost;
        //複数レベルアップ対応にて
        int nCanLevelUp3 = BattleCharWork.canLevelUp(myInfo.level, myInfo.exp, nExp,
                                                     out nNextLevel, out nNextExp, out nNextMaxExp, out nNextCost);

        battleResult.levelUpPlayer.levelUpCount  = nCanLevelUp3;

        battleResult.levelUpPlayer.currentLevel    = myInfo.level;
        battleResult.levelUpPlayer.currentExp      = myInfo.exp;
        battleResult.levelUpPlayer.currentMaxExp   = myInfo.needExp;
        battleResult.levelUpPlayer.currentCost     = myInfo.cost;

        battleResult.levelUpPlayer.nextLevel      = nNextLevel;
        battleResult.levelUpPlayer.nextExp        = nNextExp;
        battleResult.levelUpPlayer.nextMaxExp     = nNextMaxExp;
        battleResult.levelUpPlayer.nextCost       = nNextCost;

        battleResult.levelUpPlayer.sp = 0; //レベルアップによるSPはない

        battleResult.levelUpCats = new List<GameInfo.stBattleResult.stLevelUp>();
        {
            int nCatListCount = (m_CatCharList.Count > 1) ? (m_CatCharList.Count - 1) : (1);//ヘルパーのスロット分を引いたカウントを使用（ヘルパーが入っていたらヘルパー分のEXPが入っているため！）
            int nExpNow = 0;
            int i = 0;

            // Helper cats are skipped, and i counts only non-helpers. With a helper in slot 1, the
            // cats in slots 0 and 2 read currentGetSps[0] and [1].
            foreach (CatBattle cat in m_CatCharList)
            {
                NCat catChar = cat.NCat;
                if (catChar.isHelper)
                {
                    continue;
                }

                int nNextMaxExp2;
                int nNextLevel2;
                int nNextExp2;
                int nNextCost2;
                // nExpNow stays 0, so this check sees no gained exp; the next fields below simply
                // copy the current ones and levelUpCount is 0.
                int nCanLevelUp2 = BattleCharWork.canCatLevelUp(catChar, nExpNow, out nNextMaxExp2, out nNextLevel2, out nNextExp2, out nNextCost2);

                GameInfo.stBattleResult.stLevelUp levelUpCat;
                levelUpCat = new GameInfo.stBattleResult.stLevelUp();
                levelUpCat.NCat = catChar;

                levelUpCat.currentLevel = catChar.level;
                levelUpCat.currentExp = catChar.exp;
                levelUpCat.currentMaxExp = nNextMaxExp2;
                levelUpCat.levelUpCount = 0;

                //複数回対応にて
                levelUpCat.nextLevel = levelUpCat.currentLevel;
                levelUpCat.nextExp = levelUpCat.currentExp;
                levelUpCat.nextMaxExp = levelUpCat.currentMaxExp;
                
                levelUpCat.sp = GameInfo.instance.currentGetSps[i];

                battleResult.levelUpCats.Add(levelUpCat);
                i++;
            }
        }

        return battleResult;
    }
    #endregion result

    #region プレイヤー行動

    #region ターゲット設定
    private void onEnemyDidTouch(int p_EnemyIndex)
    {
        TargetEnemySet(p_EnemyIndex);
    }

    /// <summary>
    /// Toggles the enemy target and does nothing while m_bTargetDisable is set. All name labels are
    /// hidden first. Example: with enemy 1 targeted, tapping 1 hides its marker, leaves
    /// m_nTargetEnemy at -1 and returns. Tapping 2 instead moves the marker and name label to enemy
    /// 2 if it is alive.
    /// </summary>
    private void TargetEnemySet(int p_EnemyIndex)
    {
        if (m_bTargetDisable == true)
        {
            return;
        }

        int nEnemyTarget = m_nTargetEnemy;

        foreach (EnemyBattle enemyChar in m_EnemyCharList)
        {
            if (enemyChar.draw.nameLabel != null)
            {
                enemyChar.draw.nameLabel.SetActive(enemyChar, false);
            }
        }

        if (IsTargetEnemy == true)
        {
            m_EnemyCharList[m_nTargetEnemy].target.Visible(false);

            m_nTargetEnemy = -1;
        }

        // Compared with the target saved before clearing, so a second tap on the same enemy
        // deselects it.
        if (p_EnemyIndex == nEnemyTarget)
        {
            return;
        }

        m_nTargetEnemy = p_EnemyIndex;

        if (IsTargetEnemy == true)
        {
            EnemyBattle enemyChar = m_EnemyCharList[p_EnemyIndex];

            // For a dead enemy the index is still stored, but no marker or name label is shown.
            if (enemyChar.isLive == true)
            {
                enemyChar.target.Visible(true);

                enemyChar.draw.nameLabel.SetActive(enemyChar, true);
                m_nTargetEnemy = p_EnemyIndex;
            }
        }



    }
    #endregion ターゲット設定

    // 相性表
    public void onAttrSampleDidPush(UIButtonTween p_Sender)
    {
        //デバッグ表示ON中なら相性表を出さない
        if (TADebug.visible == true)
        {
            return;
        }

        // A time scale of 0 halts scaled time while the affinity chart is open; any button closes
        // it and sets the scale back to 1.
        Time.timeScale = 0f;

        Dialog dialog = DialogHelper.CreateCustom("menu/Dialogaffinity", null, (_dialog, btag) =>
        {
            _dialog.Close(true, (dialog_) =>
            {
                Time.timeScale = 1f;
            });
        });

        dialog.Open();
    }

    // ポーズ
    public void onPauseButtonDidPush(UIButtonTween p_Sender)
    {
        TADebug.Log(eTAG, "onPauseButtonDidPush");

        // The header item buttons are disabled and closed so items cannot be used while paused.
        HeaderItemButton_Enable(false);
        HeaderItemButton_Close(false);

        // 時間停止
        Time.timeScale = 0f;

        DialogPause dialog = DialogPause.Create(null, (_dialog, buttonTag) =>
        {
            _dialog.Close(true, (dialog_) =>
            {
                if (buttonTag == "yes")
                {
                    // ポーズ継続
                    Time.timeScale = 1f;

                    // The item buttons stay disabled while the reels are running (m_bReelStart);
                    // otherwise they are enabled and reopened.
                    if( m_bReelStart == true )
                    {
                        HeaderItemButton_Enable(false);
                    }
                    else
                    {
                        HeaderItemButton_Enable(true);
                        HeaderItemButton_Open();
                    }
                }
                else if (buttonTag == "no")
                {
                    //バトルから撤退
                    //戦利品確認
                    GameInfo.stBattleResult result = Result_Create(false);

                    DialogBattleResult dialog2 = DialogBattleResult.Create(GameInfo.eBattleResultType.Giveup, result, null, (_dialogResult, buttonTag_) =>
                    {
                        _dialogResult.Close(true, (dialogResult_) =>
                        {
                            if (buttonTag_ == "no")
                            {
                                // 戦利品へ
                                m_StateNext = eState.Giveup;
                            }

                            //ポーズ解除
                            Time.timeScale = 1f;
                        });
                    });
                    dialog2.Open();
                }
                else if (buttonTag == "close")
                {
                    //ポーズ解除
                    Time.timeScale = 1f;

                    if( m_bReelStart == true )
                    {
                        HeaderItemButton_Enable(false);
                    }
                    else
                    {
                        HeaderItemButton_Enable(true);
                        HeaderItemButton_Open();
                    }
                }
            });
        });

        // Sets the pause panel's sorting order to 25 so it draws in front of panels with a lower
        // order.
        dialog.panel.sortingOrder = 25;
        
        if (m_bRaidEventBattle == true)
        {
            dialog.messageLabel.text = Localization.Get("dialog_pause_raid_message");
        }
        else
        {
            dialog.messageLabel.text = Localization.Get("dialog_pause_message");
        }


        dialog.Open();

        // The retire button at index 1 is disabled after opening when the BattleCancel feature is
        // not enabled.
        if (GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.BattleCancel) == false)
        {
            UIButtonTween btnRetire = dialog.buttons[1];
            btnRetire.forceDisable();
        }
    }

    #region チュートリアル

    /// <summary>
    /// Resets tutorial state. m_Tutorial set to Dummy means no tutorial is running, which
    /// Tutorial_Exec requires before it starts one.
    /// </summary>
    void Tutorial_Init()
    {
        m_Tutorial  = TutoHelper.eTuto.Dummy;

        onTutoPlayerReelStarted = null;
        onTutoAllReelStopped    = null;
        m_bTutoStatePause       = false;
    }

    /// <summary>
    /// Runs one tutorial script and waits until it reports a status. It returns at once if another
    /// tutorial is running, and does nothing for Dummy. After m_Tutorial is reset, a status of -1
    /// triggers the in-battle tutorial skip.
    /// </summary>
    IEnumerator Tutorial_Exec(TutoHelper.eTuto p_Tuto)
    {
        if( m_Tutorial != TutoHelper.eTuto.Dummy )
        {
            yield break;
        }

        if( p_Tuto != TutoHelper.eTuto.Dummy )
        {
            m_Tutorial  = p_Tuto;
            int nStat   = 0;
            bool bWait  = true;
            HotdogUtils.instance.TutorialScript_Exec(
                m_Tutorial, 
                (int stat) => 
                {
                    nStat   = stat;
                    bWait   = false;

                    // The script is stopped from inside its own finish callback, after the status
                    // is recorded.
                    HotdogUtils.instance.ScriptStop();
                }, 
                onScriptCommandCallback,
                PanelManager.instance.alignmanScript);
            
            while(bWait == true)
            {
                yield return 0;
            }
            m_Tutorial  = TutoHelper.eTuto.Dummy;

            if( nStat == -1 )
            {
                HotdogUtils.instance.TutorialSkip_inBattle();
            }
        }
    }

    #endregion //チュートリアル

    #endregion プレイヤー行動

    #region 戦闘
    #region Auto
    // オートバトルボタン
    public void onAutoButtonDidPush(UIButtonTween p_Sender)
    {
        TADebug.Log(eTAG, "onAutoButtonDidPush");

        HeaderItemButton_Enable(false);
        HeaderItemButton_Close(false);

        // 時間停止
        Time.timeScale = 0f;

        // Time.timeScale is left at 0 when this method returns, with Auto_Setting started as a
        // coroutine.
        StartCoroutine(Auto_Setting());
    }
    #endregion Auto
    #endregion 戦闘
}
