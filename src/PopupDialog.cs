/*
 * Shows a one-action dialog with content text, an OK label and an optional icon with a count,
 * configured by Show from a Data object. OK and close both play the button sound and slide the
 * popup out. Each then reports the choice through one bool callback: true for OK, false for close.
 * btnOK exposes the OK button to other code.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupDialog : HPopup
{
	public Button btnOK
	{
		get
		{
			return _btnOK;
		}
	}

	public void OnClickBtnClose()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		MoveOutScreen();
		if (_data != null && _data.callback != null)
		{
			_data.callback(false);
		}
	}

	public void OnClickBtnOK()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		MoveOutScreen();
		if (_data != null && _data.callback != null)
		{
			_data.callback(true);
		}
	}

	public override void Show(object data)
	{
		_data = (data as Data);
		MoveInScreen();
		_txtContent.text = _data.content;
		_txtOK.text = _data.labelOK;
		// When showClose is false, the close button is hidden and OK is the only way to answer.
		_ButtonCloseObj.SetActive(_data.showClose);
		if (_data.showIcon)
		{
			_txtCount.text = _data.labelCount;
			_coinPriceObj.SetActive(true);
			_imgIcon.sprite = _data.icon;
			if (_isIconNativeSize)
			{
				_imgIcon.SetNativeSize();
			}
		}
		else
		{
			_coinPriceObj.SetActive(false);
		}
		// textAnchor and fontSize are set on every call, so the Data defaults of MiddleCenter and
		// 64 reset any earlier layout.
		_txtContent.alignment = _data.textAnchor;
		_txtContent.fontSize = _data.fontSize;
		// These lines run after the showIcon branch, so an empty labelCount or a null icon hides
		// just that part even when the icon block is shown.
		_txtCount.enabled = !string.IsNullOrEmpty(_data.labelCount);
		_imgIcon.enabled = (_data.icon != null);
	}

	[SerializeField]
	private Text _txtContent;

	[SerializeField]
	private Text _txtCount;

	[SerializeField]
	private Text _txtOK;

	[SerializeField]
	private Image _imgIcon;

	[SerializeField]
	private Button _btnOK;

	[SerializeField]
	private GameObject _coinPriceObj;

	[SerializeField]
	private GameObject _ButtonCloseObj;

	public const string NAME = "PopupDialog";

	private Data _data;

	[SerializeField]
	private bool _isIconNativeSize = true;

	public class Data
	{
		public System.Action<bool> callback;

		public string content;

		public string labelCount;

		public string labelOK;

		public Sprite icon;

		public bool showIcon = true;

		public bool showClose = true;

		public TextAnchor textAnchor = TextAnchor.MiddleCenter;

		public int fontSize = 64;
	}
}
