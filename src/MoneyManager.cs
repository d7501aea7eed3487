/*
 * Tracks in-app purchases across the store back ends and turns them into unlocks. Purchase records
 * the callback and product, shows a blocking spinner overlay, and sends the request to one store.
 * In debug builds it can succeed at once through Event_Purchased. Event_Purchased and Event_Synced
 * merge products into the static purchases list and unlock the matching shift packs through
 * RefreshPurchases. Event_Purchased then calls back and hides the overlay. A timer kept in the
 * profile across suspend and resume shows an upsell popup after 1800 seconds of play on locked
 * builds.
 */
using UnityEngine;

using System;
using System.Collections.Generic;


#region MoneyManager
public class MoneyManager
{
	#region Vars: Constants
	public const bool DEBUG_PURCHASE_VALUE = true;
	public const bool DEBUG_SYNC = false;

	private const string GAMEOBJECT_NAME = "MoneyManager";
	
	/// <summary>
	/// Degrees per second for the spinner; at a deltaTime of 0.02 each Update turns it by -2
	/// degrees.
	/// </summary>
	private const float PROCESSING_SPEED = -100;
	
	private const int IAP_POPUP_INTERVAL = 1800; // 30 mins = 1800 seconds
	#endregion
	
	#region Vars: Static
	public static bool DEBUG = true;
	/// <summary>
	/// The list order matches Product values 1 to 5, so a product's index here plus one is its
	/// Product value and its index in shiftPacks; for example Puzzle is index 1 and shiftPacks[2].
	/// </summary>
	public static List<Product> PRODUCTS_PACKUNLOCK = new List<Product>(new Product[]{Product.Rampage, Product.Puzzle, Product.UltimateBagger, Product.EndlessRampage, Product.PowerSurge});

	private static float iapPopupTimer = 0;
	private static DateTime prevTime;

	private static Managers manager;
	
	/// <summary>
	/// Set by ShowProcessing and cleared only by HideProcessing, which Event_Purchased calls; while
	/// it is set, Purchase ignores new requests.
	/// </summary>
	private static bool processing = false;
	private static GameObject processingIcon;
	private static Vector3 processingRotation = new Vector3();
	
	/// <summary>
	/// The caller's callback for the purchase in progress; cleared after it is called.
	/// </summary>
	private static PurchaseCallback __purchase;
	private static Product _product = Product.GameUnlock;
	
	private static List<Product> purchases = new List<Product>();

	#endregion
	
	#region Methods: Static
	public static void Init(Managers oManager)
	{
		manager = oManager;
		
		// DEBUG is true by default and forced off only in publish builds.
		if (BuildSettings.BuildType == HVBuildType.Publish)
			DEBUG = false;
		
		if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock || BuildSettings.BuildVariant == HVBuildVariant.PackUnlock)
		{
			MoneyManagerStoreKit.Init();
			MoneyManagerSkyNet.Init();
            MoneyManagerGoogle.Init();
			MoneyManagerAmazon.Init();
			
			// Rebuilds unlocks from what is saved, for store-enabled variants only.
			RefreshPurchases();
		}
		
		prevTime = DateTime.Now;
	}
	
	public static void Dispose()
	{
	}
	
	public static void Update()
	{
		if (processing && processingIcon != null)
		{
			processingRotation.z = PROCESSING_SPEED * Time.deltaTime;
			processingIcon.transform.Rotate(processingRotation);
		}
	}
	
	private static void ShowProcessing()
	{
		processing = true;
		DeviceManager.androidButtonsLocked = true;
		// 255 times 0.62 truncates to an alpha of 158.
		Managers.Gui.SetFadeOverlay(new Color32(0, 0, 0, (byte)(255 * 0.62f)));

        processingIcon = GameObject.Instantiate(Settings.Gui.processingIcon) as GameObject;
	}
	
	private static void HideProcessing()
	{
		processing = false;
		DeviceManager.androidButtonsLocked = false;
		Managers.Gui.SetFadeOverlay(Color.clear);
		GameObject.Destroy(processingIcon);
	}
	
	private static void RefreshPurchases()
	{
		// reset purchases
		if (Managers.Profile.IAP_GameUnlock_Unlocked_Get() == true)
		{
			if (purchases.Contains(Product.GameUnlock) == false)
				purchases.Add(Product.GameUnlock);
		}
		else if (purchases.Contains(Product.GameUnlock) == true)
		{
			purchases.Remove(Product.GameUnlock);
		}

		// for packs that should be unlocked, unlock the packs
		for (int a = 0; a < PRODUCTS_PACKUNLOCK.Count; a++)
		{
			if (purchases.Contains(PRODUCTS_PACKUNLOCK[a]))
			{
				// Packs start at shiftPacks index 1, so slot 0 is never unlocked here.
				PackUnlock_UnlockPack(Managers.Game.shiftPacks[a + 1]);
			}
		}
	}
	
	private static List<Product> AddPurchases(Product[] pProducts)
	{
		List<Product> products = new List<Product>();
		// Only products not already held are added and returned, so callers can tell which
		// purchases are new.
		for (int a = 0; a < pProducts.Length; a++)
		{
			if (purchases.Contains(pProducts[a]) == false)
			{
				purchases.Add(pProducts[a]);
				products.Add(pProducts[a]);
			}
		}
		return products;
	}
	
	public static void Purchase(Product pProduct, PurchaseCallback pCallback)
	{
		if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock || BuildSettings.BuildVariant == HVBuildVariant.PackUnlock)
		{
			if (!processing)
			{
				__purchase = pCallback;
				_product = pProduct;
				ShowProcessing();
				
				// In debug builds, a Google build still goes through its store with the debug
				// flag, and any other build succeeds immediately.
				if (DEBUG)
				{
					if ( MoneyManagerGoogle.IsProvider() )
						MoneyManagerGoogle.Purchase( pProduct, true );
					else
						Event_Purchased( pProduct, true );
				}
				else
				{
					// Only this build's store takes the purchase; Google answers failure for a build
					// with no store of its own.
					if (BuildSettings.BuildTarget == HVBuildTarget.SkyNet)
						MoneyManagerSkyNet.Purchase(pProduct);
					else if (BuildSettings.BuildTarget == HVBuildTarget.iPhone || BuildSettings.BuildTarget == HVBuildTarget.iOSUniversal)
						MoneyManagerStoreKit.Purchase(pProduct);
					else
						MoneyManagerGoogle.Purchase(pProduct, false);
				}
			}
		}
	}
	
	public static bool GameUnlock_IsUnlocked()
	{
		// Always false outside the GameUnlock variant, whatever has been purchased.
		if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock)
			return purchases.Contains(Product.GameUnlock);
		return false;
	}
	
	public static void GameUnlock_SetUnlock(bool xValue)
	{
		if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock)
			Managers.Profile.IAP_GameUnlock_Unlocked_Set(xValue);
	}
	
	private static void GameUnlock_ChangeState(bool showPurchaseConfirmation)
	{
		// show the thank-you popup now
		if (GameUnlock_IsUnlocked())
		{
			// On an unlocked game, adverts are disposed of and the confirmation popup is queued
			// for the end of the state change.
			AdvertManager.Dispose();

			if (showPurchaseConfirmation)
			{
				Managers.Game.__stateTransitionEnded = (fromState) =>
				{
					PopupManager.Popup_IAP_PurchaseConfirmed();
				};
			}
		}
		
		// Resetting to GAME_INIT and then the main menu rebuilds the game for the new unlock
		// state.
		Managers.Game.SetState(GameState.GAME_INIT);
		Managers.Game.SetState(GameState.MAIN_MENU, true);
	}

	private static void PackUnlock_Purchased(Product pProduct)
	{
		// find out which pack we've unlocked so we know which to unlock?
		int index = PRODUCTS_PACKUNLOCK.IndexOf(pProduct) + 1;

		if (Managers.Game.gameState == GameState.PACK_SELECT || 
			(Managers.Game.gameState == GameState.SHIFT_SELECT && Managers.Game.currentShiftPack == Managers.Game.shiftPacks[index]))
		{
			Managers.Game.currentShiftPack = Managers.Game.shiftPacks[index];

			if (Managers.Game.gameState == GameState.PACK_SELECT)
			{
				// Entering the current state again redraws the screen so the newly unlocked pack
				// shows as available.
				Managers.Game.SetState(GameState.PACK_SELECT);
			}
			else
			if (Managers.Game.gameState == GameState.SHIFT_SELECT && 
				Managers.Game.currentShiftPack == Managers.Game.shiftPacks[index])
			{
				Managers.Game.SetState(GameState.SHIFT_SELECT);
			}
		}
	}

	private static void PackUnlock_UnlockPack(ShiftPack oPack)
	{
		oPack.SetUnlocked(true);

		// unlock all its shifts
		for (int a = 0; a < oPack.shifts.Count; a++)
			oPack.shifts[a].SetUnlocked(true);
	}

	
	public static void Event_LevelLoaded()
	{
		RefreshPurchases();

		if (BuildSettings.BuildVariant == HVBuildVariant.GameUnlock && GameUnlock_IsUnlocked() == false)
		{
			// Counts wall-clock seconds since the last check; at more than 1800 the upsell shows
			// and the count starts over.
			iapPopupTimer += (float)DateTime.Now.Subtract(prevTime).TotalSeconds;
			prevTime = DateTime.Now;
			
			if (iapPopupTimer > IAP_POPUP_INTERVAL)
			{
				PopupManager.Popup_IAP_Upsell();
				iapPopupTimer = 0;
			}
		}
	}

	public static void Event_App_Suspend()
	{
		iapPopupTimer += (float)DateTime.Now.Subtract(prevTime).TotalSeconds;
		prevTime = DateTime.Now;
		// Saved so the count carries over when the app comes back.
		Managers.Profile.IAP_PopupTimer_Set(iapPopupTimer);
	}
	
	public static void Event_App_Resume()
	{
		iapPopupTimer = Managers.Profile.IAP_PopupTimer_Get();


		// SkyNet builds re-authenticate on resume when the player is signed out.
		if (BuildSettings.BuildTarget == HVBuildTarget.SkyNet && !SkyNet.IsPlayerAuthenticated())
		{
			Util.Log(">>>>>>>>>>>> Event_App_Resume: " + SkyNet.IsPlayerAuthenticated());
			SkyNet.Init();
		}
	}
	
	public static void Event_App_Quit()
	{
        if (MoneyManagerGoogle.IsProvider())
        {
            IABAndroid.stopBillingService();
        }
    }
	
	public static void Event_Synced(List<Product> pProducts)
	{
		Util.Log(">>>>>>>>>>>>>> Event Synced: " + pProducts);
		// In debug builds, synced products are ignored.
		if (DEBUG)
		{
		}
		else
		{
			List<Product> products = AddPurchases(pProducts.ToArray());

			if (products.Contains(Product.GameUnlock))
			{
				// Saves the in-memory unlock to the profile first; otherwise RefreshPurchases,
				// which follows the profile, would remove GameUnlock again.
				GameUnlock_SetUnlock(GameUnlock_IsUnlocked());
				RefreshPurchases();
				// A sync changes state without the thank-you popup.
				GameUnlock_ChangeState(false);
			}
			else
			{
				RefreshPurchases();
			}
		}
	}
	
	public static void Event_Purchased(Product pProduct, bool pSuccess)
	{
		Util.Log(">>>>>>>>>>>>>> Event_Purchased: " + pProduct + " : " + pSuccess + " <<<<<<<<<<<<<<<<");
		
		if (pSuccess)
		{
			List<Product> products = AddPurchases(new Product[]{pProduct});
			if (products.Contains(Product.GameUnlock))
			{
				// Saved to the profile before RefreshPurchases for the same reason as in
				// Event_Synced.
				GameUnlock_SetUnlock(true);
				RefreshPurchases();
				GameUnlock_ChangeState(true);
			}
			else if (PRODUCTS_PACKUNLOCK.Contains(pProduct))
			{
				RefreshPurchases();
				PackUnlock_Purchased(pProduct);
			}
		}
		
		// The callback, clearing and overlay removal run on both success and failure, which frees
		// Purchase for the next request.
		if (__purchase != null)
			__purchase(pProduct, pSuccess);
		__purchase = null;
		HideProcessing();
	}
	#endregion
	

	#region Enum
    /*
     * Enum for products that can be purchased for 'GameUnlock' or 'PackUnlock' builds.
     */
	public enum Product
	{
		GameUnlock		= 0,
		Rampage			= 1,
		Puzzle			= 2,
		UltimateBagger	= 3,
		EndlessRampage	= 4,
		PowerSurge		= 5
	}
	
	/// <summary>
	/// Values here are one lower than the matching Product members, for example Rampage is 0 here
	/// and 1 in Product.
	/// </summary>
	public enum PackUnlockTypes
	{
		None = -1, 
		Rampage = 0,
		Puzzle,
		UltimateBagger,
		EndlessRampage,
		PowerSurge
	}
	
	public delegate void PurchaseCallback(Product pProduct, bool pSuccess);
	#endregion


}
#endregion


#region MoneyManagerAmazon
public class MoneyManagerAmazon
{
	private static AmazonIAPManager manager;
	/// <summary>
	/// Products and store identifiers are paired by position, so both arrays must stay in the same
	/// order.
	/// </summary>
	private static MoneyManagerProductList PRODUCTS = new MoneyManagerProductList(
		new MoneyManager.Product[] { 	MoneyManager.Product.GameUnlock, 
										MoneyManager.Product.Rampage, 
										MoneyManager.Product.Puzzle, 
										MoneyManager.Product.UltimateBagger, 
										MoneyManager.Product.EndlessRampage,
										MoneyManager.Product.PowerSurge},
		new string[] {	"bagit_iap_gameunlock_chi", 
						"bagit_iap_packunlock_rampage", 
						"bagit_iap_packunlock_puzzle", 
						"bagit_iap_packunlock_ultimatebagger", 
						"bagit_iap_packunlock_endlessrampage",
						"bagit_iap_packunlock_powersurge" }
	);
	private static bool ready = false;
	private static bool busy = false;
	
	public static void Init()
	{
		if (IsProvider())
		{
			Debug.Log(">> Money Manager Amazon");
			// The IAP component lives on its own object under the Managers instance; the state is
			// marked busy and not ready until initialization is reported.
			manager = new GameObject("AmazonIAPManager").AddComponent<AmazonIAPManager>();
			manager.transform.parent = Managers.instance.transform;
			ready = false;
			busy = true;
			AmazonIAP.Init();
		}
	}
	
	public static bool IsProvider()
	{
		// The Amazon store is used only for store-enabled variants on the Amazon target.
		bool isGameUnlock = BuildSettings.BuildVariant == HVBuildVariant.PackUnlock || BuildSettings.BuildVariant == HVBuildVariant.GameUnlock;
		bool isAmazon = BuildSettings.BuildTarget == HVBuildTarget.Amazon;
		
		bool oProvider = false;
		if (isGameUnlock && isAmazon)
			oProvider = true;
		
		return oProvider;
	}
}
#endregion
