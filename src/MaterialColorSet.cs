/*
 * Holds a color that reaches the Renderer's material only when Apply runs; setting color alone
 * changes nothing on screen.
 */
using UnityEngine;

/// <summary>
/// レンダラーのマテリアルに色を設定する。color を設定して Apply で反映。
/// </summary>
public class MaterialColorSet : MonoBehaviour
{
	private Color m_Color = Color.white;

	public Color color
	{
		get { return m_Color; }
		set { m_Color = value; }
	}

	public void Apply()
	{
		Renderer r = GetComponent<Renderer>();
		if( r != null ){
			r.material.color = m_Color;
		}
	}
}
