/*
 * Lists the books and lets the player read, buy or rent each one. Create builds the dialog hidden
 * and holds it closed, and Start fetches the books and the user's purchases in one request before
 * it fills the list. Item taps open the reader or run a purchase through confirmation and a
 * currency check, and Book_Purchase records the result. The user purchases in m_RU are shared by
 * the list fill and the purchase step.
 */
using UnityEngine;
using System.Collections;
using obvitro.network;

/// <summary>
/// 本の一覧（ホットドッグプレス）. 購入・1日レンタルと、リーダーで読む.
/// </summary>
public class DialogBookSelect : Dialog
{
	public enum eKind
	{
		Backnumber,		//!< 最新号とバックナンバー
	}

	public static string eTAG = "DialogBookSelect";

	public DialogBookSelectItem prefBookItem;

	private ResultBookUserGet m_RU;

	public static DialogBookSelect Create(eKind p_Kind, bool p_bEnableCloseButton, Transform parent, onDialogButtonDidPush del)
	{
		DialogBookSelect newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogBookSelect>("Book/DialogBookSelect");
		newDialog.AttachParent(parent);
		newDialog.gameObject.SetActive(false);

		newDialog.Init();
		newDialog.del = del;
		newDialog.CloseButton_Enable(p_bEnableCloseButton);
		// 一覧ができるまで開かない
		newDialog.m_bWaitOpen = true;
		return newDialog;
	}

	/// <summary>
	/// Start runs as a coroutine, so the base setup runs first and the network wait comes after it.
	/// </summary>
	IEnumerator Start()
	{
		base.Start();

		ResultBookGet a_RB = null;
		bool a_bWait = true;
		// Both requests are sent in one call, and both results are read only on code 200.
		TANetworkManager.instance.Get(TANetworkManager.instance.book_get(), TANetworkManager.instance.book_user_get(), (Results results) => {
			if (results.resCode == 200)
			{
				a_RB = results.Get<ResultBookGet>();
				m_RU = results.Get<ResultBookUserGet>();
			}
			a_bWait = false;
		}, false);
		while (a_bWait)
		{
			yield return 0;
		}
		// The hold on opening is released before the failure check, so the dialog is not held open
		// either way.
		m_bWaitOpen = false;
		if (a_RB == null)
		{
			// If the fetch failed, the dialog's delegate gets eClose, and the list stays empty.
			m_Del(this, eClose);
			yield break;
		}

		// 先頭が最新号、以降はバックナンバー
		Container_Clear();
		int a_nIndex = 0;
		foreach (ResultBookGet.Book a_Book in a_RB.books)
		{
			// Only the first book in the order given counts as the latest issue.
			a_Book.is_backnumber = a_nIndex > 0;
			DialogBookSelectItem a_Item = GameObject.Instantiate<DialogBookSelectItem>(prefBookItem);
			a_Item.name = "Book" + a_nIndex;
			// The matching purchase is looked up by book uid; with no match the item gets null and
			// shows as unbought.
			a_Item.Init(a_nIndex++, a_Book, m_RU.purchases.Find((p) => p.book_uid == a_Book.uid));
			a_Item.onClickEventSet(this, "onItemDidPush", a_Item);
			Container_Add(a_Item.gameObject);
		}
		Container_Reposition();
	}

	// free本クイズ（正解で答えの本が出る）。ほかのボタンは呼び出し元へ
	public override bool onButtonWillPush(string p_nButtonTag)
	{
		// Returning true lets the base dialog pass the button on to its delegate; returning false
		// keeps the quiz tap here.
		if (p_nButtonTag != "quiz")
		{
			return true;
		}
		DialogFreeQuiz.Create(null, (Dialog dialog, string btag) => {
			if (btag != eOK)	// 正解なら本を読む・買うまで開いたまま
			{
				dialog.Close();
			}
		}).OpenAndParentScrollOut(this, true, null);
		return false;
	}

	void onItemDidPush(UIButtonTween p_Sender)
	{
		DialogBookSelectItem a_Item = (DialogBookSelectItem)p_Sender.objValue;
		ResultBookGet.Book a_Book = a_Item.bookData;
		TADebug.Log(eTAG, "onItemDidPush " + a_Book.title + ", " + p_Sender.stringValue);

		switch (p_Sender.stringValue)
		{
			case "read":		// 全ページ
			case "readFree":	// 無料ページだけ
				bool a_bAll = p_Sender.stringValue == "read";
				// A full or free read is logged as "all" or "free".
				AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BOOK, AnalyzeHelper.eAction.READ_BOOK, a_bAll ? "all" : "free", a_Book.uid);
				// The header and this list are hidden while the reader is up, and both come back
				// only after the reader's close animation ends.
				CommonUI.instance.header.Close(true);
				ScrollOut();
				DialogBookReader.Create(a_Book, TANetworkManager.BOOK_CONTENTS_URL, a_bAll, null, (Dialog dialog, string btag) => {
					dialog.Close(true, (Dialog dialog_) => {
						ScrollIn();
						CommonUI.instance.header.Open(true);
					});
				}).Open();
				break;

			case "buy":			// ダイヤで購入
			case "buy1day":		// コインで1日
				bool a_b1Day = p_Sender.stringValue == "buy1day";
				DialogShopConfirm.CreateForBook(a_Book, a_b1Day, null, (Dialog dialog, string btag) => {
					if (btag != eYes)
					{
						dialog.Close();
						return;
					}
					// The 1-day rental is checked against coins at price_1day, and a purchase
					// against diamonds at PriceGet().
					DialogHelper.InstantNotenough(a_b1Day ? DialogShop.eKind.Coin : DialogShop.eKind.Dia, a_b1Day ? a_Book.price_1day : a_Book.PriceGet(), null, (bool stat) => {
						dialog.Close(true, (Dialog dialog_) => {
							if (stat)
							{
								// The purchase type is 1 for a rental, -1 for an unlimited book
								// and 0 for any other purchase. It is sent only when the check
								// passed, after the confirm dialog has closed.
								Book_Purchase(a_Item, a_b1Day ? 1 : (a_Book.isUnlimited ? -1 : 0));
							}
						});
					});
				}).Open();
				break;
		}
	}

	// 購入をサーバーに送って、払って、ボタン更新
	void Book_Purchase(DialogBookSelectItem p_Item, int p_nPurchaseType)
	{
		ResultBookGet.Book a_Book = p_Item.bookData;
		TANetworkManager.instance.Get(TANetworkManager.instance.book_purchase(a_Book.uid, p_nPurchaseType), (Results results) => {
			if (results.resCode != 200)
			{
				// On failure nothing is recorded or paid, and the buttons stay as they were.
				return;
			}
			ResultBookUserPurchase a_Res = results.Get<ResultBookUserPurchase>();
			// Recorded in the cached purchases, which Start used to fill the list.
			m_RU.purchases.Add(ResultBookUserGet.Data.Create(a_Res));
			string a_MsgKey;
			if (p_nPurchaseType == 1)
			{
				// The price is taken off the header's currency locally, matching what the type
				// sent to the server used: coins for a rental, diamonds otherwise.
				CommonUI.instance.header.Coin_Use(a_Book.price_1day, true);
				AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BOOK, AnalyzeHelper.eAction.BUY_BOOK, "coin", a_Book.uid);
				a_MsgKey = "dialog_book_select_buyed1day_message";
			}
			else
			{
				CommonUI.instance.header.Dia_Use(a_Book.PriceGet(), true);
				AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BOOK, AnalyzeHelper.eAction.BUY_BOOK, "dia", a_Book.uid);
				a_MsgKey = (p_nPurchaseType == -1) ? "dialog_book_select_buyed_message_unlimited2" : "dialog_book_select_buyed_message";
			}
			SoundHelper.instance.SePlay(SoundHelper.eNo.se_item_buysell);
			// The item's buttons switch to read, with the server's expiry date for a rental.
			p_Item.ButtonUpdate(true, p_nPurchaseType, a_Res.purchase.expire_date);
			DialogHelper.InstantMessage(string.Format(Localization.Get(a_MsgKey), a_Book.title));
		}, false);
	}
}
