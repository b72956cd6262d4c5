/*
 * Places the base's bomb or safe and lets it be dragged while the build layout is edited, and
 * during a strike turns the player's stay near it into a defuse or a break. Initialize clones the
 * overlay and hides everything. LoadDataFromServer then shows the object at the grid point read
 * from the player's own data in build mode, or from the opponent's in strike mode. In build mode a
 * first tap selects it and a second tap on it starts a move; lifting the finger either stores the
 * new grid point and sends a region change, or snaps the object back. Selecting one clears the
 * selection of every defend tower and every other special tower.
 */
using ServerClientCommon;
using UnityEngine;

public class SpecialTower : MonoBehaviour
{
    public enum SpecialTowerID
    {
        Bomb = 0,
        Safe = 1,
    }

    #region Variables
    /// <summary>
    /// Offset from the pivot to the point that taps are tested against (TargetPosition).
    /// </summary>
    public Vector3 TargetOffset = new Vector3(0f, 1f, 0f);
    public float ActionDistance = 2f;       // the player defuses the bomb or breaks the safe within this distance
    public float ActionDuration = 5f;       // seconds of staying near

    private SpecialTowerID ID;
    private GUISpecialTowerOverlayEffect OverlayEffect;
    private bool _IsSelected;
    /// <summary>
    /// Set while a finger holds the selected object; cleared on lift or when the object is
    /// deselected.
    /// </summary>
    internal bool IsMoving;
    private int MovingFingerID;
    private Vector2 MoveStartPos;
    /// <summary>
    /// False until the finger passes the drag threshold, so a plain tap on the selected object
    /// never moves it.
    /// </summary>
    private bool MovedSinceStart;
    /// <summary>
    /// Seconds the player has stayed within ActionDistance; any exit resets it to zero.
    /// </summary>
    private float ActionTimer;
    #endregion

    #region Properties
    public bool IsSelected
    {
        get { return _IsSelected; }
        set
        {
            _IsSelected = value;
            // OverlayEffect is only set by Initialize, so this setter needs Initialize to have
            // run.
            OverlayEffect.Selected = value;
            if (value)
            {
                foreach (DefendTower tower in Manager.DefendTowers)
                {
                    if (tower.IsSelected)
                        tower.IsSelected = false;
                }
                foreach (SpecialTower tower in Manager.SpecialTowers)
                {
                    if (tower != this && tower.IsSelected)
                        tower.IsSelected = false;
                }
            }
            else
                IsMoving = false;
        }
    }

    public Vector3 TargetPosition
    {
        get { return transform.position + TargetOffset; }
    }

    public bool IsPositionCorrect
    {
        // Both tests must pass: the point lies inside the base and keeps its distance from other
        // buildings, this object excluded.
        get { return DefendTower.IsInsideBase(transform.position) && DefendTower.IsFarFromBuildings(transform.position, this); }
    }

    // The bomb's or the safe's place in the data shown: the player's own base while building, the opponent's while striking.
    private ClientBuildingPos Position
    {
        get
        {
            GameClient data = Manager.GameMode == Manager.GameMODE.Build ? Manager.Client : Manager.Opponent;
            return ID == SpecialTowerID.Bomb ? data.ExtraInfo[0].BombPos : data.ExtraInfo[0].SafePos;
        }
        set
        {
            GameClient data = Manager.GameMode == Manager.GameMODE.Build ? Manager.Client : Manager.Opponent;
            if (ID == SpecialTowerID.Bomb)
                data.ExtraInfo[0].BombPos = value;
            else
                data.ExtraInfo[0].SafePos = value;
        }
    }
    #endregion

    #region Methods
    public void Initialize(GameObject sampleSpecialTowerOverlayEffect, SpecialTowerID id)
    {
        ID = id;

        GameObject overlay = Instantiate(sampleSpecialTowerOverlayEffect, sampleSpecialTowerOverlayEffect.transform.position, sampleSpecialTowerOverlayEffect.transform.rotation) as GameObject;
        overlay.transform.SetParent(sampleSpecialTowerOverlayEffect.transform.parent);
        overlay.transform.localScale = sampleSpecialTowerOverlayEffect.transform.localScale;
        OverlayEffect = overlay.GetComponent<GUISpecialTowerOverlayEffect>();
        OverlayEffect.MyTower = this;
        OverlayEffect.Selected = false;
        overlay.SetActive(false);

        gameObject.SetActive(false);
    }

    public void LoadDataFromServer(Manager.GameMODE mode)
    {
        // Clears selection, drag and strike progress through the fields directly, so reloading
        // does not run the setter's deselection of other towers.
        _IsSelected = false;
        IsMoving = false;
        ActionTimer = 0f;
        OverlayEffect.Selected = false;

        gameObject.SetActive(true);
        transform.position = DefendTower.GridToWorld(Position);
        // The selection overlay is only shown in build mode.
        OverlayEffect.gameObject.SetActive(mode == Manager.GameMODE.Build);
    }

    public void GridToPosition(ClientBuildingPos loc)
    {
        transform.position = DefendTower.GridToWorld(loc);
        // Moves the object and writes the point into the shown side's data in one step, so the two
        // agree.
        Position = loc;
    }

    void Update()
    {
        if (Manager.GameMode == Manager.GameMODE.Strike)
        {
            UpdateStrike();
            return;
        }
        // Outside strike mode, touches are only read while the layout is being edited.
        if (!DefendTower.IsEditingLayout())
            return;

        Touch[] touches = Input.touches;
        if (!IsMoving)
        {
            foreach (Touch touch in touches)
            {
                if (touch.phase == TouchPhase.Began && DefendTower.IsUnderFinger(TargetPosition, touch.position))
                {
                    // A first tap only selects; dragging needs a second tap on an object that is
                    // already selected.
                    if (_IsSelected)
                    {
                        IsMoving = true;
                        MovingFingerID = touch.fingerId;
                        MoveStartPos = touch.position;
                        MovedSinceStart = false;
                    }
                    else
                        IsSelected = true;
                    // Only the first new touch over the object counts in a frame.
                    break;
                }
            }
            return;
        }

        foreach (Touch touch in touches)
        {
            if (touch.fingerId == MovingFingerID)
            {
                // The drag starts once the finger moves farther than 3% of the screen height,
                // since 0.0009 is 0.03 squared; on a 1080-pixel-high screen that is about 32
                // pixels.
                if (!MovedSinceStart && (touch.position - MoveStartPos).sqrMagnitude < 0.0009f * Screen.height * Screen.height)
                    return;   // not a drag yet
                MovedSinceStart = true;
                // While dragging, the object follows the ground point under the finger as seen
                // from the build camera; the grid point is not written until the lift.
                transform.position = DefendTower.ScreenToGround(LevelManager.Me.BuildCamera.GetComponent<Camera>(), touch.position);
                return;
            }
        }

        // The finger is lifted: the bomb or the safe stays where it was dropped, or goes back when that is no place for it.
        IsMoving = false;
        // A tap that never became a drag changes nothing and leaves the object selected.
        if (MovedSinceStart && !IsPositionCorrect)
            transform.position = DefendTower.GridToWorld(Position);
        else if (MovedSinceStart)
        {
            Position = DefendTower.WorldToGrid(transform.position);
            // Only a valid drop writes the new grid point and sends the region change for the
            // player's region.
            Manager.Session.SendRequest_RgnChng(Manager.Client.RegionID);
        }
    }

    // While the player stays near, the bomb is defused or the safe broken; it gives a star.
    private void UpdateStrike()
    {
        if (PlayerAssets.Me == null)
            return;

        // Squared distances are compared, which avoids a square root: with ActionDistance 2 the
        // player must be within 2 units, so 4 on the squared side.
        if ((PlayerAssets.Me.playerObj.transform.position - transform.position).sqrMagnitude > ActionDistance * ActionDistance)
        {
            ActionTimer = 0f;
            return;
        }

        ActionTimer += Time.deltaTime;
        WidgetStrike hud = GUIControl.Me.StrikeHUD;
        // The bar fills as ActionTimer / ActionDuration; with ActionDuration 5, 2.5 seconds in
        // range show half.
        hud.Progress.Show(ID == SpecialTowerID.Bomb ? GUIStrikeProgress.TYPE.Bomb : GUIStrikeProgress.TYPE.Safe, ActionTimer / ActionDuration);
        if (ActionTimer < ActionDuration)
            return;

        hud.ShowBonusEffect(ID == SpecialTowerID.Bomb ? WidgetStrike.BonusID.BombDiffused : WidgetStrike.BonusID.SafeBroken);
        hud.ShowBonusEffect(WidgetStrike.BonusID.StarCollected);
        // a third of the loot, as the session counts it; the defenders share the last third (BotDefenderTerrorist.OnDead)
        hud.ShowMoneyEffect((int)(Manager.Opponent.Money * Database.LootPercent / 3));
        // Deactivating stops Update, so the reward is given only once for this load.
        gameObject.SetActive(false);
    }
    #endregion
}
