/*
 * Plays travel scenarios through the HTravelManager and HApartmentManager singletons. A cat must
 * first be checked in to the apartment. A trip then runs on the game clock, which the tests push
 * forward by reflection instead of waiting. The travel states hold the current trip, cat, story
 * and video buff, and a finished trip adds its reward to the apartment's hearts.
 */
using System.Reflection;
using Xunit;

public class TravelTests
{
    static HTravelManager Travel { get { return Singleton<HTravelManager>.Instance; } }
    static HApartmentManager Apartment { get { return Singleton<HApartmentManager>.Instance; } }

    /// <summary>Real time passing: the game's clock runs on the device's uptime, which game frames do not move.</summary>
    internal static void Later(int seconds)
    {
        // Moves the private synced timestamp forward by the given seconds. GetField returns null
        // if the field is renamed, and the unbox to long fails unless the field is a long, so
        // either change breaks every caller.
        var f = typeof(UnbiasedTime).GetField("_serverSynTimestamp", BindingFlags.Instance | BindingFlags.NonPublic);
        f.SetValue(UnbiasedTime.Instance, (long)f.GetValue(UnbiasedTime.Instance) + seconds);
    }

    /// <summary>
    /// Buys and places the first furniture item, then books Cat1 into the apartment. Without this,
    /// choosing a place shows the no-cat tip. The short waits let each screen open before the next
    /// tap.
    /// </summary>
    static void CheckInCat1()
    {
        Player.Tap("HCatSceneManager.GotoApartment");
        Player.Wait(0.1f);
        Player.Tap("HApartmentFurniture:Furniture1._btnFurnitureBuy");
        Player.Tap("HBuyFurniture.OnClickBtnBuy");
        Player.Wait(0.1f);
        Player.Tap("HAdjustFurnitureAce.OnClickBtnOK");
        Player.Tap("HApartmentHomeUI.OnClickBtnBook");
        Player.Wait(0.1f);
        Player.Tap("HApartmentCatElement:Cat1._btnItem");
    }

    [Fact]
    public void SendingACatToTheSeasideAndHearingItsStory()
    {
        using (new GameRun(online: true))
        {
            Player.Tap("PopupStartGame._btnAgree");
            Player.Wait(1f);
            Player.Tap("HCatSceneManager.GotoApartment");
            Player.Tap("HApartmentHomeUI.OnClickBtnTour");
            Player.Wait(0.2f);
            Player.Tap("HTravelMainItem:#0._OnClick");
            Player.Wait(0.2f);
            Assert.Contains("No cat lives in the apartment yet.", Player.Show("PopupFloatingTips"));
            Player.Tap("HTravelMainItem:#1._OnClick");
            // The second place stays locked while no story has been completed.
            Assert.DoesNotContain(2, Travel.states.unlockTravels);

            CheckInCat1();
            Player.Tap("HApartmentHomeUI.OnClickBtnTour");
            Player.Wait(0.2f);
            Player.Tap("HTravelMainItem:#0._OnClick");
            Player.Wait(0.2f);
            Player.Tap("HPopupTravelSelectCat.OnClickBtnTravel");
            Assert.Equal(1, Travel.states.travelId);
            Assert.Equal(1, Travel.states.catId);
            Assert.Contains("_txtContent: Travelling...", Player.Show("HPopupTravel"));

            // Three seconds on the game clock plus a short frame wait let the trip end and pick
            // story 101.
            Later(3);
            Player.Wait(1.5f);
            Assert.Equal(101, Travel.states.storyId);
            for (int i = 0; i < 3; i++) Player.Tap("HPopupTravel.OnClickPanel");
            Assert.Contains("VisitorBubble1: Hello, little cat! Welcome to the beach.", Player.Show("HPopupTravel"));
            Assert.Contains("_txtReward: 50", Player.Show("HPopupTravel"));
            var hearts = Apartment.heart;
            Player.Tap("HPopupTravel.OnClickBtnHome");
            Assert.Equal(hearts + 50, Apartment.heart);
            Assert.Equal(0, Travel.states.travelId);
            Assert.Contains(101, Travel.states.completeStories);
        }
    }

    [Fact]
    public void AVideoBringsTheFirstPlaceHomeAndHalvesLaterTrips()
    {
        using (new GameRun(online: true))
        {
            Player.Tap("PopupStartGame._btnAgree");
            Player.Wait(1f);
            CheckInCat1();
            // Records story 101 as heard without playing the trip, so the first place counts as
            // visited before the duration checks.
            Travel.states.completeStories.Add(101);
            Travel.TrggerTravel(1, 1);
            // In integer math the expected first trip is 600 * 995 / 1000 = 597.
            Assert.Equal(600 * 995 / 1000, Travel.GetTravelDuration());
            Travel.IncreaseVideoBuff();
            Assert.Equal(Travel.GetTravelDuration(), Travel.states.videoBuff);

            Travel.TrggerTravel(2, 1);
            Travel.IncreaseVideoBuff();
            // On place 2 the trip is 1791 long. The first video buys half, 895 after integer
            // division. The second adds three quarters of the remaining 896, which is 672, for a
            // total of 1567.
            Assert.Equal(1791 / 2, Travel.states.videoBuff);
            Travel.IncreaseVideoBuff();
            Assert.Equal(1791 / 2 + (1791 - 1791 / 2) * 3 / 4, Travel.states.videoBuff);
        }
    }
}
