/*
 * Shows or hides the apartment menu buttons for daily video, lottery, rank and notices, based on
 * the player's max level and manager state, and wires each button's click. Start fills the view,
 * subscribes to user-data, ad-share and business-shop updates, then adds listeners. The rank
 * button may be unassigned, so every use of it is null-checked.
 */
using UnityEngine;
using UnityEngine.UI;

public class HApartmentMenuButton : MonoBehaviour {
	[SerializeField] private Button _btnDailyVideo = null;
	[SerializeField] private Button _btnLottery    = null;
	[SerializeField] private Button _btnRank       = null;
	[SerializeField] private Image  _imgLotteryTip = null;
	[SerializeField] private Button _btnNotice     = null;
	[SerializeField] private Image  _imgNoticeTip  = null;

	private void Start() {
		_UpdateContent();
		PlayerPrefsManager.onUserDataUpdated += PlayerPrefsManager_onUserDataUpdated;
		Singleton<HAdShareStateManager>.Instance.onAdShareStateUpdated += Instance_onAdShareStateUpdated;
		Singleton<HBusinessShopManager>.Instance.onStateUpdated += this._UpdateRankButton;
		_btnDailyVideo.onClick.AddListener(_OnClickBtnDailyVideo);
		_btnLottery   .onClick.AddListener(_OnClickBtnLottery);
		if (_btnRank != null) { _btnRank      .onClick.AddListener(_OnClickRank); }
		_btnNotice    .onClick.AddListener(_OnClickBtnNotice);
	}
	
	private void _UpdateRankButton() {
		if (_btnRank != null) { 
			// Visible only once the business shop is unlocked and a player id is set.
			_btnRank.gameObject.SetActive( Singleton<HBusinessShopManager>.Instance.states.isUnlocked && !string.IsNullOrEmpty(PlayerPrefsManager.PlayerID));
		}
	}
	
	private void _OnClickBtnNotice() {
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupMultiNotice");
		// Records the notice tip version and hides the tip dot immediately, without waiting for an
		// update event.
		Singleton<HNoticeManager>.Instance.RecordTipVersion();
		_imgNoticeTip.enabled = false;
	}

	private void Instance_onAdShareStateUpdated() { _UpdateContent(); }
	private void PlayerPrefsManager_onUserDataUpdated() { _UpdateContent(); }
	private void _UpdateContent() {
		// Notices need max level 8 and an enabled notice manager, while the lottery needs level 7.
		// At level 7, the lottery therefore shows but notices stay hidden.
		_btnNotice.gameObject.SetActive(PlayerPrefsManager.MaxLevel >= 8 && Singleton<HNoticeManager>.Instance.isEnable);
		_imgNoticeTip.enabled = Singleton<HNoticeManager>.Instance.isTipEnable;
		
		_btnDailyVideo.gameObject.SetActive(Singleton<HAdShareStateManager>.Instance.IsDailyVideoEnable());
		_btnLottery.gameObject.SetActive(PlayerPrefsManager.MaxLevel >= 7);
		_UpdateRankButton();
		_imgLotteryTip.enabled = Singleton<HAdShareStateManager>.Instance.IsLotteryEnable();
	}
	
	private void _OnClickBtnDailyVideo()    { SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons); SingletonMono<PopupManager>.Instance.ShowHPopup("PopupDailyVideo"); }
	private void _OnClickBtnLottery()       { SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons); SingletonMono<PopupManager>.Instance.ShowPopupLuckyDraw(); }
	private void _OnClickRank()             { SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons); Singleton<HRankManager>.Instance.RankRequest(); }
}
