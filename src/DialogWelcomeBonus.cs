/*
 * Builds and runs the welcome bonus dialog, which lists one reward row per day for 30 days and
 * lets the player claim today's row. Create instantiates the prefab inactive and calls Init, so
 * the day index and button delegate are stored before the Start coroutine builds the list. Start
 * reads the claimed-days bit mask from GameInfo, builds each row from the welcome bonus table,
 * centers the list on today's row and saves the day count. onItemButtonDidPush sets today's bit,
 * grants the item, saves, and shows a confirmation dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;

#pragma warning disable 219

public class DialogWelcomeBonus : Dialog
{

    public TANGUIScrollContainer scrollContainer;

    public DialogWelcomeBonusItem prefDialogWelcomeBonusItem;



    private int m_nDayCount;

    /// <summary>
    /// Deactivating before Init means Start, which Unity runs only on an active object, cannot run
    /// before m_nDayCount and del are set.
    /// </summary>
    public static DialogWelcomeBonus Create(int p_nDayCount, Transform parent, Dialog.onDialogButtonDidPush del)
    {
        DialogWelcomeBonus dialog;
        dialog = ResourceManager.PrefabLoadAndInstantiate<DialogWelcomeBonus>(@"Menu/DialogWelcomeBonus");
        dialog.AttachParent(parent);
        dialog.gameObject.SetActive(false);
        dialog.Init(p_nDayCount, del);
        return dialog;
    }

    public void Init(int p_nDayCount, Dialog.onDialogButtonDidPush p_Del)
    {
        del = p_Del;
        m_nDayCount = p_nDayCount;
    }
    private void OnDestroy()
    {
    }

    public static string eTAG = "DialogWelcomeBonus";

    IEnumerator Start()
    {
        base.Start();
        yield return new WaitForEndOfFrame();
        bool a_bWait = true;

        messageLabel.text = Localization.Get("dialog_welcome_bonus_message");

        List<BonusTable.Data> a_DataList = def.instance.bonusTable.table[BonusTable.WELCOME];
        DialogWelcomeBonusItem a_TodayItem = null;
        int a_nGotFlag = GameInfo.instance.WelcomeBonus;
        scrollContainer.Clear();
        // Reads exactly the first 30 entries of the welcome table, with index i as the zero-based
        // day.
        for ( int i = 0 ; i < 30 ; i++ )
        { 
            BonusTable.Data a_Bonus = a_DataList[i];
            string a_Kind = a_Bonus.Type;
            string a_Name = a_Bonus.Name;
            int a_nNum = a_Bonus.LottoNum();
            // Players at or above the entry's rank threshold get the multiplied amount: LottoNum
            // 100 with Multiply 2 gives 200.
            if ( GameInfo.instance.myInfo.payRank >= a_Bonus.Hdc )
            {
                a_nNum *= a_Bonus.Multiply;
            }
            NItem a_NItemWelcome = HotdogUtils.CreateNItem(a_Kind, a_Name, a_nNum, false);

            DialogWelcomeBonusItem a_Item = Instantiate<DialogWelcomeBonusItem>(prefDialogWelcomeBonusItem);
            int a_nItemNo = a_NItemWelcome.itemID;
            int a_nItemNum = a_NItemWelcome.num;
            // Bit i of the mask marks day i as claimed: a mask of 5 (binary 101) marks days 0 and
            // 2.
            bool a_bGot = ((a_nGotFlag & (1 << i)) != 0);
            // Only the row whose index equals m_nDayCount becomes today's row; a day count outside
            // 0..29 leaves it null and turns centering off below.
            if ( i == m_nDayCount ) { a_TodayItem = a_Item; }
            string a_Title = string.Format(Localization.Get("dialog_welcome_bonus_title"), i+1);
            int a_nHDC = a_Bonus.Hdc;
            int a_nHDCMultiplyRate = a_Bonus.Multiply;
            a_Item.Init(i,m_nDayCount, a_NItemWelcome, a_Title, a_bGot, a_nHDC, a_nHDCMultiplyRate);
            a_Item.okButton.onClickEventSet(this, "onItemButtonDidPush", "item", a_Item);
            scrollContainer.Add(a_Item.gameObject);
        }

        scrollContainer.Reposition();

        // The day count is recorded and saved after the list is built, whether or not the player
        // claims anything.
        GameInfo.instance.WelcomeDayCount_Update(m_nDayCount);
        GameInfo.Save(false);




        m_bWaitOpen = false;
        if ( a_TodayItem != null )
        {
            scrollView.centerOnChild.onCenter = onCenter;
            scrollView.centerOnChild.CenterOn(a_TodayItem.transform);
        }
        else
        {
            scrollView.centerOnChild.enabled = false;
        }
        // Keeps the coroutine alive until the base dialog reports it has opened.
        while(!m_bOpened) { yield return 0; }


    }


    // 中央寄せが終わったときのコールバック
    private void onCenter(GameObject p_Object)
    {
        // Turning centering off after the first centering stops the scroll view from snapping back
        // to today's row when the player drags it.
        scrollView.centerOnChild.enabled = false;
    }



    // アイテムボタンを押したときのコールバック
    private void onItemButtonDidPush(UIButtonTween p_Sender)
    {
        TADebug.Log(eTAG, "onItemButtonDidPush "+p_Sender.intValue);
        DialogWelcomeBonusItem a_Item = (DialogWelcomeBonusItem)p_Sender.objValue;
        NItem a_NItem = a_Item.m_NItem;
        int a_nGot = GameInfo.instance.WelcomeBonus;
        // Marks the current day, not the pushed row's index, as claimed. Only today's row has a
        // usable OK button (see DialogWelcomeBonusItem.Init). Masking with 31 keeps the shift
        // within an int: day 3 sets bit value 8.
        a_nGot |= (1 << (m_nDayCount&31));
        GameInfo.instance.WelcomeBonus = a_nGot;
        // The claimed flag is saved before the item is added, and the state is saved again after
        // the item is granted.
        GameInfo.Save(false);
        {
            GameInfo.instance.myInfo.Item_Add(a_NItem);
            GameInfo.Save(false);
            CommonUI.instance.header.DrawUpdate();
        }
        a_Item.Got();

        ItemTable.Data a_ItemData = def.instance.itemTable.table[a_NItem.itemID];
        string a_Message = string.Format(Localization.Get("dialog_welcome_bonus_confirm"), a_NItem.num, a_ItemData.Dispname);
        // The analytics event is sent only when the player closes the confirmation, and it carries
        // the item's internal name and the day index.
        DialogIconMessage a_Dialog = DialogIconMessage.CreateForItem(a_NItem.itemID, a_Message, null, delegate(Dialog dialog,string btag) {
            dialog.Close();
            AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BAR,AnalyzeHelper.eAction.WELCOME, a_ItemData.Name, m_nDayCount);
        });
        a_Dialog.TitleSet("ui_plate_tx054");
        a_Dialog.Open();

    }


	void Update ()
    {
	}

}
