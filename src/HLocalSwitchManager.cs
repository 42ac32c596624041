using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 本地开关
/// </summary>
public class HLocalSwitchManager : Singleton<HLocalSwitchManager>
{
    /// <summary>
    /// Loaded from LSConfig.json in StreamingAssets; fields missing from the file keep the defaults
    /// below.
    /// </summary>
    [Serializable]
    public class Data
    {
        public int isChannelLogin;
        /// <summary>
        /// Ads and ID verification stay on when the file is missing or unreadable; channel login
        /// stays off.
        /// </summary>
        public int isAdsEnable = 1;
        public int isVerifyIDEnable = 1;
    }

    private Data _data = new Data();

    public IEnumerator Init()
    {
        string url = Application.streamingAssetsPath + "/LSConfig.json";
        // A failed load leaves _data as the defaults rather than stopping startup.
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Data data = JsonUtility.FromJson<Data>(www.text);
            if (data != null)
            {
                _data = data;
            }
        }
        yield return null;
    }
    /// <summary>
    /// 广告是否开启
    /// </summary>
    public bool isAdsEnable { get { return _data.isAdsEnable > 0; } }
    /// <summary>
    /// 实名验证是否开启
    /// </summary>
    public bool isVerifyIDEnable { get { return _data.isVerifyIDEnable > 0; } }
    /// <summary>
    /// 渠道登录
    /// </summary>
    public bool isChannelLogin { get { return _data.isChannelLogin > 0; } }
}
