/*
 * Plays the game's online features against a GameServer.Server: guilds, weekly ranking, friend
 * chat, profile changes, red-packet points, server settings and saves, and the tips shown when
 * requests fail. Every step goes through Tap, which waits one frame after each tap, and results
 * are read from Tip, Player.Show and the manager singletons. Login must come first on a fresh run
 * whose server asks for login, and OpenGuild starts from the main screen. Two GameRuns on one
 * server stand for two devices, and calling Restart on one is how the test moves between them.
 * Garbled gives a local listener whose answers the client can't decrypt, for the error paths.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The online jobs, played as the Player does against the game server stand-in.</summary>
public class OnlineTests
{
    /// <summary>Agrees to the terms and logs in through the channel prompt the game shows.</summary>
    static void Login()
    {
        // After the terms, the game asks to log in through PopupAlert; saying yes gives the player
        // an id.
        Tap("PopupStartGame._btnAgree");
        Player.Wait(1f);
        Assert.Contains("Log in", Player.Show("PopupAlert"));
        Tap("PopupAlert.OnClickBtnYes");
        Player.Wait(1f);
        Assert.False(string.IsNullOrEmpty(PlayerPrefsManager.PlayerID));
    }

    /// <summary>A tap, then a frame, as the Player does.</summary>
    static void Tap(string target, string arg = null)
    {
        Player.Tap(target, arg);
        Player.Wait(Player.Frame);
    }

    static string Tip() { return Player.Show("PopupFloatingTips"); }

    /// <summary>The guild entry of the chat popup: twice, as the first tap asks the server what guild the player has.</summary>
    static void OpenGuild()
    {
        Tap("GuildUIMenuRoot.btnGuildClick");
        Player.Wait(0.5f);
        Tap("HPopupChat._btnGuildChat");
        Player.Wait(0.5f);
        Tap("HPopupChat._btnGuildChat");
        Player.Wait(0.5f);
    }

    [Fact]
    public void GuildIsFoundedJoinedAuditedAndDissolved()
    {
        using (var server = new GameServer.Server())
        {
            server.Start();
            // Founding is priced at 10 coins here so the first try is refused with the coins tip.
            server.SetSetting("GuildCreateGold", "10");
            using (var owner = new GameRun(server: server))
            using (var member = new GameRun(server: server))
            {
                // Two runs share the server as two devices; Restart on one is how the test moves
                // the Player to it.
                owner.Restart();
                Login();
                OpenGuild();
                Tap("PopGuildUIList.btnCreateGuild");
                Tap("PopGuildUIList.lbCreateGuildName", "Cats");
                Tap("PopGuildUIList.btnCreateGui");
                Assert.Contains("Not enough coins.", Tip());
                // Made free, the guild is founded after the owner relaunches, and the alert shows
                // the name to confirm.
                server.SetSetting("GuildCreateGold", "0");
                owner.Restart();
                OpenGuild();
                Tap("PopGuildUIList.btnCreateGuild");
                Tap("PopGuildUIList.lbCreateGuildName", "Cats");
                Tap("PopGuildUIList.lbCreateGuildDes", "We like cats");
                Tap("PopGuildUIList.btnCreateGui");
                Assert.Contains("Name: Cats", Player.Show("PopupAlert"));
                Tap("PopupAlert.OnClickBtnYes");
                Player.Wait(1f);
                // The description typed at founding becomes the guild's notice.
                Assert.Contains("txtGuildNotice: Notice: We like cats", Player.Show("PopGuildUIMain"));
                Tap("PopGuildUIMain.btnGuildChatClick");
                Player.Wait(0.5f);
                Tap("HPopupGuildChat._txtInput", "Hello all");
                Tap("HPopupGuildChat._btnSend");
                // Six seconds after sending, the message is listed and the send button still
                // counts down 3S, so a second send is refused until four more seconds pass.
                Player.Wait(6f);
                var chat = Player.Show("HPopupGuildChat");
                Assert.Contains("txtMsg: Hello all", chat);
                Assert.Contains("_txtSend: 3S", chat);
                Tap("HPopupGuildChat._txtInput", "Again");
                Assert.Throws<ArgumentException>(() => Tap("HPopupGuildChat._btnSend"));
                Player.Wait(4f);
                Tap("HPopupGuildChat._btnSend");
                Tap("HPopupGuildChat._btnClose");

                member.Restart();
                Login();
                OpenGuild();
                Assert.Contains("lbGuildName: Cats", Player.Show("PopGuildUIList"));
                // Shown again, the list sends one request a tap.
                Tap("PopGuildUIList.btnGuiListClose");
                Tap("HPopupChat._btnGuildChat");
                Player.Wait(0.5f);
                // A search for Dogs finds nothing; the lower-case cats still finds Cats, whose
                // join button applies once and is then gone.
                Tap("PopGuildUIList.btnSearchGuild");
                Tap("PopGuildUIList.InputField", "Dogs");
                Tap("PopGuildUIList.btnSearch");
                Player.Wait(0.5f);
                Assert.Contains("That guild does not exist.", Tip());
                Tap("PopGuildUIList.InputField", "cats");
                Tap("PopGuildUIList.btnSearch");
                Player.Wait(0.5f);
                Tap("PopGuildUIList.btnJoinGuild");
                Player.Wait(0.5f);
                Assert.DoesNotContain("already applied", Tip());
                Assert.Throws<ArgumentException>(() => Tap("PopGuildUIList.btnJoinGuild"));

                // The owner agrees to the application and changes the notice, after which the
                // guild counts 2 of 30 members.
                owner.Restart();
                OpenGuild();
                Tap("PopGuildUIMain.btnGuildManageClick");
                Player.Wait(0.5f);
                Tap("PopGuildAuditItem.btnAgreeClick");
                Player.Wait(1f);
                Tap("PopGuildUIMain.btnEditNoticeClick");
                Tap("PopGuildUINoticeUpdate.inputNotice", "Meet on Sunday");
                Tap("PopGuildUINoticeUpdate.btnUpdateNoticeClick");
                Player.Wait(1f);
                Assert.Contains("Members 2/30", Player.Show("PopGuildUIMain"));

                // The member now sees the new notice and, in chat, the owner's later message Again
                // and the joined line.
                member.Restart();
                OpenGuild();
                var main = Player.Show("PopGuildUIMain");
                Assert.Contains("Notice: Meet on Sunday", main);
                Assert.Contains("Members 2/30", main);
                Tap("PopGuildUIMain.btnGuildChatClick");
                Player.Wait(0.5f);
                chat = Player.Show("HPopupGuildChat");
                Assert.Contains("txtMsg: Again", chat);
                Assert.Contains("joined the guild.", chat);
                Tap("HPopupGuildChat._btnClose");

                // The owner kicks the member, then dissolves the guild, after which the guild
                // entry shows the list popup again.
                owner.Restart();
                OpenGuild();
                Tap("PopGuildUMemeberInfoItem.btnKickClick");
                Tap("PopupAlert.OnClickBtnYes");
                Player.Wait(1f);
                Tap("PopGuildUIMain.btnGuildManageClick");
                Tap("PopGuildUIManager.btnDestoryGuildClick");
                Tap("PopupAlert.OnClickBtnYes");
                Player.Wait(1f);
                OpenGuild();
                Assert.True(((Popup)Player.Find("PopGuildUIList")).IsShow);

                // Relaunched, the member is told of the removal by a tip.
                member.Restart();
                Player.Wait(1f);
                Assert.Contains("You were removed from Cats.", Tip());
            }
        }
    }

    [Fact]
    public void WeeklyScoreRanksThePlayerAndLastWeekPaysHearts()
    {
        using (var run = new GameRun(online: true))
        {
            Login();
            // The rank button is not there until the business shop is unlocked, as the thrown
            // ArgumentException shows.
            Assert.Throws<ArgumentException>(() => Tap("HApartmentMenuButton._btnRank"));
            Singleton<HRankManager>.Instance.UpdateCurWeekCash(500);
            Singleton<HBusinessShopManager>.Instance.UnlockShop();
            // A frame, as a player takes, for the sales upload to reach the server before the list is asked.
            Player.Wait(Player.Frame);
            Tap("HApartmentMenuButton._btnRank");
            Player.Wait(1f);
            var rank = Player.Show("UIRank");
            // A 500 sales week alone on the server ranks first, and a player with no guild shows
            // Not ranked for the guild.
            Assert.Contains("txtMyRank: 1", rank);
            Assert.Contains("txtMyCash: 500", rank);
            Assert.Contains("txtGuildRank: Not ranked", rank);
            Tap("UIRank.btnTips");
            var tips = Player.Show("UIRank");
            // The reward table pairs 500 hearts with rank 1 and 10 with ranks past 100; no box is
            // there to open in the week being played.
            Assert.Contains("tips/items0/BG/HeartValue: 500\nPopupRank(Clone)/MainGroup/tips/items0/BgRank/LbRank: 1\n", tips);
            Assert.Contains("tips/items6/BG/HeartValue: 10\nPopupRank(Clone)/MainGroup/tips/items6/BgRank/LbRank: 101+", tips);
            Assert.Throws<ArgumentException>(() => Tap("UIRank.imgBox"));

            // Quit, one frame, then the server clock moved seven days, 7 * 86400 seconds, before
            // relaunching, so the 500 becomes last week's score.
            Player.Quit();
            PlayerLoop.Step(Player.Frame);
            run.Server.ClockOffsetSeconds = 7 * 86400;
            run.Launch();
            Tap("HApartmentMenuButton._btnRank");
            Player.Wait(1f);
            // In the new week nothing is ranked yet; the box pays last week's rank 1 reward, 500
            // hearts, the advertisement button another 500, and then the box is gone.
            Assert.Contains("txtMyRank: Not ranked", Player.Show("UIRank"));
            long hearts = Singleton<HApartmentManager>.Instance.heart;
            Tap("UIRank.imgBox");
            Assert.Equal(hearts + 500, Singleton<HApartmentManager>.Instance.heart);
            Tap("UIRank.btnAdvertisement");
            Player.Wait(1f);
            Assert.Equal(hearts + 1000, Singleton<HApartmentManager>.Instance.heart);
            Assert.Throws<ArgumentException>(() => Tap("UIRank.imgBox"));

            // Only title 1 can be taken; taking it stores a non-zero rankTitle1 and removes its
            // button.
            Tap("UIRank.btnTitle");
            Player.Wait(1f);
            Assert.Throws<ArgumentException>(() => Tap("UIRankTitle.btnTitle2"));
            Tap("UIRankTitle.btnTitle1");
            Assert.NotEqual(0, PlayerPrefsExt.GetInt("rankTitle1"));
            Assert.Throws<ArgumentException>(() => Tap("UIRankTitle.btnTitle1"));
        }
    }

    [Fact]
    public void FriendChatPostsLikesAndReplies()
    {
        using (var run = new GameRun(online: true))
        {
            Login();
            Tap("GuildUIMenuRoot.btnGuildClick");
            Player.Wait(0.5f);
            Tap("HPopupChat._btnSendFriend");
            // Sending with nothing typed is refused with the empty-content tip.
            Assert.Contains("内容不能为空", Tip());
            foreach (var text in new[] { "Anyone selling a gold cat?", "My garden is full of flowers" })
            {
                // Each post opens the input with _btnAddChat before typing and sending.
                Tap("HPopupChat._btnAddChat");
                Tap("HPopupChat._txtInputFriend", text);
                Tap("HPopupChat._btnSendFriend");
                Player.Wait(0.5f);
            }
            var feed = Player.Show("HPopupChat");
            // Feed entries are numbered from 1 in Player.Show, with the later post at 2; Cat Lover
            // is the default nickname the profile test also sees.
            Assert.Contains("2/txtMsg: My garden is full of flowers", feed);
            Assert.Contains("1/txtName: Cat Lover", feed);

            // A second like on the same post is refused with the already-liked tip.
            Tap("HPopupChatItem._btnDotMsg");
            Player.Wait(0.5f);
            Tap("HPopupChatItem._btnDotMsg");
            Assert.Contains("您已点赞过", Tip());
            // The reply and the like land on entry 1 only, which entry 2's zero like count
            // confirms.
            Tap("HPopupChatItem._btnRevertMsg");
            Tap("HPopupChat._txtInputFriend", "Nice garden");
            Tap("HPopupChat._btnSendFriend");
            Player.Wait(0.5f);
            feed = Player.Show("HPopupChat");
            Assert.Contains("1/_txtDotMsgCount: 1", feed);
            Assert.Contains("1/_txtRevertMsgCount: 1", feed);
            Assert.Contains("2/_txtDotMsgCount: 0", feed);
            // More replies opens the reply list, which shows the reply text.
            Tap("HPopupChatItem._btnMoreRevert");
            Player.Wait(0.5f);
            Assert.Contains("txtMsg: Nice garden", Player.Show("HPopupChatRevert"));
        }
    }

    [Fact]
    public void ProfileNicknameAndAvatarAreChangedAndKept()
    {
        using (var run = new GameRun(online: true))
        {
            Login();
            Tap("HUserProfileButton._btnProfile");
            Player.Wait(0.5f);
            var profile = Player.Show("HPopupUserProfile");
            // A new account shows the default name at level 1, no guild and the first medal.
            Assert.Contains("_txtNickName: Cat Lover Lv.1", profile);
            Assert.Contains("_txtID: " + PlayerPrefsManager.PlayerID, profile);
            Assert.Contains("_txtGuildName: None", profile);
            Assert.Contains("_txtMedal: Cat Trainee", profile);
            Tap("HPopupUserProfile._btnModifyNickName");
            // OK with the name unchanged is refused at once, with no wait for the server.
            Tap("HPopupModifyNickName._btnOK");
            Assert.Contains("That is already your name.", Tip());
            // The name is 34 characters, over the 20 allowed, so the change is refused with the
            // length tip.
            Tap("HPopupModifyNickName._txtNickName", "A name far too long for the server");
            Tap("HPopupModifyNickName._btnOK");
            Player.Wait(0.5f);
            Assert.Contains("A nickname needs 1 to 20 characters.", Tip());
            Tap("HPopupModifyNickName._txtNickName", "Whiskers");
            Tap("HPopupModifyNickName._btnOK");
            Player.Wait(0.5f);
            Assert.Contains("Name changed.", Tip());
            // Avatar 44 (one per cat sprite, from 1) is locked until a cat of level 44 is reached.
            Tap("HUserProfileButton._btnProfile");
            Tap("HPopupUserProfile._btnModifyAvatar");
            Tap("HProfileSelectAvatarItem[43].OnClickItem");
            Tap("HPopupModifyAvatar._btnOK");
            Player.Wait(0.5f);
            // Below that level OK leaves avatar 1 in place; with MaxLevel 44 the same choice is
            // taken.
            Assert.Equal(1, Singleton<HUserProfileManager>.Instance.profile.avatar);
            PlayerPrefsManager.MaxLevel = 44;
            Tap("HUserProfileButton._btnProfile");
            Tap("HPopupUserProfile._btnModifyAvatar");
            Tap("HProfileSelectAvatarItem[43].OnClickItem");
            Tap("HPopupModifyAvatar._btnOK");
            Player.Wait(0.5f);
            Assert.Contains("Avatar changed.", Tip());
            Assert.Equal(44, Singleton<HUserProfileManager>.Instance.profile.avatar);

            // After a restart the new name shows on the button and in the profile, and the
            // nickname button is no longer there to tap after the change.
            run.Restart();
            Assert.Contains("_txtNickName: Whiskers", Player.Show("HUserProfileButton"));
            Tap("HUserProfileButton._btnProfile");
            Assert.Contains("_txtNickName: Whiskers Lv.", Player.Show("HPopupUserProfile"));
            Assert.Throws<ArgumentException>(() => Tap("HPopupUserProfile._btnModifyNickName"));
        }
    }

    [Fact]
    public void RedPacketPointsAreEarnedExchangedAndWithdrawn()
    {
        using (var run = new GameRun(online: true))
        {
            Login();
            Tap("MenuButton.btnRedBagYuButton");
            Player.Wait(0.5f);
            // The red-bag panel's score button, then the score panel's, leave between 1 and 100
            // points.
            Tap("UIRedBagYu.btnGetScore");
            Player.Wait(1f);
            Tap("UIRedBagScore.btnGetScore");
            Player.Wait(2f);
            Tap("MenuButton._btnConversion");
            Player.Wait(0.5f);
            int score = Singleton<NetEarnedMgr>.Instance.netEarnedData.score;
            Assert.InRange(score, 1, 100);
            Assert.Contains("txtScore: " + score, Player.Show("UINetEarned"));
            // Too few points to exchange, and no WeChat bound to withdraw to, each give their tip.
            Tap("UINetEarnedItem.btnExchange");
            Assert.Contains("积分不足", Tip());
            Tap("UINetEarned.btnOpenTixianUI");
            Assert.Contains("请先绑定微信", Tip());

            // 600 points from CommintAdScore are enough to exchange for 0.3 in money.
            Singleton<NetEarnedMgr>.Instance.CommintAdScore(600);
            Player.Wait(0.5f);
            Tap("UINetEarnedItem.btnExchange");
            Player.Wait(0.5f);
            Assert.Contains("txtMoney: 0.3", Player.Show("UINetEarned"));
            // Binding shows the Guest nickname; the withdrawal then pays the full 0.3 and leaves
            // 0, so a second try is refused with the balance-below-0.3 tip.
            Tap("UINetEarned.btnBindWX");
            Player.Wait(0.5f);
            Assert.Contains("txtWXNick: Guest", Player.Show("UINetEarned"));
            Tap("UINetEarned.btnOpenTixianUI");
            Tap("UINetEarned.btnTixianToWeixin");
            Player.Wait(0.5f);
            var shown = Player.Show("UINetEarned");
            Assert.Contains("txtTixianSuccessMoney: ¥ 0.3", shown);
            Assert.Contains("txtMoney: 0", shown);
            Tap("UINetEarned.btnOpenTixianUI");
            Assert.Contains("余额不足0.3元", Tip());

            // A new launch knows the points only from the server, asked for when the panel opens.
            run.Restart();
            Tap("MenuButton._btnConversion");
            Player.Wait(0.5f);
            Assert.Contains("txtScore: " + score, Player.Show("UINetEarned"));
        }
    }

    [Fact]
    public void ServerSettingsTimeTablesAndSavesReachTheGame()
    {
        using (var server = new GameServer.Server())
        {
            server.Start();
            // Login is switched off and the server clock set 2 days, 172800 seconds, ahead; the
            // notice list and the localization, with the guild-closed text replaced, are put on
            // the server before the game's first launch.
            server.SetSetting("login_enable", "0");
            server.ClockOffsetSeconds = 2 * 86400;
            var texts = System.IO.File.ReadAllText(System.IO.Path.Combine(Resources.Folder, "Table", "HLocalizationCN.json"));
            server.PutConfig("NoticeData.json", "{\"version\":3,\"all\":[{\"date\":\"2026-12-01\",\"url\":\"a\"},{\"date\":\"2026-12-08\",\"url\":\"b\"}]}");
            server.PutConfig("HLocalizationCN.json", texts.Replace("Guilds are not available right now.", "The guild hall is closed."));
            using (var run = new GameRun(server: server))
            {
                Tap("PopupStartGame._btnAgree");
                Player.Wait(1f);
                // With login off, no login alert opens.
                Assert.Null(Player.Find("PopupAlert"));
                // Now() is compared with UTC plus 8 hours, so the 48 hours of offset show as a
                // drift of 47.9 to 48.1 hours, the margin covering run time.
                var drift = Singleton<UnbiasedTime>.Instance.Now() - DateTime.UtcNow.AddHours(8);
                Assert.InRange(drift.TotalHours, 47.9, 48.1);
                Tap("GuildUIMenuRoot.btnGuildClick");
                Player.Wait(0.5f);
                Tap("HPopupChat._btnGuildChat");
                // The first launch may read its texts before the server's are downloaded; later launches read them from the cache (below).
                Assert.Contains(HLocalizationManager.Localize("strGuildDisableTip"), Tip());

                // With login back on, the relaunch asks to log in again.
                server.SetSetting("login_enable", "1");
                run.Restart();
                Assert.Contains("Log in", Player.Show("PopupAlert"));
                Tap("PopupAlert.OnClickBtnYes");
                Player.Wait(1f);
                // CatCondoVersion reads 0 in the session that logged in and 2 after the next
                // launch.
                Assert.Equal(0, PlayerPrefs.GetInt("CatCondoVersion"));
                // With guilds off, the guild chat tip comes from the server's texts, read from the
                // cache on this launch.
                server.SetSetting("GuildEnable", "0");
                run.Restart();
                Assert.Equal(2, PlayerPrefs.GetInt("CatCondoVersion"));
                Tap("GuildUIMenuRoot.btnGuildClick");
                Player.Wait(0.5f);
                Tap("HPopupChat._btnGuildChat");
                Assert.Contains("The guild hall is closed.", Tip());
                // The notice list is the one put on the server; its tip stays on until
                // RecordTipVersion is called.
                Assert.Equal("2026-12-08", Singleton<HNoticeManager>.Instance.all[1].date);
                Assert.True(Singleton<HNoticeManager>.Instance.isTipEnable);
                Singleton<HNoticeManager>.Instance.RecordTipVersion();
                Assert.False(Singleton<HNoticeManager>.Instance.isTipEnable);

                // A second device that holds only the account id: its first session plays the server's save.
                Singleton<HApartmentManager>.Instance.IncreaseHeart(4710);
                run.Restart();
                // The second device's PlayerPrefs file holds one string, CatCondoData, whose key
                // and value lists carry only PlayerID; it is written into the run's folder before
                // launch.
                var device = Newtonsoft.Json.JsonConvert.SerializeObject(new { strings = new { CatCondoData = "{\"_sks\":[\"PlayerID\"],\"_svs\":[\"" + PlayerPrefsManager.PlayerID + "\"]}" } });
                using (new GameRun(server: server, before: dir => System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "PlayerPrefs.json"), device)))
                    Assert.Contains("_txtHeart: 5010", Player.Show("HApartmentHomeUI"));
            }
        }
    }

    /// <summary>A server that answers every request with text that is not the client's encryption.</summary>
    static System.Net.HttpListener Garbled(out string url)
    {
        // A random port from 20000 to 59999 on the loopback address, as Next's upper bound is
        // exclusive.
        int port = new System.Random().Next(20000, 60000);
        url = "http://127.0.0.1:" + port;
        var listener = new System.Net.HttpListener();
        listener.Prefixes.Add(url + "/");
        listener.Start();
        // A background loop answers each request with the same plain text bytes until the listener
        // stops; GetContext then throws and the loop returns.
        System.Threading.Tasks.Task.Run(() =>
        {
            while (listener.IsListening)
            {
                try
                {
                    var c = listener.GetContext();
                    var bytes = System.Text.Encoding.UTF8.GetBytes("not encrypted");
                    c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    c.Response.Close();
                }
                catch (Exception) { return; }
            }
        });
        // Returned started; the caller disposes it, which stops the loop.
        return listener;
    }

    [Fact]
    public void ClientErrorsShowTheirTips()
    {
        using (var run = new GameRun(online: true))
        {
            Login();
            string url;
            using (var garbled = Garbled(out url))
            {
                // GAME_SERVER points the client at the garbled listener, so the name change gets
                // an answer it can't read and the nickname stays Cat Lover.
                Environment.SetEnvironmentVariable("GAME_SERVER", url);
                Tap("HUserProfileButton._btnProfile");
                Tap("HPopupUserProfile._btnModifyNickName");
                Tap("HPopupModifyNickName._txtNickName", "Whiskers");
                Tap("HPopupModifyNickName._btnOK");
                Player.Wait(0.5f);
                Assert.Contains("Could not change the name.", Tip());
                Assert.Equal("Cat Lover", Singleton<HUserProfileManager>.Instance.profile.nickName);
            }
            // The real server is then stopped and GAME_SERVER set back to its address, so requests
            // fail to connect: the avatar change gives the network tip and the rank panel never
            // opens.
            run.Server.Stop();
            Environment.SetEnvironmentVariable("GAME_SERVER", run.Server.BaseUrl);
            Tap("HPopupModifyNickName._btnClose");
            Tap("HUserProfileButton._btnProfile");
            Tap("HPopupUserProfile._btnModifyAvatar");
            Tap("HPopupModifyAvatar._btnOK");
            Player.Wait(0.5f);
            Assert.Contains("Could not change the avatar. Check the network.", Tip());
            Singleton<HBusinessShopManager>.Instance.UnlockShop();
            Tap("HApartmentMenuButton._btnRank");
            Player.Wait(0.5f);
            Assert.Null(Player.Find("UIRank"));
        }
    }
}
