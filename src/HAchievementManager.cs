/*
 * Tracks achievement progress against a level table that is loaded from a bundled resource and
 * then possibly replaced by a CDN copy, grouped by type with each group sorted from highest level
 * down. Per-type progress and the worn title live in one state object, loaded from and saved as
 * JSON in PlayerPrefsManager.Achievement. Progress setters, reward claims and title changes update
 * that state and call _RecordState, which saves it and raises onStateUpdated. LoadFromCache has to
 * run before the other methods, since they read the table and state it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HAchievementData
{
    public int id;
    public string name;
    public string typeName;
    public HAchievementManager.Type type;
    public int level;
    public float condition;
    public string content;
    public string titleName;
    public string titleImg;
    public int reward;
    public int trophy;
    public string medalImg;
}

/// <summary>
/// Progress for one type: conditionValue is the latest measured value and completeLevel the highest
/// level whose reward was claimed, 0 when none.
/// </summary>
[Serializable]
public class HAchievementState
{
    public HAchievementManager.Type type;
    public float conditionValue;
    public int completeLevel;
}

[Serializable]
public class HAllAchievementState
{
    public List<HAchievementState> all;
    public int titleId;
}

[Serializable]
public class HAllAchievementData
{
    public HAchievementData[] all;
}

public class HAchievementManager : Singleton<HAchievementManager>
{
    public const int UNLOCK_CAT_47_ID = 11;
    public const int UNLOCK_CAT_48_ID = 14;
    
	public enum Type
	{
		None = 0,
		CatLevel,
		Menoy,
		Home,
		Travel,
		Rank
	}

	/// <summary>
	/// Table grouped by type, each list sorted by level descending.
	/// </summary>
	Dictionary<Type, List<HAchievementData>> _all;
	HAchievementData[] _allData;
	HAllAchievementState _states;
    /// <summary>
    /// Cached result of GetMaxAchievementCount; 0 means not yet computed.
    /// </summary>
    int _totalAchievementLevelCount = 0;

	public event Action onStateUpdated;

	public HAchievementData[] allData
	{
		get
		{
			return _allData;
		}
	}
	public HAllAchievementState states
	{
		get
		{
			return _states;
		}
	}

	void _Init()
	{
		TextAsset textAsset = Resources.Load ("Table/Achievement") as TextAsset;

		if (textAsset != null) {
			HAllAchievementData data = JsonUtility.FromJson<HAllAchievementData> (textAsset.text);
			
			_allData = data.all;
			_all = _ConvertToDictionary(data);
		}

		string json = PlayerPrefsManager.Achievement;
		if (!string.IsNullOrEmpty (json)) {
			_states = JsonUtility.FromJson<HAllAchievementState> (json);
		}
		// With no saved JSON the state starts empty with no worn title.
		if (_states == null) {
			_states = new HAllAchievementState {
				all = new List<HAchievementState>(),
				titleId = 0
			};
		}
        
        //clear rank title when the week has changed
		int week = Singleton<UnbiasedTime>.Instance.WeekOfYear (Singleton<UnbiasedTime>.Instance.Now (), new System.Globalization.CultureInfo("zh-CN"));
		int time = PlayerPrefsExt.GetInt ("RankTitleTime", 0);
		// Rank titles, ids 17 and up as in WearMedal, are taken off when the current week differs
		// from the week stored when one was worn.
		if (week != time) {
			if(_states.titleId >= 17)
				_states.titleId = 0;
		}

        Singleton<HRankManager>.Instance.LastWeekRankRequest();
    }

	public void CheckState()
	{
		IncProgress(Type.Menoy, PlayerPrefsManager.Money);
		IncProgress (Type.CatLevel, PlayerPrefsManager.MaxLevel);
		IncProgress (Type.Travel, Singleton<HTravelManager>.Instance.GetCompleteCount ());
		IncProgress (Type.Home, Singleton<HApartmentManager>.Instance.GetCompleteApartmentSceneCount ());
	}

	/// <summary>
	/// The value is assigned, not added, and saved at once; GetState never returns null, so the
	/// save always happens.
	/// </summary>
	public void IncProgress(Type type, float value)
	{
		HAchievementState state = GetState (type);
		if (state != null) {
			state.conditionValue = value;
			_RecordState ();
		}
	}

	void _RecordState()
	{
		PlayerPrefsManager.Achievement = JsonUtility.ToJson (_states);
		if (onStateUpdated != null) {
			onStateUpdated ();
		}
	}

	public bool IsReceiveEnable()
	{
		foreach (HAchievementState state in _states.all) {
			// Claimable when a next level exists and its condition is met; e.g. completeLevel 2
			// with 5 levels looks up level 3 and returns true if conditionValue is at least its
			// condition.
			if (state.completeLevel < _all [state.type].Count) {
				var data = _all [state.type].Find (it => it.level == state.completeLevel + 1);
				if (data != null && state.conditionValue >= data.condition) {
					return true;
				}
			}
		}
		return false;
	}

	public void ReceiveReward(HAchievementState state)
	{
		if (state.completeLevel < _all [state.type].Count) {
			var data = _all [state.type].Find (it => it.level == state.completeLevel + 1);
			if (data != null && state.conditionValue >= data.condition) {
				// Each call grants exactly one level, so several met levels need several calls.
				SingletonMono<GameInfo>.Instance.Money += data.reward;
				state.completeLevel++;
				_RecordState ();

                // Claiming either of the two ids in UNLOCK_CAT_47_ID and UNLOCK_CAT_48_ID triggers
                // a CheckAutoCombine.
                if (data.id == UNLOCK_CAT_47_ID || data.id == UNLOCK_CAT_48_ID)
                {
                    SingletonMono<CatObjectGroup>.Instance.CheckAutoCombine();
                }

                //count
                TrackUtil.CustomEvent("achievement", "receive_reward", data.id.ToString(), string.Empty);
            }
		}
	}

	Dictionary<Type, List<HAchievementData>> _ConvertToDictionary(HAllAchievementData data)
	{
		Dictionary<Type, List<HAchievementData>> all = new Dictionary<Type, List<HAchievementData>>();
		for (int i = 0; i < data.all.Length; i++) {
			if (all.ContainsKey (data.all [i].type)) {
				all [data.all [i].type].Add (data.all [i]);
			} else {
				all.Add (data.all [i].type, new List<HAchievementData>{ data.all [i] });
			}
		}
		foreach (KeyValuePair<Type, List<HAchievementData>> pair in all) {
			// Lookups here use Find by level, so the descending order matters only to code that
			// indexes the lists.
			pair.Value.Sort((a, b) => {
				return b.level.CompareTo(a.level);
			});
		}
		return all;
	}

	public IEnumerator LoadFromCache()
	{
		_Init();

		bool isLoading = true;
		// _Init runs first so a successful CDN read replaces the bundled table; the coroutine
		// yields each frame until the callback fires.
		SingletonMono<HCDNManager>.Instance.ReadFile<HAllAchievementData>("Achievement.json", (isSuccess, data) => {
			if (isSuccess) {
				_allData = data.all;
				_all = _ConvertToDictionary(data);
			}

			isLoading = false;
		});
		while (isLoading) {
			yield return null;
		}
	}

	public void WearMedal (int id)
	{
		if (id > 0) {
			_states.titleId = id;
			_RecordState ();

            //count
            TrackUtil.CustomEvent ("achievement", "title", id.ToString (), string.Empty);

            Singleton<HUserProfileManager>.Instance.CommitUserProfile ();

			if(id >= 17) //rank
			{
				// The stored week lets _Init take this title off once the week changes.
				int week = Singleton<UnbiasedTime>.Instance.WeekOfYear (Singleton<UnbiasedTime>.Instance.Now (), new System.Globalization.CultureInfo("zh-CN"));
				PlayerPrefsExt.SetInt("RankTitleTime", week);
				PlayerPrefsExt.Save();
			}
		}
	}

	public HAchievementState GetState(Type type)
	{
		HAchievementState state = _states.all.Find (it => it.type == type);
		// A missing state is created and added but not saved until the next _RecordState.
		if (state == null) {
			state = new HAchievementState {
				type = type,
				conditionValue = 0,
				completeLevel = 0,

			};
			_states.all.Add (state);
		}
		return state;
	}

	public HAchievementData GetData(int id)
	{
		return Array.Find (_allData, it => it.id == id);
	}

	public HAchievementData GetData(Type type, int level)
	{
		// Levels past the end are clamped, e.g. level 7 with 5 entries looks up level 5.
		if (level > _all [type].Count) {
			level = _all [type].Count;
		}
		return _all [type].Find (it => it.level == level);
	}

	public bool IsReceived(int id)
	{
		HAchievementData data = GetData(id);
		HAchievementState state = GetState(data.type);
		return state.completeLevel >= data.level;
	}

	/// <summary>
	/// Sums claimed levels across types, e.g. 2 and 3 claimed give 5.
	/// </summary>
	public int GetCompleteAchievementCount()
	{
		int count = 0;
		for (int i = 0; i < _states.all.Count; i++) {
			count += _states.all[i].completeLevel;
		}
		return count;
	}

    public int GetMaxAchievementCount() {
        if (_totalAchievementLevelCount > 0)
            return _totalAchievementLevelCount;
        
        int level = 0;
        // Adds the highest level of each type, e.g. types topping out at 5 and 3 give 8; the first
        // positive sum is reused on later calls.
        foreach (var pair in _all)
        {
            level = 0; 
            
            for (int i = 0; i < pair.Value.Count; i++)
            {
                if (level < pair.Value[i].level)
                    level = pair.Value[i].level;
            }
            
            _totalAchievementLevelCount += level;
        }
        
        return _totalAchievementLevelCount;
    }

	public HAchievementData GetTitleAchivement()
	{
		// titleId 0 means no title is worn.
		if (_states.titleId > 0) {
			return GetData (_states.titleId);
		}
		return null;
	}
}
