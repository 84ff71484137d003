/*
 * Forwards animation events to one static event so script code can react to SE requests and
 * animator triggers. The component and its GameObject are passed along so listeners can tell which
 * animated object sent the event.
 */
using UnityEngine;

/// <summary>
/// アニメーションイベントを受けて onScriptEventCallback でスクリプト側へ知らせる
/// </summary>
public class TAAnimatorEvent : MonoBehaviour
{
	public delegate void OnScriptEvent( TAAnimatorEvent p_AnimEvent, GameObject p_Sender, TAScriptManager.eScriptEvent p_Event, object p_Param );
	public static event OnScriptEvent onScriptEventCallback;

	// アニメーションイベントから呼ばれる
	public void SePlay( string p_Name )
	{
		Send( TAScriptManager.eScriptEvent.SePlay, p_Name );
	}
	public void AnimTrigger( string p_Trigger )
	{
		Send( TAScriptManager.eScriptEvent.AnimTrigger, p_Trigger );
	}

	/// <summary>
	/// With no subscriber, the event is dropped.
	/// </summary>
	private void Send( TAScriptManager.eScriptEvent p_Event, object p_Param )
	{
		if( onScriptEventCallback != null ){
			onScriptEventCallback( this, gameObject, p_Event, p_Param );
		}
	}
}
