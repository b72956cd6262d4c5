/*
 * Runs the start-up splash: it fades in the panel, plays a sound once, applies display settings,
 * and then loads the "GUI" scene asynchronously while spinning a loading ring. Start uses locally
 * stored client values to decide whether the player is new, and authenticates a new player with
 * Google Play. For a new player, Update waits for the cloud save data to be read and stored
 * locally before loading, unless a Google Play step reports it cannot proceed. Returning players
 * load as soon as LoadDelay has passed.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class Loading : MonoBehaviour
{
    /// <summary>
    /// Set in Start and read in Update to decide what loading must wait for.
    /// </summary>
    public enum USER_CONDITION 
    { 
        NewUser, 
        OldUser 
    }

    
    /// <summary>
    /// Null until the scene load begins; once set, it drives the ring animation and stops the load
    /// from being started again.
    /// </summary>
    AsyncOperation op;
    public UIPanel MainPanel;
    public UISprite LoadingRing;
    public float RingRotationSpeed;
    public GameObject[] DontDestroyOnExit;
    public float FadeSpeed;
    public float FadeStart;
    public float AudioDelay;
    public float LoadDelay;
    public AudioSource aduioSrc;
    private bool AudioPlayed;
    /// <summary>
    /// Ensures LoadGameData is requested only once; later frames just poll for its result.
    /// </summary>
    private bool TryLoadGame;
    internal USER_CONDITION UserCondition = USER_CONDITION.OldUser;

    void Start()
    {
        TryLoadGame = false;
        //find if this is a new user

        var ClntIDStr = Soomla.KeyValueStorage.GetValue("ClntID");
        var CldCDStr = Soomla.KeyValueStorage.GetValue("ClntCD");
        var ClntIDInt = -1;
        var ClntCDInt = -1;
        if (String.IsNullOrEmpty(ClntIDStr) == false)
        {
            // Int32.Parse throws on a stored value that is not numeric.
            ClntIDInt = Int32.Parse(ClntIDStr);
        }
        if (String.IsNullOrEmpty(CldCDStr) == false)
        {
            ClntCDInt = Int32.Parse(CldCDStr);
        }
        if (ClntIDInt == -1)//this is a new user
        {
            UserCondition = USER_CONDITION.NewUser;
            GooglePlayManager.Me.Authenticate();
        }
        else
        {
            UserCondition = USER_CONDITION.OldUser;
        }
        //initialize variables
        LoadingRing.alpha = 0;
        MainPanel.alpha = 0;
        LoadingRing.gameObject.SetActive(false);
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
        // Resolution 1 caps the height at 480 and 2, the default, caps it at 720; any other value
        // keeps the native height.
        if (PlayerPrefs.HasKey("Resolution") == false)
            PlayerPrefs.SetInt("Resolution", 2);
        var ScreenHeight = Screen.height;
        if (PlayerPrefs.GetInt("Resolution") == 1)
        {
            ScreenHeight = Mathf.Min(480, ScreenHeight);
        }
        else if (PlayerPrefs.GetInt("Resolution") == 2)
        {
            ScreenHeight = Mathf.Min(720, ScreenHeight);
        }
        // Width keeps the screen's aspect ratio, so a 1920×1080 screen with setting 2 becomes
        // 1280×720.
        Screen.SetResolution((int)((Screen.width / (Screen.height + 0.0f))*ScreenHeight), ScreenHeight, true);
        foreach (var item in DontDestroyOnExit)
        {
            // Kept alive across the change to the GUI scene.
            DontDestroyOnLoad(item);
        }
    }

    void Update()
    {
        if (Time.time > FadeStart)
        {
            // Alpha rises by FadeSpeed per second and is clamped at 1.
            MainPanel.alpha = Mathf.Min(MainPanel.alpha + FadeSpeed * Time.deltaTime, 1.0f);
        }

        if (Time.time > AudioDelay && AudioPlayed == false)
        {
            aduioSrc.Play();
            AudioPlayed = true;
        }

        if (op != null)
        {
            LoadingRing.alpha = Mathf.Min(LoadingRing.alpha + FadeSpeed * Time.deltaTime, 1.0f);
            // Turns RingRotationSpeed degrees each frame.
            LoadingRing.transform.Rotate(0,0,RingRotationSpeed, Space.Self);
        }

        if (Time.time > LoadDelay && op == null)//the delay for loading
        {
            //loading delay is over
            LoadingRing.gameObject.SetActive(true);
            var StartLoadingGame = false;
            switch (UserCondition)
            {
                case USER_CONDITION.NewUser:
                    // All five flags must be true before data is requested; while any is still
                    // false, the check repeats the next frame.
                    if (GooglePlayManager.Me.CanAuthenticate &&
                        GooglePlayManager.Me.IsAuthenticateFinished &&
                        GooglePlayManager.Me.CanOpenSaveFile &&
                        GooglePlayManager.Me.IsSaveGameFileOpened &&
                        GooglePlayManager.Me.CanDataBeLoaded)
                    {
                        if (TryLoadGame == false)
                        {
                            GooglePlayManager.Me.LoadGameData();
                            TryLoadGame = true;
                        }
                        else 
                        {
                            if (GooglePlayManager.Me.LoadedData != null)
                            {
                                // Only an 8-byte save is stored: bytes 0–3 become ClntID and bytes
                                // 4–7 become ClntCD, so a later start that finds a ClntID other
                                // than -1 treats the player as returning.
                                if (GooglePlayManager.Me.LoadedData.Length == 8)
                                {
                                    Soomla.KeyValueStorage.SetValue("ClntID",
                                        BitConverter.ToInt32(GooglePlayManager.Me.LoadedData, 0).ToString());
                                    Soomla.KeyValueStorage.SetValue("ClntCD",
                                        BitConverter.ToInt32(GooglePlayManager.Me.LoadedData, 4).ToString());
                                }
                                // Any non-null result, even one of another length, lets loading
                                // proceed.
                                GooglePlayManager.Me.SyncMeAfterEnterTheGame = true;
                                StartLoadingGame = true;
                            }
                        }
                    }
                    // Loading goes ahead without cloud data when any of these steps is reported
                    // impossible, even after data was requested.
                    if (GooglePlayManager.Me.CanAuthenticate == false ||
                        GooglePlayManager.Me.CanOpenSaveFile == false ||
                        GooglePlayManager.Me.CanDataBeLoaded == false)
                    {
                        StartLoadingGame = true;
                    }
                    break;
                case USER_CONDITION.OldUser:
                    StartLoadingGame = true;
                    break;
            }
            if (StartLoadingGame)
            {
                op = SceneManager.LoadSceneAsync("GUI");
            }
        }
    }
}
