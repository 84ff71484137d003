/*
 * Builds one cat row from a character ID, rank and level. It reads the character's table entry and
 * instantiates a cat icon, an attribute name icon and two meter widgets from prefabs. Each widget
 * is configured before it is attached under its own root object.
 */
using UnityEngine;

public class DialogUserRegistCatSelectItem : MonoBehaviour
{
    public UIButtonTween button;
    public GameObject catIconRoot;
    public GameObject attrNameIconRoot;
    public GameObject evoMeterRoot;
    public GameObject rairMeterRoot;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel captionLabel;
    public CatIconDraw prefCatIconDraw;
    public AttrNameIconDraw prefAttrNameIconDraw;
    public IconMeterDraw prefEvoMeterDraw;
    public IconMeterDraw prefRairMeterDraw;

    public void Init(int p_nCharID, int p_nCharRank, int p_nLevel)
    {
        // The character ID is used directly as an index into the table list.
        CharTable.Data a_Data = def.instance.catTable.tableList[p_nCharID];

        CatIconDraw a_CatIconDraw = GameObject.Instantiate<CatIconDraw>(prefCatIconDraw);
        a_CatIconDraw.Set(p_nCharID, p_nCharRank, a_Data.Sp, false);

        AttrNameIconDraw a_AttrNameDraw = GameObject.Instantiate<AttrNameIconDraw>(prefAttrNameIconDraw);
        a_AttrNameDraw.attr = a_Data.Attr;

        IconMeterDraw a_EvoDraw = GameObject.Instantiate<IconMeterDraw>(prefEvoMeterDraw);
        // The evolution meter shows the rank itself.
        a_EvoDraw.num = p_nCharRank;

        IconMeterDraw a_RairDraw = GameObject.Instantiate<IconMeterDraw>(prefRairMeterDraw);
        // The rarity meter count comes from Rair_Get, so it depends on the rank as well as the
        // character.
        a_RairDraw.num = a_Data.Rair_Get(p_nCharRank);

        nameLabel.text = a_Data.DispName;
        levelLabel.text = string.Format("`L{0}", p_nLevel);
        // The description passes through Keyword_Conv, like other dialog texts.
        captionLabel.text = def.Keyword_Conv(a_Data.About);

        GameUtils.AttachChild(catIconRoot, a_CatIconDraw.gameObject);
        GameUtils.AttachChild(attrNameIconRoot, a_AttrNameDraw.gameObject);
        GameUtils.AttachChild(evoMeterRoot, a_EvoDraw.gameObject);
        GameUtils.AttachChild(rairMeterRoot, a_RairDraw.gameObject);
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
