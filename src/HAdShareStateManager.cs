/*
 * Tracks and saves the daily limits and cooldowns for ad and share rewards. All of them live in
 * one HAdShareState, which the constructor loads from PlayerPrefsManager.AdShareState. Each
 * feature pairs an Is...Enable check, which reads a stored timestamp and count, with a Do, Receive
 * or Record call. That call stamps the unbiased current time, raises or restarts the count, and
 * saves through _RecordState, which also raises onAdShareStateUpdated. A stored count is only
 * reset by the next Do call on a new day, so the GetCount methods report 0 until then.
 */
using System;
using UnityEngine;

public class HAdShareStateManager : Singleton<HAdShareStateManager>
{
    // Data for SHARE

    public static int GOLDBOX_DAILY_COUNT { get { return Singleton<HConfigManager>.Instance.GetOrDefault("ad_goldbox_daily_count", 5); } }
    public static int LOTTERY_DAILY_COUNT { get { return Singleton<HConfigManager>.Instance.GetOrDefault("ad_lottery_daily_count", 20); } }
    public static int DIRECT_HEART_DAILY_COUNT { get { return Singleton<HConfigManager>.Instance.GetOrDefault("ad_direct_heart_daily_count", 10); } }
    public static int DAILY_VIDEO_HEART_REWARD_COUNT { get { return Singleton<HConfigManager>.Instance.GetOrDefault("ad_daily_video_heart_reward_count", 10); } }
    public static int BSHOP_CONDUCT_COUNT { get { return Singleton<HConfigManager>.Instance.GetOrDefault("ad_bshop_conduct_count", 5); } }
    public static int BSHOP_FEED_COUNT { get { return Singleton<HConfigManager>.Instance.GetOrDefault("ad_bshop_feed_count", 3); } }
    public static int BSHOP_UNLOCK_COUNT { get { return Singleton<HConfigManager>.Instance.GetOrDefault("ad_bshop_unlock_count", 10); } }

    /// <summary>
    /// This cap is fixed rather than configured. With the 5-second gap in
    /// IsBPlantAccMatureAllEnable, at most 17,280 uses fit in a day, so the cap cannot be reached
    /// within one day.
    /// </summary>
    public static int BPLANT_ACC_MATURE_ALL_COUNT { get { return 100000; } }

    /// <summary>
    /// Every method shares this one mutable state, and each change is written back whole as JSON.
    /// </summary>
    private HAdShareState _state;

    /// <summary>
    /// Raised after each save made through _RecordState. GetHeartLottery and
    /// GetDailyVideoHeartReward save without raising it.
    /// </summary>
    public event Action onAdShareStateUpdated;

    public HAdShareState state
    {
        get
        {
            return _state;
        }
    }

	public HAdShareStateManager ()
	{
        _Init();
    }

    private void _Init()
    {
        var json = PlayerPrefsManager.AdShareState;
        // An empty string, or JSON that deserializes to null, both fall back to a fresh state, so
        // _state is non-null after construction.
        if (!string.IsNullOrEmpty(json))
        {
            _state = JsonUtility.FromJson<HAdShareState>(json);
        }
        if (_state == null)
        {
            _state = new HAdShareState();
        }
    }

    // Check & Record Tools

    public bool IsSpawnGoldBoxEnable()
    {
        if (PlayerPrefsManager.MaxLevel < 13)
        {
            return false;
        }

        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeGoldBox);
        // Under the daily count, a box can spawn once 6 minutes have passed since timeGoldBox,
        // which both SpawnGoldBox and ReceiveGoldBox stamp. At or over the count, only a new day
        // re-enables spawning. Example: at 5 of 5 at 22:00, the check stays false until now.Day
        // changes at midnight.
        if (_state.countGoldBox < GOLDBOX_DAILY_COUNT)
        {
            return now > dtLast.AddMinutes(6);
        }
        // Day-of-month alone would miss a stamp exactly one month old, such as 3 March against 3
        // April, so anything more than 24 hours old also counts as a new day.
        return (now.Day != dtLast.Day || now > dtLast.AddDays(1));
    }

    public void SpawnGoldBox()
    {
        // Only the time is stamped, so the 6-minute gap restarts; the count is raised in
        // ReceiveGoldBox.
        _state.timeGoldBox = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        _RecordState();
    }

    public void ReceiveGoldBox()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeGoldBox);
        // On a new day the count restarts at 1 rather than 0, because this call is itself the
        // first receipt of that day; every Do method below follows the same rule.
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            _state.timeGoldBox = DateTimeUtil.FromDateTime(now);
            _state.countGoldBox = 1;
        }
        else
        {
            _state.timeGoldBox = DateTimeUtil.FromDateTime(now);
            _state.countGoldBox++;
        }
        _RecordState();
    }

    public bool IsDailyVideoEnable()
    {
        if (PlayerPrefsManager.MaxLevel < 6)
        {
            return false;
        }

        // Once RecordDailyVideoTime sets this flag, the entry stays enabled until
        // ReceiveDailyVideo clears it, so an unclaimed reward remains available even on the same
        // day.
        if (_state.watchedDailyVideo)
        {
            return true;
        }

        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeDailyVideo);
        // Otherwise the video is allowed once per day, counted from the time RecordDailyVideoTime
        // stamped.
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            return true;
        }
        return false;
    }

    public void RecordDailyVideoRand(int rand)
    {
        // Kept in saved state so the pick survives a restart, until ReceiveDailyVideo sets it back
        // to -1.
        _state.randDailyVideo = rand;
        _RecordState();
    }

    public void RecordDailyVideoTime()
    {
        _state.timeDailyVideo = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        _state.watchedDailyVideo = true;
        _RecordState();
    }

    public void ReceiveDailyVideo()
    {
        // Clearing both ends the watched-but-unclaimed window, and IsDailyVideoEnable falls back
        // to the daily timestamp check.
        _state.randDailyVideo = -1;
        _state.watchedDailyVideo = false;
        _RecordState();
    }

    public bool IsDailyShareEnable()
    {
        // When HSwitchManager turns sharing off, the entry is hidden even if a watched share is
        // still unclaimed.
        if (!Singleton<HSwitchManager>.Instance.isShareEnable)
        {
            return false;
        }

        // Same unclaimed-reward rule as IsDailyVideoEnable.
        if (_state.watchedDailyShare)
        {
            return true;
        }

        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeDailyShare);
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            return true;
        }
        return false;
    }

    public void RecordDailyShareRand(int rand)
    {
        _state.randDailyShare = rand;
        _RecordState();
    }

    public void RecordDailyShareTime()
    {
        _state.timeDailyShare = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        _state.watchedDailyShare = true;
        _RecordState();
    }

    public void ReceiveDailyShare()
    {
        _state.randDailyShare = -1;
        _state.watchedDailyShare = false;
        _RecordState();
    }

    public bool IsLotteryEnable()
    {
        bool result;
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeLottery);
        // There is no gap between draws: any count below the limit is enough. Once the limit is
        // hit, only a new day allows more, which also covers a count left at the limit from an
        // earlier day.
        if (_state.countLottery < LOTTERY_DAILY_COUNT)
        {
            result = true;
        } else if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public int GetLotteryCount()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();
        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeLottery);
        // A stamp from an earlier day means today's count has not started, even though
        // countLottery still holds the old value.
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            return 0;
        }
        return _state.countLottery;
    }

    public int[] GetHeartLottery()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeLottery);
        // The pair is re-rolled on each call while the last draw belongs to an earlier day.
        // Because only DoLottery stamps timeLottery, the saved pair stays fixed only after the
        // first draw of the day.
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            // build random list for HEART ticket rewards
            var levelThreshold = new int[] { // for different rewards
                2, 5, 8, 11, 14, 17, 20, 23, 26, 29, 32, 35, 38, 41
            };
            var rateThreshold = new float[] {
                1f, 1.3f, 1.7f, 2.2f, 2.8f, 3.5f, 4.5f, 6f, 8.5f, 11f, 13.5f, 17f, 21f, 25f
            };
            var pLevel = Singleton<HBusinessManager>.Instance.plantLevel;
            var rate = 0f;
            // Takes the rate of the first threshold not below the plant level. Example: plant
            // level 10 stops at 11 with rate 2.2, so rolling 1580 and 6080 gives {3476, 13376}.
            for (var i = 0; i < levelThreshold.Length; ++i)
            {
                if (pLevel <= levelThreshold[i])
                {
                    rate = rateThreshold[i];
                    break;
                }
            }
            // Levels above 41 match no threshold and leave rate at 0, so they take the top rate of
            // 25.
            if (rate <= 0f)
            {
                rate = rateThreshold[rateThreshold.Length - 1];
            }

            var hearts0 = new int[] { 6080, 4580 };
            var hearts1 = new int[] { 1580, 3080 };
            // Element 0 comes from the smaller pool and element 1 from the larger one. The int
            // Random.Range excludes its max, so each index is 0 or 1.
            _state.heartsLottery = new[] {
                (int)(hearts1[UnityEngine.Random.Range(0, hearts1.Length)] * rate),
                (int)(hearts0[UnityEngine.Random.Range(0, hearts0.Length)] * rate)
            };

            // Saved directly, so onAdShareStateUpdated listeners are not told about the new pair.
            PlayerPrefsManager.AdShareState = JsonUtility.ToJson(_state);
        }
        return _state.heartsLottery;
    }

    public void DoLottery()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeLottery);
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            _state.timeLottery = DateTimeUtil.FromDateTime(now);
            _state.countLottery = 1;
        }
        else
        {
            _state.timeLottery = DateTimeUtil.FromDateTime(now);
            _state.countLottery++;
        }
        _RecordState();
    }

    public bool IsDirectHeartEnable()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeDirectHeart);
        // Within the daily count, at least 2 minutes must pass after the last use. At or over the
        // count, only a new day re-enables it.
        if (_state.countDirectHeart < DIRECT_HEART_DAILY_COUNT && now > dtLast.AddMinutes(2))
        {
            return true;
        }
        else if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            return true;
        }
        return false;
    }

    public void DoDirectHeart()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeDirectHeart);
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            _state.timeDirectHeart = DateTimeUtil.FromDateTime(now);
            _state.countDirectHeart = 1;
        }
        else
        {
            _state.timeDirectHeart = DateTimeUtil.FromDateTime(now);
            _state.countDirectHeart++;
        }
        _RecordState();
    }

    public bool IsDailyVideoHeartRewardEnable()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeDailyVideoHeartReward);
        var limitTime = 5;
        // Same pattern as IsDirectHeartEnable, but with a 5-second gap.
        if (_state.countDailyVideoHeartReward < DAILY_VIDEO_HEART_REWARD_COUNT && now > dtLast.AddSeconds(limitTime))
        {
            return true;
        }
        else if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            return true;
        }
        return false;
    }

    public int GetCountDailyVideoHeartReward()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();
        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeDailyVideoHeartReward);
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            return 0;
        }
        return _state.countDailyVideoHeartReward;
    }

    public int GetDailyVideoHeartReward(int index)
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeDailyVideoHeartReward);
        // Until DoDailyVideoHeartReward stamps today, each call re-captures the current plant
        // level. After that, the saved level stays fixed for the rest of the day.
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            _state.plantLevelDailyVideoHeartReward = Singleton<HBusinessManager>.Instance.plantLevel;
            PlayerPrefsManager.AdShareState = JsonUtility.ToJson(_state);
        }

        var levelThreshold = new int[] { // for different rewards
            2, 5, 8, 11, 14, 17, 20, 23, 26, 29, 32, 35, 38, 41
        };
        var rateThreshold = new int[] { // 10, 20, 40, ...
            1, 2, 4, 6, 8, 10, 15, 20, 25, 30, 35, 40, 45, 50
        };
        var rate = 0;
        var pLevel = _state.plantLevelDailyVideoHeartReward;
        // Example: a captured level of 15 stops at threshold 17, giving rate 10. Levels above 41
        // fall through to 50.
        for (var i = 0; i < levelThreshold.Length; ++i)
        {
            if (pLevel <= levelThreshold[i])
            {
                rate = rateThreshold[i];
                break;
            }
        }
        if (rate <= 0)
        {
            rate = rateThreshold[rateThreshold.Length - 1];
        }

        // The base amount comes from the config key daily_video_heart_reward_ plus the index, and
        // is 0 when unset, so an unconfigured index yields 0 hearts.
        return Singleton<HConfigManager>.Instance.GetOrDefault("daily_video_heart_reward_" + index, 0) * rate;
    }

    public void DoDailyVideoHeartReward()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeDailyVideoHeartReward);
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            _state.timeDailyVideoHeartReward = DateTimeUtil.FromDateTime(now);
            _state.countDailyVideoHeartReward = 1;
        }
        else
        {
            _state.timeDailyVideoHeartReward = DateTimeUtil.FromDateTime(now);
            _state.countDailyVideoHeartReward++;
        }
        _RecordState();
    }

    public bool IsBShopConductEnable()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeBShopConduct);
        var limitTime = 25;
        // Allows a 25-second gap between uses, up to BSHOP_CONDUCT_COUNT uses per day.
        if (_state.countBShopConduct < BSHOP_CONDUCT_COUNT && now > dtLast.AddSeconds(limitTime))
        {
            return true;
        }
        else if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            return true;
        }
        return false;
    }

    public int GetCountBShopConduct()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();
        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeBShopConduct);
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            return 0;
        }
        return _state.countBShopConduct;
    }

    public void DoBShopConduct()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeBShopConduct);
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            _state.timeBShopConduct = DateTimeUtil.FromDateTime(now);
            _state.countBShopConduct = 1;
        }
        else
        {
            _state.timeBShopConduct = DateTimeUtil.FromDateTime(now);
            _state.countBShopConduct++;
        }
        _RecordState();
    }

    public bool IsBShopFeedEnable()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeBShopFeed);
        var limitTime = Singleton<HConfigManager>.Instance.GetOrDefault("ad_bshop_feed_cd", 60);
        // No gap between uses: feeding is allowed while under BSHOP_FEED_COUNT or on a new day.
        if (_state.countBShopFeed < BSHOP_FEED_COUNT || now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            return true;
        }
        return false;
    }

    public int GetCountBShopFeed()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();
        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeBShopFeed);
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            return 0;
        }
        return _state.countBShopFeed;
    }

    public void DoBShopFeed()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeBShopFeed);
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            _state.timeBShopFeed = DateTimeUtil.FromDateTime(now);
            _state.countBShopFeed = 1;
        }
        else
        {
            _state.timeBShopFeed = DateTimeUtil.FromDateTime(now);
            _state.countBShopFeed++;
        }
        _RecordState();
    }

    public void DoBShopUnlock()
    {
        // Grows without any daily reset, unlike the other counters.
        _state.countBShopUnlock++;

        _RecordState();
    }

    public bool IsBPlantAccMatureAllEnable()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeBPlantAccMatureAll);
        var limitTime = 5;
        // Same count-plus-gap pattern, but the count limit is the fixed
        // BPLANT_ACC_MATURE_ALL_COUNT.
        if (_state.countBPlantAccMatureAll < BPLANT_ACC_MATURE_ALL_COUNT && now > dtLast.AddSeconds(limitTime))
        {
            return true;
        }
        else if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            return true;
        }
        return false;
    }

    public int GetCountBPlantAccMatureAll()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();
        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeBPlantAccMatureAll);
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            return 0;
        }
        return _state.countBPlantAccMatureAll;
    }

    public void DoBPlantAccMatureAll()
    {
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        DateTime dtLast = DateTimeUtil.ToDateTime(_state.timeBPlantAccMatureAll);
        if (now.Day != dtLast.Day || now > dtLast.AddDays(1))
        {
            _state.timeBPlantAccMatureAll = DateTimeUtil.FromDateTime(now);
            _state.countBPlantAccMatureAll = 1;
        }
        else
        {
            _state.timeBPlantAccMatureAll = DateTimeUtil.FromDateTime(now);
            _state.countBPlantAccMatureAll++;
        }
        _RecordState();
    }
    public bool IncreaseUpgradeBox(int maxTimes)
    {
        bool unlock = false;
        // Example with maxTimes 3: calls one and two return false, and the third returns true and
        // resets the counter to 0. A maxTimes of 1 or less makes every call return true.
        _state.countUpgradeBox++;
        if (_state.countUpgradeBox >= maxTimes) {
            _state.countUpgradeBox = 0;
            unlock = true;
        }
        _RecordState();
        return unlock;
    }

    private void _RecordState()
    {
        // The whole state is written before handlers run, so they see saved values; the null check
        // skips notifying when nobody subscribed.
        PlayerPrefsManager.AdShareState = JsonUtility.ToJson(_state);
        if (onAdShareStateUpdated != null)
        {
            onAdShareStateUpdated();
        }
    }
}
