/*
 * Lets the player feed the shop's cat to raise its hunger points toward a cap of 100, paying
 * hearts or watching a video ad. Each feed costs the config value bshop_feed_heart_price (200 if
 * unset), and the five-feed button costs five times that. Every feed handler first refuses when
 * hunger is already at 100, and the heart handlers also refuse when hearts fall short, so a
 * refused feed spends nothing. _UpdateContent redraws the texts and slider on Show and whenever
 * the shop manager raises onStateUpdated while the popup is shown. It also swaps the paid
 * five-feed button for the ad button whenever HAdShareStateManager reports the ad feed as enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPopupFeedShopCat : HPopup
{
    public const string NAME = "PopupFeedShopCat";

    [SerializeField]
    private Text _txtTip;
    [SerializeField]
    private Text _txtHungerPoint;
    [SerializeField]
    private Slider _slider;
    [SerializeField]
    private Button _btnFeed1;
    [SerializeField]
    private Text _txtFeed1Tip;
    [SerializeField]
    private Text _txtFeed1Heart;
    [SerializeField]
    private Button _btnFeed5;
    [SerializeField]
    private Text _txtFeed5Tip;
    [SerializeField]
    private Text _txtFeed5Heart;
    [SerializeField]
    private Button _btnWatch;
    [SerializeField]
    private Text _txtWatchTip;
    [SerializeField]
    private Text _txtWatch;
    [SerializeField]
    private Button _btnClose;

    private void Start()
    {
        _btnClose.onClick.AddListener(_OnClickBtnClose);
        _btnFeed1.onClick.AddListener(_OnClickBtnFeed1);
        _btnFeed5.onClick.AddListener(_OnClickBtnFeed5);
        _btnWatch.onClick.AddListener(_OnClickBtnWatch);

        Singleton<HBusinessShopManager>.Instance.onStateUpdated += Instance_onStateUpdated;
    }

    private void Instance_onStateUpdated()
    {
        if (IsShow)
        {
            _UpdateContent();
        }
    }

    private void _OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        MoveOutScreen();
    }

    private void _OnClickBtnFeed5()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // Only a full bar of 100 or more blocks feeding; below that, the feed goes ahead however
        // many points it adds.
        if (Singleton<HBusinessShopManager>.Instance.GetHungerPoint() >= 100)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("bshop_hunger_point_100"));
            return;
        }

        // Costs five times the configured heart price, 200 by default, so 1000 hearts; with fewer
        // hearts nothing is fed or taken.
        var needHeart = Singleton<HConfigManager>.Instance.GetOrDefault("bshop_feed_heart_price", 200) * 5;
        if (Singleton<HApartmentManager>.Instance.heart < needHeart)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"));
            return;
        }

        Singleton<HBusinessShopManager>.Instance.Feed(5);
        // The deduction is made with a negative amount passed to IncreaseHeart, after the feed.
        Singleton<HApartmentManager>.Instance.IncreaseHeart(-needHeart);
    }

    private void _OnClickBtnWatch()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        if (Singleton<HBusinessShopManager>.Instance.GetHungerPoint() >= 100)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("bshop_hunger_point_100"));
            return;
        }

        // Hunger and the ad-share state change only inside this callback, and this path charges no
        // hearts.
        PrironorAdController.GetInstance().CheckAndShowVideoAd(8, delegate
        {
            // The ad-share state recorded here is what IsBShopFeedEnable in _UpdateContent reads
            // when it decides whether to offer the ad button.
            Singleton<HAdShareStateManager>.Instance.DoBShopFeed();

            Singleton<HBusinessShopManager>.Instance.Feed(5);

            TrackUtil.CustomEvent("flowershop", "feed_watch_acc", "", "");
        }, null, 31, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
    }

    private void _OnClickBtnFeed1()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        if (Singleton<HBusinessShopManager>.Instance.GetHungerPoint() >= 100)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("bshop_hunger_point_100"));
            return;
        }

        // One feed costs the configured heart price, 200 by default; with fewer hearts nothing is
        // fed or taken.
        var needHeart = Singleton<HConfigManager>.Instance.GetOrDefault("bshop_feed_heart_price", 200);
        if (Singleton<HApartmentManager>.Instance.heart < needHeart)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"));
            return;
        }

        Singleton<HBusinessShopManager>.Instance.Feed(1);
        Singleton<HApartmentManager>.Instance.IncreaseHeart(-needHeart);

        // Only the one-feed purchase tracks an event in this class; the five-feed heart path sends
        // none.
        TrackUtil.CustomEvent("flowershop", "feed_heart_acc", "", "");
    }

    public override void Show(object data)
    {
        MoveInScreen();

        _UpdateContent();
    }

    private void _UpdateContent()
    {
        int hungerPoint = Singleton<HBusinessShopManager>.Instance.GetHungerPoint();

        // The tip shows the points gained per feed, taken from bshop_feed_inc_point, or 10 if
        // unset.
        _txtTip.text = HLocalizationManager.Localize("bshop_feed_inc_point", Singleton<HConfigManager>.Instance.GetOrDefault("bshop_feed_inc_point", 10));
        _txtHungerPoint.text = HLocalizationManager.Localize("bshop_hunger_point", hungerPoint, 100);
        // Hunger is scaled by dividing by 100f, so 35 points give 0.35; the float divisor avoids
        // integer division, which would give 0 for any value below 100.
        _slider.value = hungerPoint / 100f;
        _txtFeed1Tip.text = HLocalizationManager.Localize("bshop_feed_times", 1);
        _txtFeed5Tip.text = HLocalizationManager.Localize("bshop_feed_times", 5);
        _txtWatchTip.text = HLocalizationManager.Localize("bshop_feed_times", 5);
        // Prices are read from config on every refresh, and the five-feed price shown matches what
        // _OnClickBtnFeed5 charges: 200 per feed shows 1000.
        _txtFeed1Heart.text = Singleton<HConfigManager>.Instance.GetOrDefault("bshop_feed_heart_price", 200).ToString();
        _txtFeed5Heart.text = (Singleton<HConfigManager>.Instance.GetOrDefault("bshop_feed_heart_price", 200) * 5).ToString();
        _txtWatch.text = HLocalizationManager.Localize("btn_watch_ad");

        // Exactly one of the five-feed and watch buttons is active at any time.
        if (Singleton<HAdShareStateManager>.Instance.IsBShopFeedEnable())
        {
            _btnFeed5.gameObject.SetActive(false);
            _btnWatch.gameObject.SetActive(true);
        }
        else
        {
            _btnFeed5.gameObject.SetActive(true);
            _btnWatch.gameObject.SetActive(false);
        }
    }
}
