/*
 * Shows one category of weapons as a pooled scroll list, with the selected weapon's stats, stars,
 * ammo and its buy, upgrade or hurry state, and handles the upgrade, equip and ammo buttons.
 * SetData rebinds the pool to the category's ID range and picks the weapon to select.
 * UpdateGUIInfo reads that selection back into CurrentWeaponIndex and refills the panel from the
 * player's weapon (Weapons[ID - 1]) and its database entry (Weapons[ID]). Each button handler
 * re-reads the selection, then sends a session request or opens a popup and refreshes. Update
 * slides the left, right and bottom panels in with ShowPercent.
 */
using ServerClientCommon;
using UnityEngine;

public class WidgetWeaponShowcase : MenuWidget
{
    #region Public members
    public GUIShowCaseWeaponScrollItem SampleScrollItem;

    //Left Container
    public UIScrollView Scrolview;
    public UIScrollBar ScrollBar;
    public int ItemDistant;

    //Right Container
    public UILabel lblProp1;
    public UILabel lblProp2;
    public UILabel lblProp3;

    public UILabel lblProp1Name;
    public UILabel lblProp2Name;
    public UILabel lblProp3Name;
    public UIProgressBar prgProp1;
    public UIProgressBar prgProp2;
    public UIProgressBar prgProp3;

    //Bottom Container
    public UILabel lblName;
    public UILabel lblAmmo;
    public UIButton btnBuyAmmo;
    public GUIStars Stars;
    public UISprite icnLock;
    public UIButton btnEquipt;
    public UILabel lblBuy;
    public UILabel lblUpgrade;
    public UILabel lblUpgradeCost;
    public UILabel lblHurryTime;
    public UILabel lblHurryGoldAmnt;
    public UISprite icnWaiting;

    public UIWidget LeftContainer;
    public UIWidget RightContainer;
    public UIWidget BottomContainer;
    public UIWidget MainContainer;

    #region Labels Color
    public Color EnoughColor;
    public Color NotEnoughColor;

    public Color colNormalAmmo;
    public Color colLowAmmo;
    public Color colNoAmmo;
    #endregion Labels Color

    #region Internal Strings
    public string strLockMessage;
    public string strHurryMessageTitle;
    public string strHurryMessageContent;
    public string strLastWeaponLevel;
    public string strLastWeaponLevelOfAll;
    public string strNotEnoughMoney;
    #endregion Internal Strings

    public GameObject[] weaponModels;
    #endregion Public members

    #region Private Members
    /// <summary>
    /// Pool of ten items, built once in Start and rebound per category; RefreshItems indexes it up
    /// to last - first, so a category holds at most ten weapons.
    /// </summary>
    private GUIShowCaseWeaponScrollItem[] ScrollItems = new GUIShowCaseWeaponScrollItem[10];
    private int StartWeaponIndex;
    private int EndWeaponIndex;
    /// <summary>
    /// Weapon ID, not a pool index; the pool index is CurrentWeaponIndex - StartWeaponIndex.
    /// </summary>
    private int CurrentWeaponIndex;

    /// <summary>
    /// Anchor offsets taken at start, used as the slide distance of each panel.
    /// </summary>
    private int InitValueLeft;
    private int InitValueRight;
    private int InitValueBottom;
    #endregion Private Members

    private void Start()
    {
        SampleScrollItem.gameObject.SetActive(false);

        InitValueLeft = LeftContainer.rightAnchor.absolute;
        InitValueRight = RightContainer.leftAnchor.absolute;
        InitValueBottom = BottomContainer.topAnchor.absolute;
        icnWaiting.gameObject.SetActive(false);

        int startPos = 0;
        for (int i = 0; i < ScrollItems.Length; i++)
        {
            GUIShowCaseWeaponScrollItem scrollItem = (Instantiate(SampleScrollItem.gameObject, SampleScrollItem.transform.position, SampleScrollItem.transform.rotation) as GameObject).GetComponent<GUIShowCaseWeaponScrollItem>();
            scrollItem.gameObject.SetActive(true);
            scrollItem.transform.SetParent(SampleScrollItem.transform.parent);
            scrollItem.transform.localScale = SampleScrollItem.transform.localScale;
            scrollItem.transform.localPosition = SampleScrollItem.transform.localPosition + new Vector3(startPos, 0, 0);
            startPos += ItemDistant;
            ScrollItems[i] = scrollItem;
        }

        Scrolview.InvalidateBounds();
        Scrolview.ResetPosition();
        // The scroll bar is set back to its start a tenth of a second later, after the view has
        // been reset.
        Invoke("GotoPosition", 0.1f);
    }

    // "first#last[#current]" weapon IDs of the section's category
    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        StartWeaponIndex = int.Parse(widgetData[0]);
        EndWeaponIndex = int.Parse(widgetData[1]);
        // Items are rebound before one is selected, so the index below points at an item of this
        // category.
        RefreshItems();
        foreach (GameObject go in weaponModels)
        {
            go.gameObject.SetActive(false);
        }
        ClientExtraInfo ei = Manager.Client.ExtraInfo[0];
        // A third field other than "0" picks the weapon; otherwise the last shown weapon stays if
        // it lies in the range, else the weapon in slot 1, then slot 2, then the first of the
        // category. For "5#9" with last weapon 3 and slot 1 holding 7, weapon 7 is chosen and pool
        // item 2 is selected.
        if (widgetData.Length > 2 && widgetData[2] != "0")
            CurrentWeaponIndex = int.Parse(widgetData[2]);
        else if (StartWeaponIndex > CurrentWeaponIndex || CurrentWeaponIndex > EndWeaponIndex)
        {
            if (StartWeaponIndex <= ei.WeaponSlot1 && ei.WeaponSlot1 <= EndWeaponIndex)
                CurrentWeaponIndex = ei.WeaponSlot1;
            else if (StartWeaponIndex <= ei.WeaponSlot2 && ei.WeaponSlot2 <= EndWeaponIndex)
                CurrentWeaponIndex = ei.WeaponSlot2;
            else
                CurrentWeaponIndex = StartWeaponIndex;
        }
        ScrollItems[CurrentWeaponIndex - StartWeaponIndex].IsSelected = true;
        Scrolview.InvalidateBounds();
        Scrolview.ResetPosition();
        Invoke("GotoPosition", 0.1f);
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
        if (ScrollItems == null)
            return;
        // Only active items are bound to this category, so only they are refreshed and read for
        // the selection.
        foreach (GUIShowCaseWeaponScrollItem item in ScrollItems)
        {
            if (item.gameObject.activeInHierarchy)
            {
                item.UpgadteGUI();
                if (item.IsSelected)
                    CurrentWeaponIndex = item.WeaponID;
            }
        }

        // The session is asked to update the weapon's condition before that condition is read
        // below.
        Manager.Session.Func_WpnUpdateCondition(CurrentWeaponIndex);
        ClientWeapon w = Manager.Client.Weapons[CurrentWeaponIndex - 1];
        Database.WeaponData wd = Database.Weapons[CurrentWeaponIndex];

        lblName.text = wd.Name;
        lblProp1Name.text = GUIControl.PersianFix(wd.Prop1Name);
        lblProp2Name.text = GUIControl.PersianFix(wd.Prop2Name);
        lblProp3Name.text = GUIControl.PersianFix(wd.Prop3Name);
        Stars.StarCount = w.Level;

        // Level whose stats fill the bars; in the two cases below it differs from the stars.
        int showedLevel = w.Level;
        if (w.Condition == ClientItemCondition.NotUnlocked)
        {
            icnLock.gameObject.SetActive(true);
            btnEquipt.isEnabled = false;
            lblBuy.gameObject.SetActive(true);
            lblUpgrade.gameObject.SetActive(false);
            lblUpgradeCost.gameObject.SetActive(false);
            lblHurryTime.gameObject.SetActive(false);
            lblHurryGoldAmnt.gameObject.SetActive(false);
        }
        else if (w.Condition == ClientItemCondition.Ready)
        {
            icnLock.gameObject.SetActive(false);
            btnEquipt.isEnabled = w.Level > 0;
            if (w.Level <= 0)
            {
                lblBuy.gameObject.SetActive(true);
                lblUpgrade.gameObject.SetActive(false);
                // A weapon not yet bought shows the stats it would have after buying, level 1.
                showedLevel = w.Level + 1;
            }
            else
            {
                lblBuy.gameObject.SetActive(false);
                lblUpgrade.gameObject.SetActive(true);
            }
            // The cost of the next level is shown only when UpgradeCost has an entry for it; with
            // four entries and Level 3 it is hidden.
            lblUpgradeCost.gameObject.SetActive(w.Level + 1 < wd.UpgradeCost.Length);
            if (w.Level + 1 < wd.UpgradeCost.Length)
            {
                int cost = wd.UpgradeCost[w.Level + 1];
                lblUpgradeCost.text = string.Format("{0:N0}", cost);
                lblUpgradeCost.color = Manager.Client.Money >= cost ? EnoughColor : NotEnoughColor;
            }
            lblHurryTime.gameObject.SetActive(false);
            lblHurryGoldAmnt.gameObject.SetActive(false);
        }
        else if (w.Condition == ClientItemCondition.Upgrading)
        {
            icnLock.gameObject.SetActive(false);
            btnEquipt.isEnabled = true;
            lblBuy.gameObject.SetActive(false);
            lblUpgrade.gameObject.SetActive(false);
            lblUpgradeCost.gameObject.SetActive(false);
            lblHurryTime.gameObject.SetActive(true);
            lblHurryGoldAmnt.gameObject.SetActive(true);
            // Seconds left until the upgrade ends; TimeToGold turns them into the gold price of
            // hurrying.
            int remainingTime = w.LastTime - Manager.CurrentTimeRough;
            lblHurryTime.text = GUIControl.TimeToString(remainingTime, string.Empty);
            lblHurryGoldAmnt.text = Database.TimeToGold(remainingTime).ToString();
            // While upgrading, the bars show the level below Level; with Level 3 they show index
            // 2.
            showedLevel = w.Level - 1;
        }

        #region Properties Bar
        ShowProperty(prgProp1, lblProp1, wd.Prop1Name, wd.Prop1, showedLevel);
        ShowProperty(prgProp2, lblProp2, wd.Prop2Name, wd.Prop2, showedLevel);
        ShowProperty(prgProp3, lblProp3, wd.Prop3Name, wd.Prop3, showedLevel);
        #endregion Properties Bar

        #region Ammo
        // Ammo can only be bought for a weapon that is unlocked and owned.
        btnBuyAmmo.gameObject.SetActive(w.Level > 0 && w.Condition != ClientItemCondition.NotUnlocked);
        // With MinAmmoPerBuy 30, more than 60 rounds count as normal, 1 to 60 as low and 0 as
        // none.
        if (w.Ammo > 2 * wd.MinAmmoPerBuy)
            lblAmmo.color = colNormalAmmo;
        else if (w.Ammo > 0)
            lblAmmo.color = colLowAmmo;
        else
            lblAmmo.color = colNoAmmo;
        lblAmmo.text = string.Format("{0:N0}", w.Ammo);
        #endregion Ammo
    }

    private void ShowProperty(UIProgressBar prgProp, UILabel lblProp, string propName, int[] prop, int level)
    {
        // A property with an empty name hides its bar.
        if (propName == string.Empty)
        {
            prgProp.gameObject.SetActive(false);
            return;
        }
        prgProp.gameObject.SetActive(true);
        lblProp.text = prop[level].ToString();
        // The bar is the shown level's value over the last level's value.
        prgProp.value = (float)prop[level] / prop[prop.Length - 1];
    }

    private void RefreshItems()
    {
        foreach (GUIShowCaseWeaponScrollItem item in ScrollItems)
        {
            item.gameObject.SetActive(false);
        }
        // Category 5..9 activates pool items 0..4 bound to IDs 5..9; the remaining items stay
        // hidden.
        for (int i = 0; i <= EndWeaponIndex - StartWeaponIndex; i++)
        {
            ScrollItems[i].gameObject.SetActive(true);
            ScrollItems[i].Initialize(i + StartWeaponIndex);
        }
    }

    public void DeselectAll()
    {
        // Only items of the current category are cleared.
        foreach (GUIShowCaseWeaponScrollItem item in ScrollItems)
        {
            if (item.gameObject.activeInHierarchy)
            {
                item.IsSelected = false;
            }
        }
    }

    private void GotoPosition()
    {
        ScrollBar.value = 0f;
    }

    /// <summary>
    /// Reads the selection from the items, so each button acts on the weapon shown even before the
    /// next UpdateGUIInfo.
    /// </summary>
    private void SelectCurrent()
    {
        foreach (GUIShowCaseWeaponScrollItem item in ScrollItems)
        {
            if (item.IsSelected)
                CurrentWeaponIndex = item.WeaponID;
        }
    }

    public void btnWeaponUpgrade_Clicked()
    {
        SelectCurrent();
        Manager.Session.Func_WpnUpdateCondition(CurrentWeaponIndex);
        ClientWeapon w = Manager.Client.Weapons[CurrentWeaponIndex - 1];
        Database.WeaponData wd = Database.Weapons[CurrentWeaponIndex];

        if (w.Condition == ClientItemCondition.NotUnlocked)
        {
            GUIControl.Me.ShowToast(string.Format(strLockMessage, GUIControl.PersianFix(Database.Regiondata.LevelNames[wd.UnlockRegionLevel])), 1f);
        }
        else if (w.Condition == ClientItemCondition.Ready)
        {
            // The checks run in order: no further level exists, the region that allows the next
            // level is not ready, money is short; only when all pass is the upgrade requested.
            if (w.Level + 1 >= wd.MaxUpgradeRegionLevels.Length)
            {
                GUIControl.Me.ShowToast(strLastWeaponLevelOfAll, 1f);
            }
            else if (Manager.Client.Regions[wd.MaxUpgradeRegionLevels[w.Level + 1] - 1].Condition != ClientItemCondition.Ready)
            {
                // Regions is zero-based, so region N sits at N - 1, while LevelNames is indexed by
                // N itself.
                GUIControl.Me.ShowToast(string.Format(strLastWeaponLevel, GUIControl.PersianFix(Database.Regiondata.LevelNames[wd.MaxUpgradeRegionLevels[w.Level + 1]])), 1f);
            }
            else if (Manager.Client.Money < wd.UpgradeCost[w.Level + 1])
            {
                GUIControl.Me.ShowToast(strNotEnoughMoney, 1f);
                // Besides the toast, the gold shop popup opens.
                GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.BuyGold, "Money");
            }
            else
            {
                Manager.Session.SendRequest_WpnUpgrade(CurrentWeaponIndex);
                // Money and XP are redrawn right after the request.
                GUIControl.Me.UpdateGUIMoney();
                GUIControl.Me.UpdateGUIXP(true);
            }
        }
        else if (w.Condition == ClientItemCondition.Upgrading)
        {
            int remainingTime = w.LastTime - Manager.CurrentTimeRough;
            // The confirmation popup gets the title, content, gold price, action name and weapon
            // ID packed as one '#'-joined string.
            GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.SureToSpendGold, string.Format("{0}#{1}#{2}#{3}#{4}", strHurryMessageTitle, strHurryMessageContent, Database.TimeToGold(remainingTime), "WpnHurry", CurrentWeaponIndex));
        }
        UpdateGUIInfo();
    }

    public void btnEquipt_Clicked()
    {
        SelectCurrent();
        // The slot handlers below do not re-read the selection, so they equip the weapon read
        // here.
        GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.SelectSlot, "Weapon");
    }

    public void btnSlot1_Clicked()
    {
        GUIControl.Me.GoBack();
        Manager.Session.SendRequest_WpnEquipt(CurrentWeaponIndex, 1);
        UpdateGUIInfo();
    }

    public void btnSlot2_Clicked()
    {
        GUIControl.Me.GoBack();
        Manager.Session.SendRequest_WpnEquipt(CurrentWeaponIndex, 2);
        UpdateGUIInfo();
    }

    public void btnBuyAmmo_Clicked()
    {
        SelectCurrent();
        // The popup receives the weapon as "Weapon#ID".
        GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.BuyAmmo, string.Format("Weapon#{0}", CurrentWeaponIndex));
    }

    private void Update()
    {
        base.Update();
        // While showings are queued, the list is held at its start.
        if (ShowQueue.Count > 0)
            GotoPosition();

        LeftContainer.leftAnchor.absolute = (int)(InitValueLeft * (ShowPercent - 1));
        LeftContainer.rightAnchor.absolute = (int)(InitValueLeft * (ShowPercent));

        // The right panel moves the opposite way, in from the right, and the bottom panel comes up
        // from below; every panel reaches its place at ShowPercent 1.
        RightContainer.leftAnchor.absolute = (int)(InitValueRight * (ShowPercent));
        RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1));

        BottomContainer.bottomAnchor.absolute = (int)(InitValueBottom * (ShowPercent - 1));
        BottomContainer.topAnchor.absolute = (int)(InitValueBottom * (ShowPercent));

        MainContainer.alpha = ShowPercent;

        // Refreshes on each tick UpdateOnSecond reports, which keeps the upgrade countdown
        // current.
        if (UpdateOnSecond)
            UpdateGUIInfo();
    }
}
