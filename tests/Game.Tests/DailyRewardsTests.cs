/*
 * Drives the running game through GameRun and Player taps, then checks popups and manager state
 * for achievements, medals, daily sign-in, daily and online tasks, video, share and floating
 * rewards, the red bag and backgrounds. Time passes only by raising run.Server.ClockOffsetSeconds:
 * Later pairs that with a full restart, Away with a pause and resume broadcast. BoardProgress
 * writes manager state directly instead of playing the board. Item, Go and Click reach scene
 * components and their non-public fields by reflection when a check needs an object Player does
 * not expose.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Achievements and medals, daily sign-in, daily and online tasks, video and share rewards, backgrounds.</summary>
public class DailyRewardsTests
{
    /// <summary>
    /// Each test starts here and owns the returned run, disposing it in its using block; the
    /// one-second wait after the agree tap gives the game frames before the test acts.
    /// </summary>
    static GameRun Start(bool online = true)
    {
        var run = new GameRun(online);
        Player.Tap("PopupStartGame._btnAgree");
        Player.Wait(1f);
        return run;
    }

    // What the board does as the player plays: cats earn coins and merges reach new levels.
    static void BoardProgress(int maxLevel, float moneyEarn = 10f)
    {
        // Sets state instead of merging cats: the board tutorial is marked complete, and MoneyEarn
        // and MaxLevel are written directly, with MoneyEarn at 10 unless given.
        Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.Board);
        SingletonMono<GameInfo>.Instance.MoneyEarn = moneyEarn;
        PlayerPrefsManager.MaxLevel = maxLevel;
    }

    // A new launch after the given time: the game reads its clock from the server.
    static void Later(GameRun run, long seconds)
    {
        // A tenth of a second of frames runs before the clock moves. The offset is added to, not
        // replaced, so Later(run, 86400) followed by Later(run, 60) leaves the server a day and a
        // minute ahead.
        Player.Wait(0.1f);
        run.Server.ClockOffsetSeconds += seconds;
        run.Restart();
    }

    // The player leaves the game for a while and comes back: the game syncs its clock with the server on resume.
    static void Away(GameRun run, long seconds)
    {
        // Unlike Later there is no restart: the clock moves first, then every object gets the
        // pause and resume messages, and the one-second wait gives the resume handling frames
        // before the test checks.
        run.Server.ClockOffsetSeconds += seconds;
        PlayerLoop.Broadcast("OnApplicationPause", true);
        Player.Wait(0.1f);
        PlayerLoop.Broadcast("OnApplicationPause", false);
        Player.Wait(1f);
    }

    static T Item<T>(string name) where T : Component
    {
        // Takes the first component of type T with that object name; First throws
        // InvalidOperationException when none matches, and FindObjectsOfType returns only active
        // objects by default.
        return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    static GameObject Go(Component c, string field)
    {
        // Reads a non-public instance field declared on the component's own type; a private field
        // declared on a base class is not found, and GetField then returns null, so GetValue
        // throws.
        var v = c.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(c);
        // The field may hold a GameObject or any Component; a component is turned into its
        // GameObject, and any other value makes the cast throw.
        return v as GameObject ?? ((Component)v).gameObject;
    }

    /// <summary>
    /// Calls the listener's click handler with null event data, going past Player.Tap for items
    /// that Tap cannot name.
    /// </summary>
    static void Click(Component c, string field) { Go(c, field).GetComponent<EventTriggerListener>().OnPointerClick(null); }

    static float Money { get { return SingletonMono<GameInfo>.Instance.Money; } }

    [Fact]
    public void AchievementTiersAreReachedByBoardPlayAndClaimed()
    {
        using (var run = Start())
        {
            // With nothing earned yet, the CatLevel claim pays nothing and Money stays 0.
            Player.Tap("PageClick.ButtonAlbum");
            Player.Wait(1f);
            Player.Tap("PopupPhotoBook.AchievementButton");
            Player.Wait(1f);
            Assert.Contains("CatLevel/TextProgress: 1/10", Player.Show("NewPopupAchievement"));
            Player.Tap("AchievementItem:CatLevel.ButtonReward");
            Assert.Equal(0f, Money);

            // Two million coins and level 12 satisfy the first tiers; Money ends at 2002000, so
            // the three claims below paid 2000 between them.
            SingletonMono<GameInfo>.Instance.Money += 2000000;
            PlayerPrefsManager.MaxLevel = 12;
            Player.Tap("AchievementItem:CatLevel.ButtonReward");
            Click(Item<AchievementItem>("Wealth"), "ButtonReward");
            Click(Item<AchievementItem>("Home"), "ButtonReward");
            Player.Wait(1f);
            var shown = Player.Show("NewPopupAchievement");
            Assert.Contains("CatLevel/TextName: Cat Keeper", shown);
            // After one claim the item shows progress towards the next tier, 12 of 20.
            Assert.Contains("CatLevel/TextProgress: 12/20", shown);
            Assert.Contains("Trophy1: x1", shown);
            Assert.Contains("_achievementNumTxt: 2/20", shown);
            Assert.Equal(2002000f, Money);

            // The claims survive a restart: CatLevel keeps completeLevel 1, entry 5 is received
            // and entry 9 is not.
            run.Restart();
            Assert.Equal(1, HAchievementManager.Instance.GetState(HAchievementManager.Type.CatLevel).completeLevel);
            Assert.True(HAchievementManager.Instance.IsReceived(5));
            Assert.False(HAchievementManager.Instance.IsReceived(9));
        }
    }

    [Fact]
    public void AnEarnedTitleIsWornAndShown()
    {
        using (var run = Start())
        {
            PlayerPrefsManager.MaxLevel = 10;
            // Level 10 and one CatLevel claim earn exactly the first title, so only the first
            // medal offers its wear button.
            HAchievementManager.Instance.ReceiveReward(HAchievementManager.Instance.GetState(HAchievementManager.Type.CatLevel));
            Player.Tap("MenuButton._btnTrophy");
            Player.Wait(1f);
            var medals = UnityEngine.Object.FindObjectsOfType<MedalItem>();
            Assert.True(medals.Length >= 16);
            Assert.True(Go(medals[0], "ButtonWear").activeSelf);
            Assert.False(Go(medals[1], "ButtonWear").activeSelf);

            // Wearing swaps the first medal's wear button for its worn label, and the title name
            // appears in both the medal popup and the menu.
            Player.Tap("MedalItem[0].ButtonWear");
            Player.Wait(1f);
            Assert.Contains("_achievementTxt: Cat Friend", Player.Show("HPopupMedal"));
            Assert.Contains("_txtTrophy: Cat Friend", Player.Show("MenuButton"));
            Assert.False(Go(medals[0], "ButtonWear").activeSelf);
            Assert.True(Go(medals[0], "TxtWear").activeSelf);

            run.Restart();
            // The worn title is saved as titleId 1 and survives a restart.
            Assert.Equal(1, HAchievementManager.Instance.states.titleId);
        }
    }

    [Fact]
    public void DailySignClaimsTodaysRewardOnceAndTomorrowTheNext()
    {
        using (var run = Start())
        {
            BoardProgress(8);
            // Five days signed, the last one yesterday.
            PlayerPrefsManager.DailySign = JsonUtility.ToJson(new HDailySignState { day = 5, time = DateTimeUtil.FromDateTime(UnbiasedTime.Instance.Now().AddDays(-1)) });
            Later(run, 0);
            long hearts = HApartmentManager.Instance.heart;
            Player.Tap("MenuButton._btnDailySign");
            Player.Wait(1f);
            Assert.Contains("Day6: Hearts", Player.Show("PopupDailySign"));
            Player.Tap("PopupDailySign._btnReceive");
            // The hearts paid equal GetHeartReward, and a second tap throws because the receive
            // button no longer takes taps.
            Assert.Equal(hearts + HDailySignManager.Instance.GetHeartReward(), HApartmentManager.Instance.heart);
            Assert.Throws<ArgumentException>(() => Player.Tap("PopupDailySign._btnReceive"));
            // A direct second claim on the same day leaves the day at 6.
            HDailySignManager.Instance.ReceiveReward();
            Assert.Equal(6, HDailySignManager.Instance.state.day);

            // One day later the next claim moves the day to 7 and switches the background to
            // School.
            Later(run, 86400);
            Player.Tap("MenuButton._btnDailySign");
            Player.Wait(1f);
            Player.Tap("PopupDailySign._btnReceive");
            Assert.Equal(7, HDailySignManager.Instance.state.day);
            Assert.Equal((int)HBGManager.Type.School, HBGManager.Instance.GetCurrentBackground());
        }
    }

    [Fact]
    public void DailyTasksProgressAndAreClaimedSingleOrDoubledByVideo()
    {
        using (var run = Start())
        {
            BoardProgress(9);
            Player.Tap("MenuButton._btnDailySign");
            Player.Wait(1f);
            Player.Tap("PopupDailySign._btnLuCatGroup");
            Player.Wait(1f);
            Assert.Contains("BuyCat/_txtProgress: 0/5", Player.Show("PopupDailyTask"));
            // Four of five purchases: the claim and its video pay nothing and Money stays 0.
            for (int i = 0; i < 4; i++) HDailyTaskManager.Instance.IncProgress(HDailyTaskManager.Type.BuyCat);
            Player.Tap("DailyTaskElement:BuyCat.OnClickBtnReceive");
            Player.Tap("PopupDoubleReward.OnClickBtnVideo");
            Player.Wait(1f);
            Assert.Equal(0f, Money);

            HDailyTaskManager.Instance.IncProgress(HDailyTaskManager.Type.BuyCat);
            Assert.Contains("BuyCat/_txtProgress: 5/5", Player.Show("PopupDailyTask"));
            Player.Tap("DailyTaskElement:BuyCat.OnClickBtnReceive");
            // At 5 of 5 the popup offers 600 doubled, and the video pays 1200; the task then moves
            // to its next target of 15.
            Assert.Contains("_txtReward: 600.0 x2", Player.Show("PopupDoubleReward"));
            Player.Tap("PopupDoubleReward.OnClickBtnVideo");
            Player.Wait(1f);
            Assert.Equal(1200f, Money);
            Assert.Contains("BuyCat/_txtContent: Buy 15 cats in the shop", Player.Show("PopupDailyTask"));

            // Twenty box openings complete OpenBox; closing the popup without the video pays the
            // single 600, so Money goes from 1200 to 1800.
            for (int i = 0; i < 20; i++) HDailyTaskManager.Instance.IncProgress(HDailyTaskManager.Type.OpenBox);
            var openBox = Item<DailyTaskElement>("OpenBox");
            openBox.OnClickBtnReceive();
            Player.Tap("PopupDoubleReward.OnClickBtnClose");
            Assert.Equal(1800f, Money);
        }
    }

    [Fact]
    public void OnlineTasksPayAfterTheTimePlayed()
    {
        using (var run = Start())
        {
            // MoneyEarn 3 and level 9; the short wait lets the game run before the menus open.
            BoardProgress(9, 3f);
            Player.Wait(0.1f);
            Player.Tap("MenuButton._btnDailySign");
            Player.Wait(1f);
            Player.Tap("PopupDailySign._btnDailyTaskGroup");
            Player.Wait(1f);
            Player.Tap("DailyOnlineTaskElement:Task0.beginTask");
            var task = Item<DailyOnlineTaskElement>("Task0");
            // While a task runs its collect button stays hidden and the in-progress text shows.
            Assert.False(Go(task, "_BtnGet").activeSelf);
            Assert.True(Go(task, "_txtTaskIng").activeSelf);

            // Three hundred and one seconds on the server's clock complete Task0, which then
            // offers its reward.
            Away(run, 301);
            Assert.True(Go(task, "_BtnGet").activeSelf);
            float before = Money;
            Player.Tap("DailyOnlineTaskElement:Task0.getReward");
            Player.Wait(0.1f);
            // The claim pays 2000 at once and the double button another 2000; the task's count
            // then reads 4 of 5.
            Assert.Equal(before + 2000f, Money);
            Assert.Contains("Reward0/_txtTitle: x2000", Player.Show("PopupOnlineReward"));
            Player.Tap("PopupOnlineReward.doubleBtn");
            Player.Wait(1f);
            Assert.Equal(before + 4000f, Money);
            Assert.Contains("Task0/_txtCount: 4/5", Player.Show("PopupOnlineTask"));

            // A day later the first online task's count is back to 0.
            Later(run, 86400);
            Assert.Equal(0, HDailyOnlineTaskManager.Instance._itemDatas.itemDatas[0].count);
        }
    }

    [Fact]
    public void DoublingThe15MinuteTaskGivesItsBoxAgain()
    {
        using (var run = Start())
        {
            // Before the board tutorial ends no spawned box takes the stands.
            PlayerPrefsManager.MaxLevel = 9;
            Player.Wait(0.1f);
            Player.Tap("MenuButton._btnDailySign");
            Player.Wait(1f);
            Player.Tap("PopupDailySign._btnDailyTaskGroup");
            Player.Wait(1f);
            Player.Tap("DailyOnlineTaskElement:Task1.beginTask");
            Away(run, 901);
            // Counts boxes of type 3 on the stands; the lambda is run again at each check, so it
            // sees the board as it is then.
            Func<int> boxes = () => Board.Stands.Count(s => Board.BoxOn(s)?.BoxType == 3);
            long hearts = Singleton<HApartmentManager>.Instance.heart;
            Player.Tap("DailyOnlineTaskElement:Task1.getReward");
            Player.Wait(0.1f);
            // The 15-minute task pays one such box and doubling adds a second; the heart count
            // does not change.
            Assert.Equal(1, boxes());
            Player.Tap("PopupOnlineReward.doubleBtn");
            Player.Wait(1f);
            Assert.Equal(2, boxes());
            Assert.Equal(hearts, Singleton<HApartmentManager>.Instance.heart);
        }
    }

    [Fact]
    public void DailyVideoAndShareAreWatchedThenClaimable()
    {
        using (var run = Start())
        {
            BoardProgress(6);
            // No cat lives in the apartment yet: the direct heart button is hidden.
            Assert.False(Player.Find("DirectHeartButton").gameObject.activeSelf);
            Player.Tap("MenuButton._btnDailyVideo");
            Player.Wait(1f);
            // Receive waits for the video.
            Assert.Throws<ArgumentException>(() => Player.Tap("HPopupDailyVideo.OnClickBtnReceive"));
            Player.Tap("HPopupDailyVideo._btnWatch");
            Player.Wait(1f);
            // After the video the watch button locks and the receive button pays coins.
            Assert.True(HAdShareStateManager.Instance.state.watchedDailyVideo);
            Assert.Throws<ArgumentException>(() => Player.Tap("HPopupDailyVideo._btnWatch"));
            var money = SingletonMono<GameInfo>.Instance.Money;
            Player.Tap("HPopupDailyVideo._btnReceive");
            Assert.True(SingletonMono<GameInfo>.Instance.Money > money);

            // The menu's share button does not take taps, so the share popup is opened through
            // PopupManager.
            Assert.Throws<ArgumentException>(() => Player.Tap("MenuButton._btnDailyShare"));
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupDailyShare");
            Player.Wait(1f);
            Player.Tap("HPopupDailyShare.OnClickBtnShare");
            Player.Wait(2f);
            // Two seconds after sharing the flag is still unset; after seven in all it is set and
            // the receive button shows.
            Assert.False(HAdShareStateManager.Instance.state.watchedDailyShare);
            Player.Wait(5f);
            Assert.True(HAdShareStateManager.Instance.state.watchedDailyShare);
            Assert.True(Go(Player.Find("HPopupDailyShare"), "_btnReceive").activeSelf);
        }
    }

    [Fact]
    public void VideoHeartsGoldBoxFloatingRewardAndRedBagRain()
    {
        using (var run = Start())
        {
            BoardProgress(10);
            long hearts = HApartmentManager.Instance.heart;
            Player.Tap("DailyVideoHeartRewardButton._btnWatch");
            Player.Wait(1f);
            Player.Tap("HPopupDailyVideoHeartReward._btnWatch");
            Player.Wait(1f);
            // One video pays 10 hearts, after which the popup shows a countdown, the watch button
            // locks and the day's count is 1.
            Assert.Equal(hearts + 10, HApartmentManager.Instance.heart);
            Assert.Contains("_txtWatch: 00:0", Player.Show("HPopupDailyVideoHeartReward"));
            Assert.Throws<ArgumentException>(() => Player.Tap("HPopupDailyVideoHeartReward._btnWatch"));
            Assert.Equal(1, HAdShareStateManager.Instance.GetCountDailyVideoHeartReward());

            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupGoldBox");
            // The gold box starts at 0 of 5 opened today; one opening pays between 12000 and 36000
            // coins and counts 1.
            Assert.Contains("_txtTip: Opened today: 0/5", Player.Show("HPopupGoldBox"));
            Player.Tap("HPopupGoldBox.OnClickBtnReceive");
            Player.Wait(1f);
            Assert.InRange(Money, 12000f, 36000f);
            Assert.Equal(1, HAdShareStateManager.Instance.state.countGoldBox);

            // A minute into the game the floating coin button crosses the screen; a tap offers its reward.
            float before = Money;
            var floating = (RectTransform)Player.Find("FloatingButton:FloatingCoin").transform;
            float x = floating.anchoredPosition.x;
            // Waits up to seventy seconds, one at a time, until the coin button's x position
            // changes, then taps it.
            for (int i = 0; i < 70 && floating.anchoredPosition.x == x; i++) Player.Wait(1f);
            Assert.NotEqual(x, floating.anchoredPosition.x);
            Player.Tap("FloatingButton:FloatingCoin");
            Player.Wait(0.1f);
            Assert.Contains("_txtCount: 2.000万", Player.Show("PopupFloatingReward"));
            Player.Tap("PopupFloatingReward._btnPlay");
            Player.Wait(1f);
            // At level 10 the floating reward's video pays exactly 20000 coins.
            Assert.Equal(before + 20000f, Money);

            // The bag drops every 150 seconds and is taken only while it is shown.
            Assert.Throws<ArgumentException>(() => Player.Tap("UIRedBag.btnPlay"));
            // Waits up to two hundred seconds for the bag's root to become active, since the play
            // button takes taps only then.
            for (int i = 0; i < 200 && !UIRedBag.Instance.root.activeSelf; i++) Player.Wait(1f);
            Player.Tap("UIRedBag.btnPlay");
            Player.Wait(1f);
            // Reads the score from the popup's text: the line naming lbGetScoreUp, after its colon
            // and space, parsed as an int that must lie between 30 and 49.
            var score = int.Parse(Player.Show("UIRedBagYu").Split('\n').First(l => l.Contains("lbGetScoreUp")).Split(": ")[1]);
            Assert.InRange(score, 30, 49);
            Player.Tap("UIRedBagYu.btnGetScore");
            Player.Wait(1f);
            Assert.True(PopupManager.Instance.IsHPopupShown("UIRedBagScore"));
        }
    }

    [Fact]
    public void ASeasonalBackgroundIsWonByVideoWornAndExpires()
    {
        using (var run = Start())
        {
            Player.Tap("PageClick._btnReplaceBG");
            Player.Wait(1f);
            var box = Player.Find("PopupBackgroundBox");
            Assert.Contains("_txtName: Autumn", Player.Show("PopupBackgroundBox"));
            // The replace button stays hidden until the video wins the theme; afterwards it
            // applies Autumn as the current background.
            Assert.False(Go(box, "_btnReplace").activeSelf);
            Player.Tap("PopupBackgroundBox._btnVideo");
            Player.Wait(1f);
            Assert.Contains("_txtContent: Use this theme?", Player.Show("PopupBackgroundBox"));
            Player.Tap("PopupBackgroundBox._btnReplace");
            Assert.Equal((int)HBGManager.Type.Autumn, HBGManager.Instance.GetCurrentBackground());

            // Three days and a minute later Autumn has 4 days left; five days after that the
            // current background is back to 0.
            Later(run, 3 * 86400 + 60);
            Assert.Equal(4, HBGManager.Instance.GetLeftDays((int)HBGManager.Type.Autumn));
            Later(run, 5 * 86400);
            Assert.Equal(0, HBGManager.Instance.GetCurrentBackground());
        }
    }

    [Fact]
    public void AClaimPaysOneTierAndARankTitleLastsOnlyItsWeek()
    {
        using (var run = Start())
        {
            var achievements = HAchievementManager.Instance;
            var catLevel = achievements.GetState(HAchievementManager.Type.CatLevel);
            PlayerPrefsManager.MaxLevel = 25;
            Assert.True(achievements.IsReceiveEnable());
            // With level 25 the first claim reaches completeLevel 1; two more calls leave it at 2,
            // Money at 101000, and nothing left to claim.
            achievements.ReceiveReward(catLevel);
            Assert.Equal(1, catLevel.completeLevel);
            achievements.ReceiveReward(catLevel);
            achievements.ReceiveReward(catLevel);
            Assert.Equal(2, catLevel.completeLevel);
            Assert.Equal(101000f, Money);
            Assert.False(achievements.IsReceiveEnable());
            // Tier data is read by index: tier 3 of CatLevel carries the Cat Expert title, and
            // tier 9 has level 4.
            Assert.Equal("Cat Expert", achievements.GetData(HAchievementManager.Type.CatLevel, 3).titleName);
            Assert.Equal(4, achievements.GetData(HAchievementManager.Type.CatLevel, 9).level);

            // Wearing medal 0 sets titleId 0; medal 17 stays worn a minute later but is back to 0
            // after a week, while medal 2 is still worn after a week.
            achievements.WearMedal(0);
            Assert.Equal(0, achievements.states.titleId);
            achievements.WearMedal(17);
            Later(run, 60);
            Assert.Equal(17, HAchievementManager.Instance.states.titleId);
            Later(run, 7 * 86400);
            Assert.Equal(0, HAchievementManager.Instance.states.titleId);
            HAchievementManager.Instance.WearMedal(2);
            Later(run, 7 * 86400);
            Assert.Equal(2, HAchievementManager.Instance.states.titleId);
        }
    }

    [Fact]
    public void DailyTasksStartAtLevelSevenAndStartAgainEachDay()
    {
        using (var run = Start())
        {
            BoardProgress(6);
            HDailyTaskManager.Instance.IncProgress(HDailyTaskManager.Type.OpenBox);
            // Below level 7 progress is ignored: the OpenBox task has no state at all and nothing
            // can be claimed.
            Assert.Null(HDailyTaskManager.Instance.GetState(HDailyTaskManager.Type.OpenBox));
            Assert.False(HDailyTaskManager.Instance.IsReceiveEnable());

            PlayerPrefsManager.MaxLevel = 7;
            HDailyTaskManager.Instance.IncProgress(HDailyTaskManager.Type.OpenBox);
            HDailyTaskManager.Instance.IncProgress(HDailyTaskManager.Type.UnlockAdvanceCat, 5);
            // UnlockAdvanceCat reported with 5 and then 8 holds a conditionValue of 1, as OpenBox
            // does after one increment.
            HDailyTaskManager.Instance.IncProgress(HDailyTaskManager.Type.UnlockAdvanceCat, 8);
            Assert.Equal(1, HDailyTaskManager.Instance.GetState(HDailyTaskManager.Type.OpenBox).conditionValue);
            Assert.Equal(1, HDailyTaskManager.Instance.GetState(HDailyTaskManager.Type.UnlockAdvanceCat).conditionValue);
            // A claim on an unfinished task pays nothing and leaves nothing claimable.
            HDailyTaskManager.Instance.ReceiveReward(HDailyTaskManager.Type.OpenBox);
            Assert.Equal(0f, Money);
            Assert.False(HDailyTaskManager.Instance.IsReceiveEnable());

            // A minute later the progress is kept; a day later CheckState resets it to 0.
            Later(run, 60);
            Assert.Equal(1, HDailyTaskManager.Instance.GetState(HDailyTaskManager.Type.OpenBox).conditionValue);
            Later(run, 86400);
            HDailyTaskManager.Instance.CheckState();
            Assert.Equal(0, HDailyTaskManager.Instance.GetState(HDailyTaskManager.Type.OpenBox).conditionValue);
        }
    }

    [Fact]
    public void DailyCountsOfVideoHeartsGoldBoxesAndTapsStartAgainTheNextDay()
    {
        using (var run = Start())
        {
            PlayerPrefsManager.MaxLevel = 13;
            var ads = HAdShareStateManager.Instance;
            // Two heart videos lock the reward; ten seconds away open it again while the day's
            // count stays 2.
            ads.DoDailyVideoHeartReward();
            ads.DoDailyVideoHeartReward();
            Assert.False(ads.IsDailyVideoHeartRewardEnable());
            Away(run, 10);
            Assert.True(ads.IsDailyVideoHeartRewardEnable());
            Assert.Equal(2, ads.GetCountDailyVideoHeartReward());
            // Receiving as many gold boxes as GOLDBOX_DAILY_COUNT stops new ones from spawning.
            for (int i = 0; i < HAdShareStateManager.GOLDBOX_DAILY_COUNT; i++) ads.ReceiveGoldBox();
            Assert.False(ads.IsSpawnGoldBoxEnable());
            TodayCountManager.Instance.GetCurrentDateClickCount("shopguest_adheart_count");
            TodayCountManager.Instance.NewCurrentDateClick("shopguest_adheart_count");
            TodayCountManager.Instance.NewCurrentDateClick("shopguest_adheart_count");
            Assert.Equal(2, TodayCountManager.Instance.GetCurrentDateClickCount("shopguest_adheart_count"));

            // A day later every count starts again at 0; the manager is fetched again after the
            // restart instead of reusing the old reference.
            Later(run, 86400);
            ads = HAdShareStateManager.Instance;
            Assert.Equal(0, ads.GetCountDailyVideoHeartReward());
            Assert.True(ads.IsDailyVideoHeartRewardEnable());
            Assert.True(ads.IsSpawnGoldBoxEnable());
            Assert.Equal(0, TodayCountManager.Instance.GetCurrentDateClickCount("shopguest_adheart_count"));
        }
    }

    [Fact]
    public void FloatingRewardsScaleWithLevelAndTheCoinBoostLastsAMinute()
    {
        using (var run = Start())
        {
            BoardProgress(25);
            var floating = HFloatingManager.Instance;
            // The direct coin reward grows with level, from 20000 at 25 to 24000 at 26, and the
            // heart reward is 0.
            Assert.Equal(20000f, floating.CalcDirectMultiplyCoins());
            PlayerPrefsManager.MaxLevel = 26;
            Assert.Equal(24000f, floating.CalcDirectMultiplyCoins());
            Assert.Equal(0, floating.CalcDirectMultiplyHeart());

            Assert.Equal(1, floating.GetDurationCoinMultiply());
            // The duration reward is opened directly: before its video the coin multiplier is 1,
            // after it DURATION_COIN_MULTIPLY, and 61 seconds away bring it back to 1.
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupFloatingReward", HFloatingManager.Type.DurationCoin);
            Player.Wait(0.1f);
            Assert.Contains("_txtCount: 5x", Player.Show("PopupFloatingReward"));
            Player.Tap("PopupFloatingReward._btnPlay");
            Player.Wait(1f);
            Assert.Equal(HFloatingManager.DURATION_COIN_MULTIPLY, floating.GetDurationCoinMultiply());
            Away(run, 61);
            Assert.Equal(1, floating.GetDurationCoinMultiply());
        }
    }
}
