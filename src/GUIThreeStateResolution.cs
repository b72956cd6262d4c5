/*
 * Only shows a restart notice for each state. The chosen value is stored by the base class and
 * does not change the resolution here.
 */
using UnityEngine;

public class GUIThreeStateResolution : GUIThreeStateButton {

    public string strRestartToTakeEffect;

    public override void SetLOW()
    {
        base.SetLOW();
        // Skipped on the splash screen, because Start applies the saved state at launch and would
        // otherwise show the notice with no user action.
        if (Manager.IsOnSplashScreen == false)
        {
            GUIControl.Me.ShowToast(strRestartToTakeEffect, 1);
        }
 
    }
    public override void SetMED()
    {
        base.SetMED();
        if (Manager.IsOnSplashScreen == false)
        {
            GUIControl.Me.ShowToast(strRestartToTakeEffect, 1);
        }

    }
    public override void SetHIGH()
    {
        base.SetHIGH();
        if (Manager.IsOnSplashScreen == false)
        {
            GUIControl.Me.ShowToast(strRestartToTakeEffect, 1);
        }

    }

}
