/*
 * Provides a clock that follows the server rather than the device. It keeps a server Unix second
 * and the device uptime at sync, and Now adds the uptime elapsed since then. Init loads the cached
 * pair, falling back to the device clock, then asks the server and caches its reply. VerifyTime
 * re-syncs on demand. Helpers convert Unix seconds to and from DateTime using a fixed +8 hour
 * offset, and compare days and weeks.
 */
using System;
using UnityEngine;

public class UnbiasedTime : Singleton<UnbiasedTime>
{
    private const string SERVER_SYN_TIMESTAMP = "server_syn_timestamp";
    private const string LOCAL_SYN_TIMESTAMP = "local_syn_timestamp";

    private const int BOOT_TIME_TOLERANCE_SECOND = 180;
    private const int ELAPSED_REALTIME_TOLERANCE_SECOND = 3600;
    private const int SERVER_TIME_TOERANCE_SECOND = 60;

    /// <summary>
    /// Created with unspecified Kind, so it carries no time zone of its own.
    /// </summary>
    public static DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0);
    /// <summary>
    /// Fixed offset added to every converted time, whatever the device's zone.
    /// </summary>
    public static TimeSpan timeZone = new TimeSpan(8, 0, 0);

    /// <summary>
    /// Server Unix second at the last sync; paired with _localSynTimestamp.
    /// </summary>
    private long _serverSynTimestamp;
    private long _localSynTimestamp;

    /// <summary>
    /// Whole seconds from the Stopwatch counter; the fraction is dropped by integer division.
    /// </summary>
    public long GetElapsedRealtime()
    {// 获取开机时间
        // Stopwatch timestamp is a 64-bit monotonic count, so it does not wrap in practice.
        return System.Diagnostics.Stopwatch.GetTimestamp() / System.Diagnostics.Stopwatch.Frequency;
    }

    /// <summary>
    /// Example: server 1,700,000,000 synced at uptime 5,000, now at uptime 5,060, gives
    /// 1,700,000,060.
    /// </summary>
    public long nativeNow
    {
        get
        {// 上次同步的服务器时间 - 上次同步时的开机时间 + 当前开机时间
            return _serverSynTimestamp - _localSynTimestamp + GetElapsedRealtime();
        }
    }

    /// <summary>
    /// Returns the current server-based second as a DateTime shifted by the fixed +8 hours.
    /// </summary>
    public DateTime Now()
    {
        return ToLocalDateTime(nativeNow);
    }

    public class ServerTimeData
    {
        public int time;
    }

    /// <summary>
    /// The cached pair is adjusted first, so Now works before the reply. onComplete runs on success
    /// and on failure alike.
    /// </summary>
    public void Init(System.Action onComplete)
    {
        _AdjustSynTime();
        HClientManager.Instance.SendPublic<ServerTimeData>("/app/Game/Time", new CmdUp(), (isSuccess, down) =>
        {
            if (isSuccess && down.code == 0)
            {
                _CacheSynTime(down.data.time);
            }

            if (onComplete != null) onComplete();
        });
    }


    /// <summary>
    /// Unlike Init, the action runs only when the server answers successfully.
    /// </summary>
    public void VerifyTime(Action action = null)
    {
        Debug.LogError("强制同步服务器时间 GetElapsedRealtime():  " + GetElapsedRealtime());
        HClientManager.Instance.SendPublic<ServerTimeData>("/app/Game/Time", new CmdUp(), (isSuccess, down) =>
        {
            if (isSuccess && down.code == 0)
            {
                Debug.LogError("强制同步服务器时间down.data.time: " + down.data.time);
                _CacheSynTime(down.data.time);

                if (action != null)
                {
                    action();
                }
            }
        });
    }

    #region timeSyn
    /// <summary>
    /// Restores the last sync pair from PlayerPrefs; the cached uptime is compared with the current
    /// one to detect a reboot.
    /// </summary>
    private void _AdjustSynTime()
    {
        var timestamp = PlayerPrefs.GetString(LOCAL_SYN_TIMESTAMP, "0");
        long.TryParse(timestamp, out _localSynTimestamp);//app最后打开同步时间
        timestamp = PlayerPrefs.GetString(SERVER_SYN_TIMESTAMP, "0");
        long.TryParse(timestamp, out _serverSynTimestamp);//app最后打开同步的服务器
        
        // On first run, when the cache is unparsable, or after a reboot, falls back to the device clock.
        if (_serverSynTimestamp == 0 || _localSynTimestamp == 0 || _localSynTimestamp > GetElapsedRealtime())
        {
            // The device clock becomes the base and the current uptime its reference point.
            _serverSynTimestamp = _GetCurrentUnix();
            _localSynTimestamp = GetElapsedRealtime();
        }
    }

    /// <summary>
    /// Pairs the server second with the current uptime and saves both, so the next launch can
    /// continue from them.
    /// </summary>
    private void _CacheSynTime(long serverSynTimestamp)
    {
        _serverSynTimestamp = serverSynTimestamp;
        _localSynTimestamp = GetElapsedRealtime();
        PlayerPrefs.SetString(LOCAL_SYN_TIMESTAMP, _localSynTimestamp.ToString());
        PlayerPrefs.SetString(SERVER_SYN_TIMESTAMP, serverSynTimestamp.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A value of 0 gives Epoch plus eight hours; fractions of a second are kept by FromSeconds.
    /// </summary>
    public System.DateTime ToLocalDateTime(long unixTimestamp)
    {
        System.TimeSpan span = System.TimeSpan.FromSeconds(unixTimestamp);
        return Epoch.Add(span).Add(timeZone);
    }

    /// <summary>
    /// An unspecified-Kind input is treated as local time by ToUniversalTime, and milliseconds are
    /// dropped.
    /// </summary>
    public long DatetimeToUnix(DateTime time)
    {
        // 首先把时间转成标准时间， 然后把这个时间和Epoch的时间值求差
        DateTime humanTime = time.ToUniversalTime();
        TimeSpan timeSpan = humanTime.Subtract(Epoch);
        // Rebuilds the total in whole seconds from the days, hours, minutes and seconds parts.
        double UnixTime = (((timeSpan.Days * 24 + timeSpan.Hours) * 60 + timeSpan.Minutes) * 60 + timeSpan.Seconds);
        return Convert.ToInt64(UnixTime);
    }

    /// <summary>
    /// Tells whether two Unix seconds fall on different days, where each day starts at 05:00 in
    /// UTC+8.
    /// </summary>
    public bool IsCrossDayOfFive(long time1, long time2)
    {
        // (8 - 5) * 3600 = 10800 seconds, which moves the day boundary to 21:00 UTC.
        int addSecond = (timeZone.Hours - 5) * 3600;
        return ((time1 + addSecond) / (24 * 3600) != (time2 + addSecond) / (24 * 3600));
    }

    /// <summary>
    /// The device clock, used only as the fallback when no cached sync is usable.
    /// </summary>
    private long _GetCurrentUnix()
    {
        // 获取当前unix时间戳，单位秒数
        DateTime time = System.DateTime.Now;
        // 首先把时间转成标准时间， 然后把这个时间和Epoch的时间值求差
        DateTime humanTime = time.ToUniversalTime();
        TimeSpan timeSpan = humanTime.Subtract(Epoch);
        double UnixTime = (((timeSpan.Days * 24 + timeSpan.Hours) * 60 + timeSpan.Minutes) * 60 + timeSpan.Seconds);
        return Convert.ToInt64(UnixTime);
    }

    /// <summary>
    /// Compares only the week numbers, taken from the zh-CN calendar rule with Monday as the first
    /// day.
    /// </summary>
    public bool IsInSameWeek(DateTime dtmS, DateTime dtmE)
    {
        int nWeekS = this.WeekOfYear(dtmS, new System.Globalization.CultureInfo("zh-CN"));
        int nWeekE = this.WeekOfYear(dtmE, new System.Globalization.CultureInfo("zh-CN"));
        return nWeekS.Equals(nWeekE);


    }
    //计算当前日期是一年中的第几周
    public int WeekOfYear(DateTime dt, System.Globalization.CultureInfo ci)
    {
        // The week rule comes from the culture, while the first day is always Monday.
        return ci.Calendar.GetWeekOfYear(dt, ci.DateTimeFormat.CalendarWeekRule, DayOfWeek.Monday);
    }
    #endregion
}
