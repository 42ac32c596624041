using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LuckyDrawTests
{
    static long Hearts { get { return Singleton<HApartmentManager>.Instance.heart; } }

    [Fact]
    public void DialOpensFromTheBoardAtALevel7CatAndEachVideoSpinPaysItsPrize()
    {
        using (var run = new GameRun(online: true))
        {
            Board.Tutorial();
            // The board's dial button stays hidden until a level-7 cat; a save at level 7 shows it.
            Assert.Throws<ArgumentException>(() => Player.Tap("PageClick.ButtonLuckyDraw"));
            PlayerPrefsManager.MaxLevel = 7;
            run.Restart();
            Player.Tap("PopupAlert.OnClickBtnNo"); Player.Wait(0.5f);
            Player.Tap("PageClick.ButtonLuckyDraw");
            float money = GameInfo.Instance.Money;
            Player.Tap("PopupLuckyDraw._btnDial"); Player.Wait(2.5f);
            // The first spin is free and lands on coins; closing the double-reward popup pays them once.
            Assert.True(PopupManager.Instance.IsHPopupShown("PopupDoubleReward"));
            Player.Tap("PopupDoubleReward.OnClickBtnClose");
            Assert.True(GameInfo.Instance.Money > money);

            // Each later spin plays a video and then locks the dial for five seconds; spins go on until one pays hearts.
            long hearts = Hearts;
            while (Hearts == hearts)
            {
                Assert.InRange(PlayerPrefsManager.LuckyDrawNumber, 1, 19);
                Player.Tap("PopupLuckyDraw._btnDial"); Player.Wait(2.5f);
                Assert.Throws<ArgumentException>(() => Player.Tap("PopupLuckyDraw._btnDial"));
                Board.Dismiss();
                if (PopupManager.Instance.IsHPopupShown("PopupDoubleReward")) Player.Tap("PopupDoubleReward.OnClickBtnClose");
                Player.Wait(3f);
            }
            var dial = Player.Show("PopupLuckyDraw");
            Assert.Contains("_txtReward: " + (Hearts - hearts), dial);
            Assert.Contains("_txtCount: " + (21 - PlayerPrefsManager.LuckyDrawNumber) + "/20", dial);
        }
    }
}
