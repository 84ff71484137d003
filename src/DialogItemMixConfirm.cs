/*
 * Lets the player put up to eight material items into one chosen item to level it up or evolve it,
 * then plays the result animation. Init builds the source item row, eight empty material slots and
 * a multi-select item list. Picking a list row fills the first empty slot and lowers that row's
 * shown count; tapping a slot empties it and gives the count back. Every change recomputes the
 * success rate, and the confirm button is enabled only while that rate is above zero. Confirming
 * asks NMyInfo to perform the mix and runs MixEffect_Exec, which hides this panel, plays the
 * effect, and then either closes through m_Del or resets the slots for another round.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogItemMixConfirm : Dialog
{
	public enum eKind
	{
		LevelUp,
		Evo,
	}
	public UIWidget			itemDrawRoot;
	public UIWidget			atomDrawRoot;
	public TANGUIScrollContainer	atomContainer;
	public UILabel			successRateLabel;
	public UISprite titleLabelSp;
	public UIWidget			itemListDrawRoot;

	public DialogItemListItem		prefItemListItem;
	public ItemIconDraw 			prefItemIconDraw;
    public ItemListDraw				prefItemListDraw;
	public GameObject prefPA_item_compo;
	public GameObject prefPA_item_evolution;

	/// <summary>
	/// Called once when the mix effect finishes, then cleared so that a later mix does not call it
	/// again.
	/// </summary>
	public System.Action<Dialog> onTutoMixEffectEnd;

	/// <summary>
	/// When set, confirming sends a success rate of 100 to the mix, whatever the slots add up to.
	/// </summary>
	private bool			m_bForceMixEffectComplete;
	private DialogItemListItem		m_SrcItemListItem;
    private ItemListDraw			m_ItemListDraw;
	private ItemIconDraw			m_ItemIconDraw;
	private ItemIconDraw			m_AfterItemIconDraw;
	private eKind 					m_Kind;
	private NItem					m_NItem;
	private NMyInfo					m_NMyInfo;
	/// <summary>
	/// Captured in Init, before any mix can change m_NItem. The effect shows it as the "before"
	/// icon, and as the result after a FailNoLost.
	/// </summary>
	private	int						m_nBeforeItemID;
	/// <summary>
	/// m_Atoms and m_AtomDraw are parallel lists of eight entries. An itemID of 0 in m_AtomDraw
	/// marks an empty slot, and its objValue holds the DialogItemListItem the material was taken
	/// from.
	/// </summary>
	private List<NItem>				m_Atoms;
    private List<ItemIconDraw>      m_AtomDraw;
	/// <summary>
	/// Recomputed by SuccessRate_Update after every slot change; ButtonVisible_Set reads it to gate
	/// the first button.
	/// </summary>
	private int						m_SuccessRate;

	public bool						forceMixEffectComplete{ get{ return m_bForceMixEffectComplete; } set{ m_bForceMixEffectComplete = value; } }

	public ItemListDraw itemListDraw { get{ return m_ItemListDraw; } }

	//---------------------------------------------------------------------------
    private static string eTAG = "DialogItemMixConfirm";

    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
	public static DialogItemMixConfirm Create( eKind p_Kind, NItem p_NItem, bool p_bEnableReturn, Transform parent, onDialogButtonDidPush del )
	{
		// The instance starts inactive so that Init can finish before it appears; the caller opens
		// it afterwards.
		DialogItemMixConfirm a_Dialog = ResourceManager.PrefabLoadAndInstantiate<DialogItemMixConfirm>("Menu/DialogItemMixConfirm" );
		a_Dialog.AttachParent(parent);
		a_Dialog.gameObject.SetActive(false);
		a_Dialog.Init( p_Kind, p_NItem, p_bEnableReturn, del );
		return a_Dialog;
	}
    //---------------------------------------------------------------------------
	public void Init( eKind p_Kind, NItem p_NItem, bool p_bEnableReturn, onDialogButtonDidPush p_Del )
	{
		del = p_Del;
		m_Kind = p_Kind;
		m_NMyInfo = GameInfo.instance.myInfo;
		m_NItem = p_NItem;
		// Saved before any mix runs, because ItemMix_Evolution may give m_NItem a different
		// itemID.
		m_nBeforeItemID = p_NItem.itemID;

		m_bForceMixEffectComplete = false;

        m_SrcItemListItem = Instantiate<DialogItemListItem>( prefItemListItem );
        m_SrcItemListItem.Init( DialogItemListItem.eKind.List, 0, m_NItem, false, true );
		m_SrcItemListItem.gameObject.DepthOffset( 4 );
		itemDrawRoot.gameObject.AttachChild( m_SrcItemListItem.gameObject );

		// Must run before SuccessRate_Update at the end of Init, which iterates m_AtomDraw.
		Atom_Init();


		// ﾊｲﾃｨ
		ItemListDraw.eItemFilter a_Filter;
		string a_sMessage;
		string a_sTitle;
		if( p_Kind == eKind.LevelUp ){
			a_Filter = ItemListDraw.eItemFilter.AtomLv;
			a_sMessage = Localization.Get( "dialog_item_mix_confirm_message" );
			a_sTitle = "ui_plate_tx019";
		}else{
			a_Filter = ItemListDraw.eItemFilter.AtomEvo;
			a_sMessage = Localization.Get( "dialog_item_evo_confirm_message" );
			a_sTitle = "ui_plate_tx043";
		}

		titleLabelSp.spriteName = a_sTitle;
		titleLabelSp.MakePixelPerfect();

		messageLabel.text = a_sMessage;

            NEvent.eType a_EventType = NEvent.eType.Null;
            // Items listed in def.c_EventHellEquips make the list use the hell event type; all
            // others pass Null.
            if (System.Array.IndexOf(def.c_EventHellEquips, p_NItem.itemID) != -1) a_EventType = NEvent.eType.hell;

            int a_level = m_NMyInfo.level;

            m_ItemListDraw = Instantiate<ItemListDraw>(prefItemListDraw);
            m_ItemListDraw.Init(
                  a_Filter,
                  obvitro.consts.eEFFECT.NONE,
                  DialogItemDetail.eButtonType.MULTI_SELECT,
			obvitro.consts.eATTR.NONE,
                  a_level,
			false,
                  a_EventType,
			itemListDrawRoot,
			8,
                  onButtonDidPush,
			onItemSelected,
			null
            );
		m_ItemListDraw.gameObject.DepthOffset( itemListDrawRoot.depth );
		itemListDrawRoot.gameObject.AttachChild( m_ItemListDraw.gameObject );
		// The list's scroll panel sits one step above this dialog's panel and its select-frame
		// panel two steps above, so the list draws over the dialog and the frame draws over the
		// list.
		m_ItemListDraw.scrollView.panel.sortingOrder = panel.sortingOrder + 1;
		m_ItemListDraw.scrollView.panel.depth = panel.depth + 1;
		m_ItemListDraw.listSelectFramePanel.sortingOrder = panel.sortingOrder + 2;
		m_ItemListDraw.listSelectFramePanel.depth = panel.depth + 2;

		// All slots are empty at this point, so the rate is 0 and the confirm button starts
		// disabled.
		SuccessRate_Update();
		ButtonVisible_Set();
	}

	//---------------------------------------------------------------------------
	// ﾎﾞﾀﾝﾎﾞﾀﾝﾎﾞﾀﾝﾎﾞﾀﾝﾎﾞﾀﾝﾎﾞﾀﾝﾎﾞﾀﾝﾎﾞﾀﾝﾎﾞﾀﾝﾎﾞﾀﾝﾎﾞﾀﾝﾎﾞﾀﾝﾎﾞﾀﾝ
	//---------------------------------------------------------------------------
	private void ButtonVisible_Set()
	{
		if( m_SuccessRate > 0 ){
			buttons[0].forceEnable();
		}else{
			buttons[0].forceDisable();
		}
	}

	//---------------------------------------------------------------------------
	// ｱﾄﾑﾘｽﾄﾎﾟﾑ
	//---------------------------------------------------------------------------
	private void Atom_Init()
	{
		m_Atoms = new List<NItem>();
        m_AtomDraw = new List<ItemIconDraw>();
		// Clearing matters because Atom_Init runs again after a non-closing mix; without it, the
		// old slot icons would stay in the container.
		atomContainer.Clear();
		for( int i = 0 ; i < 8 ; i++ ){
			// Each slot starts from a temporary item with ID 0 and count 0, which is the
			// empty-slot marker.
			NItem			a_NItem = m_NMyInfo.CreateNItemTemporaly( 0, 0, false );
            ItemIconDraw    a_DItem = Instantiate<ItemIconDraw>(prefItemIconDraw);
            a_DItem.Init(a_NItem.itemID, a_NItem.num);
			// The slot index i is stored as the button's intValue, which onAtomSelected reads back
			// to find the slot.
			a_DItem.button.onClickEventSet( this, "onAtomSelected", "item", i );

			a_DItem.gameObject.DepthOffset( 8 );
			atomContainer.Add( a_DItem.gameObject );

			m_Atoms.Add( a_NItem );
			m_AtomDraw.Add( a_DItem );
		}
		atomContainer.Reposition();
	}
    //---------------------------------------------------------------------------
	private bool Atom_Add( DialogItemListItem p_ListItem )
	{
		NItem a_NItem = p_ListItem.NItem;
		// Fills the first slot whose itemID is 0 and shows it with a count of 1. It returns false
		// when all eight slots are full, so the caller does not lower the row count.
		foreach( ItemIconDraw a_DItem in m_AtomDraw ){
			if( a_DItem.itemID == 0 ){
				a_DItem.Init( a_NItem.itemID, 1 );
				a_DItem.objValue = p_ListItem;
				return true;
			}
		}
		return false;
	}

	//---------------------------------------------------------------------------
	private void SuccessRate_Update()
	{
		// Each filled slot adds c_ItemMixSuccessRateBase plus its item's Effect_value. For
		// example, two filled slots with Effect_value 5 and 10 give 2 × base + 15. Empty slots add
		// nothing.
		m_SuccessRate = 0;
		foreach( ItemIconDraw a_DItem in m_AtomDraw ){
			if( a_DItem.itemID != 0 ){
				ItemTable.Data a_Data = def.instance.itemTable.table[ a_DItem.itemID ];
				m_SuccessRate += def.c_ItemMixSuccessRateBase + a_Data.Effect_value;
			}
		}
		string a_sMessage = string.Format( Localization.Get( "dialog_item_mix_success_rate" ), m_SuccessRate );
		successRateLabel.text = a_sMessage;
	}

	//---------------------------------------------------------------------------
	// ｲﾍﾞﾝﾄ受信
	//---------------------------------------------------------------------------
	private void onButtonDidPush( string p_Tag )
	{
		TADebug.Log( eTAG, "onButtonDidPush " + p_Tag );
	}
	private void onResetButtonDidPush( string p_Tag )
	{
		TADebug.Log( eTAG, "onResetButtonDidPush " + p_Tag );

		// 全ﾘｾｯﾄ
		foreach( DialogItemListItem a_ListItem in m_ItemListDraw.drawHash.Values ){
			// Sets each list row's shown count back to the owned count, which undoes every
			// decrement made by onItemSelected.
			a_ListItem.num = a_ListItem.NItem.num;
		}
		foreach( ItemIconDraw a_DItem in m_AtomDraw ){
			a_DItem.Init(0,0);
			a_DItem.objValue = null;
		}
		SuccessRate_Update();
		ButtonVisible_Set();
	}
	private void onItemSelected( DialogItemListItem p_Item, long p_UID )
	{
        TADebug.Log(eTAG, "onItemSelected " + p_UID);
		// The row count is checked first, and it is lowered only when a slot accepts the item. A
		// row with num 1 fills one slot and drops to 0; selecting it again is ignored.
		if( (p_Item.num > 0) && Atom_Add( p_Item ) ){
			p_Item.num--;
			SuccessRate_Update();
			ButtonVisible_Set();
		}
	}
	private void onAtomSelected( UIButtonTween p_Sender )
	{
		TADebug.Log( eTAG, "onAtomSelected " + p_Sender.intValue );
		int a_nIndex = p_Sender.intValue;
		int a_ItemID = m_AtomDraw[ a_nIndex ].itemID;
		// The slot is cleared before its source row is read from objValue.
		m_AtomDraw[ a_nIndex ].Init(0,0);
		DialogItemListItem a_ListItem = (DialogItemListItem)m_AtomDraw[ a_nIndex ].objValue;
		m_AtomDraw[ a_nIndex ].objValue = null;
		// objValue is null when the tapped slot was already empty; in that case only the rate and
		// button are refreshed.
		if( a_ListItem != null ){
			a_ListItem.num++;
		}
		SuccessRate_Update();
		ButtonVisible_Set();
	}

	//---------------------------------------------------------------------------
	// ｲﾍﾞﾝﾄ送信
	//---------------------------------------------------------------------------
	public override bool onButtonWillPush( string p_nButtonTag )
	{
		if( p_nButtonTag == eYes )
		{
			// OK
			List<NItem>	a_AtomList = new List<NItem>();
			// Gets one entry per filled slot, so a row picked three times puts its NItem in the
			// list three times.
			foreach( ItemIconDraw a_DItem in m_AtomDraw ){
				if( a_DItem.objValue != null ){
					DialogItemListItem a_ListItem = (DialogItemListItem)a_DItem.objValue;
					a_AtomList.Add( a_ListItem.NItem );
				}
			}

			if( m_bForceMixEffectComplete ){
				m_SuccessRate = 100;
			}

			NMyInfo.eMixResult a_Result;
			if( m_Kind == eKind.LevelUp ){
				a_Result = m_NMyInfo.ItemMix_LevelUp( m_NItem, a_AtomList, m_SuccessRate );
			}else{
				a_Result = m_NMyInfo.ItemMix_Evolution( m_NItem, a_AtomList, m_SuccessRate );
			}

			// Returns false after the effect starts; any other button tag returns true and is left
			// to the base Dialog.
			StartCoroutine( MixEffect_Exec( a_Result ) );
			return false;
		}
		return true;
	}

	//---------------------------------------------------------------------------
	IEnumerator MixEffect_Exec( NMyInfo.eMixResult p_Result )
	{
		panel.alpha = 0.0f;

		// ｴﾌｪｸﾄ生成
		GameObject	a_Pref;
		if( m_Kind == eKind.LevelUp ){
			a_Pref = prefPA_item_compo;
		}else{
			a_Pref = prefPA_item_evolution;
		}
		FxDraw	a_Fx        = FxDraw.Create( a_Pref, PanelManager.instance.alignmanHigh.alignCenter.transform, Vector3.zero, 24 );
		// Chooses the effect's animation state from the mix result: success, fail or lost.
		if( p_Result == NMyInfo.eMixResult.Success ){
			a_Fx.AnimState_Set( "root", "success" );
		}
		if( p_Result == NMyInfo.eMixResult.FailNoLost ){
			a_Fx.AnimState_Set( "root", "fail" );
		}
		if( p_Result == NMyInfo.eMixResult.FailLost ){
			a_Fx.AnimState_Set( "root", "lost" );
		}

		// 強化前のｱｲﾃﾑを表示
		m_ItemIconDraw = Instantiate<ItemIconDraw>( prefItemIconDraw );
        m_ItemIconDraw.Init( m_nBeforeItemID, 1 );
		// The effect prefab's Null_01 child holds the before icon and its Null_02 child holds the
		// after icon.
		Transform	a_Tr = GameUtils.FindChildRecursive( a_Fx.transform, "Null_01" );
		a_Tr.gameObject.AttachChild( m_ItemIconDraw.gameObject );


		// Success shows m_NItem's current ID, which may be a new ID after evolution. FailNoLost
		// shows the before ID. FailLost leaves 0, so no after icon is made.
		int		a_nAfterItemID = 0;
		if( p_Result == NMyInfo.eMixResult.Success ){
			a_nAfterItemID = m_NItem.itemID;
		}else if( p_Result == NMyInfo.eMixResult.FailNoLost ){
			a_nAfterItemID = m_nBeforeItemID;
		}else if( p_Result == NMyInfo.eMixResult.FailLost ){
		}

		if( a_nAfterItemID != 0 ){
			// 強化後のｱｲﾃﾑを表示
			m_AfterItemIconDraw = Instantiate<ItemIconDraw>( prefItemIconDraw );
			m_AfterItemIconDraw.Init( a_nAfterItemID, 1 );
			a_Tr = GameUtils.FindChildRecursive( a_Fx.transform, "Null_02" );
			a_Tr.gameObject.AttachChild( m_AfterItemIconDraw.gameObject );
		}

		// 終了ﾀｲﾏｰ待ち
		float	a_fTime = 12.0f;
		while( a_fTime > 0.0f ){
			a_fTime -= Time.deltaTime;
			if( (Input.touchCount > 0) || Input.GetMouseButton(0) ){
				GameUtils.AnimTimeScaleSet( a_Fx.gameObject, 999.0f );
				yield return new WaitForSeconds(1.0f);
				break;
			}
			yield return 0;
		}

		// ﾁｭｰﾄﾘｱﾙ合成終了通知
		if( onTutoMixEffectEnd != null ){
			onTutoMixEffectEnd( this );
			onTutoMixEffectEnd = null;
		}

		GameObject.Destroy( a_Fx.gameObject );
		panel.alpha = 1.0f;
		// The result detail opens only when the item survives the mix; on FailLost the dialog
		// closes at once.
		if( (p_Result == NMyInfo.eMixResult.Success) || (p_Result == NMyInfo.eMixResult.FailNoLost) ){
			// 結果詳細
			DialogItemDetail a_Dialog = DialogItemDetail.Create( DialogItemDetail.eButtonType.INFO, m_NItem, null, delegate( Dialog dialog, string btag )
			{
				dialog.Close(true, delegate(Dialog dialog_)
					{
						if( onTutoMixEffectEnd != null ){
							m_Del( this, eClose );
						}else
						if( (p_Result == NMyInfo.eMixResult.Success) && (m_Kind == eKind.Evo)
						|| (m_Kind == eKind.LevelUp) && (m_NItem.mixLevel >= def.c_ItemEvoNeedLevel) ){
							m_Del( this, eClose );
						}else{
							Atom_Init();
							SuccessRate_Update();
							ButtonVisible_Set();
							m_SrcItemListItem.Init( DialogItemListItem.eKind.List, 0, m_NItem, false, true );
						}
					}
				);
			});

			a_Dialog.Open();
		}else{
			// ﾀﾞｲｱﾛｸﾞｸﾛｰｽﾞ
			m_Del( this, eClose );
		}
	}

	//---------------------------------------------------------------------------
	// Use this for initialization
	void Start()
	{
	}
	
	//---------------------------------------------------------------------------
	// Update is called once per frame
	void Update()
	{
	}
}
