// Stands in for the Ionic.Zlib gzip helpers, the Bugly crash reporter, local notifications and the native share sheet.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

namespace Ionic.Zlib
{
    public static class GZipStream
    {
        /// <summary>UTF-8 text gzipped and written as Base64.</summary>
        public static string WELDENEX_CompressString(string s)
        {
            var ms = new MemoryStream();
            using (var gz = new System.IO.Compression.GZipStream(ms, CompressionLevel.Optimal, true))
            {
                var b = Encoding.UTF8.GetBytes(s ?? "");
                gz.Write(b, 0, b.Length);
            }
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>Reverses WELDENEX_CompressString; throws when the text is not Base64 gzip.</summary>
        public static string WELDENEX_GZipDecompressString(string s)
        {
            using (var gz = new System.IO.Compression.GZipStream(new MemoryStream(Convert.FromBase64String(s)), CompressionMode.Decompress))
            using (var r = new StreamReader(gz, Encoding.UTF8))
                return r.ReadToEnd();
        }
    }
}

/// <summary>Crash reports go to the log.</summary>
public static class BuglyAgent
{
    static bool _debug;
    public static void ConfigDebugMode(bool enable) { _debug = enable; }
    public static void ConfigDefault(string channel, string version, string user, long delay)
    {
        if (_debug) Debug.Log("Bugly: channel " + channel + ", version " + version + ", user " + user);
    }
    public static void InitWithAppId(string appId) { if (_debug) Debug.Log("Bugly: init " + appId); }
    public static void EnableExceptionHandler() { }
    public static void ReportException(string name, string message, string stackTrace)
    {
        Debug.LogWarning("Bugly report " + name + ": " + message + (string.IsNullOrEmpty(stackTrace) ? "" : "\n" + stackTrace));
    }
}

/// <summary>Notifications are kept by id and logged; nothing is shown.</summary>
public static class LocalNotification
{
    static readonly Dictionary<int, DateTime> _pending = new Dictionary<int, DateTime>();

    static LocalNotification() { PlayerLoop.OnReset += () => _pending.Clear(); }

    public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
    {
        _pending[id] = DateTime.Now + delay;
        Debug.Log("Notification " + id + " at " + _pending[id].ToString("yyyy-MM-dd HH:mm:ss") + ": " + title + " - " + message);
    }

    public static void CancelNotification(int id) { if (_pending.Remove(id)) Debug.Log("Notification " + id + " cancelled"); }

    /// <summary>The notifications scheduled and not yet cancelled: id and when each shows.</summary>
    public static IReadOnlyDictionary<int, DateTime> Pending { get { return _pending; } }
}

/// <summary>The share sheet is logged; nothing is sent. It takes the app to the background, and the player comes back 5 s later.</summary>
public static class NativeShare
{
    public static void Share(string filePath, string body, string subject, bool chooser, string authority)
    {
        Debug.Log("Share " + filePath + (string.IsNullOrEmpty(body) ? "" : ": " + body));
        PlayerLoop.Broadcast("OnApplicationPause", true);
        PlayerLoop.Delay(5f, () => PlayerLoop.Broadcast("OnApplicationPause", false));
    }
}
