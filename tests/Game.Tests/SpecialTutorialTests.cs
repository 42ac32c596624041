/*
 * Checks the special-tutorial hints: which object the overlay's hand points at, the tip text,
 * where each tap leads, when a tutorial counts as finished, and that finished ones stay finished
 * across restarts. SavedAt builds a save at a chosen best level past the board tutorial and
 * relaunches it. Relaunch gets past the channel login alert that an online run shows first. Step
 * taps, waits and compares the next target through Hint, which reads the overlay's private _target
 * by reflection. The tests chain Step calls, so each expected target is the one the previous tap
 * should lead to.
 */
using UnityEngine;
using Xunit;

public class SpecialTutorialTests
{
    static HSpecialTutorialManager Tutorials { get { return Singleton<HSpecialTutorialManager>.Instance; } }
    static PopupSpecialTutorial Overlay { get { return PopupSpecialTutorial.Instance; } }

    /// <summary>
    /// Reads the field whether or not the overlay is shown. Callers that only want a visible hint
    /// go through Hint.
    /// </summary>
    static GameObject Target()
    {
        return (GameObject)typeof(PopupSpecialTutorial).GetField("_target", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Overlay);
    }

    /// <summary>The name of what the hand points at, or null while no hint is shown.</summary>
    internal static string Hint() { return Overlay.IsShow ? Target().name : null; }

    /// <summary>A saved game past the board tutorial whose best cat is the given level, started anew.</summary>
    static GameRun SavedAt(int maxLevel)
    {
        // MaxLevel picks the hint that appears on relaunch: level 5 gives the apartment, 6 the
        // daily video, 7 the lucky draw, 8 daily sign and 15 cat feeding. The short wait lets the
        // values be saved before Relaunch restarts the game.
        var run = new GameRun(online: true);
        Player.Tap("PopupStartGame._btnAgree");
        PlayerPrefsManager.MaxLevel = maxLevel;
        Tutorials.Complete(HSpecialTutorialType.Board);
        Player.Wait(0.1f);
        Relaunch(run);
        return run;
    }

    static void Relaunch(GameRun run)
    {
        // The one-second wait lets the login alert appear. Tapping No and waiting 0.5 s then gives
        // the first hint time to show.
        run.Restart();
        Player.Wait(1f);
        // The channel's login prompt comes first; hints wait until it is closed.
        Assert.False(Overlay.IsShow);
        Player.Tap("PopupAlert.OnClickBtnNo");
        Player.Wait(0.5f);
    }

    [Fact]
    public void LotteryHintLeadsToTheDialAndEndsWithTheFirstSpin()
    {
        using (var run = SavedAt(7))
        {
            Assert.True(Overlay.IsShow);
            Assert.Equal("ButtonLuckyDraw", Target().name);
            Assert.Contains("_txtTip: Try the lucky draw.", Player.Show("PopupSpecialTutorial"));
            Player.Tap("PageClick.ButtonLuckyDraw");
            Assert.Equal("_btnDial", Target().name);
            // The first spin ends the tutorial at once, before the dial finishes. The draw count
            // reaches 1 after 2.5 s.
            Player.Tap("PopupLuckyDraw._btnDial");
            Assert.False(Overlay.IsShow);
            Assert.False(Tutorials.IsRunning());
            Player.Wait(2.5f);
            Assert.Equal(1, PlayerPrefsManager.LuckyDrawNumber);

            Relaunch(run);
            Assert.False(Overlay.IsShow);
        }
    }

    [Fact]
    public void DailySignHintShowsOnceAndClosesWithThePopup()
    {
        using (var run = SavedAt(8))
        {
            Assert.True(Overlay.IsShow);
            Assert.Equal("_btnDailySign", Target().name);
            // Daily sign counts as finished as soon as its hint shows. Opening the popup then
            // hides the overlay, and no hint returns after a relaunch.
            Assert.True(Tutorials.IsComplete(HSpecialTutorialType.DailySign));
            Player.Tap("MenuButton._btnDailySign");
            Assert.True(SingletonMono<PopupManager>.Instance.IsHPopupShown("PopupDailySign"));
            Assert.False(Overlay.IsShow);

            Relaunch(run);
            Assert.False(Overlay.IsShow);
        }
    }

    [Fact]
    public void DailyVideoOpensByItselfOnlyOnce()
    {
        using (var run = SavedAt(6))
        {
            // At level 6 the daily video popup opens by itself and marks its tutorial finished, so
            // it stays shut after a relaunch.
            Assert.True(SingletonMono<PopupManager>.Instance.IsHPopupShown("PopupDailyVideo"));
            Assert.True(Tutorials.IsComplete(HSpecialTutorialType.DailyVideo));
            Relaunch(run);
            Assert.False(SingletonMono<PopupManager>.Instance.IsHPopupShown("PopupDailyVideo"));
        }
    }

    /// <summary>
    /// The 0.3 s wait gives the next hint time to appear. A null target means no hint is shown.
    /// </summary>
    static void Step(string tap, string nextTarget)
    {
        Player.Tap(tap);
        Player.Wait(0.3f);
        Assert.Equal(nextTarget, Hint());
    }

    [Fact]
    public void ApartmentHintsLeadFromTheRoomButtonToTheFirstTrip()
    {
        using (var run = SavedAt(5))
        {
            Assert.Equal("_btnApartment", Target().name);
            Assert.Contains("_txtTip: Open a new room.", Player.Show("PopupSpecialTutorial"));
            Step("HCatSceneManager.GotoApartment", "furnitureCatBuyPrefab(Clone)");
            Assert.Contains("_txtTip: Buy a bed for your cats.", Player.Show("PopupSpecialTutorial"));
            // The first bed is free and finishes the apartment tutorial; its placement, check-in and trip follow.
            Step("HApartmentFurniture:Furniture1._btnFurnitureBuy", "_conAdjustAce");
            // The apartment tutorial is already finished here, before the placement, check-in and
            // trip steps that follow.
            Assert.True(Tutorials.IsComplete(HSpecialTutorialType.Apartment));
            Step("HAdjustFurnitureAce.OnClickBtnOK", "furnitureAddCatPrefab(Clone)");
            Step("HApartmentFurniture:Furniture1._btnFurnitureAddCat", "Cat1");
            Step("HApartmentCatElement:Cat1._btnItem", "_btnClose");
            Step("HPopupApartmentCatBook._btnClose", "_btnTour");
            Assert.Contains("_txtTip: Send a cat on a trip.", Player.Show("PopupSpecialTutorial"));
            Step("HApartmentHomeUI.OnClickBtnTour", "_prefabTravelMainItem(Clone)");
            Step("HTravelMainItem:#0._OnClick", "_btnTravel");
            // The trip button ends the chain with no hint and no tutorial running.
            Step("HPopupTravelSelectCat.OnClickBtnTravel", null);
            Assert.False(Tutorials.IsRunning());

            Relaunch(run);
            Assert.False(Overlay.IsShow);
        }
    }

    [Fact]
    public void ApartmentFirstRouteOpensTheBoardAfterTwoFurnitures()
    {
        // A new player whose config, cached from the CDN, picks the apartment-first route.
        var config = System.IO.File.ReadAllText(System.IO.Path.Combine(Resources.Folder, "Table", "ConfigData.json")).Replace("\"tutorial_route\":0", "\"tutorial_route\":1");
        // The before callback writes the edited config, named with the Application.version prefix,
        // into the run's directory before the game starts. If the config text holds no exact
        // "tutorial_route":0, Replace changes nothing and the route checks below fail.
        using (var run = new GameRun(before: dir => System.IO.File.WriteAllText(System.IO.Path.Combine(dir, Application.version + "_ConfigData.json"), config)))
        {
            Player.Tap("PopupStartGame._btnAgree");
            Player.Wait(1f);
            Assert.Equal(1, Tutorials.route);
            Assert.Equal(HCatSceneManager.Mode.Apartment, HCatSceneManager.Instance.mode);
            Assert.False(((Popup)Player.Find("PopupTutorial")).IsShow);
            // The apartment's own hints come first; the board stays shut until two pieces of furniture are bought.
            Assert.Equal("furnitureCatBuyPrefab(Clone)", Target().name);
            // Going to the board is refused with a tip while fewer than two pieces of furniture
            // are bought, and the mode stays Apartment.
            Player.Tap("HCatSceneManager.GotoBoard");
            Assert.Contains("Buy two pieces of furniture to open the board.", Player.Show("PopupFloatingTips"));
            Assert.Equal(HCatSceneManager.Mode.Apartment, HCatSceneManager.Instance.mode);
            Step("HApartmentFurniture:Furniture1._btnFurnitureBuy", "_conAdjustAce");
            Step("HAdjustFurnitureAce.OnClickBtnOK", "furnitureAddCatPrefab(Clone)");
            Step("HApartmentFurniture:Furniture1._btnFurnitureAddCat", "Cat1");
            Step("HApartmentCatElement:Cat1._btnItem", "_btnClose");
            Step("HPopupApartmentCatBook._btnClose", "_btnTour");
            Step("HApartmentHomeUI.OnClickBtnTour", "_prefabTravelMainItem(Clone)");
            Step("HTravelMainItem:#0._OnClick", "_btnTravel");
            Step("HPopupTravelSelectCat.OnClickBtnTravel", null);
            Player.Tap("HPopupTravel.OnClickBtnClose");
            // The second piece is bought through the HBuyFurniture dialog. Confirming its
            // placement points the hint at the board button.
            Player.Tap("HApartmentFurniture:Furniture2._btnFurnitureBuy");
            Player.Tap("HBuyFurniture.OnClickBtnBuy");
            Step("HAdjustFurnitureAce.OnClickBtnOK", "_btnBoard");
            Assert.Contains("_txtTip: The board is open. Tap to play.", Player.Show("PopupSpecialTutorial"));
            // The board now opens in Default mode, and the board tutorial popup, hidden until now,
            // shows.
            Step("HCatSceneManager.GotoBoard", null);
            Assert.Equal(HCatSceneManager.Mode.Default, HCatSceneManager.Instance.mode);
            Assert.True(((Popup)Player.Find("PopupTutorial")).IsShow);

            // The route stays with the player.
            run.Restart();
            Assert.Equal(1, Tutorials.route);
        }
    }

    [Fact]
    public void CatFeedHintsLeadFromTheMenuToFeedingAndTheCatBook()
    {
        using (var run = SavedAt(15))
        {
            Assert.Equal("_btnCatBringUp", Target().name);
            Assert.Contains("_txtTip: Your cat has grown up!", Player.Show("PopupSpecialTutorial"));
            // Showing the hint does not finish it: it comes back until the button is tapped.
            Relaunch(run);
            // Tapping the menu button finishes BCatFeed_1. Feeding finishes BCatFeed_2. The cat
            // book button ends the chain.
            Assert.Equal("_btnCatBringUp", Target().name);
            Step("MenuButton._btnCatBringUp", "CatItems0");
            Assert.True(Tutorials.IsComplete(HSpecialTutorialType.BCatFeed_1));
            Assert.Contains("_txtTip: You have a cat now. Let's feed it.", Player.Show("PopupSpecialTutorial"));
            Step("CatBringUpSceneCatItem:CatItems0.btnCat", "btnBringUpByHeart");
            Assert.Contains("_txtTip: Tap here to feed your cat.", Player.Show("PopupSpecialTutorial"));
            Step("CatBringUpSceneCatWorkMenu.btnBringUpByHeart", "btnCatIllus");
            Assert.True(Tutorials.IsComplete(HSpecialTutorialType.BCatFeed_2));
            Assert.Contains("_txtTip: Tap here to see more about your cats.", Player.Show("PopupSpecialTutorial"));
            Step("CatBringUpUI.btnCatIllus", null);
            Assert.False(Tutorials.IsRunning());
        }
    }

    [Fact]
    public void GardenHintsLeadToTheFirstPlantAndTheFirstFlower()
    {
        using (var run = new GameRun())
        {
            // Board and apartment tutorials are completed directly, so only the garden hints
            // remain.
            Tutorials.Complete(HSpecialTutorialType.Board);
            Tutorials.Complete(HSpecialTutorialType.Apartment);
            ApartmentTests.FurnishedGardens(run);
            var apartment = Singleton<HApartmentManager>.Instance;

            Player.Tap("HCatSceneManager.GotoApartment");
            Step("HApartmentHomeUI.OnClickBtnGarden", "conPlants");
            Assert.Contains("_txtTip: Plant a seed in the garden.", Player.Show("PopupSpecialTutorial"));
            // Plant counts as finished once its hint shows. The seed item is tapped without Step
            // because no target is checked after it.
            Assert.True(Tutorials.IsComplete(HSpecialTutorialType.Plant));
            Step("HApartmentPlant:Pot1._imgFlowerpot", "PopupSowPlant(Clone)");
            Player.Tap("HSowPlantSeedItem:#1.gameObject");
            Step("HPopupSowPlant.OnClickBtnPlant", null);

            // The extended garden first tells what it is for; the seed hint follows its close.
            Step("HApartmentHomeUI.OnClickBtnGardenExtend", null);
            Step("PopupAlertTips._btnClose", "_btnSeedShop");
            Assert.Contains("_txtTip: Buy a seed.", Player.Show("PopupSpecialTutorial"));
            Step("HApartmentHomeUI.OnClickBtnSeedShop", "FlowerPlantShopItem(Clone)");
            var hearts = apartment.heart;
            // The first seed from the shop costs no hearts and finishes FlowerPlant. The hint then
            // moves to the shop's ButtonX.
            Step("HFlowerPlantShopItem:#0.OnClickBtnBuy", "ButtonX");
            Assert.Equal(hearts, apartment.heart);
            Assert.True(Tutorials.IsComplete(HSpecialTutorialType.FlowerPlant));
            Player.Tap("HPopupFlowerPlantShop.OnClickBtnClose");
            Step("HApartmentFlowerPlant:FlowerPot1._imgFlowerpot", "_btnPlant");
            Step("HPopupSowFlowerPlant.OnClickBtnPlant", null);
            Assert.False(Tutorials.IsRunning());
        }
    }

    [Fact]
    public void FinishedTutorialsAreSavedOnceAndTheOldFlagFinishesTheBoard()
    {
        using (var run = new GameRun())
        {
            // Completing the same tutorial twice stores it only once.
            Tutorials.Complete(HSpecialTutorialType.Plant);
            Tutorials.Complete(HSpecialTutorialType.Plant);
            Assert.Single(Tutorials.states.all.FindAll(it => it == HSpecialTutorialType.Plant));
            Assert.False(Tutorials.IsComplete(HSpecialTutorialType.Board));
            // The old IsFinishTutorial flag, read on restart, marks the board tutorial finished,
            // so its popup is not shown.
            PlayerPrefs.SetInt("IsFinishTutorial", 1);
            Player.Wait(0.1f);
            run.Restart();
            Assert.True(Tutorials.IsComplete(HSpecialTutorialType.Plant));
            Assert.True(Tutorials.IsComplete(HSpecialTutorialType.Board));
            Assert.False(((Popup)Player.Find("PopupTutorial")).IsShow);
        }
    }

    [Fact]
    public void OverlayFollowsItsTargetShowsLateAndCloses()
    {
        using (new GameRun())
        {
            Player.Tap("PopupStartGame._btnAgree");
            var target = ((Component)typeof(MenuButton).GetField("_btnDailySign", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Player.Find("MenuButton"))).gameObject;
            var hand = (RectTransform)typeof(PopupSpecialTutorial).GetField("_hand", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Overlay);
            // The 0.3 s delay keeps the overlay hidden right after the call; it shows by 0.4 s.
            Overlay.ShowHand(target, new Vector3(10f, 20f, 0f), "tutorial_lottery", true, Vector3.down * 400f, 0.3f);
            Assert.False(Overlay.IsShow);
            Player.Wait(0.4f);
            Assert.True(Overlay.IsShow);
            target.transform.position = new Vector3(100f, 200f, 0f);
            Player.Wait(0.1f);
            // The hand follows a moved target. Its position minus the offset, taken in the
            // parent's space, equals the new target position.
            Assert.Equal(new Vector3(100f, 200f, 0f), hand.position - hand.parent.TransformVector(new Vector3(10f, 20f, 0f)));

            // A shorter hint replaces a pending one, and closing stops what is still to come.
            Overlay.ShowHand(target, Vector3.zero, null, false, Vector3.zero, 0.5f);
            // Close cancels the pending 0.5 s hint, so nothing shows after 0.6 s.
            Overlay.Close();
            Player.Wait(0.6f);
            Assert.False(Overlay.IsShow);
        }
    }
}
