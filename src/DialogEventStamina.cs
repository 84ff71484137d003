/*
 * Shows an event's stamina as a row of on/off icons plus a label that counts down to the next
 * recovery, or shows how far stamina is over the cap, and lets the player refill stamina for
 * diamonds. Init resets the state, may swap in the event textures, reads the event's info and
 * draws once. Update redraws while stamina is below the cap or differs from m_nStamina, and
 * onButtonDidPush runs the refill dialogs and redraws after a refill. All drawing goes through
 * DispUpdate, which reads the stamina count and last-reduce time from m_EventInfo.
 */
using UnityEngine;

public class DialogEventStamina : MonoBehaviour {

	/// <summary>	ダイアログのタグ.	</summary>
	public static string	eTAG	= "DialogEventStamina";

	/// <summary>残り時間.	</summary>
	public UILabel overLabel;

	/// <summary>ボタン（＋）.	</summary>
	public UIButtonTween plusButton;

	/// <summary>アイコンのサンプルON  割分.	</summary>
	public UITexture[] staminaIconOn;

	/// <summary>アイコンのサンプルOFF　引く分.	</summary>
	public UITexture[] staminaIconOff;

	/// <summary>スタミナのウィンドウの.	</summary>
	public UITexture staminaWindow;

	/// <summary>スタミナ名.	</summary>
	private string m_StaminaName;

	/// <summary>イベント情報.	</summary>
	private GameInfo.EventInfo m_EventInfo;

	/// <summary>残り時間.	</summary>
	private long  m_OldStaminaTime;

	/// <summary>スタミナ.	</summary>
	private int	m_nStamina;

	/// <summary>スタミナ.	</summary>
	private int	m_nMaxStamina;

	/// <summary>Events type  eventの種類を.	</summary>
	private NEvent.eType m_CurrentEventType;

	/// <summary>if set to <c>true</c> [label disp]  labelを出すか.	</summary>
	private  bool m_bLabelDisp;

	///------------------------------------------------------------------------------------------
	///	Properties
	///------------------------------------------------------------------------------------------
	/// <summary>	スタミナ名取得. 	</summary>
	public string staminaName
	{
		get
		{
			return m_StaminaName;
		}
	}

	/// <summary>
	/// スタミナ情報を取得する.
	/// </summary>
	/// <returns>情報</returns>
	public GameInfo.EventInfo CurrentEventInfro 
	{ 
		get
		{
			return m_EventInfo;
		}
		
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="p_Event">Eventクラス.</param>
	/// <param name="p_bIsLabelDisp">labelの表示</param>
	public void Init(NEvent p_Event, bool p_bIsLabelDisp = true )
	{
		// These defaults remain when p_Event is null: with no event info DispUpdate treats stamina
		// as 0, so every off icon is shown, and the label falls to "00:00" because the elapsed
		// time since 0 exceeds the heal interval.
		m_StaminaName = string.Empty;
		m_EventInfo = null;
		m_OldStaminaTime = 0;
		m_nStamina = 0;
		m_nMaxStamina = 5;
		m_CurrentEventType = NEvent.eType.Null;

		if (p_Event != null)
		{
			string[] resourcePath = new string[]
			{
				"event/ui_event_hell_stamina_bar",
				"event/ui_event_hell_stamina_on",
				"event/ui_event_hell_stamina_off",
			};

			// テクスチャのロード.
			if (HotdogAssetBundleLoader.existsInCatalog("event")) {
				LoadTexture(resourcePath[0], resourcePath[1], resourcePath[2]);
			}
			int nEventNo = p_Event.event_no;
			m_EventInfo = GameInfo.instance.EventInfoGet(nEventNo);
			// reward_item_num_3 serves both as the stamina cap and as the amount restored by a
			// refill.
			m_nMaxStamina = (int)(p_Event.reward_item_num_3);
			m_CurrentEventType = p_Event.event_type;
			m_StaminaName = string.Format(Localization.Get("event_stamina_" + nEventNo));
			m_OldStaminaTime = m_EventInfo.lastStaminaReduceUnixTime;
		}
		m_bLabelDisp = p_bIsLabelDisp;
		// Label visibility is fixed here; DispUpdate also skips the label text when m_bLabelDisp
		// is false.
		overLabel.gameObject.SetActive(m_bLabelDisp);
		DispUpdate(GameUtils.UnixTime());
	}

	/// <summary>
	/// テクスチャのロード.
	/// </summary>
	/// <param name="p_Window">スタミナのテクスチャの名前.</param>
	/// <param name="p_StaminaOn">スタミナ増えるときのアイコンのテクスチャの名前.</param>
	/// <param name="p_StaminaOff">スタミナ減るときのアイコンのテクスチャの名前.</param>
	private void LoadTexture(string p_Window, string p_StaminaOn, string p_StaminaOff)
	{
		Texture2D tmpTexture = null;

		if (staminaWindow != null)
		{
			// staminaWindow is cleared after its texture is set, so a later LoadTexture call on
			// this component leaves the window alone.
			tmpTexture = ResourceManager.TextureLoad(p_Window, true);
			staminaWindow.mainTexture = tmpTexture;
			staminaWindow = null;
		}

		// アイコンのサンプルON
		if (staminaIconOn != null && staminaIconOn.Length > 0)
		{
			// One texture is loaded once and shared by every icon in the array; the off icons
			// below work the same way.
			tmpTexture = ResourceManager.TextureLoad(p_StaminaOn, true);
			foreach (UITexture tmpSprite in staminaIconOn)
			{
				tmpSprite.mainTexture = tmpTexture;
			}
		}

		// アイコンのサンプルOFF
		if (staminaIconOff != null && staminaIconOff.Length > 0)
		{
			tmpTexture = ResourceManager.TextureLoad(p_StaminaOff, true);
			foreach (UITexture tmpSprite in staminaIconOff)
			{
				tmpSprite.mainTexture = tmpTexture;
			}
		}
	}

	/// <summary>
	/// ＋ボタンを押した時.
	/// </summary>
	/// <param name="p_Sender">Unity Sender.</param>
	public void onButtonDidPush(UIButtonTween p_Sender)
	{
		// Nothing happens before Init has found event info, or once hasEvent no longer reports
		// this event type.
		if (m_EventInfo == null)
		{
			return;
		}
		if( HotdogUtils.instance.hasEvent(m_CurrentEventType) == null ){
			return;
		}
		const int kNeedDia = 1;	// 必要ダイヤ.
		if (CommonUI.instance.header.Dia_Get() < kNeedDia)
		{
			string tmpMsg = string.Format(Localization.Get("event_stamina_notenough_dia"), m_StaminaName, m_nMaxStamina);
			// ダイヤが足りない.
			DialogHelper.Create(null, tmpMsg, Dialog.eType.YesNo, false, null, (Dialog dialog, string btag) => {
				// Each dialog is closed first, and the follow-up action runs in its close
				// callback.
				dialog.Close(true, (Dialog dialog_) => {
					if (btag == "yes")
					{ // ショップを開く.
						DialogShop dialogShop = DialogShop.Create(DialogShop.eKind.Dia, true, null, (Dialog shop, string shopTag) => {
							shop.Close(true, (Dialog shop_) => {});
						});
						dialogShop.Open();
					}
				});
			}).Open();
		}
		else
		{
			string tmpMsg = string.Format (Localization.Get ("event_stamina_heal"), m_StaminaName, m_nMaxStamina);
			// 回復出来る.
			DialogHelper.Create(null, tmpMsg, Dialog.eType.YesNo, false, null, (Dialog dialog, string btag) => {
				dialog.Close(true, (Dialog dialog_) => {
					if (btag == "yes")
					{ // 回復
						// Stamina is added and saved before the diamond is spent, and the display
						// is redrawn only after the OK message is closed.
						m_EventInfo.StaminaAdd(m_nMaxStamina, true);	// スタミナ回復処理.
						GameInfo.Save();	// Flashメモリに格納.
						// ダイヤの使用.
						CommonUI.instance.header.Dia_Use(kNeedDia, true);
						// ガチャのＳＥ.
						SoundHelper.instance.SePlay(SoundHelper.eNo.se_item_buysell);
						// analytics: event(stamina, buy).
						AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.MAP, AnalyzeHelper.eAction.EVENT_BUY, "stamina", kNeedDia);
						
						tmpMsg = string.Format (Localization.Get ("event_stamina_heal_msg"), m_StaminaName, m_nMaxStamina);
						// 回復出来たよメッセージ.
						DialogHelper.Create(null, tmpMsg, Dialog.eType.OK, false, null, (Dialog dialog__, string tag__) =>
						                    { dialog__.Close();
							DispUpdate(GameUtils.UnixTime()); // 表示更新
						}).Open();
					}
				});
			}).Open();
		}
	}

	/// <summary>
	/// スタミナの更新.
	/// </summary>
	/// <param name="p_nowTime">現在の時間.</param>
	private void DispUpdate(long p_nowTime)
	{
		int	tmpNow = 0;
		long tmpOld = 0;
		if (m_EventInfo != null)
		{
			// With no event info, both values stay 0.
			tmpNow = m_EventInfo.nStamina;
			tmpOld = m_EventInfo.lastStaminaReduceUnixTime;
		}

		if (staminaIconOn != null && staminaIconOn.Length > 0)
		{
			for (int i = 0; i < staminaIconOn.Length; i++)
			{
				// The on and off icons complement each other by index: with stamina 3 and five
				// slots, on icons 0–2 and off icons 3–4 are shown.
				bool	bDisp	= i < tmpNow;
				staminaIconOn[i].gameObject.SetActive(bDisp);
			}
		}

		if (staminaIconOff != null && staminaIconOff.Length > 0)
		{
			for (int i = 0; i < staminaIconOff.Length; i++)
			{
				bool	bDisp	= i < tmpNow;
				staminaIconOff[i].gameObject.SetActive(!bDisp);
			}
		}

		if (m_bLabelDisp)
		{
			// ラベル表示更新.
			string tmpText = "00:00";
			if (tmpNow >= m_nMaxStamina)
			{
				// At or above the cap the label shows the excess, for example stamina 7 with cap 5
				// gives "+2", and exactly at the cap it gives "+0".
				tmpText = "+" + (tmpNow - m_nMaxStamina).ToString();
			}
			else
			{
				// Remaining seconds equal the heal interval (hN minutes converted by c_MinToSec)
				// minus the time since the last reduce. For example, with a 1800-second interval,
				// c_MinToSec of 60 and 1700 seconds elapsed, nHealSec is 100 and the label reads
				// "01:40".
				long tmpSa = p_nowTime - tmpOld;
				int	hN = def.c_EventStaminaHealMin;
				long nHealSec = (int)((hN) * defSystem.c_MinToSec) - tmpSa;
				// Once the interval has fully elapsed, nHealSec is at most 0 and the label keeps
				// "00:00".
				if (nHealSec > 0)
				{
					long min = nHealSec / (int)(defSystem.c_MinToSec);
					long sec = nHealSec % (int)(defSystem.c_MinToSec);
					tmpText = string.Format("{0:D2}:{1:D2}", min, sec);
				}
			}
			overLabel.text = tmpText;
		}
		m_OldStaminaTime = p_nowTime;
		return;
	}

	/// <summary>
	/// Start
	/// </summary>
	private void Start()
	{

	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	private void Update()
	{
		if (m_EventInfo == null)
		{
			return;
		}

		// 「時間」か「stamina」が変わったら、Disp更新.
		if (m_EventInfo.nStamina < m_nMaxStamina || m_EventInfo.nStamina != m_nStamina)
		{
			DispUpdate(GameUtils.UnixTime());
		}
	}
}
