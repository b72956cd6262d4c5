// Stand-in for Soomla Store's PurchaseWithMarket: paid with real money through the market, as the market item it names.
namespace Soomla.Store
{
    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;

        public PurchaseWithMarket(string productId, double price)
        {
            MarketItem = new MarketItem(productId, price);
        }
    }
}
