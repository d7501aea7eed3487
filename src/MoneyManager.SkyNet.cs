/*
 * Routes purchases and the owned-product sync through the SkyNet SDK controller on SkyNet build
 * targets. Init registers the sync handler. Purchase maps a product to its id, hooks the
 * purchase-result and dashboard-closed callbacks, and starts the purchase. Whichever of those two
 * callbacks arrives first reports the result to MoneyManager and clears both, so a purchase is
 * reported once.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoneyManagerSkyNet
{
    /// <summary>
    /// Uses the same positional pairing as the Android list; only the game-unlock id differs.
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
            "BagIt_SkyNet_GameUnlock",
            "bagit_iap_packunlock_rampage",
            "bagit_iap_packunlock_puzzle",
            "bagit_iap_packunlock_ultimatebagger",
            "bagit_iap_packunlock_endlessrampage",
            "bagit_iap_packunlock_powersurge"
        }
    );

    public static void Init()
    {
        if (BuildSettings.BuildTarget == HVBuildTarget.SkyNet)
        {
            SkyNetSDKController.__productsSynced = new SkyNetSDKController.SkyNetAPIEvent(Event_Synced);
        }
    }

    public static void Purchase(MoneyManager.Product pProduct)
    {
        string l_String = MoneyManagerSkyNet.PRODUCTS.ValueFromProduct(pProduct);

        // Requires the SkyNet target, an enabled SDK and a known product; otherwise failure is
        // reported at once.
        if (BuildSettings.BuildTarget == HVBuildTarget.SkyNet && SkyNet.IsEnabled() && l_String != null)
        {
            Debug.Log(">>> SKYNET: Purchase: " + l_String);
            SkyNetSDKController.__productPurchased = delegate(string pData) {
                // Any reply other than the SDK's error value counts as success.
                Event_Purchased(pProduct, pData != SkyNetSDKController.ERROR_VALUE);
            };
            SkyNet.PurchaseProduct(l_String);

            // Closing the dashboard reports failure for the pending product.
            SkyNetSDKController.__dashboardDisappear = delegate(string pValue) {
                Event_Purchased(pProduct, false);
            };
        }
        else
        {
            Event_Purchased(pProduct, false);
        }
    }

    private static void Event_Purchased(MoneyManager.Product pProduct, bool pSuccess)
    {
        SkyNetSDKController.__dashboardDisappear = null;
        SkyNetSDKController.__productPurchased = null;
        MoneyManager.Event_Purchased(pProduct, pSuccess);
    }

    private static void Event_Synced(string pProductData)
    {
        Util.Log(">>>>>>>>>>>>>> SKYNET : SYNC : " + pProductData);

        List<MoneyManager.Product> l_List = new List<MoneyManager.Product>();
        // The data is a comma-separated id list. For example "bagit_iap_packunlock_puzzle,other"
        // yields [Puzzle], because unknown ids are skipped. On the error value MoneyManager is not
        // called at all.
        if (pProductData != SkyNetSDKController.ERROR_VALUE)
        {
            string[] items = pProductData.Split(",".ToCharArray());
            for (int i = 0; i < items.Length; i++)
            {
                MoneyManager.Product? l_Product = MoneyManagerSkyNet.PRODUCTS.ProductFromValue(items[i]);

                if (l_Product != null)
                {
                    l_List.Add(l_Product.Value);
                }
            }

            MoneyManager.Event_Synced(l_List);
        }
        else
        {
            Util.Log(">>>>>>>>>>>>>> SKYNET : SYNC ERROR: ");
        }
    }
}
