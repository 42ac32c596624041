/*
 * Shows an identity check popup. The player enters a name and card number, which are checked
 * locally and then sent to SDKUnityCore.VerifyID. An "OK" status stores verify_id = 1 and closes
 * the popup. The optional Data passed to Show decides, through limitType, whether the close button
 * appears.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupVerifyID : HPopup {

    public class Data
    {
        public System.Action callback;
        public int openType;
        public string limitType;
    }

    private Data _data;

    public const string NAME = "PopupVerifyID";
    [SerializeField]
    private InputField _txtName;
    [SerializeField]
    private InputField _txtCard;

    [SerializeField]
    private GameObject _ButtonXObj;

    /// <summary>
    /// "1" hides the close button. Without data it defaults to "2", which keeps the button visible.
    /// </summary>
    private string isShowBtnClose = "2";

    public override void Show(object data)
    {
        _data = data as Data;
		if (_data == null) {
			isShowBtnClose = "2";
		} else {
            Debug.LogError("Goto Verify panel Show data== " + _data.limitType);
			isShowBtnClose = _data.limitType;
		}
        MoveInScreen();
        _txtName.text = string.Empty;
        _txtCard.text = string.Empty;
		// Any value other than "1", null included, shows the close button.
		_ButtonXObj.gameObject.SetActive (isShowBtnClose != "1");
		
    }

    public void OnClickBtnSubmit()
    {
        // Local check: the name must be non-empty and the card text at least 15 characters.
        // Otherwise an error tip shows and the SDK is not called.
        if (string.IsNullOrEmpty(_txtName.text) ||
            _txtCard.text.Length < 15)
        {
            PopupFloatingTips.ShowTips(
				HLocalizationManager.Localize("verify_id_error"));
            return;
        }

        SDKUnityCore.instance.VerifyID(data => {
			// Any status other than "OK" shows the same error tip as the local check, and the
			// popup stays open.
			if (data["STATUS"].ToString() == "OK")
			{
                // Save right after the set, so the flag is written out before the popup closes.
                PlayerPrefsExt.SetInt("verify_id", 1);
                PlayerPrefsExt.Save();

				PopupFloatingTips.ShowTips(
					HLocalizationManager.Localize("verify_id_ok"));
				if (_data != null && _data.callback != null && _data.openType == 1)
				{
				}
                MoveOutScreen();
			}
			else
			{
				PopupFloatingTips.ShowTips(
					HLocalizationManager.Localize("verify_id_error"));
			}
		}, _txtName.text, _txtCard.text);
    }

    /// <summary>
    /// Closing only slides the popup out; verify_id is left unchanged.
    /// </summary>
    public void OnClickBtnClose()
    {
        if (_data != null && _data.callback != null && _data.openType == 1)
        {
        }
        MoveOutScreen();
    }
}
