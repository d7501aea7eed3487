/*
 * Drives in-app purchases through the Android billing plugin, but only for the two unlock build
 * variants on Android targets. Init creates the plugin component and starts billing. The
 * billing-supported callback then either marks the store ready at once or first restores past
 * transactions, reporting each restored product to MoneyManager as a sync. Purchase maps a product
 * to its store id, installs result handlers and starts the purchase. Every outcome funnels through
 * Event_Purchased, which clears those handlers, frees the busy flag and reports to MoneyManager;
 * the shared ready and busy flags gate Purchase throughout.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoneyManagerGoogle
{
    private const string KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    private static IABAndroidManager manager;

    /// <summary>
    /// Pairs products with store ids by position, so the n-th product maps to the n-th string; both
    /// arrays must keep the same length and order.
    /// </summary>
    private static MoneyManagerProductList PRODUCTS = new MoneyManagerProductList
    (
        new MoneyManager.Product[]
        {
            MoneyManager.Product.GameUnlock,
            MoneyManager.Product.Rampage,
            MoneyManager.Product.Puzzle,
            MoneyManager.Product.UltimateBagger,
            MoneyManager.Product.EndlessRampage,
            MoneyManager.Product.PowerSurge
        },
        new string[]
        {
            "bagit_iap_gameunlock_chi",
            "bagit_iap_packunlock_rampage",
            "bagit_iap_packunlock_puzzle",
            "bagit_iap_packunlock_ultimatebagger",
            "bagit_iap_packunlock_endlessrampage",
            "bagit_iap_packunlock_powersurge"
        }
    );

    /// <summary>
    /// ready turns true once billing is confirmed and any restore has finished; busy is true while
    /// init or a purchase is pending. Purchase goes ahead only when ready is true and busy is
    /// false.
    /// </summary>
    private static bool ready = false;
    private static bool busy = false;

    public static void Init()
    {
        if (MoneyManagerGoogle.IsProvider())
        {
            GameObject go = new GameObject("IABAndroidManager");
            go.transform.parent = Managers.instance.transform;

            MoneyManagerGoogle.manager = go.AddComponent<IABAndroidManager>();
            IABAndroidManager.billingSupportedEvent = MoneyManagerGoogle.Event_BillingSupported;

            MoneyManagerGoogle.ready = false;
            // busy stays true until the billing callback settles, so a Purchase made before then
            // reports failure at once.
            MoneyManagerGoogle.busy = true;

            IABAndroid.init(MoneyManagerGoogle.KEY);
        }
    }

    public static bool IsProvider()
    {
        bool i_Provider = false;

        // True only for the two unlock build variants on the two Android targets; any other
        // combination leaves this provider inactive.
        if (BuildSettings.BuildVariant == HVBuildVariant.PackUnlock || BuildSettings.BuildVariant == HVBuildVariant.GameUnlock)
        {
            if (BuildSettings.BuildTarget == HVBuildTarget.Android || BuildSettings.BuildTarget == HVBuildTarget.SamsungAndroid)
            {
                i_Provider = true;
            }
        }

        return i_Provider;
    }

    public static void Purchase(MoneyManager.Product pProduct, bool pTest)
    {
        string l_String = MoneyManagerGoogle.PRODUCTS.ValueFromProduct(pProduct);

		if (MoneyManagerGoogle.IsProvider() && l_String != null)
		{
            Debug.Log(">>> GOOGLE: Purchase: " + l_String);

            if (MoneyManagerGoogle.ready && !MoneyManagerGoogle.busy)
            {
                MoneyManagerGoogle.busy = true;

                // Each handler captures pProduct, so the result is reported for the requested
                // product whatever id the callback passes. Setting the success handler also
                // replaces the sync handler installed during restore.
                IABAndroidManager.purchaseSucceededEvent = delegate(string pProductID) {
                    MoneyManagerGoogle.Event_Purchased(pProduct, true);
                };
                IABAndroidManager.purchaseCancelledEvent = delegate(string pProductID) {
                    MoneyManagerGoogle.Event_Purchased(pProduct, false);
                };
                IABAndroidManager.purchaseRefundedEvent = delegate(string pProductID) {
                    MoneyManagerGoogle.Event_Purchased(pProduct, false);
                };
                IABAndroidManager.purchaseFailedEvent = delegate(string pProductID) {
                    MoneyManagerGoogle.Event_Purchased(pProduct, false);
                };

                // A test purchase ignores the mapped id and uses the plugin's test product, but a
                // success is still reported as pProduct.
                if (pTest)
                {
                    IABAndroid.testPurchaseProduct();
                }
                else
                {
                    IABAndroid.purchaseProduct(l_String);
                }
            }
            else
            {
                // The store is already busy or not yet ready, so the purchase fails at once
                // instead of being queued.
                MoneyManagerGoogle.Event_Purchased(pProduct, false);
            }
		}
		else
		{
            MoneyManagerGoogle.Event_Purchased(pProduct, false);
		}
    }

    private static void Event_BillingSupported(bool pIsSupported)
    {
        if (pIsSupported)
        {
            // In debug builds restore is skipped and the store becomes ready at once.
            if (MoneyManager.DEBUG)
            {
                MoneyManagerGoogle.ready = true;
                MoneyManagerGoogle.busy = false;
            }
            else
            {
                IABAndroidManager.transactionsRestoredEvent = MoneyManagerGoogle.Event_TransactionsRestored;
                // A failed restore is treated like a finished one, so the store still becomes
                // ready.
                IABAndroidManager.transactionRestoreFailedEvent = delegate(string pError) {
                    MoneyManagerGoogle.Event_TransactionsRestored();
                };

                // During restore each restored purchase arrives through the success event and is
                // reported as a sync. This handler stays in place until a Purchase overwrites it
                // or Event_Purchased clears it.
                IABAndroidManager.purchaseSucceededEvent = MoneyManagerGoogle.Event_Synced;

                IABAndroid.restoreTransactions();
            }
        }
    }

    private static void Event_TransactionsRestored()
    {
        IABAndroidManager.transactionsRestoredEvent = null;
        IABAndroidManager.transactionRestoreFailedEvent = null;

        MoneyManagerGoogle.ready = true;
        MoneyManagerGoogle.busy = false;
    }

    /// <summary>
    /// Single exit for every purchase outcome. All four handlers are cleared first, so a later
    /// callback can no longer reach this purchase's delegates.
    /// </summary>
    private static void Event_Purchased(MoneyManager.Product pProduct, bool pSuccess)
    {
        Util.Log(">>> GOOGLE: Purchased: " + pProduct + " : " + pSuccess);

        IABAndroidManager.purchaseSucceededEvent = null;
        IABAndroidManager.purchaseCancelledEvent = null;
        IABAndroidManager.purchaseRefundedEvent = null;
        IABAndroidManager.purchaseFailedEvent = null;

        MoneyManagerGoogle.busy = false;

        MoneyManager.Event_Purchased(pProduct, pSuccess);
    }

    /// <summary>
    /// Turns one restored store id into a one-item list, or an empty list when the id is unknown;
    /// MoneyManager is called either way.
    /// </summary>
    private static void Event_Synced(string pProductData)
    {
        Util.Log(">>>>>>>>>>>>>> GOOGLE : SYNC : " + pProductData);

        List<MoneyManager.Product> l_List = new List<MoneyManager.Product>();
        MoneyManager.Product? l_Product = MoneyManagerGoogle.PRODUCTS.ProductFromValue(pProductData);

		if (l_Product != null)
		{
            l_List.Add(l_Product.Value);
		}

        MoneyManager.Event_Synced(l_List);
    }
}
