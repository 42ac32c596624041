/*
 * Tracks four timed tasks that the player starts, waits out and then claims. Each task has its own
 * wait and its own daily claim limit, and progress is saved as JSON in PlayerPrefsExt.
 * LoadFromCache restores or creates the list and passes it through reflashData, which clears
 * counts left over from an earlier calendar day. BeginNow stamps a start time, IsCantReward
 * reports whether any started task has waited long enough and still has claims left, and GetReward
 * pays out by task id and clears the start time. Every change goes through SaveData, which writes
 * the state and raises onStateUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HDailyOnlineTaskManager : Singleton<HDailyOnlineTaskManager>
{
    private const string SAVE_KEY = "HDailyOnlineTask";
    private const int SECONDS_PER_DAY = 86400;
    private const int TASK_COUNT = 4;

    /// <summary>
    /// Saved state; its itemDatas list is indexed by task id, matching the positions in time and
    /// dailyCount.
    /// </summary>
    public OlineTaskData _itemDatas;
    /// <summary>
    /// Seconds each task must run after BeginNow before it can be claimed, by task index.
    /// </summary>
    public int[] time = new int[] { 300, 900, 1800, 7200 };
    /// <summary>
    /// Maximum claims per calendar day, by task index.
    /// </summary>
    public int[] dailyCount = new int[] { 5, 5, 3, 1 };

    public event Action onStateUpdated;

    /// <summary>
    /// Runs _init synchronously, then yields one frame so loading can be driven as a coroutine.
    /// </summary>
    public IEnumerator LoadFromCache()
    {
        this._init();
        yield return null;
    }

    private void _init()
    {
        string s = PlayerPrefsExt.GetString(SAVE_KEY, string.Empty);
        // An empty string means nothing was saved, so a fresh empty list is built and reflashData
        // fills it.
        if (s == string.Empty)
        {
            this._itemDatas = new OlineTaskData
            {
                itemDatas = new List<OnlineTaskItemData>()
            };
        }
        else
        {
            this._itemDatas = JsonUtility.FromJson<OlineTaskData>(s);
        }
        this.reflashData();
    }

    public void reflashData()
    {
        // A missing list and an empty list are handled the same way: both get four zeroed tasks
        // with ids 0 to 3.
        int count = this._itemDatas.itemDatas != null ? this._itemDatas.itemDatas.Count : 0;
        if (count == 0)
        {
            this._itemDatas.itemDatas = new List<OnlineTaskItemData>();
            for (int i = 0; i < TASK_COUNT; i++)
            {
                this._itemDatas.itemDatas.Add(new OnlineTaskItemData
                {
                    id = i,
                    count = 0,
                    time = 0,
                    rewardTime = 0
                });
            }
        }
        else
        {
            DateTime now = Singleton<UnbiasedTime>.Instance.Now();
            // Both timestamps are reduced to midnight, so the difference counts whole calendar
            // days: a task started at 23:00 yesterday gives today - beginDay = 86400 and
            // qualifies.
            int today = DateTimeUtil.FromDateTime(new DateTime(now.Year, now.Month, now.Day, 0, 0, 0));
            for (int i = 0; i < count; i++)
            {
                OnlineTaskItemData item = this._itemDatas.itemDatas[i];
                DateTime begin = DateTimeUtil.ToDateTime(item.time);
                DateTime reward = DateTimeUtil.ToDateTime(item.rewardTime);
                int beginDay = DateTimeUtil.FromDateTime(new DateTime(begin.Year, begin.Month, begin.Day, 0, 0, 0));
                int rewardDay = DateTimeUtil.FromDateTime(new DateTime(reward.Year, reward.Month, reward.Day, 0, 0, 0));
                // A task is reset only when both its last claim and its last start fall on an
                // earlier day, so a task claimed today keeps its count; rewardTime itself is left
                // untouched.
                if (today - rewardDay >= SECONDS_PER_DAY && today - beginDay >= SECONDS_PER_DAY)
                {
                    item.count = 0;
                    item.time = 0;
                }
            }
        }
        this.SaveData();
    }

    public bool IsCantReward()
    {
        int now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        for (int i = 0; i < this._itemDatas.itemDatas.Count; i++)
        {
            OnlineTaskItemData item = this._itemDatas.itemDatas[i];
            // Task i is claimable when it is under its daily cap, has been started (time > 0) and
            // has run at least time[i] seconds: a 900-second task started at 1000 becomes
            // claimable at 1900.
            if (item.count < this.dailyCount[i] && item.time > 0 && now - item.time >= this.time[i])
            {
                return true;
            }
        }
        return false;
    }

    public void GetReward(int id)
    {
        // Counts the claim and stamps the claim time that reflashData compares against. It also
        // clears the start time, so the task must be started again with BeginNow.
        OnlineTaskItemData item = this._itemDatas.itemDatas[id];
        item.count = item.count + 1;
        item.rewardTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        item.time = 0;

        // Coin rewards scale with task id from the same base: with a base of 3000, ids 0 to 3 pay
        // 1000, 1500, 2000 and 3000 coins.
        float baseCoins = Singleton<HFloatingManager>.Instance.CalcDirectMultiplyCoins();
        float coins;
        int heart;
        List<RewardItem> rewards = new List<RewardItem>();
        // Later ids add items on top of coins: id 1 adds a box of type 3, ids 2 and 3 add hearts
        // and that box, and id 3 adds another box of type 1. Each RewardItem listed for the popup
        // mirrors the grant made right after it.
        switch (id)
        {
            case 0:
                coins = baseCoins / 3f;
                rewards.Add(new RewardItem { id = 0, count = coins });
                GameInfo.Instance.Money += coins;
                break;
            case 1:
                coins = baseCoins / 2f;
                rewards.Add(new RewardItem { id = 0, count = coins });
                GameInfo.Instance.Money += coins;
                rewards.Add(new RewardItem { id = 2, count = 1f });
                SpawnBox.Instance.CloneBox(new int[] { 3 });
                break;
            case 2:
                coins = baseCoins / 3f * 2f;
                rewards.Add(new RewardItem { id = 0, count = coins });
                GameInfo.Instance.Money += coins;
                heart = Singleton<HAdShareStateManager>.Instance.GetDailyVideoHeartReward(0);
                rewards.Add(new RewardItem { id = 1, count = heart });
                Singleton<HApartmentManager>.Instance.IncreaseHeart(heart);
                rewards.Add(new RewardItem { id = 2, count = 1f });
                SpawnBox.Instance.CloneBox(new int[] { 3 });
                break;
            case 3:
                coins = baseCoins;
                rewards.Add(new RewardItem { id = 0, count = coins });
                GameInfo.Instance.Money += coins;
                heart = Singleton<HAdShareStateManager>.Instance.GetDailyVideoHeartReward(1);
                rewards.Add(new RewardItem { id = 1, count = heart });
                Singleton<HApartmentManager>.Instance.IncreaseHeart(heart);
                rewards.Add(new RewardItem { id = 2, count = 1f });
                SpawnBox.Instance.CloneBox(new int[] { 3 });
                rewards.Add(new RewardItem { id = 3, count = 1f });
                SpawnBox.Instance.CloneBox(new int[] { 1 });
                break;
        }
        // The popup gets the list of what was granted, and the state is saved after all grants.
        PopupManager.Instance.ShowHPopup("PopupGetOnlineReward", rewards);
        this.SaveData();
    }

    public void BeginNow(int id)
    {
        // Starting overwrites any earlier start time, restarting the wait for that task.
        this._itemDatas.itemDatas[id].time = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        this.SaveData();
    }

    private void SaveData()
    {
        if (this._itemDatas != null)
        {
            PlayerPrefsExt.SetString(SAVE_KEY, JsonUtility.ToJson(this._itemDatas));
        }
        // The event is raised even when there was no data to write.
        if (this.onStateUpdated != null)
        {
            this.onStateUpdated();
        }
    }
}
