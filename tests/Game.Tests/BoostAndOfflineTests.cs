using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class BoostAndOfflineTests
{
    [Fact]
    public void DoubleMoneyAndAutoCombineRunForAVideo()
    {
        using (var run = new GameRun(online: true))
        {
            Board.Tutorial();
            Player.Wait(PlayerPrefsManager.SpawnTime * 5f);
            Board.OpenBoxes();
            Assert.Contains("TextMoneyEarn: 14.40/", Player.Show("GameInfo"));
            Player.Tap("PageClick.ButtonDoubleMoney");
            Player.Tap("PopupDoubleMoney.ButtonDoIt"); Player.Wait(1f);
            Assert.InRange(GameSystem.Instance.DoubleMoneyTime, 1795, 1800);
            Assert.Contains("TextMoneyEarn: 28.80/", Player.Show("GameInfo"));
            Board.Dismiss();
            // While it runs, the button plays no other video.
            Player.Wait(5f);
            Player.Tap("PageClick.ButtonDoubleMoney");
            Player.Tap("PopupDoubleMoney.ButtonDoIt"); Player.Wait(1f);
            Assert.InRange(GameSystem.Instance.DoubleMoneyTime, 1785, 1795);
            Player.Tap("PopupDoubleMoney.ButtonClose");

            Player.Tap("PageClick._btnCombine");
            Player.Tap("PopupAutoCombine.ButtonDoIt"); Player.Wait(2f);
            Assert.InRange(GameSystem.Instance.AutoCombineTime, 595, 600);
            var levels = Board.Levels.Where(l => l > 0).ToArray();
            Assert.Equal(levels.Distinct().Count(), levels.Length);
            Assert.Contains(3, levels);
        }
    }

    [Fact]
    public void MoneyEarnedWhileAwayIsPaidOnReturnAndDoubledByAVideo()
    {
        using (var run = new GameRun(online: true))
        {
            Board.Tutorial();
            Player.Wait(PlayerPrefsManager.SpawnTime * 5f);
            Board.OpenBoxes();
            float rate = PlayerPrefsManager.MoneyEarn;
            // Back within a minute: nothing.
            run.Restart();
            Assert.False(PopupManager.Instance.IsPopupShown("PopupBackEarnScript"));

            // An hour away, on the server's clock: a fifth of the rate for each second.
            float before = GameInfo.Instance.Money;
            Player.Quit();
            run.Server.ClockOffsetSeconds = 3600;
            run.Launch();
            Assert.True(PopupManager.Instance.IsPopupShown("PopupBackEarnScript"));
            float earn = GameInfo.Instance.Money - before;
            // The server's clock counts whole seconds, so the hour may come out a second short.
            Assert.InRange(earn, 3599 * rate * 0.2f, 3660 * rate * 0.2f + 50f);
            Assert.Contains("TextGet: " + SystemTools.ToUnitString(earn).Substring(0, 3), Player.Show("PopupBackEarn"));
            Player.Tap("PopupBackEarn.ButtonWatch"); Player.Wait(1f);
            Assert.InRange(GameInfo.Instance.Money, before + earn * 2f, before + earn * 2f + 50f);
            Assert.True(PopupManager.Instance.IsPopupShown("PopupBackEarnDoubleTipsScript"));

            // Double money still running when the game closed doubles the seconds it had left, at the rate before.
            Board.Dismiss();
            Player.Tap("PageClick.ButtonDoubleMoney");
            Player.Tap("PopupDoubleMoney.ButtonDoIt"); Player.Wait(1f);
            Board.Dismiss();
            Player.Wait(3f);
            float doubled = GameSystem.Instance.DoubleMoneyTime;
            before = GameInfo.Instance.Money;
            run.Server.ClockOffsetSeconds = 7200;
            run.Restart();
            earn = GameInfo.Instance.Money - before;
            Assert.InRange(earn, (3594 + doubled) * rate * 0.2f, (3660 + doubled) * rate * 0.2f + 50f);

            // The free gift, ready before the app went to the background, stays ready after it.
            Assert.Equal(0, GameSystem.Instance.FreeGiftTime);
            run.Server.ClockOffsetSeconds += 300;
            Player.Pause(true); Player.Wait(0.1f);
            Player.Pause(false); Player.Wait(1f);
            Assert.Equal(0, GameSystem.Instance.FreeGiftTime);
        }
    }

    [Fact]
    public void TheBoardComesBackAfterTheDeviceRegionChanged()
    {
        var culture = CultureInfo.CurrentCulture;
        try
        {
            using (var run = new GameRun(online: true))
            {
                Board.Tutorial();
                Player.Wait(PlayerPrefsManager.SpawnTime * 5f);
                Board.OpenBoxes();
                var levels = Board.Levels.ToArray();
                // A day past the twelfth, so the month-first date saved under one region cannot be read day-first.
                var now = DateTime.UtcNow;
                run.Server.ClockOffsetSeconds = (long)(new DateTime(now.Year, now.Month, 15, 12, 0, 0) - now).TotalSeconds;
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                run.Restart();
                Player.Quit();
                PlayerLoop.Step(Player.Frame);
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                run.Launch();
                Assert.Equal(levels, Board.Levels);
            }
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }
}
