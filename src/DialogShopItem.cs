/*
 * Fills one shop list row from either a shop table entry or an item table entry. It stores that
 * entry in tag and the row's list position in index, so a click handler can recover what the row
 * stands for. The dia and coin variants show shop labels and an optional sale notice. The item and
 * special variants show an item type icon, a type name sprite and the item's icon texture.
 */
using UnityEngine;

public class DialogShopItem : MonoBehaviour
{
    public UIButtonTween button;
    public UISprite iconSp;
    public UITexture iconTex;
    public UISprite attrIcon;
    public UISprite attrName;
    public UILabel nameLabel;
    public UILabel numLabel;
    public UISprite exchangeIconSp;
    public UILabel exchangeNumLabel;
    public UISprite saleIconSp;
    public UILabel saleLabel;

    /// <summary>
    /// Holds a ShopTable.Data for dia, coin and special rows but an ItemTable.Data for item rows,
    /// so readers must cast according to the row kind.
    /// </summary>
    public object tag;
    public int index;
    
    public void InitForDia(int p_nIndex, ShopTable.Data p_Data)
    {
        tag = p_Data;
        index = p_nIndex;

        nameLabel.text = p_Data.productName;
        numLabel.text = p_Data.productSubName;
        exchangeNumLabel.text = p_Data.priceLabel;

        // A sale value of zero hides the sale icon and label. Any other value shows the icon and
        // puts the entry's sale message in the label.
        if (p_Data.sale == 0)
        {
            saleIconSp.enabled = false;
            saleLabel.enabled = false;
        }
        else
        {
            saleIconSp.enabled = true;
            saleLabel.text = p_Data.saleMessage;
        }
    }

    public void InitForCoin(int p_nIndex, ShopTable.Data p_Data)
    {
        tag = p_Data;
        index = p_nIndex;

        nameLabel.text = p_Data.productName;
        numLabel.text = p_Data.productSubName;
        exchangeNumLabel.text = p_Data.priceLabel;

        if (p_Data.sale == 0)
        {
            saleIconSp.enabled = false;
            saleLabel.enabled = false;
        }
        else
        {
            saleIconSp.enabled = true;
            saleLabel.text = p_Data.saleMessage;
        }
    }

    public void InitForItem(int p_nIndex, ItemTable.Data p_Data)
    {
        tag = p_Data;
        index = p_nIndex;

        nameLabel.text = p_Data.Dispname;
        // The item's Type value indexes both sprite name arrays. MakePixelPerfect then resizes
        // each sprite to the size of its source image.
        attrIcon.spriteName = def.c_ItemTypeIconName[(int)p_Data.Type];
        attrIcon.MakePixelPerfect();
        attrName.spriteName = def.c_ItemTypeName[(int)p_Data.Type];
        attrName.MakePixelPerfect();

        // Item rows always show a quantity of one and the item's own price.
        numLabel.text = "x1";
        exchangeNumLabel.text = p_Data.Price.ToString();

        saleIconSp.enabled = false;
        saleLabel.enabled = false;

        iconTex.mainTexture = HotdogResourceManager.ItemIcon_Load(p_Data.ID);
    }

    public void InitForSpecial(int p_nIndex, ShopTable.Data p_ShopData, int p_nItemID)
    {
        tag = p_ShopData;
        index = p_nIndex;

        // The item is looked up by ID for the name, type sprites and icon, while the sub-name and
        // price label still come from the shop entry.
        ItemTable.Data a_ItemData = def.instance.itemTable.table[p_nItemID];

        nameLabel.text = a_ItemData.Dispname;
        numLabel.text = p_ShopData.productSubName;
        exchangeNumLabel.text = p_ShopData.priceLabel;

       saleIconSp.enabled = false;
       saleLabel.enabled = false;

        attrIcon.spriteName = def.c_ItemTypeIconName[(int)a_ItemData.Type];
        attrIcon.MakePixelPerfect();
        attrName.spriteName = def.c_ItemTypeName[(int)a_ItemData.Type];
        attrName.MakePixelPerfect();

        iconTex.mainTexture = HotdogResourceManager.ItemIcon_Load(a_ItemData.ID);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
