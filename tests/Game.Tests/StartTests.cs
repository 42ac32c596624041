/*
 * Drives one game run from launch through accepting the start agreement, then restarts it with
 * saved progress and checks that the agreement stays closed while the tutorial comes back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartReachesTheGameAndKeepsProgressAcrossARestart()
    {
        using (var run = new GameRun())
        {
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.NotNull(Player.Find("GameSystem"));
            var agreement = (Popup)Player.Find("PopupStartGame");
            Assert.True(agreement.IsShow);

            Player.Tap("PopupStartGame._btnAgree");
            Player.Wait(1f);
            Assert.False(agreement.IsShow);
            Assert.Contains("TextInfo: Welcome", Player.Show("PopupTutorial"));

            run.Restart();
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            var again = (Popup)Player.Find("PopupStartGame");
            // After a restart the agreement popup may not exist at all, so a null result counts as
            // closed, the same as a hidden popup.
            Assert.True(again == null || !again.IsShow);
            Assert.True(((Popup)Player.Find("PopupTutorial")).IsShow);
        }
    }
}
