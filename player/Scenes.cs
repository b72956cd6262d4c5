using System;
using System.Collections.Generic;
using System.IO;
using ServerClientCommon;
using UnityEngine;
using UnityEngine.SceneManagement;

// The scenes of the build: the code that puts each scene's objects in place, and the values their inspectors held.
public static class Scenes
{
    public static void RegisterAll()
    {
        SceneManager.RegisterBuilder("Loading", BuildLoading);
        SceneManager.RegisterBuilder("GUI", BuildGUI);
        SceneManager.RegisterBuilder("Soule", BaseScenes.BuildSoule);
        // Manager loads "Level{RegionID}"; regions are numbered 1..N
        for (int n = 0; n < Database.Regiondata.LevelNames.Length; n++)
        {
            int region = n;
            SceneManager.RegisterBuilder("Level" + region, () => BaseScenes.BuildLevel(region));
        }
        SceneManager.SceneBuilt = SceneFiller.Fill;
    }

    // The start-up screen, and the Google Play sign-in that stays for the whole run.
    static void BuildLoading()
    {
        GameObject services = new GameObject("GooglePlay");
        services.AddComponent<GooglePlayManager>();

        Loading loading = new GameObject("Loading").AddComponent<Loading>();
        loading.RingRotationSpeed = -5;
        loading.FadeStart = 0.2f;
        loading.FadeSpeed = 2;
        loading.AudioDelay = 0.5f;
        loading.LoadDelay = 1.5f;
        loading.DontDestroyOnExit = new GameObject[] { services };
    }

    // The menus and the game's managers; everything under one root that stays across the base and battle scenes.
    static void BuildGUI()
    {
        GameObject root = new GameObject("GUI");
        root.AddComponent<AndroidPlugin>();

        // Manager first: its Start makes the client and the towers that the widgets' Start reads
        Manager manager = Child(root, "Manager").AddComponent<Manager>();
        manager.ServerAddress = "127.0.0.1";
        manager.TestServerAddress = "127.0.0.1";
        manager.DontDestroyList = new GameObject[] { root };
        List<TextAsset> embedClients = new List<TextAsset>();
        for (int i = 1; File.Exists(DataFile("EmbedClient" + i + ".txt")); i++)
            embedClients.Add(new TextAsset(File.ReadAllText(DataFile("EmbedClient" + i + ".txt"))));
        manager.EmbedClientTextAssets = embedClients.ToArray();

        GameObject uiRoot = Child(root, "UI Root");
        uiRoot.AddComponent<UIRoot>();
        GameObject cameraObj = Child(uiRoot, "Camera");
        Camera camera = cameraObj.AddComponent<Camera>();
        cameraObj.AddComponent<UICamera>();
        // a GUI unit is a pixel, as UIRoot scales it
        camera.orthographic = true;
        camera.orthographicSize = Screen.height / 2f;

        // the attack marker starts before the opponent-base screen, which hides it when that screen starts
        GameObject attackHere = new GameObject("SampleAttackHere", typeof(UISprite), typeof(GUIOppBaseAttackHere));
        WidgetOpponentBase oppBase = Child(uiRoot, "OppBase", typeof(WidgetOpponentBase)).GetComponent<WidgetOpponentBase>();
        attackHere.transform.SetParent(oppBase.transform);
        oppBase.SampleAttackHere = attackHere.GetComponent<GUIOppBaseAttackHere>();

        GUIControl gui = Child(uiRoot, "GUIControl").AddComponent<GUIControl>();
        gui.NGUICamera = camera;
        // the section table points at the widgets, so these are in place first
        SceneFiller.FillNow(gui);
        GuiSections.Fill(gui);
        string[] tips = { GUIControl.PersianFix("برای دفاع بهتر از پایگاه، نگهبان ها را ارتقا دهید") };
        gui.SplashScreen.TipOfTheDays = tips;
        gui.LoadMainBaseScreen.TipOfTheDays = tips;
        gui.LoadOppBaseScreen.TipOfTheDays = tips;

        // the strike HUD's touch pads, which the player's input and the sensitivity switch read: the look pad on the
        // right half of the screen, the move pads on the left (the static one off), walking at full speed 100 pixels from where the finger went down
        GUILookTouchPad look = TouchArea(Child(gui.StrikeHUD.gameObject, "LookPad", typeof(GUILookTouchPad)), 1).GetComponent<GUILookTouchPad>();
        GUIMoveTouchPadDy moveDy = TouchArea(Child(gui.StrikeHUD.gameObject, "MovePadDy", typeof(GUIMoveTouchPadDy)), -1).GetComponent<GUIMoveTouchPadDy>();
        GUIMoveTouchPadSt moveSt = TouchArea(Child(gui.StrikeHUD.gameObject, "MovePadSt", typeof(GUIMoveTouchPadSt)), -1).GetComponent<GUIMoveTouchPadSt>();
        look.GUICamera = moveDy.GUICamera = moveSt.GUICamera = camera;
        moveDy.Distribution = moveSt.Distribution = AnimationCurve.Linear(-1, -1, 1, 1);
        moveDy.WalkLimit = Child(moveDy.gameObject, "WalkLimit").transform;
        moveSt.WalkLimit = Child(moveSt.gameObject, "WalkLimit").transform;
        moveDy.WalkLimit.localPosition = moveSt.WalkLimit.localPosition = new Vector3(100, 0, 0);
        moveSt.gameObject.SetActive(false);

        // the lists of the ranking screen
        gui.Ranking.TopPlayerCnt = 20;
        gui.Ranking.MyLeaguePlayerCnt = 20;
        gui.Ranking.ItemDistant = 60;

        WidgetAttack attack = gui.Attack;
        List<GUIMissionIcon> missions = new List<GUIMissionIcon>();
        for (int i = 1; File.Exists(DataFile("Mission" + i + ".txt")); i++)
        {
            GUIMissionIcon icon = Child(attack.gameObject, "Mission" + i).AddComponent<GUIMissionIcon>();
            icon.transform.localPosition = new Vector3(15 * i, 50, 0);  // across the middle of the map
            icon.MissionData = new TextAsset(File.ReadAllText(DataFile("Mission" + i + ".txt")));
            missions.Add(icon);
        }
        attack.Missions = missions.ToArray();

        List<WidgetOpponentBase.OppBaseData> bases = new List<WidgetOpponentBase.OppBaseData>();
        for (int region = 1; region < Database.Regiondata.LevelNames.Length; region++)
        {
            WidgetOpponentBase.OppBaseData data = new WidgetOpponentBase.OppBaseData();
            data.Name = "Level" + region;
            data.OppImageRect = new Rect(0.1f, 0.1f, 0.8f, 0.8f);
            data.MinMaxY = new Vector2(0, 10);
            data.SpawnPointData = new TextAsset(File.ReadAllBytes(DataFile("SpawnPoints" + region + ".bytes")));
            bases.Add(data);
        }
        oppBase.OpponentBases = bases.ToArray();
        // the centre fills the UI root; the map, twice as wide, opens at its right edge: the attack point there (9500, 5000) lies under the tutorial's tap
        UIWidget center = Child(oppBase.gameObject, "Center Container").AddComponent<UIWidget>();
        center.width = 1280;
        center.height = 720;
        oppBase.BaseTexture = Child(oppBase.gameObject, "BaseTexture").AddComponent<UITexture>();
        oppBase.BaseTexture.width = oppBase.BaseTexture.height = 2560;
        oppBase.BaseTexture.leftAnchor.relative = oppBase.BaseTexture.rightAnchor.relative = 0.03f;
        oppBase.BaseTexture.bottomAnchor.relative = oppBase.BaseTexture.topAnchor.relative = 0.15f;

        manager.Tutotial = TutorialSteps.Build(uiRoot, attack, oppBase);

        // the overlay prefabs that Manager copies for each tower and soldier
        manager.SampleTowerOverlayEffect = Child(uiRoot, "TowerOverlayEffect", typeof(GUITowerOverlayEffect));
        manager.SampleDefenderHealth = Child(uiRoot, "DefenderHealth", typeof(GUIDefenderHealth));
        manager.SampleSpecialTowerOverlayEffect = Child(uiRoot, "SpecialTowerOverlayEffect", typeof(GUISpecialTowerOverlayEffect));
        manager.SampleSouleBotOverlayEffect = Child(uiRoot, "SouleBotOverlayEffect", typeof(GUISouleBotOverlayEffect));
        BaseScenes.StrikeSettings(manager, gui);
        BaseScenes.BuildTowerSamples(manager, root);
        BaseScenes.BuildStrikerSample(manager, root);
    }

    // a half of the screen (side -1 left, 1 right) that takes the finger
    static GameObject TouchArea(GameObject go, int side)
    {
        go.transform.localPosition = new Vector3(side * Screen.width / 4f, 0, 0);
        go.AddComponent<BoxCollider>().size = new Vector3(Screen.width / 2f, Screen.height, 1);
        return go;
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject child = new GameObject(name, components);
        child.transform.SetParent(parent.transform);
        return child;
    }

    // src/Data, copied beside the program
    static string DataFile(string name)
    {
        return Path.Combine(AppContext.BaseDirectory, "Data", name);
    }
}
