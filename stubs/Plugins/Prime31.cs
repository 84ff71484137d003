// Stand-in for the Prime31 Google In-App Billing and Etcetera Android plug-ins.
// No store is present: billing is supported, nothing is owned, and every purchase fails (unpaid).
// Only a test's own call to GoogleIAB.TestNextPurchase lets the next purchase succeed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class GooglePurchase
	{
		public string productId;
		public string developerPayload;
		public string orderId;
		public long purchaseTime;

		public override string ToString()
		{
			return "<GooglePurchase> productId: " + productId + ", orderId: " + orderId + ", developerPayload: " + developerPayload + ", purchaseTime: " + purchaseTime;
		}
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string price;
		public long priceAmountMicros;
		public string priceCurrencyCode;
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		/// <summary>
		/// Each event is raised synchronously inside the GoogleIAB call that causes it; with the
		/// plug-in, results arrive later as messages from the Android side.
		/// </summary>
		internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
		internal static void QueryInventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) { queryInventorySucceededEvent?.Invoke(p, s); }
		internal static void PurchaseSucceeded(GooglePurchase p) { purchaseSucceededEvent?.Invoke(p); }
		internal static void PurchaseFailed(string e, int code) { purchaseFailedEvent?.Invoke(e, code); }
		internal static void ConsumeSucceeded(GooglePurchase p) { consumePurchaseSucceededEvent?.Invoke(p); }
		internal static void ConsumeFailed(string e) { consumePurchaseFailedEvent?.Invoke(e); }
	}

	public static class GoogleIAB
	{
		static string s_TestOrderId;
		static readonly List<GooglePurchase> s_Owned = new List<GooglePurchase>();

		// テスト専用：次の purchaseProduct を指定の注文番号で成功させる
		public static void TestNextPurchase(string orderId)
		{
			s_TestOrderId = orderId;
		}

		// テスト専用：新しい端末とストアアカウント（次の購入は失敗、所有品なし）
		public static void TestNewStore()
		{
			s_TestOrderId = null;
			s_Owned.Clear();
		}

		public static void init(string publicKey)
		{
			Debug.Log("GoogleIAB.init " + publicKey);
			GoogleIABManager.BillingSupported();
		}

		public static void setAutoVerifySignatures(bool shouldVerify)
		{
			Debug.Log("GoogleIAB.setAutoVerifySignatures " + shouldVerify);
		}

		public static void queryInventory(string[] skus)
		{
			Debug.Log("GoogleIAB.queryInventory " + string.Join(",", skus));
			// SKU details always come back empty, so no prices or currencies are known; the
			// plug-in returns the store's details for the requested SKUs.
			GoogleIABManager.QueryInventorySucceeded(s_Owned.FindAll(p => Array.IndexOf(skus, p.productId) >= 0), new List<GoogleSkuInfo>());
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			Debug.Log("GoogleIAB.purchaseProduct " + sku + " payload=" + developerPayload);
			if (s_TestOrderId == null)
			{
				GoogleIABManager.PurchaseFailed("purchase not completed (no store)", 1);
				return;
			}
			GooglePurchase a_Purchase = new GooglePurchase { productId = sku, developerPayload = developerPayload, orderId = s_TestOrderId, purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
			s_TestOrderId = null;
			s_Owned.Add(a_Purchase);
			GoogleIABManager.PurchaseSucceeded(a_Purchase);
		}

		public static void consumeProduct(string sku)
		{
			Debug.Log("GoogleIAB.consumeProduct " + sku);
			GooglePurchase a_Purchase = s_Owned.Find(p => p.productId == sku);
			if (a_Purchase == null)
			{
				GoogleIABManager.ConsumeFailed("not owned: " + sku);
				return;
			}
			s_Owned.Remove(a_Purchase);
			GoogleIABManager.ConsumeSucceeded(a_Purchase);
		}
	}

	public static class EtceteraAndroid
	{
		public static void cancelNotification(int notificationId)
		{
			Debug.Log("EtceteraAndroid.cancelNotification " + notificationId);
		}

		public static void cancelAllNotifications()
		{
			Debug.Log("EtceteraAndroid.cancelAllNotifications");
		}

		public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
		{
			// No composer opens; the plug-in hands these fields to an Android email app.
			Debug.Log("EtceteraAndroid.showEmailComposer to=" + toAddress + " subject=" + subject + " html=" + isHTML + "\n" + text);
		}
	}
}
