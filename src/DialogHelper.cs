/*
 * Static helpers that build and show Dialog prefabs for common cases: plain messages, yes/no
 * prompts, toasts, a currency shortfall prompt that can lead into the shop, a cat sale
 * confirmation backed by a network request, and an item-slot-full notice. Every builder loads a
 * prefab through ResourceManager, attaches it to the given parent and deactivates it. The Instant
 * methods then open the dialog at once, while Create and CreateCustom return it inactive for the
 * caller to open. Results flow back through the button delegate or an Action<bool>, usually after
 * the dialog has finished closing.
 */
using obvitro.network;
using System;
using UnityEngine;

public class DialogHelper
{
    private static string eTAG = "DialogGeneric";

    /// <summary>
    /// 通常のOpenが行われたときにはDeleteされないので、明示的に得削除する必要がある
    /// </summary>
    public static Dialog Create(string p_Title, string p_Message,
        Dialog.eType p_Type, bool p_canCancel, Transform parent,
        Dialog.onDialogButtonDidPush del, string p_PrefName = null)
    {
        // A null prefab name falls back to the standard dialog prefab.
        if(p_PrefName == null)
        {
            p_PrefName = "Dialog/Dialog";
        }
        Dialog dialog = ResourceManager.PrefabLoadAndInstantiate<Dialog>(p_PrefName);
        dialog.AttachParent(parent);
        // Deactivated right after loading, so nothing shows until Open is called.
        dialog.gameObject.SetActive(false);
        dialog.Init(p_Title, p_Message, p_Type, p_canCancel, del);
        dialog.ButtonLabelSpSetDefault();

        return dialog;
    }

    public static Dialog CreateCustom(string prefabName, string p_Title, string p_Message,
        Dialog.eType p_Type, bool p_canCancel, Transform parent, Dialog.onDialogButtonDidPush del)
    {
        Dialog dialog = ResourceManager.PrefabLoadAndInstantiate<Dialog>(prefabName);
        dialog.AttachParent(parent);
        dialog.gameObject.SetActive(false);
        dialog.Init(p_Title, p_Message, p_Type, p_canCancel, del);

        return dialog;
    }

    /// <summary>
    /// This overload skips Init, so the title, message, type and cancel setting stay as the prefab
    /// has them; only the button delegate is set.
    /// </summary>
    public static Dialog CreateCustom(string prefabName, Transform parent, Dialog.onDialogButtonDidPush del)
    {
        Dialog dialog = ResourceManager.PrefabLoadAndInstantiate<Dialog>(prefabName);
        dialog.AttachParent(parent);
        dialog.gameObject.SetActive(false);
        dialog.del = del;

        return dialog;
    }

    public static Dialog Toast(string p_Messaeg, float p_Time)
    {
        // Uses the toast prefab with no buttons and no parent.
        Dialog a_Dialog = CreateCustom("Dialog/DialogToast", null, p_Messaeg, Dialog.eType.NoButton, false, null, null);
        a_Dialog.Open(false, (Dialog dialog) => { 
            // The object is destroyed p_Time seconds after the open callback runs, so the toast
            // goes away without any input.
            GameObject.Destroy(a_Dialog.gameObject, p_Time);
        });

        return a_Dialog;
    }

    public static Dialog InstantMessage(string p_Title, string p_Messaeg, 
        Dialog.onDialogButtonDidPush p_Callback = null, string p_PrefName = null)
    {
        Dialog dialog = Create(p_Title, p_Messaeg, Dialog.eType.OK, false, null, p_Callback, p_PrefName);
        dialog.ButtonLabelSpSetDefault();
        dialog.Open();

        return dialog;
    }

    public static Dialog InstantMessage(string p_Messaeg, 
        Dialog.onDialogButtonDidPush p_Callback = null, string p_PrefName = null, Transform p_Parent = null)
    {
        // Passes a null title; unlike the titled overload, this one lets the caller choose a
        // parent.
        Dialog dialog = Create(null, p_Messaeg, Dialog.eType.OK, false, p_Parent, p_Callback, p_PrefName);
        dialog.ButtonLabelSpSetDefault();
        dialog.Open();

        return dialog;
    }

    public static Dialog InstantMessageYesNo(string p_Messaeg,
        Dialog.onDialogButtonDidPush p_Callback = null, string p_PrefName = null)
    {
        Dialog dialog = Create(null, p_Messaeg, Dialog.eType.YesNo, false, null, p_Callback, p_PrefName);
        dialog.ButtonLabelSpSetDefault();
        dialog.Open();

        return dialog;
    }

    public static Dialog InstantMessageYesNo(string p_Messaeg, Transform p_Parent,
        Dialog.onDialogButtonDidPush p_Callback = null, string p_PrefName = null)
    {
        Dialog dialog = Create(null, p_Messaeg, Dialog.eType.YesNo, false, p_Parent, p_Callback, p_PrefName);
        dialog.ButtonLabelSpSetDefault();
        dialog.Open();

        return dialog;
    }

    public static void InstantNotenough(DialogShop.eKind p_Kind, int p_nNeedNum, Transform p_Parent, Action<bool> p_Callback)
    {
        // msg stays null when the balance covers p_nNeedNum, and also for any kind other than Dia
        // or Coin.
        string msg = null;
        switch(p_Kind)
        {
            case DialogShop.eKind.Dia:
                if(CommonUI.instance.header.Dia_Get() < p_nNeedNum)
                {
                    msg = string.Format(Localization.Get("dialog_shop_coin_notenough_dia"));
                }
                break;
            case DialogShop.eKind.Coin:
                if (CommonUI.instance.header.Coin_Get() < p_nNeedNum)
                {
                    msg = string.Format(Localization.Get("dialog_shop_coin_notenough_coin"));
                }
                break;
        }

        // With no shortfall, the callback gets true at once and no dialog is shown.
        if (msg == null)
        {
            p_Callback(true);
            return;
        }

        //"足りません。購入しますか？"
        Create(null, msg, Dialog.eType.YesNo, false, null, (Dialog dialog, string btag) => {
            // The choice is acted on only after the prompt has closed, and any tag other than yes
            // ends with false.
            dialog.Close(true, (Dialog dialog_) => {
                if(btag == "yes")
                {
                    // The shop opens for the same kind, and the balance is read again once the
                    // shop closes.
                    DialogShop shopDialog = DialogShop.Create(p_Kind, true, null, (Dialog shop, string shopTag) =>
                    {
                        shop.Close(true, (Dialog shop_) =>
                        {
                            // Example: need 50 diamonds, have 30, buy 100 in the shop; Dia_Get
                            // then returns 130, which is at least 50, so the callback gets true.
                            // Closing the shop without buying gives false.
                            bool ret = false;
                            if (p_Kind == DialogShop.eKind.Dia && CommonUI.instance.header.Dia_Get() >= p_nNeedNum)
                            {
                                ret = true;
                            }
                            if (p_Kind == DialogShop.eKind.Coin && CommonUI.instance.header.Coin_Get() >= p_nNeedNum)
                            {
                                ret = true;
                            }
                            p_Callback(ret);
                        });

                    });
                    shopDialog.Open();
                }
                else
                {
                    p_Callback(false);
                    return;
                }
            });
        }).Open();
    }

    public static void InstantCatSell(NCat p_NCat, Action<bool> p_Callback)
    {
        // The cat's table entry, looked up by charID, supplies the price shown in the title and
        // sent to the server, and the name used in the message.
        CharTable.Data dat = def.instance.catTable.tableList[p_NCat.charID];

        int a_nPrice = dat.SellPrice;
        string catName = dat.DispName;

        string title = string.Format(Localization.Get("dialog_cat_sell_title"), a_nPrice);
        string msg;
        // Kakera cats use a different message text.
        if(p_NCat.isKakera)
        {
            msg = string.Format(Localization.Get("dialog_cat_sell_msssage_kakera"), catName);
        }
        else
        {
            msg = string.Format(Localization.Get("dialog_cat_sell_msssage"), catName);

        }

        Dialog sellDialog = CreateCustom("Menu/DialogCatSell", title, msg, Dialog.eType.YesNo, false, null, (Dialog dialog, string btag) => {
            dialog.Close(true, (Dialog dialog_) => {
                if(btag == "yes")
                {
                    // On yes, a sell request carrying the cat and the price is sent.
                    TANetworkManager.instance.Get(
                        TANetworkManager.instance.mycat_sell(p_NCat, a_nPrice),
                        (Results results) => {
                            ResultMyCatSell resultMyCatSell = null;
                            // Only resCode 200 counts as success; any other code gives false with
                            // no message.
                            if(results.resCode == 200)
                            {
                                resultMyCatSell = results.Get<ResultMyCatSell>();
                                // Local state is made to match the server: the cat is removed,
                                // free and paid coins are overwritten with the returned values,
                                // the info is saved and the header is redrawn.
                                GameInfo.instance.myInfo.Cat_Delete(p_NCat);
                                GameInfo.instance.myInfo.nCoinFree = resultMyCatSell.coin_free;
                                GameInfo.instance.myInfo.nCoinPayed = resultMyCatSell.coin_pay;
                                GameInfo.Save(false);
                                CommonUI.instance.header.DrawUpdate();

                                //success
                                string doneMsg = Localization.Get("dialog_cat_sell_done");
                                InstantMessage(doneMsg,(Dialog dialog__, string btag__) => {
                                    // The true result is delivered only after the done message has
                                    // been closed.
                                    dialog__.Close(true, (Dialog dialog___) => { p_Callback(true); });
                                });
                            }
                            else
                            {
                                p_Callback(false);
                            }
                        }
                        , false);
                }
                else
                {
                    p_Callback(false);
                }
            });
        });
        sellDialog.Open();
    }

    public static Dialog InstantItemFull(NItem p_NItem, Dialog.onDialogButtonDidPush p_Callback = null)
    {
        ItemTable.Data dat = def.instance.itemTable.table[p_NItem.itemID];

        string title = null;
        // The message text is the same whatever the item.
        string msg = string.Format(Localization.Get("dialog_helper_itemslot_full"));
        Dialog dialog = Create(title, msg, Dialog.eType.OK, false, null, p_Callback);
        dialog.ButtonLabelSpSetDefault();
        dialog.Open();

        return dialog;
    }

}
