///用来统计当天某点击发生的次数。
///刷新后天后，当前统计次数清空归0
using UnityEngine;
using System;

public class TodayCountManager {
    /// <summary>
    /// Every key gets this prefix: clickPosKey "abc" keeps its date at "TCM_abc" and its count at
    /// "TCM_abcCLICK".
    /// </summary>
    const string const_KeyPrefix = "TCM_";
    private static TodayCountManager _instance;
    private TodayCountManager() {
    }

    public static TodayCountManager Instance {
        get {
            if (_instance == null) {
                _instance = new TodayCountManager();
            }
            return _instance;
        }
    }


    /// <summary>
    /// Returns today's count and rolls over on a new day. A stored date equal to today's date
    /// returns the saved count, and a different date stores today and zeroes the count. A missing
    /// or unparsable date stores today and returns 0 without touching the count.
    /// </summary>
    public int GetCurrentDateClickCount(string clickPosKey) {
        int theCount = 0;
        string theKey = GetInsideKey(clickPosKey);
        string oldDateStr = PlayerPrefs.GetString(theKey, string.Empty);
        DateTime oldDateInSetting = DateTime.MinValue;
        if (DateTime.TryParse(oldDateStr, out oldDateInSetting)) {
            DateTime DateNow = Singleton<UnbiasedTime>.Instance.Now().Date;
            if (oldDateInSetting.CompareTo(DateNow) == 0) {
                string countKey = GetCountClickKey(clickPosKey);
                theCount = PlayerPrefs.GetInt(countKey, 0);
            } else {
                // The date is written with ToShortDateString and read back with DateTime.TryParse,
                // and both depend on the current culture. The parsed value has no time part, so on
                // the same day it compares equal to Now().Date.
                PlayerPrefs.SetString(theKey, Singleton<UnbiasedTime>.Instance.Now().ToShortDateString());
                string countKey = GetCountClickKey(clickPosKey);
                PlayerPrefs.SetInt(countKey, 0);
                PlayerPrefs.Save();
            }
        } else {
            PlayerPrefs.SetString(theKey, Singleton<UnbiasedTime>.Instance.Now().ToShortDateString());
            PlayerPrefs.Save();
        }
        return theCount;
    }

    string GetInsideKey(string clickPosKey) {
        return const_KeyPrefix + clickPosKey;
    }

    string GetCountClickKey(string clickPosKey) {
        string theKey = GetInsideKey(clickPosKey);
        return theKey + "CLICK";
    }

    /// <summary>
    /// Adds one without checking the date, so GetCurrentDateClickCount must be called first for the
    /// daily reset to take effect.
    /// </summary>
    public void NewCurrentDateClick(string clickPosKey) {
        string countClickKey = GetCountClickKey(clickPosKey);
        int countClick = PlayerPrefs.GetInt(countClickKey, 0);
        countClick++;
        PlayerPrefs.SetInt(countClickKey, countClick);
        PlayerPrefs.Save();
    }

    public void ResetClick(string clickPosKey) {
        string countClickKey = GetCountClickKey(clickPosKey);
        PlayerPrefs.SetInt(countClickKey, 0);
        PlayerPrefs.Save();
    }
}
