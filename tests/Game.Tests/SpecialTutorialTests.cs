using UnityEngine;
using Xunit;

public class SpecialTutorialTests
{
    static HSpecialTutorialManager Tutorials { get { return Singleton<HSpecialTutorialManager>.Instance; } }
    static PopupSpecialTutorial Overlay { get { return PopupSpecialTutorial.Instance; } }

    static GameObject Target()
    {
        return (GameObject)typeof(PopupSpecialTutorial).GetField("_target", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Overlay);
    }

    /// <summary>A saved game past the board tutorial whose best cat is the given level, started anew.</summary>
    static GameRun SavedAt(int maxLevel)
    {
        var run = new GameRun(online: true);
        Player.Tap("PopupStartGame._btnAgree");
        PlayerPrefsManager.MaxLevel = maxLevel;
        Tutorials.Complete(HSpecialTutorialType.Board);
        Player.Wait(0.1f);
        Relaunch(run);
        return run;
    }

    static void Relaunch(GameRun run)
    {
        run.Restart();
        Player.Wait(1f);
        // The channel's login prompt comes first; hints wait until it is closed.
        Assert.False(Overlay.IsShow);
        Player.Tap("PopupAlert.OnClickBtnNo");
        Player.Wait(0.5f);
    }

    [Fact]
    public void LotteryHintLeadsToTheDialAndEndsWithTheFirstSpin()
    {
        using (var run = SavedAt(7))
        {
            Assert.True(Overlay.IsShow);
            Assert.Equal("ButtonLuckyDraw", Target().name);
            Assert.Contains("_txtTip: Try the lucky draw.", Player.Show("PopupSpecialTutorial"));
            Player.Tap("PageClick.ButtonLuckyDraw");
            Assert.Equal("_btnDial", Target().name);
            Player.Tap("PopupLuckyDraw._btnDial");
            Assert.False(Overlay.IsShow);
            Assert.False(Tutorials.IsRunning());
            Player.Wait(2.5f);
            Assert.Equal(1, PlayerPrefsManager.LuckyDrawNumber);

            Relaunch(run);
            Assert.False(Overlay.IsShow);
        }
    }

    [Fact]
    public void DailySignHintShowsOnceAndClosesWithThePopup()
    {
        using (var run = SavedAt(8))
        {
            Assert.True(Overlay.IsShow);
            Assert.Equal("_btnDailySign", Target().name);
            Assert.True(Tutorials.IsComplete(HSpecialTutorialType.DailySign));
            Player.Tap("MenuButton._btnDailySign");
            Assert.True(SingletonMono<PopupManager>.Instance.IsHPopupShown("PopupDailySign"));
            Assert.False(Overlay.IsShow);

            Relaunch(run);
            Assert.False(Overlay.IsShow);
        }
    }

    [Fact]
    public void DailyVideoOpensByItselfOnlyOnce()
    {
        using (var run = SavedAt(6))
        {
            Assert.True(SingletonMono<PopupManager>.Instance.IsHPopupShown("PopupDailyVideo"));
            Assert.True(Tutorials.IsComplete(HSpecialTutorialType.DailyVideo));
            Relaunch(run);
            Assert.False(SingletonMono<PopupManager>.Instance.IsHPopupShown("PopupDailyVideo"));
        }
    }

    [Fact]
    public void ApartmentAndCatFeedHintsWaitForTheirButtons()
    {
        using (var run = SavedAt(5))
        {
            Assert.Equal("_btnApartment", Target().name);
            Assert.True(Tutorials.IsRunning(HSpecialTutorialStep.Apartment));
            Assert.Contains("_txtTip: Open a new room.", Player.Show("PopupSpecialTutorial"));
        }
        using (var run = SavedAt(15))
        {
            Assert.Equal("_btnCatBringUp", Target().name);
            Assert.Contains("_txtTip: Your cat has grown up!", Player.Show("PopupSpecialTutorial"));
            // Showing the hint does not finish it: it comes back until the button is tapped.
            Relaunch(run);
            Assert.True(Overlay.IsShow);
            Assert.False(Tutorials.IsComplete(HSpecialTutorialType.BCatFeed_1));
            Player.Tap("MenuButton._btnCatBringUp");
            Player.Wait(0.5f);
            Assert.True(Tutorials.IsComplete(HSpecialTutorialType.BCatFeed_1));
            // The next step points at the cat in the bring-up scene.
            Assert.Equal("CatItems0", Target().name);
            Assert.Contains("_txtTip: You have a cat now. Let's feed it.", Player.Show("PopupSpecialTutorial"));
        }
    }

    [Fact]
    public void FinishedTutorialsAreSavedOnceAndTheOldFlagFinishesTheBoard()
    {
        using (var run = new GameRun())
        {
            Tutorials.Complete(HSpecialTutorialType.Plant);
            Tutorials.Complete(HSpecialTutorialType.Plant);
            Assert.Single(Tutorials.states.all.FindAll(it => it == HSpecialTutorialType.Plant));
            Assert.False(Tutorials.IsComplete(HSpecialTutorialType.Board));
            PlayerPrefs.SetInt("IsFinishTutorial", 1);
            Player.Wait(0.1f);
            run.Restart();
            Assert.True(Tutorials.IsComplete(HSpecialTutorialType.Plant));
            Assert.True(Tutorials.IsComplete(HSpecialTutorialType.Board));
            Assert.False(((Popup)Player.Find("PopupTutorial")).IsShow);
        }
    }

    [Fact]
    public void OverlayFollowsItsTargetShowsLateAndCloses()
    {
        using (new GameRun())
        {
            Player.Tap("PopupStartGame._btnAgree");
            var target = ((Component)typeof(MenuButton).GetField("_btnDailySign", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Player.Find("MenuButton"))).gameObject;
            var hand = (RectTransform)typeof(PopupSpecialTutorial).GetField("_hand", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Overlay);
            Overlay.ShowHand(target, new Vector3(10f, 20f, 0f), "tutorial_lottery", true, Vector3.down * 400f, 0.3f);
            Assert.False(Overlay.IsShow);
            Player.Wait(0.4f);
            Assert.True(Overlay.IsShow);
            target.transform.position = new Vector3(100f, 200f, 0f);
            Player.Wait(0.1f);
            Assert.Equal(new Vector3(100f, 200f, 0f), hand.position - hand.parent.TransformVector(new Vector3(10f, 20f, 0f)));

            // A shorter hint replaces a pending one, and closing stops what is still to come.
            Overlay.ShowHand(target, Vector3.zero, null, false, Vector3.zero, 0.5f);
            Overlay.Close();
            Player.Wait(0.6f);
            Assert.False(Overlay.IsShow);
        }
    }
}
