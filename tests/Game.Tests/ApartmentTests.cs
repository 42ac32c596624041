using Xunit;

public class ApartmentTests
{
    /// <summary>
    /// The property reads the singleton on every use and stores nothing, so no test keeps an
    /// instance from before run.Restart.
    /// </summary>
    static HApartmentManager Apartment { get { return Singleton<HApartmentManager>.Instance; } }

    static void Enter()
    {
        Player.Tap("PopupStartGame._btnAgree");
        // One second of frames lets what follows the agreement run before the next tap.
        // GotoApartment is called as a method, so Tap needs HCatSceneManager's object and any
        // button bound to that method to be shown.
        Player.Wait(1f);
        Player.Tap("HCatSceneManager.GotoApartment");
        Player.Wait(0.5f);
    }

    /// <summary>A saved game with the living room and garden furnished and both gardens open, started anew.</summary>
    internal static void FurnishedGardens(GameRun run)
    {
        Player.Tap("PopupStartGame._btnAgree");
        // These calls equip furniture without paying hearts: living-room ids 1 to 4 and garden ids
        // 100 to 104.
        foreach (var id in new[] { 1, 2, 3, 4, 100, 101, 102, 103, 104 }) Apartment.EquipFurniture(id, 0, 0);
        Apartment.UnlockApartmentScene(HCatSceneManager.ApartmentSceneType.Garden, false);
        Apartment.UnlockApartmentScene(HCatSceneManager.ApartmentSceneType.GardenExtend, false);
        Player.Wait(0.1f);
        run.Restart();
    }

    static void EnterGarden(GameRun run)
    {
        // There is no wait between the two taps because each Tap first steps one frame itself.
        FurnishedGardens(run);
        Player.Tap("HCatSceneManager.GotoApartment");
        Player.Tap("HApartmentHomeUI.OnClickBtnGarden");
        Player.Wait(0.5f);
    }

    static void Buy(int id, int ace = 0)
    {
        // "Class:name" picks the furniture component on the object of that name, so id 2 gives
        // "HApartmentFurniture:Furniture2".
        Player.Tap("HApartmentFurniture:Furniture" + id + "._btnFurnitureBuy");
        Player.Tap("HBuyFurniture.OnClickBtnBuy");
        Player.Wait(0.1f);
        // _items[ace] indexes a list from 0, so Buy(2, 1) taps the second item. An ace of 0
        // confirms without choosing.
        if (ace > 0) Player.Tap("HAdjustFurnitureAce._items[" + ace + "].btnItem");
        Player.Tap("HAdjustFurnitureAce.OnClickBtnOK");
        Player.Wait(0.1f);
    }

    [Fact]
    public void BuyingFurnitureAndCheckingInACatThroughTheRooms()
    {
        using (new GameRun())
        {
            // The time spent on the board is reported under the board's name when the player leaves it.
            var log = new System.IO.StringWriter();
            var stdout = System.Console.Out;
            // Console output is captured only while entering, and finally puts the old writer back
            // even if Enter throws.
            System.Console.SetOut(log);
            try { Enter(); }
            finally { System.Console.SetOut(stdout); }
            Assert.Contains("DLog evn_duration_detail | Default |", log.ToString());
            Buy(1);
            Buy(2, 1);
            // Reads the heart count left after the two purchases from the home UI's Text.
            Assert.Contains("_txtHeart: 190", Player.Show("HApartmentHomeUI"));
            Assert.Equal(1, Apartment.GetFurnitureState(2).ace);

            Player.Tap("HApartmentHomeUI.OnClickBtnBook");
            Player.Wait(0.2f);
            Player.Tap("HApartmentCatElement:Cat2._btnItem");
            Player.Wait(0.2f);
            // Cat2 has not been met, so tapping it only shows a tip.
            Assert.Contains("You have not met this cat yet.", Player.Show("PopupFloatingTips"));
            Player.Tap("HApartmentCatElement:Cat1._btnItem");
            Assert.Equal(1, Apartment.GetFurnitureState(1).catId);
            Assert.Contains("Cats at home 1/2", Player.Show("HPopupApartmentCatBook"));

            Buy(3);
            // Buy is not used here because the ace popup never opens when the hearts run short.
            // The furniture state stays null.
            Player.Tap("HApartmentFurniture:Furniture4._btnFurnitureBuy");
            Player.Tap("HBuyFurniture.OnClickBtnBuy");
            Assert.Null(Apartment.GetFurnitureState(4));
            Assert.Contains("Not enough hearts.", Player.Show("PopupFloatingTips"));

            Player.Tap("HApartmentHomeUI.OnClickBtnGarden");
            // The scene type stays Default while the living room lacks furniture 4.
            Assert.Equal(HCatSceneManager.ApartmentSceneType.Default, SingletonMono<HCatSceneManager>.Instance.apartmentSceneType);
            Assert.Contains("Finish the living room", Player.Show("HPopupUnlockApartmentScene"));

            Apartment.IncreaseHeart(1000);
            Buy(4);
            // Buying the last living-room piece shows the popup that announces the opened scene.
            Assert.True(((Popup)Player.Find("HPopupApartmentSceneOpened")).IsShow);
            Player.Tap("HApartmentHomeUI.OnClickBtnGarden");
            Assert.Equal(HCatSceneManager.ApartmentSceneType.Garden, SingletonMono<HCatSceneManager>.Instance.apartmentSceneType);
            var before = Apartment.heart;
            Player.Tap("HUnlockApartmentScene.OnClickBtnBuy");
            Assert.True(Apartment.IsUnlocked(HCatSceneManager.ApartmentSceneType.Garden));
            // Unlocking the garden costs 500 hearts.
            Assert.Equal(before - 500, Apartment.heart);
        }
    }

    [Fact]
    public void TheCatBookOpensEachFurnitureOnItsFirstPage()
    {
        using (var run = new GameRun())
        {
            Player.Tap("PopupStartGame._btnAgree");
            // This save furnishes the garden only with 101 and 102, so the book shows those two
            // furnitures.
            foreach (var id in new[] { 1, 2, 3, 4, 101, 102 }) Apartment.EquipFurniture(id, 0, 0);
            Apartment.UnlockApartmentScene(HCatSceneManager.ApartmentSceneType.Garden, false);
            Player.Wait(0.1f);
            run.Restart();
            Player.Tap("HCatSceneManager.GotoApartment");
            Player.Tap("HApartmentHomeUI.OnClickBtnGarden");
            Player.Wait(0.5f);
            Player.Tap("HApartmentHomeUI.OnClickBtnBook");
            Player.Wait(0.2f);
            // Furniture 101 takes seven cats, so its book has a second page; 102 takes six.
            Player.Tap("HPopupApartmentCatBook._btnNext");
            Player.Wait(0.1f);
            // Cat2 sits on the first page. After _btnNext it is hidden or not interactable, so Tap
            // throws.
            Assert.Throws<System.ArgumentException>(() => Player.Tap("HApartmentCatElement:Cat2._btnItem"));
            // Choosing the second furniture must open it on page one: Cat6 is shown, and _btnBack
            // cannot be tapped.
            Player.Tap("HPopupApartmentCatBook._furnitures[1].imgItem");
            Player.Wait(0.1f);
            Assert.True(((UnityEngine.Component)Player.Find("HApartmentCatElement:Cat6")).gameObject.activeInHierarchy);
            Assert.Throws<System.ArgumentException>(() => Player.Tap("HPopupApartmentCatBook._btnBack"));
        }
    }

    [Fact]
    public void SowingAPlantAndSpeedingItUpWithAVideo()
    {
        using (var run = new GameRun(online: true))
        {
            EnterGarden(run);
            Player.Tap("HApartmentPlant:Pot1._imgFlowerpot");
            // "#1" is the second seed item in creation order. It sows plant id 2 in pot 1.
            Player.Tap("HSowPlantSeedItem:#1.gameObject");
            Player.Tap("HPopupSowPlant.OnClickBtnPlant");
            Assert.Equal(2, Singleton<HPlantManager>.Instance.GetPosPlantState(1).id);

            Player.Tap("HApartmentPlant:Pot1._imgFlowerpot");
            Player.Wait(0.2f);
            // A second tap on the growing pot opens the speed-up popup with its countdown.
            Assert.Contains("_txtCountdown: 0:14:00", Player.Show("HPopupAccMaturePlant"));
            Player.Tap("HPopupAccMaturePlant.OnClickBtnOK");
            Player.Wait(0.5f);
            // The buff is checked against a range, not an exact value.
            Assert.InRange(Singleton<HPlantManager>.Instance.GetPosPlantState(1).videoBuff, 415, 420);
            Assert.Contains("_txtCountdown: 0:0", Player.Show("HPopupAccMaturePlant"));
        }
    }

    [Fact]
    public void BuyingSowingAndUprootingAFlower()
    {
        using (var run = new GameRun())
        {
            EnterGarden(run);
            // The seed shop is in the back garden.
            Assert.Throws<System.ArgumentException>(() => Player.Tap("HApartmentHomeUI.OnClickBtnSeedShop"));
            Player.Tap("HApartmentHomeUI.OnClickBtnGardenExtend");
            Player.Wait(0.5f);
            // Here the button field is tapped, so Touch checks that it is active and interactable.
            Player.Tap("HApartmentHomeUI._btnSeedShop");
            Player.Tap("HFlowerPlantShopItem:#0.OnClickBtnBuy");
            Assert.Equal(1, Singleton<HFlowerPlantManager>.Instance.GetSeedState(1).count);

            Player.Tap("HPopupFlowerPlantShop.OnClickBtnClose");
            Player.Tap("HApartmentFlowerPlant:FlowerPot1._imgFlowerpot");
            Player.Tap("HPopupSowFlowerPlant.OnClickBtnPlant");
            Assert.Equal(1, Singleton<HFlowerPlantManager>.Instance.GetPosPlantState(1).id);

            // Pointer down, half a second held, then pointer up: a long press opens the uproot
            // popup.
            Player.Tap("HButton:Flower1.OnPointerDown");
            Player.Wait(0.5f);
            Player.Tap("HButton:Flower1.OnPointerUp");
            Player.Tap("HPopupUprootFlowerPlant.OnClickBtnOK");
            Assert.Null(Singleton<HFlowerPlantManager>.Instance.GetPosPlantState(1));
        }
    }

    [Fact]
    public void AGrownFlowerIsWornByACat()
    {
        using (new GameRun(online: true))
        {
            Enter();
            Apartment.IncreaseHeart(10000);
            for (int id = 1; id <= 4; id++) Buy(id);
            Player.Tap("HApartmentHomeUI.OnClickBtnGardenExtend");
            // The back garden asks for the front garden to be finished first.
            Assert.Contains("Finish the garden", Player.Show("HPopupUnlockApartmentScene"));
            Player.Tap("HApartmentHomeUI.OnClickBtnGarden");
            Player.Tap("HUnlockApartmentScene.OnClickBtnBuy");
            Player.Wait(0.1f);
            for (int id = 101; id <= 104; id++) Buy(id);
            Player.Tap("HApartmentHomeUI.OnClickBtnGardenExtend");
            Player.Tap("HUnlockApartmentScene.OnClickBtnBuy");
            Assert.True(Apartment.IsUnlocked(HCatSceneManager.ApartmentSceneType.GardenExtend));

            Player.Tap("HApartmentHomeUI.OnClickBtnSeedShop");
            Player.Tap("HFlowerPlantShopItem:#0.OnClickBtnBuy");
            Player.Tap("HPopupFlowerPlantShop.OnClickBtnClose");
            Player.Tap("HApartmentFlowerPlant:FlowerPot1._imgFlowerpot");
            Player.Tap("HPopupSowFlowerPlant.OnClickBtnPlant");
            // An hour later, tapping the plant leaves flower 1 matured.
            TravelTests.Later(3600);
            Player.Tap("HApartmentFlowerPlant:FlowerPot1._imgPlant");
            Assert.True(Singleton<HFlowerPlantManager>.Instance.IsMatured(1));

            Player.Tap("PopupManager.ShowPopupOrnamentBook");
            Player.Wait(0.1f);
            // The path goes through the first book element's image to tap its icon.
            Player.Tap("PopupOrnamentBook._elements[0]._imgFlowerOrnament.imgIcon");
            // "#1" is the second ornament item in creation order. The assertion then expects
            // flower 1 on cat 1.
            Player.Tap("HSelectFlowerOrnamentItem:#1.gameObject");
            Player.Tap("HPopupSelectFlowerOrnament.OnClickBtnOK");
            Assert.Equal(1, Singleton<HFlowerPlantManager>.Instance.GetCatEquipedFlower(1));
        }
    }

    [Fact]
    public void APlantPaysWhenGrownAndThenEveryHeartDuration()
    {
        using (var run = new GameRun())
        {
            EnterGarden(run);
            Player.Tap("HApartmentPlant:Pot2._imgFlowerpot");
            Player.Tap("HPopupSowPlant.OnClickBtnPlant");
            var hearts = Apartment.heart;
            // Skips two minutes plus 300 seconds.
            TravelTests.Later(60 * 2 + 300);
            Player.Tap("HApartmentPlant:Pot2._imgFlowerpot");
            var paid = Apartment.heart - hearts;
            // The payout is accepted in either of two ranges.
            Assert.True(paid >= 8 && paid <= 12 || paid >= 28 && paid <= 32, "paid " + paid);
            Assert.Equal(2, Singleton<HPlantManager>.Instance.GetPosPlantState(2).state);

            Player.Tap("HApartmentPlant:Pot2._imgFlowerpot");
            // Tapping again right away pays nothing more and opens the speed-up popup instead.
            Assert.Equal(hearts + paid, Apartment.heart);
            Assert.True(((Popup)Player.Find("HPopupAccMaturePlant")).IsShow);
            TravelTests.Later(300);
            Player.Tap("HApartmentPlant:Pot2._imgFlowerpot");
            // After another 300 seconds the pot pays at least 8 more hearts.
            Assert.True(Apartment.heart >= hearts + paid + 8);
        }
    }

    [Fact]
    public void ACheckedInCatGivesHeartsOnlyEverySixSeconds()
    {
        using (new GameRun())
        {
            Enter();
            Buy(1);
            Player.Tap("HApartmentHomeUI.OnClickBtnBook");
            Player.Wait(0.1f);
            Player.Tap("HApartmentCatElement:Cat1._btnItem");
            var hearts = Apartment.heart;
            // Three seconds give nothing. After six, one or two hearts have come in, and a further
            // second of frames adds none beyond that range.
            TravelTests.Later(3);
            Player.Wait(1.1f);
            Assert.Equal(hearts, Apartment.heart);
            TravelTests.Later(3);
            Player.Wait(1.1f);
            Assert.InRange(Apartment.heart - hearts, 1, 2);
            Player.Wait(1.1f);
            Assert.InRange(Apartment.heart - hearts, 1, 2);
        }
    }
}
