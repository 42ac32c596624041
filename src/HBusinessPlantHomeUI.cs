/*
 * Drives the business-plant top bar: level, experience slider, heart and coin counts, plus buttons
 * for the plant book, two info popups and a limited "accelerate all plants" ad reward.
 * _UpdateTopBar redraws the bar once in Start and again whenever the business, apartment-heart or
 * money events fire. The accelerate button has its own refresh path, _UpdateBtnAccMatureAll, run
 * by the ad-share event and by a once-per-second timer in Update. Start and OnDestroy must stay
 * paired, because the manager events are subscribed in one and removed in the other.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HBusinessPlantHomeUI : MonoBehaviour
{
	[SerializeField]
	private Text _txtLevel;
	[SerializeField]
	private Slider _sliderExp;
	[SerializeField]
	private Text _txtExp;
	[SerializeField]
	private Text _txtHeart;
	[SerializeField]
	private Text _txtCoin;
	[SerializeField]
	private Button _btnBook;
	[SerializeField]
	private Button _btnIntroduct;
	[SerializeField]
	private Button _btnLevel;
	[SerializeField]
	private Button _btnAccMatureAll;
	[SerializeField]
	private Text _txtAccMatureAll;
	[SerializeField]
	private Image _imgAccMatureAll;
	[SerializeField]
	private Text _txtAccMatureAllTime;
	[SerializeField]
	private Material _matGrey;
	public Transform transBook { get{ return _btnBook.transform; } }
	/// <summary>
	/// Seconds since the accelerate button was last refreshed; once it passes 1, Update refreshes
	/// the button and subtracts 1.
	/// </summary>
	private float _time;

	void Start()
	{
		// Subscriptions are removed in OnDestroy, so the managers do not keep this object referenced
		// after it is destroyed.
		Singleton<HBusinessManager>.Instance.onStateUpdated += Instance_onStateUpdated;
		Singleton<HApartmentManager>.Instance.onHeartUpdated += Instance_onHeartUpdated;
		PlayerPrefsManager.onMoneyUpdated += PlayerPrefsManager_onMoneyUpdated;
		Singleton<HAdShareStateManager>.Instance.onAdShareStateUpdated += Instance_onAdShareStateUpdated;
		_btnBook.onClick.AddListener(_OnClickBtnBook);
		_btnIntroduct.onClick.AddListener(_OnClickBtnIntroduct);
		_btnLevel.onClick.AddListener(_OnClickBtnLevel);
		_btnAccMatureAll.onClick.AddListener(_OnClickBtnAccMature);
		_UpdateTopBar();
	}

	void OnDestroy()
	{
		Singleton<HBusinessManager>.Instance.onStateUpdated -= Instance_onStateUpdated;
		Singleton<HApartmentManager>.Instance.onHeartUpdated -= Instance_onHeartUpdated;
		PlayerPrefsManager.onMoneyUpdated -= PlayerPrefsManager_onMoneyUpdated;
		Singleton<HAdShareStateManager>.Instance.onAdShareStateUpdated -= Instance_onAdShareStateUpdated;
	}

	void Instance_onAdShareStateUpdated()
	{
		_UpdateBtnAccMatureAll();
	}

	void _OnClickBtnAccMature()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

		// Stops before any ad is offered when no bed holds a plant, so a watched video is never
		// spent on an empty garden.
		if(!Singleton<HBusinessPlantManager>.Instance.IsExistPlantInBed()){
			PopupFloatingTips.ShowTips(HLocalizationManager.Localize("txt_bbed_not_exist_plant"));
			return;
		}

		// Read before the popup opens, so the lambdas capture this value; 600 is used when the
		// config has no entry for this key.
		int seconds = Singleton<HConfigManager>.Instance.GetOrDefault("ad_bplant_acc_mature_all_buff", 600);
		SingletonMono<PopupManager>.Instance.
			ShowHPopup("PopupVideoAlert", new HPopupVideoAlert.Data()
				{
					content = HLocalizationManager.Localize("txt_bplant_acc_all"),
					tip = string.Empty,
					labelYes = HLocalizationManager.Localize("btn_bplant_acc_all"),
					onYesCallback = () => {
						// The reward runs only in this success callback: the usage is recorded
						// through the ad-share manager, then every planted bed's buff grows by the
						// configured seconds, then a confirmation popup appears.
						PrironorAdController.GetInstance().CheckAndShowVideoAd(4,
							() => {
								Singleton<HAdShareStateManager>.Instance.DoBPlantAccMatureAll();
								Singleton<HBusinessPlantManager>.Instance.IncreaseAllPlantBuff(seconds);

								SingletonMono<PopupManager>.Instance.
									ShowHPopup("PopupAlert", new PopupAlert.Data()
										{
											content = HLocalizationManager.Localize("txt_plant_acc_mature_success"),
											labelYes = HLocalizationManager.Localize("label_ok"),
											labelNo = string.Empty,
											onYesCallback = null,
											onNoCallback = null,
										});
							},
							null, 36, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
					},
				});
	}

	void _OnClickBtnLevel()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.
			ShowHPopup("PopupAlertTipsIntroduct_BPlantLevel", new PopupAlertTips.Data()
				{
					title = HLocalizationManager.Localize("txt_bplant_level_title"),
					content = HLocalizationManager.Localize("txt_bplant_level_content"),
				});
	}

	void _OnClickBtnIntroduct()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.
			ShowHPopup("PopupAlertTipsIntroduct_BPlant", new PopupAlertTips.Data()
				{
					title = HLocalizationManager.Localize("txt_bplant_introduction"),
					content = string.Empty,
				});
	}

	/// <summary>
	/// The heart and money events both redraw the whole bar, the same as the business state event.
	/// </summary>
	void Instance_onHeartUpdated() { _UpdateTopBar(); }
	void PlayerPrefsManager_onMoneyUpdated() { _UpdateTopBar(); }

	void _OnClickBtnBook()
	{
		// The tutorial hand from _UpdateTopBar points at this button, so its popup is closed
		// before the book opens.
		if(PopupSpecialTutorial.Instance.IsShow){
			PopupSpecialTutorial.Instance.Close();
		}

		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.
			ShowHPopup("PopupBPlantBook", null);
	}

	void Instance_onStateUpdated() { _UpdateTopBar(); }

	/// <summary>
	/// Rebuilds every top-bar field from the managers rather than from event arguments, so any of
	/// the subscribed events can call it.
	/// </summary>
	void _UpdateTopBar()
	{
		_txtLevel.text = "LV" + Singleton<HBusinessManager>.Instance.plantLevel;
		_sliderExp.value = Singleton<HBusinessManager>.Instance.GetPlantExpProgress();
		_txtExp.text = Singleton<HBusinessManager>.Instance.GetPlantExpProgressText();
		_txtHeart.text = Singleton<HApartmentManager>.Instance.heart.ToString();
		_txtCoin.text = SystemTools.ToUnitString(SingletonMono<GameInfo>.Instance.Money);

		// Run(None) is called before the hand is shown. Later redraws then run under the IsRunning
		// check with the step changed.
		if(Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BPlantBook)){
			Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
			PopupSpecialTutorial.Instance.
				ShowHand(_btnBook.gameObject, new Vector3(50, -60, 0), "tutorial_bplant_book", true, Vector3.down * 400, 0.3f);
		}
	}

	void OnEnable()
	{
		// Starting at 1 makes the first Update go over the threshold. With a frame of 0.016 s,
		// _time becomes 1.016, the button refreshes on that frame and 0.016 is kept.
		_time = 1;
	}

	void Update()
	{
		_time += Time.deltaTime;
		if (_time > 1) {
			// Subtracting instead of zeroing keeps the overshoot, so the ticks stay close to one
			// per second.
			_time -= 1;
			_UpdateBtnAccMatureAll();
		}
	}

	/// <summary>
	/// Chooses one of three looks. If the reward is available, the button is normal and clickable.
	/// If uses remain under BPLANT_ACC_MATURE_ALL_COUNT, it is greyed with a countdown. Otherwise
	/// it is greyed with the "come back tomorrow" label.
	/// </summary>
	void _UpdateBtnAccMatureAll()
	{
		if (Singleton<HAdShareStateManager>.Instance.IsBPlantAccMatureAllEnable()) {
			_imgAccMatureAll.material = null;
			_txtAccMatureAllTime.text = string.Empty;
			_btnAccMatureAll.interactable = true;
			_txtAccMatureAll.text = HLocalizationManager.Localize("icon_name_bplant_acc_mature_all");
		} else {
			if (Singleton<HAdShareStateManager>.Instance.GetCountBPlantAccMatureAll() < HAdShareStateManager.BPLANT_ACC_MATURE_ALL_COUNT) {
				var ret = Singleton<UnbiasedTime>.Instance.Now();
				int cd = 5;
				// The countdown target is the stored last-use time plus cd seconds. The remaining
				// span is truncated to whole seconds for display.
				var last = DateTimeUtil.ToDateTime(Singleton<HAdShareStateManager>.Instance.state.timeBPlantAccMatureAll).AddSeconds(cd);
				_imgAccMatureAll.material = _matGrey;
				_txtAccMatureAllTime.text = SystemTools.TimeStringNoHour(((int)(last - ret).TotalSeconds));
				_btnAccMatureAll.interactable = false;
				_txtAccMatureAll.text = HLocalizationManager.Localize("icon_name_bplant_acc_mature_all");
			} else {
				_imgAccMatureAll.material = _matGrey;
				_txtAccMatureAllTime.text = string.Empty;
				_btnAccMatureAll.interactable = false;
				_txtAccMatureAll.text = HLocalizationManager.Localize("tomorrow_back");
			}
		}
	}
}
