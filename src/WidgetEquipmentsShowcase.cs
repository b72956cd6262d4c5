/*
 * Equipment showcase: a horizontal strip of up to 20 selectable items on the left, stats on the
 * right, and buy, upgrade, equip and charge actions at the bottom. SetData receives an inclusive
 * range of equipment IDs plus an optional preselected ID, activates one strip item per ID and
 * marks the selected one. UpdateGUIInfo reads the selected item back, has Session update that
 * equipment's condition, then redraws labels, bars, ammo and Kevlar charge from Manager.Client and
 * Database. The button handlers share CurrentEquiptIndex.
 */
using System;
using ServerClientCommon;
using UnityEngine;

public class WidgetEquipmentsShowcase : MenuWidget
{
    #region Public members
    public GUIShowCaseEquipmentScrollItem SampleScrollItem;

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
    public UISprite sprProp1Foreground;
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
    public UIButton btnCharge;
    public UILabel lblChargeCost;
    public UILabel lblCharge;
    public UILabel lblBuy;
    public UILabel lblUpgrade;
    public UILabel lblHurryTime;
    public UILabel lblHurryGoldAmnt;
    
    public GameObject ChargeEffect;
    #region Labels Color
    public Color colBlue;
    public Color colOrange;

    public Color colNormalAmmo;
    public Color colLowAmmo;
    public Color colNoAmmo;
    #endregion Labels Color

    #region Internal Strings
    public string strLockMessage;
    public string strHurryMessageTitle;
    public string strHurryMessageContent;
    public string strLastWeaponLevel;
    public string strLastEquiptLevelOfAll;
    #endregion Internal Strings

    public GameObject[] EquipmentModels;
    #endregion Public members

    #region Private Members
    /// <summary>
    /// Fixed pool of 20 strip items; the ID range from SetData must span at most 20 IDs, because
    /// items are indexed by ID minus StartEquiptIndex.
    /// </summary>
    private GUIShowCaseEquipmentScrollItem[] ScrollItems = new GUIShowCaseEquipmentScrollItem[20];
    /// <summary>
    /// Inclusive range of displayed equipment IDs; CurrentEquiptIndex is an ID inside this range,
    /// not an array position.
    /// </summary>
    private int StartEquiptIndex;
    private int EndEquiptIndex;
    private int CurrentEquiptIndex;

    private UIWidget LeftContainer;
    private UIWidget RightContainer;
    private UIWidget MainContainer;
    private UIWidget BottomContainer;

    /// <summary>
    /// Anchor offsets captured in Start and multiplied by ShowPercent in Update.
    /// </summary>
    private int InitValueLeft;
    private int InitValueRight;
    private int InitValueBottom;
    #endregion Private Members

    private void Start()
    {
        SampleScrollItem.gameObject.SetActive(false);
        LeftContainer = transform.FindChild("Left Container").GetComponent<UIWidget>();
        RightContainer = transform.FindChild("Right Container").GetComponent<UIWidget>();
        BottomContainer = transform.FindChild("Bottom Container").GetComponent<UIWidget>();
        MainContainer = transform.FindChild("Main Container").GetComponent<UIWidget>();

        // Each offset is taken from the anchor on the container's inner edge: right for left, left
        // for right, top for bottom.
        InitValueLeft = LeftContainer.rightAnchor.absolute;
        InitValueRight = RightContainer.leftAnchor.absolute;
        InitValueBottom = BottomContainer.topAnchor.absolute;
        ChargeEffect.SetActive(false);
        
        // Items are laid out left to right, each ItemDistant beyond the previous; for example,
        // ItemDistant 150 places item 3 at +450.
        int startPos = 0;
        for (int i = 0; i < ScrollItems.Length; i++)
        {
            GameObject tempObj = Instantiate(SampleScrollItem.gameObject, SampleScrollItem.transform.position, SampleScrollItem.transform.rotation) as GameObject;
            GUIShowCaseEquipmentScrollItem scrollItem = tempObj.GetComponent<GUIShowCaseEquipmentScrollItem>();
            scrollItem.gameObject.SetActive(true);
            scrollItem.transform.SetParent(SampleScrollItem.transform.parent);
            scrollItem.transform.localScale = SampleScrollItem.transform.localScale;
            scrollItem.transform.localPosition = SampleScrollItem.transform.localPosition + new Vector3(startPos, 0,0);
            startPos += ItemDistant;
            ScrollItems[i] = scrollItem;
        }

        Scrolview.InvalidateBounds();
        Scrolview.ResetPosition();
        Invoke("GotoPosition", 0.1f);
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        // widgetData[0] and widgetData[1] give the first and last equipment IDs; an optional
        // widgetData[2] other than "0" picks the selected ID.
        StartEquiptIndex = int.Parse(widgetData[0]);
        EndEquiptIndex = int.Parse(widgetData[1]);
        RefreshItems();
        // Every equipment model is hidden whenever new data arrives.
        foreach (GameObject go in EquipmentModels)
        {
            go.gameObject.SetActive(false);
        }
        ClientExtraInfo ei = Manager.Client.ExtraInfo[0];
        // Without an explicit choice, the previous selection is kept while it stays in range;
        // otherwise equipped slot 1, then slot 2, then the first ID is used. For example, range
        // 4–8, previous 2 and slot 1 holding 6 select 6.
        if (widgetData.Length > 2 && widgetData[2] != "0")
            CurrentEquiptIndex = int.Parse(widgetData[2]);
        else if (StartEquiptIndex > CurrentEquiptIndex || CurrentEquiptIndex > EndEquiptIndex)
        {
            if (StartEquiptIndex <= ei.EquiptSlot1 && ei.EquiptSlot1 <= EndEquiptIndex)
                CurrentEquiptIndex = ei.EquiptSlot1;
            else if (StartEquiptIndex <= ei.EquiptSlot2 && ei.EquiptSlot2 <= EndEquiptIndex)
                CurrentEquiptIndex = ei.EquiptSlot2;
            else
                CurrentEquiptIndex = StartEquiptIndex;
        }
        // Converts the ID to a strip position; a range starting at 4 with ID 6 marks
        // ScrollItems[2].
        ScrollItems[CurrentEquiptIndex - StartEquiptIndex].IsSelected = true;
        Scrolview.InvalidateBounds();
        Scrolview.ResetPosition();
        Invoke("GotoPosition", 0.1f);
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
        if (ScrollItems == null)
            return;
        foreach (GUIShowCaseEquipmentScrollItem item in ScrollItems)
        {
            // Only active items are checked, and the last selected one found sets
            // CurrentEquiptIndex.
            if (item.gameObject.activeInHierarchy)
            {
                item.UpgadteGUI();
                if (item.IsSelected)
                    CurrentEquiptIndex = item.EquiptID;
            }
        }

        // The condition is updated before it is read below.
        Manager.Session.Func_EqptUpdateCondition(CurrentEquiptIndex);
        // The client equipment array is indexed by ID minus 1, while the database table is indexed
        // by the ID itself.
        ClientEquipment e = Manager.Client.Equipments[CurrentEquiptIndex - 1];
        Database.EquiptData ed = Database.Equipments[CurrentEquiptIndex];
        int last = e.Level >= ed.UpgradeCost.Length - 1 ? e.Level : e.Level + 1;
        
        lblName.text = ed.Name;
        lblProp1Name.text = GUIControl.PersianFix(ed.Prop1Name);
        lblProp2Name.text = GUIControl.PersianFix(ed.Prop2Name);
        lblProp3Name.text = GUIControl.PersianFix(ed.Prop3Name);
        Stars.StarCount = e.Level;

        // Chooses which stats entry to show: the current level by default, level+1 for a Ready
        // item not yet bought, and level-1 while upgrading.
        int showedLevel = e.Level;
        if (e.Condition == ClientItemCondition.NotUnlocked)
        {
            icnLock.gameObject.SetActive(true);
            btnEquipt.isEnabled = false;
            lblBuy.gameObject.SetActive(true);
            lblUpgrade.gameObject.SetActive(false);
            lblHurryTime.gameObject.SetActive(false);
            lblHurryGoldAmnt.gameObject.SetActive(false);
        }
        else if (e.Condition == ClientItemCondition.Ready)
        {
            icnLock.gameObject.SetActive(false);
            // Level 0 means not yet bought, so equip is disabled and the buy label replaces the
            // upgrade label.
            if (e.Level <= 0)
                btnEquipt.isEnabled = false;
            else
                btnEquipt.isEnabled = true;
            if (e.Level <= 0)
            {
                lblBuy.gameObject.SetActive(true);
                lblUpgrade.gameObject.SetActive(false);
                showedLevel = e.Level + 1;
            }
            else
            {
                lblBuy.gameObject.SetActive(false);
                lblUpgrade.gameObject.SetActive(true);
            }
            lblHurryTime.gameObject.SetActive(false);
            lblHurryGoldAmnt.gameObject.SetActive(false);
        }
        else if(e.Condition == ClientItemCondition.Upgrading)
        {
            icnLock.gameObject.SetActive(false);
            btnEquipt.isEnabled = true;
            lblBuy.gameObject.SetActive(false);
            lblUpgrade.gameObject.SetActive(false);
            lblHurryTime.gameObject.SetActive(true);
            lblHurryGoldAmnt.gameObject.SetActive(true);
            // The remaining time is LastTime minus the rough current time, and Database.TimeToGold
            // turns it into the gold price shown.
            int remainingTime = e.LastTime - Manager.CurrentTimeRough;
            lblHurryTime.text = GUIControl.TimeToString(remainingTime, string.Empty);
            lblHurryGoldAmnt.text = Database.TimeToGold(remainingTime).ToString();
            showedLevel = e.Level - 1;
        }
        #region Properties Bar
        
        // An empty property name hides its bar. The bar is the level's value over the array's last
        // entry; for example, Prop1 {10, 20, 40} at showedLevel 1 shows 20 and fills 0.5.
        if (ed.Prop1Name != string.Empty)
        {
            prgProp1.gameObject.SetActive(true);
            float maxProp1 = ed.Prop1[ed.Prop1.Length - 1];
            lblProp1.text = ed.Prop1[showedLevel].ToString();
            prgProp1.value = ed.Prop1[showedLevel] / maxProp1;
        }
        else
            prgProp1.gameObject.SetActive(false);
        if (ed.Prop2Name != string.Empty)
        {
            prgProp2.gameObject.SetActive(true);
            float maxProp2 = ed.Prop2[ed.Prop2.Length - 1];
            lblProp2.text = ed.Prop2[showedLevel].ToString();
            prgProp2.value = ed.Prop2[showedLevel] / maxProp2;
        }
        else
            prgProp2.gameObject.SetActive(false);
        if (ed.Prop3Name != string.Empty)
        {
            prgProp3.gameObject.SetActive(true);
            float maxProp3 = ed.Prop3[ed.Prop3.Length - 1];
            lblProp3.text = ed.Prop3[showedLevel].ToString();
            prgProp3.value = ed.Prop3[showedLevel] / maxProp3;
        }
        else
            prgProp3.gameObject.SetActive(false);
        #endregion Properties Bar
        #region Ammo
        lblAmmo.gameObject.SetActive(true);
        btnBuyAmmo.gameObject.SetActive(true);
        // Kevlar hides both ammo controls; other items hide only the buy button when they are
        // unbought or locked.
        if(CurrentEquiptIndex == (int)EquiptID.Kevlar)
        {
            btnBuyAmmo.gameObject.SetActive(false);
            lblAmmo.gameObject.SetActive(false);
        }
        else if (e.Level == 0 || e.Condition == ClientItemCondition.NotUnlocked)
        {
            btnBuyAmmo.gameObject.SetActive(false);
        }
        // Colour thresholds depend on MinCountPerBuy; with 5, counts above 10 are normal, 1–10 are
        // low and 0 is empty.
        if (e.Count > 2 * ed.MinCountPerBuy)
            lblAmmo.color = colNormalAmmo;
        else if (e.Count > 0)
            lblAmmo.color = colLowAmmo;
        else
            lblAmmo.color = colNoAmmo;
        lblAmmo.text = string.Format("{0:N0}", e.Count);
        #endregion Ammo

        // For Kevlar, the charge button replaces equip and the first bar shows the current charge
        // instead of a level stat.
        if (CurrentEquiptIndex == (int)EquiptID.Kevlar)
        {
            btnCharge.gameObject.SetActive(true);
            btnEquipt.gameObject.SetActive(false);
            lblProp1.color = colOrange;
            sprProp1Foreground.color = colOrange;
            prgProp1.value = Manager.Client.ExtraInfo[0].KevlarPercent / 100f;
            // The label is the charge fraction times Prop2 at the current level; for example, 40
            // percent with Prop2 250 shows 100.
            lblProp1.text = string.Format("{0:N0}", prgProp1.value * ed.Prop2[e.Level]);

            // At 100 percent or more, charging is disabled and the charge label replaces the cost.
            if (Manager.Client.ExtraInfo[0].KevlarPercent >= 100)
            {
                btnCharge.isEnabled = false;
                lblChargeCost.gameObject.SetActive(false);
                lblCharge.gameObject.SetActive(true);
            }
            else
            {
                btnCharge.isEnabled = true;
                lblChargeCost.gameObject.SetActive(true);
                lblCharge.gameObject.SetActive(false);
                Database.EquiptData kevlarData = Database.Equipments[(int)EquiptID.Kevlar];
                // Prop3 at Equipments[0]'s level is scaled by the missing percent, with a minimum
                // of 1. For example, Prop3 50 at 40 percent costs 50*60*0.01 = 30, and Prop3 20 at
                // 99 percent rounds 0.2 to 0, which is raised to 1.
                int cost = Math.Max(Mathf.RoundToInt(kevlarData.Prop3[Manager.Client.Equipments[0].Level] * (100 - Manager.Client.ExtraInfo[0].KevlarPercent) * 0.01f), 1);
                lblChargeCost.text = string.Format("{0:N0}", cost);
            }
        }
        else
        {
            lblProp1.color = colBlue;
            sprProp1Foreground.color = colBlue;
            btnCharge.gameObject.SetActive(false);
            btnEquipt.gameObject.SetActive(true);
        }
    }

    private void RefreshItems()
    {
        // Hides all items and then activates End-Start+1 of them; a range of 4–8 activates five
        // items initialized with IDs 4 to 8.
        foreach (GUIShowCaseEquipmentScrollItem item in ScrollItems)
        {
            item.gameObject.SetActive(false);
        }
        for (int i = 0; i <= EndEquiptIndex - StartEquiptIndex; i++)
        {
            ScrollItems[i].gameObject.SetActive(true);
            ScrollItems[i].Initialize(i + StartEquiptIndex);
        }
    }

    public void DeselectAll()
    {
        // Only active items are cleared; inactive ones keep their flag.
        foreach (GUIShowCaseEquipmentScrollItem item in ScrollItems)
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

    public void btnCharge_Clicked()
    {
        if (CurrentEquiptIndex == (int)EquiptID.Kevlar)
        {
            // The charge request goes out only for Kevlar, but the redraw and effect restart run
            // for any item.
            Manager.Session.SendRequest_EqptChrgKvlr();
        }
        UpdateGUIInfo();
        // Turning the effect off and then on restarts it even when it is already active.
        ChargeEffect.SetActive(false);
        ChargeEffect.SetActive(true);
    }

    public void btnEquipmentUpgrade_Clicked()
    {
        // The selection is read again because it may have changed since the last refresh.
        foreach (GUIShowCaseEquipmentScrollItem item in ScrollItems)
        {
            if (item.IsSelected)
                CurrentEquiptIndex = item.EquiptID;
        }
        Manager.Session.Func_EqptUpdateCondition(CurrentEquiptIndex);
        ClientEquipment e = Manager.Client.Equipments[CurrentEquiptIndex - 1];
        Database.EquiptData ed = Database.Equipments[CurrentEquiptIndex];

        if (e.Condition == ClientItemCondition.NotUnlocked)
        {
            GUIControl.Me.ShowToast(string.Format(strLockMessage, GUIControl.PersianFix(Database.Regiondata.LevelNames[ed.UnlockRegionLevel])), 1f);
        }
        else if (e.Condition == ClientItemCondition.Ready)
        {
            // The next level's entry is a region number: Regions is read at that number minus 1
            // and LevelNames at the number itself. A next level at or past the array's end shows
            // the final-level toast.
            if (e.Level + 1 >= ed.MaxUpgradeRegionLevels.Length)
            {
                GUIControl.Me.ShowToast(strLastEquiptLevelOfAll, 1f);
            }
            else if (Manager.Client.Regions[ed.MaxUpgradeRegionLevels[e.Level + 1] - 1].Condition != ClientItemCondition.Ready)
            {
                GUIControl.Me.ShowToast(string.Format(strLastWeaponLevel, GUIControl.PersianFix(Database.Regiondata.LevelNames[ed.MaxUpgradeRegionLevels[e.Level + 1]])), 1f);
            }
            else if (e.Level == 0)
            {
                // The popup data is "ID#title"; level 0 gets the buy title and higher levels the
                // upgrade title.
                GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.EquiptUpgrade, string.Format("{0}#{1}", CurrentEquiptIndex, "خرید تجهیز"));
            }
            else
            {
                GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.EquiptUpgrade, string.Format("{0}#{1}", CurrentEquiptIndex, "ارتقا تجهیز"));
            }
        }
        else if (e.Condition == ClientItemCondition.Upgrading)
        {
            int remainingTime = e.LastTime - Manager.CurrentTimeRough;
            // The hurry confirmation passes title, content, gold cost, the action key
            // "EquiptHurry" and the ID, separated by '#'.
            GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.SureToSpendGold, string.Format("{0}#{1}#{2}#{3}#{4}", strHurryMessageTitle, strHurryMessageContent, Database.TimeToGold(remainingTime), "EquiptHurry", CurrentEquiptIndex));
        }
        UpdateGUIInfo();
    }

    /// <summary>
    /// Stores the selected ID that btnSlot1_Clicked and btnSlot2_Clicked use after the SelectSlot
    /// popup.
    /// </summary>
    public void btnEquipt_Clicked()
    {
        foreach (GUIShowCaseEquipmentScrollItem item in ScrollItems)
        {
            if (item.IsSelected)
                CurrentEquiptIndex = item.EquiptID;
        }
        GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.SelectSlot, "Equipment");
    }

    public void btnSlot1_Clicked()
    {
        // GoBack runs before the equip request for slot 1 is sent and the panel is redrawn.
        GUIControl.Me.GoBack();
        Manager.Session.SendRequest_EqptEquipt(CurrentEquiptIndex, 1);
        UpdateGUIInfo();
    }

    public void btnSlot2_Clicked()
    {
        GUIControl.Me.GoBack();
        Manager.Session.SendRequest_EqptEquipt(CurrentEquiptIndex, 2);
        UpdateGUIInfo();
    }

    public void btnBuyAmmo_Clicked()
    {
        GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.BuyAmmo, string.Format("Equipment#{0}", CurrentEquiptIndex));
    }

    private void Update()
    {
        base.Update();
        // While ShowQueue has entries, the scroll bar is pinned to its start every frame.
        if (ShowQueue.Count > 0)
            GotoPosition();

        // For example, InitValueLeft 300 at ShowPercent 0.5 gives the left anchor -150 and the
        // right anchor 150.
        LeftContainer.leftAnchor.absolute = (int)(InitValueLeft * (ShowPercent - 1));
        LeftContainer.rightAnchor.absolute = (int)(InitValueLeft * (ShowPercent));

        RightContainer.leftAnchor.absolute = (int)(InitValueRight * (ShowPercent));
        RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1));

        BottomContainer.bottomAnchor.absolute = (int)(InitValueBottom * (ShowPercent - 1));
        BottomContainer.topAnchor.absolute = (int)(InitValueBottom * (ShowPercent));

        MainContainer.alpha = ShowPercent;

        if (UpdateOnSecond)
            UpdateGUIInfo();
    }
}
