/*
 * Plays a short bonus popup. Show picks an icon for the bonus kind, records a start time and
 * activates the popup. Update then drives glow, alpha and scale from three curves on scaled
 * elapsed RealTime, and deactivates the popup once that timeline passes 5.
 */
using UnityEngine;

public class GUIBonusEffect : MonoBehaviour
{
    public UISprite icnGlow;
    public UISprite icnMain;
    public UILabel lblPlus1;
    public AnimationCurve GlowCurve;
    public AnimationCurve AlphaCurve;
    public AnimationCurve ScaleCurve;
    public float SpeedMltplyr;
    public float AmountMltplyr;
    public bool IsActive;
    private float StartTime;

    public void Show(WidgetStrike.BonusID id)
    {
        string icnName = string.Empty;
        // The +1 label is hidden first, so only a gold bonus shows it and it does not carry over
        // from an earlier gold popup.
        lblPlus1.gameObject.SetActive(false);
        switch (id)
        {
            case WidgetStrike.BonusID.HeadShot:
                icnName = "icon head shot";
                break;
            case WidgetStrike.BonusID.StarCollected:
                icnName = "icon star 3";
                break;
            case WidgetStrike.BonusID.BombDiffused:
                icnName = "icon strike Bomb";
                break;
            case WidgetStrike.BonusID.SafeBroken:
                icnName = "icon strike Safe";
                break;
            case WidgetStrike.BonusID.BonusGoldGathered:
                icnName = "icon gold";
                lblPlus1.gameObject.SetActive(true);
                break;
        }

        icnMain.spriteName = icnName;
        StartTime = RealTime.time;
        gameObject.SetActive(true);
        IsActive = true;
    }


    void Update()
    {
        float RealTimeNow = RealTime.time;
        // Elapsed time is multiplied by SpeedMltplyr, so with SpeedMltplyr 2 the popup closes
        // after 2.5 real seconds.
        if ((RealTimeNow - StartTime) * SpeedMltplyr > 5)
        {
            gameObject.SetActive(false);
            IsActive = false;

            // When the popup closes with three stars collected, the HUD is told to prepare to
            // finish the battle.
            if (GUIControl.Me.StrikeHUD.Stars.StarCount == 3)
                GUIControl.Me.StrikeHUD.PrepareToFinishBattle();
        }


        // The curves are still evaluated on the closing frame, and AmountMltplyr scales each
        // result, including the uniform icon scale.
        icnGlow.alpha = GlowCurve.Evaluate((RealTimeNow - StartTime) * SpeedMltplyr) * AmountMltplyr;
        icnMain.alpha = AlphaCurve.Evaluate((RealTimeNow - StartTime) * SpeedMltplyr) * AmountMltplyr;
        icnMain.transform.localScale = new Vector3(1, 1, 1) * ScaleCurve.Evaluate((RealTimeNow - StartTime) * SpeedMltplyr) * AmountMltplyr;
    }
}
