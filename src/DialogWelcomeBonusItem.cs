/*
 * Draws one day's row in the welcome bonus list. Init builds the item icon and labels and picks
 * one of three looks: past or claimed, today, or future. Got switches the row to the claimed look
 * after a claim. Every frame, VisibleCheck hides the row's root while its world y is outside ±1.5
 * and shows it again once it returns.
 */
using UnityEngine;

#pragma warning disable 219

public class DialogWelcomeBonusItem : MonoBehaviour
{
    public UIButtonTween button;
    public GameObject root;
    public GameObject bonusLabelRoot;
    public GameObject itemIconRoot;
    public GameObject nameRoot;
    public GameObject numRoot;
    public GameObject okButtonRoot;
    public UILabel bonusLabel;
    public UILabel nameLabel;
    public UILabel numLabel;
    public UISprite background;
    public UILabel hcLabel;

    public UISprite gotSp;
    public UISprite lostSp;
    public UISprite iconLostSp;
    public UISprite buttonYetSp;

    public ItemIconDraw prefItemIconDraw;
    public UIButtonTween okButton;
    public TweenColor tweenColor;
    [HideInInspector] public NItem m_NItem;

    public static string eTAG = "DialogWelcomeBonusItem";

    private static string[] c_HDC = {
        null,
        "ui_tx047",
        "ui_tx047",
        "ui_tx047",
        "ui_tx047",
        "ui_tx047",
        "ui_tx047",
        "ui_tx047",
        "ui_tx047",
        "ui_tx047",
    };
    /// <summary>
    /// p_nDayCount is this row's day index and p_nNowDayCount is today's index; comparing the two
    /// chooses the row's state.
    /// </summary>
    public void Init(int p_nDayCount, int p_nNowDayCount,
            NItem p_NItem, string p_TitleLabel, bool p_bGot, int p_nHDC, int p_nHDCMultiply )
    {
        m_NItem = p_NItem;
        int p_nItemNo = m_NItem.itemID;
        int p_nItemNum = m_NItem.num;
        ItemTable.Data a_ItemData = def.instance.itemTable.table[p_nItemNo];

        // The icon is drawn with a count of 1 and its own button disabled, so presses go only to
        // the row's OK button. A depth offset of 8 keeps the icon above the row's widgets.
        ItemIconDraw a_ItemDraw = Instantiate<ItemIconDraw>(prefItemIconDraw);
        a_ItemDraw.Init(p_nItemNo, 1);
        a_ItemDraw.button.forceDisable();
        TANGUIUtil.DepthOffset(a_ItemDraw.gameObject, 8);
        GameUtils.AttachChild(itemIconRoot, a_ItemDraw.gameObject);
        nameLabel.text = a_ItemData.Dispname;
        numLabel.text = string.Format("x{0}", p_nItemNum);
        bonusLabel.text = p_TitleLabel;
        // The rank label takes the entry's rank threshold and multiplier in that order, for
        // example 3 and 2.
        hcLabel.text = string.Format("`HD{0}`IJO\n{1}`BAI!", p_nHDC, p_nHDCMultiply);

        TADebug.Log(eTAG, string.Format("Init DayCount={0}, NowDayCount={1}, Got={2}",p_nDayCount, p_nNowDayCount,p_bGot));
        // Earlier days and claimed days lose the OK button and show either the got mark or the
        // lost marks. Day 2 unclaimed with today at 5 shows as lost. A claimed row takes this
        // branch even if its day is later than today.
        if ( p_nDayCount < p_nNowDayCount || p_bGot)
        {
            okButtonRoot.gameObject.SetActive(false);
            if ( p_bGot )
            {
                gotSp.enabled = true;
            }
            else
            {
                lostSp.enabled = true;
                iconLostSp.enabled = true;
            }
            background.spriteName = "ui_wind06_1";
        }
        else if (p_nDayCount == p_nNowDayCount)
        {
            // Today's row pulses through its color tween; its OK button stays enabled.
            tweenColor.enabled = true;
        }
        else
        {
            // Future days keep a visible but disabled button with the not-yet sprite.
            okButton.forceDisable();
            buttonYetSp.enabled = true;
        }
    }
    public void Got()
    {
        okButtonRoot.gameObject.SetActive(false);
        gotSp.enabled = true;
        // Stopping the tween can leave the background tinted, so the color is set back to white
        // explicitly.
        tweenColor.enabled = false;
        background.color = Color.white;
        background.spriteName = "ui_wind06_1";
    }


	void Start ()
    {
	}

    void Update ()
    {
        VisibleCheck();
	}


    /// <summary>
    /// Starts true, so the first check can only hide the row.
    /// </summary>
    private bool m_bLastEnable = true;

    /// <summary>
    /// The check is one-sided at the edges: at y exactly 1.5 a visible row stays visible and a
    /// hidden row stays hidden, because the tests use strict comparisons.
    /// </summary>
    private void VisibleCheck()
    {
        if ( m_bLastEnable )
        {
            // 画面外に来たとき
            if ( transform.position.y > 1.5f || transform.position.y < -1.5f )
            {
                root.SetActive(false);
                m_bLastEnable = false;
            }
        }
        else
        {
            // 画面内に来たとき
            if ( transform.position.y < 1.5f )
            {
                if ( transform.position.y > -1.5f )
                {
                    root.SetActive(true);
                    m_bLastEnable = true;
                }
            }
        }
    }

}
