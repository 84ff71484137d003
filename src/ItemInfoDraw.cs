/*
 * Fills an item's detail panel from its item table row. Init shows the equipped cat's icon when
 * the item is attached to one, along with the icon, name, type and count. It then chooses the
 * level-row layout or the shorter layout, sets the rarity marks and the caption. UpdateNum and
 * UpdateMixLevel can be called later to refresh the count and the level and skill turn after Init.
 */
using UnityEngine;

public class ItemInfoDraw : MonoBehaviour
{
    public UISprite backgroundSp;
    public UITexture itemIcon;
    public UISprite  equipIcon;
    public UILabel   itemName;
    public UISprite  itemTypeIcon;
    public UISprite  itemTypeNameSp;
    public UILabel   num;
    public GameObject rairIconRoot;
    public UISprite[] rairIcons;
    public GameObject levelRoot;
    public UILabel    mixLevel;
    public GameObject attackRoot;
    public UILabel    attack;
    public GameObject coinRoot;
    public UILabel    coin;
    public GameObject catIconRoot;
    public UITexture  catIcon;

    public UILabel caption;
    public UILabel skillTurn;

    private NItem m_NItem;
    private NMyInfo m_NMyInfo;

    public int height
    {
        get{ return backgroundSp.height; }
        set{ backgroundSp.height = value; }
    }

    public void Init(NItem p_NItem, NMyInfo p_NMyInfo)
    {
        m_NItem = p_NItem;
        m_NMyInfo = p_NMyInfo;

        ItemTable.Data a_ItemData = def.instance.itemTable.table[p_NItem.itemID];

        bool a_bShowEquipCat = true;
        bool a_bStatusDraw = true;
        NCat a_NCatAttached = null;

        // Only equippable items with player info are checked; a returned cat uid of 0 means not
        // attached.
        if (a_bShowEquipCat && a_ItemData.canEquipToCat && p_NMyInfo != null)
        {
            long a_nCatUid = p_NMyInfo.Item_isAttached(m_NItem.uid);
            if( a_nCatUid != 0L )
            {
                a_NCatAttached = p_NMyInfo.cats[a_nCatUid];
            }
        }

        if(a_NCatAttached != null)
        {
            CharTable.Data a_CharData = def.instance.catTable.tableList[a_NCatAttached.charID];
            catIcon.mainTexture = HotdogResourceManager.CatIcon_Load(a_NCatAttached.charID,a_NCatAttached.charRank,a_NCatAttached.isKakera);
            equipIcon.enabled = true;
        }
        else
        {
            equipIcon.enabled = false;
            catIconRoot.SetActive(false);
        }

        itemIcon.mainTexture = HotdogResourceManager.ItemIcon_Load(m_NItem.itemID);
        itemName.text = a_ItemData.Dispname;
        // The item type enum is cast to an index into the parallel icon and name arrays.
        itemTypeIcon.spriteName = def.c_ItemTypeIconName[(int)a_ItemData.Type];
        itemTypeNameSp.spriteName = def.c_ItemTypeName[(int)a_ItemData.Type];
        itemTypeNameSp.MakePixelPerfect();
        UpdateNum();

        // Levelable items keep the level row and a 320-high background; other items get 284. The
        // attack and coin rows are hidden in both cases.
        if ( a_bStatusDraw && a_ItemData.canLevelUp )
        {
            UpdateMixLevel();

            attackRoot.SetActive(false);
            coinRoot.SetActive(false);
            backgroundSp.height = 320;
        }
        else
        {
            levelRoot.SetActive(false);
            attackRoot.SetActive(false);
            coinRoot.SetActive(false);
            backgroundSp.height = 284;
        }


        if ( a_ItemData.isSpecialItem )
        {
            rairIconRoot.SetActive(false);
        }
        else
        {
            // The first Rair marks are enabled: Rair 3 with five marks shows three.
            for(int i = 0; i < rairIcons.Length; ++ i)
            {
                rairIcons[i].enabled = i < a_ItemData.Rair;
            }
        }

        caption.text = GameUtils.String_UnEscape(a_ItemData.Caption);
    }

    public void UpdateNum()
    {
        // Item 235 shows the current event's point total instead of its stored count. With no
        // current event the label is left unchanged.
        int a_nItemNoEventPoint = 235;
        if ( m_NItem.itemID == a_nItemNoEventPoint )
        {
            if ( GameInfo.instance.currentEventDataNo != 0 )
            {
                num.text = GameInfo.instance.EventInfoGet(GameInfo.instance.currentEventDataNo).nPoint.ToString();
            }
        }
        else
        {
            num.text = m_NItem.num.ToString();
        }
    }

    public void UpdateMixLevel()
    {
        // The level is shown one-based, so a stored mixLevel of 0 displays as +1.
        mixLevel.text = string.Format("`L+{0}",m_NItem.mixLevel+1);
        ItemTable.Data a_ItemData = def.instance.itemTable.table[m_NItem.itemID];
        SkillTable.Data a_SkillData = def.instance.skillTable.tableByName[a_ItemData.Skill];
        // The skill turn count comes from the item's named skill evaluated at its mix level.
        SkillItemData a_SkillItemData = new SkillItemData(a_SkillData,a_ItemData.ID,m_NItem.mixLevel);
        int a_nNeedTurn = a_SkillItemData.Need_turn;
        skillTurn.text = string.Format("{0}", a_nNeedTurn);
    }


    void Start ()
    {
    }
    
    void Update ()
    {
    }
}
