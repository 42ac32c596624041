/*
 * Wraps the SDK's rewarded-video calls behind a single eagerly created instance.
 * CheckAndShowVideoAd is the gameplay entry point: it checks the ads switch and the network, then
 * hands off to ShowVideoAd. ShowVideoAd mutes audio, maps the numeric index to a block id string
 * and turns the SDK's callback into a 0/1 status. That callback also records the index and real
 * time of the last finished video, which IsFinishVideoRecently reads to recognise a video closed
 * within the last two seconds. TrackUtil events mark each stage of a view.
 */
using LitJson;
using Prironor.HTTP;
using System;
using UnityEngine;

public class PrironorAdController
{
    public delegate void AdRequestDelegate(int status, string blockId, string msg);

    private static PrironorAdController _instance = new PrironorAdController();
    public static PrironorAdController GetInstance()
    {
        return _instance;
    }

    /// <summary>
    /// Zero means no video has finished yet. It is set in the show callback from
    /// Time.realtimeSinceStartup, which keeps counting while the game is paused or time-scaled.
    /// </summary>
    private float _lastVideoFinishTime = 0;
    /// <summary>
    /// Stays -1 until the first video finishes with a delegate attached.
    /// </summary>
    private int _lastVideoBlockIdIndex = -1;
    //视频广告 id 列表
    public static string[] VideoAdBlockIds = new string[] {
        //0
        "VIDEO_AD_BLOCK_ID_00",
        //1
        "VIDEO_AD_BLOCK_ID_01",
        //2 使用水晶
        "VIDEO_AD_BLOCK_ID_02",
        //3
        "VIDEO_AD_BLOCK_ID_03",
        //4 复活
        "VIDEO_AD_BLOCK_ID_04",
        //5 领分享 coin
        "VIDEO_AD_BLOCK_ID_05",
        //6 buff
        "VIDEO_AD_BLOCK_ID_06",
        //7
        "VIDEO_AD_BLOCK_ID_07",
        //8 领取皮肤
        "VIDEO_AD_BLOCK_ID_08",
        //9 领取锦囊
        "VIDEO_AD_BLOCK_ID_09",
        //10 领取金币宝箱
        "VIDEO_AD_BLOCK_ID_10",
        //11 领取召唤宝箱
        "VIDEO_AD_BLOCK_ID_11",
        //12 护盾
        "VIDEO_AD_BLOCK_ID_12",
        //13 跳过第一关引导动画
        "VIDEO_AD_BLOCK_ID_13",
        //14 召唤猫咪任务
        "VIDEO_AD_BLOCK_ID_14",
        //15 跳过猫咪重复动画
        "VIDEO_AD_BLOCK_ID_15",
        //16 toolsShop视频获得道具popup
        "VIDEO_AD_BLOCK_ID_16",
        //17 训练任务领取按钮弹框
        "VIDEO_AD_BLOCK_ID_17"
    };

    public void InitSDK()
    {
        SDKUnityCore.instance.InitAds();
    }
    public void DownloadRewardVideoAd()
    {
    }

    /// <summary>
    /// 穿山甲刷新广告
    /// </summary>
    public void DownloadCSJRewardVideoAd()
    {
        Debug.LogError("穿山甲，预加载");
        SDKUnityCore.instance.LoadCSJAd();
    }

    /// <summary>
    /// 是否刚关闭视频广告
    /// </summary>
    /// <returns></returns>
    public bool IsFinishVideoRecently(int blockIdIndex)
    {
        // A negative blockIdIndex matches any block. Example: a video closes at 100.0 s; a query
        // at 101.5 s with the same index returns true, and a query at 102.0 s returns false.
        return (blockIdIndex < 0 || blockIdIndex == _lastVideoBlockIdIndex) && _lastVideoFinishTime > 0 && Time.realtimeSinceStartup - _lastVideoFinishTime < 2;
    }

    /// <summary>
    /// 检查广告是否已经加载
    /// </summary>
    /// <returns></returns>
    public bool IsVideoAdReady(int idIndex)
    {
        // Readiness is decided only by the index being below the array length; the SDK is not
        // queried.
        if (VideoAdBlockIds.Length > idIndex)
        {
            return true;
        }
        Weldenex.Debug.Log("VideoAdBlockId is out of list:" + idIndex);
        return false;
    }

    /// <summary>
    /// 展示激励广告
    /// </summary>
    public void ShowVideoAd(int idIndex, AdRequestDelegate del, string dlogID)
    {
        // Audio is muted before the ad and restored from the saved preferences in the callback, so
        // the player's own mute choice survives the ad.
        SingletonMono<MusicManager>.Instance.SetBGMMute(true);
        SingletonMono<MusicManager>.Instance.SetSoundMute(true);
        TrackUtil.CustomEvent("watch_reward",  dlogID, string.Empty, string.Empty);
        float startTime = Time.realtimeSinceStartup;
        // idIndex must be a valid position in VideoAdBlockIds; otherwise this throws after audio
        // has already been muted.
        var blockId = VideoAdBlockIds[idIndex];
        SDKUnityCore.instance.ShowVideoAd(blockId, new BFCallback(data =>
        {
            if (del != null)
            {
                var status = data["STATUS"].ToString();
                
                // Any status other than the literal "OK", including a cancel or a load failure, is
                // reported as 1.
                if (status == "OK")
                {
                    del(0, blockId, string.Empty);
                    TrackUtil.CustomEvent("watch_reward_success", dlogID, string.Empty, string.Empty);
                }
                else
                {
                    del(1, blockId, string.Empty);
                    TrackUtil.CustomEvent("watch_fail", dlogID, string.Empty, string.Empty);
                }

                // The recent-finish record is only set when a delegate was supplied.
                _lastVideoBlockIdIndex = idIndex;
                _lastVideoFinishTime = Time.realtimeSinceStartup;
                // Logs how many seconds the ad was open, measured from the show request.
                TrackUtil.CustomEvent("close_reward", (Time.realtimeSinceStartup - startTime).ToString(), dlogID, string.Empty);
            }
            SingletonMono<MusicManager>.Instance.SetBGMMute(PlayerPrefsManager.IsMuteBGM);
            SingletonMono<MusicManager>.Instance.SetSoundMute(PlayerPrefsManager.IsMuteSound);
        }));

       
    }
    /// <summary>
    /// 看广告弹出tip并显示弹框
    /// </summary>
    public void CheckAndShowVideoAd(int blockIndex, Action onComplete, Action onFail = null, int dlogID = 0,
        NetEarnedMgr.AdWatchOverType watchOverType = NetEarnedMgr.AdWatchOverType.ShowRedBag, bool _isCrit = true, Action _action = null,
        Action RedBagADOverCallBack = null, Action _actionSoonClickOk = null, Action _actionClickClose = null, bool isSpecialScore = false)
    {
        if (!Singleton<HLocalSwitchManager>.Instance.isAdsEnable)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("tip_feature_is_closed"));
            return;
        }
        // A dlogID of 0 means none was given, so one is derived from the block index; the derived
        // value is then used for all events and popups.
        if (dlogID==0)
        {
            dlogID = AD_BLOCKID_INDEX.ConvertToDlogParam(blockIndex);
        }
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("tip_net_not_connect"));
            TrackUtil.CustomEvent("AD_disconnect", dlogID.ToString(), string.Empty, string.Empty);
            return;
        }
  
        var isReady = true;
        if (isReady)
        {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            ShowVideoAd(blockIndex, new AdRequestDelegate((status, blockId, msg) =>
            {
                Debug.LogError("ios callback unity, status === " + status);
                if (status == 0)
                {
                    if (onComplete != null)
                    {
                        Debug.LogError("ios callback unity, status success enter=== " + status);
                        // Popups appear only on success and only when onComplete is set; other
                        // watchOverType values skip the popup and go straight to onComplete.
                        if (watchOverType == NetEarnedMgr.AdWatchOverType.ShowRedBag)
                        {
                            SingletonMono<PopupManager>.Instance.ShowHPopup("UIRedBagScore", new UIRedBagScore.Data()
                            {
                                dlogID = dlogID,
                                RedBagADOverCallBack = RedBagADOverCallBack,
                                isSpecialScore = isSpecialScore,
                            });
                        }
                        else if (watchOverType == NetEarnedMgr.AdWatchOverType.CritScore)
                        {
                            
                            SingletonMono<PopupManager>.Instance.ShowHPopup("UICritScore", new UICritScore.Data()
                            {
                                dlogID = dlogID,
                                isCrit = _isCrit,
                                action = _action,
                                actionSoonClickOk = _actionSoonClickOk,
                                actionClickClose = _actionClickClose,
                               RedBagADOverCallBack = RedBagADOverCallBack,
                            });
                        }
                        // Runs right after ShowHPopup, without waiting for the popup to be closed.
                        onComplete();
                    }
                }
                else
                {
                    if (onFail != null)
                    {
                        onFail();
                    }
                }
            }), dlogID.ToString());
        }
        else
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("ad_video_not_ready"));
            TrackUtil.CustomEvent("AD_video_not_ready", dlogID.ToString(), string.Empty, string.Empty);
            Debug.LogError("ios callback no  isReady=== ");
        }

        // Logged once the show request is made, before the ad result arrives; the early returns
        // above skip it.
        TrackUtil.CustomEvent("watch_reward_click", dlogID.ToString(), string.Empty, string.Empty);
    }

    public void CheckAndShowBannerAd(int adId = 0, Action onComplete = null, Action onFail = null)
    {
    }

    public void RemoveBannerAd()
    {
    }

    /// <summary>
    /// 检查并显示插□广告
    /// </summary>
    public void CheckAndShowInterstitialAd(Action onComplete = null, Action onFail = null)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("tip_net_not_connect"));
            // No block index is available here, so the disconnect event carries an empty
            // parameter.
            TrackUtil.CustomEvent("AD_disconnect", string.Empty, string.Empty, string.Empty);
            return;
        }
    }

    public void CheckAndShowRewardVideo(Action onComplete = null, Action onFail = null)
    {
    }
}
