/*
 * Runs a daily sign-in cycle. A table of day entries, each naming a reward kind, is loaded from
 * Resources and then replaced by the CDN copy if that read succeeds. The player's place in the
 * cycle and the time of the last claim are kept in HDailySignState and saved as JSON through
 * PlayerPrefsManager.DailySign. ReceiveReward checks IsReceiveEnable, picks the next day's entry
 * and grants its reward. Only after a successful grant does it advance and save the state and
 * raise onStateUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HDailySignData
{
    /// <summary>
    /// Position in the cycle, starting at 1, matched exactly by GetByDay.
    /// </summary>
    public int day;
    /// <summary>
    /// Reward kind handled by the switch in ReceiveReward, from 1 to 6.
    /// </summary>
    public int reward;
    /// <summary>
    /// Background id, used only when reward is 5.
    /// </summary>
    public int rewardContent;
    public string title;
}

[Serializable]
public class HAllDailySignData
{
    public HDailySignData[] all;
}

[Serializable]
public class HDailySignState
{
    /// <summary>
    /// Last day of the cycle that was claimed, 0 before the first claim.
    /// </summary>
    public int day;
    /// <summary>
    /// Timestamp of the last claim, compared by IsReceiveEnable.
    /// </summary>
    public int time;
}

public class HDailySignManager : Singleton<HDailySignManager>
{
    private HDailySignData[] _all;
    private HDailySignState _state;

    public HDailySignData[] all
    {
        get
        {
            return this._all;
        }
    }

    public HDailySignState state
    {
        get
        {
            return this._state;
        }
    }

    public event Action onStateUpdated;

    private void _Init()
    {
        TextAsset ta = Resources.Load("Table/DailySignData") as TextAsset;
        if (ta != null)
        {
            HAllDailySignData data = JsonUtility.FromJson<HAllDailySignData>(ta.text);
            this._all = data.all;
        }

        string s = PlayerPrefsManager.DailySign;
        if (!string.IsNullOrEmpty(s))
        {
            this._state = JsonUtility.FromJson<HDailySignState>(s);
        }
        if (this._state == null)
        {
            this._state = new HDailySignState
            {
                time = 0,
                day = 0
            };
        }
    }

    public IEnumerator LoadFromCache()
    {
        this._Init();

        // The coroutine polls each frame until the CDN callback runs; on failure the table from
        // Resources stays in place.
        bool isLoading = true;
        HCDNManager.Instance.ReadFile<HAllDailySignData>("DailySignData.json", delegate (bool isSuccess, HAllDailySignData data)
        {
            if (isSuccess)
            {
                this._all = data.all;
            }
            isLoading = false;
        });
        while (isLoading)
        {
            yield return null;
        }
    }

    public HDailySignData GetByDay(int day)
    {
        return Array.Find<HDailySignData>(this._all, delegate (HDailySignData it)
        {
            return it.day == day;
        });
    }

    public bool IsReceiveEnable()
    {
        DateTime last = DateTimeUtil.ToDateTime(this._state.time);
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();
        // Claimable when the day of the month differs or more than one full day has passed. The
        // second test catches the same day of the month in a later month, such as the 5th of March
        // and the 5th of April.
        return last.Day != now.Day || (now - last).Days > 1;
    }

    public int GetNextSignDay()
    {
        return this._state.day + 1;
    }

    public void ReceiveReward()
    {
        if (!this.IsReceiveEnable()) return;

        int today = this._state.day + 1;
        // After the last entry the cycle wraps: with seven entries and day 7 claimed, today
        // becomes 8 and then 1.
        if (today > this._all.Length)
        {
            today = 1;
        }

        HDailySignData data = this.GetByDay(today);
        if (data == null) return;

        bool isReceive = false;
        switch (data.reward)
        {
            case 1:
                isReceive = this._ReceiveBox(new[] { 1 });
                break;
            case 2:
                // Box type 3 is given while ornaments can be upgraded, otherwise type 1.
                isReceive = this._ReceiveBox(new[] { Singleton<OrnamentManager>.Instance.IsCanUpgradeOrnaments() ? 3 : 1 });
                break;
            case 3:
                isReceive = this._ReceiveBox(new[] { 1, Singleton<OrnamentManager>.Instance.IsCanUpgradeOrnaments() ? 3 : 1 });
                break;
            case 4:
                GameInfo.Instance.Money += HPopupGoldBox.CalcReward();
                isReceive = true;
                break;
            case 5:
                Singleton<HBGManager>.Instance.ReceiveBackground(data.rewardContent, false);
                Singleton<HBGManager>.Instance.ChangeBackground(data.rewardContent);
                isReceive = true;
                break;
            case 6:
                Singleton<HApartmentManager>.Instance.IncreaseHeart(this.GetHeartReward());
                isReceive = true;
                break;
        }

        // A failed grant, such as too few empty stands for the boxes, or an unhandled reward kind
        // leaves day and time unchanged, so the same day can be claimed again later.
        if (!isReceive) return;

        this._state.day = today;
        this._state.time = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());

        PlayerPrefsManager.DailySign = JsonUtility.ToJson(this._state);
        if (this.onStateUpdated != null)
        {
            this.onStateUpdated();
        }
        TrackUtil.CustomEvent("daily_sign", "receive", today.ToString());
    }

    public int GetHeartReward()
    {
        int[] levels = { 2, 5, 8, 11, 14, 17, 20, 23, 26, 29, 32, 35, 38, 41 };
        float[] ratios = { 1, 1.3f, 1.7f, 2.2f, 2.8f, 3.5f, 4.5f, 6f, 8.5f, 11, 13.5f, 17f, 21f, 25 };
        int level = HBusinessManager.Instance.plantLevel;
        float ratio = 0;
        // Uses the ratio of the first threshold not below the plant level; past 41 none matches
        // and the last ratio of 25 applies. Plant level 6 stops at threshold 8, ratio 1.7, which
        // with the default base of 3080 gives 5236.
        for (int i = 0; i < levels.Length; i++)
        {
            if (level <= levels[i])
            {
                ratio = ratios[i];
                break;
            }
        }
        if (ratio <= 0) ratio = ratios[ratios.Length - 1];
        int baseValue = HConfigManager.Instance.GetOrDefault("daily_sign_heart_reward_base", 3080);
        return (int)(ratio * baseValue);
    }

    private bool _ReceiveBox(params int[] types)
    {
        // Boxes are spawned only when there are enough empty stands for all of them. Otherwise the
        // not-enough-land popup is shown and false tells ReceiveReward not to advance.
        if (SpawnBox.Instance.CheckStandHasEmpty(types.Length))
        {
            return SpawnBox.Instance.CloneBox(types);
        }
        else
        {
            PopupManager.Instance.ShowPopupNotEnoughLand();
            return false;
        }
    }
}
