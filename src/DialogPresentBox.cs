/*
 * Lists the unclaimed presents and claims one per tap. Create holds the dialog closed until Start
 * has fetched the list and built a button for each present. A tap sends the claim, and on success
 * the gift is added to the player, saved, and its button destroyed.
 */
using UnityEngine;
using System.Collections;
using obvitro.network;

/// <summary>
/// プレゼントボックス（受け取っていないプレゼントの一覧。押すと受け取る）
/// </summary>
public class DialogPresentBox : Dialog
{
	public static string eTAG = "DialogPresentBox";

	public UIButtonTween prefPresentItem;

	public static DialogPresentBox Create(Transform parent, onDialogButtonDidPush del)
	{
		DialogPresentBox newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogPresentBox>("Menu/DialogPresentBox");
		newDialog.AttachParent(parent);
		newDialog.gameObject.SetActive(false);

		newDialog.Init();
		newDialog.del = del;
		newDialog.m_bWaitOpen = true;
		return newDialog;
	}

	IEnumerator Start()
	{
		base.Start();

		ResultPresentGet a_Result = null;
		bool a_bWait = true;
		TANetworkManager.instance.Get(TANetworkManager.instance.present_get(), (Results results) => {
			if (results.resCode == (int)TANetworkManager.eResCode.OK)
			{
				a_Result = results.Get<ResultPresentGet>();
			}
			a_bWait = false;
		}, false);
		while (a_bWait)
		{
			yield return 0;
		}
		// The hold on opening is released even when the fetch failed.
		m_bWaitOpen = false;

		Container_Clear();
		// A failed fetch or a null list gives an empty container.
		if (a_Result != null && a_Result.presents != null)
		{
			foreach (NPresent a_Present in a_Result.presents)
			{
				UIButtonTween a_Item = GameObject.Instantiate<UIButtonTween>(prefPresentItem);
				a_Item.name = "Present" + a_Present.uid;
				a_Item.buttonLabelTextSet(string.Format("{0}\n{1} x{2}", a_Present.title, a_Present.item_name, a_Present.item_num));
				a_Item.objValue = a_Present;
				a_Item.onClickEventSet(this, "onItemDidPush", "present");
				Container_Add(a_Item.gameObject);
			}
		}
		Container_Reposition();
	}

	// 受け取り
	void onItemDidPush(UIButtonTween p_Sender)
	{
		NPresent a_Present = (NPresent)p_Sender.objValue;
		TADebug.Log(eTAG, "onItemDidPush " + a_Present.uid);
		// The button is disabled while the claim is pending, so a second tap cannot send it twice.
		p_Sender.forceDisable();

		TANetworkManager.instance.Get(TANetworkManager.instance.present_user_got(a_Present.uid), (Results results) => {
			if (results.resCode != (int)TANetworkManager.eResCode.OK)
			{
				// On a failed claim the button is enabled again so it can be retried.
				p_Sender.forceEnable();
				return;
			}
			// A cat present becomes a cat and any other type becomes an item; if none is created,
			// nothing is added, but the claim still goes on.
			if (a_Present.item_type == "CAT")
			{
				NCat a_NCat = HotdogUtils.CreateNCat(a_Present.item_name, a_Present.item_num, true);
				if (a_NCat != null)
				{
					GameInfo.instance.myInfo.Cat_Add(a_NCat);
				}
			}
			else
			{
				NItem a_NItem = HotdogUtils.CreateNItem(a_Present.item_type, a_Present.item_name, a_Present.item_num, true);
				if (a_NItem != null)
				{
					GameInfo.instance.myInfo.Item_Add(a_NItem);
				}
			}
			GameInfo.Save(false);
			CommonUI.instance.header.DrawUpdate();
			SoundHelper.instance.SePlay(SoundHelper.eNo.se_item_buysell);
			// The claimed entry is removed from the list.
			Destroy(p_Sender.gameObject);
			DialogHelper.InstantMessage(string.Format(Localization.Get("dialog_present_got"), a_Present.title));
		}, false);
	}
}
