/*
 * Headquarters section widget that refreshes the player's display and each bot's display through
 * SouleManager.Me, and does nothing when no manager exists; Update fades the main container and
 * repeats the refresh whenever UpdateOnSecond is set.
 */
using UnityEngine;

public class WidgetHQ : MenuWidget
{
    private UIWidget MainContainer;

	private void Start () 
    {
        MainContainer = transform.FindChild("Main Container").GetComponent<UIWidget>();
   	}

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

        var manager = SouleManager.Me;
        if (manager == null)
            return;

        manager.Player.UpdateHQSectionPlayerGUIInfo();

        foreach (var souleBot in manager.SouleBots)
        {
            souleBot.UpdateHQSectionBotGUIInfo();
        }
    }

    private void Update()
    {
        base.Update();

        MainContainer.alpha = ShowPercent;
        if (UpdateOnSecond)
        {
            UpdateGUIInfo();
        }
    }
}
