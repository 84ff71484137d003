using System;
using UnityEngine;

public class TANGUIUtil : MonoBehaviour
{

    // Depth 조정
    public static void DepthOffset(GameObject root, int p_nDepthOffset)
    {

        UIWidget  w = root.GetComponent<UIWidget>();
        if (w != null)
        {
            //UIWidget 가 있을 때
            w.depth += p_nDepthOffset;
        }

        for (int i = 0, imax = root.transform.childCount, cnt = 0; cnt < imax; cnt++, i++)
        {
            DepthOffset(root.transform.GetChild(i).gameObject, p_nDepthOffset);
        }

    }

    public static void DepthNormalize(GameObject root, int p_nDepthStart)
    {

        UIWidget w = root.GetComponent<UIWidget>();
        if (w != null)
        {
            //UIWidget 가 있을 때
            w.depth = p_nDepthStart;
        }

        // Each child subtree is shifted by this value instead of being renumbered, so a child at
        // depth 3 with start 10 ends up at 14.
        p_nDepthStart++;

        for (int i = 0, imax = root.transform.childCount, cnt = 0; cnt < imax; cnt++, i++)
        {
            DepthOffset(root.transform.GetChild(i).gameObject, p_nDepthStart);
        }
    }

    /// <summary>Anchor Setting, 부모 위치 및 Offset에 맞춤</summary>
    public static void AnchorSet(UIWidget p_Widget, Transform p_Parent)
    {
        p_Widget.leftAnchor.target = p_Parent;
        p_Widget.rightAnchor.target = p_Parent;
        p_Widget.bottomAnchor.target = p_Parent;
        p_Widget.topAnchor.target = p_Parent;

        // Zero offsets on all four sides make the widget match the parent's bounds.
        p_Widget.SetAnchor(p_Parent.gameObject, 0, 0, 0, 0);
    }

    [Obsolete("Use TANGUIScrollContainer Component")]
    /// <summary>
    /// Clear all Contents, 모든 컨텐츠 삭제, p_bForceDestory = false 일 경우 Deactive
    /// </summary>
    /// <param name="contentGrid"></param>
    public static void Container_Clear(UIGrid contentGrid, bool p_bForceDestory = true)
    {
        if (contentGrid != null)
            GameUtils.RemoveChildAll(contentGrid.gameObject, p_bForceDestory);
    }

    [Obsolete("Use TANGUIScrollContainer Component")]
    /// <summary>
    /// Clear all Contents, 모든 컨텐츠 GameObject Parent 해제 
    /// </summary>
    /// <param name="contentGrid"></param>
    public static void Container_Unlink(UIGrid contentGrid)
    {
        if (contentGrid != null)
            GameUtils.UnlinkChildAll(contentGrid.gameObject);
    }

    [Obsolete("Use TANGUIScrollContainer Component")]
    public static void Container_Add(UIGrid contentGrid, GameObject p_GameObject)
    {

        // Each item needs a collider and drag-scroll view so dragging it scrolls the list;
        // existing ones in children are reused.
        UIDragScrollView dragScrollView = p_GameObject.GetComponentInChildren<UIDragScrollView>();
        if (dragScrollView == null)
        {
            dragScrollView = p_GameObject.AddComponent<UIDragScrollView>();
        }

        BoxCollider boxCollider = p_GameObject.GetComponentInChildren<BoxCollider>();
        if (boxCollider == null)
        {
            boxCollider = p_GameObject.AddComponent<BoxCollider>();
        }

        //자식으로 넣기
        GameUtils.AttachChild(contentGrid.gameObject, p_GameObject);
    }

    [Obsolete("Use TANGUIScrollContainer Component")]
    public static void Container_Remove(GameObject p_GameObject, UIGrid contentGrid)
    {
        // Detaching first takes the object off the grid straight away, since Destroy only takes
        // effect at the end of the frame.
        p_GameObject.transform.parent = null;
        GameObject.Destroy(p_GameObject);
    }

    [Obsolete("Use TANGUIScrollContainer Component")]
    public static void Container_Reposition(UIGrid contentGrid, UIScrollView scrollView = null)
    {

        // NGUI 가 8도 29도로 배배 꼬인 주제에 잘하지도 못하면서
        // 라인에 꽉차지 않으면, UIGrid.MaxPerLine 이랑 상관없이 라인을 가운데 맞추는 버그 발견 (뭐하자는거냐 이 개발자들아!?)
        //그래서 예외처리

        int count = contentGrid.GetChildList().Count;
        // A partly filled line would be centred, so empty objects with the first item's collider
        // size fill it up to maxPerLine, as with 2 items and maxPerLine 5 adding 3; nothing is
        // added if the first item has no BoxCollider.
        if (count > 0 && count < contentGrid.maxPerLine)
        {

            int nEmpty = contentGrid.maxPerLine - count;
            GameObject sampleObject = contentGrid.GetChild(0).gameObject;
            //사이즈만 맞추자
            BoxCollider sampleCollider = sampleObject.GetComponent<BoxCollider>();
            if (sampleCollider != null)
            {
                for (int i = 0; i < nEmpty; i++)
                {
                    GameObject emptyObject = new GameObject();
                    BoxCollider emptyCollider = emptyObject.AddComponent<BoxCollider>();
                    emptyCollider.size = sampleCollider.size;

                    Container_Add(contentGrid, emptyObject);

                }
            }

        }

        //방식을 이렇게 바꿔 이거야 이거 이걸로 처리해야 겨우 되더라 x디
        contentGrid.Reposition();
        NGUITools.UpdateWidgetCollider(contentGrid.gameObject);

        if (scrollView != null)
        {
            scrollView.RestrictWithinBounds(true);
            scrollView.ResetPosition();
        }
        // Also flags the grid to reposition again on its next update, after the immediate
        // Reposition above.
        contentGrid.repositionNow = true;
    }
}
