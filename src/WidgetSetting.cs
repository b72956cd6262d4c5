/*
 * Settings menu. On open it shows the invitation code derived from the client ID, any old ID kept
 * in key-value storage and a sync light, plus the manual recovery panel when that mode is on. The
 * buttons forward to data sync, deletion and sign-out, platform plugin calls, an invite popup or a
 * session request.
 */
using UnityEngine;

public class WidgetSetting : MenuWidget
{
    public UILabel lblUserID, lblOldUserID;
    public UISprite icnGoogleLight;
    public UIWidget ManualRecovery;
    public UILabel lblOneSignalID, lblManualRecoveryID, lblManualRecoveryCODE;
    public Color colGreenLight, colRedLight;
    public string strComingSoon;
    private UIWidget Container;

    void Start()
    {
        Container = transform.FindChild("Main Container").GetComponent<UIWidget>();
    }

    void Update()
    {
        base.Update();

        Container.alpha = ShowPercent;
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // The invitation code is upper-cased for display, so abc123 shows as "ID ABC123".
        lblUserID.text = string.Format("ID {0}", ServerClientCommon.Serialize.ClientIDToInvitationCode(Manager.Client.ClientID).ToUpper());

        // The old ID label stays empty unless storage holds a non-empty value.
        lblOldUserID.text = string.Empty;
        string oldClientID = Soomla.KeyValueStorage.GetValue("OldClntID");
        if (!string.IsNullOrEmpty(oldClientID))
            lblOldUserID.text = oldClientID;

        UpdateGUIInfo();

        if (Manager.Me.ManualRecovery)
        {
            ManualRecovery.gameObject.SetActive(true);
            lblOneSignalID.text = ServerClientCommon.Serialize.OneSignalToString(Manager.Client.ExtraInfo[0].OneSignalUserID);
        }
        else
        {
            ManualRecovery.gameObject.SetActive(false);
        }
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

        // The light is colGreenLight whenever any non-empty value is stored under GoogleSynced and
        // colRedLight otherwise. It is recomputed on every UpdateGUIInfo call.
        string googleID = Soomla.KeyValueStorage.GetValue("GoogleSynced");
        if (!string.IsNullOrEmpty(googleID))
            icnGoogleLight.color = colGreenLight;
        else
            icnGoogleLight.color = colRedLight;
    }

    public void btnGooglePlay_Clicked()
    {
        GUIControl.Me.GooglePlaySync.SyncPlayerData();
    }

    public void btnGooglePlayDelete_Clicked()
    {
        GUIControl.Me.GooglePlayDelete.DeletePlayerData();
    }

    public void btnGooglePlaySignOut_Clicked()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
    }

    public void btnManualRecovery_Clicked()
    {
        // Sends whatever the two labels hold at the moment of the click.
        Manager.Session.SendRequest_UsrExists(lblManualRecoveryID.text, lblManualRecoveryCODE.text);
    }

    public void btnRateUs_Clicked()
    {
        AndroidPlugin.CallRateUs();
    }

    public void btnSupport_Clicked()
    {
        AndroidPlugin.CallShowSupport();
    }

    public void btnInviteFriend_Clicked()
    {
        GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.InviteCode, string.Empty);
    }

    public void btnOurGames_Clicked()
    {
        AndroidPlugin.CallOurGames();
    }

    public void btnTelegramChannel_Clicked()
    {
        AndroidPlugin.CallShowTelegramChannel();
    }
}
