using System;
using Xunit;

/// <summary>
/// Tests in the "Network" collection run one at a time, because they share the static game state
/// and the loopback server.
/// </summary>
[Collection("Network")]
public class PlayerTests : IDisposable
{
    /// <summary>
    /// xUnit calls this after every test, so each test's Boot starts from a stopped game.
    /// </summary>
    public void Dispose()
    {
        TestGame.Stop();
    }

    // Through the player's own scenes: a new user's sign-in fails, the GUI scene loads, the splash shows,
    // and with the server stand-in the new account is made and the game reaches Home.
    [Fact]
    public void BootShowsSplashThenReachesHome()
    {
        TestGame.Boot();

        Assert.True(TestGame.RunUntil(() => GUIControl.CurrentSection != null, 10));
        Assert.Equal(GUIControl.SECTION.SplashScreen, GUIControl.CurrentSection.Section);
        Assert.True(TestGame.RunUntil(() => GUIControl.CurrentSection.Section == GUIControl.SECTION.Home, 60));
        Assert.False(string.IsNullOrEmpty(Soomla.KeyValueStorage.GetValue("ClntID")));
        Assert.Equal(Soomla.KeyValueStorage.GetValue("ClntID"), Manager.Client.ClientID.ToString());
    }

    // The scene's wiring that the touch pad reaches: a top-bar handler's button opens its popup, typing fills the
    // popup's input and its shaped display label, and the screen lists the active labels.
    [Fact]
    public void TapAndTypeReachTheScenesButtonsAndInputs()
    {
        TestGame.Boot();
        Assert.True(TestGame.RunUntil(() => GUIControl.CurrentSection != null && GUIControl.CurrentSection.Section == GUIControl.SECTION.Home, 60));

        TestGame.Tap("btnChangeName");
        Assert.True(TestGame.RunUntil(() => GUIControl.Me.ChangeName.gameObject.activeInHierarchy, 2));
        // The condition never holds, so this only runs a second of frames before typing.
        TestGame.RunUntil(() => false, 1);
        Assert.True(TouchPad.Type("lblInput", "Ali"));
        Assert.Equal("Ali", GUIControl.Me.ChangeName.lblInput.text);
        // The display label holds the shaped text, not the raw input.
        Assert.Equal(GUIControl.PersianFix("Ali"), GUIControl.Me.ChangeName.lblName.text);
        Assert.Contains("lblInput: Ali", TouchPad.Screen());
        // An unknown object name makes Tap return false instead of throwing.
        Assert.False(TouchPad.Tap("no such object"));
    }
}
