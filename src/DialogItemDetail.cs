/*
 * Opens an item detail window whose buttons depend on eButtonType and on where the item was opened
 * from: an owning cat, an item box slot, or nowhere (slot -1). The item-ID overload creates a
 * one-count NItem first. Init clones an ItemInfoDraw and grows the window by the amount its height
 * exceeds 380. It then shows exactly one of the two-button, three-button or change groups and
 * writes the stringValue each button returns ("set", "use", "sell" or eOK). Sell buttons are
 * disabled last. Tutorial script commands can focus or wait on buttons[0], and Start reports
 * eCancel through m_Del once the dialog is open if m_bError is set.
 */
using UnityEngine;
using System.Collections;
using obvitro.consts;
using System.Collections.Generic;

/**
 * このクラスを使用して、アイテム詳細画面の表示時に開いた際のアイテムのモードを指定することができます。
 */
public class DialogItemDetail : Dialog
{
	public enum eButtonType
	{
		BS,			// BS（自動/手動）
		INFO,		// OK のみ
		INFO_SELL,	// OK / 売る
		SHOP,		// 売る （ショップ限定）
		USE_IN_BATTLE,	// 使用（修行中のみ）
		USE_IN_MENU,	// OK / 売る （メニュー中から開かれる場合）（取得ポイントにより進化する修行でないアイテムであること。）
		MULTI_SELECT //選択、キャンセル（アイテムセールに使用）
	}

	public GameObject	itemInfoRoot;
	public ItemInfoDraw	prefItemInfoDraw;
	public GameObject	twoButton;
	public GameObject	threeButton;
	public GameObject	changeButton;

	private ItemInfoDraw	itemInfoDraw;
	private NItem 			m_NItem;
	private bool			m_bError;
	private NCat			m_OwnerCat;
	/// <summary>
	/// -1 means the dialog was not opened from an item box slot.
	/// </summary>
	private int				m_nOwnerItemBoxSlotNo;


	public static string eTAG = "DialogItemDetail";

	public static DialogItemDetail CreateForCatItem(eButtonType p_ButtonType, NItem p_NItem, NCat p_OwnerCat, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		DialogItemDetail dialog = ResourceManager.PrefabLoadAndInstantiate<DialogItemDetail>("Menu/DialogItemDetail");
		dialog.AttachParent(parent);
		dialog.gameObject.SetActive(false);
		// A slot of -1 with an owner cat means only the cat test in the BS branch can mark the
		// item as equipped.
		dialog.Init(p_ButtonType, p_NItem, p_OwnerCat, -1, del);
		return dialog;
	}

	public static DialogItemDetail CreateForItemBox(eButtonType p_ButtonType, NItem p_NItem, int p_nOwnerItemBoxSlotNo, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		DialogItemDetail dialog = ResourceManager.PrefabLoadAndInstantiate<DialogItemDetail>("Menu/DialogItemDetail");
		dialog.AttachParent(parent);
		dialog.gameObject.SetActive(false);
		dialog.Init(p_ButtonType, p_NItem, null, p_nOwnerItemBoxSlotNo, del);
		return dialog;
	}

	public static DialogItemDetail Create(eButtonType p_ButtonType, NItem p_NItem, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		// 本番
		DialogItemDetail dialog = ResourceManager.PrefabLoadAndInstantiate<DialogItemDetail>("Menu/DialogItemDetail");

		dialog.AttachParent(parent);
		dialog.gameObject.SetActive(false);
		dialog.Init(p_ButtonType, p_NItem, null, -1, del);
		return dialog;
	}

	public static DialogItemDetail Create(eButtonType p_ButtonType, int p_nItemID, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		// バーチャルで作成テスト
		DialogItemDetail dialog = ResourceManager.PrefabLoadAndInstantiate<DialogItemDetail>("Menu/DialogItemDetail");
		dialog.AttachParent(parent);
		dialog.gameObject.SetActive(false);
		// The created item has a count of 1 and false as its third argument, so the dialog can
		// show an item the player may not hold.
		NItem item = GameInfo.instance.myInfo.CreateNItem(p_nItemID, 1, false);
		dialog.Init(p_ButtonType, item, null, -1, del);
		return dialog;
	}
	private void Init(eButtonType p_ButtonType, NItem p_NItem, NCat p_OwnerCat, int p_nOwnerItemBoxSlotNo, Dialog.onDialogButtonDidPush p_Del)
	{
		m_NItem = p_NItem;
		m_OwnerCat = p_OwnerCat;
		m_nOwnerItemBoxSlotNo = p_nOwnerItemBoxSlotNo;

		NMyInfo myInfo = GameInfo.instance.myInfo;
		ItemTable.Data itemData = def.instance.itemTable.table[p_NItem.itemID];
		// Filled only for cat-equippable items that Item_isAttached reports as attached (a nonzero
		// cat uid); otherwise it stays null.
		NCat cat = null;
		if (itemData.canEquipToCat) {
			long catUid = myInfo.Item_isAttached(p_NItem.uid);
			if (catUid != 0) {
				cat = myInfo.cats[catUid];
			}
		}
	
		del = p_Del;
		m_bError = false;


		// アイテムを表示
		itemInfoDraw = GameObject.Instantiate(prefItemInfoDraw) as ItemInfoDraw;
		TANGUIUtil.DepthOffset(itemInfoDraw.gameObject, 4);
		
		GameUtils.AttachChild(itemInfoRoot, itemInfoDraw.gameObject);
		itemInfoDraw.Init(p_NItem, myInfo);

		// 説明文の長さでウィンドウの大きさを決める
		UIWidget uiWidget = this.window.GetComponent<UIWidget>();
		int nHeight = uiWidget.height;
		// The window grows or shrinks by the draw's height beyond 380. For example, a 600 window
		// with a 450 draw becomes 670, and with a 300 draw it becomes 520.
		nHeight += this.itemInfoDraw.height - 380;
		uiWidget.height = nHeight;

		// Defaults show the two-button group; SHOP, MULTI_SELECT and unlisted types keep it with
		// the prefab's own labels and values.
		bool bTwo = true;
		bool bThree = false;
		bool bChange = false;
		if (p_ButtonType == eButtonType.BS) {
			// Counts as equipped when the item sits on the same cat the dialog was opened for, or
			// when the given item box slot holds a nonzero entry. Equipped items get the change
			// group instead of "set".
			bool isEquip = ((cat != null && cat == m_OwnerCat) || (m_nOwnerItemBoxSlotNo != -1 && GameInfo.instance.myInfo.ItemBox_Get(m_nOwnerItemBoxSlotNo) != 0));
			if (isEquip) {
				bTwo = false;
				bChange = true;
				messageLabel.text = Localization.Get("dialog_item_detail_message_change");
			} else {
				messageLabel.text = Localization.Get("dialog_item_detail_message_bs");
				buttons[0].stringValue = "set";
			}
		}
		else if (p_ButtonType == eButtonType.INFO) {
			// A lone OK is moved to x = 0, and the second button is hidden.
			this.buttons[0].buttonLabelSpSet("ui_button_tx024", true);
			Vector3 pos = this.buttons[0].transform.localPosition;
			pos.x = 0;
			this.buttons[0].transform.localPosition = pos;
			this.buttons[0].stringValue = eOK;
			this.buttons[1].gameObject.SetActive(false);
			messageLabel.text = Localization.Get("dialog_item_detail_message_info");
		}
		else if (p_ButtonType == eButtonType.INFO_SELL) {
			this.buttons[0].buttonLabelSpSet("ui_button_tx024", true);
			buttons[0].stringValue = eOK;
			this.buttons[1].buttonLabelSpSet("ui_button_tx020", true);
			buttons[1].stringValue = "sell";
			messageLabel.text = Localization.Get("dialog_item_detail_message_info");
		}
		else if (p_ButtonType == eButtonType.USE_IN_BATTLE) {
			this.buttons[0].buttonLabelSpSet("ui_button_tx014", true);
			this.buttons[0].stringValue = "use";
			messageLabel.text = Localization.Get("dialog_item_detail_message_use");
		}
		else if (p_ButtonType == eButtonType.USE_IN_MENU) {
			// Level-up items use the three-button group; buttons 4 and 5 are hidden until the
			// ItemMix feature is enabled.
			if (itemData.canLevelUp) {
				bTwo = false;
				bThree = true;
				if (!GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.ItemMix)) {
					this.buttons[4].gameObject.SetActive(false);
					this.buttons[5].gameObject.SetActive(false);
				}
				messageLabel.text = null;
			} else if (itemData.canEquipToItemBox || itemData.canEquipToCat || itemData.isSozai) {
				// Equippable and material items are tested before MENU_CONSUME, so SP_HEAL is the
				// only effect that makes them usable from the menu.
				if (itemData.Effect_type == eEFFECT.SP_HEAL) {
					this.buttons[0].buttonLabelSpSet("ui_button_tx014", true);
					this.buttons[0].stringValue = "use";
					messageLabel.text = Localization.Get("dialog_item_detail_message_use");
				} else {
					this.buttons[0].buttonLabelSpSet("ui_button_tx024", true);
					buttons[0].stringValue = eOK;
					messageLabel.text = null;
				}
			} 
			else if (itemData.Type == eITEMTYPE.MENU_CONSUME) {
				this.buttons[0].buttonLabelSpSet("ui_button_tx014", true);
				this.buttons[0].stringValue = "use";
				messageLabel.text = Localization.Get("dialog_item_detail_message_use");
			} else {
				this.buttons[0].buttonLabelSpSet("ui_button_tx024", true);
				buttons[0].stringValue = eOK;
				messageLabel.text = null;
			}
			// Every USE_IN_MENU case labels button 1 as sell, including the level-up case where
			// the two-button group is hidden.
			this.buttons[1].buttonLabelSpSet("ui_button_tx020", true);
			buttons[1].stringValue = "sell";
		}

		// Runs after all type branches, so a zero sell price or a disabled ItemSell feature
		// disables buttons 1 and 3 whatever their labels.
		if (itemData.Sell == 0 || !GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.ItemSell)) {
			this.buttons[1].forceDisable();
			this.buttons[3].forceDisable();
		}

		this.twoButton.gameObject.SetActive(bTwo);
		this.threeButton.gameObject.SetActive(bThree);
		this.changeButton.gameObject.SetActive(bChange);

	}

	private void onScriptCommandCallback(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, System.Action<int> p_Callback)
	{
		TADebug.Log(eTAG, "Cmd = " + p_Command + " / " + p_Param);

		// Shared commands go to HotdogUtils first; when it returns true, nothing here runs,
		// including the callback below.
		if (HotdogUtils.instance.onScriptCommandCallback (p_ScriptCommand, p_Command, p_Param, p_Callback)) {
			return;
		}

		// Set only by the wait command, which hands the callback to Tutorial_ButtonWait. Every
		// other command, known or not, completes at once with 0.
		bool isBlock = false;
		switch (p_Command) {
			case "useButton_focus":
			{ 
				UIButtonTween button = this.buttons[0];
				// A parameter of "1" turns the focus on; any other value turns it off.
				HotdogUtils.instance.Tutorial_ButtonFocus(button, p_Param == "1", 8, 0, 0, button);
			}
			break;
			case "useButton_wait":
			{
				UIButtonTween button = this.buttons[0];
				HotdogUtils.instance.Tutorial_ButtonWait(button, p_Callback);
				isBlock = true;
			}
			break;
		}

		if (!isBlock && p_Callback != null) {
			p_Callback(0);
		}
	}

	void OnDestroy()
	{
	}

	// Use this for initialization
	IEnumerator Start ()
	{
		// Polls once per frame until m_bOpened becomes true.
		while (!m_bOpened) {
			yield return 0;
		}
		if (m_bError) {
			// Reports cancel through the stored callback only after the dialog has finished
			// opening.
			m_Del(this, eCancel);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
