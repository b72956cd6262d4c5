// Stand-in for Soomla Store's MarketItem: a product of the market with its price; the description is what the market sends back.
namespace Soomla.Store
{
    public class MarketItem
    {
        public string ProductId;
        public double Price;
        public string MarketDescription = "";

        public MarketItem(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }
    }
}
