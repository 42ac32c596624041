using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LuckyDrawTests
{
    [Fact]
    public void DialTurnsFreeOnceThenForAVideoWithItsClock()
    {
        using (var run = new GameRun(online: true))
        {
            Board.Tutorial();
            // The board's dial button stays hidden until a level-7 cat; the apartment menu's lottery button opens it.
            Assert.Throws<ArgumentException>(() => Player.Tap("PageClick.ButtonLuckyDraw"));
            Player.Tap("PopupManager.ShowPopupLuckyDraw");
            Assert.True(((Popup)Player.Find("PopupLuckyDraw")).IsShow);
            float money = GameInfo.Instance.Money;
            Player.Tap("PopupLuckyDraw._btnDial"); Player.Wait(2.5f);
            // The first spin lands on coins; closing the double-reward popup pays them once.
            Assert.True(PopupManager.Instance.IsHPopupShown("PopupDoubleReward"));
            Player.Tap("PopupDoubleReward.OnClickBtnClose");
            Assert.True(GameInfo.Instance.Money > money);
            Assert.Equal(1, PlayerPrefsManager.LuckyDrawNumber);

            // The next spin plays a video, then the dial waits five seconds.
            Player.Tap("PopupLuckyDraw._btnDial"); Player.Wait(1f);
            Assert.InRange(GameSystem.Instance.LuckyDrawVideoTime, 1, 5);
            Player.Wait(2f);
            Board.Dismiss();
            Assert.Equal(2, PlayerPrefsManager.LuckyDrawNumber);
            Assert.Throws<ArgumentException>(() => Player.Tap("PopupLuckyDraw._btnDial"));
            Player.Wait(5f);
            if (PopupManager.Instance.IsHPopupShown("PopupDoubleReward")) Player.Tap("PopupDoubleReward.OnClickBtnClose");
            Player.Tap("PopupLuckyDraw._btnDial"); Player.Wait(3f);
            Assert.Equal(3, PlayerPrefsManager.LuckyDrawNumber);
        }
    }
}
