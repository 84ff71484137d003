/*
 * Setting the attribute picks the icon and name sprites from def's two tables by its index, then
 * sizes the name sprite to its pixels.
 */
using UnityEngine;
using obvitro.consts;

/// <summary>
/// 属性アイコンと属性名
/// </summary>
public class AttrNameIconDraw : MonoBehaviour
{
	public UISprite iconSprite;
	public UISprite nameSprite;

	public eATTR attr
	{
		set {
			iconSprite.spriteName = def.c_AttrIconName[(int)value];
			nameSprite.spriteName = def.c_AttrSpNameForFilter[(int)value];
			nameSprite.MakePixelPerfect();
		}
	}
}
