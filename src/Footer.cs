/*
 * Bottom menu bar whose six buttons each move to a scene. Init maps the keys to their buttons,
 * binds the clicks and hides the bar. Open shows the bar and slides or snaps it to y 0. Close
 * slides or snaps it def.c_FooterHeight below that and then deactivates it. Pushing the button of
 * the scene already shown does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 画面下のメニューバー。各ボタンで対応するシーンへ移動する。閉じている間は非表示。
/// </summary>
public class Footer : MonoBehaviour
{
	[SerializeField]public UIButtonTween mapButton = null;		// マップ
	[SerializeField]public UIButtonTween barButton = null;		// バー
	[SerializeField]public UIButtonTween boxButton = null;		// お預かりボックス
	[SerializeField]public UIButtonTween itemButton = null;		// アイテム
	[SerializeField]public UIButtonTween gachaButton = null;	// ガチャ
	[SerializeField]public UIButtonTween shopButton = null;		// ショップ

	public Dictionary<string, UIButtonTween> buttons = new Dictionary<string, UIButtonTween>();

	/// <summary>
	/// Every key a button can report must be here, since onButtonDidPush indexes this dictionary
	/// directly and an unknown key throws KeyNotFoundException.
	/// </summary>
	private static Dictionary<string, defSystem.Scene> c_Scenes = new Dictionary<string, defSystem.Scene>(){
		{ "map",	defSystem.Scene.MAP },
		{ "bar",	defSystem.Scene.BAR },
		{ "box",	defSystem.Scene.SBOX },
		{ "item",	defSystem.Scene.ITEM },
		{ "gacha",	defSystem.Scene.GACHA },
		{ "shop",	defSystem.Scene.SHOP },
	};

	public void Init()
	{
		// Clearing first lets Init run again without Add throwing on duplicate keys.
		buttons.Clear();
		buttons.Add( "map", mapButton );
		buttons.Add( "bar", barButton );
		buttons.Add( "box", boxButton );
		buttons.Add( "item", itemButton );
		buttons.Add( "gacha", gachaButton );
		buttons.Add( "shop", shopButton );
		foreach( KeyValuePair<string, UIButtonTween> pair in buttons ){
			pair.Value.onClickEventSet( this, "onButtonDidPush", pair.Key );
		}
		//初期状態はClose
		Close( false );
	}

	public void Open( bool p_bAnim, bool p_bButtonDisable )
	{
		gameObject.SetActive( true );
		if( p_bAnim ){
			iTween.MoveTo( gameObject, iTween.Hash( "y", 0, "time", 0.5f, "islocal", true,
			                                                 "easetype", iTween.EaseType.easeOutBack ) );
		}
		else{
			Vector3 pos = transform.localPosition;
			pos.y = 0;
			transform.localPosition = pos;
		}
		// Open always sets the button state, so a disabled state from an earlier Open does not
		// carry over.
		ButtonEnable( !p_bButtonDisable );
	}

	public void Close( bool p_bAnim )
	{
		if( p_bAnim ){
			// iTween's oncomplete calls onFooterClosed, so the bar stays active until the slide
			// finishes.
			iTween.MoveTo( gameObject, iTween.Hash( "y", -def.c_FooterHeight, "time", 0.5f, "islocal", true,
			                                                 "easetype", iTween.EaseType.linear,
			                                                 "oncomplete", "onFooterClosed", "oncompletetarget", gameObject ) );
		}
		else{
			Vector3 pos = transform.localPosition;
			pos.y = -def.c_FooterHeight;
			transform.localPosition = pos;
			onFooterClosed();
		}
	}
	void onFooterClosed()
	{
		gameObject.SetActive( false );
	}

	//ボタン操作
	public void ButtonEnable( bool p_bEnable )
	{
		foreach( UIButtonTween bt in buttons.Values ){
			bt.enabled = p_bEnable;
			// Besides turning each button component on or off, disabled buttons are tinted gray.
			bt.buttonColorSet( p_bEnable ? Color.white : Color.gray );
		}
	}

	public void onButtonDidPush( UIButtonTween p_Sender )
	{
		defSystem.Scene next = c_Scenes[p_Sender.stringValue];
		if( next == GameSystem.currentSceneNo ){
			return;
		}
		SoundHelper.instance.SePlay( SoundHelper.eNo.se_ui_ok );
		// Only the map and bar scenes switch the background music; other scenes keep the current
		// track.
		if( next == defSystem.Scene.MAP ){
			SoundHelper.instance.BgmPlay_CrossFade( SoundHelper.eNo.bgm_parallelworld );
		}
		else if( next == defSystem.Scene.BAR ){
			SoundHelper.instance.BgmPlay_CrossFade( SoundHelper.eNo.bgm_bar );
		}
		GameSystem.SceneMove( next, ()=>{} );
	}
}
