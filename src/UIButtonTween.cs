/*
 * Extends the NGUI button with click dispatch by method name, an optional click delay, long press,
 * per-button values and gating shared by all buttons. A click must pass isClickable and the
 * once-until-cleared guard in OnClick; it then fires at once or after delay seconds. Fire calls
 * the target method through reflection, then the base click handling, then a one-shot sub event.
 * All buttons share the disable-all flag, the click guard, the delayed-click count and a mask list
 * that, when not empty, limits clicks to its members.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

/// <summary>
/// ゲーム共通ボタン。クリックで onClickEventSet で指定した対象のメソッドを名前で呼ぶ（引数は押されたボタン）。
/// </summary>
public class UIButtonTween : UIButton
{
	private const float c_LongPressTime = 0.5f;		// 長押し判定時間

	private static bool s_bDisableAll = false;		// 全ボタン無効
	/// <summary>
	/// Set by the first accepted click and never cleared in this class; until clearOnClick runs,
	/// every further click on any button is ignored.
	/// </summary>
	private static bool s_bOnClick = false;			// このフレームで押された
	private static int s_nDelayCount = 0;			// 遅延中のクリック数
	private static List<UIButtonTween> s_MaskTargets = new List<UIButtonTween>();	// 空でなければこれ以外は押せない
	private static bool s_bMaskIgnore = false;

	public float delay = 0;							// クリックからハンドラ呼び出しまでの秒数
	public object objValue;

	[SerializeField] private MonoBehaviour m_Target;
	[SerializeField] private string m_Method;
	private Action m_SubEvent;
	private MonoBehaviour m_LongPressTarget;
	private string m_LongPressMethod;
	/// <summary>
	/// Seconds the button has been held, for long-press timing; -1 means no press is being timed.
	/// </summary>
	private float m_fPressTime = -1;
	private bool m_bForceDisable = false;
	private bool m_bEnableIdle = false;
	private Color m_DisableColor = Color.gray;

	public static bool disableAll
	{
		get { return s_bDisableAll; }
		set { s_bDisableAll = value; }
	}
	public static bool isBusy
	{
		get { return s_bOnClick || s_nDelayCount > 0; }
	}
	public static void clearOnClick()
	{
		s_bOnClick = false;
	}

	public static void MaskTarget_Add( UIButtonTween p_Button )
	{
		if( p_Button != null && !s_MaskTargets.Contains( p_Button ) ){ s_MaskTargets.Add( p_Button ); }
	}
	public static void MaskTarget_Add( UIButtonTween[] p_Buttons )
	{
		foreach( UIButtonTween bt in p_Buttons ){ MaskTarget_Add( bt ); }
	}
	public static void MaskTarget_Remove( UIButtonTween p_Button )
	{
		s_MaskTargets.Remove( p_Button );
	}
	public static void MaskTarget_Remove( UIButtonTween[] p_Buttons )
	{
		foreach( UIButtonTween bt in p_Buttons ){ s_MaskTargets.Remove( bt ); }
	}
	public static void MaskTarget_Clear()
	{
		s_MaskTargets.Clear();
	}
	public static void MaskTarget_Ignore( bool p_bIgnore )
	{
		s_bMaskIgnore = p_bIgnore;
	}

	public UIButton uiButton
	{
		get { return this; }
	}
	public GeneralData generalData
	{
		get {
			GeneralData data = GetComponent<GeneralData>();
			// Added on first access so that stringValue and intValue always have storage.
			if( data == null ){ data = gameObject.AddComponent<GeneralData>(); }
			return data;
		}
	}
	public string stringValue
	{
		get { return generalData.stringValue; }
		set { generalData.stringValue = value; }
	}
	public int intValue
	{
		get { return generalData.intValue; }
		set { generalData.intValue = value; }
	}

	// 待機中の呼吸アニメ
	public bool enableIdle
	{
		get { return m_bEnableIdle; }
		set {
			m_bEnableIdle = value;
			TweenScale ts = GetComponent<TweenScale>();
			if( value ){
				// Starts a 0.6-second ping-pong between the current scale and a scale 5% larger.
				// Turning it off restores the tween's starting scale.
				ts = TweenScale.Begin( gameObject, 0.6f, transform.localScale * 1.05f );
				ts.from = transform.localScale;
				ts.style = UITweener.Style.PingPong;
			}
			else if( ts != null ){
				ts.enabled = false;
				transform.localScale = ts.from;
			}
		}
	}

	public void onClickEventSet( MonoBehaviour p_Target, string p_Method, string p_Tag, int p_nValue = 0 )
	{
		m_Target = p_Target;
		m_Method = p_Method;
		stringValue = p_Tag;
		intValue = p_nValue;
	}
	/// <summary>
	/// Unlike the int overload, this one leaves intValue unchanged.
	/// </summary>
	public void onClickEventSet( MonoBehaviour p_Target, string p_Method, string p_Tag, object p_Value )
	{
		m_Target = p_Target;
		m_Method = p_Method;
		stringValue = p_Tag;
		objValue = p_Value;
	}
	// 次のクリック時に一度だけ呼ばれる
	public void onClickSubEventSet( Action p_Event )
	{
		m_SubEvent = p_Event;
	}
	public void onLongPressEventSet( MonoBehaviour p_Target, string p_Method, string p_Tag, int p_nValue = 0 )
	{
		m_LongPressTarget = p_Target;
		m_LongPressMethod = p_Method;
		// Shares stringValue and intValue with the click event, so whichever setter runs last
		// decides what both handlers read.
		stringValue = p_Tag;
		intValue = p_nValue;
	}

	public void forceDisable( bool p_bKeepColor = false )
	{
		m_bForceDisable = true;
		// Only the flag and the colour change here; isClickable reads the flag to block clicks.
		if( !p_bKeepColor ){ ColorApply( m_DisableColor ); }
	}
	public void forceEnable()
	{
		m_bForceDisable = false;
		// Resetting to Normal immediately re-applies the normal state's look over the disable
		// colour.
		SetState( State.Normal, true );
	}

	public void buttonBgSpSet( string p_SpriteName )
	{
		UISprite sp = GameUtils.FindComponentByObjectName<UISprite>( gameObject, "Background" );
		if( sp != null ){ sp.spriteName = p_SpriteName; }
		normalSprite = p_SpriteName;
	}
	public void buttonLabelSpSet( string p_SpriteName, bool p_bPixelPerfect )
	{
		UISprite sp = GameUtils.FindComponentByObjectName<UISprite>( gameObject, "LabelSp" );
		if( sp == null ){ return; }
		sp.spriteName = p_SpriteName;
		if( p_bPixelPerfect ){ sp.MakePixelPerfect(); }
	}
	public void buttonLabelTextSet( string p_Text )
	{
		UILabel label = GameUtils.FindComponentByObjectName<UILabel>( gameObject, "Label" );
		if( label != null ){ label.text = p_Text; }
	}
	public void buttonLabelSpColorSet( Color p_Color )
	{
		UISprite sp = GameUtils.FindComponentByObjectName<UISprite>( gameObject, "LabelSp" );
		if( sp != null ){ sp.color = p_Color; }
	}
	public void buttonColorSet( Color p_Color )
	{
		defaultColor = p_Color;
		ColorApply( p_Color );
	}
	public void buttonDisableColorSet( Color p_Color )
	{
		m_DisableColor = p_Color;
	}

	private void ColorApply( Color p_Color )
	{
		// Colours the tween target's widget; without a tween target, nothing changes.
		UIWidget w = ( tweenTarget != null ) ? tweenTarget.GetComponent<UIWidget>() : null;
		if( w != null ){ w.color = p_Color; }
	}

	// 押せる状態か
	private bool isClickable()
	{
		if( !enabled || !isEnabled || m_bForceDisable || s_bDisableAll ){ return false; }
		// When the mask list is not empty, only listed buttons pass, unless
		// MaskTarget_Ignore(true) is in effect.
		if( !s_bMaskIgnore && s_MaskTargets.Count > 0 && !s_MaskTargets.Contains( this ) ){ return false; }
		return true;
	}

	protected override void OnPress( bool p_bPressed )
	{
		base.OnPress( p_bPressed );
		// The long-press timer starts only when a press begins on a clickable button; a release or
		// an unclickable press stops it.
		m_fPressTime = ( p_bPressed && isClickable() ) ? 0 : -1;
	}
	// ButtonProxy からの押下通知
	void OnPressForce( bool p_bPressed )
	{
		// Read before OnPress resets the timer, so a release after a clickable press becomes a
		// click. A long press that has already fired has reset the timer, so its release sends no
		// click.
		bool bWasPressed = m_fPressTime >= 0;
		OnPress( p_bPressed );
		if( !p_bPressed && bWasPressed ){ OnClick(); }
	}

	void Update()
	{
		if( m_fPressTime < 0 || m_LongPressTarget == null ){ return; }
		// Uses scaled time, so the hold does not advance while Time.timeScale is 0. Reaching 0.5
		// seconds fires the long-press handler once and stops the timer.
		m_fPressTime += Time.deltaTime;
		if( m_fPressTime >= c_LongPressTime ){
			m_fPressTime = -1;
			EventInvoke( m_LongPressTarget, m_LongPressMethod );
		}
	}

	protected override void OnClick()
	{
		// Stops long-press timing so that a tap which was released does not later count as held.
		m_fPressTime = -1;
		// 同一フレームでの多重押し防止
		if( !isClickable() || s_bOnClick ){ return; }
		s_bOnClick = true;
		if( delay > 0 ){
			StartCoroutine( DelayFire() );
		}
		else{
			Fire();
		}
	}
	IEnumerator DelayFire()
	{
		// The count keeps isBusy true while the delay runs.
		s_nDelayCount++;
		yield return new WaitForSeconds( delay );
		s_nDelayCount--;
		Fire();
	}

	protected virtual void Fire()
	{
		// The order is the named handler, then the base click handling, then the sub event.
		EventInvoke( m_Target, m_Method );
		base.OnClick();
		if( m_SubEvent != null ){
			// Cleared before the call, so a handler that sets a new sub event keeps it for the
			// next click.
			Action a_Event = m_SubEvent;
			m_SubEvent = null;
			a_Event();
		}
	}

	// 対象のメソッドを名前で呼ぶ（引数なし、またはこのボタン）
	private void EventInvoke( MonoBehaviour p_Target, string p_Method )
	{
		if( p_Target == null || string.IsNullOrEmpty( p_Method ) ){ return; }
		// Walks from the target's own type up through its base types with DeclaredOnly, so a
		// method declared in a derived class is found before a same-named one in a base class. A
		// method qualifies if it has no parameters or one parameter that accepts this button's
		// runtime type, such as UIButtonTween or UIButton; the first match is called.
		for( Type t = p_Target.GetType(); t != null; t = t.BaseType ){
			foreach( MethodInfo m in t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) ){
				if( m.Name != p_Method ){ continue; }
				ParameterInfo[] ps = m.GetParameters();
				if( ps.Length > 1 || ( ps.Length == 1 && !ps[0].ParameterType.IsAssignableFrom( GetType() ) ) ){ continue; }
				try{
					m.Invoke( p_Target, ps.Length == 0 ? null : new object[]{ this } );
				}
				catch( TargetInvocationException e ){
					// Rethrows the handler's own exception with its original stack trace instead
					// of the reflection wrapper.
					ExceptionDispatchInfo.Capture( e.InnerException ).Throw();
				}
				return;
			}
		}
		Debug.LogError( "UIButtonTween: " + p_Target.GetType().Name + "." + p_Method + " not found" );
	}
}
