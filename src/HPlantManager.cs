/*
 * Tracks one state record per plant species: a seed is granted, placed at a position, grown on a
 * timer and harvested for hearts. LoadFromCache must run first; _Init creates _states, loads the
 * bundled table and saved state, and repairs timestamps, then the CDN table replaces the bundled
 * one. CheckPlants grants a seed for every species without a record. The growth timing, video buff
 * and harvest roll match the flower garden's rules, and each change is saved through _RecordState,
 * which raises onStateUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 花草管理器
/// </summary>
public class HPlantManager : Singleton<HPlantManager>
{
    /// <summary>
    /// 植物配置数据
    /// </summary>
    [Serializable]
    public class HPlantData
    {
        public int id;
        public string name;
        public string desc;
        public int growStepCount;
        public int growStepDuration;
        public int heartDuration;
        public int heartCount;
        public int critProbability;
        public int critHeartCount;
        public int floatHeartCount;
    }

    /// <summary>
    /// 全部植物配置数据
    /// </summary>
    [Serializable]
    public class HAllPlantData
    {
        public HPlantData[] all;
    }

    /// <summary>
    /// 植物种植状态信息
    /// </summary>
    [Serializable]
    public class HPlantStateItem
    {
        public int id;
        public int sowTime;
        /// <summary>
        /// 0 means a received seed not yet placed, 1 growing toward the first harvest, 2 harvested
        /// and waiting heartDuration again.
        /// </summary>
        public int state;
        /// <summary>
        /// 0 for an unplaced seed; PlantIn accepts only positions above 0.
        /// </summary>
        public int pos;
        public int video;
        public int videoBuff;
    }

    /// <summary>
    /// 状态集合
    /// </summary>
    [Serializable]
    public class HPlantState
    {
        public List<HPlantStateItem> plants;
    }

    private HPlantData[] _all;
    private HPlantState _states;

    /// <summary>
    /// 植物状态
    /// </summary>
    public List<HPlantStateItem> plantStates { get { return _states.plants; } }
    /// <summary>
    /// 状态更新
    /// </summary>
    public event Action onStateUpdated;

    /// <summary>
    /// Limits CheckPlants to one pass per session, since it is not saved.
    /// </summary>
    private bool _isChecked;


    /// <summary>
    /// 初始化，数据加载
    /// </summary>
    private void _Init()
    {
        // 加载配置文件
        TextAsset textAsset = Resources.Load("Table/PlantData") as TextAsset;
        // A missing asset leaves _all null until the CDN read succeeds, and CheckPlants needs it
        // to be set.
        if (textAsset != null)
        {
            HAllPlantData allData = JsonUtility.FromJson<HAllPlantData>(textAsset.text);
            _all = allData.all;
        }
        // 加载种植状态信息
        string stateStr = PlayerPrefsManager.Plant;
        if (!string.IsNullOrEmpty(stateStr))
        {
            _states = JsonUtility.FromJson<HPlantState>(stateStr);
        }
        // Covers both an empty saved string and JSON that parses to null.
        if (_states == null)
        {
            _states = new HPlantState {
                plants = new List<HPlantStateItem>()
            };
        }
        _HotFix();
    }

    // 修正之前版本的植物状态数据
    private void _HotFix()
    {
        bool needOverride = false;
        int nowTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        for (int i = 0; i < _states.plants.Count; i++)
        {
            HPlantStateItem plantState = _states.plants[i];
            // A stamp more than 10 ahead of now is rewound so the plant reads as exactly ready;
            // for example, now 1000 and duration 150 give sowTime 850.
            if (plantState.id > 0 && plantState.state > 0 && plantState.sowTime > nowTime + 10)
            {
                // 计算播种起始时间
                plantState.sowTime = nowTime - GetFirstPlantDuration(GetPlantData(plantState.id));
                needOverride = true;
            }
        }
        // Storage is written only when a stamp changed.
        if (needOverride)
        {
            _RecordState();
        }
    }

    /// <summary>
    /// 从缓存初始化
    /// </summary>
    public IEnumerator LoadFromCache()
    {
        _Init();
        // 加载CDN配置
        bool isLoading = true;
        SingletonMono<HCDNManager>.Instance.ReadFile<HPlantManager.HAllPlantData>("PlantData.json", delegate (bool isSuccess, HPlantManager.HAllPlantData data) {
            if (isSuccess)
            {
                this._all = data.all;
            }
            isLoading = false;
        });
        // Ends only after the CDN callback runs; on failure the bundled table stays.
        while (isLoading)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 播种
    /// </summary>
    public void CheckPlants()
    {
        if (_isChecked)
        {
            return;
        }
        for (int i = 0; i < _all.Length; i++)
        {
            // Only species with no record at all get a seed, so an existing record keeps its
            // progress.
            if (!IsExistPlant(_all[i].id))
            {
                ReceivePlantSeed(_all[i].id);
                TrackUtil.CustomEvent("plant", "receive_seed", _all[i].id.ToString(), "check");
            }
        }
        _isChecked = true;
    }

    /// <summary>
    /// 获取指定位置上的植物
    /// </summary>
    public HPlantStateItem GetPosPlantState(int pos)
    {
        // Unplaced seeds all have pos 0, so asking for 0 returns one of them.
        return _states.plants.Find(it => it.pos == pos);
    }

    /// <summary>
    /// 获取植物配置信息
    /// </summary>
    public HPlantData GetPlantData(int id)
    {
        // Null when the id is not in the table.
        return Array.Find<HPlantData>(_all, it => it.id == id);
    }
    
    /// <summary>
    /// 是否存在某棵植物
    /// </summary>
    public bool IsExistPlant(int id)
    {
        return _states.plants.Exists(it => it.id == id);
    }
    
    /// <summary>
    /// 发放植物种子
    /// </summary>
    public void ReceivePlantSeed(int id)
    {
        // Ids of 0 or below are ignored. A repeated id adds a second record, so CheckPlants tests
        // IsExistPlant first.
        if (id > 0)
        {
            _states.plants.Add(new HPlantStateItem {
                id = id,
                sowTime = 0,
                state = 0,
                pos = 0,
                video = 0,
                videoBuff = 0
            });
            _RecordState();
        }
    }

    /// <summary>
    /// 发放成熟爱心奖励
    /// </summary>
    public int ReceivePlantHeartReward(int pos)
    {
        // No timing check is made here; any record at pos is paid out.
        HPlantStateItem plantState = _states.plants.Find(it => it.pos == pos);
        if (plantState != null)
        {
            // Restarts the cycle at now with state 2, so later steps measure only heartDuration.
            plantState.sowTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            plantState.state = 2;
            plantState.video = 0;
            plantState.videoBuff = 0;

            HPlantData data = GetPlantData(plantState.id);
            int heartCount = data.heartCount;
            // Draws 0 to 999; critProbability 50 gives a 5% crit chance.
            if (UnityEngine.Random.Range(0, 1000) < data.critProbability)
            {
                // 触发暴击
                heartCount = data.critHeartCount;
            }
            // Adds an offset from -floatHeartCount to +floatHeartCount; 10 with float 2 pays 8 to
            // 12.
            heartCount += UnityEngine.Random.Range(-data.floatHeartCount, data.floatHeartCount + 1);
            Singleton<HApartmentManager>.Instance.IncreaseHeart(heartCount);
            _RecordState();
            TrackUtil.CustomEvent("plant", "receive_heart", plantState.id.ToString(), pos.ToString());
            return heartCount;
        }
        return 0;
    }

    /// <summary>
    /// 播种
    /// </summary>
    public void PlantIn(int id, int pos)
    {
        // Uses the species' first record: placing a species again moves it and restarts its timer
        // instead of adding a plant.
        HPlantStateItem plantState = _states.plants.Find(it => it.id == id);
        if (plantState != null && pos > 0)
        {
            plantState.pos = pos;
            plantState.sowTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            plantState.state = 1;
            plantState.video = 0;
            plantState.videoBuff = 0;
            _RecordState();
        }
    }

    /// <summary>
    /// 获取到首个爱心所需的时间
    /// </summary>
    public int GetFirstPlantDuration(HPlantData data)
    {
        // Example: heartDuration 60, growStepDuration 30, growStepCount 4 → 150.
        return data.heartDuration + data.growStepDuration * (data.growStepCount - 1);
    }

    /// <summary>
    /// 增加视频buff
    /// </summary>
    public void IncreaseVideoBuff(int posId)
    {
        // 减少的时间是当前时间与结束时间之间时间差的一半
        HPlantStateItem state = GetPosPlantState(posId);
        HPlantData data = GetPlantData(state.id);
        int now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        // A growing plant uses the full first-harvest time, and any other state uses
        // heartDuration.
        int duration = state.state == 1 ? GetFirstPlantDuration(data) : data.heartDuration;
        // Example: sowTime 1000, duration 150, now 1050, buff 0 → 100 left, so the buff grows by
        // 50; a later video halves what is then left.
        int surplusTime = state.sowTime + duration - now - state.videoBuff;
        state.video++;
        if (surplusTime > 0)
        {
            // Integer division: 1 left adds nothing.
            state.videoBuff += surplusTime / 2;
        }
        _RecordState();
    }

    // 记录状态
    private void _RecordState()
    {
        PlayerPrefsManager.Plant = JsonUtility.ToJson(_states);
        if (onStateUpdated != null)
        {
            onStateUpdated();
        }
    }

    /// <summary>
    /// 获取植物的阶段
    /// </summary>
    public int GetPlantStep(HPlantStateItem plantState)
    {
        if (plantState != null)
        {
            HPlantData data = GetPlantData(plantState.id);
            int now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            // Elapsed time since sowTime, with the video buff added.
            int duration = now - plantState.sowTime + plantState.videoBuff;
            int step = 0;
            if (plantState.state == 1)
            {
                if (duration >= GetFirstPlantDuration(data))
                {
                    // Ready stage: growStepCount, or one less when the species gives no hearts.
                    step = data.growStepCount;
                    if (data.heartCount == 0)
                    {
                        step--;
                    }
                }
                else
                {
                    // Example with step length 30 and count 4: 70 → 2, 149 → 4 capped to 3.
                    step = Mathf.Min(duration / data.growStepDuration, data.growStepCount - 1);
                }
            }
            else
            {
                if (duration >= data.heartDuration)
                {
                    step = data.growStepCount;
                    if (data.heartCount == 0)
                    {
                        step--;
                    }
                }
                else
                {
                    // A harvested plant holds its last growth stage until heartDuration has
                    // passed.
                    step = data.growStepCount - 1;
                }
            }
            return step;
        }
        // -1 means no plant was given.
        return -1;
    }
}
