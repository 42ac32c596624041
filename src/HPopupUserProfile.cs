/*
 * A popup showing the player's profile: avatar, nickname with level, ID, guild and medal. Show
 * moves it in and then refreshes everything from the managers. Each navigation button plays a
 * sound, opens another popup by name and moves this one out.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPopupUserProfile : HPopup
{
    public const string NAME = "PopupUserProfile";
	
	[SerializeField]
	private Image _imgAvatar;
	[SerializeField]
	private Text _txtNickName;
	[SerializeField]
	private Text _txtID;
	[SerializeField]
	private Text _txtGuildName;
	[SerializeField]
	private Text _txtMedal;
	[SerializeField]
	private Image _imgMedal;
    [SerializeField]
    private Button _btnModifyAvatar;
	[SerializeField]
	private Button _btnModifyNickName;
	[SerializeField]
	private Image _imgModifyNickName;
    [SerializeField]
    private Button _btnMedal;
    [SerializeField]
    private Button _btnClose;
    [SerializeField]
    private Button _btnSettings;

    void Start()
    {
        _btnModifyAvatar.onClick.AddListener(_OnClickBtnModifyAvatar);
        _btnModifyNickName.onClick.AddListener(_OnClickBtnModifyNickName);
        _btnMedal.onClick.AddListener(_OnClickBtnMedal);
        _btnClose.onClick.AddListener(_OnClickBtnClose);
        _btnSettings.onClick.AddListener(_OnClickBtnSettings);
    }
	
	private void _OnClickBtnSettings()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // The settings popup opens through its own PopupManager method rather than by popup name.
        SingletonMono<PopupManager>.Instance.ShowPopupOption();
		MoveOutScreen();
	}

	private void _OnClickBtnModifyNickName()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.ShowHPopup(HPopupModifyNickName.NAME);
		MoveOutScreen();
	}

    private void _OnClickBtnMedal()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupMedal");
        MoveOutScreen();
    }

	private void _OnClickBtnClose()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		MoveOutScreen();
	}

    private void _OnClickBtnModifyAvatar()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupModifyAvatar");
        MoveOutScreen();
    }
	
    public override void Show(object data)
    {
		MoveInScreen();
        _UpdateContent();
    }
	
    private void _UpdateContent()
    {
		_txtID.text = PlayerPrefsManager.PlayerID;
		// The level is appended to the nickname, so the label shows the nickname followed by "
		// Lv." and the level.
		_txtNickName.text = Singleton<HUserProfileManager>.Instance.profile.nickName + " Lv." + PlayerPrefsManager.Level;
		_imgAvatar.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(Singleton<HUserProfileManager>.Instance.profile.avatar);
		// The guild name is shown only when the state is HasGuild; in any other state the
		// localized "none" text is shown.
		_txtGuildName.text = Singleton<GuildManager>.Instance.MyGuildInfo.GuildState == enumGuildState.HasGuild ? Singleton<GuildManager>.Instance.MyGuildInfo.guild_name : HLocalizationManager.Localize("txt_none");
		// When there is no title achievement, the default practice medal text and sprite are shown
		// instead.
		var title = Singleton<HAchievementManager>.Instance.GetTitleAchivement();
		if (title != null) {
			_txtMedal.text = title.titleName;
			_imgMedal.sprite = AllOtherSprite.Instance.GetAchievementSprite(title.medalImg);
            // Medal sprites can differ in size, so the image is resized to the native size of each
            // assigned sprite.
            _imgMedal.SetNativeSize();
		}
		else{
			_txtMedal.text = HLocalizationManager.Localize("title_cat_practice");
			_imgMedal.sprite = AllOtherSprite.Instance.GetAchievementSprite("cat_practice");
            _imgMedal.SetNativeSize();
		}

        // Disabling only the Button component blocks clicks but keeps it visible; the medal button
        // works once MaxLevel is at least 3.
        _btnMedal.enabled = PlayerPrefsManager.MaxLevel >= 3;
        // Renaming is offered only while the nickname equals the localized default. Once it
        // differs, both the icon and the button are disabled.
        if (Singleton<HUserProfileManager>.Instance.profile.nickName == HLocalizationManager.Localize("nick_name_default")) {
            _imgModifyNickName.enabled = true;
            _btnModifyNickName.enabled = true;
        }
        else {
            _imgModifyNickName.enabled = false;
            _btnModifyNickName.enabled = false;
        }
    }
}
