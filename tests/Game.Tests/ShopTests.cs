using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
    static int Free { get { return Board.Stands.Count(s => Board.CatOn(s) == null && Board.BoxOn(s) == null); } }

    [Fact]
    public void ShopSellsCatsDearerEachTimeWithADiscountAndGifts()
    {
        using (var run = new GameRun(online: true))
        {
            Board.Tutorial();
            // Below a level-5 cat the shop button is locked, and a closed shop's gift takes no tap.
            Assert.Throws<ArgumentException>(() => Player.Tap("PageClick.ButtonShop"));
            Assert.Throws<ArgumentException>(() => Player.Tap("PopupShop.ButtonGift"));
            Board.GrowTo(5);
            Player.Wait(60f);
            // A board full of boxes has no room for a bought cat: nothing is charged.
            Assert.Equal(0, Free);
            Player.Tap("PageClick.ButtonShop");
            Assert.True(PopupShop.Instance.IsShow);
            float money = GameInfo.Instance.Money;
            Player.Tap("ShopElement[0].ClickBuy");
            Assert.True(PopupManager.Instance.IsPopupShown("PopupNotEnoughLandScript"));
            Assert.Equal(money, GameInfo.Instance.Money);
            Player.Tap("PopupManager.PopupNotEnoughLandScript._btnOk");
            Player.Tap("PopupShop.ButtonClose");
            Board.OpenBoxes();
            while (Board.MergeOnce()) { }

            Player.Tap("PageClick.ButtonShop");
            Assert.Contains("TextName: Tabby\nShopElement(Clone)/TextCost: 250.0", Player.Show("ShopElement[0]"));
            int tabbies = Board.Levels.Count(l => l == 2);
            money = GameInfo.Instance.Money;
            Player.Tap("ShopElement[0].ClickBuy");
            Player.Tap("ShopElement[0].ClickBuy");
            Assert.Equal(money - 250f - 282.5f, GameInfo.Instance.Money, 0);
            Assert.Equal(tabbies + 2, Board.Levels.Count(l => l == 2));
            Assert.Equal(2, PlayerPrefsManager.BuyTimes[1]);
            Assert.Contains("TextCost: 319.2", Player.Show("ShopElement[0]"));
            // The first cat still locked (which one depends on the levels the boxes gave): a tap on it buys nothing.
            int locked = Enumerable.Range(1, 40).First(i => Player.Show("ShopElement[" + i + "]").Contains("TextName: ?????"));
            money = GameInfo.Instance.Money;
            Player.Tap("ShopElement[" + locked + "].ClickBuy");
            Assert.Equal(money, GameInfo.Instance.Money);

            // The free gift places a box and starts the two-hour video gift clock; a video takes half an hour off.
            // Two tabbies merged leave a stand free for it.
            Player.Tap("PopupShop.ButtonClose");
            var tabby = Board.Stands.Where(s => Board.CatOn(s)?.Level == 2).ToArray();
            Player.Press(tabby[0].name + "/CatSit", tabby[1].name + "/CatSit");
            Player.Tap("PageClick.ButtonShop");
            Assert.Contains("GiftStatus: 立即领取", Player.Show("PopupShop"));
            Player.Tap("PopupShop.ButtonGift");
            Assert.Contains(Board.Stands, s => Board.BoxOn(s)?.BoxType == 2);
            Assert.Contains("GiftStatus: 加速打开", Player.Show("PopupShop"));
            Player.Tap("PopupShop.ButtonGift"); Player.Wait(1f);
            Assert.InRange(GameSystem.Instance.VideoGiftTime, 7200 - 1800 - 3, 7200 - 1800);

            // The discount: a video takes 30% off every price for five minutes.
            Player.Tap("PopupShop.ButtonDiscount"); Player.Wait(1f);
            Assert.Contains("TextCost: 223.4", Player.Show("ShopElement[0]"));
            Assert.InRange(GameSystem.Instance.ShopDiscountTime, 295, 300);
            Player.Wait(310f);
            Assert.Equal(319.2f, ((ShopElement)Player.Find("ShopElement[0]")).Cost, 0);
            Assert.Throws<ArgumentException>(() => Player.Tap("PopupShop.ButtonDiscount"));
        }
    }
}
