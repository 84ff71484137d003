/*
 * Sends each game analytics event to both Amazon Mobile Analytics and Adjust through one lazily
 * created singleton that survives scene loads. The first access to instance builds the hosting
 * GameObject, and Awake then starts AWS (Cognito credentials plus the analytics manager) before
 * Adjust (config, start and the action-to-token map). Every public SendEvent overload converts its
 * enum arguments to their names and forwards them first to the AWS helper and then to the matching
 * Adjust helper. Purchases go through SendMonetizeEvent in the same way. Focus changes pause and
 * resume both services together, guarded by a shared paused flag.
 */
using System.Collections.Generic;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.MobileAnalytics;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using com.adjust.sdk;
using UnityEngine;

public class AnalyzeHelper : MonoBehaviour
{
	/// <summary>
	/// Tag passed to every TADebug.Log call from this class.
	/// </summary>
	private static string eTAG = "AnalyzeHelper";

	//Amazon AWS.
	private static string IdentityPoolId = "YOUR_COGNITO_IDENTITY_POOL_ID";

	private static string appId = "YOUR_MOBILE_ANALYTICS_APP_ID";

	/// <summary>
	/// Region used both for the Cognito credentials and for the analytics manager, so the two must
	/// stay in the same region.
	/// </summary>
	private static RegionEndpoint endPoint = RegionEndpoint.USEast1;

	/// <summary>
	/// Created in AWSAnalytics_Init during Awake; the focus handler checks it for null, but the
	/// send methods use it directly.
	/// </summary>
	private MobileAnalyticsManager analyticsManager;

	private CognitoAWSCredentials cognitoProvider;

	//Adjust.
	private static string adjust_AppToken = "YOUR_ADJUST_APP_TOKEN";
	/// <summary>
	/// Maps an eAction name to its Adjust event token; filled at the end of Adjust_Init.
	/// </summary>
	private Dictionary<string, string> m_AdjustToken;

	//eAction,eScreenはこの順番を変更しないこと
	public enum eAction
	{
		FIRST,
		REGIST,
		LOGIN,
		DAIRY,
		WELCOME,
		BINGO,
		GACHA,
		BUY_DIA,
		BUY_COIN,
		BUY_ITEM,
		BATTLE_START,
		BATTLE_CLEAR,
		BATTLE_LOSE,
		BATTLE_CANCEL,
		BATTLE_CONTINUE,
		BATTLE_CONTINUE_DIA,
		ELECTION_VOTE,
		EX_GARDEN,
		EX_PALACE,
		CAT_GET,
		KAKERA_GET,
		TUTORIAL,
		ACHIEVEMENT,
		EX_PALACE_BUILD,
		BUY_BOOK,
		READ_BOOK,
		TEST,
		PRESENT_GET,	//プレゼント受け取り
		EVENT_START,	//イベント開始
		EVENT_BUY,		//イベント人気度購入
	}

	public enum eScreen
	{
		BOOT,
		TITLE,
		ROOM,
		BAR,
		MAP,
		SHOP,
		BATTLE,
		ELECTION,
		PALACE,
		ITEM,
		GACHA,
		TEST,
		BOOK,
	}

	/// <summary>
	/// Single live instance, set by Create and cleared by ColdInit.
	/// </summary>
	private static AnalyzeHelper s_Instance;

	public static AnalyzeHelper instance
	{
		get
		{
			return Create();
		}
	}
	/// <summary>
	/// Returns the existing instance or builds a new GameObject with this component. Unity runs
	/// Awake inside AddComponent, so both SDKs are initialised before Create returns.
	/// DontDestroyOnLoad keeps the object, and the live sessions, across scene changes.
	/// </summary>
	public static AnalyzeHelper Create()
	{
		if(s_Instance != null)
		{
			return s_Instance;
		}

		GameObject obj = new GameObject("AnalyzeHelper");
		s_Instance = obj.AddComponent<AnalyzeHelper>();
		DontDestroyOnLoad(s_Instance.gameObject);

		return s_Instance;
	}
	/// <summary>
	/// Hands the component to Destroy and clears the static reference, so the next call to instance
	/// or Create builds a new object and runs Awake again.
	/// </summary>
	public static void ColdInit()
	{
		if( s_Instance != null ) {
			Destroy(s_Instance);
		}
		s_Instance = null;
	}
	/// <summary>
	/// True while the app is unfocused; it makes pause and resume each run once per focus change
	/// even if the callback repeats.
	/// </summary>
	private bool isPaused;

	private void Awake()
	{
		TADebug.Log(eTAG, "AnalyzerHelper::Awake");
        isPaused = false;           //! ポーズフラグ 未ポーズ

		//Awake and Init Analytics
		AWSAnalytics_Init();

		//Awake Adjust.
		Adjust_Init();
	}

	// Use this for initialization
	void Start ()
	{
		TADebug.Log(eTAG, "AnalyzerHelper::Start");

	}

	/// <summary>
	/// On losing focus this pauses the AWS session and disables Adjust. On regaining focus it
	/// undoes both, but only if a pause was recorded, so a focus-true callback at startup does
	/// nothing.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		TADebug.Log(eTAG, "AnalyzerHelper::OnApplicationFocus" + focus);

        if (focus)
        {
            if (isPaused)
            {
                if (analyticsManager != null)
                    analyticsManager.ResumeSession();

                //Adjust.
                Adjust.setEnabled(true);

                isPaused = false;
            }
        }
        else
        {
            if (!isPaused)
            {
                // The flag is set before the calls, so a second focus-false callback is ignored
                // even if PauseSession throws.
                isPaused = true;
                if (analyticsManager != null)
                    analyticsManager.PauseSession();

                //Adjust.
                Adjust.setEnabled(false);
            }
        }
	}

	/// <summary>
	/// Sends the bare action name; the AWS side attaches only the user ID, and the Adjust side
	/// attaches nothing.
	/// </summary>
	public void SendEvent(eAction p_Action)
	{
		AWSAnalytics_SendEvent(p_Action.ToString());

		Adjust_SendEvent(p_Action.ToString());
	}
	public void SendEvent(eScreen p_Screen, eAction p_Action)
	{
		AWSAnalytics_SendEvent(p_Screen.ToString(), p_Action.ToString());

		Adjust_SendEvent(p_Screen.ToString(), p_Action.ToString());
	}
	public void SendEvent(eScreen p_Screen, eAction p_Action, string p_Name, int p_nNum)
	{
		AWSAnalytics_SendEvent(p_Screen.ToString(), p_Action.ToString(), p_Name, p_nNum);

		Adjust_SendEvent(p_Screen.ToString(), p_Action.ToString(), p_Name, p_nNum);
	}
	/// <summary>
	/// Variant for actions that have no eAction member. On Adjust, a name that is not in the token
	/// map is sent with the fallback token from Adjust_Token.
	/// </summary>
	public void SendEvent(eScreen p_Screen, string p_Action, string p_Name, int p_nNum)
	{
		AWSAnalytics_SendEvent(p_Screen.ToString(), p_Action, p_Name, p_nNum);

		Adjust_SendEvent(p_Screen.ToString(), p_Action, p_Name, p_nNum);
	}

	/// <summary>
	/// p_nNum and p_PriceLabel reach only AWS, and p_ProductID is not forwarded to either service's
	/// event fields.
	/// </summary>
	public void SendMonetizeEvent(string p_Name, int p_nNum, double p_Price, string p_PriceLabel, string p_Currency, string p_ProductID, string p_TransactionID)
	{
		AWSAnalytics_SendMonetizeEvent(p_Name, p_nNum, p_Price, p_PriceLabel, p_Currency, p_ProductID, p_TransactionID);
		
		Adjust_SendMonetizeEvent(p_Name, p_nNum, p_Price, p_PriceLabel, p_Currency, p_ProductID, p_TransactionID);
	}
	
	/// <summary>
	/// Pushes queued AWS events immediately; Adjust has no equivalent step here.
	/// </summary>
	public void ForceSend()
	{
		analyticsManager.ForceDelivery();
	}

///// Adjust method /////
	private void Adjust_Init()
	{
		// Events are reported to Adjust's production environment with verbose SDK logging.
		AdjustEnvironment environment = AdjustEnvironment.Production;
		AdjustConfig adjustConfig = new AdjustConfig(adjust_AppToken, environment);
		adjustConfig.setLogLevel(AdjustLogLevel.Verbose);
		adjustConfig.setAttributionChangedDelegate(this.Adjust_attributionChangedDelegate, "Adjust");

		//Enabled SDK
		Adjust.setEnabled(true);
		Adjust.start(adjustConfig);

		// Keys are eAction names as produced by ToString. Actions without an entry
		// (EX_PALACE_BUILD, BUY_BOOK, READ_BOOK, PRESENT_GET, EVENT_START, EVENT_BUY) resolve to
		// the fallback token.
		m_AdjustToken = new Dictionary<string, string>{
			{"FIRST", 				"ADJUST_EVENT_TOKEN_FIRST"},				//初回起動
			{"REGIST", 				"ADJUST_EVENT_TOKEN_REGIST"},				//アカウント登録
			{"LOGIN", 				"ADJUST_EVENT_TOKEN_LOGIN"},				//ログイン
			{"DAIRY", 				"ADJUST_EVENT_TOKEN_DAIRY"},				//デイリーボーナス取得
			{"WELCOME", 			"ADJUST_EVENT_TOKEN_WELCOME"},				//WELCOMEリワード取得
			{"BINGO", 				"ADJUST_EVENT_TOKEN_BINGO"},				//BINGO開始
			{"GACHA", 				"ADJUST_EVENT_TOKEN_GACHA"},				//ガチャ
			{"BUY_DIA", 			"ADJUST_EVENT_TOKEN_BUY_DIA"},				//ダイヤ購入
			{"BUY_COIN", 			"ADJUST_EVENT_TOKEN_BUY_COIN"},				//コイン購入
			{"BUY_ITEM", 			"ADJUST_EVENT_TOKEN_BUY_ITEM"},				//アイテム購入
			{"BATTLE_START", 		"ADJUST_EVENT_TOKEN_BATTLE_START"},			//バトル開始
			{"BATTLE_CLEAR", 		"ADJUST_EVENT_TOKEN_BATTLE_CLEAR"},			//バトル終了(クリア)
			{"BATTLE_LOSE", 		"ADJUST_EVENT_TOKEN_BATTLE_LOSE"},			//バトル終了(敗北)
			{"BATTLE_CANCEL", 		"ADJUST_EVENT_TOKEN_BATTLE_CANCEL"},		//バトル終了(棄権)
			{"BATTLE_CONTINUE", 	"ADJUST_EVENT_TOKEN_BATTLE_CONTINUE"},		//バトルコンティニュー
			{"BATTLE_CONTINUE_DIA", "ADJUST_EVENT_TOKEN_BATTLE_CONTINUE_DIA"},	//バトルコンティニュー(複コンティニュー
			{"ELECTION_VOTE", 		"ADJUST_EVENT_TOKEN_ELECTION_VOTE"},		//選挙投票
			{"EX_GARDEN", 			"ADJUST_EVENT_TOKEN_EX_GARDEN"},			//猫の庭
			{"EX_PALACE", 			"ADJUST_EVENT_TOKEN_EX_PALACE"},			//猫の城
			{"CAT_GET", 			"ADJUST_EVENT_TOKEN_CAT_GET"},				//猫ゲット
			{"KAKERA_GET", 			"ADJUST_EVENT_TOKEN_KAKERA_GET"},			//猫の肉球
			{"TUTORIAL", 			"ADJUST_EVENT_TOKEN_TUTORIAL"},				//チュートリアルスキップイベント
			{"ACHIEVEMENT", 		"ADJUST_EVENT_TOKEN_ACHIEVEMENT"},			//アチーブメント解除
			{"TEST", 				"ADJUST_EVENT_TOKEN_TEST"},					//test用
		};
	}

	/// <summary>
	/// Returns the mapped token, or the literal "action" when the name has no entry; it never
	/// returns null for a known map.
	/// </summary>
	private string Adjust_Token(string p_Action)
	{
		if( m_AdjustToken.ContainsKey(p_Action) )
		{
			return m_AdjustToken[p_Action];
		}

		//キーが存在しない場合
		return "action";
	}

	/// <summary>
	/// Attribution callback registered in Adjust_Init; it logs each attribution field that is not
	/// null.
	/// </summary>
	public void Adjust_attributionChangedDelegate(com.adjust.sdk.AdjustAttribution attribution) 
	{
	    TADebug.Log(eTAG, "Attribution changed");
	    if (attribution.trackerName != null)
	    {
	       TADebug.Log(eTAG, "trackerName " + attribution.trackerName);
	    }
	    if (attribution.trackerToken != null)
	    {
	       TADebug.Log(eTAG, "trackerToken " + attribution.trackerToken);
	    }
	    if (attribution.network != null)
	    {
	        TADebug.Log(eTAG, "network " + attribution.network);
	    }
	    if (attribution.campaign != null)
	    {
	        TADebug.Log(eTAG, "campaign " + attribution.campaign);
	    }
	    if (attribution.adgroup != null)
	    {
	        TADebug.Log(eTAG, "adgroup " + attribution.adgroup);
	    }
	    if (attribution.creative != null)
	    {
	        TADebug.Log(eTAG, "creative " + attribution.creative);
	    }
	}

	private void Adjust_SendEvent(string p_Action)
	{
		AdjustEvent adjEvent = new AdjustEvent(Adjust_Token(p_Action));
		com.adjust.sdk.Adjust.trackEvent(adjEvent);
	}
	private void Adjust_SendEvent(string p_Screen, string p_Action, string p_Name, int p_nNum)
	{
		string userID = PlayerInfo.instance.userID.ToString();

		// Screen, name and count go out as Adjust partner parameters; the count is sent as text.
		AdjustEvent adjEvent = new AdjustEvent(Adjust_Token(p_Action));
		adjEvent.addPartnerParameter("At", p_Screen);
		adjEvent.addPartnerParameter("Name", p_Name);
		adjEvent.addPartnerParameter("Num", p_nNum.ToString());
		com.adjust.sdk.Adjust.trackEvent(adjEvent);
	}
	private void Adjust_SendEvent(string p_Screen, string p_Action)
	{
		string userID = PlayerInfo.instance.userID.ToString();

		AdjustEvent adjEvent = new AdjustEvent(Adjust_Token(p_Action));
		adjEvent.addPartnerParameter("At", p_Screen);
		com.adjust.sdk.Adjust.trackEvent(adjEvent);
	}

	private void Adjust_SendMonetizeEvent (string p_Name, int p_nNum, double p_Price, string p_PriceLabel, string p_Currency, string p_ProductID, string p_TransactionID)
	{
		// Every purchase is tracked under the BUY_DIA token, whatever was bought. The revenue and
		// transaction ID come from the arguments, and p_Name becomes the "product" partner
		// parameter.
		AdjustEvent adjEvent = new AdjustEvent(Adjust_Token(eAction.BUY_DIA.ToString()));
		adjEvent.addPartnerParameter("product", p_Name);
		adjEvent.setRevenue(p_Price, p_Currency );
		adjEvent.setTransactionId( p_TransactionID );
		com.adjust.sdk.Adjust.trackEvent(adjEvent);
	}

	private void Adjust_ForceSend()
	{
	}
///// Adjust method /////
	
///// AWS Analytics method /////
	private void AWSAnalytics_Init()
	{
		// The AWS prefab is loaded from Resources and kept across scenes before the manager is
		// created.
		GameObject original = Resources.Load("AWS/AWSPrefab") as GameObject;
		var gameObject = Instantiate(original) as GameObject;
		DontDestroyOnLoad(gameObject);

		cognitoProvider = new CognitoAWSCredentials(IdentityPoolId, endPoint);
		// GetOrCreateInstance reuses a manager already built for the same app ID, so calling this
		// again does not start a second one.
		analyticsManager = MobileAnalyticsManager.GetOrCreateInstance(cognitoProvider, endPoint, appId);

		// Turns off AWS SDK logging for the whole process, not only for analytics.
		AWSConfigs.LoggingConfig.LogTo = LoggingOptions.None;
	}

	private void AWSAnalytics_SendEvent(string p_Action)
	{
		CustomEvent eve = new CustomEvent(p_Action);
		string userID = PlayerInfo.instance.userID.ToString();
		eve.AddAttribute("UserID", userID);
		analyticsManager.RecordEvent(eve);
	}

	private void AWSAnalytics_SendEvent(string p_Screen, string p_Action, string p_Name, int p_nNum)
	{
		// The action name becomes the AWS event type, with screen and name as attributes and the
		// count as a numeric metric "Num".
		CustomEvent eve = new CustomEvent(p_Action);
		string userID = PlayerInfo.instance.userID.ToString();
		eve.AddAttribute("UserID", userID);
		eve.AddAttribute("At", p_Screen);
		eve.AddAttribute("Name", p_Name);
		eve.AddMetric("Num", p_nNum);
		analyticsManager.RecordEvent(eve);
	}

	private void AWSAnalytics_SendEvent(string p_Screen, string p_Action)
	{
		CustomEvent eve = new CustomEvent(p_Action);
		string userID = PlayerInfo.instance.userID.ToString();
		eve.AddAttribute("UserID", userID);
		eve.AddAttribute("At", p_Screen);
		analyticsManager.RecordEvent(eve);
	}

	/// <summary>
	/// The store is always reported as "Google", and the product ID field is filled from p_Name.
	/// </summary>
	private void AWSAnalytics_SendMonetizeEvent (string p_Name, int p_nNum, double p_Price, string p_PriceLabel, string p_Currency, string p_ProductID, string p_TransactionID)
	{
		MonetizationEvent eve = new MonetizationEvent();
		eve.Quantity = (double)p_nNum;
		eve.ItemPrice = p_Price;
		eve.ProductId = p_Name;
		eve.ItemPriceFormatted = p_PriceLabel;
		eve.Store = "Google";
		eve.TransactionId = p_TransactionID;
		// The yen sign is rewritten as the ISO code "JPY", so "￥" becomes "JPY"; any other value,
		// including null, passes through unchanged.
		if(p_Currency != null && p_Currency.Equals("￥"))
		{
			eve.Currency = "JPY";
		}
		else
		{
			eve.Currency = p_Currency;
		}
		TADebug.Log (eTAG, "AWSAnalytics_SendMonetizeEvent " + eve.ToString());
		analyticsManager.RecordEvent(eve);
    }

    private void AWSAnalytics_ForceSend()
	{
		analyticsManager.ForceDelivery();
	}
///// AWS Analytics method /////
}
