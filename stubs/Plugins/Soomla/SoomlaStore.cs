// Stand-in for Soomla Store's SoomlaStore: knows the game's store assets; no market is reachable, so a purchase is never paid.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
    public static class SoomlaStore
    {
        static readonly Dictionary<string, PurchasableVirtualItem> ByProductId = new Dictionary<string, PurchasableVirtualItem>();

        public static bool Initialize(IStoreAssets storeAssets)
        {
            ByProductId.Clear();
            StoreInventory.Balances.Clear();
            foreach (VirtualCurrency currency in storeAssets.GetCurrencies())
                StoreInventory.Balances[currency.ItemId] = 0;
            foreach (VirtualCurrencyPack pack in storeAssets.GetCurrencyPacks())
                Add(pack);
            foreach (VirtualGood good in storeAssets.GetGoods())
                Add(good);
            foreach (Action listener in StoreEvents.Listeners(StoreEvents.OnSoomlaStoreInitialized))
                listener();
            return true;
        }

        static void Add(PurchasableVirtualItem item)
        {
            PurchaseWithMarket market = item.PurchaseType as PurchaseWithMarket;
            if (market != null)
                ByProductId[market.MarketItem.ProductId] = item;
        }

        // There is no market to pay through: the purchase fails as a store error and nothing is given.
        public static void BuyMarketItem(string productId, string payload)
        {
            string reason = ByProductId.ContainsKey(productId) ? "billing is not available" : "unknown product " + productId;
            foreach (Action<string> listener in StoreEvents.Listeners(StoreEvents.OnUnexpectedErrorInStore))
                listener(reason);
        }

        // For tests only: the market reports productId as paid with purchaseToken. The pack is given, then OnMarketPurchase is raised.
        public static void TestPurchase(string productId, string payload, string purchaseToken)
        {
            PurchasableVirtualItem item = ByProductId[productId];
            VirtualCurrencyPack pack = item as VirtualCurrencyPack;
            if (pack != null)
                StoreInventory.GiveItem(pack.CurrencyItemId, pack.CurrencyAmount);
            Dictionary<string, string> extra = new Dictionary<string, string>();
            extra["purchaseToken"] = purchaseToken;
            foreach (Action<PurchasableVirtualItem, string, Dictionary<string, string>> listener in StoreEvents.Listeners(StoreEvents.OnMarketPurchase))
                listener(item, payload, extra);
        }
    }
}
