/*
 * Shows the news list, either fetching it or using a result passed in. Init stores the force flag
 * and the data and keeps m_bWaitOpen set. Start requests news only when no data was given. It
 * cancels on a failed request, on an empty result, or when nothing is newer than the last view
 * unless forced. Otherwise it records the current time, saves, builds the items, and clears
 * m_bWaitOpen. Tapping an item opens a message dialog, and its button sends a read request before
 * the item is marked read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using obvitro.network;


/// <summary>
/// News.
/// </summary>
public class DialogNews : Dialog {

	/// <summary>
	/// TAGのようなもの。
	/// </summary>
	public static string eTAG = "DialogNews";

	/// <summary>
	/// スクロールコンテナ.
	/// </summary>
	public TANGUIScrollContainer scrollContainer;

	/// <summary>
	/// プレファブリストアイテム.
	/// </summary>
	public DialogNewsItem prefDialogNewsItem;

	/// <summary>
	/// アイテムリスト.
	/// </summary>
	private List<DialogNewsItem> m_Items;

	/// <summary>
	/// 強制で表示するか.
	/// </summary>
	private bool m_bForce;


	/// <summary>
	/// プリで取得したニュースがあったら.
	/// </summary>
	private ResultNewsGet m_PreGetData;

	/// <summary>
	/// 複製する.
	/// </summary>
	public static DialogNews Create( bool p_bForce, Transform parent, Dialog.onDialogButtonDidPush del )
	{
		
		DialogNews go = ResourceManager.PrefabLoadAndInstantiate<DialogNews>("Menu/DialogNews");
		
		go.AttachParent( parent );
		go.gameObject.SetActive(false);
		
		// With no result passed in, Start fetches the news itself.
		go.Init( p_bForce, null, del );
		
		return go;
	}

	/// <summary>
	/// 複製する.
	/// </summary>
	public static DialogNews Create( bool p_bForce, ResultNewsGet p_Result, Transform parent, Dialog.onDialogButtonDidPush del )
	{
		
		DialogNews go = ResourceManager.PrefabLoadAndInstantiate<DialogNews>("Menu/DialogNews");
		
		go.AttachParent( parent );
		go.gameObject.SetActive(false);

		go.Init( p_bForce, p_Result, del );
		
		return go;
	}
	
	/// <summary>
	/// 初期化する.
	/// </summary>
	public void Init( bool p_bForce, ResultNewsGet p_Result, Dialog.onDialogButtonDidPush p_Del )
	{
		del = p_Del;
		// This stays true until Start has built the items.
		m_bWaitOpen = true;
		m_bForce = p_bForce;
		m_PreGetData = p_Result;
	}

	/// <summary>
	/// 破棄する.
	/// </summary>
	void OnDestroy()
	{

	}

	/// <summary>
	/// 初期化実行.
	/// </summary>
	IEnumerator Start()
	{
		base.Start();

		bool bWait = true;
		Results results2 = null;
		ResultNewsGet get = null;

		if( m_PreGetData == null )
		{
			bWait = true;
			
			TANetworkManager.instance.Get(
				TANetworkManager.instance.news_get(),
				results => {
					TADebug.Log(eTAG, "News Res = " + results.resCode);
					// Only code 200 is kept. Any other code leaves results2 null, which leads to a
					// cancel below.
					if(results.resCode == 200) {
						results2 = results;
					}
					// This is cleared on every response, so the wait loop always ends once a
					// response arrives.
					bWait = false;
				},
				false
			);
			
			
			while( bWait ) {
				yield return 0;
			}
			
			if(results2 == null) {
				// 失敗したらキャンセル.
				m_Del.Invoke( this, DialogNews.eCancel );
				yield break;
			}
			
			get = results2.Get<ResultNewsGet>();
		}
		else
		{
			get = m_PreGetData;
		}
		
		if(get == null) {
			// 失敗したらキャンセル
			m_Del.Invoke( this, DialogNews.eCancel );
			yield break;
		}
		
		
		List<NNews> newss = get.news;
		
		// The previous view time is read before it is overwritten. It is used both for the
		// new-news check and for marking items read.
		long nLastNewsUnixTime = GameInfo.instance.NewsLatestDate;
		
		long nNewsDate = get.LastModifyDate();
		
		// 新着情報がなかったら終わる.
		if( nNewsDate <= nLastNewsUnixTime && !m_bForce ) {
			m_Del.Invoke( this, DialogNews.eCancel );
		    yield break;
		}
		
    	// 最終閲覧時間の上書き.
    	GameInfo.instance.NewsLatestDate = GameUtils.UnixTime();
    	GameInfo.Save( false );




		// DrawInit.
		InitDraw( newss, nLastNewsUnixTime );

		m_bWaitOpen = false;

		// オープンを待つ.
		while(!m_bOpened)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	void InitDraw( List<NNews> a_Newss, long a_LastUnixTime )
	{
		int nCount = 0;
		Container_Clear();
		foreach( NNews item in a_Newss )
		{
			DialogNewsItem a_Item = UnityEngine.Object.Instantiate<DialogNewsItem>( prefDialogNewsItem );

			// 既読かどうか.
			bool a_bReaded = item.modify_date != 0 && item.modify_date < a_LastUnixTime;

			// 対象指定かどうか.
			bool a_bDirect = item.is_direct == 1;

			a_Item.Init( item, a_bReaded, a_bDirect );

			// The item itself travels as objValue to onItemButtonDidPush.
			a_Item.button.onClickEventSet( this, "onItemButtonDidPush", string.Format( "news" ), a_Item );
			TANGUIUtil.DepthOffset( a_Item.gameObject, 4 );
			Container_Add( a_Item.gameObject );
			
			nCount++;
		}


		Container_Reposition(); // 再配置.

		// The message label is shown only when the list is empty.
		if( nCount == 0 )
		{
			messageLabel.enabled = true;
		}
		else
		{
			messageLabel.enabled = false;
		}
	}

	/// <summary>
	/// リストアイテムのボタン押下.
	/// </summary>
	/// <param name="p_Sender">P_sender.</param>
	void onItemButtonDidPush( UIButtonTween p_Sender )
	{
		TADebug.Log( eTAG, "onItemButtonDidPush " + p_Sender.objValue );
		
		// The cast back to DialogNewsItem works because InitDraw stored the item as objValue.
		DialogNewsItem a_Item = (DialogNewsItem)p_Sender.objValue;

		// 常に書き込み保護ON
		bool protectFlag = true;

		// The message dialog's button sends the read request. The item is marked read and the
		// dialog is closed inside the response callback, whatever the result.
		DialogHelper.InstantMessage(
			a_Item.news.title, 
			a_Item.news.message, 
			( Dialog dialog, string btag ) =>{
				// 既読処理.
				TANetworkManager.instance.Get(
				TANetworkManager.instance.news_user_read( a_Item.news.uid, protectFlag ),
				result =>{
					a_Item.Readed( true );
					dialog.Close();
				},
				false );
			},
			"Dialog/DialogLA" );
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{

	}
}
