/*
 * Fills one gacha entry panel from a GachaTable row. It picks the banner image and sizes the root
 * widget to it, then decides which payment buttons (ticket, coin or dia, event point, dia-only)
 * stay live. Each live button gets a four-string payload in generalData.stringArrayValue: display
 * name, payment kind, amount and icon sprite. Free entries instead tag the main button "FREE". The
 * event-point section runs after the coin/dia section because it overwrites the coin/dia button's
 * payload, and the message label is set last from the quiz or free-gacha state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogGachaItem : MonoBehaviour
{
	public UIWidget		rootWidget;
	public UIButtonTween		button;
	public UIButtonTween		buttonTicket;
	public UIButtonTween		buttonDiaCoin;
	public UIButtonTween		buttonEventPoint;
	public UIButtonTween		buttonDiaOnly;
	public UIButtonTween		buttonDiaConf;
	public UITexture		bannerTex;
	public UILabel			ticketName;
	public UISprite			ticketIcon;
	public UILabel			ticketNum;
	public UILabel			diaCoinName;
	public UISprite			diaCoinIcon;
	public UILabel			diaCoinNum;
	public UILabel			eventPointName;
	public UISprite			eventPointIcon;
	public UILabel			eventPointNum;
	public UISprite			endIcon;
	public UILabel			messageLabel;
	public UISprite			pointBackGround;
	public UILabel			pointName;
	public UISprite			pointIcon;
	public UILabel			pointNum;

	public static string eTAG = "DialogGachaItem";

	public void Init(GachaTable.Data p_Data, int p_nCurrentEventNo)
	{
		string imgPath;

		// With no variant count the base image name is used as is; otherwise variants rotate by
		// view count, e.g. Image_num 3 and gachaViewCount 7 give 7 % 3 = 1, n = 2, path
		// "<Image>_02".
		if (p_Data.Image_num == 0) {
			imgPath = p_Data.Image;
		} else {
			int n = 1 + GameInfo.instance.gachaViewCount % p_Data.Image_num;
			imgPath = string.Format("{0}_{1:D2}", p_Data.Image, n);
		}

		bannerTex.mainTexture = HotdogResourceManager.GachaImage_Load(imgPath);
		// The panel takes the banner texture's pixel size, so the layout follows whatever image
		// was loaded.
		rootWidget.width = bannerTex.mainTexture.width;
		rootWidget.height = bannerTex.mainTexture.height;

		// Stays true only if the row has no ticket type, no Coin and no Dia; any of the three
		// makes the entry paid.
		bool bFree = true;

		if (!string.IsNullOrEmpty(p_Data.TicketType)) {
			bFree = false;
			// POINT tickets get no payload here; the event-point branch further down fills the
			// buttons when an event number is given.
			if (p_Data.TicketType == "POINT") {
				//あとで処理
			} else {
				string ticketName = null;
				string ticketIconName = null;

				//チケット名
				if (p_Data.TicketType == "GACHA_N") {
					ticketName = "%TICKET_GACHA_N%";
					ticketIconName = "ui_icon_gacha";
				}
				else if (p_Data.TicketType == "GACHA_R") {
					ticketName = "%TICKET_GACHA_R%";
					ticketIconName = "ui_icon_gacha_s";
				}
				else if (p_Data.TicketType == "GACHA_S") {
					ticketName = "%TICKET_GACHA_S%";
					ticketIconName = "ui_icon_gacha_r";
				}

				this.ticketName.text = def.Keyword_Conv(ticketName);

				//チケット数
				this.ticketNum.text = p_Data.TicketNum.ToString();

				//チケットアイコン
				this.ticketIcon.spriteName = ticketIconName;

				// The slots are, in order, the shown name, the ticket type key, the count as text
				// and the icon sprite name; the coin, dia and event buttons below use the same
				// order.
				buttonTicket.generalData.stringArrayValue = new string[4]; //OK時、キャンセル時の戻り値を入れる（2個以上必須）
				buttonTicket.generalData.stringArrayValue[0] = this.ticketName.text;
				buttonTicket.generalData.stringArrayValue[1] = p_Data.TicketType;
				buttonTicket.generalData.stringArrayValue[2] = p_Data.TicketNum.ToString();
				buttonTicket.generalData.stringArrayValue[3] = ticketIconName;
			}
		} else {
			//バナー特殊対応
			if (p_Data.Name.Contains("バナー")) {
				button.enabled = false;
			}

			ticketName.enabled = false;
			ticketIcon.enabled = false;
			ticketNum.enabled = false;
		}

		// Coin is checked before Dia, so a row with both shows and charges only coin; both share
		// the single diaCoin button.
		if (p_Data.Coin > 0) {
			string coinName = def.Keyword_Conv ("%COIN%");
			this.diaCoinName.text = coinName;

			//コイン数
			this.diaCoinNum.text = p_Data.Coin.ToString();

			//コインアイコン
			this.diaCoinIcon.spriteName = "ui_icon_coin";

			buttonDiaCoin.generalData.stringArrayValue = new string[4]; //OK時、キャンセル時の戻り値を入れる（2個以上必須）
			buttonDiaCoin.generalData.stringArrayValue[0] = this.diaCoinName.text;
			buttonDiaCoin.generalData.stringArrayValue[1] = "COIN";
			buttonDiaCoin.generalData.stringArrayValue[2] = p_Data.Coin.ToString();
			buttonDiaCoin.generalData.stringArrayValue[3] = "ui_icon_coin";
			bFree = false;
		}
		else if (p_Data.Dia > 0) {
			string diaName = def.Keyword_Conv ("%DIA%");
			this.diaCoinName.text = diaName;

			//ダイヤ数
			this.diaCoinNum.text = p_Data.Dia.ToString();

			//ダイヤアイコン
			this.diaCoinIcon.spriteName = "ui_icon_dia";

			buttonDiaCoin.generalData.stringArrayValue = new string[4]; //OK時、キャンセル時の戻り値を入れる（2個以上必須）
			buttonDiaCoin.generalData.stringArrayValue[0] = this.diaCoinName.text;
			buttonDiaCoin.generalData.stringArrayValue[1] = "DIA";
			buttonDiaCoin.generalData.stringArrayValue[2] = p_Data.Dia.ToString();
			buttonDiaCoin.generalData.stringArrayValue[3] = "ui_icon_dia";
			bFree = false;
		}

		// Free entries hide both payment buttons and give the main button payload FREE, FREE, "0"
		// and no icon.
		if(bFree) {
			buttonTicket.gameObject.SetActive(false);
			buttonDiaCoin.gameObject.SetActive(false);
			button.generalData.stringArrayValue = new string[4]; //OK時、キャンセル時の戻り値を入れる（2個以上必須）
			button.generalData.stringArrayValue[0] = "FREE";
			button.generalData.stringArrayValue[1] = "FREE";
			button.generalData.stringArrayValue[2] = "0";
			button.generalData.stringArrayValue[3] = null;
		} else {
			// Paid entries keep only the payment buttons responsive.
			button.enabled = false;
		}

		// The dia-only button appears only for single-pull rows with a bonus; its amount slot
		// carries Times, which is "1" here. In every other case it and its confirm button are
		// hidden together.
		if (p_Data.Bonus != 0 && p_Data.Times == 1) {
			string diaName = def.Keyword_Conv ("%DIA%");
			buttonDiaOnly.generalData.stringArrayValue = new string[4]; //OK時、キャンセル時の戻り値を入れる（2個以上必須）
			buttonDiaOnly.generalData.stringArrayValue[0] = diaName;
			buttonDiaOnly.generalData.stringArrayValue[1] = "DIA_C";
			buttonDiaOnly.generalData.stringArrayValue[2] = p_Data.Times.ToString();
			buttonDiaOnly.generalData.stringArrayValue[3] = "ui_icon_dia";
		} else {
			buttonDiaOnly.enabled = false;
			buttonDiaOnly.gameObject.SetActive(false);
			buttonDiaConf.enabled = false;
			buttonDiaConf.gameObject.SetActive(false);
		}


		// Event pricing needs both a POINT row and an event number above 0; a POINT row without an
		// event keeps the ticket widgets but has no payload.
		if (p_Data.TicketType == "POINT" && p_nCurrentEventNo > 0) {
			string eventPointName = string.Format (Localization.Get("event_point_name_" + p_nCurrentEventNo));

			GameInfo.EventInfo eventInfo = GameInfo.instance.EventInfoGet (p_nCurrentEventNo);

			this.ticketName.enabled = false;
			this.ticketIcon.enabled = false;
			this.ticketNum.enabled = false;
			this.buttonTicket.enabled = false;
			this.buttonTicket.gameObject.SetActive (false);
			// Counts whole point units held, capped at 10. With 100 points per unit, 750 points
			// give 7 units (a 700 button) and 1500 give 10 (1000). At 0 or 1 unit, the multi
			// button is hidden.
			int nPointNum = eventInfo.nPoint / def.c_EventGachaPoint;
			if (nPointNum > 10) {
				nPointNum = 10;
			}
			if (nPointNum > 1) {
				this.eventPointName.text = eventPointName;
				this.eventPointNum.text = (nPointNum * def.c_EventGachaPoint).ToString();
				this.eventPointIcon.spriteName = "ui_icon_event_point_01";

				buttonEventPoint.generalData.stringArrayValue = new string[4]; //OK時、キャンセル時の戻り値を入れる（2個以上必須）
				buttonEventPoint.generalData.stringArrayValue [0] = this.eventPointName.text;
				buttonEventPoint.generalData.stringArrayValue [1] = p_Data.TicketType;
				buttonEventPoint.generalData.stringArrayValue [2] = (nPointNum * def.c_EventGachaPoint).ToString();
				buttonEventPoint.generalData.stringArrayValue [3] = "ui_icon_event_point_01";
			} else {
				this.buttonEventPoint.enabled = false;
				this.buttonEventPoint.gameObject.SetActive (false);
			}

			// The diaCoin button is reused as the single-pull event button costing one unit,
			// replacing any coin or dia payload set above.
			this.diaCoinName.text = eventPointName;
			this.diaCoinNum.text = def.c_EventGachaPoint.ToString();
			this.diaCoinIcon.spriteName = "ui_icon_event_point_01";

			buttonDiaCoin.generalData.stringArrayValue = new string[4]; //OK時、キャンセル時の戻り値を入れる（2個以上必須）
			buttonDiaCoin.generalData.stringArrayValue[0] = this.diaCoinName.text;
			buttonDiaCoin.generalData.stringArrayValue[1] = p_Data.TicketType;
			buttonDiaCoin.generalData.stringArrayValue[2] = def.c_EventGachaPoint.ToString();
			buttonDiaCoin.generalData.stringArrayValue[3] = "ui_icon_event_point_01";

			// Shows the player's current event point total beside the buttons.
			this.pointBackGround.gameObject.SetActive(true);
			this.pointName.text = string.Format (Localization.Get("event_point_current"), eventPointName);
			this.pointNum.text = eventInfo.nPoint.ToString();
		} else {
			this.eventPointName.enabled = false;
			this.eventPointIcon.enabled = false;
			this.eventPointNum.enabled = false;
			this.buttonEventPoint.enabled = false;
			this.buttonEventPoint.gameObject.SetActive (false);
		}

		//クイズガチャならクイズ情報を表示
		if (p_Data.Name.StartsWith ("クイズ")) {
			string qtext;
			if (GameInfo.instance.Gacha_canQuiz ()) {
				this.endIcon.enabled = false;
				int nCorrectNum = GameInfo.instance.GachaQuiz_CorrentNum ();
				if (nCorrectNum == 0) {
					qtext = string.Format (Localization.Get ("dialog_gacha_item_quiz_message"));
				} else {
					// The count is shown plus one as the number of the next question; with zero
					// correct, the first-question text is used instead.
					qtext = string.Format (Localization.Get ("dialog_gacha_item_quiz_message2"), nCorrectNum + 1);
				}
			} else {
				this.endIcon.enabled = true;
				string key_name = "dialog_gacha_item_quiz_message_ng";
				// Once quizzing is over, a positive gachaRate selects the success text and
				// otherwise the failure text; the rate is passed to both.
				if (GameInfo.instance.gachaRate > 0) {
					key_name = "dialog_gacha_item_quiz_message_success";
				}
				qtext = string.Format (Localization.Get (key_name), GameInfo.instance.gachaRate);
			}
				
			this.messageLabel.enabled = true;
			this.messageLabel.text = qtext;
		} else if (bFree) {
			string fg_text;
			if (GameInfo.instance.CheckFreeGacha ()) {
				fg_text = string.Format (Localization.Get ("dialog_free_gacha_item_message"));
				this.endIcon.enabled = false;
			} else {
				// When no free pull is available now, the next free time is shown and the end icon
				// marks the entry as used up.
				fg_text = string.Format (Localization.Get ("dialog_free_gacha_next_item_message"), GameInfo.instance.GetNextFreeGacha ());
				this.endIcon.enabled = true;
			}
			this.messageLabel.enabled = true;
			this.messageLabel.text = fg_text;
		} else {
			// Paid non-quiz entries leave the message label as the prefab has it.
			this.endIcon.enabled = false;
		}
	}

	void OnDestroy()
	{
	}

	// Use this for initialization
	IEnumerator Start ()
	{
		// Waits one frame and then ends.
		yield return 0;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
