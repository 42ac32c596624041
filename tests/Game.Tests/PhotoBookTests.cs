/*
 * Tests the photo album. It checks that the album pages through cats ten at a time and that only a
 * found cat opens the share card. Sharing writes a screenshot into the data folder and draws a
 * slogan, and on the last page the next button hides. When offline, the share button on the card
 * stays inactive.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PhotoBookTests
{
    [Fact]
    public void AlbumPagesThroughCatsAndSharesAnUnlockedOne()
    {
        using (var run = new GameRun(online: true))
        {
            Player.Tap("PopupStartGame._btnAgree");
            Player.Tap("PageClick.ButtonAlbum");
            // The first page starts at cat 01 and the next at 11: ten cats per page.
            Assert.Contains("TextNum: 01", Player.Show("PopupPhotoBook"));
            Player.Tap("PopupPhotoBook.ButtonNext");
            Assert.Contains("TextNum: 11", Player.Show("PopupPhotoBook"));
            Player.Tap("PopupPhotoBook.ButtonBack");

            // Cat 4 is not yet found: its tile takes no share.
            Player.Tap("PopupPhotoBook.PhotoElementList.3.ElementBack");
            // The card is found whether shown or not, so its IsShow can be checked before and
            // after the tap.
            var card = (Popup)Player.Find("PopupSharePhoto");
            Assert.False(card.IsShow);

            // Cat 1 is found from the start, so its tile opens the card.
            Player.Tap("PopupPhotoBook.PhotoElementList.0.ElementBack");
            Assert.True(card.IsShow);
            Assert.Contains("TextName: Kitten", Player.Show("PopupSharePhoto"));
            Player.Tap("PopupSharePhoto.ButtonShare");
            // The screenshot file is checked after a one-second wait.
            Player.Wait(1f);
            Assert.True(File.Exists(Path.Combine(run.DataDir, "ScreenShot.png")));
            // The cat layout that was drawn carries one of the share slogans.
            Assert.Matches("txtContent: \\S", Player.Show("HCanvasShare"));
        }
    }

    [Fact]
    public void LastPageStopsNextAndShowsHowLockedCatsUnlock()
    {
        using (new GameRun())
        {
            Player.Tap("PopupStartGame._btnAgree");
            Player.Tap("PageClick.ButtonAlbum");
            // Four taps from page 1 reach page 5.
            for (int i = 0; i < 4; i++) Player.Tap("PopupPhotoBook.ButtonNext");
            var page = Player.Show("PopupPhotoBook");
            // 50 cats: the fifth page is the last and holds cats 41 to 50.
            Assert.Contains("TextNum: 41", page);
            Assert.Contains("TextNum: 50", page);
            // A locked cat's name line shows the level that unlocks it.
            Assert.Contains("_txtLockedName: Lv.20", page);
            var book = (PopupPhotoBook)Player.Find("PopupPhotoBook");
            // ButtonNext is non-public and is read by reflection. On the last page it is inactive.
            Assert.False(((GameObject)typeof(PopupPhotoBook).GetField("ButtonNext", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(book)).activeSelf);

            // Offline the share switch is off: the card offers no share.
            for (int i = 0; i < 4; i++) Player.Tap("PopupPhotoBook.ButtonBack");
            Player.Tap("PopupPhotoBook.PhotoElementList.0.ElementBack");
            // ButtonShare is non-public and is read from the card by reflection.
            var share = (GameObject)typeof(PopupSharePhoto).GetField("ButtonShare", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Player.Find("PopupSharePhoto"));
            Assert.False(share.activeSelf);
        }
    }
}
