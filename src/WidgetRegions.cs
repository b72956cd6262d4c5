/*
 * Shows the regions as a horizontal strip of five cloned scroll items with 1-based region IDs,
 * plus a detail panel for whichever item is selected. Each handler finds the selection by scanning
 * the items for IsSelected; a result of 0 means nothing is selected and makes it return early.
 * btnActive_Clicked switches the base to a ready region, after saving the old layout to key-value
 * storage, or buys the next locked region, or shows a toast. btnHurry_Clicked asks the player to
 * pay gold to finish a region in progress. UpdateGUIInfo rebuilds the panel from the selected
 * region's condition, and Update slides the containers by ShowPercent.
 */
using UnityEngine;

public class WidgetRegions : MenuWidget
{
    /// <summary>
    /// ComingSoonFrom is the first region ID that cannot be bought. With the default 3, only IDs 1
    /// and 2 pass the purchase checks below.
    /// </summary>
    public int ItemDistant = 120, ComingSoonFrom = 3;
    public UILabel lblRegionName, lblDiscoveryMoneyAmount, lblDiscoveringTime, lblActiveButton, lblHurryGoldAmount;
    public UILabel[] lblAdvantages, lblDisadvantages;
    public UISprite icnCurrentlyActive;
    public UIButton btnActiveButton;

    public GUIRegionsScrollItem SampleScrollItem;
    public UITexture RegionTexture;
    public Texture2D[] ReionSplashTextures;
    public UIScrollView Scrlview;
    public UIScrollBar ScrollBar;
    public string strSetAsActive, strBuy, strIsBuying, strComingSoon, strLocked;
    public string strRegionIsAlreadyActive, strRegionIsComingSoon, strMustUnlockBefore;
    public string strHurryMessageTitle, strHurryMessageContent;
    public string strNotEnoughMoney;
    public Color colEnough, colNotEnough;

    /// <summary>
    /// The array is fixed at five items and Start fills all of them, so region IDs run 1 to 5 and
    /// Regions[ID - 1] is the matching client entry.
    /// </summary>
    private GUIRegionsScrollItem[] ScrollItems = new GUIRegionsScrollItem[5];
    private UIWidget LeftContainer;
    private UIWidget RightContainer;
    private UIWidget MainContainer;
    private UIWidget BottomContainer;
    private int InitValueLeft, InitValueRight;
    private int InitValueBottom;

    void Start()
    {
        RightContainer = transform.FindChild("Right Container").GetComponent<UIWidget>();
        BottomContainer = transform.FindChild("Bottom Container").GetComponent<UIWidget>();
        MainContainer = transform.FindChild("Main Container").GetComponent<UIWidget>();
        InitValueRight = RightContainer.leftAnchor.absolute;
        InitValueBottom = BottomContainer.topAnchor.absolute;

        SampleScrollItem.gameObject.SetActive(true);
        // CarPos starts at the sample's own x and is then added to the sample's position. With
        // sample x 100 and ItemDistant 120, the five items land at x 200, 320, 440, 560 and 680.
        int CarPos = (int)SampleScrollItem.transform.localPosition.x;
        for (int i = 0; i < ScrollItems.Length; i++)
        {
            GUIRegionsScrollItem NewScrollItem = (Instantiate(SampleScrollItem.gameObject, SampleScrollItem.transform.position, SampleScrollItem.transform.rotation) as GameObject).GetComponent<GUIRegionsScrollItem>();
            NewScrollItem.gameObject.SetActive(true);
            NewScrollItem.transform.SetParent(SampleScrollItem.transform.parent);
            NewScrollItem.transform.localScale = SampleScrollItem.transform.localScale;
            NewScrollItem.transform.localPosition = SampleScrollItem.transform.localPosition + new Vector3(CarPos, 0.0f, 0.0f);
            CarPos += ItemDistant;

            // Items are numbered 1 to 5 from left to right.
            NewScrollItem.Initialize(i + 1);
            ScrollItems[i] = NewScrollItem;
        }
        SampleScrollItem.gameObject.SetActive(false);

        // Bounds are recomputed after the clones are added, so the scroll view covers all of them
        // before its position is reset.
        Scrlview.InvalidateBounds();
        Scrlview.ResetPosition();

        // The first item starts selected so the panel has a region to show.
        ScrollItems[0].IsSelected = true;
        Invoke("GotoPosition", 0.1f);
    }

    public void GotoPosition()
    {
        ScrollBar.value = 0;
    }

    public void btnActive_Clicked()
    {
        // The old ID is captured before anything changes, so the storage keys written below name
        // the region being left.
        int oldRegionID = Manager.Client.RegionID;
        int SelectedRegionID = 0;
        // If several items are selected, the last one in the array wins.
        foreach (var scrollItem in ScrollItems)
        {
            if (scrollItem.IsSelected)
                SelectedRegionID = scrollItem.RegionID;
        }
        if (SelectedRegionID <= 0)
            return;

        // Regions is 0-based while the IDs start at 1.
        switch (Manager.Client.Regions[SelectedRegionID - 1].Condition)
        {
            case ServerClientCommon.ClientItemCondition.Ready:
                if (Manager.Client.RegionID == SelectedRegionID)
                    GUIControl.Me.ShowToast(strRegionIsAlreadyActive, 1);
                else
                {
                    //Store old Base
                    for (int i = 0; i < Manager.Client.Towers.Length; i++)
                    {
                        // Towers are stored under t#region#index and traps under tr#region#index,
                        // each as X#Y#Z#Rotation#flags. For example, tower 0 in region 2 at (3, 0,
                        // 5), rotation 90 and flags 0 gives key t#2#0 and value 3#0#5#90#0. This
                        // is saved before the towers are moved to inventory below.
                        ServerClientCommon.ClientTower tower = Manager.Client.Towers[i];
                        Soomla.KeyValueStorage.SetValue(string.Format("t#{0}#{1}", oldRegionID, i),
                            string.Format("{0}#{1}#{2}#{3}#{4}", tower.Position.X, tower.Position.Y, tower.Position.Z, tower.Rotation, (byte)tower.ExtraFlags));
                    }
                    for (int i = 0; i < Manager.Client.Traps.Length; i++)
                    {
                        ServerClientCommon.ClientTrap trap = Manager.Client.Traps[i];
                        Soomla.KeyValueStorage.SetValue(string.Format("tr#{0}#{1}", oldRegionID, i),
                            string.Format("{0}#{1}#{2}#{3}#{4}", trap.Position.X, trap.Position.Y, trap.Position.Z, trap.Rotation, (byte)trap.ExtraFlags));
                    }
                    // The bomb and safe positions go under b#region and s#region as X#Y#Z.
                    Soomla.KeyValueStorage.SetValue(string.Format("b#{0}", oldRegionID),
                        string.Format("{0}#{1}#{2}", Manager.Client.ExtraInfo[0].BombPos.X, Manager.Client.ExtraInfo[0].BombPos.Y, Manager.Client.ExtraInfo[0].BombPos.Z));
                    Soomla.KeyValueStorage.SetValue(string.Format("s#{0}", oldRegionID),
                        string.Format("{0}#{1}#{2}", Manager.Client.ExtraInfo[0].SafePos.X, Manager.Client.ExtraInfo[0].SafePos.Y, Manager.Client.ExtraInfo[0].SafePos.Z));
                    Manager.UsrChangedRegion = true;

                    //Set new Base
                    Manager.Client.RegionID = (byte)SelectedRegionID;
                    // Every defensive tower goes to inventory. The two special towers, the bomb
                    // and the safe, are placed at the new region's default grid cells, which are
                    // indexed by the new RegionID. The section change then loads the new base.
                    foreach (var t in Manager.DefendTowers)
                        t.MoveToInventory();

                    ServerClientCommon.ClientBuildingPos ClBmb;
                    ClBmb.X = ServerClientCommon.Database.Regiondata.DefaultBombX[(int)Manager.Client.RegionID];
                    ClBmb.Y = ServerClientCommon.Database.Regiondata.DefaultBombY[(int)Manager.Client.RegionID];
                    ClBmb.Z = ServerClientCommon.Database.Regiondata.DefaultBombZ[(int)Manager.Client.RegionID];
                    Manager.SpecialTowers[0].GridToPosition(ClBmb);

                    ServerClientCommon.ClientBuildingPos ClSff;
                    ClSff.X = ServerClientCommon.Database.Regiondata.DefaultSafeX[(int)Manager.Client.RegionID];
                    ClSff.Y = ServerClientCommon.Database.Regiondata.DefaultSafeY[(int)Manager.Client.RegionID];
                    ClSff.Z = ServerClientCommon.Database.Regiondata.DefaultSafeZ[(int)Manager.Client.RegionID];
                    Manager.SpecialTowers[1].GridToPosition(ClSff);
                    GUIControl.Me.GoToSection(GUIControl.SECTION.LoadMainBase, string.Empty);
                }
                break;

            case ServerClientCommon.ClientItemCondition.Upgrading:// In Progress - Wait
                break;

            case ServerClientCommon.ClientItemCondition.Locked:// Locked - Buy
                // A locked region can be discovered only if its ID is below ComingSoonFrom and is
                // exactly one above the current region level. With level 1, region 2 passes and
                // region 3 does not.
                int level = Manager.Session.Func_RegionLevel();
                if (SelectedRegionID < ComingSoonFrom)
                {
                    if (SelectedRegionID - level == 1)
                    {
                        // The discovery cost is indexed by ID, not ID - 1. With enough money the
                        // discovery request goes out through the session; otherwise a toast and
                        // the gold shop popup appear. In both cases the section, money and XP
                        // displays are refreshed afterwards.
                        if (Manager.Client.Money >= ServerClientCommon.Database.Regiondata.DiscoveryCost[SelectedRegionID])
                        {
                            Manager.Session.SendRequest_RgnDiscvr(SelectedRegionID);
                        }
                        else
                        {
                            GUIControl.Me.ShowToast(strNotEnoughMoney, 1);
                            GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.BuyGold, "Money");
                        }
                        GUIControl.CurrentSection.SectionWidget.UpdateGUIInfo();
                        GUIControl.Me.UpdateGUIMoney();
                        GUIControl.Me.UpdateGUIXP(true);
                    }
                    else
                        GUIControl.Me.ShowToast(string.Format(strMustUnlockBefore, GUIControl.PersianFix(ServerClientCommon.Database.Regiondata.LevelNames[SelectedRegionID - 1])), 1);
                }
                else
                    GUIControl.Me.ShowToast(strRegionIsComingSoon, 1);
                break;
        }
    }

    public void btnHurry_Clicked()
    {
        int SelectedRegionID = 0;
        foreach (var scrollItem in ScrollItems)
        {
            if (scrollItem.IsSelected)
                SelectedRegionID = scrollItem.RegionID;
        }
        if (SelectedRegionID <= 0)
            return;

        ServerClientCommon.ClientRegion currentRegion = Manager.Client.Regions[SelectedRegionID - 1];
        // The remaining time is LastTime minus the rough current time; for example 7200 - 3600 =
        // 3600, which the database converts to gold. The popup payload joins the title, the
        // content, the gold cost, the action name "RegionHurry" and the region ID with '#'.
        int NeededTime = currentRegion.LastTime - Manager.CurrentTimeRough;
        GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.SureToSpendGold,
            string.Format("{0}#{1}#{2}#{3}#{4}", strHurryMessageTitle, strHurryMessageContent, ServerClientCommon.Database.TimeToGold(NeededTime), "RegionHurry", SelectedRegionID));
        // The refresh runs right after the popup is shown; nothing here waits for the player's
        // answer.
        UpdateGUIInfo();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        // RegionID is 1-based, so this picks the item for the active region. Other items keep
        // their selection and the scan takes the last selected one, so with item 1 also selected
        // and region 3 active, region 3 is shown.
        ScrollItems[Manager.Client.RegionID - 1].IsSelected = true;
        Invoke("GotoPosition", 0.1f);
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

        // Each item refreshes itself first, and then the panel for the selected region is filled.
        foreach (GUIRegionsScrollItem scrollItem in ScrollItems)
            scrollItem.UpdateGUIInfo();

        int SelectedRegionID = 0;
        foreach (var scrollItem in ScrollItems)
        {
            if (scrollItem.IsSelected)
                SelectedRegionID = scrollItem.RegionID;
        }
        if (SelectedRegionID <= 0)
            return;

        ServerClientCommon.ClientRegion currentRegion = Manager.Client.Regions[SelectedRegionID - 1];

        // The name and the advantage and disadvantage texts are indexed by ID, while the splash
        // texture array is indexed by ID - 1.
        lblRegionName.text = GUIControl.PersianFix(ServerClientCommon.Database.Regiondata.LevelNames[SelectedRegionID]);
        RegionTexture.mainTexture = ReionSplashTextures[SelectedRegionID - 1];
        lblAdvantages[0].text = GUIControl.PersianFix(ServerClientCommon.Database.Regiondata.Adv1[SelectedRegionID]);
        lblAdvantages[1].text = GUIControl.PersianFix(ServerClientCommon.Database.Regiondata.Adv2[SelectedRegionID]);
        lblAdvantages[2].text = GUIControl.PersianFix(ServerClientCommon.Database.Regiondata.Adv3[SelectedRegionID]);
        lblDisadvantages[0].text = GUIControl.PersianFix(ServerClientCommon.Database.Regiondata.Disadv1[SelectedRegionID]);
        lblDisadvantages[1].text = GUIControl.PersianFix(ServerClientCommon.Database.Regiondata.Disadv2[SelectedRegionID]);
        lblDisadvantages[2].text = GUIControl.PersianFix(ServerClientCommon.Database.Regiondata.Disadv3[SelectedRegionID]);

        // Every status element is hidden first, so each branch below only turns on what its state
        // needs.
        icnCurrentlyActive.gameObject.SetActive(false);
        btnActiveButton.gameObject.SetActive(false);
        lblActiveButton.gameObject.SetActive(false);
        lblDiscoveryMoneyAmount.gameObject.SetActive(false);
        lblDiscoveringTime.gameObject.SetActive(false);

        if (SelectedRegionID == Manager.Client.RegionID) // Active
        {
            icnCurrentlyActive.gameObject.SetActive(true);
            btnActiveButton.gameObject.SetActive(true);
            // For the region that is already active, the button stays visible but cannot be
            // pressed.
            btnActiveButton.isEnabled = false;
            lblActiveButton.gameObject.SetActive(true);
            lblActiveButton.text = strSetAsActive;
        }
        else
        {
            btnActiveButton.isEnabled = true;
            switch (Manager.Client.Regions[SelectedRegionID - 1].Condition)
            {
                case ServerClientCommon.ClientItemCondition.Ready:// Not Active - Ready - Set Active
                    btnActiveButton.gameObject.SetActive(true);
                    lblActiveButton.gameObject.SetActive(true);
                    lblActiveButton.text = strSetAsActive;
                    break;
                case ServerClientCommon.ClientItemCondition.Upgrading:// Upgrading - In Progress - Wait
                    // Shows the time left and the gold needed to finish now. Update keeps both
                    // current through UpdateOnSecond.
                    int remainedTime = currentRegion.LastTime - Manager.CurrentTimeRough;

                    lblDiscoveringTime.gameObject.SetActive(true);
                    lblDiscoveringTime.text = GUIControl.TimeToString(remainedTime);
                    lblHurryGoldAmount.text = string.Format("{0:N0}", ServerClientCommon.Database.TimeToGold(remainedTime));
                    break;
                case ServerClientCommon.ClientItemCondition.Locked:// Locked - Buy or Coming Soon
                    if (SelectedRegionID < ComingSoonFrom)
                    {
                        btnActiveButton.gameObject.SetActive(true);
                        lblDiscoveryMoneyAmount.gameObject.SetActive(true);
                        int discoveryCost = ServerClientCommon.Database.Regiondata.DiscoveryCost[SelectedRegionID];
                        lblDiscoveryMoneyAmount.text = string.Format("{0:N0}", discoveryCost);
                        // The cost shows in colNotEnough when money is below it and in colEnough
                        // otherwise; money equal to the cost counts as enough.
                        if (Manager.Client.Money < discoveryCost)
                            lblDiscoveryMoneyAmount.color = colNotEnough;
                        else
                            lblDiscoveryMoneyAmount.color = colEnough;
                    }
                    else// Locked - Coming Soon
                    {
                        btnActiveButton.gameObject.SetActive(true);
                        lblActiveButton.gameObject.SetActive(true);
                        lblActiveButton.text = strComingSoon;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Leaves no item selected, which makes the handlers and UpdateGUIInfo return early until an
    /// item is selected again.
    /// </summary>
    public void DeselectAll()
    {
        foreach (var scrollItem in ScrollItems)
        {
            scrollItem.IsSelected = false;
        }
    }

    void Update()
    {
        base.Update();

        // With InitValueRight 300, ShowPercent 1 gives left 300 and right 0, and 0 gives left 0
        // and right -300, shifting the right container by that offset. The bottom container moves
        // the same way from InitValueBottom, and the main container fades.
        RightContainer.leftAnchor.absolute = (int)(InitValueRight * (ShowPercent));
        RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1));
        BottomContainer.bottomAnchor.absolute = (int)(InitValueBottom * (ShowPercent - 1));
        BottomContainer.topAnchor.absolute = (int)(InitValueBottom * (ShowPercent));
        MainContainer.alpha = ShowPercent;

        // UpdateOnSecond is inherited. Refreshing when it is set keeps the countdown and the hurry
        // cost current.
        if (UpdateOnSecond)
            UpdateGUIInfo();
    }
}
