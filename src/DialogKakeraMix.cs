/*
 * Shows a dialog for merging selected cats into a kakera cat and plays a merge effect once the
 * merge is done. Create loads the prefab, attaches it and leaves it inactive, and Init seeds a
 * running rate with the kakera's own sp. Start builds the detail and list views, and each tap in
 * the list adds or removes that cat's sp through onCatDidSelect. The mix button is enabled only
 * while the rate reaches spMaxReal. Pressing it merges the kakera with the selected cats, then
 * MixEffect_Exec plays the effect, stores the result in mixedCat and reports "mixed" through the
 * callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// かけら合成ダイアログ.
/// </summary>
[System.Obsolete]
public class DialogKakeraMix : Dialog {

	/// <summary>
	/// Tag passed to TADebug.Log.
	/// </summary>
	static string eTAG = "DialogKakeraMix";

	#region "inspector"
	/// <summary>
	/// キャット詳細の付与場所.
	/// </summary>
    public UIWidget catDetailDrawRoot;

	/// <summary>
	/// メッセージの付与場所.
	/// </summary>
	public UIWidget messageDrawRoot;

	/// <summary>
	/// キャットリストの付与場所.
	/// </summary>
    public UIWidget catListDrawRoot;

	/// <summary>
	/// 合成情報の付与場所.
	/// </summary>
	public UIWidget mixInfoDrawRoot;

	/// <summary>
	/// ミックス率.
	/// </summary>
	public UILabel mixRateLabel;

	/// <summary>
	/// ミックス.
	/// </summary>
    public UIButtonTween mixButton;

	/// <summary>
	/// キャット詳細のプレファブ.
	/// </summary>
    public CatDetailDraw prefCatDetailDraw;

	/// <summary>
	/// キャットリストのプレファブ.
	/// </summary>
    public CatListDraw prefCatListDraw;

	/// <summary>
	/// 合成時の演出.
	/// </summary>
	public GameObject prefMixEffect;

	/// <summary>
	/// 合成演出用アイコンのプレファブ.
	/// </summary>
	public CatIconDraw prefCatIconDraw;
	#endregion

	#region "property"
	/// <summary>
	/// 合成されたキャット.
	/// </summary>
	public NCat mixedCat { get { return m_MixedCat; } }
	#endregion

	#region "field"
	/// <summary>
	/// キャット詳細.
	/// </summary>
	private CatDetailDraw m_CatDetailDraw;

	/// <summary>
	/// キャットリスト.
	/// </summary>
	private CatListDraw m_CatListDraw;

	/// <summary>
	/// かけら.
	/// </summary>
	private NCat m_NKakera;

	/// <summary>
	/// 合成されたキャット.
	/// </summary>
	private NCat m_MixedCat;

	/// <summary>
	/// 合成率.
	/// </summary>
	private int m_nMixRate;
	#endregion

	/// <summary>
	/// 複製する.
	/// </summary>
	/// <returns>The create.</returns>
	/// <param name="p_NCat">かけら.</param>
	/// <param name="p_Parent">Parent.</param>
	/// <param name="p_Del">Del.</param>
	public static DialogKakeraMix Create( NCat p_NCat, Transform p_Parent, Dialog.onDialogButtonDidPush p_Del )
	{
		DialogKakeraMix go = ResourceManager.PrefabLoadAndInstantiate<DialogKakeraMix>("Menu/DialogKakeraMix");
		
		go.AttachParent( p_Parent );
		// The dialog stays inactive here, but Init runs at once, so the kakera, callback and rate
		// are set before Start.
		go.gameObject.SetActive(false);
		
		go.Init( p_NCat, p_Del );
		return go;
	}


	/// <summary>
	/// 初期化処理.
	/// </summary>
	void Init( NCat p_NCat, Dialog.onDialogButtonDidPush p_Del )
	{
		del = p_Del;
		m_NKakera = p_NCat;
		// The rate starts at the kakera's own sp. With sp 30 and spMaxReal 100 the label reads "30
		// / 100", and the button stays disabled until the selected cats add at least 70.
		m_nMixRate = m_NKakera.sp;
		MixRateUpdate();
	}

	/// <summary>
	/// 初期化実行.
	/// </summary>
	IEnumerator Start()
	{
		// The detail and list views exist only after this wait. onCatDidSelect and
		// onMixbuttonDidPush use m_CatListDraw, so they depend on Start having passed this point.
		yield return new WaitForEndOfFrame();

		// キャット詳細.
		m_CatDetailDraw = Object.Instantiate<CatDetailDraw>( prefCatDetailDraw );
		// The detail view shows the kakera itself.
		m_CatDetailDraw.Init( m_NKakera, -1, -1, true );
		m_CatDetailDraw.detailRoot.SetActive( false ); // 必殺は表示しない
		m_CatDetailDraw.electionRoot.SetActive( false ); // 選挙は表示しない
		TANGUIUtil.DepthOffset( m_CatDetailDraw.gameObject, 8 );
		GameUtils.AttachChild( catDetailDrawRoot.gameObject, m_CatDetailDraw.gameObject, new Vector3( 0.0f, -188.0f, 0.0f ) );

		// キャットリスト.
		m_CatListDraw = Object.Instantiate<CatListDraw>( prefCatListDraw );
		// The list is built for this kakera and the player's info, and each tap is routed to
		// onCatDidSelect.
		m_CatListDraw.InitForKakera( m_NKakera, GameInfo.instance.myInfo, new System.Action<NCat>(onCatDidSelect) );
		m_CatListDraw.window.height = catListDrawRoot.height;
		// The list's scroll panel sits one above the dialog's own depth and sorting order, so it
		// draws over the dialog.
		m_CatListDraw.scrollView.panel.depth = panelDepth + 1;
		m_CatListDraw.scrollView.panel.sortingOrder = sortingOrder + 1;
		TANGUIUtil.DepthOffset( m_CatListDraw.gameObject, 8 );
		GameUtils.AttachChild( catListDrawRoot.gameObject, m_CatListDraw.gameObject );
	}

	/// <summary>
	/// キャットボタン押下.
	/// </summary>
	/// <param name="p_NCat">選択されたキャット.</param>
	void onCatDidSelect( NCat p_NCat )
	{
		TADebug.Log( eTAG, "onCatDidSelect " + p_NCat.uid );
		// The selection state is read before the toggle, and that state decides whether sp is
		// added or removed. For example, tapping an unselected cat with sp 20 takes the rate from
		// 30 to 50, and a second tap brings it back to 30.
		bool bSelecting = !p_NCat.tmpSelected;
		m_CatListDraw.Cat_ToggleSelect( p_NCat.tmpDrawIndex );
		
		if( bSelecting ) {
			m_nMixRate += p_NCat.sp;
		}
		else {
			m_nMixRate -= p_NCat.sp;
		}

		MixRateUpdate();
	}

	/// <summary>
	/// 合成率の更新.
	/// </summary>
	void MixRateUpdate()
	{
		mixRateLabel.text = string.Format( "{0} / {1}", m_nMixRate, m_NKakera.spMaxReal );
		// Equality counts, so a rate of exactly spMaxReal enables the button.
		if ( m_nMixRate >= m_NKakera.spMaxReal )
		{
			mixButton.forceEnable();
		}
		else
		{	
			mixButton.forceDisable();
		}
	}

	/// <summary>
	/// mix buttonが押下.
	/// </summary>
	public void onMixbuttonDidPush( UIButtonTween p_Sender )
	{
		// まぜる.
        List<NCat> arrMix = m_CatListDraw.Cat_SelectedListGet();
        // The kakera goes in at index 0, so Cat_Mix receives it first, followed by the selected
        // cats in list order.
        arrMix.Insert(0, m_NKakera);
        NCat new_cat = GameInfo.instance.myInfo.Cat_Mix(arrMix);

		// The merged cat is exposed through mixedCat only after the effect ends.
		StartCoroutine( MixEffect_Exec( new_cat ) );

	}

	/// <summary>
	/// 合成エフェクト
	/// </summary>
	IEnumerator MixEffect_Exec( NCat p_NCat )
	{
		// Touch input is blocked and the dialog is hidden for the whole effect.
		TouchDisable.isDisable = true;
		panel.alpha = 0.0f;

		FxDraw a_FX = FxDraw.Create( prefMixEffect, PanelManager.instance.alignmanHigh.alignCenter.transform, new Vector3( 0.0f, 0.0f, 0.0f ), 24 );
		Transform a_Obj1 = GameUtils.FindChildRecursive( a_FX.transform, "Null_01" );
		Transform a_Obj2 = GameUtils.FindChildRecursive( a_FX.transform, "Null_02" );

		// 変わる前.
		CatIconDraw a_IconDraw = Object.Instantiate<CatIconDraw>( prefCatIconDraw );
		// The icon under "Null_01" shows the merged cat, and the full image under "Null_02" is
		// filled only when the async load returns.
		a_IconDraw.Set( p_NCat.charID, p_NCat.charRank, 0, true );
		GameUtils.AttachChild( a_Obj1.gameObject, a_IconDraw.gameObject );

		// 変わったあと.
		GameObject a_FullImage = new GameObject();
		UITexture a_FullTex = a_FullImage.AddComponent<UITexture>();
		GameUtils.AttachChild( a_Obj2.gameObject, a_FullImage );

		HotdogResourceManager.CatImageTrim_LoadAsync(
			p_NCat.charID,
			p_NCat.charRank,
			p_NCat.isKakera,	// かけらの場合だけ画像パスが変わる
			( Texture2D tex,  Rect trim ) => {
				a_FullTex.mainTexture = tex;
				// The texture is assigned even when the load returns null. It is resized only when
				// a texture arrives.
				if( tex != null )
				{
					a_FullTex.MakePixelPerfect();
					a_FullTex.MarkAsChanged();
				}
			});

		// The effect lasts a fixed 10 seconds and does not depend on the image load finishing.
		yield return new WaitForSeconds( 10.0f );
		
		Object.Destroy( a_FX.gameObject );
		
		panel.alpha = 1.0f;
		TouchDisable.isDisable = false;

		
		// mixedCat is set before the callback, so the handler that receives "mixed" can read it.
		m_MixedCat = p_NCat;
		m_Del.Invoke( this, "mixed" );
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{

	}
}
