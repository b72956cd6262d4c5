/*
 * Drives a one-shot sync between the local client identity and a Google Play saved game, and
 * pulses an icon while it runs. SyncPlayerData resets the local attempt flags, asks
 * GooglePlayManager to authenticate and activates this object. Update then polls the manager's
 * flags every frame. Once every readiness flag holds, it requests a load: an 8-byte payload is
 * compared with the client's ID and code, and any other payload is replaced by the client's ID and
 * code. Every outcome ends by deactivating the object, which makes OnDisable refresh the settings
 * section.
 */
using UnityEngine;
using Soomla;

public class GUIGooglePlaySync : MonoBehaviour
{
    public UISprite icnGooglePlay;
    public AnimationCurve curvGooglePlay;
    public float SpeedMltplyr;
    public float AmountMltplyr;

    public string strUnableToLoad;
    public string strUnableToSave;
    public string strSyncFinished;

    /// <summary>
    /// Set once a load or save request has been issued, so Update, which polls every frame, sends
    /// each request only once per sync.
    /// </summary>
    bool TryLoadGame;
    bool TrySaveGame;

    void Start()
    {
    }

    public void SyncPlayerData()
    {
        TryLoadGame = false;
        TrySaveGame = false;
        GooglePlayManager.Me.Authenticate();

        gameObject.SetActive(true);
    }

    void OnDisable()
    {
        // Runs whenever the object is deactivated, which is how every success and failure path in
        // Update ends, so the settings view shows the new sync state.
        GUIControl.Me.FindSection<WidgetSetting>(GUIControl.SECTION.Setting).UpdateGUIInfo();
    }

	// Update is called once per frame
    void Update()
    {
        // Scales the icon by the curve sampled at a time scaled by SpeedMltplyr, while
        // AmountMltplyr sets the overall size.
        icnGooglePlay.transform.localScale = Vector3.one * curvGooglePlay.Evaluate(Time.time * SpeedMltplyr) * AmountMltplyr;

        // All six manager flags must hold: authentication and the file open must have finished
        // successfully, and no load or save may have failed.
        if (GooglePlayManager.Me.CanAuthenticate && GooglePlayManager.Me.IsAuthenticateFinished && GooglePlayManager.Me.CanOpenSaveFile && GooglePlayManager.Me.IsSaveGameFileOpened && GooglePlayManager.Me.CanDataBeLoaded && GooglePlayManager.Me.CanDataBeSaved)
        {
            if (TryLoadGame == false)
            {
                GooglePlayManager.Me.LoadGameData();
                TryLoadGame = true;
            }
            else if (GooglePlayManager.Me.LoadedData != null)
            {
                // Exactly 8 bytes matches the layout written below: ClientID in bytes 0–3 and
                // ClientCode in bytes 4–7, in BitConverter's byte order.
                if (GooglePlayManager.Me.LoadedData.Length == 8)
                {
                    int CID = System.BitConverter.ToInt32(GooglePlayManager.Me.LoadedData, 0);
                    int CCODE = System.BitConverter.ToInt32(GooglePlayManager.Me.LoadedData, 4);

                    // A match means the cloud save already holds this client. A mismatch shows the
                    // stored ID and code in a popup and the log, and nothing is overwritten.
                    if (Manager.Client.ClientID == CID && Manager.Client.ClientCode == CCODE)
                    {
                        KeyValueStorage.SetValue("GoogleSynced", "1");
                        GUIControl.Me.ShowToast(strSyncFinished, 1.0f);
                        gameObject.SetActive(false);
                    }
                    else
                    {
                        string msg = string.Format("ID  : {0}\nCD : {1}",
                            CID.ToString(),
                            CCODE.ToString());
                        GUIControl.Me.ShowPopupMessage(GUIControl.POPUP.GooglePlayProblem, msg);
                        AndroidPlugin.LogError(msg);
                        gameObject.SetActive(false);
                    }
                }
                else
                {
                    // Any other length, including an empty save, is treated as no stored identity,
                    // so the current one is written.
                    if (TrySaveGame == false)
                    {
                        byte[] SAVE = new byte[8];

                        System.BitConverter.GetBytes(Manager.Client.ClientID).CopyTo(SAVE, 0);
                        System.BitConverter.GetBytes(Manager.Client.ClientCode).CopyTo(SAVE, 4);

                        GooglePlayManager.Me.SaveGameData(SAVE);
                        TrySaveGame = true;
                    }
                    else if (GooglePlayManager.Me.IsSaveGameFinished)
                    {
                        KeyValueStorage.SetValue("GoogleSynced", "1");
                        GUIControl.Me.ShowToast(strSyncFinished, 1.0f);

                        gameObject.SetActive(false);
                    }
                }
            }
        }

        // These checks run every frame after the sync logic, so a failure reported by the manager
        // closes the dialog on that same frame. CanAuthenticate false shows the load message, and
        // CanDataBeSaved false shows the save message.
        if (GooglePlayManager.Me.CanAuthenticate == false)
        {
            GUIControl.Me.ShowToast(strUnableToLoad, 1.0f);
        }
        if (GooglePlayManager.Me.CanAuthenticate == false || GooglePlayManager.Me.CanOpenSaveFile == false || GooglePlayManager.Me.CanDataBeLoaded == false)
        {
            gameObject.SetActive(false);
        }
        if (GooglePlayManager.Me.CanDataBeSaved == false)
        {
            GUIControl.Me.ShowToast(strUnableToSave, 1.0f);

            gameObject.SetActive(false);
        }
    }
}
