/*
 * Holds a title label and a message label for callers to fill; Start clears both, so text set
 * before Start is wiped.
 */
using UnityEngine;

/// TIPS表示クラス
public class TipsDraw : MonoBehaviour
{
	public	UILabel	titleLabel;
	public	UILabel	messageLabel;

	// タイトルのセット
	public	void	TitleSet( string p_Str )
	{
		titleLabel.text	= p_Str;
	}

	// メッセージのセット
	public	void	MessageSet( string p_Str )
	{
		messageLabel.text	= p_Str;
	}

	void Start()
	{
		TitleSet( null );
		MessageSet( null );
	}

	void Update()
	{
	}
}
