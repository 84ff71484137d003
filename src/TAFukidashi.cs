/*
 * Controls the script speech-bubble frame: background sprite and colour, height, the name tag, and
 * a skip button whose click is routed to a delegate supplied by the caller.
 */
using UnityEngine;
using System;

/// <summary>
/// スクリプトの吹き出し枠（背景・名前タグ・スキップボタン）
/// </summary>
public class TAFukidashi : MonoBehaviour
{
	public UIWidget fukiRoot;
	public UIWidget textArea;
	public UISprite bgSprite;
	public string[] bgSpriteNames;		// 吹き出しの種類ごとの背景
	public GameObject nameRoot;
	public UILabel nameLabel;
	public UISprite nameTagSprite;
	public UIButtonTween skipButton;

	private Action<UIButtonTween> m_SkipDel;

	public UIWidget AreaGet()
	{
		return textArea;
	}

	public void TypeChange( int p_nType )
	{
		// A type outside the range of bgSpriteNames leaves the current sprite unchanged.
		if( p_nType >= 0 && p_nType < bgSpriteNames.Length ){
			bgSprite.spriteName = bgSpriteNames[p_nType];
		}
	}

	public void BgColorSet( Color p_Color )
	{
		bgSprite.color = p_Color;
	}

	public void HeightSet( int p_nHeight )
	{
		fukiRoot.height = p_nHeight;
	}

	public void NameSet( string p_Name, Color p_TagColor )
	{
		NameVisible( true );
		nameLabel.text = p_Name;
		nameTagSprite.color = p_TagColor;
	}

	public void NameVisible( bool p_bVisible )
	{
		nameRoot.SetActive( p_bVisible );
	}

	public void SkipButtonEnable( Action<UIButtonTween> p_Del )
	{
		m_SkipDel = p_Del;
		skipButton.gameObject.SetActive( true );
		// The button finds onSkipButtonDidPush by name through reflection, so renaming that method
		// breaks skipping.
		skipButton.onClickEventSet( this, "onSkipButtonDidPush", "skip" );
	}

	public void SkipButtonDisable()
	{
		m_SkipDel = null;
		skipButton.gameObject.SetActive( false );
	}

	void onSkipButtonDidPush( UIButtonTween p_Sender )
	{
		// The null check covers a click that arrives after SkipButtonDisable has cleared the
		// delegate.
		if( m_SkipDel != null ){
			m_SkipDel( p_Sender );
		}
	}
}
