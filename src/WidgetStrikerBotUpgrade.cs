/*
 * Shows the confirm popup for one striker upgrade (rank, weapon or kevlar) and sends the request
 * once it is confirmed. SetData splits the '#'-separated data, then picks the level and value
 * tables for that kind from the client's striker and the database. It fills the labels, icon and
 * two progress bars, and stores BotID, Kind and UpgradeCost for the confirm button. Confirming
 * closes the popup and then either sends the upgrade request or points the player to buying money.
 * It then refreshes the open section, the sub-section and the money and XP labels.
 */
using ServerClientCommon;
using UnityEngine;

public class WidgetStrikerBotUpgrade : MenuWidget
{
    public UILabel lblTitle;
    public UISprite icnMain;
    public UILabel lblDuration;
    public UILabel lblPropName;
    public UILabel lblProp;
    public UIProgressBar prgProp;
    public UIProgressBar prgPropNext;
    public UILabel lblUpgradeCost;
    public string strBuyTitle;
    public string strRankUpgradeTitle;
    public string strAccuracy;
    public string strAttack;
    public string strHealth;
    public string strNotEnoughMoney;
    public Color EnoughColor;
    public Color NotEnoughColor;
    public UIWidget CenterContainer;

    private int BotID;
    private byte Kind;      // 0 rank, 1 weapon, 2 kevlar
    private int UpgradeCost;

    // "botID#Rank", "botID#Weapon#title" or "botID#Kevlar#title"
    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // Strikers is indexed from zero, so bot 1 is Strikers[0], while StrikerBots is looked up
        // with the ID itself.
        BotID = int.Parse(widgetData[0]);
        ClientStriker striker = Manager.Client.Strikers[BotID - 1];
        Database.StrikerBotData data = Database.StrikerBots[BotID];

        int level;
        int[] costs, durations, props;
        string propName;
        switch (widgetData[1])
        {
            case "Weapon":
                Kind = 1;
                level = striker.WeaponLvl;
                costs = data.UpCostW;
                durations = data.UpDurW;
                props = data.Attacks;
                propName = strAttack;
                // The icon shows the next level's item, with the index clamped to the table's last
                // entry so a maxed item keeps its final sprite.
                icnMain.spriteName = string.Format("weapon ({0})", data.WeaponID[Mathf.Min(level + 1, data.WeaponID.Length - 1)]);
                break;
            case "Kevlar":
                Kind = 2;
                level = striker.KevlarLvl;
                costs = data.UpCostK;
                durations = data.UpDurK;
                props = data.Healths;
                propName = strHealth;
                icnMain.spriteName = string.Format("kevlar {0}", Mathf.Min(level + 1, data.Healths.Length - 1));
                break;
            default:
                Kind = 0;
                level = striker.RankLvl;
                costs = data.UpCostR;
                durations = data.UpDurR;
                props = data.Accuracies;
                propName = strAccuracy;
                icnMain.spriteName = string.Format("rank {0}", Mathf.Min(level + 1, data.Accuracies.Length - 1));
                break;
        }

        // the Rank form carries no title; at rank 0 it buys the soldier
        if (widgetData.Length > 2)
            lblTitle.text = widgetData[2];
        else
            lblTitle.text = striker.RankLvl == 0 ? strBuyTitle : strRankUpgradeTitle;

        // Cost and duration are read at the current level, clamped to the last entry, so a maxed
        // item still shows a value.
        int next = Mathf.Min(level, costs.Length - 1);
        UpgradeCost = costs[next];
        lblDuration.text = GUIControl.TimeToString(durations[next], "فوری");

        // Example: props [50,60,70] at level 1 give nextLevel 2 and the text "60 + 10". At level 2
        // nextLevel stays 2, the values match and only "70" is shown.
        int nextLevel = Mathf.Min(level + 1, props.Length - 1);
        float maxProp = props[props.Length - 1];
        lblPropName.text = propName;
        if (props[nextLevel] != props[level])
            lblProp.text = string.Format("{0} + {1}", props[level], props[nextLevel] - props[level]);
        else
            lblProp.text = props[level].ToString();
        // maxProp is a float, so the bars get fractions of the top value, such as 60/70, and not
        // integer division.
        prgProp.value = props[level] / maxProp;
        prgPropNext.value = props[nextLevel] / maxProp;

        lblUpgradeCost.text = string.Format("{0:N0}", UpgradeCost);
        lblUpgradeCost.color = Manager.Client.Money >= UpgradeCost ? EnoughColor : NotEnoughColor;
    }

    public void btnBotUpgradeFinal_Clicked()
    {
        // The popup closes first; the fields that SetData stored still hold this upgrade's values.
        GUIControl.Me.GoBack();

        // The cost is checked only on the client here. When money is short, a toast and the
        // buy-money popup replace the request.
        if (Manager.Client.Money >= UpgradeCost)
        {
            Manager.Session.SendRequest_StrkUpgrade(BotID, Kind);
        }
        else
        {
            GUIControl.Me.ShowToast(strNotEnoughMoney, 1f);
            GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.BuyGold, "Money");
        }

        // The refresh runs on both branches, so the section and any sub-section redraw with the
        // current money and XP.
        GUIControl.CurrentSection.SectionWidget.UpdateGUIInfo();
        if (GUIControl.CurrentSubSection != null)
            GUIControl.CurrentSubSection.SubSectionWidget.UpdateGUIInfo();
        GUIControl.Me.UpdateGUIMoney();
        GUIControl.Me.UpdateGUIXP(true);
    }

    private void Update()
    {
        base.Update();
        // The centre panel fades along with the widget's show animation.
        CenterContainer.alpha = ShowPercent;
    }
}
