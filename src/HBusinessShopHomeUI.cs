/*
 * Drives the business-shop top bar and its side controls. These show level, experience, heart and
 * coin readouts, a promotion button backed by a rewarded video ad, and a gather button that
 * shortens the wait before the next guest. Start subscribes to state, heart, money and new-guest
 * events from several singleton managers, and each of those handlers funnels into _UpdateTopBar.
 * That method refreshes the readouts and then the gather and promotion widgets. Update also
 * refreshes the gather widget every frame and the promotion widget about once per second through
 * the _time accumulator.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class HBusinessShopHomeUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened copy is the one referenced.
    /// </summary>
    public static HBusinessShopHomeUI instance;


    /// <summary>
    /// Computed on every read, so it follows the heart text if the layout moves it.
    /// </summary>
    public Vector3 HeartPosition => _txtHeart.rectTransform.position;

    [SerializeField] Image _imgLevel;
    [SerializeField] Text _txtLevel;
    [SerializeField] Text _txtExp;
    [SerializeField] Slider _sliderExp;
    [SerializeField] Text _txtHeart;
    [SerializeField] Text _txtCoin;
    [SerializeField] Button _btnPlant;
    [SerializeField] Button _btnEquip;
    [SerializeField] Button _btnConduct;//互推
    [SerializeField] Image _imgConduct;//互推图标
    [SerializeField] Text _txtConductTime;//互推时间
    [SerializeField] GameObject _conConducting;//正在推广中生效整体视图
    [SerializeField] Text _txtConductName;
    /// <summary>
    /// Put on _imgConduct while the promotion is cooling down or has no uses left, and cleared to
    /// null in the other two states.
    /// </summary>
    [SerializeField] Material _matGrey;
    [SerializeField] Button _btnLevel;

    [SerializeField] Button _btnGather;
    [SerializeField] Image _imgGatherProgress;
    [SerializeField] GameObject _conGatherTime;
    [SerializeField] Text _txtGatherTime;
    [SerializeField] Text _txtGatherFull;
    [SerializeField] GameObject _conGatherHand;

    /// <summary>
    /// Hidden in Awake and only enabled and played when a guest arrives during an active promotion
    /// in the shop scene.
    /// </summary>
    [SerializeField] ParticleSystem _fxNewGuest;

    /// <summary>
    /// _time accumulates frame time. When it passes Interval, the promotion widget refreshes and
    /// one Interval is subtracted, so leftover fractions carry into the next second.
    /// </summary>
    private const float Interval = 1f;
    private float _time;

    /// <summary>
    /// Seconds since the last manual gather tap. It counts only while the gather timer is shown and
    /// no other page is open, and once it passes 15 it brings up the hint hand.
    /// </summary>
    private float _lastManualGatherTime;

    private void Awake()
    {
        instance = this;
        _fxNewGuest.gameObject.SetActive(false);
    }

    private void Start()
    {
        // The shop manager's and the business manager's state events share one handler, since the
        // top bar shows data from both.
        Singleton<ShopGuestManager>.Instance.event_NewGuestArrived += Instance_event_NewGuestArrived;
        Singleton<HBusinessShopManager>.Instance.onStateUpdated += Instance_onStateUpdated;
        Singleton<HBusinessManager>.Instance.onStateUpdated += Instance_onStateUpdated;
        Singleton<HApartmentManager>.Instance.onHeartUpdated += Instance_onHeartUpdated;
        PlayerPrefsManager.onMoneyUpdated += PlayerPrefsManager_onMoneyUpdated;

        _btnEquip.onClick.AddListener(_OnClickBtnEquip);
        _btnGather.onClick.AddListener(_OnClickBtnGather);
        _btnConduct.onClick.AddListener(_OnClickBtnConduct);
        _btnPlant.onClick.AddListener(_OnClickBtnPlant);
        _btnLevel.onClick.AddListener(_OnClickBtnLevel);

        // Pointer down and up scale the progress image to 90% and back, giving press feedback
        // separate from the click itself.
        EventTriggerListener.Get(_btnGather.gameObject).onDown += onDownEvent;
        EventTriggerListener.Get(_btnGather.gameObject).onUp += onUpEvent;

        // Initial fill, so the bar is correct before any subscribed event fires.
        _UpdateTopBar();
    }

    void onDownEvent(GameObject gameObjectDown)
    {
        _imgGatherProgress.transform.localScale = Vector2.one * 0.9f;
    }

    void onUpEvent(GameObject gameObjectUp)
    {
        _imgGatherProgress.transform.localScale = Vector2.one;
    }

    private void Instance_event_NewGuestArrived(BFlowerShopGuest_Requirement obj)
    {
        // The effect plays only while the player views the shop in business mode and a promotion
        // is running; guests arriving at other times show nothing here.
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business &&
            SingletonMono<HCatSceneManager>.Instance.businessSceneType == HCatSceneManager.BusinessSceneType.Shop &&
            Singleton<HBusinessShopManager>.Instance.IsInConductDuration())
        {
            _fxNewGuest.gameObject.SetActive(true);
            _fxNewGuest.Play();
        }
    }

    private void _OnClickBtnLevel()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlertTipsIntroduct_BShopLevel", new PopupAlertTips.Data
        {
            title = HLocalizationManager.Localize("txt_bshop_level_title"),
            content = HLocalizationManager.Localize("txt_bshop_level_content"),
        });
    }

    private void _OnClickBtnPlant()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // Switches the business scene to its default type instead of opening a popup.
        SingletonMono<HCatSceneManager>.Instance.GotoBusiness(HCatSceneManager.BusinessSceneType.Default);
    }

    private void Instance_onHeartUpdated()
    {
        _UpdateTopBar();
    }

    private void _OnClickBtnConduct()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // A confirmation popup comes first. Only its Yes callback requests the video ad, and the
        // promotion is started from the callback handed to CheckAndShowVideoAd.
        SingletonMono<PopupManager>.Instance.ShowHPopup(
            "PopupAlertConduct",
            new PopupAlert.Data
            {
                content = HLocalizationManager.Localize("bshop_conduct_content"),
                labelYes = HLocalizationManager.Localize("btn_watch"),
                labelNo = HLocalizationManager.Localize("btn_cancel"),
                onYesCallback = () =>
                {
                    PrironorAdController.GetInstance().CheckAndShowVideoAd(8, () =>
                    {
                        // Both managers are updated: _UpdateConduct reads the active window from
                        // the shop manager and the use count and cooldown time from the ad-share
                        // state manager.
                        Singleton<HBusinessShopManager>.Instance.DoBShopConduct();
                        Singleton<HAdShareStateManager>.Instance.DoBShopConduct();
                    }, null, 31, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
                },
            }
        );
    }

    private void _OnClickBtnGather()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.TapBox);
        // Each tap subtracts a configured number of seconds (default 1) from the wait; e.g. with
        // 7.4 s left and the default, 6.4 s remain.
        Singleton<ShopGuestManager>.Instance.WaitingTimeForNextGuest -= Singleton<HConfigManager>.Instance.GetOrDefault("bshop_manual_gather_dec_time", 1);
        // Resetting the idle counter together with hiding the hand restarts the 15-second hint
        // timer.
        _lastManualGatherTime = 0f;
        _conGatherHand.SetActive(false);
    }

    private void PlayerPrefsManager_onMoneyUpdated()
    {
        _UpdateTopBar();
    }

    private void _OnClickBtnEquip()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupBShopFurnitureBook");
    }

    private void Instance_onStateUpdated()
    {
        _UpdateTopBar();
    }

    /// <summary>
    /// Rebuilds every readout from the managers, so any handler can call it without knowing what
    /// changed. For shop level 3, the label uses localization key bshop_level_name_3 followed by
    /// "Lv.3", and the icon sprite is icon_shoplevel3.
    /// </summary>
    private void _UpdateTopBar()
    {
        _txtLevel.text = $"{HLocalizationManager.Localize($"bshop_level_name_{Singleton<HBusinessManager>.Instance.shopLevel}")} Lv.{Singleton<HBusinessManager>.Instance.shopLevel}";
        _imgLevel.sprite = Resourcer.Instance.GetSprite("Business_Shop", "icon_shoplevel" + Singleton<HBusinessManager>.Instance.shopLevel);
        _sliderExp.value = Singleton<HBusinessManager>.Instance.GetShopExpProgress();
        _txtExp.text = Singleton<HBusinessManager>.Instance.GetShopExpProgressText();
        _txtHeart.text = Singleton<HApartmentManager>.Instance.heart.ToString();
        _txtCoin.text = SystemTools.ToUnitString(SingletonMono<GameInfo>.Instance.Money);

        // While the equip tutorial step is running, each refresh moves it on to the level-up step
        // and shows the hand over the equip button.
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BShopEquip))
        {
            Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.BShopEquipLevelUp);
            PopupSpecialTutorial.Instance.ShowHand(_btnEquip.gameObject, new Vector3(60, -40, 0f), "tutorial_bshop_equip", Vector3.down * 400);
        }

        _UpdateGather();

        _UpdateConduct();
    }

    private void OnEnable()
    {
        // Starting _time at Interval makes the first Update after enabling refresh the promotion
        // widget at once rather than a second later.
        _time = Interval;
    }

    private void Update()
    {
        // Gather progress runs every frame, so the fill moves smoothly and _lastManualGatherTime
        // advances by Time.deltaTime.
        _UpdateGather();

        _time += Time.deltaTime;
        if (_time > Interval)
        {
            _time -= Interval;

            _UpdateConduct();
        }
    }

    /// <summary>
    /// Picks one of four display states, checked in order: promotion active, promotion available,
    /// cooling down with uses left, no uses left.
    /// </summary>
    private void _UpdateConduct()
    {
        if (Singleton<HBusinessShopManager>.Instance.IsInConductDuration())
        {
            // Remaining time is the start time plus the configured duration (default 45) minus
            // now, clamped at zero; e.g. a start of 1000 and now of 1030 leave 15.
            int now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            int time = Singleton<HBusinessShopManager>.Instance.states.conductTime;
            int duration = Singleton<HConfigManager>.Instance.GetOrDefault("ad_bshop_conduct_duration_buff", 45);
            // Clearing the material removes the grey look set by the cooldown branches.
            _imgConduct.material = null;
            _txtConductTime.text = SystemTools.TimeStringNoHour(Mathf.Max(0, time + duration - now));
            _btnConduct.interactable = false;
            _conConducting.SetActive(true);
            _txtConductName.enabled = false;
            ;
        }
        else if (Singleton<HAdShareStateManager>.Instance.IsBShopConductEnable())
        {
            _imgConduct.material = null;
            _txtConductTime.text = string.Empty;
            _btnConduct.interactable = true;
            _conConducting.SetActive(false);
            _txtConductName.enabled = true;
            _txtConductName.text = HLocalizationManager.Localize("icon_name_text_phoneadvertise"); ;
        }
        else if (Singleton<HAdShareStateManager>.Instance.GetCountBShopConduct() < HAdShareStateManager.BSHOP_CONDUCT_COUNT)
        {
            // The next use opens 25 seconds after the last recorded use. The label shows next
            // minus now in whole seconds, e.g. 15 when the last use was 10 s ago.
            DateTime now = Singleton<UnbiasedTime>.Instance.Now();
            int interval = 25;
            DateTime next = DateTimeUtil.ToDateTime(Singleton<HAdShareStateManager>.Instance.state.timeBShopConduct).AddSeconds(interval);
            _imgConduct.material = _matGrey;
            _txtConductTime.text = SystemTools.TimeStringNoHour((int)(next - now).TotalSeconds);
            _btnConduct.interactable = false;
            _conConducting.SetActive(false);
            _txtConductName.enabled = true;
            _txtConductName.text = HLocalizationManager.Localize("icon_name_text_phoneadvertise"); ;

        }
        else
        {
            // Use count has reached BSHOP_CONDUCT_COUNT: the icon is grey, the button is disabled
            // and the tomorrow_back text is shown.
            _imgConduct.material = _matGrey;
            _txtConductTime.text = string.Empty;
            _btnConduct.interactable = false;
            _conConducting.SetActive(false);
            _txtConductName.enabled = true;
            _txtConductName.text = HLocalizationManager.Localize("tomorrow_back"); ;
        }
    }

    /// <summary>
    /// A full guest capacity takes priority over low hunger (below 10 points). Both blank the
    /// progress, hide the timer and the hand, and show a message. Otherwise the fill shows the
    /// elapsed share of the wait.
    /// </summary>
    private void _UpdateGather()
    {
        if (Singleton<ShopGuestManager>.Instance.IsGuestFull)
        {
            _txtGatherFull.enabled = true;
            _txtGatherFull.text = HLocalizationManager.Localize("customer_full");
            _imgGatherProgress.fillAmount = 0f;
            _conGatherTime.SetActive(false);
            _conGatherHand.SetActive(false);
        }
        else if (Singleton<HBusinessShopManager>.Instance.GetHungerPoint() < 10)
        {
            _txtGatherFull.enabled = true;
            _txtGatherFull.text = HLocalizationManager.Localize("bshop_hunger_point_1");
            _imgGatherProgress.fillAmount = 0f;
            _conGatherTime.SetActive(false);
            _conGatherHand.SetActive(false);
        }
        else
        {
            _txtGatherFull.enabled = false;

            if (Singleton<HBusinessShopManager>.Instance.IsInConductDuration())
            {
                // During a promotion the divisor is the configured promotion interval (default 3)
                // instead of the normal total wait; e.g. 1.2 s left of 3 fills 0.6. Image clamps
                // fillAmount to 0..1, so a longer wait shows empty.
                _imgGatherProgress.fillAmount =
                    1f - Singleton<ShopGuestManager>.Instance.WaitingTimeForNextGuest 
                       / Singleton<HConfigManager>.Instance.GetOrDefault("ad_bshop_conduct_interval_buff", 3);
            }
            else
            {
                _imgGatherProgress.fillAmount =
                    1f - Singleton<ShopGuestManager>.Instance.WaitingTimeForNextGuest 
                       / Singleton<ShopGuestManager>.Instance.WaitTotalTimeBetweenTwoGuest;
            }

            _conGatherTime.SetActive(true);
            // Rounded up, so 0.2 s left reads 1.
            _txtGatherTime.text = Mathf.CeilToInt(Singleton<ShopGuestManager>.Instance.WaitingTimeForNextGuest) + string.Empty;
            // While another page is open, the hand is hidden and the idle timer pauses.
            if (SingletonMono<PopupManager>.Instance.HasOtherPageShow())
            {
                _conGatherHand.SetActive(false);
            }
            else
            {
                _lastManualGatherTime += Time.deltaTime;
                // The activeSelf check keeps an already shown hand from being re-activated every
                // frame.
                if (_lastManualGatherTime > 15 && !_conGatherHand.activeSelf)
                {
                    _conGatherHand.SetActive(true);
                }
            }
        }
    }

}
