using System;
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
            // A video gives 1800 s of double money, so the rate of 14.40 becomes 28.80 below.
            Assert.InRange(GameSystem.Instance.DoubleMoneyTime, 1795, 1800);
            Assert.Contains("TextMoneyEarn: 28.80/", Player.Show("GameInfo"));
            Board.Dismiss();
            // While it runs, the button plays no other video.
            Player.Wait(5f);
            Player.Tap("PageClick.ButtonDoubleMoney");
            Player.Tap("PopupDoubleMoney.ButtonDoIt"); Player.Wait(1f);
            // The second tap plays no new video. The time has only run down by the six or so
            // seconds since the first video, and has not been reset to 1800.
            Assert.InRange(GameSystem.Instance.DoubleMoneyTime, 1785, 1795);
            Player.Tap("PopupDoubleMoney.ButtonClose");

            Player.Tap("PageClick._btnCombine");
            Player.Tap("PopupAutoCombine.ButtonDoIt"); Player.Wait(2f);
            Assert.InRange(GameSystem.Instance.AutoCombineTime, 595, 600);
            var levels = Board.Levels.Where(l => l > 0).ToArray();
            // Auto-combine has merged every pair, so no level appears twice.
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
            // Watching pays the away earnings a second time, so the money gained is twice what was
            // earned.
            Assert.InRange(GameInfo.Instance.Money, before + earn * 2f, before + earn * 2f + 50f);
            Assert.True(PopupManager.Instance.IsPopupShown("PopupBackEarnDoubleTipsScript"));
        }
    }
}
