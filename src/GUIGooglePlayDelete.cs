/*
 * DeletePlayerData starts authentication and enables this object, and Update then polls
 * GooglePlayManager each frame. Once authentication, the save file and saving are all available,
 * an empty byte array is saved once; when that save finishes, the "GoogleSynced" key is cleared
 * and a toast is shown. Any failure flag shows a toast and disables the object, and OnDisable then
 * refreshes the settings screen.
 */
using UnityEngine;
using Soomla;

// Wipes the account saved in the Google Play cloud ("SpecialForce"), as GUIGooglePlaySync writes it.
public class GUIGooglePlayDelete : MonoBehaviour
{
    public string strUnableToLoad;
    public string strUnableToSave;
    public string strDeleteFinished;

    /// <summary>
    /// Ensures the empty save is requested only once per DeletePlayerData call.
    /// </summary>
    bool TrySaveGame;

    public void DeletePlayerData()
    {
        TrySaveGame = false;
        GooglePlayManager.Me.Authenticate();

        gameObject.SetActive(true);
    }

    void OnDisable()
    {
        GUIControl.Me.FindSection<WidgetSetting>(GUIControl.SECTION.Setting).UpdateGUIInfo();
    }

    void Update()
    {
        if (GooglePlayManager.Me.CanAuthenticate && GooglePlayManager.Me.IsAuthenticateFinished && GooglePlayManager.Me.CanOpenSaveFile && GooglePlayManager.Me.IsSaveGameFileOpened && GooglePlayManager.Me.CanDataBeSaved)
        {
            if (TrySaveGame == false)
            {
                GooglePlayManager.Me.SaveGameData(new byte[0]);
                TrySaveGame = true;
            }
            else if (GooglePlayManager.Me.IsSaveGameFinished)
            {
                KeyValueStorage.SetValue("GoogleSynced", string.Empty);
                GUIControl.Me.ShowToast(strDeleteFinished, 1.0f);
                gameObject.SetActive(false);
            }
        }

        // SetActive(false) does not stop the rest of this Update, so several failure flags on one
        // frame can each queue a toast.
        if (GooglePlayManager.Me.CanAuthenticate == false)
        {
            GUIControl.Me.ShowToast(strUnableToLoad, 1.0f);
        }
        if (GooglePlayManager.Me.CanAuthenticate == false || GooglePlayManager.Me.CanOpenSaveFile == false)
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
