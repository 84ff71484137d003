/*
 * Shows the pre-battle confirmation panel: the chosen helper cat when the BattleHelper feature is
 * on, a skip checkbox, and a coin bet level for the experience boost. Init stores the cat and
 * callbacks and starts Init_Exec, which builds the panel and then calls the init-end callback. The
 * bet button raises the level one step at a time. It asks to open the coin shop when coins are
 * short, and all level changes go through UpdateMultiply, which also refreshes the cost and
 * multiplier labels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

#pragma warning disable 219

public class HelperConfirmDraw : MonoBehaviour
{
    public GameObject prefCatInfoDraw;
    public UIWidget window;
    public UIWidget helperBackground;
    public UIWidget betBackground;
    public GameObject helperRoot;
    public GameObject expBoostRoot;
    public Transform catInfoRoot;
    public UILabel nicknameLabel;
    public UILabel coinLabel;
    public UILabel expLabel;
    public UIButtonTween check;
    public UISprite checkIcon;
    public UIButtonTween betButton;
    public UILabel betLabel;
    public UILabel multiplyLabel;
    public UILabel maxLabel;
    public UITexture[] itemIcons;

    public delegate void OnBetButtonDidPush(Dialog sender, string buttonTag, int betLevel);

    private int m_nBetLevel;
    public int betLevel{get{ return m_nBetLevel; }}

    private NCat m_NCat;
    private Action<NCat> m_Callback;
    private bool m_bChecked;
    private Action<bool> m_OnCheckedboxChanged;
    private static string eTAG = "HelperConfirmDraw";

    /// <summary>
    /// The checkbox starts from p_bDefaultSkipFlag and the bet level starts at 0; the panel content
    /// is built in the coroutine.
    /// </summary>
    public void Init(NCat p_NCat, bool p_bDefaultSkipFlag, Action<NCat> p_OnCatButtonDidPush, Action<bool> p_OnCheckeboxChanged, Action p_OnInitEnd)
    {
        m_NCat = p_NCat;
        m_bChecked = p_bDefaultSkipFlag;
        m_Callback = p_OnCatButtonDidPush;
        m_OnCheckedboxChanged = p_OnCheckeboxChanged;
        m_nBetLevel = 0;
        StartCoroutine(Init_Exec(p_OnInitEnd));
    }

    IEnumerator Init_Exec(Action p_OnInitEnd)
    {
        // The helper card is built only when the helper feature is enabled and a cat was passed
        // in; otherwise the nickname and item icons keep their prefab contents.
        if (GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.BattleHelper) && m_NCat != null)
        {
            // スキルカードの表示
            GameObject a_DrawObj = (GameObject)Instantiate(prefCatInfoDraw, catInfoRoot.transform.position, Quaternion.identity);
            a_DrawObj.transform.parent = catInfoRoot.transform;
            a_DrawObj.transform.localScale = Vector3.one;
            CatInfoDraw a_InfoDraw = a_DrawObj.GetComponent<CatInfoDraw>();
            CatInfoDraw.eOption a_CatInfoDrawOption = CatInfoDraw.eOption.Level | CatInfoDraw.eOption.DrawLevelLower;
            a_InfoDraw.Init(m_NCat, a_CatInfoDrawOption);
            a_InfoDraw.button.onClickEventSet(this, "onCatButtonDidPush", "cat", m_NCat);

            // 呼び出し元の名前
            nicknameLabel.text = m_NCat.helperNickname;

            // 装備中のアイテムアイコン
            for (int i = 0; i < 3; ++i)
            {
                // Walks three equipment slots, so attachItemId and itemIcons must each hold at
                // least three entries. An ID of 0 means an empty slot and leaves that icon
                // unchanged.
                int a_ItemID = m_NCat.attachItemId[i];
                if (a_ItemID != 0)
                {
                    itemIcons[i].mainTexture = HotdogResourceManager.ItemIcon_Load(a_ItemID);
                }
            }
        }

        // Starts at level 0, which also re-enables the bet button and fills in the labels.
        UpdateMultiply(0);

        CheckboxUpdate(check, m_bChecked);

        // Without the exp boost feature, its section is hidden, the helper block moves down 90
        // units and the window shrinks to height 180.
        if ( ! GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.BattleExpBoost) )
        {
            expBoostRoot.SetActive(false);
            Vector3 a_Pos = helperRoot.transform.localPosition;
            a_Pos.y -= 90;
            helperRoot.transform.localPosition = a_Pos;
            window.height = 180;
        }

        if (p_OnInitEnd != null)
        {
            // StartCoroutine runs this coroutine up to its first yield, so the callback fires
            // during the Init call itself.
            p_OnInitEnd.Invoke();
        }
        yield return 0;

    }

    /// <summary>
    /// The change callback is called without a null check, so Init must be given one.
    /// </summary>
    public void onCheckboxChecked(UIButtonTween p_Sender)
    {
        m_bChecked = ! m_bChecked;
        TADebug.Log(eTAG, "onCheckboxChecked "+m_bChecked);
        CheckboxUpdate(p_Sender, m_bChecked);
        m_OnCheckedboxChanged(m_bChecked);
    }

    private void UpdateMultiply(int p_nBetLevel)
    {
        m_nBetLevel = p_nBetLevel;
        bool a_bMax = false;
        // The bet button is disabled only at exactly the maximum level.
        if (m_nBetLevel == def.instance.BoostBet_MaxLevel()) { a_bMax = true; }
        if (a_bMax)
        {
            // 賭けるボタンを使用不可に
            betButton.uiButton.isEnabled = false;
        }
        else
        {
            // 賭けるボタンを使用可能に
            betButton.uiButton.isEnabled = true;
        }
        int a_nCoinNum = def.instance.BoostBet_CoinNum(m_nBetLevel);
        float a_fMultiply = def.instance.BoostBet_Multiply(m_nBetLevel);

        // Shows the cost of the current level, its multiplier with one decimal such as 1.5, and
        // the cost of the maximum level.
        betLabel.text        = string.Format("x{0}",    a_nCoinNum);
        multiplyLabel.text    = string.Format("`E{0:0.0}`B!", a_fMultiply);
        maxLabel.text        = string.Format("{0}", def.instance.BoostBet_CoinNum(def.instance.BoostBet_MaxLevel()));
    }

    public void onClearButtonDidPush(UIButtonTween p_Sender)
    {
        UpdateMultiply(0);
    }
    /// <summary>
    /// The next level is the current one plus one, capped at the maximum: 2 with a maximum of 5
    /// gives 3. If the header's coin count is below that level's cost, a yes/no prompt can open the
    /// coin shop. Otherwise the level is applied at once.
    /// </summary>
    public void onBetButtonDidPush(UIButtonTween p_Sender)
    {
        {
            int a_nBetLevel = m_nBetLevel;
            if ( a_nBetLevel < def.instance.BoostBet_MaxLevel() ) { a_nBetLevel += 1; }
            int a_nMaxNeedCoinNum = def.instance.BoostBet_CoinNum(def.instance.BoostBet_MaxLevel());
            int a_nNextNeedCoinNum = def.instance.BoostBet_CoinNum(a_nBetLevel);
            if ( CommonUI.instance.header.Coin_Get() < a_nNextNeedCoinNum )
            {
                string message = Localization.Get("dialog_boost_no_coin");
                DialogHelper.InstantMessageYesNo(message, transform, delegate(Dialog dialog, string tag)
                {
                    dialog.Close(true, delegate(Dialog dialog_)
                    {
                        if (tag == "yes") {
                            DialogShop a_Dialog = DialogShop.Create(DialogShop.eKind.Coin, true, null, delegate(Dialog shop, string shopTag) {
                                shop.Close(true, delegate(Dialog shop_) {
                                    // Coins are checked again after the shop closes, because the
                                    // player may have left without buying; the level is raised
                                    // only if they can now afford it.
                                    if (CommonUI.instance.header.Coin_Get() >= a_nNextNeedCoinNum)
                                    {
                                        UpdateMultiply(a_nBetLevel);
                                    }
                                });
                            });
                            a_Dialog.Open();
                        }
                    });
                }, null);
            }
            else
            {
                UpdateMultiply(a_nBetLevel);
            }
        }
    }
    void onCatButtonDidPush(UIButtonTween p_Sender)
    {
        string p_String = p_Sender.stringValue;
        int p_Int = p_Sender.intValue;
        TADebug.Log(eTAG, "onCatButtonDidPush "+p_Sender.gameObject.GetInstanceID()+","+p_String+"/"+p_Int);
        // The cat comes from the value bound when the card's click handler was set in Init_Exec.
        if ( m_Callback != null ) { m_Callback((NCat)p_Sender.objValue); }
    }
    /// <summary>
    /// The state is shown only through checkIcon.
    /// </summary>
    private void CheckboxUpdate(UIButtonTween p_Button, bool p_bChecked)
    {
        checkIcon.enabled = p_bChecked;
    }

	void Start ()
    {
    }

	void Update ()
    {
	}

	void LateUpdate ()
    {
	}
}
