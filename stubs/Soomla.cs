// Stands in for the Soomla Store billing SDK (Soomla.Store): it answers unpaid; only tests mark items paid or owned.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public class MarketItem
    {
        public string ProductId;
        public double Price;
        public MarketItem(string productId, double price) { ProductId = productId; Price = price; }
    }

    public abstract class PurchaseType { }

    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;
        public PurchaseWithMarket(string productId, double price) { MarketItem = new MarketItem(productId, price); }
    }

    public abstract class VirtualItem
    {
        public string Name, Description, ID;
        protected VirtualItem(string name, string description, string itemId) { Name = name; Description = description; ID = itemId; }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType;
        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId) { PurchaseType = purchaseType; }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCurrency { }
    public class VirtualCurrencyPack { }
    public class VirtualCategory { }

    public static class StoreEvents
    {
        public static Action<int> OnUnexpectedStoreError;
        public static Action OnSoomlaStoreInitialized, OnBillingSupported, OnBillingNotSupported, OnIabServiceStarted,
            OnIabServiceStopped, OnMarketItemsRefreshStarted, OnRestoreTransactionsStarted;
        public static Action<PurchasableVirtualItem> OnMarketPurchaseStarted, OnMarketPurchaseCancelled, OnMarketRefund;
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
        public static Action<List<MarketItem>> OnMarketItemsRefreshFinished;
        public static Action<bool> OnRestoreTransactionsFinished;
    }

    public static class SoomlaStore
    {
        internal static IStoreAssets assets;
        public static bool Initialized { get; private set; }

        public static void Initialize(IStoreAssets storeAssets)
        {
            assets = storeAssets;
            Initialized = true;
            Debug.Log("SoomlaStore initialized with " + storeAssets.GetGoods().Length + " goods");
            StoreEvents.OnSoomlaStoreInitialized?.Invoke();
            StoreEvents.OnBillingSupported?.Invoke();
        }

        public static void StartIabServiceInBg() { StoreEvents.OnIabServiceStarted?.Invoke(); }

        public static void RefreshMarketItemsDetails()
        {
            StoreEvents.OnMarketItemsRefreshStarted?.Invoke();
            // The items come straight from the assets with their listed prices, where the real
            // store asks the market for its details.
            StoreEvents.OnMarketItemsRefreshFinished?.Invoke(assets.GetGoods().Select(g => g.PurchaseType)
                .OfType<PurchaseWithMarket>().Select(p => p.MarketItem).ToList());
        }

        // The market reports no purchases: the balances stay as they are.
        public static void RestoreTransactions()
        {
            StoreEvents.OnRestoreTransactionsStarted?.Invoke();
            StoreEvents.OnRestoreTransactionsFinished?.Invoke(true);
        }
    }

    public static class StoreInventory
    {
        static readonly Dictionary<string, int> balances = new Dictionary<string, int>();
        static readonly HashSet<string> paid = new HashSet<string>();

        static PurchasableVirtualItem Item(string itemId) { return SoomlaStore.assets.GetGoods().First(g => g.ID == itemId); }

        /// <summary>
        /// No billing dialog opens: the purchase succeeds only after MarkPaid, and otherwise it is
        /// reported as cancelled at once.
        /// </summary>
        public static void BuyItem(string itemId)
        {
            PurchasableVirtualItem item = Item(itemId);
            StoreEvents.OnMarketPurchaseStarted?.Invoke(item);
            if (paid.Remove(itemId))
            {
                Debug.Log("Store: purchase of " + itemId + " paid");
                balances[itemId] = 1;
                StoreEvents.OnMarketPurchase?.Invoke(item, "", new Dictionary<string, string>());
            }
            else
            {
                Debug.Log("Store: purchase of " + itemId + " not paid");
                StoreEvents.OnMarketPurchaseCancelled?.Invoke(item);
            }
        }

        public static int GetItemBalance(string itemId) { int b; return balances.TryGetValue(itemId, out b) ? b : 0; }

        public static void TakeItem(string itemId, int amount) { balances[itemId] = Math.Max(0, GetItemBalance(itemId) - amount); }

        // Balances live in memory; there is nothing to reload.
        public static void RefreshLocalInventory() { }

        // Test hooks: the next BuyItem of the item is paid; the item is owned from an earlier purchase; the market refunds it.
        internal static void MarkPaid(string itemId) { paid.Add(itemId); }
        internal static void GiveOwned(string itemId) { balances[itemId] = 1; }
        internal static void Refund(string itemId) { StoreEvents.OnMarketRefund?.Invoke(Item(itemId)); }
    }
}
