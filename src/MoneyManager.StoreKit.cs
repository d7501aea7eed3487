/*
 * Handles purchases on iPhone and universal iOS targets through the StoreKit plugin. Init adds the
 * plugin component, completes the product ids with the bundle id and requests product data. The
 * reply is only logged, and a failed request removes both list handlers. Purchase runs one
 * purchase at a time: busy is set before the plugin call and cleared in Event_Purchased, which
 * every outcome passes through before MoneyManager is told the result.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoneyManagerStoreKit
{
    /// <summary>
    /// Ids beginning with a dot are suffixes that IOSAdjust prefixes with the bundle id during
    /// Init; the game-unlock id is used as written.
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
            "BagIt_IAP_GameUnlock_CHI",
            ".packunlock.rampage",
            ".packunlock.puzzle",
            ".packunlock.ultimatebagger",
            ".packunlock.endlessrampage",
            ".packunlock.powersurge"
        }
    );

    private static StoreKitManager manager;

    private static bool ready = false;
    /// <summary>
    /// busy is true from the purchase call until its result arrives; any second Purchase made
    /// meanwhile fails at once.
    /// </summary>
    private static bool busy = false;

    public static void Init()
    {
        List<string> l_List = new List<string>();

        if (BuildSettings.BuildTarget == HVBuildTarget.iPhone || BuildSettings.BuildTarget == HVBuildTarget.iOSUniversal)
        {
            GameObject go = new GameObject("StoreKitManager");
            go.transform.parent = Managers.instance.transform;

            MoneyManagerStoreKit.manager = go.AddComponent<StoreKitManager>();
            StoreKitManager.productListReceived = MoneyManagerStoreKit.Event_Synced;
            StoreKitManager.productListRequestFailed = MoneyManagerStoreKit.Event_SyncedFail;

            // Must run before the request and before any Purchase, since both use the adjusted
            // ids. It rewrites the shared list, so ".packunlock.puzzle" becomes the bundle id
            // followed by ".packunlock.puzzle".
            MoneyManagerStoreKit.PRODUCTS.IOSAdjust();
            l_List.AddRange(MoneyManagerStoreKit.PRODUCTS.values);

            StoreKitBinding.requestProductData(l_List.ToArray());
        }
    }

    public static void Purchase(MoneyManager.Product pProduct)
    {
        string l_String = MoneyManagerStoreKit.PRODUCTS.ValueFromProduct(pProduct);

        // No build-target check is made here; only the busy flag and a known product gate the
        // plugin call.
        if (!MoneyManagerStoreKit.busy && l_String != null)
        {
            Util.Log(">>> STORE KIT: Purchase: " + l_String);

            MoneyManagerStoreKit.busy = true;

            StoreKitManager.purchaseSuccessful = delegate(string pProductID) {
                MoneyManagerStoreKit.Event_Purchased(pProduct, true);
            };
            StoreKitManager.purchaseFailed = delegate(string pError) {
                MoneyManagerStoreKit.Event_Purchased(pProduct, false);
            };
            StoreKitManager.purchaseCancelled = delegate(string pError) {
                MoneyManagerStoreKit.Event_Purchased(pProduct, false);
            };

            // Requests a quantity of one.
            StoreKitBinding.purchaseProduct(l_String, 1);
        }
        else
        {
            MoneyManagerStoreKit.Event_Purchased(pProduct, false);
        }
    }

    private static void Event_Purchased(MoneyManager.Product pProduct, bool pSuccess)
    {
        Util.Log(">>> STORE KIT: Purchased: " + pProduct + " : " + pSuccess);

        // Handlers are cleared before reporting, so a later plugin event cannot reach this
        // purchase.
        StoreKitManager.purchaseCancelled = null;
        StoreKitManager.purchaseFailed = null;
        StoreKitManager.purchaseSuccessful = null;

        MoneyManagerStoreKit.busy = false;

        MoneyManager.Event_Purchased(pProduct, pSuccess);
    }

    /// <summary>
    /// Only logs the received list; no sync is reported to MoneyManager from here.
    /// </summary>
    private static void Event_Synced(List<StoreKitProduct> pProductList)
    {
        Util.Log(">>>>>>>>>>>>>> STORE KIT : SYNC : " + pProductList);
    }

    private static void Event_SyncedFail(string pError)
    {
        Util.Log(">>> StoreKit Product List Fail " + pError);

        StoreKitManager.productListReceived = null;
        StoreKitManager.productListRequestFailed = null;
    }

}
