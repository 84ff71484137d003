/*
 * Wraps Input mouse-button queries in static methods that return false while the global isDisable
 * flag is set. The queries work whether or not Create has made the persistent object.
 */
using UnityEngine;

/// <summary>
/// 画面タッチの取得。isDisable の間は押されていないことにする。
/// </summary>
public class TouchPad : MonoBehaviour
{
	private static TouchPad s_Instance = null;
	private static bool s_bDisable = false;

	public static bool isDisable
	{
		get { return s_bDisable; }
		set { s_bDisable = value; }
	}

	public static TouchPad Create()
	{
		// Repeated calls return the object that already exists.
		if( s_Instance == null ){
			s_Instance = new GameObject( "TouchPad" ).AddComponent<TouchPad>();
			DontDestroyOnLoad( s_Instance.gameObject );
		}
		return s_Instance;
	}

	public static bool GetMouseButton( int p_nButton )
	{
		return !s_bDisable && Input.GetMouseButton( p_nButton );
	}
	public static bool GetMouseButtonDown( int p_nButton )
	{
		return !s_bDisable && Input.GetMouseButtonDown( p_nButton );
	}
	public static bool GetMouseButtonUp( int p_nButton )
	{
		return !s_bDisable && Input.GetMouseButtonUp( p_nButton );
	}
}
