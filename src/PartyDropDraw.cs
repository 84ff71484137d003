using UnityEngine;

/// <summary>
/// パーティドラッグ＆ドロップ ページ切り替え描画.
/// </summary>
public class PartyDropDraw : MonoBehaviour
{
	public UIButtonTween	prevButton;	//!< 前のページボタン.
	public UIButtonTween	nextButton;	//!< 次のページボタン.
	public UILabel			pageNumLabel;//!< 現在のページ. 表記は「ページ」ではなく「/」で表記となった。

	int						m_nPageNo;
	int						m_nPageMax;

	/// <summary>
	/// パーティドロップ PageControl初期化
	/// </summary>
	/// <param name="p_nCurrentPageNo">(パーティ)現在のページNo.</param>
	/// <param name="p_nPageMax">(アルバム)ページの最大値.</param>
	public void Page_Set( int p_nCurrentPageNo, int p_nPageMax )
		{
		// Pages are 0-based, and m_nPageMax is the last valid index, not a count.
		this.m_nPageNo = p_nCurrentPageNo;
		this.m_nPageMax = p_nPageMax;
		// Only Page_Set refreshes the label; Page_Add changes the number without redrawing.
		this.PageNo_Update( );
	}
	///	現在のページNo.を返す.
	public int Page_Get( ) { return this.m_nPageNo; }
	/// 前のページに移動.
	public bool Page_Prev( ) { return Page_Add(-1); }
	/// 次のページに移動.
	public bool Page_Next( ) { return Page_Add(1); }
	/// ページを加算減算.
	public bool Page_Add(int p_nAdd){
		int	a_nPageNo = this.m_nPageNo;
		this.m_nPageNo += p_nAdd;
		// Clamps to 0..m_nPageMax; the return value is false when the move was blocked at either
		// end.
		if( this.m_nPageNo < 0 ) { this.m_nPageNo = 0; }
		if( this.m_nPageNo > m_nPageMax ) { this.m_nPageNo = m_nPageMax; }
		return ( a_nPageNo != this.m_nPageNo);
	}
	
	/// パーティページ情報を更新
	private void PageNo_Update( )
		{
		// Shown 1-based, e.g. page 0 of max 2 reads "1/3".
		this.pageNumLabel.text = string.Format( "{0}/{1}", this.m_nPageNo + 1, this.m_nPageMax + 1 );
	}
		
	// Use this for initialization
	void Start( )
	{
	}
		
	// Update is called once per frame
	void Update( )
	{

	}
}
