/*
 * Shows a selection frame whose sprite pulses in alpha while visible and is hidden otherwise; the
 * visible flag is stored and applied again on each enable, and disabling the component always
 * hides the frame.
 */
using UnityEngine;

/// 選択枠表示クラス
public class SelectFrameDraw : MonoBehaviour
{
	public	UIWidget	sprite;

	private TweenAlpha	tweenAlpha;

	/// TAGの名前
	static private string	eTAG = "SelectFrameDraw";
	
	/// 表示のON/OFF
	private bool	m_bVisible;
	public	 bool	visible
	{
		get { return m_bVisible; }
		set
		{
			m_bVisible = value;
			TweenUpdate( m_bVisible );
		}
	}

	/// 有効時の処理
	void OnEnable()
	{
		TweenUpdate( m_bVisible );
	}
	
	/// 無効時の処理
	void OnDisable()
	{
		TweenUpdate( false );
	}

	// 初期化
	void Awake()
	{
		// スプライトの空チェック
		if( sprite == null )
		{
			sprite = GetComponent< UIWidget >();
			if( sprite == null )
			{
				TADebug.LogError( eTAG, "sprite is null" );
				// Without a widget the component removes itself, since TweenUpdate needs both
				// sprite and tweenAlpha.
				Destroy( this );
				return;
			}
		}

		// 描画要素の初期化
		tweenAlpha = GetComponent< TweenAlpha >();
		if( tweenAlpha == null )
		{
			// The default tween ping-pongs alpha between 1 and 0.75 over 0.2 s, linearly, and
			// starts disabled.
			tweenAlpha = sprite.gameObject.AddComponent< TweenAlpha >();
			tweenAlpha.enabled	= false;
			tweenAlpha.from		= 1.0f;
			tweenAlpha.to		= 0.75f;
			tweenAlpha.duration	= 0.2f;
			tweenAlpha.method	= UITweener.Method.Linear;
			tweenAlpha.style	= UITweener.Style.PingPong;
		}

		TweenUpdate( false );
	}

	// 更新
	void Update ()
	{
	}

	public	void TweenUpdate( bool p_bEnabled )
	{
		if( p_bEnabled )
		{
			sprite.enabled	= true;
			// Resetting before playing makes each show start again from full alpha.
			tweenAlpha.ResetToBeginning();
			tweenAlpha.PlayForward();
			tweenAlpha.enabled	= true;
		}
		else
		{
			sprite.enabled	= false;
			tweenAlpha.enabled	= false;
		}
	}
}
