/*
 * Shows coin and heart amounts formatted with SystemTools.ToUnitString, and the close button plays
 * the button sound and slides the popup out. Nothing is added to any balance here; this popup only
 * displays the amounts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupBackEarnDoubleTips : Popup
{
	private void Start()
	{
		AddClickEvent(ButtonClose, OnClickEvent);
	}

	public void ShowBackEarnTips(float earn, int heartEarn)
	{
		TextGet.text = SystemTools.ToUnitString(earn);
		_txtHeart.text = SystemTools.ToUnitString(heartEarn);
		MoveInScreen();
	}

	private void OnClickEvent(GameObject gameObjectClick)
	{
		if (gameObjectClick.Equals(ButtonClose))
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			MoveOutScreen();
		}
	}

	[SerializeField]
	private Text TextGet;

	[SerializeField]
	private GameObject ButtonClose;

	[SerializeField]
	private Text _txtHeart;
}
