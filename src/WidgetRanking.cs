/*
 * Drives the ranking menu. It has three panels: league info, my league and leaderboard, and only
 * one is visible at a time. It also holds two lists of player rows, which Start clones from sample
 * rows. Each tab handler switches panels, resets that panel's scroll bar a moment later and asks
 * the session for as many players as rows were cloned; UpdateTopPlayers or UpdateLeaguePlayers
 * then fill the rows by index. UpdateGUIInfo shows the local player's league from their trophy
 * count. Update slides the top and main containers and fades the advisor by ShowPercent.
 */
using UnityEngine;

public class WidgetRanking : MenuWidget
{
    public UIWidget wdgLeagueInfo, wdgLeaderBoard, wdgMyLeague;
    public GUITopPlayer SampleTopPlayer;
    public GUITopPlayer SampleMyLeaguePlayer;
    public UITexture Advisor;
    public UILabel lblTrophyName, lblTrophyName2, lblTrophyRange, lblTrophyRange2, lblLeaguePrize;
    public UISprite icnLeague, icnLeague2, icnLeagueShield;
    public UIScrollBar scrlLeaderBoard, scrlMyLeague;
    public int ItemDistant, TopPlayerCnt, MyLeaguePlayerCnt;

    private GUITopPlayer[] TopPlayers, MyLeaguePlayers;
    private UIWidget MainContainer;
    private UIWidget TopContainer;
    private int InitValueTop, InitBottomValue;

    void Start()
    {
        MainContainer = transform.FindChild("Main Container").GetComponent<UIWidget>();
        TopContainer = transform.FindChild("Top Container").GetComponent<UIWidget>();
        // These starting offsets are the fully shown layout; Update scales them each frame, so
        // they must be read before Update first runs.
        InitValueTop = TopContainer.bottomAnchor.absolute;
        InitBottomValue = MainContainer.topAnchor.absolute;

        // The sample is active only while cloning, so the clones start active; it is then hidden
        // so it never shows as an extra row. Row i sits i * ItemDistant below the sample. For
        // example, ItemDistant 60 puts row 2, labelled ".3", 120 units down.
        SampleTopPlayer.gameObject.SetActive(true);
        TopPlayers = new GUITopPlayer[TopPlayerCnt];
        for (int i = 0; i < TopPlayerCnt; i++)
        {
            GUITopPlayer NewPlayer = (Instantiate(SampleTopPlayer.gameObject, SampleTopPlayer.transform.position, SampleTopPlayer.transform.rotation) as GameObject).GetComponent<GUITopPlayer>();
            NewPlayer.transform.SetParent(SampleTopPlayer.transform.parent);
            NewPlayer.transform.localScale = SampleTopPlayer.transform.localScale;
            NewPlayer.transform.localPosition = SampleTopPlayer.transform.localPosition + new Vector3(0.0f, -i * ItemDistant, 0.0f);
            NewPlayer.lblNumber.text = string.Format(".{0}", (i + 1));

            TopPlayers[i] = NewPlayer;
        }
        SampleTopPlayer.gameObject.SetActive(false);

        // The my-league list is built the same way: MyLeaguePlayerCnt rows with the same spacing
        // and numbering.
        SampleMyLeaguePlayer.gameObject.SetActive(true);
        MyLeaguePlayers = new GUITopPlayer[MyLeaguePlayerCnt];
        for (int i = 0; i < MyLeaguePlayerCnt; i++)
        {
            GUITopPlayer NewPlayer = (Instantiate(SampleMyLeaguePlayer.gameObject, SampleMyLeaguePlayer.transform.position, SampleMyLeaguePlayer.transform.rotation) as GameObject).GetComponent<GUITopPlayer>();
            NewPlayer.transform.SetParent(SampleMyLeaguePlayer.transform.parent);
            NewPlayer.transform.localScale = SampleMyLeaguePlayer.transform.localScale;
            NewPlayer.transform.localPosition = SampleMyLeaguePlayer.transform.localPosition + new Vector3(0.0f, -i * ItemDistant, 0.0f);
            NewPlayer.lblNumber.text = string.Format(".{0}", (i + 1));

            MyLeaguePlayers[i] = NewPlayer;
        }
        SampleMyLeaguePlayer.gameObject.SetActive(false);

        Invoke("GotoPosition", 0.1f);
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // Opening the widget always lands on the league info panel.
        btnLeagueInfo_Clicked();
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

        // The league index comes from the local trophy count. The paired labels and icons get
        // identical values so that both panels show the same league.
        int League = ServerClientCommon.Database.TrophyToLeague(Manager.Client.Trophy);
        lblTrophyName2.text = lblTrophyName.text = GUIControl.PersianFix(ServerClientCommon.Database.Leagues[League].Name);
        icnLeague2.spriteName = icnLeague.spriteName = string.Format("rank {0}", ServerClientCommon.Database.Leagues[League].Category);
        icnLeagueShield.spriteName = string.Format("icon shield {0}", ServerClientCommon.Database.Leagues[League].Category);
        // The range ends at the next league's MinTrophy, and the last league has no upper bound.
        // With MinTrophy 0, 400, 800, league 1 shows "400 - 800" and league 2 shows "800+".
        if (League != ServerClientCommon.Database.Leagues.Length - 1)
            lblTrophyRange.text = string.Format("{0} - {1}", ServerClientCommon.Database.Leagues[League].MinTrophy, ServerClientCommon.Database.Leagues[League + 1].MinTrophy);
        else
            lblTrophyRange.text = string.Format("{0}+", ServerClientCommon.Database.Leagues[League].MinTrophy);
        lblTrophyRange2.text = lblTrophyRange.text;
        // N0 adds digit grouping and no decimals, so 25000 shows as 25,000 under an English
        // culture.
        lblLeaguePrize.text = string.Format("{0:N0}", ServerClientCommon.Database.Leagues[League].PrizeMoney);
    }

    public void btnLeagueInfo_Clicked()
    {
        wdgLeagueInfo.gameObject.SetActive(true);
        wdgMyLeague.gameObject.SetActive(false);
        wdgLeaderBoard.gameObject.SetActive(false);
    }

    public void btnMyLeague_Clicked()
    {
        wdgLeagueInfo.gameObject.SetActive(false);
        wdgMyLeague.gameObject.SetActive(true);
        wdgLeaderBoard.gameObject.SetActive(false);
        // Invoke finds the method by its name string, so renaming GotoPositionMyLeague stops the
        // delayed scroll reset without any compile error.
        Invoke("GotoPositionMyLeague", 0.1f);
        Manager.Session.SendRequest_PlyrMyLeague(MyLeaguePlayerCnt);
    }

    public void btnLeaderBoard_Clicked()
    {
        wdgLeagueInfo.gameObject.SetActive(false);
        wdgMyLeague.gameObject.SetActive(false);
        wdgLeaderBoard.gameObject.SetActive(true);
        Invoke("GotoPositionLeaderBoard", 0.1f);
        Manager.Session.SendRequest_PlyrTop(TopPlayerCnt);
    }

    public void GotoPositionLeaderBoard()
    {
        scrlLeaderBoard.value = 0;
    }

    public void GotoPositionMyLeague()
    {
        scrlMyLeague.value = 0;
    }

    /// <summary>
    /// Fills rows startIndex to endIndex inclusive. Element 0 of the reply array belongs to row
    /// startIndex, so startIndex 10 and endIndex 14 read topPlayers[0] to [4]. Rows outside the
    /// range keep their old text. endIndex must stay below TopPlayerCnt, and the array must hold
    /// endIndex - startIndex + 1 entries, or indexing throws.
    /// </summary>
    public void UpdateTopPlayers(ServerClientCommon.GameClient[] topPlayers, int startIndex, int endIndex)
    {
        for (int i = startIndex; i <= endIndex; i++)
        {
            ServerClientCommon.GameClient gameClient = topPlayers[(i - startIndex)];

            // Names are char arrays that may carry '\0' padding. Dropping those characters leaves
            // the visible name, and turning line breaks into spaces keeps each name on one line.
            string playerName = string.Empty;
            foreach (char c in gameClient.Name)
                if (c != 0)
                    playerName += c;

            TopPlayers[i].lblPlayerName.text = GUIControl.PersianFix(playerName).Replace('\n', ' ');
            TopPlayers[i].lblPlayerLevel.text = ServerClientCommon.Database.XPtoLevel(gameClient.XP).ToString();
            TopPlayers[i].lblPlayerTrophy.text = gameClient.Trophy.ToString();
            ServerClientCommon.Database.LeagueData league = ServerClientCommon.Database.Leagues[ServerClientCommon.Database.TrophyToLeague(gameClient.Trophy)];
            TopPlayers[i].icnLeague.spriteName = string.Format("rank {0}", league.Category);

            // Hiding the row's waiting indicators marks the row as filled.
            foreach (var waiting in TopPlayers[i].Waitings)
                waiting.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Works like UpdateTopPlayers, with the same index mapping, but writes to the my-league rows.
    /// </summary>
    public void UpdateLeaguePlayers(ServerClientCommon.GameClient[] topPlayers, int startIndex, int endIndex)
    {
        for (int i = startIndex; i <= endIndex; i++)
        {
            ServerClientCommon.GameClient gameClient = topPlayers[(i - startIndex)];

            string playerName = string.Empty;
            foreach (char c in gameClient.Name)
                if (c != 0)
                    playerName += c;

            MyLeaguePlayers[i].lblPlayerName.text = GUIControl.PersianFix(playerName).Replace('\n', ' ');
            MyLeaguePlayers[i].lblPlayerLevel.text = ServerClientCommon.Database.XPtoLevel(gameClient.XP).ToString();
            MyLeaguePlayers[i].lblPlayerTrophy.text = gameClient.Trophy.ToString();
            ServerClientCommon.Database.LeagueData league = ServerClientCommon.Database.Leagues[ServerClientCommon.Database.TrophyToLeague(gameClient.Trophy)];
            MyLeaguePlayers[i].icnLeague.spriteName = string.Format("rank {0}", league.Category);

            foreach (var waiting in MyLeaguePlayers[i].Waitings)
                waiting.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        base.Update();

        // With InitBottomValue 200, ShowPercent 1 restores bottom 0 and top 200, while 0 gives
        // bottom -200 and top 0, so the whole container shifts by that offset. The top container
        // is scaled the same way from InitValueTop, and the advisor's alpha follows ShowPercent
        // directly.
        MainContainer.bottomAnchor.absolute = (int)(InitBottomValue * (ShowPercent - 1));
        MainContainer.topAnchor.absolute = (int)(InitBottomValue * (ShowPercent));
        TopContainer.bottomAnchor.absolute = (int)(InitValueTop * (ShowPercent));
        TopContainer.topAnchor.absolute = (int)(InitValueTop * (ShowPercent - 1));
        Advisor.alpha = ShowPercent;
    }
}
