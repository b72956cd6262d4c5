/*
 * Maps the low, medium and high states to quality levels 0, 1 and 2, applying them immediately
 * including the expensive changes.
 */
using UnityEngine;

public class GUIThreeStateGraphics : GUIThreeStateButton {

    public override void SetLOW()
    {
        base.SetLOW();
        QualitySettings.SetQualityLevel(0 , true);
    }
    public override void SetMED()
    {
        base.SetMED();
        QualitySettings.SetQualityLevel(1, true);
    }
    public override void SetHIGH()
    {
        base.SetHIGH();
        QualitySettings.SetQualityLevel(2, true);
    }

}
