/*
 * Exercises the spawner upgrade popup: raising the spawner level with coins or a video, refusing
 * coin taps when money is short, and halving spawn time for a limited time. Each test first clears
 * the tutorial and grows the board to level 5, then reads results from PlayerPrefsManager and
 * GameInfo.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class UpgradeBoxTests
{
    [Fact]
    public void SpawnerLevelRisesForCoinsOrAVideoAndSpawnTimeShortensForAVideo()
    {
        using (var run = new GameRun(online: true))
        {
            Board.Tutorial();
            Board.GrowTo(5);
            Player.Tap("PageClick.ButtonUpgrade");
            Assert.True(PopupManager.Instance.IsPopupShown("PopupUpgradeBoxScript"));
            // Too few coins: the coin button takes no touch, the video button offers the level instead.
            Assert.True(GameInfo.Instance.Money < 7500f);
            // Player.Tap throws ArgumentException for a button that takes no touch, so the throw
            // is the check that the coin button is disabled.
            Assert.Throws<ArgumentException>(() => Player.Tap("PopupUpgradeBox.ButtonCoin1"));
            Player.Tap("PopupUpgradeBox._btnVideoHackButtonCoin1"); Player.Wait(1f);
            Assert.Equal(2, PlayerPrefsManager.MinLevel);
            Board.Dismiss();

            // Coins: level 3 costs 18800 and waits for a level-6 cat; the purchase button pays nothing.
            while (GameInfo.Instance.Money < 18800f) Player.Wait(60f);
            Player.Tap("PageClick.ButtonUpgrade");
            Assert.Throws<ArgumentException>(() => Player.Tap("PopupUpgradeBox.ButtonCoin1"));
            Player.Tap("PopupUpgradeBox.ButtonBuy1");
            bool paid = false;
            ((PurchaserManager)Player.Find("PurchaserManager")).BuyUpgradeBuilding(2, () => paid = true);
            Player.Wait(2f);
            Assert.False(paid);
            Assert.Equal(2, PlayerPrefsManager.MinLevel);

            // Spawn time: a video halves it for two minutes.
            Assert.Equal(6, PlayerPrefsManager.SpawnTime);
            Player.Tap("PopupUpgradeBox.ButtonVideo2"); Player.Wait(1f);
            Assert.Equal(3, PlayerPrefsManager.SpawnTime);
            Assert.Throws<ArgumentException>(() => Player.Tap("PopupUpgradeBox.ButtonVideo2"));
            // 125 seconds is just past the two-minute boost, so the spawn time goes back to 6.
            Player.Wait(125f);
            Assert.Equal(6, PlayerPrefsManager.SpawnTime);
        }
    }

    [Fact]
    public void CoinsRaiseTheSpawnerLevelAndItsBoxes()
    {
        using (var run = new GameRun(online: true))
        {
            Board.Tutorial();
            Board.GrowTo(5);
            while (GameInfo.Instance.Money < 7500f) Player.Wait(30f);
            Player.Tap("PageClick.ButtonUpgrade");
            float money = GameInfo.Instance.Money;
            Player.Tap("PopupUpgradeBox.ButtonCoin1");
            // A precision of 0 compares the floats after rounding to whole numbers.
            Assert.Equal(money - 7500f, GameInfo.Instance.Money, 0);
            Assert.Equal(2, PlayerPrefsManager.MinLevel);
            Player.Tap("PopupUpgradeBox.ButtonClose");
            Board.Dismiss();
            Board.OpenBoxes();
            // Merges make room: every box now on the board came after the upgrade.
            while (Board.MergeOnce()) { }
            // Three spawn intervals give the spawner time to refill the stands freed by merging.
            Player.Wait(PlayerPrefsManager.SpawnTime * 3f);
            var boxes = Board.Stands.Select(Board.BoxOn).Where(b => b != null).ToArray();
            Assert.NotEmpty(boxes);
            Assert.All(boxes, b => Assert.True(b.SpawnLevel >= 2));
        }
    }
}
