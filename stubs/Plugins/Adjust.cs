// Stand-in for the Adjust SDK (com.adjust.sdk): accepts the calls and logs one line each; nothing is sent.
using System;
using UnityEngine;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment { Production }

	public enum AdjustLogLevel { Verbose }

	public class AdjustAttribution
	{
		public string trackerName;
		public string trackerToken;
		public string network;
		public string campaign;
		public string adgroup;
		public string creative;
	}

	public class AdjustConfig
	{
		internal readonly string appToken;
		internal readonly AdjustEnvironment environment;

		public AdjustConfig(string appToken, AdjustEnvironment environment)
		{
			this.appToken = appToken;
			this.environment = environment;
		}

		public void setLogLevel(AdjustLogLevel logLevel) { }
		/// <summary>
		/// The delegate is dropped, so no attribution ever reaches the game; the Adjust SDK calls
		/// it whenever it receives attribution data.
		/// </summary>
		public void setAttributionChangedDelegate(Action<AdjustAttribution> attributionChangedDelegate, string sceneName) { }
	}

	public class AdjustEvent
	{
		string m_Text;

		public AdjustEvent(string eventToken) { m_Text = eventToken; }
		public void addPartnerParameter(string key, string value) { m_Text += " " + key + "=" + value; }
		public void setRevenue(double amount, string currency) { m_Text += " revenue=" + amount + " " + currency; }
		public void setTransactionId(string transactionId) { m_Text += " transaction=" + transactionId; }
		public override string ToString() { return m_Text; }
	}

	public static class Adjust
	{
		public static void setEnabled(bool enabled) { Debug.Log("Adjust.setEnabled " + enabled); }
		public static void start(AdjustConfig config) { Debug.Log("Adjust.start " + config.appToken + " " + config.environment); }
		public static void trackEvent(AdjustEvent adjustEvent) { Debug.Log("Adjust.trackEvent " + adjustEvent); }
	}
}
