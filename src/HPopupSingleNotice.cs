/*
 * Single-text notice popup. Show slides it in and fills the text from the localization key
 * notice_0, and the close handler plays the button sound and slides it out.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPopupSingleNotice : HPopup {
    public const string NAME = "PopupSingleNotice";
    [SerializeField] private Text _txtContent;

    public override void Show(object data)
    {
        base.Show(data);
        MoveInScreen();
        _txtContent.text = HLocalizationManager.Localize("notice_0");
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }
}
