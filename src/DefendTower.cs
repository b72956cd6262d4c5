/*
 * A defender tower of a base. In build mode it shows a showcase bot and a selectable overlay that
 * the player can select, drag and turn while editing the layout. In any other mode it arms a
 * terrorist bot whose health and damage are scaled by the dynamic difficulty. Initialize must run
 * first: it fixes the tower's slot (TowerNo) and creates the overlay and health bar that the other
 * methods use. Positions are stored as grid coordinates from 0 to 10000 across the LOS plane's
 * rect and the MinMaxY height range. Update turns touches into selection, moves and turns, then
 * saves the layout and uploads it.
 */
using ServerClientCommon;
using UnityEngine;

public class DefendTower : MonoBehaviour
{
    #region Variables
    public BotDefenderTerrorist TerroristBot;
    public BotDefenderShowcase ShowcaseBot;

    public Vector3 TargetOffset = new Vector3(0f, 1.6f, 0f);
    public Vector3 HealthBarOffset = new Vector3(0f, 2.2f, 0f);
    public float RotationStep = 45f;

    private const float GridSize = 10000f;
    /// <summary>
    /// Degrees per stored rotation step. For example, a byte of 64 loads as 64 * 1.412 = 90.37°.
    /// </summary>
    internal const float RotationUnit = 1.412f;
    private const float MinBuildingDistance = 3f;   // metres between two buildings of a base
    /// <summary>
    /// For example, on a 1080-pixel-tall screen a tower is picked within 64.8 pixels of its target
    /// point.
    /// </summary>
    private const float PickRadius = 0.06f;         // fraction of the screen height

    private int TowerNo;
    private GUITowerOverlayEffect OverlayEffect;
    private GUIDefenderHealth DefenderHealth;
    private bool _IsSelected;
    private bool _IsMoving;
    /// <summary>
    /// -1 means Update takes the first touch it sees as the moving finger.
    /// </summary>
    private int MovingFingerID;
    private Vector2 MoveStartPos;
    /// <summary>
    /// False from a press on the selected tower until the finger travels half the pick radius. On
    /// release it tells a tap, which turns the tower, from a drag, which drops it.
    /// </summary>
    private bool MovedSinceStart;
    #endregion

    #region Properties
    public bool IsSelected
    {
        get { return _IsSelected; }
        // Selecting deselects every other selected defend tower and every selected special tower,
        // then makes this tower the LOS plane's selection. The nested sets take the else branch,
        // so they do not recurse further. Deselecting stops any move and clears the LOS selection
        // only if it points here.
        set
        {
            _IsSelected = value;
            OverlayEffect.Selected = value;
            if (value)
            {
                foreach (DefendTower tower in Manager.DefendTowers)
                {
                    if (tower != this && tower.IsSelected)
                        tower.IsSelected = false;
                }
                foreach (SpecialTower tower in Manager.SpecialTowers)
                {
                    if (tower.IsSelected)
                        tower.IsSelected = false;
                }
                LevelManager.Me.LOSPlane.SelectedTower = this;
            }
            else
            {
                _IsMoving = false;
                if (LevelManager.Me != null && LevelManager.Me.LOSPlane.SelectedTower == this)
                    LevelManager.Me.LOSPlane.SelectedTower = null;
            }
        }
    }

    public bool IsMoving
    {
        get { return _IsMoving; }
        set
        {
            // Set by a drag out of the inventory: the tower follows the finger until it is lifted.
            if (value && !_IsSelected)
                IsSelected = true;
            // MovingFingerID -1 makes Update adopt the next touch. MovedSinceStart is true so that
            // lifting the finger drops the tower instead of turning it.
            _IsMoving = value;
            MovingFingerID = -1;
            MovedSinceStart = true;
        }
    }

    public Vector3 TargetPosition
    {
        get { return transform.position + TargetOffset; }
    }

    public bool IsPositionCorrect
    {
        get
        {
            // An inactive tower, which is stored or in an empty slot, never blocks the layout.
            if (!gameObject.activeInHierarchy)
                return true;
            return IsInsideBase(transform.position) && IsFarFromBuildings(transform.position, this);
        }
    }

    // The data that the tower shows: the player's own base while building, the opponent's while striking.
    private static GameClient Data
    {
        get { return Manager.GameMode == Manager.GameMODE.Build ? Manager.Client : Manager.Opponent; }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Each clone keeps its sample's parent, position, rotation and scale. The health bar is handed
    /// to the terrorist bot. Everything starts hidden until LoadDataFromServer runs.
    /// </summary>
    public void Initialize(GameObject sampleOverlayEffect, GameObject sampleDefenderHealth, int towerNo)
    {
        TowerNo = towerNo;

        GameObject overlay = Instantiate(sampleOverlayEffect, sampleOverlayEffect.transform.position, sampleOverlayEffect.transform.rotation) as GameObject;
        overlay.transform.SetParent(sampleOverlayEffect.transform.parent);
        overlay.transform.localScale = sampleOverlayEffect.transform.localScale;
        OverlayEffect = overlay.GetComponent<GUITowerOverlayEffect>();
        OverlayEffect.MyDefender = this;
        OverlayEffect.Selected = false;
        overlay.SetActive(false);

        GameObject health = Instantiate(sampleDefenderHealth, sampleDefenderHealth.transform.position, sampleDefenderHealth.transform.rotation) as GameObject;
        health.transform.SetParent(sampleDefenderHealth.transform.parent);
        health.transform.localScale = sampleDefenderHealth.transform.localScale;
        DefenderHealth = health.GetComponent<GUIDefenderHealth>();
        DefenderHealth.Init();
        TerroristBot.HealthBar = DefenderHealth;
        health.SetActive(false);

        gameObject.SetActive(false);
    }

    public void LoadDataFromServer(Manager.GameMODE mode)
    {
        // The fields are written directly, bypassing the IsSelected setter, so a reload leaves
        // other towers and the LOS selection untouched.
        _IsSelected = false;
        _IsMoving = false;
        OverlayEffect.Selected = false;

        ClientTower tower = mode == Manager.GameMODE.Build ? Manager.Client.Towers[TowerNo] : Manager.Opponent.Towers[TowerNo];
        // An empty slot, or a tower flagged Repairing by MoveToInventory, stays hidden.
        if (tower.ID == ClientTowerID.None || (tower.ExtraFlags & ClientBuildingExtraFlags.Repairing) == ClientBuildingExtraFlags.Repairing)
        {
            Deactivate();
            return;
        }

        gameObject.SetActive(true);
        transform.position = GridToWorld(tower.Position);
        transform.localEulerAngles = new Vector3(0f, tower.Rotation * RotationUnit, 0f);

        Database.TowerData dbTower = Database.Towers[(int)tower.ID];
        if (mode == Manager.GameMODE.Build)
        {
            SetLayer(Manager.Me.LayerDefendTeamBuildTime);
            TerroristBot.gameObject.SetActive(false);
            TerroristBot.Shield.gameObject.SetActive(false);
            ShowcaseBot.gameObject.SetActive(true);
            ShowcaseBot.MyTower = this;
            ShowcaseBot.SetTowerID = tower.ID;
            DefenderHealth.gameObject.SetActive(false);
            OverlayEffect.gameObject.SetActive(true);
            UpdateGUIInfo();
        }
        else
        {
            SetLayer(Manager.Me.LayerDefendTeamAttackTime);
            ShowcaseBot.gameObject.SetActive(false);
            OverlayEffect.gameObject.SetActive(false);
            TerroristBot.gameObject.SetActive(true);

            // Health and damage scale by the difficulty. For example, health 200 at difficulty 1.5
            // gives 300. Accuracy is passed as a percent.
            float difficulty = Manager.Me.DynamicDifficulty;
            // The tower ID less one picks both the bot's weapon and its skin.
            int weaponNo = (int)tower.ID - 1;
            TerroristBot.Reset(dbTower.Healths[tower.Level] * difficulty,
                weaponNo,
                dbTower.Damages[tower.Level] * difficulty,
                dbTower.Accuracies[tower.Level],
                weaponNo,
                false);
            TerroristBot.Shield.Reset(dbTower, tower);

            DefenderHealth.gameObject.SetActive(true);
            DefenderHealth.transform.position = transform.position + HealthBarOffset;
            DefenderHealth.lblName.text = GUIControl.PersianFix(dbTower.Name);
            DefenderHealth.SetHealth(1f);
        }
    }

    /// <summary>
    /// Data follows the current game mode, not a mode passed to LoadDataFromServer.
    /// </summary>
    public void GridToPosition(ClientBuildingPos loc)
    {
        transform.position = GridToWorld(loc);
        Data.Towers[TowerNo].Position = loc;
    }

    public void MoveToInventory()
    {
        // The Repairing flag marks the tower as stored. LoadDataFromServer then keeps it hidden.
        Manager.Client.Towers[TowerNo].ExtraFlags |= ClientBuildingExtraFlags.Repairing;
        // Deselecting goes through the setter before Deactivate so the LOS plane's selection is
        // cleared.
        if (_IsSelected)
            IsSelected = false;
        Deactivate();
    }

    public void MoveOutOfInventory()
    {
        // The flag is cleared first; otherwise LoadDataFromServer would hide the tower again.
        Manager.Client.Towers[TowerNo].ExtraFlags &= ~ClientBuildingExtraFlags.Repairing;
        LoadDataFromServer(Manager.GameMODE.Build);

        Camera cam = LevelManager.Me.BuildCamera.GetComponent<Camera>();
        Vector3 pos = ScreenToGround(cam, new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
        Rect rect = LevelManager.Me.LOSPlane.RealRect;
        // The Rect's y axis is the world z axis. The ground point under the screen centre is
        // pulled inside the base.
        pos.x = Mathf.Clamp(pos.x, rect.xMin, rect.xMin + rect.width);
        pos.z = Mathf.Clamp(pos.z, rect.yMin, rect.yMin + rect.height);
        GridToPosition(WorldToGrid(pos));
        IsSelected = true;
        Manager.Session.SendRequest_RgnChng(Manager.Client.RegionID);
    }

    public void UpdateGUIInfo()
    {
        if (!gameObject.activeInHierarchy)
            return;

        ClientTower tower = Manager.Client.Towers[TowerNo];
        Database.TowerData dbTower = Database.Towers[(int)tower.ID];
        OverlayEffect.lblName.text = GUIControl.PersianFix(string.Format("{0} {1}", dbTower.Name, tower.Level));
        bool upgrading = tower.Condition == ClientItemCondition.Upgrading;
        OverlayEffect.prgMain.gameObject.SetActive(upgrading);
        OverlayEffect.upgEffect.gameObject.SetActive(upgrading);
        if (upgrading)
        {
            int remainingTime = tower.LastTime - Manager.CurrentTimeRough;
            // For example, an upgrade of 3600 with 900 left shows 1 - 900/3600 = 0.75.
            OverlayEffect.prgMain.value = 1f - (float)remainingTime / dbTower.UpgradeDuration[tower.Level];
        }
    }

    private void Deactivate()
    {
        _IsSelected = false;
        _IsMoving = false;
        OverlayEffect.gameObject.SetActive(false);
        DefenderHealth.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    private void SetLayer(LayerMask mask)
    {
        for (int idx = 0; idx < 32; idx++)
        {
            // This tests whether bit idx is set, so the lowest set bit wins. A mask holding bits 9
            // and 10 gives layer 9. Only the tower and its two bots change layer.
            if (mask == (mask | 1 << idx))
            {
                gameObject.layer = idx;
                ShowcaseBot.gameObject.layer = idx;
                TerroristBot.gameObject.layer = idx;
                break;
            }
        }
    }

    // Writes the tower's place and heading into the player's data and uploads the layout.
    private void SaveLayout()
    {
        Manager.Client.Towers[TowerNo].Position = WorldToGrid(transform.position);
        float yaw = transform.localEulerAngles.y % 360f;
        if (yaw < 0f)
            yaw += 360f;
        // Dividing the yaw by the unit and wrapping modulo 255 gives the stored byte. For example,
        // 359.9° gives round(254.9) = 255, which wraps to 0, so a full turn comes back to 0. 90°
        // gives 64.
        Manager.Client.Towers[TowerNo].Rotation = (byte)(Mathf.RoundToInt(yaw / RotationUnit) % 255);
        Manager.Session.SendRequest_RgnChng(Manager.Client.RegionID);
    }

    void Update()
    {
        // Touches count only in the EditLayout section while the level is active.
        if (!IsEditingLayout())
            return;

        Touch[] touches = Input.touches;
        if (!_IsMoving)
        {
            // Only the first touch that begins over the tower counts. It selects an unselected
            // tower, or starts a press on a selected one.
            foreach (Touch touch in touches)
            {
                if (touch.phase == TouchPhase.Began && IsUnderFinger(TargetPosition, touch.position))
                {
                    if (_IsSelected)
                    {
                        _IsMoving = true;
                        MovingFingerID = touch.fingerId;
                        MoveStartPos = touch.position;
                        MovedSinceStart = false;
                    }
                    else
                        IsSelected = true;
                    break;
                }
            }
            return;
        }

        foreach (Touch touch in touches)
        {
            // If no current touch matches the tracked finger, the loop ends and the finger is
            // treated as lifted.
            if (touch.fingerId == MovingFingerID || MovingFingerID == -1)
            {
                MovingFingerID = touch.fingerId;
                // The squared threshold is (PickRadius * height / 2)². On a 1080-pixel screen that
                // is 32.4 pixels, half the pick radius.
                if (!MovedSinceStart && (touch.position - MoveStartPos).sqrMagnitude < PickRadius * PickRadius * Screen.height * Screen.height * 0.25f)
                    return;   // not a drag yet
                MovedSinceStart = true;
                transform.position = ScreenToGround(LevelManager.Me.BuildCamera.GetComponent<Camera>(), touch.position);
                return;
            }
        }

        // The finger is lifted: a drag drops the tower here, a tap on the selected tower turns it.
        _IsMoving = false;
        // RotationStep is 45° by default. SaveLayout stores the result in steps of RotationUnit.
        if (!MovedSinceStart)
            transform.localEulerAngles = new Vector3(0f, transform.localEulerAngles.y + RotationStep, 0f);
        SaveLayout();
    }
    #endregion

    #region Base grid
    internal static Vector3 GridToWorld(ClientBuildingPos loc)
    {
        Rect rect = LevelManager.Me.LOSPlane.RealRect;
        Vector2 minMaxY = LevelManager.Me.MinMaxY;
        // Each grid axis maps linearly. For example, with xMin -50 and width 100, X 2500 gives -50
        // + 0.25 * 100 = -25.
        return new Vector3(rect.xMin + loc.X / GridSize * rect.width,
            minMaxY.x + loc.Y / GridSize * (minMaxY.y - minMaxY.x),
            rect.yMin + loc.Z / GridSize * rect.height);
    }

    internal static ClientBuildingPos WorldToGrid(Vector3 pos)
    {
        Rect rect = LevelManager.Me.LOSPlane.RealRect;
        Vector2 minMaxY = LevelManager.Me.MinMaxY;
        ClientBuildingPos loc;
        loc.X = ToGrid(pos.x - rect.xMin, rect.width);
        loc.Y = ToGrid(pos.y - minMaxY.x, minMaxY.y - minMaxY.x);
        loc.Z = ToGrid(pos.z - rect.yMin, rect.height);
        return loc;
    }

    private static short ToGrid(float offset, float size)
    {
        // A zero or negative extent yields 0 instead of dividing by zero.
        if (size <= 0f)
            return 0;
        // The value is clamped to the short range before the cast, so far-off points saturate
        // instead of wrapping.
        return (short)Mathf.RoundToInt(Mathf.Clamp(offset / size * GridSize, short.MinValue, short.MaxValue));
    }

    internal static bool IsInsideBase(Vector3 pos)
    {
        ClientBuildingPos loc = WorldToGrid(pos);
        // Every coordinate must lie within 0..10000, meaning inside the LOS rect and between the
        // MinMaxY heights.
        return loc.X >= 0 && loc.X <= GridSize && loc.Y >= 0 && loc.Y <= GridSize && loc.Z >= 0 && loc.Z <= GridSize;
    }

    // True when no other placed building of the base stands within MinBuildingDistance.
    internal static bool IsFarFromBuildings(Vector3 pos, Component self)
    {
        // Only horizontal distance counts, and heights are ignored. A 3 m minimum compares against
        // a squared distance of 9. The building itself and any inactive buildings are skipped.
        float minDist = MinBuildingDistance;
        foreach (DefendTower tower in Manager.DefendTowers)
        {
            if (tower != self && tower.gameObject.activeInHierarchy && FlatSqrDistance(tower.transform.position, pos) < minDist * minDist)
                return false;
        }
        foreach (SpecialTower tower in Manager.SpecialTowers)
        {
            if (tower != self && tower.gameObject.activeInHierarchy && FlatSqrDistance(tower.transform.position, pos) < minDist * minDist)
                return false;
        }
        return true;
    }

    private static float FlatSqrDistance(Vector3 a, Vector3 b)
    {
        Vector3 d = a - b;
        return d.x * d.x + d.z * d.z;
    }

    // The point of the base under a screen point: the first LOS collider on the ray, else the LOS plane.
    internal static Vector3 ScreenToGround(Camera cam, Vector3 screenPos)
    {
        Ray ray = cam.ScreenPointToRay(screenPos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 1000f, Manager.Me.LayerLOS.value))
            return hit.point;
        float planeY = LevelManager.Me.LOSPlane.transform.position.y;
        // The fallback crosses the horizontal plane at the LOS plane's height. A ray parallel to
        // the plane, or pointing away from it (t < 0), returns the camera origin.
        float t = Mathf.Abs(ray.direction.y) > 0.0001f ? (planeY - ray.origin.y) / ray.direction.y : 0f;
        return ray.origin + ray.direction * Mathf.Max(t, 0f);
    }

    internal static bool IsUnderFinger(Vector3 worldPos, Vector2 fingerPos)
    {
        Vector3 p = LevelManager.Me.BuildCamera.GetComponent<Camera>().WorldToScreenPoint(worldPos);
        // Points behind the camera are never under a finger.
        if (p.z <= 0f)
            return false;
        float radius = PickRadius * Screen.height;
        return (new Vector2(p.x, p.y) - fingerPos).sqrMagnitude < radius * radius;
    }

    internal static bool IsEditingLayout()
    {
        return GUIControl.CurrentSection != null && GUIControl.CurrentSection.Section == GUIControl.SECTION.EditLayout
            && LevelManager.Me != null && LevelManager.Me.gameObject.activeInHierarchy;
    }
    #endregion
}
