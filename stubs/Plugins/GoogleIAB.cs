// Stand-in for Prime31's Google Play billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo): every purchase answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	// For tests only: while true a purchase succeeds (no game or start code sets it).
	public static bool testPurchaseSucceeds = false;

	static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
	static int orders;

	public static void init(string publicKey)
	{
		PluginEvents.Post(() => GoogleIABManager.billingSupportedEvent?.Invoke());
	}

	// Answers with the owned (bought, not consumed) purchases among skus.
	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> purchases = owned.FindAll(p => Array.IndexOf(skus, p.productId) >= 0);
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string s in skus) infos.Add(new GoogleSkuInfo { productId = s });
		PluginEvents.Post(() => GoogleIABManager.queryInventorySucceededEvent?.Invoke(purchases, infos));
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		if (!testPurchaseSucceeds) {
			PluginEvents.Post(() => GoogleIABManager.purchaseFailedEvent?.Invoke("unpaid: " + sku));
			return;
		}
		GooglePurchase p = new GooglePurchase {
			orderId = "test." + (++orders), productId = sku, developerPayload = developerPayload,
			purchaseState = GooglePurchase.GooglePurchaseState.Purchased, purchaseToken = "token." + orders, signature = string.Empty };
		owned.Add(p);
		PluginEvents.Post(() => GoogleIABManager.purchaseSucceededEvent?.Invoke(p));
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase p = owned.Find(o => o.productId == sku);
		if (p == null) {
			PluginEvents.Post(() => GoogleIABManager.consumePurchaseFailedEvent?.Invoke("not owned: " + sku));
			return;
		}
		owned.Remove(p);
		PluginEvents.Post(() => GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(p));
	}
}

// Fields, not events, so that the plugin can raise them; callers use += and -= as with events.
public static class GoogleIABManager
{
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent;
	public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static Action<string> queryInventoryFailedEvent;
	public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string> purchaseFailedEvent;
	public static Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static Action<string> consumePurchaseFailedEvent;
}

public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased, Canceled, Refunded }

	public string orderId;
	public string productId;
	public string developerPayload;
	public string purchaseToken;
	public string signature;
	public GooglePurchaseState purchaseState;

	// The signed purchase data as JSON.
	public override string ToString()
	{
		return RMiniJSON.Json.Serialize(new Dictionary<string, object> {
			{ "orderId", orderId }, { "productId", productId }, { "purchaseState", (int)purchaseState },
			{ "developerPayload", developerPayload }, { "purchaseToken", purchaseToken } });
	}
}

public class GoogleSkuInfo
{
	public string productId;

	public override string ToString() { return productId; }
}

// Plugins answer on a later frame, as the device's messages do.
internal class PluginEvents : MonoBehaviour
{
	static PluginEvents runner;
	static readonly List<Action> queue = new List<Action>();

	internal static void Post(Action a)
	{
		queue.Add(a);
		if (runner == null) {
			GameObject go = new GameObject("PluginEvents");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<PluginEvents>();
		}
	}

	void Update()
	{
		Action[] now = queue.ToArray();
		queue.Clear();
		foreach (Action a in now) a();
	}
}
