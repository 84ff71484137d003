/*
 * Runs a debug scene for calling the game's network API by hand and seeing the results. Start
 * waits for def.CommonInit to call back, then hooks up two button panels, shows the stored user
 * identity and fills the main panel. A main-panel press records a category in m_nMain and refills
 * the sub panel with that category's labels. A sub-panel press goes to that category's handler,
 * which switches on the label, sends a TANetworkManager request and then logs or saves the result
 * in its callback. Static fields carry results from one press to a later one: shop list to
 * PurchaseStart, payload to PurchaseEnd, and cleared achievement to UserAchievementGot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using obvitro.network;

public class scn_TestNet : SceneBase
{
	public GUISkin skin;

	public uGUIScrollPanel mainPanel;
	public uGUIScrollPanel subPanel;
	public Text messageLabel;

	/// <summary>
	/// Category picked most recently on the main panel. onSubButtonDidPush reads it to pick the
	/// handler for a sub-button press. It starts as clear (0), which has no sub handler.
	/// </summary>
	private eMain m_nMain;
	private int m_nSub;
	/// <summary>
	/// Set by a successful TransferOut and read by TransferIn. It is an instance field, so a new
	/// scene instance starts without a code.
	/// </summary>
	private string m_DbgTransferCode;

	/// <summary>
	/// These static fields keep their values when the scene is left and loaded again in the same
	/// process. This one is set by the UserAchievementCleared callback and read by
	/// UserAchievementGot.
	/// </summary>
	static obvitro.network.ResultAchievementUserCleared s_ResultAchievementUserCleared;
	/// <summary>
	/// Filled by ShopList when the response code is 200. PurchaseStart buys the first entry.
	/// </summary>
	static List<ResultShopGet.Shop> s_ShopList;
	/// <summary>
	/// Payload returned by PurchaseStart and passed back to the server by PurchaseEnd.
	/// </summary>
	static string s_Payload;
	/// <summary>
	/// Used as the log tag and as the key under which the debug window is registered with TADebug.
	/// </summary>
	private static string eTAG = "scn_TestNet";

	/// <summary>
	/// The values must match the index order of c_MainMenu. MainMenuCreate tags each button with
	/// its index and onMainButtonDidPush casts that tag back. For example, the fourth label has
	/// index 3 and maps to login.
	/// </summary>
	enum eMain
	{
		clear = 0,
		regist,
		transfer,
		login,
		news,
		achievement,
		shop,
	}

	/// <summary>
	/// Keep this in the same order as eMain. Reordering one without the other sends main presses to
	/// the wrong case.
	/// </summary>
	static List<string> c_MainMenu = new List<string>() { "情報クリア", "登録", "引継ぎ", "ログイン", "お知らせ", "アチーブメント", "ショップ" };
	/// <summary>
	/// Each label is also passed as the button's string value, and the handlers switch on that
	/// exact text. Renaming a label means renaming the matching case too.
	/// </summary>
	string[] c_RegistMenu = new string[] {
		"UserExist", "UserRegist", "UserInfo", "UserModify",
	};
	string[] c_TransferMenu = new string[] { "TransferOut", "TransferIn" };
	string[] c_LoginMenu = new string[] { "Login", "Time" };

	string[] c_NewsMenu = new string[] { "News", "NewsReaded" };
	string[] c_AchievementMenu = new string[] { "Achievement", "UserAchievementGet", "UserAchievementCleared", "UserAchievementGot" };
	string[] c_ShopMenu = new string[] { "ShopList", "PurchaseStart", "PurchaseEnd" };
	/// <summary>
	/// Position and size of the debug window. GUI.Window writes it back on every draw, so a drag
	/// keeps its new position.
	/// </summary>
	Rect m_TestWinRect = new Rect(0, 80, 340, 580);
	Vector2 m_TestScrollPos = new Vector2(0.0f, 0.0f);

	float m_DbgTimeScale = 1.0f;
	float m_DbgTimeScaleLast = 1.0f;

	/// <summary>
	/// Puts OnGUITest on TADebug's GUI draw list at Debug depth. OnDestroy takes it off again so
	/// the list holds no delegate into a destroyed scene.
	/// </summary>
	void Awake()
	{
		TADebug.GUIDrawDelegateAppend(eTAG, OnGUITest, TADefine.eGUIDepth.Debug);
	}

	void OnDestroy()
	{
		TADebug.Log(eTAG, "OnDestroy");
		TADebug.GUIDrawDelegateRemove(OnGUITest);
	}

	/// <summary>
	/// Runs as a coroutine. Nothing below the wait loop runs until CommonInit has invoked its
	/// callback.
	/// </summary>
	IEnumerator Start()
	{
		bool aIsWait = true;

		// The callback clears the flag, and the loop yields one frame at a time until that
		// happens.
		def.CommonInit(defSystem.Scene.TEST_NET, () => { aIsWait = false; });
		while (aIsWait)
			yield return 0;

		mainPanel.onButtonDidPush = onMainButtonDidPush;
		subPanel.onButtonDidPush = onSubButtonDidPush;

		messageLabel.text = string.Empty;

		MessageUpdate();

		MainMenuCreate();

		GameInfo.instance.isDebug = true;

		// Set last, so Update returns early until setup is finished.
		m_bInitialized = true;
	}

	void Update()
	{
		if (!m_bInitialized)
			return;
	}

	/// <summary>
	/// Applies the skin and sets and clears TADebug's GUI matrix around an empty vertical group.
	/// The test window itself is drawn through OnGUITest.
	/// </summary>
	void OnGUI()
	{
		GUI.skin = skin;
		TADebug.GUIMatrixSet();

		GUILayout.BeginVertical();
		GUILayout.EndVertical();

		TADebug.GUIMatrixClear();
	}

	/// <summary>
	/// Shows the identity stored in PlayerInfo. It is called after Start, after the clear
	/// confirmation and after a registration, so the label shows the saved state.
	/// </summary>
	void MessageUpdate()
	{
		string aUserID = PlayerInfo.instance.getStr(PlayerInfo.eKey.UserID);
		string aUUID = PlayerInfo.instance.getStr(PlayerInfo.eKey.Uuid);
		string aToken = PlayerInfo.instance.getStr(PlayerInfo.eKey.Token);

		messageLabel.text = string.Format("UserID={0}\nUUID={1}\nToken={2}", aUserID, aUUID, aToken);
	}

	/// <summary>
	/// Buttons get tags 0, 1, 2 and so on, with a null string value. onMainButtonDidPush uses only
	/// the tag.
	/// </summary>
	void MainMenuCreate()
	{
		int i = 0;
		foreach (var aMain in c_MainMenu)
		{
			mainPanel.AddButton(aMain, i++, null);
        }
	}

	/// <summary>
	/// m_nSub is reset whenever a category is chosen. Clear opens a confirmation; every other
	/// category rebuilds the sub panel.
	/// </summary>
	void onMainButtonDidPush(UnityEngine.UI.Button p_Button, int p_nTag, string p_StringValue)
	{
		TADebug.Log(eTAG, "onMainButtonDidPush " + p_nTag + ", " + p_StringValue);
		m_nMain = (eMain)p_nTag;
		m_nSub = 0;

		switch(m_nMain)
		{
			case eMain.clear:
				DialogHelper.InstantMessageYesNo("本当に消していいですか？",
					(Dialog dialog, string buttonTag) =>
					{
						// Only the "yes" tag removes the user, but the dialog is closed in both
						// cases.
						if (buttonTag == "yes")
						{
							// Unregisters, marks the player as not registered, saves PlayerInfo
							// and then refreshes the label, so the label shows what was saved.
							PlayerInfo.instance.UserUnregist();
							PlayerInfo.instance.RegisteredSet(false);
							PlayerInfo.Save(false);
							MessageUpdate();
						}
						dialog.Close();
					}
				);
				break;
			case eMain.regist:
				RegistCreate();
				break;
			case eMain.transfer:
				TransferCreate();
				break;
			case eMain.login:
				LoginCreate();
				break;
			case eMain.news:
				NewsCreate();
				break;
			case eMain.achievement:
				AchievementCreate();
				break;
			case eMain.shop:
				ShopCreate();
				break;
		}
	}

	/// <summary>
	/// Routes on the stored category, not on the pressed button. A sub press while clear is
	/// selected matches no case and does nothing.
	/// </summary>
	void onSubButtonDidPush(UnityEngine.UI.Button p_Button, int p_nTag, string p_StringValue)
	{
		TADebug.Log(eTAG, "onSubButtonDidPush " + p_nTag + ", " + p_StringValue);
        switch (m_nMain)
		{
			case eMain.regist:
				RegistMenu(p_nTag, p_StringValue);
				break;
			case eMain.transfer:
				TransferMenu(p_nTag, p_StringValue);
				break;
			case eMain.login:
				LoginMenu(p_nTag, p_StringValue);
				break;
			case eMain.news:
				NewsMenu(p_nTag, p_StringValue);
                break;
			case eMain.achievement:
				AchievementMenu(p_nTag, p_StringValue);
                break;
			case eMain.shop:
				ShopMenu(p_nTag, p_StringValue);
                break;
		}
	}

	void RegistCreate()
	{
		SubMenuCreate(c_RegistMenu);
	}
	void TransferCreate()
	{
		SubMenuCreate(c_TransferMenu);
	}
	void LoginCreate()
	{
		SubMenuCreate(c_LoginMenu);
	}
	void NewsCreate()
	{
		SubMenuCreate(c_NewsMenu);
	}

	void AchievementCreate()
    {
		SubMenuCreate(c_AchievementMenu);
    }

    void ShopCreate()
    {
        SubMenuCreate(c_ShopMenu);
    }

    /// <summary>
    /// Clears the panel first so buttons from the previous category don't stay. Each button gets
    /// its index as tag and its label as string value, which the handlers switch on.
    /// </summary>
    void SubMenuCreate(string[] p_Menu)
	{
		subPanel.Clear();

		subPanel.columnNum = 1;
		int i = 0;
		foreach (var aMenu in p_Menu)
		{
			subPanel.AddButton(aMenu, i++, aMenu);
		}
	}

	void RegistMenu(int p_nTag, string p_StringValue)
	{
		TADebug.Log(eTAG, "RegistMenu " + p_nTag + ", " + p_StringValue);
		switch (p_StringValue)
		{
			case "UserExist":
				obvitro.network.TANetworkManager.instance.Get(
					obvitro.network.TANetworkManager.instance.user_exist(),
					delegate (obvitro.network.Results results) {
					}
				);
				break;
			case "UserRegist":
				{
					// Random.Range with int arguments excludes the maximum, so the suffix runs
					// from 1 to 9998, giving names like "test_42".
					string aNickName = "test_" + UnityEngine.Random.Range(1, 9999);
					string aPassword = "1234567890";
					obvitro.network.TANetworkManager.instance
						.Get(obvitro.network.TANetworkManager.instance.user_regist(aNickName, aPassword),
							delegate (obvitro.network.Results results) {
								obvitro.network.ResultUserRegist aResult = results.Get<obvitro.network.ResultUserRegist>();
								long userId = aResult.user_id;
								string uuid = aResult.uuid;
								string token = aResult.token;
								// Saves the server-assigned id, uuid, token and registration date
								// to PlayerInfo and saves it before GameInfo is touched.
								PlayerInfo.instance.UserRegist(aNickName, userId, uuid, token, aResult.regist_date);
								PlayerInfo.instance.RegisteredSet(true);
								PlayerInfo.Save(false);

								// Replaces the play info with the server's copy. InitAfterRegist
								// and Party_Apply then run on that new object, and GameInfo is
								// saved afterwards.
								GameInfo.instance.playMyInfo = aResult.myInfo;
								GameInfo.instance.playMyInfo.InitAfterRegist();

								GameInfo.instance.Party_Apply();
								GameInfo.Save(false);

								MessageUpdate();
							}
						);
				}
				break;
			case "UserLogin":
				{
					obvitro.network.TANetworkManager.instance
						.Get(obvitro.network.TANetworkManager.instance.user_login(),
							delegate (obvitro.network.Results results) {
								if (results.resCode == 200)
								{
									obvitro.network.ResultUserLogin aResult = results.Get<obvitro.network.ResultUserLogin>();
								}
							}
						);
				}
				break;
			// Dumps the result to the log only when the response code is 200.
			case "UserInfo":
				{
					obvitro.network.TANetworkManager.instance
						.Get(obvitro.network.TANetworkManager.instance.user_info(),
							delegate (obvitro.network.Results results) {
								if (results.resCode == 200)
								{
									obvitro.network.ResultUserInfo aResult = results.Get<obvitro.network.ResultUserInfo>();
									TADebug.Log(eTAG, "ResultUserInfo = " + TADebug.DumpVar(aResult));
								}
							}
						);
				}
				break;
			case "UserModify":
				{
					// Sends a fixed nickname and icon id. On a 200 response the server's values
					// are logged.
					string aNickName = "testnick";
					int aIconID = 1;
					obvitro.network.TANetworkManager.instance
						.Get(obvitro.network.TANetworkManager.instance.user_modify(aNickName, aIconID),
							delegate (obvitro.network.Results results) {
								if (results.resCode == 200) {
									obvitro.network.ResultUserModify aResult = results.Get<obvitro.network.ResultUserModify>();
									TADebug.Log(eTAG, "nickname = " + aResult.nickname);
									TADebug.Log(eTAG, "icon_id = " + aResult.icon_id);
								}
							}
						);
				}
				break;
		}
	}

	void TransferMenu(int p_nTag, string p_StringValue)
	{
		TADebug.Log(eTAG, "TransferMenu " + p_nTag + ", " + p_StringValue);
		switch (p_StringValue)
		{
			case "TransferOut":
				// Saves GameInfo, passing true, before serializing it, so the uploaded JSON comes
				// from the state just saved.
				GameInfo.Save(true);
				string jsonDataSrc = GameInfo.instance.Serialize();

				obvitro.network.TANetworkManager.instance
					.Get(obvitro.network.TANetworkManager.instance.user_transferout(jsonDataSrc),
						delegate (obvitro.network.Results results) {
							if (results.resCode == 200) {
								obvitro.network.ResultUserTransferOut aResult = results.Get<obvitro.network.ResultUserTransferOut>();
								m_DbgTransferCode = aResult.transfer_code;
								TADebug.Log(eTAG, "transferCode = " + m_DbgTransferCode);
							}
						}
					);
				break;
			case "TransferIn":
				// Sends nothing until a TransferOut in this scene instance has stored a code.
				if(!string.IsNullOrEmpty(m_DbgTransferCode))
				{
					obvitro.network.TANetworkManager.instance
						.Get(obvitro.network.TANetworkManager.instance.user_transferin(m_DbgTransferCode),
							delegate (obvitro.network.Results results) {
								if (results.resCode == 200) {
									obvitro.network.ResultUserTransferIn aResult = results.Get<obvitro.network.ResultUserTransferIn>();
									long aUserID = aResult.user_id;
									string aUUID = aResult.uuid;
									string aToken = aResult.token;
									string aNickName = aResult.nickname;
									// Stores the transferred identity the same way registration
									// does. GameInfo is not changed here.
									PlayerInfo.instance.UserRegist(aNickName, aUserID, aUUID, aToken, aResult.regist_date);
									PlayerInfo.instance.RegisteredSet(true);
									PlayerInfo.Save(false);

									TADebug.Log(eTAG, "a_UserID = " + aUserID);
									TADebug.Log(eTAG, "a_UUID = " + aUUID);
									// The token is logged only as "****" or "(none)".
									TADebug.Log(eTAG, "a_Token = " + (string.IsNullOrEmpty(aToken) ? "(none)" : "****"));
									TADebug.Log(eTAG, "a_NickName = " + aNickName);
								}
							}
						);
				}
				break;
		}
	}

	void LoginMenu(int p_nTag, string p_StringValue)
	{
		TADebug.Log(eTAG, "LoginMenu " + p_nTag + ", " + p_StringValue);
		switch (p_StringValue)
		{
			case "Login":
				obvitro.network.TANetworkManager.instance
					.Get(obvitro.network.TANetworkManager.instance.user_login(),
						delegate (obvitro.network.Results results) {
							obvitro.network.ResultUserLogin aResult = results.Get<obvitro.network.ResultUserLogin>();
							TADebug.Log(eTAG, "user_login = " + aResult.last_login_date);
						}
					);
				break;
			case "Time":
				obvitro.network.TANetworkManager.instance
					.Get(obvitro.network.TANetworkManager.instance.time(),
						delegate (obvitro.network.Results results) {
							obvitro.network.ResultTime aResult = results.Get<obvitro.network.ResultTime>();
							TADebug.Log(eTAG, "time = " + aResult.time);
						}
					);
				break;
		}
	}

	void NewsMenu(int p_nTag, string p_StringValue)
	{
		TADebug.Log(eTAG, "NewsMenu " + p_nTag + ", " + p_StringValue);
		switch (p_StringValue)
		{
			case "News":
				break;
			case "NewsReaded":
				break;
			case "Unregist":
				break;
		}
	}

	void AchievementMenu(int p_nTag, string p_StringValue)
	{
		TADebug.Log(eTAG, "AchievementMenu " + p_nTag + ", " + p_StringValue);
		switch (p_StringValue)
		{
			// Logs each achievement definition in the list returned by the server.
			case "Achievement":
				obvitro.network.TANetworkManager.instance
					.Get(
						obvitro.network.TANetworkManager.instance.achievement_get(),
						delegate (obvitro.network.Results results) {
							obvitro.network.ResultAchievementGet aResult = results.Get<obvitro.network.ResultAchievementGet>();
							foreach (var aListAchievement in aResult.achievements)
							{
								TADebug.Log(eTAG, string.Format("NAchievement={0}/{1}, {2},{3},{4}",
									aListAchievement.item_name,
									aListAchievement.cond,
									aListAchievement.item_type,
									aListAchievement.item_name,
									aListAchievement.item_num));
							}
						}
					);
				break;
			case "UserAchievementGet":
				obvitro.network.TANetworkManager.instance
					.Get(
						obvitro.network.TANetworkManager.instance.achievement_user_get(),
						delegate (obvitro.network.Results results) {
							obvitro.network.ResultAchievementUserGet aResult = results.Get<obvitro.network.ResultAchievementUserGet>();
							foreach (var aListAchievementUser in aResult.user_achievements)
							{
								// Clear and got times come from the server as Unix times and are
								// converted with GameUtils.UnixTimeToDateTime before logging.
								TADebug.Log(eTAG, string.Format("NAchievementUser={0} / clear_date={1} / got_date={2}",
									aListAchievementUser.uid,
									GameUtils.UnixTimeToDateTime(aListAchievementUser.clear_date).ToString(),
									GameUtils.UnixTimeToDateTime(aListAchievementUser.got_date).ToString()));
							}
						}
					);
				break;
			case "UserAchievementCleared":
				// Always reports achievement id 1 as cleared.
				int aAchievement = 1;
				obvitro.network.TANetworkManager.instance
					.Get(
						obvitro.network.TANetworkManager.instance.achievement_user_cleared(aAchievement),
						delegate (obvitro.network.Results results) {
							obvitro.network.ResultAchievementUserCleared aResult = results.Get<obvitro.network.ResultAchievementUserCleared>();
							TADebug.Log(eTAG, string.Format("UserAchievementCleared=uid={0} / clear_date={1} / title={2}",
								aResult.uid,
								GameUtils.UnixTimeToDateTime(aResult.clear_date).ToString(),
								aResult.title));

							// Kept so that a later UserAchievementGot press can claim this uid.
							s_ResultAchievementUserCleared = aResult;
						}
					);
				break;
			case "UserAchievementGot":
				// Uses the uid from the last UserAchievementCleared result, so that call has to
				// succeed earlier in the same process.
				long aUid = s_ResultAchievementUserCleared.uid;
				obvitro.network.TANetworkManager.instance
					.Get(
						obvitro.network.TANetworkManager.instance.achievement_user_got(aUid),
						delegate (obvitro.network.Results results) {
							obvitro.network.ResultAchievementUserGot aResult = results.Get<obvitro.network.ResultAchievementUserGot>();
							TADebug.Log(eTAG, string.Format("UserAchievementGot={0}/{1}",
								aResult.uid,
								GameUtils.UnixTimeToDateTime(aResult.got_date).ToString()));
						}
					);
				break;
		}
	}

	void ShopMenu(int p_nTag, string p_StringValue)
	{
		TADebug.Log(eTAG, "ShopMenu " + p_nTag + ", " + p_StringValue);
		switch (p_StringValue)
		{
			case "ShopList":
				obvitro.network.TANetworkManager.instance
					.Get(
						obvitro.network.TANetworkManager.instance.shop_get(),
						delegate (obvitro.network.Results results) {
							if (results.resCode == 200) {
								obvitro.network.ResultShopGet aResult = results.Get<obvitro.network.ResultShopGet>();
								s_ShopList = aResult.shops;
								foreach (var aList in s_ShopList)
								{
									TADebug.Log(eTAG, string.Format("Shop={0}/{1}, {2},{3},{4}",
										aList.uid,
										aList.name,
										aList.product_id,
										aList.num,
										aList.sale));
								}
							}
						}
					);
				break;
			case "PurchaseStart":
				// Does nothing until ShopList has loaded at least one shop. The purchase always
				// uses the first shop's uid.
				if (s_ShopList == null || s_ShopList.Count == 0)
					break;
				obvitro.network.TANetworkManager.instance
					.Get(
						obvitro.network.TANetworkManager.instance.purchase_start(s_ShopList[0].uid),
						delegate (obvitro.network.Results results) {
							if (results.resCode == 200) {
								obvitro.network.ResultPurchaseStart aResult = results.Get<obvitro.network.ResultPurchaseStart>();
								s_Payload = aResult.payload;
								TADebug.Log(eTAG, string.Format("PurchaseStart={0}/{1}",
									aResult.payload,
									aResult.product_id));
							}
						}
					);
				break;
			case "PurchaseEnd":
				// テスト用のレシートデータを作ります
				string receiptData = GameUtils.Now().ToString();
				// Sends the payload from the last successful PurchaseStart together with a receipt
				// made from the current GameUtils time.
				obvitro.network.TANetworkManager.instance
					.Get(
						obvitro.network.TANetworkManager.instance.purchase_end(s_Payload, receiptData),
						delegate (obvitro.network.Results results) {
							if (results.resCode == 200) {
								obvitro.network.ResultPurchaseEnd aResult = results.Get<obvitro.network.ResultPurchaseEnd>();
								TADebug.Log(eTAG, string.Format("PurchaseEnd",
									""
								));
							}
						}
					);
				break;
		}
	}

	/// <summary>
	/// Called through TADebug's draw list. It assigns the returned rect back so that moves made by
	/// dragging persist.
	/// </summary>
	public void OnGUITest(int p_nWindowID)
	{
		m_TestWinRect = GUI.Window(p_nWindowID, m_TestWinRect, OnGUITestWindow, "scn_Test");
	}
	public void OnGUITestWindow(int p_nWindowID)
	{
		// The scroll area is fixed at 320 by 320 inside a window 340 wide.
		m_TestScrollPos = GUILayout.BeginScrollView(m_TestScrollPos, GUILayout.Width(320), GUILayout.Height(320));
		GUILayout.BeginVertical("box");

		if (GUILayout.Button("Reboot"))
        {
			// Moves to the REBOOT scene with an empty completion callback and a zero value as the
			// last argument.
			GameSystem.SceneMove(defSystem.Scene.REBOOT, () => { }, null, 0f);
		}

		GUILayout.BeginHorizontal("box");
        if(GUILayout.Button("Name Update"))
        {
			// Changes the nickname only on the client, refreshes the header and saves GameInfo. No
			// request is sent to the server.
			GameInfo.instance.myInfo.nickname = "テストニック";
			CommonUI.instance.header.UserName_Apply();

			GameInfo.Save(false);
		}
		GUILayout.EndHorizontal();

		// Because of the else, the battle button is laid out only when the title button was not
		// pressed in that GUI pass.
		if (GUILayout.Button("タイトル画面へ"))
		{
			GameSystem.SceneMove(defSystem.Scene.TITLE, () => { });
		}
		else
		if (GUILayout.Button("バトル画面へ"))
        {
			GameSystem.SceneMove(defSystem.Scene.BATTLE, () => { });
		}

		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		// The drag area covers the whole window, so the window can be dragged from any point that
		// no control handles.
		GUI.DragWindow(new Rect(0, 0, m_TestWinRect.width, m_TestWinRect.height));
	}
}
