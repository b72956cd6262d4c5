/*
 * Shield shop dialog with three tiers. SetData shows each tier's gold price from
 * Database.BuyShieldItems at indices 1 to 3 and colours it by whether the player can afford it.
 * Each button passes its tier to BuyShield, which closes this dialog and then opens a confirmation
 * popup, or, when gold is short, a toast and the buy-gold popup.
 */
using ServerClientCommon;
using UnityEngine;

public class WidgetGuards : MenuWidget
{
    public UILabel lblSmallShieldGold;
    public UILabel lblMediumShieldGold;
    public UILabel lblLargeShieldGold;
    
    public string strBuyShieldTitle;
    public string strShieldContent;
    /// <summary>
    /// Indexed from zero with one entry per tier, so tier 1 reads strShieldName[0].
    /// </summary>
    public string[] strShieldName;
    public string strNotEnoughGold;

    public Color EnoughColor;
    public Color NotEnoughColor;

    private UIWidget CenterContainer;


    private void Start()
    {
        CenterContainer = transform.FindChild("Center Container").GetComponent<UIWidget>();
    }

    private void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // BuyShieldItems is read at indices 1 to 3 to match the button tiers; index 0 is not used
        // here.
        if (Manager.Client.Gold >= Database.BuyShieldItems[1].GoldAmount)
        {
            lblSmallShieldGold.color = EnoughColor;
        }
        else
        {
            lblSmallShieldGold.color = NotEnoughColor;
        }

        if (Manager.Client.Gold >= Database.BuyShieldItems[2].GoldAmount)
        {
            lblMediumShieldGold.color = EnoughColor;
        }
        else
        {
            lblMediumShieldGold.color = NotEnoughColor;
        }

        if (Manager.Client.Gold >= Database.BuyShieldItems[3].GoldAmount)
        {
            lblLargeShieldGold.color = EnoughColor;
        }
        else
        {
            lblLargeShieldGold.color = NotEnoughColor;
        }


        lblSmallShieldGold.text = string.Format("{0:N0}", Database.BuyShieldItems[1].GoldAmount);
        lblMediumShieldGold.text = string.Format("{0:N0}", Database.BuyShieldItems[2].GoldAmount);
        lblLargeShieldGold.text = string.Format("{0:N0}", Database.BuyShieldItems[3].GoldAmount);
    }

    /// <summary>
    /// The buttons pass 1, 2 or 3, and that value indexes both the price table and, minus one,
    /// strShieldName.
    /// </summary>
    public void BuyShield(int buyShieldIDX)
    {
        GUIControl.Me.GoBack();

        if (Manager.Client.Gold >= Database.BuyShieldItems[buyShieldIDX].GoldAmount)
        {
            // The popup data is one '#'-joined string: the title, the content with the tier name
            // filled in, the price, the action name "BuyShield" and the tier, so tier 2 ends with
            // "#BuyShield#2". The purchase itself is not sent from here.
            GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.SureToSpendGold, string.Format("{0}#{1}#{2}#{3}#{4}",
                strBuyShieldTitle,
                string.Format(strShieldContent, strShieldName[buyShieldIDX - 1]),
                Database.BuyShieldItems[buyShieldIDX].GoldAmount,
                "BuyShield",
                buyShieldIDX));
        }
        else
        {
            GUIControl.Me.ShowToast(strNotEnoughGold, 1f);
            GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.BuyGold, "Gold");
        }
    }


    public void btnBuyShield1Day_Clicked()
    {
        BuyShield(1);
    }

    public void btnBuyShield2Days_Clicked()
    {
        BuyShield(2);
    }

    public void btnBuyShield1Week_Clicked()
    {
        BuyShield(3);
    }
}
