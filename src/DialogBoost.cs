/*
 * Lets the player pick a bet level from 0 up to def's maximum and reports it through
 * OnBetButtonDidPush. Each bet press raises the level by one, after checking the header's coin
 * count against the new level's cost. When coins are short it offers the coin shop and applies the
 * level only if enough coins are held once the shop closes. UpdateMultiply is the one place that
 * stores the level and refreshes the labels and button state.
 */
using UnityEngine;
using System.Collections;

public class DialogBoost : Dialog
{
	public delegate void OnBetButtonDidPush(Dialog sender, string buttonTag, int betLevel);

	public UILabel betLabel;
	public UILabel multiplyLabel;
	public UILabel maxLabel;

	public static string eTAG = "DialogBoost";

	/// <summary>
	/// Index into def's BoostBet tables; it is 0 after Init and again in Start.
	/// </summary>
	int m_nBetLevel = 0;

	protected OnBetButtonDidPush m_BetDel = null;

	public static DialogBoost Create(Transform parent, OnBetButtonDidPush del)
	{
		DialogBoost dialog = ResourceManager.PrefabLoadAndInstantiate<DialogBoost>("Menu/DialogBoost");
		dialog.AttachParent(parent);
		dialog.gameObject.SetActive(false);
		dialog.Init(del);

		return dialog;
	}

	public void Init(OnBetButtonDidPush p_Del)
	{
		m_BetDel = p_Del;
		m_nBetLevel = 0;
	}

	void UpdateMultiply(int p_nBetLevel)
	{
		m_nBetLevel = p_nBetLevel;

		bool flag = false;
		if( m_nBetLevel == def.instance.BoostBet_MaxLevel() ) {
			flag = true;
		}
		if( flag ) {
			// buttons[2] is disabled exactly at the max level and re-enabled below it.
			buttons[2].uiButton.isEnabled = false;
		}
		else {
			buttons[2].uiButton.isEnabled = true;
		}

		int nCoinNum = def.instance.BoostBet_CoinNum(m_nBetLevel);
		float fMultiply = def.instance.BoostBet_Multiply(m_nBetLevel);

		betLabel.text = string.Format("x{0}", nCoinNum);
		multiplyLabel.text = string.Format("`E{0:0.0}`B!", fMultiply);
		maxLabel.text = string.Format("{0}", def.instance.BoostBet_CoinNum(def.instance.BoostBet_MaxLevel()));

		MessageSet(Localization.Get("dialog_boost_message"));
	}

	//	Undoボタンが押された
	public void onClearButtonDidPush(UIButtonTween p_Sender)
	{
		UpdateMultiply(0);
	}

	//	ベットボタンが押された
	public void onBetButtonDidPush(UIButtonTween p_Sender)
	{
		int a_nBetLevel = m_nBetLevel;
		// At the max level the level is not raised, and the coin check runs for the current level
		// again.
		if( a_nBetLevel < def.instance.BoostBet_MaxLevel() ) {
			a_nBetLevel++;
		}


		//	現段階で当選できる上限枚数を取得する
		int a_nMaxNeedCoinNum = def.instance.BoostBet_CoinNum(def.instance.BoostBet_MaxLevel());

		//	現段階で必要なコイン数を取得する
		int a_nNextNeedCoinNum = def.instance.BoostBet_CoinNum(a_nBetLevel);

		//	現段階で必要なコイン数がなかったらダイアログ表示
		if( CommonUI.instance.header.Coin_Get() < a_nNextNeedCoinNum ) {

			string a_ErrorMessage = Localization.Get("dialog_boost_no_coin");

			DialogHelper.InstantMessageYesNo(a_ErrorMessage, transform, (d, btag) => {
				d.Close(true, (d_) => 
				{
					if( btag == eYes ) {
						DialogShop dialog = DialogShop.Create(DialogShop.eKind.Coin, true, null, (shop, shopTag) => {
							shop.Close(true, (shop_) => {
								// Coins are checked again after the shop, so the level advances
								// only when it is affordable.
								if( CommonUI.instance.header.Coin_Get() >= a_nNextNeedCoinNum ) {
									UpdateMultiply(a_nBetLevel);
								}
							});
						});
						dialog.Open();
					}
				});
			});
		}
		else {
			UpdateMultiply(a_nBetLevel);
		}
	}

	//	めくるボタンが押された
	public void onDecideButtonDidPush(UIButtonTween p_Sender)
	{
		// Decide reports the current level; cancel below always reports 0.
		m_BetDel(this, p_Sender.stringValue, m_nBetLevel);
	}

	//	キャンセルボタンが押された
	public void onCancelButtonDidPush(UIButtonTween p_Sender)
	{
		m_BetDel(this, p_Sender.stringValue, 0);
	}

	void OnDestroy()
	{
	}

	IEnumerator Start()
	{
		UpdateMultiply(0);

		while (!m_bOpened) yield return 0;
	}
}
