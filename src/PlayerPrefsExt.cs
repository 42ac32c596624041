/*
 * Keeps every save value in one HPlayerPrefsData object that is stored as a single JSON string in
 * PlayerPrefs, with a separate version number, and synchronizes that string with a server. Init
 * must run before anything else: on first launch it seeds the object from PlayerPrefsOriginal,
 * otherwise it parses the stored JSON. The static getters and setters touch only the in-memory
 * object; Save marks it dirty for DoUpdate to write, while ForceSave writes locally and uploads at
 * once. LoadFromServer compares the server's version with the local one to upload, adopt server
 * data or let the player choose.
 */
using UnityEngine;

using System;
using Weldenex;

public class PlayerPrefsExt : Singleton<PlayerPrefsExt>
{
    /// <summary>
    /// In-memory save data; while it is null, getters return their defaults and setters do nothing.
    /// </summary>
    private HPlayerPrefsData _data;
    /// <summary>
    /// JSON of the last local write or load; this string, not _data, is what gets compressed and
    /// uploaded.
    /// </summary>
    private string _content;
    /// <summary>
    /// Version of the last data the server accepted or supplied; 0 means this device holds no
    /// synced version.
    /// </summary>
    private int _version;
    /// <summary>
    /// Set by a non-forced save and cleared by _SaveToLocal.
    /// </summary>
    private bool _isDirty;

    /// <summary>
    /// ForceSave does nothing while this is false.
    /// </summary>
    public bool isDataLoaded;

    #region init
    public void Init()
    {
        // An empty stored string marks a first run, or storage wiped by PlayerPrefs.DeleteAll.
        var content = PlayerPrefs.GetString("CatCondoData", string.Empty);
        if (string.IsNullOrEmpty(content))
        {
            // Each key is seeded from the property of the same name on PlayerPrefsOriginal.
            var data = new HPlayerPrefsData();
            data.SetInt("Level", PlayerPrefsOriginal.Level);
            data.SetInt("Exp", PlayerPrefsOriginal.Exp);
            data.SetFloat("Money", PlayerPrefsOriginal.Money);
            data.SetFloat("MoneyEarn", PlayerPrefsOriginal.MoneyEarn);
            data.SetInt("SpawnTime", PlayerPrefsOriginal.SpawnTime);
            data.SetInt("MinLevel", PlayerPrefsOriginal.MinLevel);
            data.SetInt("MaxLevel", PlayerPrefsOriginal.MaxLevel);

            data.SetInt("VideoGiftTime", PlayerPrefsOriginal.VideoGiftTime);
            data.SetInt("FreeGiftTime", PlayerPrefsOriginal.FreeGiftTime);

            data.SetString("LeaveTime", PlayerPrefsOriginal.LeaveTime);

            data.SetString("ShopVideoGiftDate", PlayerPrefsOriginal.ShopVideoGiftDate);
            data.SetInt("ShopVideoGiftCount", PlayerPrefsOriginal.ShopVideoGiftCount);
            data.SetInt("ShopDiscountTime", PlayerPrefsOriginal.ShopDiscountTime);
            data.SetInt("ShopDiscountVideoTime", PlayerPrefsOriginal.ShopDiscountVideoTime);

            data.SetInt("UpgradeCatLevelTime", PlayerPrefsOriginal.UpgradeCatLevelTime);
            data.SetInt("UpgradeSpawnLevelVideoTime", PlayerPrefsOriginal.UpgradeSpawnLevelVideoTime);

            data.SetInt("UpgradeSpawnTimeTime", PlayerPrefsOriginal.UpgradeSpawnTimeTime);
            data.SetInt("UpgradeSpawnTimeVideoTime", PlayerPrefsOriginal.UpgradeSpawnTimeVideoTime);

            data.SetInt("LuckyDrawNumber", PlayerPrefsOriginal.LuckyDrawNumber);
            data.SetInt("LuckyDrawCatID", PlayerPrefsOriginal.LuckyDrawCatID);

            data.SetInt("LuckyDrawVideoTime", PlayerPrefsOriginal.LuckyDrawVideoTime);
            data.SetString("LuckyDrawDate", PlayerPrefsOriginal.LuckyDrawDate);

            data.SetInt("GainDialFirstReward", PlayerPrefsOriginal.GainDialFirstReward);
            data.SetInt("DialButtonFreeActive", PlayerPrefsOriginal.DialButtonFreeActive);

            data.SetString("StandState", PlayerPrefsOriginal.StandState);
            data.SetString("BuyTimes", PlayerPrefsOriginal.BuyTimes);

            data.SetInt("TapBox", PlayerPrefsOriginal.TapBox);
            data.SetInt("BuyCatsTimes", PlayerPrefsOriginal.BuyCatsTimes);
            data.SetInt("OpenBoxTimes", PlayerPrefsOriginal.OpenBoxTimes);

            data.SetInt("FuseTimes", PlayerPrefsOriginal.FuseTimes);
            data.SetString("AchievementGetState", PlayerPrefsOriginal.AchievementGetState);
            data.SetString("NowLanguage", PlayerPrefsOriginal.NowLanguage);
            data.SetString("CloseTime", PlayerPrefsOriginal.CloseTime);
            data.SetInt("DoubleMoneyTime", PlayerPrefsOriginal.DoubleMoneyTime);
            data.SetInt("AutoCombineTime", PlayerPrefsOriginal.AutoCombineTime);
            data.SetInt("IsMuteBGM", PlayerPrefsOriginal.IsMuteBGM);
            data.SetInt("IsMuteSound", PlayerPrefsOriginal.IsMuteSound);
            data.SetInt("IsRateUs", PlayerPrefsOriginal.IsRateUs);

            data.SetString("Ornament", PlayerPrefsOriginal.Ornament);
            data.SetInt("LastLotteryOrnamentRefreshTime", PlayerPrefsOriginal.LastLotteryOrnamentRefreshTime);
            data.SetInt("LastLotteryOrnamentID", PlayerPrefsOriginal.LastLotteryOrnamentID);
            data.SetInt("LastFloatingDurationTime", PlayerPrefsOriginal.LastFloatingDurationTime);

            data.SetString("Background", PlayerPrefsOriginal.Background);

            data.SetString("DailyTask", PlayerPrefsOriginal.DailyTask);
            data.SetString("DailySign", PlayerPrefsOriginal.DailySign);

            data.SetString("OpenID", PlayerPrefsOriginal.OpenID);

            data.SetString("Apartment", PlayerPrefsOriginal.Apartment);

            data.SetString("Travel", PlayerPrefsOriginal.Travel);

            data.SetString("SpecialTutorial", PlayerPrefsOriginal.SpecialTutorial);

            data.SetString("AdShareState", PlayerPrefsOriginal.AdShareState);

            data.SetString("Plant", PlayerPrefsOriginal.Plant);
            data.SetString("FlowerPlant", PlayerPrefsOriginal.FlowerPlant);

            data.SetString("Achievement", PlayerPrefsOriginal.Achievement);


            data.SetFloat("Pumpkin", PlayerPrefsOriginal.Pumpkin);
            data.SetFloat("UsePumpkinNum", PlayerPrefsOriginal.UsePumpkinNum);
            data.SetFloat("HalloweenCatProgress", PlayerPrefsOriginal.HalloweenCatProgress);
            data.SetInt("HalloweenCatHomeIndex", PlayerPrefsOriginal.HalloweenCatHomeIndex);
            data.SetString("HalloweenPumkinPos", PlayerPrefsOriginal.HalloweenPumkinPos);
            data.SetFloat("HalloweenPumkinGetTime", PlayerPrefsOriginal.HalloweenPumkinGetTime);
            data.SetFloat("HalloweenAnimationTime", PlayerPrefsOriginal.HalloweenAnimationTime);

            _data = data;
            // Writing the blob and version 0 at once means the next launch parses it instead of
            // seeding again, and LoadFromServer treats this device as never synced.
            _SaveToLocal();
            _SaveVersionToLocal(0);
        }
        else
        {
            // The version falls back to 0 when its key is absent.
            _data = JsonUtility.FromJson<HPlayerPrefsData>(content);
            _version = PlayerPrefs.GetInt("CatCondoVersion", 0);
            _content = content;
        }
    }
    #endregion

    #region sync
    private void _SaveToServer(System.Action<bool> onComplete, int version)
    {
        // Without a PlayerID nothing is sent and onComplete is never called.
        if (!string.IsNullOrEmpty(PlayerPrefsManager.PlayerID))
        {
            // Uploads _content, so current edits are included only if _SaveToLocal ran first, as
            // _Save does.
            var content = Ionic.Zlib.GZipStream.WELDENEX_CompressString(_content);

            var up = new CmdUp();
            up.Add("pid", PlayerPrefsManager.PlayerID);
            up.Add("version", version);
            up.Add("channel", SDKUnityCore.instance.GetChannelID());
            up.Add("content", content);
            up.Add("ctime", DateTimeUtil.FromDateTime(UnbiasedTime.Instance.Now()));
            up.Add("nick", HUserProfileManager.Instance.profile.nickName);
            up.Add("img", HUserProfileManager.Instance.profile.avatar);
            up.Add("level", GetInt("Level", 1));
            up.Add("cj", GetAchievementTitle());

            HClientManager.Instance.Send<SaveDataDown>("/app/User/SaveData", up, (bool isSuccess, CmdDown<SaveDataDown> down) =>
            {
                if (isSuccess)
                {
                    // Only code 0 counts as saved: the uploaded version becomes the local one, so
                    // the next upload uses it plus one. Code 8 fails without logging, other codes
                    // are logged, and a transport failure also leaves _version unchanged.
                    if (down.code == 0)
                    {
                        _SaveVersionToLocal(version);

                        if (onComplete != null) onComplete(true);
                    }
                    else if (down.code == 8)
                    {
                        if (onComplete != null) onComplete(false);
                    }
                    else
                    {
                        Weldenex.Debug.LogError("/app/User/SaveData => " + down.code);
                        if (onComplete != null) onComplete(false);
                    }
                }
                else
                {
                    if (onComplete != null) onComplete(false);
                }
            });
        }
    }

    /// <summary>
    /// Reads titleId from the stored achievement JSON; returns 0 when the string is empty or parses
    /// to null.
    /// </summary>
    public int GetAchievementTitle()
    {
        string achievementInfo = PlayerPrefsManager.Achievement;
        if (!string.IsNullOrEmpty(achievementInfo))
        {
            HAllAchievementState achievementData = JsonUtility.FromJson<HAllAchievementState>(achievementInfo);
            if (achievementData != null)
            {
                return achievementData.titleId;
            }
        }
        return 0;
    }

    /// <summary>
    /// Response of GetData: the server's version and its compressed save string.
    /// </summary>
    public class LoadDataDown
    {
        public int version;
        public string content;

    }
    /// <summary>
    /// Response of SaveData; only the response code is read.
    /// </summary>
    public class SaveDataDown
    {
        public int version;
    }

    /// <summary>
    /// Fetches the server copy and decides whether to upload local data, replace it with server
    /// data or ask the player. onComplete gets false at once without a PlayerID, or on a transport
    /// failure.
    /// </summary>
    public void LoadFromServer(System.Action<bool> onComplete)
    {
        if (!string.IsNullOrEmpty(PlayerPrefsManager.PlayerID))
        {
            var up = new CmdUp();
            up.Add("pid", PlayerPrefsManager.PlayerID);
            up.Add("version", _version);
            up.Add("ctime", DateTimeUtil.FromDateTime(UnbiasedTime.Instance.Now()));
            HClientManager.Instance.Send<LoadDataDown>("/app/User/GetData", up, (bool isSuccess, CmdDown<LoadDataDown> down) =>
            {
                if (isSuccess)
                {
                    if (down.code == 0)
                    {
                        var version = down.data.version;
                        // With local version L and server version S: S equal to L, or S = L + 1
                        // with L above 0, uploads as S + 1 (L 3, S 4 uploads 5; L 0, S 0 uploads
                        // 1). S above L + 1, or L equal to 0, goes to the MaxLevel check. S below
                        // L also uploads as S + 1 (L 5, S 2 uploads 3).
                        if (version == _version || (version == _version + 1 && _version > 0))
                        {
                            _SaveToServer(onComplete, version + 1);
                        }
                        else if (version > _version + 1 || _version == 0)
                        {
                            // A local MaxLevel of at most 1 takes the server data without asking;
                            // otherwise a synced device (L above 0) uploads its own data.
                            if (_data.GetInt("MaxLevel") <= 1)
                            {
                                _SaveToLocalFromServer(version, down.data.content, onComplete);
                            }
                            else if (_version > 0)
                            {
                                _SaveToServer(onComplete, version + 1);
                            }
                            else
                            {
                                // Reached only when L is 0 and local MaxLevel is above 1: Yes
                                // keeps local data by uploading it, No replaces it with the server
                                // copy.
                                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlert", new PopupAlert.Data()
                                {
                                    content = HLocalizationManager.Localize("profile_data_conflict"),
                                    labelYes = HLocalizationManager.Localize("profile_data_use_local"),
                                    labelNo = HLocalizationManager.Localize("profile_data_use_server"),
                                    onYesCallback = () =>
                                    {
                                        _SaveToServer(onComplete, version + 1);
                                    },
                                    onNoCallback = () =>
                                    {
                                        _SaveToLocalFromServer(version, down.data.content, onComplete);
                                    }
                                });
                            }
                        }
                        else
                        {
                            _SaveToServer(onComplete, version + 1);
                        }

                    }
                    else if (down.code == 1)
                    {
                        // Code 1 uploads local data as _version + 1 without comparing versions.
                        _SaveToServer(onComplete, _version + 1);
                    }
                    else
                    {
                        // Any other code still reports success to the caller, and the code is then
                        // sent to the crash reporter.
                        if (onComplete != null)
                        {
                            onComplete(true);
                        }
                        BuglyAgent.ReportException("LoadFromServer", "error code", down.code.ToString());
                    }
                }
                else
                {
                    if (onComplete != null)
                    {
                        onComplete(false);
                    }
                }
            });
        }
        else
        {
            if (onComplete != null)
            {
                onComplete(false);
            }
        }
    }

    /// <summary>
    /// Decompresses and parses the server string, replaces _data, writes it locally and adopts the
    /// server's version, so the next upload uses that version plus one.
    /// </summary>
    private void _SaveToLocalFromServer(int version, string content, System.Action<bool> onComplete)
    {
        try
        {
            var ungzipContent = Ionic.Zlib.GZipStream.WELDENEX_GZipDecompressString(content);
            _data = JsonUtility.FromJson<HPlayerPrefsData>(ungzipContent);
            _SaveToLocal();
            _SaveVersionToLocal(version);

            onComplete(true);
        }
        catch (Exception e)
        {
            // On a failure the player sees an alert, and onComplete(false) runs only once it is
            // confirmed.
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlert", new PopupAlert.Data()
            {
                content = HLocalizationManager.Localize("profile_server_data_error"),
                labelYes = HLocalizationManager.Localize("label_ok"),
                labelNo = string.Empty,
                onYesCallback = () =>
                {
                    onComplete(false);
                },
                onNoCallback = null
            });
            BuglyAgent.ReportException("SaveToLocalFrommServer", e.Message, e.StackTrace);
        }
    }
    #endregion

    #region save

    /// <summary>
    /// A forced save with a PlayerID writes locally and then uploads as _version + 1. Otherwise,
    /// including a forced save without a PlayerID, it only marks the data dirty and reports success
    /// at once.
    /// </summary>
    private void _Save(bool isForceSaveToServer, System.Action<bool> onComplete)
    {
        if (isForceSaveToServer && !string.IsNullOrEmpty(PlayerPrefsManager.PlayerID))
        {
            _SaveToLocal();
            _SaveToServer(onComplete, _version + 1);
        }
        else
        {
            _isDirty = true;
            if (onComplete != null)
            {
                onComplete(true);
            }
        }
    }

    /// <summary>
    /// Writes pending changes to PlayerPrefs; a Save() is persisted only when this next runs.
    /// </summary>
    public void DoUpdate()
    {
        if (_isDirty)
        {
            _SaveToLocal();
        }
    }

    /// <summary>
    /// Kept under its own key so it can change without rewriting the data blob.
    /// </summary>
    private void _SaveVersionToLocal(int version)
    {
        _version = version;
        PlayerPrefs.SetInt("CatCondoVersion", _version);
        PlayerPrefs.Save();
    }

    private void _SaveToLocal()
    {
        // Refreshing _content here is what makes the next upload carry these values.
        _content = JsonUtility.ToJson(_data);
        PlayerPrefs.SetString("CatCondoData", _content);
        PlayerPrefs.Save();
        _isDirty = false;
    }

    public void ForceSave(System.Action<bool> onComplete)
    {
        if (!isDataLoaded)
        {
            return;
        }

        _Save(true, onComplete);
    }
    #endregion

    #region static interface

    public static void EditorDebug_ClearPlayerPrefs2()
    {
        // PlayerID is read before the wipe and written back after it, so it survives; _version is
        // left as it is.
        var id = PlayerPrefsManager.PlayerID;

        Instance._content = null;
        Instance._data.DeleteAll();
        PlayerPrefs.DeleteAll();
        PlayerPrefsManager.PlayerID = id;
    }

    public static void DeleteAll()
    {
        // Only memory is cleared: PlayerPrefs keep the old blob and version until a later local
        // save overwrites the blob.
        Instance._version = 0;
        Instance._content = null;
        if (Instance._data != null)
        {
            Instance._data.DeleteAll();
        }
    }

    public static void DeleteKey(string key)
    {
        if (Instance._data != null)
        {
            Instance._data.DeleteKey(key);
        }
    }

    public static float GetFloat(string key, float defaultValue)
    {
        // Before Init sets _data, every getter returns its default.
        return Instance._data != null ? Instance._data.GetFloat(key, defaultValue) : defaultValue;
    }

    /// <summary>
    /// The overloads without a default use 0f, 0 and an empty string.
    /// </summary>
    public static float GetFloat(string key)
    {
        return GetFloat(key, 0f);
    }

    public static int GetInt(string key, int defaultValue)
    {
        return Instance._data != null ? Instance._data.GetInt(key, defaultValue) : defaultValue;
    }

    public static int GetInt(string key)
    {
        return GetInt(key, 0);
    }

    public static string GetString(string key, string defaultValue)
    {
        return Instance._data != null ? Instance._data.GetString(key, defaultValue) : defaultValue;
    }

    public static string GetString(string key)
    {
        return GetString(key, string.Empty);
    }

    public static void Save()
    {
        // Non-forced: marks the data dirty and leaves writing to DoUpdate.
        Instance._Save(false, null);
    }

    public static void SetFloat(string key, float value)
    {
        // Changes stay in memory until Save followed by DoUpdate, or ForceSave, writes them.
        if (Instance._data != null)
        {
            Instance._data.SetFloat(key, value);
        }
    }

    public static void SetInt(string key, int value)
    {
        if (Instance._data != null)
        {
            Instance._data.SetInt(key, value);
        }
    }

    public static void SetString(string key, string value)
    {
        if (Instance._data != null)
        {
            Instance._data.SetString(key, value);
        }
    }
    #endregion
}
