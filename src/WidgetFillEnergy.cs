/*
 * Dialog for refilling energy with gold or by watching an ad. SetData takes the gold price from
 * widgetData[0], shows it and colours it by whether the player can afford it. The charge button
 * checks gold again, sends the refill request and keeps a running total of gold spent on refills
 * in PlayerPrefs, which is also sent as a OneSignal tag.
 */
using System;
using UnityEngine;

public class WidgetFillEnergy : MenuWidget 
{
    public UILabel lblSpendAmount;
    public string strNotEnoughGold;

    public Color EnoughColor;
    public Color NotEnoughColor;


    /// <summary>
    /// Parsed in SetData; it is 0 until then.
    /// </summary>
    private int SpendGoldAmount;
    private UIWidget CenterContainer;

    private void Start()
    {
        CenterContainer = transform.FindChild("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        SpendGoldAmount = int.Parse( widgetData[0]);
        lblSpendAmount.text = string.Format("{0:N0}",SpendGoldAmount);

        if (Manager.Client.Gold >= SpendGoldAmount)
        {
            lblSpendAmount.color = EnoughColor;
        }
        else
        {
            lblSpendAmount.color = NotEnoughColor;
        }
    }

    public void btnChargeAll_Clicked()
    {
        // The test is strictly greater, so having exactly enough gold is allowed, which matches
        // the >= used for the label colour.
        if (SpendGoldAmount > Manager.Client.Gold)
        {
            GUIControl.Me.GoBack();
            GUIControl.Me.ShowToast(strNotEnoughGold,1f);
            GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.BuyGold, "Gold");
            
        }
        else
        {
            Manager.Session.SendRequest_ShpFillEnergy();
            GUIControl.Me.GoBack();
            GUIControl.Me.UpdateGUIMoney();
            GUIControl.Me.UpdateGUIGold();

            try
            {
                // The running total starts at 0 when no key is stored; for example, a stored 200
                // plus a price of 50 saves and tags 250.
                int gold = 0;
                if (PlayerPrefs.HasKey("FillEnergy"))
                {
                    gold = PlayerPrefs.GetInt("FillEnergy");
                }
                PlayerPrefs.SetInt("FillEnergy", gold + SpendGoldAmount);

                OneSignal.SendTag ("FillEnergy", (gold + SpendGoldAmount).ToString());
            }
            catch (Exception e)
            {

            }

            
        }
        // Runs on both branches; the subsection refresh is skipped when no subsection is open.
        GUIControl.CurrentSection.SectionWidget.UpdateGUIInfo();
        if (GUIControl.CurrentSubSection != null)
            GUIControl.CurrentSubSection.SubSectionWidget.UpdateGUIInfo();
    }

    public void btnTapsell_Clicked()
    {
        // The ad is shown only when the manager instance exists, but the dialog closes either way.
        if(TapsellManager.Me!=null)
        TapsellManager.Me.ShowAD(TapsellManager.TapsellADReason.AddOneEnergy);
        GUIControl.Me.GoBack();
    }

    private void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
}
