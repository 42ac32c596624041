/*
 * Drives the apartment home HUD by mirroring HApartmentManager, HCatSceneManager and
 * HTravelManager state onto the heart counter, furniture panels, scene arrows, seed-shop button
 * and travel button. Start fills the view once and then subscribes to their events. Most events
 * lead into _UpdateContent, which also refreshes the travel and scene-button parts and queues a
 * tutorial check coroutine. Update runs a one-second tick that keeps the travel countdown current
 * and, after about ten idle seconds in apartment mode, pulses one of the main buttons. The OnClick
 * methods are button handlers that open popups or switch the apartment scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class HApartmentHomeUI : MonoBehaviour {
	[SerializeField] private Text      _txtHeart       = null;
	[SerializeField] private GameObject _conOutFurniture = null;
	[SerializeField] private HAdjustFurnitureAce _conAdjustAce     = null;
	[SerializeField] private HBuyFurniture       _conBuyFurniture  = null;
	[SerializeField] private HUnlockApartmentScene _conUnlockApartmentScene = null;
	[SerializeField] private GameObject _btnBook         = null;
	[SerializeField] private GameObject _btnTour         = null;
	[SerializeField] private GameObject _btnTourInTravel = null;
	[SerializeField] private Image      _imgTourCat      = null;
	[SerializeField] private GameObject _conTourNewEvent = null;
	[SerializeField] private Text       _txtTourCountdown= null;
	[SerializeField] private GameObject _conTourCountdown= null;
	[SerializeField] private GameObject _btnDirectHeart  = null;
	[SerializeField] private GameObject[] _btnSceneLeft  = null;
	[SerializeField] private GameObject[] _btnSceneRight = null;
	[SerializeField] private Image _btnBoard             = null;
	[SerializeField] private Material _matGrey           = null;
	[SerializeField] private GameObject _conGardenOpenTip = null;
	[SerializeField] private GameObject _btnSeedShop      = null;
	[SerializeField] private GameObject _btnSeedShopTip   = null;
	
	/// <summary>
	/// Counts apartment-mode ticks since the last button pulse or left click. Update adds one per
	/// tick and resets it to zero on a click or after a pulse.
	/// </summary>
	private float _pingPongCheckTime = 0f;
	private float _tipCheckTime      = 0f;
	/// <summary>
	/// Frame-time accumulator for Update's one-second tick. The part above one second is kept, so
	/// the tick rate does not drift.
	/// </summary>
	private float _time;
	private bool _isInTravel;
	
	/// <summary>
	/// World position of the heart counter text, read from its RectTransform.
	/// </summary>
	public Vector3 heartPosition { get { return _txtHeart.rectTransform.position; } }
	
	/// <summary>
	/// Set in Awake, so it refers to the most recently awoken instance.
	/// </summary>
	private static HApartmentHomeUI _instance;
	public static HApartmentHomeUI instance { get { return _instance; } }
	private void Awake() { _instance = this; }
	
	/// <summary>
	/// _UpdateContent runs before the subscriptions so the HUD is filled even if no event ever
	/// fires.
	/// </summary>
	private void Start() {
		_UpdateContent();
		Singleton<HApartmentManager>.Instance.onHeartUpdated += Instance_onHeartUpdated;
		Singleton<HApartmentManager>.Instance.onStateUpdated += Instance_onStateUpdated;
		Singleton<HApartmentManager>.Instance.onFurnitureStateChanged += Instance_onFurnitureStateChanged;
		SingletonMono<HCatSceneManager>.Instance.onModeChanged += Instance_onModeChanged;
		Singleton<HTravelManager>.Instance.onStateUpdated += HTravelManager_onStateUpdated;
		Singleton<HSpecialTutorialManager>.Instance.onTutorialStep += Instance_onTutorialStep;
	}
	private void Instance_onHeartUpdated() { _txtHeart.text = Singleton<HApartmentManager>.Instance.heart.ToString(); }
	private void Instance_onTutorialStep(HSpecialTutorialStep step, object data) {
		if (step == HSpecialTutorialStep.Apartment_Tour) {
			PopupSpecialTutorial.Instance.ShowHand(_btnTour, new Vector3(50f, -70f, 0f), "tutorial_apartment_tour", Vector3.down * 400f);
		}
	}
	private void Instance_onFurnitureStateChanged() { _UpdateContent(); }
	private void HTravelManager_onStateUpdated() { _UpdateTravelContent(); }
	private void Instance_onModeChanged() { _UpdateContent(); }
	private void Instance_onStateUpdated() { _UpdateContent(); }
	
	/// <summary>
	/// Shows exactly one of three furniture panels. A pending buy id above zero wins over a try id
	/// above zero, and with neither the outside panel shows. For example, prepare-buy 0 and try 5
	/// shows only the adjust panel.
	/// </summary>
	private void _UpdateContent() {
		this._txtHeart.text = Singleton<HApartmentManager>.Instance.heart.ToString();
		if (Singleton<HApartmentManager>.Instance.currentPrepareBuyFurnitureId > 0) {
			_conBuyFurniture.gameObject.SetActive(true);
			_conBuyFurniture.UpdateContent();
			_conAdjustAce.gameObject.SetActive(false);
			_conOutFurniture.SetActive(false);
		}
		else if (Singleton<HApartmentManager>.Instance.currentTryFurnitureId > 0) {
			_conBuyFurniture.gameObject.SetActive(false);
			_conAdjustAce.gameObject.SetActive(true);
			_conAdjustAce.UpdateContent();
			_conOutFurniture.SetActive(false);
		} else {
			_conBuyFurniture.gameObject.SetActive(false);
			_conAdjustAce.gameObject.SetActive(false);
			_conOutFurniture.SetActive(true);
		}
		
		_UpdateTravelContent();
		this._conUnlockApartmentScene.UpdateContent();
		this._UpdateSceneButtons();
		
		// The board button keeps its normal material on tutorial route 0, or once more than one
		// furniture state exists. Otherwise it is drawn grey, for example on route 1 with a single
		// furniture state.
		if (Singleton<HSpecialTutorialManager>.Instance.route == 0 || Singleton<HApartmentManager>.Instance.furnituresState.Count > 1) {
			_btnBoard.material = null;
		} else {
			_btnBoard.material = _matGrey;
		}
		
		// The seed-shop button is active only in the GardenExtend scene. Its tip dot is set from
		// HFlowerPlantManager there and left untouched elsewhere.
		if (SingletonMono<HCatSceneManager>.Instance.apartmentSceneType == HCatSceneManager.ApartmentSceneType.GardenExtend) {
			_btnSeedShopTip.SetActive( Singleton<HFlowerPlantManager>.Instance.IsSeedShopTipEnable() );
			_btnSeedShop.SetActive(true);
		} else {
			_btnSeedShop.SetActive(false);
		}
		
		// A new check starts on every refresh, so several can be pending at once. Each one
		// re-tests tutorial state only when it finally runs.
		StartCoroutine(_CheckShowTutorial());
	}
	
	/// <summary>
	/// Waits one frame, then waits until PopupManager reports no other page, before choosing a
	/// tutorial. The board tutorial needs route 1, no running tutorial, Board incomplete, at least
	/// two furniture states and no furniture being tried. Failing that, the flower tutorial can
	/// start inside an unlocked GardenExtend scene.
	/// </summary>
	private IEnumerator _CheckShowTutorial() {
		yield return null;
		while (SingletonMono<PopupManager>.Instance.HasOtherPageShow()) { yield return null; }
		
		if (Singleton<HSpecialTutorialManager>.Instance.route == 1 && !Singleton<HSpecialTutorialManager>.Instance.IsRunning() && !Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board) 
			&& Singleton<HApartmentManager>.Instance.furnituresState.Count >= 2 && Singleton<HApartmentManager>.Instance.currentTryFurnitureId == 0) {
			Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.Board);
			PopupSpecialTutorial.Instance.ShowHand(_btnBoard.gameObject, new Vector3(50f, -40f, 0f), "tutorial_board_unlock", Vector3.down * 400f);
		} 
		else if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.FlowerPlant) && !Singleton<HSpecialTutorialManager>.Instance.IsRunning() 
			&& SingletonMono<HCatSceneManager>.Instance.apartmentSceneType == HCatSceneManager.ApartmentSceneType.GardenExtend 
			&& Singleton<HApartmentManager>.Instance.IsUnlocked(HCatSceneManager.ApartmentSceneType.GardenExtend)) {
			
			// The FlowerPlant step and its hand over the seed-shop button start only when the
			// alert's callback runs.
			SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlertTips", new PopupAlertTips.Data() { 
				content = HLocalizationManager.Localize("tutorial_gardenextend_first_enter"), 
				callback = () => { 
					Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.FlowerPlant); 
					PopupSpecialTutorial.Instance.ShowHand(_btnSeedShop, new Vector3(50f, -80f, 0f), "tutorial_gardenextend_buy_seed", Vector3.up * 400f);
				}
			});
		}
	}
	
	
	/// <summary>
	/// Maps the current scene to one left and one right arrow index and activates only those
	/// entries, skipping null slots. In Garden, l is 0 and r is 2, so only _btnSceneLeft[0] and
	/// _btnSceneRight[2] stay on. An unlisted scene type leaves both indexes at 0.
	/// </summary>
	private void _UpdateSceneButtons() {
		int l = 0;
		int r = 0;
		switch (SingletonMono<HCatSceneManager>.Instance.apartmentSceneType) {
			case HCatSceneManager.ApartmentSceneType.Default:       { r = 1; l = 3; break; }
			case HCatSceneManager.ApartmentSceneType.Garden:        { l = 0; r = 2; break; }
			case HCatSceneManager.ApartmentSceneType.GardenExtend:  { l = 1; r = 3; break; }
			case HCatSceneManager.ApartmentSceneType.Study:         { l = 2; r = 0; break; }
			default: break;
		}
		for (int i = 0; i < _btnSceneLeft.Length; i++) { if (_btnSceneLeft[i]  != null) { _btnSceneLeft[i].SetActive(i == l); } }
		for (int i = 0; i < _btnSceneRight.Length; i++) { if (_btnSceneRight[i]  != null) { _btnSceneRight[i].SetActive(i == r); } }
		// The open-tip text is chosen by whether Garden is already unlocked.
		if (Singleton<HApartmentManager>.Instance.IsSceneOpenTipEnable()) {
			_conGardenOpenTip.SetActive(true);
			if (Singleton<HApartmentManager>.Instance.IsUnlocked(HCatSceneManager.ApartmentSceneType.Garden)) {
				_conGardenOpenTip.GetComponentInChildren<Text>().text = HLocalizationManager.Localize("apartment_opened_2");
			} else {
				_conGardenOpenTip.GetComponentInChildren<Text>().text = HLocalizationManager.Localize("apartment_opened_1");
			}
		} else {
			_conGardenOpenTip.SetActive(false);
		}
	}
	
	/// <summary>
	/// A travelId above zero means a cat is away, and the in-travel button shows that cat. Time
	/// left is start time plus duration, minus now, minus the video buff, in whatever units
	/// DateTimeUtil returns. With start 1000, duration 3600, now 2000 and buff 600, the result is
	/// 2000. Zero or less shows the new-event badge instead of the countdown.
	/// </summary>
	private void _UpdateTravelContent() {
		var state = Singleton<HTravelManager>.Instance.states;
		_isInTravel = state.travelId > 0;
		if (_isInTravel) {
			_btnTour.SetActive(false);
			_btnTourInTravel.SetActive(true);
			_imgTourCat.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(state.catId);
			var travelData = Singleton<HTravelManager>.Instance.GetTravelData(state.travelId);
			var now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
			var travelDuration = Singleton<HTravelManager>.Instance.GetTravelDuration();
			var endTime = state.time + travelDuration;
			var timeleft = endTime - now - state.videoBuff;
			if(timeleft <= 0) {
				_conTourNewEvent.SetActive(true);
				_conTourCountdown.SetActive(false);
			} else {
				_conTourNewEvent.SetActive(false);
				_conTourCountdown.SetActive (true);
				_txtTourCountdown.text = SystemTools.TimeStringNoHour(timeleft);
			}
		} else {
			_btnTour.SetActive(true);
			_btnTourInTravel.SetActive(false);
		}
	}
	
	
	private void Update() {
		// Checked every frame, before the tick gate, so any left click postpones the next pulse.
		if (Input.GetMouseButtonDown(0)) { _pingPongCheckTime = 0f; }

		_time += Time.deltaTime;
		// Tick example: frames summing to 1.03 seconds run the body once and leave 0.03 for the
		// next tick.
		if (_time < 1f) { return; }
		_time -= 1f;
		// Outside apartment mode the tick is used up, but neither the pulse counter nor the travel
		// countdown advances.
		if (SingletonMono<HCatSceneManager>.Instance.mode != HCatSceneManager.Mode.Apartment) { return; }
		_pingPongCheckTime += 1f;
		// Fires on the tenth apartment-mode tick without a click. The board button is always a
		// candidate. The tour button joins only when no travel is active, and the direct-heart
		// button only when the daily video heart reward is enabled.
		if (_pingPongCheckTime > 9f) {
			var btns = new List<Transform>() { _btnBoard.transform };
			if (Singleton<HTravelManager>.Instance.states.travelId == 0) { btns.Add(_btnTour.transform); }
			if (Singleton<HAdShareStateManager>.Instance.IsDailyVideoHeartRewardEnable()) { btns.Add(_btnDirectHeart.transform); }
			
			var lastBtn = btns[Random.Range(0, btns.Count)];
			// Scales to 1.2 and back over one second each way, looped twice, so about four seconds
			// in all.
			DOTween.Sequence().Append( lastBtn.DOScale(1.2f, 1.0f).SetEase(Ease.InOutSine) )
							  .Append( lastBtn.DOScale(1.0f, 1.0f).SetEase(Ease.InOutSine) )
							  .SetLoops(2);
			_pingPongCheckTime = 0f;
		}
		
		// Refreshes the travel countdown once per tick.
		this._UpdateTravelContent();
	}
	
	public void OnClickBtnBook() {
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupApartmentPhotoBook", 0);
	}
	/// <summary>
	/// Closes any showing tutorial hand first, then opens the active-travel popup or the travel
	/// start popup, depending on travelId. The tutorial event is tracked only while the
	/// Apartment_Tour step runs, with the route number appended to its category.
	/// </summary>
	public void OnClickBtnTour() {
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		if (PopupSpecialTutorial.Instance.IsShow) { PopupSpecialTutorial.Instance.Close(); }
		if (Singleton<HTravelManager>.Instance.states.travelId > 0) {
			SingletonMono<PopupManager>.Instance.ShowHPopup("PopupTravel");
		} else {
			SingletonMono<PopupManager>.Instance.ShowHPopup("PopupTravelMain");
		}
		if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment_Tour)) {
			TrackUtil.CustomEvent("tutorial"+Singleton<HSpecialTutorialManager>.Instance.route, "travel", string.Empty, string.Empty);
		}
		TrackUtil.CustomEvent("travel", "main_btn", string.Empty, string.Empty);
	}
	
	
	public void OnClickBtnDefault() {
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<HCatSceneManager>.Instance.ChangeMode(HCatSceneManager.Mode.Apartment, HCatSceneManager.ApartmentSceneType.Default, HCatSceneManager.BusinessSceneType.Default);
	}
	
	/// <summary>
	/// Scenes unlock in a chain: Garden needs Default complete, GardenExtend needs Garden, and
	/// Study needs GardenExtend. If the previous scene is not complete, the unlock popup opens for
	/// the requested scene instead.
	/// </summary>
	public void OnClickBtnGarden() {
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		if (Singleton<HApartmentManager>.Instance.IsApartmentSceneComplete(HCatSceneManager.ApartmentSceneType.Default)) {
			SingletonMono<HCatSceneManager>.Instance.ChangeMode(HCatSceneManager.Mode.Apartment, HCatSceneManager.ApartmentSceneType.Garden, HCatSceneManager.BusinessSceneType.Default);
		} else {
			SingletonMono<PopupManager>.Instance.ShowHPopup("PopupUnlockApartmentScene", HCatSceneManager.ApartmentSceneType.Garden);
		}
	}
	public void OnClickBtnGardenExtend() {
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		if (Singleton<HApartmentManager>.Instance.IsApartmentSceneComplete(HCatSceneManager.ApartmentSceneType.Garden)) {
			SingletonMono<HCatSceneManager>.Instance.ChangeMode(HCatSceneManager.Mode.Apartment, HCatSceneManager.ApartmentSceneType.GardenExtend, HCatSceneManager.BusinessSceneType.Default);
		} else {
			SingletonMono<PopupManager>.Instance.ShowHPopup("PopupUnlockApartmentScene", HCatSceneManager.ApartmentSceneType.GardenExtend);
		}
	}
	public void OnClickBtnStudy() {
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		if (Singleton<HApartmentManager>.Instance.IsApartmentSceneComplete(HCatSceneManager.ApartmentSceneType.GardenExtend)) {
			SingletonMono<HCatSceneManager>.Instance.ChangeMode(HCatSceneManager.Mode.Apartment, HCatSceneManager.ApartmentSceneType.Study, HCatSceneManager.BusinessSceneType.Default);
		} else {
			SingletonMono<PopupManager>.Instance.ShowHPopup("PopupUnlockApartmentScene", HCatSceneManager.ApartmentSceneType.Study);
		}
	}
	
	public void OnClickBtnSeedShop() {
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupFlowerPlantShop");
		// Hides the seed-shop tip as soon as it is clicked. The next _UpdateContent in
		// GardenExtend sets it again from HFlowerPlantManager.
		_btnSeedShopTip.SetActive(false);
	}
}
