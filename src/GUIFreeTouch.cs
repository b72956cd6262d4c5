/*
 * Takes presses on the full-screen pad through OnPress or DoPressEvent and follows the pointer in
 * Update while pressed. Each frame's pixel delta is sent, by GUIControl's current section, to the
 * attack map, the opponent base texture, the home camera, the edit-layout camera or the HQ table
 * camera. A release counts as a tap only if the pointer never went more than TapMaxMove pixels
 * from where it was pressed. Taps go to the attack map, the opponent base or the HQ figure picker.
 */
using UnityEngine;

// The full-screen touch pad behind the menus: turns drags and taps on no button into world actions.
public class GUIFreeTouch : MonoBehaviour
{
    public float TapMaxMove = 10f;               // pixels a tap may slide
    /// <summary>
    /// Each of these multiplies the per-frame pixel delta: at 0.005, a 100-pixel horizontal drag
    /// adds 0.5 to PromoAngle.
    /// </summary>
    public float PromoAngleSensitivity = 0.005f;
    public float PromoHeightSensitivity = 0.05f;
    public float TableAngleSensitivity = 0.005f;
    public float TableHeightSensitivity = 0.05f;
    public float BotPickRadius = 0.1f;           // part of the screen height

    private bool IsPressed;
    /// <summary>
    /// Latches true once the pointer has left the tap radius, even if it comes back before release.
    /// </summary>
    private bool Moved;
    private Vector3 PressPos;
    private Vector3 LastPos;

    void OnPress(bool pressed)
    {
        DoPressEvent(pressed);
    }

    public void DoPressEvent(bool pressed)
    {
        if (pressed)
        {
            IsPressed = true;
            Moved = false;
            PressPos = LastPos = Input.mousePosition;
        }
        else
        {
            // A release without a recorded press does nothing.
            if (IsPressed && !Moved)
                Tap(Input.mousePosition);
            IsPressed = false;
        }
    }

    void Update()
    {
        if (!IsPressed || GUIControl.CurrentSection == null)
            return;

        Vector3 pos = Input.mousePosition;
        Vector2 delta = pos - LastPos;
        LastPos = pos;
        // Squared distances avoid a square root: TapMaxMove 10 means more than 100 squared pixels
        // from the press point.
        if ((pos - PressPos).sqrMagnitude > TapMaxMove * TapMaxMove)
            Moved = true;
        // Any non-zero delta is routed, even within the tap radius, so a tap can still nudge the
        // view slightly.
        if (delta.sqrMagnitude == 0f)
            return;

        switch (GUIControl.CurrentSection.Section)
        {
            case GUIControl.SECTION.AttackInit:
                GUIControl.Me.FindSection<WidgetAttack>(GUIControl.SECTION.AttackInit).MoveIranMap(delta);
                break;
            case GUIControl.SECTION.OppBase:
                GUIControl.Me.FindSection<WidgetOpponentBase>(GUIControl.SECTION.OppBase).MoveBaseTexture(delta);
                break;
            case GUIControl.SECTION.Home:
                if (LevelManager.Me != null)
                {
                    LevelManager.Me.BuildCamera.PromoAngle += delta.x * PromoAngleSensitivity;
                    // Heights subtract delta.y, so dragging up lowers PromoHeight and dragging
                    // down raises it.
                    LevelManager.Me.BuildCamera.PromoHeight -= delta.y * PromoHeightSensitivity;
                }
                break;
            case GUIControl.SECTION.EditLayout:
                // a tower being dragged follows the finger by itself
                if (LevelManager.Me != null && !TowerIsMoving())
                    LevelManager.Me.BuildCamera.EditLayDelta += delta;
                break;
            case GUIControl.SECTION.HeadQuarter:
                if (SouleManager.Me != null)
                {
                    SouleCamera souleCamera = SouleManager.Me.SouleCam.GetComponent<SouleCamera>();
                    souleCamera.TableCamAngle += delta.x * TableAngleSensitivity;
                    souleCamera.TableCamHeight -= delta.y * TableHeightSensitivity;
                }
                break;
        }
    }

    private bool TowerIsMoving()
    {
        // Without a DefendTowers list, no tower counts as moving.
        if (Manager.DefendTowers == null)
            return false;
        foreach (DefendTower tower in Manager.DefendTowers)
        {
            if (tower != null && tower.IsMoving)
                return true;
        }
        foreach (SpecialTower tower in Manager.SpecialTowers)
        {
            if (tower.IsMoving)
                return true;
        }
        return false;
    }

    private void Tap(Vector3 screenPos)
    {
        if (GUIControl.CurrentSection == null)
            return;
        switch (GUIControl.CurrentSection.Section)
        {
            case GUIControl.SECTION.AttackInit:
                GUIControl.Me.FindSection<WidgetAttack>(GUIControl.SECTION.AttackInit).User_Taped(screenPos);
                break;
            case GUIControl.SECTION.OppBase:
                GUIControl.Me.FindSection<WidgetOpponentBase>(GUIControl.SECTION.OppBase).User_Taped(screenPos);
                break;
            case GUIControl.SECTION.HeadQuarter:
                SelectSouleBot(screenPos);
                break;
        }
    }

    // selects the HQ figure under the finger (the player or a soldier), as a tap on it does
    private void SelectSouleBot(Vector3 screenPos)
    {
        if (SouleManager.Me == null)
            return;
        Camera cam = SouleManager.Me.SouleCam.GetComponent<Camera>();
        SouleBot picked = null;
        // The radius scales with screen height: 0.1 on a 1080-pixel screen is 108 px, compared
        // squared as 11664.
        float best = BotPickRadius * Screen.height;
        best *= best;
        foreach (SouleBot bot in AllSouleBots())
        {
            Vector3 p = cam.WorldToScreenPoint(bot.ChestPosition);
            float dist = (new Vector2(p.x, p.y) - new Vector2(screenPos.x, screenPos.y)).sqrMagnitude;
            // Points with z at or below zero lie behind the camera and are ignored; the nearest
            // figure within the radius wins.
            if (p.z > 0f && dist < best)
            {
                best = dist;
                picked = bot;
            }
        }
        if (picked != null)
            SouleManager.Me.Select(picked);
    }

    private SouleBot[] AllSouleBots()
    {
        // The player goes at index 0 and the soldiers follow, hence one more slot than SouleBots.
        SouleBot[] bots = new SouleBot[SouleManager.Me.SouleBots.Length + 1];
        bots[0] = SouleManager.Me.Player;
        SouleManager.Me.SouleBots.CopyTo(bots, 1);
        return bots;
    }
}
