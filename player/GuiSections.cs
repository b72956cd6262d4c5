/*
 * Builds the GUI scene's navigation data at run time. Fill fills GUIControl's section, sub-section
 * and popup tables through the small Section, SubSection and Popup helpers. It then creates the
 * screens' child buttons, named "btn" plus a section or pref name, and attaches their handlers
 * through NGUI EventDelegates that name a method as a string. Last, it adds the settings switches
 * and hidden placeholder models for the showcases. Every widget on gui is dereferenced here, so
 * they must all exist before Fill runs. The bottom-bar buttons are created while the Sections
 * array is being built.
 */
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
        // These transforms are the parents of the buttons made below: bottom takes the bottom
        // bar's buttons, home (the Home section's widget) takes the Home screen's buttons, and
        // equipments takes the equipment hub's buttons.
        Transform bottom = gui.BottomWidget.transform;
        Transform home = gui.Terrority.transform;
        Transform equipments = gui.Equipments.transform;

        // Each entry builds its section and returns its BottomButton. Six sections get one: Home,
        // EditLayout, HeadQuarter, AttackInit, Setting and Equipments. Sections whose back section
        // is themselves, such as the loading and strike screens, name no other screen to return
        // to. Equipts uses the same "first#last" data as the weapon sections, spanning every
        // equipment ID from 1. For example, if Database.Equipments has 9 entries, its data is
        // "1#8".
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

        // The sub-sections and popups only pair each enum value with its widget, with the enum's
        // name as the entry's Name.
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
        // Each button is a new child named after its section, such as "btnPistol", carrying a
        // GUISectionButton for that section.
        foreach (SECTION section in new SECTION[] { SECTION.Equipts, SECTION.Pistol, SECTION.Rifle, SECTION.ShotGun, SECTION.Sniper, SECTION.MachineGun })
            SectionButton(equipments, section);

        // the ATM's collect button, which its widget greys out while upgrading
        gui.ATM.btnCollect.name = "btnATMCollect";

        // the slot buttons of SelectSlot call the showcase that opened it
        Wire(gui.SelectSlot.btnWeapon1, gui.WeaponShowcase, "btnSlot1_Clicked");
        // Wire attaches one fixed target to each button. SelectSlot's weapon slots always call
        // WeaponShowcase, and its equipment slots always call EquiptShowcase, by the method names
        // given here.
        Wire(gui.SelectSlot.btnWeapon2, gui.WeaponShowcase, "btnSlot2_Clicked");
        Wire(gui.SelectSlot.btnEquipt1, gui.EquiptShowcase, "btnSlot1_Clicked");
        Wire(gui.SelectSlot.btnEquipt2, gui.EquiptShowcase, "btnSlot2_Clicked");

        // the ammo popup's count slider
        gui.BuyAmmo.sldrMain.onChange.Add(new EventDelegate(gui.BuyAmmo, "SliderChanged"));

        // the rewarded-video ads' wrapper
        Child(gui.transform, "TapsellManager").AddComponent<TapsellManager>();

        // the soldier screen's buttons: buying a soldier is its rank upgrade from rank 0
        WidgetStrikerBotEquipts bot = gui.StrikerBotEquipts;
        // btnBuy and btnRank both get the same handler, so buying and ranking up share one code
        // path.
        Wire(bot.btnBuy, bot, "btnUpgradeRank_Clicked");
        Wire(bot.btnRank, bot, "btnUpgradeRank_Clicked");
        Wire(bot.btnWeapon, bot, "btnUpgradeWeapon_Clicked");
        Wire(bot.btnKevlar, bot, "btnUpgradeKevlar_Clicked");
        Wire(bot.btnHurray, bot, "btnHurry_Clicked");

        // the settings screen's switches, each kept under the PlayerPrefs key that its code reads
        Transform setting = gui.Setting.transform;
        // Each call adds a child "btn" plus the pref name, with the toggle component and a
        // UIButton whose click calls the toggle's Toggle method.
        Switch<GUIOnOffAudio>(setting, "Audio");
        Switch<GUIOnOffMusic>(setting, "Music");
        Switch<GUIOnOffAutoTrigger>(setting, "AutoTrigger");
        // These switches get no UIButton here; the GUIThreeStateButton subclass itself must handle
        // the press.
        ThreeState<GUIThreeStateGraphics>(setting, "Graphic");
        ThreeState<GUIThreeStateResolution>(setting, "Resolution");
        ThreeState<GUIThreeStateSensitivity>(setting, "Sensitivity");

        // the showcases' 3-D models, one an item, [ID - 1]
        gui.WeaponShowcase.weaponModels = Models(gui.WeaponShowcase.transform, "Weapon Model", Database.Weapons.Length - 1);
        // The counts are Length - 1 because the loops here take IDs from 1, as WeaponSection's
        // does. A database of n entries therefore yields models 1 to n - 1.
        gui.EquiptShowcase.EquipmentModels = Models(gui.EquiptShowcase.transform, "Equipment Model", Database.Equipments.Length - 1);
        gui.TowersShowcase.DefenderSkins = Models(gui.TowersShowcase.transform, "Defender Skin", Database.Towers.Length - 1);
    }

    /// <summary>
    /// Setting HideBottom is a side effect on the widget, not the struct. A widget shared by
    /// several sections, like WeaponShowcase across the five weapon sections, keeps the value from
    /// the last call; every call here passes true for it.
    /// </summary>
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
        // Zero serves as "not found yet" because IDs start at 1. A category with no weapons yields
        // "0#0". If pistols sit at IDs 3, 4 and 7, first becomes 3 and last becomes 7, giving
        // "3#7". IDs 5 and 6, from other categories, still fall inside that range.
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

    /// <summary>
    /// Name is the enum's ToString, so entries can be found by their enum name.
    /// </summary>
    static SubSectionStruct SubSection(GUIControl.SUBSECTION subSection, MenuWidget widget)
    {
        SubSectionStruct s = new SubSectionStruct();
        s.SubSection = subSection;
        s.Name = subSection.ToString();
        s.SubSectionWidget = widget;
        return s;
    }

    /// <summary>
    /// Same pattern as SubSection: an enum value, its name, and its widget.
    /// </summary>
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
        // The name uses the enum's name, so SECTION.Home gives "btnHome".
        GUIBottomButton button = Child(bottom, "btn" + section).AddComponent<GUIBottomButton>();
        button.CorrespondingSection = section;
        return button;
    }

    // a button "btn<Section>" on a screen that leads to that section
    static void SectionButton(Transform parent, SECTION section)
    {
        Child(parent, "btn" + section).AddComponent<GUISectionButton>().CorrespondingSection = section;
    }

    // an on/off switch "btn<PrefName>"
    static void Switch<T>(Transform parent, string prefName) where T : GUIOnOffToggle
    {
        // The toggle is added before the UIButton so that it exists as the delegate's target when
        // Wire runs.
        GameObject go = Child(parent, "btn" + prefName);
        T toggle = go.AddComponent<T>();
        toggle.PrefName = prefName;
        Wire(go.AddComponent<UIButton>(), toggle, "Toggle");
    }

    // a low/medium/high switch "btn<PrefName>", its state shown by its child L, M or H; a click picks the state by where the finger is on it
    static void ThreeState<T>(Transform parent, string prefName) where T : GUIThreeStateButton
    {
        GameObject go = Child(parent, "btn" + prefName);
        // Each state child gets a label such as "Graphic: low", shown as the switch's L, M or H
        // state.
        foreach (string state in new[] { "L", "M", "H" })
            Child(go.transform, state).AddComponent<UILabel>().text = prefName + ": " + (state == "L" ? "low" : state == "M" ? "medium" : "high");
        // PrefName is set after the children exist, once the component has been added.
        go.AddComponent<T>().PrefName = prefName;
    }

    static void Wire(UIButton button, MonoBehaviour target, string method)
    {
        // The delegate looks up the method on target by this string, so renaming a handler method
        // requires changing the string passed here.
        button.onClick.Add(new EventDelegate(target, method));
    }

    static GameObject[] Models(Transform parent, string name, int count)
    {
        GameObject[] models = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            models[i] = Child(parent, name + " " + (i + 1));
            // Each model starts inactive, so none shows until its showcase turns it on.
            models[i].SetActive(false);
        }
        return models;
    }

    static GameObject Child(Transform parent, string name)
    {
        // SetParent keeps the world position by default. The new object, made at the world origin,
        // therefore keeps that world position rather than taking a zero local offset.
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }
}
