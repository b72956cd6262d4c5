// Stand-in for Soomla Store's StoreInventory: the balances of the currencies the store was initialised with (kept in memory).
using System.Collections.Generic;

namespace Soomla.Store
{
    public static class StoreInventory
    {
        internal static readonly Dictionary<string, int> Balances = new Dictionary<string, int>();

        // The balances are already the local ones: nothing to reload.
        public static void RefreshLocalInventory()
        {
        }

        public static int GetItemBalance(string itemId)
        {
            int balance;
            Balances.TryGetValue(itemId, out balance);
            return balance;
        }

        public static void GiveItem(string itemId, int amount)
        {
            Balances[itemId] = GetItemBalance(itemId) + amount;
        }

        public static void TakeItem(string itemId, int amount)
        {
            Balances[itemId] = System.Math.Max(0, GetItemBalance(itemId) - amount);
        }
    }
}
