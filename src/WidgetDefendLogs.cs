/*
 * Shows the player's defence log as a vertical list of message rows built at startup from one
 * template row. Start clones the template once per client message slot and records the anchor
 * offsets used to animate the panel. The first SetData fills the rows from
 * Manager.Client.DefenceLogs and then asks the session for attacker profiles in batches of up to
 * ten. Attacker data comes back through UpdateAttackers, which is keyed by row position. Update
 * slides the containers and fades the advisor with ShowPercent each frame, and refreshes times and
 * revenge buttons when UpdateOnSecond is set.
 */
using System;
using System.Collections.Generic;
using ServerClientCommon;
using UnityEngine;

public class WidgetDefendLogs : MenuWidget
{
    /// <summary>
    /// Template row that is cloned in Start and then hidden, so only the clones display logs.
    /// </summary>
    public GUIMessageLog SampleMessage;
    public UITexture Advisor;
    public UILabel lblNoMessage;
    public GameObject scrMain;
    /// <summary>
    /// Vertical gap between cloned rows, in local units.
    /// </summary>
    public int ItemDistant;
    public UIScrollView scrlView;
    public UIScrollBar scrlBar;
    public Color SuccessColor;
    public Color FailColor;
    
    #region Private Members
    private UIWidget TopContainer;
    private UIWidget BackContainer;
    private UIWidget MainContainer;

    /// <summary>
    /// Anchor offsets captured once in Start; Update multiplies them by ShowPercent to slide the
    /// containers in and out.
    /// </summary>
    private int InitValueTop;
    private int InitValueMain;

    /// <summary>
    /// One row per client message slot; row i displays Manager.Client.DefenceLogs[i] and is filled
    /// with attacker data by UpdateAttackers.
    /// </summary>
    private GUIMessageLog[] DefendMessageLogs;
    /// <summary>
    /// Set on the first SetData so the rows are filled and attacker profiles requested only once
    /// for this widget instance.
    /// </summary>
    private bool MessagesPopulated;
    #endregion Private Members

    private void Start()
    {
        MainContainer = transform.FindChild("Main Container").GetComponent<UIWidget>();
        TopContainer = transform.FindChild("Top Container").GetComponent<UIWidget>();

        InitValueTop = TopContainer.bottomAnchor.absolute;
        InitValueMain = MainContainer.topAnchor.absolute;

        // The template is made active before cloning so the copies start active; it is hidden
        // again after the loop.
        SampleMessage.gameObject.SetActive(true);

        DefendMessageLogs = new GUIMessageLog[CONSTANTS.ClientMessagesCnt];
        for (int i = 0; i < CONSTANTS.ClientMessagesCnt; i++)
        {
            GUIMessageLog tempObj = (Instantiate(SampleMessage.gameObject, SampleMessage.transform.position, SampleMessage.transform.rotation) as GameObject).GetComponent<GUIMessageLog>();
            tempObj.transform.SetParent(SampleMessage.transform.parent);
            tempObj.transform.localScale = SampleMessage.transform.localScale;
            // Row i sits i*ItemDistant below the template; for example, ItemDistant 90 puts row 2
            // at -180 relative to it.
            tempObj.transform.localPosition = SampleMessage.transform.localPosition + new UnityEngine.Vector3(0, -i * ItemDistant, 0);
            // MessageID is 1-based, while the array index is 0-based.
            tempObj.MessageID = i + 1;
            DefendMessageLogs[i] = tempObj;
        }

        SampleMessage.gameObject.SetActive(false);

        // Bounds are recomputed after the rows are added, so the scroll view knows the new content
        // size before its position is reset.
        scrlView.InvalidateBounds();
        scrlView.ResetPosition();
        // GotoPosition runs 0.1 seconds later through Invoke by name, so renaming that method
        // would silently break this call.
        Invoke("GotoPosition", 0.1f);
    }

    private void GotoPosition()
    {
        // Moves the scroll bar back to its start.
        scrlBar.value = 0f;
    }
    
    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        if (!MessagesPopulated)
        {
            MessagesPopulated = true;
            WidgetTerrority wt = GUIControl.Me.FindSection<WidgetTerrority>(GUIControl.SECTION.Home);
            // Opening the logs hides the message notification icon on the home section.
            wt.icnMessageNotification.gameObject.SetActive(false);
            bool noLogs = true;
            List<int> clientIDs = new List<int>();
            for (int i = 0; i < DefendMessageLogs.Length; i++)
            {
                // An AttackerClientID of -1 marks an empty log slot, and that row is hidden.
                if (Manager.Client.DefenceLogs[i].AttackerClientID == -1)
                {
                    DefendMessageLogs[i].gameObject.SetActive(false);
                }
                else
                {
                    noLogs = false;
                    DefendMessageLogs[i].gameObject.SetActive(true);
                    // Attacker IDs are collected in row order for the batched profile requests
                    // below.
                    clientIDs.Add(Manager.Client.DefenceLogs[i].AttackerClientID);
                    DefendMessageLogs[i].lblMoneyChange.text = Manager.Client.DefenceLogs[i].MoneyChange.ToString("N0");

                    // A bot ID of 0 means no bot in that position, so its icon is hidden;
                    // otherwise the sprite names are built as "striker <ID>" and "rank <Level>".
                    if (Manager.Client.DefenceLogs[i].FstBot.ID != 0)
                    {
                        DefendMessageLogs[i].icnBot1.spriteName = "striker " + Manager.Client.DefenceLogs[i].FstBot.ID;
                        DefendMessageLogs[i].icnBotRank1.spriteName = "rank " + Manager.Client.DefenceLogs[i].FstBot.Level;
                    }
                    else
                        DefendMessageLogs[i].icnBot1.gameObject.SetActive(false);

                    if (Manager.Client.DefenceLogs[i].SecBot.ID != 0)
                    {
                        DefendMessageLogs[i].icnBot2.spriteName = "striker " + Manager.Client.DefenceLogs[i].SecBot.ID;
                        DefendMessageLogs[i].icnBotRank2.spriteName = "rank " + Manager.Client.DefenceLogs[i].SecBot.Level;
                    }
                    else
                        DefendMessageLogs[i].icnBot2.gameObject.SetActive(false);

                    if (Manager.Client.DefenceLogs[i].ThrBot.ID != 0)
                    {
                        DefendMessageLogs[i].icnBot3.spriteName = "striker " + Manager.Client.DefenceLogs[i].ThrBot.ID;
                        DefendMessageLogs[i].icnBotRank3.spriteName = "rank " + Manager.Client.DefenceLogs[i].ThrBot.Level;
                    }
                    else
                        DefendMessageLogs[i].icnBot3.gameObject.SetActive(false);

                    // The stored trophy change is shown minus 128; for example, a stored 133
                    // displays as 5 and a stored 120 as -8.
                    DefendMessageLogs[i].lblTrophy.text = (Manager.Client.DefenceLogs[i].TrophyChange - 128).ToString();
                    // Elapsed time is the rough current time minus the attack time, formatted into
                    // the row's strAttackTime template.
                    DefendMessageLogs[i].lblTime.text = string.Format(DefendMessageLogs[i].strAttackTime, GUIControl.TimeToString(Manager.CurrentTimeRough - Manager.Client.DefenceLogs[i].AttackTime, string.Empty));
                    // Integer division turns the percent into stars: 59 gives 1, 60 gives 2 and 90
                    // gives 3.
                    DefendMessageLogs[i].Stars.StarCount = Manager.Client.DefenceLogs[i].Percent/ 30;
                    // Above 60 percent the row shows the fail text and FailColor; 60 and below
                    // show the success text and SuccessColor.
                    if (Manager.Client.DefenceLogs[i].Percent > 60)
                    {
                        DefendMessageLogs[i].lblLogMessage.text = DefendMessageLogs[i].strFail;
                        DefendMessageLogs[i].grad1.color = DefendMessageLogs[i].grad2.color = FailColor;
                    }
                    else
                    {
                        DefendMessageLogs[i].lblLogMessage.text = DefendMessageLogs[i].strSucess;
                        DefendMessageLogs[i].grad1.color = DefendMessageLogs[i].grad2.color = SuccessColor;
                    }
                }
            }

            #region Population Clients

            // IDs are sent at most 10 per request; for example, 23 IDs go out as batches covering
            // positions 0–9, 10–19 and 20–22.
            int totalCount = clientIDs.Count;
            int currentCount = 0;
            int maxPerCall = 10;
            do
            {
                int count = totalCount - currentCount >= maxPerCall ? maxPerCall : totalCount - currentCount;
                int[] indexes = new int[count];
                for (int i = 0; i < count; i++)
                {
                    indexes[i] = clientIDs[i + currentCount];
                }
                // The request key carries the inclusive first and last positions of the batch
                // within clientIDs.
                Manager.Session.SendRequest_UsrData(string.Format("DefendLogs#{0}#{1}", currentCount, currentCount + count - 1), indexes);
                currentCount += count;
            } while (currentCount < totalCount);
            #endregion Population
            // When no slot holds a log, the no-message label replaces the scroll area.
            if (noLogs)
            {
                lblNoMessage.gameObject.SetActive(true);
                scrMain.SetActive(false);
            }
            else
            {
                lblNoMessage.gameObject.SetActive(false);
                scrMain.SetActive(true);
            }
            Invoke("GotoPosition", 0.1f);
        }
    }
    
    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
        // Loops over every slot, including hidden rows.
        for (int i = 0; i < CONSTANTS.ClientMessagesCnt; i++)
        {
            DefendMessageLogs[i].UpdateTimeOnly();
            // The revenge button is enabled only when the log's Revenged field equals 1.
            if (Manager.Client.DefenceLogs[i].Revenged == 1)
                DefendMessageLogs[i].btnRevenge.isEnabled = true;
            else
                DefendMessageLogs[i].btnRevenge.isEnabled = false;
        }
    }

    /// <summary>
    /// Fills rows startIndex through endIndex inclusive, where attackers[0] belongs to row
    /// startIndex; for example, startIndex 10 and endIndex 12 read attackers[0] to attackers[2].
    /// </summary>
    public void UpdateAttackers(GameClient[] attackers, int startIndex, int endIndex)
    {
        for (int i = startIndex; i <= endIndex; i++)
        {
            GameClient g = attackers[i-startIndex];
            string name = string.Empty;
            // Null characters in the name are dropped before it is displayed.
            foreach (char c in g.Name)
            {
                if (c != '\0')
                    name += c;
            }
            // Newlines become spaces after PersianFix so the name stays on one line.
            DefendMessageLogs[i].lblOppName.text = GUIControl.PersianFix(name).Replace('\n', ' ');
            DefendMessageLogs[i].lblOppLevel.text = string.Format("LV. {0}", Database.XPtoLevel(g.XP));
            // The rank icon comes from the league category that matches the attacker's trophies.
            int league = Database.TrophyToLeague(g.Trophy);
            Database.LeagueData ld = Database.Leagues[league];
            DefendMessageLogs[i].icnOppRank.spriteName = string.Format("rank {0}", ld.Category);
            // Hides the row's waiting indicator once its attacker data is shown.
            DefendMessageLogs[i].waiting.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        base.Update();

        // At ShowPercent 1 the top anchor is at its captured value and the bottom at 0; for
        // example, InitValueMain 200 at ShowPercent 0.5 gives bottom -100 and top 100.
        MainContainer.bottomAnchor.absolute = (int)(InitValueMain * (ShowPercent - 1));
        MainContainer.topAnchor.absolute = (int)(InitValueMain * (ShowPercent));

        // The top container uses the same scheme with InitValueTop, with its top and bottom roles
        // swapped.
        TopContainer.bottomAnchor.absolute = (int)(InitValueTop * (ShowPercent));
        TopContainer.topAnchor.absolute = (int)(InitValueTop * (ShowPercent - 1));

        // The advisor fades in step with the slide.
        Advisor.alpha = ShowPercent;

        if (UpdateOnSecond)
            UpdateGUIInfo();
    }
}
