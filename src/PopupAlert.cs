/*
 * Shows a generic alert with a message and up to two buttons, configured by Show from a
 * PopupAlert.Data object. Each click plays the button sound and slides the popup out, then invokes
 * the matching Yes or No callback if one was set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupAlert : HPopup
{
	public const string NAME = "PopupAlert";

	public const string ALERT_ACC_ALL_SUCCESS = "PopupAlertAccAllSuccess";

	public const string ALERT_CLOSE_NAME = "PopupAlertClose";

	public const string ALERT_CONDUCT_NAME = "PopupAlertConduct";

	public const string ALERT_SHOPMASTER_NAME = "PopupAlertShopMaster";

	public const string ALERT_NOTOPEN_NAME = "PopupAlertNotOpen";

	[SerializeField]
	private Text _txtContent;

	[SerializeField]
	private Text _txtYes;

	[SerializeField]
	private Text _txtNo;

	[SerializeField]
	private GameObject _btnYes;

	[SerializeField]
	private GameObject _btnNo;

	private Data _data;

	public void OnClickBtnNo()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		MoveOutScreen();
		if (_data != null && _data.onNoCallback != null)
		{
			_data.onNoCallback();
		}
	}

	public void OnClickBtnYes()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		MoveOutScreen();
		if (_data != null && _data.onYesCallback != null)
		{
			_data.onYesCallback();
		}
	}

	public override void Show(object data)
	{
		// Show requires a PopupAlert.Data argument, because _data is read below without a null
		// check.
		_data = (data as Data);
		MoveInScreen();
		_txtContent.text = _data.content;
		// A null or empty label hides its button, so passing only labelYes gives a single-button
		// alert.
		if (string.IsNullOrEmpty(_data.labelYes))
		{
			_btnYes.SetActive(false);
		}
		else
		{
			_txtYes.text = _data.labelYes;
			_btnYes.SetActive(true);
		}
		if (string.IsNullOrEmpty(_data.labelNo))
		{
			_btnNo.SetActive(false);
		}
		else
		{
			_txtNo.text = _data.labelNo;
			_btnNo.SetActive(true);
		}
	}

	public class Data
	{
		public string content;

		public string labelYes;

		public string labelNo;

		public Action onYesCallback;

		public Action onNoCallback;
	}
}
