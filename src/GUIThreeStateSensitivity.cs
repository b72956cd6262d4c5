/*
 * Passes a sensitivity factor to the look touch pad for each state, so a look input scaled by
 * SettingSensitivity moves 0.7, 1 or 1.3 times as far by default.
 */
using UnityEngine;

public class GUIThreeStateSensitivity : GUIThreeStateButton {

    public GUILookTouchPad lookTouch;

    public float LowSensFactor = 0.7f;
    public float MedSensFactor = 1;
    public float HighSensFactor = 1.3f;


    public override void SetLOW()
    {
        base.SetLOW();
        lookTouch.SettingSensitivity = LowSensFactor;

    }
    public override void SetMED()
    {
        base.SetMED();
        lookTouch.SettingSensitivity = MedSensFactor;

    }
    public override void SetHIGH()
    {
        base.SetHIGH();
        lookTouch.SettingSensitivity = HighSensFactor;

    }

}
