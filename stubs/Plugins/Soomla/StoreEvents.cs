// Stand-in for Soomla Store's StoreEvents: the store's events the game listens to.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
    public static class StoreEvents
    {
        public static Action OnSoomlaStoreInitialized = delegate { };
        public static Action OnMarketItemsRefreshStarted = delegate { };
        public static Action<List<MarketItem>> OnMarketItemsRefreshFinished = delegate { };
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
        public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
        public static Action<string> OnUnexpectedErrorInStore = delegate { };

        // The listeners an event reaches: one whose component was destroyed (with the scenes of an earlier start) is left out.
        internal static IEnumerable<T> Listeners<T>(T handlers) where T : Delegate
        {
            foreach (Delegate handler in handlers.GetInvocationList())
            {
                UnityEngine.Object target = handler.Target as UnityEngine.Object;
                if ((object)target == null || target != null)
                    yield return (T)handler;
            }
        }
    }
}
