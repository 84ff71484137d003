/*
 * Shows a quiz question picked at random with shuffled answer buttons, plays a correct or wrong
 * effect, and then reports eOK or eClose through the caller's delegate. Create instantiates the
 * prefab inactive and calls Init, which builds the quiz and records the question's ANSWER as a
 * book name. The Start coroutine then fetches the book catalog and the user's purchases, and
 * BookInit shows the first book with that name as a single item. onItemDidPush handles that item's
 * read, free-read, buy and one-day-buy buttons. For purchases, Book_Purchased sends the request
 * and, on success, updates the header, the local purchase list and the item.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using obvitro.network;
using TNetwork = obvitro.network.TANetworkManager;

/**
free本クイズダイアログ.
 */
public class DialogFreeQuiz : Dialog 
{
	/// <summary>ダイアログのタグ.</summary>
	public static string	eTAG	= "DialogFreeQuiz";

	/// <summary>Quizのメッセージ（問題）を出すオブジェクト.</summary>
	public UILabel attentionLabel;
	
	/// <summary>Quiz１のオブジェクト.</summary>
	public TANGUIScrollContainer container;
	
	/// <summary>Quizのオブジェクト.</summary>
	public DialogQuizItem prefQuizItem;
	
	/// <summary>ダイアログのエフェクトのサンプソル.(正解）.</summary>
	public GameObject prefPA_quiz_just;
	
	/// <summary>ダイアログのエフェクトのサンプソル.(不正解）.</summary>
	public GameObject prefPA_quiz_misstake;

	/// <summary> 想定アイテムを入れるコンテナ.  </summary>
	public TANGUIScrollContainer container2;

	/// <summary>	想定本生成にも.	</summary>
	public DialogBookSelectItem prefBookItem;

	/// <summary>	本タイトル. </summary>
	public GameObject book_title;

	/// <summary>Quiz情報.</summary>
	private QuizTable m_QuizTable;
	
	/// <summary>本のリザルト.</summary>
	private ResultBookGet m_RB;
	
	/// <summary>本のユーザーリザルト.</summary>
	private ResultBookUserGet m_RU;
	
	/// <summary>本の名前.</summary>
	private string m_BookName;


	///-------------------------------------------------------------------------------------------
	///	Method
	///-------------------------------------------------------------------------------------------
	/// <summary>
	/// 作成.
	/// </summary>
	/// <returns>生成したオブジェクト</returns>
	/// <param name="del">Dialog.onDialogButtonDidPushデリゲート関数.</param>
	public static DialogFreeQuiz	Create(Transform parent, Dialog.onDialogButtonDidPush del)
	{
		// The dialog is kept inactive while Init builds the quiz; the header is opened alongside
		// it.
		DialogFreeQuiz dialog = ResourceManager.PrefabLoadAndInstantiate<DialogFreeQuiz>("Menu/DialogFreeQuiz");
		
		dialog.AttachParent(parent);

		dialog.gameObject.SetActive(false);
		dialog.Init(del);
		CommonUI.instance.header.Open(true);

		return dialog;
	}
	
	/// <summary>
	///  初期化.
	/// </summary>
	/// <param name="p_Del">Dialog.onDialogButtonDidPushデリゲート関数.</param>
	public void Init( onDialogButtonDidPush p_Del )
	{
		Init();
		this.del          = p_Del;
		// MakeQuiz sets m_BookName from the question's ANSWER, and Start reads that value once the
		// book data arrives.
		m_QuizTable       = QuizTable.Create();
		m_BookName        = string.Empty;
		MakeQuiz();
	}
	
	/// <summary>
	/// クイズの作成.
	/// </summary>
	private void MakeQuiz()
	{
		// The upper bound of the int Random.Range is exclusive, so rows 2 through Count-1 can be
		// chosen and rows 0 and 1 never are.
		int		id	= UnityEngine.Random.Range(2,m_QuizTable.tableList.Count);
		QuizTable.Data data	= m_QuizTable.tableList[id];
		List<int> qList = new List<int>();
		// Collects answer indices until the first empty one, capped at six. For example, with
		// A0–A3 filled and A4 empty, qList is [0,1,2,3].
		for( int i=0; i<6; i++ ){
			
			System.String	Q	= data.AGet(i);
			
			if( string.IsNullOrEmpty(Q) == true ){
				
				break;
				
			}
			
			qList.Add(i);
			
		}
		
		// Only the on-screen order is shuffled; each button still carries its original answer
		// index.
		GameUtils.RandomSort(qList);
		
		container.Clear();
		for( int i=0; i<qList.Count; ++i ){
			
			DialogQuizItem button = GameObject.Instantiate( prefQuizItem ) as DialogQuizItem;
			
			int	qIndex	= qList[i];
			
			button.Init( def.Keyword_Conv(data.AGet(qIndex)) );
			// The original index goes into the button's intValue, which onItemDidSelect compares
			// with 0.
			button.button.onClickEventSet( this, "onItemDidSelect", "A", qIndex );
			container.Add( button.gameObject );
		}
		container.Reposition();
		
		messageLabel.text = def.Keyword_Conv(data.Q);
		m_BookName = data.ANSWER;
	}

	/// <summary>
	/// 選択した時.
	/// </summary>
	/// <param name="p_Sender">UnitySender</param>
	private void	onItemDidSelect( UIButtonTween p_Sender ){
		
		TADebug.Log( eTAG, "onItemDidSelect "+p_Sender.intValue );
		// The answer counts as correct only when its original index is 0, so AGet(0) holds the
		// right answer.
		StartCoroutine(Q_Exec( p_Sender.intValue == 0 ));
		
	}
	
	/// <summary>
	/// 正解不正解、それぞれの場合の処理.
	/// ダイアログを消す.
	/// </summary>
	/// <param name="p_bJust">true=正解.</param>
	private IEnumerator Q_Exec( bool p_bJust )
	{
		// Touch stays disabled while the effect plays and is re-enabled after the wait.
		TouchDisable.isDisable = true;
		
		GameObject	a_Pref;
		float	a_WaitTime;
		
		if( p_bJust == true ){
			
			a_Pref = prefPA_quiz_just;
			SoundHelper.instance.SePlay(SoundHelper.eNo.se_ui_ok);
			// A correct answer waits 4 seconds, a wrong one 3 seconds.
			a_WaitTime = 4.0f;
			
		}else{
			
			a_Pref = prefPA_quiz_misstake;
			SoundHelper.instance.SePlay(SoundHelper.eNo.se_ui_cancel);
			a_WaitTime = 3.0f;
			
		}
		
		FxDraw	a_Fx	= FxDraw.Create( a_Pref, transform, Vector3.zero, 24 );
		TANGUIUtil.DepthOffset( a_Fx.gameObject, 16 );

		yield return new WaitForSeconds(a_WaitTime);
		
		TouchDisable.isDisable = false;

		// The result message starts only after touch is enabled again.
		StartCoroutine(Complete_Exec( p_bJust ));
	}
	
	/// <summary>
	/// 不正解、正解の場合のメッセージを出す.
	/// 本を削除する.
	/// </summary>
	/// <param name="p_bAllClear">true=正解.</param>
	private IEnumerator Complete_Exec( bool p_bAllClear )
	{
		
		string	a_Msg;
		
		if( p_bAllClear == true ){
			
			a_Msg = Localization.Get("dialog_free_quiz_complete");
			
		}else{
			
			a_Msg = Localization.Get("dialog_quiz_failed");
			
		}
		
		// After the message closes, the caller's delegate gets eOK for a correct answer and eClose
		// otherwise.
		DialogHelper.InstantMessage( a_Msg, delegate(Dialog dialog, string btag )
		                            {
			dialog.Close( true, delegate(Dialog dialog_) 
			             {
				if( p_bAllClear == true ){
					
					m_Del( this, eOK );
					
				}else{
					
					m_Del( this, eClose );
					
				}
			});
		}, null, null);

		// Yields once and then ends; the rest of the flow runs in the dialog callbacks.
		yield return 0;
	}

	/// <summary>
	///  初期化.
	/// </summary>
	/// <param name="p_BookName">本の名前.</param>
	private void	BookInit(string p_BookName)
	{
		container2.Clear();
		
		// The book title is hidden when there is no name to match or the server data has not
		// arrived.
		if(( p_BookName == null )||( p_BookName.Length <= 0 ))
		{
			book_title.SetActive(false);
			return;
		}
		
		if( m_RB == null || m_RU == null )
		{
			book_title.SetActive(false);
			return;
		}
		
		int nIndex = 0; // 格納する位置
		int nNumber = 0; // 何冊目か
		// For each book, the purchase lookup runs before the name check, and nNumber counts books
		// in list order up to and including the match. A match that is not first in m_RB.books is
		// marked as a back number.
		foreach( ResultBookGet.Book book in m_RB.books )
		{
			ResultBookUserGet.Data buyed = null;
			
			// 購入済み情報の取得.
			foreach( ResultBookUserGet.Data purchase in m_RU.purchases )
			{
				if( purchase.book_uid == book.uid ){	// 購入済み.
					buyed = purchase;
					break;
				}
			}
			
			nNumber++;
			
			// 対象:指定した本の名前でなければ.
			if( p_BookName != book.name )
			{
				continue;
			}
			
			// 冊数分レベルデータ作成.
			book.is_backnumber = nNumber > 1;
			
			// 本のデータを作成.
			DialogBookSelectItem item = GameObject.Instantiate( prefBookItem ) as DialogBookSelectItem;
			item.Init( nIndex++, book, buyed );
			item.onClickEventSet( this, "onItemDidPush", item );
			container2.Add( item.gameObject );
			// Only the first book with a matching name is added, so nIndex ends at 0 or 1.
			break;
		}
		
		container2.Reposition();
		
		// The title is hidden when no book matched the name.
		if( nIndex == 0 ){
			
			book_title.SetActive(false);
			
		}
	}
	
	/// <summary>
	///   本のデータを押した時.
	/// 「読む」「無料で読む」「購入する」「1日購入」で分類.
	/// </summary>
	/// <param name="p_Sender">Sender.</param>
	public void onItemDidPush( UIButtonTween p_Sender )
	{
		string						itemTag	= p_Sender.stringValue;
		int							id		= p_Sender.intValue;
		DialogBookSelectItem		item	= (DialogBookSelectItem)p_Sender.objValue;
		ResultBookGet.Book			book	= item.bookData;
		
		TADebug.Log(eTAG, "onItemDidPush " + item.titleLabel.text + ", " + p_Sender.stringValue + ", " + p_Sender.intValue );
		switch(p_Sender.stringValue)
		{
		case "read":     // 読む.
			AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BOOK, AnalyzeHelper.eAction.READ_BOOK, "all", item.bookData.uid);
			// Read and free-read differ only in the flag passed to DialogBookReader. Both close
			// the header and footer and scroll out, and when the reader closes they scroll back in
			// and reopen the header.
			bool reading = true;
			CommonUI.instance.header.Close(true);
			CommonUI.instance.footer.Close(true);
			ScrollOut();
			DialogBookReader dialog1 = DialogBookReader.Create(
				item.bookData,
				TNetwork.BOOK_CONTENTS_URL,
				reading, null,
				delegate( Dialog dialog, string btag )
				{
					dialog.Close(true, delegate(Dialog dialog_)
					             {
						ScrollIn();
						CommonUI.instance.header.Open(true);
					});
				}
				);
			dialog1.Open();
			break;
			
		case "readFree": // 無料で読む.
			AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BOOK, AnalyzeHelper.eAction.READ_BOOK, "free", item.bookData.uid);
			bool readingFree = false;
			CommonUI.instance.header.Close(true);
			CommonUI.instance.footer.Close(true);
			ScrollOut();
			DialogBookReader dialog2 = DialogBookReader.Create(
				item.bookData,
				TNetwork.BOOK_CONTENTS_URL,
				readingFree, null,
				delegate( Dialog dialog, string btag )
				{
					dialog.Close(true, delegate(Dialog dialog_)
					             {
						ScrollIn();
						CommonUI.instance.header.Open(true);
					});
				}
				);
			dialog2.Open();
			break;;
			
		case "buy":      // 購入する.
			bool is1Day = false;
			DialogShopConfirm dialog3 = DialogShopConfirm.CreateForBook(book, is1Day, null, delegate(Dialog dialog, string tag )
			             {
				// On yes, InstantNotenough checks diamonds against PriceGet. The confirm dialog
				// closes in either case, and the purchase runs only when stat is true; is1Day is
				// false, so purchaseType is -1 here.
				if( tag == eYes )
				{
					int need = book.PriceGet();
					DialogHelper.InstantNotenough(DialogShop.eKind.Dia, need, null, delegate(bool stat)
					                              {
						dialog.Close(true, delegate(Dialog dialog_)
						             {
							if( stat == true )
							{
								int purchaseType = is1Day ? 1 : -1;	// 無制限:１日:制限さん日.
								Book_Purchased(item, purchaseType );
							}
						});
					});
				}
				else
				{
					dialog.Close();
				}
			});
			dialog3.Open();
			break;
			
		case "buy1day":  // 1日購入.
			bool is1Day_ = true;
			DialogShopConfirm dialog4 = DialogShopConfirm.CreateForBook(book, is1Day_, null, delegate(Dialog dialog, string tag )
			                                                         {
				if( tag == eYes )
				{
					// The one-day purchase is checked against coins using price_1day; because
					// is1Day_ is true, purchaseType is always 1.
					int need = book.price_1day;
					DialogHelper.InstantNotenough(DialogShop.eKind.Coin, need, null, delegate(bool stat)
					                              {
						dialog.Close(true, delegate(Dialog dialog_)
						             {
							if( stat == true )
							{
								int purchaseType = is1Day_ ? 1 : book.isUnlimited ? -1 : 0;	// 無制限:１日:制限さん日.
								Book_Purchased(item, purchaseType );
							}
						});
					});
				}
				else
				{
					dialog.Close();
				}
			});
			dialog4.Open();
			break;
		};
	}
	
	/// <summary>
	/// 購入にボタンを押した時.
	/// </summary>
	/// <param name="p_Item">該当本リスト.</param>
	/// <param name="p_nPurchaseType">0:制限なし、1:１日.</param>
	private void Book_Purchased(DialogBookSelectItem p_Item, int p_nPurchaseType)
	{
		string	a_MsgKey;
		ResultBookGet.Book	a_BooKData = p_Item.bookData;
		
		// 必要消費.
		int		a_nNeedDia	= 0;
		int		a_nNeedCoin	= 0;
		// Type 1 charges coins at price_1day. Any other type charges diamonds at PriceGet, with -1
		// selecting the unlimited message and other values the standard one.
		if( p_nPurchaseType == 1 ){ // 1日.
			// 1日コイン枚数.
			a_nNeedCoin = a_BooKData.price_1day;
			a_MsgKey	= "dialog_book_select_buyed1day_message";
		}else{
			// ダイヤ購入.
			a_nNeedDia	= a_BooKData.PriceGet();
			if( p_nPurchaseType == -1 )
			{
				a_MsgKey	= "dialog_book_select_buyed_message_unlimited2";
			}
			else 
			{
				a_MsgKey	= "dialog_book_select_buyed_message";
			}
		}
		
		TNetwork.instance.Get( TNetwork.instance.book_purchase( a_BooKData.uid, p_nPurchaseType ), delegate(Results results)
		                      {
			// The purchase list, currency and item change only on response code 200; any other
			// code leaves everything unchanged here.
			if( results.resCode == 200 )
			{
				ResultBookUserPurchase	rbup	= results.Get<ResultBookUserPurchase>();
				
				// BookUser情報,
				ResultBookUserGet.Data	data	= ResultBookUserGet.Data.Create( rbup );
				// Adding the purchase to m_RU keeps this dialog's local purchase list in step with
				// the server.
				m_RU.purchases.Add( data );
				
				if( a_nNeedDia != 0){
					
					// 本購入したよ消費Dia.
					CommonUI.instance.header.Dia_Use( a_nNeedDia, true );
					// analytics: event(book, buy).
					AnalyzeHelper.instance.SendEvent( AnalyzeHelper.eScreen.BOOK, AnalyzeHelper.eAction.BUY_BOOK, "dia", a_BooKData.uid );
				}
				if( a_nNeedCoin != 0){
					
					// analytics: event(book, buy).
					CommonUI.instance.header.Coin_Use( a_nNeedCoin, true );
					AnalyzeHelper.instance.SendEvent( AnalyzeHelper.eScreen.BOOK, AnalyzeHelper.eAction.BUY_BOOK, "coin", a_BooKData.uid );
				}
				
				// 購入時.
				SoundHelper.instance.SePlay(SoundHelper.eNo.se_item_buysell);
				// The item's buttons are updated with the purchase type and the server's expiry
				// date.
				p_Item.ButtonUpdate( true, p_nPurchaseType, rbup.purchase.expire_date );
				
				string a_Msg = string.Format( Localization.Get( a_MsgKey ), a_BooKData.title );
				DialogHelper.Create(null, a_Msg, Dialog.eType.OK, false, null, (Dialog dialog__, string tag__) =>
				                    {dialog__.Close();
					CommonUI.instance.header.DrawUpdate();
				}).Open();
				
			}
		}, false);
	}
	/// <summary>
	/// destroy.
	/// </summary>
	private void OnDestroy()
	{
		
	}
	
	/// <summary>
	/// Start.
	/// </summary>
	/// <returns>コルーチン.</returns>
	private IEnumerator Start()
	{
		
		// Results are cleared so that BookInit hides the title if it runs before the data arrives.
		m_RB = null;
		m_RU = null;
		bool a_bWait = true;
		// A single request fetches both the catalog and the user data. On success BookInit uses
		// m_BookName, which Init already set during Create.
		TNetwork.instance.Get(TNetwork.instance.book_get(), TNetwork.instance.book_user_get(),  delegate(Results results)
		                      {
			if ( results.resCode == 200 )
			{
				m_RB = results.Get<ResultBookGet>();
				m_RU = results.Get<ResultBookUserGet>();
				BookInit(m_BookName);
				a_bWait = false;
			}
			else
			{
				// 取得失敗.
				m_Del( this, eClose );
			}
			
		} ,false );
		while(a_bWait)
		{
			yield return 0;
		}
		
		// After the data arrives, the coroutine waits until the dialog reports itself opened.
		while (m_bOpened == false ){
			yield return 0;
		}
		
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		
	}
}
