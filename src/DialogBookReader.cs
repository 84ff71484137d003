/*
 * Shows a book one page at a time inside a dialog, streaming each page as an encrypted file and
 * drawing it on a zoomable texture. Create loads the prefab inactive and calls Init, which stores
 * the book, builds the list of readable pages and sets the button ids. Start then runs once the
 * dialog is activated: it opens the start page and launches two endless coroutines, one toggling
 * the loading label and one keeping only the current page's texture cached. LateUpdate turns
 * touches into tap-to-toggle UI, pinch zoom about the finger midpoint and swipe paging. Swipes,
 * page buttons and the slider all route through PageChange, which resets the view and calls
 * ApplyTexture and FitPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using obvitro.network;
using UnityEngine;

/// <summary>
/// m_nPageNo is an index into m_Pages, which holds book page numbers; the label, slider and cache
/// keys all use the index.
/// </summary>
public class DialogBookReader : Dialog
{
	private const string eTAG = "DialogBookReader";

	public UITexture texture;
	public UIPanel uiPanel;
	public UILabel pageLabel;
	public UISlider pageSlider;

	/// <summary>
	/// True when every page is readable; otherwise only the free pages are listed.
	/// </summary>
	private bool							m_bCanReadAllPages;

	private obvitro.network.ResultBookGet.Book	m_BookData;
	
	private BoxCollider						m_TexCollider;

	private bool 							m_bDrawUI;

	/// <summary>
	/// m_bAutoCache asks the cache loop to keep going, while m_bAutoCacheRunning reports whether
	/// that loop is alive, so onDragFinished does not start a second copy.
	/// </summary>
	private bool							m_bAutoCache;
	private bool							m_bAutoCacheRunning;
	/// <summary>
	/// Decoded page textures keyed by index in m_Pages; after each pass of AutoCache_Exec it holds
	/// at most the current page.
	/// </summary>
	private Dictionary<int, Texture2D>		m_TexCache;

	private bool							m_bTouching;
	/// <summary>
	/// Scale in effect when a pinch starts, set by FitPage and committed when all fingers lift;
	/// m_TouchLastScale is the scale applied on the latest frame.
	/// </summary>
	private float							m_TouchScale;
	private float							m_TouchLastScale;
	/// <summary>
	/// Finger distance and midpoint captured at pinch start; the midpoint stays fixed while the
	/// pinch lasts.
	/// </summary>
	private float							m_TouchDist;
	private Vector2							m_TouchCenter;
	private Vector2							m_TouchPos0;
	private Vector2							m_TouchPos1;
	
	private bool 							m_bScrolling;
	private int 							m_nPageNo;
	/// <summary>
	/// When set, LateUpdate refits the page once and clears it.
	/// </summary>
	private bool 							m_bFit;

	/// <summary>
	/// Set by PageChange to keep the scroll view disabled until every finger has lifted, so the
	/// swipe that turned the page cannot also drag the new one.
	/// </summary>
	private bool							m_bPageChanging;
	private bool							m_bScrollTweening;
	private List<int>						m_Pages;
	private string							m_BaseBookUrl;
	private bool							m_bFirstPage;

	private string							m_PrevButton;
	private string							m_NextButton;


	/// <summary>
	/// Pinch zoom is clamped to this range, from half to double size.
	/// </summary>
	private static float c_ScaleMax = 2f;
	private static float c_ScaleMin = 0.5f;

	public static DialogBookReader Create(	obvitro.network.ResultBookGet.Book p_BookData, 
											string p_bBaseBookUrl,
											bool p_bCalReadAllPages,
											Transform parent, onDialogButtonDidPush del)
	{
		DialogBookReader dialog = ResourceManager.PrefabLoadAndInstantiate<DialogBookReader>( "Book/DialogBookReader" );
		dialog.AttachParent( parent );
		// The dialog stays inactive, so Start and OnEnable wait until the caller activates it,
		// after Init has filled in the book data.
		dialog.gameObject.SetActive( false );
		dialog.Init(p_BookData, p_bBaseBookUrl, p_bCalReadAllPages, del);
		return dialog;
	}
	/// <summary>
	/// m_BookData must be set before ParseReadPage runs, since that method reads the page count
	/// from it.
	/// </summary>
	public void Init(obvitro.network.ResultBookGet.Book p_BookData, string p_bBaseBookUrl, bool p_bCalReadAllPages, onDialogButtonDidPush p_Del)
	{
		this.del			= p_Del;
		m_BaseBookUrl 		= p_bBaseBookUrl;
		m_BookData			= p_BookData;
		m_bCanReadAllPages 	= p_bCalReadAllPages;
		
		m_bDrawUI 			= false;

		m_TexCollider		= texture.GetComponent<BoxCollider>();

		m_TexCache			= new Dictionary<int, Texture2D>();

		pageSlider.fillDirection = UIProgressBar.FillDirection.LeftToRight;

		// These ids are compared against UIButtonTween.stringValue in onPageButtonDidPush.
		m_PrevButton 		= "left";
		m_NextButton 		= "right";

		m_Pages				= ParseReadPage( p_bCalReadAllPages );
		m_bFirstPage 		= true;

		TitleSet(p_BookData.title);
	}

	/// <summary>
	/// Pinch zoom needs multi-touch, so it is turned on while the dialog is shown and off again on
	/// disable.
	/// </summary>
	void OnEnable()
	{
		UICamera cam = GameUtils.FindChildRecursive(PanelManager.instance.transform, "Camera").GetComponent<UICamera>();
		if( cam != null ) {
			cam.allowMultiTouch = true;
		}
		Input.multiTouchEnabled = true;
	}
	void OnDisable()
	{
		UICamera cam = GameUtils.FindChildRecursive(PanelManager.instance.transform, "Camera").GetComponent<UICamera>();
		if( cam != null ) {
			cam.allowMultiTouch = false;
		}
		Input.multiTouchEnabled = false;
	}

	/// <summary>
	/// With full access, page_num 3 gives [1, 2, 3]; otherwise the list comes from parsing
	/// free_pages against the page count.
	/// </summary>
	public List<int> ParseReadPage( bool p_bCalReadAllPages )
	{
		List<int> p_Pages = new List<int>();

		if( p_bCalReadAllPages ) {
			for( int i=1 ; i<=m_BookData.page_num ; i++ ) {
				p_Pages.Add( i );
			}
		}
		else {
			p_Pages = GameUtils.ParseRange( m_BookData.free_pages, m_BookData.page_num );
		}
		
		return p_Pages;
	}

	// Use this for initialization
	IEnumerator Start () {
		base.Start();

		m_TouchScale = 1f;
		m_TouchLastScale = m_TouchScale;
		m_bTouching = false;
		m_bScrollTweening = false;

		pageSlider.onDragFinished = onDragFinished;

		// The page setup waits for the end of the first frame.
		yield return new WaitForEndOfFrame();

		m_nPageNo = m_BookData.start_page;
		PageChange( m_nPageNo, false );
		SliderChange( m_nPageNo );
		m_bFit = false;

		m_bDrawUI = true;
		// Cleared so the loading label shows until AutoCache_Exec delivers this page.
		texture.mainTexture = null;

		StartCoroutine( this.LoadingIcon_Exec() );

		AutoCache_Enable();
		StartCoroutine( this.AutoCache_Exec() );
	}

	void LateUpdate () {

		// While all fingers are still down after a page change, the rest of the gesture handling
		// is skipped.
		if( m_bPageChanging ) {
			if( Input.touchCount > 0 ) {
				return;
			}
			else {
				scrollView.enabled = true;
				m_bPageChanging = false;
			}
		}

		// 以下、ボストリの互換
		if( UICamera.lastHit.collider != m_TexCollider ) {
			return;	// 画像上でなければ何もしない
		}

		// タップでUIトグル
		if( m_bTouching == false && m_bScrolling == false && Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Ended ) {
			// A tap counts only when it ends with no pinch and no drag past 10 pixels; it fades
			// the UI panel in or out over 0.25 s.
			m_bDrawUI = !m_bDrawUI;

			if( m_bDrawUI ) {
				TweenAlpha.Begin(uiPanel.gameObject, 0.25f, 1f);
			}
			else {
				TweenAlpha.Begin(uiPanel.gameObject, 0.25f, 0f);
			}
		}

		// ピンチの拡大縮小をscaleに適用
		if( Input.touchCount >= 2 ) {

			if( m_bTouching == false ) {
				m_TouchPos0 = Input.touches[ 0 ].position;
				m_TouchPos1 = Input.touches[ 1 ].position;
				m_TouchDist = Vector2.Distance( m_TouchPos0, m_TouchPos1 );
				m_TouchCenter = (m_TouchPos0 + m_TouchPos1)/2f;
				m_bTouching = true;
				m_bScrolling = false;
			}
			
			m_TouchPos0 = Input.touches[ 0 ].position;
			m_TouchPos1 = Input.touches[ 1 ].position;
			float touchDist = Vector2.Distance( m_TouchPos0, m_TouchPos1 );
			// With a start distance of 200 px, now 300 px and m_TouchScale 1, the scale is 1.5; at
			// 500 px it would be 2.5, clamped to 2.
			float scale = m_TouchScale * (touchDist/m_TouchDist);
			if( scale > c_ScaleMax ) {
				scale = c_ScaleMax;
			}
			if( scale < c_ScaleMin ) {
				scale = c_ScaleMin;
			}

			Vector2 screenSize = new Vector2( Screen.width, Screen.height );		// 画面解像度
			Vector2 panelSize = scrollView.panel.GetViewSize();						// Panel表示サイズ
			Vector3 scrollPos = scrollView.transform.localPosition;					// スクロール位置
			Vector2 textureSize = new Vector2( texture.width, texture.height );		// Textureサイズ
			// Maps the pinch midpoint from screen pixels to panel coordinates centred on zero.
			// With a screen width of 1080, panel width 720 and touch x 810, the result is
			// (810-540)/540*360 = 180.
			Vector2 panelTouchPos = new Vector2(
				( m_TouchCenter.x - screenSize.x/2f ) / (screenSize.x/2f) * (panelSize.x/2f),
				( m_TouchCenter.y - screenSize.y/2f ) / (screenSize.y/2f) * (panelSize.y/2f) );
			TADebug.Log( eTAG, "TouchPos(Panel)         = " + panelTouchPos.ToString() );
			
			//タッチ位置のpanel中心からの差分をscaleで割る。positionなのでマイナス符号
			//つまり実際のタッチポジション
			float imgLocalTouchPosX = (panelTouchPos.x - scrollPos.x) / m_TouchLastScale;
			float imgLocalTouchPosY = (panelTouchPos.y - scrollPos.y) / m_TouchLastScale;
			
			// The image point under the fingers, taken at the scale used last frame.
			Vector2 imagePos = new Vector2( imgLocalTouchPosX, imgLocalTouchPosY );
			TADebug.Log( eTAG, "TouchPos(Img)         = " + imagePos.ToString() );
			
			//タッチポジション分描画位置をオフセット
			Vector3 pos = new Vector3(
				panelTouchPos.x - imagePos.x * scale ,
				panelTouchPos.y - imagePos.y * scale );
			
			// Shifts the view so that the same image point stays under the midpoint. At point 180
			// and scale 2 the view moves to 180-360 = -180, and -180+2*180 = 180.
			scrollView.transform.localPosition = pos;
			
			//スケール変更
			Vector3 localScale = new Vector3( scale, scale, 1f );
			texture.transform.localScale = localScale;
			
			//次に保存
			m_TouchLastScale = scale;
		}	// ピンチの拡大縮小をscaleに適用
		else if( Input.touchCount == 1 ) {

			if( Input.touches[0].phase == TouchPhase.Began ) {
				m_TouchPos0 = Input.touches[ 0 ].position;
				m_bScrolling = false;
			}

			float dist = Vector2.Distance( m_TouchPos0, Input.touches[ 0 ].position );
			// Movement past 10 pixels from the touch start marks a drag, which suppresses the tap
			// toggle.
			if( dist > 10 ) {
				m_bScrolling = true;
			}
		}
		else if( Input.touchCount == 0 ) {

			if( m_bTouching ) {
				m_bTouching = false;
				// Commits the pinch scale so the next pinch continues from it.
				m_TouchScale = m_TouchLastScale;
			}

			if( m_bScrolling ) {
				m_bScrolling = false;
			}
		}

		// Gesture以外のタッチ処理（左右スワイプ）
		if( scrollView.isDragging ) {
			Vector3 scrollPos = scrollView.transform.localPosition;
			Vector3 textureScale = texture.transform.localScale;
			Vector2 screenSize = GameUtils.ScreenSize();
			Vector2 textureSize = texture.localSize;
			
			float imgLeft = scrollPos.x - ( (textureSize.x/2f) * textureScale.x);
			float imgRight = scrollPos.x + ( (textureSize.x/2f) * textureScale.x);

			TADebug.Log( eTAG, "LR = " + (int)imgLeft + ", " + (int)imgRight );

			// Leaves the page when an image edge crosses the panel centre. With width 720, scale 1
			// and scroll x 400, the left edge is 40 > 0, so the previous page opens.
			if( imgLeft > 0f ) {
				TADebug.Log( eTAG, "PREV" );
				PagePrev();
			}
			else if( imgRight < 0f ) {
				TADebug.Log( eTAG, "NEXT" );
				PageNext();
			}
		}

		if( m_bFit ) {
			FitPage();
			m_bFit = false;
		}
	}

	void PagePrev()
	{
		if( m_nPageNo >= 1 ) {
			PageChange( m_nPageNo-1, true );
			SliderChange( m_nPageNo );
		}
	}
	void PageNext()
	{
		// Stops at the last index of m_Pages.
		if( m_nPageNo < m_Pages.Count-1 ) {
			PageChange( m_nPageNo+1, true );
			SliderChange( m_nPageNo );
		}
	}
	void PageChange( int p_nPageNo, bool p_bAnim )
	{
		int offset = p_nPageNo-m_nPageNo;
		m_nPageNo = p_nPageNo;

		// Shows the index as 1-based, so index 0 of 10 pages reads "1/10".
		pageLabel.text = string.Format( "{0}/{1}", m_nPageNo+1, m_Pages.Count );

		// The texture starts half a screen plus half its scaled width away, on the side given by
		// the sign of offset, and slides to the centre over 0.3 s.
		if( p_bAnim ) {
			Vector2 screenSize = GameUtils.ScreenSize();
			float posX = screenSize.x/2f + texture.width/2 * m_TouchScale;
			float pos = posX * offset;

			m_bScrollTweening = true;
			scrollView.transform.localPosition = Vector3.zero;
			texture.transform.localPosition = new Vector3( pos, 0f, 0f );
			TweenPosition tween = TweenPosition.Begin( texture.gameObject, 0.3f, Vector3.zero );
			tween.SetOnFinished( new EventDelegate(this, "onScrollEnd") );
		}
		else {
			scrollView.transform.localPosition = Vector3.zero;
		}

		m_bTouching = false;
		m_bScrolling = false;

		m_bPageChanging = true;
		scrollView.enabled = false;

		ApplyTexture();

		FitPage();
	}
	void onScrollEnd()
	{
		m_bScrollTweening = false;
	}
	void SliderChange( int p_nPageNo )
	{
		float value = PageToSlider( p_nPageNo );

		pageSlider.enabled = false;
		pageSlider.value = value;
		pageSlider.enabled = true;
	}

	/// <summary>
	/// Truncates the result, so with 10 pages a value of 0.55 gives 4.95, which becomes index 4.
	/// </summary>
	int SliderToPage( float p_fSliderValue )
	{
		int nPage = (int)(p_fSliderValue * (m_Pages.Count-1));
		
		return nPage;
	}
	
	/// <summary>
	/// The inverse of SliderToPage: index 4 of 10 pages gives 4/9 ≈ 0.444.
	/// </summary>
	float PageToSlider( int p_nPageNo )
	{
		float value = (float)p_nPageNo / (float)(m_Pages.Count-1);
		
		return value;
	}

	public void OnSliderChange( GameObject p_Sender )
	{
		TADebug.Log( eTAG, "OnSliderChange " + p_Sender.name );
		
		int pageNo = SliderToPage( pageSlider.value );
		PageChange( pageNo, false );
		
		// Caching is turned off while the slider moves, and onDragFinished starts it again.
		AutoCache_Disable();
	}
	
	/// <summary>
	/// Restarts caching after a slider drag, launching the loop only if it has already stopped.
	/// </summary>
	public void onDragFinished()
	{
		TADebug.Log( eTAG, "OnDragFinished " );

		AutoCache_Enable();
		if( m_bAutoCacheRunning == false ) {
			StartCoroutine( this.AutoCache_Exec() );
		}
	}
	
	private void AutoCache_Disable()
	{
		m_bAutoCache = false;
	}
	
	private void AutoCache_Enable()
	{
		m_bAutoCache = true;
	}
	
	/// <summary>
	/// Runs for the dialog's lifetime, showing messageLabel on any frame where no page texture is
	/// shown.
	/// </summary>
	private IEnumerator LoadingIcon_Exec()
	{
		while( true ) {
			if( texture.mainTexture == null ) {
				messageLabel.gameObject.SetActive( true );
			}
			else {
				messageLabel.gameObject.SetActive( false );
			}

			yield return 0;
		}
	}

	private IEnumerator AutoCache_Exec()
	{
		m_bAutoCacheRunning = true;
		while(true) {
			// 現在表示中のページのキャッシュがまだ無ければキャッシュする
			if( m_TexCache.ContainsKey( m_nPageNo ) == false ) {
				// The index is captured so a late download is filed under the page it was
				// requested for, even if the reader has moved on; the clean-up below then drops
				// it.
				int cachePage = m_nPageNo;
				bool downloading = true;

				Action<object> onLoaded = (object bytes) => {
					if( bytes != null ) {
						byte[] data = ByteEncrypt.DecryptByte( (byte[])bytes, "YOUR_BOOK_DECRYPT_KEY" );
						Texture2D texture = new Texture2D( 1, 1, TextureFormat.ARGB32, false, true );
						texture.LoadImage( data );
						m_TexCache.Add( cachePage, texture );
						ApplyTexture();
					}
					downloading = false;
				};

				// A book with no readable pages downloads nothing.
				if( m_Pages.Count == 0 ) {
					downloading = false;
				}
				else {
					// For bid 12 and page number 3 this yields base + "/p/12_3.dat".
					string url = m_BaseBookUrl+"/p/"+m_BookData.bid+"_"+m_Pages[m_nPageNo]+".dat";
					GameObject requestObj = DownloadManager.instance.CreateDLRequest( gameObject, url, true, onLoaded, false );

					// DownloadManager may return null; creation is retried every frame until a
					// request object exists.
					while( requestObj == null ) {
						requestObj = DownloadManager.instance.CreateDLRequest( gameObject, url, true, onLoaded, false );
						yield return 0;
					}
					DownloadManager.instance.EnqueueDownloadRequest( requestObj );

					// The onLoaded callback clears this flag on both success and a null result, so
					// the loop cannot stall here.
					while( downloading ) {
						yield return new WaitForEndOfFrame();
					}
					DownloadManager.instance.DestroyDLRequest( requestObj );
				}
			}

			// ページキャッシュ情報キーリストを作成
			List<int>	keys = new List<int>(m_TexCache.Keys);
			
			// 現在ページからキャッシュ情報を削除
			keys.Remove( m_nPageNo );
			
			// 残りページキャッシュ情報を削除
			foreach( int key in keys ) {
				Destroy( m_TexCache[key] );
				m_TexCache.Remove( key );
			}
			
			// The stop request is honoured only here, after a full pass, so a download in progress
			// always finishes first.
			if( m_bAutoCache == false ) {
				m_bAutoCacheRunning = false;
				break;
			}
			else {
				yield return 0;
			}
		}
	}
	
	void ApplyTexture()
	{
		if( m_TexCache.ContainsKey( m_nPageNo ) ) {
			if( texture.mainTexture != m_TexCache[m_nPageNo] ) {
				texture.mainTexture = m_TexCache[m_nPageNo];
			}

			// On the first shown page, the widget height is reshaped to the texture's aspect. A
			// 720x1000 widget showing a 1000x1500 image becomes 720x1080, and the size then stays
			// for later pages.
			if( m_bFirstPage ) {
				Vector2 localSize = texture.localSize;
				float imgRatio = localSize.y / localSize.x;
				float texRatio = (float)texture.mainTexture.height / (float)texture.mainTexture.width;
				if( imgRatio != texRatio ) {
					localSize.y = texture.width * texRatio;
					texture.SetDimensions( (int)localSize.x, (int)localSize.y );
				}

				FitPage();
				m_bFirstPage = false;
			}
		}
		else {
			// With no cached texture, the page is blanked and the loading label appears.
			texture.mainTexture = null;
		}
	}

	public void onPageButtonDidPush( UIButtonTween p_Sender )
	{
		TADebug.Log( eTAG, "onPageButtonDidPush " + p_Sender.name );

		int nPage = m_nPageNo;

		if( p_Sender.stringValue == m_PrevButton ) {
			if( m_nPageNo >= 1 ) {
				nPage--;
				PageChange( nPage, false );
				SliderChange( nPage );
			}
		}
		else if( p_Sender.stringValue == m_NextButton ) {
			if( m_nPageNo < m_Pages.Count-1 ) {
				nPage++;
				PageChange( nPage, false );
				SliderChange( nPage );
			}
		}
	}

	private void FitPage()
	{
		Vector2 screenSize = GameUtils.ScreenSize();
		if( m_bDrawUI ) {
			// Reserves 140 units for the page UI while it is visible.
			screenSize.y -= 140;	// UIの高さ分
		}
		float xScale = screenSize.x / texture.width;
		float yScale = screenSize.y / texture.height;
		// Takes the smaller ratio so the whole page fits. A 1080x1780 area with a 720x1080 page
		// gives 1.5 and about 1.648, so the scale is 1.5.
		float scale = xScale < yScale ? xScale : yScale;

		scrollView.transform.localPosition = Vector3.zero;
		Vector3 localScale = new Vector3( scale, scale, 1f );
		texture.transform.localScale = localScale;

		// Both touch scales are reset so the next pinch starts from the fitted size.
		m_TouchScale = scale;
		m_TouchLastScale = scale;
	}
}
