/*
 * Shows a reward popup that can be doubled by watching a video ad or by sharing. Show fills the
 * title, reward text, icon and video label from Data and logs the ad display. A completed ad, or
 * returning to the app after a share, closes the popup with doubled set to true. The close button
 * closes it with false.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupDoubleReward : HPopup
{
	public override void Show(object data)
	{
		MoveInScreen();
		_isShareAction = false;
		_data = (data as Data);
		// An empty title switches from the text title to the title image.
		if (string.IsNullOrEmpty(_data.title))
		{
			_txtTitle.enabled = false;
			_imgTitle.enabled = true;
		}
		else
		{
			_txtTitle.enabled = true;
			_imgTitle.enabled = false;
			_txtTitle.text = _data.title;
		}
		_txtReward.text = _data.content;
		if (_data.icon != null)
		{
			_imgReward.sprite = _data.icon;
		}
		else
		{
			// A null icon falls back to the coin sprite _spCoin.
			_imgReward.sprite = _spCoin;
		}
		_txtVideo.text = _data.txtVideo;
		// The share button appears only when sharing is enabled and Data names a share picture.
		_btnShare.gameObject.SetActive(Singleton<HSwitchManager>.Instance.isShareEnable && !string.IsNullOrEmpty(_data.sharePicture));
		TrackUtil.CustomEvent("AD_display", AD_BLOCKID_INDEX.ConvertToDlogParam(_data.adIndex).ToString(), string.Empty, string.Empty);
	}

	public void OnClickBtnVideo()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		if (_data != null)
		{
			PrironorAdController.GetInstance().CheckAndShowVideoAd(_data.adIndex, delegate
			{
				_ClosePopup(true);
			}, null, 0, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
		}
	}

	public void OnClickBtnShare()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		if (_data != null)
		{
			_isShareAction = true;
			HCanvasShare.Show(HCanvasShare.Type.Common, 0, _data.shareDlogParam, null, null);
		}
	}

	/// <summary>
	/// Closes as doubled when the app resumes after a share, once _isShareAction is set; the share
	/// button sets it.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		// Clearing the flag after closing stops later resumes from closing the popup again.
		if (!pause && _isShareAction)
		{
			_ClosePopup(true);
			_isShareAction = false;
		}
	}

	public void OnClickBtnClose()
	{
		_ClosePopup(false);
	}

	private void _ClosePopup(bool doubled)
	{
		MoveOutScreen();
		if (_data != null && _data.callback != null)
		{
			_data.callback(doubled);
			// Once the callback has run, _data is null, so the video and share buttons do nothing
			// until the next Show.
			_data = null;
		}
	}

	public const string NAME = "PopupDoubleReward";

	[SerializeField]
	private Text _txtTitle;

	[SerializeField]
	private Image _imgTitle;

	[SerializeField]
	private Image _imgReward;

	[SerializeField]
	private Text _txtReward;

	[SerializeField]
	private Button _btnShare;

	[SerializeField]
	private Button _btnVideo;

	[SerializeField]
	private Sprite _spCoin;

	[SerializeField]
	private Text _txtVideo;

	private Data _data;

	private bool _isShareAction;

	public class Data
	{
		public Action<bool> callback;

		public int adIndex;

		public string sharePicture;

		public string shareDlogParam;

		public string content;

		public Sprite icon;

		public string txtVideo;

		public string title;
	}
}
