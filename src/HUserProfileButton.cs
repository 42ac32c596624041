/*
 * A profile button that shows level, nickname, avatar and medal title and opens the profile popup.
 * It refreshes whenever user data, the profile or achievement state reports an update.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUserProfileButton : MonoBehaviour
{
	[SerializeField]
	private Text _txtNickName;
	[SerializeField]
	private Image _imgAvatar;
	[SerializeField]
	private Text _txtMedal;
    [SerializeField]
    private Text _txtLevel;
    [SerializeField]
    private Button _btnProfile;
	
    void Start()
    {
        _btnProfile.onClick.AddListener(_OnClickBtnProfile);
		// These handlers are added in Start and removed in OnDestroy, so the events do not keep a
		// reference to this component.
		PlayerPrefsManager.onUserDataUpdated += _UpdateContent;
        Singleton<HUserProfileManager>.Instance.onProfileUpdated += _UpdateContent;
        Singleton<HAchievementManager>.Instance.onStateUpdated += _UpdateContent;
		// The events report only later changes, so the content is filled once here.
		_UpdateContent();
    }

    void OnDestroy()
    {
        PlayerPrefsManager.onUserDataUpdated -= _UpdateContent;
        Singleton<HUserProfileManager>.Instance.onProfileUpdated -= _UpdateContent;
        Singleton<HAchievementManager>.Instance.onStateUpdated -= _UpdateContent;
    }

	private void _OnClickBtnProfile()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.ShowHPopup(HPopupUserProfile.NAME);
	}

	private void _UpdateContent()
	{
        // The level number is wrapped in a rich-text colour tag so only the digits take that
        // colour.
        _txtLevel.text = "Lv.<color=#F8E75BFF>" + PlayerPrefsManager.Level + "</color>";
        _txtNickName.text = Singleton<HUserProfileManager>.Instance.profile.nickName;
		_imgAvatar.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(Singleton<HUserProfileManager>.Instance.profile.avatar);
		// When no title achievement exists, the localized practice title is shown.
		var title = Singleton<HAchievementManager>.Instance.GetTitleAchivement();
		if (title != null) {
			_txtMedal.text = title.titleName;
		}
		else{
            _txtMedal.text = HLocalizationManager.Localize("title_cat_practice");
		}
	}
}
