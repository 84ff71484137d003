/*
 * Shop dialog with three tabs: diamonds bought through the store, coins bought with diamonds, and
 * items bought with coins or diamonds. Init picks the starting tab and the bundled shop table and
 * keeps the dialog from opening. Start then asks the server for the shop list, merges it into the
 * table, builds the rows and lets the dialog open. Tab buttons rebuild the rows in place, and each
 * row opens a confirm dialog whose yes answer runs the matching Buy_ method. Store_Update keeps a
 * PurchaseManager only for the diamond tab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using obvitro.network;

/// <summary>
/// ショップ（ダイヤ：ストア課金、コイン：ダイヤと交換、アイテム：コインまたはダイヤで購入）
/// </summary>
public class DialogShop : Dialog
{
	public enum eKind
	{
		Dia,
		Coin,
		Item,
	}

	private static string eTAG = "DialogShop";

	// タブ（ボタンのタグ → 一覧の種類）
	private static Dictionary<string, eKind> c_Tabs = new Dictionary<string, eKind>(){
		{ "dia",	eKind.Dia },
		{ "coin",	eKind.Coin },
		{ "item",	eKind.Item },
	};

	public DialogShopItem prefShopItem;

	private eKind m_Kind;
	private ShopTable m_ShopTable;
	/// <summary>
	/// Stays null when the server request fails, and store prices are then never queried.
	/// </summary>
	private ResultShopGet m_ShopResult;
	private PurchaseManager m_PurchaseManager;

	public static DialogShop Create(eKind p_Kind, bool p_bEnableCloseButton, Transform parent, onDialogButtonDidPush del)
	{
		DialogShop newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogShop>("Menu/DialogShop");
		newDialog.AttachParent(parent);
		newDialog.gameObject.SetActive(false);

		newDialog.Init(p_Kind, p_bEnableCloseButton, del);
		return newDialog;
	}

	public void Init(eKind p_Kind, bool p_bEnableCloseButton, onDialogButtonDidPush p_Del)
	{
		Init();
		del = p_Del;
		m_Kind = p_Kind;
		CloseButton_Enable(p_bEnableCloseButton);

		// 同梱のショップデータ。サーバーの一覧が取れたら差し替える
		m_ShopTable = ShopTable.Create();
		// 一覧ができるまで開かない
		m_bWaitOpen = true;
	}

	IEnumerator Start()
	{
		base.Start();

		// The network callback clears a_bWait whatever the response code, so on failure the rows
		// are built from the bundled table alone.
		bool a_bWait = true;
		TANetworkManager.instance.Get(TANetworkManager.instance.shop_get(), (Results results) => {
			if (results.resCode == 200)
			{
				m_ShopResult = results.Get<ResultShopGet>();
				m_ShopTable.UpdateTable(m_ShopResult);
			}
			a_bWait = false;
		}, false);
		while (a_bWait)
		{
			yield return 0;
		}
		List_Update();
		m_bWaitOpen = false;
		Store_Update();
	}

	// ストア課金はダイヤの一覧を出している間だけ。購入の知らせはすべての PurchaseManager に届くので、
	// 「足りない」から重ねて開いたダイヤのショップの下にもう一つ残さない
	void Store_Update()
	{
		// Leaving the diamond tab disposes the manager; coming back makes a new one through the
		// null check below.
		if (m_Kind != eKind.Dia)
		{
			PurchaseManager.Dispose(m_PurchaseManager);
			m_PurchaseManager = null;
			return;
		}
		if (m_PurchaseManager != null)
		{
			return;
		}
		m_PurchaseManager = PurchaseManager.Create();
		// ストアの価格表示に更新
		if (m_ShopResult != null)
		{
			// Store prices are fetched only after storeInit succeeds. The SKU data then overwrites
			// prices in m_ShopResult and the rows are rebuilt, so the visible prices change once
			// the store answers.
			m_PurchaseManager.storeInit((bool stat) => {
				if (!stat)
				{
					return;
				}
				m_PurchaseManager.queryInventory(m_ShopResult.productIdList_Get(), (purchases, skus) => {
					if (skus != null)
					{
						m_ShopResult.UpdateByStoreInfo(skus);
						m_ShopTable.UpdateTable(m_ShopResult);
						List_Update();
					}
				});
			});
		}
	}

	public override void onClosed()
	{
		PurchaseManager.Dispose(m_PurchaseManager);
		base.onClosed();
	}

	// タブの切り替え。タブ以外のボタンは呼び出し元へ
	public override bool onButtonWillPush(string p_nButtonTag)
	{
		if (!c_Tabs.ContainsKey(p_nButtonTag))
		{
			return true;
		}
		// Only the tab state changes; the dialog stays open and the rebuilt rows replace the old
		// ones.
		m_Kind = c_Tabs[p_nButtonTag];
		List_Update();
		Store_Update();
		return false;
	}

	// 一覧の作成
	void List_Update()
	{
		Container_Clear();
		// a_nIndex numbers rows across the whole list, including across the special part and the
		// coin-priced part of the item tab. It only advances when a row is made.
		int a_nIndex = 0;
		switch (m_Kind)
		{
			case eKind.Dia:
				if (m_ShopTable.diaTable == null) break;
				foreach (ShopTable.Data data in m_ShopTable.diaTable.Values)
				{
					Item_Create(a_nIndex).InitForDia(a_nIndex++, data);
				}
				break;
			case eKind.Coin:
				if (m_ShopTable.coinTable == null) break;
				foreach (ShopTable.Data data in m_ShopTable.coinTable.Values)
				{
					Item_Create(a_nIndex).InitForCoin(a_nIndex++, data);
				}
				break;
			case eKind.Item:
				// ダイヤで買う特別なアイテム（商品名がアイテム名）
				if (m_ShopTable.specialTable != null)
				{
					foreach (ShopTable.Data data in m_ShopTable.specialTable.Values)
					{
						// Special entries whose product name is not an item name are skipped, so
						// onItemDidPush can look the name up without a check.
						if (def.instance.itemTable.tableByName.ContainsKey(data.productName))
						{
							Item_Create(a_nIndex).InitForSpecial(a_nIndex++, data, def.instance.itemTable.tableByName[data.productName].ID);
						}
					}
				}
				// コインで買うアイテム
				foreach (ItemTable.Data data in def.instance.itemTable.table.Values)
				{
					// Items without a positive Price are not offered for coins.
					if (data.Price > 0)
					{
						Item_Create(a_nIndex).InitForItem(a_nIndex++, data);
					}
				}
				break;
		}
		Container_Reposition();
	}

	DialogShopItem Item_Create(int p_nIndex)
	{
		DialogShopItem a_Item = GameObject.Instantiate<DialogShopItem>(prefShopItem);
		a_Item.name = "ShopItem" + p_nIndex;
		// The row stores itself on its button so onItemDidPush can get back to it from the sender.
		a_Item.button.objValue = a_Item;
		a_Item.button.onClickEventSet(this, "onItemDidPush", "item");
		Container_Add(a_Item.gameObject);
		return a_Item;
	}

	void onItemDidPush(UIButtonTween p_Sender)
	{
		DialogShopItem a_Item = (DialogShopItem)p_Sender.objValue;
		TADebug.Log(eTAG, "onItemDidPush " + a_Item.index);

		// The row's tag picks the purchase path. An ItemTable.Data means a coin-priced item;
		// otherwise the tag is a ShopTable.Data, and the current tab decides what it sells.
		ItemTable.Data a_ItemData = a_Item.tag as ItemTable.Data;
		ShopTable.Data a_ShopData = a_Item.tag as ShopTable.Data;
		DialogShopConfirm a_Dialog;
		if (a_ItemData != null)
		{
			a_Dialog = DialogShopConfirm.CreateForItem(a_ItemData, null, null, (Dialog dialog, string btag) => {
				DialogShopConfirm a_Confirm = (DialogShopConfirm)dialog;
				dialog.Close(true, (Dialog dialog_) => {
					if (btag == eYes)
					{
						Buy_ByCoin(a_ItemData, a_Confirm.totalBuyNum, a_Confirm.totalBuyPrice);
					}
				});
			});
		}
		else if (m_Kind == eKind.Dia)
		{
			a_Dialog = DialogShopConfirm.CreateForDia(a_ShopData.num, a_ShopData.priceLabel, a_ShopData.saleMessage, null, (Dialog dialog, string btag) => {
				dialog.Close(true, (Dialog dialog_) => {
					if (btag == eYes)
					{
						Buy_ByStore(a_ShopData);
					}
				});
			});
		}
		else if (m_Kind == eKind.Coin)
		{
			a_Dialog = DialogShopConfirm.CreateForCoin(a_ShopData.num, a_ShopData.needDia, a_ShopData.saleMessage, null, (Dialog dialog, string btag) => {
				dialog.Close(true, (Dialog dialog_) => {
					if (btag == eYes)
					{
						// Coins are granted as the item named コイン: num of them once, for needDia
						// diamonds.
						Buy_ByDia("コイン", a_ShopData.num, 1, a_ShopData.needDia);
					}
				});
			});
		}
		else
		{
			ItemTable.Data a_SpItem = def.instance.itemTable.tableByName[a_ShopData.productName];
			a_Dialog = DialogShopConfirm.CreateForSpecialItem(a_ShopData, a_SpItem, a_ShopData.saleMessage, null, (Dialog dialog, string btag) => {
				DialogShopConfirm a_Confirm = (DialogShopConfirm)dialog;
				dialog.Close(true, (Dialog dialog_) => {
					if (btag == eYes)
					{
						// The amount granted is the product's num times the chosen count, at the
						// confirm dialog's total price.
						Buy_ByDia(a_SpItem.Name, a_ShopData.num, a_Confirm.totalBuyNum, a_Confirm.totalBuyPrice);
					}
				});
			});
		}
		a_Dialog.Open();
	}

	// ストア課金でダイヤ購入
	void Buy_ByStore(ShopTable.Data p_Data)
	{
		// Only Completed credits the diamonds, saves and reports the sale. PurcahsedAndConsuming
		// does nothing here, and any other result shows the failure message.
		m_PurchaseManager.purchaseProduct(p_Data.uid, (PurchaseManager.eResult stat, ResultPurchaseEnd res) => {
			switch (stat)
			{
				case PurchaseManager.eResult.Completed:
					CommonUI.instance.header.Dia_Add(0, p_Data.num);
					GameInfo.Save(true);
					AnalyzeHelper.instance.SendMonetizeEvent(p_Data.productName, p_Data.num, p_Data.price, p_Data.priceLabel, p_Data.currency, p_Data.productId, res.transaction_id);
					SoundHelper.instance.SePlay(SoundHelper.eNo.se_item_buysell);
					break;
				case PurchaseManager.eResult.PurcahsedAndConsuming:
					break;
				default:
					DialogHelper.InstantMessage(Localization.Get("dialog_shop_purchase_failed"));
					break;
			}
		});
	}

	// ダイヤでアイテム（コイン含む）購入
	void Buy_ByDia(string p_ItemName, int p_nNum, int p_nCount, int p_nNeedDia)
	{
		// A count of zero or less buys nothing and shows nothing.
		if (p_nCount <= 0)
		{
			return;
		}
		// Diamonds are deducted and items granted only when InstantNotenough reports true; for
		// example, num 10 with count 3 grants 30 of the item.
		DialogHelper.InstantNotenough(eKind.Dia, p_nNeedDia, null, (bool stat) => {
			if (stat)
			{
				CommonUI.instance.header.Dia_Use(p_nNeedDia);
				Item_Get(def.instance.itemTable.tableByName[p_ItemName], p_nNum * p_nCount);
			}
		});
	}

	// コインでアイテム購入
	void Buy_ByCoin(ItemTable.Data p_Data, int p_nCount, int p_nPrice)
	{
		// The coin balance is checked before Coin_Use, so a short balance returns silently.
		if (p_nCount <= 0 || !CommonUI.instance.header.Coin_isEnough(p_nPrice))
		{
			return;
		}
		CommonUI.instance.header.Coin_Use(p_nPrice);
		Item_Get(p_Data, p_nCount);
	}

	void Item_Get(ItemTable.Data p_Data, int p_nNum)
	{
		// Coin and diamond purchases both end here: add the item, save, refresh the header and
		// play the buy sound.
		GameInfo.instance.myInfo.Item_Add(GameInfo.instance.myInfo.CreateNItem(p_Data.ID, p_nNum, false));
		GameInfo.Save(true);
		CommonUI.instance.header.DrawUpdate();
		SoundHelper.instance.SePlay(SoundHelper.eNo.se_item_buysell);
	}
}
