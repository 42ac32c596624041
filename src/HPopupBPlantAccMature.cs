/*
 * Popup for one planted bed: a live growth countdown, speed-ups bought with an ad or with hearts,
 * and bed level-up. Show takes the bed id and draws everything. Update then redraws only the timer
 * part once per second, and the plant manager's state event redraws all of it while the popup is
 * open. Every redraw reads bed, bed-level and plant data again from the manager by _bedId, so the
 * popup keeps no copy of them.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPopupBPlantAccMature : HPopup 
{
	public const string NAME = "PopupBPlantAccMature";
	[SerializeField]
	private Image _imgIcon;
	[SerializeField]
	private Text _txtTitle;
	[SerializeField]
	private GameObject _btnOK;
	[SerializeField]
	private GameObject _btnBuy;
	[SerializeField]
	private Text _txtBuy;
	[SerializeField]
	private Image _imgBG;
	[SerializeField]
	private Slider _slder;
	[SerializeField]
	private Text _txtCountdown;
	[SerializeField]
	private ParticleSystem _psMature;
	[SerializeField]
	private Text _txtName;
	[SerializeField]
	private RectTransform _bgRect;
	[SerializeField]
	private RectTransform _tranPlant;
	[SerializeField]
	private Text _txtBedLevel;
	[SerializeField]
	private Text _txtBedNextLevel;
	[SerializeField]
	private Button _btnBedLevelup;
	[SerializeField]
	private Image _imgLevelup;
	[SerializeField]
	private Text _txtLevelup;
	[SerializeField]
	private Image _imgBed;
	[SerializeField]
	private Image _imgBed2;
	private int _bedId;
	private float _time;
	/// <summary>
	/// Set when the mature particle effect first plays, so it plays only once per Show.
	/// </summary>
	private bool _isMatured;

	void Start()
	{
		Singleton<HBusinessPlantManager>.Instance.onStateUpdated += Instance_onStateUpdated;
		_btnBedLevelup.onClick.AddListener(_OnClickBtnBedLevelup);
	}

	void _OnClickBtnBedLevelup()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

		var bedState = Singleton<HBusinessPlantManager>.Instance.GetBedState(_bedId);
		var nextBedData = Singleton<HBusinessPlantManager>.Instance.GetBBedData(_bedId, bedState.level + 1);

		// A level that needs videos counts one watched ad toward its total per click, with
		// IncBedVideoTimes. Otherwise BedLevelUp is called directly, and the manager handles any
		// heart or coin cost.
		if(nextBedData.conditionVideo > 0){
			PrironorAdController.GetInstance().CheckAndShowVideoAd(14,
				() => {
					Singleton<HBusinessPlantManager>.Instance.IncBedVideoTimes(nextBedData);
				},
				null, 35, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
		}else{
			Singleton<HBusinessPlantManager>.Instance.BedLevelUp(_bedId);
		}
	}

	void Instance_onStateUpdated()
	{
		if (IsShow) {
			_UpdateContent();
		}
	}

	public override void Show(object data)
	{
		// The data must be a boxed int bed id; a null or other type throws here.
		_bedId = (int)data;
		_isMatured = false;
		_psMature.gameObject.SetActive(false);
		MoveInScreen();
		_UpdateContent();
	}

	void _UpdateContent()
	{
		var bedState = Singleton<HBusinessPlantManager>.Instance.GetBedState(_bedId);
		var bedData = Singleton<HBusinessPlantManager>.Instance.GetBBedData(_bedId, bedState.level);
		var plantData = Singleton<HBusinessPlantManager>.Instance.GetPlantData(bedState.plantId, bedState.plantLevel);

		_txtTitle.text = HLocalizationManager.Localize("bbed_is_planting", plantData.name);
		_txtName.text = plantData.name + " Lv." + bedState.plantLevel;

		// A nextLevel of 0 means the bed is at max level. The level-up controls are hidden and the
		// layout is shortened, 1145 tall with the plant at 310. Otherwise it is 1280 tall with the
		// plant at 175.
		if (bedData.nextLevel == 0) {
			_btnBedLevelup.gameObject.SetActive(false);
			_txtBedNextLevel.gameObject.SetActive(false);
			_txtBedLevel.text = HLocalizationManager.Localize("sow_bbed_max_level", HLocalizationManager.Localize("bbed_name_level_" + bedData.level), HLocalizationManager.Localize("bbed_buff_level", bedData.accDuration));
			_bgRect.sizeDelta = new Vector2(885, 1145);
			_tranPlant.anchoredPosition = Vector3.up * 310;
		} else{
			var nextBedData = Singleton<HBusinessPlantManager>.Instance.GetBBedData(_bedId, bedState.level + 1);
			// The cost icon follows a priority: video first, then hearts, then coins. With video
			// the label shows progress, like " (2/3)", and a missing video state counts as 0
			// watched.
			if(nextBedData.conditionVideo > 0) {
				var videoState = Singleton<HBusinessPlantManager>.Instance.GetBedVideoState(_bedId);
				_txtLevelup.text = string.Format(" ({0}/{1})", videoState == null ? 0 : videoState.times, nextBedData.conditionVideo);
				_imgLevelup.sprite = AllOtherSprite.Instance.GetOtherSprite("white_arrow");
				_imgLevelup.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 66);
			} else if (nextBedData.conditionHeart > 0) {
				_imgLevelup.sprite = AllOtherSprite.Instance.GetOtherSprite("icon_heart_big");
				_txtLevelup.text = nextBedData.conditionHeart.ToString();
				_imgLevelup.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 45);
			} else {
				_imgLevelup.sprite = AllOtherSprite.Instance.GetOtherSprite("coin_m");
				_txtLevelup.text = SystemTools.ToUnitString(nextBedData.conditionCoin);
				_imgLevelup.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 53);
			}
			_btnBedLevelup.gameObject.SetActive(true);
			_txtBedNextLevel.gameObject.SetActive(true);
			// Level 1 has its own buff text; higher levels show the acceleration amount from
			// bedData.accDuration.
			_txtBedLevel.text = HLocalizationManager.Localize("sow_bbed_current_level", HLocalizationManager.Localize("bbed_name_level_" + bedData.level), bedData.level == 1 ? HLocalizationManager.Localize("bbed_buff_level_1") : HLocalizationManager.Localize("bbed_buff_level", bedData.accDuration));
			_txtBedNextLevel.text = HLocalizationManager.Localize("sow_bbed_next_level", HLocalizationManager.Localize("bbed_name_level_" + nextBedData.level), HLocalizationManager.Localize("bbed_buff_level", nextBedData.accDuration));
			_bgRect.sizeDelta = new Vector2(885, 1280);
			_tranPlant.anchoredPosition = Vector3.up * 175;
		}

		var sprBed = Resourcer.Instance.GetSprite("BusinessScene_00", "bp_bed_" + bedState.level);
		_imgBed.sprite = sprBed;
		_imgBed2.sprite = sprBed;

		_UpdateDuration();
	}

	void Update()
	{
		// Returns early while hidden, so _time does not grow in the background.
		if (!IsShow) {
			return;
		}

		_time += Time.deltaTime;
		if (_time < 1) {
			return;
		}

		_time -= 1;
		_UpdateDuration();
	}

	void _UpdateDuration()
	{
		var bedState = Singleton<HBusinessPlantManager>.Instance.GetBedState(_bedId);
		var bedData = Singleton<HBusinessPlantManager>.Instance.GetBBedData(_bedId, bedState.level);
		var plantData = Singleton<HBusinessPlantManager>.Instance.GetPlantData(bedState.plantId, bedState.plantLevel);
		var now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
		// Remaining time equals the full plant duration plus the sow time, minus now and the
		// accumulated buff. For example, 300 + 1000 − 1100 − 50 gives 150. It is clamped at 0 once
		// mature.
		var duration = Singleton<HBusinessPlantManager>.Instance.GetPlantDuration(plantData) + bedState.sowTime - now - bedState.buff;
		if (duration < 0) {
			duration = 0;
		}

		// Both speed-up buttons are shown only while the plant is still growing.
		_btnOK.SetActive(duration > 0);
		_btnBuy.SetActive(duration > 0);
		_txtBuy.text = plantData.growHeart.ToString();
		if (duration <= 0) {
			_slder.value = 0;
			_txtCountdown.text = SystemTools.TimeString(0);
		} else {
			// Shows the remaining fraction over (growStepCount − 1) step durations. With steps of
			// 60 and a count of 4 that span is 180, so 90 seconds left gives 0.5.
			_slder.value = (float)duration / (plantData.growStepDuration * (plantData.growStepCount - 1));
			_txtCountdown.text = SystemTools.TimeString(duration);
		}

		var step = Singleton<HBusinessPlantManager>.Instance.GetBedPlantStep(bedState);
		_imgIcon.sprite = Singleton<HBusinessPlantManager>.Instance.GetPlantPhoto(bedState.plantId, bedState.plantLevel, step);
		_imgIcon.SetNativeSize();

		if (duration <= 0 && !_isMatured) {
			_isMatured = true;
			_psMature.gameObject.SetActive(true);
			_psMature.Play();
		}

		if (duration > 0) {
			_txtCountdown.enabled = true;
			_slder.gameObject.SetActive(true);
		} else {
			_txtCountdown.enabled = false;
			_slder.gameObject.SetActive(false);
		}
	}

	public void OnClickBtnOK()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

		PrironorAdController.GetInstance().CheckAndShowVideoAd(14,
			() => {
				// The ad path and the heart path in OnClickBtnBuy both add a buff of 50 to this
				// bed. Here it is applied only in the ad's success callback.
				Singleton<HBusinessPlantManager>.Instance.IncreasePlantBuff(_bedId, 50);
				var bedState = Singleton<HBusinessPlantManager>.Instance.GetBedState(_bedId);
				TrackUtil.CustomEvent ("bplant", "watch_acc", bedState.plantId + "_" + bedState.plantLevel, _bedId.ToString());
			},
			null, 25, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
	}

	public void OnClickBtnBuy()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

		var bedState = Singleton<HBusinessPlantManager>.Instance.GetBedState(_bedId);
		var plantData = Singleton<HBusinessPlantManager>.Instance.GetPlantData(bedState.plantId, bedState.plantLevel);

		// Hearts are taken off first, and only when the balance covers growHeart; otherwise a tip
		// appears and nothing changes.
		if (Singleton<HApartmentManager>.Instance.heart >= plantData.growHeart) {
			Singleton<HApartmentManager>.Instance.IncreaseHeart(-plantData.growHeart);
			Singleton<HBusinessPlantManager>.Instance.IncreasePlantBuff(_bedId, 50);
			TrackUtil.CustomEvent ("bplant", "buy_acc", bedState.plantId + "_" + bedState.plantLevel, _bedId.ToString());
		} else {
			PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"));
		}
	}

	public void OnClickBtnClose()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		MoveOutScreen();
	}
}
