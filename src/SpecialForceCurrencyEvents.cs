/*
 * Initializes the Soomla store with the coin catalogue and handles its events. When market items
 * refresh, it splits each item's description into price and sale fields, fills the matching labels
 * and sale badges on the gold-purchase screen, and flags the user if any description contains
 * "lockMe". A finished purchase is judged by the shape of its token: an all-lowercase 24-character
 * token removes the whole local coin balance, and any other token is forwarded to the server
 * through EndBuyGold. Unexpected store errors leave the purchase screen and show a toast.
 */
using UnityEngine;
using Soomla.Store;
using System.Collections.Generic;

public class SpecialForceCurrencyEvents : MonoBehaviour
{
    public string strUnsuccessfulBuy;
    public string strUnexpectedError;
    public string strPrice;
    public string strUnknownPrice;
    public string strInvalidTransaction;

    void Start()
    {
        SoomlaStore.Initialize(new SpecialForceCurrencyAssets());

        StoreEvents.OnSoomlaStoreInitialized += onInit;
        StoreEvents.OnMarketItemsRefreshStarted += onMarketItemsRefreshStarted;
        StoreEvents.OnMarketItemsRefreshFinished += onMarketItemsRefreshFinished;
        StoreEvents.OnMarketPurchase += onMarketPurchaseFinished;
        StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
        StoreEvents.OnUnexpectedErrorInStore += onUnexpectedErrorInStore;
    }

    public void onInit()
    {
    }

    public void onMarketItemsRefreshStarted()
    {
        Debug.LogError("Refresh Started");
    }

    public void onMarketItemsRefreshFinished(List<MarketItem> items)
    {
        Debug.LogError("Refresh Finished");

        // All descriptions are joined with spaces so a single Contains check covers every item.
        string receieved = string.Empty;
        foreach (MarketItem item in items)
        {
            receieved += item.MarketDescription + " ";
        }

        if (receieved.Contains("lockMe"))
        {
            // This static flag is only ever set to true here, and EndBuyGold appends a marker to
            // the token while it is set.
            Manager.SuspeciousUser = true;
        }

        bool IsOneOfThemSale = false;

        foreach (MarketItem item in items)
        {
            // A description is read as '#'-separated fields: price, then "sale" in any case, then
            // the pre-sale price, then the sale percent. For "2000#sale#3000#30", price is
            // strPrice formatted with 2000, IsSale is true, presale is strPrice with 3000 and
            // salepercent is "30".
            string[] desc = item.MarketDescription.Split('#');
            Debug.LogError(item.MarketDescription);

            // desc[0] always exists because Split returns at least one element, so price is built
            // even when there is no '#', though it is then unused.
            string price = string.Format(strPrice, desc[0]);
            bool IsSale = desc.Length > 1 && desc[1].ToLower() == "sale" ? true : false;
            string presale = desc.Length > 2 ? string.Format(strPrice, desc[2]) : string.Empty;
            string salepercent = desc.Length > 3 ? desc[3] : string.Empty;

            if (IsSale)
            {
                IsOneOfThemSale = true;
            }

            // Only the seven paying coin packs are matched; other product IDs, such as the lock
            // and test packs, update no label.
            switch (item.ProductId)
            {
                case "SFsmallPackGold":
                    // Without any '#', the label falls back to a fixed value formatted by
                    // strPrice, and each pack has its own fallback.
                    if (item.MarketDescription.Contains("#"))
                        GUIControl.Me.BuyGold.lblTomanSmallAmount.text = price;
                    else
                        GUIControl.Me.BuyGold.lblTomanSmallAmount.text = string.Format(strPrice, 2000);

                    if (IsSale)
                    {
                        GUIControl.Me.BuyGold.icnSaleSmall.gameObject.SetActive(true);
                        GUIControl.Me.BuyGold.lblPreSaleSmall.text = presale;
                        GUIControl.Me.BuyGold.lblSalePercentSmall.text = salepercent;
                    }
                    else
                        GUIControl.Me.BuyGold.icnSaleSmall.gameObject.SetActive(false);
                    break;
                case "SFmediumPackGold":
                    if (item.MarketDescription.Contains("#"))
                        GUIControl.Me.BuyGold.lblTomanMediumAmount.text = price;
                    else
                        GUIControl.Me.BuyGold.lblTomanMediumAmount.text = string.Format(strPrice, 5000);

                    if (IsSale)
                    {
                        GUIControl.Me.BuyGold.icnSaleMedium.gameObject.SetActive(true);
                        GUIControl.Me.BuyGold.lblPreSaleMedium.text = presale;
                        GUIControl.Me.BuyGold.lblSalePercentMedium.text = salepercent;
                    }
                    else
                        GUIControl.Me.BuyGold.icnSaleMedium.gameObject.SetActive(false);
                    break;
                case "SFlargePackGold":
                    if (item.MarketDescription.Contains("#"))
                        GUIControl.Me.BuyGold.lblTomanLargeAmount.text = price;
					else
					    GUIControl.Me.BuyGold.lblTomanLargeAmount.text = string.Format(strPrice, 15000);

                    if (IsSale)
                    {
                        GUIControl.Me.BuyGold.icnSaleLarge.gameObject.SetActive(true);
                        GUIControl.Me.BuyGold.lblPreSaleLarge.text = presale;
                        GUIControl.Me.BuyGold.lblSalePercentLarge.text = salepercent;
                    }
                    else
                        GUIControl.Me.BuyGold.icnSaleLarge.gameObject.SetActive(false);
                    break;

                case "SFextralargePackGold":
                    if (item.MarketDescription.Contains("#"))
                        GUIControl.Me.BuyGold.lblTomanExLargeAmount.text = price;
                    else
                        GUIControl.Me.BuyGold.lblTomanExLargeAmount.text = string.Format(strPrice, 30000);

                    if (IsSale)
                    {
                        GUIControl.Me.BuyGold.icnSaleExLarge.gameObject.SetActive(true);
                        GUIControl.Me.BuyGold.lblPreSaleExLarge.text = presale;
                        GUIControl.Me.BuyGold.lblSalePercentExLarge.text = salepercent;
                    }
                    else
                        GUIControl.Me.BuyGold.icnSaleExLarge.gameObject.SetActive(false);
                    break;
                    case "SFhugePackGold":
                    if (item.MarketDescription.Contains("#"))
                        GUIControl.Me.BuyGold.lblTomanHugeAmount.text = price;
                    else
                        GUIControl.Me.BuyGold.lblTomanHugeAmount.text = string.Format(strPrice, 50000);

                    if (IsSale)
                    {
                        GUIControl.Me.BuyGold.icnSaleHuge.gameObject.SetActive(true);
                        GUIControl.Me.BuyGold.lblPreSaleHuge.text = presale;
                        GUIControl.Me.BuyGold.lblSalePercentHuge.text = salepercent;
                    }
                    else
                        GUIControl.Me.BuyGold.icnSaleHuge.gameObject.SetActive(false);
                    break;
                    case "SFexhugePackGold":
                    if (item.MarketDescription.Contains("#"))
                        GUIControl.Me.BuyGold.lblTomanExHugeAmount.text = price;
                    else
                        GUIControl.Me.BuyGold.lblTomanExHugeAmount.text = string.Format(strPrice, 100000);

                    if (IsSale)
                    {
                        GUIControl.Me.BuyGold.icnSaleExHuge.gameObject.SetActive(true);
                        GUIControl.Me.BuyGold.lblPreSaleExHuge.text = presale;
                        GUIControl.Me.BuyGold.lblSalePercentExHuge.text = salepercent;
                    }
                    else
                        GUIControl.Me.BuyGold.icnSaleExHuge.gameObject.SetActive(false);
                    break;
                    
                case "SF1Unbelievable":
                    if (item.MarketDescription.Contains("#"))
                        GUIControl.Me.BuyGold.lblTomanUnblvAmount.text = price;
                    else
                        GUIControl.Me.BuyGold.lblTomanUnblvAmount.text = string.Format(strPrice, 200000);

                    if (IsSale)
                    {
                        GUIControl.Me.BuyGold.icnSaleUnblv.gameObject.SetActive(true);
                        GUIControl.Me.BuyGold.lblPreSaleUnblv.text = presale;
                        GUIControl.Me.BuyGold.lblSalePercentUnblv.text = salepercent;
                    }
                    else
                        GUIControl.Me.BuyGold.icnSaleUnblv.gameObject.SetActive(false);
                    break;
            }
        }

        // The bottom sale icon shows if any item in the list was on sale, whatever its product ID.
        GUIControl.Me.BottomWidget.icnSale.gameObject.SetActive(IsOneOfThemSale);
        AndroidPlugin.Log(IsOneOfThemSale.ToString());
    }

    public void onMarketPurchaseFinished(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
        string token = string.Empty;

        // Each key overwrites token, so token ends as the value of the last key enumerated. With
        // an empty dictionary it stays empty.
        foreach (string key in extra.Keys)
        {
            extra.TryGetValue(key, out token);
        }

        // An empty token passes this loop as all-lowercase, but the length check below rejects it.
        bool justlower = true;
        foreach (char c in token)
        {
            if (char.IsLower(c) == false)
            {
                justlower = false;
                break;
            }
        }

        // Exactly 24 lowercase characters marks the transaction as invalid. The whole coin balance
        // read from the inventory is taken back, the user is told, and nothing is sent to the
        // server.
        if (justlower == true && token.Length == 24)
        {
            StoreInventory.RefreshLocalInventory();

            int amount = StoreInventory.GetItemBalance(SpecialForceCurrencyAssets.COIN_ITEMID);

            StoreInventory.RefreshLocalInventory();

            StoreInventory.TakeItem(SpecialForceCurrencyAssets.COIN_ITEMID, amount);

            StoreInventory.RefreshLocalInventory();
            GUIControl.Me.ShowToast(strInvalidTransaction, 1.0f);
        }
        else
        {
            // The payload must be an integer string, because int.Parse throws otherwise.
            EndBuyGold(int.Parse(payload), token);
        }
    }

    /// <summary>
    /// Acts only once the manager exists and has gathered its server data; otherwise nothing
    /// happens. The payload is cast to a byte for the request, so only values from 0 to 255 arrive
    /// unchanged.
    /// </summary>
    public static void EndBuyGold(int payload, string token)
    {
        if (Manager.Me != null && Manager.Me.AllDataGatheredFromServer)
        {
            if (Manager.SuspeciousUser)
            {
                // Suspicious users still have the request sent, with a tab and a marker appended
                // to the token.
                token += "\t****";
            }

            GUIControl.Me.GoBack();
            Manager.Session.SendRequest_ShpAddGold((byte)payload, token);
            GUIControl.Me.UpdateGUIGold();
            // Tags the player as VIP through OneSignal after the request is sent.
            OneSignal.SendTag("VIP", "1");
        }
    }

    public void onMarketPurchaseCancelled(PurchasableVirtualItem pvi)
    {
    }

    public void onUnexpectedErrorInStore(string payload)
    {
        // The store's payload text is not shown; the user sees strUnexpectedError instead.
        UnsuccessfulBuy(strUnexpectedError);
    }

    /// <summary>
    /// Leaves the current screen, shows the title as a one-second toast and refreshes the gold
    /// display.
    /// </summary>
    public void UnsuccessfulBuy(string title)
    {
        GUIControl.Me.GoBack();

        GUIControl.Me.ShowToast(title, 1.0f);

        GUIControl.Me.UpdateGUIGold();
    }
}
