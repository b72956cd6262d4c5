/*
 * During a strike, hides itself and shows the gold bonus on the strike HUD once the player comes
 * within GatherDistance; Reset makes it gatherable again.
 */
using UnityEngine;

public class BonusGold : MonoBehaviour
{
    public float GatherDistance = 1.5f;

    private bool Gathered;

    public void Reset()
    {
        Gathered = false;
    }

    // The player gathers the gold by walking onto it during the strike.
    void Update()
    {
        if (Gathered || Manager.GameMode != Manager.GameMODE.Strike || PlayerAssets.Me == null)
            return;

        // The distance is compared squared: with the default 1.5, any squared distance under 2.25
        // gathers the gold.
        if ((PlayerAssets.Me.playerObj.transform.position - transform.position).sqrMagnitude < GatherDistance * GatherDistance)
        {
            Gathered = true;
            GUIControl.Me.StrikeHUD.ShowBonusEffect(WidgetStrike.BonusID.BonusGoldGathered);
            gameObject.SetActive(false);
        }
    }
}
