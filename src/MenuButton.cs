/*
 * Drives the main menu's buttons, badges and red-bag countdown. Awake publishes this object as the
 * static Instance. Start refreshes the view, subscribes to user-data and manager state events that
 * all funnel into _UpdateContent, and wires each button to a handler that mostly plays the button
 * sound and opens a named popup. _UpdateContent shows or hides buttons by the highest level
 * reached, sets the tip badges and trophy title, and starts the tutorial check. Update recomputes
 * the red-bag cooldown every frame and rewrites its label once a second.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButton : MonoBehaviour
{
    [SerializeField]
    private Button _btnDailyTask;
    [SerializeField]
    private Image _imgDailyTaskTip;

    [SerializeField]
    private Button _btnDailySign;
    [SerializeField]
    private Image _imgDailySignTip;

    [SerializeField]
    private Button _btnDailyVideo;

    [SerializeField]
    private Button _btnDailyShare;

    [SerializeField]
    private Button _btnNormalShare;

    [SerializeField]
    private Image _imgLotteryTip;

    [SerializeField]
    private Button _btnNotice;
    [SerializeField]
    private Image _imgNoticeTip;

    [SerializeField]
    private Button _btnTrophy;
    [SerializeField]
    private Image _imgTrophy;
    [SerializeField]
    private Text _txtTrophy;

    [SerializeField]
    private Button _btnCatBringUp;

    [SerializeField]
    private Button _btnConversion;//积分兑换按钮
    [SerializeField]
    private GameObject _conGatherHand;//积分兑换手势提示

    public Button btnRedBagYuButton; //红包雨按钮
    public Text lbRedbagCd; //红包雨倒计时


    [SerializeField]
    private Button _btnForceGuideConversion;//引导积分兑换按钮

    public Button btnForceGuideExchange;//强制引导兑换
    public GameObject forceGuideExchange;//强制引导兑换小红点

    /// <summary>
    /// Assigned in Awake, so the last MenuButton to wake owns it.
    /// </summary>
    public static MenuButton Instance;

    public GameObject flyRedbagRoot;//红包飞机起点挂点

    /// <summary>
    /// World position of flyRedbagRoot, read fresh from its RectTransform on each access.
    /// </summary>
    public Vector3 heartPosition
    {
        get {
            return flyRedbagRoot.GetComponent<RectTransform>().position;
        }
    }



    public void SetForceGuideExchangeIsShow(bool isShow)
    {
        forceGuideExchange.SetActive(isShow); 
    }

    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        // The view is refreshed once before the event subscriptions, so it is set even if no event
        // fires. The daily task button is hidden after this refresh, and _UpdateContent never
        // touches it, so later refreshes leave it hidden.
        _UpdateContent();

        //注册内容变化
        PlayerPrefsManager.onUserDataUpdated += PlayerPrefsManager_onUserDataUpdated;
        // Daily sign, daily task and achievement updates share one handler, and each of these
        // handlers only calls _UpdateContent.
        Singleton<HDailySignManager>.Instance.onStateUpdated += Instance_onStateUpdated;
        Singleton<HDailyTaskManager>.Instance.onStateUpdated += Instance_onStateUpdated;
        Singleton<HAchievementManager>.Instance.onStateUpdated += Instance_onStateUpdated;
        Singleton<HAdShareStateManager>.Instance.onAdShareStateUpdated += Instance_onAdShareStateUpdated;

        //初始化时，先屏蔽每日任务按钮
        _btnDailyTask.gameObject.SetActive(false);

        //注册按钮点击事件
        _btnDailyTask.onClick.AddListener(_OnClickBtnDailyTask);
        _btnDailySign.onClick.AddListener(_OnClickBtnDailySign);
        _btnDailyVideo.onClick.AddListener(_OnClickBtnDailyVideo);
        _btnDailyShare.onClick.AddListener(_OnClickBtnDailyShare);

        //注册不依赖广告的分享功能
        _btnNormalShare.onClick.AddListener(_OnClickBtnNormalShare);
        _btnNotice.onClick.AddListener(_OnClickBtnNotice);

        _btnTrophy.onClick.AddListener(_OnClickBtnTrophy);
        _btnCatBringUp.onClick.AddListener(_OnClickBtnCatBringUp);

        // All three conversion buttons and the forced-guide conversion button share one handler.
        _btnConversion.onClick.AddListener(_OnClickBtnConversion);
        _btnConversion2.onClick.AddListener(_OnClickBtnConversion);
        _btnConversion3.onClick.AddListener(_OnClickBtnConversion);

        _btnForceGuideConversion.onClick.AddListener(_OnClickBtnConversion);

        btnRedBagYuButton.onClick.AddListener(_OnClickBtnRedBagYuButton);

        btnForceGuideExchange.onClick.AddListener(_OnClickBtnForceGuideExchange);

        // The red dot and the conversion hand both start hidden, whatever their state in the
        // scene.
        SetForceGuideExchangeIsShow(false); 
        
        SetScoreConversionHandState();

        PrironorAdController.GetInstance().DownloadCSJRewardVideoAd();
        btnDelteData.onClick.AddListener(DeleteData);
    }

    private void _OnClickBtnForceGuideExchange()
    { 
        // The forced exchange is marked done before the request is sent, so the flag is set
        // whether or not the request calls back.
        Singleton<NetEarnedMgr>.Instance.RecodeForceGuideSixHundredScoreExchange = 1;

        SetForceGuideExchangeIsShow(false);

        Singleton<NetEarnedMgr>.Instance.RequestNetEarnedData(() =>
        {
            Debug.LogError("强制引导去绑定微信");
            // The callback picks the next forced-guide step: 2 when IsWXBinding is true, otherwise
            // 1.
            if (Singleton<NetEarnedMgr>.Instance.IsWXBinding() == true)
            {
                Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep = 2;//直接去兑换
            }
            else
            {
                Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep = 1;//先去绑定微信
            }
        });
    }

    /// <summary>
    /// 设置积分兑换手势提示状态
    /// </summary>
    public void SetScoreConversionHandState()
    { 
        // Always hides the hand; nothing in this method checks any state.
        _conGatherHand.SetActive(false); 
    }

    /// <summary>
    /// 点击积分兑换按钮
    /// </summary>
    private void _OnClickBtnConversion()
    {
        // With no network, the handler shows the localized tip and returns before the button sound
        // and the data request.
        if ( Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogError("没有网络打开兑换界面");
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("tip_net_not_connect"));

            return;
        }

        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);


        Singleton<NetEarnedMgr>.Instance.RequestNetEarnedData(() =>
        {
            // After the data arrives, the first-time conversion guide is consumed once: the flag
            // moves from 0 to 1, the forced popup is closed and the hand is hidden. Later clicks
            // skip this block.
            if (Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan == 0)//强制首次引导提示兑换(猫达到12级后)
            {
                Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan = 1;
                PopupNewCat.Instance.CloseForceOpenScorePanel();
                _conGatherHand.SetActive(false);

            }
        });



    }

    /// <summary>
    /// 点击小猫的按钮
    /// </summary>
    private void _OnClickBtnCatBringUp()
    {
        // The first click completes the BCatFeed_1 tutorial, whose hand _CheckShowTutorial shows
        // without completing it, and closes that tutorial popup.
        if (Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.BCatFeed_1) == false)
        {
            Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.BCatFeed_1);
            PopupSpecialTutorial.Instance.Close();

            //钩子打点
            TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "portal_first", string.Empty, string.Empty);
        }
        else
        {
            //钩子打点
            TrackUtil.CustomEvent("cat_scene", "portal", string.Empty, string.Empty);
        }

        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<HCatSceneManager>.Instance.GotoBusiness(HCatSceneManager.BusinessSceneType.CatBringUp);
    }

    /// <summary>
    /// 点击小喇叭的按钮
    /// </summary>
    private void _OnClickBtnNotice()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupMultiNotice");
        Singleton<HNoticeManager>.Instance.RecordTipVersion();
        // Hides the badge at once; the next _UpdateContent sets it again from isTipEnable.
        _imgNoticeTip.enabled = false;
    }

    private void Instance_onAdShareStateUpdated()
    {
        _UpdateContent();
    }

    private void Instance_onStateUpdated()
    {
        _UpdateContent();
    }

    private void PlayerPrefsManager_onUserDataUpdated()
    {
        _UpdateContent();
    }

    /// <summary>
    /// 小猫的提拔计划是否开启
    /// </summary>
    private bool IsCatBringUpEnable
    {
        // Example: with plan 1 not bought, MaxLevel 14 and no configured level, the check is 14 >=
        // 15, which is false. Buying plan 1 makes it true at any level.
        get
        {
            var bringUp1 = Singleton<CatBringUpManager>.Instance.GetCatBringUpData(1);
            if (bringUp1.IsBuyed)//购买过的，默认为开启
            {
                return true;
            }
            else
            {
                return PlayerPrefsManager.MaxLevel >= CatBringUpUnlockLevel;
            }
        }
    }
    /// <summary>
    /// 小猫play计划开启等级
    /// </summary>
    private int CatBringUpUnlockLevel
    {
        get { return Singleton<HOSManager>.Instance.GetOrDefault("CatBringUpEnableLevel", 15); }
    }

    /// <summary>
    /// 更新界面状态
    /// </summary>
    private void _UpdateContent()
    {

        //是否在第8关之后
        _btnNotice.gameObject.SetActive(PlayerPrefsManager.MaxLevel >= 8 && Singleton<HNoticeManager>.Instance.isEnable);
        // The badge follows isTipEnable even while the notice button is hidden below level 8.
        _imgNoticeTip.enabled = Singleton<HNoticeManager>.Instance.isTipEnable;
        _btnDailySign.gameObject.SetActive(PlayerPrefsManager.MaxLevel >= 8);
        _btnCatBringUp.gameObject.SetActive(IsCatBringUpEnable);




        //广告分享按钮互斥操作
        if (Singleton<HAdShareStateManager>.Instance.IsDailyVideoEnable())
        {
            //可以显示每日视频了
            _btnDailyVideo.gameObject.SetActive(true);
            // Daily video is the only case that shows any of the three buttons. Every later
            // branch, including the share ones, hides all three.
            _btnDailyShare.gameObject.SetActive(false);
            _btnNormalShare.gameObject.SetActive(false);
        }
        else if (Singleton<HAdShareStateManager>.Instance.IsDailyShareEnable())
        {
            _btnDailyVideo.gameObject.SetActive(false);
            _btnDailyShare.gameObject.SetActive(false);
            _btnNormalShare.gameObject.SetActive(false);
        }
        else if (Singleton<HSwitchManager>.Instance.isShareEnable)
        {
            _btnDailyVideo.gameObject.SetActive(false);
            _btnDailyShare.gameObject.SetActive(false);
            _btnNormalShare.gameObject.SetActive(false);
        }
        else
        {
            //全部不显示
            _btnDailyVideo.gameObject.SetActive(false);
            _btnDailyShare.gameObject.SetActive(false);
            _btnNormalShare.gameObject.SetActive(false);
        }

        //是否显示tip
        _imgDailyTaskTip.enabled = _imgDailySignTip.enabled = Singleton<HDailyTaskManager>.Instance.IsReceiveEnable() || Singleton<HDailyOnlineTaskManager>.Instance.IsCantReward() || Singleton<HDailySignManager>.Instance.IsReceiveEnable();

        Singleton<HDailySignManager>.Instance.IsReceiveEnable();
        _imgLotteryTip.enabled = Singleton<HAdShareStateManager>.Instance.IsLotteryEnable();
        // StartCoroutine fails on an inactive GameObject, so the tutorial check starts only while
        // the menu is active in the hierarchy. Every refresh that passes this test starts another
        // check.
        if (this.gameObject.activeInHierarchy)
        {
            StartCoroutine(_CheckShowTutorial());
        }

        // Without a title achievement, the trophy falls back to the localized cat practice title
        // and sprite.
        var achievement = Singleton<HAchievementManager>.Instance.GetTitleAchivement();
        if (achievement != null)
        {
            _txtTrophy.text = achievement.titleName;
            _imgTrophy.sprite = AllOtherSprite.Instance.GetAchievementSprite(achievement.medalImg);
            _imgTrophy.SetNativeSize();
        }
        else
        {
            _txtTrophy.text = HLocalizationManager.Localize("title_cat_practice");
            _imgTrophy.sprite = AllOtherSprite.Instance.GetAchievementSprite("cat_practice");
            _imgTrophy.SetNativeSize();
        }



        // Below level 3 the trophy stays visible, but its Button component is disabled, so clicks
        // do nothing.
        _btnTrophy.enabled = PlayerPrefsManager.MaxLevel >= 3;
    }

    /// <summary>
    /// 尝试显示成就的教程（引导成就、引导每日签到，引导每日视频、引导小猫的提拔计划）
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator _CheckShowTutorial()
    {
        // Waits one frame, then waits until PopupManager reports no other page showing, so a
        // tutorial never opens over another popup.
        yield return null;
        while (SingletonMono<PopupManager>.Instance.HasOtherPageShow())
        {
            yield return null;
        }

        //第三关的成就教程
        if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Achievement) && PlayerPrefsManager.MaxLevel == 3)
        {
            // Checks run in a fixed order, and at most one fires per run. The level 3, 8 and 6
            // tutorials fire only while MaxLevel equals that exact level. The level 3 branch only
            // marks the achievement tutorial complete, without showing anything.
            Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.Achievement);
        }

        // 第八关的每日签到教程
        else if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.DailySign) && PlayerPrefsManager.MaxLevel == 8)
        {
            PopupSpecialTutorial.Instance.ShowHand(_btnDailySign.gameObject, new Vector3(40, -80));
            Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.DailySign);
        }

        // 第六关的每日视频奖励教程
        else if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.DailyVideo) && PlayerPrefsManager.MaxLevel == 6)
        {
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupDailyVideo");
            Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.DailyVideo);

            //钩子打点
            TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "daily_video", string.Empty, string.Empty);
        }
        // 小猫的提拔计划
        else if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.BCatFeed_1) && PlayerPrefsManager.MaxLevel >= CatBringUpUnlockLevel)
        {
            // The hand is shown but the tutorial is not completed here, so later checks offer it
            // again until the bring-up button is clicked.
            PopupSpecialTutorial.Instance.ShowHand(_btnCatBringUp.gameObject, new Vector3(40, -80), "cat_feed_finish", Vector3.down * 180);
        }
    }

    private void _OnClickBtnDailyTask()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // Below level 8 the same button opens the achievement popup instead of daily tasks.
        if (PlayerPrefsManager.MaxLevel >= 8)
        {
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupDailyTask");
        }
        else
        {
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAchievementNew");
        }

    }

    private void _OnClickBtnDailySign()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupDailySign");
    }

    private void _OnClickBtnDailyVideo()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupDailyVideo");
    }

    private void _OnClickBtnDailyShare()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupDailyShare");
    }

    private void _OnClickBtnNormalShare()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        HCanvasShare.Show(HCanvasShare.Type.Common, 0, "30");
    }

    private void _OnClickBtnTrophy()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupMedal");
    }


    /// <summary>
    /// 红包雨结束时间
    /// </summary>
    int duration = 600;
    /// <summary>
    /// Seconds accumulated since the label was last rewritten.
    /// </summary>
    float timer = 0;
    /// <summary>
    /// True while the red bag is cooling down; it stays false until Update first passes one second.
    /// </summary>
    bool btnRedBagYuIsCD; 

    void Update()
    {
        // cdTime is the time since the red bag was last taken, in DateTimeUtil units, and duration
        // uses the same units. Example: taken at T and now at T+450 gives 450, below 600, so the
        // button is in cooldown and the label shows TimeString(150).
        int cdTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now()) - Singleton<NetEarnedMgr>.Instance.FirstRedBagYuGetTime;
        timer += Time.deltaTime;
        // Both branches need a full second to pass, so the label and cooldown flag change at most
        // once per second even though cdTime is computed every frame.
        if (timer >= 1f && cdTime >= duration)
        {
            timer = 0;
            btnRedBagYuIsCD = false;
            lbRedbagCd.text = "可领取";
        }
        else if (timer >= 1f && cdTime < duration)
        {
            timer = 0;
            btnRedBagYuIsCD = true;
            lbRedbagCd.text = SystemTools.TimeString(duration - cdTime);

        }
    }

    /// <summary>
    /// 红包雨
    /// </summary>
    void _OnClickBtnRedBagYuButton()
    {
        // Uses the flag from the last one-second update rather than recomputing cdTime.
        if (btnRedBagYuIsCD)
        {
            PopupFloatingTips.ShowTips("稍后才能领取");
            return;
        }

        TrackUtil.CustomEvent("Redbag", "redbagtrain", string.Empty, string.Empty);
        SingletonMono<PopupManager>.Instance.ShowHPopup("UIRedBagYu", new UIRedBagYu.Data()
        {
            dlogID = 38,
            title = "红包雨",
            RedBagADOverCallBack = () =>
            {
                // Stamping the time when the ad flow finishes restarts the 600 countdown that
                // Update shows.
                Singleton<NetEarnedMgr>.Instance.FirstRedBagYuGetTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            }
        });
    }
    public Button btnDelteData;

    public Button _btnConversion2;
    public Button _btnConversion3;
    /// <summary>
    /// Clears saved player prefs through PlayerPrefsExt and quits the application.
    /// </summary>
    void DeleteData()
    {
        PlayerPrefsExt.EditorDebug_ClearPlayerPrefs2();
        Application.Quit();
    }
}
