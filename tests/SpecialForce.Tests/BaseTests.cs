using System;
using ServerClientCommon;
using UnityEngine;
using Xunit;

// The player's base: entering it, the headquarters, editing the layout, switching regions; and the base grid rules.
[Collection("Network")]
public class BaseTests
{
    static bool InSection(GUIControl.SECTION section)
    {
        return GUIControl.CurrentSection != null && GUIControl.CurrentSection.Section == section;
    }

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

    static ClientBuildingPos Grid(short x, short y, short z)
    {
        ClientBuildingPos loc;
        loc.X = x;
        loc.Y = y;
        loc.Z = z;
        return loc;
    }

    // A 100 m base from (-50, -50) with heights 0..10, three towers and the bomb and the safe, no scene or server.
    static void BareBase()
    {
        EngineLoop.Reset();
        Manager.GameMode = Manager.GameMODE.Build;
        Manager.Client = new GameClient();
        Manager.Client.AllocateAdditionalInfo();

        GameObject levelObj = new GameObject("Level");
        levelObj.SetActive(false);
        LevelManager.Me = levelObj.AddComponent<LevelManager>();
        LevelManager.Me.MinMaxY = new Vector2(0f, 10f);
        GameObject planeObj = new GameObject("LOSPlane");
        planeObj.SetActive(false);
        LevelManager.Me.LOSPlane = planeObj.AddComponent<LineOfSight>();
        LevelManager.Me.LOSPlane.RealRect = new Rect(-50f, -50f, 100f, 100f);

        Manager.DefendTowers = new DefendTower[3];
        for (int i = 0; i < Manager.DefendTowers.Length; i++)
            Manager.DefendTowers[i] = new GameObject("Tower " + i).AddComponent<DefendTower>();

        GameObject overlay = new GameObject("Overlay");
        overlay.SetActive(false);
        overlay.AddComponent<GUISpecialTowerOverlayEffect>();
        Manager.SpecialTowers = new SpecialTower[2];
        for (int i = 0; i < Manager.SpecialTowers.Length; i++)
        {
            Manager.SpecialTowers[i] = new GameObject("Special " + i).AddComponent<SpecialTower>();
            Manager.SpecialTowers[i].Initialize(overlay, (SpecialTower.SpecialTowerID)i);
        }
    }

    [Fact]
    public void GridPositionsMapOntoTheBaseAndBack()
    {
        BareBase();
        DefendTower tower = Manager.DefendTowers[0];

        tower.GridToPosition(Grid(0, 0, 0));
        Assert.Equal(new Vector3(-50f, 0f, -50f), tower.transform.position);
        tower.GridToPosition(Grid(10000, 10000, 10000));
        Assert.Equal(new Vector3(50f, 10f, 50f), tower.transform.position);

        ClientBuildingPos loc = Grid(1234, 5000, 8765);
        tower.GridToPosition(loc);
        Assert.Equal(loc, Manager.Client.Towers[0].Position);
        Assert.Equal(loc, DefendTower.WorldToGrid(tower.transform.position));

        // the bomb and the safe keep theirs in the player's extra info
        Manager.SpecialTowers[0].GridToPosition(Grid(2500, 0, 5000));
        Manager.SpecialTowers[1].GridToPosition(Grid(7500, 0, 5000));
        Assert.Equal(Grid(2500, 0, 5000), Manager.Client.ExtraInfo[0].BombPos);
        Assert.Equal(Grid(7500, 0, 5000), Manager.Client.ExtraInfo[0].SafePos);
        Assert.Equal(new Vector3(25f, 0f, 0f), Manager.SpecialTowers[1].transform.position);
    }

    [Fact]
    public void APositionIsCorrectInsideTheBaseAwayFromOtherBuildings()
    {
        BareBase();
        DefendTower[] towers = Manager.DefendTowers;
        SpecialTower bomb = Manager.SpecialTowers[0];
        bomb.gameObject.SetActive(true);
        bomb.GridToPosition(Grid(2500, 0, 5000));   // (-25, 0, 0)
        towers[1].GridToPosition(Grid(5000, 0, 5000));
        towers[2].GridToPosition(Grid(9000, 0, 9000));

        towers[0].GridToPosition(Grid(5000, 0, 7000));
        Assert.True(towers[0].IsPositionCorrect);
        Assert.True(bomb.IsPositionCorrect);

        towers[0].GridToPosition(Grid(10100, 0, 5000));  // past the edge
        Assert.False(towers[0].IsPositionCorrect);
        towers[0].GridToPosition(Grid(5000, 11000, 5000));  // above the base
        Assert.False(towers[0].IsPositionCorrect);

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
