using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ServerClientCommon;
using UnityEngine;
using Xunit;

// The player's base: entering it, the headquarters, editing the layout, switching regions; and the base grid rules.
[Collection("Network")]
public class BaseTests
{
    /// <summary>
    /// True only once the GUI has a current section and it is the one asked for; while no section
    /// is set it gives false rather than throwing.
    /// </summary>
    static bool InSection(GUIControl.SECTION section)
    {
        return GUIControl.CurrentSection != null && GUIControl.CurrentSection.Section == section;
    }

    /// <summary>
    /// A level-1 rifle, ready, at grid (x, 0, z); Y keeps its default 0.
    /// </summary>
    static ClientTower Rifle(short x, short z)
    {
        ClientTower tower = new ClientTower();
        tower.ID = ClientTowerID.Rifle;
        tower.Level = 1;
        tower.Condition = ClientItemCondition.Ready;
        tower.Position.X = x;
        tower.Position.Z = z;
        return tower;
    }

    /// <summary>
    /// ClientBuildingPos is a struct, so assigning all three fields makes the local definitely
    /// assigned without new.
    /// </summary>
    static ClientBuildingPos Grid(short x, short y, short z)
    {
        ClientBuildingPos loc;
        loc.X = x;
        loc.Y = y;
        loc.Z = z;
        return loc;
    }

    // The game up to its Home screen, a new account on the server stand-in.
    static void BootToHome()
    {
        TestGame.Boot();
        // the GUI scene's tower prefabs (BaseScenes.BuildTowerSamples) until Scenes.BuildGUI places them itself; before its filler runs
        Action<string, List<GameObject>> filler = UnityEngine.SceneManagement.SceneManager.SceneBuilt;
        // The handler already installed is saved first and called last, so the samples built here
        // are in created before it runs; replacing it without that call would drop whatever it
        // does with the scene.
        UnityEngine.SceneManagement.SceneManager.SceneBuilt = (name, created) =>
        {
            // Only the GUI scene is touched, and only while its Manager has no sample tower, so a
            // later GUI build does not make a second set.
            Manager manager = name == "GUI" ? UnityEngine.Object.FindObjectOfType<Manager>() : null;
            if (manager != null && manager.SampleDefendTower == null)
            {
                // New objects are found by difference: every GameObject with an active Transform
                // before and after BuildTowerSamples. FindObjectsOfType returns active objects
                // only, so a sample left inactive is not added to created.
                HashSet<GameObject> before = new HashSet<GameObject>();
                foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
                    before.Add(t.gameObject);
                BaseScenes.BuildTowerSamples(manager, manager.gameObject);
                foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
                {
                    if (!before.Contains(t.gameObject))
                        created.Add(t.gameObject);
                }
            }
            filler(name, created);
        };
        // RunUntil returns whether the condition became true within the limit; 60 leaves room for
        // the whole boot.
        Assert.True(TestGame.RunUntil(() => InSection(GUIControl.SECTION.Home), 60));
    }

    // The account as the server stand-in holds it: what the game sent.
    static GameClient ServerAccount()
    {
        object server = typeof(TestGame).GetField("server", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        IDictionary accounts = (IDictionary)server.GetType().GetField("Accounts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
        foreach (object account in accounts.Values)
        {
            if (((GameClient)account.GetType().GetField("Client").GetValue(account)).ClientID == Manager.Client.ClientID)
                return (GameClient)account.GetType().GetField("Client").GetValue(account);
        }
        // null when no account has the game's current ClientID.
        return null;
    }

    static void EnterMainBase()
    {
        // Both waits are needed: the first sees the loading section appear, the second waits for
        // the return to Home; waiting only for Home would pass at once, since BootToHome already
        // ends there.
        GUIControl.Me.GoToSection(GUIControl.SECTION.LoadMainBase, string.Empty);
        Assert.True(TestGame.RunUntil(() => InSection(GUIControl.SECTION.LoadMainBase), 5));
        Assert.True(TestGame.RunUntil(() => InSection(GUIControl.SECTION.Home), 30));
    }

    [Fact]
    public void EnteringTheMainBaseMovesMisplacedTowersToTheInventory()
    {
        BootToHome();
        try
        {
            // Grid 5000 is the middle of the 0..10000 range; 12000 lies past its end.
            Manager.Client.Towers[0] = Rifle(5000, 5000);
            Manager.Client.Towers[1] = Rifle(12000, 5000);   // outside the base
            EnterMainBase();

            // The in-range tower stands at the world origin; the other is hidden and marked
            // Repairing, the inventory state, on the client, and the same flag must reach the
            // server.
            Assert.True(Manager.DefendTowers[0].gameObject.activeInHierarchy);
            Assert.Equal(new Vector3(0f, 0f, 0f), Manager.DefendTowers[0].transform.position);
            Assert.False(Manager.DefendTowers[1].gameObject.activeInHierarchy);
            Assert.Equal(ClientBuildingExtraFlags.Repairing, Manager.Client.Towers[1].ExtraFlags);
            Assert.True(TestGame.RunUntil(() => ServerAccount().Towers[1].ExtraFlags == ClientBuildingExtraFlags.Repairing, 5));
        }
        finally
        {
            TestGame.Stop();
        }
    }

    [Fact]
    public void TheHeadquartersShowsTheSoldiersAndATapOpensOne()
    {
        BootToHome();
        try
        {
            // The tap is the RunUntil condition, so it is retried until TouchPad.Tap reports
            // success within the limit.
            Assert.True(TestGame.RunUntil(() => TouchPad.Tap("btnHeadQuarter"), 5));
            Assert.True(TestGame.RunUntil(() => InSection(GUIControl.SECTION.HeadQuarter), 5));
            // Taken once, just after the section opens; an overlay that is not active at that
            // moment is missing from the array, since FindObjectsOfType skips inactive objects.
            GUISouleBotOverlayEffect[] overlays = UnityEngine.Object.FindObjectsOfType<GUISouleBotOverlayEffect>();
            // Waits until the player's overlay shows the same name as the main GUI's player label.
            Assert.True(TestGame.RunUntil(() => Array.Exists(overlays, o => o.MyBot == SouleManager.Me.Player && o.lblPlyrName.gameObject.activeSelf
                && o.lblPlyrName.text == GUIControl.Me.lblPlayerName.text), 5));
            foreach (SouleBot bot in SouleManager.Me.SouleBots)   // each soldier locked, ready to buy or ready
                Assert.True(Array.Exists(overlays, o => o.MyBot == bot && o.gameObject.activeSelf && (o.icnLock.gameObject.activeSelf || o.lblReady.gameObject.activeSelf)));

            // No RunUntil follows these taps, so selection and subsection must change within
            // TestGame.Tap itself; tapping the player afterwards deselects bot 1.
            TestGame.Tap("Soule Bot 1");
            Assert.True(SouleManager.Me.SouleBots[0].IsSelected);
            Assert.Equal(GUIControl.SUBSECTION.BotEquipments, GUIControl.CurrentSubSection.SubSection);
            TestGame.Tap("Soule Player");
            Assert.False(SouleManager.Me.SouleBots[0].IsSelected);
            Assert.Equal(GUIControl.SUBSECTION.PlayerEquipments, GUIControl.CurrentSubSection.SubSection);
        }
        finally
        {
            TestGame.Stop();
        }
    }

    [Fact]
    public void EditingTheLayoutPlacesATowerFromTheInventory()
    {
        BootToHome();
        try
        {
            // Slot 2 starts as a rifle flagged Repairing, so it is in the inventory rather than in
            // the base.
            Manager.Client.Towers[2] = Rifle(0, 0);
            Manager.Client.Towers[2].ExtraFlags = ClientBuildingExtraFlags.Repairing;
            Assert.True(TestGame.RunUntil(() => TouchPad.Tap("btnEditLayout"), 5));
            // Waits for the inventory list to show an active rifle item before tapping it.
            Assert.True(TestGame.RunUntil(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<GUIInventoryItem>(),
                item => item.TowerID == ClientTowerID.Rifle && item.gameObject.activeInHierarchy), 5));
            TestGame.Tap("btnItem");   // the inventory's one rifle
            DefendTower tower = Manager.DefendTowers[2];
            Assert.True(tower.gameObject.activeInHierarchy && tower.IsSelected);
            // Placing clears every extra flag; the byte cast compares the raw value with 0.
            Assert.Equal(0, (byte)Manager.Client.Towers[2].ExtraFlags);
            Assert.True(tower.IsPositionCorrect);

            // dragged 10 m along x and dropped
            tower.IsMoving = true;
            // Setting IsMoving and then moving the transform stands in for a drag; the tower is
            // expected to end its move by itself within the limit.
            tower.transform.position = new Vector3(10f, 0f, 20f);
            TestGame.RunUntil(() => !tower.IsMoving, 1);
            // With 10000 grid units across 100 m starting at −50, as in the grid test below, x 10
            // gives (10 + 50) × 100 = 6000 and z 20 gives (20 + 50) × 100 = 7000.
            ClientBuildingPos expected = Grid(6000, 0, 7000);
            Assert.Equal(expected, Manager.Client.Towers[2].Position);
            // Both the new position and the cleared flags must reach the server's copy.
            Assert.True(TestGame.RunUntil(() => ServerAccount().Towers[2].Position.Equals(expected) && ServerAccount().Towers[2].ExtraFlags == 0, 5));
        }
        finally
        {
            TestGame.Stop();
        }
    }

    // On the touch screen: a touch selects the bomb, a drag from it moves it under the finger with the camera
    // still, and the drop sends the layout to the server.
    [Fact]
    public void DraggingTheBombMovesItAndTheServerKeepsIt()
    {
        BootToHome();
        try
        {
            Assert.True(TestGame.RunUntil(() => TouchPad.Tap("btnEditLayout"), 5));
            Assert.True(TestGame.RunUntil(() => InSection(GUIControl.SECTION.EditLayout), 5));
            SpecialTower bomb = Manager.SpecialTowers[0];
            Camera cam = LevelManager.Me.BuildCamera.GetComponent<Camera>();
            Vector3 p = cam.WorldToScreenPoint(bomb.TargetPosition);
            // The points given to Drag are fractions of the screen, so the bomb's pixel position
            // is divided by the screen size; to is 0.1 of the width right and 0.1 of the height
            // down from it.
            Vector2 from = new Vector2(p.x / Screen.width, p.y / Screen.height), to = from + new Vector2(0.1f, -0.1f);
            ClientBuildingPos before = Manager.Client.ExtraInfo[0].BombPos;
            // A drag that starts and ends at the same point acts as a touch, which must select the
            // bomb before it can be moved.
            TouchPad.Drag(from, from, 0);
            Assert.True(TestGame.RunUntil(() => !TouchPad.Busy, 1) && bomb.IsSelected);
            TouchPad.Drag(from, to, 0);
            Assert.True(TestGame.RunUntil(() => !TouchPad.Busy && !bomb.IsMoving, 2));

            Vector3 dropped = cam.WorldToScreenPoint(bomb.transform.position);
            // Only screen x is compared, within 1% of the width, so the drop is checked against
            // the finger's column.
            Assert.Equal(to.x * Screen.width, dropped.x, 0.01f * Screen.width);  // on the ground under the finger
            Assert.NotEqual(before, Manager.Client.ExtraInfo[0].BombPos);
            Assert.True(TestGame.RunUntil(() => ServerAccount().ExtraInfo[0].BombPos.Equals(Manager.Client.ExtraInfo[0].BombPos), 5));

            // dropped on the safe, it goes back to where it was
            Vector3 safe = cam.WorldToScreenPoint(Manager.SpecialTowers[1].TargetPosition);
            // The recorded position is the one from the first drag; a drop on the safe must leave
            // it unchanged and put the bomb back at the first drop point on screen.
            before = Manager.Client.ExtraInfo[0].BombPos;
            TouchPad.Drag(to, new Vector2(safe.x / Screen.width, safe.y / Screen.height), 0);
            Assert.True(TestGame.RunUntil(() => !TouchPad.Busy && !bomb.IsMoving, 2));
            Assert.Equal(before, Manager.Client.ExtraInfo[0].BombPos);
            Assert.Equal(to.x * Screen.width, cam.WorldToScreenPoint(bomb.transform.position).x, 0.01f * Screen.width);
        }
        finally
        {
            TestGame.Stop();
        }
    }

    static void SwitchRegion(int regionID)
    {
        // Opens the regions list, picks the scroll item for regionID, activates it and waits
        // through the base reload back to Home.
        Assert.True(TestGame.RunUntil(() => TouchPad.Tap("btnRegions"), 5));
        Assert.True(TestGame.RunUntil(() => InSection(GUIControl.SECTION.Regions), 5));
        GUIRegionsScrollItem item = null;
        // item is assigned inside the condition, so the match found on the last try is kept for
        // the clicks below.
        Assert.True(TestGame.RunUntil(() => (item = Array.Find(UnityEngine.Object.FindObjectsOfType<GUIRegionsScrollItem>(), i => i.RegionID == regionID)) != null, 5));
        // The click handlers are called directly instead of being tapped.
        item.btnRegionScrollItem_Clicked();
        GUIControl.Me.Regions.btnActive_Clicked();
        Assert.True(TestGame.RunUntil(() => InSection(GUIControl.SECTION.LoadMainBase), 5));
        Assert.True(TestGame.RunUntil(() => InSection(GUIControl.SECTION.Home), 30));
    }

    [Fact]
    public void SwitchingRegionsKeepsEachRegionsLayout()
    {
        BootToHome();
        try
        {
            // The server copy is changed through the object ServerAccount returns, the client copy
            // through its own array, so both agree that region 2 is open.
            ServerAccount().Regions[1].Condition = ClientItemCondition.Ready;   // region 2 discovered
            Manager.Client.Regions[1].Condition = ClientItemCondition.Ready;
            Manager.Client.Towers[0] = Rifle(5000, 5000);
            Manager.Client.Towers[0].Rotation = 10;

            SwitchRegion(2);
            Assert.Equal(2, Manager.Client.RegionID);
            // Region 1's layout is written to local key-value storage on the switch; the stored
            // text holds the 5000, 0, 5000 and rotation 10 given to tower 0 above.
            Assert.Equal("5000#0#5000#10#0", Soomla.KeyValueStorage.GetValue("t#1#0"));
            // In region 2 tower 0 is hidden, and the server marks it Repairing.
            Assert.False(Manager.DefendTowers[0].gameObject.activeInHierarchy);
            Assert.True(TestGame.RunUntil(() => ServerAccount().RegionID == 2 && ServerAccount().Towers[0].ExtraFlags == ClientBuildingExtraFlags.Repairing, 5));

            SwitchRegion(1);
            Assert.Equal(1, Manager.Client.RegionID);
            // Back in region 1 the saved layout brings the tower back to the centre, active and
            // with no flags, on both sides.
            Assert.True(Manager.DefendTowers[0].gameObject.activeInHierarchy);
            Assert.Equal(new Vector3(0f, 0f, 0f), Manager.DefendTowers[0].transform.position);
            Assert.Equal(0, (byte)Manager.Client.Towers[0].ExtraFlags);
            Assert.True(TestGame.RunUntil(() => ServerAccount().RegionID == 1 && ServerAccount().Towers[0].ExtraFlags == 0, 5));
        }
        finally
        {
            TestGame.Stop();
        }
    }

    // A 100 m base from (-50, -50) with heights 0..10, three towers and the bomb and the safe, no scene or server.
    static void BareBase()
    {
        // Starts from a reset EngineLoop and fills Manager's static fields directly, in place of a
        // scene.
        EngineLoop.Reset();
        Manager.GameMode = Manager.GameMODE.Build;
        Manager.Client = new GameClient();
        Manager.Client.AllocateAdditionalInfo();

        // Made inactive before AddComponent; in Unity this keeps the component's Awake from
        // running, and FindObjectsOfType skips it. MinMaxY and the plane rect are set by hand
        // instead.
        GameObject levelObj = new GameObject("Level");
        levelObj.SetActive(false);
        LevelManager.Me = levelObj.AddComponent<LevelManager>();
        // Heights 0..10 m match grid Y 0..10000, and the rect gives x and z from −50 to 50 m.
        LevelManager.Me.MinMaxY = new Vector2(0f, 10f);
        GameObject planeObj = new GameObject("LOSPlane");
        planeObj.SetActive(false);
        LevelManager.Me.LOSPlane = planeObj.AddComponent<LineOfSight>();
        LevelManager.Me.LOSPlane.RealRect = new Rect(-50f, -50f, 100f, 100f);

        // The tower GameObjects stay active, so each takes part in the placement checks.
        Manager.DefendTowers = new DefendTower[3];
        for (int i = 0; i < Manager.DefendTowers.Length; i++)
            Manager.DefendTowers[i] = new GameObject("Tower " + i).AddComponent<DefendTower>();

        GameObject overlay = new GameObject("Overlay");
        overlay.SetActive(false);
        overlay.AddComponent<GUISpecialTowerOverlayEffect>().Arrows = new GameObject("Arrows");
        Manager.SpecialTowers = new SpecialTower[2];
        for (int i = 0; i < Manager.SpecialTowers.Length; i++)
        {
            Manager.SpecialTowers[i] = new GameObject("Special " + i).AddComponent<SpecialTower>();
            // Index 0 becomes the bomb and 1 the safe; both get the same overlay object.
            Manager.SpecialTowers[i].Initialize(overlay, (SpecialTower.SpecialTowerID)i);
        }
    }

    [Fact]
    public void GridPositionsMapOntoTheBaseAndBack()
    {
        BareBase();
        DefendTower tower = Manager.DefendTowers[0];

        // Grid to world is linear: x = −50 + X / 10000 × 100, y = Y / 10000 × 10, z like x, so
        // (0,0,0) is the low corner and (10000,10000,10000) the high one.
        tower.GridToPosition(Grid(0, 0, 0));
        Assert.Equal(new Vector3(-50f, 0f, -50f), tower.transform.position);
        tower.GridToPosition(Grid(10000, 10000, 10000));
        Assert.Equal(new Vector3(50f, 10f, 50f), tower.transform.position);

        // Uneven values check that WorldToGrid exactly undoes GridToPosition, and that
        // GridToPosition also writes the client's tower record.
        ClientBuildingPos loc = Grid(1234, 5000, 8765);
        tower.GridToPosition(loc);
        Assert.Equal(loc, Manager.Client.Towers[0].Position);
        Assert.Equal(loc, DefendTower.WorldToGrid(tower.transform.position));

        // the bomb and the safe keep theirs in the player's extra info
        Manager.SpecialTowers[0].GridToPosition(Grid(2500, 0, 5000));
        Manager.SpecialTowers[1].GridToPosition(Grid(7500, 0, 5000));
        Assert.Equal(Grid(2500, 0, 5000), Manager.Client.ExtraInfo[0].BombPos);
        Assert.Equal(Grid(7500, 0, 5000), Manager.Client.ExtraInfo[0].SafePos);
        // X 7500 gives −50 + 75 = 25 m; Z 5000 gives 0.
        Assert.Equal(new Vector3(25f, 0f, 0f), Manager.SpecialTowers[1].transform.position);
    }

    [Fact]
    public void APositionIsCorrectInsideTheBaseAwayFromOtherBuildings()
    {
        BareBase();
        DefendTower[] towers = Manager.DefendTowers;
        SpecialTower bomb = Manager.SpecialTowers[0];
        // Activated so the bomb takes part in the checks.
        bomb.gameObject.SetActive(true);
        bomb.GridToPosition(Grid(2500, 0, 5000));   // (-25, 0, 0)
        // Tower 1 stands at the centre (0, 0, 0), tower 2 at (40, 0, 40).
        towers[1].GridToPosition(Grid(5000, 0, 5000));
        towers[2].GridToPosition(Grid(9000, 0, 9000));

        // (0, 0, 20): 20 m from tower 1 and about 32 m from the bomb at (−25, 0, 0).
        towers[0].GridToPosition(Grid(5000, 0, 7000));
        Assert.True(towers[0].IsPositionCorrect);
        Assert.True(bomb.IsPositionCorrect);

        // 10100 gives x 51, one metre past the 50 m edge; 11000 below gives y 11, above the 10 m
        // top.
        towers[0].GridToPosition(Grid(10100, 0, 5000));  // past the edge
        Assert.False(towers[0].IsPositionCorrect);
        towers[0].GridToPosition(Grid(5000, 11000, 5000));  // above the base
        Assert.False(towers[0].IsPositionCorrect);

        // Being too close counts on both sides: each tower finds the other.
        towers[0].GridToPosition(Grid(5200, 0, 5000));   // 2 m from tower 1
        Assert.False(towers[0].IsPositionCorrect);
        Assert.False(towers[1].IsPositionCorrect);
        towers[1].gameObject.SetActive(false);           // in the inventory
        Assert.True(towers[0].IsPositionCorrect);

        towers[0].GridToPosition(Grid(2600, 0, 5000));   // 1 m from the bomb
        Assert.False(towers[0].IsPositionCorrect);
        Assert.False(bomb.IsPositionCorrect);
        towers[0].gameObject.SetActive(false);           // a tower not in the base is never misplaced
        Assert.True(towers[0].IsPositionCorrect);
        Assert.True(bomb.IsPositionCorrect);
    }
}

