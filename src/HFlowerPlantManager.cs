/*
 * Keeps the flower-garden state: a species table loaded from JSON, the player's seed stock,
 * planted items, shop tips already shown and the flower each cat wears. LoadFromCache must run
 * before any other member, because _Init creates _states, loads the bundled table and saved state,
 * and repairs timestamps; the table from the CDN replaces the bundled one once its callback fires.
 * Growth is measured as now minus sowTime plus videoBuff, compared against the species durations
 * by GetPlantStep, IsMatured and IncreaseVideoBuff. Methods that change state end in _RecordState,
 * which saves the whole state as JSON and raises onStateUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 花植物
/// </summary>
public class HFlowerPlantManager : Singleton<HFlowerPlantManager>
{
    /// <summary>
    /// 植物配置数据
    /// </summary>
    [Serializable]
    public class HFlowerPlantData
    {
        public int id;
        public int type;
        public string name;
        public string desc;
        public int rare;
        /// <summary>
        /// The id of another species whose maturity unlocks this seed's shop tip; 0 means no
        /// condition, and a negative value never unlocks it.
        /// </summary>
        public int condition;
        /// <summary>
        /// BuySeed treats priceType 1 as paying with videos, price being the number of videos per
        /// seed; any other value adds one seed per call.
        /// </summary>
        public int priceType;
        public int price;
        public int growPrice;
        /// <summary>
        /// A growing plant shows stages 0 to growStepCount-1, each lasting growStepDuration;
        /// heartDuration is the extra wait after the last stage before hearts can be collected.
        /// </summary>
        public int growStepCount;
        public int growStepDuration;
        public int heartDuration;
        public int heartCount;
        /// <summary>
        /// Chance out of 1000: 50 gives a 5% chance that critHeartCount replaces heartCount.
        /// </summary>
        public int critProbability;
        public int critHeartCount;
        public int floatHeartCount;
    }

    /// <summary>
    /// 全部植物配置数据
    /// </summary>
    [Serializable]
    public class HAllFlowerPlantData
    {
        public HFlowerPlantData[] all;
    }

    /// <summary>
    /// 植物种植状态信息
    /// </summary>
    [Serializable]
    public class HFlowerPlantStateItem
    {
        public int pos;
        public int id;
        /// <summary>
        /// Stamp from DateTimeUtil.FromDateTime at planting or at the last harvest; videoBuff is
        /// added to the time elapsed since then.
        /// </summary>
        public int sowTime;
        /// <summary>
        /// 1 means growing toward the first harvest; 2 means harvested at least once and waiting
        /// only heartDuration again.
        /// </summary>
        public int state;
        /// <summary>
        /// Number of videos used in the current cycle; a harvest resets it to 0.
        /// </summary>
        public int video;
        public int videoBuff;
    }

    /// <summary>
    /// 种子数量状态信息
    /// </summary>
    [Serializable]
    public class HFlowerSeedStateItem
    {
        public int id;
        public int count;
        /// <summary>
        /// Videos counted toward the next seed for a priceType 1 species; it goes back to 0 when a
        /// seed is granted.
        /// </summary>
        public int videoTimes;
        /// <summary>
        /// Once set true, no method here clears it.
        /// </summary>
        public bool isMatured;
    }

    /// <summary>
    /// 装备信息
    /// </summary>
    [Serializable]
    public class HFlowerEquipStateItem
    {
        /// <summary>
        /// One entry per cat; a cat without an entry reads as flower 0.
        /// </summary>
        public int catId;
        public int id;
    }

    /// <summary>
    /// 状态集合
    /// </summary>
    [Serializable]
    public class HFlowerPlantState
    {
        public List<HFlowerPlantStateItem> plants;
        public List<HFlowerSeedStateItem> seeds;
        /// <summary>
        /// Species ids whose shop tip was already recorded, so IsSeedShopTipEnable returns false
        /// for them.
        /// </summary>
        public List<int> seedShopTips;
        public List<HFlowerEquipStateItem> equips;
        public bool isBought;
    }

    private HFlowerPlantData[] _all;
    /// <summary>
    /// 植物配置数据
    /// </summary>
    public HFlowerPlantData[] all { get { return _all; } }

    /// <summary>
    /// Null until _Init runs; every state accessor dereferences it.
    /// </summary>
    private HFlowerPlantState _states;
    /// <summary>
    /// 是否购买
    /// </summary>
    public bool isBought { get { return _states.isBought; } }
    /// <summary>
    /// 植物状态
    /// </summary>
    public List<HFlowerPlantStateItem> plantStates { get { return _states.plants; } }
    /// <summary>
    /// 种子状态
    /// </summary>
    public List<HFlowerSeedStateItem> seedStates { get { return _states.seeds; } }
    /// <summary>
    /// 状态更新
    /// </summary>
    public event Action onStateUpdated;

    /// <summary>
    /// 初始化，数据加载
    /// </summary>
    private void _Init()
    {
        // 加载配置文件
        TextAsset textAsset = Resources.Load("Table/FlowerPlantData") as TextAsset;
        // If the asset is missing, _all stays null until the CDN read succeeds.
        if (textAsset != null)
        {
            HAllFlowerPlantData allData = JsonUtility.FromJson<HAllFlowerPlantData>(textAsset.text);
            _all = allData.all;
        }

        // 加载种植状态信息
        string stateStr = PlayerPrefsManager.FlowerPlant;
        if (!string.IsNullOrEmpty(stateStr))
        {
            _states = JsonUtility.FromJson<HFlowerPlantState>(stateStr);
        }
        // Covers both an empty saved string and JSON that parses to null.
        if (_states == null)
        {
            _states = new HFlowerPlantState
            {
                plants = new List<HFlowerPlantStateItem>(),
                seeds = new List<HFlowerSeedStateItem>(),
                seedShopTips = new List<int>(),
                equips = new List<HFlowerEquipStateItem>(),
                isBought = false,
            };
        }
        // The repair uses the bundled table, because the CDN table is only read afterwards.
        _HotFix();
    }

    // 修正之前版本的植物状态数据
    private void _HotFix()
    {
        bool needOverride = false;
        int nowTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        for (int i = 0; i < _states.plants.Count; i++)
        {
            HFlowerPlantStateItem plantState = _states.plants[i];
            // Example: now 1000, first-harvest duration 150, saved sowTime 5000 → sowTime becomes
            // 850, so the plant reads as exactly mature. Future stamps within 10 of now are left
            // alone.
            if (plantState.id > 0 && plantState.state > 0 && plantState.sowTime > nowTime + 10)
            {
                // 计算播种起始时间
                plantState.sowTime = nowTime - GetFirstPlantDuration(GetPlantData(plantState.id));
                needOverride = true;
            }
        }
        // Nothing is saved unless a stamp was rewritten.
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
        SingletonMono<HCDNManager>.Instance.ReadFile<HFlowerPlantManager.HAllFlowerPlantData>("FlowerPlantData.json", delegate (bool isSuccess, HFlowerPlantManager.HAllFlowerPlantData data)
        {
            // On failure the table loaded by _Init stays in use.
            if (isSuccess)
            {
                this._all = data.all;
            }
            isLoading = false;
        });
        // The coroutine waits one frame at a time and ends only after the callback has run.
        while (isLoading)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 获取指定位置上的植物
    /// </summary>
    public HFlowerPlantStateItem GetPosPlantState(int pos)
    {
        // First plant at pos, or null if none.
        return _states.plants.Find(it => it.pos == pos);
    }

    /// <summary>
    /// 获取植物配置信息
    /// </summary>
    public HFlowerPlantData GetPlantData(int id)
    {
        // Null when the id is not in the table.
        return Array.Find(_all, it => it.id == id);
    }

    /// <summary>
    /// 获取种子状态信息
    /// </summary>
    public HFlowerSeedStateItem GetSeedState(int id)
    {
        return _states.seeds.Find(it => it.id == id);
    }

    /// <summary>
    /// 获取指定类型的种子状态信息
    /// </summary>
    public List<HFlowerSeedStateItem> GetSeedStates(int type)
    {
        // Every stored seed id must exist in the table, because the type test dereferences
        // GetPlantData's result.
        return _states.seeds.FindAll(it => GetPlantData(it.id).type == type);
    }


    /// <summary>
    /// 是否成熟
    /// </summary>
    public bool IsMatured(int id)
    {
        // Not a pure query: it can latch the species' isMatured flag.
        return _AdjustPlantMatureState(id);
    }

    /// <summary>
    /// 调整成熟状态
    /// </summary>
    private bool _AdjustPlantMatureState(int id)
    {
        HFlowerSeedStateItem seedState = GetSeedState(id);
        if (seedState == null)
        {
            // A species that was never bought or planted counts as not mature.
            return false;
        }
        if (seedState.isMatured)
        {
            return true;
        }
        HFlowerPlantData plantData = GetPlantData(id);
        // Same sum as GetFirstPlantDuration.
        int growDuration = plantData.heartDuration + plantData.growStepDuration * (plantData.growStepCount - 1);
        int now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        // Any planted item of this species counts; state 2 qualifies immediately, otherwise the
        // elapsed time plus videoBuff must reach the full growth time.
        bool isMatured = _states.plants.Exists(it => it.id == id && (it.state == 2 || now - it.sowTime + it.videoBuff >= growDuration));
        if (isMatured)
        {
            // This change is written to storage only by a later _RecordState call.
            seedState.isMatured = true;
        }
        return seedState.isMatured;
    }

    /// <summary>
    /// 购买种子
    /// </summary>
    public void BuySeed(int id)
    {
        HFlowerPlantData data = GetPlantData(id);
        // Example with price 3: the first call creates the entry with videoTimes 1, the second
        // makes it 2, and the third reaches 3, adds one seed and resets the count to 0. With price
        // 1 the first call grants a seed at once.
        if (data.priceType == 1)
        {
            HFlowerSeedStateItem seedState = GetSeedState(id);
            if (seedState == null)
            {
                seedState = new HFlowerSeedStateItem {
                    id = id,
                    count = 0,
                    videoTimes = 1
                };
                _states.seeds.Add(seedState);
            }
            else
            {
                seedState.videoTimes++;
            }
            if (seedState.videoTimes >= data.price)
            {
                // 增加种子数量
                seedState.count++;
                // 重置
                seedState.videoTimes = 0;
            }
        }
        else
        {
            // One seed per call; price is not deducted in this method.
            HFlowerSeedStateItem seedState = GetSeedState(id);
            if (seedState == null)
            {
                seedState = new HFlowerSeedStateItem
                {
                    id = id,
                    count = 1,
                    videoTimes = 0
                };
                _states.seeds.Add(seedState);
            }
            else
            {
                seedState.count++;
            }
        }
        // Set by any purchase, including a partial video purchase.
        _states.isBought = true;
        _RecordState();
    }

    /// <summary>
    /// 发放成熟爱心奖励
    /// </summary>
    public int ReceivePlantHeartReward(int pos)
    {
        HFlowerPlantStateItem plantState = _states.plants.Find(it => it.pos == pos);
        if (plantState != null)
        {
            // Restarts the cycle at now with state 2, so the next hearts wait only heartDuration.
            plantState.sowTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            plantState.state = 2;
            plantState.video = 0;
            plantState.videoBuff = 0;

            HFlowerPlantData data = GetPlantData(plantState.id);
            int heartCount = data.heartCount;
            // Random.Range over ints excludes the upper bound, so it draws 0 to 999.
            if (UnityEngine.Random.Range(0, 1000) < data.critProbability)
            {
                // 触发暴击
                heartCount = data.critHeartCount;
            }
            // The int range -f to f+1 yields an offset from -f to f; heartCount 10 with float 2
            // pays 8 to 12.
            heartCount += UnityEngine.Random.Range(-data.floatHeartCount, data.floatHeartCount + 1);
            Singleton<HApartmentManager>.Instance.IncreaseHeart(heartCount);
            // State is now 2, so this latches the species as matured.
            _AdjustPlantMatureState(plantState.id);
            _RecordState();
            TrackUtil.CustomEvent("flower_plant", "receive_heart", plantState.id.ToString(), pos.ToString());
            return heartCount;
        }
        return 0;
    }

    /// <summary>
    /// 种植
    /// </summary>
    public void PlantIn(int id, int pos)
    {
        HFlowerSeedStateItem seedState = _states.seeds.Find(it => it.id == id);
        // Nothing happens without a seed in stock; a new plant record is added for pos.
        if (seedState != null && seedState.count > 0)
        {
            _states.plants.Add(new HFlowerPlantStateItem
            {
                id = id,
                pos = pos,
                sowTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now()),
                state = 1,
                video = 0,
                videoBuff = 0
            });
            seedState.count--;
            _RecordState();
        }
    }

    /// <summary>
    /// 铲除植物
    /// </summary>
    public void UnrootPlant(int pos)
    {
        HFlowerPlantStateItem plantState = GetPosPlantState(pos);
        if (plantState != null)
        {
            // The seed used for this plant is not returned to stock.
            _states.plants.Remove(plantState);
            _RecordState();
        }
    }

    /// <summary>
    /// 获取到首个爱心所需的时间
    /// </summary>
    public int GetFirstPlantDuration(HFlowerPlantData data)
    {
        // Example: heartDuration 60, growStepDuration 30, growStepCount 4 → 60 + 30 × 3 = 150.
        return data.heartDuration + data.growStepDuration * (data.growStepCount - 1);
    }

    /// <summary>
    /// 增加视频buff
    /// </summary>
    public void IncreaseVideoBuff(int posId)
    {
        // 减少的时间是当前时间与结束时间之间时间差的一半
        HFlowerPlantStateItem state = GetPosPlantState(posId);
        HFlowerPlantData data = GetPlantData(state.id);
        int now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        // Growing plants use the full first-harvest time; harvested plants use heartDuration only.
        int duration = state.state == 1 ? GetFirstPlantDuration(data) : data.heartDuration;
        // Time still left, with earlier buffs subtracted. Example: sowTime 1000, duration 150, now
        // 1050, videoBuff 0 → 100 left, buff +50; a second video at 1060 leaves 40 and adds 20.
        int surplusTime = state.sowTime + duration - now - state.videoBuff;
        // The video count goes up even when the plant is already ready.
        state.video++;
        if (surplusTime > 0)
        {
            state.videoBuff += surplusTime / 2;
        }
        _RecordState();
    }

    // 记录状态
    private void _RecordState()
    {
        // The whole state is serialized on each call, so listeners always see saved data.
        PlayerPrefsManager.FlowerPlant = JsonUtility.ToJson(_states);
        if (onStateUpdated != null)
        {
            onStateUpdated();
        }
    }

    /// <summary>
    /// 种子明星店提示状态是否可用
    /// </summary>
    public bool IsSeedShopTipEnable(HFlowerPlantData data)
    {
        // 是否记录
        if (_states.seedShopTips.Contains(data.id))
        {
            return false;
        }
        // 无条件
        if (data.condition == 0)
        {
            return true;
        }
        // 是否成熟
        if (data.condition > 0 && IsMatured(data.condition))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 种子明星店提示状态是否可用
    /// </summary>
    public bool IsSeedShopTipEnable()
    {        
        // True if any species' tip is still pending.
        for (int i = 0; i < _all.Length; i++)
        {
            if (IsSeedShopTipEnable(_all[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 记录种子明星店提示状态
    /// </summary>
    public void RecordSeedShopTipState()
    {
        // Records every species that qualifies now; ids already recorded fail the first test, so
        // none are added twice.
        for (int i = 0; i < _all.Length; i++)
        {
            if (IsSeedShopTipEnable(_all[i]))
            {
                _states.seedShopTips.Add(_all[i].id);
            }
        }
        _RecordState();
    }

    /// <summary>
    /// 获取猫装备的花
    /// </summary>
    public int GetCatEquipedFlower(int catId)
    {
        HFlowerEquipStateItem state = _states.equips.Find(it => it.catId == catId);
        if (state != null)
        {
            return state.id;
        }
        return 0;
    }

    /// <summary>
    /// 猫装备花
    /// </summary>
    public void EquipFlowerToCat(int catId, int id)
    {
        // Replaces the cat's flower if it has one; otherwise adds an entry.
        HFlowerEquipStateItem state = _states.equips.Find(it => it.catId == catId);
        if (state != null)
        {
            state.id = id;
        }
        else
        {
            _states.equips.Add(new HFlowerEquipStateItem {
                catId = catId,
                id = id
            });
        }
        _RecordState();
    }

    /// <summary>
    /// 获取植物的阶段
    /// </summary>
    public int GetPlantStep(HFlowerPlantStateItem plantState)
    {
        if (plantState != null)
        {
            HFlowerPlantData data = GetPlantData(plantState.id);
            int now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            // Elapsed time since sowTime, with the video buff added.
            int duration = now - plantState.sowTime + plantState.videoBuff;
            int step = 0;
            if (plantState.state == 1)
            {
                // Reaching the full time gives growStepCount, the ready stage, or growStepCount-1
                // for a species that yields no hearts.
                if (duration >= GetFirstPlantDuration(data))
                {
                    step = data.growStepCount;
                    if (data.heartCount == 0)
                    {
                        step--;
                    }
                }
                else
                {
                    // Example with growStepDuration 30, count 4: 70 → 2, 149 → 4 capped to 3.
                    step = Mathf.Min(duration / data.growStepDuration, data.growStepCount - 1);
                }
            }
            else
            {
                // After a harvest the plant stays at its last growth stage until heartDuration has
                // passed.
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
                    step = data.growStepCount - 1;
                }
            }
            return step;
        }
        // -1 signals no plant.
        return -1;
    }
}
