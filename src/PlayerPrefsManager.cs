/*
 * Keeps the game's saved state in PlayerPrefsExt through one static class: typed properties over
 * string keys, with ints, floats, 1/0 flags, culture-formatted dates and JSON-wrapped lists. Most
 * numeric, date and flag properties check IsDelete first, so while it is set their reads give
 * fixed defaults and their writes are dropped. The opaque string properties and several Halloween
 * and ornament values skip that check and always touch storage. Each setter calls Save right after
 * writing. Some setters also update achievement progress or raise the static events below, and
 * DeleteBoardPrefs and DeleteAll clear stored keys.
 */
using System;
using System.Collections.Generic;
using Weldenex;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Has no instance state: every member is static, so all callers share the same flags, events and
/// backing store.
/// </summary>
public class PlayerPrefsManager
{
    /// <summary>
    /// Raised after a write to Level, MaxLevel or HalloweenCatProgress. Subscribers stay referenced
    /// by this static event until they unsubscribe.
    /// </summary>
    public static event Action onUserDataUpdated;
    /// <summary>
    /// Raised by the fristShowAnimation setter on every write, and by the HalloweenCatProgress
    /// setter only when the new value is 100 or more.
    /// </summary>
    public static event Action onPumkinDataUpdated;
    /// <summary>
    /// Raised only by the Money setter, after the new amount has been stored and saved.
    /// </summary>
    public static event Action onMoneyUpdated;

    /// <summary>
    /// These four flags live only in memory and are never written to prefs, so each starts false on
    /// a fresh start. Nothing in this class reads them.
    /// </summary>
    public static bool IsSetValue;
    
    public static bool IsRunTitle;
    
    public static bool IsLoading;

    public static bool IsRunTutorial;
    
    /// <summary>
    /// Removes a fixed set of keys and then saves once. Keys it does not name, such as PlayerID,
    /// DailyTask, Background, Apartment, Pumpkin and the Halloween values, survive this call.
    /// Unlike DeleteAll, it does not clear everything.
    /// </summary>
    public static void DeleteBoardPrefs()
    {
        PlayerPrefsExt.DeleteKey("NowLanguage");
        PlayerPrefsExt.DeleteKey("CloseTime");
        PlayerPrefsExt.DeleteKey("DoubleMoneyTime");
        PlayerPrefsExt.DeleteKey("IsMuteBGM");
        PlayerPrefsExt.DeleteKey("IsMuteSound");
        PlayerPrefsExt.DeleteKey("IsRateUs");
        PlayerPrefsExt.DeleteKey("Ornament");
        PlayerPrefsExt.DeleteKey("LastLotteryOrnamentRefreshTime");
        PlayerPrefsExt.DeleteKey("LastLotteryOrnamentID");
        PlayerPrefsExt.DeleteKey("HasSummerBG");
        PlayerPrefsExt.DeleteKey("CurrentBG");
        PlayerPrefsExt.DeleteKey("AutoCombineTime");
        // Runs once for each build-settings scene index from 1 to sceneCountInBuildSettings - 1.
        // With only one scene in the build, the body never runs.
        for(var i=1; i<=SceneManager.sceneCountInBuildSettings - 1; i++)
        {
            PlayerPrefsExt.DeleteKey(string.Format("Level", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("Exp", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("Money", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("MoneyEarn", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("SpawnTime", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("MinLevel", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("MaxLevel", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("VideoGiftTime", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("FreeGiftTIme", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("LeaveTime", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("StandState", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("BuyTimes", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("TapBox", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("BuyCatsTimes", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("OpenBoxTimes", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("FuseTimes", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("AchievementGetState", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("ShopVideoGiftDate", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("ShopVideoGiftCount", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("ShopDiscountTime", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("ShopDiscountVideoTime", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("UpgradeCatLevelTime", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("UpgradeSpawnLevelVideoTime", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("UpgradeSpawnTimeTime", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("UpgradeSpawnTimeVideoTime", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("LuckyDrawNumber", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("LuckyDrawCatID", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("LuckyDrawVideoTime", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("LuckyDrawDate", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("GainDialFirstReward", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("DialButtonFreeActive", i.ToString()));
            PlayerPrefsExt.DeleteKey(string.Format("IsEnableRollDial", i.ToString()));
        }
        
        // A single Save after all deletions, instead of one per key as the property setters do.
        PlayerPrefsExt.Save();
        
        Weldenex.Debug.Log("Delete Board Prefs");
    }

    /// <summary>
    /// Clears every stored key, including the ones DeleteBoardPrefs leaves alone. It does not set
    /// IsDelete, so any property write that follows recreates its key.
    /// </summary>
    public static void DeleteAll()
    {
        PlayerPrefsExt.DeleteAll();
        
        PlayerPrefsExt.Save();
        
        Weldenex.Debug.Log("Delete All");
    }

    /// <summary>
    /// While true, properties that check this flag return their hard-coded defaults and ignore
    /// assignments, so nothing they would write can recreate a key after a wipe. Ornament,
    /// PlayerID, the other string blobs and several Halloween and ornament timers ignore this flag.
    /// </summary>
    public static bool IsDelete = false;

    #region 登入系統

    /// <summary>
    /// Returns 1 both when the key is absent and while IsDelete is set, so callers cannot tell a
    /// new player from a blocked read.
    /// </summary>
    public static int Level
    {
        get
        {
            if (IsDelete) return 1;
            return PlayerPrefsExt.GetInt("Level", 1);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("Level", value);
            PlayerPrefsExt.Save();

            // Fires on every assignment, even when the value is unchanged, because the setter does
            // not compare against the stored value.
            onUserDataUpdated?.Invoke();
        }
    }

    public static int Exp
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("Exp", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("Exp", value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// Stored as a float, so very large totals lose whole-number precision. For example, amounts
    /// above 16,777,216 can no longer count up by 1.
    /// </summary>
    public static float Money
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetFloat("Money", 0f);
        }
        set
        {
            if (IsDelete) return;
            // Passes the new total to achievement progress before storing it. Any code run inside
            // IncProgress that reads Money therefore still sees the previous stored amount.
            Singleton<HAchievementManager>.Instance.IncProgress(HAchievementManager.Type.Menoy, value);
            PlayerPrefsExt.SetFloat("Money", value);
            PlayerPrefsExt.Save();
            onMoneyUpdated?.Invoke();
        }
    }

    public static float MoneyEarn
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetFloat("MoneyEarn", 0f);
        }
        set
        {
            // Writes are silently dropped until the Board special tutorial reports complete, so
            // assignments made during that tutorial are lost rather than queued.
            if (IsDelete  || !Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board)
) return;
            PlayerPrefsExt.SetFloat("MoneyEarn", value);
            PlayerPrefsExt.Save();
        }
    }

    public static int SpawnTime
    {
        get
        {
            // The default of 6 is returned both for a missing key and while IsDelete is set.
            // Callers never get 0 from a fresh install.
            if (IsDelete) return 6;
            return PlayerPrefsExt.GetInt("SpawnTime", 6);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("SpawnTime", value);
            PlayerPrefsExt.Save();
        }
    }

    public static int MinLevel
    {
        get
        {
            if (IsDelete) return 1;
            return PlayerPrefsExt.GetInt("MinLevel", 1);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("MinLevel", value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// Unlike Money, this setter saves first and only then reports achievement progress and raises
    /// onUserDataUpdated. Listeners that read MaxLevel therefore see the new value.
    /// </summary>
    public static int MaxLevel
    {
        get
        {
            if (IsDelete) return 1;
            return PlayerPrefsExt.GetInt("MaxLevel", 1);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("MaxLevel", value);
            PlayerPrefsExt.Save();
            Singleton<HAchievementManager>.Instance.IncProgress(HAchievementManager.Type.CatLevel, value);
            onUserDataUpdated?.Invoke();
        }
    }

    public static int VideoGiftTime
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("VideoGiftTime", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("VideoGiftTime", value);
            PlayerPrefsExt.Save();
        }
    }

    public static int FreeGiftTime
    {
        get
        {
            if (IsDelete) return 0;
            // The stored key is spelled FreeGiftTIme, which differs from the property name. The
            // same spelling is used in DeleteBoardPrefs, and changing it in one place would orphan
            // the saved value.
            return PlayerPrefsExt.GetInt("FreeGiftTIme", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("FreeGiftTIme", value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// A date stored with DateTime.ToString() and read back with DateTime.TryParse; text that does
    /// not parse in the current culture falls back to the current time.
    /// </summary>
    static DateTime GetDate(string key)
    {
        DateTime date;
        // When the key is missing, the default is the current time turned into text, so it parses
        // back to roughly now, with sub-second precision dropped by the default format.
        return DateTime.TryParse(PlayerPrefsExt.GetString(key,
            Singleton<UnbiasedTime>.Instance.Now().ToString()), out date) ? date : Singleton<UnbiasedTime>.Instance.Now();
    }

    /// <summary>
    /// Reads and writes go through the culture-dependent text form. If the device culture changes
    /// between saving and loading, TryParse can fail or misread, and GetDate then returns now.
    /// </summary>
    public static DateTime LeaveTime
    {
        get
        {
            if (IsDelete) return Singleton<UnbiasedTime>.Instance.Now();
            
            return GetDate("LeaveTime");
        }
        set
        {
            if (IsDelete) return;
            
            // The default DateTime.ToString format keeps only whole seconds and not DateTimeKind.
            // The value read back is therefore truncated, and comparing it with an unsaved
            // DateTime can differ by up to a second.
            PlayerPrefsExt.SetString("LeaveTime", value.ToString());
            PlayerPrefsExt.Save();
        }
    }

    public static DateTime ShopVideoGiftDate
    {
        get
        {
            if (IsDelete) return Singleton<UnbiasedTime>.Instance.Now();
            return GetDate("ShopVideoGiftDate");
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetString("ShopVideoGiftDate", value.ToString());
            PlayerPrefsExt.Save();
        }
    }
    public static int ShopVideoGiftCount
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("ShopVideoGiftCount", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("ShopVideoGiftCount", value);
            PlayerPrefsExt.Save();
        }
    }
    
    public static int ShopDiscountTime
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("ShopDiscountTime", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("ShopDiscountTime", value);
            PlayerPrefsExt.Save();
        }
    }

    public static int ShopDiscountVideoTime
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("ShopDiscountVideoTime", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("ShopDiscountVideoTime", value);
            PlayerPrefsExt.Save();
        }
    }

    public static int UpgradeCatLevelTime
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("UpgradeCatLevelTime", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("UpgradeCatLevelTime", value);
            PlayerPrefsExt.Save();
        }
    }
    
    public static int UpgradeSpawnLevelVideoTime
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("UpgradeSpawnLevelVideoTime", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("UpgradeSpawnLevelVideoTime", value);
            PlayerPrefsExt.Save();
        }
    }

    public static int UpgradeSpawnTimeTime
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("UpgradeSpawnTimeTime", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("UpgradeSpawnTimeTime", value);
            PlayerPrefsExt.Save();
        }
    }

    public static int UpgradeSpawnTimeVideoTime
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("UpgradeSpawnTimeVideoTime", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("UpgradeSpawnTimeVideoTime", value);
            PlayerPrefsExt.Save();
        }
    }

    public static int LuckyDrawNumber
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("LuckyDrawNumber", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("LuckyDrawNumber", value);
            PlayerPrefsExt.Save();
        }
    }

    public static int LuckyDrawCatID
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("LuckyDrawCatID", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("LuckyDrawCatID", value);
            PlayerPrefsExt.Save();
        }
    }
    
    public static int LuckyDrawVideoTime
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("LuckyDrawVideoTime", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("LuckyDrawVideoTime", value);
            PlayerPrefsExt.Save();
        }
    }
    
    public static DateTime LuckyDrawDate
    {
        get
        {
            if (IsDelete) return Singleton<UnbiasedTime>.Instance.Now();
            return GetDate("LuckyDrawDate");
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetString("LuckyDrawDate", value.ToString());
            PlayerPrefsExt.Save();
        }
    }
    /// <summary>
    /// When the key is absent, this reads true because GetInt defaults to 1. Only a stored 1 counts
    /// as true, so any other stored number reads false. While IsDelete is set it returns false,
    /// which is the opposite of the fresh-install value.
    /// </summary>
    public static bool GainDialFirstReward
    {
        get
        {
            if (IsDelete) return false;
            return PlayerPrefsExt.GetInt("GainDialFirstReward", 1) == 1;
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("GainDialFirstReward", value ? 1 : 0);
            PlayerPrefsExt.Save();
        }
    }
    /// <summary>
    /// Same encoding as GainDialFirstReward: true when the key is absent, and false while IsDelete
    /// is set.
    /// </summary>
    public static bool DialButtonFreeActive
    {
        get
        {
            if (IsDelete) return false;
            return PlayerPrefsExt.GetInt("DialButtonFreeActive", 1) == 1;
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("DialButtonFreeActive", value ? 1 : 0);
            PlayerPrefsExt.Save();
        }
    }
    
    /// <summary>
    /// One stored stand entry. JsonUtility writes its three public int fields by name, so renaming
    /// a field makes existing saves load that field as 0.
    /// </summary>
    [Serializable]
    public struct StandStateStruct
    {
        public int State, BoxType, Level;

        public StandStateStruct(int state, int boxType, int level)
        {
            State = state;
            BoxType = boxType;
            Level = level;
        }
    }

    /// <summary>
    /// One entry of the achievement claim list. Its four int fields are serialized by name under
    /// AchievementGetState.
    /// </summary>
    [Serializable]
    public class AchievementGetStateStruct
    {
        public int Get1;
        public int Get2;
        public int Get3;
        public int Get4;
    }

    /// <summary>
    /// Wrapper needed because JsonUtility cannot serialize a bare List at the top level. The list
    /// is stored under the field name GetStateList.
    /// </summary>
    [Serializable]
    public class AchievementGetStateListStruct
    {
        public List<AchievementGetStateStruct> GetStateList = new List<AchievementGetStateStruct>();
    }

	/// <summary>
	/// Each read parses the JSON again and returns a new list. Changing the returned list, or a
	/// struct inside it, stores nothing until the whole list is assigned back through the setter.
	/// </summary>
	public static List<StandStateStruct> StandState
	{
		get
		{
			if(IsDelete) return new List<StandStateStruct>();
            // A missing key uses the default JSON with an empty array, which yields an empty list.
            // The null check covers stored JSON whose StandStateList field is absent or null, and
            // returns an empty list in that case.
            if(JsonUtility.FromJson<StandStateListStruct>(PlayerPrefsExt.GetString("StandState", "{\"StandStateList\": []}")).StandStateList == null) 
                return new List<StandStateStruct>();
			// Parses the same stored string a second time; the instance from the null check above
			// is not reused.
			return JsonUtility.FromJson<StandStateListStruct>(PlayerPrefsExt.GetString("StandState", "{\"StandStateList\": []}")).StandStateList;
		}
		set
        {
            if(IsDelete) return;
            // The list is wrapped so the stored text has the shape {"StandStateList":[...]}, which
            // is the form the getter's default and FromJson expect.
            StandStateListStruct standState = new StandStateListStruct();
            standState.StandStateList = value;
            PlayerPrefsExt.SetString("StandState", JsonUtility.ToJson(standState));
            PlayerPrefsExt.Save();
        }
	}

    /// <summary>
    /// Wrapper whose single field name, BuyTimes, must match the key used in the getter's default
    /// JSON text.
    /// </summary>
    [Serializable]
    public struct BuyTimesStruct
    {
        public List<int> BuyTimes;
    }

    /// <summary>
    /// Wrapper for the StandState list. Its field name StandStateList is the name written into the
    /// stored JSON.
    /// </summary>
    [Serializable]
    public struct StandStateListStruct
    {
        public List<StandStateStruct> StandStateList;
    }

    /// <summary>
    /// Follows the same parse-on-read pattern as StandState. Adding to the returned list persists
    /// nothing until the full list is assigned back.
    /// </summary>
    public static List<int> BuyTimes
    {
        get
        {
            if (IsDelete) return new List<int>();

            if (JsonUtility.FromJson<BuyTimesStruct>(PlayerPrefsExt.GetString("BuyTimes", "{\"BuyTimes\": []}")).BuyTimes == null) 
                return new List<int>();

            return JsonUtility.FromJson<BuyTimesStruct>(PlayerPrefsExt.GetString("BuyTimes", "{\"BuyTimes\": []}")).BuyTimes;
        }
        set
        {
            if (IsDelete) return;
            
            BuyTimesStruct buyTimesStruct = new BuyTimesStruct();
            buyTimesStruct.BuyTimes = value;
            
            PlayerPrefsExt.SetString("BuyTimes", JsonUtility.ToJson(buyTimesStruct));
            PlayerPrefsExt.Save();
        }
    }

    public static int TapBox
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("TapBox",0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("TapBox",value);
            PlayerPrefsExt.Save();
        }
    }

    public static int BuyCatsTimes
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("BuyCatsTimes",0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("BuyCatsTimes",value);
            PlayerPrefsExt.Save();
        }
    }

    public static int OpenBoxTimes
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("OpenBoxTimes",0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("OpenBoxTimes",value);
            PlayerPrefsExt.Save();
        }
    }

    public static int FuseTimes
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("FuseTimes",0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("FuseTimes",value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// Same wrapped-JSON scheme as the other lists, with GetStateList as the field name. An absent
    /// key or a null field gives a new empty list.
    /// </summary>
    public static List<AchievementGetStateStruct> AchievementGetState
    {
        get
        {
            if (IsDelete) return new List<AchievementGetStateStruct>();

            if (JsonUtility.FromJson<AchievementGetStateListStruct>(PlayerPrefsExt.GetString("AchievementGetState", "{\"GetStateList\": []}")).GetStateList == null)
                return new List<AchievementGetStateStruct>();

            return JsonUtility.FromJson<AchievementGetStateListStruct>(PlayerPrefsExt.GetString("AchievementGetState", "{\"GetStateList\": []}")).GetStateList;
        }
        set
        {
            if (IsDelete) return;
            
            AchievementGetStateListStruct achievementGetStateListStruct = new AchievementGetStateListStruct();
            achievementGetStateListStruct.GetStateList = value;
            
            PlayerPrefsExt.SetString("AchievementGetState", JsonUtility.ToJson(achievementGetStateListStruct));
            PlayerPrefsExt.Save();
        }
    }

    #endregion

    #region 其他

    /// <summary>
    /// The default text is returned both for a missing key and while IsDelete is set. The setter
    /// stores any string as given, with no check against known languages.
    /// </summary>
    public static string NowLanguage
    {
        get
        {
            if (IsDelete) return "ZH_CH";
            return PlayerPrefsExt.GetString("NowLanguage", "ZH_CH");
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetString("NowLanguage", value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// Uses the same date round-trip as LeaveTime. An unreadable stored value reads as the current
    /// time, not as a past close.
    /// </summary>
    public static DateTime CloseTime
    {
        get
        {
            if (IsDelete) return Singleton<UnbiasedTime>.Instance.Now();
            
            return GetDate("CloseTime");
        }
        set
        {
            if (IsDelete) return;
            
            PlayerPrefsExt.SetString("CloseTime", value.ToString());
            PlayerPrefsExt.Save();
        }
    }

    public static int DoubleMoneyTime
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("DoubleMoneyTime", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("DoubleMoneyTime", value);
            PlayerPrefsExt.Save();
        }
    }

    public static int AutoCombineTime
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("AutoCombineTime", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("AutoCombineTime", value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// Flags are stored as 1 or 0. A missing key reads false, and any stored value other than 1
    /// also reads false.
    /// </summary>
    public static bool IsMuteBGM
    {
        get
        {
            if (IsDelete) return false;
            return PlayerPrefsExt.GetInt("IsMuteBGM", 0) == 1;
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("IsMuteBGM", value ? 1 : 0);
            PlayerPrefsExt.Save();
        }
    }

    public static bool IsMuteSound
    {
        get
        {
            if (IsDelete) return false;
            return PlayerPrefsExt.GetInt("IsMuteSound", 0) == 1;
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("IsMuteSound", value ? 1 : 0);
            PlayerPrefsExt.Save();
        }
    }

    public static bool IsRateUs
    {
        get
        {
            if (IsDelete) return false;
            return PlayerPrefsExt.GetInt("IsRateUs", 0) == 1;
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("IsRateUs", value ? 1 : 0);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// Unlike the properties above it, this one does not check IsDelete: it reads and writes
    /// storage even during a wipe. The same holds for the other string blobs and the ornament and
    /// floating timers below.
    /// </summary>
    public static string Ornament
    {
        get => PlayerPrefsExt.GetString("Ornament", string.Empty);
        set
        {
            PlayerPrefsExt.SetString("Ornament", value);
            PlayerPrefsExt.Save();
        }
    }

    public static int LastLotteryOrnamentRefreshTime
    {
        get => PlayerPrefsExt.GetInt("LastLotteryOrnamentRefreshTime", 0);
        set
        {
            PlayerPrefsExt.SetInt("LastLotteryOrnamentRefreshTime", value);
            PlayerPrefsExt.Save();
        }
    }

    public static int LastLotteryOrnamentID
    {
        get => PlayerPrefsExt.GetInt("LastLotteryOrnamentID", 0);
        set
        {
            PlayerPrefsExt.SetInt("LastLotteryOrnamentID", value);
            PlayerPrefsExt.Save();
        }
    }
    /// <summary>
    /// This key is not in DeleteBoardPrefs, so only DeleteAll removes it.
    /// </summary>
    public static int LastFloatingDurationTime
    {
        get => PlayerPrefsExt.GetInt("LastFloatingDurationTime", 0);
        set
        {
            PlayerPrefsExt.SetInt("LastFloatingDurationTime", value);
            PlayerPrefsExt.Save();
        }
    }

    public static string Background
    {
        get => PlayerPrefsExt.GetString("Background", string.Empty);
	    set
        {
            PlayerPrefsExt.SetString("Background", value);
            PlayerPrefsExt.Save();
        }
    }

    public static string DailyTask
    {
        get => PlayerPrefsExt.GetString("DailyTask", string.Empty);
        set
        {
            PlayerPrefsExt.SetString("DailyTask", value);
            PlayerPrefsExt.Save();
        }
    }

    public static string DailySign
    {
        get => PlayerPrefsExt.GetString("DailySign", string.Empty);
        set
        {
            PlayerPrefsExt.SetString("DailySign", value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// Returns the empty string when no ID has been stored. It ignores IsDelete, and
    /// DeleteBoardPrefs leaves it in place.
    /// </summary>
    public static string PlayerID
    {
        get
        {
            var value = PlayerPrefsExt.GetString("PlayerID", string.Empty);
            return value;
        }
        set
        {
            PlayerPrefsExt.SetString("PlayerID", value);
            PlayerPrefsExt.Save();
        }
    }

    public static string Apartment
    {
        get => PlayerPrefsExt.GetString("Apartment", string.Empty);
        set
        {
            PlayerPrefsExt.SetString("Apartment", value);
            PlayerPrefsExt.Save();
        }
    }

    public static string Travel
    {
        get => PlayerPrefsExt.GetString("Travel", string.Empty);
        set
        {
            PlayerPrefsExt.SetString("Travel", value);
            PlayerPrefsExt.Save();
        }
    }

    public static string SpecialTutorial
    {
        get => PlayerPrefsExt.GetString("SpecialTutorial", string.Empty);
        set
        {
            PlayerPrefsExt.SetString("SpecialTutorial", value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// The backing key is AdState, not the property name. Any other code reading that key directly
    /// must use AdState.
    /// </summary>
    public static string AdShareState
    {
        get => PlayerPrefsExt.GetString("AdState", string.Empty);
        set
        {
            PlayerPrefsExt.SetString("AdState", value);
            PlayerPrefsExt.Save();
        }
    }

    public static string Plant
    {
        get => PlayerPrefsExt.GetString("Plant", string.Empty);
        set
        {
            PlayerPrefsExt.SetString("Plant", value);
            PlayerPrefsExt.Save();
        }
    }

    public static string FlowerPlant
    {
        get => PlayerPrefsExt.GetString("FlowerPlant", string.Empty);
        set
        {
            PlayerPrefsExt.SetString("FlowerPlant", value);
            PlayerPrefsExt.Save();
        }
    }

    public static string Achievement
    {
        get => PlayerPrefsExt.GetString("Achievement", string.Empty);
        set
        {
            PlayerPrefsExt.SetString("Achievement", value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// Honors IsDelete like the board values, but DeleteBoardPrefs does not remove it, so it
    /// survives a board reset.
    /// </summary>
    public static float Pumpkin
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetFloat("Pumpkin", 0f);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetFloat("Pumpkin", value);
            PlayerPrefsExt.Save();
        }
    }
    public static float UsePumpkinNum
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetFloat("UsePumpkinNum", 0f);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetFloat("UsePumpkinNum", value);
            PlayerPrefsExt.Save();
        }
    }
    /// <summary>
    /// Honors IsDelete. Every write raises onUserDataUpdated, whether or not the threshold below is
    /// reached.
    /// </summary>
    public static float HalloweenCatProgress
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetFloat("HalloweenCatProgress", 0f);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetFloat("HalloweenCatProgress", value);
            PlayerPrefsExt.Save();
            onUserDataUpdated?.Invoke();
            // The check runs on every write at or above 100, not only on the first crossing.
            // Setting 100 and then 120 sends the tracking event and raises onPumkinDataUpdated
            // twice.
            if (value >= 100f)
            {
                TrackUtil.CustomEvent("pumkin","catchangeBig",string.Empty,string.Empty);
                onPumkinDataUpdated?.Invoke();
            }
        }
    }
    /// <summary>
    /// Defaults to 0 when absent or while IsDelete is set. DeleteBoardPrefs does not remove this
    /// key.
    /// </summary>
    public static int HalloweenCatHomeIndex
    {
        get
        {
            if (IsDelete) return 0;
            return PlayerPrefsExt.GetInt("HalloweenCatHomeIndex", 0);
        }
        set
        {
            if (IsDelete) return;
            PlayerPrefsExt.SetInt("HalloweenCatHomeIndex", value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// Opaque string stored as given. It ignores IsDelete and reads as empty when the key is
    /// absent.
    /// </summary>
    public static string HalloweenPumkinPos
    {
        get => PlayerPrefsExt.GetString("HalloweenPumkinPos", string.Empty);
        set
        {
            PlayerPrefsExt.SetString("HalloweenPumkinPos", value);
            PlayerPrefsExt.Save();
        }
    }
    
    /// <summary>
    /// Float timer with no IsDelete check. A missing key reads 0.
    /// </summary>
    public static float HalloweenPumkinGetTime
    {
        get => PlayerPrefsExt.GetFloat("HalloweenPumkinGetTime", 0f);
        set
        {
            PlayerPrefsExt.SetFloat("HalloweenPumkinGetTime", value);
            PlayerPrefsExt.Save();
        }
    }
    public static float HalloweenAnimationTime
    {
        get => PlayerPrefsExt.GetFloat("HalloweenAnimationTime", 0f);
        set
        {
            PlayerPrefsExt.SetFloat("HalloweenAnimationTime", value);
            PlayerPrefsExt.Save();
        }
    }
    public static float HalloweenPumkinTime
    {
        get => PlayerPrefsExt.GetFloat("HalloweenPumkinTime", 0f);
        set
        {
            PlayerPrefsExt.SetFloat("HalloweenPumkinTime", value);
            PlayerPrefsExt.Save();
        }
    }
    
    
    /// <summary>
    /// Int counter with no IsDelete check. It survives DeleteBoardPrefs and is cleared only by
    /// DeleteAll.
    /// </summary>
    public static int HalloweenPumkinNorGetTime
    {
        get => PlayerPrefsExt.GetInt("HalloweenPumkinNorGetTime", 0);
        set
        {
            PlayerPrefsExt.SetInt("HalloweenPumkinNorGetTime", value);
            PlayerPrefsExt.Save();
        }
    }
    public static int HalloweenPumkinLookGetTime
    {
        get => PlayerPrefsExt.GetInt("HalloweenPumkinLookGetTime", 0);
        set
        {
            PlayerPrefsExt.SetInt("HalloweenPumkinLookGetTime", value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// The key is spelled fristShowAnimation, matching the property name. Each write also raises
    /// onPumkinDataUpdated, even when the value is unchanged.
    /// </summary>
    public static int fristShowAnimation
    {
        get => PlayerPrefsExt.GetInt("fristShowAnimation", 0);
        set
        {
            PlayerPrefsExt.SetInt("fristShowAnimation", value);
            PlayerPrefsExt.Save();
            onPumkinDataUpdated?.Invoke();
        }
    }
    #endregion
}
