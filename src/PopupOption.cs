/*
 * Runs the settings panel. It toggles background music and sound effects, restores purchases, and
 * shows or hides an ID-verification button. The mute icons use slot 1 for muted and slot 0 for
 * unmuted, and they are reread from PlayerPrefsManager after each toggle, so they follow the
 * stored state. The verify button's visibility is recomputed each time the panel opens, and on
 * channel login this can happen asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupOption : Popup
{
	[SerializeField] private GameObject ButtonBGM;
	[SerializeField] private GameObject ButtonSound;
	[SerializeField] private Image ImageBGM;
	[SerializeField] private Image ImageSound;
	[SerializeField] private GameObject ButtonRestorePurchase;
	[SerializeField] private GameObject ButtonX;
	[SerializeField] private Sprite[] SpriteBGM = new Sprite[2];
	[SerializeField] private Sprite[] SpriteSound = new Sprite[2];
	[SerializeField] private PurchaserManager PurchaserManagerScript;
	[SerializeField] private GameObject _btnVerifyID;

	private void Start()
	{
		ImageBGM.sprite = PlayerPrefsManager.IsMuteBGM ? SpriteBGM[1] : SpriteBGM[0];
		ImageSound.sprite = PlayerPrefsManager.IsMuteSound ? SpriteSound[1] : SpriteSound[0];
		// The toggles react to press-down events, while restore and close react to clicks.
		AddDownEvent(ButtonBGM, OnDownEvent);
		AddDownEvent(ButtonSound, OnDownEvent);
		AddClickEvent(ButtonRestorePurchase, OnClickEvent);
		AddClickEvent(ButtonX, OnClickEvent);
	}

	public void ShowSetting()
	{
		MoveInScreen();
		// Each open increments counter slot 0; the BGM and sound toggles increment slots 1 and 2.
		TestMode.cheatActionCounters[0]++;

		_UpdateBtnVerifyID();
	}

	private void _UpdateBtnVerifyID()
	{
		// On channel login the button is hidden first. It reappears only if a player ID exists,
		// real_name_enable is above 0, and the asynchronous check reports the ID as unverified.
		if (Singleton<HLocalSwitchManager>.Instance.isChannelLogin) {
			_btnVerifyID.SetActive(false);
			if (!string.IsNullOrEmpty(PlayerPrefsManager.PlayerID) 
				&& Singleton<HOSManager>.Instance.GetOrDefault("real_name_enable", 0) > 0) {
				Singleton<HChannelVerifyManager>.Instance.CheckIsIDVerified((bool isIDVerified) => {
					_btnVerifyID.SetActive(!isIDVerified);
				});
			}
		}
		else {
			// Otherwise the button shows when verification is enabled locally and the "verify_id"
			// pref is still 0.
			_btnVerifyID.SetActive(Singleton<HLocalSwitchManager>.Instance.isVerifyIDEnable 
				&& PlayerPrefsExt.GetInt("verify_id", 0) == 0);
		}
	}

	private void OnDownEvent(GameObject gameObjectDown)
	{
		if (gameObjectDown.Equals(ButtonBGM))
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			// Passes the inverse of the stored flag, so each press flips it, and the next line
			// reads the flag back to pick the icon.
			SingletonMono<MusicManager>.Instance.SetBGMMute(!PlayerPrefsManager.IsMuteBGM, true);
			ImageBGM.sprite = PlayerPrefsManager.IsMuteBGM ? SpriteBGM[1] : SpriteBGM[0];
			TestMode.cheatActionCounters[1]++;
		}
		else if (gameObjectDown.Equals(ButtonSound))
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			SingletonMono<MusicManager>.Instance.SetSoundMute(!PlayerPrefsManager.IsMuteSound, true);
			ImageSound.sprite = PlayerPrefsManager.IsMuteSound ? SpriteSound[1] : SpriteSound[0];
			TestMode.cheatActionCounters[2]++;
		}
	}

	private void OnClickEvent(GameObject gameObjectClick)
	{
		if (gameObjectClick.Equals(ButtonRestorePurchase))
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			PurchaserManagerScript.Prironor_RestorePurchase();
		}
		else if (gameObjectClick.Equals(ButtonX))
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			MoveOutScreen();
		}
	}

	public void OnClickBtnVerifyID()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		// Channel logins go through HChannelVerifyManager; otherwise the PopupVerifyID HPopup
		// opens. Either way the settings panel then closes.
		if (Singleton<HLocalSwitchManager>.Instance.isChannelLogin) {
			Singleton<HChannelVerifyManager>.Instance.ShowVerifyID();
		}
		else {
			SingletonMono<PopupManager>.Instance.ShowHPopup("PopupVerifyID", null);
		}
		MoveOutScreen();
	}
}
