/*
 * A clickable item icon: Init stores the index and item ID, loads the icon texture and wires the
 * button. A click passes both values to onSelected, which must be assigned before the first click.
 */
using UnityEngine;

public class DialogBattleResultItem : MonoBehaviour
{
    public UIButtonTween	button;
    public UIWidget			background;
    public UITexture		itemIcon;

    public System.Action<int, int>    onSelected;

    private int m_nIndex;
    private int m_nItemID;

    public void Init(int p_nIndex, int p_nItemID)
    {
        m_nIndex = p_nIndex;
        m_nItemID = p_nItemID;

        ItemTable.Data data = def.instance.itemTable.table[p_nItemID];
        itemIcon.mainTexture = HotdogResourceManager.ItemIcon_Load(p_nItemID);
        button.onClickEventSet(this, "onDidPush", m_nIndex.ToString(), m_nItemID);
    }

    private void onDidPush(UIButtonTween p_Sender)
    {
        onSelected(m_nIndex, m_nItemID);
    }

    void Start()
    {

    }
    void Update()
    {

    }
}
