/*
 * Shows the upgrade dialog for one equipment item and sends the upgrade request when it is
 * confirmed. SetData reads the item ID and title from widgetData, looks up the client's owned copy
 * and the static table entry, and fills in the icon, the duration, up to three property rows and
 * the gold cost of the next level. That cost is kept in UpgradeCost, so btnUpgradeFinal_Click
 * checks the player's gold against the same figure shown on screen. Update fades the centre
 * container with the widget's show progress.
 */
using ServerClientCommon;
using UnityEngine;

public class WidgetEquiptUpgrade : MenuWidget
{
    public UILabel lblTitle;
    public UISprite icnMainEquipment;
    public UILabel lblDuration;
    public UILabel lblProp1;
    public UILabel lblProp1Name;
    public UIProgressBar prgProp1;
    public UIProgressBar prgProp1Next;
    public UILabel lblProp2;
    public UILabel lblProp2Name;
    public UIProgressBar prgProp2;
    public UIProgressBar prgProp2Next;
    public UILabel lblProp3;
    public UILabel lblProp3Name;
    public UIProgressBar prgProp3;
    public UIProgressBar prgProp3Next;
    public UILabel lblUpgrade;
    public string strNotEnoughMoney;
    public Color EnoughColor;
    public Color NotEnoughColor;

    /// <summary>
    /// Found by name in Start and faded every frame in Update.
    /// </summary>
    private UIWidget CenterContainer;
    /// <summary>
    /// Set by SetData from the next level's cost and read again on click; it stays 0 until SetData
    /// runs.
    /// </summary>
    private int UpgradeCost;

    /// <summary>
    /// Stays -1 until SetData parses widgetData[0].
    /// </summary>
    private int EquiptID = -1;

    private void Start()
    {
        CenterContainer = transform.FindChild("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        EquiptID = int.Parse(widgetData[0]);

        lblTitle.text = GUIControl.PersianFix(widgetData[1]);

        // The client's equipment list is read at ID minus one, so ID 3 reads element 2, while
        // Database.Equipments is indexed by the raw ID.
        ClientEquipment equipt = Manager.Client.Equipments[EquiptID - 1];

        Database.EquiptData data = Database.Equipments[EquiptID];

        //current level for prop
        int lvlProp = equipt.Level;

        //upgrade level for prop
        int newLvLProp = Mathf.Min((lvlProp + 1), data.UpgradeCost.Length - 1);

        // newLvLProp is capped at the last index of UpgradeCost, so at max level the next level
        // equals the current one: with 5 entries and level 4 it stays 4, and the cost, duration
        // and new values repeat the top entry.
        UpgradeCost = data.UpgradeCost[newLvLProp];

        //current prop
        float prop1 = data.Prop1[lvlProp];
        float prop2 = data.Prop2[lvlProp];
        float prop3 = data.Prop3[lvlProp];

        //max prop val
        float prop1Max = data.Prop1[data.Prop1.Length - 1];
        float prop2Max = data.Prop2[data.Prop2.Length - 1];
        float prop3Max = data.Prop3[data.Prop3.Length - 1];

        //new prop
        float newProp1 = data.Prop1[newLvLProp];
        float newProp2 = data.Prop2[newLvLProp];
        float newProp3 = data.Prop3[newLvLProp];

        icnMainEquipment.spriteName = string.Format("equipt ({0})",data.SpriteNo);

        // Shows the time of the upgrade to the next level, not the current one.
        lblDuration.text = GUIControl.TimeToString(data.UpgradeDuration[newLvLProp], "فوری");

        // The bar is hidden when the property has no name or its next-level value is about zero,
        // so a property that is 0 now still shows once its next value is nonzero.
        if (data.Prop1Name == string.Empty || Mathf.Approximately(0, newProp1))
        {
            prgProp1.gameObject.SetActive(false);
        }
        else
        {
            prgProp1.gameObject.SetActive(true);

            lblProp1Name.text = GUIControl.PersianFix( data.Prop1Name);

            // When the next level changes the value, the label shows current plus gain, so 10
            // going to 15 shows "10 + 5"; at max level the gain is 0 and only the current value
            // shows.
            if (newProp1 - prop1 != 0)
            {
                lblProp1.text = string.Format("{0} + {1}",prop1, newProp1 - prop1);
            }
            else
            {
                lblProp1.text = string.Format("{0}",prop1);
            }

            // Both bars are scaled by the top-level value, so the Next bar shows how far the
            // upgrade moves toward the maximum: 10 and 15 out of 20 give 0.5 and 0.75.
            prgProp1.value = prop1/prop1Max;
            prgProp1Next.value = newProp1/prop1Max;
        }

        // Same hide and label rules as the first property row.
        if (data.Prop2Name == string.Empty || Mathf.Approximately(0, newProp2))
        {
            prgProp2.gameObject.SetActive(false);
        }
        else
        {
            prgProp2.gameObject.SetActive(true);

            lblProp2Name.text = GUIControl.PersianFix(data.Prop2Name);

            if (newProp2 - prop2 != 0)
            {
                lblProp2.text = string.Format("{0} + {1}", prop2, newProp2 - prop2);
            }
            else
            {
                lblProp2.text = string.Format("{0}", prop2);
            }

            prgProp2.value = prop2 / prop2Max;
            prgProp2Next.value = newProp2/prop2Max;
        }

        if (data.Prop3Name == string.Empty || Mathf.Approximately(0, newProp3))
        {
            prgProp3.gameObject.SetActive(false);
        }
        else
        {
            prgProp3.gameObject.SetActive(true);

            lblProp3Name.text = GUIControl.PersianFix(data.Prop3Name);

            if (newProp3 - prop3 != 0)
            {
                lblProp3.text = string.Format("{0} + {1}",prop3, newProp3 - prop3);
            }
            else
            {
                lblProp3.text = string.Format("{0}", prop3);
            }

            prgProp3.value = prop3 / prop3Max;
            prgProp3Next.value = newProp3/prop3Max;
        }

        // The colour reflects gold only at the time SetData runs and is not refreshed while the
        // dialog stays open.
        if (Manager.Client.Gold>= UpgradeCost)
        {
            lblUpgrade.color = EnoughColor;
        }
        else
        {
            lblUpgrade.color = NotEnoughColor;
        }
        lblUpgrade.text = string.Format("{0:N0}", UpgradeCost);
    }

    public void btnUpgradeFinal_Click()
    {
        // The dialog closes before the gold check, so both outcomes leave this widget.
        GUIControl.Me.GoBack();

        if (Manager.Client.Gold >= UpgradeCost)
        {
            // Only the request is sent here; this method does not deduct any gold locally.
            Manager.Session.SendRequest_EqptUpgrade(EquiptID);
        }
        else
        {
            GUIControl.Me.ShowToast(strNotEnoughMoney, 1f);
            GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.BuyGold, "Gold");
            
        }



        // Section, gold and XP displays are refreshed after either outcome.
        GUIControl.CurrentSection.SectionWidget.UpdateGUIInfo();
        GUIControl.Me.UpdateGUIGold();
        GUIControl.Me.UpdateGUIXP(true);
    }

    private void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
}
