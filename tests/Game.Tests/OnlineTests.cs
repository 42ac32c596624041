using System;
using UnityEngine;
using Xunit;

/// <summary>The online jobs, played as the Player does against the game server stand-in.</summary>
public class OnlineTests
{
    /// <summary>Agrees to the terms and logs in through the channel prompt the game shows.</summary>
    static void Login()
    {
        Player.Tap("PopupStartGame._btnAgree");
        Player.Wait(1f);
        Assert.Contains("Log in", Player.Show("PopupAlert"));
        Player.Tap("PopupAlert.OnClickBtnYes");
        Player.Wait(1f);
        Assert.False(string.IsNullOrEmpty(PlayerPrefsManager.PlayerID));
    }

    static string Tip() { return Player.Show("PopupFloatingTips"); }

    /// <summary>The guild entry of the chat popup: twice, as the first tap asks the server what guild the player has.</summary>
    static void OpenGuild()
    {
        Player.Tap("GuildUIMenuRoot.btnGuildClick");
        Player.Wait(0.5f);
        Player.Tap("HPopupChat._btnGuildChat");
        Player.Wait(0.5f);
        Player.Tap("HPopupChat._btnGuildChat");
        Player.Wait(0.5f);
    }

    [Fact]
    public void GuildIsFoundedJoinedAuditedAndDissolved()
    {
        using (var server = new GameServer.Server())
        {
            server.Start();
            server.SetSetting("GuildCreateGold", "10");
            using (var owner = new GameRun(server: server))
            using (var member = new GameRun(server: server))
            {
                owner.Restart();
                Login();
                OpenGuild();
                Player.Tap("PopGuildUIList.btnCreateGuild");
                Player.Tap("PopGuildUIList.lbCreateGuildName", "Cats");
                Player.Tap("PopGuildUIList.btnCreateGui");
                Assert.Contains("Not enough coins.", Tip());
                server.SetSetting("GuildCreateGold", "0");
                owner.Restart();
                OpenGuild();
                Player.Tap("PopGuildUIList.btnCreateGuild");
                Player.Tap("PopGuildUIList.lbCreateGuildName", "Cats");
                Player.Tap("PopGuildUIList.lbCreateGuildDes", "We like cats");
                Player.Tap("PopGuildUIList.btnCreateGui");
                Assert.Contains("Name: Cats", Player.Show("PopupAlert"));
                Player.Tap("PopupAlert.OnClickBtnYes");
                Player.Wait(1f);
                Assert.Contains("txtGuildNotice: Notice: We like cats", Player.Show("PopGuildUIMain"));

                member.Restart();
                Login();
                OpenGuild();
                Assert.Contains("lbGuildName: Cats", Player.Show("PopGuildUIList"));
                Player.Tap("PopGuildUIList.btnSearchGuild");
                Player.Tap("PopGuildUIList.InputField", "Dogs");
                Player.Tap("PopGuildUIList.btnSearch");
                Player.Wait(0.5f);
                Assert.Contains("That guild does not exist.", Tip());
                Player.Tap("PopGuildUIList.InputField", "cats");
                Player.Tap("PopGuildUIList.btnSearch");
                Player.Wait(0.5f);
                Player.Tap("PopGuildUIList.btnJoinGuild");
                Player.Wait(0.5f);
                Assert.Throws<ArgumentException>(() => Player.Tap("PopGuildUIList.btnJoinGuild"));

                owner.Restart();
                OpenGuild();
                Player.Tap("PopGuildUIMain.btnGuildManageClick");
                Player.Wait(0.5f);
                Player.Tap("PopGuildAuditItem.btnAgreeClick");
                Player.Wait(1f);
                Player.Tap("PopGuildUIMain.btnEditNoticeClick");
                Player.Tap("PopGuildUINoticeUpdate.inputNotice", "Meet on Sunday");
                Player.Tap("PopGuildUINoticeUpdate.btnUpdateNoticeClick");
                Player.Wait(1f);
                Assert.Contains("Members 2/30", Player.Show("PopGuildUIMain"));

                member.Restart();
                OpenGuild();
                var main = Player.Show("PopGuildUIMain");
                Assert.Contains("Notice: Meet on Sunday", main);
                Assert.Contains("Members 2/30", main);

                owner.Restart();
                OpenGuild();
                Player.Tap("PopGuildUMemeberInfoItem.btnKickClick");
                Player.Tap("PopupAlert.OnClickBtnYes");
                Player.Wait(1f);
                Player.Tap("PopGuildUIMain.btnGuildManageClick");
                Player.Tap("PopGuildUIManager.btnDestoryGuildClick");
                Player.Tap("PopupAlert.OnClickBtnYes");
                Player.Wait(1f);
                OpenGuild();
                Assert.True(((Popup)Player.Find("PopGuildUIList")).IsShow);

                member.Restart();
                Player.Wait(1f);
                Assert.Contains("You were removed from Cats.", Tip());
            }
        }
    }
}
