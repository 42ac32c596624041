/*
 * Tests OrnamentManager: slot-box wins, levels reached from copies, the income ratio per cat, and
 * the ornament book and info popups. The ornament ids 101 and 102 are cat 1's two ornaments, and
 * 201 belongs to cat 2. Slot-box prizes are counted as owned only once the box is closed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class OrnamentTests
{
    static OrnamentManager Ornaments { get { return Singleton<OrnamentManager>.Instance; } }

    /// <summary>
    /// Does what a tap on an ornament box of the board does, once some ornament can still be
    /// upgraded. It then waits two seconds for the spin to settle.
    /// </summary>
    static void OpenSlotBox()
    {
        // What a tap on an ornament box of the board does (Box.OnClick, type 3).
        Assert.True(Ornaments.IsCanUpgradeOrnaments());
        SingletonMono<PopupManager>.Instance.ShowPopupOrnamentSlotBox(null);
        Player.Wait(2f);
    }

    [Fact]
    public void SlotBoxWinsOrnamentsThatTheBookAndInfoShow()
    {
        using (var run = new GameRun(online: true))
        {
            // Agreeing closes the start popup, so later taps reach the page.
            Player.Tap("PopupStartGame._btnAgree");
            OpenSlotBox();
            var first = Player.Show("PopupOrnamentSlotBox");
            Assert.Matches("_txtName: (Red Bow|Star Crown)", first);
            Assert.Contains("_txtContent: Watch a video for one more?", first);
            Player.Tap("PopupOrnamentSlotBox._btnPlay");
            Player.Wait(2f);
            // A newline is appended so that an empty content as the last line of the dump still
            // matches.
            Assert.Contains("_txtContent: \n", Player.Show("PopupOrnamentSlotBox") + "\n");
            // No id is owned yet, because wins are paid only when the box is closed.
            Assert.DoesNotContain(Ornaments.ornamentIds, Ornaments.IsOwned);
            Player.Tap("PopupOrnamentSlotBox._btnClose");
            // The free spin and the video spin each paid one copy, spread across 101 and 102.
            Assert.Equal(2, new[] { 101, 102 }.Sum(id => Ornaments.GetOwnedOrnament(id)?.totalCount ?? 0));
            // Closed, the box pays no more.
            Assert.Throws<System.ArgumentException>(() => Player.Tap("PopupOrnamentSlotBox._btnClose"));
            Assert.Equal(2, new[] { 101, 102 }.Sum(id => Ornaments.GetOwnedOrnament(id)?.totalCount ?? 0));

            Player.Wait(0.1f);
            run.Restart();
            // The copies won before the restart must show in the book, so they were saved.
            Player.Tap("PageClick.ButtonAlbum");
            Player.Tap("PopupPhotoBook._btnOrnamentTag");
            var book = Player.Show("PopupOrnamentBook");
            Assert.Contains("_elements0/_txtNum: 01", book);
            Assert.Matches("_elements0/_txtAttribute: Income \\+\\d+%", book);
            // Cat 2 owns nothing, so its attribute line is empty.
            Assert.Contains("_elements1/_txtAttribute: \n", book);
            // This picks whichever of cat 1's items is owned: item 0 if 101 is owned, otherwise
            // item 1, matching GetCatOrnament(1)[owned] below.
            int owned = Ornaments.IsOwned(101) ? 0 : 1;
            Player.Tap("PopupOrnamentBook._elements.0._items." + owned + ".imgIcon");
            var info = (Popup)Player.Find("PopupOrnamentInfo");
            Assert.True(info.IsShow);
            Assert.Contains("_txtLevel: " + Ornaments.GetOwnedOrnament(Ornaments.GetCatOrnament(1)[owned]).GetLevel(), Player.Show("PopupOrnamentInfo"));
            Player.Tap("PopupOrnamentInfo._btnClose");
            // A cat-2 ornament is not owned: its icon opens nothing.
            Player.Tap("PopupOrnamentBook._elements.1._items.0.imgIcon");
            Assert.False(info.IsShow);
        }
    }

    [Fact]
    public void LevelsProgressAndBonusFollowTheCopiesSpent()
    {
        using (new GameRun())
        {
            // The asserts fit levels reached at 1, 3, 6, 10 and 15 total copies. 7 copies give
            // level 3 with 1 left over, and 6 give level 3 exactly.
            Ornaments.RecevieOrnament(101, 7);
            Assert.Equal(3, Ornaments.GetOwnedOrnament(101).GetLevel());
            Assert.Equal(1, Ornaments.GetOwnedOrnament(101).GetCount());
            Ornaments.RecevieOrnament(102, 6);
            Assert.Equal(3, Ornaments.GetOwnedOrnament(102).GetLevel());
            // 102 has no copies beyond its level, so it cannot upgrade, while 201 is reported
            // upgradable.
            Assert.False(Ornaments.CanUpgrade(102));
            Assert.True(Ornaments.CanUpgrade(201));
            // Level 3 of 20 and level 3 of 50 thousandths.
            Assert.Equal(210, Ornaments.GetRatioByCat(1));
            // Cat 2 has no ornament, so its ratio is 0.
            Assert.Equal(0, Ornaments.GetRatioByCat(2));
            Ornaments.RecevieOrnament(101, 8);
            Assert.Equal(5, Ornaments.GetOwnedOrnament(101).GetLevel());
            Ornaments.RecevieOrnament(101, 3);
            // 101 now holds 15 + 3 = 18 copies and stays at level 5, which the info popup below
            // calls max level.
            Assert.Equal(5, Ornaments.GetOwnedOrnament(101).GetLevel());

            SingletonMono<PopupManager>.Instance.ShowPopupOrnamentInfo(101);
            Assert.Contains("_txtProgress: Max level", Player.Show("PopupOrnamentInfo"));
            Assert.Contains("_txtDesc: Income +10%", Player.Show("PopupOrnamentInfo"));
            Assert.False(Ornaments.IsCanUpgradeOrnaments());
            // With nothing left to upgrade, a random pick yields 0.
            Assert.Equal(0, Ornaments.RandomCanUpgradeOrnament());
        }
    }

    [Fact]
    public void NoExtraSpinIsOfferedWhenTheWinFillsTheLastOrnament()
    {
        using (new GameRun())
        {
            Player.Tap("PopupStartGame._btnAgree");
            // 102 sits at 6 copies and 101 at 14, one short of the 15 for level 5. The one
            // upgradable ornament is then 101, so the win must be Red Bow. Since that win fills
            // it, no video spin is offered.
            Ornaments.RecevieOrnament(102, 6);
            Ornaments.RecevieOrnament(101, 14);
            OpenSlotBox();
            var box = Player.Show("PopupOrnamentSlotBox");
            Assert.Contains("_txtName: Red Bow", box);
            Assert.Contains("_txtContent: \n", box + "\n");
            Player.Tap("PopupOrnamentSlotBox._btnClose");
            // 14 + 1 = 15 copies, paid on close.
            Assert.Equal(15, Ornaments.GetOwnedOrnament(101).totalCount);
            Assert.False(Ornaments.IsCanUpgradeOrnaments());
        }
    }
}
