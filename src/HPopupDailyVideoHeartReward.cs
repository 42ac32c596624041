/*
 * Popup that pays hearts for watching rewarded videos, one step at a time along a daily reward
 * ladder. Show slides it in, enables Update, draws the content and requests a banner ad. While
 * shown, Update redraws once per second, and ad-state change events also trigger a redraw. A
 * finished video grants the current step's hearts, plays a flying-heart effect and advances the
 * daily counter. Closing disables Update and removes the banner.
 */
using System;
using UnityEngine;
using Game.UI.Utility;
using UnityEngine.UI;

public class HPopupDailyVideoHeartReward : HPopup
{
    // Each individual popup must contain a const string NAME and must be public.
    public const string NAME = "PopupDailyVideoHeartReward";

    [SerializeField]
    HDailyVideoHeartRewardItem[] _items;

    [SerializeField]
    Button _btnWatch;

    [SerializeField]
    Button _btnClose;

    [SerializeField]
    Image _imgWatch;

    [SerializeField]
    Image _imgWatchIcon;

    [SerializeField]
    Text _txtWatch;

    [SerializeField]
    Material _matGrey;

    /// <summary>
    /// Seconds accumulated since the last once-per-second redraw in Update.
    /// </summary>
    float _time;

    void Start()
    {
        _btnWatch.onClick.AddListener(_OnClickBtnWatch);
        _btnClose.onClick.AddListener(_OnClickBtnClose);
        // The subscription is made once in Start; the handler checks IsShow, so events that arrive
        // while the popup is hidden do nothing.
        Singleton<HAdShareStateManager>.Instance.onAdShareStateUpdated += Instance_onAdShareStateUpdated;
    }

    #region event
    void Instance_onAdShareStateUpdated()
    {
        if (IsShow)
        {
            _UpdateContent();
        }
    }
    #endregion

    #region button
    void _OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        // Stops Update from running while the popup is hidden; Show turns it back on.
        enabled = false;
        PrironorAdController.GetInstance().RemoveBannerAd();
    }

    void _OnClickBtnWatch()
    {
        Action onAdWatchedCallback = delegate ()
        {
            // The step count is read before DoDailyVideoHeartReward advances it, so the hearts
            // granted are the amount for that step.
            int index = Singleton<HAdShareStateManager>.Instance.GetCountDailyVideoHeartReward();
            int count = Singleton<HAdShareStateManager>.Instance.GetDailyVideoHeartReward(index);
            Singleton<HApartmentManager>.Instance.IncreaseHeart(count);
            _FlyReward(count, _items[index].transform);
            Singleton<HAdShareStateManager>.Instance.DoDailyVideoHeartReward();
            TrackUtil.CustomEvent("daily_sign", "SendLove", "" + index, "");
        };

        // Hearts are granted only inside the callback passed to this call.
        PrironorAdController.GetInstance().CheckAndShowVideoAd(8, onAdWatchedCallback, null, 29, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
    }
    #endregion

    #region method
    public override void Show(object data)
    {
        enabled = true;
        //当走完Show后，在下帧开始调用Update方法
        MoveInScreen();
        _UpdateContent();
        PrironorAdController.GetInstance().CheckAndShowBannerAd(19, null, null);
    }

    void _UpdateContent()
    {
        // Three states: a video is available now; a countdown runs between videos while steps
        // remain; or all daily steps are used.
        if (Singleton<HAdShareStateManager>.Instance.IsDailyVideoHeartRewardEnable())
        {
            _imgWatch.material = null;
            _imgWatchIcon.material = null;
            _btnWatch.interactable = true;
            _txtWatch.text = HLocalizationManager.Localize("video_receive");
        }
        else if (Singleton<HAdShareStateManager>.Instance.state.countDailyVideoHeartReward < HAdShareStateManager.DAILY_VIDEO_HEART_REWARD_COUNT)
        {
            _imgWatch.material = _matGrey;
            _imgWatchIcon.material = _matGrey;
            _btnWatch.interactable = false;

            // 显示倒计时
            int duration = 5/*秒数*/;
            // The next video unlocks 5 seconds after the last recorded reward time; for example, a
            // reward at time T with the clock at T+2s leaves 3 seconds on the label.
            DateTime now = UnbiasedTime.Instance.Now();
            DateTime endOfCountdown = DateTimeUtil.ToDateTime(Singleton<HAdShareStateManager>.Instance.state.timeDailyVideoHeartReward).AddSeconds(duration);
            // The remaining time is truncated to whole seconds before it is formatted.
            _txtWatch.text = SystemTools.TimeStringNoHour((int)(endOfCountdown - now).TotalSeconds);
        }
        else
        {
            _imgWatch.material = _matGrey;
            _imgWatchIcon.material = _matGrey;
            _btnWatch.interactable = false;
            _txtWatch.text = HLocalizationManager.Localize("tomorrow_back");
        }

        // Items are drawn rotated: the leading slots show the unclaimed steps from currCount
        // onward, and the last currCount slots show the claimed steps from 0. For example, with 5
        // items and currCount 2, slots 0 to 2 show steps 2 to 4 unclaimed and slots 3 to 4 show
        // steps 0 to 1 claimed.
        int currCount = Singleton<HAdShareStateManager>.Instance.GetCountDailyVideoHeartReward();
        for (int i = 0; i < _items.Length - currCount; i++)
        {
            _items[i].UpdateContent(currCount + i, Singleton<HAdShareStateManager>.Instance.GetDailyVideoHeartReward(currCount + i), false);
        }
        for (int i = 0; i < currCount; i++)
        {
            _items[_items.Length - currCount + i].UpdateContent(i, Singleton<HAdShareStateManager>.Instance.GetDailyVideoHeartReward(i), true);
        }
    }

    void Update()
    {
        if (!IsShow)
        {
            return;
        }
        _time += Time.deltaTime;
        // Frame time accumulates until one second has passed, so the countdown text refreshes once
        // per second; subtracting 1 keeps the leftover time instead of discarding it.
        if (_time < 1f)
        {
            return;
        }
        _time -= 1f;
        _UpdateContent();
    }

    void _FlyReward(int heart, Transform trans)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.CatEarnMoney);
        int numParticles = FlyUtility.GetNumParticles(heart);
        Sprite iconSprite = AllOtherSprite.Instance.GetOtherSprite("icon_heart_big");
        Vector3 fromPosition = trans.position;
        Vector3 toPosition = HApartmentHomeUI.instance.heartPosition;
        // Hearts fly to the apartment heart counter by default; in business mode they go to the
        // current business scene's counter, and any other scene type keeps the apartment target.
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business)
        {
            switch (SingletonMono<HCatSceneManager>.Instance.businessSceneType)
            {
                case HCatSceneManager.BusinessSceneType.Default:
                    toPosition = HBusinessHomeUI.instance.heartBPlant.position;
                    break;
                case HCatSceneManager.BusinessSceneType.CatBringUp:
                    toPosition = HBusinessHomeUI.instance.heartCatBringUp.position;
                    break;
                case HCatSceneManager.BusinessSceneType.Shop:
                    toPosition = HBusinessHomeUI.instance.heartBShop.position;
                    break;
            }
        }
        // The third FlyData value is three per particle with a floor of 50; for example, 10
        // particles give 50 and 20 give 60.
        FlyUtility.Apply(
            SingletonMono<PopupManager>.Instance.canvas,
            iconSprite,
            1000f,
            numParticles,
            new FlyData(.5f, fromPosition, Mathf.Max(numParticles * 3f, 50f)),
            new FlyData(.5f, toPosition, 0f),
            null,
            true);
    }
    #endregion
}
