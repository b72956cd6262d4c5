using System;
using System.IO;
using System.Reflection;
using HutongGames.PlayMaker;
using UnityEngine;

// The objects of the "Soule" (headquarters hangar) and "Level<n>" (base) scenes, as their scene files would hold them.
public static class BaseScenes
{
    const float BaseSize = 100f;        // metres across the base (the LOS plane is 10 x 10 scaled by BaseSize / 10)
    const float BaseHeight = 10f;       // the height range of the base grid

    public static void BuildSoule()
    {
        GameObject table = new GameObject("Table");

        GameObject camObj = new GameObject("SouleCam");
        camObj.AddComponent<Camera>();
        SouleCamera souleCam = camObj.AddComponent<SouleCamera>();
        souleCam.TableTarget = table.transform;
        souleCam.TableCamTransform = new GameObject("TableCamTransform").transform;
        souleCam.TableCamHeight = 10f;
        souleCam.CamDist = 12f;
        souleCam.ATMTransform = Place(new GameObject("ATMTransform"), new Vector3(6f, 2f, 4f), new Vector3(0f, 90f, 0f)).transform;
        souleCam.Curve1 = Ease();
        souleCam.Curve2 = Ease();
        // the headquarters view, where SouleCamera takes the camera
        LookAt(camObj, new Vector3(0f, 10f, 12f).normalized * souleCam.CamDist, Vector3.zero);

        SouleManager manager = new GameObject("SouleManager").AddComponent<SouleManager>();
        manager.SouleCam = souleCam;
        manager.Player = Soldier(manager, "Soule Player", 0, new Vector3(-3f, 0f, 0f));
        manager.SouleBots = new SouleBot[ServerClientCommon.Database.StrikerBots.Length - 1];
        for (int i = 0; i < manager.SouleBots.Length; i++)
            manager.SouleBots[i] = Soldier(manager, "Soule Bot " + (i + 1), i + 1, new Vector3(-1f + 2f * i, 0f, 0f));
    }

    // A soldier at the table; a tap on him (his button) selects him.
    static SouleBot Soldier(SouleManager manager, string name, int botID, Vector3 position)
    {
        GameObject obj = Place(new GameObject(name), position, Vector3.zero);
        SouleBot bot = obj.AddComponent<SouleBot>();
        obj.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => manager.Select(bot)));
        bot.BotID = botID;
        if (botID > 0)
        {
            bot.SpecialAbility = GUIControl.PersianFix(ServerClientCommon.Database.StrikerBots[botID].BotName);
            bot.Description1 = string.Empty;
            bot.Description2 = string.Empty;
        }
        bot.HeadOffset = new Vector3(0f, 1.7f, 0f);
        bot.ChestOffset = new Vector3(0f, 1.3f, 0f);
        bot.ActiveColor = Color.green;
        bot.DeactiveColor = Color.gray;
        bot.UpgradingColor = Color.yellow;
        bot.HealingColor = Color.blue;

        GameObject model = new GameObject("Model");
        model.transform.SetParent(obj.transform);
        bot.HumanModelRenderers = new GameObject[] { model };
        Transform cameraTrans = new GameObject("CameraTrans").transform;
        cameraTrans.SetParent(obj.transform);
        Place(cameraTrans.gameObject, position + new Vector3(0f, 1.5f, 2.5f), new Vector3(0f, 180f, 0f));
        bot.CameraTrans = cameraTrans;
        return bot;
    }

    // The GUI scene's prefabs that Manager copies into the 20 towers, the bomb and the safe: a tower holds the
    // build-time model with a skin per tower type, the defender and his shield with a look per level.
    public static void BuildTowerSamples(Manager manager, GameObject parent)
    {
        GameObject towerObj = new GameObject("SampleDefendTower");
        towerObj.transform.SetParent(parent.transform);
        DefendTower tower = towerObj.AddComponent<DefendTower>();
        int types = ServerClientCommon.Database.Towers.Length - 1;

        GameObject showcaseObj = Part(towerObj, "ShowcaseBot", Vector3.zero);
        tower.ShowcaseBot = showcaseObj.AddComponent<BotDefenderShowcase>();
        tower.ShowcaseBot.Skins = new GameObject[types];
        for (int i = 0; i < types; i++)
            tower.ShowcaseBot.Skins[i] = Part(showcaseObj, "Skin " + (i + 1), Vector3.zero);

        // the defender: animator, AI clock, a skin and a weapon per tower type, head and chest hit zones
        GameObject botObj = Part(towerObj, "TerroristBot", Vector3.zero);
        botObj.AddComponent<Animator>();
        DefenderFsm(botObj.AddComponent<PlayMakerFSM>().Fsm);
        BotDefenderTerrorist bot = botObj.AddComponent<BotDefenderTerrorist>();
        tower.TerroristBot = bot;
        bot.Skins = new GameObject[types];
        for (int i = 0; i < types; i++)
            bot.Skins[i] = Part(botObj, "Skin " + (i + 1), Vector3.zero);
        HitZonesAndWeapon(bot, botObj);
        // rifle, shotgun, pistol, sniper, machine gun: seconds between shots and reach
        string[] names = new string[types];
        for (int i = 0; i < types; i++)
            names[i] = ServerClientCommon.Database.Towers[i + 1].Name;
        Arm(bot.Weapon, names, new float[] { 0.25f, 0.8f, 0.5f, 1.5f, 0.12f }, new float[] { 60f, 25f, 40f, 150f, 60f });

        GameObject shieldObj = Part(towerObj, "Shield", new Vector3(0f, 0f, 1f));
        DefendShield shield = shieldObj.AddComponent<DefendShield>();
        shield.MyDefender = bot;
        shield.ShieldLevels = new DefendShield.DefenderShieldLevel[ServerClientCommon.Database.Towers[1].Healths.Length - 1];
        for (int i = 0; i < shield.ShieldLevels.Length; i++)
        {
            DefendShield.DefenderShieldLevel level = new DefendShield.DefenderShieldLevel();
            level.Name = "Level " + (i + 1);
            level.ShieldOK = ShieldPart(shieldObj, level.Name + " OK");
            level.ShieldDestroyed = ShieldPart(shieldObj, level.Name + " Destroyed");
            level.ImpactEffect = ShieldPart(shieldObj, level.Name + " Impact");
            level.DestroyEffect = ShieldPart(shieldObj, level.Name + " Destroy");
            shield.ShieldLevels[i] = level;
        }
        bot.Shield = shield;
        manager.SampleDefendTower = tower;

        GameObject specialObj = new GameObject("SampleSpecialTower");
        specialObj.transform.SetParent(parent.transform);
        manager.SampleSpecialTower = specialObj.AddComponent<SpecialTower>();
    }

    // The GUI scene's striker prefab that Manager copies into the strike team (under StrikeTeamParent, which is shown
    // in a strike): animator, AI clock, agent, a skin and a weapon per striker bot, spine bones, head and chest hit zones.
    public static void BuildStrikerSample(Manager manager, GameObject parent)
    {
        GameObject team = new GameObject("StrikeTeam");
        team.transform.SetParent(parent.transform);
        manager.StrikeTeamParent = team;

        GameObject botObj = Part(team, "SampleStrikerBot", Vector3.zero);
        botObj.AddComponent<Animator>();
        StrikerFsm(botObj.AddComponent<PlayMakerFSM>().Fsm);
        botObj.AddComponent<NavMeshAgent>();
        BotStriker bot = botObj.AddComponent<BotStriker>();
        manager.SampleStrikerBot = bot;
        Part(botObj, "HelperWalkForward", Vector3.zero);
        int types = ServerClientCommon.Database.StrikerBots.Length - 1;
        bot.Skins = new GameObject[types];
        string[] names = new string[types];
        for (int i = 0; i < types; i++)
        {
            bot.Skins[i] = Part(botObj, "Skin " + (i + 1), Vector3.zero);
            names[i] = ServerClientCommon.Database.StrikerBots[i + 1].BotName;
        }
        GameObject mainSpine = Part(botObj, "MainSpine", new Vector3(0f, 1f, 0f));
        bot.MainSpine = mainSpine.transform;
        bot.Spine = Part(mainSpine, "Spine", new Vector3(0f, 0.3f, 0f)).transform;
        HitZonesAndWeapon(bot, botObj);
        Arm(bot.Weapon, names, new float[] { 0.15f, 0.2f, 0.12f }, new float[] { 60f, 50f, 60f });
    }

    // a bot's head and chest hit zones and the object holding its weapons
    static void HitZonesAndWeapon(BotBody bot, GameObject botObj)
    {
        GameObject head = Part(botObj, "Head", new Vector3(0f, 1.6f, 0f));
        BotBodyPart headZone = head.AddComponent<BotBodyPart>();
        headZone.IsHead = true;
        headZone.Radius = 0.2f;
        headZone.DamageMultiplier = 2f;
        bot.Head = head.transform;
        Part(botObj, "Chest", new Vector3(0f, 1.2f, 0f)).AddComponent<BotBodyPart>();
        bot.Weapon = Part(botObj, "Weapon", new Vector3(0f, 1.3f, 0.5f)).AddComponent<BotWeapon>();
    }

    // a bot's weapons, one per type: seconds between shots and reach
    static void Arm(BotWeapon weapon, string[] names, float[] rateOfFire, float[] range)
    {
        BotWeapon.BotWeaponObject[] weapons = new BotWeapon.BotWeaponObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            weapons[i] = new BotWeapon.BotWeaponObject();
            weapons[i].Name = names[i];
            weapons[i].RateOfFire = rateOfFire[i % rateOfFire.Length];
            weapons[i].Range = range[i % range.Length];
            weapons[i].BurstBulletsMax = 4;
            weapons[i].ReloadDuration = 2f;
            weapons[i].WeaponObj = Part(weapon.gameObject, "Weapon " + (i + 1), Vector3.zero);
            weapons[i].MuzzleFlashEffect = Part(weapons[i].WeaponObj, "Muzzle", new Vector3(0f, 0f, 0.6f));
            weapons[i].DamageCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.3f));
        }
        typeof(BotWeapon).GetField("Weapons", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(weapon, weapons);
    }

    // the striker's AI clock, as its FSM asset holds it (the states call BotStriker's AI_ methods)
    static void StrikerFsm(Fsm fsm)
    {
        const string Done = Fsm.FinishedEvent;
        fsm.StartState = "Select";
        fsm.AddState("Select", "AI_SelectEnemyAndCover").AddTransition(Done, "Main Cover Delayed").WaitVariable = "ShootInterval";
        fsm.AddState("Going To Cover", "AI_GoingToCover").AddTransition("ReachedCover", "First Cover").EveryFrame = true;
        fsm.AddState("First Cover", "AI_FirstCover", "AI_FixPosAndRot").AddTransition(Done, "Main Cover");
        fsm.AddState("Main Cover", "AI_MainCoverInstant").AddTransition("OutOfAmmo", "Reloading").AddTransition(Done, "Main Cover Delayed").WaitVariable = "ShootInterval";
        fsm.AddState("Main Cover Delayed", "AI_MainCoverDelayed").AddTransition("EngageFrontEnemy", "Front Shooting").AddTransition("EngageBackEnemy", "Unhide").AddTransition(Done, "Select");
        fsm.AddState("Front Shooting", "AI_Shooting").AddTransition("FinishedFrontShooting", "Select").RepeatVariable = "RateOfFire";
        fsm.AddState("Unhide").AddTransition(Done, "Back Shooting").WaitVariable = "UnhideDuration";
        fsm.AddState("Back Shooting", "AI_Shooting").AddTransition("FinishedBackShooting", "Hide").RepeatVariable = "RateOfFire";
        fsm.AddState("Hide", "AI_Hide", "AI_FixRotationForHiding").AddTransition(Done, "Select").WaitVariable = "HideDuration";
        fsm.AddState("Reloading").AddTransition(Done, "Reloaded").WaitVariable = "ReloadDuration";
        fsm.AddState("Reloaded", "AI_Reloading").AddTransition("FinishedReloading", "Select");
        fsm.AddGlobalTransition("FallBack", "Going To Cover");
        fsm.Variables.GetFsmFloat("ShootInterval").Value = 1f;
    }

    // The Manager's layer masks as the project's layers hold them: 8 the world (ground, walls), which stops sight,
    // shots and bullets; 9 the ground the team is sent over; then the showcases, the towers and the team by time.
    // And the strike-end screen's return button, as the scene wired it.
    public static void StrikeSettings(Manager manager, GUIControl gui)
    {
        manager.LayerWorldCollision = manager.LayerLOS = manager.LayerBullet = 1 << 8;
        manager.LayerTeamMove = 1 << 9;
        manager.LayerShowcaseObjects = 1 << 10;
        manager.LayerDefendTeamBuildTime = 1 << 11;
        manager.LayerDefendTeamAttackTime = 1 << 12;
        manager.LayerStrikeTeamBuildTime = 1 << 13;
        gui.StrikeEnd.btnReturnToBase.onClick.Add(new EventDelegate(gui.StrikeEnd.GoHome_Clicked));
        // the strike's bonus and money pop-ups each last their 5 s, after which three stars end the strike
        gui.StrikeHUD.SampleBonusEffect.SpeedMltplyr = gui.StrikeHUD.SampleMoneyEffect.SpeedMltplyr = 1;
    }

    // the defender's AI clock, as its FSM asset holds it (the states call BotDefenderTerrorist's AI_ methods)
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
        fsm.Variables.GetFsmFloat("IncoverDuration").Value = 2f;
        fsm.Variables.GetFsmFloat("UnhideDuration").Value = 0.5f;
        fsm.Variables.GetFsmFloat("HideDuration").Value = 1f;
    }

    static GameObject Part(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject part = new GameObject(name);
        part.transform.SetParent(parent.transform);
        part.transform.localPosition = localPosition;
        return part;
    }

    static GameObject ShieldPart(GameObject shield, string name)
    {
        GameObject part = Part(shield, name, Vector3.zero);
        part.SetActive(false);
        return part;
    }

    public static void BuildLevel(int n)
    {
        float half = BaseSize / 2f;

        LevelManager level = new GameObject("Level " + n).AddComponent<LevelManager>();
        level.MinMaxY = new Vector2(0f, BaseHeight);

        // the LOS plane covers the base: RealRect is its 10 x 10 extent scaled
        GameObject plane = new GameObject("LOSPlane");
        plane.AddComponent<MeshRenderer>();
        plane.transform.localScale = new Vector3(BaseSize / 10f, 1f, BaseSize / 10f);
        LineOfSight los = plane.AddComponent<LineOfSight>();
        los.FallOff = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
        level.LOSPlane = los;

        // the ground the line of sight and the team orders hit
        Ground("Ground", half, Manager.Me.LayerLOS);
        Ground("TeamMoveGround", half, Manager.Me.LayerTeamMove);

        GameObject camObj = LookAt(new GameObject("BuildCamera"), new Vector3(0f, 15f, -45f), Vector3.zero);
        camObj.AddComponent<Camera>();
        BuildTimeCamera buildCam = camObj.AddComponent<BuildTimeCamera>();
        buildCam.PromoTarget = new GameObject("PromoTarget").transform;
        buildCam.PromoTransform = Place(new GameObject("PromoTransform"), new Vector3(0f, 15f, -45f), Vector3.zero).transform;
        buildCam.PromoHeight = 15f;
        buildCam.EditLayTransform = LookAt(new GameObject("EditLayTransform"), new Vector3(0f, 40f, -20f), Vector3.zero).transform;
        buildCam.LeftBound = Place(new GameObject("LeftBound"), new Vector3(-half, 0f, 0f), Vector3.zero).transform;
        buildCam.RightBound = Place(new GameObject("RightBound"), new Vector3(half, 0f, 0f), Vector3.zero).transform;
        buildCam.TopBound = Place(new GameObject("TopBound"), new Vector3(0f, 0f, half), Vector3.zero).transform;
        buildCam.BottomBound = Place(new GameObject("BottomBound"), new Vector3(0f, 0f, -half), Vector3.zero).transform;
        buildCam.Curve1 = Ease();
        buildCam.Curve2 = Ease();
        level.BuildCamera = buildCam;

        // where bonus gold may appear in a strike
        GameObject bonusParent = new GameObject("BonusPoints");
        Vector3[] bonusPoints = { new Vector3(-30f, 0f, -30f), new Vector3(30f, 0f, -30f), new Vector3(-30f, 0f, 30f), new Vector3(30f, 0f, 30f) };
        for (int i = 0; i < bonusPoints.Length; i++)
        {
            GameObject point = Place(new GameObject("BonusPoint " + i), bonusPoints[i], Vector3.zero);
            point.AddComponent<MeshRenderer>();
            point.transform.SetParent(bonusParent.transform);
        }
        level.BonusPointsParent = bonusParent;

        // the covers the strike team moves between: a ring around the base and a ring inside it
        StrikeCoverManager covers = new GameObject("StrikeCoverManager").AddComponent<StrikeCoverManager>();
        for (int i = 0; i < 16; i++)
        {
            float radius = i < 10 ? 0.8f * half : 0.4f * half;
            float angle = i < 10 ? i * 36f : (i - 10) * 60f + 30f;
            Vector3 pos = Quaternion.Euler(new Vector3(0f, angle, 0f)) * new Vector3(0f, 0f, radius);
            Cover(covers.transform, "Cover " + i, pos, angle + 180f, i % 2 == 0 ? StrikerCover.OccupationStance.Crouch : StrikerCover.OccupationStance.Stand);
        }
        // and three covers 7 m in from each attack point (the spawn points of the opponent-base map), facing the base
        string spawnFile = Path.Combine(AppContext.BaseDirectory, "Data", "SpawnPoints" + n + ".bytes");
        if (!File.Exists(spawnFile))
            return;
        byte[] read = File.ReadAllBytes(spawnFile);
        int index = 0;
        int count = ServerClientCommon.Serialize.DeSrlzInt(read, ref index);
        for (int i = 0; i < count; i++)
        {
            float x = ServerClientCommon.Serialize.DeSrlzShort(read, ref index) / 10000f * BaseSize - half;
            ServerClientCommon.Serialize.DeSrlzShort(read, ref index);
            float z = ServerClientCommon.Serialize.DeSrlzShort(read, ref index) / 10000f * BaseSize - half;
            Vector3 point = new Vector3(x, 0f, z);
            float yaw = Quaternion.LookRotation(-point).eulerAngles.y;
            for (int k = -1; k <= 1; k++)
                Cover(covers.transform, "Attack Cover " + i + "." + (k + 2), point + Quaternion.Euler(new Vector3(0f, yaw + 35f * k, 0f)) * new Vector3(0f, 0f, 7f), yaw, StrikerCover.OccupationStance.Crouch);
        }
    }

    static void Ground(string name, float half, LayerMask mask)
    {
        GameObject ground = Place(new GameObject(name), new Vector3(0f, -0.5f, 0f), Vector3.zero);
        ground.transform.localScale = new Vector3(2f * half, 1f, 2f * half);
        ground.AddComponent<BoxCollider>();
        ground.layer = Layer(mask);
    }

    // the first layer of a mask
    static int Layer(LayerMask mask)
    {
        for (int idx = 0; idx < 32; idx++)
        {
            if (mask == (mask | 1 << idx))
                return idx;
        }
        return 0;
    }

    static void Cover(Transform parent, string name, Vector3 pos, float yaw, StrikerCover.OccupationStance stance)
    {
        GameObject obj = Place(new GameObject(name), pos, new Vector3(0f, yaw, 0f));
        obj.transform.SetParent(parent);
        obj.AddComponent<MeshRenderer>();
        StrikerCover cover = obj.AddComponent<StrikerCover>();
        cover.Stance = stance;
        cover.OrientationTrans = Marker(obj.transform, "OrientationTrans", pos, yaw);
        cover.UnhiddenTrans = Marker(obj.transform, "UnhiddenTrans", pos + new Vector3(0f, 1.5f, 0f), yaw);
        // the low wall in front, which the soldier looks over from UnhiddenTrans
        GameObject wall = Place(new GameObject("Wall"), pos + obj.transform.forward * 0.6f + new Vector3(0f, 0.5f, 0f), new Vector3(0f, yaw, 0f));
        wall.transform.SetParent(obj.transform);
        wall.transform.localScale = new Vector3(1.5f, 1f, 0.3f);
        wall.AddComponent<BoxCollider>();
        wall.layer = Layer(Manager.Me.LayerWorldCollision);
    }

    static Transform Marker(Transform parent, string name, Vector3 pos, float yaw)
    {
        GameObject obj = Place(new GameObject(name), pos, new Vector3(0f, yaw, 0f));
        obj.transform.SetParent(parent);
        obj.AddComponent<MeshRenderer>();
        return obj.transform;
    }

    static GameObject LookAt(GameObject obj, Vector3 position, Vector3 target)
    {
        obj.transform.position = position;
        obj.transform.rotation = Quaternion.LookRotation(target - position);
        return obj;
    }

    static GameObject Place(GameObject obj, Vector3 position, Vector3 eulerAngles)
    {
        obj.transform.position = position;
        obj.transform.rotation = Quaternion.Euler(eulerAngles);
        return obj;
    }

    // a camera move that eases in over one second
    static AnimationCurve Ease()
    {
        return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    }
}
