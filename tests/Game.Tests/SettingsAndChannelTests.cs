/*
 * Drives the game through the Player and GameRun harness to check settings toggles, the rating and
 * quit prompts, the purchase entry points, channel login and real-name checks, time-limit dialogs,
 * local reminders and the migration of old pumpkin saves. Each test owns one GameRun in a using
 * block; six of the nine start through Agreed, which taps the protocol agreement first. Private UI
 * fields are read by reflection through Field. OldSave fakes an older save by writing a
 * PlayerPrefs JSON file into the run's data directory before launching again. Global hooks such as
 * Application.quitting and Console.Out are changed only inside try/finally so that later tests get
 * them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsAndChannelTests
{
    /// <summary>
    /// Walks from the runtime type up through each base type, with DeclaredOnly so that each level
    /// is searched only for its own fields. This finds private fields declared on a base class,
    /// which GetField on the derived type does not return. If no level declares the name it throws
    /// MissingFieldException naming the runtime type. The cast to T throws if the field holds
    /// another type.
    /// </summary>
    static T Field<T>(object o, string name)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            // A static field needs no instance, so null is passed for it.
            if (f != null) return (T)f.GetValue(f.IsStatic ? null : o);
        }
        throw new MissingFieldException(o.GetType().Name, name);
    }

    /// <summary>
    /// The one-second wait lets the game settle after the start popup closes. The caller disposes
    /// the returned run.
    /// </summary>
    static GameRun Agreed(bool online = false)
    {
        var run = new GameRun(online);
        Player.Tap("PopupStartGame._btnAgree");
        Player.Wait(1f);
        return run;
    }

    /// <summary>Launches again on a save an older version left: its flat PlayerPrefs keys only.</summary>
    internal static void OldSave(GameRun run, string floats, string strings = "")
    {
        // The ints section holds ProtocolAgreed = 1 so the start popup counts as already agreed.
        // The float and string members are spliced into the JSON as given, so callers pass
        // ready-made pairs such as "Pumpkin":30. The file is written before Launch so that the
        // launch reads it.
        File.WriteAllText(Path.Combine(run.DataDir, "PlayerPrefs.json"),
            "{\"ints\":{\"ProtocolAgreed\":1},\"floats\":{" + floats + "},\"strings\":{" + strings + "}}");
        run.Launch();
    }

    [Fact]
    public void SettingsTogglesAreKeptAcrossARestartAndRestoreGrantsNothing()
    {
        using (var run = Agreed())
        {
            Player.Tap("PopupManager.ShowPopupOption");
            // BGM is toggled once, so it ends up off. Sound is toggled twice, so it ends up on
            // again; the sprite checks below show exactly that.
            Player.Tap("PopupOption.ButtonBGM");
            Player.Tap("PopupOption.ButtonSound");
            Player.Tap("PopupOption.ButtonSound");
            var option = Player.Find("PopupOption");
            Assert.Equal("MusicOff", Field<Image>(option, "ImageBGM").sprite.name);
            Assert.Equal("SoundOn", Field<Image>(option, "ImageSound").sprite.name);
            // Restoring purchases must grant nothing, so MinLevel stays at 1.
            Player.Tap("PopupOption.ButtonRestorePurchase");
            Player.Wait(1f);
            Assert.Equal(1, PlayerPrefsManager.MinLevel);
            Player.Tap("PopupOption.ButtonX");
            Assert.False(((Popup)option).IsShow);

            // After the restart both toggles must come back from the save: BGM muted, Sound not,
            // and the option popup shows the same sprite.
            run.Restart();
            var bgm = Field<AudioSource>(Player.Find("MusicManager"), "BGM");
            Assert.True(bgm.mute);
            Assert.False(Field<AudioSource>(Player.Find("MusicManager"), "Sound").mute);
            Player.Tap("PopupManager.ShowPopupOption");
            Assert.Equal("MusicOff", Field<Image>(Player.Find("PopupOption"), "ImageBGM").sprite.name);
            // The AudioSource read after the restart must unmute and start playing again once BGM
            // is turned back on.
            Player.Tap("PopupOption.ButtonBGM");
            Assert.False(bgm.mute);
            Assert.True(bgm.isPlaying);
        }
    }

    [Fact]
    public void RateUsIsSavedOnlyWhenAcceptedAndQuitGoesThroughTheDevice()
    {
        using (var run = Agreed())
        {
            // Two level-12 cats saved on the board: merged, the new cat 13 asks for a rating.
            HSpecialTutorialManager.Instance.Complete(HSpecialTutorialType.Board);
            PlayerPrefsManager.MaxLevel = 12;
            PlayerPrefsManager.StandState = new List<PlayerPrefsManager.StandStateStruct> { new(2, 0, 12), new(2, 0, 12) };
            // The restart loads the stand state just written.
            run.Restart();
            Player.Press(Board.Stands[0].name + "/CatSit", Board.Stands[1].name + "/CatSit");
            Player.Wait(1f);
            Assert.Equal(13, PlayerPrefsManager.MaxLevel);
            Player.Tap("PopupNewCat.ButtonClose");
            Assert.True(((Popup)Player.Find("PopupRateUs")).IsShow);
            // Later closes the prompt without saving IsRateUs. That is why the level-20 merge
            // below can ask again.
            Player.Tap("PopupRateUs.ButtonLater");
            Assert.False(PlayerPrefsManager.IsRateUs);
            Assert.False(((Popup)Player.Find("PopupRateUs")).IsShow);
            // Two level-19 cats merged into cat 20 ask again.
            PlayerPrefsManager.MaxLevel = 19;
            PlayerPrefsManager.StandState = new List<PlayerPrefsManager.StandStateStruct> { new(2, 0, 19), new(2, 0, 19) };
            run.Restart();
            Player.Press(Board.Stands[0].name + "/CatSit", Board.Stands[1].name + "/CatSit");
            Player.Wait(1f);
            Player.Tap("PopupNewCat.ButtonClose");
            Player.Tap("PopupRateUs.ButtonSure");
            Assert.True(PlayerPrefsManager.IsRateUs);

            // The handler is removed in finally so a failed assert does not leave it attached for
            // other tests.
            bool quit = false;
            Action onQuit = () => quit = true;
            Application.quitting += onQuit;
            try
            {
                Player.Tap("PopupManager.ShowPopupQuitGame");
                // Quitting is delayed: it has not happened right after the tap, only after the 0.1
                // s wait.
                Assert.False(quit);
                Player.Wait(0.1f);
                Assert.True(quit);
            }
            finally { Application.quitting -= onQuit; }
        }
    }

    [Fact]
    public void EveryPurchasePathStaysUnpaid()
    {
        using (Agreed())
        {
            var purchaser = (PurchaserManager)Player.Find("PurchaserManager");
            int granted = 0;
            for (int level = 1; level <= 9; level++) purchaser.BuyUpgradeBuilding(level, () => granted++);
            for (int level = 1; level <= 3; level++) purchaser.BuySpawnTime(level, () => granted++);
            // Captured before the popup buttons and the two-second wait, so a late grant from any
            // of them would change it.
            int spawnTime = PlayerPrefsManager.SpawnTime;
            Player.Tap("PopupManager.ShowPopupUpgradeBox");
            Player.Tap("PopupUpgradeBox.ButtonBuy1");
            Player.Tap("PopupUpgradeBox.ButtonBuy2");
            purchaser.Prironor_RestorePurchase();
            purchaser.RestorePurchases();
            Player.Wait(2f);
            Assert.Equal(0, granted);
            Assert.Equal(1, PlayerPrefsManager.MinLevel);
            Assert.Equal(spawnTime, PlayerPrefsManager.SpawnTime);
            // The price lookup hands back the product id itself: "ccbox1" gives "ccbox1".
            Assert.Equal("ccbox1", purchaser.Prironor_ProductPrice("ccbox1"));
        }
    }

    [Fact]
    public void ChannelLoginAtItsLevelThenTheRealNameCheck()
    {
        using (var run = new GameRun(online: true))
        {
            // Server settings are set before Restart so that the restarted game reads them.
            // Chapter 1 lets both prompts appear right after the agreement.
            run.Server.SetSetting("login_enable", "1");
            run.Server.SetSetting("login_chapter", "1");
            run.Server.SetSetting("real_name_enable", "1");
            run.Server.SetSetting("real_name_chapter", "1");
            run.Restart();
            Player.Tap("PopupStartGame._btnAgree");
            Player.Wait(1f);
            Assert.Contains("_txtYes: Log in", Player.Show("PopupAlert"));
            Assert.Contains("_txtNo: close", Player.Show("PopupAlert"));
            Player.Tap("PopupAlert.OnClickBtnYes");
            Player.Wait(0.5f);
            // Yes logs in: a PlayerID is saved and a tip confirms it.
            Assert.False(string.IsNullOrEmpty(PlayerPrefsManager.PlayerID));
            Assert.Contains("_txtContent: Logged in.", Player.Show("PopupFloatingTips"));

            run.Restart();
            // With a PlayerID saved, the restarted game does not prompt for login again.
            Assert.False(SingletonMono<PopupManager>.Instance.IsHPopupShown("PopupAlertClose"));
            Player.Tap("PopupManager.ShowPopupOption");
            Player.Wait(0.5f);
            Player.Tap("PopupOption._btnVerifyID");
            // The verify button closes the option popup.
            Assert.False(((Popup)Player.Find("PopupOption")).IsShow);
        }
    }

    [Fact]
    public void LoginAndRealNamePromptsWaitForTheirLevelAndShowOncePerSession()
    {
        using (var run = new GameRun(online: true))
        {
            run.Server.SetSetting("login_enable", "1");
            // Login waits for level 3 and real-name for level 4; login_force_exit is on.
            run.Server.SetSetting("login_chapter", "3");
            run.Server.SetSetting("login_force_exit", "1");
            run.Server.SetSetting("real_name_enable", "1");
            run.Server.SetSetting("real_name_chapter", "4");
            run.Restart();
            var popups = SingletonMono<PopupManager>.Instance;
            var verify = Singleton<HChannelVerifyManager>.Instance;
            verify.CheckAndShowLogin();
            // At MaxLevel below 3 the check shows nothing. Setting MaxLevel to 3 makes the same
            // call show the alert.
            Assert.False(popups.IsHPopupShown("PopupAlertClose"));
            PlayerPrefsManager.MaxLevel = 3;
            verify.CheckAndShowLogin();
            Assert.True(popups.IsHPopupShown("PopupAlertClose"));
            // With login_force_exit on, the test expects the No button to be rejected, so the
            // player must log in.
            Assert.Throws<ArgumentException>(() => Player.Tap("PopupAlert.OnClickBtnNo"));
            Player.Tap("PopupAlert.OnClickBtnYes");
            Player.Wait(0.2f);
            Assert.False(string.IsNullOrEmpty(PlayerPrefsManager.PlayerID));
            // Once a PlayerID exists, a further check shows no alert.
            verify.CheckAndShowLogin();
            Assert.False(popups.IsHPopupShown("PopupAlertClose"));

            // The real-name check waits for its own level; an unverified id then opens the channel's cert panel.
            var log = new StringWriter();
            // The cert panel request is seen only as console output, so Console.Out is captured
            // and then restored in finally.
            var stdout = Console.Out;
            Console.SetOut(log);
            try
            {
                verify.CheckAndShowVerifyID();
                Player.Wait(0.2f);
                // Below level 4 no cert panel is requested; at level 4 it is.
                Assert.DoesNotContain("PullChannelCertPanel", log.ToString());
                PlayerPrefsManager.MaxLevel = 4;
                verify.CheckAndShowVerifyID();
                Player.Wait(0.2f);
                Assert.Contains("PullChannelCertPanel", log.ToString());
            }
            finally { Console.SetOut(stdout); }
        }
    }

    [Fact]
    public void VerifyFormChecksItsFieldsAndSavesAVerifiedId()
    {
        using (Agreed())
        {
            // A request with ID "1" does not open the form at once: it is hidden right after the
            // tap and shown after 1.5 s.
            Player.Tap("HUnityCallbacks.onGameTimeLimitGoToVerifyIDByPlaying", "{\"DATA\":\"Verify\",\"ID\":\"1\"}");
            var popups = SingletonMono<PopupManager>.Instance;
            Assert.False(popups.IsHPopupShown("PopupVerifyID"));
            Player.Wait(1.5f);
            Assert.True(popups.IsHPopupShown("PopupVerifyID"));
            var form = Player.Find("PopupVerifyID");
            // For this request the form offers no close button.
            Assert.Throws<ArgumentException>(() => Player.Tap("PopupVerifyID.OnClickBtnClose"));

            // A card number with no name is refused with a tip. A name with a shorter card number
            // keeps the form open and leaves verify_id at 0.
            Player.Tap("PopupVerifyID._txtCard", "110101199001011234");
            Player.Tap("PopupVerifyID.OnClickBtnSubmit");
            Assert.Contains("_txtContent: The ID could not be verified.", Player.Show("PopupFloatingTips"));
            Player.Tap("PopupVerifyID._txtName", "Li Lei");
            Player.Tap("PopupVerifyID._txtCard", "1101011990010112");
            Player.Tap("PopupVerifyID.OnClickBtnSubmit");
            Player.Wait(0.5f);
            Assert.True(popups.IsHPopupShown("PopupVerifyID"));
            Assert.Equal(0, PlayerPrefsExt.GetInt("verify_id", 0));
            // Only the full card number is accepted. It closes the form, saves verify_id = 1 and
            // shows a tip.
            Player.Tap("PopupVerifyID._txtCard", "110101199001011234");
            Player.Tap("PopupVerifyID.OnClickBtnSubmit");
            Player.Wait(0.5f);
            Assert.False(popups.IsHPopupShown("PopupVerifyID"));
            Assert.Equal(1, PlayerPrefsExt.GetInt("verify_id", 0));
            Assert.Contains("_txtContent: ID verified.", Player.Show("PopupFloatingTips"));

            // The panel opens once per request; a limit of type 2 keeps the close button.
            Player.Wait(1.5f);
            // Another 1.5 s must not bring the form back.
            Assert.False(popups.IsHPopupShown("PopupVerifyID"));
            Player.Tap("HUnityCallbacks.onGameTimeLimitGoToVerifyID", "{\"DATA\":\"Verify\",\"ID\":\"2\"}");
            // The name typed before is cleared when the form opens again.
            Assert.Equal("", Field<InputField>(form, "_txtName").text);
            Player.Tap("PopupVerifyID._ButtonXObj");
            Assert.False(popups.IsHPopupShown("PopupVerifyID"));
        }
    }

    [Fact]
    public void TimeLimitDialogPausesUntilClosedAndQuitsOnConfirm()
    {
        using (Agreed())
        {
            // An ID "2" limit shows the message, sets timeScale to 0 and can be closed, which sets
            // timeScale back to 1.
            Player.Tap("HUnityCallbacks.onGameTimeLimit", "{\"DATA\":\"You have played 90 minutes today.\",\"ID\":\"2\"}");
            Assert.Contains("_txtContent: You have played 90 minutes today.", Player.Show("PopupDialog"));
            Assert.Equal(0f, Time.timeScale);
            Player.Tap("PopupDialog._ButtonCloseObj");
            Assert.Equal(1f, Time.timeScale);

            Player.Tap("HUnityCallbacks.onGameTimeLimit", "{\"DATA\":\"Time is up.\",\"ID\":\"1\"}");
            // An ID "1" limit has no close button. OK quits only after a delay between 0.2 s and
            // 0.5 s. The finally block sets timeScale back to 1 in case an assert fails while the
            // game is paused.
            Assert.Throws<ArgumentException>(() => Player.Tap("PopupDialog._ButtonCloseObj"));
            bool quit = false;
            Action onQuit = () => quit = true;
            Application.quitting += onQuit;
            try
            {
                Player.Tap("PopupDialog.OnClickBtnOK");
                Player.Wait(0.2f);
                Assert.False(quit);
                Player.Wait(0.3f);
                Assert.True(quit);
            }
            finally { Application.quitting -= onQuit; Time.timeScale = 1f; }
        }
    }

    [Fact]
    public void RemindersAreScheduledOnPauseAndQuitAndCancelledOnReturn()
    {
        using (Agreed())
        {
            // With nothing running, a pause schedules only reminder 12. Returning cancels every
            // pending reminder.
            Player.Pause(true);
            Assert.Equal(new[] { 12 }, LocalNotification.Pending.Keys);
            Player.Pause(false);
            Assert.Empty(LocalNotification.Pending);

            Player.Tap("GameSystem.StartVideoGiftTime");
            Player.Wait(1f);
            Player.Pause(true);
            // After the gift clock starts, reminder 11 falls about two hours out and reminder 12
            // about ten hours out. The 7190 to 7200 range allows for the one-second wait and the
            // time the test itself takes.
            var gift = LocalNotification.Pending[11] - DateTime.Now;
            Assert.InRange(gift.TotalSeconds, 7190, 7200);
            Assert.InRange((LocalNotification.Pending[12] - DateTime.Now).TotalHours, 9.99, 10);
            Player.Pause(false);
            Assert.Empty(LocalNotification.Pending);

            // Quitting schedules both reminders again.
            Player.Quit();
            Assert.Equal(2, LocalNotification.Pending.Count);
        }
    }

    [Fact]
    public void PumpkinsBecomeHeartsAndHalloweenProgressMovesToCatOne()
    {
        using (var run = new GameRun())
        {
            // The heart count of a fresh game is the baseline for both migrations.
            long hearts = Singleton<HApartmentManager>.Instance.heart;
            OldSave(run, "\"Pumpkin\":30,\"HalloweenCatProgress\":42.7");
            // The old save holds 30 pumpkins and Halloween progress 42.7. They become 30 hearts
            // and growth 42 for cat 1, so 42.7 is cut down, not rounded up. Both old keys are
            // reset to 0.
            Assert.Contains("TextNum: 30", Player.Show("HPopupPumkinRecovery"));
            Assert.Equal(hearts + 30, Singleton<HApartmentManager>.Instance.heart);
            Assert.Equal(42, Singleton<CatBringUpManager>.Instance.GetCatBringUpData(1).GrowupPercent);
            Assert.Equal(0f, PlayerPrefsManager.Pumpkin);
            Assert.Equal(0f, PlayerPrefsManager.HalloweenCatProgress);
            Player.Tap("HPopupPumkinRecovery._sureBtn");
            Assert.False(((Popup)Player.Find("HPopupPumkinRecovery")).IsShow);

            run.Restart();
            // After the restart the recovery popup is not created again and the hearts are not
            // granted twice.
            Assert.Null(Player.Find("HPopupPumkinRecovery"));
            Assert.Equal(hearts + 30, Singleton<HApartmentManager>.Instance.heart);

            // Once the Halloween cat was finished, leftover pumpkins are dropped without hearts.
            OldSave(run, "\"Pumpkin\":30,\"HalloweenCatProgress\":100");
            Assert.Null(Player.Find("HPopupPumkinRecovery"));
            // The finished cat is grown: the cat scene's first tick gives its petting hearts, the pumpkins none.
            Assert.Equal(hearts + Singleton<CatBringUpManager>.Instance.catLevelByCatID(1).produceHeartCount, Singleton<HApartmentManager>.Instance.heart);
            Assert.Equal(0f, PlayerPrefsManager.Pumpkin);
        }
    }
}
