/*
 * Receives string messages from the native side on a persistent object, forwards replies to
 * HCallbackHelper, and reacts to play-time limits, identity verification and ad events. Update
 * drives HCallbackHelper.CheckTimeOut every half second of scaled time. A verification requested
 * during play is only stored by onGameTimeLimitGoToVerifyIDByPlaying and is shown later, when
 * OpenVerfyIdPanel is called.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class HUnityCallbacks : MonoBehaviour
{
    public const float CHECK_INTERVAL = 0.5f;

    private float _time = 0f;
    
    public static HUnityCallbacks _instance;
    
    /// <summary>
    /// The first instance survives scene loads; later instances remove only this component and
    /// leave their GameObject in place.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(_instance);
        }
        else
        {
            GameObject.Destroy(this);
        }
    }

    private void HandleCallbacks(string dataJson)
    {
        HCallbackHelper.HandleCallbacks(dataJson);
    }

    private IEnumerator ForceQuiltGame()
    {
        // A realtime wait is needed because onGameTimeLimit sets timeScale to 0, which would stall
        // a scaled wait.
        yield return new WaitForSecondsRealtime(0.4f);
        Application.Quit();
    }

    #region verifyID
    
    public bool isNeedVerfyId;
    public string  limitVerfyType=string.Empty;

    #endregion

    private void Update()
    {
        // This is scaled time, so checks pause while timeScale is 0. Subtracting instead of
        // resetting keeps the remainder: frames of 0.3 s give 0.3, then 0.6, which fires and
        // leaves 0.1.
        _time += Time.deltaTime;
        if (_time > CHECK_INTERVAL)
        {
            _time -= CHECK_INTERVAL;
            HCallbackHelper.CheckTimeOut();
        }
    }

    /*
    SDK配置的回调功能
    */
    public void onGameTimeLimit(string jsonData)
    {
        JsonData map = JsonMapper.ToObject(jsonData);
        string tips = map["DATA"].ToString();
        string limitType = map["ID"].ToString();

        // OK quits after a short delay. Closing is offered only when ID is not "1", and it
        // restores timeScale to 1.
        PopupDialog.Data param = new PopupDialog.Data();
        param.callback = (confirmed =>
        {
            if (confirmed)
            {
                StartCoroutine(ForceQuiltGame());
            }
            else
            {
                Time.timeScale = 1;
            }
            
        });
        param.content = tips;
        param.showIcon = false;
        param.showClose = (limitType != "1");
        param.labelOK = "OK";
        param.textAnchor = TextAnchor.MiddleLeft;
        param.fontSize = 48;
        
        PopupManager.Instance.ShowHPopup(nameof(PopupDialog), param);
        // Freezes scaled time behind the dialog until its callback runs.
        Time.timeScale = 0;

    }
    
    /*
    SDK配置的回调功能
    */
    public void onGameTimeLimitGoToVerifyID(string jsonData)
    {
        JsonData map = JsonMapper.ToObject(jsonData);
        string tips = map["DATA"].ToString();
        string limitType = map["ID"].ToString();
        
        PopupVerifyID.Data param = new PopupVerifyID.Data();
        param.limitType = limitType;
        param.openType = 1;
        param.callback = (()=>
        {
            // Successful verification from this entry continues loading the game through Title.
            Title.Instance._LoadGame();
        } );
        Debug.LogError("Goto Verify panel  limitType=== "+ limitType);
        PopupManager.Instance.ShowHPopup(nameof(PopupVerifyID), param);
    }
    
    
    /*
    SDK配置的回调功能  在游戏过程中触发
    */
    public void onGameTimeLimitGoToVerifyIDByPlaying(string jsonData)
    {
        JsonData map = JsonMapper.ToObject(jsonData);
        string tips = map["DATA"].ToString();
        string limitType = map["ID"].ToString();

        // Only records the request; nothing is shown until OpenVerfyIdPanel runs.
        limitVerfyType = limitType;
        isNeedVerfyId = true;
    }
    
    
    public void OpenVerfyIdPanel()
    {   
        if (isNeedVerfyId)
        {
            Debug.LogError("open  OpenVerfyIdPanel ok");
            PopupVerifyID.Data param = new PopupVerifyID.Data();
            param.limitType = limitVerfyType;
            param.openType = 2;
            param.callback =null;
            Debug.LogError("Goto Verify panel  limitType=== "+ limitVerfyType);
            PopupManager.Instance.ShowHPopup(nameof(PopupVerifyID), param);
            // Clearing the flag makes each stored request open the panel once.
            isNeedVerfyId = false;
            limitVerfyType=string.Empty;
        }
    }

    public void BannerAdClickCallback(string adId)
    {
        Debug.LogError("AD_ckick_banner== " + adId);
        TrackUtil.CustomEvent("AD_ckick_banner", adId,string.Empty, string.Empty);
    }
    
    public void InterstitialAdClickCallback()
    {
    }

    public void RewardVideoIsNoLoad(string temp)
    {
        Debug.LogError("ad_video_not_ready");
        PopupFloatingTips.ShowTips(HLocalizationManager.Localize("ad_video_not_ready"), 0f);
    }
    

}
