using System;
using Xunit;

[Collection("Network")]
public class PlayerTests : IDisposable
{
    public void Dispose()
    {
        TestGame.Stop();
    }

    // Job 1 through the player's own scenes: a new user's sign-in fails, the GUI scene loads, the splash shows,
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
}
