/*
 * Shows the player's items in a list dialog, either full-screen or framed. The two factories
 * differ only in the full-screen flag, which Init uses to clear the header, footer and
 * header-item-box spacing. Init stores the filter settings and instantiates the ItemListDraw under
 * itemListRoot, but that draw is only initialised in Start after the end of the first frame.
 * Button pushes from the list go to m_Del, and item selections go to m_SelCallback with the item
 * UID. On the first LateUpdate, child panels are re-based on this dialog's panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DialogItemList : Dialog
{
	public UIWidget				itemListRoot;
	public GameObject			retButtonRoot;
	public ItemListDraw			prefItemListDraw;
	ItemListDraw				m_ItemListDraw;
	public ItemListDraw			itemListDraw		{ get { return m_ItemListDraw; } }

	/// <summary>
	/// Receives this dialog and the UID of the chosen item.
	/// </summary>
	Action<DialogItemList, long> m_SelCallback;

	/// <summary>
	/// Set by Init and cleared after one pass of LateUpdate, so the depth shift is applied only
	/// once.
	/// </summary>
	bool m_bResetPanelOrder;
	
	
	public static string	eTAG	= "DialogItemList";
	
	DialogItemDetail.eButtonType	m_InfoType;
	ItemListDraw.eItemFilter		m_FilterType;
	obvitro.consts.eEFFECT			m_FilerEffect;
	obvitro.consts.eATTR			m_LimitedAttr;
	int					m_nCharLevel;
	bool 				m_bEnableReturn;

	public static DialogItemList CreateFullScreen(DialogItemDetail.eButtonType p_InfoType, ItemListDraw.eItemFilter p_FilterType, obvitro.consts.eEFFECT p_FilerEffect, obvitro.consts.eATTR p_LimitedAttr, int p_nCharLevel, bool p_bEnableReturn, Transform parent, Dialog.onDialogButtonDidPush del, System.Action<DialogItemList, long> sel)
	{
		DialogItemList Dialog = ResourceManager.PrefabLoadAndInstantiate<DialogItemList>("Menu/DialogItemList");
		
		Dialog.AttachParent(parent);
		Dialog.gameObject.SetActive(false);
		
		bool bFullScreen = true;
		Dialog.Init(p_InfoType, p_FilterType, p_FilerEffect, p_LimitedAttr, p_nCharLevel, bFullScreen, p_bEnableReturn, parent, del, sel);
		return Dialog;
	}

	public static DialogItemList Create(DialogItemDetail.eButtonType p_InfoType, ItemListDraw.eItemFilter p_FilterType, obvitro.consts.eEFFECT p_FilerEffect, obvitro.consts.eATTR p_LimitedAttr, int p_nCharLevel, bool p_bEnableReturn, Transform parent, Dialog.onDialogButtonDidPush del, System.Action<DialogItemList, long> sel)
	{
		DialogItemList Dialog = ResourceManager.PrefabLoadAndInstantiate<DialogItemList>("Menu/DialogItemList");
		
		Dialog.AttachParent(parent);
		Dialog.gameObject.SetActive(false);
		
		bool bFullScreen = false;
		Dialog.Init(p_InfoType, p_FilterType, p_FilerEffect, p_LimitedAttr, p_nCharLevel, bFullScreen, p_bEnableReturn, parent, del, sel);
		return Dialog;
	}

	/// <summary>
	/// Shorthand for an unfiltered framed list: filter All, no effect or attribute limit, and
	/// character level 0.
	/// </summary>
	public static DialogItemList Create(DialogItemDetail.eButtonType p_InfoType, bool p_bEnableReturn, Transform parent, Dialog.onDialogButtonDidPush del, System.Action<DialogItemList, long> sel)
	{
		return Create(p_InfoType, ItemListDraw.eItemFilter.All, obvitro.consts.eEFFECT.NONE, obvitro.consts.eATTR.NONE, 0, p_bEnableReturn, parent, del, sel);
	}

	public void Init(DialogItemDetail.eButtonType p_InfoType, ItemListDraw.eItemFilter p_Type, obvitro.consts.eEFFECT p_FilerEffect, obvitro.consts.eATTR p_LimitedAttr, int p_nCharLevel, bool p_bFullScreen, bool p_bEnableReturn, Transform parent, Dialog.onDialogButtonDidPush p_Del, Action<DialogItemList, long> sel)
	{
		del					= p_Del;
		m_SelCallback		= sel;
		m_FilterType		= p_Type;
		m_FilerEffect		= p_FilerEffect;
		m_LimitedAttr		= p_LimitedAttr;
		m_nCharLevel		= p_nCharLevel;
		m_bEnableReturn 	= p_bEnableReturn;
		m_InfoType			= p_InfoType;
		// The list draw is created here, but it is configured with the stored settings only in
		// Start.
		m_ItemListDraw		= GameObject.Instantiate(prefItemListDraw) as ItemListDraw;
		
		GameUtils.AttachChild(itemListRoot.gameObject, m_ItemListDraw.gameObject);

		if( p_bFullScreen == true )
		{
			spaceFooter						= false;
			spaceHeader						= false;
			spaceHeaderItemBox				= false;
		}
		m_bResetPanelOrder					= true;
	}

	void onButtonDidPush(string p_Tag)
	{
		m_Del(this, p_Tag);
	}

	void onItemDidSelect(DialogItemListItem p_Sender, long p_UID)
	{
		m_SelCallback(this, p_UID);
	}

	IEnumerator Start()
	{
		base.Start();

		yield return new WaitForEndOfFrame();

		// Hands both local handlers to the list draw, so its button pushes and item picks come
		// back through onButtonDidPush and onItemDidSelect.
		m_ItemListDraw.Init(m_FilterType, m_FilerEffect, m_InfoType, m_LimitedAttr, m_nCharLevel, m_bEnableReturn, itemListRoot, 8, onButtonDidPush, onItemDidSelect, this);

		yield return 0;
	}

	void Update ()
	{
		base.Update();
	}

	void LateUpdate()
	{
		// In Unity's frame order, the first LateUpdate comes before Start resumes after
		// WaitForEndOfFrame. So this pass covers panels that exist before m_ItemListDraw.Init
		// runs.
		if( m_bResetPanelOrder == true )
		{
			UIPanel MePanel		= this.GetComponent<UIPanel>();
			UIPanel[] Panels	= this.GetComponentsInChildren<UIPanel>();

			foreach( var panel in Panels )
			{
				// GetComponentsInChildren also returns the component on this object, so the
				// dialog's own panel is skipped.
				if( panel == MePanel )	continue;

				// Offsets each child by the dialog's depth; for example, a dialog at depth 10
				// moves a child at depth 2 to 12. Running this again would add the offset a second
				// time.
				panel.depth += MePanel.depth;
				panel.sortingOrder = MePanel.sortingOrder;
			}
			m_bResetPanelOrder = false;
		}
	}
}
