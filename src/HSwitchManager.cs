/*
 * Fetches server-side feature switches for this game, app version and channel, and keeps them by
 * key. Lookups of unknown keys return the caller's default. After each successful fetch it
 * prepares the share QR code image for the current channel in persistent storage, then raises
 * onSwitchUpdated. isShareEnable needs both the isShareEnable switch to be on and the QR code step
 * to have set its flag.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using LitJson;

public class HSwitchManager : Singleton<HSwitchManager>
{
    public class Data
    {
        public string key;
        public bool value;
        public string ext;
    }

    public class QRCodeURL
    {
        public string channel;
        public string url;
        public string isForce;
    }

    public const string gameId = "YOUR_GAME_ID";

    private bool _isExistQRCode = false;

    /// <summary>
    /// Filled by Init. Until the first successful fetch it is empty, so GetOrDefault returns the
    /// caller's defaults.
    /// </summary>
    private Dictionary<string, Data> _switchs = new Dictionary<string, Data>();

    private string _url
    {
        get
        {
            return "http://switch-service.example/querySwitch";
        }
    }

    public event Action onSwitchUpdated;

    public void Init()
    {
        _Send(_url, (bool isSuccess, string response) =>
        {
            if (isSuccess == true)
            {
                var json = JsonMapper.ToObject(response);
                if (json != null && json.IsArray)
                {
                    var count = json.Count;
                    for (var i = 0; i < count; i++)
                    {
                        // A status of "0" means on, and any other status is stored as false. A
                        // repeated event_name replaces the earlier entry, so the last one in the
                        // reply wins.
                        var item = new Data()
                        {
                            key = json[i]["event_name"].ToString(),
                            value = json[i]["status"].ToString() == "0",
                            ext = json[i]["event_ext"].ToString(),
                        };

                        if (_switchs.ContainsKey(item.key) == true)
                        {
                            _switchs[item.key] = item;
                        }
                        else
                        {
                            _switchs.Add(item.key, item);
                        }
                    }
                }

                _CacheQRCode();

                if (onSwitchUpdated != null)
                {
                    onSwitchUpdated();
                }
            }
        });
    }

    /// <summary>
    /// Reads the isShareEnable switch's ext as a JSON array of channel entries and acts only on the
    /// first entry whose channel matches this build's.
    /// </summary>
    private void _CacheQRCode()
    {
        if (_switchs.ContainsKey("isShareEnable") == false)
        {
            return;
        }

        var json = _switchs["isShareEnable"].ext;
        if (!string.IsNullOrEmpty(json))
        {
            JsonData ls = JsonMapper.ToObject(json);
            if (ls != null && ls.IsArray)
            {
                for (int i = 0; i < ls.Count; i++)
                {
                    if (ls[i] != null)
                    {
                        var channel = ls[i]["channel"].ToString();
                        if (channel != SDKUnityCore.instance.GetChannelID())
                        {
                            continue;
                        }

                        var isForce = ls[i]["force"].ToString() == "1";
                        var url = ls[i]["url"].ToString();
                        if (string.IsNullOrEmpty(url))
                        {
                            // An empty url returns before the flag is set, so sharing stays off
                            // for this channel.
                            return;
                        }

                        var path = Application.persistentDataPath + "/ShareQRCode.png";
                        // An existing image is reused unless force is "1"; in that case it is
                        // deleted and downloaded again.
                        if (File.Exists(path))
                        {
                            if (isForce)
                            {
                                File.Delete(path);
                            }
                            else
                            {
                                _isExistQRCode = true;
                                return;
                            }
                        }
                        // The flag turns on only after the download succeeds and the file is
                        // written. On a download error nothing is written and the flag is not set
                        // here.
                        HAsyncWWW.WhenDone(url, www => {
                            if (string.IsNullOrEmpty(www.error))
                            {
                                File.WriteAllBytes(path, www.bytes);
                                _isExistQRCode = true;
                            }
                        });

                        return;
                    }
                }
            }
        }

        // Reached when ext is empty, is not an array, or has no entry for this channel; the flag
        // is set without any image.
        _isExistQRCode = true;
    }

    private void _Send(string url, Action<bool, string> callback, Dictionary<string, object> parameter = null)
    {
        // Every request carries the game id, app version and channel as query parameters.
        string suffix = "?game_id=" + gameId + "&version_mix=" + Application.version + "&channel=" + (SDKUnityCore.instance.GetChannelID());
        HAsyncWWW.WhenDone(url + suffix, (www) =>
        {
            if (string.IsNullOrEmpty(www.error))
            {
                // send success
                callback(true, www.text);
            }
            else
            {

                Weldenex.Debug.LogError("<color=#00EE00>Unknown error: " + www.error + "</color>");
                // On failure the callback receives the error text in place of the response body.
                callback(false, www.error);
            }
        });
    }


    public bool GetOrDefault(string key, bool value)
    {
        if (_switchs.ContainsKey(key))
        {
            return _switchs[key].value;
        }
        return value;
    }


    public bool isShareEnable
    {
        get
        {
            return GetOrDefault("isShareEnable", false) && _isExistQRCode;
        }
    }
}
