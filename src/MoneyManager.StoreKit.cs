using UnityEngine;
using System.Collections.Generic;

public class MoneyManagerStoreKit
{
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
    private static bool busy = false;

    public static void Init()
    {
        List<string> l_List = new List<string>();

    }

    public static void Purchase(MoneyManager.Product pProduct)
    {
    }

    private static void Event_Purchased(MoneyManager.Product pProduct, bool pSuccess)
    {
        Util.Log(">>> STORE KIT: Purchased: " + pProduct + " : " + pSuccess);

        StoreKitManager.purchaseCancelled = null;
        StoreKitManager.purchaseFailed = null;
        StoreKitManager.purchaseSuccessful = null;

        MoneyManagerStoreKit.busy = false;

        MoneyManager.Event_Purchased(pProduct, pSuccess);
    }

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
