/*
 * Restores saved progress into GameInfo on load, then runs countdown timers for double money, auto
 * combine, gift cooldowns, upgrade spawn, shop discounts and lucky draw, which survive restarts
 * and pauses. Each timer is an int property whose setter saves the value through
 * PlayerPrefsManager and refreshes its popup. A matching coroutine lowers each timer once per
 * second until zero. On start and on resume, six of the timers are reduced by the seconds since
 * the stored CloseTime or LeaveTime, and up to two hours of offline earnings are granted. Pause
 * and quit stamp those times from UnbiasedTime and force a save, so the next launch or resume
 * measures the gap from that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Singleton component that owns the timers and session hooks. The serialized popup references must
/// be assigned, since the timer setters call into them on every assignment, including the recovery
/// done in Start.
/// </summary>
public class GameSystem : SingletonMono<GameSystem>
{
    //==========upgrade==============
    public RectTransform Canvas1RectTransform;
    public RectTransform MoneyEarnGroupRectTransform;

    [SerializeField] PopupDoubleMoney PopupDoubleMoneyScript;
    [SerializeField] PopupShop PopupShopScript;
    [SerializeField] Animator AnimatorLigth;
    [SerializeField] PopupUpgradeBox PopupUpgradeBoxScript;
    [SerializeField] PopupLuckyDraw PopUpLuckyDrawScript;

    /// <summary>
    /// Full double-money duration in seconds, read from the config manager on every access with
    /// 1800 as the fallback. It is both the starting value in StartDoubleMoney and the cap applied
    /// when recovering saved time.
    /// </summary>
    public static int TIME_DOUBLE_MONEY
    {
        get { return Singleton<HConfigManager>.Instance.GetOrDefault("time_double_money", 1800); }
    }
    /// <summary>
    /// Full auto-combine duration, fixed at 600 seconds. It is the starting value, the recovery cap
    /// and the slider divisor.
    /// </summary>
    public static int TIME_AUTO_COMBINE
    {
        get { return 600; }
    }
    int doublemoneytime;
    /// <summary>
    /// Remaining double-money seconds. Every assignment, including each one-second tick, saves the
    /// value and updates the popup text, fill slider, button state and page state. For example, 900
    /// remaining gives a slider value of 900 / 1800 = 0.5 with the default duration.
    /// </summary>
    public int DoubleMoneyTime
    {
        get { return doublemoneytime; }
        private set
        {
            doublemoneytime = value;
            PlayerPrefsManager.DoubleMoneyTime = doublemoneytime;
             
            PopupDoubleMoneyScript.SetTextRemainTime(doublemoneytime);
            PopupDoubleMoneyScript.SetSliderTime(doublemoneytime / (float)TIME_DOUBLE_MONEY);
            PopupDoubleMoneyScript.CheckButtonState(doublemoneytime);
            SingletonMono<PageClick>.Instance.ChangeDoubleMoneyState(doublemoneytime);
        }
    }

    int _autoCombineTime;
    /// <summary>
    /// Remaining auto-combine seconds, saved and pushed to the auto-combine popup on every
    /// assignment; 150 remaining shows a slider of 150 / 600 = 0.25.
    /// </summary>
    public int AutoCombineTime
    {
        get { return _autoCombineTime; }
        private set
        {
            _autoCombineTime = value;
            PlayerPrefsManager.AutoCombineTime = _autoCombineTime;
            SingletonMono<PopupManager>.Instance.popupAutoCombine.SetTextRemainTime(_autoCombineTime);
            SingletonMono<PopupManager>.Instance.popupAutoCombine.SetSliderTime(_autoCombineTime / (float)TIME_AUTO_COMBINE);
            SingletonMono<PopupManager>.Instance.popupAutoCombine.CheckButtonState(_autoCombineTime);
        }
    }

    int videoGifttime;
    /// <summary>
    /// Video gift cooldown in seconds; each assignment is saved and passed to the shop popup's
    /// video gift status.
    /// </summary>
    public int VideoGiftTime
    {
        get { return videoGifttime; }
        set
        {
            videoGifttime = value;
            PlayerPrefsManager.VideoGiftTime = videoGifttime;
            PopupShopScript.SetVideoGiftStatus(videoGifttime);
        }
    }


    int freeGiftTime;
    public int FreeGiftTime
    {
        get { return freeGiftTime; }
        set
        {
            freeGiftTime = value;
            PlayerPrefsManager.FreeGiftTime = freeGiftTime;
            PopupShopScript.SetFreeGiftText(FreeGiftTime);
        }
    }


    int upgradeSpawnTime;
    /// <summary>
    /// Upgrade spawn cooldown in seconds; the setter saves it under UpgradeSpawnTimeTime, which
    /// CheckUpgradeSpawnTime reads back on the next start.
    /// </summary>
    public int UpgradeSpawnTime
    {
        get { return upgradeSpawnTime; }
        set
        {
            upgradeSpawnTime = value;
            PlayerPrefsManager.UpgradeSpawnTimeTime = UpgradeSpawnTime;
            PopupUpgradeBoxScript.SetFreeSpawnLevelTime(upgradeSpawnTime);
        }
    }

    int shopDiscountTime;
    public int ShopDiscountTime
    {
        get { return shopDiscountTime; }
        set
        {
            shopDiscountTime = value;
            PlayerPrefsManager.ShopDiscountTime = ShopDiscountTime;
            PopupShopScript.SetDiscountTimeText(shopDiscountTime);
        }
    }

    int shopDiscountVideoTime;
    /// <summary>
    /// Both discount timers send their value to the same SetDiscountTimeText call, so that text
    /// shows whichever of the two was assigned last.
    /// </summary>
    public int ShopDiscountVideoTime
    {
        get { return shopDiscountVideoTime; }
        set
        {
            shopDiscountVideoTime = value;
            PlayerPrefsManager.ShopDiscountVideoTime = ShopDiscountVideoTime;
            PopupShopScript.SetDiscountTimeText(ShopDiscountVideoTime);
        }
    }

    int luckyDrawVideoTime;
    /// <summary>
    /// Lucky draw cooldown seconds; each assignment is saved and drives the dial clock display.
    /// </summary>
    public int LuckyDrawVideoTime
    {
        get { return luckyDrawVideoTime; }        
    set
    {
        luckyDrawVideoTime = value;
        PlayerPrefsManager.LuckyDrawVideoTime = LuckyDrawVideoTime;
        PopUpLuckyDrawScript.SetDialClockState(LuckyDrawVideoTime);
    }    
    }

    /// <summary>
    /// Seconds accumulated while double money is inactive after the board tutorial; it is reset
    /// whenever double money is active or the tutorial is incomplete.
    /// </summary>
    float TimerCheckDouble = 0f;
    /// <summary>
    /// Inactivity threshold of 240 seconds before the light animation switches to Shining.
    /// </summary>
    float CheckDoubleMax = 240f;

    /// <summary>
    /// Runs before Start, copying saved level, experience, money and earn rate into GameInfo. The
    /// shop exclamation is decided here from the raw saved cooldowns, before they are reduced. The
    /// video and free gift recoveries in Start hide it again if either cooldown still has time
    /// left.
    /// </summary>
    void Awake()
    {
        SingletonMono<GameInfo>.Instance.Level = PlayerPrefsManager.Level;
        SingletonMono<GameInfo>.Instance.Exp = PlayerPrefsManager.Exp;
        SingletonMono<GameInfo>.Instance.Money = PlayerPrefsManager.Money;
        SingletonMono<GameInfo>.Instance.MoneyEarn = PlayerPrefsManager.MoneyEarn;

        if (PlayerPrefsManager.FreeGiftTime == 0 && PlayerPrefsManager.VideoGiftTime == 0 && PlayerPrefsManager.MaxLevel >= 6)
        {
            SingletonMono<PageClick>.Instance.ShowExclamationShop();
        }
    }


    void Start()
    {

        // Requests 60 frames per second for the whole app.
        Application.targetFrameRate = 60;

        // MathBackEarn runs before recovery, so offline earnings read the double-money seconds
        // still stored in prefs, not the value just reduced.
        MathBackEarn();
        // Each recovery below reduces the saved seconds by the time since the last close and
        // restarts that countdown coroutine only if time remains.
        CheckRecoverDoubleMoney();
        CheckRecoverAutoCombine();
        CheckRecoverVideoGiftTime();
        CheckRecoverFreeGiftTime();
        CheckUpgradeSpawnTime();
        CheckRecoverLuckyDrawVideoTime();
        CheckPumkin();
        SingletonMono<MusicManager>.Instance.PlayBGM(BGMName.Stage1, true);
        PlayerPrefsManager.IsSetValue = true;
        PopupStartGame.CheckShowPopup();

        // The splash is hidden half a second later by a coroutine rather than in this frame.
        StartCoroutine(_HideSplash());

        Singleton<HAchievementManager>.Instance.CheckState();
        Singleton<HDailyTaskManager>.Instance.CheckState();

        Singleton<HChannelVerifyManager>.Instance.CheckAndShowLogin();
        Singleton<HChannelVerifyManager>.Instance.CheckAndShowVerifyID();
    }

    /// <summary>
    /// Handles the saved event pumpkin count and cat progress. Below 100 progress, leftover
    /// pumpkins open the recovery popup; at 100 or more the pumpkins are cleared. Any positive
    /// progress is then copied into cat bring-up record 1 as its GrowupPercent, and the prefs value
    /// is zeroed so the copy happens once. The first check reads the progress before that reset.
    /// </summary>
    private void CheckPumkin()
    {
        if (PlayerPrefsManager.HalloweenCatProgress < 100)
        {
            if (PlayerPrefsManager.Pumpkin > 0)
            {
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupPumkinRecovery", null);
            }
        }
        else
        {
            PlayerPrefsManager.Pumpkin = 0;
        }

        if (PlayerPrefsManager.HalloweenCatProgress > 0)
        {
            var halloweenCat = Singleton<CatBringUpManager>.Instance.GetCatBringUpData(1);
            // The stored progress is cast to int, dropping any fraction.
            halloweenCat.GrowupPercent = (int)PlayerPrefsManager.HalloweenCatProgress;
            Singleton<CatBringUpManager>.Instance.SaveCatData(halloweenCat);
            PlayerPrefsManager.HalloweenCatProgress = 0;
        }
    }

    IEnumerator _HideSplash()
    {
        yield return new WaitForSeconds(0.5f);
        SplashScreen.HideSplash();
    }

    void CheckTutorial()
    {
        if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board))
            SingletonMono<PopupManager>.Instance.ShowPopupTutorial(1);
    }
    /// <summary>
    /// Each frame, Escape toggles the quit popup unless IsLoading is set; then the double-money
    /// light check and the PlayerPrefsExt update run.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !PlayerPrefsManager.IsLoading)
        {
            if (SingletonMono<PopupManager>.Instance.popupQuitGame.IsShow)
            {
                SingletonMono<PopupManager>.Instance.popupQuitGame.ClosePage();
            }
            else
            {
                SingletonMono<PopupManager>.Instance.ShowPopupQuitGame();
            }

        }
        CheckDoubleMoneyNotActive();
        Singleton<PlayerPrefsExt>.Instance.DoUpdate();
    }

    /// <summary>
    /// Drives the light animator from double-money state. With no double money active, frame time
    /// accumulates, and after 240 seconds Shining starts. While double money is active, the counter
    /// resets and StopShining plays. The clip-name checks mean Play is only issued when a different
    /// clip is showing, not every frame.
    /// </summary>
    private void CheckDoubleMoneyNotActive()
    {
        if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board))
        {
            TimerCheckDouble = 0;
            return;
        }

        if (DoubleMoneyTime <= 0)
        {
            TimerCheckDouble = TimerCheckDouble + Time.deltaTime;
            if (TimerCheckDouble >= CheckDoubleMax)
            {
                // Indexes the first clip on layer 0, so the animator must have a clip playing on
                // that layer.
                if (AnimatorLigth.GetCurrentAnimatorClipInfo(0)[0].clip.name != "Shining")
                {
                    AnimatorLigth.Play("Shining");
                }
            }
        }
        else
        {
            TimerCheckDouble = 0;
            if (AnimatorLigth.GetCurrentAnimatorClipInfo(0)[0].clip.name != "StopShining")
            {
                AnimatorLigth.Play("StopShining");
            }
        }
    }

    /// <summary>
    /// Stamps both leave and close times with the clock reading, forces the save and commits the
    /// score, so the next launch measures the offline gap from here.
    /// </summary>
    private void OnApplicationQuit()
    {
        PlayerPrefsManager.LeaveTime = Singleton<UnbiasedTime>.Instance.Now();
        PlayerPrefsManager.CloseTime = Singleton<UnbiasedTime>.Instance.Now();
        Singleton<PlayerPrefsExt>.Instance.ForceSave(null);
        Singleton<HRankManager>.Instance.CommintScore();

        TrackUtil.Logout();
    }
    /// <summary>
    /// Pausing saves the same way as quitting. Resuming asks UnbiasedTime to verify the time, and
    /// the recalculation runs 0.1 seconds later rather than in the same frame.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // ======= save =======
            PlayerPrefsManager.LeaveTime = Singleton<UnbiasedTime>.Instance.Now();
            PlayerPrefsManager.CloseTime = Singleton<UnbiasedTime>.Instance.Now();
            Singleton<PlayerPrefsExt>.Instance.ForceSave(null);
            Singleton<HRankManager>.Instance.CommintScore();
        }
        else
        {
            Singleton<UnbiasedTime>.Instance.VerifyTime(null);
            StartCoroutine(WaitUnbiasedTime());
        }
    }

    private IEnumerator WaitUnbiasedTime()
    {
        yield return new WaitForSeconds(0.1f);
        // MathBackEarn runs first here too, so it reads the double-money seconds saved at pause
        // before MathDoubleMoneyTime lowers them.
        MathBackEarn();
        MathDoubleMoneyTime();
        MathAutoCombineTime();
        MathVideoGiftTime();
        MathFreeGiftTime();
        MathUpgradeSpawnTime();
        MathLuckyDrawVideoTime();
    }

    /// <summary>
    /// Grants money for time away only when the board tutorial is done and
    /// IsFinishVideoRecently(-1) is false. Away time is counted from LeaveTime in whole seconds; 60
    /// or less earns nothing, and longer spans are capped at 7200. Seconds covered by the saved
    /// double-money time earn twice the rate.
    /// </summary>
    private void MathBackEarn()
    {
        if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board))
        {
            return;
        }

        if (PrironorAdController.GetInstance().IsFinishVideoRecently(-1))
        {
            return;
        }

        float Earn = 0;
        // The tick difference becomes whole seconds, truncated. A clock reading earlier than
        // LeaveTime gives a negative span, which the next check rejects.
        int TimeSpanSecondTotal = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.LeaveTime.Ticks).TotalSeconds;
        Weldenex.Debug.Log("NowTime:" + Singleton<UnbiasedTime>.Instance.Now() + "/nLevelTime: " + PlayerPrefsManager.LeaveTime);
        if (TimeSpanSecondTotal <= 60)
            return;
        if (TimeSpanSecondTotal >= 7200)
            TimeSpanSecondTotal = 7200;

        float EarnRate = 0.2f;
        if (PlayerPrefsManager.MaxLevel > 25 && PlayerPrefsManager.MaxLevel < 32)
        {
            EarnRate = 0.2f;
        }

        // EarnAdd is multiplied by seconds, so it acts as per-second income; from MaxLevel 50 it
        // is replaced by CatManager.Earn(50, 1) times 1.5.
        float EarnAdd = PlayerPrefsManager.MoneyEarn;
        if (PlayerPrefsManager.MaxLevel >= 50)
        {
            EarnAdd = (float)Singleton<CatManager>.Instance.Earn(50, 1) * 1.5f;
        }

        // The two conditions split the away time against the saved double-money seconds, and
        // exactly one applies. With EarnAdd 10 and rate 0.2, 3600 s away with 600 double gives
        // 3000*10*0.2 + 600*10*0.2*2 = 8400. With 300 s away and 600 double, it gives 300*10*0.2*2
        // = 1200.
        if (TimeSpanSecondTotal - PlayerPrefsManager.DoubleMoneyTime > 0)
        {
            Earn = (TimeSpanSecondTotal - PlayerPrefsManager.DoubleMoneyTime) * EarnAdd * EarnRate
                    + PlayerPrefsManager.DoubleMoneyTime * EarnAdd * EarnRate * 2;
        }
        if (TimeSpanSecondTotal - PlayerPrefsManager.DoubleMoneyTime <= 0)
        {
            Earn = TimeSpanSecondTotal * EarnAdd * EarnRate * 2;
        }
        Weldenex.Debug.Log(string.Format("Time span total second:{0} Earn:{1}", TimeSpanSecondTotal, Earn));
        if (Earn > 0)
        {
            // Money is credited before the popup opens. If the special tutorial popup is showing,
            // the tutorial runs with step None and that popup is closed.
            SingletonMono<GameInfo>.Instance.Money += Earn;
            Singleton<HBusinessShopManager>.Instance.MathBackEarn();
            SingletonMono<PopupManager>.Instance.ShowPopupBackEarn(Earn, TimeSpanSecondTotal);
            if (PopupSpecialTutorial.Instance.IsShow)
            {
                Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
                PopupSpecialTutorial.Instance.Close();
            }
            TrackUtil.CustomEvent("offline_show", string.Empty, string.Empty, string.Empty);
        }

    }

    /// <summary>
    /// Math botht start and close , the time left 
    /// </summary>
    private void MathDoubleMoneyTime()
    {
        // Resume path that lowers double money by the seconds since CloseTime. After a recent
        // DoubleMoney ad video, the value stays as it was at pause. A negative result is clamped
        // to 0. A countdown coroutine still running from before the pause keeps ticking from the
        // new value, because it reads the property.
        if (PrironorAdController.GetInstance().IsFinishVideoRecently(AdSpace.DoubleMoney))
        {
            return;
        }
        int TimeSpanSecondTotal = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.CloseTime.Ticks).TotalSeconds;
        DoubleMoneyTime -= TimeSpanSecondTotal;
        if (DoubleMoneyTime <= 0) DoubleMoneyTime = 0;
    }

    /// <summary>
    /// Start path that restores double money from the saved seconds minus the time since CloseTime,
    /// capped at TIME_DOUBLE_MONEY, and restarts the countdown. A zero or negative span, or used-up
    /// time, gives 0. Example: 1800 saved and 300 elapsed resumes at 1500; 200 saved and 300
    /// elapsed gives 0.
    /// </summary>
    private void CheckRecoverDoubleMoney()
    {
        int TimeSpanSecondTotal_Right = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.CloseTime.Ticks).TotalSeconds;
        if (PlayerPrefsManager.DoubleMoneyTime - TimeSpanSecondTotal_Right > 0 && TimeSpanSecondTotal_Right > 0)
        {
            //倍率时间判断，如果数据出现无效则直接归零
            DoubleMoneyTime = Mathf.Min(TIME_DOUBLE_MONEY, PlayerPrefsManager.DoubleMoneyTime - TimeSpanSecondTotal_Right);
            StartCoroutine(RunDoubleMoneyTime());

        }
        else
        {
            DoubleMoneyTime = 0;
        }

        Weldenex.Debug.Log("RecoverDoubleMoneyTime:" + SystemTools.TimeString(DoubleMoneyTime));
    }

    private void MathAutoCombineTime()
    {
        if (PrironorAdController.GetInstance().IsFinishVideoRecently(AdSpace.VideoCombine))
        {
            return;
        }
        int TimeSpanSecondTotal = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.CloseTime.Ticks).TotalSeconds;
        AutoCombineTime -= TimeSpanSecondTotal;
        if (AutoCombineTime <= 0) AutoCombineTime = 0;
    }

    /// <summary>
    /// Same recovery as double money, capped at 600: for example, 500 saved and 120 elapsed resumes
    /// at 380 and restarts the countdown.
    /// </summary>
    private void CheckRecoverAutoCombine()
    {
        int TimeSpanSecondTotal_Right = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.CloseTime.Ticks).TotalSeconds;
        if (PlayerPrefsManager.AutoCombineTime - TimeSpanSecondTotal_Right > 0 && TimeSpanSecondTotal_Right > 0)
        {
            //倍率时间判断，如果数据出现无效则直接归零
            AutoCombineTime = Mathf.Min(TIME_AUTO_COMBINE, PlayerPrefsManager.AutoCombineTime - TimeSpanSecondTotal_Right);
            StartCoroutine(RunAutoCombineTime());

        }
        else
        {
            AutoCombineTime = 0;
        }
        Weldenex.Debug.Log("RecoverAutoCombineTime:" + SystemTools.TimeString(AutoCombineTime));
    }

    /// <summary>
    /// Measures the seconds since CloseTime and invokes OnStart only when saveT is larger than that
    /// span; there is no positive-span condition here.
    /// </summary>
    private void CheckRecoverUnbiasedTime(int saveT, int nowT, Action OnStart)
    {
        int TimeSpanSecondTotal_Right = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.CloseTime.Ticks).TotalSeconds;
        if (saveT - TimeSpanSecondTotal_Right > 0)
        {
            nowT = saveT - TimeSpanSecondTotal_Right;
            if (OnStart != null) OnStart();
        }
        else nowT = 0;
    }

    /// <summary>
    /// Begins a full double-money period; the setter saves it and refreshes the UI before the
    /// coroutine starts ticking.
    /// </summary>
    public void StartDoubleMoney()
    {
        DoubleMoneyTime = TIME_DOUBLE_MONEY;
        StartCoroutine(RunDoubleMoneyTime());
    }
    /// <summary>
    /// Begins a full auto-combine period, then asks CatObjectGroup to check combining right away.
    /// </summary>
    public void StartAutoCombine()
    {
        AutoCombineTime = TIME_AUTO_COMBINE;
        StartCoroutine(RunAutoCombineTime());
        SingletonMono<CatObjectGroup>.Instance.CheckAutoCombine();
    }

    /// <summary>
    /// Lowers the timer once per second through the property, so each tick is saved and shown. The
    /// loop ends once the value is no longer positive, and the final assignment sets exactly 0.
    /// </summary>
    IEnumerator RunDoubleMoneyTime()
    {
        while (DoubleMoneyTime > 0)
        {
            yield return new WaitForSeconds(1);
            DoubleMoneyTime--;
        }
        DoubleMoneyTime = 0;
    }

    IEnumerator RunAutoCombineTime()
    {
        while (AutoCombineTime > 0)
        {
            yield return new WaitForSeconds(1);
            AutoCombineTime--;
        }
        AutoCombineTime = 0;
    }


    /// <summary>
    /// 当离开时间大于该段时间即为填装cd为0
    /// </summary>
    private void MathVideoGiftTime()
    {
        // Unlike the double-money and auto-combine versions, this measures from LeaveTime and has
        // no recent-video check, so the away time is always subtracted.
        int TimeSpanSecondTotal = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.LeaveTime.Ticks).TotalSeconds;
        VideoGiftTime -= TimeSpanSecondTotal;
        if (VideoGiftTime <= 0) VideoGiftTime = 0;
    }

    /// <summary>
    /// Restores the video gift cooldown from prefs minus the time since LeaveTime, with no cap.
    /// While time remains, the shop exclamation is hidden and the countdown restarts; otherwise the
    /// cooldown is 0.
    /// </summary>
    private void CheckRecoverVideoGiftTime()
    {
        int TimeSpanSecondTotal_Right = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.LeaveTime.Ticks).TotalSeconds;
        if (PlayerPrefsManager.VideoGiftTime - TimeSpanSecondTotal_Right > 0 && TimeSpanSecondTotal_Right > 0)
        {
            VideoGiftTime = PlayerPrefsManager.VideoGiftTime - TimeSpanSecondTotal_Right;
            SingletonMono<PageClick>.Instance.HideExclamationShop();
            StartCoroutine(RunVideoGiftTime());
        }
        else
        {
            VideoGiftTime = 0;
        }
        Weldenex.Debug.Log("RecoverFreeGiftTime:" + SystemTools.TimeString(VideoGiftTime));
    }

    /// <summary>
    /// Starts a two-hour cooldown, 2 * 3600 = 7200 seconds, and hides the shop exclamation.
    /// </summary>
    public void StartVideoGiftTime()
    {
        VideoGiftTime = 2 * 3600;
        SingletonMono<PageClick>.Instance.HideExclamationShop();
        StartCoroutine(RunVideoGiftTime());
    }

    /// <summary>
    /// Sets the cooldown to 0; a running RunVideoGiftTime loop ends on its next tick and assigns 0
    /// again.
    /// </summary>
    public void StopVideoGiftTime()
    {
        VideoGiftTime = 0;
        StopCoroutine(RunVideoGiftTime());
    }

    IEnumerator RunVideoGiftTime()
    {
        while (VideoGiftTime > 0)
        {
            yield return new WaitForSeconds(1);
            VideoGiftTime--;
        }
        VideoGiftTime = 0;
    }

    /// <summary>
    /// 当离开时间大于该段时间即为填装cd为0
    /// </summary>
    private void MathFreeGiftTime()
    {
        // Skips the subtraction when an UpgradeFree ad video finished recently.
        if (PrironorAdController.GetInstance().IsFinishVideoRecently(AdSpace.UpgradeFree))
        {
            return;
        }

        int TimeSpanSecondTotal = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.LeaveTime.Ticks).TotalSeconds;
        // Subtracts the time away, then clamps negatives to 0 like the other timers.
        FreeGiftTime -= TimeSpanSecondTotal;
        if (FreeGiftTime <= 0) FreeGiftTime = 0;
    }

    /// <summary>
    /// Mirrors the video gift recovery for the free gift: for example, 7200 saved and 1800 elapsed
    /// resumes at 5400 and hides the shop exclamation.
    /// </summary>
    private void CheckRecoverFreeGiftTime()
    {
        int TimeSpanSecondTotal_Right = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.LeaveTime.Ticks).TotalSeconds;
        if (PlayerPrefsManager.FreeGiftTime - TimeSpanSecondTotal_Right > 0 && TimeSpanSecondTotal_Right > 0)
        {
            FreeGiftTime = PlayerPrefsManager.FreeGiftTime - TimeSpanSecondTotal_Right;
            SingletonMono<PageClick>.Instance.HideExclamationShop();
            StartCoroutine(RunFreeGiftTime());
        }
        else
        {
            FreeGiftTime = 0;
        }
        Weldenex.Debug.Log("RecoverFreeGiftTime:" + SystemTools.TimeString(FreeGiftTime));
    }

    public void StartFreeGiftTime()
    {
        // Two-hour cooldown, 7200 seconds.
        FreeGiftTime = 2 * 3600;
        SingletonMono<PageClick>.Instance.HideExclamationShop();
        StartCoroutine(RunFreeGiftTime());
    }

    IEnumerator RunFreeGiftTime()
    {
        while (FreeGiftTime > 0)
        {
            yield return new WaitForSeconds(1);
            FreeGiftTime--;
        }
        FreeGiftTime = 0;
    }


    private void MathUpgradeSpawnTime()
    {
        // After a recent VideoSpawnCat video, the cooldown keeps its paused value.
        if (PrironorAdController.GetInstance().IsFinishVideoRecently(AdSpace.VideoSpawnCat))
        {
            return;
        }

        int TimeSpanSecondTotal = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.LeaveTime.Ticks).TotalSeconds;
        UpgradeSpawnTime -= TimeSpanSecondTotal;
        if (UpgradeSpawnTime <= 0) UpgradeSpawnTime = 0;
    }

    private void CheckUpgradeSpawnTime()
    {
        int TimeSpanSecondTotal_Right = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.LeaveTime.Ticks).TotalSeconds;
        // The positive-span condition means a clock reading at or before LeaveTime clears the
        // cooldown instead of extending it.
        if (PlayerPrefsManager.UpgradeSpawnTimeTime - TimeSpanSecondTotal_Right > 0 && TimeSpanSecondTotal_Right > 0)
        {
            UpgradeSpawnTime = PlayerPrefsManager.UpgradeSpawnTimeTime - TimeSpanSecondTotal_Right;
            StartCoroutine(RunUpgradeSpawnTime());
        }
        else
        {
            UpgradeSpawnTime = 0;
        }
        Weldenex.Debug.Log("RecoverUpgradeSpawnTime:" + SystemTools.TimeString(UpgradeSpawnTime));
    }

    public void StartUpgradeSpawnTime()
    {
        // Two-minute cooldown, 2 * 60 = 120 seconds.
        UpgradeSpawnTime = 2 * 60;
        StartCoroutine(RunUpgradeSpawnTime());
    }

    /// <summary>
    /// Sets the cooldown to 0; a running RunUpgradeSpawnTime loop ends on its next tick and still
    /// calls OnUpgradeSpawnTimeFinish.
    /// </summary>
    public void StopUpgradeSpawnTime()
    {
        UpgradeSpawnTime = 0;
        StopCoroutine(RunUpgradeSpawnTime());
    }

    IEnumerator RunUpgradeSpawnTime()
    {
        while (UpgradeSpawnTime > 0)
        {
            yield return new WaitForSeconds(1);
            UpgradeSpawnTime--;
        }
        UpgradeSpawnTime = 0;
        // The upgrade box popup is told each time a running countdown ends, whether it ticked down
        // or was cleared by a subtraction or a stop.
        PopupUpgradeBoxScript.OnUpgradeSpawnTimeFinish();

    }


    private void MathShopDiscountVideoTime()
    {
        // Subtracts the time since LeaveTime from the discount video timer, then clamps at 0.
        int TimeSpanSecondTotal = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.LeaveTime.Ticks).TotalSeconds;
        ShopDiscountVideoTime -= TimeSpanSecondTotal;
        if (ShopDiscountVideoTime <= 0) ShopDiscountVideoTime = 0;
    }

    private void CheckRecoverShopDiscountVideoTime()
    {
        int TimeSpanSecondTotal_Right = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.LeaveTime.Ticks).TotalSeconds;
        // Only the remaining-time condition gates this recovery; there is no positive-span check
        // like the gift timers use.
        if (PlayerPrefsManager.ShopDiscountVideoTime - TimeSpanSecondTotal_Right > 0)
        {
            ShopDiscountVideoTime = PlayerPrefsManager.ShopDiscountVideoTime - TimeSpanSecondTotal_Right;
            StartCoroutine(RunShopDiscountVideoTime());
        }
        else
        {
            ShopDiscountVideoTime = 0;
        }
        Weldenex.Debug.Log("RecoverDiscountVideoTIme:" + SystemTools.TimeString(ShopDiscountVideoTime));
    }

    public void StartShopDiscountVideoTime()
    {
        // Two-hour discount video period, 7200 seconds.
        ShopDiscountVideoTime = 2 * 3600;
        StartCoroutine(RunShopDiscountVideoTime());
    }



    IEnumerator RunShopDiscountVideoTime()
    {
        while (ShopDiscountVideoTime > 0)
        {
            yield return new WaitForSeconds(1);
            ShopDiscountVideoTime--;
        }
        ShopDiscountVideoTime = 0;

    }

    private void MathShopDicountTime()
    {
        int TimeSpanSecondTotal = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.LeaveTime.Ticks).TotalSeconds;
        ShopDiscountTime -= TimeSpanSecondTotal;
        if (ShopDiscountTime <= 0) ShopDiscountTime = 0;
    }


    private void CheckRecoverShopDiscountTime()
    {
        int TimeSpanSecondTotal_Right = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.LeaveTime.Ticks).TotalSeconds;
        // Logs the current time, LeaveTime and the computed span before deciding whether the
        // discount still runs.
        Weldenex.Debug.Log("NowTime:" + Singleton<UnbiasedTime>.Instance.Now() + "/nLevelTime: " + PlayerPrefsManager.LeaveTime + "TimeSpan:" + TimeSpanSecondTotal_Right);
        if (PlayerPrefsManager.ShopDiscountTime - TimeSpanSecondTotal_Right > 0)
        {
            ShopDiscountTime = PlayerPrefsManager.ShopDiscountTime - TimeSpanSecondTotal_Right;
            StartCoroutine(RunShopDiscount());
        }
        else
        {
            ShopDiscountTime = 0;
        }

        Weldenex.Debug.Log("RecoverDiscountTIme:" + SystemTools.TimeString(ShopDiscountTime));
    }

    public void StartShopDiscountTime()
    {
        ShopDiscountTime = 5 * 60;// 5 * 60s
        StartCoroutine(RunShopDiscount());
    }

    IEnumerator RunShopDiscount()
    {
        while (ShopDiscountTime > 0)
        {
            yield return new WaitForSeconds(1);
            ShopDiscountTime--;
        }
        ShopDiscountTime = 0;
        // When the discount countdown ends, the shop popup is notified.
        PopupShopScript.OnShopDiscountTimeFinish();
    }

    private void MathLuckyDrawVideoTime()
    {
        // After a recent VideoDraw video, the cooldown keeps its paused value.
        if (PrironorAdController.GetInstance().IsFinishVideoRecently(AdSpace.VideoDraw))
        {
            return;
        }

        int TimeSpanSecondTotal = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.LeaveTime.Ticks).TotalSeconds;
        LuckyDrawVideoTime -= TimeSpanSecondTotal;
        if (LuckyDrawVideoTime <= 0) LuckyDrawVideoTime = 0;
    }

    private void CheckRecoverLuckyDrawVideoTime()
    {
        int TimeSpanSecondTotal_Right = (int)new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.LeaveTime.Ticks).TotalSeconds;
        // Same rule as the gift recoveries: time must remain, and the span since LeaveTime must be
        // positive.
        if (PlayerPrefsManager.LuckyDrawVideoTime - TimeSpanSecondTotal_Right > 0 && TimeSpanSecondTotal_Right > 0)
        {
            LuckyDrawVideoTime = PlayerPrefsManager.LuckyDrawVideoTime - TimeSpanSecondTotal_Right;
            StartCoroutine(RunLuckyDrawVideoTime());
        }
        else
        {
            LuckyDrawVideoTime = 0;
        }
        Weldenex.Debug.Log("RecoverLuckyDrawVideoTime:" + SystemTools.TimeString(LuckyDrawVideoTime));
    }

    public void StartLuckyDrawVideoTime()
    {
        // A five-second cooldown; RunLuckyDrawVideoTime re-enables the dial button when it ends.
        LuckyDrawVideoTime = 5;
        StartCoroutine(RunLuckyDrawVideoTime());
    }

    IEnumerator RunLuckyDrawVideoTime()
    {
        while (LuckyDrawVideoTime > 0)
        {
            yield return new WaitForSeconds(1);
            LuckyDrawVideoTime--;
        }
        LuckyDrawVideoTime = 0;
        PopUpLuckyDrawScript.SetButtonDialState(true);
    }


}
