/*
 * Each setter stores its value and redraws. The label shows "!" or the number, and the badge hides
 * whenever the number is zero or less, even in exclamation mode.
 */
using UnityEngine;

/// <summary>
/// 件数バッジ。0 なら非表示、asExclamation なら数の代わりに「!」
/// </summary>
public class BadgeNumberDraw : MonoBehaviour
{
	public UILabel numberLabel;

	private int m_nNumber = 0;
	private bool m_bAsExclamation = false;

	public int number
	{
		set { m_nNumber = value; Apply(); }
	}
	public bool asExclamation
	{
		set { m_bAsExclamation = value; Apply(); }
	}

	private void Apply()
	{
		numberLabel.text = m_bAsExclamation ? "!" : m_nNumber.ToString();
		gameObject.SetActive( m_nNumber > 0 );
	}
}
