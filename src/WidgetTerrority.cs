/*
 * The territory screen redraws the daily-reward panel and the remaining shield time, hiding that
 * label once the shield has run out. While shown, it fades its main panel and refreshes whenever
 * UpdateOnSecond is set.
 */
using UnityEngine;

public class WidgetTerrority : MenuWidget
{
    public UIWidget MainContainer;
    public UISprite icnMessageNotification;
    public GUIDailyRewardSmall DailyRewardSmall;
    public UILabel lblShieldTime;

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

        DailyRewardSmall.UpdateGuiInfo();

        // Example: a finish time of 1000 with the current time at 940 leaves 60 seconds; 0 or less
        // hides the label.
        int shieldTime = Manager.Client.ShieldFinishTime - Manager.CurrentTimeRough;
        lblShieldTime.gameObject.SetActive(shieldTime > 0);
        lblShieldTime.text = GUIControl.TimeToString(shieldTime, string.Empty);
    }

    public void btnGuards_Clicked()
    {
        GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.Guards, string.Empty);
    }

    private void Update()
    {
        base.Update();

        MainContainer.alpha = ShowPercent;

        if (UpdateOnSecond)
            UpdateGUIInfo();
    }
}
