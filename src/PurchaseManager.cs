using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using obvitro.network;
using Prime31;


public class PurchaseManager : MonoBehaviour {
	public enum eResult{
		// スクリプト戻り値
		None                  = 0,
		Failed                = -1,
		Cancelled             = -2,
		NotConsumed           = -10,
		CantUseStore          = -20,

		// 購入処理ステップ
		Purchasing            = 1,  // IAB
		Validating            = 2,  // サーバーバリデーション

		PurcahsedAndConsuming = 3,

		Completed             = 100,  // 完了

		// リストア
		Restored = 102,
		RestoreNotFound = 103,
	}

	private bool m_bStoreCanUse;
	public bool storeCanUse{ get { return m_bStoreCanUse; }}

	private bool m_bQueryInventory;
	private bool m_bStoreInitialized;

	private System.Action< bool > 															m_StoreInitializeDelegate;
	private System.Action< List<GooglePurchase>, List<GoogleSkuInfo> > 						m_QueryInventoryDelegate;
	private System.Action< eResult, ResultPurchaseEnd >    									m_PurchaseDelegate;


	private static string eTAG = "PurchaseManager";

	public static PurchaseManager Create(){
		GameObject obj = new GameObject("PurchaseManager");
		PurchaseManager man = obj.AddComponent<PurchaseManager>();
		return man;
	}

	public static void Dispose( PurchaseManager p_Man ){
		if( p_Man != null ){
			GameObject.Destroy(p_Man.gameObject);
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	}

	#region event

	void OnEnable()
	{
		GoogleIABManager.billingSupportedEvent			+= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent		+= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent	+= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent		+= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent	+= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent			+= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent			+= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent	+= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent		+= consumePurchaseFailedEvent;
	}


	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent			-= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent		-= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent	-= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent		-= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent	-= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent			-= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent			-= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent	-= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent		-= consumePurchaseFailedEvent;
	}

	// IAB 初期化
	public void storeInit(System.Action< bool > del)
	{
		m_StoreInitializeDelegate = del;

		string pubkey = Localization.Get("IAB_PUBLIC_KEY_REL");
		GoogleIAB.init( pubkey );

		TADebug.Log(eTAG, "PUB=" + pubkey);
	}

	// 初期化成功
	void billingSupportedEvent()
	{
		TADebug.Log(eTAG, "billingSupportedEvent" );
		m_bStoreCanUse = true;
		//ストアー使わずにもショップ進められるようにする
		m_bStoreInitialized = true;

		if(m_StoreInitializeDelegate != null){
			m_StoreInitializeDelegate(true);
			m_StoreInitializeDelegate = null;
		}
	}

	// 初期化失敗
	void billingNotSupportedEvent( string error )
	{
		TADebug.Log(eTAG, "billingNotSupportedEvent: " + error );
		m_bStoreInitialized = true;
		m_bStoreCanUse = false;

		if(m_StoreInitializeDelegate != null){
			m_StoreInitializeDelegate(false);
			m_StoreInitializeDelegate = null;
		}
	}

	// 在庫照会
	public void queryInventory( string[] p_nProductIDList, System.Action< List<GooglePurchase>, List<GoogleSkuInfo> > p_Callback)
	{
		if( !m_bStoreInitialized ){
			TADebug.Log(eTAG, "Store Not Intialized");
			return;
		}

		m_QueryInventoryDelegate = p_Callback;
		GoogleIAB.queryInventory( p_nProductIDList );
	}

	// 在庫照会：成功
	void queryInventorySucceededEvent( List<GooglePurchase> p_Purchases, List<GoogleSkuInfo> p_Skus )
	{
		if(m_QueryInventoryDelegate != null){
			m_QueryInventoryDelegate(p_Purchases, p_Skus);
			m_QueryInventoryDelegate = null;
		}
	}

	// 在庫照会：失敗
	void queryInventoryFailedEvent( string p_ErrorMessage )
	{
		if(m_QueryInventoryDelegate != null){
			m_QueryInventoryDelegate(null, null);
			m_QueryInventoryDelegate = null;
		}
	}


	// 購入
	// 商品購入
	public void purchaseProduct( int p_nShopUID, Action<eResult, ResultPurchaseEnd> p_Del ) {
		if( !m_bStoreInitialized ){
			TADebug.Log(eTAG, "Store Not Intialized");
			p_Del(eResult.CantUseStore, null);
			return;
		}

		GoogleIAB.setAutoVerifySignatures (true);
		m_PurchaseDelegate = p_Del;

		TANetworkManager.instance.Get(
			TANetworkManager.instance.purchase_start( p_nShopUID ),  // nUID    購売コードの記録なので存在しない商品も送れます
			(Results results) => {
				if( results.resCode == 200 ){
					ResultPurchaseStart res = results.Get<ResultPurchaseStart>();

					#if UNITY_ANDROID
					PlayerInfo.instance.setStr(PlayerInfo.eKey.Purchase_ProductID, res.product_id);
					PlayerInfo.Save(false);

					GoogleIAB.purchaseProduct( res.product_id, res.payload );
					#endif
				} else {
					m_PurchaseDelegate(eResult.Failed, null);
					m_PurchaseDelegate = null;
				}
			},
			false );
	}

	// バリデーション待ち
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		TADebug.Log(eTAG, "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
	}

	// 購入成功時
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		TADebug.Log(eTAG, "purchaseSucceededEvent: " + purchase );
		TADebug.Log(eTAG, "purchaseTime=: " + purchase.purchaseTime );// ミリ秒

		m_PurchaseDelegate(eResult.PurcahsedAndConsuming, null);
		GoogleIAB.consumeProduct(purchase.productId);
	}

	// 購入失敗時
	void purchaseFailedEvent( string error, int p_nStat )
	{
		TADebug.Log(eTAG, "purchaseFailedEvent: " + error );
		if(m_PurchaseDelegate != null)
		{
			if(error != null && error.Contains("response:") && error.Contains("7:"))
			{
				string product_id = PlayerInfo.instance.getStr(PlayerInfo.eKey.Purchase_ProductID);
				forceConsumeProduct( product_id, m_PurchaseDelegate );
			}
			else
			{
				m_PurchaseDelegate(eResult.Failed, null);
				m_PurchaseDelegate = null;
			}
		}
	}

	public void forceConsumeProduct( string p_nProductID, Action<eResult, ResultPurchaseEnd> p_Del )
	{
		if( !m_bStoreInitialized ){
			TADebug.Log(eTAG, "Store Not Intialized");
			p_Del(eResult.Failed, null);
			return;
		}

		eResult stat = eResult.None;

		m_PurchaseDelegate = p_Del;

		this.queryInventory(new string[]{p_nProductID}, (List<GooglePurchase> p_GooglePurchases, List<GoogleSkuInfo> p_GoogleSkuInfos) => {

			if(p_GooglePurchases == null)
			{
				stat = eResult.Failed;
				if(m_PurchaseDelegate != null)
				{
					m_PurchaseDelegate(stat, null);
					m_PurchaseDelegate = null;
				}
			}
			else
			{
				foreach(var pur in p_GooglePurchases)
				{
					TADebug.Log(eTAG, "p_GooglePurchases " + pur.productId + ", " + pur.developerPayload);
				}

				if( p_GooglePurchases != null && p_GooglePurchases.Count >= 1 && !string.IsNullOrEmpty(p_GooglePurchases[0].developerPayload) )
				{
					GoogleIAB.consumeProduct(p_GooglePurchases[0].productId);
				}
				else
				{
					if(m_PurchaseDelegate != null)
					{
						m_PurchaseDelegate(eResult.NotConsumed, null);
						m_PurchaseDelegate = null;
					}
				}
			}
			
		});
	}

	// 消耗成功時
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		TADebug.Log(eTAG, "consumePurchaseSucceededEvent: " + purchase );
		TADebug.Log(eTAG, "purchaseTime=: " + purchase.purchaseTime );// ミリ秒

		TANetworkManager.instance.Get(
			TANetworkManager.instance.purchase_end( purchase.developerPayload, purchase.orderId ),
			(Results results) => {
				if( results.resCode == 200 ){
					ResultPurchaseEnd res = results.Get<ResultPurchaseEnd>();

					if(m_PurchaseDelegate != null){
						m_PurchaseDelegate(eResult.Completed, res);
						m_PurchaseDelegate = null;
					}
				} else {
					if(m_PurchaseDelegate != null){
						m_PurchaseDelegate(eResult.Failed, null);
						m_PurchaseDelegate = null;
					}
				}
			},
			false );
	}

	// 消耗失敗時
	void consumePurchaseFailedEvent( string error )
	{
		TADebug.Log(eTAG, "consumePurchaseFailedEvent: " + error + "," + m_PurchaseDelegate );

		if(m_PurchaseDelegate != null){
			m_PurchaseDelegate(eResult.Failed, null);
			m_PurchaseDelegate = null;
		}
	}
#endregion

	// リストア
	public void restorePurchase( System.Action<  eResult, GooglePurchase > p_Callback )
	{
		StopCoroutine( "restorePurchase_Exec" );
		StartCoroutine( "restorePurchase_Exec", p_Callback );
	}

	IEnumerator restorePurchase_Exec( System.Action< eResult, GooglePurchase > p_Callback )
	{
		yield return 0;
	}
}
