/*
 * Bridges the game to the Soomla store. One persistent instance registers store event handlers,
 * initializes the store with ProductAssets and starts the billing service in Start. Buy subscribes
 * onMarketPurchase just before each BuyItem call; that handler removes itself and either turns ads
 * off or passes the costume SKU to ShopManager. Restore and ownership checks refresh the local
 * inventory, attach a finished handler that removes itself, and call RestoreTransactions; the
 * handler then reads item balances. Refunds take one item back and turn ads back on or revoke the
 * costume, while purchase success, cancel, store errors and a failed Buy clear the loading state
 * through OffLoadingObject.
 */
using System.Collections.Generic;
using UnityEngine;
using Soomla;
using Soomla.Store;

using System;

public class IAPManager : MonoBehaviour
{
	/// <summary>
	/// Maps Soomla store error codes 0 to 3 to log text; onUnexpectedStoreError falls back to the
	/// raw number for any other code.
	/// </summary>
	Dictionary<int, string> errorDic = new Dictionary<int, string>()
    {
        { 1, "VERIFICATION_TIMEOUT(1) - app didn't receive validation response from server in time. Please, try again later." },
        { 2, "VVERIFICATION_FAIL(2) - something is going wrong while SOOMLA tried to verify purchase." },
        { 3, "PURCHASE_FAIL(3) - something is going wrong while SOOMLA tried to make purchase." },
        { 0, "GENERAL(0) - other types of error. See details in app logs."},
    };

    /// <summary>
    /// Set by the first instance's Awake. The static helpers use it to subscribe its instance
    /// handlers, and Buy returns false while it is null.
    /// </summary>
    static IAPManager instance = null;
    /// <summary>
    /// Costume SKU kept between CheckAlreadyOwnedCostume and its finished callback, which reads it
    /// after the restore completes; a later check overwrites it.
    /// </summary>
    static string costumeSku = string.Empty;

    public static IAPManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Keeps one manager across scenes: if another IAPManager already exists, this copy destroys
    /// its own game object, so instance keeps pointing at the first.
    /// </summary>
    void Awake()
    {
        
        if (FindObjectsOfType(GetType()).Length > 1)
        {
            
            Destroy(gameObject);
        }

        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    // Use this for initialization
    void Start ()
    {
        // Handlers are attached before Initialize so that events raised by initialization reach
        // them, such as the store-initialized event that starts the market item refresh.
        RegisterEvent();
        SoomlaStore.Initialize(new ProductAssets());
        SoomlaStore.StartIabServiceInBg();
    }

	/// <summary>
	/// Clears the loading state after a store flow ends: it re-enables the back key in PopupManager
	/// and hides the loading object, skipping whichever manager or object is absent.
	/// </summary>
	public static void OffLoadingObject()
    {
        if (PopupManager.instance != null)
        {
            PopupManager.instance.isBlockBackKey = false;
        }

        if (UIManager.instance != null && UIManager.instance.loadingObj != null)
            UIManager.instance.loadingObj.SetActive(false);
    }

    public static bool BuyNoAdsItem()
    {
        // Adds a cancel subscription for this purchase on top of the one RegisterEvent adds;
        // onMarketPurchaseCancelled removes one subscription each time it fires.
        StoreEvents.OnMarketPurchaseCancelled += instance.onMarketPurchaseCancelled;

        return Buy("com.solviria.yankeesoccer.noads");
    }

    public static bool BuyCostuemId(string costumeId)
    {
        StoreEvents.OnMarketPurchaseCancelled += instance.onMarketPurchaseCancelled;

        return Buy(costumeId);
    }

    /// <summary>
    /// Starts a market purchase of the SKU. True means the request was sent, not that it succeeded;
    /// the outcome arrives later through onMarketPurchase, onMarketPurchaseCancelled or
    /// onUnexpectedStoreError. False means no manager exists or the store is not yet initialized,
    /// and in the second case the loading state is cleared.
    /// </summary>
    public static bool Buy(string sku)
    {
        Debug.Log("sdfdfdf : " + 1);
        if (instance == null) return false;
        Debug.Log("sdfdfdf : " + 2);

        var b = SoomlaStore.Initialized;
        if (SoomlaStore.Initialized)
        {
            Debug.Log("sdfdfdf : " + 3);
            // Subscribed just before buying and removed by onMarketPurchase or
            // onUnexpectedStoreError, so the purchase handler is attached only while a purchase is
            // pending.
            StoreEvents.OnMarketPurchase += instance.onMarketPurchase;
            StoreInventory.BuyItem (sku);
            return true;
        }

        OffLoadingObject();

        Debug.Log("sdfdfdf : " + 4);

        return false;
    }
        

    /// <summary>
    /// Persists the no-ads state as bool.TrueString or bool.FalseString, that is "True" or "False".
    /// The no-ads button is shown only while ads are on, and the pro-version marker only while they
    /// are off.
    /// </summary>
    public static void NoAds(bool isNoAds)
    {
        string noAdsForSaveData = isNoAds ? bool.TrueString : bool.FalseString;

        Debug.Log("[IAPManager] NoAds noAdsForSaveData : " + noAdsForSaveData);

        DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.NOADS, noAdsForSaveData);

        if (UIManager.instance != null)
        {
            if (UIManager.instance.noAdsButtonObj != null)
                UIManager.instance.noAdsButtonObj.SetActive(!isNoAds);

            if (UIManager.instance.proVersionObj != null)
                UIManager.instance.proVersionObj.SetActive(isNoAds);
        }
    }

    /// <summary>
    /// Grants a bought costume through ShopManager; a null or empty SKU is ignored.
    /// </summary>
    public static void GetCostume(string sku)
    {
        if (string.IsNullOrEmpty(sku)) return;

        ShopManager.instance.BuyCashSpecialItem(sku);
    }

    /// <summary>
    /// Restores all past purchases. It refreshes local balances, attaches start and finish handlers
    /// that each remove themselves, then asks the store to restore; onRestoreTransactionsFinished
    /// applies the results.
    /// </summary>
    public static void RestoreTransaction()
    {
        StoreInventory.RefreshLocalInventory();

        StoreEvents.OnRestoreTransactionsStarted += instance.onRestoreTransactionsStarted;
        StoreEvents.OnRestoreTransactionsFinished += instance.onRestoreTransactionsFinished;

        SoomlaStore.RestoreTransactions();
    }

    /// <summary>
    /// Decides how to sell a costume. After the restore, onCheckAlreadyOwnedCostume grants the
    /// costume if the store already shows a balance, and otherwise starts the normal purchase
    /// through ShopManager.BuySoomLaLogic.
    /// </summary>
    public static void CheckAlreadyOwnedCostume(string costumeSku)
    {
        // Qualified with the class name because the parameter hides the static field.
        IAPManager.costumeSku = costumeSku;

        StoreInventory.RefreshLocalInventory();

        StoreEvents.OnRestoreTransactionsStarted += instance.onRestoreTransactionsStarted;
        StoreEvents.OnRestoreTransactionsFinished += instance.onCheckAlreadyOwnedCostume;

        SoomlaStore.RestoreTransactions();
    }

    /// <summary>
    /// Same restore sequence as CheckAlreadyOwnedCostume. Here onCheckNoAds turns ads off when the
    /// no-ads item is owned and otherwise starts the purchase through UIManager.
    /// </summary>
    public static void CheckNoAds()
    {
        StoreInventory.RefreshLocalInventory();

        StoreEvents.OnRestoreTransactionsStarted += instance.onRestoreTransactionsStarted;
        StoreEvents.OnRestoreTransactionsFinished += instance.onCheckNoAds;

        SoomlaStore.RestoreTransactions();
    }

    /// <summary>
    /// Re-applies an owned costume through ShopManager after a restore or a deferred purchase; a
    /// null or empty SKU is ignored.
    /// </summary>
    public static void RestoreCostume(string sku)
    {
        Debug.Log("[IAPManager] RestoreCostume : " + sku);
        if (string.IsNullOrEmpty(sku)) return;

        ShopManager.RestoreSpecialItem(sku);
    }

    /// <summary>
    /// Revokes a refunded costume through ShopManager; a null or empty SKU is ignored.
    /// </summary>
    public static void RetriveCostume(string sku)
    {
        if (string.IsNullOrEmpty(sku)) return;

        ShopManager.RefundSpecialItem(sku);
    }
#region 리스너 콜백
    /// <summary>
    /// These subscriptions stay for the object's lifetime; purchase and restore-finished handlers
    /// are added per request by the static methods.
    /// </summary>
    void RegisterEvent()
    {
        StoreEvents.OnUnexpectedStoreError += onUnexpectedStoreError;
        StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;
        StoreEvents.OnBillingSupported += onBillingSupported;
        StoreEvents.OnBillingNotSupported += onBillingNotSupported;
        StoreEvents.OnIabServiceStarted += onIabServiceStarted;
        StoreEvents.OnIabServiceStopped += onIabServiceStopped;
        StoreEvents.OnMarketPurchaseStarted += onMarketPurchaseStarted;
        StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
        StoreEvents.OnMarketRefund += onMarketRefund;
        StoreEvents.OnMarketItemsRefreshStarted += onMarketItemsRefreshStarted;
        StoreEvents.OnMarketItemsRefreshFinished += onMarketItemsRefreshFinished;
    }


    /// <summary>
    /// Logs the errorDic text when the code is known: code 3 gives the PURCHASE_FAIL message, while
    /// code 7 logs just 7. It then drops the pending purchase subscription and clears the loading
    /// state so the UI is not left waiting.
    /// </summary>
    public void onUnexpectedStoreError(int errorCode)
    {
        string errorMessage = "[IAPManager] unexpected error : {0}";
        if (errorDic.ContainsKey(errorCode))
            errorMessage = string.Format(errorMessage, errorDic[errorCode]);
        else
            errorMessage = string.Format(errorMessage, errorCode);

        Debug.LogError(errorMessage);

        if(StoreEvents.OnMarketPurchase !=null)
            StoreEvents.OnMarketPurchase -= onMarketPurchase;

        OffLoadingObject();
    }

    /// <summary>
    /// Once the store is ready, fetches the market item details; onMarketItemsRefreshFinished only
    /// logs the result.
    /// </summary>
    void onSoomlaStoreInitialized()
    {
        Debug.Log("[IAPManager] onSoomlaStoreInitialized");
        SoomlaStore.RefreshMarketItemsDetails();
    }

    public void onBillingSupported()
    {
        Debug.Log("[IAPManager] onBillingSupported");
    }

    public void onBillingNotSupported()
    {
        Debug.Log("[IAPManager] onBillingNotSupported");
    }

    public void onIabServiceStarted()
    {
        Debug.Log("[IAPManager] onIabServiceStarted");
    }

    public void onIabServiceStopped()
    {
        Debug.Log("[IAPManager] onIabServiceStopped");
    }

    public void onMarketPurchaseStarted(PurchasableVirtualItem pvi)
    {
        Debug.Log("[IAPManager] onMarketPurchaseStarted");
    }

    /// <summary>
    /// Ends a cancelled purchase by removing one cancel subscription and clearing the loading
    /// state.
    /// </summary>
    public void onMarketPurchaseCancelled(PurchasableVirtualItem pvi)
    {
        StoreEvents.OnMarketPurchaseCancelled -= onMarketPurchaseCancelled;
        Debug.Log("[IAPManager] onMarketPurchaseCancelled");

        OffLoadingObject();
    }

    /// <summary>
    /// Completes a purchase. It unsubscribes itself so the next Buy adds it again, clears loading,
    /// then routes by SKU: the no-ads SKU turns ads off, and any other non-empty SKU is granted as
    /// a costume.
    /// </summary>
    public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
        Debug.Log("[IAPManager] onMarketPurchase");

        StoreEvents.OnMarketPurchase -= onMarketPurchase;

        OffLoadingObject();

        if (!string.IsNullOrEmpty(pvi.ID))
        {
            Debug.Log("[IAPManager] MarketPurchase succeed : " + pvi.ID);

            if (pvi.ID.Equals("com.solviria.yankeesoccer.noads"))
            {
                NoAds(true);
            }

            else
            {
                GetCostume(pvi.ID);
            }
        }
    }
	/// <summary>
	/// Routes a deferred purchase like onMarketPurchase, except that costumes go through
	/// RestoreCostume instead of GetCostume. It neither unsubscribes nor clears loading.
	/// </summary>
	public void onMarketPurchaseDeferred(PurchasableVirtualItem pvi, string payload)
	{
		Debug.Log ("[IAPManager] onMarketPurchaseDeferred");
		if (!string.IsNullOrEmpty (pvi.ID)) {
			Debug.Log ("[IAPManager] PurchaseDeferred succeed : " + pvi.ID);

			if (pvi.ID.Equals ("com.solviria.yankeesoccer.noads")) {
				NoAds (true);
			}

			else {
				RestoreCostume (pvi.ID);
			}
		}
	}

    /// <summary>
    /// Removes itself, so each subscription added by a restore request receives one start
    /// notification.
    /// </summary>
    public void onRestoreTransactionsStarted()
    {
        StoreEvents.OnRestoreTransactionsStarted -= onRestoreTransactionsStarted;

        Debug.Log("[IAPManager] onRestoreTransactionsStarted");
    }

    /// <summary>
    /// Finish handler for CheckAlreadyOwnedCostume. It removes itself, then reads the balance of
    /// the stored costumeSku. Only a successful restore with a balance above zero grants the
    /// costume; a failed restore or a zero balance falls back to buying.
    /// </summary>
    public void onCheckAlreadyOwnedCostume(bool success)
    {
        Debug.Log("notset : " + 1);
        StoreEvents.OnRestoreTransactionsFinished -= onCheckAlreadyOwnedCostume;

        var costume_balance = StoreInventory.GetItemBalance(costumeSku);
        if (success)
        {
            Debug.Log("notset : " + 2);

            if (costume_balance > 0)
            {
                Debug.Log("notset : " + 3);

                ShopManager.instance.BuyCashSpecialItem(costumeSku);
            }
            else
            {
                Debug.Log("notset : " + 4);

                ShopManager.instance.BuySoomLaLogic(costumeSku);
            }
        }
        else
        {
            Debug.Log("notset : " + 5);

            ShopManager.instance.BuySoomLaLogic(costumeSku);
        }
    }

    /// <summary>
    /// Finish handler for CheckNoAds, using the same rule. Success with a balance above zero turns
    /// ads off; anything else starts the no-ads purchase through UIManager.
    /// </summary>
    public void onCheckNoAds(bool success)
    {
        Debug.Log("notset : " + 1);
        StoreEvents.OnRestoreTransactionsFinished -= onCheckNoAds;

        var noads_balance = StoreInventory.GetItemBalance("com.solviria.yankeesoccer.noads");
        if (success)
        {
            Debug.Log("notset : " + 2);

            if (noads_balance > 0)
            {
                Debug.Log("notset : " + 3);

                NoAds(true);
            }
            else
            {
                Debug.Log("notset : " + 4);

                UIManager.instance.BuySoomLaLogic();
            }
        }
        else
        {
            Debug.Log("notset : " + 5);

            UIManager.instance.BuySoomLaLogic();
        }

    }

    /// <summary>
    /// Finish handler for RestoreTransaction. It removes itself and clears loading. On success it
    /// turns ads off if the no-ads item is owned and restores each costume in
    /// ProductAssets.COSTUME_ID_LIST whose balance is above zero; a failed restore changes nothing.
    /// </summary>
    public void onRestoreTransactionsFinished(bool success)
    {
        StoreEvents.OnRestoreTransactionsFinished -= onRestoreTransactionsFinished;
        Debug.Log("[IAPManager] onRestoreTransactionsFinished");
        OffLoadingObject();

        if (success)
        {

            var noads_balance = StoreInventory.GetItemBalance("com.solviria.yankeesoccer.noads");
            if (noads_balance > 0)
            {
                Debug.Log("[IAPManager] onRestoreTransactionsFinished : noads");
                NoAds(true);
            }

            foreach (string costumeId in ProductAssets.COSTUME_ID_LIST)
            {
                int costumecnt = StoreInventory.GetItemBalance(costumeId);
                if(costumecnt > 0)
                {
                    RestoreCostume(costumeId);
                }
            }
        }
    }

    /// <summary>
    /// Reverses a refunded item. It takes one unit from the local balance, then turns ads back on
    /// for the no-ads SKU or revokes the costume for any other non-empty SKU.
    /// </summary>
    public void onMarketRefund(PurchasableVirtualItem pvi)
    {
        Debug.Log("[IAPManager] onMarketRefund");

        if (!string.IsNullOrEmpty(pvi.ID))
        {
            Debug.Log("[IAPManager] refund succeed : " + pvi.ID);

            StoreInventory.TakeItem(pvi.ID, 1);

            if (pvi.ID.Equals("com.solviria.yankeesoccer.noads"))
            {
                NoAds(false);
            }
            else
            {
                RetriveCostume(pvi.ID);
            }
        }
    }

    public void onMarketItemsRefreshStarted()
    {
        Debug.Log("[IAPManager] onMarketItemsRefreshStarted");
    }

    public void onMarketItemsRefreshFinished(List<MarketItem> items)
    {
        Debug.Log("[IAPManager] onMarketItemsRefreshFinished");
    }
    #endregion
}
