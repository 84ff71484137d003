/*
 * Draws one row of an item list and reports taps on it. The public Init takes an NItem, works out
 * whether it is attached, and passes the details to the private Init. The private Init fills the
 * icon, name, attribute icons for weapons, type and rarity or rate-up display, and the count or
 * level label, then wires the button to onDidPush. The num setter and UpdateNum refresh the count
 * and, at zero, either shrink and destroy the row or disable its button. Every frame, VisibleCheck
 * hides the background while the row's world y is outside ±1.5.
 */
using UnityEngine;

public class DialogItemListItem : MonoBehaviour
{
	/// <summary>
	/// Bonus rows show the count as "x{n}"; List rows show either a level or a plain count.
	/// </summary>
	public enum	eKind : int
	{
		List = 0,
		Bonus,
	}

	public UIWidget			background;
	public UITexture		itemIcon;
	public GameObject		nameRoot;
	public UILabel			nameLabel;
	public UILabel			numLabel;
	public UISprite			numTitle;
	public GameObject		typeRoot;
	public UISprite			typeIcon;
	public UISprite			typeName;
	public UISprite			equipIcon;
	public GameObject		attrRoot;
	public UISprite[]		attrIcons;
	public UIButtonTween	button;
	public GameObject		rairRoot;
	
	public IconMeterDraw	prefRairIconMeterDraw;
	IconMeterDraw			m_RairIconMeterDraw;
	
	public GameObject		rateupRoot;
	public UILabel			rateupLabel;
	
	int			m_nNum;
	int			m_nIndex;
	NItem		m_NItem;
	/// <summary>
	/// When both zero flags are set, destroy takes precedence over disable.
	/// </summary>
	bool		m_bAutoDestroyAtZero;
	bool		m_bAutoDisableAtZero;

	public System.Action<int, NItem> onSelected;

	/// <summary>
	/// Remembers the last shown state so that SetActive is called only on transitions.
	/// </summary>
	bool m_bLastEnable				= true;

	/// <summary>
	/// Reads the equip icon rather than the attachment data, so special items always report false
	/// because their icon is disabled.
	/// </summary>
	public bool isEquipped
	{
		get
		{
			return equipIcon.enabled;
		}
	}

	public int num
	{
		get
		{
			return m_nNum;
		}
		set
		{
			m_nNum = value;
			UpdateNum(m_nNum);
		}
	}

	public int index { get { return m_nIndex; } }
	public NItem NItem { get { return m_NItem; } }

	public void Init(eKind p_Kind, int p_nIndex, NItem p_NItem, bool p_bAutoDestroyAtZero, bool p_bAutoDisableAtZero)
	{
		m_NItem				= p_NItem;

		// Item_isAttached returning any non-zero value counts as equipped.
		bool bEquipped			= !(GameInfo.instance.myInfo.Item_isAttached(p_NItem.uid) == 0);
		Init(p_Kind, p_nIndex, m_NItem.uid, m_NItem.itemID, m_NItem.num, p_bAutoDestroyAtZero, p_bAutoDisableAtZero, bEquipped);
	}

	void Init(eKind p_Kind, int p_nIndex, long p_UID, int p_nItemID, int p_nNum, bool p_bAutoDestroyAtZero, bool p_bAutoDisableAtZero, bool p_bEquipped)
	{
		m_nIndex = p_nIndex;

		m_bAutoDestroyAtZero	= p_bAutoDestroyAtZero;
		m_bAutoDisableAtZero	= p_bAutoDisableAtZero;
		
		ItemTable.Data	ItemData = def.instance.itemTable.table[p_nItemID];

		itemIcon.mainTexture	= HotdogResourceManager.ItemIcon_Load(p_nItemID);
		nameLabel.text			= ItemData.Dispname;

		int nActiveAttrNum					= 0;

		if( ItemData.Type == obvitro.consts.eITEMTYPE.WEAPON)
		{
			// Covers eATTR values 1 to 6 and indexes attrIcons by that value, so attrIcons needs
			// at least seven entries. Supported attributes are white; the others are dimmed to 30%
			// grey.
			for( int i = 1; i < 7; i++ )
			{
				if( ItemData.canEquipAttr((obvitro.consts.eATTR)i) )
				{
					attrIcons[i].color = Color.white;
					nActiveAttrNum++;
				}
				else
				{
					attrIcons[i].color = new Color(0.3f, 0.3f, 0.3f);

				}
			}
		}

		// Non-weapons never enter the loop, so their count stays 0 and the attribute row is
		// hidden.
		if( nActiveAttrNum == 0 )
		{
			attrRoot.SetActive(false);
		}


		if( ItemData.isSpecialItem )
		{
			typeIcon.enabled							= false;
			typeName.enabled							= false;
			equipIcon.enabled							= false;
			rairRoot.SetActive(false);
			rateupRoot.SetActive(false);
		}
		else
		{
			typeIcon.spriteName							= def.c_ItemTypeIconName[(int)ItemData.Type];
			typeIcon.MakePixelPerfect();
			typeName.spriteName							= def.c_ItemTypeName[(int)ItemData.Type];
			typeName.MakePixelPerfect();
			equipIcon.enabled							= p_bEquipped;
			typeRoot.SetActive(false);
			
			m_RairIconMeterDraw 						= GameObject.Instantiate(prefRairIconMeterDraw) as IconMeterDraw;
			GameUtils.AttachChild(rairRoot, m_RairIconMeterDraw.gameObject);
			m_RairIconMeterDraw.num						= ItemData.Rair;
			
			// These items show a rate-up label built from Effect_value in place of the rarity
			// meter.
			if( ItemData.isSozai )
			{
				rateupRoot.SetActive(true);
				int RateUp								= ItemData.Effect_value;
				rateupLabel.text						= string.Format(Localization.Get("dialog_item_list_item_rateup"),RateUp);
			
				rairRoot.SetActive(false);
			}
			else
			{
				rateupRoot.SetActive(false);
				rairRoot.SetActive(true);
			}
		}
		
		// The order matters here: Bonus wins over level-up, and only the last branch goes through
		// UpdateNum and its zero handling.
		if( p_Kind == eKind.Bonus )
		{
			numTitle.enabled						= false;
			numLabel.text							= string.Format("x{0}",p_nNum);
		}
		else if( ItemData.canLevelUp )
		{
			numTitle.enabled						= false;
			// Shows mixLevel plus one, so an item with mixLevel 0 reads as level 1. This uses
			// m_NItem, which only the public Init sets.
			numLabel.text							= string.Format("`L{0}",m_NItem.mixLevel + 1);
		}
		else
		{
			UpdateNum(p_nNum);
		}

		// The button tag carries the UID as a string, together with the item ID.
		button.onClickEventSet(this, "onDidPush", p_UID.ToString(), p_nItemID);
	}

	public void UpdateNum(int p_nNum)
	{
		m_nNum						= p_nNum;
		numLabel.text				= m_nNum.ToString();
	
		// At zero with auto-destroy, the button is disabled first so the row cannot be tapped
		// while it shrinks. Destroy is delayed by the same 0.5 s as the shrink tween.
		if( m_nNum == 0 )
		{
			if( m_bAutoDestroyAtZero == true )
			{
				button.enabled = false;
				
				TweenScale.Begin(gameObject, 0.5f, new Vector3(0.01f, 0.01f, 1));
				
				Destroy(gameObject, 0.5f);
			}
			else if( m_bAutoDisableAtZero == true )
			{
				button.forceDisable();
			}
		}
		else
		{
			// Any non-zero count re-enables the button, so a count that rises from 0 restores a
			// row that was disabled.
			button.forceEnable();
		}
	}

	void onDidPush(UIButtonTween p_Sender)
	{
		// Passes the row index and item, not the UID from the button tag.
		onSelected(m_nIndex, m_NItem);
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
		// The bounds are strict on both sides. For example, y = 1.6 hides the row and y = 1.4
		// shows it again, while exactly 1.5 keeps whatever state the row already has.
		if( m_bLastEnable == true )
		{
			if( transform.position.y > 1.5f || transform.position.y < -1.5f )
			{
				background.gameObject.SetActive(false);
				m_bLastEnable	= false;
			}
		}
		else
		{
			if( transform.position.y < 1.5f )
			{
				if( transform.position.y > -1.5f )
				{
					background.gameObject.SetActive(true);
					m_bLastEnable	= true;
				}
			}
		}
	}
}
