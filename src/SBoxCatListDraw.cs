/*
 * Builds and maintains a scrollable grid of palace slots that each hold a placed cat, and handles
 * sort cycling, optional paging, drag-and-drop wiring, and the palace upgrade and instant-finish
 * purchase flows. Init stores the dependencies. ReInit or ReInitForElectionVote then waits a frame
 * and sizes the pages. It loads the menu_bg bundle and creates one SBoxItemDraw per qualifying
 * palace, and only once every item's init callback has fired does DrawUpdate sort and lay them
 * out. m_PalaceList, m_DrawHash and m_NCatList are shared by all of these steps: button intValues
 * index m_PalaceList, while items are found through the cat's palaceIndex into the game's palace
 * list and then m_DrawHash.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class SBoxCatListDraw : MonoBehaviour {

	private static string eTAG = "SBoxCatListDraw";
	/// <summary>
	/// One step of the sort cycle: the key and direction handed to NCatSort.Sort, the sprite shown
	/// on the sort button, and which number each cat cell displays.
	/// </summary>
	private struct stSort
	{
		public NMyInfo.NCatSort.eSort m_SortType;
		public NMyInfo.NCatSort.eOrder m_Order;
		public string m_ButtonSpName;
		public CatInfoDraw.eNumberType m_NumberType;
		public stSort(NMyInfo.NCatSort.eSort p_SortType,NMyInfo.NCatSort.eOrder p_Order,string p_ButtonSpName,CatInfoDraw.eNumberType p_NumberType)
		{
			m_SortType		= p_SortType;
			m_Order			= p_Order;
			m_ButtonSpName	= p_ButtonSpName;
			m_NumberType	= p_NumberType;
		}
	}
	/// <summary>
	/// Cycled in this order by onSortButtonDidPush; m_nSortIndex indexes this array and is saved in
	/// PlayerInfo, so reordering entries changes what a saved index selects. Only the last entry
	/// switches cells to the Rair number.
	/// </summary>
	private static stSort[] c_Sort = new stSort[]
		{
			new stSort(NMyInfo.NCatSort.eSort.Place	,NMyInfo.NCatSort.eOrder.FromSmall	,"ui_button_tx003",CatInfoDraw.eNumberType.Sp)
		,	new stSort(NMyInfo.NCatSort.eSort.Attr	,NMyInfo.NCatSort.eOrder.FromLarge	,"ui_button_tx015",CatInfoDraw.eNumberType.Sp)
		,	new stSort(NMyInfo.NCatSort.eSort.Level	,NMyInfo.NCatSort.eOrder.FromLarge	,"ui_button_tx004",CatInfoDraw.eNumberType.Sp)
		,	new stSort(NMyInfo.NCatSort.eSort.Sp	,NMyInfo.NCatSort.eOrder.FromLarge	,"ui_button_tx007",CatInfoDraw.eNumberType.Sp)
		,	new stSort(NMyInfo.NCatSort.eSort.Cost	,NMyInfo.NCatSort.eOrder.FromLarge	,"ui_button_tx005",CatInfoDraw.eNumberType.Sp)
		,	new stSort(NMyInfo.NCatSort.eSort.Rair	,NMyInfo.NCatSort.eOrder.FromLarge	,"ui_button_tx103",CatInfoDraw.eNumberType.Rair)
		};

	/// <summary>
	/// Bit flags combined into the option passed to ReInit: BgDraw toggles bodyBg, Paging enables
	/// page stepping, and ForElectionVote filters cats and disables some item buttons.
	/// </summary>
	[System.Flags]
	public enum eOption
	{
		  BgDraw					= 0x00000001
		, Paging					= 0x00000002
		, ForElectionVote			= 0x00000004
	}
	public UIWidget			window;
	public UIScrollView		scrollView;
	public UIPageScroll		pageScrollView;
	public TANGUIScrollContainer	contentGrid;
	public UIPanel			listSelectFramePanel;
	public UIWidget			bodyBg;
	public UIButtonTween	sortButton;
	public UISprite			sortLabelSp;
	public SBoxItemDraw		prefSBoxItemDraw;
	/// <summary>
	/// Read in DrawItem_ListAdd, so a change takes effect for items added afterwards, including
	/// every item re-added by the next DrawUpdate.
	/// </summary>
	bool m_bEnableDragDrop;
	public TADragDropItem.OnDDStart		onDragDropStart;
	public TADragDropItem.OnDDMove		onDragDropMove;
	public TADragDropItem.OnDDRelease	onDragDropRelease;
	public TADragDropItem.OnDDCancel	onDragDropCanceled;
	bool m_bEnableDropReceiver;
	public TADropReceiver.OnDropEnter	onDropEnter;
	public TADropReceiver.OnDropOver	onDropOver;
	public TADropReceiver.OnDropOut		onDropOut;
	NMyInfo					m_NMyInfo;
	System.Action<CatInfoDraw> m_onCatInfoDidPushed;
	/// <summary>
	/// Items in displayed order, rebuilt by each DrawUpdate; a position here equals the intValue
	/// stored on that item's drag and drop components.
	/// </summary>
	List<SBoxItemDraw>			m_DrawList;
	/// <summary>
	/// One item per palace; this is the registry that owns each instantiated item and is keyed by
	/// the palace struct taken from the game's palace list.
	/// </summary>
	Dictionary<stPalace,SBoxItemDraw>		m_DrawHash;
	/// <summary>
	/// Palaces shown, in the game's palace order; the grade-up and build-finish buttons carry an
	/// index into this list.
	/// </summary>
	List<stPalace>				m_PalaceList;

	bool						m_bIncludeEmptySlot;
	bool						m_bBodyBgDraw;
	bool						m_bPage;
	int							m_nPageNo;
	/// <summary>
	/// Set to int.MaxValue when paging is off, which makes Page_MaxGet return 0 and every Page_Add
	/// return false.
	/// </summary>
	int							m_nPalaceNumPerPage;

	/// <summary>
	/// Filled by item init callbacks, so until DrawUpdate sorts it the order follows callback
	/// completion.
	/// </summary>
	List<NCat>					m_NCatList;
	List<long>					m_VotedUIDList;
	List<int>					m_VotedCatIDList;
	int							m_nSortIndex;
	eOption						m_Option;

	DialogSBox					m_BaseDialog;

	public bool dragDropEnabled
	{
		get { return m_bEnableDragDrop; }
		set { m_bEnableDragDrop = value; }
	}

	public bool dropReceiverEnabled
	{
		get { return m_bEnableDropReceiver; }
		set { m_bEnableDropReceiver = value; }
	}


	/// <summary>
	/// The index is a draw position, i.e. the intValue a drag or drop component carries.
	/// </summary>
	public SBoxItemDraw DrawGet(int p_nDrawIndex)
	{
		return m_DrawList[p_nDrawIndex];
	}

	/// <summary>
	/// Must run before ReInit: Start waits on m_NMyInfo, and the window takes the parent widget's
	/// height here.
	/// </summary>
	public void Init(
		NMyInfo											p_NMyInfo
	,	UIWidget										p_ParentWidget
	,	System.Action<CatInfoDraw>	p_onCatInfoDidPushed
	,	DialogSBox										p_parentDialog 
	,	bool											p_bEnableDragDrop)
	{
		m_bEnableDragDrop		= p_bEnableDragDrop;

		m_NMyInfo				= p_NMyInfo;
		m_onCatInfoDidPushed	= p_onCatInfoDidPushed;
		
		window.height			= p_ParentWidget.height;

		m_BaseDialog			= p_parentDialog;
	}

	/// <summary>
	/// Clears whatever children contentGrid starts with, then yields each frame until Init has
	/// supplied m_NMyInfo.
	/// </summary>
	IEnumerator Start ()
	{
		NGUITools.DestroyChildren(this.contentGrid.transform);
		while(m_NMyInfo == null)	{ yield return 0; }
	}

	/// <summary>
	/// The list is built asynchronously, so the item list reaches the caller only through
	/// p_InitEndCallback.
	/// </summary>
	public void ReInit(eOption p_Option,Action<List<SBoxItemDraw>> p_InitEndCallback)
	{
		m_Option = p_Option;
		m_bBodyBgDraw	= (m_Option & eOption.BgDraw)	!= 0;
		m_bPage			= (m_Option & eOption.Paging)	!= 0;

		bodyBg.enabled	= m_bBodyBgDraw;			

	    StartCoroutine(ReInit_Exec(p_InitEndCallback));

	}

	/// <summary>
	/// The voted lists must be stored before ReInit starts, because the ForElectionVote filter in
	/// Page_DrawCacheMake calls Contains on both.
	/// </summary>
	public void ReInitForElectionVote(eOption p_Option , List<long> p_VotedUIDList, List<int> p_VotedCatIDList, System.Action<List<SBoxItemDraw>> p_InitEndCallback)
	{
		m_VotedUIDList = p_VotedUIDList;
		m_VotedCatIDList = p_VotedCatIDList;
		
		ReInit(p_Option,p_InitEndCallback);
	}

	IEnumerator ReInit_Exec(Action<List<SBoxItemDraw>> p_InitEndCallback)
	{
		//幅が決定するまで１フレーム必要なので。
		yield return new WaitForEndOfFrame();

		Page_Init(m_bPage);
		
		// A saved index outside the table falls back to 0, e.g. a stored 6 with six entries
		// becomes 0.
		m_nSortIndex = PlayerInfo.instance.getInt(PlayerInfo.eKey.PalaceSortIndex);
		if(m_nSortIndex >= c_Sort.Length || m_nSortIndex < 0)
		{
			m_nSortIndex = 0;
		}

		// Sorting must wait until every item exists, because m_NCatList is filled only by the item
		// init callbacks.
		yield return StartCoroutine(Page_DrawCacheMake());
		DrawUpdate();

		if(p_InitEndCallback != null)
		{
			p_InitEndCallback(m_DrawList);
		}
	}

	/// <summary>
	/// Page size is whole cells across the view times maxPerLine, e.g. horizontal arrangement, view
	/// height 500, cellHeight 120 gives 4 rows, times maxPerLine 5 gives 20; when no full row fits
	/// it is raised to maxPerLine.
	/// </summary>
	void Page_Init(bool p_bUsePage)
	{
		m_bPage = p_bUsePage;
		if(m_bPage)
		{
			Vector2	l_PanelSize = scrollView.panel.GetViewSize();

			if(contentGrid.grid.arrangement == UIGrid.Arrangement.Horizontal)
			{
				m_nPalaceNumPerPage = (int)(l_PanelSize.y / contentGrid.grid.cellHeight) * contentGrid.grid.maxPerLine;

				if(m_nPalaceNumPerPage < contentGrid.grid.maxPerLine && contentGrid.grid.maxPerLine > 0)
				{
					m_nPalaceNumPerPage = contentGrid.grid.maxPerLine;
				}
			}
			else
			{
				m_nPalaceNumPerPage = (int)(l_PanelSize.x / contentGrid.grid.cellWidth) * contentGrid.grid.maxPerLine;

				if(m_nPalaceNumPerPage < contentGrid.grid.maxPerLine && contentGrid.grid.maxPerLine > 0)
				{
					m_nPalaceNumPerPage = contentGrid.grid.maxPerLine;
				}
			}
		}
		else
		{
			m_nPalaceNumPerPage = int.MaxValue;
		}
		m_nPageNo				= 0;
	}

	/// <summary>
	/// Highest zero-based page, e.g. 45 palaces at 20 per page gives 44 / 20 = 2, so pages 0 to 2.
	/// </summary>
	public int Page_MaxGet()
	{
		int l_nPalaceNum = m_PalaceList.Count;
		return (l_nPalaceNum - 1) / m_nPalaceNumPerPage;
	}

	public int Page_CurrentPageNoGet()
	{
		return m_nPageNo;
	}

	public bool Page_Prev()		{ return Page_Add(-1); }
	public bool Page_Next()		{ return Page_Add( 1); }
	/// <summary>
	/// Clamps the new page into 0..max and scrolls only when it actually changed, e.g. Next on page
	/// 2 of max 2 stays on 2 and returns false.
	/// </summary>
	public bool Page_Add(int a_nAdd)
	{
		if(m_bPage == false)
		{
			return false;
		}

		int l_nOldNo	= m_nPageNo;
		int l_nMax		= Page_MaxGet();
		if(l_nMax == 0)
		{
			return false;
		}

		m_nPageNo += a_nAdd;
		if(m_nPageNo < 0)
		{
			m_nPageNo = 0;
		}
		if(m_nPageNo > l_nMax)
		{
			m_nPageNo = l_nMax;
		}
		if(m_nPageNo != l_nOldNo)
		{
			Page_ScrollTo(m_nPageNo);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Keeps the menu_bg bundle and the icon cache alive for exactly the time the items are being
	/// built, and releases both once every item's callback has run.
	/// </summary>
	IEnumerator Page_DrawCacheMake()
	{
		{
			bool l_bWait = true;
			HotdogAssetBundleLoader.LoadAsync("menu_bg",delegate(bool stat)
			{
			    l_bWait = false;
			});
			while(l_bWait)
			{
				yield return 0;
			}
		}
		HotdogResourceManager.CatIcon_CacheStart();
		
		m_DrawList		= new List<SBoxItemDraw>();
		m_DrawHash		= new Dictionary<stPalace, SBoxItemDraw>();
		m_PalaceList	= new List<stPalace>();

		foreach(stPalace l_P in GameInfo.instance.myInfo.palace) //パレスを１件ずつ。
		{
			long l_CatUID = l_P.catUid;//猫さんのUID
			if(l_CatUID != 0)//配置中の猫さんがいるなら
			{
				NCat l_NCat = GameInfo.instance.myInfo.cats[l_CatUID];

				// For election voting, skips cats with a zero uid or charID, fragments, cats whose
				// uid or charID was already voted, special cats and event achievement cats.
				if((m_Option & eOption.ForElectionVote) != 0)
				{
					if(l_NCat.uid == 0 
                    || l_NCat.charID == 0 
					|| m_VotedUIDList.Contains(l_NCat.uid) 
					|| l_NCat.isKakera == true
					|| m_VotedCatIDList.Contains(l_NCat.charID)) 
					{
						continue;
					}
					
					CharTable.Data l_CatInfo = def.instance.catTable.tableList[l_NCat.charID];
					
					if(l_CatInfo.Special != 0
					|| System.Array.IndexOf(def.c_EventAchivementCats, l_NCat.charID) != -1) 
					{
						continue;
					}
				}
				//カケラ表示しないようにする
				if(l_NCat.isKakera == true) continue;
				
				// Passes the position this palace is about to take in m_PalaceList and -1 as the
				// draw index; DrawItem_ListAdd calls it again with the real list and draw indexes.
				l_NCat.tmpValueMake( m_PalaceList.Count, -1 );
				m_PalaceList.Add(l_P);
				
			}
		}
		
		m_NCatList = new List<NCat>();
		
		{
			int l_S = 0;
			int l_E = m_PalaceList.Count;
			int l_nDrawIndex = 0;
			
			// Counts items whose callback has not fired yet; incrementing before the create call
			// keeps the count balanced even if a callback fires synchronously.
			int l_nInitNum = 0;
			for(int l_nListIndex = l_S; l_nListIndex < l_E; l_nListIndex++)
			{
				stPalace l_Palace = m_PalaceList[l_nListIndex];

				l_nInitNum++;
				SBoxItemDraw l_Draw	= DrawItem_Create(l_Palace,delegate(SBoxItemDraw draw)
				{
					// In vote mode a cat already at its top rank is disabled, e.g. ReelSetNum 3
					// disables rank 2 and above, as is any special cat.
					if((m_Option & eOption.ForElectionVote) != 0)
					{
						NCat l_NCat		= draw.NCat;
						CharTable.Data	l_CatData = def.instance.catTable.tableList[l_NCat.charID];
						if(draw.NCat.charRank >= (l_CatData.ReelSetNum_Get() - 1) )			{ draw.catInfoDraw.button.forceDisable(); }
						if(l_CatData.Special != 0)	{ draw.catInfoDraw.button.forceDisable(); }
					}
					// Added to the grid immediately; DrawUpdate later unlinks the grid and re-adds
					// the items in sorted order.
					this.contentGrid.Add(draw.gameObject);
					l_nInitNum--;
				});

				l_nDrawIndex++;
			}
			while(l_nInitNum > 0)
			{
				yield return 0;
			}
		}
		HotdogResourceManager.CatIcon_CacheClear();

		HotdogAssetBundleLoader.Unload("menu_bg",false);
	}

	public void Page_DrawCacheSet(
		int							p_nSlotNo
	,	CatInfoDraw					p_CatInfoDraw
	)
	{
	}
	/// <summary>
	/// Resets m_DrawList, sorts the cats by the current mode, unlinks the grid, and re-adds each
	/// cat through DrawItem_ListAdd, so draw indexes become 0, 1, 2 in sorted order.
	/// </summary>
	void DrawUpdate()
	{
		m_DrawList		= new List<SBoxItemDraw>();

		NMyInfo.NCatSort.Sort(m_NCatList,c_Sort[m_nSortIndex].m_SortType , c_Sort[m_nSortIndex].m_Order);

		contentGrid.Unlink();
		int l_nDrawNo = 0;
		{
			int l_S = 0;
			int l_E = m_NCatList.Count;
			int l_nDrawIndex = 0;
			
			for(int l_nListIndex = l_S; l_nListIndex < l_E; l_nListIndex++)
			{
				DrawItem_ListAdd(l_nListIndex);
				l_nDrawNo++;
			}
		}
		//グリッドの各行、列の最大値を決める
		UIWidget l_Widget	= contentGrid.GetComponent<UIWidget>();
		UIGrid l_Grid		= contentGrid.GetComponent<UIGrid>();
		// E.g. widget height 400 and cellHeight 130 give 3 rows (never fewer than 1); width 600
		// and cellWidth 150 give 4 columns, so with only 3 items the row count drops to 1.
		// maxPerLine receives the row count.
		int l_nRowNum		= (int)(l_Widget.height / l_Grid.cellHeight);	
		if(l_nRowNum <= 0) l_nRowNum = 1;										
		int l_nColmunNum	= (int)(l_Widget.width / l_Grid.cellWidth);		
		if(l_nDrawNo < l_nColmunNum) l_nRowNum = 1;
		l_Grid.maxPerLine = l_nRowNum;
		contentGrid.Reposition();

		//ソートボタンの表示変更
		sortLabelSp.spriteName = c_Sort[m_nSortIndex].m_ButtonSpName;
		sortLabelSp.MakePixelPerfect();
	}

	/// <summary>
	/// Instantiates an item, registers it under its palace, and starts its init; the init callback
	/// appends the cat to m_NCatList before the caller's callback runs. A palace already registered
	/// is logged and its new object destroyed.
	/// </summary>
	SBoxItemDraw DrawItem_Create(stPalace p_Palace,System.Action<SBoxItemDraw> p_InitEndCallback)
	{
		int l_nListNum	= m_NCatList.Count;
		int l_nDrawNum	= m_DrawList.Count;

		SBoxItemDraw l_Draw = Instantiate(prefSBoxItemDraw) as SBoxItemDraw;
		l_Draw.onBuildFinished = onBuildFinished;
		// The button's intValue is the m_NCatList count at creation until DrawItem_ListAdd sets the
		// item's index into m_PalaceList, which the handlers use.
		l_Draw.gradeupButton.onClickEventSet(this,"onBuildButtonDidPush","gradeup",l_nListNum);
		l_Draw.constButton.onClickEventSet(this,"onBuildFinishButtonDidPush","buildfinish",l_nListNum);

		if(m_DrawHash.ContainsKey(p_Palace) == true)
		{
			TADebug.LogError(eTAG,"SameKey uid=" + p_Palace.catUid);
			Destroy(l_Draw.gameObject);
		}
		else
		{
			m_DrawList.Add(l_Draw);
			m_DrawHash.Add(p_Palace,l_Draw);
		}

		SBoxItemDraw.eOption l_ItemDrawOption	= 0;
		// Exactly one of ForElectionVote or NormalDraw is set, following this list's own option.
		l_ItemDrawOption			|= ((m_Option & eOption.ForElectionVote)	!= 0) ? SBoxItemDraw.eOption.ForElectionVote			: SBoxItemDraw.eOption.NormalDraw;

		l_Draw.Init(l_ItemDrawOption,p_Palace,l_nListNum,l_nDrawNum,onCatButtonDidPush,delegate()
		{
			m_NCatList.Add(l_Draw.NCat);
			p_InitEndCallback(l_Draw);
		});
		return l_Draw;
	}

	/// <summary>
	/// Finds the item through the cat's palaceIndex in the game's palace list and then m_DrawHash,
	/// so that index must name the same palace used as the hash key. The draw index is
	/// m_DrawList.Count before the add.
	/// </summary>
	void DrawItem_ListAdd(int p_nListIndex)
	{
		
		List<stPalace>	l_NMyInfoPalace = GameInfo.instance.myInfo.palace;//パレス内の猫さん情報　パレスID
		int								l_nListIndex		= p_nListIndex;
		int								l_nDrawIndex		= m_DrawList.Count;

		NCat							l_NCat				= m_NCatList[l_nListIndex];
		int								l_nPalaceIndex		= l_NCat.palaceIndex;
		stPalace						l_Palace			= l_NMyInfoPalace[l_nPalaceIndex];

		SBoxItemDraw					l_SBoxItemDraw		= m_DrawHash[l_Palace];
		CatInfoDraw						l_Draw				= l_SBoxItemDraw.catInfoDraw;
		m_DrawList.Add(l_SBoxItemDraw);
		// The buttons are retargeted to the palace's position in m_PalaceList, since both button
		// handlers index that list.
		int								l_nPalaceListIndex	= m_PalaceList.IndexOf(l_Palace);
		l_SBoxItemDraw.gradeupButton.onClickEventSet(this,"onBuildButtonDidPush","gradeup",l_nPalaceListIndex);
		l_SBoxItemDraw.constButton.onClickEventSet(this,"onBuildFinishButtonDidPush","buildfinish",l_nPalaceListIndex);

		l_NCat.tmpValueMake(l_nListIndex,l_nDrawIndex);
		
		// Dragging is enabled only when the list allows it and the cat has a nonzero uid.
		if(m_bEnableDragDrop && l_NCat.uid != 0)
		{
			l_Draw.dragDropEnable(onDragDropStart,onDragDropMove,onDragDropRelease,onDragDropCanceled);
		}
		else
		{
			l_Draw.dragDropDisable();
		}

		// The tag and draw index let drag and drop handlers identify this list as the source and
		// fetch the item with DrawGet.
		l_Draw.dragDrop.stringValue	= "CatListDraw";
		l_Draw.dragDrop.intValue		= l_nDrawIndex;
		l_Draw.dragDrop.objValue		= l_Draw;
		
		if(m_bEnableDropReceiver)
		{
			l_Draw.dropReceiverEnable(onDropEnter,onDropOver,onDropOut);
		}
		l_Draw.dropReceiver.stringValue	= "CatListDraw";
		l_Draw.dropReceiver.intValue		= l_nDrawIndex;
		l_Draw.dropReceiver.objValue		= l_Draw;

		// The cell number follows the current sort mode.
		l_Draw.NumberType_Set(c_Sort[m_nSortIndex].m_NumberType);
		contentGrid.Add(l_SBoxItemDraw.gameObject);
	}

	/// <summary>
	/// For a cat not yet listed. The list index is captured before creation; it equals the index
	/// the cat gets, because DrawItem_Create's callback appends the cat before this callback runs.
	/// The final DrawUpdate then re-sorts everything.
	/// </summary>
	void DrawItem_Append(NCat p_NCat)
	{
		int				l_nListIndex	= m_NCatList.Count;

		stPalace		l_Palace		= GameInfo.instance.myInfo.palace[p_NCat.palaceIndex];
		SBoxItemDraw	l_NewDraw		= DrawItem_Create(l_Palace,delegate(SBoxItemDraw draw)
		{
			m_PalaceList.Add(l_Palace);
			DrawItem_ListAdd(l_nListIndex);
			DrawUpdate();
		});
	}

	/// <summary>
	/// Does nothing when the cat's palace has no item. The redraw rebuilds draw indexes and button
	/// targets from the remaining cats.
	/// </summary>
	public void DrawItem_Remove(NCat p_NCat)
	{
		stPalace a_palace = GameInfo.instance.myInfo.palace[p_NCat.palaceIndex];
		if(m_DrawHash.ContainsKey(a_palace) == true)
		{
			SBoxItemDraw l_Draw	= m_DrawHash[a_palace];	
			// The palace, cat and hash entry are removed before the redraw.
			m_PalaceList.Remove(a_palace);
			m_DrawHash.Remove(a_palace);
			m_NCatList.Remove(p_NCat);
			Destroy(l_Draw.gameObject);
			DrawUpdate();
		}
	}

	/// <summary>
	/// Springs the scroll view to a page's x. E.g. panel 600, cell 140: margin 600 % 140 / 2 = 20,
	/// page size 4, bounds extent 420 gives left end 440; base x = -300 + 440 = 140, so page 1
	/// targets 140 - 4 * 140 = -420.
	/// </summary>
	void Page_ScrollTo(int p_nPageNo)
	{
		Vector3	l_OldPos	= scrollView.transform.localPosition;	//ローカル座標

		int l_cellWidth			= (int)contentGrid.grid.cellWidth;		//セルの横幅
		int l_PanelWidth		= (int)scrollView.panel.width;			//パネルの横幅
		int l_nPageMargin		= l_PanelWidth % l_cellWidth / 2;				//パネルの端とリストの間にできるマージン
		int l_nPanelHalfW		= l_PanelWidth / 2;						//パネルの横幅を半分に

		int l_nBounds			= (int)scrollView.bounds.extents.x;		//ドラッグできる範囲
		int l_nPageSize			= l_PanelWidth / l_cellWidth;			//1ページの大きさ
		int l_nPage				= (l_nBounds * 2 / l_cellWidth + (l_nPageSize -1)) / l_nPageSize;				//総ページ数

		float l_nLeftEnd		=  l_nBounds + l_nPageMargin;								//左端の座標
		float l_nOriginPage		= l_nPage * l_nPageSize * l_cellWidth / 2;
		float l_nRightEnd		= l_nOriginPage +(l_nOriginPage - l_nBounds) + l_nPageMargin;

		float l_nVHalf			= -l_nPanelHalfW + l_nLeftEnd ;
		float l_nsa				= l_nVHalf - (p_nPageNo * l_nPageSize * l_cellWidth);

		l_OldPos.x	= l_nsa;
		SpringPanel.Begin(this.scrollView.gameObject,l_OldPos,13.0f);
	}


	public void onCatButtonDidPush(CatInfoDraw p_CatInfoDraw)
	{
		TADebug.Log(eTAG , "onCatButtonDidPush " + p_CatInfoDraw.m_NCat.uid);

		if(m_onCatInfoDidPushed != null)
		{
			m_onCatInfoDidPushed(p_CatInfoDraw);
		}
	}

	/// <summary>
	/// Advances the sort mode with wraparound, e.g. 5 back to 0, saves it so the next ReInit
	/// restores it, and redraws.
	/// </summary>
	public void onSortButtonDidPush(UIButtonTween p_Sender)
	{
		m_nSortIndex++;
		if(m_nSortIndex >= c_Sort.Length)
		{
			m_nSortIndex = 0;
		}
		
		PlayerInfo.instance.setInt(PlayerInfo.eKey.PalaceSortIndex , m_nSortIndex);
		PlayerInfo.Save();
		
		DrawUpdate();
	}

	/// <summary>
	/// A cat with no palace (-1) is logged and ignored. A known palace refreshes its item in place
	/// without resorting; an unknown palace is appended and the list re-sorted.
	/// </summary>
	public void onCatInfoChanged(NCat p_NCat)
	{
		if(p_NCat.palaceIndex == -1)
		{
			TADebug.Log(eTAG , "onCatInfoChanged Palace Index Error" + p_NCat.uid);
	    	return;
		}

		stPalace		l_Palace	= GameInfo.instance.myInfo.palace[p_NCat.palaceIndex];
		SBoxItemDraw	l_Draw		= null;
		if(m_DrawHash.ContainsKey(l_Palace))
		{
			l_Draw					= m_DrawHash[l_Palace];
			l_Draw.ReInitCatInfo();
		}
		else
		{
			DrawItem_Append(p_NCat);
		}
	}

	/// <summary>
	/// The button's intValue indexes m_PalaceList, and prices are read for the next grade, e.g. a
	/// grade 2 palace looks up both prices at 3. Tags other than dia and coin just close the
	/// dialog.
	/// </summary>
	public void onBuildButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG ,"onBuildButtonDidPush " + p_Sender.stringValue);

		int			l_nPalaceIndex		= p_Sender.intValue;
		stPalace	l_Palace			= m_PalaceList[l_nPalaceIndex];	//マスを取る
		int			l_nNextGrade		= l_Palace.grade + 1;
		int			l_nNeedDiaNum		= def.instance.etcTable.table["PALACE_UPGRADE_PRICE_DIA"].Int(l_nNextGrade);
		int			l_nNeedCoinNum		= def.instance.etcTable.table["PALACE_UPGRADE_PRICE_COIN"].Int(l_nNextGrade);

		var d_conf = DialogShopConfirm.CreateForPalace(l_nNextGrade,l_nNeedDiaNum,l_nNeedCoinNum,null,null,delegate (Dialog dialog, string btag){

			//DIAでパレスアップ
			if(btag == "dia")
			{
				// The spend, build start, analytics and save all happen in Close's callback, after
				// the dialog has closed, and only when the shortage check reports success.
				DialogHelper.InstantNotenough(DialogShop.eKind.Dia,l_nNeedDiaNum,null,delegate(bool stat)
				{
					dialog.Close(true,delegate(Dialog dialog_)
					{
						if(stat)
						{
							
							CommonUI.instance.header.Dia_Use(l_nNeedDiaNum,true);
							GradeUp_Start( l_nPalaceIndex );
							
							//パレットアップ_Analyze
							AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.PALACE, AnalyzeHelper.eAction.EX_PALACE,btag, l_nNeedDiaNum);	//ダイヤ
							
							//確実に保存
							GameInfo.Save();
						}
					});
				});
			}
			//COINでパレスアップ
			else if(btag == "coin")
			{
				DialogHelper.InstantNotenough(DialogShop.eKind.Coin,l_nNeedCoinNum,null,delegate(bool stat)
				{
					dialog.Close(true,delegate(Dialog dialog_)
					{
						if(stat)
						{
							CommonUI.instance.header.Coin_Use(l_nNeedCoinNum,true);
							GradeUp_Start( l_nPalaceIndex );
							
							//パレットアップ_Analyze
							AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.PALACE, AnalyzeHelper.eAction.EX_PALACE,btag, l_nNeedCoinNum);	//コイン
							
							//確実に保存
							GameInfo.Save();
						}
					});
				});
			}else{
				dialog.Close();
			}
		});
		d_conf.Open();
	}

	public void onBuildFinishButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG ,"onBuildFinishButtonDidPush " + p_Sender.stringValue);
		int	l_nPalaceIndex = p_Sender.intValue;
		BuildFinish_Confirm( l_nPalaceIndex );
	}

	/// <summary>
	/// Charges PALACE_UPGRADE_INSTANT at the next grade to finish a build immediately.
	/// </summary>
	void BuildFinish_Confirm( int p_nPalaceIndex)
	{
		//アップグレードマス
		stPalace	l_Palace		= m_PalaceList[p_nPalaceIndex];
		int			l_nNextGrade	= l_Palace.grade + 1;
		int		l_nNeedDiaNum	= def.instance.etcTable.table["PALACE_UPGRADE_INSTANT"].Int(l_nNextGrade);
		
		// Declared before assignment so the button callback can later call BuildFinish_Start on
		// this same dialog.
		DialogShopConfirm l_Dialog = null;

		//共通ダイアログ生成
		l_Dialog = DialogShopConfirm.CreateForBuildFinish(l_nNextGrade,l_nNeedDiaNum,0,null,delegate (Dialog dialog, string btag){

				if(btag == "yes")
				{
					DialogHelper.InstantNotenough(DialogShop.eKind.Dia,l_nNeedDiaNum,null,delegate(bool stat)
					{
						if(stat)
						{
							// If the finish time has already passed, nothing is charged and a
							// message is shown instead.
							if(l_Palace.buildFinishTime < GameUtils.UnixTime())
							{
								dialog.Close();
								DialogHelper.InstantMessage(Localization.Get("sbox_cat_list_draw_already_build") ,(Dialog.onDialogButtonDidPush)null);
							}
							else
							{
								CommonUI.instance.header.Dia_Use(l_nNeedDiaNum,true);
								GradeUp_ForceFinish(l_Palace);
								
								//パレットアップ_Analyze
								AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.PALACE, AnalyzeHelper.eAction.EX_PALACE_BUILD,"dia",l_nNeedDiaNum);	//ダイヤ
								
								//確実に保存
								GameInfo.Save();
								
								l_Dialog.BuildFinish_Start(delegate()
								{
									dialog.Close(true,delegate(Dialog dialog_)
									{
									});								
								});
							}
						}
						else
						{
							dialog.Close();
						}
					});
				
				}else{
					dialog.Close();
				}
		}
		);
		l_Dialog.Open();
	}

	/// <summary>
	/// buildStart reports the hours the build needs. The item's state changes without resorting,
	/// and once the rank step completes, a build longer than zero hours shows a message and then
	/// reopens the instant-finish offer for the same palace.
	/// </summary>
	void GradeUp_Start(int p_nPalaceIndex)
	{
		int				l_nNeedTimeHour	;
		stPalace		l_Palace		= m_PalaceList[p_nPalaceIndex];
		l_Palace.buildStart(out l_nNeedTimeHour);
		
		//ソートせずに、今の結果のまま表示を更新する
		SBoxItemDraw	l_Draw			= m_DrawHash[l_Palace];
		l_Draw.State_Change(false);
		
		GradeUpSameCat(p_nPalaceIndex ,delegate()
		{
			//メッセージ
			if(l_nNeedTimeHour > 0)
			{
				DialogHelper.InstantMessage(Localization.Get("sbox_cat_list_draw_build_started"),delegate(Dialog dialog, string btag)
				{
					dialog.Close(true,delegate(Dialog dialog_)
					{
						BuildFinish_Confirm( p_nPalaceIndex );
					});
				});
			}
		});
	}



	void GradeUpSameCat(int p_nPalaceIndex , System.Action p_Callback = null)
	{
		StartCoroutine(GradeUpSameCat_Exec(p_nPalaceIndex ,p_Callback));
	}
	
	/// <summary>
	/// Raises the cat's rank after a build starts, using the palace grade as it reads after
	/// buildStart. Target cats rise only at odd positive grades (1, 3, 5); hell and raid cats rise
	/// at any positive grade. Each raise needs rank + 1 below ReelSetNum, and a charID in several
	/// lists rises once per list.
	/// </summary>
	IEnumerator GradeUpSameCat_Exec(int p_nPalaceIndex , System.Action p_Callback)
	{
		//パレスにいるネコさん
		stPalace		l_Palace		= m_PalaceList[p_nPalaceIndex];
		long			l_CatUID		= l_Palace.catUid;
		NCat			l_NCat			= GameInfo.instance.myInfo.cats[l_CatUID];

		// Fragments and missing cats skip the rank step but still run the callback.
		if(l_NCat == null || l_NCat.isKakera)
		{
			if(p_Callback != null)
			{
				p_Callback();
			}
			yield break;
		}

		//進化させるか
		int[] l_EventTargetCats = def.c_EventIANTargetCats;
		
		bool l_bEvo = false;
		int l_nOldRank = 0;
		
		foreach(int l_nID in l_EventTargetCats)
		{
			if(l_nID == l_NCat.charID)
			{
				if(l_Palace.grade <= 0 ||  l_Palace.grade % 2 == 0)
				{
					continue;
				}
				
				l_nOldRank = l_NCat.charRank;
				
				CharTable.Data l_CatData = def.instance.catTable.tableList[l_NCat.charID];
				if(l_nOldRank + 1 < l_CatData.ReelSetNum_Get() )
				{
					l_NCat.charRank = l_nOldRank + 1;
					l_bEvo      = true;
				}
			}	
		}

		l_nOldRank = 0;
				
		foreach(int l_nID in def.c_EventHellCats)
		{
			//地獄はどの場合でも
			if(l_nID == l_NCat.charID && l_Palace.grade > 0)
			{
				l_nOldRank = l_NCat.charRank;
						
				CharTable.Data l_CatData = def.instance.catTable.tableList[l_NCat.charID];
				if(l_nOldRank + 1 < l_CatData.ReelSetNum_Get() )
				{
					l_NCat.charRank = l_nOldRank + 1;
					l_bEvo      = true;
				}
			}	
		}
		
		l_nOldRank = 0;
		foreach(int l_nID in def.c_EventRaidCats)
		{
			//レイドはどの場合でも
			if(l_nID == l_NCat.charID && l_Palace.grade > 0)
			{
				l_nOldRank = l_NCat.charRank;
				
				CharTable.Data l_CatData = def.instance.catTable.tableList[l_NCat.charID];
				if(l_nOldRank + 1 < l_CatData.ReelSetNum_Get() )
				{
					l_NCat.charRank = l_nOldRank + 1;
					l_bEvo      = true;
				}
			}	
		}
		
		// Blocks touch and hides the dialog and footer while the before and after images load into
		// Null_01 and Null_02. The effect then shows for 5 seconds; touch is re-enabled and the
		// code waits for a tap before cleaning up.
		if(l_bEvo)
		{
			// The image before evolution is taken one rank below the new rank.
			l_nOldRank = l_NCat.charRank - 1;
			//タッチロック
			TouchDisable.isDisable = true;
			m_BaseDialog.ScrollOut();
		   	CommonUI.instance.footer.Close(true);
		   	
		    //アセットバンドル
			HotdogResourceManager 	l_ResManger  = null;
    		HotdogResourceManager 	l_ResManger2  = null;
    		
			//演出エフェクトプレハブ
			GameObject l_PrefEffectEvolution = null;
			l_PrefEffectEvolution = ResourceManager.PrefabLoad("Animations/PA_cat_evolution", false);
			
			FxDraw l_FxE = FxDraw.Create(l_PrefEffectEvolution, PanelManager.instance.alignmanMid.alignCenter.transform,Vector3.zero,24);
			l_FxE.gameObject.SetActive(false);
				
			UITexture l_Tx01 = null;
			bool l_bWait01 = true;	
			l_ResManger = HotdogResourceManager.CatImage_LoadAsync(l_NCat.charID,l_nOldRank,false,delegate(Texture2D tex){
				Transform	l_Null	= GameUtils.FindChildRecursive(l_FxE.transform, "Null_01");
				l_Tx01		= l_Null.GetComponent<UITexture>();
				l_Tx01.mainTexture = tex;
				l_Tx01.MakePixelPerfect();
					
				l_bWait01 = false;			
			});
		   
			while(l_bWait01)
			 {
				yield return 0;
			 }
				
		        
			UITexture l_Tx02 = null;
		    //進化エフェクト処理
			
			bool l_bWait02 = true;
			l_ResManger2 = HotdogResourceManager.CatImage_LoadAsync(l_NCat.charID,l_nOldRank + 1,false,delegate(Texture2D tex){
				Transform	l_Null	= GameUtils.FindChildRecursive(l_FxE.transform, "Null_02");
				l_Tx02		= l_Null.GetComponent<UITexture>();
				l_Tx02.mainTexture = tex;
				l_Tx02.MakePixelPerfect();

				l_bWait02 = false;			
			});
			
			while(l_bWait02)
			{
				yield return 0;
			}

			l_FxE.gameObject.SetActive(true);

			yield return new WaitForSeconds(5.0f);
			TouchDisable.isDisable = false;
			
			// Waits until a touch is present or mouse button 0 is held.
			while(Input.touchCount == 0 && Input.GetMouseButton(0) == false)
			{
				yield return 0;
			}
			//あとしまつ 
			if(l_Tx01 != null)
			{
		    	Destroy(l_Tx01.mainTexture);
		    	l_Tx01.mainTexture = null;
		    }
		    if(l_Tx02 != null)
		    {
		    	Destroy(l_Tx02.mainTexture);
		    	l_Tx02.mainTexture = null;
		    }
			
		    Destroy(l_FxE.gameObject);
		    Destroy(l_ResManger.gameObject);
		    Destroy(l_ResManger2.gameObject);
		    
		    m_BaseDialog.ScrollIn();
		   	CommonUI.instance.footer.Open(true,false);
			// The palace is already in m_DrawHash, so this refreshes the existing item with the
			// new rank.
			onCatInfoChanged(l_NCat);
		
		}

		if(p_Callback != null )
		{
			p_Callback();
		}
	
	}

	/// <summary>
	/// Reached both from the paid instant finish and from an item's own onBuildFinished; it
	/// finishes the build, flips the item state, plays a sound and shows a 2 second toast.
	/// </summary>
	void GradeUp_ForceFinish(stPalace p_Palace)
	{
		//パレスレベルアップ処理
		p_Palace.buildFinish();
		
		//ソートせずに、今の結果のまま表示を更新する
		SBoxItemDraw	l_Draw			= m_DrawHash[p_Palace];
		l_Draw.State_Change(true );
		
		
		//SE
		SoundHelper.instance.SePlay(SoundHelper.eNo.se_use_item);
	
		//完成トースト
		string l_strMessage = Localization.Get("sbox_cat_list_draw_build_finished");
		DialogHelper.Toast(
			l_strMessage
			,2.0f);
	
		
	}

	/// <summary>
	/// Assigned to each item in DrawItem_Create, so an item reporting its build complete finishes
	/// its own palace.
	/// </summary>
	void onBuildFinished(SBoxItemDraw p_Sender)
	{
		stPalace l_palace			= p_Sender.palace;
		GradeUp_ForceFinish(l_palace);
	}
	
	void Update ()
	{
	
	}

	void LateUpdate()
	{
	}
}
