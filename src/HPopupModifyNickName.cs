/*
 * A popup for changing the player's nickname. Show fills the input with the current nickname. OK
 * shows a localized tip if the input is empty or unchanged, and otherwise asks the profile manager
 * to rename, closing only after a reported success.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPopupModifyNickName : HPopup
{
    public const string NAME = "PopupModifyNickName";

    [SerializeField]
    private InputField _txtNickName;
    [SerializeField]
    private Button _btnOK;
    [SerializeField]
    private Button _btnClose;

    public void Start()
    {
        _btnOK.onClick.AddListener(_OnClickBtnOK);
        _btnClose.onClick.AddListener(_OnClickBtnClose);
    }

    private void _OnClickBtnOK()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        if (string.IsNullOrEmpty(_txtNickName.text)) {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("txt_nickname_empty"));
        }
        else if (_txtNickName.text == Singleton<HUserProfileManager>.Instance.profile.nickName) {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("txt_nickname_same"));
        }
        else{
            Singleton<HUserProfileManager>.Instance.ModifyNickName(_txtNickName.text,
                (isSuccess) => {
                    // IsShow is checked so that a success reported after the close button was used
                    // does not move the popup out a second time.
                    if (isSuccess && IsShow) {
                        MoveOutScreen();
                    }
                }
            );
        }
    }

    private void _OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }

    public override void Show(object data)
    {
		MoveInScreen();
        _UpdateContent();
    }

    private void _UpdateContent()
    {
        _txtNickName.text = Singleton<HUserProfileManager>.Instance.profile.nickName;
    }
}
