// Stand-in for Soomla Store's VirtualCurrency: a currency whose balance StoreInventory keeps.
namespace Soomla.Store
{
    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId)
            : base(name, description, itemId)
        {
        }
    }
}
