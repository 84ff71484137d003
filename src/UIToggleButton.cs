/*
 * Adds a two-state value to the button that flips on every fire and shows only the matching entry
 * of toggleObjects.
 */
using UnityEngine;

/// <summary>
/// 押すたびに toggleValue が 0/1 で切り替わるボタン。toggleObjects[toggleValue] だけを表示する。
/// </summary>
public class UIToggleButton : UIButtonTween
{
	public GameObject[] toggleObjects;
	private int m_nToggleValue = 0;

	public int toggleValue
	{
		get { return m_nToggleValue; }
		set {
			m_nToggleValue = value;
			if( toggleObjects == null ){ return; }
			for( int i = 0; i < toggleObjects.Length; i++ ){
				// A value outside the array's range hides every object.
				if( toggleObjects[i] != null ){ toggleObjects[i].SetActive( i == value ); }
			}
		}
	}

	protected override void Fire()
	{
		// Flipped before base.Fire so the handler reads the new value; any non-zero value flips to
		// 0.
		toggleValue = ( m_nToggleValue == 0 ) ? 1 : 0;
		base.Fire();
	}
}
