/*
 * One book row whose buttons are chosen by purchase state. Init stores the book and draws the
 * state, onClickEventSet wires all four buttons to one handler, and ButtonUpdate can be called
 * again after a purchase.
 */
using UnityEngine;
using obvitro.network;

/// <summary>
/// 本の一覧の1冊（読む・無料で読む・購入・1日購入）
/// </summary>
public class DialogBookSelectItem : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel expireLabel;			//!< 期限付きで読める時の期限
	public UIButtonTween readButton;
	public UIButtonTween readFreeButton;
	public UIButtonTween buyButton;
	public UIButtonTween buy1dayButton;

	public ResultBookGet.Book bookData;
	private int m_nIndex;

	public void Init(int p_nIndex, ResultBookGet.Book p_Book, ResultBookUserGet.Data p_Purchase)
	{
		m_nIndex = p_nIndex;
		bookData = p_Book;
		titleLabel.text = p_Book.title;
		if (p_Purchase != null)
		{
			ButtonUpdate(true, p_Purchase.purchase_type, p_Purchase.expire_date);
		}
		else
		{
			ButtonUpdate(false, 0, 0);
		}
	}

	/// <summary>
	/// ボタンのタグは read, readFree, buy, buy1day。objValue にこの項目
	/// </summary>
	public void onClickEventSet(MonoBehaviour p_Target, string p_Method, DialogBookSelectItem p_Item)
	{
		// The tags follow the order of the buttons in the array below.
		string[] a_Tags = { "read", "readFree", "buy", "buy1day" };
		UIButtonTween[] a_Buttons = { readButton, readFreeButton, buyButton, buy1dayButton };
		for (int i = 0; i < a_Buttons.Length; i++)
		{
			a_Buttons[i].objValue = p_Item;
			// Each button carries this item and its row index, so one handler can tell the buttons
			// and books apart.
			a_Buttons[i].onClickEventSet(p_Target, p_Method, a_Tags[i], m_nIndex);
		}
	}

	/// <summary>
	/// 購入状態の表示. p_nPurchaseType 1:1日（期限まで） 0,-1:制限なし
	/// </summary>
	public void ButtonUpdate(bool p_bBuyed, int p_nPurchaseType, long p_ExpireDate)
	{
		// A rental (type 1) is readable only until its expiry. For example, an expiry an hour in
		// the past gives false, and the buy buttons come back.
		bool a_bCanRead = p_bBuyed && (p_nPurchaseType != 1 || p_ExpireDate > GameUtils.UnixTime());
		readButton.gameObject.SetActive(a_bCanRead);
		readFreeButton.gameObject.SetActive(!a_bCanRead);
		buyButton.gameObject.SetActive(!a_bCanRead);
		// The rental button only appears when the book has a 1-day price.
		buy1dayButton.gameObject.SetActive(!a_bCanRead && bookData.price_1day > 0);
		// The expiry is shown only for an active rental; otherwise the label is emptied.
		expireLabel.text = (a_bCanRead && p_nPurchaseType == 1) ? GameUtils.UnixTimeToDateTime(p_ExpireDate).ToString("yyyy/MM/dd HH:mm") : string.Empty;
	}
}
