/*
 * Runs cat travels. It loads the story, aside and travel tables, keeps travel progress as JSON
 * under PlayerPrefsManager.Travel, and derives durations, story picks and heart rewards from them.
 * LoadFromCache must run first: it loads the built-in tables and the saved state, then replaces
 * each table with its CDN copy one at a time. A travel goes TrggerTravel, then TrggerStory once
 * the duration has passed, then ReceiveStoryReward, with IncreaseVideoBuff shortening the wait in
 * between. Every state change goes through _RecordState, which saves the state and raises
 * onStateUpdated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class HAsideData
{
    public int id;
    public int travelId;
    public string talkerSpeak;
}

[System.Serializable]
public class HAllAsideData
{
    public HAsideData[] all;
}

[System.Serializable]
public class HTravelData
{
    public int id;
    public string name;
    public string imgName;
    public string photo;
    public int condition;
    public int duration;
    public int noStoryHeart;
    public int storyHeart;
    public int extraHeart;
    public int storyProbability;
    public int plant;
}

[System.Serializable]
public class HAllTravelData
{
    public HTravelData[] all;
}

[System.Serializable]
public class HTravelState
{
    public int travelId;
    public int time;
    public int video;
    public int videoBuff;
    public int storyId;
    public int catId;
    public List<int> completeStories;
    public List<int> unlockTravels;
}

public class HTravelManager : Singleton<HTravelManager>
{
    private HStoryData[] _stories;
    private HAsideData[] _asides;
    private HTravelData[] _travels;
    private HTravelState _states;

    /// <summary>
    /// Lookup caches, filled lazily and never cleared. Results found before LoadFromCache replaces
    /// the tables keep pointing at the earlier rows.
    /// </summary>
    private Dictionary<int, List<int>> _travelStoryMap = new Dictionary<int, List<int>>();
    private Dictionary<int, HStoryData[]> _storyTalkMap = new Dictionary<int, HStoryData[]>();
    private Dictionary<int, HTravelData> _travelMap = new Dictionary<int, HTravelData>();

    public HTravelData[] travels { get { return _travels; } }

    public HTravelState states { get { return _states; } }

    public HTravelManager()
    {
    }

    public event System.Action onStateUpdated;

    private void _Init()
    {
        TextAsset ta = Resources.Load("Table/StoryData") as TextAsset;
        if (ta != null)
        {
            var data = JsonUtility.FromJson<HAllStoryData>(ta.text);
            _stories = data.all;
        }

        ta = Resources.Load("Table/AsideData") as TextAsset;
        if (ta != null)
        {
            var data = JsonUtility.FromJson<HAllAsideData>(ta.text);
            _asides = data.all;
        }

        ta = Resources.Load("Table/TravelData") as TextAsset;
        if (ta != null)
        {
            var data = JsonUtility.FromJson<HAllTravelData>(ta.text);
            _travels = data.all;
        }


        string json = PlayerPrefsManager.Travel;
        if (!string.IsNullOrEmpty(json))
        {
            _states = JsonUtility.FromJson<HTravelState>(json);
        }
        if (_states == null)
        {
            // A fresh state unlocks the first travel in the table, so the built-in TravelData must
            // load with at least one row.
            _states = new HTravelState()
            {
                travelId = 0,
                time = 0,
                video = 0,
                videoBuff = 0,
                catId = 0,
                completeStories = new List<int>(),
                unlockTravels = new List<int>(){ _travels[0].id },
            };
        }

        _HotFix();
    }

    private void _HotFix()
    {
        // If a travel is under way with no story picked yet and its start time is more than 10
        // ahead of now, the start time is pulled back so the travel reads as finished. Example:
        // now 1000, time 1500 and duration 300 set time to 700, so time plus duration equals now.
        if (_states.travelId > 0 && _states.storyId == 0)
        {
            var now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            if (states.time > now + 10)
            {
                states.time = now - GetTravelDuration();
                _RecordState();
            }
    }
    }

    public IEnumerator LoadFromCache()
    {
        _Init();

        bool isLoading = true;

        
        SingletonMono<HCDNManager>.Instance.ReadFile<HAllStoryData>("StoryData.json", (bool isSuccess, HAllStoryData data) =>
        {
            if (isSuccess == true)
            {
                _stories = data.all;
            }

            isLoading = false;
        });
        // Each read waits for its callback before the next one starts; a failed read keeps the
        // table loaded by _Init.
        while (isLoading == true)
        {
            yield return null;
        }

        isLoading = true;

        SingletonMono<HCDNManager>.Instance.ReadFile<HAllAsideData>("AsideData.json", (bool isSuccess, HAllAsideData data) =>
        {
            if (isSuccess == true)
            {
                _asides = data.all;
            }

            isLoading = false;
        });
        while (isLoading == true)
        {
            yield return null;
        }

        isLoading = true;

        SingletonMono<HCDNManager>.Instance.ReadFile<HAllTravelData>("TravelData.json", (bool isSuccess, HAllTravelData data) =>
        {
            if (isSuccess == true)
            {
                _travels = data.all;
            }

            isLoading = false;
        });
        while (isLoading == true)
        {
            yield return null;
        }
    }

    public string GetRandomAside(int travelId)
    {
        var result = System.Array.FindAll(_asides, (it) => {
            return it.travelId == travelId;
        });
        if (result != null && result.Length > 0)    
        {
            // Random.Range with int arguments excludes the upper bound, so any matching aside can
            // be picked.
            var index = Random.Range(0, result.Length);
            return result[index].talkerSpeak;
        }

        return null;
    }

    public HTravelData GetTravelData(int travelId)
    {
        if (_travelMap.ContainsKey(travelId))
        {
            return _travelMap[travelId];
        }

        var result = System.Array.Find(_travels, (it) =>
        {
            return it.id == travelId;
        });

        // Only hits are cached; an unknown id is searched again on every call and returns null.
        if (result != null)
        {
            _travelMap.Add(travelId, result);
        }

        return result;
    }

    public HStoryData[] GetStoryTalk(int storyId)
    {
        if (_storyTalkMap.ContainsKey(storyId))
        {
            return _storyTalkMap[storyId];
        }

        var result = System.Array.FindAll(_stories, (it) => {
            return it.storyId == storyId;
        });

        // FindAll returns an empty array, not null, when nothing matches, so empty results are
        // cached too.
        if (result != null)
        {
            _storyTalkMap.Add(storyId, result);
        }
        
        return result;
    }

    /// <summary>
    /// Returns a travel's distinct story ids in ascending order, built once and cached; callers get
    /// the cached list itself. Example: rows with story ids 5, 3, 5 and 4 give [3, 4, 5].
    /// </summary>
    public List<int> GetTravelStory(int travelId)
    {
        if (!_travelStoryMap.ContainsKey(travelId))
        {
            var result = new List<int>();
            for (var i = 0; i < _stories.Length; i++)
            {
                if (travelId == _stories[i].travelId && !result.Contains(_stories[i].storyId))
                {
                    result.Add(_stories[i].storyId);
                }
            }
            result.Sort();
            _travelStoryMap.Add(travelId, result);
        }

        return _travelStoryMap[travelId];
    }

    public int GetCompleteTravelStoryCount(int travelId)
    {
        var subs = GetTravelStory(travelId);

        var result = subs.FindAll((it) =>
        {
            return _states.completeStories.Contains(it);
        });

        return result.Count;
    }

    public int GetCompleteCount()
    {
        var count = 0;

        // Counts completed travels in table order, stopping at the first incomplete one. Example:
        // done, not done, done gives 1.
        for (var i = 0; i < _travels.Length; i++)
        {
            if (IsCompleted(_travels[i].id))
            {
                count++;
            }
            else
            {
                break;
            }
        }

        return count;
    }

    public bool IsCompleted(int travelId)
    {
        if (travelId <= 0)
        {
            return true;
        }

        var subs = GetTravelStory(travelId);

        // A travel with no stories counts as complete, since 0 >= 0.
        return GetCompleteTravelStoryCount(travelId) >= subs.Count;
    }

    public bool IsAllCompleted()
    {
        for (var i = 0; i < _travels.Length; i++)
        {
            if (!IsCompleted(_travels[i].id))
            {
                return false;
            }
        }

        return true;
    }

    public void Unlock(int travelId)
    {
        if (!_states.unlockTravels.Contains(travelId))
        {
            _states.unlockTravels.Add(travelId);
            _RecordState();
        }
    }

    public int GetTravelDuration()
    {
        // Until some story is completed, every travel takes a fixed 3.
        if (_states.completeStories.Count < 1)
        {
            return 3;
        }

        var catData = Singleton<HApartmentManager>.Instance.GetApartmentCatData(_states.catId);
        var travelData = GetTravelData(_states.travelId);

        // tourBuff is a per-mille reduction with integer division. Example: duration 600 with
        // tourBuff 250 gives 600 * 750 / 1000 = 450.
        return travelData.duration * (1000 - catData.tourBuff) / 1000;
    }

    public void TrggerTravel(int travelId, int catId)
    {
        _states.travelId = travelId;
        _states.catId = catId;
        _states.video = 0;
        _states.videoBuff = 0;
        // A storyId of 0 marks that no story has been decided yet for this travel.
        _states.storyId = 0;
        _states.time = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        _RecordState();
    }

    public void IncreaseVideoBuff()
    {
        var now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        var dur = GetTravelDuration();

        // The remaining wait minus what videos have already cut. Example: time 1000, dur 600, now
        // 1200 and videoBuff 0 give 400, so a first video on travel 2 adds 200. A second video at
        // now 1250 then finds 150 and adds 112.
        var buff = (_states.time + dur) - now - _states.videoBuff;

        _states.video++;

        if (buff > 0)
        {
            // On travel 1, any video removes the whole remaining wait.
            if (_states.travelId == 1)
            {
                _states.videoBuff += buff;
            }
            else
            {
                if (_states.video == 1)
                {
                    _states.videoBuff += buff / 2;
                }
                else
                {
                    _states.videoBuff += (buff * 3) / 4; // decreace as 3/4
                }
            }
            
        }
        _RecordState();
    }

    public void TrggerStory()
    {
        var stories = GetTravelStory(_states.travelId);
        stories.Sort();

        if (_states.completeStories.Count < 1)
        {
            // The very first story is always this travel's lowest story id, with no roll, so the
            // travel needs at least one story.
            _states.storyId = stories[0];
            _RecordState();

            return;
        }

        var travelData = GetTravelData(_states.travelId);
        // storyProbability is per mille: 300 gives a 30% chance to take the lowest story id not
        // yet completed.
        if (travelData != null && Random.Range(0, 1000) < travelData.storyProbability)
        {
            for (int i = 0; i < stories.Count; i++)
            {
                if (!states.completeStories.Contains(stories[i]))
                {
                    _states.storyId = stories[i];
                    _RecordState();

                    return;
                }
            }
        }
        // -1 marks that the travel ended without a story. It also applies when every story of the
        // travel is already completed.
        _states.storyId = -1;
        _RecordState();
    }

    public int CalcStoryReward()
    {
        var value = 0;

        var catData = Singleton<HApartmentManager>.Instance.GetApartmentCatData(_states.catId);
        var travelData = GetTravelData(_states.travelId);
        if (catData != null && travelData != null)
        {
            // A storyId that isn't positive (0 or -1) pays noStoryHeart. heartBuff is a per-mille
            // bonus: 50 hearts with heartBuff 200 gives 50 * 1200 / 1000 = 60. Returns 0 when the
            // cat or travel data is missing.
            value = (_states.storyId > 0) ? travelData.storyHeart : travelData.noStoryHeart;
            value = value * (catData.heartBuff + 1000) / 1000;
}
        return value;
    }

    public int ReceiveStoryReward()
    {
        var value = CalcStoryReward();

        if (value > 0)
        {
            Singleton<HApartmentManager>.Instance.IncreaseHeart(value);
            // The current storyId is added even when it is -1. That entry still counts toward
            // completeStories.Count, which GetTravelDuration and TrggerStory check.
            _states.completeStories.Add(_states.storyId);
        }

        _states.travelId = 0;
        _states.storyId = 0;
        _states.catId = 0;

        _RecordState();

        // Achievement progress is the in-order count from GetCompleteCount, not the total number
        // of completed travels.
        Singleton<HAchievementManager>.Instance.IncProgress(HAchievementManager.Type.Travel, GetCompleteCount());

        return value;
    }

    private void _RecordState()
    {
        PlayerPrefsManager.Travel = JsonUtility.ToJson(_states);

        if (onStateUpdated != null)
        {
            onStateUpdated();
        }
    }
}
