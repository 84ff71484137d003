/*
 * Draws a large list row in one of three forms: a cat, a helper cat or an item. Each InitFor
 * method instantiates an icon prefab, fills the widgets for its form and deactivates the roots of
 * the parts it does not use. Only the helper form makes its cat icon clickable, and a tap on it
 * opens a cat detail dialog that closes itself through OnHelperInfoPanelClick. As in the smaller
 * row, Update hides the whole root while the row's world y is outside ±1.5 and shows it again when
 * the row returns.
 */
using UnityEngine;

public class DialogItemListItemL : MonoBehaviour
{
	public static string	eTAG	= "DialogItemListItemL";

	public UIButtonTween	button;

	public GameObject		root;
	public GameObject		nameRoot;
	public GameObject		catIconRoot;
	public GameObject		itemIconRoot;
	public GameObject		attrNameRoot;
	public GameObject		rairIconMeterRoot;
	public GameObject		rankIconMeterRoot;
	public GameObject		itemTypeRoot;
	public GameObject		compRoot;
	public GameObject		bonusLabelRoot;
	public GameObject		levelRoot;
	
	public UILabel			nameLabel;
	public AttrNameIconDraw	attrNameIconDraw;
	public IconMeterDraw	rankIconMeterDraw;
	public IconMeterDraw	rairIconMeterDraw;

	public UILabel			compLabel;
	public UILabel			numLabel;
	public UILabel			bonusLabel;
	public UILabel			levelLabel;
	
	public UISprite			itemTypeIcon;
	public UISprite			itemTypeName;
	
	public CatIconDraw		prefCatIconDraw;
	public ItemIconDraw		prefItemIconDraw;

	public UIButtonTween	okButton;

	/// <summary>
	/// Tracks the visible state so that root is toggled only on transitions.
	/// </summary>
	bool m_bLastEnable				= true;

	public void InitForCat(int p_nCatID, int p_nRank, int p_nSp, bool p_bIsKakera, string p_TitleLabel = null)
	{
		// tableList is indexed directly by the cat ID.
		CharTable.Data	CatData		= def.instance.catTable.tableList[p_nCatID];

		CatIconDraw IconDraw				= GameObject.Instantiate(prefCatIconDraw) as CatIconDraw;
		IconDraw.Set(p_nCatID, p_nRank, p_nSp, p_bIsKakera);
		TANGUIUtil.DepthOffset(IconDraw.gameObject, 8);
		GameUtils.AttachChild(catIconRoot, IconDraw.gameObject);
		
		
		nameLabel.text				= CatData.DispName;

		attrNameIconDraw.attr		= CatData.Attr;

		// Rank is stored from 0, so rank 0 shows one step on the meter.
		rankIconMeterDraw.num		= p_nRank + 1;
		// Rarity depends on the rank through Rair_Get, not on a fixed value per cat.
		rairIconMeterDraw.num		= CatData.Rair_Get(p_nRank);
		levelRoot.SetActive(false);

		// The comp label shows the raw p_nSp value.
		compLabel.text				= string.Format("{0}", p_nSp);
		
		if( p_TitleLabel != null )
		{
			bonusLabel.text				= p_TitleLabel;
		}
		else
		{
			bonusLabelRoot.SetActive(false);
		}
		
		itemIconRoot.SetActive(false);
		itemTypeRoot.SetActive(false);
		bonusLabelRoot.SetActive(false);
		// Only the cat form hides the OK button; the other forms leave it as it is in the prefab
		// until OKButtonVisible is called.
		okButton.gameObject.SetActive(false);
	}
	
	public void InitForHelper(NCat p_HelperNCat)
	{
		int		p_nCatID			= p_HelperNCat.charID ;
		int		p_nRank				= p_HelperNCat.charRank ;
		int		p_nLevel			= p_HelperNCat.level;
		string	p_nNickname			= p_HelperNCat.helperNickname;
		
		CharTable.Data	p_CatData		= def.instance.catTable.tableList[p_nCatID];
		
		CatIconDraw IconDraw				= GameObject.Instantiate(prefCatIconDraw) as CatIconDraw;
		
		// The helper's spMax fills the same slot that InitForCat fills with p_nSp.
		IconDraw.Set(p_nCatID, p_nRank, p_HelperNCat.spMax, false);
		// Registers the NCat as the icon's tag; onCatIconDidPush casts it back.
		IconDraw.Button_Enable(p_HelperNCat, onCatIconDidPush);
		TANGUIUtil.DepthOffset(IconDraw.gameObject, 8);
		GameUtils.AttachChild(catIconRoot, IconDraw.gameObject);
		
		nameLabel.text				= p_nNickname;
		
		attrNameIconDraw.attr		= p_CatData.Attr;
		
		rankIconMeterDraw.num					= p_nRank + 1;
		rairIconMeterDraw.num					= p_CatData.Rair_Get(p_nRank);	
		levelLabel.text				= string.Format("`L{0}", p_nLevel );
		
		compRoot.SetActive(false);
		bonusLabelRoot.SetActive(false);
		itemIconRoot.SetActive(false);
		itemTypeRoot.SetActive(false);
		bonusLabelRoot.SetActive(false);
		rairIconMeterRoot.SetActive(false);
		// Disabling the row button leaves the cat icon as the only clickable part of a helper row.
		button.enabled				= false;
	}

	public void InitForItem(int p_nItemID, int p_nNum, string p_TitleLabel = null)
	{
		ItemTable.Data	ItemData	= def.instance.itemTable.table[p_nItemID];

		// This counted icon is parented to catIconRoot, which is deactivated at the end of this
		// method. The icon that stays visible is the single-count one under itemIconRoot.
		ItemIconDraw IconDraw				= GameObject.Instantiate(prefItemIconDraw) as ItemIconDraw;
		IconDraw.Init(p_nItemID, p_nNum);
		TANGUIUtil.DepthOffset(IconDraw.gameObject, 8);
		GameUtils.AttachChild(catIconRoot, IconDraw.gameObject);
		
		
		nameLabel.text				= ItemData.Dispname;
		Vector3 NamePosition			= nameLabel.transform.localPosition;
		// Shifts the name down by 10 units from its current position, so calling this method twice
		// would move it twice.
		NamePosition.y				-= 10f;
		nameLabel.transform.localPosition = NamePosition;
		
		numLabel.text				= string.Format("x{0}", p_nNum);
		
		IconDraw					= GameObject.Instantiate(prefItemIconDraw) as ItemIconDraw;
		IconDraw.Init(p_nItemID, 1);
		TANGUIUtil.DepthOffset(IconDraw.gameObject, 4);
		GameUtils.AttachChild(itemIconRoot, IconDraw.gameObject);
		
		TADebug.Log(eTAG, "ItemType = " + ItemData.Type.ToString() + ", " + (int)ItemData.Type );
		// The item type's integer value indexes the def icon and name tables.
		itemTypeIcon.spriteName		= def.c_ItemTypeIconName[(int)ItemData.Type];
		itemTypeName.spriteName		= def.c_ItemTypeName[(int)ItemData.Type];
        itemTypeName.MakePixelPerfect();
		
		if( p_TitleLabel != null )
		{
			bonusLabel.text				= p_TitleLabel;
		}
		else
		{
			bonusLabelRoot.SetActive(false);
		}

		catIconRoot.SetActive(false);
		rankIconMeterRoot.SetActive(false);
		attrNameRoot.SetActive(false);
		rairIconMeterRoot.SetActive(false);
		levelRoot.SetActive(false);
		compRoot.SetActive(false);
	}

	public void	OKButtonVisible(bool p_bVisible)
	{
		okButton.gameObject.SetActive(p_bVisible);
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		VisibleCheck();
	}

	void VisibleCheck()
	{
		if( m_bLastEnable == true )
		{
			if( transform.position.y > 1.5f || transform.position.y < -1.5f )
			{
				// Toggles the whole root here, unlike DialogItemListItem, which only toggles its
				// background.
				root.SetActive(false);
				m_bLastEnable	= false;
			}
		}
		else
		{
			if( transform.position.y < 1.5f )
			{
				if( transform.position.y > -1.5f )
				{
					root.SetActive(true);
					m_bLastEnable	= true;
				}
			}
		}

	}

	void onCatIconDidPush(CatIconDraw p_Draw, object p_Tag)
	{
		// The tag is the NCat given to Button_Enable in InitForHelper.
		NCat SelectNCat		= (NCat)p_Tag;
		
		// Opens the detail in helper mode, with OnHelperInfoPanelClick handling every button.
		DialogCatDetail CD	= DialogCatDetail.Create(DialogCatDetail.eInfoType.BSHelper, SelectNCat, true, null, OnHelperInfoPanelClick);
		CD.Open();
	}
	
	void OnHelperInfoPanelClick(Dialog dialog, string btag)
	{
		// Any button closes the dialog that raised it.
		dialog.Close();
	}
}
