/*
 * A thin wrapper that forwards add, remove, clear, unlink and reposition calls to TANGUIUtil with
 * this object's UIGrid. The grid is looked up again on every access.
 */
using UnityEngine;

/// <summary>
/// UIGrid にアイテムを並べるスクロールコンテナ。同じオブジェクトの UIGrid、親の UIScrollView を使う。
/// </summary>
public class TANGUIScrollContainer : MonoBehaviour
{
	public UIGrid grid
	{
		get { return GetComponent<UIGrid>(); }
	}

	public void Add( GameObject p_GameObject )
	{
		TANGUIUtil.Container_Add( grid, p_GameObject );
	}

	// 置いた位置を保ったまま追加
	public void AddPos( GameObject p_GameObject )
	{
		Vector3 pos = p_GameObject.transform.localPosition;
		TANGUIUtil.Container_Add( grid, p_GameObject );
		// Restores the local position read before Container_Add, undoing any placement that call
		// made.
		p_GameObject.transform.localPosition = pos;
	}

	public void Remove( GameObject p_GameObject )
	{
		TANGUIUtil.Container_Remove( p_GameObject, grid );
	}

	public void Clear()
	{
		TANGUIUtil.Container_Clear( grid );
	}

	public void Unlink()
	{
		TANGUIUtil.Container_Unlink( grid );
	}

	public void Reposition()
	{
		// Searches up through the parents for the scroll view on every call.
		TANGUIUtil.Container_Reposition( grid, GetComponentInParent<UIScrollView>() );
	}
}
