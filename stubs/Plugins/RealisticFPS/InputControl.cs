// Stands in for Realistic FPS Prefab (Azuline Studios), as modified by the project: InputControl, fed by the touch pads and the HUD buttons
using UnityEngine;

public class InputControl : MonoBehaviour
{
    public GUILookTouchPad LookPad;
    public GUIMoveTouchPadDy MovePadDy;
    public GUIMoveTouchPadSt MovePadSt;

    // axes and fire, read from the touch pads each frame
    internal float lookX, lookY, moveX, moveY;
    internal bool fireHold;

    // set by the strike HUD buttons; the presses are consumed by the class that acts on them
    public bool selectNextPress;
    public bool reloadPress;
    public bool zoomHold;
    public bool crouchHold;
    public bool teamMovePress;

    void Update()
    {
        if (Manager.GameMode != Manager.GameMODE.Strike && Manager.GameMode != Manager.GameMODE.PrepareStrike)
            return;

        lookX = LookPad.AxisX;
        lookY = LookPad.AxisY;

        if (MovePadDy.gameObject.activeInHierarchy)
        {
            moveX = MovePadDy.AxisX;
            moveY = MovePadDy.AxisY;
        }
        else
        {
            moveX = MovePadSt.AxisX;
            moveY = MovePadSt.AxisY;
        }

        // auto-trigger fires whenever the crosshair is on a defender
        if (Manager.AutoTrigger)
            fireHold = PlayerAssets.Me.WeaponsComponent.AimedPart() != null;
        else
            fireHold = LookPad.FireHold;
    }
}
