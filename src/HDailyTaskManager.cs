/*
 * Runs a set of daily tasks, one per type in legalTypes, each moving through numbered levels read
 * from a table. The table comes from Resources and is replaced by the CDN copy if that read
 * succeeds. Per-type progress lives in HAllDailyTaskState, saved as JSON through
 * PlayerPrefsManager.DailyTask. _CheckState resets every type to level 1 once the day changes,
 * IncProgress counts events toward the current level's condition, and ReceiveReward pays the
 * stored reward and moves the type on. Progress counts only from max level 7, and IsReceiveEnable
 * reports nothing before max level 8.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HDailyTaskData
{
    public int id;
    public HDailyTaskManager.Type type;
    public int level;
    /// <summary>
    /// Number of counted events needed to finish this level.
    /// </summary>
    public int condition;
    /// <summary>
    /// Base reward, multiplied by the earn rate when the level starts.
    /// </summary>
    public int reward;
    public int limit;
    public string content;
}

[Serializable]
public class HAllDailyTaskData
{
    public HDailyTaskData[] all;
}

[Serializable]
public class HDailyTaskState
{
    public HDailyTaskManager.Type type;
    public int level;
    /// <summary>
    /// Events counted so far at the current level.
    /// </summary>
    public int conditionValue;
    /// <summary>
    /// For UnlockAdvanceCat, the level that must be unlocked for an event to count.
    /// </summary>
    public int conditionExt;
    public int reward;
    /// <summary>
    /// Set once the last level of the type has been claimed; the next daily reset clears it.
    /// </summary>
    public bool isComplete;
}

[Serializable]
public class HAllDailyTaskState
{
    public List<HDailyTaskState> all;
    /// <summary>
    /// Timestamp of the last daily reset, compared by _CheckState.
    /// </summary>
    public int refreshTime;
}

public class HDailyTaskManager : Singleton<HDailyTaskManager>
{
    public enum Type
    {
        None,
        BuyCat,
        OpenBox,
        UnlockBoard,
        UnlockAdvanceCat
    }

    private Dictionary<Type, List<HDailyTaskData>> _all;
    private HAllDailyTaskState _states;
    /// <summary>
    /// None is left out, so a daily reset builds states only for these four types.
    /// </summary>
    private Type[] _legalTypes = new Type[] { Type.BuyCat, Type.OpenBox, Type.UnlockBoard, Type.UnlockAdvanceCat };

    public Type[] legalTypes
    {
        get
        {
            return this._legalTypes;
        }
    }

    public event Action onStateUpdated;

    private void _Init()
    {
        TextAsset ta = Resources.Load("Table/DailyTaskData") as TextAsset;
        if (ta != null)
        {
            HAllDailyTaskData data = JsonUtility.FromJson<HAllDailyTaskData>(ta.text);
            this._all = this._ConvertToDictionary(data);
        }

        string s = PlayerPrefsManager.DailyTask;
        if (!string.IsNullOrEmpty(s))
        {
            this._states = JsonUtility.FromJson<HAllDailyTaskState>(s);
        }
        if (this._states == null)
        {
            this._states = new HAllDailyTaskState
            {
                all = new List<HDailyTaskState>(),
                refreshTime = 0,
            };
        }
    }

    private Dictionary<Type, List<HDailyTaskData>> _ConvertToDictionary(HAllDailyTaskData data)
    {
        Dictionary<Type, List<HDailyTaskData>> dic = new Dictionary<Type, List<HDailyTaskData>>();
        for (int i = 0; i < data.all.Length; i++)
        {
            if (dic.ContainsKey(data.all[i].type))
            {
                dic[data.all[i].type].Add(data.all[i]);
            }
            else
            {
                dic.Add(data.all[i].type, new List<HDailyTaskData> { data.all[i] });
            }
        }
        foreach (KeyValuePair<Type, List<HDailyTaskData>> kvp in dic)
        {
            // Each type's list is ordered from highest to lowest level; GetData matches an exact
            // level.
            kvp.Value.Sort(delegate (HDailyTaskData a, HDailyTaskData b)
            {
                return b.level.CompareTo(a.level);
            });
        }
        return dic;
    }

    public IEnumerator LoadFromCache()
    {
        this._Init();

        bool isLoading = true;
        HCDNManager.Instance.ReadFile<HAllDailyTaskData>("DailyTaskData.json", delegate (bool isSuccess, HAllDailyTaskData data)
        {
            if (isSuccess)
            {
                this._all = this._ConvertToDictionary(data);
            }
            isLoading = false;
        });
        while (isLoading)
        {
            yield return null;
        }
    }

    public HDailyTaskData GetData(Type type, int level)
    {
        if (this._all.ContainsKey(type))
        {
            return this._all[type].Find(delegate (HDailyTaskData it)
            {
                return it.level == level;
            });
        }
        return null;
    }

    public void IncProgress(Type type, int ext = 0)
    {
        // Events are dropped before max level 7. A day change is applied first, so an event on a
        // new day counts toward the fresh level 1.
        if (!this._CheckState()) return;

        HDailyTaskState state = this.GetState(type);
        // An UnlockAdvanceCat event counts only when ext equals the target set at reset, which was
        // the max level at that time plus one.
        if (type == Type.UnlockAdvanceCat && ext != state.conditionExt) return;

        state.conditionValue++;
        this._RecordState();
    }

    public HDailyTaskState GetState(Type type)
    {
        return this._states.all.Find(delegate (HDailyTaskState it)
        {
            return it.type == type;
        });
    }

    private void _RecordState()
    {
        PlayerPrefsManager.DailyTask = JsonUtility.ToJson(this._states);
        if (this.onStateUpdated != null)
        {
            this.onStateUpdated();
        }
    }

    public void CheckState()
    {
        this._CheckState();
    }

    private bool _CheckState()
    {
        if (PlayerPrefsManager.MaxLevel < 7) return false;

        DateTime last = DateTimeUtil.ToDateTime(this._states.refreshTime);
        DateTime now = Singleton<UnbiasedTime>.Instance.Now();

        // A different day of the month, or more than one full day since the last reset, starts a
        // new day. The method returns true whenever the level gate passes, whether or not a reset
        // happened.
        if (last.Day != now.Day || (now - last).Days > 1)
        {
            for (int i = 0; i < this.legalTypes.Length; i++)
            {
                this._BuildLevelBeginState(this.legalTypes[i], 1);
            }
            this._states.refreshTime = DateTimeUtil.FromDateTime(now);
            this._RecordState();
        }
        return true;
    }

    private void _BuildLevelBeginState(Type type, int level)
    {
        HDailyTaskState state = this.GetState(type);
        if (state == null)
        {
            state = new HDailyTaskState();
            this._states.all.Add(state);
        }
        float multiply = GameInfo.Instance.MoneyEarn;
        // From max level 46 a fixed multiplier replaces the earn rate.
        if (PlayerPrefsManager.MaxLevel >= 46)
        {
            multiply = 4643757300000000f;
        }
        HDailyTaskData data = this.GetData(type, level);
        state.type = type;
        state.level = level;
        state.conditionValue = 0;
        // The reward is fixed when the tier starts: the table reward times the earn rate,
        // capped at int.MaxValue and truncated to int, so later earn changes do not affect it.
        state.reward = (int)Math.Min((double)data.reward * multiply, int.MaxValue);
        state.isComplete = false;

        if (type == Type.UnlockAdvanceCat)
        {
            // Only UnlockAdvanceCat gets a target; other types keep whatever conditionExt they
            // had.
            state.conditionExt = PlayerPrefsManager.MaxLevel + 1;
        }
    }

    public bool IsReceiveEnable()
    {
        if (PlayerPrefsManager.MaxLevel < 8) return false;
        // True when any unfinished type has reached its current level's condition.
        return this._states.all.Exists(delegate (HDailyTaskState it)
        {
            return !it.isComplete && it.conditionValue >= this.GetData(it.type, it.level).condition;
        });
    }

    public void ReceiveReward(Type type, float ratio = 1f)
    {
        HDailyTaskState state = this.GetState(type);
        HDailyTaskData data = this.GetData(type, state.level);
        // Claims made before the condition is met, or after the type is complete, do nothing.
        if (state.conditionValue < data.condition) return;
        if (state.isComplete) return;

        // ratio scales the stored reward: a stored 500 with ratio 2 pays 1000.
        GameInfo.Instance.Money += state.reward * ratio;
        // If the table has a next level, the state is rebuilt for it, resetting progress and
        // recomputing the reward. Otherwise the type stays at this level, marked complete.
        HDailyTaskData next = this.GetData(type, state.level + 1);
        if (next != null)
        {
            this._BuildLevelBeginState(type, next.level);
        }
        else
        {
            state.isComplete = true;
        }
        this._RecordState();
    }
}
