/*
 * Lists the rewards passed as a map from bonus kind to NItem or NCat, crediting each one as its
 * row is built. Create and Init only store the map, event info and callback. Start sizes the
 * window, picks the title and walks the kinds in enum order. For each kind present it calls
 * ItemAdd, which makes a row, credits the reward and sends an analytics event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogBingoBonus : Dialog
{
	/// <summary>
	/// Values index c_LabelKey, so their order must match that array. MAX is the count and serves
	/// as the loop bound in Start.
	/// </summary>
	public enum eKind
	{
		Dairy = 0,
		BingoH,
		BingoV,
		BingoL,
		BingoR,
		Complete,
		MAX
	};
	#region Inspecter
	public TANGUIScrollContainer container;
	public DialogItemListItemL prefItemListItem;
	#endregion

	const string eTAG = "DialogBingoBonus";

	List<DialogItemListItemL> m_ItemListItem;
	Dictionary<eKind, object> m_NItems;
	GameInfo.EventInfo m_nEventInfo;

	/// <summary>
	/// One label key per kind below MAX; the four line kinds share one key.
	/// </summary>
	string[] c_LabelKey = {
		"dialog_bingo_bonus_label_dairy",
		"dialog_bingo_bonus_label_bingo",
		"dialog_bingo_bonus_label_bingo",
		"dialog_bingo_bonus_label_bingo",
		"dialog_bingo_bonus_label_bingo",
		"dialog_bingo_bonus_label_complete",
	};

	public static DialogBingoBonus Create(Dictionary<eKind, object> p_NItems, GameInfo.EventInfo p_nEventInfo, Transform parent, onDialogButtonDidPush del)
	{
		DialogBingoBonus dialog = ResourceManager.PrefabLoadAndInstantiate<DialogBingoBonus>("Menu/DialogBingoBonus");
		dialog.AttachParent(parent);
		dialog.gameObject.SetActive(false);
		dialog.Init(p_NItems, p_nEventInfo, del);

		return dialog;
	}
	
	public void Init(Dictionary<eKind, object> p_NItems, GameInfo.EventInfo p_nEventInfo, onDialogButtonDidPush p_Del)
	{
		del = p_Del;
		m_NItems = p_NItems;
		m_nEventInfo = p_nEventInfo;
	}

	void ItemAdd(eKind p_Kind, object p_ItemOrCat)
	{
		DialogItemListItemL a_Item = GameObject.Instantiate(prefItemListItem) as DialogItemListItemL;

		//	内容を解析
		string labelKey = c_LabelKey[(int)p_Kind];
		string label = Localization.Get(labelKey);

		// Anything that is not an NItem is cast to NCat.
		if( p_ItemOrCat is NItem ) {
			NItem nItem = (NItem)p_ItemOrCat;

			//	アイテムを設定
			a_Item.InitForItem(nItem.itemID, nItem.num, label);

			//	ゲーム情報システムに登録
			if( nItem.itemID == def.c_EventStaminaItemID ) {
				//	イベントスタミナ
				if( m_nEventInfo != null ) {
					m_nEventInfo.StaminaAdd(nItem.num, true);
				}
			}
			else if( nItem.itemID == def.c_EventPointItemID ) {
				//	イベントPt
				if( m_nEventInfo != null ) {
					m_nEventInfo.PointAdd(nItem.num);
				}
			}
			else {
				//	通常アイテム
				GameInfo.instance.myInfo.Item_Add(nItem);
			}

			//	解析データの調整
			ItemTable.Data a_Data = def.instance.itemTable.table[nItem.itemID];
			AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BAR, 
				AnalyzeHelper.eAction.BINGO, 
				a_Data.Name, 
				nItem.num);
		}
		else {
			NCat nCat = (NCat)p_ItemOrCat;

			//	カットを設定
			a_Item.InitForCat(nCat.charID, nCat.charRank, nCat.exp, nCat.isKakera, label);

			//	ゲーム情報システムに登録
			GameInfo.instance.myInfo.Cat_Add(nCat);

			//	解析データの調整
			CharTable.Data a_Data = def.instance.catTable.tableList[nCat.charID];
			AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BAR, 
				AnalyzeHelper.eAction.BINGO, 
				a_Data.Name, 
				1);
		}

		//	表示調整
		a_Item.OKButtonVisible(false);

		//	リストに追加
		m_ItemListItem.Add(a_Item);

		TANGUIUtil.DepthOffset(a_Item.gameObject, 4);
		//	スクロールリストに追加する
		container.Add(a_Item.gameObject);
	}

	IEnumerator Start()
	{
		//	プレゼント本数に応じて縦のサイズを調整する
		if( m_NItems.Count < 4 ) {
			// Height is 840 minus 150 for each reward below four. For example, two rewards give
			// 840 − 300 = 540; four or more keep the prefab height.
			WindowHeightSet(840 - ((4 - m_NItems.Count) * 150));
		}
		yield return new WaitForEndOfFrame();

		string a_TitleKey;
		// A map holding only Complete (the already-completed path) gets its own title.
		if( m_NItems.Count == 1 && m_NItems.ContainsKey(eKind.Complete) ) {
			a_TitleKey = "dialog_bingo_bonus_complete";
		}
		else {
			a_TitleKey = "dialog_bingo_bonus_message";
		}
		//	タイトルラベルを変更する
		messageLabel.text = Localization.Get(a_TitleKey);

		m_ItemListItem = new List<DialogItemListItemL>();

		//	スクロールリストをクリアしておく
		container.Clear();
		// Enum order fixes the display order: per-cell reward, line bonuses, then complete.
		for( int i=0; i<(int)eKind.MAX; i++ ) {
			eKind a_Kind = (eKind)i;
			if( m_NItems.ContainsKey(a_Kind) ) {
				ItemAdd(a_Kind, m_NItems[a_Kind]);
			}
		}

		//	再配置する
		container.Reposition();
	}
}
