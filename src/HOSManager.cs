/*
 * Fetches a server-side string dictionary of game settings and exposes typed lookups over it. Init
 * posts the player id and channel to /app/Game/Config and returns at once; the dictionary is
 * stored only when the request succeeds with code 0, and that response also sets the Idsky debug
 * flag. Until then each GetOrDefault overload returns the caller's default; afterwards
 * HDictionaryUtil handles the lookup and conversion.
 */
using System.Collections.Generic;
using UnityEngine;
using Idsky;
public class HOSManager : Singleton<HOSManager> {
    private Dictionary<string, string> _all;

    public void Init()
    {
        CmdUp cmdUp = new CmdUp();
        cmdUp.Add("pid", PlayerPrefsManager.PlayerID);
        cmdUp.Add("channel", SDKUnityCore.instance.GetChannelID());
        // A failed request or a non-zero code leaves _all null, so every lookup keeps returning
        // defaults.
        Singleton<HClientManager>.Instance.SendPublic<Dictionary<string, string>>("/app/Game/Config", cmdUp, delegate (bool isSuccess, CmdDown<Dictionary<string, string>> down)
        {
            if(isSuccess && down.code == 0)
            {
                _all = down.data;
                // Debug output stays off unless the server sends isDebugEnable.
                Idsky.Debug.isEnable = GetOrDefault("isDebugEnable", false);
            }
        });

    }
    /// <summary>
    /// Each overload checks for a missing dictionary first, so it is safe to call before the
    /// response arrives.
    /// </summary>
    public bool GetOrDefault(string key, bool defaultValue)
    {
        if (_all == null)
        {
            return defaultValue;
        }
        return HDictionaryUtil.GetOrDefault(_all, key, defaultValue);
    }
    public float GetOrDefault(string key, float defaultValue)
    {
        if (_all == null)
        {
            return defaultValue;
        }
        return HDictionaryUtil.GetOrDefault(_all, key, defaultValue);
    }
    public double GetOrDefault(string key, double defaultValue)
    {
        if (_all == null)
        {
            return defaultValue;
        }
        return HDictionaryUtil.GetOrDefault(_all, key, defaultValue);
    }
    public int GetOrDefault(string key, int defaultValue)
    {
        if (_all == null)
        {
            return defaultValue;
        }
        return HDictionaryUtil.GetOrDefault(_all, key, defaultValue);
    }
    public uint GetOrDefault(string key, uint defaultValue)
    {
        if (_all == null)
        {
            return defaultValue;
        }
        return HDictionaryUtil.GetOrDefault(_all, key, defaultValue);
    }
    public long GetOrDefault(string key, long defaultValue)
    {
        if (_all == null)
        {
            return defaultValue;
        }
        return HDictionaryUtil.GetOrDefault(_all, key, defaultValue);
    }
    public string GetOrDefault(string key, string defaultValue)
    {
        if (_all == null)
        {
            return defaultValue;
        }
        return HDictionaryUtil.GetOrDefault(_all, key, defaultValue);
    }
}
