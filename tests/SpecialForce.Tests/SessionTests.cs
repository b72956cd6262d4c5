/*
 * Runs the session's requests end to end against a server on loopback, and separately checks the
 * shared rules with no network at all. SessionTests boots the game and waits until every load
 * packet has arrived. Restart resets the engine loop, registers the scenes again and reloads
 * "Loading", so the stored ClntID and ClntCD keys decide which account logs in; deleting ClntID
 * before a restart makes a new account. SessionRulesTests calls GameSession's static rules
 * directly on fresh GameClient objects, writing a fixed time, Now, into the first four bytes of
 * the data.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ServerClientCommon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The session's requests, run as the player runs the game, against the server stand-in on loopback.
[Collection("Network")]
public class SessionTests
{
    static bool Loaded()
    {
        // Manager.Me is checked first since it may still be null; AllDataGatheredFromServer marks
        // the end of loading.
        return Manager.Me != null && Manager.Me.AllDataGatheredFromServer;
    }

    static bool Idle(float seconds = 2)
    {
        // A predicate that never holds just runs frames for the given time, so the result is
        // always false.
        return TestGame.RunUntil(() => false, seconds);
    }

    static void Boot()
    {
        TestGame.Boot();
        Assert.True(TestGame.RunUntil(Loaded, 20));
    }

    // the game started again on the same device, the server still running
    static void Restart()
    {
        // Idle lets pending requests finish before the loop is reset; the stored keys survive, so
        // the same account logs in again.
        Idle();
        EngineLoop.Reset();
        Scenes.RegisterAll();
        SceneManager.LoadScene("Loading");
        Assert.True(TestGame.RunUntil(Loaded, 20));
    }

    static string Name(GameClient c)
    {
        return new string(c.Name).TrimEnd('\0');
    }

    [Fact]
    public void NewUserGetsAnIdThatTheNextStartLogsInWith()
    {
        Boot();
        string id = Soomla.KeyValueStorage.GetValue("ClntID");
        Assert.Equal(Manager.Client.ClientID.ToString(), id);
        // The stored ID and code match the client's, and after a restart the same ID comes back.
        Assert.Equal(Manager.Client.ClientCode.ToString(), Soomla.KeyValueStorage.GetValue("ClntCD"));
        Restart();
        Assert.Equal(id, Manager.Client.ClientID.ToString());
    }

    [Fact]
    public void TheTenLoadPacketsFillTheClient()
    {
        Boot();
        // The number of load packets received equals the expected count.
        Assert.Equal(Manager.Me.LoadPacketCnt, Manager.Me.LoadPacketNo);
        Assert.Equal(Database.StartMoney, Manager.Client.Money);
        Assert.Equal(Database.StartWeaponSlot1, Manager.Client.ExtraInfo[0].WeaponSlot1);
        Assert.Equal(ClientItemCondition.Ready, Manager.Client.Regions[0].Condition);
        // An empty defence log has -1 as its attacker.
        Assert.Equal(-1, Manager.Client.DefenceLogs[0].AttackerClientID);
    }

    [Fact]
    public void WithoutAnswerARequestIsResentThenTheNoConnectionMessageShows()
    {
        Boot();
        UdpClient noServer = new UdpClient();
        noServer.Connect(IPAddress.Loopback, 9); // nothing listens there
        // The session is replaced by one on a socket with nothing listening, then opened; the ping
        // that follows never gets an answer.
        Manager.Session = new GameSession(noServer, 100);
        Manager.Session.Open(Manager.Client, 1);
        Manager.Session.SendRequest_Ping();
        bool slowShown = false;
        // Console output is redirected to capture the restart message and is restored right after
        // the wait, so later output still reaches the real console.
        System.IO.TextWriter stdout = Console.Out, console = new System.IO.StringWriter();
        Console.SetOut(console);
        // slowShown uses |= so that seeing the connection widget once stays remembered after it
        // hides; the wait ends only once it was seen and the session is no longer active.
        Assert.True(TestGame.RunUntil(() => (slowShown |= GUIControl.Me.ConnectionStat.gameObject.activeInHierarchy) && !Manager.Session.Active, 120));
        Console.SetOut(stdout);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("[android] showRestartMessage: DicError, ", console.ToString());
    }

    [Fact]
    public void LogoutEndsTheSessionAndQuits()
    {
        Boot();
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        GUIControl.Me.Exit.btnExit_Clicked();
        Assert.True(TestGame.RunUntil(() => quit && !Manager.Session.Active, 10));
        // The handler is removed so it does not outlive this test.
        Application.quitting -= onQuit;
    }

    [Fact]
    public void ChangedNameIsKeptByTheServer()
    {
        Boot();
        GUIControl.Me.ChangeName.lblInput.text = "Ali";
        // The handler sends the name typed into the label; after a restart the server still
        // returns it.
        GUIControl.Me.ChangeName.btnOK_Clicked();
        Assert.Equal("Ali", Name(Manager.Client));
        Restart();
        Assert.Equal("Ali", Name(Manager.Client));
    }

    [Fact]
    public void DailyRewardGivesTheFirstDayAndWaitsADay()
    {
        Boot();
        GUIControl.Me.DailyReward.GuiRewardBig.btnCloseBox_Clicked();
        // Closing the big reward box pays the first day's 500 money and sets the next reward time;
        // after a restart money is unchanged, so the reward is not paid twice.
        Assert.Equal(Database.StartMoney + 500, Manager.Client.Money);
        Assert.True(Manager.Client.ExtraInfo[0].RewardFinishTime > Manager.CurrentTimeRough);
        Restart();
        Assert.Equal(Database.StartMoney + 500, Manager.Client.Money);
    }

    [Fact]
    public void InviteCodeOfAnAccountIsRedeemedOnce()
    {
        Boot();
        int friend = Manager.Client.ClientID;
        Soomla.KeyValueStorage.DeleteKeyValue("ClntID");
        Restart();
        // The input takes the code without its first character; friend+7 names no account, so gold
        // must stay at StartGold.
        GUIControl.Me.InviteCode.lblInput.text = Serialize.ClientIDToInvitationCode(friend + 7).Substring(1);
        GUIControl.Me.InviteCode.btnRedeem_Clicked();  // no account has that ID
        Restart();
        Assert.Equal(Database.StartGold, Manager.Client.Gold);
        WidgetInviteCode invite = GUIControl.Me.InviteCode;
        invite.lblInput.text = Serialize.ClientIDToInvitationCode(friend).Substring(1);
        invite.btnRedeem_Clicked();
        // The friend's code is redeemed twice but adds 20 gold only once.
        invite.btnRedeem_Clicked();
        Restart();
        Assert.Equal(Database.StartGold + 20, Manager.Client.Gold);
    }

    [Fact]
    public void RankingShowsTheServersPlayers()
    {
        Boot();
        GUIControl.Me.GoToSection(GUIControl.SECTION.Ranking);
        Idle(1);
        GUIControl.Me.Ranking.btnLeaderBoard_Clicked();
        // The row numbered ".1" is searched for among inactive children too, and its trophy label
        // must read 0.
        GUITopPlayer first = GUIControl.Me.Ranking.GetComponentsInChildren<GUITopPlayer>(true).First(p => p.lblNumber.text == ".1");
        Assert.True(TestGame.RunUntil(() => first.lblPlayerTrophy.text == "0", 3));
    }

    [Fact]
    public void SearchWithoutOtherPlayersAttacksAnEmbeddedBase()
    {
        Boot();
        // The cost is read before the search, which takes it off money; with no other player, the
        // opponent is an embedded base with ClientID -1.
        int cost = Manager.Session.Func_AttackCost();
        GUIControl.Me.Attack.btnSearch_Clicked();
        Assert.True(TestGame.RunUntil(() => GUIControl.CurrentSection.Section == GUIControl.SECTION.OppBase, 10));
        Assert.Equal(-1, Manager.Opponent.ClientID);
        Assert.Equal(Database.StartMoney - cost, Manager.Client.Money);
    }

    // account 1 is attacked by account 2 and logs in again: its defence log names the attacker
    static int Attacked()
    {
        // Saves account 1's keys and deletes ClntID so the restart makes account 2, searches with
        // it and reports a finished attack, then restores account 1's keys so its logs load on the
        // next restart.
        Boot();
        string id = Soomla.KeyValueStorage.GetValue("ClntID"), code = Soomla.KeyValueStorage.GetValue("ClntCD");
        Soomla.KeyValueStorage.DeleteKeyValue("ClntID");
        Restart();
        int attacker = Manager.Client.ClientID;
        Manager.Session.SendRequest_AtckSrch4Opp(0);
        Assert.True(TestGame.RunUntil(() => Manager.Opponent.ClientID == int.Parse(id), 5));
        int percent, lootMoney, totalMoney, trophyChange;
        Manager.Session.SendRequest_AtckMPFin(0, 0, 0, 0, 100, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 0, 0, 0, 0, out percent, out lootMoney, out totalMoney, out trophyChange);
        Soomla.KeyValueStorage.SetValue("ClntID", id);
        Soomla.KeyValueStorage.SetValue("ClntCD", code);
        Restart();
        Assert.Equal(attacker, Manager.Client.DefenceLogs[0].AttackerClientID);
        return attacker;
    }

    [Fact]
    public void DefenceLogPopupAndListNameTheAttacker()
    {
        Attacked();
        // The defence popup shows the attacker's level.
        Assert.True(TestGame.RunUntil(() => GUIControl.Me.DefendLogPopup.lblAttackerLevel.text == "LV. 1", 5));
        GUIControl.Me.GoToSection(GUIControl.SECTION.DefendLogs);
        Idle(1);
        // Message 1 is found with includeInactive, so the row is reached even before it shows.
        GUIMessageLog row = GUIControl.Me.DefendLogs.GetComponentsInChildren<GUIMessageLog>(true).First(l => l.MessageID == 1);
        Assert.True(TestGame.RunUntil(() => row.lblOppLevel.text == "LV. 1", 5));
    }

    [Fact]
    public void RevengeAttacksTheAttacker()
    {
        int attacker = Attacked();
        GUIControl.Me.GoToSection(GUIControl.SECTION.DefendLogs);
        Idle(1);
        GUIControl.Me.DefendLogs.GetComponentsInChildren<GUIMessageLog>(true).First(l => l.MessageID == 1).btnRevenge_Clicked();
        Assert.True(TestGame.RunUntil(() => GUIControl.CurrentSection.Section == GUIControl.SECTION.OppBase, 5));
        Assert.Equal(attacker, Manager.Opponent.ClientID);
    }

    [Fact]
    public void ManualRecoveryStoresTheRecoveredAccount()
    {
        Boot();
        string id = Manager.Client.ClientID.ToString(), code = Manager.Client.ClientCode.ToString();
        Soomla.KeyValueStorage.DeleteKeyValue("ClntID");
        Restart();
        WidgetSetting setting = GUIControl.Me.Setting;
        setting.lblManualRecoveryID.text = id;
        setting.lblManualRecoveryCODE.text = code;
        // Recovery with the typed ID and code stores them as the device's keys, and a restart then
        // logs in as the recovered account.
        setting.btnManualRecovery_Clicked();
        Assert.True(TestGame.RunUntil(() => Soomla.KeyValueStorage.GetValue("ClntID") == id, 3));
        Assert.Equal(code, Soomla.KeyValueStorage.GetValue("ClntCD"));
        Restart();
        Assert.Equal(id, Manager.Client.ClientID.ToString());
    }

    [Fact]
    public void EmbeddedBaseMustHaveTheTowerCountOfThePlayersTrophies()
    {
        Manager.Client = new GameClient();
        Manager.Client.AllocateAdditionalInfo();
        Manager.Client.Trophy = 150;
        GameClient embed = new GameClient();
        embed.AllocateAdditionalInfo();
        for (int i = 0; i < 4; i++)
        {
            embed.Towers[i].ID = ClientTowerID.Shotgun;
            embed.Towers[i].Level = 5;
        }
        Manager manager = new Manager();
        // At 150 trophies, four level-5 towers are refused and three are accepted, with the levels
        // scaled down into 1 to 2.
        Assert.False(manager.EstimateEmbedClient(embed));
        embed.Towers[3].ID = ClientTowerID.None;
        Assert.True(manager.EstimateEmbedClient(embed));
        Assert.InRange(embed.Towers[0].Level, 1, 2);
    }
}

// The shared rules (GameSession's Func_* and Apply) and the packet format.
public class SessionRulesTests
{
    /// <summary>
    /// A fixed time written into each packet's first four bytes, so that time-based rules give
    /// exact results.
    /// </summary>
    const int Now = 100000000;

    static GameClient NewClient()
    {
        GameClient c = new GameClient();
        c.AllocateAdditionalInfo();
        c.Regions[0].Condition = ClientItemCondition.Ready;
        return c;
    }

    static bool Apply(GameClient c, CONSTANTS.PcktID id, params byte[] args)
    {
        // Packs Now followed by the args in the layout Apply reads; the int[4] takes results that
        // these tests do not check.
        byte[] data = new byte[4 + args.Length];
        BitConverter.GetBytes(Now).CopyTo(data, 0);
        args.CopyTo(data, 4);
        return GameSession.Apply(c, id, data, new int[4]);
    }

    [Fact]
    public void EnergyRegeneratesUpToTheCapacityAndASearchUsesOne()
    {
        GameClient c = NewClient();
        c.ExtraInfo[0].EnergyTime = Now - 2 * Database.EnergyRecharge - 10;
        // Two recharges plus 10 seconds ago gives 2 energy: the 10 seconds do not make another
        // unit.
        Assert.Equal(2, GameSession.EnergyAmount(c, Now));
        c.ExtraInfo[0].EnergyTime = Now - 100 * Database.EnergyRecharge;
        int capacity = Database.EnergyCapacity(c.XP);
        Assert.Equal(capacity, GameSession.EnergyAmount(c, Now));
        // Money equals exactly one attack's cost: a search takes one energy and all the money, so
        // a second search fails.
        c.Money = GameSession.AttackCost(c);
        Assert.True(Apply(c, CONSTANTS.PcktID.AtckSrch4Op, 0));
        Assert.Equal(capacity - 1, GameSession.EnergyAmount(c, Now));
        Assert.Equal(0, c.Money);
        Assert.False(Apply(c, CONSTANTS.PcktID.AtckSrch4Op, 0));
    }

    [Fact]
    public void HurryCostsTheGoldOfTheRemainingTimeAndFinishesTheTimer()
    {
        GameClient c = NewClient();
        c.ExtraInfo[0].ATM.Condition = ClientItemCondition.Upgrading;
        c.ExtraInfo[0].ATM.LastTime = Now + 3600;
        c.Gold = 100;
        Assert.True(Apply(c, CONSTANTS.PcktID.ATMHurry));
        // An upgrade that ends 3600 seconds after Now costs TimeToGold(3600) to hurry.
        Assert.Equal(100 - Database.TimeToGold(3600), c.Gold);
        Assert.Equal(ClientItemCondition.Ready, c.ExtraInfo[0].ATM.Condition);
        c.Regions[1].Condition = ClientItemCondition.Upgrading;
        c.Regions[1].LastTime = Now + 1000000;
        // A region hurry with 1000000 seconds left costs more than the gold remaining, so it is
        // refused and the region stays Upgrading.
        Assert.False(Apply(c, CONSTANTS.PcktID.RgnHurry, 2));
        Assert.Equal(ClientItemCondition.Upgrading, c.Regions[1].Condition);
    }

    [Fact]
    public void ATMAccruesItsRateAnHourUpToItsCapacity()
    {
        GameClient c = NewClient();
        c.ExtraInfo[0].ATM.Level = 1;
        c.ExtraInfo[0].ATM.Condition = ClientItemCondition.Ready;
        c.ExtraInfo[0].ATM.LastTime = Now - 3600;
        // One hour gives Rate[1]; 1000 hours is capped at Capacity[1], and after collecting the
        // amount is back to 0.
        Assert.Equal(Database.ATM.Rate[1], GameSession.ATMAmount(c, Now));
        c.ExtraInfo[0].ATM.LastTime = Now - 1000 * 3600;
        Assert.True(Apply(c, CONSTANTS.PcktID.ATMCollect));
        Assert.Equal(Database.ATM.Capacity[1], c.Money);
        Assert.Equal(0, GameSession.ATMAmount(c, Now));
    }

    [Fact]
    public void AnUpgradeEndsWhenItsTimeHasPassedAndAnItemUnlocksWithItsRegion()
    {
        GameClient c = NewClient();
        c.Equipments[1].Condition = ClientItemCondition.Upgrading;
        c.Equipments[1].LastTime = Now;
        // The finish time equals Now: one second before, the equipment is still upgrading, and at
        // Now it is Ready, so the end time counts as done.
        GameSession.EqptUpdateCondition(c, 2, Now - 1);
        Assert.Equal(ClientItemCondition.Upgrading, c.Equipments[1].Condition);
        GameSession.EqptUpdateCondition(c, 2, Now);
        Assert.Equal(ClientItemCondition.Ready, c.Equipments[1].Condition);
        // Striker 3, stored at Strikers[2], stays Locked until Regions[1] is Ready.
        GameSession.StrkUpdateCondition(c, 3, Now);
        Assert.Equal(ClientItemCondition.Locked, c.Strikers[2].Condition);
        c.Regions[1].Condition = ClientItemCondition.Ready;
        GameSession.StrkUpdateCondition(c, 3, Now);
        Assert.Equal(ClientItemCondition.Ready, c.Strikers[2].Condition);
    }

    [Fact]
    public void TrophyChangeFavoursBeatingAStrongerOpponent()
    {
        int win = GameSession.AtckTrophyChange((byte)AtckResult.Win, 500, 500);
        int loss = GameSession.AtckTrophyChange((byte)AtckResult.Loose, 500, 500);
        Assert.True(win > 0 && loss < 0);
        // At equal trophies, 500 against 500, the win and the loss differ by 40, and beating 900
        // trophies gives more than beating 500.
        Assert.Equal(40, win - loss);
        Assert.True(GameSession.AtckTrophyChange((byte)AtckResult.Win, 500, 900) > win);
    }

    [Fact]
    public void RegionsAreDiscoveredInOrder()
    {
        GameClient c = NewClient();
        c.Money = 10000000;
        // Region 3 cannot be discovered before region 2; discovering 2 costs DiscoveryCost[2], and
        // the region level reaches 2 only at Regions[1].LastTime.
        Assert.False(Apply(c, CONSTANTS.PcktID.RgnDiscvr, 3));
        Assert.True(Apply(c, CONSTANTS.PcktID.RgnDiscvr, 2));
        Assert.Equal(10000000 - Database.Regiondata.DiscoveryCost[2], c.Money);
        Assert.Equal(1, GameSession.RegionLevel(c, Now));
        Assert.Equal(2, GameSession.RegionLevel(c, c.Regions[1].LastTime));
    }

    [Fact]
    public void AWonAttackLootsTheDefenderAndLogsIt()
    {
        GameClient attacker = NewClient(), defender = NewClient();
        attacker.ClientID = 2;
        defender.Money = 10000;
        // 43 bytes: the time in bytes 0 to 3 and the defender's money from byte 35.
        byte[] data = new byte[43];
        BitConverter.GetBytes(Now).CopyTo(data, 0);
        data[17] = 1; // first striker, left with no health
        data[29] = data[30] = data[32] = data[33] = 1; // bomb, safe, 1 of 1 killed
        BitConverter.GetBytes(defender.Money).CopyTo(data, 35);
        int[] results = new int[4];
        Assert.True(GameSession.Apply(attacker, CONSTANTS.PcktID.AtckMPFin, data, results));
        // results[0] is the percent, results[1] the loot taken from the defender, and results[3]
        // the attacker's trophy change.
        Assert.Equal(100, results[0]);
        Assert.Equal((int)(10000 * Database.LootPercent), results[1]);
        Assert.Equal(results[3], attacker.Trophy);
        GameSession.Defended(defender, attacker, data, results);
        Assert.Equal(2, defender.DefenceLogs[0].AttackerClientID);
        Assert.Equal(10000 - results[1], defender.Money);
        // The defender loses the loot, and its log stores 128 minus the attacker's trophy change.
        Assert.Equal(128 - results[3], defender.DefenceLogs[0].TrophyChange);
    }

    [Fact]
    public void PacketsCarryTheLayoutAndACorruptedOneIsRejected()
    {
        // The CRC table has to be built before packets are made or checked.
        CRC16.MakeTable(40961);
        byte[] request = GameSession.MakePacket(7, 3, 0, CONSTANTS.PcktID.ATMCollect, CONSTANTS.AckCondition.Request, 42, 99, new byte[] { 5 });
        Assert.True(GameSession.CheckPacket(request));
        // The user ID, the code and the data land at their CONSTANTS offsets.
        Assert.Equal(42, BitConverter.ToInt32(request, CONSTANTS.PPUserID));
        Assert.Equal(99, BitConverter.ToInt32(request, CONSTANTS.PPUserCode));
        Assert.Equal(5, request[CONSTANTS.PPServData]);
        byte[] answer = GameSession.MakePacket(7, 1, 3, CONSTANTS.PcktID.ATMCollect, CONSTANTS.AckCondition.Respond, 0, 0, new byte[] { 0, 6 });
        Assert.Equal(6, answer[CONSTANTS.PPClntData + 1]);
        Assert.Equal(3, answer[CONSTANTS.PPReplySeq]);
        // Flipping one bit in the data makes CheckPacket reject the packet.
        answer[CONSTANTS.PPClntData + 1] ^= 1;
        Assert.False(GameSession.CheckPacket(answer));
    }
}
