/*
 * Builds the shop's purchase confirmation dialogs. Each static factory loads its own prefab,
 * parents it, leaves it inactive and runs the matching private InitFor method before the caller
 * opens it. Dia, coin and book confirmations only fill message text and hide the quantity row.
 * Item and special confirmations add an item info panel and a quantity stepper whose count and
 * total live in three fields shared by UpdateDraw and onBuyButtonDidPush. Palace and build-finish
 * confirmations compare upgrade stats for two grades and load palace pictures asynchronously, and
 * BuildFinish_Start can then play a reveal animation.
 */
using System.Collections;
using UnityEngine;

public class DialogShopConfirm : Dialog
{
    public UILabel message0;
    public UILabel message1;
    public GameObject itemInfoRoot;
    public ItemInfoDraw prefItemInfoDraw;

    public UISprite iconSp0;
    public UISprite iconSp1;
    public GameObject buyRoot;
    public UILabel totalBuyNumLabel;
    public UILabel totalBuyPriceLabel;
    public UIButtonTween plusButton;
    public UIButtonTween minusButton;
    /// <summary>
    /// Quantity stepper state: units chosen, their summed price and the price of one unit.
    /// onBuyButtonDidPush keeps the total equal to count times unit price by adding or subtracting
    /// one unit price per press.
    /// </summary>
    int m_nTotalBuyNum;
    int m_nTotalBuyPrice;
    int m_nItemPrice;

    public UITexture beforeTex;
    public UITexture afterTex;
    public UISprite afterTexBg;
    public UILabel message2;
    public GameObject afterSecretRoot;
    public GameObject prefBuildFiishEffect;

    public UILabel term;

    public int totalBuyNum
    {
        get
        {
            return m_nTotalBuyNum;
        }
    }

    public int totalBuyPrice
    {
        get
        {
            return m_nTotalBuyPrice;
        }
    }

    public int itemPrice
    {
        get
        {
            return m_nItemPrice;
        }
    }

    /// <summary>
    /// True when the unit price is in diamonds (special items). UpdateDraw then skips the coin
    /// check, so the plus button keeps whatever state it already had.
    /// </summary>
    bool isByItemDia;

    /// <summary>
    /// Each factory deactivates the new dialog before initialising it, so the dialog stays hidden
    /// until the caller opens it.
    /// </summary>
    public static DialogShopConfirm CreateForDia(int p_nDiaNum, string p_Price, string p_SaleMessage, Transform parent, onDialogButtonDidPush del)
    {
        DialogShopConfirm newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogShopConfirm>("Menu/DialogShopDiaConfirm");
        newDialog.AttachParent(parent);
        newDialog.gameObject.SetActive(false);
        newDialog.InitForDia(p_nDiaNum, p_Price, p_SaleMessage, del);
        return newDialog;
    }

    public static DialogShopConfirm CreateForCoin(int p_nCoinNum, int p_nNeedDiaNum, string p_SaleMessage, Transform parent, onDialogButtonDidPush del)
    {
        DialogShopConfirm newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogShopConfirm>("Menu/DialogShopCoinConfirm");
        newDialog.AttachParent(parent);
        newDialog.gameObject.SetActive(false);
        newDialog.InitForCoin(p_nCoinNum, p_nNeedDiaNum, p_SaleMessage, del);
        return newDialog;
    }

    public static DialogShopConfirm CreateForItem(ItemTable.Data p_Data, string p_SaleMessage, Transform parent, onDialogButtonDidPush del)
    {
        DialogShopConfirm newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogShopConfirm>("Menu/DialogShopItemConfirm");
        newDialog.AttachParent(parent);
        newDialog.gameObject.SetActive(false);
        newDialog.InitForItem(p_Data, p_SaleMessage, del);
        return newDialog;
    }

    public static DialogShopConfirm CreateForSpecialItem(ShopTable.Data p_ShopData, ItemTable.Data p_ItemData, string p_SaleMessage, Transform parent, onDialogButtonDidPush del)
    {
        DialogShopConfirm newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogShopConfirm>("Menu/DialogShopSpecialConfirm");
        newDialog.AttachParent(parent);
        newDialog.gameObject.SetActive(false);
        newDialog.InitForSpecial(p_ShopData, p_ItemData, p_SaleMessage, del);
        return newDialog;
    }

    public static DialogShopConfirm CreateForPalace(
        int p_nToGrade
        , int p_nNeedDiaNum
        , int p_nNeedCoinNum
        , string p_SaleMessage
        , Transform parent
        , onDialogButtonDidPush del)
    {
        DialogShopConfirm newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogShopConfirm>("Menu/DialogShopPalaceConfirm");
        newDialog.AttachParent(parent);
        newDialog.gameObject.SetActive(false);
        newDialog.InitForPalace(p_nToGrade, p_nNeedDiaNum, p_nNeedCoinNum, p_SaleMessage, del);
        return newDialog;
    }

    public static DialogShopConfirm CreateForBuildFinish(
        int p_nToGrade
        , int p_nNeedDiaNum
        , int p_nNeedCoinNum
        , Transform parent
        , onDialogButtonDidPush del)
    {
        DialogShopConfirm newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogShopConfirm>("Menu/DialogShopBuildFinishConfirm");
        newDialog.AttachParent(parent);
        newDialog.gameObject.SetActive(false);
        newDialog.InitForBuildFinish(p_nToGrade, p_nNeedDiaNum, p_nNeedCoinNum, del);
        return newDialog;
    }

    public static DialogShopConfirm CreateForBook(obvitro.network.ResultBookGet.Book p_Data, bool p_bIs1Day, Transform parent, onDialogButtonDidPush del)
    {
        DialogShopConfirm newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogShopConfirm>("Menu/DialogShopBookConfirm");
        newDialog.AttachParent(parent);
        newDialog.gameObject.SetActive(false);
        newDialog.InitForBook(p_Data, p_bIs1Day, del);
        return newDialog;
    }

    /// <summary>
    /// Only fills the two message lines and hides the quantity row when the prefab has one. The
    /// stepper fields stay at their default of zero.
    /// </summary>
    void InitForDia(int p_nDiaNum, string p_Price, string p_SaleMessage, onDialogButtonDidPush p_Del)
    {
        Init();
        m_Del = p_Del;
        message0.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_dia_message0"), p_nDiaNum));
        message1.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_dia_message1"), p_Price));

        if (buyRoot != null)
            buyRoot.SetActive(false);
    }

    /// <summary>
    /// The first number goes into the coin amount message and the second into the diamond cost
    /// message. As in the dia case, no stepper is shown.
    /// </summary>
    void InitForCoin(int p_nDiaNum, int p_nNeedDiaNum, string p_SaleMessage, onDialogButtonDidPush p_Del)
    {
        Init();
        m_Del = p_Del;
        message0.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_coin_message0"), p_nDiaNum));
        message1.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_coin_message1"), p_nNeedDiaNum));

        if (buyRoot != null)
            buyRoot.SetActive(false);
    }

    void InitForPalace(int p_nToGrade, int p_nNeedDiaNum, int p_nNeedCoinNum, string p_SaleMessage, onDialogButtonDidPush p_Del)
    {
        Init();
        m_Del = p_Del;

        // A target grade of 1 is worded as a garden, and any other target grade as a palace.
        if (p_nToGrade == 1)
            message0.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_garden_message0")));
        else
            message0.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_palace_message0")));

        // A currency button is shown with an "xN" label only when its cost is positive. For
        // example, 30 diamonds and 0 coins leaves button 0 reading "x30" and hides button 1.
        if (p_nNeedDiaNum > 0)
            ButtonLabelSet(0, string.Format("x{0}", p_nNeedDiaNum), eColor.Blue);
        else
            buttons[0].gameObject.SetActive(false);

        if (p_nNeedCoinNum > 0)
            ButtonLabelSet(1, string.Format("x{0}", p_nNeedCoinNum), eColor.Blue);
        else
            buttons[1].gameObject.SetActive(false);

        if (buyRoot != null)
            buyRoot.SetActive(false);

        // Passing false loads only the current-grade picture; the after picture is left empty
        // here.
        PalaceUpgarade_Init(p_nToGrade, false);
    }

    /// <summary>
    /// Reads the PALACE_UPGRADE rows at index grade-1 for the current grade and at index grade for
    /// the target. For p_nToGrade 2 it compares entries 1 and 2.
    /// </summary>
    void PalaceUpgarade_Init(int p_nToGrade, bool p_DrawAfterTex)
    {
        int lp0 = def.instance.etcTable.table["PALACE_UPGRADE_LP"].Int(p_nToGrade - 1);
        int vote0 = def.instance.etcTable.table["PALACE_UPGRADE_VOTE"].Int(p_nToGrade - 1);
        int time0 = def.instance.etcTable.table["PALACE_UPGRADE_TIME"].Int(p_nToGrade - 1);

        int lp1 = def.instance.etcTable.table["PALACE_UPGRADE_LP"].Int(p_nToGrade);
        int vote1 = def.instance.etcTable.table["PALACE_UPGRADE_VOTE"].Int(p_nToGrade);
        int time1 = def.instance.etcTable.table["PALACE_UPGRADE_TIME"].Int(p_nToGrade);

        // The "+#;-#;0" format signs each value: 5 becomes "+5", -3 becomes "-3" and 0 stays "0".
        string string0 = string.Format(Localization.Get("dialog_shop_confirm_palace_message2_0"), lp0.ToString("+#;-#;0"), lp1.ToString("+#;-#;0"));
        string string1 = string.Format(Localization.Get("dialog_shop_confirm_palace_message2_1"), vote0.ToString("+#;-#;0"), vote1.ToString("+#;-#;0"));

        string string2;
        // A target upgrade time of zero selects the garden wording, which takes no number;
        // otherwise the time is inserted into the palace wording.
        if (time1 == 0)
            string2 = string.Format(Localization.Get("dialog_shop_confirm_garden_message2_2"));
        else
            string2 = string.Format(Localization.Get("dialog_shop_confirm_palace_message2_2"), time1);

        string message2string = string0;

        // The vote line is dropped when both grades have zero votes, so the text has two lines
        // instead of three.
        if (vote0 != 0 || vote1 != 0)
            message2string += "\n" + string1;

        message2string += "\n" + string2;

        message2.text = message2string;

        // Both loads finish asynchronously, so the textures arrive after this method returns. The
        // after texture is hidden as soon as it lands and is shown only by BuildFinish_Exec.
        PalaceBg_Load(p_nToGrade - 1, (Texture2D tex) => 
        {
            beforeTex.mainTexture = tex;
        });

        if (p_DrawAfterTex == true)
        {
            PalaceBg_Load(p_nToGrade, (Texture2D tex) =>
            {
                afterTex.mainTexture = tex;
                afterTex.enabled = false;
            });
        }
    }

    void PalaceBg_Load(int p_nGrade, System.Action<Texture2D> p_InitEndCallback)
    {
        // D2 pads the grade to two digits, so grade 3 loads "pic_palace_03" and grade 12 loads
        // "pic_palace_12".
        string type = string.Format("pic_palace_{0:D2}", p_nGrade);

        HotdogResourceManager.MenuBg_LoadAsync(type, (Texture2D tex) => 
        {
            // The null check lets a caller pass no callback and still start the load.
            if (p_InitEndCallback != null)
                p_InitEndCallback(tex);
        }, "png");
    }

    void InitForBuildFinish(int p_nToGrade, int p_nNeedDiaNum, int p_nNeedCoinNum, onDialogButtonDidPush p_Del)
    {
        Init();
        m_Del = p_Del;

        // When no diamonds are needed, the cost is shown in coins and the first icon is switched
        // to the coin sprite.
        if (p_nNeedDiaNum > 0)
            message0.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_build_finish_dia_message0"), p_nNeedDiaNum));
        else
        {
            message0.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_build_finish_coin_message0"), p_nNeedCoinNum));
            iconSp0.spriteName = "ui_icon_coin";
        }

        if (p_nNeedDiaNum > 0)
            ButtonLabelSet(0, string.Format("x{0}", p_nNeedDiaNum), eColor.Blue);
        else
            buttons[0].gameObject.SetActive(false);

        if (p_nNeedCoinNum > 0)
            ButtonLabelSet(1, string.Format("x{0}", p_nNeedCoinNum), eColor.Blue);
        else
            buttons[1].gameObject.SetActive(false);

        if (buyRoot != null)
            buyRoot.SetActive(false);

        // Unlike the palace case, this also loads the after picture; hiding its background next
        // keeps both out of sight until the reveal.
        PalaceUpgarade_Init(p_nToGrade, true);

        afterTexBg.enabled = false;
    }

    public void BuildFinish_Start(System.Action p_Callback)
    {
        StartCoroutine(BuildFinish_Exec(p_Callback));
    }

    /// <summary>
    /// Blocks input and plays the effect on the after picture. After 0.3 s it shows the after
    /// picture and its background and hides the secret overlay, then animates, and calls p_Callback
    /// about 2.3 s after the start.
    /// </summary>
    IEnumerator BuildFinish_Exec(System.Action p_Callback)
    {
        InputDisable(true);

        FxDraw a_Fx = FxDraw.Create(prefBuildFiishEffect, afterTex.transform, Vector3.zero, 24);

        yield return new WaitForSeconds(0.3f);

        afterTex.enabled = true;
        afterTexBg.enabled = true;
        afterSecretRoot.SetActive(false);

        // The ping-pong tween swells to 1.3 over 0.5 s and shrinks back over the next 0.5 s, so
        // one full swell fits inside the 1 s wait that follows.
        TweenScale a_TS = TweenScale.Begin(afterTex.gameObject, 0.5f, new Vector3(1.3f, 1.3f, 1.0f));
        a_TS.method = UITweener.Method.EaseOut;
        a_TS.style = UITweener.Style.PingPong;

        yield return new WaitForSeconds(1.0f);
        // Destroying the tween component after that wait stops the pulsing at about its starting
        // scale, and the picture then rests for one more second.
        GameObject.Destroy(a_TS);

        yield return new WaitForSeconds(1.0f);

        p_Callback();
    }

    void InitForItem(ItemTable.Data p_ItemData, string p_SaleMessage, onDialogButtonDidPush p_Del)
    {
        Init();
        m_Del = p_Del;
        message0.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_item_message0"), p_ItemData.Dispname));
        message1.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_item_message1"), p_ItemData.Price));

        {
            // The info panel is placed under itemInfoRoot. Its item record carries the player's
            // owned count of this item, so the panel can show how many are already held.
            ItemInfoDraw a_InfoDraw = GameObject.Instantiate<ItemInfoDraw>(prefItemInfoDraw);
            GameUtils.AttachChild(itemInfoRoot, a_InfoDraw.gameObject);
            TANGUIUtil.DepthOffset(a_InfoDraw.gameObject, 2);
            NItem a_Item = GameInfo.instance.myInfo.CreateNItem(p_ItemData.ID, 0, false);
            a_Item.num = GameInfo.instance.myInfo.Item_HasCount(p_ItemData.ID);
            a_InfoDraw.Init(a_Item, GameInfo.instance.myInfo);
        }

        m_nItemPrice = p_ItemData.Price;
        m_nTotalBuyNum = 1;
        m_nTotalBuyPrice = m_nItemPrice * m_nTotalBuyNum;

        // If one unit costs more than the coins held, the stepper starts at 0 instead of 1. For
        // example, price 120 with 100 coins gives count 0 and total 0, so UpdateDraw disables the
        // minus, plus (100 < 0 + 120) and first dialog buttons.
        int a_nCoin = CommonUI.instance.header.Coin_Get();
        if (a_nCoin < m_nTotalBuyPrice)
        {
            m_nTotalBuyNum = 0;
            m_nTotalBuyPrice = 0;
        }
        isByItemDia = false;

        UpdateDraw();
    }

    void InitForSpecial(ShopTable.Data p_ShopData, ItemTable.Data p_ItemData, string p_SaleMessage, onDialogButtonDidPush p_Del)
    {
        Init();
        m_Del = p_Del;
        message0.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_item_message0"), p_ItemData.Dispname));
        message1.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_coin_message1"), p_ShopData.needDia));

        {
            ItemInfoDraw a_InfoDraw = GameObject.Instantiate<ItemInfoDraw>(prefItemInfoDraw);
            GameUtils.AttachChild(itemInfoRoot, a_InfoDraw.gameObject);
            TANGUIUtil.DepthOffset(a_InfoDraw.gameObject, 2);
            NItem a_Item = GameInfo.instance.myInfo.CreateNItem(p_ItemData.ID, 0, false);
            a_Item.num = GameInfo.instance.myInfo.Item_HasCount(p_ItemData.ID);
            a_InfoDraw.Init(a_Item, GameInfo.instance.myInfo);
        }

        // The unit price is the shop entry's diamond cost, and no balance check is made here, so
        // the stepper starts at 1 unconditionally.
        m_nItemPrice = p_ShopData.needDia;
        m_nTotalBuyNum = 1;
        m_nTotalBuyPrice = m_nItemPrice * m_nTotalBuyNum;
        isByItemDia = true;

        UpdateDraw();
    }

    void InitForBook(obvitro.network.ResultBookGet.Book p_Data, bool p_bIs1Day, onDialogButtonDidPush p_Del)
    {
        Init();
        m_Del = p_Del;

        // A one-day rental shows price_1day with a coin icon and a term notice. Otherwise the
        // price comes from PriceGet and the term label is cleared.
        if (p_bIs1Day == true)
        {
            int a_nPrice = p_Data.price_1day;
            message0.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_book1day_message0"), p_Data.title));
            message1.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_book1day_message2"), a_nPrice));
            iconSp1.spriteName = "ui_icon_coin";
            term.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_book1day_term")));
        }
        else
        {
            int a_nPrice = p_Data.PriceGet();
            message0.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_book_message0"), p_Data.title));
            message1.text = def.Keyword_Conv(string.Format(Localization.Get("dialog_shop_confirm_book_message2"), a_nPrice));
            term.text = string.Empty;
        }

        if (buyRoot != null)
            buyRoot.SetActive(false);
    }

    /// <summary>
    /// Refreshes the labels and the three stepper-related buttons from the current fields. For coin
    /// purchases, plus stays enabled only if one more unit fits the coins: with 250 coins at 120
    /// each, a count of 1 (total 120) can go to 2, but at 2 (total 240) plus is disabled because
    /// 250 &lt; 360.
    /// </summary>
    void UpdateDraw()
    {
        totalBuyPriceLabel.text = m_nTotalBuyPrice.ToString();
        totalBuyNumLabel.text = string.Format("{0}", m_nTotalBuyNum);

        if (isByItemDia == false)
        {
            int a_nCoin = CommonUI.instance.header.Coin_Get();
            // Compares the total after one more step against the coins.
            if (a_nCoin < m_nTotalBuyPrice + m_nItemPrice)
                plusButton.forceDisable();
            else
                plusButton.forceEnable();
        }

        // Disabling minus at zero is what keeps the count from going negative, since
        // onBuyButtonDidPush applies no lower bound itself.
        if (m_nTotalBuyNum == 0)
            minusButton.forceDisable();
        else
            minusButton.forceEnable();

        // The first dialog button is disabled while the count is zero, so it cannot be pressed
        // with nothing chosen.
        if (m_nTotalBuyNum == 0)
            buttons[0].forceDisable();
        else
            buttons[0].forceEnable();
    }

    /// <summary>
    /// Any sender whose stringValue is not "+" counts as minus. Each press moves the count by one
    /// and the total by one unit price, then redraws.
    /// </summary>
    public void onBuyButtonDidPush(UIButtonTween p_Sender)
    {
        if (p_Sender.stringValue == "+")
        {
            ++m_nTotalBuyNum;
            m_nTotalBuyPrice += m_nItemPrice;
        }
        else
        {
            --m_nTotalBuyNum;
            m_nTotalBuyPrice -= m_nItemPrice;
        }
        UpdateDraw();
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
