/*
 * Loads the notice list and its version number from NoticeData.json on the CDN, falling back to
 * the bundled Table/NoticeData when the read fails. The tip shows while the version in PlayerPrefs
 * differs from the loaded one. RecordTipVersion stores the loaded version, which hides the tip
 * until a file with a new version arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 公告
/// </summary>
public class HNoticeManager : Singleton<HNoticeManager>
{

    /// <summary>
    /// 公告
    /// </summary>
    [Serializable]
    public class HNoticeData
    {
        /// <summary>
        /// 日期
        /// </summary>
        public string date;
        /// <summary>
        /// 跳转地址
        /// </summary>
        public string url;
    }

    /// <summary>
    /// 所有公告存储数据结构
    /// </summary>
    [Serializable]
    public class HAllNoticeData
    {
        /// <summary>
        /// 版本
        /// </summary>
        public int version;
        /// <summary>
        /// 所有
        /// </summary>
        public HNoticeData[] all;
    }

    private HNoticeData[] _all;
    private int _version;

    /// <summary>
    /// 是否显示提示
    /// </summary>
    public bool isTipEnable
    {
        get
        {
            // Before loading, or when both sources fail, _version is 0 and matches the default, so
            // no tip shows.
            return PlayerPrefs.GetInt("NoticeVersion", 0) != _version;
        }
    }

    /// <summary>
    /// 是否开启
    /// </summary>
    public bool isEnable
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// 所有公告
    /// </summary>
    public HNoticeData[] all { get { return _all; } }

    /// <summary>
    /// 从缓存初始化
    /// </summary>
    public IEnumerator LoadFromCache()
    {
        // 加载CDN配置
        bool isLoading = true;
        // The coroutine below yields frame by frame and ends only after this callback sets
        // isLoading false.
        SingletonMono<HCDNManager>.Instance.ReadFile<HAllNoticeData>("NoticeData.json", delegate (bool isSuccess, HAllNoticeData data) {
            if (isSuccess)
            {
                _version = data.version;
                _all = data.all;
            }
            else
            {
                // 加载本地配置兜底
                TextAsset textAsset = Resources.Load<TextAsset>("Table/NoticeData");
                // If the bundled asset is also missing, _version and _all keep their previous
                // values.
                if(textAsset != null)
                {
                    data = JsonUtility.FromJson<HAllNoticeData>(textAsset.text);
                    _version = data.version;
                    _all = data.all;
                }
            }
            isLoading = false;
        });
        while (isLoading)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 记录提示版本状态
    /// </summary>
    public void RecordTipVersion()
    {
        // Save flushes to disk at once, so the seen version survives an abrupt exit.
        PlayerPrefs.SetInt("NoticeVersion", _version);
        PlayerPrefs.Save();
    }
}
