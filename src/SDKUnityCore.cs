/*
 * Wraps the Android side of the game behind one lazily created instance. The current Unity
 * activity handles login, logging, dialogs and channel data, and two bridge singletons handle
 * device information and video ads. Each Java handle is fetched once in the constructor, and any
 * failure leaves it null, so each method checks its handle and falls back to doing nothing,
 * "UnityEditor" or an empty string. Methods that expect an answer register the callback with
 * HCallbackHelper and pass the returned ID to Java, which must echo it as msgID in the reply
 * handled by HCallbackHelper.HandleCallbacks.
 */
using UnityEngine;
using System.Net.NetworkInformation;
using Weldenex;
using Debug = Weldenex.Debug;

public class SDKUnityCore
{
    private AndroidJavaObject _context;
    private AndroidJavaObject _phoneManager;
    private AndroidJavaObject _videoManager;

    private static SDKUnityCore _instance;
    public static SDKUnityCore instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SDKUnityCore();
            }
            return _instance;
        }
    }
    
    /// <summary>
    /// A second construction after the singleton exists logs an error and returns with all handles
    /// null.
    /// </summary>
    public SDKUnityCore()
    {
        if (_instance != null)
        {
            Debug.LogError("Please Call instance to get SDKUnityCore");
            return;
        }
         
        
        try
        {
            // Fails outside an Android player; the exception is swallowed, so _context stays null.
            using (var jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                _context =  jClass.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }
        catch (System.Exception e)
        {
        }
        
        _phoneManager = _GetAndroidJavaObject("com.velnovan.bridge.PhoneManager");
        _videoManager = _GetAndroidJavaObject("com.velnovan.bridge.IDSAdManager");
    }
    
    private AndroidJavaObject _GetAndroidJavaObject(string className)
    {
        try
        {
            using (var jClass = new AndroidJavaClass(className))
            {
                // Each bridge class exposes its own singleton through a static GetInstance method.
                return jClass.CallStatic<AndroidJavaObject>("GetInstance");
            }
        }
        catch (System.Exception e)
        {
            return null;
        }
    }

    public void InitSDK(BFCallback callback, string loginType)
    {
        if (_context!=null)
        {
            // Timeout 0 means no deadline, so this handler stays registered until the Java side
            // replies.
            _context.Call("InitSDK",HCallbackHelper.AddCallback(callback, 0), loginType);
        }
    }

    public void LoginToWX(BFCallback callback)
    {
        if (_context!=null)
        {
            _context.Call("LoginWX",HCallbackHelper.AddCallback(callback, 0));
        }
    }

    public void DLogToUp(string id, string param, string value, string exStr)
    {
        if (_context!=null)
        {
            // Fire-and-forget; TrackUtil.CustomEvent routes every analytics event through here.
            _context.Call("DLogUp",id, param, value, exStr);
        }
    }

    public void ShowProtocolView(BFCallback callback, int type)
    {
        if (_context!=null)
        {
            _context.Call("ShowProtocolView", HCallbackHelper.AddCallback(callback, 0), type);
        }
    }

    public void VerifyID(BFCallback callback, string name, string card)
    {
        if (_context!=null)
        {
            _context.Call("VerifyID", HCallbackHelper.AddCallback(callback, 0), name, card);
        }
    }

    public void HideSplash()
    {
        if (_context!=null)
        {
            _context.Call("HideSplash");
        }
    }

    public void GetChannelCertInfo(BFCallback callback)
    {
        if (_context!=null)
        {
            _context.Call("GetChannelCertInfo", HCallbackHelper.AddCallback(callback, 0));
        }
    }

    public void PullChannelCertPanel(BFCallback callback)
    {
        if (_context!=null)
        {
            _context.Call("PullChannelCertPanel", HCallbackHelper.AddCallback(callback, 0));
        }
    }

    public string GetChannelID()
    {
        if (_context!=null)
        {
            return _context.Call<string>("GetChannelID");
        }
        else
        {
            // The same fallback reaches InitBugly as the channel when no activity is available.
            return "UnityEditor";
        }
    }

    public string GetDeviceID()
    {
        if (_phoneManager!=null)
        {
            return _phoneManager.Call<string>("GetDeviceID");
        }
        else
        {
            return "UnityEditor";
        }
    }

    public void ShowExit(BFCallback callback)
    {
        if (_context!=null)
        {
            _context.Call("ShowExit", HCallbackHelper.AddCallback(callback, 0));
        }
    }

    public void ShowAlert(string content)
    {
        return;
    }

    public void InitAds()
    {
        if (_videoManager!=null)
        {
            _videoManager.Call("Init");
        }
    }

    /**
     * 是否有缓存
     * @param vId
     * @return
     */
    public bool HasCachedVideo(string vId)
    {
        Debug.Log("---HasVideo  :" + vId);
        if (_videoManager!=null)
        {
            return _videoManager.Call<bool>("IsReady",vId);
        }
        return Random.Range(0, 100) < 50;
    }

    /**
     * 拉起视频播放
     * @param vId  视频ID
     * @param callback 视频播放回调
     */
    public void ShowVideoAd(string vId, BFCallback callback)
    {
        Debug.Log("---mShowCSJAd  :" + vId);
        if (_videoManager!=null)
        {
            // The playback result comes back to callback through HCallbackHelper under the ID
            // passed here.
            _videoManager.Call("mShowCSJAd",HCallbackHelper.AddCallback(callback, 0), vId);
        }
    }
    public void LoadCSJAd()
    {
        Debug.Log("---LoadCSJAd");
        if (_videoManager!=null)
        {
            //竖屏
            _videoManager.Call("mLoadCSJAdVertical");
        }
    }

    public void RequestPermissionIfNecessary()
    {
        return;
    }
    
    public string NetType()
    {
        if (_phoneManager!=null)
        {
            return _phoneManager.Call<string>("getCurrentNetType");
        }
        else
        {
            return string.Empty;
        }
    }

    public string PhoneIp()
    {
        if (_phoneManager!=null)
        {
            return _phoneManager.Call<string>("getPhoneIp");
        }
        else
        {
            return string.Empty;
        }
    }

    public string IMEI()
    {
        if (_phoneManager!=null)
        {
            return _phoneManager.Call<string>("getIMEI");
        }
        else
        {
            return string.Empty;
        }
    }
    
    public string SystemModel()
    {
        if (_phoneManager!=null)
        {
            return _phoneManager.Call<string>("getSystemModel");
        }
        else
        {
            return string.Empty;
        }
    }
    
    public string SystemVersion()
    {
        if (_phoneManager!=null)
        {
            return _phoneManager.Call<string>("getSystemVersion");
        }
        else
        {
            return string.Empty;
        }
    }

    public string VersionCode()
    {
        if (_phoneManager!=null)
        {
            // Java returns an int version code, converted to text here so the device queries all
            // return strings.
            return _phoneManager.Call<int>("getVersionCode").ToString();
        }
        else
        {
            return string.Empty;
        }
    }
    
    public string VersionName()
    {
        if (_phoneManager!=null)
        {
            return _phoneManager.Call<string>("getVersionName");
        }
        else
        {
            return string.Empty;
        }
    }
    
    /// <summary>
    /// Channel and version name are read through the singleton, so InitBugly receives the
    /// "UnityEditor" channel and an empty version name when run outside Android.
    /// </summary>
    public void InitBugly()
    {
        //调试模式
        BuglyAgent.ConfigDebugMode(false);
        //渠道，版本号
        BuglyAgent.ConfigDefault(
            SDKUnityCore.instance.GetChannelID(), 
            SDKUnityCore.instance.VersionName(), 
            PlayerPrefsManager.PlayerID, 
            0
            );
        BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
        //开启
        BuglyAgent.EnableExceptionHandler();
    }
}
