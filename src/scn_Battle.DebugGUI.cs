/*
 * Debug and automation helpers for the battle scene, mostly drawn as an IMGUI test window.
 * OnGUITest places a draggable window whose OnGUITestWindow body builds buttons that act directly
 * on battle state: enemies, HP, experience, love points, fever, reels, cat speech, combo effects
 * and Time.timeScale. Helper methods such as TalkGUI, BoxItemGUI, ItemSkillGUI, ComboGUI and
 * AutoStopGUI each draw one row or section and run their action when pressed. Many actions run as
 * coroutines; several first hide the TADebug overlay so the effect can be seen. Auto_Setting is
 * the auto-battle mode dialog flow: it waits on dialog callbacks, then refreshes the auto button
 * label and the header buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;
using obvitro.consts;

public partial class scn_Battle : SceneBase
{
    #region Menber Function

    /// <summary>
    /// Coroutine that opens the auto-battle dialog and waits for it to close. It then shows the
    /// chosen mode for one real-time second and restores the header buttons and time scale.
    /// </summary>
    IEnumerator Auto_Setting()
    {
        // Flags shared with the dialog callbacks: a_bWait keeps the coroutine polling until a
        // close callback clears it, and a_bModeSet records whether a mode was confirmed.
        bool a_bWait = true;
        bool a_bModeSet = false;

        DialogAutoBattle a_Dialog = DialogAutoBattle.Create(null, (Dialog dialog, string buttonTag) =>
        {
            dialog.Close(true, (dialog_) =>
            {
                // Any button tag other than "close" counts as confirming a mode, so the
                // confirmation message is shown.
                a_bModeSet = (buttonTag != "close");
                a_bWait = false;
            });
        });
        a_Dialog.Open();

        // Polls once per frame until the close callback has run.
        while (a_bWait)
        {
            yield return 0;
        }

        if (a_bModeSet)
        {
            // モード選択完了表示
            yield return 0;
            // The localization key is built from the numeric auto type, e.g. type 2 gives
            // "dialog_auto_mode_2", which then fills the placeholder of the "set" message.
            string a_ModeText = Localization.Get("dialog_auto_mode_" + (int)PlayerInfo.instance.BattleAutoTypeGet());
            string a_Mes = string.Format(Localization.Get("dialog_auto_battle_set"), a_ModeText);
            // Re-armed so the second dialog's close callback can release the wait below.
            a_bWait = true;

            Dialog a_DialogMes = DialogHelper.Create(null, a_Mes, Dialog.eType.NoButton, false, null, (Dialog dialog, string buttonTag) =>
            {
                dialog.Close(true, (dialog_) =>
                {
                    a_bWait = false;
                });
            });
            a_DialogMes.Open();

            // Real time is used so the one-second display is not stretched or frozen by
            // Time.timeScale.
            float targetTime = Time.realtimeSinceStartup + 1;
            while (Time.realtimeSinceStartup < targetTime)
            {
                yield return 0;
            }
            // Simulates a button push on the button-less dialog so it closes through its callback;
            // the loop below waits for that callback to clear a_bWait.
            a_DialogMes.onButtonDidPush();

            while (a_bWait)
            {
                yield return 0;
            }

            // The auto button label is refreshed only when a mode was confirmed.
            AutoButtonTextChange();
        }

        // If the reels were spinning when the dialog was used, the header item buttons stay
        // disabled; otherwise they are re-enabled and reopened.
        if (m_bReelStart)
        {
            //回転中に設定変更した場合
            HeaderItemButton_Enable(false);
        }
        else
        {
            HeaderItemButton_Enable(true);
            HeaderItemButton_Open();
        }
        // Time scale is reset to normal speed when the flow ends, whichever branch ran.
        Time.timeScale = 1;
    }

    /// <summary>
    /// Rewrites the auto button caption from the same localization key pattern as the confirmation
    /// message; nothing happens if the button is not set.
    /// </summary>
    void AutoButtonTextChange()
    {
        // Buttonのテキスト入れ替え
        if (m_AutoButton != null)
        {
            m_AutoButton.buttonLabelTextSet(Localization.Get("dialog_auto_mode_" + (int)PlayerInfo.instance.BattleAutoTypeGet()));
        }
    }

    // 敵全滅演出
    public IEnumerator AllDead_Enemy()
    {
        // Each enemy in the list is passed to Enemy_Dead, whether or not it is still alive.
        foreach (EnemyBattle a_Enemy in m_EnemyCharList)
        {
            Enemy_Dead(a_Enemy, true);
        }
        // Scaled-time wait, so the delay before the Win transition follows Time.timeScale.
        yield return new WaitForSeconds(1.0f);
        m_StateNext = eState.Win;
    }

    public override void OnLateUpdate()
    {
    }

    public override void OnFixedUpdate()
    {
    }

    // デバッグ用ウィンドウ
    public void OnGUITest(int p_nWindowID)
    {
        // GUI.Window returns the rectangle after any drag, so storing it back keeps the window
        // where the user moved it.
        m_TestWinRect = GUI.Window(p_nWindowID, m_TestWinRect, OnGUITestWindow, "Test");
    }

    public void OnGUITestWindow(int p_nWindowID)
    {
        // Fixed 320x340 scroll area with both scrollbars always shown; every section below is
        // drawn inside it.
        m_TestScrollPos = GUILayout.BeginScrollView(m_TestScrollPos, true, true, GUILayout.Width(320), GUILayout.Height(340));

        GUILayout.BeginVertical("box");
        // 敵全滅
        if (GUILayout.Button("Win"))
        {
            // Run as a coroutine because AllDead_Enemy waits one second before requesting the Win
            // state.
            StartCoroutine(AllDead_Enemy());
        }

        // HP０で敗北
        if (GUILayout.Button("Lose"))
        {
            // Sets header HP to 0 and requests the lose state directly, skipping normal damage
            // handling.
            CommonUI.instance.header.HP_Set(0, true);
            m_StateNext = eState.Loose;
        }

        // バトル放棄
        if (GUILayout.Button("バトル放棄"))
        {
            // Ends the battle and the area before the scene change; the target scene depends on
            // the debug flag.
            GameInfo.instance.BattaleEnd();
            GameInfo.instance.AreaEnd(false);

            // マップへ
            if (GameInfo.instance.isDebug)
            {
                GameSystem.SceneMove(defSystem.Scene.TEST, () =>
                {
                });
            }
            else
            {
                GameSystem.SceneMove(defSystem.Scene.MAP, () =>
                {
                });
            }
        }

        // 欠片確率計算テスト
        if (GUILayout.Button("欠片抽選テスト"))
        {
            // Draws the shard bonus 10000 times and tallies how often each category and rate value
            // appears; the totals are logged below.
            Dictionary<int, int> a_DicCat = new Dictionary<int, int>();
            Dictionary<int, int> a_DicRate = new Dictionary<int, int>();
            for (int i = 0; i < 10000; ++i)
            {
                bool    a_Ret;
                int     a_Cat;
                int     a_Rate;

                a_Ret = BonusKakera_Get(out a_Cat, out a_Rate);
                if (!a_Ret)
                {
                    // A failed draw is counted under key 0 in both tallies, so key 0 mixes
                    // failures with any real category or rate 0.
                    a_Cat = 0;
                    a_Rate = 0;
                }
                // Manual count-or-insert: the first occurrence adds 1, later ones increment, e.g.
                // three hits on category 5 leave a_DicCat[5] = 3.
                if (a_DicCat.ContainsKey(a_Cat))
                {
                    a_DicCat[a_Cat] = a_DicCat[a_Cat] + 1;
                }
                else
                {
                    a_DicCat.Add(a_Cat, 1);
                }

                if (a_DicRate.ContainsKey((int)a_Rate))
                {
                    a_DicRate[(int)a_Rate] = a_DicRate[(int)a_Rate] + 1;
                }
                else
                {
                    a_DicRate.Add((int)a_Rate, 1);
                }
            }
            foreach (int key in a_DicCat.Keys)
            {
                TADebug.Log(eTAG, string.Format("Cat[{0}] = {1}", key, a_DicCat[key]));
            }
            foreach (int key in a_DicRate.Keys)
            {
                TADebug.Log(eTAG, string.Format("Rate[{0}] = {1}", key, a_DicRate[key]));
            }
        }

        // 経験値加算(1000)
        if (GUILayout.Button("バトルExp+1000"))
        {
            Exp_Add(1000);
        }
        // 経験値リセット
        if (GUILayout.Button("バトルExp 0"))
        {
            // Resets by passing a large negative amount rather than setting the value directly.
            Exp_Add(-999999);
        }
        // プレイヤー経験値加算
        if (GUILayout.Button("プレイヤーExp+1000"))
        {
            CommonUI.instance.header.Exp_Add(1000, true);
        }
        // シーンチェンジ
        if (GUILayout.Button("Change"))
        {
            GameSystem.SceneMove(defSystem.Scene.TITLE, () =>
            {
            });
        }
        // テクスチャロード
        if (GUILayout.Button("TextureLoad"))
        {
            ResourceManager.TextureLoad("cat/cat0000a", "png", true);
        }

        // Reboot
        if (GUILayout.Button("Reboot"))
        {
            GameSystem.SceneMove(defSystem.Scene.REBOOT, () =>
            {
            });
        }

        // 敵残りＨＰ１０％
        if (GUILayout.Button("敵のＨＰ－１０％"))
        {
            foreach (EnemyBattle a_Enemy in m_EnemyCharList)
            {
                if (!a_Enemy.isLive)
                {
                    continue;
                }

                // Each live enemy takes 10% of its max HP per press, e.g. hpMax 500 deals 50; dead
                // enemies are skipped.
                StartCoroutine(a_Enemy.DamageExec(a_Enemy.work.hpMax * 0.1f));
            }
        }

        // HP残り１
        if (GUILayout.Button("残りＨＰ　１"))
        {
            CommonUI.instance.header.HP_Set(1, false);
        }

        // 装備アイテム
        GUILayout.BeginVertical("box");
        GUILayout.Label("装備アイテム", GUILayout.ExpandWidth(false));
        ItemSkillGUI();
        GUILayout.EndVertical();

        // 消費アイテム
        GUILayout.BeginVertical("box");
        GUILayout.Label("消費アイテム", GUILayout.ExpandWidth(false));
        BoxItemGUI();
        GUILayout.EndVertical();

        // LP設定
        GUILayout.BeginVertical("box");
        GUILayout.Label("ラブポイント設定", GUILayout.ExpandWidth(false));
        GUILayout.BeginHorizontal();

        if (GUILayout.Button(" +100 ", GUILayout.ExpandWidth(false)))
        {
            StartCoroutine(SP_Update(100, true));
        }
        GUILayout.Space(5);

        if (GUILayout.Button(" -100 ", GUILayout.ExpandWidth(false)))
        {
            StartCoroutine(SP_Update(-100, true));
        }
        GUILayout.Space(5);

        if (GUILayout.Button(" MAX ", GUILayout.ExpandWidth(false)))
        {
            // 9999 is passed as an amount large enough to act as the MAX button.
            StartCoroutine(SP_Update(9999, true));
        }
        GUILayout.Space(5);

        // 全員１状態
        if (GUILayout.Button(" ALL 1 ", GUILayout.ExpandWidth(false)))
        {
            foreach (CatBattle a_cat in m_CatCharList)
            {
                // The delta is 1 minus each cat's sp, e.g. sp 50 gives -49, matching the "ALL 1"
                // label.
                StartCoroutine(a_cat.Lp_Update((a_cat.NCat.sp-1) * -1, false, () =>
                {

                }));
            }
        }

        GUILayout.Space(20);
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();

        // 手動停止インターフェイス
        GUILayout.BeginVertical("box");
        GUILayout.Label("強制停止", GUILayout.ExpandWidth(false));
        GUILayout.BeginHorizontal();
        // Each button stops the player's reels on the result named by its label; see AutoStopGUI.
        AutoStopGUI("ハズレ");
        AutoStopGUI("攻撃");
        AutoStopGUI("強打");
        AutoStopGUI("クリティカル");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        AutoStopGUI("防御");
        AutoStopGUI("優れた防御");
        AutoStopGUI("ウルトラ防御");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        AutoStopGUI("HP回復");
        AutoStopGUI("コイン");
        AutoStopGUI("コインBOX");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        AutoStopGUI("攻撃補正");
        AutoStopGUI("解除");
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();

        // エフェクトテスト
        GUILayout.BeginVertical("box");
        GUILayout.Label("コンボエフェクト", GUILayout.ExpandWidth(false));
        // First argument is the padded row label and second is the effect-table prefix that
        // ComboGUI extends with the combo count.
        ComboGUI("ハズレ　　　", "ハズレ");
        ComboGUI("攻撃　　　　", "攻撃（剣）　");
        ComboGUI("強打　　　　", "強打（双剣）　");
        ComboGUI("クリティカル", "クリティカル　");
        ComboGUI("防御　　　　", "防御（盾）　");
        ComboGUI("優れた防御　", "優れた防御（緑盾）　");
        ComboGUI("ウルトラ防御", "ウルトラ防御（紫盾）　");
        ComboGUI("コイン　　　", "コイン　");
        ComboGUI("コインBOX　 ", "宝箱　");
        ComboGUI("HP回復　　　", "ハート回復　");
        GUILayout.EndVertical();

        // リール回転速度変更
        GUILayout.BeginVertical("box");
        GUILayout.Label("リール回転速度", GUILayout.ExpandWidth(false));
        // The multiplier is shown as a rounded-up percentage, e.g. 1.0 shows 100%.
        GUILayout.Label("現在の速度：" + Mathf.CeilToInt(m_DbgReelSpd * 100) + "%", GUILayout.ExpandWidth(false));
        GUILayout.BeginHorizontal("box");
        if (GUILayout.Button("デフォルト", GUILayout.ExpandWidth(false)))
        {
            // Default resets the multiplier to 1 and each cat's reel speed to 360 degrees times
            // the base rotations per second.
            m_DbgReelSpd = 1.0f;
            foreach (CatBattle a_cat in m_CatCharList)
            {
                a_cat.reel.fRXVS = 360.0f * def.c_ReelRPS;
            }
        }
        if (GUILayout.Button(" ＋１０％ ", GUILayout.ExpandWidth(false)))
        {
            // Each step adds 0.1 to the multiplier and reapplies it to every cat's reel, e.g. two
            // presses give about 1.2 times the base speed.
            m_DbgReelSpd += 0.1f;
            foreach (CatBattle a_cat in m_CatCharList)
            {
                a_cat.reel.fRXVS = 360.0f * def.c_ReelRPS * m_DbgReelSpd;
            }
        }
        if (GUILayout.Button(" －１０％ ", GUILayout.ExpandWidth(false)))
        {
            m_DbgReelSpd -= 0.1f;
            foreach (CatBattle a_cat in m_CatCharList)
            {
                a_cat.reel.fRXVS = 360.0f * def.c_ReelRPS * m_DbgReelSpd;
            }
            TADebug.Log(eTAG, string.Format("現在のリール回転速度：{0}％", Mathf.CeilToInt(m_DbgReelSpd * 100)));
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();



        // リール状態変更
        GUILayout.BeginVertical("box");
        GUILayout.Label("リール状態", GUILayout.ExpandWidth(false));
        GUILayout.BeginHorizontal("box");
        if (GUILayout.Button("有利", GUILayout.ExpandWidth(false)))
        {
            foreach (CatBattle a_cat in m_CatCharList)
            {
                // Forces the reel condition on every cat; None below clears the override.
                a_cat.NCat.forceCondition = NCat.eSPCondition.Good;
            }
        }
        GUILayout.Space(20);
        if (GUILayout.Button("通常", GUILayout.ExpandWidth(false)))
        {
            foreach (CatBattle a_cat in m_CatCharList)
            {
                a_cat.NCat.forceCondition = NCat.eSPCondition.Normal;
            }
        }
        GUILayout.Space(20);
        if (GUILayout.Button("不利", GUILayout.ExpandWidth(false)))
        {
            foreach (CatBattle a_cat in m_CatCharList)
            {
                a_cat.NCat.forceCondition = NCat.eSPCondition.Bad;
            }
        }
        GUILayout.Space(20);
        if (GUILayout.Button("解除", GUILayout.ExpandWidth(false)))
        {
            foreach (CatBattle a_cat in m_CatCharList)
            {
                a_cat.NCat.forceCondition = NCat.eSPCondition.None;
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();

        if (GUILayout.Button("フィーバー突入"))
        {
            // The debug overlay is hidden first so the fever effect is visible.
            TADebug.skin = null;
            TADebug.visible = false;
            int a_nVal = Fever_Get();
            int a_nVal2 = FeverMax_Get();
            // The gain is the gap to the maximum, e.g. max 100 and current 30 adds 70, which fills
            // the gauge.
            int a_nVal3 = a_nVal2 - a_nVal;
            Fever_Add(a_nVal3);
        }
        if (GUILayout.Button("「リールスライド」"))
        {
            // Highest cell index is the cat work count minus one; the named animation's texture is
            // looked up in m_ReelTexture by the same name.
            int a_nMaxCellNo = m_CatWorkList.Count - 1;
            string a_StrAniName = "１個ずらし";
            m_ReelManagerPlayer.AllCellChange(a_StrAniName, m_ReelTexture[a_StrAniName], a_nMaxCellNo);
        }
        if (GUILayout.Button("「リールアクティブ」"))
        {
            int a_nMaxCellNo = m_CatWorkList.Count - 1;
            string a_StrAniName = "リール再回転";
            m_ReelManagerPlayer.AllCellChange(a_StrAniName, m_ReelTexture[a_StrAniName], a_nMaxCellNo);
        }

        GUILayout.BeginVertical("box");
        GUILayout.Label("台詞", GUILayout.ExpandWidth(false));

        // スキル発動時
        GUILayout.Space(30);
        // Each speech type gets one row of per-cat buttons from TalkGUI.
        GUILayout.Label("スキル使用時");
        GUILayout.BeginHorizontal();
        TalkGUI(CatTalk.eTalkType.Skill);
        GUILayout.EndHorizontal();

        GUILayout.Space(10);
        GUILayout.Label("フィーバー突入時");
        GUILayout.BeginHorizontal();
        TalkGUI(CatTalk.eTalkType.Fever);
        GUILayout.EndHorizontal();

        GUILayout.Space(10);
        GUILayout.Label("コンティニュー時");
        GUILayout.BeginHorizontal();
        TalkGUI(CatTalk.eTalkType.Continue);
        GUILayout.EndHorizontal();

        GUILayout.Space(10);
        GUILayout.Label("リール放置時");
        GUILayout.BeginHorizontal();
        TalkGUI(CatTalk.eTalkType.LeftSpin);
        GUILayout.EndHorizontal();

        GUILayout.Space(10);
        GUILayout.Label("LP状態　良い");
        GUILayout.BeginHorizontal();
        TalkGUI(CatTalk.eTalkType.LP_Good);
        GUILayout.EndHorizontal();

        GUILayout.Space(10);
        GUILayout.Label("LP状態　悪い");
        GUILayout.BeginHorizontal();
        TalkGUI(CatTalk.eTalkType.LP_Bad);
        GUILayout.EndHorizontal();

        GUILayout.Label("LP状態　悪い（２０％以下）");
        GUILayout.BeginHorizontal();
        TalkGUI(CatTalk.eTalkType.LP_Denger);
        GUILayout.EndHorizontal();

        GUILayout.Space(10);
        GUILayout.Label("LP状態　戦闘不能");
        GUILayout.BeginHorizontal();
        TalkGUI(CatTalk.eTalkType.LP_Worst);
        GUILayout.EndHorizontal();

        GUILayout.Space(10);
        GUILayout.Label("LP回復アイテムプレゼント");
        GUILayout.BeginHorizontal();
        TalkGUI(CatTalk.eTalkType.PresentItem);
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();

        // タイムスケール
        GUILayout.BeginVertical("box");
        GUILayout.Label("TimeScale", GUILayout.ExpandWidth(false));
        // Shows the raw Time.timeScale; the buttons below change it by 0.1 per press.
        GUILayout.Label("Current："+ Time.timeScale, GUILayout.ExpandWidth(false));
        GUILayout.BeginHorizontal("box");
        if (GUILayout.Button("Default", GUILayout.ExpandWidth(false)))
        {
            Time.timeScale = 1.0f;
        }
        if (GUILayout.Button(" ＋１０％ ", GUILayout.ExpandWidth(false)))
        {
            Time.timeScale += 0.1f;
        }
        if (GUILayout.Button(" －１０％ ", GUILayout.ExpandWidth(false)))
        {
            Time.timeScale -= 0.1f;
        }

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        // Closes the outermost "box" vertical opened before the Win button.
        GUILayout.EndVertical();

        GUILayout.EndScrollView(); //マウスのドラッグイベントを取得する。
        // The drag area covers the whole window; it comes after every control so the buttons
        // receive their clicks first.
        GUI.DragWindow(new Rect(0, 0, m_TestWinRect.width, m_TestWinRect.height));
    }

    // テストGUI:台詞

    /// <summary>
    /// テストGUI:台詞
    /// </summary>
    public void TalkGUI(CatTalk.eTalkType p_Type)
    {
        // One button per cat, labelled by its position in m_CatCharList starting at 0.
        int a_nNo = 0;
        foreach (CatBattle a_cat in m_CatCharList)
        {
            if (GUILayout.Button(" " + a_nNo + " ", GUILayout.ExpandWidth(false)))
            {
                StartCoroutine(TalkGUI_Exec(p_Type, a_cat));
            }
            GUILayout.Space(5);
            a_nNo++;
        }
    }

    /// <summary>
    /// テストGUI:台詞：実行主体
    /// </summary>
    public IEnumerator TalkGUI_Exec(CatTalk.eTalkType p_Type, CatBattle p_Cat)
    {
        // Hides the debug overlay while the speech runs and shows it again once CreateAndExec
        // finishes.
        TADebug.skin = null;
        TADebug.visible = false;
        yield return StartCoroutine(CatTalk.instance.CreateAndExec(p_Type, p_Cat));
        TADebug.visible = true;
    }

    /// <summary>
    /// テストGUI:消費アイテム
    /// </summary>
    public void BoxItemGUI()
    {
        // Rebuilds the list every GUI pass straight from the item and skill tables.
        foreach (int i in def.instance.itemTable.table.Keys)
        {
            Dictionary<string, SkillTable.Data> a_TblSkillByName = def.instance.skillTable.tableByName;
            ItemTable.Data a_ItemData = def.instance.itemTable.table[i];

            // Only consumable items whose skill name exists in the skill table get a button. i is
            // the item's ID (the table's key) handed to SkillItemData.
            if (a_ItemData.Type != eITEMTYPE.CONSUME || !a_TblSkillByName.ContainsKey(a_ItemData.Skill))
            {
                continue;
            }

            SkillTable.Data a_Data = a_TblSkillByName[a_ItemData.Skill];
            // Wraps the matched skill with the item's ID and 0 for use by ConsumeItemSkill_Exec.
            SkillItemData a_SkillItem = new SkillItemData(a_Data, i, 0);

            GUILayout.BeginHorizontal();
            if (GUILayout.Button(a_ItemData.Dispname, GUILayout.ExpandWidth(false)))
            {
                // The item is only used while some cat is acting; the first acting cat found
                // decides, and with none the method returns.
                CatBattle a_CatAction = null;
                foreach (CatBattle a_Cat in m_CatCharList)
                {
                    if (a_Cat.isAction)
                    {
                        a_CatAction = a_Cat;
                        break;
                    }
                }
                if (a_CatAction == null)
                {
                    return;
                }
                // These flags are set before the skill runs.
                m_bSkillActive = true;
                m_bLeftTimeDisable = true;

                ConsumeItemSkill_Exec(a_SkillItem, a_ItemData, true);
            }
            string a_StrLabel = string.Empty;
            string a_StrCaption = a_ItemData.Caption;
            a_StrCaption = a_StrCaption.Replace("n", string.Empty);

            // Splits the caption into 12-character lines: a 30-character caption gives a_Num 2, so
            // two 12-character lines plus a 6-character remainder; a 24-character caption ends
            // with a newline and no remainder.
            int a_MaxLength = 12;
            int a_Num = a_StrCaption.Length / a_MaxLength;
            for (int j = 0; j < a_Num; ++j)
            {
                string a_StrChange = a_StrCaption.Substring(0, a_MaxLength) + "\n";
                a_StrCaption = a_StrCaption.Remove(0, a_MaxLength);
                a_StrLabel += a_StrChange;
            }
            if (a_StrCaption.Length > 0)
            {
                a_StrLabel += a_StrCaption;
            }

            GUILayout.Label(a_StrLabel, GUILayout.ExpandWidth(false));
            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// テストGUI:装備アイテム
    /// </summary>
    public void ItemSkillGUI()
    {
        // Lists weapon and armor items, skipping any whose skill name contains one of the three
        // excluded phrases.
        foreach (int i in def.instance.itemTable.table.Keys)
        {
            ItemTable.Data a_ItemData = def.instance.itemTable.table[i];
            if (a_ItemData.Skill.Contains("チカラため") || a_ItemData.Skill.Contains("攻撃力アップ") || a_ItemData.Skill.Contains("ＨＰ回復Lv"))
            {
                continue;
            }

            if (a_ItemData.Type == eITEMTYPE.WEAPON || a_ItemData.Type == eITEMTYPE.ARMER)
            {
                if (GUILayout.Button(a_ItemData.Name, GUILayout.ExpandWidth(false)))
                {
                    // The same acting-cat rule as consumables: without an acting cat, nothing
                    // runs.
                    CatBattle a_CatAction = null;
                    foreach (CatBattle a_Cat in m_CatCharList)
                    {
                        if (a_Cat.isAction)
                        {
                            a_CatAction = a_Cat;
                            break;
                        }
                    }
                    if (a_CatAction == null)
                    {
                        return;
                    }
                    m_bSkillActive = true;
                    m_bLeftTimeDisable = true;

                    // i is the item's ID (the table's key), not a count of the buttons shown.
                    ItemSkill_Exec(i, a_CatAction, true);
                }
            }
        }
    }

    /// <summary>
    /// テストGUI:コンボエフェクト
    /// </summary>
    /// <param name="p_ReelName"></param>
    /// <param name="p_EffectName"></param>
    public void ComboGUI(string p_ReelName, string p_EffectName)
    {
        GUILayout.BeginHorizontal("box");

        GUILayout.Label(p_ReelName, GUILayout.ExpandWidth(false));
        GUILayout.Space(10);
        if (GUILayout.Button(" ４ ", GUILayout.ExpandWidth(false)))
        {
            TADebug.skin = null;
            TADebug.visible = false;
            StartCoroutine(EffectTest((p_EffectName + "4連"), 4));
        }
        GUILayout.Space(5);
        if (GUILayout.Button(" ５ ", GUILayout.ExpandWidth(false)))
        {
            TADebug.skin = null;
            TADebug.visible = false;
            StartCoroutine(EffectTest((p_EffectName + "5連"), 5));
        }
        GUILayout.Space(5);
        if (GUILayout.Button(" ６ ", GUILayout.ExpandWidth(false)))
        {
            TADebug.skin = null;
            TADebug.visible = false;
            StartCoroutine(EffectTest((p_EffectName + "6連"), 6));
        }
        GUILayout.Space(10);
        GUILayout.Label("Combo", GUILayout.ExpandWidth(false));
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Draws one forced-stop button; its label doubles as the result name passed with the player's
    /// reel count.
    /// </summary>
    public void AutoStopGUI(string p_Name)
    {
        if (GUILayout.Button(p_Name, GUILayout.ExpandWidth(false)))
        {
            PlayerAutoReel_Stop(p_Name, m_ReelManagerPlayer.reelNum);
        }
    }

    /// <summary>
    /// エフェクトテスト実行
    /// </summary>
    public IEnumerator EffectTest(string p_FxName, int p_nCombo)
    {
        // Blocks touch input and hides the start prompt and debug overlay during the effect; touch
        // and prompt come back at the end.
        TouchDisable.isDisable = true;
        m_PressToStart.SetActive(false);
        TADebug.skin = null;
        TADebug.visible = false;

        float a_fWait = 0.0f;

        // The effect is centred over the reels it covers, e.g. a 4-combo uses the midpoint of
        // reels 0 and 3; a 6-combo uses x = 0 instead. y is fixed at -200.
        Vector2 a_Pos = m_ReelManagerPlayer.Reel_Get(0).transform.localPosition;
        Reel a_StartReel = m_ReelManagerPlayer.Reel_Get(0);
        Reel a_EndReel = m_ReelManagerPlayer.Reel_Get(0 + p_nCombo - 1);
        if (p_nCombo != 6)
        {
            a_Pos.x = (a_StartReel.transform.localPosition.x + a_EndReel.transform.localPosition.x) / 2;
        }
        else
        {
            a_Pos.x = 0;
        }
        a_Pos.y = -200.0f;

        GameObject a_Obj;
        // Spawns the effect from the fx table under catField with an empty completion callback.
        a_Obj = FxDraw.Create(def.instance.fxTable.table[p_FxName], catField.transform, a_Pos, (float a_fAniTime) =>
        {
        }, 24).gameObject;

        // One frame is yielded before reading the clip length so the Animator on the first child
        // has a current state; the wait then lasts that length plus 0.5 seconds.
        Animator a_Anim = a_Obj.transform.GetChild(0).GetComponent<Animator>();
        yield return 0;
        float a_fDuration = a_Anim.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(a_fDuration + 0.5f);

        // a_fWait stays 0, so this adds no delay.
        yield return new WaitForSeconds(a_fWait);
        TouchDisable.isDisable = false;
        m_PressToStart.SetActive(true);
    }

    #endregion Menber Function
}
