/*
 * Places a screen-sized BoxCollider under a parent. Update re-enables or disables it every frame
 * from its own disabled flag or, for the registered instance only, from the global isDisable flag.
 */
using UnityEngine;

/// <summary>
/// 画面全体を覆うコライダーでタッチを遮る。instance は isDisable で、それ以外は disabled で遮る。
/// </summary>
public class TouchDisable : MonoBehaviour
{
	private static TouchDisable s_Instance = null;
	private static bool s_bDisable = false;

	public bool disabled = false;
	private BoxCollider m_Collider;

	public static TouchDisable instance
	{
		get { return s_Instance; }
	}
	public static bool isDisable
	{
		get { return s_bDisable; }
		set { s_bDisable = value; }
	}

	public static TouchDisable Create( Transform p_Parent, bool p_bDisabled = false, bool p_bInstance = true )
	{
		TouchDisable td = new GameObject( "TouchDisable" ).AddComponent<TouchDisable>();
		GameUtils.AttachChild( p_Parent.gameObject, td.gameObject );
		Vector2 size = GameUtils.ScreenSize();
		td.m_Collider = td.gameObject.AddComponent<BoxCollider>();
		td.m_Collider.size = new Vector3( size.x, size.y, 1 );
		td.disabled = p_bDisabled;
		// A later Create with p_bInstance replaces the registered object; the older one then
		// follows only its own disabled flag.
		if( p_bInstance ){
			s_Instance = td;
		}
		// Sets the collider state at once instead of waiting for the first frame's Update.
		td.Update();
		return td;
	}

	void Update()
	{
		m_Collider.enabled = disabled || ( s_Instance == this && s_bDisable );
	}

	void OnDestroy()
	{
		// Clears the registration only if this object still holds it, so destroying a replaced
		// object leaves the newer instance in place.
		if( s_Instance == this ){
			s_Instance = null;
		}
	}
}
