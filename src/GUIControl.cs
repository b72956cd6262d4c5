/*
 * Runs the menu UI as one instance, Me, set in Awake. Sections, sub-sections and popups are set in
 * the inspector as tables and looked up by enum value. Start hides every widget except the splash
 * screen and then opens it. GoToSection swaps the shown section and refreshes the bottom bar,
 * cameras and top bar, while popups sit on a stack that GoBack and the Escape key unwind before
 * falling back to the section's BackSection. Update shows queued toasts one at a time, and the
 * static text helpers turn Persian strings into shaped, visually ordered text for NGUI and format
 * durations.
 */
using System.Collections.Generic;
using System.Text;
using ServerClientCommon;
using UnityEngine;

public class GUIControl : MonoBehaviour
{
    public enum SECTION
    {
        SplashScreen,
        Home,
        EditLayout,
        HeadQuarter,
        ATM,
        Regions,
        LoadMainBase,
        LoadOpponentBase,
        AttackInit,
        AttackSearch,
        OppBase,
        StrikeBegin,
        Strike,
        StrikeEnd,
        Setting,
        Equipments,
        Equipts,
        Pistol,
        Rifle,
        ShotGun,
        Sniper,
        MachineGun,
        DefendLogs,
        Ranking,
        Defenders
    }

    public enum SUBSECTION
    {
        None,
        PlayerEquipments,
        BotEquipments,
        SinglePlayer
    }

    public enum POPUP
    {
        ATMUpgrade,
        BuyAmmo,
        BuyGold,
        ChangeName,
        DailyRewardPopup,
        DefendLogPopup,
        EquiptUpgrade,
        FillEnergy,
        GooglePlayProblem,
        InviteCode,
        SelectSlot,
        StrikerBotInfo,
        StrikerBotUpgrade,
        SureToAttack,
        SureToSpendGold,
        Guards,
        Exit
    }

    /// <summary>
    /// These statics outlive any one instance and are read by other classes, such as GUIFreeTouch;
    /// CurrentSection stays null until the first GoToSection.
    /// </summary>
    public static GUIControl Me;
    public static SectionStruct CurrentSection;
    public static SubSectionStruct CurrentSubSection;
    public static Camera GuiCamera;

    #region Sections
    public SectionStruct[] Sections;
    public SubSectionStruct[] SubSections;
    public PopupStruct[] Popups;
    /// <summary>
    /// Delay passed to the next section's Show only when another section was showing, so the first
    /// section after Start appears at once.
    /// </summary>
    public float SectionChangeDelay = 0.3f;
    #endregion Sections

    #region Widgets
    public Camera NGUICamera;
    public WidgetSplashScreen SplashScreen;
    public WidgetLoadBase LoadMainBaseScreen;
    public WidgetLoadBase LoadOppBaseScreen;
    public GUITop TopWidget;
    public WidgetBottom BottomWidget;
    public WidgetTerrority Terrority;
    public WidgetEditLayout EditLayout;
    public WidgetInventory Inventory;
    public WidgetHQ HeadQuarter;
    public WidgetPlayerEquipts PlayerEquipts;
    public WidgetStrikerBotEquipts StrikerBotEquipts;
    public WidgetATM ATM;
    public WidgetRegions Regions;
    public WidgetAttack Attack;
    public WidgetSinglePlayerInfo SinglePlayerMissionInfo;
    public WidgetAttackSearch AttackSearch;
    public WidgetOpponentBase OppBase;
    public WidgetStrikeBegin StrikeBegin;
    public WidgetStrike StrikeHUD;
    public WidgetStrikeEnded StrikeEnd;
    public WidgetSetting Setting;
    public WidgetEquipments Equipments;
    public WidgetEquipmentsShowcase EquiptShowcase;
    public WidgetWeaponShowcase WeaponShowcase;
    public WidgetTowersShowcase TowersShowcase;
    public WidgetDefendLogs DefendLogs;
    public WidgetRanking Ranking;
    public WidgetConnectionStat ConnectionStat;
    public GUIFreeTouch FreeTouch;
    public GUIGooglePlaySync GooglePlaySync;
    public GUIGooglePlayDelete GooglePlayDelete;
    #endregion Widgets

    #region Popups
    public WidgetATMUpgrade ATMUpgrade;
    public WidgetBuyAmmo BuyAmmo;
    public WidgetBuyGold BuyGold;
    public WidgetChangeName ChangeName;
    public WidgetDailyReward DailyReward;
    public WidgetDefendLogPopup DefendLogPopup;
    public WidgetEquiptUpgrade EquiptUpgrade;
    public WidgetFillEnergy FillEnergy;
    public WidgetGooglePlayProblem GooglePlayProblem;
    public WidgetInviteCode InviteCode;
    public WidgetSelectSlot SelectSlot;
    public WidgetStrikerBotInfo StrikerBotInfo;
    public WidgetStrikerBotUpgrade StrikerBotUpgrade;
    public WidgetSureToAttack SureToAttack;
    public WidgetSureToSpendGold SureToSpendGold;
    public WidgetGuards Guards;
    public WidgetExit Exit;
    #endregion Popups

    #region Top bar
    public UILabel lblMoney;
    public UILabel lblGold;
    public UILabel lblPlayerLevel;
    public UILabel lblPlayerName;
    public UISprite icnLeague;
    public UIProgressBar prgXP;
    public GUILevelUpEffect LevelUpEffect;
    public GUIRankUpEffect RankUpEffect;
    #endregion Top bar

    #region Toast
    public UILabel lblToast;
    public float ToastTime = 2.5f;
    public float ToastFadeTime = 0.3f;
    #endregion Toast

    #region Private Members
    private class Toast
    {
        public string Message;
        /// <summary>
        /// Multiplier of ToastTime: 1.0 shows the message for 2.5 s with the default ToastTime.
        /// </summary>
        public float Time;
        public Toast(string message, float time)
        {
            Message = message;
            Time = time;
        }
    }
    private Queue<Toast> ToastQueue = new Queue<Toast>();
    private float ToastTimer;
    /// <summary>
    /// Open popups in the order shown, the last one top-most; ShowPopupMessage removes a popup
    /// before adding it, so each popup is in the list at most once.
    /// </summary>
    private List<PopupStruct> PopupStack = new List<PopupStruct>();
    /// <summary>
    /// -1 means no value seen yet, so the first UpdateGUIXP call never plays a level-up or rank-up
    /// effect.
    /// </summary>
    private int LastLevel = -1;
    private int LastLeague = -1;
    #endregion Private Members

    /// <summary>
    /// Static fields keep their values past this instance, so they are reset here before Start
    /// opens the first section.
    /// </summary>
    private void Awake()
    {
        Me = this;
        GuiCamera = NGUICamera;
        CurrentSection = null;
        CurrentSubSection = null;
    }

    private void Start()
    {
        // A MenuWidget gives its data only on a Show that follows a Hide, so every widget starts hidden.
        TopWidget.gameObject.SetActive(false);
        LevelUpEffect.gameObject.SetActive(false);
        RankUpEffect.gameObject.SetActive(false);
        GooglePlaySync.gameObject.SetActive(false);
        GooglePlayDelete.gameObject.SetActive(false);
        lblToast.gameObject.SetActive(false);
        BottomWidget.Hide();
        Inventory.Hide();
        ConnectionStat.Hide();
        foreach (SubSectionStruct subSection in SubSections)
            subSection.SubSectionWidget.Hide();
        foreach (PopupStruct popup in Popups)
            popup.PopupWidget.Hide();
        foreach (SectionStruct section in Sections)
        {
            // The splash screen is skipped because GoToSection shows it right below, with
            // CurrentSection still null and so with no delay.
            if (section.SectionWidget != SplashScreen)
                section.SectionWidget.Hide();
        }

        GoToSection(SECTION.SplashScreen);
    }

    private void Update()
    {
        // Escape is what Unity reports for the Android back key.
        if (Input.GetKeyDown(KeyCode.Escape))
            BackKey();

        if (ToastTimer > 0)
        {
            ToastTimer -= RealTime.deltaTime;
            // The label stays fully opaque until the last ToastFadeTime seconds and then fades
            // linearly: with 0.3 s fade, 0.15 s left gives alpha 0.5.
            lblToast.alpha = Mathf.Clamp01(ToastTimer / ToastFadeTime);
            if (ToastTimer <= 0)
                lblToast.gameObject.SetActive(false);
        }
        else if (ToastQueue.Count > 0)
        {
            // The next toast is taken only on a frame that starts with the timer at or below zero,
            // so messages never overlap and appear in the order queued.
            Toast toast = ToastQueue.Dequeue();
            lblToast.text = toast.Message;
            lblToast.alpha = 1f;
            lblToast.gameObject.SetActive(true);
            ToastTimer = ToastTime * toast.Time;
        }
    }

    #region Navigation
    /// <summary>
    /// data is appended to the section's SerializedData. An unknown section logs an error and
    /// leaves the current section, sub-section and bottom bar as they were.
    /// </summary>
    public void GoToSection(SECTION section, string data = "")
    {
        SectionStruct next = FindSectionStruct(section);
        if (next == null)
        {
            Debug.LogError("GUIControl: no section " + section);
            return;
        }

        float delay = 0f;
        if (CurrentSection != null)
        {
            // hiding the section that is shown again makes it take the new data
            CurrentSection.SectionWidget.Hide();
            delay = SectionChangeDelay;
        }
        // A sub-section belongs to the section it was opened in, so it is always closed on a
        // section change.
        if (CurrentSubSection != null)
        {
            CurrentSubSection.SubSectionWidget.Hide();
            CurrentSubSection = null;
        }

        next.SectionWidget.Show(delay, next.SerializedData + data);
        CurrentSection = next;

        // Every bottom button is cleared first so that only the button of the new section, if it
        // has one, ends up active.
        foreach (SectionStruct s in Sections)
        {
            if (s.AssociatedBottomButton != null)
                s.AssociatedBottomButton.MakeActive = false;
        }
        if (next.AssociatedBottomButton != null)
            next.AssociatedBottomButton.MakeActive = true;

        if (next.SectionWidget.HideBottom)
            BottomWidget.Hide();
        else
            BottomWidget.Show(0f, string.Empty);

        ShowCameras(next.VisibleCamera);

        // The top bar reads Manager.Client, so it is refreshed only after all server data has
        // arrived; before that, the labels keep their old text.
        if (Manager.Client != null && Manager.Me != null && Manager.Me.AllDataGatheredFromServer)
        {
            UpdateGUIMoney();
            UpdateGUIGold();
            UpdateGUIXP(true);
        }

        WidgetEquipments equipments = next.SectionWidget as WidgetEquipments;
        if (equipments != null)
            equipments.ShowLowAmmo();
    }

    /// <summary>
    /// Enables the level camera only for CAMERA.Level and the HQ camera only for CAMERA.Soule, and
    /// calls ChangeState on the one being shown. Any other value disables both. Each part is
    /// skipped when its manager or camera is absent.
    /// </summary>
    private void ShowCameras(SectionStruct.CAMERA visibleCamera)
    {
        if (LevelManager.Me != null && LevelManager.Me.BuildCamera != null)
        {
            Camera levelCam = LevelManager.Me.BuildCamera.GetComponent<Camera>();
            if (levelCam != null)
                levelCam.enabled = visibleCamera == SectionStruct.CAMERA.Level;
            if (visibleCamera == SectionStruct.CAMERA.Level)
                LevelManager.Me.BuildCamera.ChangeState();
        }
        if (SouleManager.Me != null && SouleManager.Me.SouleCam != null)
        {
            Camera souleCam = SouleManager.Me.SouleCam.GetComponent<Camera>();
            if (souleCam != null)
                souleCam.enabled = visibleCamera == SectionStruct.CAMERA.Soule;
            SouleCamera souleCamera = SouleManager.Me.SouleCam.GetComponent<SouleCamera>();
            if (souleCamera != null && visibleCamera == SectionStruct.CAMERA.Soule)
                souleCamera.ChangeState();
        }
    }

    /// <summary>
    /// The current sub-section is always hidden, so None simply closes it. If the value is not in
    /// the table, an error is logged and no sub-section stays current.
    /// </summary>
    public void GoToSubSection(SUBSECTION subSection, string data)
    {
        if (CurrentSubSection != null)
            CurrentSubSection.SubSectionWidget.Hide();
        CurrentSubSection = null;
        if (subSection == SUBSECTION.None)
            return;

        foreach (SubSectionStruct s in SubSections)
        {
            if (s.SubSection == subSection)
            {
                s.SubSectionWidget.Show(0f, s.SerializedData + data);
                CurrentSubSection = s;
                return;
            }
        }
        Debug.LogError("GUIControl: no sub-section " + subSection);
    }

    public void ShowPopupMessage(POPUP popup, string data)
    {
        foreach (PopupStruct p in Popups)
        {
            // Re-showing an open popup moves it to the top of the stack rather than adding a
            // second entry.
            if (p.Popup == popup)
            {
                // an open popup is hidden first so that it takes the new data
                if (PopupStack.Remove(p))
                    p.PopupWidget.Hide();
                PopupStack.Add(p);
                p.PopupWidget.Show(0f, data);
                return;
            }
        }
        Debug.LogError("GUIControl: no popup " + popup);
    }

    // Closes the top-most popup; with none open, goes to the section's back section.
    public void GoBack()
    {
        // One call closes only the top-most popup; the section stays as it is until the stack is
        // empty.
        if (PopupStack.Count > 0)
        {
            PopupStruct top = PopupStack[PopupStack.Count - 1];
            PopupStack.RemoveAt(PopupStack.Count - 1);
            top.PopupWidget.Hide();
            return;
        }
        // A section whose BackSection is itself is a root, and going back from it does nothing.
        if (CurrentSection != null && CurrentSection.BackSection != CurrentSection.Section)
            GoToSection(CurrentSection.BackSection);
    }

    // The Android back key: back, and at Home the exit popup.
    private void BackKey()
    {
        // With the Exit popup already open, a second press goes through GoBack and closes it.
        if (PopupStack.Count == 0 && CurrentSection != null && CurrentSection.Section == SECTION.Home)
            ShowPopupMessage(POPUP.Exit, string.Empty);
        else
            GoBack();
    }

    /// <summary>
    /// Messages are shown in the order queued, each for ToastTime × time seconds.
    /// </summary>
    public void ShowToast(string message, float time)
    {
        ToastQueue.Enqueue(new Toast(message, time));
    }

    /// <summary>
    /// Returns null when the section is not in the table or its widget is not of type T.
    /// </summary>
    public T FindSection<T>(SECTION section) where T : MenuWidget
    {
        SectionStruct s = FindSectionStruct(section);
        return s == null ? null : s.SectionWidget as T;
    }

    private SectionStruct FindSectionStruct(SECTION section)
    {
        foreach (SectionStruct s in Sections)
        {
            if (s.Section == section)
                return s;
        }
        return null;
    }
    #endregion Navigation

    #region Top bar
    public void UpdateGUIMoney()
    {
        // N0 groups thousands with the current culture's separator and shows no decimals, so
        // 1234567 appears as 1,234,567 in an English culture.
        lblMoney.text = string.Format("{0:N0}", Manager.Client.Money);
    }

    public void UpdateGUIGold()
    {
        lblGold.text = string.Format("{0:N0}", Manager.Client.Gold);
    }

    /// <summary>
    /// The bar shows progress between the current and next level thresholds. If LevelToXP gives 100
    /// and 250 and the XP is 160, the value is 60 / 150 = 0.4. When the next threshold is not above
    /// the current one, the bar is full.
    /// </summary>
    public void UpdateGUIXP(bool showEffects)
    {
        int xp = Manager.Client.XP;
        int level = Database.XPtoLevel(xp);
        int levelXP = Database.LevelToXP(level);
        int nextLevelXP = Database.LevelToXP(level + 1);
        prgXP.value = nextLevelXP > levelXP ? (float)(xp - levelXP) / (nextLevelXP - levelXP) : 1f;
        lblPlayerLevel.text = level.ToString();

        int league = Database.TrophyToLeague(Manager.Client.Trophy);
        icnLeague.spriteName = "rank " + Database.Leagues[league].Category;

        string name = string.Empty;
        // NUL characters in the stored name are dropped before shaping.
        foreach (char c in Manager.Client.Name)
            if (c != '\0')
                name += c;
        // Newlines are replaced after shaping, because PersianFix splits and shapes line by line
        // and would otherwise keep the breaks.
        lblPlayerName.text = PersianFix(name).Replace('\n', ' ');

        // Effects play only when asked for, after a value has been recorded, and when level or
        // league has risen.
        if (showEffects && LastLevel >= 0 && level > LastLevel)
            LevelUpEffect.Show();
        if (showEffects && LastLeague >= 0 && league > LastLeague)
            RankUpEffect.Show();
        LastLevel = level;
        LastLeague = league;
    }
    #endregion Top bar

    #region Text
    // Persian/Arabic text in logical order to what NGUI draws: each letter in its joined form
    // (isolated, final, initial or medial), right-to-left runs reversed, Latin and digit runs kept
    // left-to-right. One character out for each character in, line by line.
    public static string PersianFix(string text)
    {
        // Null and empty input both give an empty string. Each line is fixed on its own, so the
        // lines stay in their top-to-bottom order.
        if (string.IsNullOrEmpty(text))
            return string.Empty;
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
            lines[i] = FixLine(lines[i]);
        return string.Join("\n", lines);
    }

    // joining types: D joins both sides, R joins the letter before only, U none, C joins both (tatweel, ZWJ), T transparent (harakat)
    private static Dictionary<char, char> IsolatedForms;
    /// <summary>
    /// IsolatedForms maps a letter to its isolated presentation form. Shape finds the final,
    /// initial and medial forms at +1, +2 and +3 from it. Both tables are built lazily by FixLine
    /// on the first line that holds an RTL character.
    /// </summary>
    private static Dictionary<char, char> JoiningTypes;

    private static void BuildForms()
    {
        IsolatedForms = new Dictionary<char, char>();
        JoiningTypes = new Dictionary<char, char>();
        // Hamza has one form and type U, so it never changes shape and breaks joining on both
        // sides.
        IsolatedForms['\u0621'] = '\uFE80';
        JoiningTypes['\u0621'] = 'U';
        // Arabic Presentation Forms-B hold the letters in order, 2 forms for R letters and 4 for D letters
        AddForms('\u0622', "RRRRDRDRDDDDDRRRRDDDDDDDD", '\uFE81');
        AddForms('\u0641', "DDDDDDDRRD", '\uFED1');
        // Persian letters, from Presentation Forms-A
        AddForms('\u067E', "D", '\uFB56');
        AddForms('\u0686', "D", '\uFB7A');
        AddForms('\u0698', "R", '\uFB8A');
        AddForms('\u06A9', "D", '\uFB8E');
        AddForms('\u06AF', "D", '\uFB92');
        AddForms('\u06CC', "D", '\uFBFC');
        // Tatweel and ZWJ get a joining type but no forms: they are never reshaped themselves, but
        // they make neighbouring letters take their joined forms.
        JoiningTypes['\u0640'] = 'C';
        JoiningTypes['\u200D'] = 'C';
    }

    /// <summary>
    /// Gives consecutive code points from first their joining type and isolated form. Each D letter
    /// uses four presentation slots and each R letter two, so types "RRD" from form F give F, F+2
    /// and F+4, and a next letter would start at F+8.
    /// </summary>
    private static void AddForms(char first, string types, char firstForm)
    {
        char form = firstForm;
        for (int i = 0; i < types.Length; i++)
        {
            IsolatedForms[(char)(first + i)] = form;
            JoiningTypes[(char)(first + i)] = types[i];
            form += (char)(types[i] == 'D' ? 4 : 2);
        }
    }

    /// <summary>
    /// Letters in the table come first, then harakat ranges count as transparent, and everything
    /// else is U. Latin letters, digits, spaces and punctuation therefore break joining.
    /// </summary>
    private static char JoiningType(char c)
    {
        char t;
        if (JoiningTypes.TryGetValue(c, out t))
            return t;
        if ((c >= '\u064B' && c <= '\u065F') || c == '\u0670' || (c >= '\u06D6' && c <= '\u06ED'))
            return 'T';
        return 'U';
    }

    private static bool IsRtl(char c)
    {
        // Arabic-Indic and extended digits are excluded, so IsLtr treats them, like Latin digits,
        // as left-to-right.
        if ((c >= '\u0660' && c <= '\u0669') || (c >= '\u06F0' && c <= '\u06F9'))
            return false;
        return (c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
    }

    private static bool IsLtr(char c)
    {
        // Characters that are neither letters nor digits, such as spaces and punctuation, are
        // neutral: neither IsLtr nor IsRtl.
        return char.IsLetterOrDigit(c) && !IsRtl(c);
    }

    // the joining type of the nearest non-transparent character in the direction step, U past the ends
    private static char NeighbourType(string line, int i, int step)
    {
        // Transparent marks are skipped, so a haraka between two letters does not break their
        // joining.
        for (i += step; i >= 0 && i < line.Length; i += step)
        {
            char t = JoiningType(line[i]);
            if (t != 'T')
                return t;
        }
        return 'U';
    }

    private static char Shape(string line, int i)
    {
        char c = line[i];
        char isolated;
        // Characters without forms, and U letters such as hamza, are returned as they are.
        if (!IsolatedForms.TryGetValue(c, out isolated) || JoiningTypes[c] == 'U')
            return c;
        char type = JoiningTypes[c];
        char before = NeighbourType(line, i, -1);
        char after = NeighbourType(line, i, 1);
        bool joinsBefore = before == 'D' || before == 'C';
        // Only a D letter can join the letter after it, while R letters join only what comes
        // before them. In a run of three D letters, the first gets its initial form (+2), the
        // middle one its medial form (+3) and the last one its final form (+1).
        bool joinsAfter = type == 'D' && (after == 'D' || after == 'R' || after == 'C');
        if (joinsBefore && joinsAfter)
            return (char)(isolated + 3);
        if (joinsAfter)
            return (char)(isolated + 2);
        if (joinsBefore)
            return (char)(isolated + 1);
        return isolated;
    }

    private static char Mirror(char c)
    {
        // Every non-LTR character goes through here after its run is reversed, so paired brackets
        // are swapped to keep them opening in the drawn direction.
        switch (c)
        {
            case '(': return ')';
            case ')': return '(';
            case '[': return ']';
            case ']': return '[';
            case '{': return '}';
            case '}': return '{';
            case '<': return '>';
            case '>': return '<';
            case '«': return '»';
            case '»': return '«';
        }
        return c;
    }

    // true when an LTR character comes before position i with only neutral characters between
    private static bool LtrBefore(string line, int i)
    {
        // The scan stops at the first strong character to the left, whichever direction it has.
        for (i--; i >= 0; i--)
        {
            if (IsLtr(line[i]))
                return true;
            if (IsRtl(line[i]))
                return false;
        }
        return false;
    }

    private static string FixLine(string line)
    {
        bool rtl = false;
        foreach (char c in line)
        {
            if (IsRtl(c))
            {
                rtl = true;
                break;
            }
        }
        // Lines with no RTL character come back unchanged, before the form tables are ever built.
        if (!rtl)
            return line;

        if (IsolatedForms == null)
            BuildForms();
        // The capacity equals the line length because every input character produces exactly one
        // output character.
        StringBuilder visual = new StringBuilder(line.Length);
        int i = line.Length - 1;
        // The line is walked from its logical end, so characters from RTL runs come out reversed
        // while LTR runs are copied in their own order.
        while (i >= 0)
        {
            if (IsLtr(line[i]))
            {
                int start = i;
                // A run grows left over LTR characters and over neutral characters that have an
                // LTR character before them. For RTL letters r1 r2, a space, then "ab 12", the run
                // becomes "ab 12": the inner space joins it, but the space after r2 does not. The
                // output is "ab 12", the space, then r2 and r1.
                while (start > 0 && (IsLtr(line[start - 1]) || (!IsRtl(line[start - 1]) && LtrBefore(line, start - 1))))
                    start--;
                visual.Append(line, start, i - start + 1);
                i = start - 1;
            }
            else
            {
                visual.Append(Mirror(Shape(line, i)));
                i--;
            }
        }
        return visual.ToString();
    }

    /// <summary>
    /// Unit words indexed like the values array in TimeToString: days, hours, minutes, seconds.
    /// </summary>
    private static readonly string[] TimeUnits = { "روز", "ساعت", "دقیقه", "ثانیه" };

    // A duration in Persian with its one or two largest units, shaped for NGUI; zeroText when it is over.
    public static string TimeToString(int seconds, string zeroText = "")
    {
        // Zero and negative durations give the shaped zeroText.
        if (seconds <= 0)
            return PersianFix(zeroText);
        int[] values = { seconds / 86400, seconds % 86400 / 3600, seconds % 3600 / 60, seconds % 60 };
        int first = 0;
        // This loop always stops, because seconds > 0 makes at least one value non-zero.
        while (values[first] == 0)
            first++;
        string text = values[first] + " " + TimeUnits[first];
        // Only the next unit down is added, and only if it is non-zero. 90061 s gives one day and
        // one hour, while 3605 s gives values {0, 1, 0, 5} and only "1 hour", because minutes are
        // zero and seconds are never reached.
        if (first < values.Length - 1 && values[first + 1] > 0)
            text += " و " + values[first + 1] + " " + TimeUnits[first + 1];
        return PersianFix(text);
    }

    // A countdown with English digits: "mm:ss", or "h:mm:ss" from an hour up.
    public static string TimeToStringEn(int seconds, string zeroText)
    {
        if (seconds <= 0)
            return zeroText;
        // 3725 s gives "1:02:05" and 125 s gives "02:05".
        int hours = seconds / 3600;
        if (hours > 0)
            return string.Format("{0}:{1:D2}:{2:D2}", hours, seconds % 3600 / 60, seconds % 60);
        return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
    }
    #endregion Text
}
