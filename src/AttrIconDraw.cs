/*
 * A write-only attribute setter that picks the icon sprite by the attribute's index in def's icon
 * name table.
 */
using UnityEngine;
using obvitro.consts;

/// <summary>
/// 属性アイコン
/// </summary>
public class AttrIconDraw : MonoBehaviour
{
	public UISprite iconSprite;

	public eATTR attr
	{
		set { iconSprite.spriteName = def.c_AttrIconName[(int)value]; }
	}
}
