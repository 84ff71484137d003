/*
 * Offers to trade one owned item for a single unit of another item, where the target is chosen by
 * the owned item's rarity. Create loads the prefab, parents it, leaves it inactive and hands the
 * item and both callbacks to Init. Start waits until the end of the first frame and then calls
 * UpdateDraw, which builds both icons and labels and records the target item ID. A push of the yes
 * button creates the new item, uses up one of the old one, saves, and reports both items through
 * the exchange callback. m_nAtomItemID is set only in UpdateDraw, so that must run before a yes
 * push.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogItemExchange : Dialog
{
	public GameObject	itemIconRoot;
	public GameObject	atomIconRoot;
	public UILabel		itemNameLabel;
	public UILabel		atomNameLabel;
	public delegate void onExchanged(NItem p_OldNItem, NItem p_NewNItem);

	public ItemIconDraw prefItemIconDraw;
	ItemIconDraw	m_ItemIconDraw;
	ItemIconDraw	m_AtomIconDraw;
	NItem			m_NItem;


	static string	eTAG = "DialogItemExchange";

	public static DialogItemExchange Create(NItem p_NItem, Transform parent, Dialog.onDialogButtonDidPush del, onExchanged p_ExchangedCallback)
	{
		string Path = "Menu/DialogItemExchange";
		
		// The dialog is deactivated right after parenting so it stays hidden until the caller
		// opens it.
		var Dialog = ResourceManager.PrefabLoadAndInstantiate<DialogItemExchange>(Path);
		Dialog.AttachParent(parent);
		Dialog.gameObject.SetActive(false);
		Dialog.Init(p_NItem, del, p_ExchangedCallback);
		return Dialog;
	}

	public void Init(NItem p_NItem, Dialog.onDialogButtonDidPush p_Del, onExchanged p_ExchangedCallback)
	{
		m_NItem = p_NItem;
		del = p_Del;
		m_ExchangedCallback = p_ExchangedCallback;
	}

	onExchanged m_ExchangedCallback;
	
	int		m_nAtomItemID;

	public void onCustomButtonDidPush(UIButtonTween p_Sender)
	{
		if( p_Sender.stringValue == eYes )
		{
			// Creates one unit of the target item recorded by UpdateDraw.
			NItem NewItem	= GameInfo.instance.myInfo.CreateNItem(m_nAtomItemID, 1, true);

			// The old item is used before the new one is added and before the save, so the saved
			// state holds both changes.
			GameInfo.instance.myInfo.Item_Use(m_NItem.uid, 1);
			GameInfo.instance.myInfo.Item_Add(NewItem);
			GameInfo.Save(false);
			m_ExchangedCallback(m_NItem, NewItem);
		}
		// This runs for every button, including after a successful exchange, and always passes
		// eNo.
		m_Del(this, eNo);
	}

	private void UpdateDraw()
	{
		this.messageLabel.text		= Localization.Get("dialog_item_exchagne_message");

		// Rarity drives the exchange: Rair indexes def.c_EquipItemExchange to get an item name,
		// and that name is then looked up in tableByName to get the target item's data.
		ItemTable.Data		 ItemData		= def.instance.itemTable.table[m_NItem.itemID];

		int Rair									= ItemData.Rair;
		
		string	ExchangeName		= def.c_EquipItemExchange[Rair];
		
		// Item
		ItemTable.Data AtomData				= def.instance.itemTable.tableByName[ExchangeName];
		
		m_ItemIconDraw				= GameObject.Instantiate(prefItemIconDraw) as ItemIconDraw;
		m_ItemIconDraw.Init(m_NItem.itemID, 1);
		TANGUIUtil.DepthOffset(m_ItemIconDraw.gameObject, 4);
		GameUtils.AttachChild(itemIconRoot, m_ItemIconDraw.gameObject);
		
		itemNameLabel.text = ItemData.Dispname;
		
		m_AtomIconDraw				= GameObject.Instantiate(prefItemIconDraw) as ItemIconDraw;
		m_AtomIconDraw.Init(AtomData.ID, 1);
		TANGUIUtil.DepthOffset(m_AtomIconDraw.gameObject, 4);
		GameUtils.AttachChild(atomIconRoot, m_AtomIconDraw.gameObject);
		
		atomNameLabel.text			= AtomData.Dispname;
		m_nAtomItemID						= AtomData.ID;
	}

	IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();

		UpdateDraw();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
