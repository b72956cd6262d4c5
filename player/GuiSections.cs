using System.Collections.Generic;
using ServerClientCommon;
using UnityEngine;
using SECTION = GUIControl.SECTION;
using CAMERA = SectionStruct.CAMERA;

// The GUI scene's section table as the scene held it: each section's widget, bottom button, back section,
// camera and serialized data; the sub-sections, the popups, and the buttons that the scene wired to them.
public static class GuiSections
{
    public static void Fill(GUIControl gui)
    {
        Widgets(gui);
        Transform bottom = gui.BottomWidget.transform;
        Transform home = gui.Terrority.transform;
        Transform equipments = gui.Equipments.transform;

        gui.Sections = new SectionStruct[]
        {
            Section(SECTION.SplashScreen, gui.SplashScreen, SECTION.SplashScreen, CAMERA.None, string.Empty, null, true),
            Section(SECTION.Home, gui.Terrority, SECTION.Home, CAMERA.Level, string.Empty, BottomButton(bottom, SECTION.Home), false),
            Section(SECTION.EditLayout, gui.EditLayout, SECTION.Home, CAMERA.Level, string.Empty, BottomButton(bottom, SECTION.EditLayout), true),
            Section(SECTION.HeadQuarter, gui.HeadQuarter, SECTION.Home, CAMERA.Soule, string.Empty, BottomButton(bottom, SECTION.HeadQuarter), false),
            Section(SECTION.ATM, gui.ATM, SECTION.Home, CAMERA.Soule, string.Empty, null, false),
            Section(SECTION.Regions, gui.Regions, SECTION.Home, CAMERA.None, string.Empty, null, false),
            Section(SECTION.LoadMainBase, gui.LoadMainBaseScreen, SECTION.LoadMainBase, CAMERA.None, "Client", null, true),
            Section(SECTION.LoadOpponentBase, gui.LoadOppBaseScreen, SECTION.LoadOpponentBase, CAMERA.None, "Opponent", null, true),
            Section(SECTION.AttackInit, gui.Attack, SECTION.Home, CAMERA.None, string.Empty, BottomButton(bottom, SECTION.AttackInit), false),
            Section(SECTION.AttackSearch, gui.AttackSearch, SECTION.AttackSearch, CAMERA.None, string.Empty, null, true),
            Section(SECTION.OppBase, gui.OppBase, SECTION.AttackInit, CAMERA.None, string.Empty, null, true),
            Section(SECTION.StrikeBegin, gui.StrikeBegin, SECTION.StrikeBegin, CAMERA.None, "AttackOpp", null, true),
            Section(SECTION.Strike, gui.StrikeHUD, SECTION.Strike, CAMERA.None, string.Empty, null, true),
            Section(SECTION.StrikeEnd, gui.StrikeEnd, SECTION.StrikeEnd, CAMERA.None, string.Empty, null, true),
            Section(SECTION.Setting, gui.Setting, SECTION.Home, CAMERA.None, string.Empty, BottomButton(bottom, SECTION.Setting), false),
            Section(SECTION.Equipments, gui.Equipments, SECTION.Home, CAMERA.None, string.Empty, BottomButton(bottom, SECTION.Equipments), false),
            Section(SECTION.Equipts, gui.EquiptShowcase, SECTION.Equipments, CAMERA.None, "1#" + (Database.Equipments.Length - 1), null, true),
            WeaponSection(gui, SECTION.Pistol, Database.WeaponCat.Pistols),
            WeaponSection(gui, SECTION.Rifle, Database.WeaponCat.Rifles),
            WeaponSection(gui, SECTION.ShotGun, Database.WeaponCat.Shotguns),
            WeaponSection(gui, SECTION.Sniper, Database.WeaponCat.Snipers),
            WeaponSection(gui, SECTION.MachineGun, Database.WeaponCat.MachGuns),
            Section(SECTION.DefendLogs, gui.DefendLogs, SECTION.Home, CAMERA.None, string.Empty, null, false),
            Section(SECTION.Ranking, gui.Ranking, SECTION.Home, CAMERA.None, string.Empty, null, false),
            Section(SECTION.Defenders, gui.TowersShowcase, SECTION.Home, CAMERA.None, string.Empty, null, false)
        };

        gui.SubSections = new SubSectionStruct[]
        {
            SubSection(GUIControl.SUBSECTION.PlayerEquipments, gui.PlayerEquipts),
            SubSection(GUIControl.SUBSECTION.BotEquipments, gui.StrikerBotEquipts),
            SubSection(GUIControl.SUBSECTION.SinglePlayer, gui.SinglePlayerMissionInfo)
        };

        gui.Popups = new PopupStruct[]
        {
            Popup(GUIControl.POPUP.ATMUpgrade, gui.ATMUpgrade),
            Popup(GUIControl.POPUP.BuyAmmo, gui.BuyAmmo),
            Popup(GUIControl.POPUP.BuyGold, gui.BuyGold),
            Popup(GUIControl.POPUP.ChangeName, gui.ChangeName),
            Popup(GUIControl.POPUP.DailyRewardPopup, gui.DailyReward),
            Popup(GUIControl.POPUP.DefendLogPopup, gui.DefendLogPopup),
            Popup(GUIControl.POPUP.EquiptUpgrade, gui.EquiptUpgrade),
            Popup(GUIControl.POPUP.FillEnergy, gui.FillEnergy),
            Popup(GUIControl.POPUP.GooglePlayProblem, gui.GooglePlayProblem),
            Popup(GUIControl.POPUP.InviteCode, gui.InviteCode),
            Popup(GUIControl.POPUP.SelectSlot, gui.SelectSlot),
            Popup(GUIControl.POPUP.StrikerBotInfo, gui.StrikerBotInfo),
            Popup(GUIControl.POPUP.StrikerBotUpgrade, gui.StrikerBotUpgrade),
            Popup(GUIControl.POPUP.SureToAttack, gui.SureToAttack),
            Popup(GUIControl.POPUP.SureToSpendGold, gui.SureToSpendGold),
            Popup(GUIControl.POPUP.Guards, gui.Guards),
            Popup(GUIControl.POPUP.Exit, gui.Exit)
        };

        // the Home screen's and the equipment hub's section buttons
        foreach (SECTION section in new SECTION[] { SECTION.ATM, SECTION.Regions, SECTION.DefendLogs, SECTION.Ranking, SECTION.Defenders })
            SectionButton(home, section);
        foreach (SECTION section in new SECTION[] { SECTION.Equipts, SECTION.Pistol, SECTION.Rifle, SECTION.ShotGun, SECTION.Sniper, SECTION.MachineGun })
            SectionButton(equipments, section);

        // the slot buttons of SelectSlot call the showcase that opened it
        Wire(gui.SelectSlot.btnWeapon1, gui.WeaponShowcase, "btnSlot1_Clicked");
        Wire(gui.SelectSlot.btnWeapon2, gui.WeaponShowcase, "btnSlot2_Clicked");
        Wire(gui.SelectSlot.btnEquipt1, gui.EquiptShowcase, "btnSlot1_Clicked");
        Wire(gui.SelectSlot.btnEquipt2, gui.EquiptShowcase, "btnSlot2_Clicked");

        // the showcases' 3-D models, one an item, [ID - 1]
        if (gui.WeaponShowcase.weaponModels == null || gui.WeaponShowcase.weaponModels.Length == 0)
            gui.WeaponShowcase.weaponModels = Models(gui.WeaponShowcase.transform, "Weapon Model", Database.Weapons.Length - 1);
        if (gui.EquiptShowcase.EquipmentModels == null || gui.EquiptShowcase.EquipmentModels.Length == 0)
            gui.EquiptShowcase.EquipmentModels = Models(gui.EquiptShowcase.transform, "Equipment Model", Database.Equipments.Length - 1);
        if (gui.TowersShowcase.DefenderSkins == null || gui.TowersShowcase.DefenderSkins.Length == 0)
            gui.TowersShowcase.DefenderSkins = Models(gui.TowersShowcase.transform, "Defender Skin", Database.Towers.Length - 1);
    }

    // The widgets that the table names, each on a child named after its field, with the parts that its code finds
    // by name or on itself (the containers it animates, its panel, its audio sources); the scene's filler fills their fields.
    static void Widgets(GUIControl gui)
    {
        gui.SplashScreen = Make(gui.SplashScreen, gui, "SplashScreen", typeof(UIPanel));
        gui.LoadMainBaseScreen = Make(gui.LoadMainBaseScreen, gui, "LoadMainBaseScreen", typeof(UIPanel));
        gui.LoadOppBaseScreen = Make(gui.LoadOppBaseScreen, gui, "LoadOppBaseScreen", typeof(UIPanel));
        gui.BottomWidget = Make(gui.BottomWidget, gui, "BottomWidget", typeof(UIWidget));
        gui.Terrority = Make(gui.Terrority, gui, "Terrority");
        gui.EditLayout = Make(gui.EditLayout, gui, "EditLayout", "Main Container", "Top Container");
        gui.Inventory = Make(gui.Inventory, gui, "Inventory", "Bottom Container");
        gui.HeadQuarter = Make(gui.HeadQuarter, gui, "HeadQuarter", "Main Container");
        gui.PlayerEquipts = Make(gui.PlayerEquipts, gui, "PlayerEquipts", "Right Container");
        gui.StrikerBotEquipts = Make(gui.StrikerBotEquipts, gui, "StrikerBotEquipts", "Right Container");
        gui.ATM = Make(gui.ATM, gui, "ATM");
        gui.Regions = Make(gui.Regions, gui, "Regions", "Bottom Container", "Main Container", "Right Container");
        gui.Attack = Make(gui.Attack, gui, "Attack", "Back Container", "Left Container");
        gui.SinglePlayerMissionInfo = Make(gui.SinglePlayerMissionInfo, gui, "SinglePlayerMissionInfo", "Right Container");
        gui.AttackSearch = Make(gui.AttackSearch, gui, "AttackSearch", "Main Container");
        gui.OppBase = Make(gui.OppBase, gui, "OppBase", "Bottom Container", "Center Container", "Top Container");
        gui.StrikeBegin = Make(gui.StrikeBegin, gui, "StrikeBegin", "Main Container");
        gui.StrikeHUD = Make(gui.StrikeHUD, gui, "StrikeHUD", "Bottom Container", "Left Container", "Main Container", "Right Container", "Top Container",
            typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource));
        gui.StrikeEnd = Make(gui.StrikeEnd, gui, "StrikeEnd", "Main Container", typeof(AudioSource), typeof(AudioSource), typeof(AudioSource));
        gui.Setting = Make(gui.Setting, gui, "Setting", "Main Container");
        gui.Equipments = Make(gui.Equipments, gui, "Equipments");
        gui.EquiptShowcase = Make(gui.EquiptShowcase, gui, "EquiptShowcase", "Bottom Container", "Left Container", "Main Container", "Right Container");
        gui.WeaponShowcase = Make(gui.WeaponShowcase, gui, "WeaponShowcase");
        gui.TowersShowcase = Make(gui.TowersShowcase, gui, "TowersShowcase");
        gui.DefendLogs = Make(gui.DefendLogs, gui, "DefendLogs", "Main Container", "Top Container");
        gui.Ranking = Make(gui.Ranking, gui, "Ranking", "Main Container", "Top Container");
        gui.ConnectionStat = Make(gui.ConnectionStat, gui, "ConnectionStat", typeof(UIPanel));

        gui.ATMUpgrade = Make(gui.ATMUpgrade, gui, "ATMUpgrade");
        gui.BuyAmmo = Make(gui.BuyAmmo, gui, "BuyAmmo", "Center Container");
        gui.BuyGold = Make(gui.BuyGold, gui, "BuyGold", "Center Container");
        gui.ChangeName = Make(gui.ChangeName, gui, "ChangeName", "Center Container");
        gui.DailyReward = Make(gui.DailyReward, gui, "DailyReward", typeof(UIPanel));
        gui.DefendLogPopup = Make(gui.DefendLogPopup, gui, "DefendLogPopup", typeof(UIPanel));
        gui.EquiptUpgrade = Make(gui.EquiptUpgrade, gui, "EquiptUpgrade", "Center Container");
        gui.FillEnergy = Make(gui.FillEnergy, gui, "FillEnergy", "Center Container");
        gui.GooglePlayProblem = Make(gui.GooglePlayProblem, gui, "GooglePlayProblem", "Center Container");
        gui.InviteCode = Make(gui.InviteCode, gui, "InviteCode", "Center Container");
        gui.SelectSlot = Make(gui.SelectSlot, gui, "SelectSlot", "Center Container");
        gui.StrikerBotInfo = Make(gui.StrikerBotInfo, gui, "StrikerBotInfo", "Center Container");
        gui.StrikerBotUpgrade = Make(gui.StrikerBotUpgrade, gui, "StrikerBotUpgrade");
        gui.SureToAttack = Make(gui.SureToAttack, gui, "SureToAttack");
        gui.SureToSpendGold = Make(gui.SureToSpendGold, gui, "SureToSpendGold");
        gui.Guards = Make(gui.Guards, gui, "Guards", "Center Container");
        gui.Exit = Make(gui.Exit, gui, "Exit", "Center Container");

        WidgetSelectSlot slot = gui.SelectSlot;
        slot.btnWeapon1 = Make(slot.btnWeapon1, slot, "btnWeapon1");
        slot.btnWeapon2 = Make(slot.btnWeapon2, slot, "btnWeapon2");
        slot.btnEquipt1 = Make(slot.btnEquipt1, slot, "btnEquipt1");
        slot.btnEquipt2 = Make(slot.btnEquipt2, slot, "btnEquipt2");

        string tip = GUIControl.PersianFix("برای دفاع بهتر از پایگاه، نگهبان ها را ارتقا دهید");
        gui.LoadMainBaseScreen.TipOfTheDays = new string[] { tip };
        gui.LoadOppBaseScreen.TipOfTheDays = new string[] { tip };
    }

    // parts: a string is a child holding a UIWidget, a type is a component on the widget's own object
    static T Make<T>(T current, Component parent, string name, params object[] parts) where T : Component
    {
        if (current != null)
            return current;
        GameObject go = Child(parent.transform, name);
        foreach (object part in parts)
        {
            if (part is string)
                Child(go.transform, (string)part).AddComponent<UIWidget>();
            else
                go.AddComponent((System.Type)part);
        }
        return go.AddComponent<T>();
    }

    static SectionStruct Section(SECTION section, MenuWidget widget, SECTION back, CAMERA camera, string data, GUIBottomButton button, bool hideBottom)
    {
        widget.HideBottom = hideBottom;
        SectionStruct s = new SectionStruct();
        s.Section = section;
        s.Name = section.ToString();
        s.SectionWidget = widget;
        s.BackSection = back;
        s.VisibleCamera = camera;
        s.SerializedData = data;
        s.AssociatedBottomButton = button;
        return s;
    }

    // a weapon section holds the first and last weapon IDs of its category
    static SectionStruct WeaponSection(GUIControl gui, SECTION section, Database.WeaponCat category)
    {
        int first = 0, last = 0;
        for (int id = 1; id < Database.Weapons.Length; id++)
        {
            if (Database.Weapons[id].Category != category)
                continue;
            if (first == 0)
                first = id;
            last = id;
        }
        return Section(section, gui.WeaponShowcase, SECTION.Equipments, CAMERA.None, first + "#" + last, null, true);
    }

    static SubSectionStruct SubSection(GUIControl.SUBSECTION subSection, MenuWidget widget)
    {
        SubSectionStruct s = new SubSectionStruct();
        s.SubSection = subSection;
        s.Name = subSection.ToString();
        s.SubSectionWidget = widget;
        return s;
    }

    static PopupStruct Popup(GUIControl.POPUP popup, MenuWidget widget)
    {
        PopupStruct p = new PopupStruct();
        p.Popup = popup;
        p.Name = popup.ToString();
        p.PopupWidget = widget;
        return p;
    }

    // a bottom-bar button "btn<Section>", lit while its section is shown
    static GUIBottomButton BottomButton(Transform bottom, SECTION section)
    {
        GameObject go = Child(bottom, "btn" + section);
        Child(go.transform, "Color");
        Child(go.transform, "Gradient");
        GUIBottomButton button = go.AddComponent<GUIBottomButton>();
        button.CorrespondingSection = section;
        Wire(go.AddComponent<UIButton>(), button, "GoToCorrespondingSection");
        return button;
    }

    // a button "btn<Section>" on a screen that leads to that section
    static void SectionButton(Transform parent, SECTION section)
    {
        GameObject go = Child(parent, "btn" + section);
        GUISectionButton button = go.AddComponent<GUISectionButton>();
        button.CorrespondingSection = section;
        Wire(go.AddComponent<UIButton>(), button, "GoToCorrespondingSection");
    }

    static void Wire(UIButton button, MonoBehaviour target, string method)
    {
        if (button.onClick == null)
            button.onClick = new List<EventDelegate>();
        if (button.onClick.Count == 0)
            button.onClick.Add(new EventDelegate(target, method));
    }

    static GameObject[] Models(Transform parent, string name, int count)
    {
        GameObject[] models = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            models[i] = Child(parent, name + " " + (i + 1));
            models[i].SetActive(false);
        }
        return models;
    }

    static GameObject Child(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }
}
