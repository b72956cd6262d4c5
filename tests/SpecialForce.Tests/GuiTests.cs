/*
 * Drives the game's GUI end to end through TestGame. Each test boots a new account to Home, moves
 * between sections and popups through GUIControl.Me, and presses buttons either by name or by
 * calling their handlers. It then checks the client's money, gold, levels and the labels shown.
 * The helpers chain: Go and Popup ask GUIControl to show a widget and Open waits for it to settle,
 * IsOpen runs frames before reading whether a widget is active, and ToShop expects a toast
 * followed by the gold shop. The tests share the "Network" collection, so xUnit runs them one
 * after another, and Dispose stops the game after each one.
 */
using System;
using ServerClientCommon;
using UnityEngine;
using Xunit;
using SECTION = GUIControl.SECTION;
using POPUP = GUIControl.POPUP;

[Collection("Network")]
public class GuiTests : IDisposable
{
    /// <summary>
    /// Reads GUIControl.Me on every access, so it follows whichever instance is current rather than
    /// one captured before a boot.
    /// </summary>
    static GUIControl Gui { get { return GUIControl.Me; } }

    /// <summary>
    /// xUnit calls this after each test, so every test starts from its own Boot and no running game
    /// carries over into the next.
    /// </summary>
    public void Dispose()
    {
        TestGame.Stop();
    }

    // a new account, at Home
    static void Home()
    {
        TestGame.Boot();
        // CurrentSection can be null before the GUI sets its first section, so the null check has
        // to come before reading Section.
        Assert.True(TestGame.RunUntil(() => GUIControl.CurrentSection != null && GUIControl.CurrentSection.Section == SECTION.Home, 60));
    }

    // shown: a widget not yet hidden once reads as shown until its first frames
    static void Open(MenuWidget widget)
    {
        TestGame.RunUntil(() => false, 0.2f);
        // Both conditions are needed: a widget can be active while still animating in, and
        // ShowPercent above 0.99 means the show is essentially finished, so later taps land on a
        // settled widget.
        Assert.True(TestGame.RunUntil(() => widget.gameObject.activeInHierarchy && widget.ShowPercent > 0.99f, 5));
    }

    static void Go(SECTION section, string data = "")
    {
        Gui.GoToSection(section, data);
        // CurrentSection is read right after GoToSection, which relies on the switch happening at
        // once; otherwise Open would wait on the previous section's widget.
        Open(GUIControl.CurrentSection.SectionWidget);
    }

    /// <summary>
    /// The widget is passed in because ShowPopupMessage only takes a POPUP value and its data
    /// string, so the caller has to say which MenuWidget to wait on.
    /// </summary>
    static void Popup(POPUP popup, string data, MenuWidget widget)
    {
        Gui.ShowPopupMessage(popup, data);
        Open(widget);
    }

    static bool IsOpen(MenuWidget widget)
    {
        // Frames run for a fixed time before the check, so a popup that is still closing has time
        // to deactivate and does not read as open.
        TestGame.RunUntil(() => false, 1);
        return widget.gameObject.activeInHierarchy;
    }

    static void Toast(string text)
    {
        // Both visibility and the exact text must match, so a toast still showing an earlier
        // message does not pass; the tests set each widget's message string beforehand so the text
        // is known.
        Assert.True(TestGame.RunUntil(() => Gui.lblToast.gameObject.activeSelf && Gui.lblToast.text == text, 10));
    }

    // the "not enough" path: a toast, then the shop
    static void ToShop(string toast)
    {
        Toast(toast);
        // IsOpen waits before reading, which gives the BuyGold popup time to open after the toast.
        Assert.True(IsOpen(Gui.BuyGold));
    }

    [Fact]
    public void TopBarShowsGoldAndEnergy()
    {
        Home();
        // The label is compared with StartGold's ToString, so this relies on a new account holding
        // exactly the starting gold.
        Assert.True(TestGame.RunUntil(() => Gui.TopWidget.gameObject.activeInHierarchy && Gui.lblGold.text == Database.StartGold.ToString(), 2));
        int capacity = Database.EnergyCapacity(Manager.Client.XP);
        // The energy bar's fill is the current amount divided by the capacity for the player's XP;
        // since a new account is full, amount equals capacity and the fill should be 1.
        Assert.Equal((float)Manager.Session.Func_EnergyCurrentAmount() / capacity, Gui.TopWidget.prgEnergy.fillAmount);
        TestGame.Tap("btnEnergy");  // full: nothing to fill
        Assert.False(IsOpen(Gui.FillEnergy));
    }

    [Fact]
    public void SoldierBoughtThroughUpgradePopup()
    {
        Home();
        Go(SECTION.HeadQuarter);
        // The number after the last '#' picks the bot; the asserts show that bot 1 is stored at
        // Strikers[0] but priced from StrikerBots[1], so the client's arrays are zero-based while
        // the database entries are one-based.
        Gui.GoToSubSection(GUIControl.SUBSECTION.BotEquipments, "a#b#c#1");
        Open(Gui.StrikerBotEquipts);
        TestGame.Tap("btnBuy");
        Open(Gui.StrikerBotUpgrade);
        TestGame.Tap("btnBotUpgradeFinal");
        Assert.Equal(1, Manager.Client.Strikers[0].RankLvl);
        // Rank 1 is paid from UpCostR[0], which is taken off StartMoney.
        Assert.Equal(Database.StartMoney - Database.StrikerBots[1].UpCostR[0], Manager.Client.Money);

        // The message is set before money is zeroed so that ToShop can match an exact toast when
        // the second bot's purchase is refused.
        Gui.StrikerBotUpgrade.strNotEnoughMoney = "no money";
        Manager.Client.Money = 0;
        Gui.GoToSubSection(GUIControl.SUBSECTION.BotEquipments, "a#b#c#2");
        Open(Gui.StrikerBotEquipts);
        TestGame.Tap("btnBuy");
        Open(Gui.StrikerBotUpgrade);
        TestGame.Tap("btnBotUpgradeFinal");
        ToShop("no money");
        // The refused purchase leaves the second bot, at Strikers[1], at rank 0.
        Assert.Equal(0, Manager.Client.Strikers[1].RankLvl);
    }

    [Fact]
    public void WeaponBoughtThenUpgradeNeedsMoney()
    {
        Home();
        // "#2" picks weapon 2, which is stored at Weapons[1] and priced from Database.Weapons[2],
        // the same offset as the bots.
        Go(SECTION.Pistol, "#2");
        Gui.WeaponShowcase.btnWeaponUpgrade_Clicked();
        Assert.Equal(1, Manager.Client.Weapons[1].Level);
        // Buying weapon 2 costs UpgradeCost[1], which is the price of level 1.
        Assert.Equal(Database.StartMoney - Database.Weapons[2].UpgradeCost[1], Manager.Client.Money);

        Gui.WeaponShowcase.strNotEnoughMoney = "no money";
        // Money is not zeroed here: what remains after the purchase is too little for the next
        // level, so the click leads to the shop and the level stays 1.
        Gui.WeaponShowcase.btnWeaponUpgrade_Clicked();
        ToShop("no money");
        Assert.Equal(1, Manager.Client.Weapons[1].Level);
    }

    [Fact]
    public void EquipmentBoughtFreeThenUpgradeNeedsGold()
    {
        Home();
        // "#2" again means item 2, stored at Equipments[1].
        Go(SECTION.Equipts, "#2");
        TestGame.RunUntil(() => false, 0.5f);
        Gui.EquiptShowcase.btnEquipmentUpgrade_Clicked();
        Open(Gui.EquiptUpgrade);
        Gui.EquiptUpgrade.btnUpgradeFinal_Click();
        // Level 1 takes no gold: the top-bar check further on expects only UpgradeCost[2] to have
        // been taken from StartGold.
        Assert.Equal(1, Manager.Client.Equipments[1].Level);

        Gui.EquiptUpgrade.strNotEnoughMoney = "no gold";
        // Gold, not money, is zeroed here, since the equipment's next level is paid in gold.
        Manager.Client.Gold = 0;
        Gui.EquiptShowcase.btnEquipmentUpgrade_Clicked();
        Open(Gui.EquiptUpgrade);
        Gui.EquiptUpgrade.btnUpgradeFinal_Click();
        ToShop("no gold");
        Assert.Equal(1, Manager.Client.Equipments[1].Level);

        // GoBack closes the shop popup that ToShop left open, and gold is then restored so that
        // the level-2 upgrade can go through.
        Gui.GoBack();
        Manager.Client.Gold = Database.StartGold;
        Gui.EquiptShowcase.btnEquipmentUpgrade_Clicked();
        Open(Gui.EquiptUpgrade);
        Gui.EquiptUpgrade.btnUpgradeFinal_Click();  // the top bar shows the gold left
        // The check reads the label, not Client.Gold, to show that the top bar updates right after
        // the click: StartGold minus UpgradeCost[2].
        Assert.Equal((Database.StartGold - Database.Equipments[2].UpgradeCost[2]).ToString(), Gui.lblGold.text);
    }

    [Fact]
    public void WeaponAmmoCostsMoney()
    {
        Home();
        Go(SECTION.Pistol, "#1");
        // Ammo is read before buying so the check is relative: one purchase for weapon 1
        // (Weapons[0]) adds MinAmmoPerBuy and costs AmmoCost.
        uint ammo = Manager.Client.Weapons[0].Ammo;
        Gui.WeaponShowcase.btnBuyAmmo_Clicked();
        Open(Gui.BuyAmmo);
        Gui.BuyAmmo.btnBuyWeaponAmmo_Clicked();
        Assert.Equal(ammo + (uint)Database.Weapons[1].MinAmmoPerBuy, Manager.Client.Weapons[0].Ammo);
        Assert.Equal(Database.StartMoney - Database.Weapons[1].AmmoCost, Manager.Client.Money);

        Gui.BuyAmmo.strNotEnoghMoney = "no money";
        Manager.Client.Money = 0;
        // The popup is shown again through ShowPopupMessage with data naming weapon 1, and its buy
        // handler must then fail on zero money.
        Popup(POPUP.BuyAmmo, "Weapon#1", Gui.BuyAmmo);
        Gui.BuyAmmo.btnBuyWeaponAmmo_Clicked();
        ToShop("no money");
    }

    [Fact]
    public void LoadoutLeadsToWeaponAndEquipsSlot()
    {
        Home();
        Go(SECTION.HeadQuarter);
        Gui.GoToSubSection(GUIControl.SUBSECTION.PlayerEquipments, string.Empty);
        Open(Gui.PlayerEquipts);
        Gui.PlayerEquipts.btnPrmWeapon_Clicked();  // slot 1 holds a rifle
        // The primary-weapon button changes the section itself, so the section is checked before
        // waiting on the showcase.
        Assert.Equal(SECTION.Rifle, GUIControl.CurrentSection.Section);
        Open(Gui.WeaponShowcase);

        Gui.WeaponShowcase.btnEquipt_Clicked();
        Open(Gui.SelectSlot);
        TestGame.Tap("btnWeapon2");
        // Choosing the second slot puts the showcased weapon, the one starting in slot 1, into
        // WeaponSlot2, and the slot picker closes.
        Assert.Equal(Database.StartWeaponSlot1, Manager.Client.ExtraInfo[0].WeaponSlot2);
        Assert.False(IsOpen(Gui.SelectSlot));
    }

    [Fact]
    public void AtmCollectUpgradeAndHurry()
    {
        Home();
        Go(SECTION.ATM);
        TestGame.Tap("btnATMCollect");
        // LastTime is compared with the rough clock minus one, which allows the rough time to tick
        // between the tap and the check.
        Assert.True(Manager.Client.ExtraInfo[0].ATM.LastTime >= Manager.CurrentTimeRough - 1);

        // Money is captured after collecting, because the collect has just added the ATM's amount.
        int money = Manager.Client.Money;
        Gui.ATM.btnATMUpgrade_clicked();
        Open(Gui.ATMUpgrade);
        Gui.ATMUpgrade.btnATMUpgradeFinal_clicked();
        Assert.Equal(2, Manager.Client.ExtraInfo[0].ATM.Level);
        // A new account's ATM is at level 1: the upgrade raises it to 2 and charges
        // UpgradeCost[2].
        Assert.Equal(money - Database.ATM.UpgradeCost[2], Manager.Client.Money);
        // A known value is planted in the label so the test can see that neither the greyed-out
        // tap nor the direct request changes it.
        Gui.ATM.lblCurrentAmount.text = "5";
        TestGame.Tap("btnATMCollect");  // greyed out while upgrading
        Manager.Session.SendRequest_ATMCollect();  // the rules refuse it: not sent, so no OutOfSync
        // A timeScale of 0 would mean the game has halted; it must stay above 0 for the whole
        // wait.
        Assert.False(TestGame.RunUntil(() => Time.timeScale == 0, 2));
        Assert.Equal("5", Gui.ATM.lblCurrentAmount.text);

        Gui.ATM.btnATMUpgrade_clicked();  // upgrading: hurry for gold
        Open(Gui.SureToSpendGold);
        TestGame.Tap("btnSpendGold");
        Assert.Equal(ClientItemCondition.Ready, Manager.Client.ExtraInfo[0].ATM.Condition);
        // The hurry price depends on the time left, so only the drop in gold is checked, along
        // with the ATM being Ready.
        Assert.True(Manager.Client.Gold < Database.StartGold);

        Gui.ATMUpgrade.strNotEnoughMoney = "no money";
        Manager.Client.Money = 0;
        // With money at 0, the next ATM upgrade has to fail and lead to the shop.
        Gui.ATM.btnATMUpgrade_clicked();
        Open(Gui.ATMUpgrade);
        Gui.ATMUpgrade.btnATMUpgradeFinal_clicked();
        ToShop("no money");
    }

    [Fact]
    public void BuyGoldFailsUnpaid()
    {
        Home();
        Popup(POPUP.BuyGold, "Gold", Gui.BuyGold);
        Gui.BuyGold.btnBuyGoldSmall_Clicked();
        // The small pack button grants nothing by itself: the popup closes, and both the stored
        // gold and its label stay at StartGold.
        Assert.False(IsOpen(Gui.BuyGold));
        Assert.Equal(Database.StartGold, Manager.Client.Gold);
        Assert.Equal(Database.StartGold.ToString(), Gui.lblGold.text);

        // a forged purchase (a token of 24 lower-case letters) is taken back with a toast
        UnityEngine.Object.FindObjectOfType<SpecialForceCurrencyEvents>().strInvalidTransaction = "forged";
        Soomla.Store.SoomlaStore.TestPurchase("SFsmallPackGold", "1", "abcdefghijklmnopqrstuvwx");
        Toast("forged");
        // Both the store's coin balance and the client's gold stay unchanged, so the forged
        // purchase is granted in neither place.
        Assert.Equal(0, Soomla.Store.StoreInventory.GetItemBalance(SpecialForceCurrencyAssets.COIN_ITEMID));
        Assert.Equal(Database.StartGold, Manager.Client.Gold);
    }

    [Fact]
    public void ExchangeGoldForMoney()
    {
        Home();
        Popup(POPUP.BuyGold, "Money", Gui.BuyGold);
        Gui.BuyGold.btnExGold2MoneySmall_Clicked();
        Open(Gui.SureToSpendGold);
        TestGame.Tap("btnSpendGold");
        Assert.Equal(Database.StartGold - Database.ExGold2MoneyItems[1], Manager.Client.Gold);
        // Exchange item 1 takes ExGold2MoneyItems[1] in gold and adds GoldToMoney of that same
        // amount in money.
        Assert.Equal(Database.StartMoney + Database.GoldToMoney(Database.ExGold2MoneyItems[1]), Manager.Client.Money);

        Gui.BuyGold.strNotEnoughGold = "no gold";
        Popup(POPUP.BuyGold, "Money", Gui.BuyGold);
        Gui.BuyGold.btnExGold2MoneyLarge_Clicked();
        // The large exchange needs more gold than remains, so only a toast shows, without the
        // shop, and gold stays at its value after the first exchange.
        Toast("no gold");
        Assert.Equal(Database.StartGold - Database.ExGold2MoneyItems[1], Manager.Client.Gold);
    }

    [Fact]
    public void FillEnergyWithGoldAndNoAd()
    {
        Home();
        // With EnergyTime set to now, no time has passed for energy to regenerate, so the current
        // amount reads 0.
        Manager.Client.ExtraInfo[0].EnergyTime = Manager.CurrentTimeRough;  // spent
        TestGame.Tap("btnEnergy");
        Open(Gui.FillEnergy);
        TapsellManager.Me.strNoAdAvailable = "no ad";
        Gui.FillEnergy.btnTapsell_Clicked();
        Toast("no ad");
        // With no ad available, the ad button only shows a toast and closes the popup, and energy
        // stays at 0.
        Assert.Equal(0, Manager.Session.Func_EnergyCurrentAmount());
        Assert.False(IsOpen(Gui.FillEnergy));

        TestGame.Tap("btnEnergy");
        Open(Gui.FillEnergy);
        Gui.FillEnergy.btnChargeAll_Clicked();
        // Charging all fills energy to the capacity for the player's XP and costs FillEnergyCost
        // in gold.
        Assert.Equal(Database.EnergyCapacity(Manager.Client.XP), Manager.Session.Func_EnergyCurrentAmount());
        Assert.Equal(Database.StartGold - Database.FillEnergyCost, Manager.Client.Gold);

        Gui.FillEnergy.strNotEnoughGold = "no gold";
        Manager.Client.Gold = 0;
        // The popup's data is the cost written as text.
        Popup(POPUP.FillEnergy, Database.FillEnergyCost.ToString(), Gui.FillEnergy);
        Gui.FillEnergy.btnChargeAll_Clicked();
        ToShop("no gold");
    }

    [Fact]
    public void ShieldBoughtForGold()
    {
        Home();
        // The Guards button sits on the territory widget, so the guards popup opens without a
        // section change.
        Gui.Terrority.btnGuards_Clicked();
        Open(Gui.Guards);
        Gui.Guards.btnBuyShield1Day_Clicked();
        Open(Gui.SureToSpendGold);
        TestGame.Tap("btnSpendGold");
        Assert.True(Manager.Client.ShieldFinishTime > Manager.CurrentTimeRough);
        // The one-day shield costs BuyShieldItems[1].GoldAmount and moves ShieldFinishTime into
        // the future.
        Assert.Equal(Database.StartGold - Database.BuyShieldItems[1].GoldAmount, Manager.Client.Gold);

        Gui.Guards.strNotEnoughGold = "no gold";
        Popup(POPUP.Guards, string.Empty, Gui.Guards);
        // After the one-day purchase, the gold left is too little for the week shield.
        Gui.Guards.btnBuyShield1Week_Clicked();
        ToShop("no gold");
    }

    [Fact]
    public void RegionDiscoveryNeedsMoneyAndSwitchReloadsBase()
    {
        Home();
        Go(SECTION.Regions);
        // Region 2 is not yet discovered, and a new account's money does not cover discovering it,
        // so activating it leads to the shop.
        SelectRegion(2);
        Gui.Regions.strNotEnoughMoney = "no money";
        Gui.Regions.btnActive_Clicked();
        ToShop("no money");

        // Regions[1] is region 2; marking it Ready turns the same button into a switch, which
        // loads the main base again before returning to Home.
        Manager.Client.Regions[1].Condition = ClientItemCondition.Ready;
        SelectRegion(2);
        Gui.Regions.btnActive_Clicked();
        Assert.Equal(SECTION.LoadMainBase, GUIControl.CurrentSection.Section);
        Assert.Equal(2, Manager.Client.RegionID);
        Assert.True(TestGame.RunUntil(() => GUIControl.CurrentSection.Section == SECTION.Home, 30));
    }

    static void SelectRegion(int regionID)
    {
        // Every active scroll item whose RegionID matches is clicked; if none matches, nothing
        // happens and the asserts that follow catch it.
        foreach (GUIRegionsScrollItem item in UnityEngine.Object.FindObjectsOfType<GUIRegionsScrollItem>())
        {
            if (item.gameObject.activeInHierarchy && item.RegionID == regionID)
                item.btnRegionScrollItem_Clicked();
        }
    }

    [Fact]
    public void SettingsSwitchesAreKept()
    {
        Home();
        Go(SECTION.Setting);
        TestGame.Tap("btnAudio");
        Assert.Equal(0f, AudioListener.volume);
        // Each switch is checked through PlayerPrefs as well as its live setting, which is what
        // lets it last past a restart.
        Assert.Equal(0, PlayerPrefs.GetInt("Audio"));
        TestGame.Tap("btnAutoTrigger");
        Assert.False(Manager.AutoTrigger);
        Assert.True(TouchPad.Tap("btnGraphic", 1, -1));  // the finger on the switch's left: low
        Assert.Equal(1, PlayerPrefs.GetInt("Graphic"));
        // Tapping the switch's right side gives level 3, so the two taps show that the tap's
        // position picks the value: 1 on the left, 3 on the right.
        Assert.True(TouchPad.Tap("btnGraphic", 1, 1));
        Assert.Equal(3, PlayerPrefs.GetInt("Graphic"));
    }

    [Fact]
    public void GooglePlaySyncFailsWithoutSignIn()
    {
        Home();
        Go(SECTION.Setting);
        Gui.GooglePlaySync.strUnableToLoad = "unable";
        Gui.Setting.btnGooglePlay_Clicked();
        Toast("unable");
        // Without a signed-in account, the sync shows a toast, its widget stays inactive, and the
        // "GoogleSynced" key stays empty.
        Assert.False(Gui.GooglePlaySync.gameObject.activeSelf);
        Assert.True(string.IsNullOrEmpty(Soomla.KeyValueStorage.GetValue("GoogleSynced")));
    }

    // a new player's tutorial, as the GUI scene holds it: the greeting, the name step, which sends a name only, the search,
    // the opponent's base and the strike's steps
    [Fact]
    public void TutorialGreetsTakesTheNameAndLeadsTheStrike()
    {
        Home();
        GUITutorial tutorial = Manager.Me.Tutotial;
        Assert.True(tutorial.Steps[tutorial.GreetingFirstStep].gameObject.activeInHierarchy);
        TestGame.Tap(tutorial.Steps[tutorial.GreetingFirstStep].name);
        // The name step is found by its type, not by index, so the test does not depend on where
        // it sits in Steps.
        GUITutStepUserName step = (GUITutStepUserName)Array.Find(tutorial.Steps, s => s is GUITutStepUserName);
        Assert.True(TestGame.RunUntil(() => step.gameObject.activeInHierarchy, 1));
        // The "Tut" key stores the step as a number: it must be unchanged after an empty name and
        // one higher after a valid one.
        string tut = Soomla.KeyValueStorage.GetValue("Tut");

        // A short wait lets the step finish appearing before OK is tapped.
        TestGame.RunUntil(() => false, 0.2f);
        TestGame.Tap("btnOK");  // no name yet: refused
        TestGame.RunUntil(() => false, 1);
        Assert.Equal(tut, Soomla.KeyValueStorage.GetValue("Tut"));
        Assert.True(TouchPad.Type("lblInput", "Reza"));
        TestGame.RunUntil(() => false, 0.2f);
        TestGame.Tap("btnOK");
        Assert.True(TestGame.RunUntil(() => Soomla.KeyValueStorage.GetValue("Tut") == (int.Parse(tut) + 1).ToString(), 5));
        // Name is a fixed char array padded with '\0', so the trailing zeros are trimmed before
        // comparing.
        Assert.Equal("Reza", new string(Manager.Client.Name).TrimEnd('\0'));

        // the search; on the opponent's base the tutorial's own tap picks an attack point on the map
        Assert.True(TestGame.RunUntil(() => tutorial.Steps[2].gameObject.activeInHierarchy, 5));
        TestGame.RunUntil(() => false, 1);
        TestGame.Tap(tutorial.Steps[2].name);
        Assert.True(TestGame.RunUntil(() => tutorial.Steps[3].gameObject.activeInHierarchy, 30));
        TestGame.RunUntil(() => false, 1);
        TestGame.Tap(tutorial.Steps[3].name);
        Assert.True(TestGame.RunUntil(() => Manager.GameMode == Manager.GameMODE.Strike, 40));
        Vector3 at = PlayerAssets.Me.playerObj.transform.position;
        // The player's position must fall inside the LOS plane's rectangle, compared in x and z.
        Assert.True(LevelManager.Me.LOSPlane.RealRect.Contains(new Vector2(at.x, at.z)));

        // the strike's steps: a terrorist, the bomb, the safe; each goes on when its target is done
        Assert.Equal(tutorial.AttackFirstStep, tutorial.Step);
        // Every active tower's terrorist gets damage far beyond any health, which is the target
        // the first strike step waits for.
        foreach (DefendTower tower in Manager.DefendTowers)
        {
            if (tower.gameObject.activeInHierarchy)
                tower.TerroristBot.ApplyDamage(1e6f, false, null, PlayerAssets.Me.FPSCamera.transform, at, BotBodyPart.BodyMaterial.Flesh);
        }
        // For each of the next two steps, the player is moved onto the matching special tower, and
        // the step number must rise by one each time.
        for (int i = 0; i < 2; i++)
        {
            Assert.True(TestGame.RunUntil(() => tutorial.Step == tutorial.AttackFirstStep + 1 + i, 10));
            PlayerAssets.Me.playerObj.transform.position = Manager.SpecialTowers[i].transform.position;
        }
        Assert.True(TestGame.RunUntil(() => tutorial.Step == tutorial.AttackFirstStep + 3, 10));
    }

    [Fact]
    public void LevelAndLeagueUpCelebrated()
    {
        Home();
        Manager.Client.XP = Database.LevelToXP(3);
        // With false passed at level 3 no effect shows; with true passed, level 4 together with
        // league 1's minimum trophies activates both the level and the rank effects.
        Gui.UpdateGUIXP(false);
        Assert.False(Gui.LevelUpEffect.gameObject.activeSelf);
        Manager.Client.XP = Database.LevelToXP(4);
        Manager.Client.Trophy = Database.Leagues[1].MinTrophy;
        Gui.UpdateGUIXP(true);
        Assert.Equal("4", Gui.lblPlayerLevel.text);
        Assert.True(Gui.LevelUpEffect.gameObject.activeSelf);
        Assert.True(Gui.RankUpEffect.gameObject.activeSelf);
    }

    [Fact]
    public void NavigationPopupsCloseBeforeSectionsAndBackKeyExitsAtHome()
    {
        Home();
        Go(SECTION.Pistol, "#2");
        Popup(POPUP.BuyGold, "Gold", Gui.BuyGold);
        // shown again before it has opened: it ends open with the last data
        Gui.ShowPopupMessage(POPUP.SureToSpendGold, "s#c#1#ATMHurry");
        // The title is the first '#' field of the data, so the "t" from this call must replace the
        // "s" from the call before it.
        Popup(POPUP.SureToSpendGold, "t#c#1#ATMHurry", Gui.SureToSpendGold);
        Assert.True(TestGame.RunUntil(() => Gui.SureToSpendGold.lblTitle.text == "t" && Gui.SureToSpendGold.ShowPercent > 0.99f, 5));
        // GoBack closes popups one at a time, newest first, and only then walks the section
        // history: Pistol back to Equipments, then Home.
        Gui.GoBack();
        Assert.False(IsOpen(Gui.SureToSpendGold));
        Assert.True(Gui.BuyGold.gameObject.activeInHierarchy);
        Gui.GoBack();
        Assert.False(IsOpen(Gui.BuyGold));
        Assert.Equal(SECTION.Pistol, GUIControl.CurrentSection.Section);
        Gui.GoBack();
        Assert.Equal(SECTION.Equipments, GUIControl.CurrentSection.Section);
        Gui.GoBack();
        Assert.Equal(SECTION.Home, GUIControl.CurrentSection.Section);
        // At Home, Escape opens the exit popup and leaves the section unchanged.
        Input.PressKey(KeyCode.Escape);
        Assert.True(IsOpen(Gui.Exit));
        Assert.Equal(SECTION.Home, GUIControl.CurrentSection.Section);
    }

    [Fact]
    public void PersianFixShapesJoinsAndReversesKeepingLatinAndLength()
    {
        Assert.Equal("\uFEE1\uFE8E\uFEE0\uFEB3", GUIControl.PersianFix("سلام"));
        Assert.Equal("12 \uFEA2\uFEC4\uFEB3", GUIControl.PersianFix("سطح 12"));
        // Text made only of Latin letters comes back unchanged, and a line break keeps its place
        // between the shaped parts.
        Assert.Equal("Ali Reza", GUIControl.PersianFix("Ali Reza"));
        Assert.Equal("\uFB8F\uFBFE\n\uFE8D", GUIControl.PersianFix("یک\nا"));
        Assert.Equal(2, GUIControl.PersianFix("لا").Length);  // no lam-alef ligature: names keep their length
        // Null gives an empty string rather than an exception.
        Assert.Equal(string.Empty, GUIControl.PersianFix(null));
    }

    [Fact]
    public void TimeToStringShowsTwoLargestUnits()
    {
        // Zero seconds shows the given word passed through PersianFix, and negative seconds give
        // an empty string.
        Assert.Equal(GUIControl.PersianFix("فوری"), GUIControl.TimeToString(0, "فوری"));
        Assert.Equal(string.Empty, GUIControl.TimeToString(-5));
        // 3661 seconds is 1 hour, 1 minute and 1 second; only the two largest units show, so the
        // second is dropped.
        Assert.Equal(GUIControl.PersianFix("1 ساعت و 1 دقیقه"), GUIControl.TimeToString(3661));
        // 2*86400+30 is 2 days and 30 seconds; the result shows days only, since the seconds are
        // not among the two largest units.
        Assert.Equal(GUIControl.PersianFix("2 روز"), GUIControl.TimeToString(2 * 86400 + 30));
        // The English form is mm:ss with two-digit minutes under an hour (65 gives 01:05) and
        // h:mm:ss from an hour up (3605 gives 1:00:05).
        Assert.Equal("01:05", GUIControl.TimeToStringEn(65, string.Empty));
        Assert.Equal("1:00:05", GUIControl.TimeToStringEn(3605, string.Empty));
    }
}
