/*
 * Popup that slides into view when shown and slides out, with a button sound, when OK is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPopupToBeContinue : HPopup
{
	public const string NAME = "PopupToBeContinue";

	public override void Show(object data)
	{
		base.Show(data);
		this.MoveInScreen();
	}

	public void OnClickBtnOK()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		this.MoveOutScreen();
	}
}
