/*
 * Runs a garden feature in which beds grow plants. It reads bed and plant tables from bundled
 * resources, then replaces them with CDN copies when those reads succeed. Player progress is kept
 * in one state object and stored as JSON under a single key. This covers unlocked beds with their
 * levels and growth, unlocked plants with levels, inventory and sow counts, and per-bed video
 * counters. The unlock, upgrade, sow and reap methods check heart and coin against table costs,
 * deduct them and update state, then save through _RecordState, which also raises onStateUpdated.
 * LoadFromCache must run first, because the other members dereference the tables and state that
 * _Init fills.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;
using Weldenex;
using DG.Tweening;

//种植管理器
public class HBusinessPlantManager : Singleton<HBusinessPlantManager>
{
    /// <summary>
    /// Bed seeded at level 1 into a fresh state, so a new player always owns one bed.
    /// </summary>
    public const int FIRST_BED_ID = 1001;
    /// <summary>
    /// Plant seeded as unlocked into a fresh state; PlantIn grants its free first sow only for this
    /// id.
    /// </summary>
    public const int FIRST_PLANT_ID = 10001;
    /// <summary>
    /// PlayerPrefsExt key holding the whole serialized HBPlantState.
    /// </summary>
    const string DB_KEY = "BusinessPlant";

    /// <summary>
    /// One plant-table row per (id, level), with levels chained through nextLevel. The condition
    /// fields are unlock or upgrade costs, plantCoin and plantHeart are sowing costs,
    /// quantityMin..quantityMax is the inclusive yield range, and growStepCount times
    /// growStepDuration drives growth timing.
    /// </summary>
    [System.Serializable]
    public class HBPlantData
    {
        public int id;
        public int level;
        public int nextLevel;
        public string name;
        public string desc;
        public int conditionLevel;
        public int conditionHeart;
        public float conditionCoin;
        public int conditionTimes;
        public float plantCoin;
        public int plantHeart;
        public float sellCoin;
		public int sellHeart;
		public int sellShopExp;
        public int quantityMin;
        public int quantityMax;
        public int growStepCount;
        public int growStepDuration;
        public int growHeart;
    }

    /// <summary>
    /// Wrapper object, because JsonUtility needs an object at the JSON root rather than a bare
    /// array.
    /// </summary>
    [System.Serializable]
    public class HAllBPlantData
    {
        public HBPlantData[] all;
    }


    /// <summary>
    /// One bed-table row per (bed id, level). accDuration is passed as a percent speed-up to
    /// IncreasePlantBuff, and conditionVideo is the number of views IncBedVideoTimes counts before
    /// acting.
    /// </summary>
    [System.Serializable]
    public class HBBedData
    {
        public int id;
        public int level;
        public int nextLevel;
        public int conditionId;
        public int conditionLevel;
        public int conditionHeart;
        public float conditionCoin;
        public int accDuration;
        public int conditionVideo;
    }

    [System.Serializable]
    public class HAllBBedData
    {
        public HBBedData[] all;
    }


    /// <summary>
    /// Runtime state of one owned bed. plantId 0 means empty, sowTime is in DateTimeUtil seconds,
    /// buff is seconds of growth credited ahead of real time, and quantity is a cached yield roll
    /// where 0 means not rolled yet.
    /// </summary>
    [System.Serializable]
    public class HBBedStateItem
    {
        public int bedId;
        public int level;
        public int plantId;
        public int sowTime;
        public int buff;
        public int buffTimes;
        public int quantity;

        /// <summary>
        /// Reads the level from the global plant state, not from the bed. A plant upgraded while
        /// growing therefore changes the table row that growth and yield use for this bed.
        /// </summary>
        public int plantLevel
        {
            get
            {
                if(plantId > 0)
                {
                    return Singleton<HBusinessPlantManager>.Instance.GetPlantState(plantId).level;
                }
                return 0;
            }
        }
    }

    /// <summary>
    /// One unlocked plant: quantity is the inventory count and times counts how often it was sown.
    /// </summary>
    [Serializable]
    public class HBPlantStateItem
    {
        public int id;
        public int level;
        public int quantity;
        public int times;
    }

    /// <summary>
    /// Video views counted toward unlocking or upgrading one bed.
    /// </summary>
    [Serializable]
    public class HBBedVideoStateItem
    {
        public int bedId;
        public int times;
    }

    /// <summary>
    /// Root persisted object. isSowed records that the free first sow has been used.
    /// </summary>
    [Serializable]
    public class HBPlantState
    {
        public List<HBBedVideoStateItem> bedVideos;
        public List<HBBedStateItem> beds;
        public List<HBPlantStateItem> plants;
        public bool isSowed;
    }

    HBBedData[] _bedDatas;
    HBPlantData[] _plantDatas;
    HBPlantState _states;
    /// <summary>
    /// Lazily built list of distinct plant ids; see GetBPlantIds.
    /// </summary>
    List<int> _plantIds;

	public bool isSowed {
		get {
			return _states.isSowed;
		}
	}

	public List<HBPlantStateItem> plantStates
	{
		get
		{
			return _states.plants;
		}
	}

    /// <summary>
    /// Raised synchronously after every save in _RecordState.
    /// </summary>
    public event Action onStateUpdated;

    /// <summary>
    /// Loads tables first, then state. With no stored JSON it seeds the first plant and first bed,
    /// both at level 1.
    /// </summary>
    void _Init()
    {
        //bed data
        TextAsset textAsset = Resources.Load("Table/BBedData") as TextAsset;
        if (textAsset != null)
        {
            HAllBBedData allData = JsonUtility.FromJson<HAllBBedData>(textAsset.text);
            _bedDatas = allData.all;
        }

        //plant data
        textAsset = Resources.Load("Table/BPlantData") as TextAsset;
        if (textAsset != null)
        {
            HAllBPlantData allData = JsonUtility.FromJson<HAllBPlantData>(textAsset.text);
            _plantDatas = allData.all;
        }

        //load state
        string json = PlayerPrefsExt.GetString(DB_KEY);
        if (!string.IsNullOrEmpty(json))
        {
            _states = JsonUtility.FromJson<HBPlantState>(json);
        }
        if (_states == null)
        {
            _states = new HBPlantState
            {
                plants = new List<HBPlantStateItem>{
                        new HBPlantStateItem{
                                id = FIRST_PLANT_ID,
                                level = 1,
                                quantity = 0,
                                times = 0
                            }
                    },
                beds = new List<HBBedStateItem>{
                            new HBBedStateItem{
                                    bedId = FIRST_BED_ID,
                                    level = 1,
                                    plantId = 0,
                                    sowTime = 0,
                                    buff = 0,
                                    buffTimes = 0,
                                    quantity = 0
                                }
                        }
            };
        }
        // Makes sure the video list is non-null before GetBedVideoState and IncBedVideoTimes call
        // Find and Add on it.
        if (_states.bedVideos == null)
        {
            _states.bedVideos = new List<HBBedVideoStateItem>();
        }
    }

    /// <summary>
    /// Coroutine. It runs _Init, then issues two CDN reads one after the other and yields a frame
    /// at a time until each callback clears isLoading. A failed read leaves the resource-table copy
    /// in place.
    /// </summary>
    public IEnumerator LoadFromCache()
    {
        _Init();

        //load remote file
        bool isLoading = true;
        SingletonMono<HCDNManager>.Instance.ReadFile<HAllBBedData>("BBedData.json", (bool isSuccess, HAllBBedData data) =>
        {
            if (isSuccess)
            {
                _bedDatas = data.all;
            }
            isLoading = false;
        });
        while (isLoading)
        {
            yield return null;
        }


        // Reset before the second read so the loop below waits for its callback instead of exiting
        // at once.
        isLoading = true;
        SingletonMono<HCDNManager>.Instance.ReadFile<HAllBPlantData>("BPlantData.json", (bool isSuccess, HAllBPlantData data) =>
        {
            if (isSuccess)
            {
                _plantDatas = data.all;
            }
            isLoading = false;
        });
        while (isLoading)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Returns null when no row matches the id and level pair.
    /// </summary>
    public HBBedData GetBBedData(int bedId, int level)
    {
        return Array.Find(_bedDatas, it => it.id == bedId && it.level == level);
    }

    public HBBedStateItem GetBedState(int bedId)
    {
        return _states.beds.Find(it => it.bedId == bedId);
    }

    public HBBedVideoStateItem GetBedVideoState(int bedId)
    {
        return _states.bedVideos.Find(it => it.bedId == bedId);
    }

    /// <summary>
    /// Distinct ids in table order, built on first call. Later table replacement does not refresh
    /// this cache.
    /// </summary>
    public List<int> GetBPlantIds()
    {
        if (_plantIds == null)
        {
            _plantIds = new List<int>();
            for (int i = 0; i < _plantDatas.Length; i++)
            {
                if (!_plantIds.Contains(_plantDatas[i].id))
                {
                    _plantIds.Add(_plantDatas[i].id);
                }
            }
        }
        return _plantIds;
    }

    public HBPlantData GetPlantData(int id, int level)
    {
        return Array.Find(_plantDatas, it => it.id == id && it.level == level);
    }

    public HBPlantStateItem GetPlantState(int id)
    {
        return _states.plants.Find(it => it.id == id);
    }

    public List<HBPlantStateItem> GetInventoryPlantStates()
    {
        return _states.plants.FindAll(it => it.quantity > 0);
    }

    /// <summary>
    /// Picks the level-1 row of a plant not yet unlocked that has the lowest conditionLevel. Ties
    /// keep the earlier table row because the comparison is strict. Returns null when every plant
    /// is unlocked.
    /// </summary>
    public HBPlantData GetNearUnlockPlantData()
    {
        List<HBPlantData> valids = new List<HBPlantData>();
        for (int i = 0; i < _plantDatas.Length; i++)
        {
            if (_plantDatas[i].level == 1 && !_states.plants.Exists(it => it.id == _plantDatas[i].id))
            {
                valids.Add(_plantDatas[i]);
            }
        }

        if (valids.Count > 0)
        {
            HBPlantData retPlant = valids[0];
            for (int i = 1; i < valids.Count; i++)
            {
                if (valids[i].conditionLevel < retPlant.conditionLevel)
                {
                    retPlant = valids[i];
                }
            }

            return retPlant;
        }
        return null;
    }


    /// <summary>
    /// Example with conditionVideo 3: views one and two only save the counter. The third view
    /// resets it to 0 and hands off to unlock (level-1 row) or level-up, which still check heart
    /// and coin. The reset is persisted only when that call reaches _RecordState.
    /// </summary>
    public void IncBedVideoTimes(HBBedData data)
    {
        HBBedVideoStateItem bedVideoState = GetBedVideoState(data.id);
        if (bedVideoState == null)
        {
            bedVideoState = new HBBedVideoStateItem { bedId = data.id, times = 0 };
            _states.bedVideos.Add(bedVideoState);
        }

        bedVideoState.times++;
        if (bedVideoState.times < data.conditionVideo)
        {
            _RecordState();
        }
        else
        {
            bedVideoState.times = 0;
            if (data.level == 1)
            {
                UnlockBed(data.id);
            }
            else
            {
                BedLevelUp(data.id);
            }
        }
    }

    // 解锁种植地
    public void UnlockBed(int bedId)
    {
        HBBedStateItem bedState = GetBedState(bedId);
        if (bedState == null)
        {
            HBBedData bedData = GetBBedData(bedId, 1);
            if (Singleton<HApartmentManager>.Instance.heart < bedData.conditionHeart)
            {
                PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"), 0);
                return;
            }
            if (SingletonMono<GameInfo>.Instance.Money < bedData.conditionCoin)
            {
                PopupFloatingTips.ShowTips(HLocalizationManager.Localize("coin_not_enough"), 0);
                return;
            }

            // Both checks come before either deduction, so a shortfall never charges one currency
            // without the other.
            Singleton<HApartmentManager>.Instance.IncreaseHeart(-bedData.conditionHeart);
            SingletonMono<GameInfo>.Instance.Money -= bedData.conditionCoin;

            _states.beds.Add(new HBBedStateItem
            {
                bedId = bedId,
                level = 1,
                plantId = 0,
                sowTime = 0,
                buff = 0,
                buffTimes = 0,
                quantity = 0
            });
            _RecordState();
            TrackUtil.CustomEvent("newgarden_plant", "soil_unlock", "" + bedId, "");
        }
        else
        {
            Weldenex.Debug.LogError("bed: " + bedId + " has been unlocked");
        }
    }

    //升级种植地
    public void BedLevelUp(int bedId)
    {
        // Returns silently at max level (nextLevel 0) or when the next row is missing. The cost
        // checks and deductions follow the same order as UnlockBed.
        HBBedStateItem bedState = GetBedState(bedId);
        if (bedState != null)
        {
            HBBedData currBedData = GetBBedData(bedId, bedState.level);
            if (currBedData != null && currBedData.nextLevel > 0)
            {
                HBBedData nextBedData = GetBBedData(bedId, currBedData.level + 1);
                if (nextBedData != null)
                {
                    if (Singleton<HApartmentManager>.Instance.heart < nextBedData.conditionHeart)
                    {
                        PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"), 0);
                        return;
                    }
                    if (SingletonMono<GameInfo>.Instance.Money < nextBedData.conditionCoin)
                    {
                        PopupFloatingTips.ShowTips(HLocalizationManager.Localize("coin_not_enough"), 0);
                        return;
                    }

                    Singleton<HApartmentManager>.Instance.IncreaseHeart(-nextBedData.conditionHeart);
                    SingletonMono<GameInfo>.Instance.Money -= nextBedData.conditionCoin;

                    bedState.level = currBedData.nextLevel;

                    // A growing plant gets the extra speed-up the new level adds. For example,
                    // accDuration 10 to 30 gives 20 percent of its remaining time.
                    if (bedState.plantId > 0 && nextBedData.accDuration > 0)
                    {
                        IncreasePlantBuff(bedId, nextBedData.accDuration - currBedData.accDuration);
                    }

                    _RecordState();
                    TrackUtil.CustomEvent("newgarden_plant", "fertilize", "" + bedId, "" + currBedData.nextLevel);
                }
            }
        }
        else
        {
            Weldenex.Debug.LogError("bed: " + bedId + " is locked");
        }
    }

    //解锁植物
    public void UnlockPlant(int plantId)
    {
        // Costs come from the level-1 plant row. A new plant starts at level 1 with empty
        // inventory. A duplicate unlock only logs an error.
        HBPlantStateItem plantState = GetPlantState(plantId);
        if (plantState == null)
        {
            HBPlantData plantData = GetPlantData(plantId, 1);
            if (Singleton<HApartmentManager>.Instance.heart < plantData.conditionHeart)
            {
                PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"), 0);
                return;
            }
            if (SingletonMono<GameInfo>.Instance.Money < plantData.conditionCoin)
            {
                PopupFloatingTips.ShowTips(HLocalizationManager.Localize("coin_not_enough"), 0);
                return;
            }

            Singleton<HApartmentManager>.Instance.IncreaseHeart(-plantData.conditionHeart);
            SingletonMono<GameInfo>.Instance.Money -= plantData.conditionCoin;

            _states.plants.Add(new HBPlantStateItem
            {
                id = plantId,
                level = 1,
                quantity = 0,
                times = 0
            });
            _RecordState();
            TrackUtil.CustomEvent("newgarden_plant", "plantalbum_unlock", "" + plantId, "");
        }
        else
        {
            Weldenex.Debug.LogError("plant: " + plantId + " has been unlocked");
        }
    }

    //植物升级
    public void PlantLevelUp(int plantId)
    {
        // Looks up the next row through nextLevel. The check-then-deduct order matches the other
        // unlock and upgrade methods.
        HBPlantStateItem plantState = GetPlantState(plantId);
        if (plantState != null)
        {
            HBPlantData currPlantData = GetPlantData(plantId, plantState.level);
            if (currPlantData != null && currPlantData.nextLevel > 0)
            {
                HBPlantData nextPlantData = GetPlantData(plantId, currPlantData.nextLevel);
                if (nextPlantData != null)
                {
                    if (Singleton<HApartmentManager>.Instance.heart < nextPlantData.conditionHeart)
                    {
                        PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"), 0);
                        return;
                    }
                    if (SingletonMono<GameInfo>.Instance.Money < nextPlantData.conditionCoin)
                    {
                        PopupFloatingTips.ShowTips(HLocalizationManager.Localize("coin_not_enough"), 0);
                        return;
                    }

                    Singleton<HApartmentManager>.Instance.IncreaseHeart(-nextPlantData.conditionHeart);
                    SingletonMono<GameInfo>.Instance.Money -= nextPlantData.conditionCoin;

                    plantState.level = currPlantData.nextLevel;

                    _RecordState();
                    TrackUtil.CustomEvent("newgarden_plant", "plant_upgrade", "" + plantState.id, "");
                }
            }
        }
        else
        {
            Weldenex.Debug.LogError("plant: " + plantId + " is locked");
        }
    }

    /// <summary>
    /// plantLevel selects the table row whose sowing costs are charged. Growth afterwards uses the
    /// plant's current level through plantLevel. An unknown bed does nothing.
    /// </summary>
    public void PlantIn(int bedId, int plantId, int plantLevel)
    {
        HBBedStateItem bedState = GetBedState(bedId);
        if (bedState != null)
        {
            HBPlantData plantData = GetPlantData(plantId, plantLevel);

            //历史里面没有播种过成功
            if (!_states.isSowed && plantId == FIRST_PLANT_ID)
            {
                // plantId must be set before IncreasePlantBuff, which reads plant data through the
                // bed state.
                bedState.plantId = plantId;
                bedState.sowTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
                bedState.buff = 0;
                bedState.buffTimes = 0;

                // This sow is free, and its 100 percent boost puts the plant straight at its last
                // step. For example, 4 steps of 60 s give a duration of 180, remaining 180 and
                // buff 180. The gap is then 180, so the step is min(3, 3) = 3, already reapable.
                IncreasePlantBuff(bedId, 100);// 第一次播种必然等于播种时间，加buff 100， 这样播种后，不会立即变成老化
                
                HBPlantStateItem plantState = GetPlantState(plantId);
                plantState.times++;

                _states.isSowed = true;
                _RecordState();

				// Example: bbed_plantin_exp_lv2 = 10, percent 5, plantLevel 3 gives (100 + 15) *
				// 10 / 100 = 11, with integer division dropping the half.
				int orignLvExp = Singleton<HConfigManager>.Instance.GetOrDefault("bbed_plantin_exp_lv" + bedState.level, 0);
				//种一次,当前等级对应的配置经验数*（100+植物加成百分比*当前植物等级）/100
				orignLvExp = (100 + Singleton<HConfigManager>.Instance.GetOrDefault("bplant_plantin_exp_lv_percent", 0) * bedState.plantLevel) * orignLvExp / 100;
				Singleton<HBusinessManager>.Instance.IncPlantExp(orignLvExp);

                return;
            }

            // Affordability is checked at full price, while the charge below applies the cat-skill
            // reduction.
            if (Singleton<HApartmentManager>.Instance.heart < plantData.plantHeart)
            {
                PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"), 0);
                return;
            }
            if (SingletonMono<GameInfo>.Instance.Money < plantData.plantCoin)
            {
                PopupFloatingTips.ShowTips(HLocalizationManager.Localize("coin_not_enough"), 0);
                return;
            }

            // Percent discount. For example, reduce 20 turns plantHeart 7 into 7 * 80 / 100 = 5
            // and plantCoin 50 into 40.
            int reduce = Singleton<CatBringUpManager>.Instance.GetFeatureValue(HCatSceneManager.BusinessSceneType.Default, CatBringUpSkillType.PlantGoldReduce);

            Singleton<HApartmentManager>.Instance.IncreaseHeart(-(plantData.plantHeart * (100 - reduce) / 100));
            SingletonMono<GameInfo>.Instance.Money -= plantData.plantCoin * (100 - reduce) / 100.0f;

            bedState.plantId = plantId;
            bedState.sowTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            bedState.buff = 0;
            bedState.buffTimes = 0;

            // The bed's level gives an immediate speed-up of accDuration percent of the new
            // plant's remaining time.
            HBBedData bedData = GetBBedData(bedId, bedState.level);
            if (bedData.accDuration > 0)
            {
                IncreasePlantBuff(bedId, bedData.accDuration);
            }

            HBPlantStateItem plantState0 = GetPlantState(plantId);
            plantState0.times++;

            _RecordState();

            int orignLvExp0 = Singleton<HConfigManager>.Instance.GetOrDefault("bbed_plantin_exp_lv" + bedState.level, 0);
            //种植一次,当前等级对应的配置经验数*（100+植物加成百分比*当前植物等级）/100
            orignLvExp0 = (100 + Singleton<HConfigManager>.Instance.GetOrDefault("bplant_plantin_exp_lv_percent", 0) * bedState.plantLevel) * orignLvExp0 / 100;
            Singleton<HBusinessManager>.Instance.IncPlantExp(orignLvExp0);

            TrackUtil.CustomEvent("newgarden_plant", "soil_plant", "" + bedState.plantId, "");
        }
    }

    /// <summary>
    /// The yield is rolled once and cached in bedState.quantity, so repeated calls return the same
    /// number until ReapBed clears it. Returns 0 for an unknown or empty bed.
    /// </summary>
    public int CalcReapQuantity(int bedId)
    {
        HBBedStateItem bedState = GetBedState(bedId);
        if (bedState != null)
        {
            if (bedState.quantity > 0)
            {
                return bedState.quantity;
            }

            if (bedState.plantId > 0)
            {
                HBPlantData plantData = GetPlantData(bedState.plantId, bedState.plantLevel);
                if (plantData != null)
                {
                    // Random.Range with ints excludes the maximum, so +1 makes quantityMax
                    // reachable. The cat skill then adds a flat bonus.
                    int baseQuantity = UnityEngine.Random.Range(plantData.quantityMin, plantData.quantityMax + 1);
					baseQuantity += Singleton<CatBringUpManager>.Instance.GetFeatureValue(HCatSceneManager.BusinessSceneType.Default, CatBringUpSkillType.GainPlantIncrease);

                    bedState.quantity = baseQuantity;
                    _RecordState();

                    return baseQuantity;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// True when any planted bed has reached its final step, growStepCount - 1.
    /// </summary>
    public bool IsReapEnable()
    {
        for (int i = 0; i < _states.beds.Count; i++)
        {
            if (_states.beds[i].plantId > 0 && _states.beds[i].plantLevel > 0)
            {
                HBPlantData plantData = GetPlantData(_states.beds[i].plantId, _states.beds[i].plantLevel);
                if (GetBedPlantStep(_states.beds[i]) >= plantData.growStepCount - 1)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Does not check maturity itself. The yield comes from CalcReapQuantity and goes into the
    /// plant's inventory. The bed is then emptied but keeps its level.
    /// </summary>
    public void ReapBed(int bedId)
    {
        HBBedStateItem bedState = GetBedState(bedId);
        if (bedState != null && bedState.plantId > 0)
        {
            int quantity = CalcReapQuantity(bedId);

            //加到背包中
            HBPlantStateItem plantState = GetPlantState(bedState.plantId);
            if (plantState != null)
            {
                plantState.quantity += quantity;
            }

			// Example: bbed_reap_exp_lv1 = 2 and quantity 5 give 10. With percent 10 and
			// plantLevel 2 this becomes (100 + 20) * 10 / 100 = 12.
			int orignLvExp = Singleton<HConfigManager>.Instance.GetOrDefault("bbed_reap_exp_lv" + bedState.level, 0) * quantity;
			//当前等级对应的配置经验值*收货数量*（100+植物加成百分比*当前植物等级）/100
			orignLvExp = (100 + Singleton<HConfigManager>.Instance.GetOrDefault("bplant_reap_exp_lv_percent", 0) * bedState.plantLevel) * orignLvExp / 100;
			Singleton<HBusinessManager>.Instance.IncPlantExp(orignLvExp);

            //清空
            bedState.plantId = 0;
            bedState.buffTimes = 0;
            bedState.buff = 0;
            bedState.sowTime = 0;
            bedState.quantity = 0;

            _RecordState();
        }
    }

    /// <summary>
    /// Clamps at 0 when more is removed than is held. An unknown plant id does nothing.
    /// </summary>
    public void RemovePlantInventory(int plantId, int quantity)
    {
        HBPlantStateItem plantState = GetPlantState(plantId);
        if (plantState != null)
        {
            plantState.quantity -= quantity;
            if (plantState.quantity < 0)
            {
                plantState.quantity = 0;
            }
            _RecordState();
        }
    }

    /// <summary>
    /// Time from step 0 to the final step. For example, 4 steps of 60 s give 180 s, since the first
    /// step starts at sowing.
    /// </summary>
    public int GetPlantDuration(HBPlantData data)
    {
        return data.growStepDuration * (data.growStepCount - 1);
    }

    public bool IsExistPlantInBed()
    {
        return _states.beds.Exists(it => it.plantId > 0);
    }

    /// <summary>
    /// Applies a 50 percent speed-up to every planted bed. It still saves at the end when no bed is
    /// planted, which raises onStateUpdated.
    /// </summary>
    public void IncreaseAllPlantBuff(int seconds)
    {
        HBBedStateItem bedState = null;
        for (int i = 0; i < _states.beds.Count; i++)
        {
            bedState = _states.beds[i];
            if (bedState.plantId > 0)
            {
                IncreasePlantBuff(bedState.bedId, 50);
            }
        }
        _RecordState();
    }

    // 按比例加速
    public void IncreasePlantBuff(int bedId, int percent = 50)
    {
        HBBedStateItem bedState = GetBedState(bedId);
        HBPlantData plantData = GetPlantData(bedState.plantId, bedState.plantLevel);
        int nowSeconds = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        int duration = GetPlantDuration(plantData);

        //计算老化剩余, 然后增加百分比
        int remainSeconds = bedState.sowTime + duration - nowSeconds - bedState.buff;
        bedState.buffTimes += 1;
        if (remainSeconds > 0)
        {
            bedState.buff += remainSeconds * percent / 100;
        }
        _RecordState();
    }

    /// <summary>
    /// Serializes the full state on every change, flushes it, then notifies listeners.
    /// </summary>
    void _RecordState()
    {
        PlayerPrefsExt.SetString(DB_KEY, JsonUtility.ToJson(_states));
        PlayerPrefsExt.Save();

        if (onStateUpdated != null)
        {
            onStateUpdated();
        }
    }

    /// <summary>
    /// Elapsed seconds plus buff, divided by the step duration and capped at the final step. For
    /// example, gap 130 with 60 s steps and a count of 4 gives step 2. Returns -1 for a null or
    /// empty bed.
    /// </summary>
    public int GetBedPlantStep(HBBedStateItem bedState)
    {
        if (bedState != null && bedState.plantId > 0)
        {
            HBPlantData plantData = GetPlantData(bedState.plantId, bedState.plantLevel);

            int nowSeconds = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            int gap = nowSeconds - bedState.sowTime + bedState.buff;
            int step = Mathf.Min(gap / plantData.growStepDuration, plantData.growStepCount - 1);
            return step;
        }
        return -1;
    }

    /// <summary>
    /// Sprite names use a fixed level part of 1. Step 0, or a missing step sprite, falls back to
    /// the first plant's step-0 sprite.
    /// </summary>
    public Sprite GetPlantPhoto(int plantId, int level, int step)
    {
        if (step == 0)
        {
            return Resourcer.Instance.GetSprite("BusinessScene_00", "bplant_10001_1_0");
        }

        Sprite ret = Resourcer.Instance.GetSprite("BusinessScene_00", "bplant_" + plantId + "_1_" + step);
        if (ret == null)
        {
            return Resourcer.Instance.GetSprite("BusinessScene_00", "bplant_10001_1_0");
        }
        return ret;
    }

    /// <summary>
    /// The icon name likewise uses a fixed level part of 1, whatever level is passed.
    /// </summary>
    public Sprite GetPlantIcon(int plantId, int level)
    {
        return Resourcer.Instance.GetSprite("BusinessScene_00", "icon_bplant_" + plantId + "_1");
    }
}
