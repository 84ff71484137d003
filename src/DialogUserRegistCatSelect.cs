/*
 * Lists the given cats as selectable rows. Once the player confirms one in a detail dialog, the
 * cat is added to the player's data and put in party slot 0, the next step is marked as play, the
 * data is saved, and OK is reported through the dialog's delegate. Cancelling the detail dialog
 * returns to the list with no changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogUserRegistCatSelect : Dialog
{
    public DialogUserRegistCatSelectItem prefCatSelectItem;

    public static string eTAG = "DialogUserRegistCatSelect";

    public static DialogUserRegistCatSelect Create(List<NCat> p_CatList, Transform parent, onDialogButtonDidPush del)
    {
        DialogUserRegistCatSelect newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogUserRegistCatSelect>("Menu/DialogUserRegistCatSelect");
        newDialog.AttachParent(parent);
        newDialog.gameObject.SetActive(false);

        newDialog.Init(p_CatList, del);
        return newDialog;
    }

    public void Init(List<NCat> p_CatList, onDialogButtonDidPush p_Del)
    {
        m_Del = p_Del;

        int a_nIndex = 0;
        foreach (NCat it in p_CatList)
        {
            DialogUserRegistCatSelectItem a_Item = GameObject.Instantiate<DialogUserRegistCatSelectItem>(prefCatSelectItem);
            // Each row's button carries its NCat and its index, and onCatDidSelect reads these
            // back from the sender.
            a_Item.button.objValue = it;
            a_Item.button.onClickEventSet(this, "onCatDidSelect", "cat", a_nIndex);
            a_Item.Init(it.charID, it.charRank, it.level);
            a_Item.name = "Cat" + a_nIndex;     // 行を番号で選べるように
            GameUtils.AttachChild(contentGrid.gameObject, a_Item.gameObject);
            ++a_nIndex;
        }

        // Reposition lays out the grid only once all rows have been attached.
        contentGrid.Reposition();
    }

    void onCatDidSelect(UIButtonTween p_Sender)
    {
        TADebug.Log(eTAG, "onCatDidSelect " + p_Sender.intValue);

        NCat a_NCat = (NCat)p_Sender.objValue;

        var a_Dialog = DialogCatDetail.Create(
            DialogCatDetail.eInfoType.Regist,
            a_NCat, 
            true, 
            null, 
            (Dialog dialog, string btag) =>
            {
                TADebug.Log(eTAG, "onCatDidSelect " + p_Sender.intValue);

                // The detail dialog is closed first, and its button tag is checked only inside the
                // close callback.
                dialog.Close(true, (Dialog dialog_) =>
                {
                    // A cancel tag leaves the player's data untouched. Any other tag adds the cat,
                    // and the object Cat_Add returns is the one placed in party slot 0.
                    if (btag == eCancel)
                        return;

                    //cat add
                    a_NCat = GameInfo.instance.myInfo.Cat_Add(a_NCat);
                    //party set
                    GameInfo.instance.myInfo.Party_Set(0, a_NCat);
                    GameInfo.instance.myInfo.todo = eRegistTodo.Play;
                    //save
                    GameInfo.Save(true);

                    m_Del(this, eOK);
                });
            });

        a_Dialog.Open();
    }

    void OnDestroy()
    {
    }

    IEnumerator Start()
    {
        while (m_bOpened == false)
        {
            yield return null;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
