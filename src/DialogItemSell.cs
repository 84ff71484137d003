/*
 * Lets the player choose how many units of one item to sell, using plus and minus buttons, and
 * then confirm. Create and Init only store the item and delegate. Start waits one frame, builds
 * the item info view, reads the unit sell price from the item table, resets the counters and
 * resizes the window. On OK the chosen units are used up, the total coin value goes to the header,
 * and m_Del is notified with eClose.
 */
using UnityEngine;
using System.Collections;

public class DialogItemSell : Dialog {

    ItemInfoDraw m_ItemInfoDraw = null;
    public GameObject itemInfoDrawRoot;
    public ItemInfoDraw prefItemInfoDraw;

    public UILabel totalSellNum;
    public UILabel totalSellPrice;

    public UIButtonTween sellButton;
    public UIButtonTween plusButton;
    public UIButtonTween minusButton;

    NItem m_NItem = null;

    int m_nTotalSellNum  = 0;
    int m_nTotalSellPrice = 0;
    /// <summary>
    /// The unit price, set in Start. Each step changes the total by this amount, so
    /// m_nTotalSellPrice stays equal to m_nTotalSellNum × m_nPrice.
    /// </summary>
    int m_nPrice          = 0;

    bool m_bError = false;
    public static string eTAG = "DialogItemSell";

	void OnDestroy()
    {
	}

    public static DialogItemSell Create( NItem p_NItem, Transform parent, onDialogButtonDidPush del )
    {
        DialogItemSell dialog;
		string prefabName = "Menu/" + "DialogItemSell";
		
        dialog = ResourceManager.PrefabLoadAndInstantiate<DialogItemSell>(prefabName);
		
		dialog.AttachParent (parent);
		dialog.gameObject.SetActive (false);
        dialog.Init(p_NItem, del);

        return dialog;
    }

    public void Init(NItem p_NItem, onDialogButtonDidPush p_Del)
    {
        m_NItem = p_NItem;
        del = p_Del;
        m_bError = false;
	}

    void UpdateDraw()
    {
        totalSellPrice.text = m_nTotalSellPrice.ToString();
		totalSellNum.text = string.Format("{0} / {1}", m_nTotalSellNum, m_NItem.num);

        // Plus is disabled once the count reaches the owned count. Minus and sell are disabled at
        // zero, so the player cannot sell nothing.
        if (m_nTotalSellNum >= m_NItem.num) plusButton.forceDisable();
        else plusButton.forceEnable();

        if (m_nTotalSellNum == 0) minusButton.forceDisable();
        else minusButton.forceEnable();

        if (m_nTotalSellNum == 0) sellButton.forceDisable();
        else sellButton.forceEnable();
    }

    public void onSellButtonDidPush(UIButtonTween p_Sender)
    {
        // A "+" tag adds a unit and any other tag removes one, each within 0 to the owned count.
        // With a price of 50, three pluses give 3 units and 150, and one minus then gives 2 units
        // and 100.
        if (p_Sender.stringValue == "+")
        {
			if (m_nTotalSellNum < m_NItem.num) {
                ++m_nTotalSellNum;
                m_nTotalSellPrice += m_nPrice;
            }
        }
        else
        {
            if (m_nTotalSellNum > 0)
            {
                --m_nTotalSellNum;
                m_nTotalSellPrice -= m_nPrice;
            }
        }

        UpdateDraw();
    }
    
	public override bool onButtonWillPush(string p_nButtonTag)
    {
        if (p_nButtonTag == eOK)
        {
            // Removes the units from the inventory before the coins are added and the header coin
            // and item slot displays are refreshed.
            GameInfo.instance.myInfo.Item_Use(m_NItem.uid, m_nTotalSellNum);
			CommonUI.instance.header.Coin_Add( m_nTotalSellPrice, 0, true );
			CommonUI.instance.header.Coin_Apply( true );
			CommonUI.instance.header.ItemSlot_Apply( false );
            if (m_NItem.num == 0)
            {
                m_Del(this , eClose );
            } else {
                m_Del(this , eClose );
            }
            return false;
        }
        return true;
    }
    IEnumerator Start()
    {
        // Content is built one frame after creation, after Init has set m_NItem.
        yield return new WaitForEndOfFrame();

        ItemTable.Data a_ItemData = def.instance.itemTable.table[m_NItem.itemID];

        m_ItemInfoDraw = Instantiate<ItemInfoDraw>( prefItemInfoDraw );
        m_ItemInfoDraw.Init(           m_NItem, GameInfo.instance.myInfo        );
		m_ItemInfoDraw.gameObject.DepthOffset( 8 );
		GameUtils.AttachChild( itemInfoDrawRoot, m_ItemInfoDraw.gameObject );

        m_nTotalSellNum = 0;
        m_nTotalSellPrice = 0;
        m_nPrice = a_ItemData.Sell;

        UpdateDraw();

        // The window height changes by how far the info view's height differs from 380; an info
        // height of 450 makes the window 70 taller.
        int a_nH = window.GetComponent<UIWidget>().height;
        a_nH += (m_ItemInfoDraw.height - 380);
        WindowHeightSet( a_nH );

        // The coroutine keeps running until the base Dialog sets m_bOpened.
        while( m_bOpened == false ){
            yield return 0;
        }
    }
    void Update()
    {
    }
}
