using UnityEngine;
using Xunit;

public class BusinessTests
{
    // A tap, then a frame, as the player stand-in steps after each typed tap.
    static void Tap(string target, string arg = null) { Player.Tap(target, arg); Player.Wait(Player.Frame); }

    static void EnterGarden()
    {
        Tap("PopupStartGame._btnAgree");
        Player.Wait(1f);
        Tap("HCatSceneManager.GotoBusiness", "0");
        Player.Wait(1f);
    }

    [Fact]
    public void PlantJobSowsReapsSpeedsUpAndUpgradesABed()
    {
        using (var run = new GameRun())
        {
            EnterGarden();
            Assert.Contains("_txtFlag: Garden Lv.2", Player.Show("HBusinessBed[1]"));
            Tap("HBusinessBed._OnClickBed");
            Assert.Contains("_txtName: Carnation Lv.1", Player.Show("HPopupBPlantSow"));
            Tap("HBPlantSowItem._btnPlant");
            Player.Wait(1f);
            Assert.Contains("Ready to harvest", Player.Show("HBusinessBed"));
            Tap("HBusinessBed._OnClickBed");
            int reaped = HBusinessPlantManager.Instance.GetPlantState(10001).quantity;
            Assert.InRange(reaped, 4, 7);

            Tap("HBusinessBed._OnClickBed");
            Tap("HBPlantSowItem._btnPlant");
            Player.Wait(1f);
            Assert.Contains("_txtHeart: 297", Player.Show("HBusinessPlantHomeUI"));
            Tap("HBusinessBed._OnClickBed");
            Assert.Contains("_txtTitle: Carnation is growing", Player.Show("HPopupBPlantAccMature"));
            Tap("HPopupBPlantAccMature.OnClickBtnBuy");
            Tap("HPopupBPlantAccMature._btnBedLevelup");
            Player.Wait(1f);
            Assert.Contains("_txtHeart: 192", Player.Show("HBusinessPlantHomeUI"));
            Assert.Equal(2, HBusinessPlantManager.Instance.GetBedState(1001).level);

            Tap("HBusinessPlantHomeUI._btnBook");
            Assert.Contains("_txtCount: Stock: " + reaped, Player.Show("HPopupBPlantBook").Replace("In stock", "Stock"));
            Tap("HBPlantBookItem[1]._btnUnlock");
            Assert.Contains("Not enough coins.", Player.Show("PopupFloatingTips"));
            Assert.Null(HBusinessPlantManager.Instance.GetPlantState(10002));

            run.Restart();
            Assert.Equal(reaped, HBusinessPlantManager.Instance.GetPlantState(10001).quantity);
        }
    }

    [Fact]
    public void ShopJobUnlocksByVideosShelvesAFlowerAndFeedsTheCat()
    {
        using (var run = new GameRun(online: true))
        {
            Tap("PopupStartGame._btnAgree");
            PlayerPrefsExt.SetString("BusinessPlant", "{\"bedVideos\":[],\"beds\":[{\"bedId\":1001,\"level\":1}],\"plants\":[{\"id\":10001,\"level\":1,\"quantity\":12},{\"id\":10002,\"level\":1,\"quantity\":8},{\"id\":10003,\"level\":1,\"quantity\":5}],\"isSowed\":true}");
            PlayerPrefsExt.Save();
            Player.Wait(0.1f);
            run.Restart();
            Tap("HCatSceneManager.GotoBusiness", "0");
            Player.Wait(1f);
            Tap("HBusinessPlantScene._btnShop");
            Tap("HPopupUnlockShopDialog._btnOK");
            Assert.Contains("Not enough hearts.", Player.Show("PopupFloatingTips"));
            for (int i = 0; i < 10; i++) { Tap("HPopupUnlockShopDialog._btnWatch"); Player.Wait(0.2f); }
            Assert.True(HBusinessShopManager.Instance.states.isUnlocked);
            Assert.Equal(HCatSceneManager.BusinessSceneType.Shop, HCatSceneManager.Instance.businessSceneType);

            Tap("HBusinessShopRack._OnClickRack");
            Assert.Contains("_txtName: Tulip", Player.Show("HPopupBRackUpperShelf"));
            Tap("HBPlantUpperShelfItem._btnUpperShelf");
            Player.Wait(0.5f);
            Assert.Contains("_txtCount: x10", Player.Show("HBusinessShopRack"));
            Assert.Equal(2, HBusinessPlantManager.Instance.GetPlantState(10001).quantity);
        }
    }

    [Fact]
    public void CatBringUpJobShowsALockedCatsConditions()
    {
        using (new GameRun())
        {
            Tap("PopupStartGame._btnAgree");
            Player.Wait(1f);
            Tap("MenuButton._OnClickBtnCatBringUp");
            Player.Wait(1f);
            Assert.Equal(HCatSceneManager.BusinessSceneType.CatBringUp, HCatSceneManager.Instance.businessSceneType);
            Assert.Contains("txtHeart: 300", Player.Show("CatBringUpUI"));
            Tap("CatBringUpSceneCatItem.OnCatClick");
            Assert.Contains("Reach cat level 12", Player.Show("HPopupCatIllustrated"));
            Tap("HPopupCatIllustrated._openBtn");
            Assert.Contains("Locked", Player.Show("PopupFloatingTips"));
            Assert.False(CatBringUpManager.Instance.GetOwnerCat().IsGrowUped);
        }
    }
}
