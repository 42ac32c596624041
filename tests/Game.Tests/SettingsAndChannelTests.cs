using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsAndChannelTests
{
    static T Field<T>(object o, string name)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(f.IsStatic ? null : o);
        }
        throw new MissingFieldException(o.GetType().Name, name);
    }

    static GameRun Agreed(bool online = false)
    {
        var run = new GameRun(online);
        Player.Tap("PopupStartGame._btnAgree");
        Player.Wait(1f);
        return run;
    }

    /// <summary>Launches again on a save an older version left: its flat PlayerPrefs keys only.</summary>
    static void OldSave(GameRun run, string floats, string strings = "")
    {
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
            Player.Tap("PopupOption.ButtonBGM");
            Player.Tap("PopupOption.ButtonSound");
            Player.Tap("PopupOption.ButtonSound");
            var option = Player.Find("PopupOption");
            Assert.Equal("MusicOff", Field<Image>(option, "ImageBGM").sprite.name);
            Assert.Equal("SoundOn", Field<Image>(option, "ImageSound").sprite.name);
            Player.Tap("PopupOption.ButtonRestorePurchase");
            Player.Wait(1f);
            Assert.Equal(1, PlayerPrefsManager.MinLevel);
            Player.Tap("PopupOption.ButtonX");
            Assert.False(((Popup)option).IsShow);

            run.Restart();
            var bgm = Field<AudioSource>(Player.Find("MusicManager"), "BGM");
            Assert.True(bgm.mute);
            Assert.False(Field<AudioSource>(Player.Find("MusicManager"), "Sound").mute);
            Player.Tap("PopupManager.ShowPopupOption");
            Assert.Equal("MusicOff", Field<Image>(Player.Find("PopupOption"), "ImageBGM").sprite.name);
            Player.Tap("PopupOption.ButtonBGM");
            Assert.False(bgm.mute);
            Assert.True(bgm.isPlaying);
        }
    }

    [Fact]
    public void RateUsIsSavedOnlyWhenAcceptedAndQuitGoesThroughTheDevice()
    {
        using (Agreed())
        {
            Player.Tap("PopupRateUs.ShowRateUs");
            Player.Tap("PopupRateUs.ButtonLater");
            Assert.False(PlayerPrefsManager.IsRateUs);
            Assert.False(((Popup)Player.Find("PopupRateUs")).IsShow);
            Player.Tap("PopupRateUs.ShowRateUs");
            Player.Tap("PopupRateUs.ButtonSure");
            Assert.True(PlayerPrefsManager.IsRateUs);

            bool quit = false;
            Action onQuit = () => quit = true;
            Application.quitting += onQuit;
            try
            {
                Player.Tap("PopupQuitGame.ButtonNo");
                Assert.False(quit);
                Player.Tap("PopupManager.ShowPopupQuitGame");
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
            Assert.Equal("ccbox1", purchaser.Prironor_ProductPrice("ccbox1"));
        }
    }
}
