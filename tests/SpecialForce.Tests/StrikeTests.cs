/*
 * Tests the strike in two ways. The first four tests build a small world with no server: Build
 * registers a one-off scene builder, loads it, sets Manager's statics by hand, places two
 * defenders, one striker and two covers, and then drives frames with Run. The tests in the second
 * region boot the whole game through TestGame against the in-process server. They move through GUI
 * sections with RunUntil and taps, and check the packets the server logs. Every test relies on
 * global engine state, so Dispose tears it down after each test.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ServerClientCommon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Every test in the "Network" collection runs one at a time, because they all share the engine's
/// static state and the server port.
/// </summary>
[Collection("Network")]
public class StrikeTests : IDisposable
{
    /// <summary>
    /// xUnit disposes the class after each test. Stopping the server frees its port for the next
    /// Boot, and resetting the loop keeps objects from one test out of the next one's frames.
    /// </summary>
    public void Dispose()
    {
        TestGame.Stop();
        EngineLoop.Reset();
    }

    #region Rules: a small strike world (player rig, two defenders, two covers, a wall)

    /// <summary>
    /// Holds references into the built scene so that tests can assert on them directly instead of
    /// searching for objects.
    /// </summary>
    class World
    {
        public PlayerAssets Rig;
        public WidgetStrike Hud;
        public BotDefenderTerrorist[] Bots = new BotDefenderTerrorist[2];
        public BotStriker Striker;
        public StrikeCoverManager Covers;
        public StrikerCover OpenCover, HiddenCover;
    }

    /// <summary>
    /// Serves both as the wall's layer and, shifted as 1 &lt;&lt; 8 = 256, as the line-of-sight and
    /// collision mask, so the wall is the only thing that blocks sight.
    /// </summary>
    const int WallLayer = 8;

    // The player at the origin looking along +z; defender 0 on the crosshair 20 m ahead, defender 1 beside it,
    // both copied from the GUI scene's tower prefab; a wall hides the left cover from defender 0.
    static World Build(bool withFsm)
    {
        // Clears objects left by an earlier Build or Boot before the new scene is filled.
        EngineLoop.Reset();
        World w = new World();
        Manager manager = null;
        SceneManager.SceneBuilt = SceneFiller.Fill;
        // The lambda runs inside LoadScene below and assigns w's fields and the local manager, so
        // nothing that uses manager can come before that call.
        SceneManager.RegisterBuilder("StrikeRules", () =>
        {
            GameObject gui = new GameObject("GUI");
            gui.SetActive(false);
            GUIControl.Me = gui.AddComponent<GUIControl>();
            // The same widget is stored in w and in GUIControl.Me.StrikeHUD, so kills the game
            // reports land where the asserts read them.
            w.Hud = GUIControl.Me.StrikeHUD = Child(gui.transform, "StrikeHUD", Vector3.zero).AddComponent<WidgetStrike>();
            manager = gui.AddComponent<Manager>();
            BaseScenes.BuildTowerSamples(manager, gui);
            BaseScenes.BuildStrikerSample(manager, gui);
            // Passing a component type to Child adds that component. These two samples are what
            // tower.Initialize receives further down.
            manager.SampleTowerOverlayEffect = Child(gui.transform, "TowerOverlay", Vector3.zero, typeof(GUITowerOverlayEffect));
            manager.SampleDefenderHealth = Child(gui.transform, "DefenderHealth", Vector3.zero, typeof(GUIDefenderHealth));

            w.Rig = new GameObject("PlayerAssets").AddComponent<PlayerAssets>();

            w.Covers = new GameObject("Covers").AddComponent<StrikeCoverManager>();
            // The open cover is 6 m to the right of the player and the hidden one 10 m to the
            // left. The nearer one is the one the striker test expects the striker to take.
            w.OpenCover = Cover(w.Covers.transform, new Vector3(6, 0, 0));
            w.HiddenCover = Cover(w.Covers.transform, new Vector3(-10, 0, 0));
            // Between the left cover (-10,0,0) and defender 0 (0,0,20), the sight line crosses z =
            // 10 at x = -5, the wall's centre. The right cover's line crosses at x = 3, clear of
            // the 2 m wide wall.
            GameObject wall = Child(null, "Wall", new Vector3(-5, 1.5f, 10), typeof(BoxCollider));
            wall.transform.localScale = new Vector3(2, 4, 2);
            wall.layer = WallLayer;
        });
        SceneManager.LoadScene("StrikeRules");

        // Only possible now, because manager is assigned inside the builder that LoadScene ran.
        Manager.Me = manager;
        manager.LayerLOS = manager.LayerWorldCollision = 1 << WallLayer;
        Manager.Client = new GameClient();
        Manager.Client.AllocateAdditionalInfo();
        Manager.Opponent = new GameClient();
        Manager.Opponent.AllocateAdditionalInfo();
        Manager.Opponent.Money = 10000;
        Manager.Session = new GameSession(null, 0);
        Manager.Session.Open(Manager.Client, -1);
        Manager.GameMode = Manager.GameMODE.Strike;
        // With auto-trigger off, the rifle fires only when a test switches it on, so the damage
        // numbers stay exact.
        Manager.AutoTrigger = false;
        // Matches the two defenders that get activated, so the second kill makes AllEnemiesKilled
        // true.
        w.Hud.TotalEnemies.Value = 2;
        w.Rig.Initialize();
        w.Rig.FPSPlayerComponent.LoadDataFromServer();

        Manager.DefendTowers = new DefendTower[CONSTANTS.ClientTowersCnt];
        for (int i = 0; i < CONSTANTS.ClientTowersCnt; i++)
        {
            // Tower i stands at x = 10·i, z = 20: tower 0 at (0,0,20) on the crosshair, tower 1 at
            // (10,0,20) beside it.
            GameObject obj = UnityEngine.Object.Instantiate(manager.SampleDefendTower.gameObject, new Vector3(10 * i, 0, 20), Quaternion.identity) as GameObject;
            DefendTower tower = Manager.DefendTowers[i] = obj.GetComponent<DefendTower>();
            tower.Initialize(manager.SampleTowerOverlayEffect, manager.SampleDefenderHealth, i);
            // Towers from index 2 on are created but never activated, and get no bot in World.
            if (i >= 2)
                continue;
            obj.SetActive(true);
            BotDefenderTerrorist bot = w.Bots[i] = tower.TerroristBot;
            // With the FSM off, a bot acts only when the test calls it. The AI tests pass true and
            // let it act.
            bot.GetComponent<PlayMakerFSM>().enabled = withFsm;
            bot.Reset(100, 0, 10, 100, 0, false);
            bot.Shield.Reset(Database.Towers[1], new ClientTower { ID = ClientTowerID.Rifle, Level = 1 });
        }

        // one striker of the team, from the GUI scene's prefab
        GameObject strikerObj = UnityEngine.Object.Instantiate(manager.SampleStrikerBot.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
        w.Striker = strikerObj.GetComponent<BotStriker>();
        w.Striker.Initialize(0);
        Manager.StrikerBots = new[] { w.Striker };
        strikerObj.GetComponent<PlayMakerFSM>().enabled = withFsm;
        // The striker's client record is filled before w.Striker.Reset reads its data.
        Manager.Client.Strikers[0] = new ClientStriker { RankLvl = 1, WeaponLvl = 1, KevlarLvl = 1, Condition = ClientItemCondition.Ready };
        w.Striker.Reset(1);
        // Runs after every defender and the striker are placed. The defender test reads
        // ShootableCovers straight after Build returns.
        w.Covers.ResetCovers();
        return w;
    }

    /// <summary>
    /// Sets the position before parenting. SetParent keeps the world position, so the given
    /// position is a world position whatever the parent is.
    /// </summary>
    static GameObject Child(Transform parent, string name, Vector3 position, params Type[] components)
    {
        GameObject obj = new GameObject(name, components);
        obj.transform.position = position;
        if (parent != null)
            obj.transform.SetParent(parent);
        return obj;
    }

    /// <summary>
    /// OrientationTrans sits at the cover's own spot and UnhiddenTrans 1.5 m above it; for the open
    /// cover that is (6,0,0) and (6,1.5,0).
    /// </summary>
    static StrikerCover Cover(Transform parent, Vector3 position)
    {
        StrikerCover cover = Child(parent, "Cover", position, typeof(MeshRenderer)).AddComponent<StrikerCover>();
        cover.OrientationTrans = Child(cover.transform, "OrientationTrans", position, typeof(MeshRenderer)).transform;
        cover.UnhiddenTrans = Child(cover.transform, "UnhiddenTrans", position + new Vector3(0, 1.5f, 0), typeof(MeshRenderer)).transform;
        return cover;
    }

    /// <summary>
    /// Checks cond before each 1/30 s frame and once after the last one. For 4 s that is about 120
    /// frames. Unlike TestGame.RunUntil it does not sleep or advance the touch pad.
    /// </summary>
    static bool Run(Func<bool> cond, float seconds)
    {
        for (float t = 0; t < seconds; t += 1f / 30)
        {
            if (cond())
                return true;
            EngineLoop.Frame(1f / 30);
        }
        return cond();
    }

    #endregion

    [Fact]
    public void DamageAndDeath_ShieldKevlarKillsHeadshotsTheStarAndThePlayersDeath()
    {
        World w = Build(false);
        BotDefenderTerrorist first = w.Bots[0], last = w.Bots[1];
        // The shield's starting hit points, against which the first hit is measured.
        float shield = first.Shield.Hitpoint;

        // The defender is not yet revealed, so the 30 damage goes to the shield and its hit points
        // stay at 100.
        first.TakeHit(30, false, null, w.Rig.FPSCamera.transform, first.Head.position);
        Assert.Equal(100f, first.HitPoints.Value);
        Assert.Equal(shield - 30, first.Shield.Hitpoint);

        // Revealed, the same 30 damage reaches the body: 100 - 30 = 70, shown on the bar as 0.7.
        first.IsRevealed = true;
        first.TakeHit(30, false, null, w.Rig.FPSCamera.transform, first.Head.position);
        Assert.Equal(70f, first.HitPoints.Value);
        Assert.Equal(0.7f, first.HealthBar.prgHealth.value, 3);

        // The headshot flag adds to HeadShotedEnemies. No star is given while one enemy still
        // lives.
        first.TakeHit(100, true, null, w.Rig.FPSCamera.transform, first.Head.position);
        Assert.True(first.IsDead);
        Assert.Equal(1, w.Hud.KilledEnemies.Value);
        Assert.Equal(1, w.Hud.HeadShotedEnemies.Value);
        Assert.Equal(0, w.Hud.Stars.StarCount);
        Assert.False(w.Hud.AllEnemiesKilled);

        // a grenade (no shooter) through the intact shield still kills
        last.ApplyDamage(200, false, null, w.Rig.FPSCamera.transform, last.Head.position, BotBodyPart.BodyMaterial.Flesh);
        Assert.Equal(2, w.Hud.KilledEnemies.Value);
        Assert.Equal(1, w.Hud.HeadShotedEnemies.Value);
        Assert.Equal(1, w.Hud.Stars.StarCount);
        Assert.True(w.Hud.AllEnemiesKilled);

        // a shield at level 0 takes the first level's graphics and breaks
        last.Shield.Reset(Database.Towers[1], new ClientTower { ID = ClientTowerID.Rifle, Level = 0 });
        last.Shield.ApplyDamage(1000, last.Head.position, Vector3.forward);
        Assert.False(last.Shield.gameObject.activeSelf);

        // the player: the Kevlar takes half of each hit while charged; the player's death ends the strike
        Manager.Client.Equipments[(int)EquiptID.Kevlar - 1].Level = 1;
        // The element is read, changed and stored back so the change reaches the array even if
        // ExtraInfo holds a value type.
        ClientExtraInfo info = Manager.Client.ExtraInfo[0];
        info.KevlarPercent = 100;
        Manager.Client.ExtraInfo[0] = info;
        FPSPlayer player = w.Rig.FPSPlayerComponent;
        // Loading again makes the new Kevlar level and charge count toward health and absorption.
        player.LoadDataFromServer();
        Assert.Equal(Database.PlayerHealth(1), player.HitPoints.Value);

        float armour = Database.Equipments[(int)EquiptID.Kevlar].Prop2[1];
        // Of 40 damage the player loses 20 and the Kevlar takes 20. With an armour value of 80,
        // KevlarPercent would drop from 1 to 60 / 80 = 0.75.
        player.ApplyDamage(40, false, w.Bots[0], w.Bots[0].transform, player.Head.position, BotBodyPart.BodyMaterial.Flesh);
        Assert.Equal(Database.PlayerHealth(1) - 20, player.HitPoints.Value);
        Assert.Equal((armour - 20) / armour, player.KevlarPercent.Value, 3);

        // A killing hit on the player switches the game mode to FinishedStrike, ending the strike.
        player.ApplyDamage(1000, false, w.Bots[0], w.Bots[0].transform, player.Head.position, BotBodyPart.BodyMaterial.Flesh);
        Assert.True(player.IsDead);
        Assert.Equal(Manager.GameMODE.FinishedStrike, Manager.GameMode);
    }

    [Fact]
    public void DefenderShootsFromCoversInSight_RevealsShootsAndHidesByItsFsm()
    {
        World w = Build(true);
        // With the striker gone, the player is the only target the defender can take, as the next
        // asserts expect.
        w.Striker.gameObject.SetActive(false);
        BotDefenderTerrorist bot = w.Bots[0];
        // The wall traced in Build blocks the left cover's sight line, so only the right cover can
        // be shot at.
        Assert.Contains(w.OpenCover, bot.ShootableCovers);
        Assert.DoesNotContain(w.HiddenCover, bot.ShootableCovers);

        FPSPlayer player = w.Rig.FPSPlayerComponent;
        float health = player.HitPoints.Value;
        Assert.True(Run(() => bot.IsRevealed, 4));
        Assert.Same(player, bot.EngagedChar);
        // Passes only once a shot has lowered the player's health and the defender has hidden
        // again.
        Assert.True(Run(() => player.HitPoints.Value < health && !bot.IsRevealed, 5));

        // out of the strike the defenders keep to cover
        Manager.GameMode = Manager.GameMODE.FinishedStrike;
        Assert.False(Run(() => bot.IsRevealed, 4));
    }

    [Fact]
    public void StrikerWalksToTheNearestCoverAndHoldsIt()
    {
        World w = Build(true);
        // The cover manager is switched off and on before its lists are read.
        w.Covers.gameObject.SetActive(false);
        w.Covers.gameObject.SetActive(true);
        Assert.Contains(w.OpenCover, w.Covers.NormalDistCovers);
        Assert.Equal(2, w.Covers.CanMoveCovers.Count);  // each cover once

        // The striker starts at the origin. The open cover is 6 m away, the hidden one 10 m, so
        // the open cover is the nearest.
        Assert.True(Run(() => w.Striker.MyCover == w.OpenCover, 2));
        Assert.True(w.OpenCover.IsOccupied);
        // A squared distance under 0.25 means the striker stands within 0.5 m of the cover.
        Assert.True(Run(() => (w.Striker.transform.position - w.OpenCover.transform.position).sqrMagnitude < 0.25f, 10));
    }

    [Fact]
    public void AutoTriggerFiresOnADefenderUnderTheCrosshair_ReloadRefillsTheClip()
    {
        World w = Build(false);
        ClientExtraInfo info = Manager.Client.ExtraInfo[0];
        info.WeaponSlot1 = 4;
        info.WeaponSlot2 = 1;
        Manager.Client.ExtraInfo[0] = info;
        // Client.Weapons counts from zero, so weapon 4 is Weapons[3], while weaponOrder and
        // Database.Weapons below are indexed by the weapon number itself.
        Manager.Client.Weapons[3] = new ClientWeapon { Level = 1, Ammo = 100 };
        Manager.Client.Weapons[0] = new ClientWeapon { Level = 1, Ammo = 50 };
        PlayerWeapons weapons = w.Rig.WeaponsComponent;
        weapons.Reset();
        weapons.SelectFirstWeapon();
        WeaponBehavior rifle = weapons.weaponOrder[4].GetComponent<WeaponBehavior>();
        // One purchase fills the clip and keeps the rest in reserve: with a clip of 30, 100 ammo
        // splits into 30 loaded and 70 spare.
        int clip = Database.Weapons[4].MinAmmoPerBuy;
        Assert.Equal(clip, rifle.bulletsLeft);
        Assert.Equal(100 - clip, rifle.ammo);

        BotDefenderTerrorist bot = w.Bots[0];
        bot.IsRevealed = true;
        // A revealed defender under the crosshair draws no shot while auto-trigger is off.
        Assert.False(Run(() => rifle.bulletsLeft < clip, 0.5f));

        Manager.AutoTrigger = true;
        Assert.True(Run(() => bot.HitPoints.Value < 100, 1));
        Assert.True(rifle.bulletsLeft < clip);
        // The HUD ammo label must show the same count as the rifle's clip.
        Assert.Equal(rifle.bulletsLeft.ToString(), w.Hud.lblAmmo.text);
        Assert.True(weapons.CrossHair.HitCrossHairAlpha > 0);

        // manual trigger: the pad is not pressed, so the reload button refills the clip from the ammo
        Manager.AutoTrigger = false;
        w.Hud.btnReload_Clicked();
        // The clip refills within 3 s, and the reserve falls below its value at the start.
        Assert.True(Run(() => rifle.bulletsLeft == clip, 3));
        Assert.True(rifle.ammo < 100 - clip);
    }

    #region Through the game as the player runs it

    /// <summary>
    /// CurrentSection is null before the first section opens, which counts as not being there.
    /// </summary>
    static bool At(GUIControl.SECTION section)
    {
        return GUIControl.CurrentSection != null && GUIControl.CurrentSection.Section == section;
    }

    // what the server stand-in receives, line by line
    static List<string> ServerLog()
    {
        List<string> lines = new List<string>();
        // Reads TestGame's private server by reflection. Each call replaces the server's Log, so
        // only the latest list receives lines. The lock is shared with Received because lines may
        // arrive while a test reads.
        GameServer.Server server = (GameServer.Server)typeof(TestGame).GetField("server", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        server.Log = line => { lock (lines) lines.Add(line); };
        return lines;
    }

    static bool Received(List<string> log, CONSTANTS.PcktID id)
    {
        // The trailing space keeps a short name from matching a longer one: a name such as
        // "AtckMP" would not match "AtckMPStart …".
        lock (log)
            return log.Exists(line => line.StartsWith(id + " "));
    }

    // Home, the search for an opponent, its base, an attack point and the Attack button
    static List<string> LaunchAttack()
    {
        TestGame.Boot();
        List<string> log = ServerLog();
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.Home), 60));
        // the team: the first striker bought and hurried
        Manager.Session.SendRequest_StrkUpgrade(1, 0);
        Manager.Session.SendRequest_StrkHurry(1);
        // After the team request, the test moves to the attack screen, searches, and waits for the
        // opponent's base.
        GUIControl.Me.GoToSection(GUIControl.SECTION.AttackInit, string.Empty);
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.AttackInit), 5));
        GUIControl.Me.Attack.btnSearch_Clicked();
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.OppBase), 30));
        Attack();
        return log;
    }

    // an attack point tapped on the opponent's map, then the Attack button
    static void Attack()
    {
        // A condition that never holds simply runs 2 s of frames, about 60, so the base's map can
        // settle.
        TestGame.RunUntil(() => false, 2);
        WidgetOpponentBase oppBase = GUIControl.Me.OppBase;
        // Scans a 49 × 49 grid of screen points, the first at (width/50, height/50). Both loops
        // test the button, so the scan stops at the first tap that enables it.
        for (int x = 1; x < 50 && !oppBase.btnAttack.isEnabled; x++)
        {
            for (int y = 1; y < 50 && !oppBase.btnAttack.isEnabled; y++)
                oppBase.User_Taped(new Vector3(x * Screen.width / 50f, y * Screen.height / 50f, 0));
        }
        Assert.True(oppBase.btnAttack.isEnabled);
        // Tap throws if no active button of that name exists, which fails the test.
        TestGame.Tap("btnAttack");
    }

    static List<string> StartStrike()
    {
        List<string> log = LaunchAttack();
        // The game must reach the Strike section and also switch its mode to Strike.
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.Strike) && Manager.GameMode == Manager.GameMODE.Strike, 30));
        return log;
    }

    [Fact]
    public void SinglePlayerMission_OnlyTheFirstIsOpen_ItsEndIsSentAsAtckSPFin()
    {
        TestGame.Boot();
        List<string> log = ServerLog();
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.Home), 60));
        GUIControl.Me.GoToSection(GUIControl.SECTION.AttackInit, string.Empty);
        GUIMissionIcon[] missions = GUIControl.Me.Attack.Missions;
        // The first mission's lock must vanish while the second stays, so only mission 0 can be
        // started.
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.AttackInit) && !missions[0].iconLock.gameObject.activeSelf, 5));
        Assert.True(missions[1].iconLock.gameObject.activeSelf);

        missions[0].IsSelected = true;  // a tap on its icon
        TestGame.RunUntil(() => false, 1);
        TestGame.Tap("btnStartMission");
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.OppBase), 5));
        Assert.Equal(-2, Manager.Opponent.ClientID);
        // The opponent's money is the first mission's loot divided by LootPercent.
        Assert.Equal((int)(Database.SinglePlayerMissions.MissionLoots[1] / Database.LootPercent), Manager.Opponent.Money);

        Attack();
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.Strike) && Manager.GameMode == Manager.GameMODE.Strike, 30));
        // One second left forces the end, which must reach the server as AtckSPFin and never as
        // AtckMPStart.
        GUIControl.Me.StrikeHUD.BattleTime.Value = 1;
        Assert.True(TestGame.RunUntil(() => Received(log, CONSTANTS.PcktID.AtckSPFin), 15));
        Assert.False(Received(log, CONSTANTS.PcktID.AtckMPStart));
    }

    [Fact]
    public void ViewTheOpponentBaseAndLaunchTheAttack()
    {
        List<string> log = LaunchAttack();
        Assert.True(TestGame.RunUntil(() => Received(log, CONSTANTS.PcktID.AtckMPStart), 5));
        // Only the first team slot is filled, matching the upgrade and hurry requests for striker
        // 1 in LaunchAttack.
        Assert.Equal(new[] { 1, 0, 0 }, Manager.StrikerTeamID);
        // The load may pass within one check, so either section counts.
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.LoadOpponentBase) || At(GUIControl.SECTION.StrikeBegin), 5));
        Assert.Equal(Database.BattleTime, GUIControl.Me.StrikeHUD.BattleTime.Value);
    }

    [Fact]
    public void LoadTheOpponentBaseAndRunTheStrikeIntro()
    {
        LaunchAttack();
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.StrikeBegin), 30));
        Assert.Equal(Manager.GameMODE.PrepareStrike, Manager.GameMode);
        // The player's health matches the level derived from the client's XP.
        Assert.Equal(Database.PlayerHealth(Database.XPtoLevel(Manager.Client.XP)), PlayerAssets.Me.FPSPlayerComponent.HitPoints.Value);
        Assert.NotSame(GUIControl.Me.NGUICamera, PlayerAssets.Me.FPSCamera);
        for (int i = 0; i < Manager.DefendTowers.Length; i++)
            Assert.Equal(Manager.Opponent.Towers[i].ID != ClientTowerID.None, Manager.DefendTowers[i].gameObject.activeInHierarchy);
        for (int i = 0; i < 3; i++)
            Assert.Equal(Manager.StrikerTeamID[i] != 0, Manager.StrikerBots[i].gameObject.activeInHierarchy);
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.Strike), 10));
    }

    [Fact]
    public void TheStrike_ButtonsTimerTeamAndTimeOut()
    {
        StartStrike();
        WidgetStrike hud = GUIControl.Me.StrikeHUD;
        InputControl input = PlayerAssets.Me.InputComponent;

        TestGame.Tap("btnZoom");
        // The tap sets zoomHold at once, and the field of view narrows over the next second.
        Assert.True(input.zoomHold);
        float fov = PlayerAssets.Me.FPSCamera.fieldOfView;
        TestGame.RunUntil(() => false, 1);
        Assert.True(PlayerAssets.Me.FPSCamera.fieldOfView < fov);

        TestGame.Tap("btnChangeWeapon");
        // The flag clears once the press is handled, and the second weapon slot becomes current.
        Assert.True(TestGame.RunUntil(() => !input.selectNextPress, 1));
        Assert.Equal(Manager.Client.ExtraInfo[0].WeaponSlot2, PlayerAssets.Me.WeaponsComponent.currentWeapon);

        BotStriker striker = Array.Find(Manager.StrikerBots, bot => bot.gameObject.activeInHierarchy);
        Vector3 start = striker.transform.position;
        TestGame.Tap("btnGo");
        Assert.True(TestGame.RunUntil(() => !input.teamMovePress, 1));
        // The team order must move the first active striker more than 1 m within 20 s.
        Assert.True(TestGame.RunUntil(() => (striker.transform.position - start).sqrMagnitude > 1, 20));

        int time = hud.BattleTime.Value;
        TestGame.RunUntil(() => false, 3);
        Assert.True(hud.BattleTime.Value < time);

        // Two seconds left lets the timer run out, and the strike ends within 10 s.
        hud.BattleTime.Value = 2;
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.StrikeEnd), 10));
    }

    [Fact]
    public void StrikeEnded_ResultsSentShownAndBackHome()
    {
        List<string> log = StartStrike();
        WidgetStrike hud = GUIControl.Me.StrikeHUD;
        // Sets the opponent's money before the strike ends.
        Manager.Opponent.Money = 30000;
        int money = Manager.Client.Money;
        foreach (DefendTower tower in Manager.DefendTowers)
        {
            // Only active towers hold defenders. A damage of 1e6 kills even through a shield.
            if (tower.gameObject.activeInHierarchy)
                tower.TerroristBot.ApplyDamage(1e6f, true, null, PlayerAssets.Me.FPSCamera.transform, tower.transform.position, BotBodyPart.BodyMaterial.Flesh);
        }
        Assert.True(TestGame.RunUntil(() => hud.Stars.StarCount == 1, 5));

        // the bomb and the safe, each held for its time (the player set beside it): the third star ends the strike
        for (int i = 0; i < 2; i++)
        {
            // The player moves onto special tower i: the first wait needs 2 stars, the second
            // needs 3.
            PlayerAssets.Me.playerObj.transform.position = Manager.SpecialTowers[i].transform.position;
            Assert.True(TestGame.RunUntil(() => hud.Stars.StarCount == 2 + i, 10));
        }
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.StrikeEnd), 20));
        Assert.True(TestGame.RunUntil(() => Received(log, CONSTANTS.PcktID.AtckMPFin), 5));
        Assert.True(Manager.Client.Money > money);
        Assert.Equal(GUIControl.Me.StrikeEnd.strVictory, GUIControl.Me.StrikeEnd.lblTitle.text);
        // N0 groups thousands, so a gain of 4500 shows as "4,500" under an English culture.
        Assert.True(TestGame.RunUntil(() => GUIControl.Me.StrikeEnd.Stars.StarCount == 3 &&
            GUIControl.Me.StrikeEnd.lblTotalMoney.text == string.Format("{0:N0}", Manager.Client.Money - money), 10));

        Assert.True(TestGame.RunUntil(() => GUIControl.Me.StrikeEnd.btnReturnToBase.isEnabled, 30));
        TestGame.Tap("btnReturnToBase");
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.Home), 60));
    }

    [Fact]
    public void ControlSettings_SensitivityAndAutoTrigger()
    {
        TestGame.Boot();
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.Home), 60));
        GUIControl.Me.GoToSection(GUIControl.SECTION.Setting, string.Empty);
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.Setting), 5));
        TestGame.RunUntil(() => false, 1);

        // the pad lies at the left of the sensitivity button: low; it is the pad the player looks with
        GUIThreeStateSensitivity sensitivity = UnityEngine.Object.FindObjectsOfType<GUIThreeStateSensitivity>()[0];
        Assert.True(TouchPad.Tap(sensitivity.name, 1, -1));
        Assert.Equal(sensitivity.LowSensFactor, sensitivity.lookTouch.SettingSensitivity);
        Assert.Same(sensitivity.lookTouch, PlayerAssets.Me.InputComponent.LookPad);

        // After a clean boot with no saved prefs, auto-trigger starts on, and one tap on its
        // switch turns it off.
        Assert.True(Manager.AutoTrigger);
        TestGame.Tap(UnityEngine.Object.FindObjectsOfType<GUIOnOffAutoTrigger>()[0].name);
        Assert.False(Manager.AutoTrigger);
    }

    #endregion
}
