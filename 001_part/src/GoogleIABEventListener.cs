/*
 * Subscribes to the billing manager's static events while enabled and turns purchase outcomes into
 * small JSON result strings for Popup_Cash. A completed purchase is serialized, stored under its
 * product ID and reported at once. A failed purchase reports a negative Result code and then
 * queries the inventory again. An inventory result saves the first owned purchase, and one second
 * later checkBill has IABGoogle report any bill Popup_Cash still holds; the other events are only
 * logged.
 */
using UnityEngine;
using System.Collections.Generic;


// This is a simple class that demonstrates how to listen to the events from GoogleIABManager
public class GoogleIABEventListener : MonoBehaviour
{
    /// <summary>
    /// These are result codes written into the "Result" field as strings, so SUCCESS becomes "1";
    /// positive values mean success and negative ones failure.
    /// </summary>
    public const int SUCCESS = 1;
    public const int SUCCESS_RECEIPTVALIDATIONSUCCESSFUL = 10;
    public const int FAIL_RESTORETRANSACTIONS = -1;
    public const int FAIL_PURCHASECANCELLED = -2;
    public const int FAIL_PURCHASEFAILED = -3;
    public const int FAIL_PRODUCTLISTREQUESTFAILED = -4;
    public const int FAIL_RECEIPTVALIDATIONFAILED = -5;

    /// <summary>
    /// Handlers are added here and removed in OnDisable, so the static events never keep calling
    /// into a disabled or destroyed component.
    /// </summary>
    void OnEnable()
    {
        // Listen to all events for illustration purposes
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }


    void OnDisable()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    ///////////////////////////////
    ///
    /// BILLING
    /// 
    /// 
    
    void billingSupportedEvent()
    {
        Debug.Log( "billingSupportedEvent" );
    }


    void billingNotSupportedEvent( string error )
    {
        Debug.Log( "billingNotSupportedEvent: " + error );
    }


    void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
    {
        Prime31.Utils.logObject( purchases );
        Prime31.Utils.logObject( skus );

		// Nothing is saved unless both lists are non-empty, but checkBill is still scheduled below
		// in every case.
		if ( purchases != null && purchases.Count > 0 && skus != null && skus.Count > 0)
		{
			foreach ( GooglePurchase p in purchases )
			{
				if ( p != null && p.purchaseState == GooglePurchase.GooglePurchaseState.Purchased ) // 결재 된것.
				{
					Dictionary<string, object> dic;
					dic = new Dictionary<string, object>();
					
					dic.Add ("Result", SUCCESS+"");
					dic.Add ("SignedData", p);
					dic.Add ("Signature", p.signature);
					dic.Add ("Pname", p.productId);
					dic.Add("payload", p.developerPayload );
					
					string txt = RMiniJSON.Json.Serialize( dic );
					Popup_Cash.setSaveBillJson(p.productId, txt);
					// The loop stops at the first purchased item, so each inventory result saves
					// only one receipt even when several products are owned.
					break;
				}
			}
		}
		else
		{
		}
		// Invoke finds the method by its name string, so if checkBill is renamed this call no
		// longer reaches it.
		Invoke( "checkBill", 1.0f);
    }


    void queryInventoryFailedEvent(string error)
    {
        Debug.Log( "queryInventoryFailedEvent: " + error );
    }

	void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
	{	
		Debug.Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
	}
	
	void purchaseSucceededEvent(GooglePurchase purchase)
	{
		Debug.Log( "purchaseSucceededEvent: " + purchase );
		if (purchase != null)
		{
			Dictionary<string, object> dic;
			dic = new Dictionary<string, object>();
			
			dic.Add ("Result", SUCCESS+"");
			dic.Add ("SignedData", purchase);
			dic.Add ("Signature", purchase.signature);
			dic.Add ("Pname", purchase.productId);
			dic.Add("payload", purchase.developerPayload );
			
			string txt = RMiniJSON.Json.Serialize( dic );
			// The receipt is stored under its product ID before InAppResult receives the same
			// JSON.
			Popup_Cash.setSaveBillJson(purchase.productId, txt);
			Popup_Cash.InAppResult( txt  );
		}
	}
	
	void purchaseFailedEvent(string error)
    {
        Debug.Log( "purchaseFailedEvent: " + error );
		string jStr = get_JsonString(FAIL_PURCHASEFAILED, null);
		// 구매후 실패한 경우..
  		Dictionary<string, object> dic;
		dic = new Dictionary<string, object>();
		
		// The reported JSON is only {"Result":"-3"}, with no product ID or error text.
		dic.Add ("Result", FAIL_PURCHASEFAILED+"");
		
		string txt = RMiniJSON.Json.Serialize( dic );
		Popup_Cash.InAppResult( txt );
		// 인벤토리 확인하여 보낸다.
		requestInventory();

    }



    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
    }


    void consumePurchaseFailedEvent(string error)
    {
        Debug.Log( "consumePurchaseFailedEvent: " + error );
		// The inventory is queried again after one second; IABGoogle.requestRemainPurchase returns
		// without querying while Popup_Cash.dic is null.
		Invoke( "requestInventory", 1.0f);

    }


	void requestInventory()
	{
		IABGoogle.requestRemainPurchase();
	}
	 
	void checkBill()
    {
	    IABGoogle.checkBill(); 
    }

	/// <summary>
	/// Builds the result JSON for a code. For SUCCESS it is assembled by hand as {"Result":"1",
	/// followed by receipt exactly as given and a closing brace, so receipt must be bare member
	/// text such as "a":"b". Code 10 and the five failure codes go through the serializer, so -5
	/// gives {"Result":"-5"}. Any other code returns an empty string.
	/// </summary>
	public string get_JsonString( int type, string receipt)
	{
		string jSTr = string.Empty;
		switch (type)
		{
		case SUCCESS:
			jSTr += "{" ;
			// jf only wraps its argument in quotes and escapes nothing inside it.
			jSTr += string.Format("{0}:{1},", IABGoogle.jf("Result"), IABGoogle.jf(string.Empty+type));
			jSTr += receipt;
			jSTr += "}";
			break;
		case SUCCESS_RECEIPTVALIDATIONSUCCESSFUL:
			Dictionary<string, object> dic1;
			
			dic1 = new Dictionary<string, object>();
			
			dic1.Add ("Result", SUCCESS_RECEIPTVALIDATIONSUCCESSFUL+"");
			
			return RMiniJSON.Json.Serialize( dic1 );
		case FAIL_RECEIPTVALIDATIONFAILED:
		case FAIL_PRODUCTLISTREQUESTFAILED:
		case FAIL_PURCHASEFAILED:
		case FAIL_PURCHASECANCELLED:
		case FAIL_RESTORETRANSACTIONS:
			Dictionary<string, object> dic2;
			
			dic2 = new Dictionary<string, object>();
			
			dic2.Add ("Result", type+"");
			
			return RMiniJSON.Json.Serialize( dic2 );
		}
		return jSTr;
	}
	
}
