/*
 * Keeps the player's weekly sales score and fetches ranking lists from the game server.
 * RankRequest starts a chain: the weekly sales list, then the weekly guild list, then last week's
 * reward data. The rank popup opens only when all three succeed, and any failure stops the chain.
 * UpdateCurWeekCash adds sales to a total kept in player prefs and calls CommintScore to upload
 * it, at most once per configured interval. The week checks compare a stored timestamp with a
 * server ctime, so they need the matching request to have succeeded first.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HRankManager : Singleton<HRankManager>
{
    /// <summary>
    /// Display info attached to a ranking row; when a score is submitted it is serialized to JSON
    /// for the extras field.
    /// </summary>
    public class RankItemExtras
    {
        public string name;

        public int avatar;
    }

    public class RankItem
    {
        public long pid;

        public int rank;

        public int value;

        public string extras;

        /// <summary>
        /// Cache for extrasData. It stays null while extras is null or empty, so the getter tries
        /// parsing again on each access until there is text.
        /// </summary>
        private RankItemExtras _extrasData;

        /// <summary>
        /// Parses extras once and caches the result. If parsing yields null, it falls back to the
        /// local player's nickname and avatar, so a row with unparsable extras shows the current
        /// player's identity.
        /// </summary>
        public RankItemExtras extrasData
        {
            get
            {
                if (_extrasData == null && string.IsNullOrEmpty(extras) == false)
                {
                    _extrasData = JsonMapper.ToObject<RankItemExtras>(extras);
                    if (_extrasData == null)
                    {
                        _extrasData = new RankItemExtras();
                        _extrasData.name = Singleton<HUserProfileManager>.Instance.profile.nickName;
                        _extrasData.avatar = Singleton<HUserProfileManager>.Instance.profile.avatar;
                    }
                }
                return _extrasData;
            }
        }
    }

    public class RankData
    {
        /// <summary>
        /// Server timestamp in the form DateTimeUtil.ToDateTime reads; the week checks below
        /// compare stored claim times against it.
        /// </summary>
        public int ctime;

        public RankItem my_ranking;

        public RankItem[] ranking_list;
    }

    public RankData rankingData { get; protected set; }

    public RankData guildRankingData { get; protected set; }


    /// <summary>
    /// First link of the request chain. GuildRankRequest is sent only after the sales list arrives
    /// and rankingData has been set.
    /// </summary>
    public void RankRequest()
    {
        CmdUp cmd = new CmdUp();
        cmd.Add("version", 1);
        cmd.Add("channel", SDKUnityCore.instance.GetChannelID());       
        cmd.Add("pid", PlayerPrefsManager.PlayerID);
        cmd.Add("name", "sales");  
        cmd.Add("type", "weekly");
        Singleton<HClientManager>.Instance.Send<HRankManager.RankData>("/app/Ranking/List", cmd, (isSuccess, down) =>
        {
            if (isSuccess && down.code==0)
            {
                if (down.code == 0)
                {
                    this.rankingData = down.data;
                    // Because the next request is sent from here, the guild list and the reward
                    // popup never appear if this request fails.
                    GuildRankRequest();
                }
                else
                {
                    PopupFloatingTips.ShowTips(down.msg);
                }
            }
        });
    }

    private void GuildRankRequest()
    {
        CmdUp cmd = new CmdUp();
        cmd.Add("version", 1);
        cmd.Add("channel", SDKUnityCore.instance.GetChannelID());
        cmd.Add("pid", PlayerPrefsManager.PlayerID);
        cmd.Add("name", "guild");
        cmd.Add("type", "weekly");
        Singleton<HClientManager>.Instance.Send<HRankManager.RankData>("/app/Ranking/List", cmd, (isSuccess, down) =>
        {
            if (isSuccess && down.code == 0)
            {
                if (down.code == 0)
                {
                    this.guildRankingData = down.data;
                    // Third link of the chain started by RankRequest; WeekRankRewardRequest opens
                    // the popup once its data arrives.
                    WeekRankRewardRequest();
                }
                else
                {
                    PopupFloatingTips.ShowTips(down.msg);
                }
            }
        });
    }

    /// <summary>
    /// Uploads the stored weekly total, with the local nickname and avatar as extras JSON.
    /// </summary>
    public void CommintScore()
    {
        Debug.LogError("营业额上报");
        DateTime ctime = Singleton<UnbiasedTime>.Instance.Now();
        int lastTime = PlayerPrefsExt.GetInt("RankCurUpdateTime");
        System.DateTime lastTimeDate = DateTimeUtil.ToDateTime(lastTime);
        //是否是同一周
        bool isInSameWeek = Singleton<UnbiasedTime>.Instance.IsInSameWeek(lastTimeDate, ctime);
        if (isInSameWeek == false)
        {
            Debug.LogError("营业额上报 不在同一周");
            return;
        }

        RankItemExtras extras = new RankItemExtras();
        extras.name = Singleton<HUserProfileManager>.Instance.profile.nickName;
        extras.avatar = Singleton<HUserProfileManager>.Instance.profile.avatar;

        CmdUp cmd = new CmdUp();
        cmd.Add("version", 1);
        cmd.Add("channel", SDKUnityCore.instance.GetChannelID());
        cmd.Add("pid", PlayerPrefsManager.PlayerID);
        cmd.Add("name", "sales");
        cmd.Add("type", "weekly");
        cmd.Add("value", GetCurWeekCash());
        cmd.Add("extras", JsonMapper.ToJson(extras));
        cmd.Add("ctime", DateTimeUtil.FromDateTime( Singleton<UnbiasedTime>.Instance.Now()));

        Debug.LogError("营业额上报 公会ID== " + Singleton<GuildManager>.Instance.MyGuildInfo.guild_id);

        // The reply carries only the ctime the server stored; it is logged and not kept.
        Singleton<HClientManager>.Instance.Send<HRankManager.RankCTime>("/app/Ranking/Put", cmd, (isSuccess, down) =>
        {
            if (isSuccess && down.code==0)
            {               
                Debug.LogError("营业额上报 返回 true== " + down.data.ctime);
            }
            else
            {               
                Debug.LogError("营业额上报 返回 false== " + down.msg);
            }
        });

        Debug.LogError("营业额上报== " + GetCurWeekCash() + "  time== " + DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now()));
    }

    public class RankCTime
    {
        public int ctime;
    }

    public class WeekRankRewardItem
    {
        public int id;
        public int count;
    }

    public class WeekRankRule
    {
        public string ranking;
        public WeekRankRewardItem[] rewards;
    }

    public class WeekRankRewardData
    {
        public bool reward_icon;

        public WeekRankRewardItem[] rewards;
        public WeekRankRule[] rules;
        public int ctime;
    }

    /// <summary>
    /// Set by WeekRankRewardRequest. IsInSameWeek and WeekRewardBoxIsCanClick read its ctime and
    /// reward_icon, so they need that request to have succeeded first.
    /// </summary>
    public WeekRankRewardData weekRankRewardData { get; protected set; }

    /// <summary>
    /// True when the stored reward claim time falls in the same week as the server ctime, meaning
    /// this week's reward was already taken.
    /// </summary>
    public bool IsInSameWeek()
    {
        int weekRewardGetTime = PlayerPrefsExt.GetInt("RankGetWeekRewardTime");
        int ctime = weekRankRewardData.ctime;
        System.DateTime weekRewardGetDateTime = DateTimeUtil.ToDateTime(weekRewardGetTime);
        return Singleton<UnbiasedTime>.Instance.IsInSameWeek(weekRewardGetDateTime, DateTimeUtil.ToDateTime(ctime));
    }

    public bool WeekRewardBoxIsCanClick()
    {
        // The box is clickable only when no claim is recorded for the server's current week and
        // the server sets reward_icon.
        return IsInSameWeek() == false && weekRankRewardData.reward_icon;
    }

    public void WeekRankRewardRequest()
    {
        CmdUp cmd = new CmdUp();
        cmd.Add("version", 1);
        cmd.Add("channel", SDKUnityCore.instance.GetChannelID());
        cmd.Add("pid", PlayerPrefsManager.PlayerID);
        cmd.Add("name", "sales");
        // "last_week" asks for the rewards earned in the week that just ended rather than in the
        // running one.
        cmd.Add("type", "last_week");
        Singleton<HClientManager>.Instance.Send<HRankManager.WeekRankRewardData>("/app/Ranking/MyRewards", cmd, (isSuccess, down) =>
        {
            if (isSuccess && down.code == 0)
            {
                weekRankRewardData = down.data;
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupRank");
            }
        });
    }

    private int GetCurWeekCash()
    {
        return PlayerPrefsExt.GetInt("RankCurWeekCash");
    }

    /// <summary>
    /// Adds value to the weekly sales total, or restarts the total at value when the last update
    /// was in an earlier week. Example: a stored 500 from this week plus 200 gives 700; if the
    /// stored update was last week, the total becomes 200.
    /// </summary>
    public void UpdateCurWeekCash(int value)
    {
        DateTime ctime = Singleton<UnbiasedTime>.Instance.Now();
        int lastTime = PlayerPrefsExt.GetInt("RankCurUpdateTime");
        System.DateTime lastTimeDate = DateTimeUtil.ToDateTime(lastTime);
        //是否是同一周
        bool isInSameWeek = Singleton<UnbiasedTime>.Instance.IsInSameWeek(lastTimeDate, ctime);

        int lastCash = GetCurWeekCash();
        //如果是同一周则叠加，如果不是则赋值
        if (isInSameWeek)
        {
            lastCash += value;
        }
        else
        {
            lastCash = value;
        }

        PlayerPrefsExt.SetInt("RankCurWeekCash", lastCash);
        // The update time is rewritten on every call, so the next call and CommintScore compare
        // against now.
        PlayerPrefsExt.SetInt("RankCurUpdateTime", DateTimeUtil.FromDateTime(ctime));
        PlayerPrefsExt.Save();

        float now = Time.realtimeSinceStartup;
        float time = now - lastLimitTime;
        // Limits uploads to one per configured interval, 60 by default, measured in real seconds
        // since startup. Because lastLimitTime starts at -5000, the first call submits. With the
        // default, calls at 10, 40 and 80 seconds submit at 10 (5010 since the limit), skip at 40
        // (30) and submit at 80 (70).
        if (time > Singleton<HConfigManager>.Instance.GetOrDefault("UpdateRankTime", 60))
        {
            CommintScore();
            lastLimitTime = Time.realtimeSinceStartup;
        }
    }
  
    /// <summary>
    /// Raised after LastWeekRankRequest stores a new lastWeekRank.
    /// </summary>
    public event Action eventLastWeekRank;

    public RankData lastWeekRank { get; protected set; }

    public void LastWeekRankRequest()
    {
        CmdUp cmd = new CmdUp();
        cmd.Add("version", 1);
        cmd.Add("channel", SDKUnityCore.instance.GetChannelID());
        cmd.Add("pid", PlayerPrefsManager.PlayerID);
        cmd.Add("name", "sales");
        cmd.Add("type", "last_week");
        Singleton<HClientManager>.Instance.Send<HRankManager.RankData>("/app/Ranking/List", cmd, (isSuccess, down) =>
        {
            if (isSuccess && down.code == 0)
            {
                if (down.code == 0)
                {
                    this.lastWeekRank = down.data;
                    if (this.eventLastWeekRank != null)
                    {
                        this.eventLastWeekRank();
                    }
                }
                else
                {
                    PopupFloatingTips.ShowTips(down.msg);
                }
            }
        });
    }

    private float lastLimitTime = -5000f;

    /// <summary>
    /// The parameter is the prefs key that holds a title's claim time, so each title tracks its own
    /// claim. That time is compared with lastWeekRank.ctime, which must already be loaded.
    /// </summary>
    public bool RankTitleIsInSameWeek(string lastWeekTitleGetTime)
    {
        int weekRewardGetTime = PlayerPrefsExt.GetInt(lastWeekTitleGetTime);
        int ctime = lastWeekRank.ctime;
        System.DateTime weekRewardGetDateTime = DateTimeUtil.ToDateTime(weekRewardGetTime);
        System.DateTime nowDateTime = DateTimeUtil.ToDateTime(ctime);
        return Singleton<UnbiasedTime>.Instance.IsInSameWeek(weekRewardGetDateTime, nowDateTime);
    }

    public bool RankTitleIsCanClick(string lastWeekTitleGetTime, int lastRank, int uiRank)
    { 
        // Clickable only when this title wasn't claimed in the ranking's week and the player's
        // last-week rank equals the rank this UI slot stands for.
        return RankTitleIsInSameWeek(lastWeekTitleGetTime) == false && lastRank == uiRank;
    }

    public bool RankTitleIsCanClick2(string lastWeekTitleGetTime, int lastRank)
    {
        // Same week rule as above, but for a range of last-week ranks from 4 through 10 inclusive.
        return RankTitleIsInSameWeek(lastWeekTitleGetTime) == false && lastRank>=4 && lastRank <=10;
    }
}
