/*
 * Supplies the Soomla store's catalogue: one coin currency and nine coin packs, with no goods or
 * categories. Each pack is bought through the market under its own product ID. The packs are
 * static fields so other code can refer to them and to the item ID by name. GetVersion reports 0
 * as the asset version.
 */
using UnityEngine;
using Soomla.Store;

public class SpecialForceCurrencyAssets : IStoreAssets
{
    public const string COIN_ITEMID = "currency_coin";
    public static VirtualCurrency COIN_CURRENCY = new VirtualCurrency("Coin", string.Empty, COIN_ITEMID);

    /// <summary>
    /// Each pack gives a name, description, item ID, coin amount, the currency it credits, and a
    /// market purchase with the same product ID and a price value. LOCK_PACK and TEST_PACK credit 0
    /// coins. "lockMe" is also the string SpecialForceCurrencyEvents searches for in market item
    /// descriptions.
    /// </summary>
    public static VirtualCurrencyPack LOCK_PACK = new VirtualCurrencyPack("Lock Pack", "LOCK_ME", "lockMe", 0, COIN_ITEMID, new PurchaseWithMarket("lockMe", 1000));
    public static VirtualCurrencyPack TEST_PACK = new VirtualCurrencyPack("Test Pack", "Test", "SF0TestPackage", 0, COIN_ITEMID, new PurchaseWithMarket("SF0TestPackage", 1000));

    /// <summary>
    /// Coin amounts grow tenfold per pack, from 10 up to 10000000. The display names are stored as
    /// written and do not affect the amount credited.
    /// </summary>
    public static VirtualCurrencyPack SMALLCOIN_PACK = new VirtualCurrencyPack("10 Coins", "Normal", "SFsmallPackGold", 10, COIN_ITEMID, new PurchaseWithMarket("SFsmallPackGold", 1000));
    public static VirtualCurrencyPack MEDCOIN_PACK = new VirtualCurrencyPack("100 Coins", "Normal", "SFmediumPackGold", 100, COIN_ITEMID, new PurchaseWithMarket("SFmediumPackGold", 9000));
    public static VirtualCurrencyPack LARGECOIN_PACK = new VirtualCurrencyPack("1000 Coins", "Normal", "SFlargePackGold", 1000, COIN_ITEMID, new PurchaseWithMarket("SFlargePackGold", 70000));
    public static VirtualCurrencyPack EXLARGECOIN_PACK = new VirtualCurrencyPack("1000 Coins", "Normal", "SFextralargePackGold", 10000, COIN_ITEMID, new PurchaseWithMarket("SFextralargePackGold", 70000));
    public static VirtualCurrencyPack HUGECOIN_PACK = new VirtualCurrencyPack("1000 Coins", "Normal", "SFhugePackGold", 100000, COIN_ITEMID, new PurchaseWithMarket("SFhugePackGold", 70000));
    public static VirtualCurrencyPack EXHUGECOIN_PACK = new VirtualCurrencyPack("1000 Coins", "Normal", "SFexhugePackGold", 1000000, COIN_ITEMID, new PurchaseWithMarket("SFexhugePackGold", 70000));
    public static VirtualCurrencyPack UNBELIEVEABLE_PACK = new VirtualCurrencyPack("1000 Coins", "Normal", "SF1Unbelievable", 10000000, COIN_ITEMID, new PurchaseWithMarket("SF1Unbelievable", 70000));

    public VirtualGood[] GetGoods()
    {
        return new VirtualGood[] { };
    }

    public VirtualCurrency[] GetCurrencies()
    {
        return new VirtualCurrency[] { COIN_CURRENCY };
    }

    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        // The store receives the packs in this order.
        return new VirtualCurrencyPack[] { LOCK_PACK, TEST_PACK, SMALLCOIN_PACK, MEDCOIN_PACK, LARGECOIN_PACK, EXLARGECOIN_PACK, HUGECOIN_PACK, EXHUGECOIN_PACK, UNBELIEVEABLE_PACK };
    }

    public VirtualCategory[] GetCategories()
    {
        return new VirtualCategory[]{};	
    }

    public int GetVersion()
    {
        return 0;
    }
}
