// Stand-in for the AWS Mobile SDK for Unity (Cognito credentials and Mobile Analytics):
// accepts the calls and logs one line each; nothing is sent.
using UnityEngine;

namespace Amazon
{
	public class RegionEndpoint
	{
		public static readonly RegionEndpoint USEast1 = new RegionEndpoint();
	}

	public enum LoggingOptions { None }

	public static class AWSConfigs
	{
		public class LoggingConfigSection
		{
			/// <summary>
			/// Nothing reads this in the stub; in the SDK it selects where log output goes.
			/// </summary>
			public LoggingOptions LogTo;
		}

		public static readonly LoggingConfigSection LoggingConfig = new LoggingConfigSection();
	}
}

namespace Amazon.CognitoIdentity
{
	public class CognitoAWSCredentials
	{
		public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
		{
			Debug.Log("CognitoAWSCredentials " + identityPoolId);
		}
	}
}

namespace Amazon.MobileAnalytics.MobileAnalyticsManager
{
	using System.Collections.Generic;
	using Amazon.CognitoIdentity;

	public class CustomEvent
	{
		readonly string m_Type;
		readonly List<string> m_Values = new List<string>();

		public CustomEvent(string eventType) { m_Type = eventType; }
		public void AddAttribute(string name, string value) { m_Values.Add(name + "=" + value); }
		public void AddMetric(string name, double value) { m_Values.Add(name + "=" + value); }
		public override string ToString() { return m_Type + " " + string.Join(" ", m_Values); }
	}

	public class MonetizationEvent
	{
		public double? Quantity;
		public double? ItemPrice;
		public string ProductId;
		public string ItemPriceFormatted;
		public string Store;
		public string TransactionId;
		public string Currency;

		public override string ToString()
		{
			return "_monetization.purchase " + ProductId + " x" + Quantity + " " + ItemPrice + " " + Currency + " (" + ItemPriceFormatted + ") " + Store + " " + TransactionId;
		}
	}

	public class MobileAnalyticsManager
	{
		public static MobileAnalyticsManager GetOrCreateInstance(CognitoAWSCredentials credentials, RegionEndpoint region, string appId)
		{
			Debug.Log("MobileAnalyticsManager " + appId);
			// Each call makes a new manager; the SDK returns the existing instance when one was
			// already created for the app id.
			return new MobileAnalyticsManager();
		}

		public void ResumeSession() { Debug.Log("MobileAnalytics ResumeSession"); }
		public void PauseSession() { Debug.Log("MobileAnalytics PauseSession"); }
		public void ForceDelivery() { Debug.Log("MobileAnalytics ForceDelivery"); }
		public void RecordEvent(CustomEvent e) { Debug.Log("MobileAnalytics " + e); }
		public void RecordEvent(MonetizationEvent e) { Debug.Log("MobileAnalytics " + e); }
	}
}
