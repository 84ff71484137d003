using System;
using UnityEngine;




/// <summary>
/// News item.
/// </summary>
public class DialogNewsItem : MonoBehaviour {

	/// <summary>
	/// バックグラウンド.
	/// </summary>
	public UISprite background;

	/// <summary>
	/// メッセージ.
	/// </summary>
	public UILabel messageLabel;

	/// <summary>
	/// ボタン.
	/// </summary>
	public UIButtonTween button;

	/// <summary>
	/// バナー付与場所.
	/// </summary>
	public GameObject iconRoot;

	/// <summary>
	/// ニュース直アクセスかどうか
	/// </summary>
	private bool m_bDirect;

	/// <summary>
	/// ニュース.
	/// </summary>
	private NNews m_News;

	/// <summary>
	/// ニュース.
	/// </summary>
	public NNews news { get { return m_News; } }

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init( NNews p_News, bool p_bReaded, bool p_isDirect )
	{
		m_News = p_News;

		// A literal backslash-backslash-n sequence in the title is turned into a real line break.
		string a_Message = m_News.title.Replace( "\\\\n", "\n" );

		string s_StartDate = null;
		string s_EndDate = null;
		string s_ModifyDate = null;
		// Zero in a date field means unset, and that date is then left out of the text.
		if( p_News.end_date != 0 )
		{
			var datetime = GameUtils.UnixTimeToDateTime(p_News.end_date);
			s_EndDate = datetime.ToString("yyyy/MM/dd");
		}

		if( p_News.start_date != 0 )
		{
			var datetime = GameUtils.UnixTimeToDateTime(p_News.start_date);
			s_StartDate = datetime.ToString("yyyy/MM/dd");
		}
		
		if( p_News.modify_date != 0 )
		{
			var datetime = GameUtils.UnixTimeToDateTime(p_News.modify_date);
			s_ModifyDate = datetime.ToString("yyyy/MM/dd");
		}


		string str;
		// 配信日の設定があったら.
		if( s_StartDate != null && s_EndDate != null ) {
			str = string.Format( "{0}\n\n[80F0F0]{1}　～　{2}[-]", a_Message, s_StartDate,  s_EndDate );
		}
		else if( s_StartDate != null ) {
			str = string.Format( "{0}\n\n[80F0F0]{1}～[-]", a_Message, s_StartDate );
		}
		else if( s_EndDate != null ) {
			str = string.Format( "{0}\n\n[80F0F0]～{1}[-]", a_Message, s_EndDate );
		}
		else {
			str = string.Format( "{0}\n\n[80F0F0]{1}[-]", a_Message, s_ModifyDate );
		}

		messageLabel.text = str;
		m_bDirect = p_isDirect;
		
		
		BackgroundSet( p_bReaded );
	}

	/// <summary>
	/// 既読.
	/// </summary>
	/// <param name="p_bDark">If set to <c>true</c> 既読表示.</param>
	void BackgroundSet( bool p_bDark )
	{
		string s_Sprite;
		// A read item always gets the dark sprite, and the direct-target colour shows only while
		// the item is unread.
		if(p_bDark) {
			s_Sprite = "ui_wind06_1";
		}else{
			if( m_bDirect )
				s_Sprite = "ui_wind06_3";
			else
				s_Sprite = "ui_wind06_2";
		}
		
		background.spriteName = s_Sprite;
	}
	
	/// <summary>
	/// 既読の設定.
	/// </summary>
	public void Readed( bool p_bReaded )
	{
		// m_bDirect was set in Init, so the background keeps its direct-target colour when the
		// read state changes.
		BackgroundSet( p_bReaded );
	}
	
	/// <summary>
	/// 初期化実行.
	/// </summary>
	void Start()
	{
		
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		
	}
}
