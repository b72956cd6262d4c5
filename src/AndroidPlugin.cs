/*
 * Gives Unity code access to Android-side features through a Java object. When Start runs, it
 * reads the static field "ctx" of a Java class into MainActivity. Each static wrapper passes a
 * Java method name and its arguments to CallPluginFunc. That call reaches Java only once
 * MainActivity is set, so any wrapper called before Start runs does nothing. The dialog wrappers
 * also set Time.timeScale to 0, and nothing in this class sets it back.
 */
using UnityEngine;

public class AndroidPlugin : MonoBehaviour
{
    static AndroidJavaObject StaticClass = null;
    static AndroidJavaObject MainActivity;

    void Start()
    {
        StaticClass = new AndroidJavaClass("com.specialforce.parsisgames.plugin.MainActivity");
        // Every other member depends on this field. It stays null until Start runs, and until then
        // every call is skipped.
        MainActivity = StaticClass.GetStatic<AndroidJavaObject>("ctx");
    }
    
    public static void CallShowForceRestartMessage(string title, string content)
    {
        CallPluginFunc("showForceRestartMessage", title, content);
        Time.timeScale = 0;
    }
    public static void CallShowRestartMessage(string title, string content)
    {
        CallPluginFunc("showRestartMessage", title, content);
        Time.timeScale = 0;
    }

    public static void CallShowExitMessage(string title, string content)
    {
        CallPluginFunc("showExitMessage", title, content);
        Time.timeScale = 0;
    }
    public static void CallShowCheatMessage(string title, string content)
    {
        // Only this dialog passes a third argument after title and content.
        CallPluginFunc("showCheatMessage", title, content, "example_support");
        Time.timeScale = 0; 
    }

    public static void CallShowUpgradeMessage(string title, string content)
    {
        // The argument order differs from the other dialogs: an identifier comes first, then title
        // and content.
        CallPluginFunc("showUpgradeMessage", "com.ZenrilorGames.SpecialForce", title, content);
        Time.timeScale = 0; 
    }


    public static void CallInviteFriends(string content)
    {
        CallPluginFunc("inviteFriend", content);
    }

    public static void CallShowTelegramChannel()
    {
        CallPluginFunc("showTelegramChannel", "example_channel");
    }

    public static void CallShowSupport()
    {
        CallPluginFunc("showTelegramChannel", "example_support");
    }

    public static void CallRateUs()
    {
        CallPluginFunc("rateUs", "com.ZenrilorGames.SpecialForce");
    }

    public static void CallOurGames()
    {
        CallPluginFunc("ourGames", "example_developer");
    }

    /// <summary>
    /// The args array becomes the Java call's argument list, so its count and types must match the
    /// Java method. An exception from the call is caught and passed only to Log, which shows
    /// nothing when debug mode is off.
    /// </summary>
    public static void CallPluginFunc(string functionName, params object[] args)
    {
        try
        {
            if (MainActivity != null)
            {
                MainActivity.Call(functionName, args);
            }
        }
        catch (System.Exception ex)
        {
            Log(ex.Message);
        }
    }
    public static void Log(string message)
    {
        // Both Log and LogError do the same thing: they show a toast only in debug mode.
        if (!Manager.Me.DebugMode)
            return;
        if (MainActivity != null)
            MainActivity.Call("showToast", message, 0);
    }
    public static void LogError(string message)
    {
        if (!Manager.Me.DebugMode)
            return;

        if (MainActivity != null)
            MainActivity.Call("showToast", message, 0);
    }

    //Messaging
    public void MessageRecieved(string message)
    {
        // Incoming text appears only through Log, so it is seen only in debug mode.
        Log("Message Recieved :\n" + message);
    }
}
