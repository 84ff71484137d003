/*
 * Shows the player's items as a scrollable list filtered by item type, and opens a detail dialog
 * when a row is picked. Init stores the callbacks and layout settings. One frame later Start calls
 * FilterInit to choose the filter row and index, then FilterDrawUpdate, which sets up the filter
 * button and has ItemInit rebuild the rows and m_DrawHash. LateUpdate repositions the scroll
 * container once after each rebuild. A picked row either goes straight to the select callback
 * (multi-select) or opens DialogItemDetail, whose button tag routes to use, sell, exchange, mix,
 * evolve or the select callback; several of these rebuild the list through FilterDrawUpdate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using obvitro.consts;

public class ItemListDraw : MonoBehaviour
{

	/// <summary>
	/// Each value is used as a row index into c_FileterList, so the order here must match that
	/// table. All (0) selects the row holding seven item types; every other value selects a row
	/// with a single type.
	/// </summary>
	public		enum			eItemFilter : int {
		All								= 0,
		ConsumeForItemBox				,
		ConsumeForSoulBox				,
		Weapon							,
		Armer							,
		Accessory						,
		AtomLv							,
		AtomEvo							,

			
	};

	static		string			eTAG							= "ItemListDraw";


	//	一覧データ
	static	private	  eITEMTYPE[][]	c_FileterList				= {
			new eITEMTYPE[] { eITEMTYPE.CONSUME, eITEMTYPE.MENU_CONSUME, eITEMTYPE.WEAPON, eITEMTYPE.ARMER, eITEMTYPE.ACCS, eITEMTYPE.ATOM_LV, eITEMTYPE.ATOM_EVO },

			new eITEMTYPE[] { eITEMTYPE.CONSUME },
			new eITEMTYPE[] { eITEMTYPE.MENU_CONSUME },
			new eITEMTYPE[] { eITEMTYPE.WEAPON },
			new eITEMTYPE[] { eITEMTYPE.ARMER},
			new eITEMTYPE[] { eITEMTYPE.ACCS},
			new eITEMTYPE[] { eITEMTYPE.ATOM_LV},
			new eITEMTYPE[] { eITEMTYPE.ATOM_EVO},
	};
	/// <summary>
	/// Its height is copied from the parent widget in Init, then reduced when the list can be
	/// closed.
	/// </summary>
	public		UIWidget				window;
	public		UIScrollView			scrollView;
	public		UIGrid					container;
	public		UIPanel					listSelectFramePanel;
	
	public		UIWidget				listSelectFrameWd;
	
	public		UILabel					numLabel;
	
	public		UIButtonTween			closeButton;
	/// <summary>
	/// Hidden in Awake and shown again by Init only when p_bCanClose is true.
	/// </summary>
	public		UIButtonTween			returnButton;
	
	public		UIButtonTween			filterButton;
	public		UISprite				filterLabelSp;
	public		UISprite				filterArrow;
	
	public		UISprite				titleBG;
	
	public		UILabel					messageLabel;
	
	public		UILabel 				selectAtomLabel;
	
	
	/// <summary>
	/// Cloned once for every row that ItemInit shows.
	/// </summary>
	public		DialogItemListItem				prefItemListItem;			//	一覧
	public		TANGUIScrollContainer			scrollContainer;
	
	/// <summary>
	/// Tutorial hook: called with the detail dialog the first time one finishes opening, then
	/// cleared, so it fires at most once.
	/// </summary>
	public System.Action<DialogItemDetail> onTutoDialogItemDetailOpened;
	/// <summary>
	/// Tutorial hook: called each time the filter button moves the filter onto WEAPON; it is not
	/// cleared after the call.
	/// </summary>
	public System.Action onTutoFilterButton;
	/// <summary>
	/// Tutorial hook: called the first time a mix or evolve confirm dialog opens, then cleared.
	/// </summary>
	public System.Action<Dialog> onTutoDialogItemMixOpened;
	
	/// <summary>
	/// Row of c_FileterList in use; m_nFilterIndex is the column within that row.
	/// </summary>
	private		eItemFilter				m_FilterType;
	private		int						m_nFilterIndex;
	
	/// <summary>
	/// Rows whose item cannot be equipped with this attribute stay in the list but are greyed out
	/// and disabled.
	/// </summary>
	private		obvitro.consts.eATTR	m_LimitedAttr;
	
	private		int						m_nCharLevel;
	
	/// <summary>
	/// eEFFECT.NONE turns the effect check off; any other value disables rows whose item has a
	/// different effect type.
	/// </summary>
	private		obvitro.consts.eEFFECT	m_FilterEffectType;
	
	/// <summary>
	/// Indexed by the numeric value of an eITEMTYPE, not by eItemFilter, so positions follow that
	/// enum's values; an empty entry means no label sprite.
	/// </summary>
	private		string[]				c_FilterSpName 				= new string[] {string.Empty, 
				 "ui_button_tx013", "ui_button_tx010", "ui_button_tx011", "ui_button_tx012", "ui_button_tx067", "ui_button_tx068", 
				 string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "ui_button_tx080"
		};
	/// <summary>
	/// Set by ItemInit and consumed by LateUpdate, so the grid is repositioned once, after the new
	/// rows exist.
	/// </summary>
	private		bool					m_bContentGridReset;
	private		bool					m_bError;
	
	private		NMyInfo					m_MyInfo;
	private		System.Action<string>	m_Del;
	/// <summary>
	/// Receives the chosen row and the item's uid.
	/// </summary>
	private		System.Action<DialogItemListItem, long>	m_ItemSelectDel;
	
	
	//	選択一覧情報
	private		eItemFilter						m_Type;
	/// <summary>
	/// MULTI_SELECT skips the detail dialog entirely; the value is also passed to ItemList_Filtered
	/// and DialogItemDetail.Create.
	/// </summary>
	private		DialogItemDetail.eButtonType	m_InfoType;
	
	/// <summary>
	/// False for the atom filters, which hide the filter button.
	/// </summary>
	private		bool							m_bFilterVisible;
	
	/// <summary>
	/// Maps each shown item to its row; ItemInit replaces it with a new dictionary on every
	/// rebuild.
	/// </summary>
	private		Dictionary<NItem, DialogItemListItem>		m_DrawHash;
	
	private		NEvent.eType			m_nEventType;
	/// <summary>
	/// First weapon or atom row of the latest build, or null if there is none.
	/// </summary>
	private		DialogItemListItem		m_TutoListItem;
	
	private		DialogItemDetail		m_DialogItemDetail;
	private		DialogItemMixConfirm	m_DialogItemMixConfirm;
	
	/// <summary>
	/// Optional; when null, ParentDialogAlpha_Update does nothing.
	/// </summary>
	private		Dialog					m_ParentDialog;
	
	/// <summary>
	/// Applied to the whole hierarchy in Start, after the first build.
	/// </summary>
	private		int						m_nDepthOffset;
	
	/// <summary>
	/// Returns the live dictionary. Because ItemInit creates a new one on each rebuild, a reference
	/// taken earlier keeps the old rows.
	/// </summary>
	public		Dictionary<NItem, DialogItemListItem>		drawHash
	{
		get{
			return	m_DrawHash;
		}
	}

	/// <summary>
	/// Searches linearly for the row whose index matches. Indices come from ItemInit's running
	/// count of shown rows, so skipped items leave no gaps. Returns null when nothing matches.
	/// </summary>
	public		DialogItemListItem			DrawGet( int p_nDrawIndex )
	{
		foreach ( DialogItemListItem q_DialogItemListItem in m_DrawHash.Values )
		{
			if ( q_DialogItemListItem.index == p_nDrawIndex )
			{
				return	q_DialogItemListItem;
			}
		}
		
		return	null;
	}

	
	/// <summary>
	/// Converts the name to an item ID and returns the first row with that ID in dictionary
	/// enumeration order. If several stacks share the ID, which one is returned is not fixed.
	/// Returns null when nothing matches.
	/// </summary>
	public		DialogItemListItem			DrawGetByItemName( string p_ItemName )
	{
		int			nItemID		= GameInfo.instance.myInfo.ItemNameToID( p_ItemName );
		
		foreach ( NItem q_NItem in m_DrawHash.Keys )
		{
			if ( q_NItem.itemID == nItemID )
			{
				DialogItemListItem			q_DialogItemListItem	= m_DrawHash[q_NItem];
				return	q_DialogItemListItem;
			}
		}
		
		return	null;
	}
	
	public		DialogItemListItem			tutoListItem
	{
		get{
			return	m_TutoListItem;
		}
	}
	public		DialogItemDetail			dialogItemDetail
	{
		get{
			return	m_DialogItemDetail;
		}
	}
	public		DialogItemMixConfirm			dialogItemMixConfirm
	{
		get{
			return	m_DialogItemMixConfirm;
		}
	}
	
	/// <summary>
	/// Keeps the return button hidden until Init decides whether the list can be closed.
	/// </summary>
	void Awake()
	{
		returnButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Same as the full Init, with the event type set to NEvent.eType.Null.
	/// </summary>
	public	void	Init( eItemFilter p_Type, eEFFECT p_FilterEffectType, DialogItemDetail.eButtonType p_InfoType, eATTR p_LimitedAttr, int p_nCharLevel, bool p_bCanClose,
										UIWidget p_Parent, int p_nDepthOffset, System.Action<string> p_Del, System.Action<DialogItemListItem, long> p_Sel, Dialog p_ParentDialog = null )
	{
		this.Init( p_Type, p_FilterEffectType, p_InfoType, p_LimitedAttr, p_nCharLevel, p_bCanClose,
					NEvent.eType.Null, p_Parent, p_nDepthOffset, p_Del, p_Sel, p_ParentDialog );
	}
	
	/// <summary>
	/// Start reads m_Type, m_nCharLevel and m_nDepthOffset after waiting one frame, so Init has to
	/// be called before then.
	/// </summary>
	public	void	Init( eItemFilter p_Type, eEFFECT p_FilterEffectType, DialogItemDetail.eButtonType p_InfoType, eATTR p_LimitedAttr, int p_nCharLevel, bool p_bCanClose,
										NEvent.eType p_nEventType, UIWidget p_Parent, int p_nDepthOffset, System.Action<string> p_Del, System.Action<DialogItemListItem, long> p_Sel, Dialog p_ParentDialog = null )
	{
		m_Del								= p_Del;
		m_ItemSelectDel						= p_Sel;
		m_ParentDialog						= p_ParentDialog;
		
		m_MyInfo							= GameInfo.instance.myInfo;
		
		m_InfoType							= p_InfoType;
		
		m_Type								= p_Type;
		
		m_LimitedAttr						= p_LimitedAttr;
		
		m_nCharLevel						= p_nCharLevel;
		
		m_FilterEffectType					= p_FilterEffectType;
		
		m_nDepthOffset						= p_nDepthOffset;
		
		m_nEventType						= p_nEventType;
		
		window.height						= p_Parent.height;
		
		// A closable list loses 42 units of height and is moved down by half that amount, 21.
		if ( p_bCanClose )
		{
			window.height					-= 42;
			Vector3		q_PosLocal				= window.transform.localPosition;
			q_PosLocal.y					-= 21f;
			window.transform.localPosition	= q_PosLocal;
		}
		
		// The atom filters hide the filter button, narrow the title background by 80 and show a
		// localized prompt for the level-up or evolve choice.
		if ( p_Type == eItemFilter.AtomLv || p_Type == eItemFilter.AtomEvo )
		{
			m_bFilterVisible				= false;
			titleBG.width					-= 80;
			
			selectAtomLabel.enabled			= true;
			string		q_strKey;
			if ( p_Type == eItemFilter.AtomLv )
			{
				q_strKey					= "item_list_Draw_select_atom_lv";
			}
			else
			{
				q_strKey					= "item_list_Draw_select_atom_evo";
			}
			selectAtomLabel.text			= Localization.Get( q_strKey );
		}
		else
		{
			m_bFilterVisible				= true;
		}
		
		
		returnButton.gameObject.SetActive(p_bCanClose);
		
		m_bError							= false;
	}
	
	
	/// <summary>
	/// Only the All filter restores the saved index; the other filters have a single column, so the
	/// index stays 0.
	/// </summary>
	private		void	FilterInit( eItemFilter p_ItemFilter, int p_nCharLevel )
	{
		m_FilterType						= p_ItemFilter;
		m_nFilterIndex						= 0;
		
		if ( m_FilterType == eItemFilter.All )
		{
			m_nFilterIndex					= PlayerInfo.instance.getInt( PlayerInfo.eKey.ItemListDrawFilterIndex ); 
			
			// A stored index outside the row falls back to 0. For example, 7 with the seven-entry
			// All row becomes 0, and so does -1.
			if ( m_nFilterIndex >= c_FileterList[(int)m_FilterType].Length || m_nFilterIndex < 0 )
			{
				m_nFilterIndex				= 0;
			}
		}
		
		m_nCharLevel						= p_nCharLevel;
	}
	
	//	フィルターインデックスを次の状態にして、次のインデックスが有効な場合に trueを返す
	private		bool	FilterNext()
	{
		// Single-type rows return false and leave the index unchanged. Otherwise the index wraps:
		// with the seven-entry All row, 6 becomes 0.
		int		nFilterLen					= c_FileterList[(int)m_FilterType].Length;
		
		if ( nFilterLen <= 1 )
		{
			return	false;
		}else{
			m_nFilterIndex++;
			m_nFilterIndex					%= nFilterLen;
		}
		
		// Only the All filter saves the index, which matches FilterInit restoring it only for All.
		if ( m_FilterType == eItemFilter.All )
		{
			PlayerInfo.instance.setInt( PlayerInfo.eKey.ItemListDrawFilterIndex, m_nFilterIndex );
			PlayerInfo.Save(false);
		}
		
		return	true;
	}
	
	private		void		FilterDrawUpdate()
	{
		// The item type now in use selects both the button label sprite and the items that
		// ItemInit lists.
		eITEMTYPE	q_FilterType		= c_FileterList[(int)m_FilterType][m_nFilterIndex];
		if ( m_bFilterVisible )
		{
			// When the filter cannot change, the arrow is hidden, the button is force-disabled and
			// the label is centred; it still shows which type is listed.
			if ( !canFilterChange() )
			{
				filterArrow.enabled		= false;
				filterButton.forceDisable();
			}
			
			filterButton.gameObject.SetActive(true);
			filterLabelSp.spriteName	= c_FilterSpName[(int)q_FilterType];
			filterLabelSp.MakePixelPerfect();
			
			if ( !canFilterChange() )
			{
				filterLabelSp.transform.localPosition	= Vector3.zero;
			}
		}else{
			filterButton.gameObject.SetActive(false);
		}
		
		bool		bOnlyCanEquipToItemBox	= false;
		// Only ConsumeForItemBox asks ItemList_Filtered for items that can be equipped to the item
		// box.
		switch ( m_FilterType )
		{
		case eItemFilter.ConsumeForItemBox	:
			{
				bOnlyCanEquipToItemBox		= true;
			}
			break;
		}
		
		ItemInit( q_FilterType, bOnlyCanEquipToItemBox, m_nCharLevel, m_nEventType );
	}
	
	
	private		bool		canFilterChange()
	{
		// True only for the All row; every other row holds one type.
		return	( (c_FileterList[(int)m_FilterType].Length > 1) );
	}

	
	//	アイテム一覧
	private		void		ItemInit( eITEMTYPE p_FilterType, bool p_bOnlyCanEquipToItemBox, int p_nCharLevel, NEvent.eType p_nEventType )
	{
		// Removes the previous rows before rebuilding. The icon cache opened here is cleared after
		// the loop.
		scrollContainer.Clear();
		HotdogResourceManager.ItemIcon_CacheStart();
		
		m_DrawHash					= new Dictionary<NItem, DialogItemListItem>();
		m_TutoListItem				= null;
		List<NItem>		q_List		= m_MyInfo.ItemList_Filtered( p_FilterType, p_bOnlyCanEquipToItemBox, p_nEventType, m_InfoType );
		//	ソート処理
		if ( p_FilterType == eITEMTYPE.WEAPON || p_FilterType == eITEMTYPE.ARMER || p_FilterType == eITEMTYPE.ACCS )
		{
			// Weapons, armour and accessories are sorted so rows that pass the attribute and
			// effect checks come first, each group in ascending table ID. For example, usable ID
			// 50 against unusable ID 10 returns -1, so 50 goes first; two usable items with IDs 10
			// and 50 sort as 10, then 50.
			q_List.Sort( (NItem a_ItemA, NItem a_ItemB) => {
				ItemTable.Data		q_ItemDataA		= def.instance.itemTable.table[a_ItemA.itemID];
				bool				bNotUsablePropA	= false;
				if ( !q_ItemDataA.canEquipAttr( m_LimitedAttr ) )
				{
					bNotUsablePropA					= true;
				}
				if ( m_FilterEffectType != eEFFECT.NONE && q_ItemDataA.Effect_type != m_FilterEffectType )
				{
					bNotUsablePropA					= true;
				}
				
				ItemTable.Data		q_ItemDataB		= def.instance.itemTable.table[a_ItemB.itemID];
				bool				bNotUsablePropB	= false;
				if ( !q_ItemDataB.canEquipAttr( m_LimitedAttr ) )
				{
					bNotUsablePropB					= true;
				}
				if ( m_FilterEffectType != eEFFECT.NONE && q_ItemDataB.Effect_type != m_FilterEffectType )
				{
					bNotUsablePropB					= true;
				}
				
				if ( bNotUsablePropA == bNotUsablePropB )
				{
					return	q_ItemDataA.ID.CompareTo( q_ItemDataB.ID );
				}else
				{
					if ( bNotUsablePropA )
					{
						return	1;
					}else
					{
						return	-1;
					}
				}
			} );
		}
		
		// Counts only the rows actually shown; it supplies the row name, the row index and the
		// number label.
		int				nCount					= 0;
		foreach ( NItem q_NItem in q_List )
		{
			ItemTable.Data		q_ItemData		= def.instance.itemTable.table[q_NItem.itemID];
			
			// A positive character level hides items whose use level is above it; 0 or less turns
			// this check off.
			if ( p_nCharLevel > 0 && q_ItemData.Use_level > p_nCharLevel )
			{
				continue;
			}
			
			DialogItemListItem	q_ItemListItem	= (DialogItemListItem)Object.Instantiate( prefItemListItem );
			q_ItemListItem.name					= "Item" + nCount;
			q_ItemListItem.Init( DialogItemListItem.eKind.List, nCount, q_NItem, false, true );
			
			// The same two checks as the sort, so greyed rows are exactly the ones sorted to the
			// end.
			bool				bNotUsableProp	= false;
			if ( !q_ItemData.canEquipAttr( m_LimitedAttr ) )
			{
				bNotUsableProp					= true;
			}
			if ( m_FilterEffectType != eEFFECT.NONE && q_ItemData.Effect_type != m_FilterEffectType )
			{
				bNotUsableProp					= true;
			}
			if ( bNotUsableProp )
			{
				q_ItemListItem.button.enabled	= false;
				q_ItemListItem.button.uiButton.defaultColor = Color.gray;
			}

			q_ItemListItem.onSelected			= new System.Action<int, NItem>( onItemDidSelected );
			
			// Dictionary.Add throws if the same NItem appears twice in the filtered list.
			m_DrawHash.Add( q_NItem, q_ItemListItem );
			
			scrollContainer.Add( q_ItemListItem.gameObject );
			nCount++;
			
			if (
			    (		q_ItemData.Type == eITEMTYPE.WEAPON
				|| 		q_ItemData.Type == eITEMTYPE.ATOM_LV
				|| 		q_ItemData.Type == eITEMTYPE.ATOM_EVO
				) )
			{
				// Only the first weapon or atom row of the current build is kept for the
				// tutorial.
				if ( m_TutoListItem == null )
				{
					m_TutoListItem			= q_ItemListItem;
				}
			}
		}
		HotdogResourceManager.ItemIcon_CacheClear();
		m_bContentGridReset					= true;
		
		// An empty result shows the message label instead of the count.
		if ( nCount == 0 )
		{
			messageLabel.enabled			= true;
			numLabel.enabled				= false;
		}else
		{
			messageLabel.enabled			= false;
			numLabel.enabled				= true;
			numLabel.text					= string.Format("{0}", nCount);
		}
	}
	
	//	アイテムが選ばれた時
	public		void		onItemDidSelected( int p_Index, NItem p_NItem )
	{
		TADebug.Log( eTAG, "onSelected " + p_Index );
		// Multi-select hands the row and uid straight to the callback, with no detail dialog.
		if ( m_InfoType == DialogItemDetail.eButtonType.MULTI_SELECT )
		{
			DialogItemListItem		q_ItemListItem		= m_DrawHash[p_NItem];
			m_ItemSelectDel.Invoke( q_ItemListItem, p_NItem.uid );
		}else
		{
			// Copied so the close callbacks below can log the button type they were opened with.
			DialogItemDetail.eButtonType		q_InfoType	= m_InfoType;
			// Any value other than 1 scrolls the parent dialog out while the detail dialog is
			// shown.
			ParentDialogAlpha_Update( 0f );
			m_DialogItemDetail	= DialogItemDetail.Create( q_InfoType, p_NItem, null,
						delegate( Dialog dialog, string btag )		//	close
						{
							// An equipped item cannot be exchanged; returning before Close leaves
							// the detail dialog open behind the message.
							if ( btag == "exchange" )
							{
								DialogItemListItem		q_ItemListItem		= m_DrawHash[p_NItem];
								if ( q_ItemListItem.isEquipped )
								{
									//装備中の武具は交換できません
									string		strMessage			= Localization.Get("item_list_draw_equipped");
									DialogHelper.InstantMessage( strMessage, (Dialog.onDialogButtonDidPush)null, null );
									return;
								}
							}
							// The detail dialog is closed first, and the chosen tag is acted on
							// only in the callback after the close finishes.
							dialog.Close(
								true,
								delegate( Dialog dialog_ )
								{
									m_DialogItemDetail				= null;
									TADebug.Log( eTAG, "DialogItemDetail [" + q_InfoType.ToString() + "] BTAG = " + btag );
									if ( btag == "close" || btag == "cancel" || btag == "no" )
									{
										ParentDialogAlpha_Update( 1f );
									}else
									if ( btag == "ok" )
									{
										ParentDialogAlpha_Update( 1f );
									}else
									if ( btag == "change" )
									{
										DialogItemListItem		q_ItemListItem		= m_DrawHash[p_NItem];
										m_ItemSelectDel.Invoke( q_ItemListItem, p_NItem.uid );
										ParentDialogAlpha_Update( 1f );
									}else
									if ( btag == "set" )
									{
										//	宛てがう
										DialogItemListItem		q_ItemListItem		= m_DrawHash[p_NItem];
										// Invokes the select callback without scrolling the parent
										// dialog back in; "unset" below does the same.
										m_ItemSelectDel.Invoke( q_ItemListItem, p_NItem.uid );
									}else
									if ( btag == "unset" )
									{
										//	解除
										DialogItemListItem		q_ItemListItem		= m_DrawHash[p_NItem];
										m_ItemSelectDel.Invoke( q_ItemListItem, p_NItem.uid );
									}else
									if ( btag == "use" )
									{
										// Uses one of the item, then refreshes the row's count
										// from p_NItem.num once the use finishes.
										HotdogUtils.instance.Item_Use_InMenu( p_NItem, 1, delegate( bool stat ) {
											
											DialogItemListItem		q_ItemListItem		= m_DrawHash[p_NItem];
											q_ItemListItem.UpdateNum( p_NItem.num );
											ParentDialogAlpha_Update( 1f );
										});
									}else
									if ( btag == "sell" )
									{
										TADebug.Log( eTAG, "sell" );
										DialogItemSell	q_DialogItemSell	= DialogItemSell.Create(p_NItem, null, 
											delegate( Dialog dialogS, string btagS ){
												
												// Rebuilds the whole list whenever the sell dialog
												// reports any button, then closes that dialog.
												FilterDrawUpdate( );
												
												ParentDialogAlpha_Update( 1f );
												dialogS.Close( true, delegate( Dialog dialogS_ ){
														
												} );
											}
										);
										q_DialogItemSell.Open();
									}else
									if ( btag == "exchange" )
									{
										TADebug.Log( eTAG, "exchange" );
										DialogItemExchange		q_DialogItemExchange	= DialogItemExchange.Create( p_NItem, null, 
											delegate( Dialog dialogS, string btagS ){
												dialogS.Close( true, delegate( Dialog dialogS_ ){
													ParentDialogAlpha_Update( 1f );
												} );
											},
											delegate( NItem p_NewNItem, NItem p_OldNItem ){
												
												// The list is rebuilt when an exchange completes;
												// the parent dialog returns only when the exchange
												// dialog closes.
												FilterDrawUpdate( );
											}
										);
										q_DialogItemExchange.Open();
									}else
									
									if ( btag == "mix" )
									{
										TADebug.Log( eTAG, "mix" );
										string		strError					= null;
										// Mixing is refused at def.c_ItemMixLevelMax or above,
										// with a localized message.
										if ( p_NItem.mixLevel >= def.c_ItemMixLevelMax )
										{
											//これ以上、武具を強化できません。
											strError							= Localization.Get("item_list_draw_lv_cant");
										}
										if ( strError == null )
										{
											// PanelAlpha_Update turns 0 into 0.01. The detail
											// panel, header and footer stay hidden until the
											// confirm dialog reports a button, which restores them
											// after rebuilding the list.
											PanelAlpha_Update( dialog.panel, 0f );
											CommonUI.instance.header.Close( false );
											CommonUI.instance.footer.Close( false );
											m_DialogItemMixConfirm				= DialogItemMixConfirm.Create( DialogItemMixConfirm.eKind.LevelUp, p_NItem, true, null,
	                                          		delegate( Dialog dialogM, string btagM ){
	                                          			
	                                          			FilterDrawUpdate( );
	                                          			PanelAlpha_Update( dialog.panel, 1f );
														ParentDialogAlpha_Update( 1f );
														CommonUI.instance.header.Open( false );
														CommonUI.instance.footer.Open( false, false );
														
														dialogM.Close( true, delegate( Dialog dialogM_ ){
															m_DialogItemMixConfirm				= null;
			                                          	});
	                                          			
	                                          		}
		                                    );
		                                    m_DialogItemMixConfirm.Open( true, delegate( Dialog dialogM_ ){
	                                          		
	                                          		if ( onTutoDialogItemMixOpened != null )
	                                          		{
	                                          			onTutoDialogItemMixOpened( dialogM_ );
	                                          			onTutoDialogItemMixOpened		= null;
	                                          		}
	                                          		
	                                          	} );
										}else
										{
											DialogHelper.InstantMessage( strError, delegate( Dialog dialogH, string btagH ){
												ParentDialogAlpha_Update( 1f );
												
												dialogH.Close();
											}, null, null );
										}
									}else
									if ( btag == "evo" )
									{
										TADebug.Log( eTAG, "evo" );
										string		strError					= null;
										ItemTable.Data		q_ItemData			= def.instance.itemTable.table[p_NItem.itemID];
										// Evolving needs a mix level of at least
										// def.c_ItemEvoNeedLevel; the message is formatted with
										// that constant plus one.
										if ( p_NItem.mixLevel < def.c_ItemEvoNeedLevel )
										{
											//武具を　+??　強化する事で
											//　∞　するチカラを得る事が出来ます
											strError							= string.Format( Localization.Get("item_list_draw_evo_no_level"), def.c_ItemEvoNeedLevel + 1 );
										}else
										if ( !q_ItemData.canEvolution )
										{
											//武具を　∞　する事は出来ません。
											strError							= Localization.Get("item_list_draw_evo_cant");
										}
										
										if ( strError == null )
										{
											PanelAlpha_Update( dialog.panel, 0f );
											CommonUI.instance.header.Close( false );
											CommonUI.instance.footer.Close( false );
											
											m_DialogItemMixConfirm				= DialogItemMixConfirm.Create( DialogItemMixConfirm.eKind.Evo, p_NItem, true, null,
	                                          		delegate( Dialog dialogM, string btagM ){
														
														FilterDrawUpdate( );
														
														ParentDialogAlpha_Update( 1f );
														PanelAlpha_Update( dialog.panel, 1f );
														CommonUI.instance.header.Open( false );
														CommonUI.instance.footer.Open( false, false );
	                                          			
	                                          			dialogM.Close( true, delegate( Dialog dialogM_ ){
	                                          				
															m_DialogItemMixConfirm			= null;
															
															// Runs after the evolve confirm dialog has finished
															// closing.
															HotdogUtils.instance.EventHellAchievement_Check();
	                                          			});
	                                          		}
		                                    );
		                                    m_DialogItemMixConfirm.Open( true, delegate( Dialog dialogM_ ){
	                                          		
	                                          		if ( onTutoDialogItemMixOpened != null )
	                                          		{
	                                          			onTutoDialogItemMixOpened( dialogM_ );
	                                          			onTutoDialogItemMixOpened		= null;
	                                          		}
	                                          	} );
										}else
										{
											DialogHelper.InstantMessage( strError, delegate( Dialog dialogH, string btagH ){
												ParentDialogAlpha_Update( 1f );
												
												dialogH.Close();
											}, null, null );
										}
									}
								}
							);
						}
			);
			// The tutorial hook receives the stored detail dialog once the open finishes.
			m_DialogItemDetail.Open( true, delegate( Dialog dialog ){
					if ( onTutoDialogItemDetailOpened != null )
					{
						onTutoDialogItemDetailOpened( m_DialogItemDetail );
						onTutoDialogItemDetailOpened 	= null;
					}
				} );
		}
	}
	
	//	フィルターボタンを押した
	public		void		onFilterButtonDidPush( UIButtonTween p_Sender )
	{
		// Does nothing when the filter cannot change; otherwise it rebuilds the list for the new
		// type.
		if ( FilterNext() )
		{
			FilterDrawUpdate();
			
			if ( onTutoFilterButton != null && c_FileterList[(int)m_FilterType][m_nFilterIndex] == eITEMTYPE.WEAPON )
			{
				onTutoFilterButton();
			}
		}
	}
	
	//	戻るボタンを押した時
	public		void		onReturnButtonDidPush( UIButtonTween p_Sender )
	{
		// The button's stringValue is passed to the owner; the close button does the same.
		m_Del.Invoke( p_Sender.stringValue );
	}

	//	CLOSEボタンを押した時
	public		void		onCloseButtonDidPush( UIButtonTween p_Sender )
	{
		m_Del.Invoke( p_Sender.stringValue );
	}
	
	
	IEnumerator				Start()
	{
		// Waits one frame so the creator's Init call has stored the settings before the list is
		// built.
		yield return		0;
		
		
		FilterInit( m_Type,  m_nCharLevel );
		FilterDrawUpdate();
		
		// Applied after the rows are built, so the new rows are included in the offset.
		TANGUIUtil.DepthOffset(gameObject, m_nDepthOffset);
	}
	
	void Update()
	{
		
	}
	
	void LateUpdate()
	{
		// Repositions once per rebuild, in LateUpdate of the frame in which the rows were added.
		if ( m_bContentGridReset )
		{
			scrollContainer.Reposition();
			m_bContentGridReset			= false;
		}
	}
	
	
	
	/// <summary>
	/// Ignores a null panel and replaces an alpha of exactly 0 with 0.01; other values are applied
	/// unchanged.
	/// </summary>
	private		void		PanelAlpha_Update( UIPanel p_Panel, float p_Alpha )
	{
		if ( p_Panel == null )
		{
			return;
		}
		if ( p_Alpha == 0f )
		{
			p_Alpha							= 0.01f;
		}
		p_Panel.alpha						= p_Alpha;
	}
	
	private		void		ParentDialogAlpha_Update( float p_Alpha )
	{
		if ( m_ParentDialog == null )
		{
			return;
		}
		
		// Only exactly 1 scrolls the parent in; every other value, for example 0.5, scrolls it
		// out.
		if ( p_Alpha == 1f )
		{
			m_ParentDialog.ScrollIn();
		}else
		{
			m_ParentDialog.ScrollOut();
		}
	}

	
}
