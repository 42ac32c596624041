/*
 * Owns all cat-raising data: the cat and level tables loaded from Resources, and a saved-state
 * list kept as one JSON string in PlayerPrefsExt. The cat table may later be replaced by the CDN
 * copy. refreshCatsData pairs each table row with its saved record, creates missing records,
 * resets daily counters and copies the record into the row. After that the row and the record must
 * stay in step, so each mutator changes the row, mirrors the values into the record and calls
 * SaveData. SaveData persists the list and raises onStateUpdated. LoadFromCache calls Init, so it
 * must run before any lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Weldenex;
using Debug = Weldenex.Debug;


public class CatBringUpManager : Singleton<CatBringUpManager>
{
    /// <summary>
    /// Raised through closeMenu; within this class that happens when growth reaches 100.
    /// </summary>
    public static event Action CloseMenu;

    private const string const_String_SavedDataKey = "CatBringUpDatas";

    private CatBringUpDatas _data;
    private CatBringLevelUpDatas _catLevelData;
    private CatBringUpSavedData _saveData;

    public CatBringUpData[] AllBringUpData
    {
        get
        {
            if (_data != null)
            {
                return _data.all;
            }
            return null;
        }
    }

    public void closeMenu()
    {
        if (CloseMenu != null)
        {
            CloseMenu();
        }
    }

    /// <summary>
    /// Raised after every SaveData call, even when no JSON was written.
    /// </summary>
    public event Action onStateUpdated;
    
    /// <summary>
    /// A missing table file is logged and leaves _data or _catLevelData null, which later lookups
    /// treat as no match. An empty stored string means nothing has been saved yet, so an empty list
    /// is created instead of parsing.
    /// </summary>
    private void Init()
    {
		var textAsset = Resources.Load("Table/CatBringUpData") as TextAsset;
        if (textAsset != null)
        {
            _data = JsonUtility.FromJson<CatBringUpDatas>(textAsset.text);
        }
        else
        {
            Debug.Log("<color=#ff0000>No Find File CatBringUpData!! </color>");
        }

        textAsset = Resources.Load("Table/CatBringLevelUpData") as TextAsset;
        if (textAsset != null)
        {
            _catLevelData = JsonUtility.FromJson<CatBringLevelUpDatas>(textAsset.text);
        }
        else
        {
            Debug.Log("<color=#ff0000>No Find File CatBringLevelUpData!! </color>");
        }

        var json = PlayerPrefsExt.GetString(const_String_SavedDataKey, string.Empty);
        if (json == string.Empty)
        {
            _saveData = new CatBringUpSavedData();
            _saveData.CatsData = new List<CatBringUpSavedData_SingleCat>();
        }
        else
        {
            _saveData = JsonUtility.FromJson<CatBringUpSavedData>(json);
        }



        // Runs after both tables and the save are loaded, because refresh reads all of them.
        refreshCatsData();

        PlayerPrefsManager.onUserDataUpdated += _UpdateContent;
    }

    private void _UpdateContent()
    {
        Debug.Log("_UpdateContent In CatBringUpManager");
    }

    public void RefreshCatsData()
    {
        refreshCatsData();
    }

    private void refreshCatsData()
    {
        // A counter is reset once a full day (86400 seconds) has passed since its timestamp.
        // Timestamps hold midnight of the day of use, so a use at 15:00 stores that midnight. The
        // counter then clears from the next midnight on, when the difference reaches 86400.
        var curSeconds = DateTimeUtil.FromDateTime(UnbiasedTime.Instance.Now());
        if (_data != null && _data.all != null)
        {
            for (int i = 0; i < _data.all.Length; i++)
            {
                var tempBringUpData = _data.all[i];
                var saveData = getSavedData(tempBringUpData.id);

                if (curSeconds - saveData.norSpeedTime >= 86400.0f)
                {
                    saveData.norSpeedCount = 0;
                }

                if (curSeconds - saveData.adSpeedTime >= 86400.0f)
                {
                    saveData.adSpeedCount = 0;
                }

                if (curSeconds - saveData.adLevelTime >= 86400.0f)
                {
                    saveData.adLevelCount = 0;
                }
                // Copying into the row comes after the resets, so the row gets the cleared
                // counters.
                tempBringUpData.Init(saveData);
            }

            SaveData();
        }
    }

    public CatBringLevelUpData catLevelByCatID(int catId)
    {
        var data = GetCatBringUpData(catId);
        if (data == null)
        {
            return null;
        }

        return catLevelByCatIDAndLv(catId, data.level);
    }

    public CatBringLevelUpData catLevelByCatIDAndLv(int catId, int lv)
    {
        CatBringLevelUpData value = null;
        if (_catLevelData != null)
        {
            // Returns the first level row matching both cat id and level, or null.
            value = Array.Find(_catLevelData.all, cbu => cbu.id == catId && cbu.level == lv);
        }

        return value;
    }

    /// <summary>
    /// Unlike GetCatBringUpSavedData, this creates and stores a default record when none exists. It
    /// takes orderId from the table row if one is found.
    /// </summary>
    private CatBringUpSavedData_SingleCat getSavedData(int catId)
    {
        CatBringUpSavedData_SingleCat value = null;
        if (_saveData != null)
        {
            value = _saveData.CatsData.Find(c => c.id == catId);
        }

        if (value == null)
        {
            value = new CatBringUpSavedData_SingleCat();
            value.id = catId;
            value.InScene = HCatSceneManager.BusinessSceneType.CatBringUp;
            value.workPlace = -1;
            value.IsBuyed = false;

            var data = GetCatBringUpData(catId);
            if (data == null)
            {
                Debug.Log("<color=#ff0000>No data in CatBringUpManager's ConvertDataToDictionary </color>");
            }
            else
            {
                value.orderId = data.order;
            }

            // The new record joins the saved list at once, so the next SaveData writes it.
            _saveData.CatsData.Add(value);
        }

        return value;
    }

    public CatBringUpData GetCatBringUpData(int catId)
    {
        if (_data != null && _data.all != null)
        {
            return Array.Find(_data.all, cbu => cbu.id == catId);
        }

        return null;
    }

    public CatBringUpData GetCatBringUpDataByPlace(HCatSceneManager.BusinessSceneType scene,int workPlace)
    {


        if (_data != null && _data.all != null)
        {
            // Matches on the runtime scene and work place, so the result depends on state that
            // refresh has already copied in.
            return Array.Find(_data.all, cbu => cbu.InScence == scene && cbu.workPlace == workPlace);

        }

        return null;
    }

    /// <summary>
    /// Returns null when no record exists and never creates one.
    /// </summary>
    public CatBringUpSavedData_SingleCat GetCatBringUpSavedData(int catId)
    {
        if (_saveData != null && _saveData.CatsData != null)
        {
            return _saveData.CatsData.Find(cbd => cbd.id == catId);

        }

        return null;
    }

    /// <summary>
    /// Sums skill values from cats that have a work place in the given scene. The garden skill is
    /// tested first, so if both skill types match, only gardenSkillParam is added. Cats with no
    /// level row for their current level are skipped. Two placed cats with garden params 5 and 3
    /// give 8.
    /// </summary>
    public int GetFeatureValue(HCatSceneManager.BusinessSceneType scene,CatBringUpSkillType skillType)
    {
        int value = 0;

        foreach (var catData in _data.all)
        {
            if (catData.InScence == scene && catData.workPlace != -1)
            {
               var catLv = catLevelByCatID(catData.id);
               if (catLv == null)
               {
                   continue;
               }
               if (catLv.gardenSkillType == skillType)
               {
                   value += catLv.gardenSkillParam;
               } else if (catLv.floristSkillType == skillType)
               {
                   value += catLv.floristSkillParam;
               } 
            }
        }

        return value;
    }


    #region Public Func
    public IEnumerator LoadFromCache()
    {
        Init();

        var isLoading = true;
        // On success the CDN table replaces the one from Resources. Its rows are new objects, so
        // refresh runs again to copy saved state into them. On failure the Resources table stays.
        SingletonMono<HCDNManager>.Instance.ReadFile<CatBringUpDatas>("CatBringUpData.json",
            (bool isSuccess, CatBringUpDatas data) =>
            {
                if (isSuccess)
                {
                    _data = data;
                    refreshCatsData();
                }

                isLoading = false;
            }
        );

        // Yields one frame at a time until the read callback reports, whether it succeeded or not.
        while (isLoading)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Returns the first row with owner 1, or null.
    /// </summary>
    public CatBringUpData GetOwnerCat()
    {
        return Array.Find(_data.all, cbd => cbd.owner == 1);
    }



    public bool IsCatBringUpOpen
    {
        get
        {
            var ownerCat = GetOwnerCat();
            return ownerCat.IsUnlocked;
        }
    }

    public void CatToNewScene(int catId,HCatSceneManager.BusinessSceneType newScene)
    {
        var newData = GetCatBringUpData(catId);
        newData.InScence = newScene;
        
        var savedData = GetCatBringUpSavedData(catId);
        savedData.InScene = newScene;

        SaveData();
    }

    public void CatToWork(int catId,HCatSceneManager.BusinessSceneType newScene,int workPlace)
    {
        // A cat already at this scene and work place is first sent back to the CatBringUp scene
        // with no work place. If that cat is the one being moved, it is placed again below.
        var oldData = GetCatBringUpDataByPlace(newScene, workPlace);
        if (oldData != null)
        {
            oldData.InScence = HCatSceneManager.BusinessSceneType.CatBringUp;
            oldData.workPlace = -1;
            var oldSaveData = GetCatBringUpSavedData(oldData.id);
            oldSaveData.InScene = HCatSceneManager.BusinessSceneType.CatBringUp;
            oldSaveData.workPlace = -1;
        }

        var newData = GetCatBringUpData(catId);
        newData.InScence = newScene;
        newData.workPlace = workPlace;
        
        var newSaveData = GetCatBringUpSavedData(catId);
        newSaveData.InScene = newScene;
        newSaveData.workPlace = workPlace;

        // Moving into the CatBringUp scene itself leaves the cat with no work place.
        if (newScene == HCatSceneManager.BusinessSceneType.CatBringUp)
        {
            newData.workPlace = -1;
            newSaveData.workPlace = -1;
        }

        SaveData();
    }

    public void BuyCat(int catId, System.Action<bool, string> callBack = null)
    {
        var catData = GetCatBringUpData(catId);
        BuyCat(catData, callBack);
    }

    /// <summary>
    /// Gold is checked before hearts. The first shortfall is reported through the callback with a
    /// localized message and nothing changes. On success the cat is marked bought and saved before
    /// gold and hearts are deducted. A null cat is only logged, and the callback is not called.
    /// </summary>
    public void BuyCat(CatBringUpData catData, System.Action<bool, string> callBack = null)
    {
        if (catData != null)
        {
            var needGolds = catData.purchase_goldCount;
            var needHearts = catData.purchase_heartCount;

            var haveGolds = PlayerPrefsManager.Money;
            var haveHearts = HApartmentManager.Instance.heart;

            if (haveGolds < needGolds)
            {
                var language = HLocalizationManager.Localize("coin_not_enough");
                callBack?.Invoke(false, language);
                return;
            }

            if (haveHearts < needHearts)
            {
                var language = HLocalizationManager.Localize("heart_not_enough");
                callBack?.Invoke(false, language);
                return;
            }

            catData.IsBuyed = true;
            var savedCatData = getSavedData(catData.id);
            savedCatData.IsBuyed = true;
            SaveData();

            PlayerPrefsManager.Money -= needGolds;
            HApartmentManager.Instance.IncreaseHeart(-needHearts);

            callBack?.Invoke(true, string.Empty);
        }
        else
        {
            Debug.Log("<color=#ff0000>BuyCat but data is null!!!</color>");
        }


    }

    /// <summary>
    /// Same as BringUpCatByHeart, except that no hearts are spent.
    /// </summary>
    public void BringUpCatByNewHeart(CatBringUpData catData)
    {
        // Adds the per-heart growth step, counts one use and stamps today's midnight, so refresh
        // resets the count the next day. SaveCatData handles reaching 100.
        catData.GrowupPercent += catData.heartUpgradePercent;
		catData.norSpeedCount++;
        var norSpeed = DateTimeUtil.FromDateTime(new System.DateTime(UnbiasedTime.Instance.Now().Year,
            UnbiasedTime.Instance.Now().Month,
            UnbiasedTime.Instance.Now().Day, 0,0,0));
        catData.norSpeedTime = norSpeed;
        SaveCatData(catData);
        
        TrackUtil.CustomEvent("cat_breed", "breed_heart", string.Empty, string.Empty);

        if (catData.GrowupPercent >= 100)
        {
            closeMenu();
        }

    }

    public void BringUpCatByHeart(CatBringUpData catData)
    {
        catData.GrowupPercent += catData.heartUpgradePercent;
        catData.norSpeedCount++;
        var norSpeed = DateTimeUtil.FromDateTime(new System.DateTime(UnbiasedTime.Instance.Now().Year,
            UnbiasedTime.Instance.Now().Month,
            UnbiasedTime.Instance.Now().Day, 0,0,0));
        catData.norSpeedTime = norSpeed;
        SaveCatData(catData);
        
        TrackUtil.CustomEvent("cat_breed", "breed_heart", string.Empty, string.Empty);
        
        // Hearts are spent after the growth has been saved.
        HApartmentManager.Instance.IncreaseHeart(-catData.heartUpgradeConsume);
        
        if (catData.GrowupPercent >= 100)
        {
            closeMenu();
        }
    }

    /// <summary>
    /// Mirrors growth and the speed-up counters into the saved record. When growth reaches 100 the
    /// cat gets level 1, in both the row and the record. A cat with owner above 0 also moves to the
    /// Default scene.
    /// </summary>
    public void SaveCatData(CatBringUpData catData)
    {
        var savedCatData = getSavedData(catData.id);
        savedCatData.norSpeedCount = catData.norSpeedCount;
        savedCatData.norSpeedTime = catData.norSpeedTime;
        savedCatData.adSpeedCount = catData.adSpeedCount;
        savedCatData.adSpeedTime = catData.adSpeedTime;
        savedCatData.GrowUpPercent = catData.GrowupPercent;
        if(catData.GrowupPercent >= 100)
        {
            catData.level = 1;
            savedCatData.Level = 1;
            if (catData.owner > 0)
            {
                catData.InScence = HCatSceneManager.BusinessSceneType.Default;
                savedCatData.InScene = HCatSceneManager.BusinessSceneType.Default;
            }
        }
        SaveData();
        if(catData.GrowupPercent >= 100)
        {
            closeMenu();
        }
    }

    /// <summary>
    /// Each call adds one experience point and then spends the level row's consumeLoves hearts. A
    /// level-up resets experience to 0 and drops any surplus. With needCount 3 and levelExp 2, the
    /// call reaches 3, so the level rises by one and experience returns to 0.
    /// </summary>
    public void normalUpgradeCatLevel(CatBringUpData catData)
    {
        var catLevel = Singleton<CatBringUpManager>.Instance.catLevelByCatID(catData.id);
        catData.levelExp = catData.levelExp + 1;
        TrackUtil.CustomEvent("cat_breed", "breed_lv_way", "1" ,""+catData.id);
        if (catData.levelExp >= catLevel.needCount)
        {
            catData.level = catData.level + 1;
            catData.levelExp = 0;
            TrackUtil.CustomEvent("cat_breed", "breed_cat_lv",""+catData.id,string.Empty);
        }
        SaveCatLevelData(catData);
        HApartmentManager.Instance.IncreaseHeart(-catLevel.consumeLoves);
    }

    /// <summary>
    /// Like the normal upgrade, but adds AdFeedCount experience, spends no hearts, and counts one
    /// ad use stamped with today's midnight. Surplus is dropped here too: experience 2 plus
    /// AdFeedCount 5 against needCount 3 ends at 0.
    /// </summary>
    public void adUpgradeCatLevel(CatBringUpData catData)
    {
        var catLevel = Singleton<CatBringUpManager>.Instance.catLevelByCatID(catData.id);
        catData.levelExp = catData.levelExp + catLevel.AdFeedCount;
        catData.adLevelCount = catData.adLevelCount + 1;
        var adLevelTime = DateTimeUtil.FromDateTime(new System.DateTime(UnbiasedTime.Instance.Now().Year,
            UnbiasedTime.Instance.Now().Month,
            UnbiasedTime.Instance.Now().Day, 0,0,0));
        catData.adLevelTime = adLevelTime;
        
        TrackUtil.CustomEvent("cat_breed", "breed_lv_way","0",""+catData.id);
        if (catData.levelExp >= catLevel.needCount)
        {
            catData.level = catData.level + 1;
            catData.levelExp = 0;
             
            TrackUtil.CustomEvent("cat_breed", "breed_cat_lv",""+catData.id,string.Empty);
        }
        SaveCatLevelData(catData);
        
        
    }

    /// <summary>
    /// Stores the current time in seconds as the cat's last fondle time, in both the row and the
    /// record.
    /// </summary>
    public void timePorduceLove(CatBringUpData catData)
    {
        var now = DateTimeUtil.FromDateTime(UnbiasedTime.Instance.Now());
        catData.fondleHeartTime = now;
        var saveDate = getSavedData(catData.id);
        saveDate.fondleHeartTime = catData.fondleHeartTime;
        SaveData();
    }

    /// <summary>
    /// Grants hearts for time spent offline. Cat ids 0 through 4 are checked. Each fully grown cat
    /// that has a level row adds seconds × produceHeartCount / 6. The total is then scaled by 0.025
    /// and truncated. One grown cat with produceHeartCount 6 over 3600 seconds gives 3600, and
    /// times 0.025 that is 90 hearts.
    /// </summary>
    public int offLineLove(int seconds)
    {
        float allHeart = 0;
        var now = DateTimeUtil.FromDateTime(UnbiasedTime.Instance.Now());
        for (int i = 0; i < 5; i++)
        {
            // getSavedData creates a record for any id that lacks one.
            var saveData = getSavedData(i);
            var catData = GetCatBringUpData(i);
            if (saveData.GrowUpPercent >= 100)
            {
                var catLevel = catLevelByCatID(i);
                if (catLevel != null) allHeart += (seconds * catLevel.produceHeartCount) / 6.0f;
                catData.fondleHeartTime = now;
                // Grown cats get their fondle time set to now. The change reaches storage with the
                // next SaveData.
                saveData.fondleHeartTime = now;
                
            }            
        }

        var rate = 0.025f;
        allHeart *= rate;
        
        HApartmentManager.Instance.IncreaseHeart((int)allHeart);
        return (int)allHeart;
    }
    
    /// <summary>
    /// Mirrors level, experience and the ad level counter into the record, then saves.
    /// </summary>
    public void SaveCatLevelData(CatBringUpData catData)
    {
        var savedCatData = getSavedData(catData.id);
        savedCatData.Level = catData.level;
        savedCatData.levelExp = catData.levelExp;
        savedCatData.adLevelCount = catData.adLevelCount;
        savedCatData.adLevelTime = catData.adLevelTime;
        SaveData();
    }

    /// <summary>
    /// Ad-based growth: adds adsUpgradePercent, counts one ad use and stamps today's midnight.
    /// SaveCatData handles reaching 100.
    /// </summary>
    public void BringUpCatByAds(CatBringUpData catData)
    {
        catData.GrowupPercent += catData.adsUpgradePercent;
        catData.adSpeedCount++;
        var adSpeed = DateTimeUtil.FromDateTime(new System.DateTime(UnbiasedTime.Instance.Now().Year,
            UnbiasedTime.Instance.Now().Month,
            UnbiasedTime.Instance.Now().Day, 0,0,0));
        catData.adSpeedTime = adSpeed;
        SaveCatData(catData);
        
        TrackUtil.CustomEvent("cat_breed", "breed_watch", string.Empty, string.Empty);
    }
    #endregion

    #region Private Func

    private void bringUpCat(CatBringUpData catData, int percent)
    {
    }

    /// <summary>
    /// Writes the whole saved list as one JSON string under the fixed key. Nothing is written while
    /// _saveData is null.
    /// </summary>
    private void SaveData()
    {
        if (_saveData != null)
        {
            PlayerPrefsExt.SetString(const_String_SavedDataKey, JsonUtility.ToJson(_saveData));
        }

        if (onStateUpdated != null)
        {
            onStateUpdated();
        }
    }

    #endregion
}
