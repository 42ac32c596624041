using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What a player does on the merge board: the tutorial's taps, opening boxes, dragging cats onto each other.</summary>
static class Board
{
    public static void Tutorial()
    {
        Player.Tap("PopupStartGame._btnAgree"); Player.Wait(1f);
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
                return true;
            }
        return false;
    }

    /// <summary>Closes what a merge may open: the new-cat popup, the shop tip and the new-stand tip.</summary>
    public static void Dismiss()
    {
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
            Assert.Contains("Welcome", Player.Show("PopupTutorial"));
            Player.Tap("PopupTutorial.ButtonNext"); Player.Wait(1f);
            Assert.Contains("Tap the box", Player.Show("PopupTutorial"));
            Player.Tap("PopupTutorial.ImageClickStep2"); Player.Wait(1f);
            Player.Tap("PopupTutorial.ImageClickStep3"); Player.Wait(0.2f);
            // Dragging while the step's hint is still up moves nothing.
            Player.Press("CatStand_Default_5/CatSit", "CatStand_Default_6/CatSit");
            Assert.Equal(new[] { 0, 0, 0, 0, 1, 1 }, Board.Levels);
            Player.Wait(1f);
            Assert.Contains("Drag a cat", Player.Show("PopupTutorial"));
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
            Player.Wait(PlayerPrefsManager.SpawnTime);
            Assert.Single(Board.Stands, s => Board.BoxOn(s) != null);

            run.Restart();
            Assert.False(((Popup)Player.Find("PopupTutorial")).IsShow);
            Assert.Equal(2, Board.Levels[5]);
            Assert.Single(Board.Stands, s => Board.BoxOn(s) != null);
        }
    }
}
