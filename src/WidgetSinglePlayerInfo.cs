/*
 * Detail panel for one single-player mission. SetData reads the mission number and the indicator
 * position from its data fields, then fills the name, stars, remaining loot and whether the start
 * button is enabled. btnStartMission_Clicked loads that mission into the opponent before switching
 * to the opponent base section, and Update slides the right container and drives the indicator by
 * ShowPercent.
 */
using UnityEngine;

public class WidgetSinglePlayerInfo : MenuWidget
{
    public UILabel lblOperationName;
    public GUIStars Stars;
    public UILabel lblLootMoney;
    public UIButton btnStartOperation;
    public GUIMissionIndicator MissionIndicator;

    private UIWidget RightContainer;
    private int InitValueRight;

    internal int MissionNo;

    void Start()
    {
        RightContainer = transform.FindChild("Right Container").GetComponent<UIWidget>();
        InitValueRight = RightContainer.leftAnchor.absolute;
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // Field 0 is the mission number, and fields 1 and 2 are the indicator's x and y. int.Parse
        // and float.Parse throw on malformed text.
        MissionNo = int.Parse(widgetData[0]);
        MissionIndicator.transform.localPosition = new Vector3(float.Parse(widgetData[1]), float.Parse(widgetData[2]), 0);

        lblOperationName.text = GUIControl.PersianFix(ServerClientCommon.Database.SinglePlayerMissions.MissionNames[MissionNo]);
        Stars.StarCount = Manager.Session.Func_SPStars(MissionNo);
        lblLootMoney.text = string.Format("{0:N0}", Manager.Session.Func_SPRemainingLoot(MissionNo));

        if (Manager.Session.Func_SPIsUnlocked(MissionNo))
            btnStartOperation.isEnabled = true;
        else
            btnStartOperation.isEnabled = false;
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
    }

    public void btnStartMission_Clicked()
    {
        // Mission icons and flags are indexed by MissionNo - 1, while names and loots are indexed
        // by MissionNo.
        GUIMissionIcon SPmission = GUIControl.Me.FindSection<WidgetAttack>(GUIControl.SECTION.AttackInit).Missions[MissionNo - 1];
        ServerClientCommon.Serialize.LoadEmbedClientFromASCII(Manager.Opponent, SPmission.MissionData.text);
        Manager.Opponent.ClientID = -2;
        // Money is set only while the LootTaken flag is clear; once the loot is taken it is 0. If
        // LootPercent were 0.5, a loot of 1000 would give 2000.
        if ((Manager.Client.ExtraInfo[0].SinglePlayerMissions[MissionNo - 1] & ServerClientCommon.ClientSinglePlayerFlags.LootTaken) != ServerClientCommon.ClientSinglePlayerFlags.LootTaken)
            Manager.Opponent.Money = (int)(ServerClientCommon.Database.SinglePlayerMissions.MissionLoots[MissionNo] / ServerClientCommon.Database.LootPercent);
        else
            Manager.Opponent.Money = 0;
        string strOppName = ServerClientCommon.Database.SinglePlayerMissions.MissionNames[MissionNo];
        // A fresh array of ClientNameCnt chars is created. Characters beyond its length are cut,
        // and unused slots stay '\0', the padding that the ranking rows strip.
        Manager.Opponent.Name = new char[ServerClientCommon.CONSTANTS.ClientNameCnt];
        for (int i = 0; i < strOppName.Length && i < Manager.Opponent.Name.Length; i++)
            Manager.Opponent.Name[i] = strOppName[i];
        GUIControl.Me.GoToSection(GUIControl.SECTION.OppBase, string.Empty);
    }

    void Update()
    {
        base.Update();

        RightContainer.leftAnchor.absolute = (int)(InitValueRight * (ShowPercent));
        RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1));

        if (UpdateOnSecond)
            UpdateGUIInfo();

        // The indicator follows the same show progress as the container.
        MissionIndicator.Percent = ShowPercent;
    }
}
