using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What a player does on the merge board: the tutorial's taps, opening boxes, dragging cats onto each other.</summary>
static class Board
{
    public static void Tutorial()
    {
        Player.Tap("PopupStartGame._btnAgree"); Player.Wait(1f);
        // Online, the channel's login prompt comes up too; the player closes it.
        if (Player.Find("PopupAlert") != null) { Player.Tap("PopupAlert.OnClickBtnNo"); Player.Wait(0.5f); }
        Player.Tap("PopupTutorial.ButtonNext"); Player.Wait(1f);
        Player.Tap("PopupTutorial.ImageClickStep2"); Player.Wait(1f);
        Player.Tap("PopupTutorial.ImageClickStep3"); Player.Wait(1f);
        Player.Press("CatStand_Default_5/CatSit", "CatStand_Default_6/CatSit"); Player.Wait(1f);
        Player.Tap("PopupNewCat.ButtonClose"); Player.Wait(1f);
        Player.Tap("PopupTutorial.ImageClickStep5"); Player.Wait(0.5f);
    }

    public static CatStand[] Stands { get { return CatObjectGroup.Instance.CatStandList.ToArray(); } }
    public static Cat CatOn(CatStand s) { return s.CatSit.childCount > 0 ? s.CatSit.GetChild(0).GetComponent<Cat>() : null; }
    public static Box BoxOn(CatStand s) { return s.BoxSit.childCount > 0 ? s.BoxSit.GetChild(0).GetComponent<Box>() : null; }
    public static int[] Levels { get { return Stands.Select(s => CatOn(s)?.Level ?? 0).ToArray(); } }

    public static void OpenBoxes()
    {
        foreach (var s in Stands.Where(s => BoxOn(s) != null))
        {
            Player.Press(s.name + "/BoxSit");
            if (PopupManager.Instance.IsPopupShown("PopupSlotBoxScript")) { Player.Wait(2f); Player.Tap("PopupManager.PopupSlotBoxScript._btnReceive"); }
            if (PopupManager.Instance.IsPopupShown("_popupOrnamentSlotBoxScript")) { Player.Wait(2f); Player.Tap("PopupOrnamentSlotBox._btnClose"); }
        }
        Player.Wait(0.5f);
    }

    /// <summary>Drags a cat onto another of the same level; false when no two are equal.</summary>
    public static bool MergeOnce()
    {
        var cats = Stands.Where(s => CatOn(s) != null).OrderBy(s => CatOn(s).Level).ToArray();
        for (int i = 0; i + 1 < cats.Length; i++)
            if (CatOn(cats[i]).Level == CatOn(cats[i + 1]).Level)
            {
                Player.Press(cats[i].name + "/CatSit", cats[i + 1].name + "/CatSit");
                Player.Wait(1f);
                Dismiss();
                return Board.Levels.Count(l => l > 0) < cats.Length;
            }
        return false;
    }

    /// <summary>Closes what a merge or a video may open: the new-cat popup, the shop tip, the new-stand tip, the red-bag score.</summary>
    public static void Dismiss()
    {
        if (PopupManager.Instance.IsHPopupShown("UIRedBagScore")) Player.Tap("UIRedBagScore.btnClose");
        if (PopupManager.Instance.IsPopupShown("Popup2XMoneyActiveScript")) Player.Tap("PopupManager.Popup2XMoneyActiveScript._btnOk");
        if (PopupNewCat.Instance.IsShow) Player.Tap("PopupNewCat.ButtonClose");
        if (PopupManager.Instance.IsPopupShown("PopupShopTipsScript")) Player.Tap("PopupManager.PopupShopTipsScript.ButtonShop");
        if (PopupShop.Instance.IsShow) Player.Tap("PopupShop.ButtonClose");
        if (PopupManager.Instance.IsPopupShown("PopupNewLandScript")) Player.Tap("PopupManager.PopupNewLandScript._btnOk");
        Player.Wait(0.5f);
    }

    /// <summary>Plays until a cat of the given level has been merged: waits for boxes, opens them, merges.</summary>
    public static void GrowTo(int maxLevel)
    {
        while (PlayerPrefsManager.MaxLevel < maxLevel)
        {
            Player.Wait(PlayerPrefsManager.SpawnTime * 2f);
            OpenBoxes();
            while (MergeOnce()) { }
        }
    }
}

public class BoardTests
{
    [Fact]
    public void TutorialOpensTwoBoxesMergesTheirCatsAndStartsTheBoard()
    {
        using (var run = new GameRun(online: true))
        {
            Player.Tap("PopupStartGame._btnAgree"); Player.Wait(1f);
            Player.Tap("PopupAlert.OnClickBtnNo"); Player.Wait(0.5f);
            Assert.Contains("Welcome", Player.Show("PopupTutorial"));
            Player.Tap("PopupTutorial.ButtonNext"); Player.Wait(1f);
            Assert.Contains("Tap the box", Player.Show("PopupTutorial"));
            // The tutorial hides the board's upgrade and spawn buttons until its last step.
            Assert.Throws<System.ArgumentException>(() => Player.Tap("PageClick.ButtonUpgrade"));
            Player.Tap("PopupTutorial.ImageClickStep2"); Player.Wait(1f);
            Player.Tap("PopupTutorial.ImageClickStep3"); Player.Wait(0.2f);
            // Dragging while the step's hint is still up moves nothing.
            Player.Press("CatStand_Default_5/CatSit", "CatStand_Default_6/CatSit");
            Assert.Equal(new[] { 0, 0, 0, 0, 1, 1 }, Board.Levels);
            Player.Wait(1f);
            Assert.Contains("Drag a cat", Player.Show("PopupTutorial"));
            // The new-cat popup is not up yet: its close skips nothing.
            Assert.Throws<System.ArgumentException>(() => Player.Tap("PopupNewCat.ButtonClose"));
            Player.Press("CatStand_Default_5/CatSit", "CatStand_Default_6/CatSit"); Player.Wait(1f);
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 2 }, Board.Levels);
            Assert.True(PopupNewCat.Instance.IsShow);
            Player.Tap("PopupNewCat.ButtonClose"); Player.Wait(1f);
            Assert.Contains("make a new box", Player.Show("PopupTutorial"));
            float timer = SpawnBox.Instance.SpawnTimer;
            Player.Tap("PopupTutorial.ImageClickStep5");
            Assert.Equal(timer - 1f, SpawnBox.Instance.SpawnTimer, 1);

            Assert.True(HSpecialTutorialManager.Instance.IsComplete(HSpecialTutorialType.Board));
            Assert.False(((Popup)Player.Find("PopupTutorial")).IsShow);
            Player.Tap("PageClick.ButtonUpgrade");
            Assert.True(PopupManager.Instance.IsPopupShown("PopupUpgradeBoxScript"));
            Player.Tap("PopupUpgradeBox.ButtonClose");
            Player.Wait(PlayerPrefsManager.SpawnTime);
            Assert.Single(Board.Stands, s => Board.BoxOn(s) != null);

            run.Restart();
            Assert.False(((Popup)Player.Find("PopupTutorial")).IsShow);
            Assert.Equal(2, Board.Levels[5]);
            Assert.Single(Board.Stands, s => Board.BoxOn(s) != null);
        }
    }

    [Fact]
    public void BoxesSpawnAndOpenIntoCatsThatMergeEarnAndLevelUp()
    {
        using (var run = new GameRun(online: true))
        {
            Board.Tutorial();
            float timer = SpawnBox.Instance.SpawnTimer;
            Player.Tap("SpawnBox.ButtonSpawnBox");
            Assert.Equal(timer - 1f, SpawnBox.Instance.SpawnTimer, 1);
            Player.Wait(PlayerPrefsManager.SpawnTime * 5f);
            Assert.Equal(5, Board.Stands.Count(s => Board.BoxOn(s) != null));
            Assert.Contains("TextSpawnTimer: " + PlayerPrefsManager.SpawnTime, Player.Show("SpawnBox"));
            // A full board stops the countdown; a tap on the spawn button then counts for nothing.
            Player.Tap("SpawnBox.ButtonSpawnBox");
            Assert.Equal(PlayerPrefsManager.SpawnTime, SpawnBox.Instance.SpawnTimer, 1);

            Board.OpenBoxes();
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 2 }, Board.Levels);
            float money = GameInfo.Instance.Money;
            Player.Wait(3.1f);
            Assert.Equal(money + 3f * (5 * 2f + 4.4f), GameInfo.Instance.Money, 1);
            Assert.Contains("TextMoneyEarn: 14.40", Player.Show("GameInfo"));

            // A cat dropped on one of another level trades places with it.
            Player.Press("CatStand_Default_1/CatSit", "CatStand_Default_6/CatSit");
            Assert.Equal(new[] { 2, 1, 1, 1, 1, 1 }, Board.Levels);
            Player.Press("CatStand_Default_2/CatSit", "CatStand_Default_3/CatSit");
            Player.Press("CatStand_Default_4/CatSit", "CatStand_Default_5/CatSit");
            Player.Wait(1f);
            Assert.Equal(new[] { 2, 0, 2, 0, 2, 1 }, Board.Levels);
            Assert.Contains("TextExpLeft: 3", Player.Show("GameInfo"));

            Player.Press("CatStand_Default_1/CatSit", "CatStand_Default_3/CatSit"); Player.Wait(1f);
            Assert.Equal(3, PlayerPrefsManager.MaxLevel);
            Assert.Contains("TextName: Calico", Player.Show("PopupNewCat"));
            // The crit score: the tutorial's close ended the hand guide, so the press plays a video.
            Player.Tap("PopupNewCat.btnCritScore"); Player.Wait(1f);
            Assert.False(PopupNewCat.Instance.IsShow);
            Assert.Contains("积分", Player.Show("UICritScore"));
            Player.Tap("UICritScore.btnClose"); Player.Wait(0.5f);

            // Exp: 1 for each level-1 merge, 2 for the level-2 one; at 20 the player reaches level 2 and a stand.
            Assert.Contains("TextExpLeft: 5", Player.Show("GameInfo"));
            Board.GrowTo(5);
            Assert.Contains("TextLevel: LV2", Player.Show("GameInfo"));
            Assert.Equal(7, Board.Stands.Length);
            Assert.NotNull(Player.FindPath("CatStand_Level_2/CatSit"));

            var levels = Board.Levels;
            run.Restart();
            Assert.Equal(levels, Board.Levels);
        }
    }

    [Fact]
    public void TheTopCatWaitsForTheShopLevelItsTipNames()
    {
        using (var run = new GameRun())
        {
            Player.Tap("PopupStartGame._btnAgree");
            HSpecialTutorialManager.Instance.Complete(HSpecialTutorialType.Board);
            PlayerPrefsManager.MaxLevel = 49;
            PlayerPrefsManager.StandState = new System.Collections.Generic.List<PlayerPrefsManager.StandStateStruct> { new(2, 0, 49), new(2, 0, 49) };
            // Shop level 5 with the garden still at level 1.
            PlayerPrefsExt.SetString("Business", "{\"plantExp\":0,\"plantLevel\":1,\"shopExp\":0,\"shopLevel\":5}");
            Player.Wait(0.1f);
            run.Restart();
            Player.Press(Board.Stands[0].name + "/CatSit", Board.Stands[1].name + "/CatSit");
            Player.Wait(1f);
            Assert.Equal(50, PlayerPrefsManager.MaxLevel);
            Assert.Contains("TextName: King Cat", Player.Show("PopupNewCat"));
        }
    }
}
