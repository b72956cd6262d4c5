/*
 * Wraps Google Play Games sign-in and a single saved-game slot behind fields that callers poll.
 * Authenticate configures and activates the platform with saved games enabled, and on success
 * opens the "SpecialForce" slot. LoadGameData and SaveGameData then read or commit bytes through
 * the handle stored by the open callback. Each asynchronous callback records its result in fields,
 * so callers must authenticate, wait for the file to open, and only then load or save.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class GooglePlayManager : MonoBehaviour
{
    /// <summary>
    /// The Can... flags start true and are cleared only when the matching callback fails, so they
    /// mean "has not failed" rather than "has succeeded".
    /// </summary>
    internal bool CanAuthenticate = true;
    internal bool SyncMeAfterEnterTheGame;

    internal bool IsAuthenticateFinished;

    internal bool CanOpenSaveFile = true;
    internal bool IsSaveGameFileOpened;

    internal bool CanDataBeLoaded = true;
    internal byte[] LoadedData;

    internal bool CanDataBeSaved = true;
    internal bool IsSaveGameFinished;

    private ISavedGameMetadata SaveGameFile;

    /// <summary>
    /// Set in Awake, so it points to the most recently awakened instance; other code reaches the
    /// manager through it.
    /// </summary>
    public static GooglePlayManager Me;

	// Use this for initialization
    void Awake()
    {
        Me = this;

        SyncMeAfterEnterTheGame = false;
	}

    public void Authenticate()
    {
		// Sign in to Google Play Games
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = false;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                // Sign In Success
                CanAuthenticate = true;

                IsAuthenticateFinished = true;

                // Opening the slot is chained here so it happens only after a successful sign-in.
                OpenSavedGame("SpecialForce");
            }
            else
            {
                // Sign In Fail
                CanAuthenticate = false;

                IsAuthenticateFinished = false;
            }
        });
    }




    private void OpenSavedGame(string filename)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // When the cached and server copies conflict, the one with the longer recorded playtime is
        // kept.
        savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpened);
    }

    public void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            // Kept for later reads and commits: LoadGameData and SaveGameData pass this handle to
            // the client, so the open must succeed first.
            SaveGameFile = game;

            IsSaveGameFileOpened = true;
        }
        else
        {
            IsSaveGameFileOpened = false;
        }
    }





    public void LoadGameData()
    {
        // Cleared before the request so a poller can tell that the new read has not finished yet.
        LoadedData = null;

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.ReadBinaryData(SaveGameFile, OnSavedGameDataRead);
    }

    public void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            CanDataBeLoaded = true;

            LoadedData = data;
        }
        else
        {
            CanDataBeLoaded = false;
        }
    }





    public void SaveGameData(byte[] savedData)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();

        // The metadata update is built with nothing set, so the commit changes only the data
        // bytes.
        SavedGameMetadataUpdate updatedMetadata = builder.Build();
        savedGameClient.CommitUpdate(SaveGameFile, updatedMetadata, savedData, OnSavedGameWritten);
    }

    public void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            CanDataBeSaved = true;

            IsSaveGameFinished = true;
        }
        else
        {
            CanDataBeSaved = false;

            IsSaveGameFinished = false;
        }
    }
}
