/*
 * Shows the storage box as a paged list of cats that can be rearranged by drag and drop. Create
 * loads the prefab and calls Init while the object is inactive, so Start only runs once it is
 * shown. Start then builds the list and the page-number control, waits for the open to finish, and
 * hides the header item slot. The drag callbacks keep the current drag item and drop target in a
 * shared pair of fields. On a valid release, CatDraw_Exchange swaps the two cats' slots in the
 * player data and swaps their on-screen positions, tags and page-cache entries. Update pages the
 * list while a drag is held near either edge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogSBox : Dialog
{
    enum eMode
    {
        None = -1,
        Party,
        CatList,
        ItemList,
    }

    eMode				m_Mode				= eMode.None;

    public UIWidget contentRoot;
    public UIWidget sortButtonRoot;
    public UIWidget kakeraButtonRoot;
    public GameObject partyPageRoot;
    public UIWidget partyCatDrawRoot;
    public UIWidget sboxDropDrawRoot;

    PrefInstantiater m_PrefInstantiater;

    public static string	eTAG			= "DialogSBox";
    static PrefInstantiater.Layout 	c_PartyCatListPrefs	= new PrefInstantiater.Layout("catlist", "Menu/SBoxCatListDraw", false, 0 );
    static PrefInstantiater.Layout			c_SboxDropDrawPrefs = new PrefInstantiater.Layout("dropDraw", 
                                                                                              "Menu/PartyDropDraw", 
                                                                                              false, 
                                                                                              0 );

    static string[]		c_BgName		= new string[]{"ui_bg_garden", "ui_bg_palace"};
    SBoxCatListDraw		m_SBoxCatListDraw;
    PartyDropDraw 		m_PageNoDraw;
    TADragDropItem 		m_CurrentDragItem;
    TADropReceiver		m_CurrentDropReceiver;

    CatListDraw.eListType	m_ListType;

    bool				m_bCloseItemBoxAtEnd;
    bool				m_bEnableRetButton;
    bool				m_bError;
    /// <summary>
    /// Auto-scroll direction while dragging: -1 is left, 1 is right and 0 is none. It is set in
    /// onDDMove and reset to 0 on every drag start, release and cancel.
    /// </summary>
    int					m_nScrollDir;
    /// <summary>
    /// Countdown in seconds until the next auto page turn. When it is 0, Update turns the page on
    /// its next call.
    /// </summary>
    float				m_nScrollTime;
    DialogKakeraList	m_DialogKakeraList;
    /// <summary>
    /// Set by OnApplicationQuit so that OnDisable skips header and party work while the application
    /// shuts down.
    /// </summary>
    bool				m_bQuitting;

    /// <summary>
    /// Non-null only while the kakera list opened by KakeraList_Open is showing. Its close callback
    /// clears it.
    /// </summary>
    public DialogKakeraList dialogKakeraList
    {
        get { return m_DialogKakeraList; }
    }

    /// <summary>
    /// The dialog is deactivated before Init runs, so Unity does not call Start until the caller
    /// activates it. By then the PrefInstantiater that Start uses already exists.
    /// </summary>
    public static DialogSBox Create( bool p_bCloseItemBoxAtEnd, bool p_bEnableRetButton, Transform parent, onDialogButtonDidPush del )
    {
        string path			= "SBox/DialogSBox";
        DialogSBox dialog	= ResourceManager.PrefabLoadAndInstantiate<DialogSBox>(path);
        dialog.AttachParent(parent);
        dialog.gameObject.SetActive(false);
        dialog.Init( p_bCloseItemBoxAtEnd, p_bEnableRetButton, del );

        return dialog;
    }

    void OnApplicationQuit()
    {
        m_bQuitting = true;
    }

    /// <summary>
    /// Undoes the header changes made in Start when p_bCloseItemBoxAtEnd was set, and always
    /// repacks the party. This runs on any disable, not only on final close, unless the application
    /// is quitting.
    /// </summary>
    public void OnDisable()
    {
        if( m_bQuitting )
        {
            return;
        }
        if( m_bCloseItemBoxAtEnd )
        {
            CommonUI.instance.header.ItemSlot_Close( false, true );
            CommonUI.instance.header.ItemSlot_Enable( true );
            CommonUI.instance.header.ItemSlot_PleaseEnable( false );
        }
        GameInfo.instance.myInfo.Party_Pack();
    }

    /// <summary>
    /// Must run before Start, which calls RemoveAll on m_PrefInstantiater. Setting m_bWaitOpen
    /// keeps the base dialog waiting until Start has built the page and cleared it.
    /// </summary>
    public void Init( bool p_bCloseItemBoxAtEnd, bool p_bEnableRetButton, onDialogButtonDidPush p_Del )
    {
        del = p_Del;
        m_PrefInstantiater	= PrefInstantiater.Create();
        m_Mode				= eMode.None;
        m_bEnableRetButton	= p_bEnableRetButton;
        m_bCloseItemBoxAtEnd	= p_bCloseItemBoxAtEnd;
        m_bError			= false;
        m_bWaitOpen			= true;
    }

    /// <summary>
    /// Setup order matters here: the base setup runs after one end-of-frame wait, then the party
    /// page is fully built. Only then is m_bWaitOpen cleared so the open can proceed, and the
    /// coroutine polls each frame until m_bOpened is true.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();

        base.Start();
        yield return 0;

        m_SBoxCatListDraw	= null;
        m_PrefInstantiater.RemoveAll();

        yield return StartCoroutine( PartyPageInit_Exec() );

        m_bWaitOpen = false;
        while( !m_bOpened )
        {
            yield return 0;
        }

        // On error the cancel callback is invoked, but the method still goes on to close and
        // disable the header item slot.
        if( m_bError )
        {
            m_Del( this, eCancel );
        }

        CommonUI.instance.header.ItemSlot_Close( false, true );
        CommonUI.instance.header.ItemSlot_Enable( false );

        yield return 0;
    }


    // Party
    IEnumerator PartyPageInit_Exec()
    {
        Vector3 v = new Vector3();
        // Builds the cat list at the origin of partyCatDrawRoot. The same list draw is both the
        // drag source and the drop receiver, so cats can only be swapped within this list.
        m_SBoxCatListDraw	= m_PrefInstantiater.Build<SBoxCatListDraw>("catlist", c_PartyCatListPrefs, partyCatDrawRoot.transform, v );
        NGUITools.MarkParentAsChanged( m_SBoxCatListDraw.gameObject );

        m_SBoxCatListDraw.Init( GameInfo.instance.myInfo, partyCatDrawRoot, onCatInfoDidPushed, this, true );

        m_SBoxCatListDraw.dragDropEnabled 		= true;
        m_SBoxCatListDraw.onDragDropStart 		= onDDStart;
        m_SBoxCatListDraw.onDragDropMove 		= onDDMove;
        m_SBoxCatListDraw.onDragDropRelease 	= onDDRelease;
        m_SBoxCatListDraw.onDragDropCanceled 	= onDDCancel;
        m_SBoxCatListDraw.dropReceiverEnabled 	= true;
        m_SBoxCatListDraw.onDropEnter 			= onDREnter;
        m_SBoxCatListDraw.onDropOver 			= onDROver;
        m_SBoxCatListDraw.onDropOut 			= onDROut;

        // Matches the list's scroll panel to this dialog's sorting order so it is not drawn behind
        // the dialog.
        m_SBoxCatListDraw.scrollView.GetComponent<UIPanel>().sortingOrder = GetComponent<UIPanel>().sortingOrder;

        GameUtils.AttachChild( sortButtonRoot.gameObject, m_SBoxCatListDraw.sortButton.gameObject );
        NGUITools.MarkParentAsChanged( m_SBoxCatListDraw.sortButton.gameObject );

        // Depths are adjusted only after a frame, once the built objects have settled. The scroll
        // panel goes one above the dialog and the select frame two above, so the highlight frame
        // draws over the list.
        yield return new WaitForEndOfFrame();

        UIPanel parentPanel 		= GetComponent<UIPanel>();
        UIPanel catListScrollPanel 	= m_SBoxCatListDraw.scrollView.GetComponent<UIPanel>();
        catListScrollPanel.depth 	= parentPanel.depth + 1;
        m_SBoxCatListDraw.window.height = partyCatDrawRoot.height;
        m_SBoxCatListDraw.listSelectFramePanel.depth 		= parentPanel.depth + 2;
        m_SBoxCatListDraw.listSelectFramePanel.sortingOrder = catListScrollPanel.sortingOrder;

        Vector3 c = new Vector3();
        m_PageNoDraw = m_PrefInstantiater.Build<PartyDropDraw>("dropDraw", c_SboxDropDrawPrefs, sboxDropDrawRoot.transform, c );
        TANGUIUtil.DepthOffset( m_PageNoDraw.gameObject, 4 );
        // Both buttons route through onCustomButtonDidPush, which picks the action by the string
        // tag "prev" or "next".
        m_PageNoDraw.prevButton.onClickEventSet( this, "onCustomButtonDidPush", "prev", 0 );
        m_PageNoDraw.nextButton.onClickEventSet( this, "onCustomButtonDidPush", "next", 0 );
        bool bWait 	= true;
        SBoxCatListDraw.eOption option = SBoxCatListDraw.eOption.BgDraw | SBoxCatListDraw.eOption.Paging;
        // ReInit reports completion through this callback. bWait is captured by the closure, and
        // the loop below polls it each frame, so the coroutine ends only after the first page is
        // drawn and the page counter is set.
        m_SBoxCatListDraw.ReInit(option, delegate( List<SBoxItemDraw> p_NCatList ){
            Page_Update();
            m_PageNoDraw.Page_Set(m_SBoxCatListDraw.Page_CurrentPageNoGet(),m_SBoxCatListDraw.Page_MaxGet());

            bWait = false;
        });

        while( bWait == true )
        {
            yield return 0;
        }

        m_bError = false;
        TADebug.Log( eTAG, "PartyPageInit_Exec RapE = " + TADebug.TimeRap() );
    }

    void onCatInfoDidPushed( CatInfoDraw p_CatInfoDraw )
    {
        TADebug.Log( eTAG, "onCatInfoDidPushed" );
        NCat nCat = p_CatInfoDraw.m_NCat;
        CatDetailDialog_Open( nCat );
    }

    // 初期化指示以外での情報更新
    void onCatInfoChanged( NCat p_NCat )
    {
        m_SBoxCatListDraw.onCatInfoChanged( p_NCat );
    }

    /// <summary>
    /// Takes the slot from the cat's tmpDrawIndex and passes 0 to CatSet, so the sold cat no longer
    /// shows in the list.
    /// </summary>
    void Cat_Selled( NCat p_NCat )
    {
        SBoxItemDraw sboxItem 		= m_SBoxCatListDraw.DrawGet( p_NCat.tmpDrawIndex );
        sboxItem.CatSet( 0 );
    }

    /// <summary>
    /// Unknown tags fall through the switch and do nothing. Each page move is followed by a refresh
    /// of the page-number display.
    /// </summary>
    public void onCustomButtonDidPush(UIButtonTween p_Sender)
    {
        TADebug.Log( eTAG, "onButtonDidPush " + p_Sender.stringValue + "/" + p_Sender.intValue );
         switch(p_Sender.stringValue)
        {
          case "prev":
            {
                m_SBoxCatListDraw.Page_Prev();
                m_PageNoDraw.Page_Set(m_SBoxCatListDraw.Page_CurrentPageNoGet(),m_SBoxCatListDraw.Page_MaxGet());
            }
            break;
          case "next":
            {
                m_SBoxCatListDraw.Page_Next();
                m_PageNoDraw.Page_Set(m_SBoxCatListDraw.Page_CurrentPageNoGet(),m_SBoxCatListDraw.Page_MaxGet());
            }
            break;
          case "kakeraList":
            KakeraList_Open();
            break;
        }
    }

    /// <summary>
    /// Scrolls this dialog out and closes the footer while the kakera list is open. Any button on
    /// the list closes it, and only after that close finishes are the dialog, footer and badges
    /// restored. Cat changes made in the list are forwarded to the cat list so its slots refresh.
    /// </summary>
    void KakeraList_Open()
    {
        ScrollOut();
        CommonUI.instance.footer.Close( true );
        m_DialogKakeraList = DialogKakeraList.Create( GameInfo.instance.myInfo, true, null,
            ((Dialog dialog, string btag) => {
                dialog.Close( true, ((Dialog dialog_) => {
                    ScrollIn();
                    m_DialogKakeraList = null;
                    buttons[0].BroadcastMessage( "BadgeClear" );
                    CommonUI.instance.footer.Open( true, false );
                    CommonUI.instance.footer.buttons["box"].BroadcastMessage( "BadgeUpdate", SendMessageOptions.DontRequireReceiver );
                }));
            }),
            ((NCat p_NCat) => {
                m_SBoxCatListDraw.onCatInfoChanged( p_NCat );
            }));
        m_DialogKakeraList.Open();
    }

    /// <summary>
    /// Looks the slot up by the cat's tmpDrawIndex, so the result is only right while that index
    /// matches the cat's current slot.
    /// </summary>
    SBoxItemDraw CatInfoDraw_Get( NCat p_NCat )
    {
        SBoxItemDraw catInfoDraw 	= m_SBoxCatListDraw.DrawGet( p_NCat.tmpDrawIndex );
        return catInfoDraw;
    }
    public SBoxItemDraw CatInfoDraw_Get( int p_nIndex )
    {
        SBoxItemDraw catInfoDraw 	= m_SBoxCatListDraw.DrawGet( p_nIndex );
        return catInfoDraw;
    }

    /// <summary>
    /// Empty slots (null or uid 0) open nothing. For "sell", a non-zero Cat_canSell result only
    /// shows a message and leaves the detail dialog open. Otherwise the detail dialog closes only
    /// if the sale confirmation reports success. Every other button just closes it.
    /// </summary>
    void CatDetailDialog_Open( NCat p_NCat )
    {
        if( p_NCat == null || p_NCat.uid == 0 )
        {
            return;
        }

        DialogCatDetail detailDialog = DialogCatDetail.Create( DialogCatDetail.eInfoType.BOXCat, p_NCat, false, null,
            ((Dialog dialog, string btag) => {
                if( btag == "sell" )
                {
                    NMyInfo.eExchangeResult result = GameInfo.instance.myInfo.Cat_canSell( p_NCat );
                    if( result != 0 )
                    {
                        string message = NMyInfo.ExchangeResult_Message( result );
                        DialogHelper.InstantMessage( message, ((Dialog dialogS, string btagS) => {
                            dialogS.Close( true, ((Dialog dialogS_) => {}) );
                        }), null, null );
                    }
                    else
                    {
                        DialogHelper.InstantCatSell( p_NCat, ((bool stat) => {
                            if( stat )
                            {
                                Cat_Selled( p_NCat );
                                dialog.Close( true, ((Dialog dialog_) => {}) );
                            }
                        }));
                    }
                }
                else
                {
                    dialog.Close( true, ((Dialog dialog_) => {}) );
                }
            }));
        detailDialog.Open();
    }

    /// <summary>
    /// Opens the consumable item picker for header slot p_nIndex. Picking an item attaches its uid
    /// to that slot, saves the game and updates the header before the picker closes.
    /// </summary>
    void onHeaderItemButtonDidPush( int p_nIndex, HeaderItem p_HeaderItem )
    {
        TADebug.Log( eTAG, "onHeaderItemButtonDidPush " + p_nIndex );

        DialogItemList dialog = DialogItemList.Create(
            DialogItemDetail.eButtonType.USE_IN_MENU, // p_ButtonType,
            ItemListDraw.eItemFilter.ConsumeForItemBox, // p_Filter,
            obvitro.consts.eEFFECT.NONE,	// p_nFilter2Effect,
            obvitro.consts.eATTR.NONE,		// p_nFilter2Attr,
            0,								// p_nFilter2Lv,
            false,							// p_bFilter2Bonus
            null,							// parent
            ((Dialog dialog_, string tag) => {
                dialog_.Close( true, ((Dialog closed) => {}) );
            }),	//p_Del,
            ((DialogItemList sender, long uid) => {
                TADebug.Log( eTAG, "itemChanged " + uid );
                GameInfo.instance.myInfo.ItemBox_Attach( p_nIndex, uid );
                GameInfo.Save(false);
                
                //アイテムセットを切り替え
                CommonUI.instance.header.ItemSlot_Set( p_nIndex, uid );
                sender.Close();
            }));
        dialog.Open();
    }

    /// <summary>
    /// While a drag is held near an edge, this pages the list once right away and then every 0.3 s.
    /// The page only moves if the scroll view can move horizontally, but the timer restarts either
    /// way.
    /// </summary>
    void Update()
    {
        if( m_nScrollDir != 0 )
        {
            if( m_nScrollTime <= 0f )
            {
                TADebug.Log( eTAG, "Update " + m_nScrollDir );
                if( m_SBoxCatListDraw.scrollView.canMoveHorizontally )
                {
                    m_SBoxCatListDraw.Page_Add( m_nScrollDir );
                    m_PageNoDraw.Page_Set(m_SBoxCatListDraw.Page_CurrentPageNoGet(),m_SBoxCatListDraw.Page_MaxGet());
                }
                m_nScrollTime = 0.3f;
            }
            else
            {
                m_nScrollTime -= Time.deltaTime;
            }
        }
    }

    // ドラッグ
    void onDDStart( TADragDropItem p_DragItem )
    {
        TADebug.Log( eTAG, "onDDStart" );
        CatInfoDraw catInfoDraw = p_DragItem.GetComponent<CatInfoDraw>();
        p_DragItem.ParentChange( PanelManager.instance.alignmanTouch.alignCenter.transform );
        NGUITools.MarkParentAsChanged(catInfoDraw.gameObject);	//parentsの変更をすぐ反映させます

        m_nScrollDir = 0;
        m_nScrollTime = 0f;
    }
    /// <summary>
    /// The edge zone starts 30 units inside each half-width. For example, a 640-wide panel gives
    /// nEdge 290, so x at or beyond 290 scrolls right and x at or below -290 scrolls left. The
    /// direction checks keep the timer from being reset on every move while the item stays in the
    /// same zone.
    /// </summary>
    void onDDMove( TADragDropItem p_DragItem, Vector2 p_Delta )
    {
        Vector3 pos = p_DragItem.transform.localPosition;
        TADebug.Log( eTAG, "onDDMove " + pos.ToString() );
        int nEdge = (int)( m_SBoxCatListDraw.scrollView.panel.width / 2f ) - 30;
        if( pos.x >= nEdge && m_nScrollDir != 1 )
        {
            m_nScrollDir = 1;
            m_nScrollTime = 0f;
        }
        else if( pos.x <= -nEdge && m_nScrollDir != -1 )
        {
            m_nScrollDir = -1;
            m_nScrollTime = 0f;
        }
        else if( Mathf.Abs( pos.x ) < nEdge )
        {
            m_nScrollDir = 0;
            m_nScrollTime = 0f;
        }
    }

    /// <summary>
    /// Cats whose table entry has a non-zero Special flag cannot be swapped: the pair is cleared
    /// and a message shown. Clearing the pair sends the release down the rejected path below. A
    /// release with no target also goes that way.
    /// </summary>
    void onDDRelease( TADragDropItem p_DragItem, TADropReceiver p_DropSurface )
    {
        TADebug.Log( eTAG, "onDDRelease = " + p_DragItem.stringValue + "(" + p_DragItem.intValue + ") / " + p_DropSurface.stringValue + "(" + p_DropSurface.intValue + "), " + m_CurrentDragItem );

        if(
            m_CurrentDragItem				!= null &&
            m_CurrentDropReceiver			!= null
            ) {
            CatInfoDraw dragInfoDraw   = m_CurrentDragItem.objectValue<CatInfoDraw>();
            CatInfoDraw dropInfoDraw  = m_CurrentDropReceiver.objectValue<CatInfoDraw>();
            CharTable.Data dragTableData = def.instance.catTable.tableList[dragInfoDraw.m_NCat.charID];
            CharTable.Data dropTableData = def.instance.catTable.tableList[dropInfoDraw.m_NCat.charID];

            if ( dragTableData.Special != 0 || dropTableData.Special != 0 )
            {
                dropInfoDraw.SelectFrameVisible(false);
                Dialog dialog = DialogHelper.InstantMessage(Localization.Get("dialog_sbox_nomove"),(Dialog.onDialogButtonDidPush)null
                    );
                m_CurrentDragItem = null;
                m_CurrentDropReceiver = null;
            }
        }

        if( m_CurrentDragItem != null )
        {
            TADebug.Log( eTAG, "DROPPED" );
            DragCompleted();
        }
        else
        {
            TADebug.Log( eTAG, "CANCELED" );
            p_DragItem.DropRejected(true);
        }

        m_nScrollDir = 0;
        m_nScrollTime = 0f;
    }

    /// <summary>
    /// Clears the target pair so a later release cannot act on a stale target, then returns the
    /// item to its start position.
    /// </summary>
    void onDDCancel( TADragDropItem p_DragItem )
    {
        TADebug.Log( eTAG, "onDDCancel" );
        TADebug.Log( eTAG, "CANCELED" );
        TADebug.Log( eTAG, "m_CurrentDragItem Set NULL 772" );
        m_CurrentDragItem = null;
        m_CurrentDropReceiver = null;
        p_DragItem.PositionReset(true);

        m_nScrollDir = 0;
        m_nScrollTime = 0f;
    }

    // ドロップ
    void onDREnter( TADropReceiver p_Sender, TADragDropItem p_DragItem )
    {
        TADebug.Log( eTAG, "onDREnter " + p_DragItem );
        TADebug.Log( eTAG, "m_CurrentDragItem Set 790" );
        m_CurrentDragItem 		= p_DragItem;
        m_CurrentDropReceiver 	= p_Sender;

        switch( p_Sender.stringValue )
        {
        case "CatListDraw":
            CatInfoDraw dropInfoDraw = p_Sender.objectValue<CatInfoDraw>();
            dropInfoDraw.SelectFrameVisible( true );
            break;
        }
    }
    void onDROver( TADropReceiver p_Sender, TADragDropItem p_DragItem )
    {
        TADebug.Log( eTAG, "onDROver " + p_Sender + ", " + p_DragItem );
    }

    /// <summary>
    /// Leaving a receiver is ignored while the drag item still reports isHolding. Otherwise the
    /// highlight is removed and the target pair is cleared.
    /// </summary>
    void onDROut( TADropReceiver p_Sender, TADragDropItem p_DragItem )
    {
        TADebug.Log( eTAG, "onDROut "  + p_Sender + ", " + p_DragItem );
        if( m_CurrentDragItem.isHolding == true )
        {
            return;
        }

        switch( p_Sender.stringValue )
        {
          case "CatListDraw":
            CatInfoDraw catInfoDraw = p_Sender.objectValue<CatInfoDraw>();
            catInfoDraw.SelectFrameVisible( false );
            break;
        }

        TADebug.Log( eTAG, "m_CurrentDragItem Set NULL 876" );
        m_CurrentDragItem = null;
        m_CurrentDropReceiver = null;
    }

    /// <summary>
    /// Only a "CatListDraw" target leads to a swap. It hides the target's highlight first.
    /// </summary>
    void DragCompleted()
    {
        TADebug.Log( eTAG, "DragCompleted " + m_CurrentDropReceiver.stringValue );
        CatInfoDraw dragInfoDraw   	= m_CurrentDragItem.objectValue<CatInfoDraw>();
        switch( m_CurrentDropReceiver.stringValue )
        {
          case "CatListDraw":
            CatInfoDraw dropInfoDraw  		= m_CurrentDropReceiver.objectValue<CatInfoDraw>();
            // ネコ色表示を戻す
            dropInfoDraw.SelectFrameVisible(false);
            CatDraw_Exchange();
            break;
        }

    }

    void Garden_Move()
    {
        SBoxItemDraw sboxItemDraw = m_CurrentDragItem.objectValue<SBoxItemDraw>();
    }

    void Page_Update()
    {
        m_PageNoDraw.Page_Set(
            m_SBoxCatListDraw.Page_CurrentPageNoGet(),
            m_SBoxCatListDraw.Page_MaxGet()
        );

    }

    /// <summary>
    /// Swaps the two cats in the player's slot data, then swaps their transforms. The dragged draw
    /// takes the target's parent and position, and the target takes the drag's start parent and
    /// position. The string and int tags of both drag items and both receivers are swapped too, so
    /// each tag stays with its slot. For example, dragging index 3 onto 7 leaves the dragged draw
    /// tagged 7 and the other tagged 3. The page cache is then updated to match before the drop is
    /// accepted.
    /// </summary>
    void CatDraw_Exchange(	)
    {
        CatInfoDraw dragCatInfoDraw   	= m_CurrentDragItem.objectValue<CatInfoDraw>();
        CatInfoDraw dropCatInfoDraw  	= m_CurrentDropReceiver.objectValue<CatInfoDraw>();

        GameInfo.instance.myInfo.PalaceSlot_Exchange( dragCatInfoDraw.m_NCat, dropCatInfoDraw.m_NCat );

        Transform a_DragStartParent = m_CurrentDragItem.dragStartParent;
        Vector3 a_DragStartPos = m_CurrentDragItem.dragStartPos;
        TADropReceiver a_DragReceiver = m_CurrentDragItem.GetComponent<TADropReceiver>();
        TADragDropItem a_DropDD = m_CurrentDropReceiver.GetComponent<TADragDropItem>();

        string 	a_DragStringValue 	= m_CurrentDragItem.stringValue;
        int    	a_DragIntValue	 	= m_CurrentDragItem.intValue;
        object 	a_DragObjValue 		= m_CurrentDragItem.objValue;
        string 	a_DropStringValue 	= a_DragReceiver.stringValue;
        int    	a_DropIntValue		= a_DragReceiver.intValue;
        object 	a_DropObjValue		= a_DragReceiver.objValue;

        dragCatInfoDraw.transform.parent 	= dropCatInfoDraw.transform.parent;
        dragCatInfoDraw.transform.localPosition 	= dropCatInfoDraw.transform.localPosition;
        NGUITools.MarkParentAsChanged(dragCatInfoDraw.gameObject);

        dropCatInfoDraw.transform.parent 	= a_DragStartParent;
        dropCatInfoDraw.transform.localPosition 	= a_DragStartPos;
        NGUITools.MarkParentAsChanged(dropCatInfoDraw.gameObject);

        m_CurrentDragItem.stringValue 		= a_DropDD.stringValue;
        m_CurrentDragItem.intValue 			= a_DropDD.intValue;

        a_DragReceiver.stringValue 			= m_CurrentDropReceiver.stringValue;
        a_DragReceiver.intValue 			= m_CurrentDropReceiver.intValue;

        a_DropDD.stringValue				= a_DragStringValue;
        a_DropDD.intValue					= a_DragIntValue;

        m_CurrentDropReceiver.stringValue 	= a_DropStringValue;
        m_CurrentDropReceiver.intValue 		= a_DropIntValue;

        // After the swap a_DropDD holds the dragged item's old index, where dropCatInfoDraw now
        // sits. m_CurrentDragItem holds the target's old index, where dragCatInfoDraw now sits.
        m_SBoxCatListDraw.Page_DrawCacheSet( a_DropDD.intValue, dropCatInfoDraw );
        m_SBoxCatListDraw.Page_DrawCacheSet( m_CurrentDragItem.intValue, dragCatInfoDraw );

        TADebug.Log( eTAG, "m_CurrentDragItem Set NULL 1283" );
        m_CurrentDragItem.DropAccepted();
        m_CurrentDragItem = null;
        m_CurrentDropReceiver = null;
    }
}
