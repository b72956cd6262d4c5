/*
 * Asks the player to confirm spending gold on one action, read from '#'-separated data with an
 * optional item id. SetData fills the labels and colours the amount by whether the client's gold
 * covers it. The confirm button closes the popup, then either points to buying gold or maps the
 * stored action name to one session request. Finally it refreshes the sections and the money and
 * gold labels.
 */
using UnityEngine;

public class WidgetSureToSpendGold : MenuWidget
{
    public UILabel lblTitle;
    public UILabel lblContent;
    public UILabel lblGoldAmount;
    public string strNotEnoughGold;
    public Color EnoughColor;
    public Color NotEnoughColor;
    public UIWidget CenterContainer;

    private int GoldAmount;
    private string Action;
    private int ItemID;

    // "title#content#gold#action[#id]"; the texts come from inspector strings, already shaped
    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        lblTitle.text = widgetData[0];
        lblContent.text = widgetData[1];
        GoldAmount = int.Parse(widgetData[2]);
        Action = widgetData[3];
        // Without a fifth field ItemID is 0; ATMHurry ignores the id entirely.
        ItemID = widgetData.Length > 4 ? int.Parse(widgetData[4]) : 0;

        lblGoldAmount.text = string.Format("{0:N0}", GoldAmount);
        lblGoldAmount.color = Manager.Client.Gold >= GoldAmount ? EnoughColor : NotEnoughColor;
    }

    public void btnSpendGold_Clicked()
    {
        GUIControl.Me.GoBack();

        // The gold is checked again at click time, since the balance may have changed while the
        // popup was open.
        if (Manager.Client.Gold < GoldAmount)
        {
            GUIControl.Me.ShowToast(strNotEnoughGold, 1f);
            GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.BuyGold, "Gold");
        }
        else
        {
            // Action names must match exactly. An unmatched name sends no request, but the refresh
            // below still runs.
            switch (Action)
            {
                case "ATMHurry":
                    Manager.Session.SendRequest_ATMHurry();
                    break;
                case "ExGold2Money":
                    // The two shop requests take the id as a byte; the other requests take it as
                    // an int.
                    Manager.Session.SendRequest_ShpExGld2Mon((byte)ItemID);
                    break;
                case "BuyShield":
                    Manager.Session.SendRequest_ShpBuyShld((byte)ItemID);
                    break;
                case "EquiptHurry":
                    Manager.Session.SendRequest_EqptHurry(ItemID);
                    break;
                case "RegionHurry":
                    Manager.Session.SendRequest_RgnHurry(ItemID);
                    break;
                case "StrikerBotHurry":
                    Manager.Session.SendRequest_StrkHurry(ItemID);
                    break;
                case "WpnHurry":
                    Manager.Session.SendRequest_WpnHurry(ItemID);
                    break;
            }
        }

        // The refresh runs whether or not a request went out, so the labels reflect the current
        // balances.
        GUIControl.CurrentSection.SectionWidget.UpdateGUIInfo();
        if (GUIControl.CurrentSubSection != null)
            GUIControl.CurrentSubSection.SubSectionWidget.UpdateGUIInfo();
        GUIControl.Me.UpdateGUIMoney();
        GUIControl.Me.UpdateGUIGold();
    }

    public void btnCancel_Clicked()
    {
        GUIControl.Me.GoBack();
    }

    private void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
}
