/*
 * Lists the cats placed in the player's palace slots, one row each, with an attribute filter that
 * cycles on button presses. Init stores the data and callbacks. Start waits until that data is
 * present, sizes the window, clears the container and calls Reinit, which builds the rows,
 * restores the saved filter index and calls UpdateDraw. UpdateDraw re-adds every row and hides
 * those whose attribute does not match the filter. Clicking a row passes the row and its cat to
 * the callback given to Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class KakeraListDraw : MonoBehaviour
{

	public enum eKind : int
	{
		SoulBox = 0,
	}
	
	static		string			eTAG	= "KakeraListDraw";

	public		UIWidget				window;
	public		UIScrollView			scrollView;
	public		UIGrid					container;
	public		UIPanel					listSelectFramePanel;

	public		UILabel					numLabel;

	public		UIButtonTween			sortButton;
	public		UISprite				sortLabelSp;
	
	/// <summary>
	/// Cloned once per listed cat in Reinit.
	/// </summary>
	public		KakeraListDrawItemL		prefDialogKakeraListItemL;				//	一覧	神殿

	public		UISprite				titleBg;
	
	/// <summary>
	/// Built by KakeraList_Get, with cats that can level up placed first.
	/// </summary>
	private		List<NCat>				m_KakeraList;
	private		List<KakeraListDrawItemL>	m_DrawList;
	
	/// <summary>
	/// Built once per Reinit and reused by UpdateDraw and the click handler to find a cat's row.
	/// </summary>
	private		Dictionary<NCat, KakeraListDrawItemL>	m_DrawHash;
	
	private		NMyInfo					m_NMyInfo;
	private		eKind					m_Kind;
	private		System.Action<string>	m_Del;
	private		System.Action<KakeraListDrawItemL, NCat>	m_Callback;
	
	/// <summary>
	/// 0 shows every cat; any other value shows only cats whose tmpAttr has that numeric value.
	/// Valid values are 0 to one less than the length of def.c_AttrSpNameForFilter.
	/// </summary>
	private		int						m_nFilterIndex;
	
	private		UIWidget				m_Parent;
	
	private		KakeraListDrawItemL		m_TutoKakeraDraw;
	
	/// <summary>
	/// Start polls m_NMyInfo each frame, so Init may come a few frames after the component is
	/// created.
	/// </summary>
	public		void		Init( eKind p_Kind, NMyInfo p_NMyInfo, UIWidget p_Parent, System.Action<string> p_Del, System.Action<KakeraListDrawItemL, NCat> p_Callback )
	{
		m_NMyInfo													= p_NMyInfo;
		m_Del														= p_Del;
		m_Callback													= p_Callback;
		
		m_Kind														= p_Kind;
		
		m_Parent													= p_Parent;
		
	}
		
	public		KakeraListDrawItemL	TutoKakeraItemDraw_Get()
	{
		return	m_TutoKakeraDraw;
	}
	
	public		void			Reinit()
	{
		m_KakeraList									= KakeraList_Get();
		m_DrawList										= new List<KakeraListDrawItemL>();
		m_DrawHash										= new Dictionary<NCat, KakeraListDrawItemL>();
		
		m_TutoKakeraDraw								= null;
		
		HotdogResourceManager.CatIcon_CacheStart();
		
		int			nCount								= 0;
		foreach ( NCat q_NCat in m_KakeraList )
		{
			KakeraListDrawItemL	q_KakeraListItemL	= (KakeraListDrawItemL)Object.Instantiate( prefDialogKakeraListItemL );
			q_KakeraListItemL.InitForCat( q_NCat, null );
			m_DrawList.Add( q_KakeraListItemL );
			
			m_DrawHash.Add( q_NCat, q_KakeraListItemL );
			
			if ( q_NCat.uid != 0 )
			{
				nCount++;
				
				// Later matches overwrite earlier ones, so the tutorial row is the last cat in
				// list order that is a kakera and can level up.
				if ( q_NCat.isKakera && q_NCat.canLevelUp )
				{
					m_TutoKakeraDraw 					= q_KakeraListItemL;
				}
			}
		}
		HotdogResourceManager.CatIcon_CacheClear();
		
		// Clears the container before UpdateDraw re-adds the new rows.
		TANGUIUtil.Container_Clear( container, true );
		
		m_nFilterIndex									= PlayerInfo.instance.getInt( PlayerInfo.eKey.SoulFilterIndex ); 
		
		// A saved index out of range falls back to 0, showing all cats.
		if ( m_nFilterIndex >= def.c_AttrSpNameForFilter.Length || m_nFilterIndex < 0 )
		{
			m_nFilterIndex								= 0;
		}
		UpdateDraw( m_nFilterIndex );
	}
	
	IEnumerator		Start()
	{
		yield return		0;
		// Both waits poll until Init has supplied the player info; the second comes after the
		// children destroyed on the line below.
		while( m_NMyInfo == null )
		{
			yield return	0;
		}
		window.height							= m_Parent.height;
		NGUITools.DestroyChildren(container.transform); 
		yield return		0;
		while( m_NMyInfo == null )
		{
			yield return	0;
		}
		
		Reinit();
	}
		
	
	//	共通
	private		List<NCat>		KakeraList_Get()
	{
		List<NCat>		q_List							= new List<NCat>();
		
		int					q_nPalaceIndex				= 0;
		foreach ( stPalace	q_Palace in m_NMyInfo.palace )
		{
			long					qCatUid					= q_Palace.catUid;
			// Slots whose uid is not among the player's cats are skipped, and so are slots with
			// uid 0.
			if ( !m_NMyInfo.cats.ContainsKey( qCatUid ) )
			{
			}else
			if ( qCatUid != 0 )
			{
				NCat		q_Cat							= m_NMyInfo.cats[qCatUid];
				
				q_Cat.tmpValueMake( q_nPalaceIndex, -1 );
				
				if ( q_Cat.canLevelUp )
				{
					// Cats that can level up are inserted at the front, so they appear in reverse
					// slot order. For example, levelable cats in slots 0, 1 and 2 end up ordered
					// 2, 1, 0, ahead of all others.
					q_List.Insert( 0, q_Cat );
				}else
				{
					q_List.Add( q_Cat );
				}
			}
			
			q_nPalaceIndex++;
		}
		
		int					nCatListIndex				= 0;
		// Each cat's tmpDrawIndex is set to its position in the final list.
		foreach ( NCat q_Cat in q_List )
		{
			q_Cat.tmpDrawIndex			= nCatListIndex;
			nCatListIndex++;
		}
		
		return	q_List;
	}
	
	void			UpdateDraw( int p_nFilterIndex )
	{
		// Every row is detached and re-added in list order, so the grid order follows
		// m_KakeraList.
		TANGUIUtil.Container_Unlink( container );
		foreach ( KakeraListDrawItemL q_DrawItem in m_DrawList )
		{
			q_DrawItem.transform.parent			= null;
		}
		
		HotdogResourceManager.CatIcon_CacheStart();
		
		int					nCatDrawListIndex		= 0;
		
		m_DrawList									= new List<KakeraListDrawItemL>();
		
		foreach ( NCat q_NCat in m_KakeraList )
		{
			KakeraListDrawItemL		q_DrawItem		= m_DrawHash[q_NCat];
			q_DrawItem.button.objValue				= q_NCat;
			// The click handler is bound again on every redraw, with the cat stored on the button
			// for onKakeraButtonDidPush.
			q_DrawItem.button.onClickEventSet( this, "onKakeraButtonDidPush", "cat", 0 );
			
			q_NCat.tmpDrawIndex						= nCatDrawListIndex;
			m_DrawList.Add( q_DrawItem );
			
			TANGUIUtil.Container_Add( container, q_DrawItem.gameObject );
			
			q_DrawItem.gameObject.SetActive( (p_nFilterIndex == 0 || p_nFilterIndex == (int)q_NCat.tmpAttr ) );
			nCatDrawListIndex++;
		}
		
		HotdogResourceManager.CatIcon_CacheClear();
		
		
		
		// Counts every listed cat, including rows the filter has hidden.
		int						nDrawCatNum				= m_KakeraList.Count;
		
		TANGUIUtil.Container_Reposition( container, scrollView );
		
		numLabel.text										= nDrawCatNum.ToString();
		
		sortLabelSp.spriteName		= def.c_AttrSpNameForFilter[p_nFilterIndex];
		sortLabelSp.MakePixelPerfect();
	}
	
	public		void	onKakeraButtonDidPush( UIButtonTween p_Sender )
	{
		TADebug.Log( eTAG, "onKakeraButtonDidPush " + p_Sender.stringValue );
		// The cat comes from the button's objValue, which UpdateDraw sets.
		NCat								q_NCat	= (NCat)p_Sender.objValue;
		KakeraListDrawItemL					q_KakeraListItemL	= m_DrawHash[q_NCat];
		m_Callback.Invoke( q_KakeraListItemL, q_NCat );
	}
	
	//	戻るボタンを押した時
	public		void		onReturnButtonDidPush( UIButtonTween p_Sender )
	{
		m_Del.Invoke( p_Sender.stringValue );
	}

	public		void		onFilterButtonDidPush( UIButtonTween p_Sender )
	{
		// Wraps to 0 after the last attribute, then saves the index and redraws.
		m_nFilterIndex++;
		if ( m_nFilterIndex >= def.c_AttrSpNameForFilter.Length )
		{
			m_nFilterIndex				= 0;
		}
		
		PlayerInfo.instance.setInt( PlayerInfo.eKey.SoulFilterIndex, m_nFilterIndex );
		PlayerInfo.Save(false);
		UpdateDraw( m_nFilterIndex );
	}
	
	void Update()
	{
		
	}
	
	void LateUpdate()
	{
		
	}
	
	
}
