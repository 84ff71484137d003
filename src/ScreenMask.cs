/*
 * Fills the margins around a 640 by 1136 area with four mask sprites. Each frame Calc works out
 * the visible size in root units from the root's vertical scale and the screen aspect. It turns on
 * the side strips only when that width exceeds 640 and the top and bottom strips only when the
 * height exceeds 1136. The enabled strips are anchored to the parent widget, with offsets of half
 * the overflow plus 2 units.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenMask : MonoBehaviour
{
	public UISprite leftSprite;
	public UISprite rightSprite;
	public UISprite bottomSprite;
	public UISprite topSprite;

	// Use this for initialization
	IEnumerator Start()
	{
		leftSprite.gameObject.SetActive( false );
		rightSprite.gameObject.SetActive( false );
		bottomSprite.gameObject.SetActive( false );
		topSprite.gameObject.SetActive( false );

		// Waiting one frame before the first Calc means the sprites are shown only after their
		// anchors have been set.
		yield return 0;

		Calc();

		leftSprite.gameObject.SetActive( true );
		rightSprite.gameObject.SetActive( true );
		bottomSprite.gameObject.SetActive( true );
		topSprite.gameObject.SetActive( true );
	}

	// Update is called once per frame
	void Update()
	{
		Calc();
	}

	void Calc()
	{
		UIWidget widget = GetComponentInParent<UIWidget>();
		
		var root = widget.root;
		// Without a root, the sprites keep their current anchors and enabled states.
		if( root != null )
		{
			float aspect = ((float)Screen.width) / ((float)Screen.height);
			
			// With a root scale y of 2/1136, ValY is 1136. On a 3:4 screen ValX is then 852, so
			// the left offset is -(int)(211/2)-2 = -107 and the right offset is (int)(212/2)+2 =
			// 108.
			var ValY = (1f / root.transform.localScale.y) * 2f;
			var ValX = ValY * aspect;

			if( ValX > 640f )
			{
				leftSprite.leftAnchor.target = widget.transform;
				leftSprite.rightAnchor.target = widget.transform;
				leftSprite.bottomAnchor.target = widget.transform;
				leftSprite.topAnchor.target = widget.transform;
				rightSprite.leftAnchor.target = widget.transform;
				rightSprite.rightAnchor.target = widget.transform;
				rightSprite.bottomAnchor.target = widget.transform;
				rightSprite.topAnchor.target = widget.transform;
				leftSprite.enabled = true;
				rightSprite.enabled = true;
				leftSprite.leftAnchor.absolute = -(int)((ValX - 640 - 1) / 2) - 2;
				leftSprite.rightAnchor.absolute = 2;
				rightSprite.leftAnchor.absolute = -2;
				rightSprite.rightAnchor.absolute = (int)((ValX - 640) / 2) + 2;
			}
			else
			{
				leftSprite.enabled = false;
				rightSprite.enabled = false;
			}
			if( ValY > 1136 )
			{
				topSprite.leftAnchor.target = widget.transform;
				topSprite.rightAnchor.target = widget.transform;
				topSprite.bottomAnchor.target = widget.transform;
				topSprite.topAnchor.target = widget.transform;
				bottomSprite.leftAnchor.target = widget.transform;
				bottomSprite.rightAnchor.target = widget.transform;
				bottomSprite.bottomAnchor.target = widget.transform;
				bottomSprite.topAnchor.target = widget.transform;
				topSprite.topAnchor.absolute = (int)((ValY - 1136) / 2) + 2;
				topSprite.bottomAnchor.absolute = -2;
				bottomSprite.bottomAnchor.absolute = -(int)((ValY - 1136) / 2) - 2;
				bottomSprite.topAnchor.absolute = 2;
				topSprite.enabled = true;
				bottomSprite.enabled = true;
			}
			else
			{
				topSprite.enabled = false;
				bottomSprite.enabled = false;
			}
			leftSprite.Invalidate( true );
			rightSprite.Invalidate( true );
			bottomSprite.Invalidate( true );
			topSprite.Invalidate( true );
		}
	}
}
