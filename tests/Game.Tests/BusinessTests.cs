/*
 * Tests for the business side of the game: the garden, the flower shop, its guests and shop cat,
 * and cat bring-up. Most tests seed saved values through StartWith, which writes them after the
 * consent tap and restarts so the game loads them as if an earlier session had saved them.
 * GrownCats builds the saved cat list that these seeds share. Each test then drives the game with
 * typed taps and checks the text Player.Show reports or the managers' state, and several restart
 * to prove a value was saved. The last test calls the managers directly, with no taps.
 */
using UnityEngine;
using Xunit;

public class BusinessTests
{
    /// <summary>
    /// Saved garden with one level-1 bed and stock of three flowers: 12 of 10001, 8 of 10002 and 5
    /// of 10003. The shop tests rely on the 12 carnations: shelving one rack takes 10 of them and
    /// leaves 2.
    /// </summary>
    const string ThreeFlowers = "{\"bedVideos\":[],\"beds\":[{\"bedId\":1001,\"level\":1}],\"plants\":[{\"id\":10001,\"level\":1,\"quantity\":12},{\"id\":10002,\"level\":1,\"quantity\":8},{\"id\":10003,\"level\":1,\"quantity\":5}],\"isSowed\":true}";

    // An open shop past its first stocking, its cat half fed.
    const string HungryShop = "{\"furnitures\":[{\"id\":1,\"level\":1,\"isEquiped\":true},{\"id\":8,\"level\":1,\"isEquiped\":true}],\"racks\":[],\"isUnlocked\":true,\"isCompleteUpperShelf\":true,\"hungerPoint\":50,\"feedTime\":-1}";

    // A tap, then a frame, as the player stand-in steps after each typed tap.
    static void Tap(string target, string arg = null) { Player.Tap(target, arg); Player.Wait(Player.Frame); }

    /// <summary>
    /// Hearts are truncated to a whole number, so a count of hearts that is not whole compares by
    /// its integer part.
    /// </summary>
    static int Hearts { get { return (int)HApartmentManager.Instance.heart; } }

    // Starts a game that has got this far: the given saved values, as an earlier session left them.
    static GameRun StartWith(bool online, System.Action save)
    {
        // The caller owns the returned run and disposes it in a using block. The restart inside
        // does not end it.
        var run = new GameRun(online);
        // The seed runs only after the consent tap. Restart then reloads the seeded values.
        Tap("PopupStartGame._btnAgree");
        save();
        // Save flushes the written keys so the restart that follows reads them back.
        PlayerPrefsExt.Save();
        Player.Wait(0.1f);
        run.Restart();
        return run;
    }

    // The owner cat bought and grown, and the given other cats too, as the game saves them.
    static void GrownCats(params int[] others)
    {
        // Always four cats, ids 1 to 4. For example, GrownCats(2, 4) saves cats 1, 2 and 4 as
        // bought, 100% grown and at level 1, and cat 3 as not bought, at 0% and level 0.
        var cats = new System.Collections.Generic.List<string>();
        for (int id = 1; id <= 4; id++)
        {
            // Cat 1 is grown in every call, whatever the arguments. An id outside 1 to 4 in others
            // has no effect.
            bool grown = id == 1 || System.Array.IndexOf(others, id) >= 0;
            // Only cat 1 gets InScene 0; the others get 1. Every cat starts with workPlace -1.
            cats.Add("{\"id\":" + id + ",\"orderId\":" + id + ",\"IsBuyed\":" + (grown ? "true" : "false") + ",\"InScene\":" + (id == 1 ? 0 : 1)
                + ",\"workPlace\":-1,\"GrowUpPercent\":" + (grown ? 100 : 0) + ",\"Level\":" + (grown ? 1 : 0) + "}");
        }
        PlayerPrefsExt.SetString("CatBringUpDatas", "{\"CatsData\":[" + string.Join(",", cats) + "]}");
    }

    [Fact]
    public void PlantJobSowsReapsSpeedsUpAndUpgradesABed()
    {
        // The garden stays locked until the owner cat is grown.
        using (new GameRun())
        {
            Tap("PopupStartGame._btnAgree");
            Tap("HBoardHomeUI._btnMenuItem");
            // Without a seed the owner cat is not grown, so the garden button refuses the tap. The
            // test checks the refusal's message, not only that the tap threw.
            Assert.Contains("not interactable", Assert.Throws<System.ArgumentException>(() => Tap("HPopupMenuItem._btnBPlant")).Message);
        }
        using (var run = StartWith(false, () => GrownCats()))
        {
            Tap("HBoardHomeUI._btnMenuItem");
            Tap("HPopupMenuItem._btnBPlant");
            Assert.Equal(HCatSceneManager.Mode.Business, HCatSceneManager.Instance.mode);
            // The second bed shows the garden level it needs instead of a sow button.
            Assert.Contains("_txtFlag: Garden Lv.2", Player.Show("HBusinessBed[1]"));
            Tap("HBusinessBed[0]._OnClickBed");
            Assert.Contains("_txtName: Carnation Lv.1", Player.Show("HPopupBPlantSow"));
            Tap("HBPlantSowItem[0]._btnPlant");
            Player.Wait(1f);
            Assert.Contains("Ready to harvest", Player.Show("HBusinessBed[0]"));
            Tap("HBusinessBed[0]._OnClickBed");
            int reaped = HBusinessPlantManager.Instance.GetPlantState(10001).quantity;
            // The harvest yields between 4 and 7 flowers, not one fixed amount. Later asserts
            // compare against the reaped value rather than a constant.
            Assert.InRange(reaped, 4, 7);

            int hearts = Hearts; // the grown cat has given its first petting hearts by now
            Tap("HBusinessBed[0]._OnClickBed");
            Tap("HBPlantSowItem[0]._btnPlant");
            Player.Wait(1f);
            // Sowing one carnation costs 3 hearts.
            Assert.Contains("_txtHeart: " + (hearts - 3), Player.Show("HBusinessPlantHomeUI"));
            Tap("HBusinessBed[0]._OnClickBed");
            Assert.Contains("_txtTitle: Carnation is growing", Player.Show("HPopupBPlantAccMature"));
            Tap("HPopupBPlantAccMature.OnClickBtnBuy");
            Tap("HPopupBPlantAccMature._btnBedLevelup");
            Player.Wait(1f);
            // 108 hearts in all, so the speed-up and the bed level-up together take 105 on top of
            // the sowing's 3.
            Assert.Contains("_txtHeart: " + (hearts - 108), Player.Show("HBusinessPlantHomeUI"));
            Assert.Equal(2, HBusinessPlantManager.Instance.GetBedState(1001).level);

            Tap("HBusinessPlantHomeUI._btnBook");
            // The second sowing was sped up but never reaped, so the stock is still only the first
            // harvest.
            Assert.Contains("Stock: " + reaped, Player.Show("HPopupBPlantBook"));
            // The tulip waits for garden level 2: its unlock button is hidden with its price.
            Assert.Contains("_txtLevelLocked: Needs garden Lv.2", Player.Show("HBPlantBookItem[1]"));
            Assert.Throws<System.ArgumentException>(() => Tap("HBPlantBookItem[1]._btnUnlock"));
            // The tulip has no plant state until it is unlocked.
            Assert.Null(HBusinessPlantManager.Instance.GetPlantState(10002));

            run.Restart();
            // The first harvest is still there after a restart, so it was saved.
            Assert.Equal(reaped, HBusinessPlantManager.Instance.GetPlantState(10001).quantity);
        }
    }

    [Fact]
    public void PlantAndShopHintsLeadToTheFirstSowingAndTheShopCat()
    {
        using (StartWith(false, () => GrownCats()))
        {
            // The argument "0" opens the garden. The shop-cat tests pass "2" instead.
            Tap("HCatSceneManager.GotoBusiness", "0");
            // Hint returns the name of what the special tutorial points at, or null when it points
            // at nothing.
            Assert.Equal("_beds0", SpecialTutorialTests.Hint());
            Assert.Contains("_txtTip: Tap the bed to plant.", Player.Show("PopupSpecialTutorial"));
            Tap("HBusinessBed[0]._OnClickBed");
            Assert.Equal("_btnPlant", SpecialTutorialTests.Hint());
            Tap("HBPlantSowItem[0]._btnPlant");
            Player.Wait(1f);
            Assert.Equal("_btnBook", SpecialTutorialTests.Hint());
            Tap("HBusinessPlantHomeUI._btnBook");
            // After the book, the garden's hint chain is finished and no tutorial is left running.
            Assert.False(HSpecialTutorialManager.Instance.IsRunning());
        }
        // With three flowers in stock the shop's hints follow: the way there, then the shop cat, then the shelf.
        using (StartWith(true, () => { PlayerPrefsExt.SetString("BusinessPlant", ThreeFlowers); GrownCats(); }))
        {
            Tap("HCatSceneManager.GotoBusiness", "0");
            Assert.Equal("_btnShop", SpecialTutorialTests.Hint());
            Assert.Contains("_txtTip: Go to the flower shop.", Player.Show("PopupSpecialTutorial"));
            Tap("HBusinessPlantScene._btnShop");
            // No hint shows while the unlock dialog is up.
            Assert.Null(SpecialTutorialTests.Hint());
            // Ten watched videos unlock the shop, the same count the shop test uses.
            for (int i = 0; i < 10; i++) { Tap("HPopupUnlockShopDialog._btnWatch"); Player.Wait(0.2f); }
            Assert.Equal("_btnAdd", SpecialTutorialTests.Hint());
            Tap("HBusinessShopScene._master._btnAdd");
            Assert.Contains("The shop cat is ready to work.", Player.Show("PopupAlert"));
            Tap("PopupAlert.OnClickBtnYes");
            Assert.True(HSpecialTutorialManager.Instance.IsComplete(HSpecialTutorialType.BShop));
            // The shelf tip appears only after a delay, so the wait comes before the check.
            Player.Wait(2.5f);
            Assert.Contains("_txtTip: Put flowers on the shelf.", Player.Show("PopupSpecialTutorial"));
        }
    }

    [Fact]
    public void ShopJobOpensShelvesSellsToGuestsAndBuysFurniture()
    {
        // Shop level 2 (100 exp), where furniture level-ups are offered.
        const string level2 = "{\"plantExp\":0,\"plantLevel\":1,\"shopExp\":100,\"shopLevel\":2}";
        // Online, with three flowers, shop level 2 and the owner cat grown.
        using (StartWith(true, () => { PlayerPrefsExt.SetString("BusinessPlant", ThreeFlowers); PlayerPrefsExt.SetString("Business", level2); GrownCats(); }))
        {
            Tap("HCatSceneManager.GotoBusiness", "0");
            Tap("HBusinessPlantScene._btnShop");
            // Paying with hearts is refused first. The shop then unlocks through videos only.
            Tap("HPopupUnlockShopDialog._btnOK");
            Assert.Contains("Not enough hearts.", Player.Show("PopupFloatingTips"));
            for (int i = 0; i < 10; i++) { Tap("HPopupUnlockShopDialog._btnWatch"); Player.Wait(0.2f); }
            Assert.True(HBusinessShopManager.Instance.states.isUnlocked);
            Assert.Equal(HCatSceneManager.BusinessSceneType.Shop, HCatSceneManager.Instance.businessSceneType);

            Tap("HBusinessShopRack._OnClickRack");
            Assert.Contains("_txtName: Tulip", Player.Show("HPopupBRackUpperShelf"));
            // Shelving carnations moves 10 of the 12 onto the rack, as the two asserts after it
            // check.
            Tap("HBPlantUpperShelfItem[0]._btnUpperShelf");
            Assert.Contains("_txtCount: x10", Player.Show("HBusinessShopRack"));
            Assert.Equal(2, HBusinessPlantManager.Instance.GetPlantState(10001).quantity);

            // Guests come, ask for carnations, pay in hearts; the heart guest pays for a video.
            int hearts = Hearts;
            // Up to 60 rounds of 4 s each, about 240 s of game time. The loop stops once the heart
            // guest's video offer is up and the shop has earned exp beyond the seeded 100. Each
            // round gathers and then taps every guest on screen.
            for (int i = 0; i < 60 && !(((Popup)Player.Find("PopupAdsHeartComfirm")).IsShow && HBusinessManager.Instance.shopExp > 100); i++)
            {
                Player.Wait(4f);
                Tap("HBusinessShopHomeUI._btnGather");
                foreach (var g in Object.FindObjectsOfType<ShopGuest>()) g.OnSelfClick();
            }
            Assert.True(HBusinessManager.Instance.shopExp > 100);
            Assert.True(HBusinessShopManager.Instance.GetRackState(1).plantCount < 10);
            Assert.True(Hearts > hearts);
            // The heart guest offers 300 hearts for a video. The check after the tap allows for
            // extra hearts paid by guests meanwhile.
            Assert.Contains("txtBonusCount: +300", Player.Show("PopupAdsHeartComfirm"));
            hearts = Hearts;
            Tap("PopupAdsHeartComfirm.OnOKButtonClick");
            Player.Wait(0.5f);
            Assert.True(Hearts >= hearts + 300);

            Tap("HBusinessShopHomeUI._btnEquip");
            Assert.Contains("Flower Sign Lv.1", Player.Show("HPopupBShopFurnitureBook"));
            // Book item 4 is furniture 9, the sign. It is equipped as soon as it is bought.
            Tap("HBShopFurnitureBookItem[4].OnClick");
            Assert.Contains("_txtHeartBuy: 200", Player.Show("HPopupBShopFurnitureDetail"));
            hearts = Hearts;
            Tap("HPopupBShopFurnitureDetail._btnBuy");
            Assert.InRange(Hearts, hearts - 200, hearts - 180); // a guest may pay meanwhile
            Assert.True(HBusinessShopManager.Instance.GetFurnitureState(9).isEquiped);
            Tap("HBShopFurnitureBookItem[0].OnClick");
            Tap("HPopupBShopFurnitureDetail._btnLevelUp");
            Assert.Equal(2, HBusinessShopManager.Instance.GetFurnitureState(1).level);
            // Furniture 1's level-up costs about another 200, putting the total near 400 below the
            // count taken before the purchase.
            Assert.InRange(Hearts, hearts - 400, hearts - 380);
            // Adds 300 minus the current hearts, which is negative here, so the count ends at
            // exactly 300.
            HApartmentManager.Instance.IncreaseHeart(300 - Hearts); // fewer than the sign's 400-heart level-up
            Tap("HBShopFurnitureBookItem[4].OnClick");
            Tap("HPopupBShopFurnitureDetail._btnLevelUp");
            // The full object path picks the tip spawned for this refusal, not one shown for a
            // guest.
            Assert.Contains("Not enough hearts.", Player.Show("PopupFloatingTips:PopupFloatingTips(Clone)")); // not a guest's tip
            Assert.Equal(1, HBusinessShopManager.Instance.GetFurnitureState(9).level);

            Tap("HBusinessMaster[1]._btnCat");
            // The feed popup reads the same hunger value the manager returns.
            Assert.Contains("Food " + HBusinessShopManager.Instance.GetHungerPoint() + "/100", Player.Show("HPopupFeedShopCat"));
        }
    }

    [Fact]
    public void ShopCatEatsUpToFullAndOnlyForHearts()
    {
        using (StartWith(false, () => { GrownCats(); PlayerPrefsExt.SetString("BusinessShop", HungryShop); }))
        {
            // The argument "2" opens the shop scene where the shop cat is.
            Tap("HCatSceneManager.GotoBusiness", "2");
            Tap("HBusinessMaster[1]._btnCat");
            Assert.Contains("Food 50/100", Player.Show("HPopupFeedShopCat"));
            int hearts = Hearts; // the grown cat adds a few hearts as time goes by
            Tap("HPopupFeedShopCat._btnFeed1");
            // One feed adds 10 food and costs about 200 hearts.
            Assert.Contains("Food 60/100", Player.Show("HPopupFeedShopCat"));
            Assert.InRange(Hearts, hearts - 200, hearts - 190);
            // With fewer hearts than the price, neither feed is given and nothing is taken.
            hearts = Hearts;
            Tap("HPopupFeedShopCat._btnFeed1");
            Assert.Contains("Not enough hearts.", Player.Show("PopupFloatingTips"));
            // Uses up today's feed videos, so the video feed gives nothing either.
            for (int i = 0; i < 3; i++) HAdShareStateManager.Instance.DoBShopFeed(); // today's videos watched
            Tap("HPopupFeedShopCat._btnClose");
            Tap("HBusinessMaster[1]._btnCat");
            Tap("HPopupFeedShopCat._btnFeed5");
            Assert.Contains("Food 60/100", Player.Show("HPopupFeedShopCat"));
            Assert.InRange(Hearts, hearts, hearts + 10);
            // Feeding straight through the manager fills the cat to 100, the cap.
            HBusinessShopManager.Instance.Feed(5);
            Assert.Equal(100, HBusinessShopManager.Instance.GetHungerPoint());
            Tap("HPopupFeedShopCat._btnFeed1");
            // At 100 a feed is refused as full and costs no hearts.
            Assert.Contains("The shop cat is full.", Player.Show("PopupFloatingTips"));
            Assert.InRange(Hearts, hearts, hearts + 10);
        }
    }

    [Fact]
    public void TheNextGuestIsStillDueAfterARestart()
    {
        using (var run = StartWith(false, () => { GrownCats(); PlayerPrefsExt.SetString("BusinessShop", HungryShop); }))
        {
            Tap("HCatSceneManager.GotoBusiness", "2");
            Player.Wait(3f);
            // Three seconds in the shop is enough for at least one guest to arrive.
            Assert.NotEmpty(Object.FindObjectsOfType<ShopGuest>());
            // A guest has just come: the next is due in the level's 20 s, less the moments the restart took.
            run.Restart();
            // The saved countdown survives the restart, so the next guest is due within the 20 s
            // interval and not reset to zero.
            Assert.InRange(ShopGuestManager.Instance.WaitingTimeForNextGuest, 5f, 20f);
        }
    }

    [Fact]
    public void CatBringUpJobFeedsLevelsAndSendsACatToWork()
    {
        // Max cat level 12 is below the 15 that the second cat asks for.
        using (StartWith(true, () => PlayerPrefsExt.SetInt("MaxLevel", 12)))
        {
            Tap("MenuButton._OnClickBtnCatBringUp");
            Assert.Equal(HCatSceneManager.BusinessSceneType.CatBringUp, HCatSceneManager.Instance.businessSceneType);
            Tap("CatBringUpSceneCatItem[1].OnCatClick");
            Assert.Contains("Reach cat level 15", Player.Show("HPopupCatIllustrated"));
            Tap("HPopupCatIllustrated._openBtn");
            Assert.Contains("Locked", Player.Show("PopupFloatingTips"));

            // A fresh online game starts with 200 hearts.
            Assert.Equal(200, Hearts);
            // The first cat is bought already: its buy menu is hidden with the button.
            Assert.Throws<System.ArgumentException>(() => Tap("CatBringUpSceneCatItem[0].btnBuyCat"));
            Assert.Equal(200, Hearts);
            Tap("CatBringUpSceneCatItem[0].OnCatClick");
            for (int i = 0; i < 6; i++) Tap("CatBringUpSceneCatWorkMenu.btnBringUpByHeart");
            Assert.Contains("No tries left today.", Player.Show("PopupFloatingTips"));
            // The heart feeds spent 80 of the 200 hearts before the daily limit stopped them.
            Assert.Equal(120, Hearts);
            // Three sessions with a short wait between them grow the owner cat fully.
            for (int i = 0; i < 3; i++) { Tap("CatBringUpSceneCatWorkMenu.btnGoBringUp"); Player.Wait(0.2f); }
            Assert.True(CatBringUpManager.Instance.GetOwnerCat().IsGrowUped);

            Tap("CatBringUpSceneCatItem[0].OnCatClick");
            // A second work menu opens after the first, hence the index [1].
            Tap("CatBringUpSceneCatWorkMenu[1].btnGoLevelInfo");
            Assert.Contains("_levelCatTxt: Mochi LV.1", Player.Show("PopupCatLevelUpgrade"));
            // Three speed taps raise the cat from level 1 to level 2.
            for (int i = 0; i < 3; i++) Tap("PopupCatLevelUpgrade._norSpeedLevelBtn");
            Assert.Contains("_levelCatTxt: Mochi LV.2", Player.Show("PopupCatLevelUpgrade"));
        }

        // Work places open at garden level 3.
        const string level3 = "{\"plantExp\":160,\"plantLevel\":3,\"shopExp\":0,\"shopLevel\":1}";
        // Cats 1, 2 and 4 grown, garden level 3, and a carnation entry with no quantity field.
        using (StartWith(false, () => { GrownCats(2, 4); PlayerPrefsExt.SetString("Business", level3); PlayerPrefsExt.SetString("BusinessPlant", "{\"bedVideos\":[],\"beds\":[{\"bedId\":1001,\"level\":1}],\"plants\":[{\"id\":10001,\"level\":1}],\"isSowed\":true}"); }))
        {
            Tap("HCatSceneManager.GotoBusiness", "0");
            Tap("CatWorkPlace.OnClickAddCatBtn");
            Assert.Contains("gardenSkillDes: Planting costs 5% less", Player.Show("PopupCatWorkMenu"));
            // Hiring the first cat gives its 5% discount on planting in the garden.
            Tap("CatChooseItem[0].hireBtn");
            Assert.Contains("Working in the garden", Player.Show("PopupCatWorkMenu"));
            Assert.Equal(5, CatBringUpManager.Instance.GetFeatureValue(HCatSceneManager.BusinessSceneType.Default, CatBringUpSkillType.PlantGoldReduce));
            int hearts = Hearts;
            Tap("HBusinessBed[0]._OnClickBed");
            Tap("HBPlantSowItem[0]._btnPlant");
            Assert.Equal(hearts - 2, Hearts); // 3 hearts less 5%, in whole hearts
            // Reaped once: the bed is empty after it.
            int stock = HBusinessPlantManager.Instance.GetPlantState(10001).quantity;
            // Advances the clock 120 s, enough for the sown carnation to finish.
            TravelTests.Later(120);
            Tap("HBusinessBed[0]._OnClickBed");
            int reaped = HBusinessPlantManager.Instance.GetPlantState(10001).quantity - stock;
            Assert.InRange(reaped, 1, 10);
            // A second tap on the now-empty bed adds nothing to the stock.
            Tap("HBusinessBed[0]._OnClickBed");
            Assert.Equal(stock + reaped, HBusinessPlantManager.Instance.GetPlantState(10001).quantity);
        }
    }

    [Fact]
    public void BusinessRulesLevelsBedsAndSales()
    {
        using (new GameRun())
        {
            var business = HBusinessManager.Instance;
            business.IncPlantExp(160);
            // 160 exp reaches garden level 3, and the progress text counts the total exp, not the
            // exp since the last level.
            Assert.Equal(3, business.plantLevel);
            Assert.Equal("160/300", business.GetPlantExpProgressText());
            business.IncPlantExp(100000);
            // Past the top level, progress reads as full.
            Assert.Equal(1, business.GetPlantExpProgress());
            Assert.True(business.plantExp <= 100000);

            var plants = HBusinessPlantManager.Instance;
            // Bed 1002 costs 5000 coins: refused without them, nothing taken.
            plants.UnlockBed(1002);
            // Without the coins the bed is not created at all.
            Assert.Null(plants.GetBedState(1002));
            // Bed 1004 opens after its third video.
            var bed4 = plants.GetBBedData(1004, 1);
            plants.IncBedVideoTimes(bed4);
            plants.IncBedVideoTimes(bed4);
            Assert.Null(plants.GetBedState(1004));
            plants.IncBedVideoTimes(bed4);
            Assert.NotNull(plants.GetBedState(1004));
            // Unlocking resets the bed's video count to 0.
            Assert.Equal(0, plants.GetBedVideoState(1004).times);

            // A bed level-up speeds up what grows in it by the difference of the two levels only.
            plants.PlantIn(1001, 10001, 1);
            plants.ReapBed(1001);
            plants.PlantIn(1001, 10001, 1);
            var bed = plants.GetBedState(1001);
            Assert.Equal(0, bed.buff);
            plants.BedLevelUp(1001);
            Assert.Equal(2, bed.level);
            Assert.Equal(9, bed.buff); // 10% of the 90 s left
            Assert.Equal(1, bed.buffTimes);

            var shop = HBusinessShopManager.Instance;
            shop.UnlockShop();
            plants.GetPlantState(10001).quantity = 5;
            shop.UpperShelfPlant(1, 10001);
            int stocked = shop.GetRackState(1).plantCount;
            int hearts = Hearts;
            // 10002 is not on the rack, so the whole order is refused. The rack keeps its stock
            // and no hearts are paid.
            shop.SellPlants(new int[,] { { 10001, 1 }, { 10002, 1 } });
            Assert.Equal(stocked, shop.GetRackState(1).plantCount);
            Assert.Equal(hearts, Hearts);
            shop.SellPlants(new int[,] { { 10001, 2 } });
            Assert.Equal(stocked - 2, shop.GetRackState(1).plantCount);
            // Two carnations pay 4 hearts, 2 each.
            Assert.Equal(hearts + 4, Hearts);
            // Replenishing fills the rack up to its capacity from the inventory.
            plants.GetPlantState(10001).quantity = 20;
            // With no plant id, the rack refills with the flower already on it. For example, if
            // stocked were 5, the sale leaves 3, the refill takes 7, and 13 of the 20 remain.
            shop.UpperShelfPlant(1);
            Assert.Equal(10, shop.GetRackState(1).plantCount);
            Assert.Equal(20 - (10 - stocked + 2), plants.GetPlantState(10001).quantity);
        }
    }
}
