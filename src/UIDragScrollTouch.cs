using UnityEngine;
using System;

/// <summary>
/// ドラッグでスクロールし、タップは onClick で知らせる。
/// </summary>
public class UIDragScrollTouch : UIDragScrollView
{
	public Action<GameObject> onClick;

	void OnClick()
	{
		if( onClick != null ){
			onClick( gameObject );
		}
	}
}
