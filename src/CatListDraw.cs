/*
 * Builds a scrollable, optionally paged grid of cat icons from the owner's palace slots, with
 * sorting, selection frames and drag-and-drop hooks. A caller runs Init or InitForKakera first.
 * Start waits for that, then ReInit filters the list, sizes pages and applies the saved sort.
 * Page_DrawCacheMake then creates one CatInfoDraw per cat on the current page, and DrawUpdate
 * places those views in the container in list order. m_NCatList holds the whole filtered list,
 * while m_DrawList and m_DrawHash hold only the current page's views. Clicking an icon hands its
 * NCat to the Init callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CatListDraw : MonoBehaviour {

	[System.Flags]
	public enum eListType{
		Palace = (1 << 1),
		Party  = (1 << 2),
		All    = 15,
	};
	/// <summary>
	/// ReInit reads EmptySlot, Title, Bg and Page; the is* helpers read the filter bits; DrawUpdate
	/// reads Sort and HalfAtParty.
	/// </summary>
	[System.Flags]
	public enum eOption{
		None            = 0,
		GardenAddButton = (1 << 0),
		EmptySlot       = (1 << 1),
		Bg              = (1 << 2),
		Title           = (1 << 3),
		ForMix          = (1 << 4),
		Page            = (1 << 5),
		Sort            = (1 << 6),
		KakeraOnly      = (1 << 7),
		KakeraExclude   = (1 << 8),
		ExcludeAtParty  = (1 << 9),
		HalfAtParty     = (1 << 10),
	};
	/// <summary>
	/// One row of the sort cycle: how to order the list, which sprite labels the sort button, and
	/// which number each icon shows.
	/// </summary>
	private struct stSort
	{
		public NMyInfo.NCatSort.eSort m_SortType;
		public NMyInfo.NCatSort.eOrder m_Order;
		public string m_ButtonSpName;
		public CatInfoDraw.eNumberType m_NumberType;
		public stSort( NMyInfo.NCatSort.eSort p_SortType, NMyInfo.NCatSort.eOrder p_Order, string p_ButtonSpName, CatInfoDraw.eNumberType p_NumberType )
		{
			m_SortType = p_SortType;
			m_Order = p_Order;
			m_ButtonSpName = p_ButtonSpName;
			m_NumberType = p_NumberType;
		}
	};
	static string eTAG = "CatListDraw";

	public UIWidget window;
	public UIScrollView scrollView;
	public TANGUIScrollContainer container;
	public UIPanel listSelectFramePanel;
	public UIWidget bodyBg;
	public UIButtonTween sortButton;
	public UISprite sortLabelSp;
	public UIButtonTween extendButton;
	public GameObject prefCatInfoDraw;
	public GameObject prefCatAddDraw;
	public UISprite selectFrame;
	public UISprite listSelectFrame;

	public System.Action onGardenAdd;

	/// <summary>
	/// Read only in DrawUpdate, so a change shows on the next redraw.
	/// </summary>
	private bool m_bEnableDragDrop = false;
	public bool dragDropEnabled{
		get{
			return m_bEnableDragDrop;
		}
		set{
			m_bEnableDragDrop = value;
		}
	}

	public TADragDropItem.OnDDStart onDragDropStart;
	public TADragDropItem.OnDDMove onDragDropMove;
	public TADragDropItem.OnDDRelease onDragDropRelease;
	public TADragDropItem.OnDDCancel onDragDropCanceled;

	/// <summary>
	/// Read only in DrawUpdate, which enables receivers but never disables them, so clearing this
	/// flag does not undo earlier enabling.
	/// </summary>
	private bool m_bEnableDropReceiver = false;
	public bool dropReceiverEnabled{
		get{
			return m_bEnableDropReceiver;
		}
		set{
			m_bEnableDropReceiver = value;
		}
	}
	
	public TADropReceiver.OnDropEnter onDropEnter;
	public TADropReceiver.OnDropOver onDropOver;
	public TADropReceiver.OnDropOut onDropOut;
	
	
	
	
	
	
	private NMyInfo m_NMyInfo;
	private System.Action<NCat> m_Callback;
	private int m_nGardenMaxNum;
	private GameObject m_GardenAddObj;
	
	
	private List<NCat> m_NCatList; // ソートされていたり、ページングの影響を受けていないオリジナルのリスト
	private List<CatInfoDraw> m_DrawList;
	private Dictionary<NCat, CatInfoDraw> m_DrawHash;
	/// <summary>
	/// Searches by reference over the current page only; returns null for cats on other pages or
	/// filtered out.
	/// </summary>
	public CatInfoDraw DrawGet( NCat p_NCat )
	{
		foreach( CatInfoDraw nCatInfoDraw in m_DrawList ){
			if( nCatInfoDraw.m_NCat == p_NCat ){
				return nCatInfoDraw;
			}
		}
		return null;
	}
	/// <summary>
	/// The index is the slot within the current page, the same value DrawUpdate stores in
	/// tmpDrawIndex and the drag/drop intValue.
	/// </summary>
	public CatInfoDraw DrawGet( int p_nDrawIndex )
	{
		return m_DrawList[ p_nDrawIndex ];
	}
	/// <summary>
	/// The name resolves through the game-wide myInfo rather than m_NMyInfo, and the first icon on
	/// the page with that charID wins, so with duplicates the earliest in sort order is returned.
	/// </summary>
	public CatInfoDraw DrawGet( string p_CatName )
	{
		int nCharID = GameInfo.instance.myInfo.CatNameToID( p_CatName );
		foreach( CatInfoDraw nCatInfoDraw in m_DrawList ){
			if( nCatInfoDraw.m_NCat.charID == nCharID ){
				return nCatInfoDraw;
			}
		}
		return null;
	}
	/// <summary>
	/// Counts icons on the current page, not the whole list.
	/// </summary>
	public int drawNum
	{
		get{
			return m_DrawList.Count;
		}
	}



	private eOption m_Option = eOption.None;
	private eListType m_ListType;
	public eListType listType{
		get{
			return m_ListType;
		}
	}
	private int m_nCatNum;
	private int m_nCatMaxNum;
	private bool m_bIncludeEmptySlot;
	private bool m_bTitleDraw;
	private bool m_bBodyBgDraw;
	private bool m_bPage;
	private int m_nPageNo;
	private int m_nCatNumPerPage;
	private CatInfoDraw.eOption m_CatInfoDrawOption;
	/// <summary>
	/// The saved index in PlayerInfo points into this table, so reordering or removing rows changes
	/// what a stored index selects.
	/// </summary>
	private static stSort[] c_Sort = new stSort[]{
		new stSort( NMyInfo.NCatSort.eSort.Date,   NMyInfo.NCatSort.eOrder.FromLarge, "ui_button_tx006", CatInfoDraw.eNumberType.Sp ),
		new stSort( NMyInfo.NCatSort.eSort.Attack, NMyInfo.NCatSort.eOrder.FromLarge, "ui_button_tx086", CatInfoDraw.eNumberType.Attack ),
		new stSort( NMyInfo.NCatSort.eSort.Guard,  NMyInfo.NCatSort.eOrder.FromLarge, "ui_button_tx087", CatInfoDraw.eNumberType.Guard ),
		new stSort( NMyInfo.NCatSort.eSort.Level,  NMyInfo.NCatSort.eOrder.FromLarge, "ui_button_tx004", CatInfoDraw.eNumberType.Sp ),
		new stSort( NMyInfo.NCatSort.eSort.Sp,     NMyInfo.NCatSort.eOrder.FromLarge, "ui_button_tx007", CatInfoDraw.eNumberType.Sp ),
		new stSort( NMyInfo.NCatSort.eSort.Cost,   NMyInfo.NCatSort.eOrder.FromLarge, "ui_button_tx005", CatInfoDraw.eNumberType.Sp ),
		new stSort( NMyInfo.NCatSort.eSort.Attr,   NMyInfo.NCatSort.eOrder.FromLarge, "ui_button_tx015", CatInfoDraw.eNumberType.Sp ),
		new stSort( NMyInfo.NCatSort.eSort.Rair,   NMyInfo.NCatSort.eOrder.FromLarge, "ui_button_tx103", CatInfoDraw.eNumberType.Rair ),
	};
	private CatInfoDraw.eNumberType m_NumberType;
	private int m_nSortIndex;
	/// <summary>
	/// Reference cat for the ForMix filter in CatList_Get; Init clears it and InitForKakera sets
	/// it.
	/// </summary>
	private NCat m_NKakera;
	/// <summary>
	/// Only stores settings; nothing is built until Start or ReInit runs. The drop-receiver flag is
	/// not touched here.
	/// </summary>
	public void Init( eListType p_ListType, eOption p_Option, CatInfoDraw.eOption p_CatInfoDrawOption, NMyInfo p_NMyInfo, System.Action<NCat> p_Callback, bool p_bEnableDragDrop )
	{
		m_bEnableDragDrop = p_bEnableDragDrop;
		m_NMyInfo = p_NMyInfo;
		m_Callback = p_Callback;
		m_Option = p_Option;
		m_CatInfoDrawOption = p_CatInfoDrawOption;
		m_ListType = p_ListType;
		m_NKakera = null;
	}
	/// <summary>
	/// Preset that lists only palace cats flagged isKakera with the same charID as p_NCat,
	/// excluding p_NCat itself. The drag-drop flag keeps its previous value.
	/// </summary>
	public void InitForKakera( NCat p_NCat, NMyInfo p_NMyInfo, System.Action<NCat> p_Callback )
	{
		m_NMyInfo = p_NMyInfo;
		m_Callback = p_Callback;
		m_Option = eOption.ForMix | eOption.KakeraOnly;
		m_ListType = eListType.Palace;
		m_CatInfoDrawOption = CatInfoDraw.eOption.Sp;
		m_NKakera = p_NCat;
	}
	/// <summary>
	/// Clears any children already in the container, then polls each frame until an Init call
	/// supplies m_NMyInfo, and waits one more frame end before the first build.
	/// </summary>
	private IEnumerator Start()
	{
		NGUITools.DestroyChildren( container.transform );
		while( m_NMyInfo == null ){
			yield return 0;
		}
		yield return new WaitForEndOfFrame();
		listSelectFrame.enabled = false;
		ReInit( m_ListType, delegate(){} );
	}
	
	/// <summary>
	/// Option flags are re-read only here, so changes to m_Option need a ReInit. Only bodyBg
	/// changes immediately; the rest runs in a coroutine, so the list is ready only when p_Callback
	/// fires.
	/// </summary>
	public void ReInit( eListType p_ListType, System.Action p_Callback )
	{
		m_ListType = p_ListType;
		m_bIncludeEmptySlot = ( ( m_Option & eOption.EmptySlot ) != 0 );
		m_bTitleDraw = ( ( m_Option & eOption.Title ) != 0 );
		m_bBodyBgDraw = ( ( m_Option & eOption.Bg ) != 0 );
		m_bPage = ( ( m_Option & eOption.Page ) != 0 );
		bodyBg.enabled = m_bBodyBgDraw;
		StartCoroutine( ReInit_Exec( p_Callback ) );
	}
	private IEnumerator ReInit_Exec( System.Action p_Callback )
	{
		// リストを集める
		m_NCatList = CatList_Get();
		m_nCatNum = m_NCatList.Count;
		
		yield return new WaitForEndOfFrame();
		
		Page_Init( m_bPage );
		
		// ソートインデックスを読み出し
		m_nSortIndex = PlayerInfo.instance.getInt( PlayerInfo.eKey.CatListDrawSortIndex );
		// Falls back to the first sort row when the stored index lies outside c_Sort.
		if( m_nSortIndex >= c_Sort.Length || m_nSortIndex < 0 ){
			m_nSortIndex = 0;
		}
		Sort( m_nSortIndex );
		
		// ページングして、キャッシュを作る
		Page_DrawCacheMake();
		
		// リストに組み込んで表示する
		DrawUpdate();
		
		if( p_Callback != null ){
			p_Callback();
		}
	}
	/// <summary>
	/// Items per page equal the whole cells that fit the viewport along the scrolling axis times
	/// maxPerLine. Example: horizontal arrangement, view height 500, cellHeight 120, maxPerLine 4
	/// gives (int)4.16 = 4 rows × 4 = 16. A view shorter than one cell gives 0, which is raised to
	/// one line of 4. Without paging, int.MaxValue keeps every cat on page 0. The page number
	/// always resets to 0.
	/// </summary>
	private void Page_Init( bool p_bUsePage )
	{
		m_bPage = p_bUsePage;
		if( m_bPage ){
			Vector2 nViewSize = scrollView.panel.GetViewSize();
			if( container.grid.arrangement == UIGrid.Arrangement.Horizontal ){
				m_nCatNumPerPage = ( int )( nViewSize.y / container.grid.cellHeight ) * container.grid.maxPerLine;
				if( m_nCatNumPerPage < container.grid.maxPerLine ){
					if( container.grid.maxPerLine > 0 ){
						m_nCatNumPerPage = container.grid.maxPerLine;
					}
				}
			} else {
				m_nCatNumPerPage = ( int )( nViewSize.x / container.grid.cellWidth ) * container.grid.maxPerLine;
				if( m_nCatNumPerPage < container.grid.maxPerLine ){
					if( container.grid.maxPerLine > 0 ){
						m_nCatNumPerPage = container.grid.maxPerLine;
					}
				}
			}
			scrollView.contentPivot = UIWidget.Pivot.Center;
			scrollView.disableDragIfFits = true;
		} else {
			m_nCatNumPerPage = int.MaxValue;
		}
		m_nPageNo = 0;
	}
	/// <summary>
	/// Zero-based index of the last page: 33 cats at 16 per page gives 32 / 16 = 2, so pages 0 to
	/// 2.
	/// </summary>
	public int Page_MaxGet()
	{
		int nCatNum = m_NCatList.Count;
		return( nCatNum - 1 ) / m_nCatNumPerPage;
	}
	public int Page_CurrentPageNoGet()
	{
		return m_nPageNo;
	}
	/// <summary>
	/// Wraps from page 0 to the last page. Returns false with no change when paging is off or there
	/// is a single page; otherwise it rebuilds and redraws that page.
	/// </summary>
	public bool Page_Prev()
	{
		if( !m_bPage ){
			return false;
		}
		int nMax = Page_MaxGet();
		if( nMax == 0 ){
			return false;
		}
		if( m_nPageNo <= 0 ){
			m_nPageNo = nMax;
		} else {
			m_nPageNo--;
		}
		Page_DrawCacheMake();
		DrawUpdate();
		return true;
	}
	/// <summary>
	/// Wraps from the last page back to 0, with the same false cases as Page_Prev.
	/// </summary>
	public bool Page_Next()
	{
		if( !m_bPage ){
			return false;
		}
		int nMax = Page_MaxGet();
		if( nMax == 0 ){
			return false;
		}
		if( m_nPageNo >= nMax ){
			m_nPageNo = 0;
		} else {
			m_nPageNo++;
		}
		Page_DrawCacheMake();
		DrawUpdate();
		return true;
	}
	/// <summary>
	/// Clears the container and creates a fresh view for each cat in the page range, holding the
	/// icon cache open for the batch. The click index given here is the absolute list index;
	/// DrawUpdate then replaces it with the slot within the page.
	/// </summary>
	private void Page_DrawCacheMake()
	{
		container.Clear();
		HotdogResourceManager.CatIcon_CacheStart();
		
		m_DrawList = new List<CatInfoDraw>();
		m_DrawHash = new Dictionary<NCat, CatInfoDraw>();
		int nCatCount = 0;
		// Example: page 2 at 16 per page covers indices 32 to 47, clamped to the list length.
		int nStart = m_nPageNo * m_nCatNumPerPage;
		int nEnd = ( m_nPageNo + 1 ) * m_nCatNumPerPage;
		if( nEnd > m_NCatList.Count ){
			nEnd = m_NCatList.Count;
		}
		
		for( int nCatNo = nStart; nCatNo < nEnd; nCatNo++ ){
			NCat nNCat = m_NCatList[ nCatNo ];
			GameObject nObject = Instantiate( prefCatInfoDraw ) as GameObject;
			CatInfoDraw nCatInfoDraw = nObject.GetComponent<CatInfoDraw>();
			nCatInfoDraw.Init( nNCat, m_CatInfoDrawOption );
			nCatInfoDraw.button.objValue = nNCat;
			nCatInfoDraw.button.onClickEventSet( this, "onCatButtonDidPush", "cat", nCatNo );
			
			// A cat already on the page is logged and its just-built view destroyed, keeping one
			// view per cat in m_DrawHash.
			if( m_DrawHash.ContainsKey( nNCat ) ){
				TADebug.LogError( eTAG , "SameKey uid=" + nNCat.uid + "/charID=" + nNCat.charID );
				Destroy( nObject );
				continue;
			}
			m_DrawList.Add( nCatInfoDraw );
			m_DrawHash.Add( nNCat, nCatInfoDraw );
			if( nNCat.uid != 0 ){
				nCatCount++;
			}
		}
		HotdogResourceManager.CatIcon_CacheClear();
	}
	/// <summary>
	/// Puts another view into a page slot and rekeys the hash. It writes the cat back into the full
	/// list at page offset plus slot, so a later sort or page change keeps it. If that cat already
	/// has a hash entry, the entry keeps its existing view. The new view is not added to the
	/// container or redrawn here.
	/// </summary>
	public void Page_DrawCacheSet( int p_nSlotNo, CatInfoDraw p_CatInfoDraw )
	{
		CatInfoDraw nCatInfoDraw = m_DrawList[ p_nSlotNo ];
		if( nCatInfoDraw != null ){
			m_DrawHash.Remove( nCatInfoDraw.m_NCat );
		}
		m_DrawList[ p_nSlotNo ] = p_CatInfoDraw;
		if( !m_DrawHash.ContainsKey( p_CatInfoDraw.m_NCat ) ){
			m_DrawHash.Add( p_CatInfoDraw.m_NCat, p_CatInfoDraw );
		}

		p_CatInfoDraw.dragDrop.stringValue = "CatListDraw";
		p_CatInfoDraw.dragDrop.intValue = p_nSlotNo;
		p_CatInfoDraw.dragDrop.objValue = p_CatInfoDraw;

		// ソートしたとき用にNCatも更新しておく
		m_NCatList[ m_nPageNo * m_nCatNumPerPage + p_nSlotNo ] = p_CatInfoDraw.m_NCat;
	}
	/// <summary>
	/// Detaches the current views, then rebuilds m_DrawList for the page in m_NCatList order,
	/// reusing views from m_DrawHash. This is how a new sort is shown without creating new views.
	/// Every cat in the page range must already be a hash key, or the lookup throws. Click, drag
	/// and drop indexes are reset to the slot within the page.
	/// </summary>
	private void DrawUpdate()
	{
		container.Unlink();
		foreach( CatInfoDraw nCatInfoDraw in m_DrawList )
		{
			nCatInfoDraw.transform.parent = null;
		}
		
		m_DrawList = new List<CatInfoDraw>();
		int nStart = m_nPageNo * m_nCatNumPerPage;
		int nEnd = ( m_nPageNo + 1 ) * m_nCatNumPerPage;
		if( nEnd > m_NCatList.Count ){
			nEnd = m_NCatList.Count;
		}

		int nFillCount = 0;
		for( int nFillNo = nStart; nFillNo < nEnd; nFillNo++ ){
			NCat nNCat = m_NCatList[ nFillNo ];
			CatInfoDraw nCatInfoDraw = m_DrawHash[ nNCat ];
			nCatInfoDraw.button.objValue = nNCat;
			nCatInfoDraw.button.onClickEventSet( this, "onCatButtonDidPush", "cat", nFillCount );
			// Index within the page.
			nNCat.tmpDrawIndex = nFillCount;
			
			m_DrawList.Add( nCatInfoDraw );
			// Empty placeholders (uid 0) are never draggable.
			if( m_bEnableDragDrop && ( nNCat.uid != 0 ) ){
				nCatInfoDraw.dragDropEnable( onDragDropStart, onDragDropMove, onDragDropRelease, onDragDropCanceled );
			} else {
				nCatInfoDraw.dragDropDisable();
			}
			nCatInfoDraw.dragDrop.stringValue = "CatListDraw";
			nCatInfoDraw.dragDrop.intValue = nFillCount;
			nCatInfoDraw.dragDrop.objValue = nCatInfoDraw;

			if( m_bEnableDropReceiver ){
				nCatInfoDraw.dropReceiverEnable( onDropEnter, onDropOver, onDropOut );
			}
			nCatInfoDraw.dropReceiver.stringValue = "CatListDraw";
			nCatInfoDraw.dropReceiver.intValue = nFillCount;
			nCatInfoDraw.dropReceiver.objValue = nCatInfoDraw;
			
			nCatInfoDraw.NumberType_Set( m_NumberType );
			
			// Dims party cats and makes them undraggable, overriding the enabling above.
			if( isHalfAtParty() && nNCat.isParty ){
				nCatInfoDraw.rootWD.alpha = 0.5f;
				nCatInfoDraw.dragDropDisable();
			} else {
				nCatInfoDraw.rootWD.alpha = 1.0f;
			}
			
			container.Add( nCatInfoDraw.gameObject );
			nFillCount++;
		}
		
		container.Reposition();

		// Without the Sort option the button is hidden, but the saved sort was still applied.
		if( ( m_Option & eOption.Sort ) != 0 ){
			sortLabelSp.spriteName = c_Sort[ m_nSortIndex ].m_ButtonSpName;
			sortLabelSp.MakePixelPerfect();
		} else {
			sortButton.gameObject.SetActive( false );
		}
	}
	
	
	
	/// <summary>
	/// Sorts the full list in place; the new number type appears on icons at the next DrawUpdate.
	/// </summary>
	private void Sort( int p_nSortIndex )
	{
		m_NumberType = c_Sort[ p_nSortIndex ].m_NumberType;
		NMyInfo.NCatSort.Sort( m_NCatList, c_Sort[ p_nSortIndex ].m_SortType, c_Sort[ p_nSortIndex ].m_Order );
	}
	private bool isPalace(){
		return ( m_ListType & eListType.Palace ) != 0;
	}
	private bool isParty(){
		return ( m_ListType & eListType.Party ) != 0;
	}
	/// <summary>
	/// Inverted sense: true unless KakeraExclude is set.
	/// </summary>
	private bool isKakera()
	{
		return ( m_Option & eOption.KakeraExclude ) == 0;
	}
	private bool isKakeraOnly()
	{
		return ( m_Option & eOption.KakeraOnly ) != 0;
	}
	private bool isKakeraMix()
	{
		return ( m_Option & eOption.ForMix ) != 0;
	}
	private bool isExcludeAtParty()
	{
		return ( m_Option & eOption.ExcludeAtParty ) != 0;
	}
	private bool isHalfAtParty()
	{
		return ( m_Option & eOption.HalfAtParty ) != 0;
	}
	/// <summary>
	/// Walks palace slots in order. A slot with uid 0 becomes an empty placeholder only when
	/// EmptySlot is set, and a uid missing from cats is logged and skipped. Each filter below can
	/// drop a cat. Only kept real cats count toward m_nCatMaxNum, while ReInit's m_nCatNum also
	/// counts placeholders.
	/// </summary>
	private List<NCat> CatList_Get()
	{
		m_nCatMaxNum = 0;
		List<NCat> nNCatList = new List<NCat>();
		for( int nNo = 0; nNo < m_NMyInfo.palace.Count; nNo++ ){
			stPalace nPalace = m_NMyInfo.palace[ nNo ];
			long nUid = nPalace.catUid;
			if( nUid == 0 ){
				// 空きスロット
				if( m_bIncludeEmptySlot ){
					NCat nNCat = m_NMyInfo.CreateNCat_Empty( nNo, -1 );
					nNCat.tmpGrade = nPalace.grade;
					nNCat.tmpDrawIndex = -1;
					nNCatList.Add( nNCat );
				}
			}
			else if( m_NMyInfo.cats.ContainsKey( nUid ) ){
				NCat nNCat = m_NMyInfo.cats[ nUid ];
				
				// カケラの除外指定
				if( !isKakera() && nNCat.isKakera ){
					continue;
				}
				if( isKakeraOnly() && !nNCat.isKakera ){
					continue;
				}
				// Keeps only cats sharing m_NKakera's charID, other than m_NKakera itself.
				if( isKakeraMix() && ( ( nNCat.charID != m_NKakera.charID ) || ( nNCat == m_NKakera ) ) ){
					continue;
				}
				if( isExcludeAtParty() && nNCat.isParty ){
					continue;
				}

				nNCat.tmpValueMake( nNo, -1 );
				nNCatList.Add( nNCat );
				m_nCatMaxNum++;
			}
			else {
				TADebug.LogError( eTAG, "CatList_Get Error. Invalid UID " + nUid );
			}
		}
		return nNCatList;
	}
	
	
	/// <summary>
	/// Appends placeholders to the full list only. DrawUpdate looks each cat up in m_DrawHash, so
	/// Page_DrawCacheMake must run before these can be shown.
	/// </summary>
	public void GardenEmptySlot_Create( int p_nNum )
	{
		for( int nNo = 0; nNo < p_nNum; nNo++ ){
			NCat nNCat = m_NMyInfo.CreateNCat_Empty( nNo, -1 );
			m_NCatList.Add( nNCat );
		}
	}
	
	
	/// <summary>
	/// Works only for cats on the current page; others just log an error.
	/// </summary>
	public void PalaceFrame_Update( NCat p_NCat )
	{
		if( m_DrawHash.ContainsKey( p_NCat ) ){
			m_DrawHash[ p_NCat ].PalaceFrame_Update();
		} else {
			TADebug.LogError( eTAG, "PalaceFrame_Update Error" );
		}
	}

	// コールバック
	public void onCatButtonDidPush( UIButtonTween p_Sender )
	{
		string nString = p_Sender.stringValue ;
		int nValue = p_Sender.intValue ;
		TADebug.Log( eTAG, "onCatButtonDidPush " + p_Sender.gameObject.GetInstanceID() + "," + nString + "/" + nValue );
		m_Callback( ( NCat )p_Sender.objValue );
	}
	/// <summary>
	/// Steps to the next sort row, wrapping after the last one (index 7 goes to 0), and saves the
	/// choice. When paged, views are rebuilt because the page now holds different cats. When
	/// unpaged, every cat already has a view, so reordering is enough.
	/// </summary>
	public void onSortButtonDidPush( UIButtonTween p_Sender )
	{
		m_nSortIndex++;
		if( m_nSortIndex >= c_Sort.Length ){
			m_nSortIndex = 0;
		}
		PlayerInfo.instance.setInt( PlayerInfo.eKey.CatListDrawSortIndex, m_nSortIndex );
		PlayerInfo.Save( false );

		Sort( m_nSortIndex );
		if( m_bPage ){
			Page_DrawCacheMake();
		}
		DrawUpdate();
	}
	
	public void onExtendButtonDidPush( UIButtonTween p_Sender )
	{
	}
	
	public void Select_Start()
	{
		listSelectFrame.enabled = true;
	}
	public void Select_End()
	{
		listSelectFrame.enabled = false;
		selectFrame.enabled = false;
	}
	public void Select_Pause()
	{
		listSelectFrame.enabled = false;
	}
	/// <summary>
	/// A single shared frame is reparented under the slot's icon, 8 units up, so only one slot
	/// shows it at a time.
	/// </summary>
	public void Select_Slot( int p_nSlotNo )
	{
		selectFrame.enabled = true;
		selectFrame.transform.parent = m_DrawList[ p_nSlotNo ].transform;
		selectFrame.transform.localPosition = new Vector3( 0f, 8f, 0f );
	}
	/// <summary>
	/// The slot number is not used; this simply hides the shared frame.
	/// </summary>
	public void Unselect_Slot( int p_nSlotNo )
	{
		selectFrame.enabled = false;
	}
	public NCat Cat_Get( int p_nSlotNo )
	{
		return m_DrawList[ p_nSlotNo ].m_NCat;
	}
	/// <summary>
	/// The count taken at ReInit, placeholders included, plus one for each non-empty cat given to
	/// Cat_Set; Cat_Selled leaves it unchanged.
	/// </summary>
	public int Cat_NumGet()
	{
		return m_nCatNum;
	}
	/// <summary>
	/// Reuses the slot's view for p_NCat. The old cat leaves the hash and the full list, and any
	/// hash entry for p_NCat is dropped and re-pointed at this view. p_NCat is appended to the full
	/// list if missing, so its list position is at the end until the next sort.
	/// </summary>
	public void Cat_Set( int p_nSlotNo, NCat p_NCat )
	{
		CatInfoDraw nCatInfoDraw = m_DrawList[ p_nSlotNo ];
		if( m_DrawHash.ContainsKey( nCatInfoDraw.m_NCat ) ){
			m_DrawHash.Remove( nCatInfoDraw.m_NCat );
			m_NCatList.Remove( nCatInfoDraw.m_NCat );
		}
		if( m_DrawHash.ContainsKey( p_NCat ) ){
			m_DrawHash.Remove( p_NCat );
		}
		m_DrawList[ p_nSlotNo ].ReInit( p_NCat );
		m_DrawList[ p_nSlotNo ].button.objValue = p_NCat;
		m_DrawHash.Add( p_NCat, nCatInfoDraw );
		if( m_NCatList.Contains( p_NCat ) == false ){
			m_NCatList.Add( p_NCat );
		}
		if( p_NCat.uid != 0 ){
			m_nCatNum++;
		}
	}
	/// <summary>
	/// Removes a sold cat from the page and the full list; does nothing for cats not on the
	/// current page.
	/// </summary>
	public void Cat_Selled( NCat p_NCat )
	{
		// リストから削除する
		if( !m_DrawHash.ContainsKey( p_NCat ) ){
			return;
		}
		CatInfoDraw nCatInfoDraw = m_DrawHash[ p_NCat ];
		// Icons after the removed one shift down in m_DrawList, but their click, drag and drop
		// indexes stay stale until the next DrawUpdate.
		m_DrawList.Remove( nCatInfoDraw );
		m_DrawHash.Remove( p_NCat );
		m_NCatList.Remove( p_NCat );
		container.Remove( nCatInfoDraw.gameObject );
	}
	public void Cat_Selected( int p_nSlotNo, bool p_bSelected )
	{
		m_DrawList[ p_nSlotNo ].SelectFrameVisible( p_bSelected );
	}
	/// <summary>
	/// Selection is stored on NCat.tmpSelected, so it survives paging and sorting.
	/// </summary>
	public bool Cat_ToggleSelect( int p_nSlotNo )
	{
		NCat nNCat = m_DrawList[ p_nSlotNo ].m_NCat;
		bool nSelected = !nNCat.tmpSelected;
		nNCat.tmpSelected = nSelected;
		Cat_Selected( p_nSlotNo, nSelected );
		return nSelected;
	}
	/// <summary>
	/// Scans the full list, so cats selected on other pages are included, in current sort order.
	/// </summary>
	public List<NCat> Cat_SelectedListGet()
	{
		List<NCat> nNCatList = new List<NCat>();
		foreach( NCat nNCat in m_NCatList ){
			if( nNCat.tmpSelected ){
				nNCatList.Add( nNCat );
			}
		}
		return nNCatList;
	}
	private void Update () {
	}
	private void LateUpdate()
	{
	}
}
