/*
 * Declares a dialog with an item info view, an item list view and a level-up or evolve mode. Its
 * only factory is obsolete: it loads, parents and deactivates the prefab.
 */
using UnityEngine;
using System;

public class DialogItemMix : Dialog
{
	public UIWidget		itemInfoDrawRoot;
	public UIWidget		itemListDrawRoot;
	public UISprite		titleSp;
	public ItemInfoDraw	prefItemInfoDraw;
	public ItemListDraw prefItemListDraw;
	
	ItemInfoDraw		m_ItemInfoDraw;
	ItemListDraw		m_ItemListDraw;
	
	NMyInfo 			m_NMyInfo;
	NItem				m_NItem;
	eKind				m_Kind;
	
	public enum eKind : int
	{
		LevelUp	= 0,
		Evo,
	}
	
	private static string eTAG	= "DialogItemMix";
	
	/// <summary>
	/// The Obsolete attribute flags every call to this factory.
	/// </summary>
	[Obsolete]
	public static DialogItemMix Create(eKind p_Kind, NItem p_NItem, NMyInfo p_NMyInfo, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		DialogItemMix Dialog = ResourceManager.PrefabLoadAndInstantiate<DialogItemMix>("Menu/DialogItemMix");
		Dialog.AttachParent(parent);
		Dialog.gameObject.SetActive(false);
		return Dialog;
	}
}
