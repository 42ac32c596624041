/*
 * Routes asynchronous replies from the native side to C# delegates by message ID. Callers register
 * through AddCallback, either with a fixed ID for a handler that stays registered or with a
 * generated ID for a one-shot handler, optionally with a timeout. HandleCallbacks reads a reply's
 * msgID and invokes the matching handler. CheckTimeOut, polled from HUnityCallbacks.Update, fails
 * one-shot handlers whose deadline has passed with an Error/Timeout payload.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Weldenex;
using UnityEngine;
using Debug = Weldenex.Debug;


public static class BFCallbackExtensions
{
    /// <summary>
    /// Null-tolerant invoke, used by the timeout path.
    /// </summary>
    public static void Call(this BFCallback callback, JsonData data)
    {
        if (callback != null)
        {
            callback.Invoke(data);
        }
    }
}

public class HCallbackHelper
{
    private static List<TimeoutCallback> _timeoutCallbacks = new List<TimeoutCallback>();
    /// <summary>
    /// Static and dynamic IDs share one key space, and lookups try dynamic first, so a generated ID
    /// equal to a static one shadows it.
    /// </summary>
    private static Dictionary<string, BFCallback> _staticCallbacks = new Dictionary<string, BFCallback>();
    private static Dictionary<string, BFCallback> _dynamicCallbacks = new Dictionary<string, BFCallback>();
    /// <summary>
    /// Next generated ID; IDs are the decimal strings 1, 2, 3 and so on, unique for the session.
    /// </summary>
    private static int id = 1;

    
    /// <summary>
    /// Dictionary.Add throws if msgID is already registered.
    /// </summary>
    public static void AddCallback(string msgID, BFCallback callback)
    {
        _staticCallbacks.Add(msgID, callback);
    }

    /// <summary>
    /// A timeout of 0 or less adds no deadline, so the handler waits with no limit. Example:
    /// timeout 5 at Time.time 12 sets a deadline of 17 in scaled time.
    /// </summary>
    public static string AddCallback(BFCallback callback, int timeout = 0)
    {
        string str = Convert.ToString(id);
        id++;
        _dynamicCallbacks.Add(str, callback);
        if (timeout > 0)
        {
            _timeoutCallbacks.Add(new TimeoutCallback() {id = str, timeoutTime = Time.time + timeout});
        }

        return str;
    }

    /// <summary>
    /// Searches only the one-shot handlers; static ones are never returned.
    /// </summary>
    public static BFCallback GetCallback(string msgID)
    {
        if (!string.IsNullOrEmpty(msgID) && _dynamicCallbacks.ContainsKey(msgID))
        {
            return _dynamicCallbacks[msgID];
        }

        return null;
    }

    public static void RemoveCallback(string msgID)
    {
        if (!string.IsNullOrEmpty(msgID))
        {
            if (_dynamicCallbacks.ContainsKey(msgID))
            {
                _dynamicCallbacks.Remove(msgID);
            }
            else if (_staticCallbacks.ContainsKey(msgID))
            {
                _staticCallbacks.Remove(msgID);
            }
        }
    }


    public static void HandleCallbacks(string dataJson)
    {
        var formattedObject = JsonMapper.ToObject(dataJson);
        try
        {
            var callbackKey = formattedObject["msgID"].ToString();
            if (_dynamicCallbacks.ContainsKey(callbackKey))
            {
                var callback = _dynamicCallbacks[callbackKey];
                if (callback != null)
                {
                    callback(formattedObject);
                }

                // One-shot handlers are removed after invocation, while static handlers stay.
                _dynamicCallbacks.Remove(callbackKey);
            }
            else if (_staticCallbacks.ContainsKey(callbackKey))
            {
                var callback = _staticCallbacks[callbackKey];
                if (callback != null)
                {
                    callback(formattedObject);
                }
            }
            else
            {
                Debug.LogError("No callbackKey: {" + callbackKey + "} found in callbackDictionary");
            }
        }
        catch (Exception e)
        {
            // Exceptions from the msgID lookup or from a handler are logged here; parse errors
            // from ToObject above are not caught.
            Debug.LogError("Exception while attempting ZDK callback: " + e.StackTrace);
        }
    }

    public struct TimeoutCallback
    {
        public string id;
        public float timeoutTime;
    }

    public static void CheckTimeOut()
    {
        if (_timeoutCallbacks.Count <= 0)
        {
            return;
        }

        float t = Time.time;
        // Iterates backwards so that RemoveAt does not skip the next entry.
        for (int i = _timeoutCallbacks.Count - 1; i >= 0; --i)
        {
            if (t > _timeoutCallbacks[i].timeoutTime)
            {
                var timeoutId = _timeoutCallbacks[i].id;

                _timeoutCallbacks.RemoveAt(i);

                // A handler already answered by HandleCallbacks is gone from the dictionary, so
                // its stale deadline is dropped silently.
                if (_dynamicCallbacks.ContainsKey(timeoutId))
                {
                    var callback = _dynamicCallbacks[timeoutId];
                    // Removed before invoking, so a late reply with the same ID finds nothing.
                    _dynamicCallbacks.Remove(timeoutId);
                    if (callback != null)
                    {
                        var data = new JsonData();
                        data["STATUS"] = "Error";
                        data["REASON"] = "Timeout";
                        callback.Call(data);
                    }
                }
            }
        }
    }
}
