// Stand-in for the billing SDKs (Google IAB, StoreKit, Amazon IAP): they answer unpaid; only a test's own call marks a product owned.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IABAndroid
{
	private static readonly HashSet<string> owned = new HashSet<string>();

	/// Stand-in only, for tests: the store then sells and restores this product.
	public static void MarkOwned(string productId) { owned.Add(productId); }

	/// Stand-in only, for tests: the store forgets every owned product.
	public static void ClearOwned() { owned.Clear(); }

	public static void init(string publicKey)
	{
		IABAndroidManager.Answer(() => IABAndroidManager.billingSupportedEvent?.Invoke(true));
	}

	public static void purchaseProduct(string productId)
	{
		if (owned.Contains(productId)) IABAndroidManager.Answer(() => IABAndroidManager.purchaseSucceededEvent?.Invoke(productId));
		else IABAndroidManager.Answer(() => IABAndroidManager.purchaseCancelledEvent?.Invoke(productId));
	}

	/// The store's test product is never bought here.
	public static void testPurchaseProduct()
	{
		IABAndroidManager.Answer(() => IABAndroidManager.purchaseFailedEvent?.Invoke("android.test.purchased"));
	}

	public static void restoreTransactions()
	{
		foreach (string id in owned) IABAndroidManager.Answer(() => IABAndroidManager.purchaseSucceededEvent?.Invoke(id));
		IABAndroidManager.Answer(() => IABAndroidManager.transactionsRestoredEvent?.Invoke());
	}

	public static void stopBillingService() { }
}

/// Hands a store's answers to the game one frame later, as the device would.
public abstract class StoreAnswers : MonoBehaviour
{
	private static readonly Queue<Action> answers = new Queue<Action>();

	internal static void Answer(Action a) { answers.Enqueue(a); }

	void Update()
	{
		int count = answers.Count;
		for (int i = 0; i < count; i++) answers.Dequeue()();
	}
}

public class IABAndroidManager : StoreAnswers
{
	public static Action<bool> billingSupportedEvent;
	public static Action<string> purchaseSucceededEvent;
	public static Action<string> purchaseCancelledEvent;
	public static Action<string> purchaseRefundedEvent;
	public static Action<string> purchaseFailedEvent;
	public static Action transactionsRestoredEvent;
	public static Action<string> transactionRestoreFailedEvent;
}

public static class StoreKitBinding
{
	/// The store lists every product asked for.
	public static void requestProductData(string[] productIdentifiers)
	{
		List<StoreKitProduct> products = new List<StoreKitProduct>();
		foreach (string id in productIdentifiers) products.Add(new StoreKitProduct { productIdentifier = id });
		StoreKitManager.Answer(() => StoreKitManager.productListReceived?.Invoke(products));
	}

	/// Nothing is sold here: every purchase is cancelled.
	public static void purchaseProduct(string productIdentifier, int quantity)
	{
		StoreKitManager.Answer(() => StoreKitManager.purchaseCancelled?.Invoke(productIdentifier));
	}
}

public class StoreKitProduct
{
	public string productIdentifier;
}

public class StoreKitManager : StoreAnswers
{
	public static Action<List<StoreKitProduct>> productListReceived;
	public static Action<string> productListRequestFailed;
	public static Action<string> purchaseSuccessful;
	public static Action<string> purchaseFailed;
	public static Action<string> purchaseCancelled;
}

public static class AmazonIAP
{
	public static void Init() { }
}

public class AmazonIAPManager : MonoBehaviour
{
}
