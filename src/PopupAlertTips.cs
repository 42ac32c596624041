/*
 * Shows a tip popup with an optional title and content from a Data object, and shows a banner ad
 * while it is up. Closing plays the button sound, runs the callback, slides the popup out and
 * removes the banner.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupAlertTips : HPopup
{
	public const string NAME = "PopupAlertTips";

	public const string NAME_INTRODUCT = "PopupAlertTipsIntroduct";

	public const string NAME_INTRODUCT_BPLANT_LEVEL = "PopupAlertTipsIntroduct_BPlantLevel";

	public const string NAME_INTRODUCT_BSHOP_LEVEL = "PopupAlertTipsIntroduct_BShopLevel";

	public const string NAME_INTRODUCT_CATBRINGUP = "PopupAlertTipsIntroduct_CatBringUp";

	public const string NAME_INTRODUCT_BPLANT = "PopupAlertTipsIntroduct_BPlant";

	[SerializeField]
	private Button _btnClose;

	[SerializeField]
	private Text _txtTitle;

	[SerializeField]
	private Text _txtContent;

	private Data _data;

	private void Start()
	{
		_btnClose.onClick.AddListener(_OnClickBtnClose);
	}

	private void _OnClickBtnClose()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		if (_data != null && _data.callback != null)
		{
			_data.callback();
			// Clearing _data after the call means a second close click does not run the callback
			// again.
			_data = null;
		}
		MoveOutScreen();
		PrironorAdController.GetInstance().RemoveBannerAd();
	}

	public override void Show(object data)
	{
		_data = (data as Data);
		// An empty title or content leaves the text from the previous display in place rather than
		// clearing it.
		if (_txtTitle != null && !string.IsNullOrEmpty(_data.title))
		{
			_txtTitle.text = _data.title;
		}
		if (_txtContent != null && !string.IsNullOrEmpty(_data.content))
		{
			_txtContent.text = _data.content;
		}
		MoveInScreen();
		PrironorAdController.GetInstance().CheckAndShowBannerAd(8, null, null);
	}

	public class Data
	{
		public string title;

		public string content;

		public Action callback;
	}
}
