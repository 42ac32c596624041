/*
 * Exposes saved game values as read-only static properties, each a direct PlayerPrefs read with a
 * fallback for keys that were never written. There are two groups: per-stage values, whose key is
 * the prefix from NowStageString plus a suffix, and global values read by bare key. Nothing is
 * cached, so each access reads PlayerPrefs again and sees the latest saved value. Nothing here
 * writes, so the key strings must match exactly whatever code saves them.
 */
using UnityEngine;

public class PlayerPrefsOriginal
{
    /// <summary>
    /// The prefix is a constant, so every per-stage key resolves to one set. For example, Level
    /// reads Stage1Level whichever scene is active.
    /// </summary>
    private static string NowStageString()
    {
        return "Stage1";
    }

    public static int Level
    {
        get
        {
            // The fallback is 1 rather than 0, so an unsaved game starts at level 1. MinLevel,
            // MaxLevel, GainDialFirstReward and DialButtonFreeActive also fall back to 1.
            return PlayerPrefs.GetInt(NowStageString() + "Level", 1);
        }
    }

    public static int Exp
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "Exp", 0);
        }
    }

    public static float Money
    {
        get
        {
            return PlayerPrefs.GetFloat(NowStageString() + "Money", 0);
        }
    }

    public static float MoneyEarn
    {
        get
        {
            return PlayerPrefs.GetFloat(NowStageString() + "MoneyEarn", 0);
        }
    }

    public static int SpawnTime
    {
        get
        {
            // Unlike the other counters here, the fallback is 6, not 0.
            return PlayerPrefs.GetInt(NowStageString() + "SpawnTime", 6);
        }
    }

    public static int MinLevel
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "MinLevel", 1);
        }
    }

    public static int MaxLevel
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "MaxLevel", 1);
        }
    }

    public static int VideoGiftTime
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "VideoGiftTime", 0);
        }
    }

    public static int FreeGiftTime
    {
        get
        {
            // The key suffix is spelled FreeGiftTIme with a capital I. Code that saves this value
            // must use that exact spelling, or this read returns 0.
            return PlayerPrefs.GetInt(NowStageString() + "FreeGiftTIme", 0);
        }
    }

    public static string LeaveTime
    {
        get
        {
            // The fallback is UnbiasedTime's Now() turned to text with ToString(). C# evaluates it
            // on every read, even when a value is saved, so each read touches the UnbiasedTime
            // singleton, and two unsaved reads can differ. ShopVideoGiftDate, LuckyDrawDate and
            // CloseTime follow the same pattern.
            return PlayerPrefs.GetString(NowStageString() + "LeaveTime", Singleton<UnbiasedTime>.Instance.Now().ToString());
        }
    }

    public static string ShopVideoGiftDate
    {
        get
        {
            return PlayerPrefs.GetString(NowStageString() + "ShopVideoGiftDate", Singleton<UnbiasedTime>.Instance.Now().ToString());
        }
    }

    public static int ShopVideoGiftCount
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "ShopVideoGiftCount", 0);
        }
    }

    public static int ShopDiscountTime
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "ShopDiscountTime", 0);
        }
    }

    public static int ShopDiscountVideoTime
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "ShopDiscountVideoTime", 0);
        }
    }

    public static int UpgradeCatLevelTime
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "UpgradeCatLevelTime", 0);
        }
    }

    public static int UpgradeSpawnLevelVideoTime
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "UpgradeSpawnLevelVideoTime", 0);
        }
    }

    public static int UpgradeSpawnTimeTime
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "UpgradeSpawnTimeTime", 0);
        }
    }

    public static int UpgradeSpawnTimeVideoTime
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "UpgradeSpawnTimeVideoTime", 0);
        }
    }

    public static int LuckyDrawNumber
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "LuckyDrawNumber", 0);
        }
    }

    public static int LuckyDrawCatID
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "LuckyDrawCatID", 0);
        }
    }

    public static int LuckyDrawVideoTime
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "LuckyDrawVideoTime", 0);
        }
    }

    public static string LuckyDrawDate
    {
        get
        {
            return PlayerPrefs.GetString(NowStageString() + "LuckyDrawDate", Singleton<UnbiasedTime>.Instance.Now().ToString());
        }
    }

    public static int GainDialFirstReward
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "GainDialFirstReward", 1);
        }
    }

    public static int DialButtonFreeActive
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "DialButtonFreeActive", 1);
        }
    }

    public static string StandState
    {
        get
        {
            // The fallback is a JSON object with an empty StandStateList array, so a fresh save
            // parses to an empty list rather than an empty string. BuyTimes and
            // AchievementGetState use the same shape with their own field names.
            return PlayerPrefs.GetString(NowStageString() + "StandState", "{\"StandStateList\": []}");
        }
    }

    public static string BuyTimes
    {
        get
        {
            return PlayerPrefs.GetString(NowStageString() + "BuyTimes", "{\"BuyTimes\": []}");
        }
    }

    public static int TapBox
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "TapBox", 0);
        }
    }

    public static int BuyCatsTimes
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "BuyCatsTimes", 0);
        }
    }

    public static int OpenBoxTimes
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "OpenBoxTimes", 0);
        }
    }

    public static int FuseTimes
    {
        get
        {
            return PlayerPrefs.GetInt(NowStageString() + "FuseTimes", 0);
        }
    }

    public static string AchievementGetState
    {
        get
        {
            return PlayerPrefs.GetString(NowStageString() + "AchievementGetState", "{\"GetStateList\": []}");
        }
    }

    public static string NowLanguage
    {
        get
        {
            // From here on, keys carry no stage prefix, so these values are shared by all stages.
            // The language falls back to ZH_CH.
            return PlayerPrefs.GetString("NowLanguage", "ZH_CH");
        }
    }

    public static string CloseTime
    {
        get
        {
            return PlayerPrefs.GetString("CloseTime", Singleton<UnbiasedTime>.Instance.Now().ToString());
        }
    }

    public static int DoubleMoneyTime
    {
        get
        {
            return PlayerPrefs.GetInt("DoubleMoneyTime", 0);
        }
    }

    public static int AutoCombineTime
    {
        get
        {
            return PlayerPrefs.GetInt("AutoCombineTime", 0);
        }
    }

    /// <summary>
    /// Read as an int because PlayerPrefs has no bool type. The fallback is 0, as for IsMuteSound
    /// and IsRateUs.
    /// </summary>
    public static int IsMuteBGM
    {
        get
        {
            return PlayerPrefs.GetInt("IsMuteBGM", 0);
        }
    }

    public static int IsMuteSound
    {
        get
        {
            return PlayerPrefs.GetInt("IsMuteSound", 0);
        }
    }


    public static int IsRateUs
    {
        get
        {
            return PlayerPrefs.GetInt("IsRateUs", 0);
        }
    }

    public static string Ornament
    {
        get
        {
            // No fallback is passed, so an unsaved key gives an empty string. The int and float
            // reads below that pass no fallback give 0.
            return PlayerPrefs.GetString("Ornament");
        }
    }

    public static int LastLotteryOrnamentRefreshTime
    {
        get
        {
            return PlayerPrefs.GetInt("LastLotteryOrnamentRefreshTime");
        }
    }

    public static int LastLotteryOrnamentID
    {
        get
        {
            return PlayerPrefs.GetInt("LastLotteryOrnamentID");
        }
    }

    public static int LastFloatingDurationTime
    {
        get
        {
            return PlayerPrefs.GetInt("LastFloatingDurationTime");
        }
    }

    public static string Background
    {
        get
        {
            return PlayerPrefs.GetString("Background");
        }
    }

    public static string DailyTask
    {
        get
        {
            return PlayerPrefs.GetString("DailyTask");
        }
    }

    public static string DailySign
    {
        get
        {
            return PlayerPrefs.GetString("DailySign");
        }
    }

    public static string OpenID
    {
        get
        {
            return PlayerPrefs.GetString("OpenID");
        }
    }

    public static string Apartment
    {
        get
        {
            return PlayerPrefs.GetString("Apartment");
        }
    }

    public static string Travel
    {
        get
        {
            return PlayerPrefs.GetString("Travel");
        }
    }

    public static string SpecialTutorial
    {
        get
        {
            return PlayerPrefs.GetString("SpecialTutorial");
        }
    }

    public static string AdShareState
    {
        get
        {
            // The key is AdState, not the property name, so saving code must use AdState.
            return PlayerPrefs.GetString("AdState");
        }
    }

    public static string Plant
    {
        get
        {
            return PlayerPrefs.GetString("Plant");
        }
    }

    public static string FlowerPlant
    {
        get
        {
            return PlayerPrefs.GetString("FlowerPlant");
        }
    }

    public static string Achievement
    {
        get
        {
            return PlayerPrefs.GetString("Achievement");
        }
    }

    public static float Pumpkin
    {
        get
        {
            return PlayerPrefs.GetFloat("Pumpkin", 0);
        }
    }

    public static float UsePumpkinNum
    {
        get
        {
            return PlayerPrefs.GetFloat("UsePumpkinNum", 0);
        }
    }

    public static float HalloweenCatProgress
    {
        get
        {
            return PlayerPrefs.GetFloat("HalloweenCatProgress", 0);
        }
    }

    public static int HalloweenCatHomeIndex
    {
        get
        {
            return PlayerPrefs.GetInt("HalloweenCatHomeIndex", 0);
        }
    }

    public static string HalloweenPumkinPos
    {
        get
        {
            // The key keeps the spelling HalloweenPumkinPos. It is read as a plain string, so the
            // code that saves it decides how the position is encoded.
            return PlayerPrefs.GetString("HalloweenPumkinPos");
        }
    }

    public static float HalloweenPumkinGetTime
    {
        get
        {
            return PlayerPrefs.GetFloat("HalloweenPumkinGetTime");
        }
    }

    public static float HalloweenAnimationTime
    {
        get
        {
            return PlayerPrefs.GetFloat("HalloweenAnimationTime");
        }
    }

}
