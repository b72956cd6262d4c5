using System;
using System.Collections.Generic;
using System.Reflection;
using HutongGames.PlayMaker;
using ServerClientCommon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Network")]
public class StrikeTests : IDisposable
{
    public void Dispose()
    {
        TestGame.Stop();
        EngineLoop.Reset();
    }

    #region Rules: a small strike world (player rig, two defenders, two covers, a wall)

    class World
    {
        public PlayerAssets Rig;
        public WidgetStrike Hud;
        public BotDefenderTerrorist[] Bots = new BotDefenderTerrorist[2];
        public StrikerCover OpenCover, HiddenCover;
    }

    const int WallLayer = 8;

    // The player at the origin looking along +z; defender 0 on the crosshair 20 m ahead, defender 1 beside it;
    // a wall hides the left cover from defender 0.
    static World Build(bool withFsm)
    {
        EngineLoop.Reset();
        World w = new World();
        DefendTower[] towers = new DefendTower[2];
        SceneManager.SceneBuilt = SceneFiller.Fill;
        SceneManager.RegisterBuilder("StrikeRules", () =>
        {
            GameObject gui = new GameObject("GUI");
            gui.SetActive(false);
            GUIControl.Me = gui.AddComponent<GUIControl>();
            w.Hud = GUIControl.Me.StrikeHUD = Child(gui.transform, "StrikeHUD", Vector3.zero).AddComponent<WidgetStrike>();

            w.Rig = new GameObject("PlayerAssets").AddComponent<PlayerAssets>();
            w.Rig.FPSCamera = new GameObject("FPSCamera").AddComponent<Camera>();

            StrikeCoverManager covers = new GameObject("Covers").AddComponent<StrikeCoverManager>();
            w.OpenCover = Cover(covers.transform, new Vector3(5, 0, 0));
            w.HiddenCover = Cover(covers.transform, new Vector3(-10, 0, 0));
            GameObject wall = Child(null, "Wall", new Vector3(-5, 1.5f, 10));
            wall.transform.localScale = new Vector3(2, 4, 2);
            wall.AddComponent<BoxCollider>();
            wall.layer = WallLayer;

            for (int i = 0; i < 2; i++)
            {
                towers[i] = Child(null, "Tower" + i, new Vector3(10 * i, 0, 20)).AddComponent<DefendTower>();
                towers[i].TerroristBot = w.Bots[i] = Defender(towers[i].transform, withFsm);
            }
        });
        SceneManager.LoadScene("StrikeRules");

        GameObject managerObj = new GameObject("Manager");
        managerObj.SetActive(false);
        Manager.Me = managerObj.AddComponent<Manager>();
        Manager.Me.LayerLOS = Manager.Me.LayerWorldCollision = 1 << WallLayer;
        Manager.Client = new GameClient();
        Manager.Client.AllocateAdditionalInfo();
        Manager.Opponent = new GameClient();
        Manager.Opponent.AllocateAdditionalInfo();
        Manager.Opponent.Money = 10000;
        Manager.DefendTowers = towers;
        Manager.StrikerBots = new BotStriker[0];
        Manager.GameMode = Manager.GameMODE.Strike;
        Manager.AutoTrigger = false;
        w.Hud.TotalEnemies.Value = 2;
        w.Hud.Stars.Stars = new[] { Child(null, "Star1", Vector3.zero), Child(null, "Star2", Vector3.zero), Child(null, "Star3", Vector3.zero) };
        w.Rig.Initialize();
        w.Rig.FPSPlayerComponent.LoadDataFromServer();
        foreach (BotDefenderTerrorist bot in w.Bots)
        {
            bot.HealthBar = Child(null, "Health", Vector3.zero).AddComponent<GUIDefenderHealth>();
            bot.HealthBar.prgHealth = bot.HealthBar.gameObject.AddComponent<UIProgressBar>();
            bot.HealthBar.prgHealthGlow = bot.HealthBar.prgHealth;
            bot.Reset(100, 0, 10, 100, 0, false);
            bot.Shield.Reset(Database.Towers[1], new ClientTower { ID = ClientTowerID.Rifle, Level = 1 });
        }
        return w;
    }

    static GameObject Child(Transform parent, string name, Vector3 position)
    {
        GameObject obj = new GameObject(name);
        obj.transform.position = position;
        if (parent != null)
            obj.transform.SetParent(parent);
        return obj;
    }

    static StrikerCover Cover(Transform parent, Vector3 position)
    {
        GameObject obj = Child(parent, "Cover", position);
        obj.AddComponent<MeshRenderer>();
        StrikerCover cover = obj.AddComponent<StrikerCover>();
        cover.OrientationTrans = Child(obj.transform, "OrientationTrans", position).transform;
        cover.OrientationTrans.gameObject.AddComponent<MeshRenderer>();
        cover.UnhiddenTrans = Child(obj.transform, "UnhiddenTrans", position + new Vector3(0, 1.5f, 0)).transform;
        cover.UnhiddenTrans.gameObject.AddComponent<MeshRenderer>();
        return cover;
    }

    // a terrorist as its prefab holds it: animator, FSM, head and chest zones, one weapon, a one-level shield
    static BotDefenderTerrorist Defender(Transform tower, bool withFsm)
    {
        Vector3 pos = tower.position;
        GameObject obj = Child(tower, "Terrorist", pos);
        obj.AddComponent<Animator>();
        PlayMakerFSM fsm = obj.AddComponent<PlayMakerFSM>();
        if (withFsm)
            DefenderFsm(fsm.Fsm);
        BotDefenderTerrorist bot = obj.AddComponent<BotDefenderTerrorist>();
        bot.Head = Child(obj.transform, "Head", pos + new Vector3(0, 1.6f, 0)).transform;
        BotBodyPart head = bot.Head.gameObject.AddComponent<BotBodyPart>();
        head.IsHead = true;
        head.Radius = 0.2f;
        head.DamageMultiplier = 2;
        Child(obj.transform, "Chest", pos + new Vector3(0, 1.2f, 0)).AddComponent<BotBodyPart>();

        bot.Weapon = Child(obj.transform, "Weapon", pos + new Vector3(0, 1.3f, 0.5f)).AddComponent<BotWeapon>();
        BotWeapon.BotWeaponObject weapon = new BotWeapon.BotWeaponObject();
        weapon.WeaponObj = Child(bot.Weapon.transform, "Rifle", pos);
        weapon.MuzzleFlashEffect = Child(weapon.WeaponObj.transform, "Muzzle", pos);
        weapon.Magazine = 3;
        weapon.BurstBulletsMax = 3;
        weapon.DamageCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
        typeof(BotWeapon).GetField("Weapons", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(bot.Weapon, new[] { weapon });

        bot.Shield = Child(tower, "Shield", pos + new Vector3(0, 0, -1)).AddComponent<DefendShield>();
        bot.Shield.MyDefender = bot;
        DefendShield.DefenderShieldLevel level = new DefendShield.DefenderShieldLevel();
        level.ShieldOK = Child(bot.Shield.transform, "OK", pos);
        level.ShieldDestroyed = Child(bot.Shield.transform, "Destroyed", pos);
        level.ImpactEffect = Child(bot.Shield.transform, "Impact", pos);
        level.DestroyEffect = Child(bot.Shield.transform, "Destroy", pos);
        bot.Shield.ShieldLevels = new[] { level };
        return bot;
    }

    // the defender's AI clock, as its FSM asset holds it (see BotDefenderTerrorist)
    static void DefenderFsm(Fsm fsm)
    {
        fsm.StartState = "In Cover";
        fsm.AddState("In Cover").AddTransition(Fsm.FinishedEvent, "Select Enemy").WaitVariable = "IncoverDuration";
        fsm.AddState("Select Enemy", "AI_SelectEnemy").AddTransition("EnemyFound", "Unhide").AddTransition("NoEnemy", "In Cover");
        fsm.AddState("Unhide", "AI_Unhide").AddTransition(Fsm.FinishedEvent, "Shooting").WaitVariable = "UnhideDuration";
        fsm.AddState("Shooting", "AI_Shooting").AddTransition("FinishedShooting", "Hide").AddTransition("OutOfAmmo", "Reloading").RepeatVariable = "RateOfFire";
        fsm.AddState("Reloading").AddTransition(Fsm.FinishedEvent, "Reloaded").WaitVariable = "ReloadDuration";
        fsm.AddState("Reloaded", "AI_Reloading").AddTransition("FinishedReloading", "Hide");
        fsm.AddState("Hide", "AI_Hide").AddTransition(Fsm.FinishedEvent, "In Cover").WaitVariable = "HideDuration";
        fsm.AddGlobalTransition("SelectEnemy", "Select Enemy");
        fsm.Variables.GetFsmFloat("IncoverDuration").Value = 0.5f;
        fsm.Variables.GetFsmFloat("UnhideDuration").Value = 0.3f;
        fsm.Variables.GetFsmFloat("HideDuration").Value = 0.3f;
    }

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
    public void DefenderHidesBehindShield_DiesForKillsHeadshotsAndTheLastOneGivesAStar()
    {
        World w = Build(false);
        BotDefenderTerrorist first = w.Bots[0], last = w.Bots[1];
        float shield = first.Shield.Hitpoint;

        first.TakeHit(30, false, null, w.Rig.FPSCamera.transform, first.Head.position);
        Assert.Equal(100f, first.HitPoints.Value);
        Assert.Equal(shield - 30, first.Shield.Hitpoint);

        first.IsRevealed = true;
        first.TakeHit(30, false, null, w.Rig.FPSCamera.transform, first.Head.position);
        Assert.Equal(70f, first.HitPoints.Value);
        Assert.Equal(0.7f, first.HealthBar.prgHealth.value, 3);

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
    }

    [Fact]
    public void DefenderShootsFromCoversInSight_RevealsShootsAndHidesByItsFsm()
    {
        World w = Build(true);
        BotDefenderTerrorist bot = w.Bots[0];
        Assert.Contains(w.OpenCover, bot.ShootableCovers);
        Assert.DoesNotContain(w.HiddenCover, bot.ShootableCovers);

        FPSPlayer player = w.Rig.FPSPlayerComponent;
        float health = player.HitPoints.Value;
        Assert.True(Run(() => bot.IsRevealed, 2));
        Assert.Same(player, bot.EngagedChar);
        Assert.True(Run(() => player.HitPoints.Value < health && !bot.IsRevealed, 3));

        // out of the strike the defenders keep to cover
        Manager.GameMode = Manager.GameMODE.FinishedStrike;
        Assert.False(Run(() => bot.IsRevealed, 2));
    }

    [Fact]
    public void PlayerKevlarTakesHalfTheDamage_AndThePlayersDeathEndsTheStrike()
    {
        World w = Build(false);
        Manager.Client.Equipments[(int)EquiptID.Kevlar - 1].Level = 1;
        ClientExtraInfo info = Manager.Client.ExtraInfo[0];
        info.KevlarPercent = 100;
        Manager.Client.ExtraInfo[0] = info;
        FPSPlayer player = w.Rig.FPSPlayerComponent;
        player.LoadDataFromServer();
        Assert.Equal(Database.PlayerHealth(1), player.HitPoints.Value);

        float armour = Database.Equipments[(int)EquiptID.Kevlar].Prop2[1];
        player.ApplyDamage(40, false, w.Bots[0], w.Bots[0].transform, player.Head.position, BotBodyPart.BodyMaterial.Flesh);
        Assert.Equal(Database.PlayerHealth(1) - 20, player.HitPoints.Value);
        Assert.Equal((armour - 20) / armour, player.KevlarPercent.Value, 3);

        player.ApplyDamage(1000, false, w.Bots[0], w.Bots[0].transform, player.Head.position, BotBodyPart.BodyMaterial.Flesh);
        Assert.True(player.IsDead);
        Assert.Equal(Manager.GameMODE.FinishedStrike, Manager.GameMode);
    }

    [Fact]
    public void AutoTriggerFiresOnADefenderUnderTheCrosshair_ButtonsReloadAndSwitchWeapons()
    {
        World w = Build(false);
        ClientExtraInfo info = Manager.Client.ExtraInfo[0];
        info.WeaponSlot1 = 4;
        info.WeaponSlot2 = 1;
        Manager.Client.ExtraInfo[0] = info;
        Manager.Client.Weapons[3] = new ClientWeapon { Level = 1, Ammo = 100 };
        Manager.Client.Weapons[0] = new ClientWeapon { Level = 1, Ammo = 50 };
        PlayerWeapons weapons = w.Rig.WeaponsComponent;
        weapons.Reset();
        weapons.SelectFirstWeapon();
        WeaponBehavior rifle = weapons.weaponOrder[4].GetComponent<WeaponBehavior>();
        int clip = Database.Weapons[4].MinAmmoPerBuy;
        Assert.Equal(clip, rifle.bulletsLeft);
        Assert.Equal(100 - clip, rifle.ammo);

        BotDefenderTerrorist bot = w.Bots[0];
        bot.IsRevealed = true;
        Assert.False(Run(() => rifle.bulletsLeft < clip, 0.5f));

        Manager.AutoTrigger = true;
        Assert.True(Run(() => bot.HitPoints.Value < 100, 1));
        Assert.True(rifle.bulletsLeft < clip);
        Assert.Equal(rifle.bulletsLeft.ToString(), w.Hud.lblAmmo.text);

        // manual trigger: the pad is not pressed, so the reload button refills the clip from the ammo
        Manager.AutoTrigger = false;
        w.Hud.btnReload_Clicked();
        Assert.True(Run(() => rifle.bulletsLeft == clip, 3));
        Assert.True(rifle.ammo < 100 - clip);

        w.Hud.btnChangeWeapon_Clicked();
        Assert.True(Run(() => weapons.weaponOrder[1].activeInHierarchy && !rifle.gameObject.activeInHierarchy, 0.5f));
        Assert.Equal(Database.Weapons[1].Name, w.Hud.lblWeaponName.text);
    }

    #region Jobs: through the game as the player runs it

    static bool At(GUIControl.SECTION section)
    {
        return GUIControl.CurrentSection != null && GUIControl.CurrentSection.Section == section;
    }

    // what the server stand-in receives, line by line
    static List<string> ServerLog()
    {
        List<string> lines = new List<string>();
        GameServer.Server server = (GameServer.Server)typeof(TestGame).GetField("server", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        server.Log = line => { lock (lines) lines.Add(line); };
        return lines;
    }

    static bool Received(List<string> log, CONSTANTS.PcktID id)
    {
        lock (log)
            return log.Exists(line => line.StartsWith(id + " "));
    }

    // Home, the search for an opponent, its base, an attack point and the Attack button
    static List<string> LaunchAttack()
    {
        TestGame.Boot();
        List<string> log = ServerLog();
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.Home), 60));
        GUIControl.Me.GoToSection(GUIControl.SECTION.AttackInit, string.Empty);
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.AttackInit), 5));
        TestGame.Tap("btnSearch");
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.OppBase), 30));
        TestGame.RunUntil(() => false, 2);

        WidgetOpponentBase oppBase = GUIControl.Me.OppBase;
        for (int x = 1; x < 10 && !oppBase.btnAttack.isEnabled; x++)
        {
            for (int y = 1; y < 10 && !oppBase.btnAttack.isEnabled; y++)
                oppBase.User_Taped(new Vector3(x * Screen.width / 10f, y * Screen.height / 10f, 0));
        }
        Assert.True(oppBase.btnAttack.isEnabled);
        TestGame.Tap("btnAttack");
        return log;
    }

    static List<string> StartStrike()
    {
        List<string> log = LaunchAttack();
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.Strike) && Manager.GameMode == Manager.GameMODE.Strike, 30));
        return log;
    }

    [Fact]
    public void Job31_ViewTheOpponentBaseAndLaunchTheAttack()
    {
        List<string> log = LaunchAttack();
        Assert.True(TestGame.RunUntil(() => Received(log, CONSTANTS.PcktID.AtckMPStart), 5));
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.LoadOpponentBase) || At(GUIControl.SECTION.StrikeBegin), 5));
        Assert.Equal(Database.BattleTime, GUIControl.Me.StrikeHUD.BattleTime.Value);
    }

    [Fact]
    public void Job32_LoadTheOpponentBaseAndRunTheStrikeIntro()
    {
        LaunchAttack();
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.StrikeBegin), 30));
        Assert.Equal(Manager.GameMODE.PrepareStrike, Manager.GameMode);
        Assert.Equal(Database.PlayerHealth(Database.XPtoLevel(Manager.Client.XP)), PlayerAssets.Me.FPSPlayerComponent.HitPoints.Value);
        for (int i = 0; i < Manager.DefendTowers.Length; i++)
            Assert.Equal(Manager.Opponent.Towers[i].ID != ClientTowerID.None, Manager.DefendTowers[i].gameObject.activeInHierarchy);
        for (int i = 0; i < 3; i++)
            Assert.Equal(Manager.StrikerTeamID[i] != 0, Manager.StrikerBots[i].gameObject.activeInHierarchy);
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.Strike), 10));
    }

    [Fact]
    public void Job33_TheStrike_ButtonsTimerTeamAndTimeOut()
    {
        StartStrike();
        WidgetStrike hud = GUIControl.Me.StrikeHUD;
        InputControl input = PlayerAssets.Me.InputComponent;

        TestGame.Tap("btnZoom");
        Assert.True(input.zoomHold);
        float fov = PlayerAssets.Me.FPSCamera.fieldOfView;
        TestGame.RunUntil(() => false, 1);
        Assert.True(PlayerAssets.Me.FPSCamera.fieldOfView < fov);

        TestGame.Tap("btnChangeWeapon");
        Assert.True(TestGame.RunUntil(() => !input.selectNextPress, 1));
        Assert.Equal(Manager.Client.ExtraInfo[0].WeaponSlot2, PlayerAssets.Me.WeaponsComponent.currentWeapon);

        BotStriker striker = Array.Find(Manager.StrikerBots, bot => bot.gameObject.activeInHierarchy);
        Vector3 start = striker.transform.position;
        TestGame.Tap("btnGo");
        Assert.True(TestGame.RunUntil(() => !input.teamMovePress, 1));
        Assert.True(TestGame.RunUntil(() => (striker.transform.position - start).sqrMagnitude > 1, 20));

        int time = hud.BattleTime.Value;
        TestGame.RunUntil(() => false, 3);
        Assert.True(hud.BattleTime.Value < time);

        hud.BattleTime.Value = 2;
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.StrikeEnd), 10));
    }

    [Fact]
    public void Job34_StrikeEnded_ResultsSentShownAndBackHome()
    {
        List<string> log = StartStrike();
        WidgetStrike hud = GUIControl.Me.StrikeHUD;
        int money = Manager.Client.Money;
        foreach (DefendTower tower in Manager.DefendTowers)
        {
            if (tower.gameObject.activeInHierarchy)
                tower.TerroristBot.ApplyDamage(1e6f, true, null, PlayerAssets.Me.FPSCamera.transform, tower.transform.position, BotBodyPart.BodyMaterial.Flesh);
        }
        Assert.Equal(hud.TotalEnemies.Value, hud.KilledEnemies.Value);
        Assert.Equal(hud.TotalEnemies.Value, hud.HeadShotedEnemies.Value);
        Assert.True(TestGame.RunUntil(() => hud.Stars.StarCount == 1, 5));

        hud.BattleTime.Value = 1;
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.StrikeEnd), 10));
        Assert.True(TestGame.RunUntil(() => Received(log, CONSTANTS.PcktID.AtckMPFin), 5));
        Assert.True(Manager.Client.Money > money);
        Assert.Equal(GUIControl.Me.StrikeEnd.strDefeat, GUIControl.Me.StrikeEnd.lblTitle.text);

        Assert.True(TestGame.RunUntil(() => GUIControl.Me.StrikeEnd.btnReturnToBase.isEnabled, 30));
        TestGame.Tap("btnReturnToBase");
        Assert.True(TestGame.RunUntil(() => At(GUIControl.SECTION.Home), 60));
    }

    #endregion
}
