/*
 * Lists daily tasks. Show asks HDailyTaskManager to CheckState, then hands each legal task type to
 * one DailyTaskElement and hides unused rows. The manager's onStateUpdated redraws the list while
 * it is shown. Tab groups swap to PopupDailySign or PopupOnlineTask after removing the banner ad,
 * and the tab tips follow the sign and online task managers.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupDailyTask : HPopup
{
	public const string NAME = "PopupDailyTask";

	[SerializeField]
	private DailyTaskElement[] _elements;

	[SerializeField]
	private GameObject _btnSevenDayGroup;

	[SerializeField]
	private GameObject _btnDailyTaskGroup;

	[SerializeField]
	private Image _imgSevendayTip;

	[SerializeField]
	private Image _imgDailyTaskTip;

    public Button _btnClose;
	private void Start()
	{
		// The handler redraws only while IsShow is true, so updates that arrive while hidden wait
		// for the next Show.
		HDailyTaskManager.Instance.onStateUpdated += Instance_onStateUpdated;
		
		EventTriggerListener.Get(_btnSevenDayGroup).onClick += _OnClickBtnSevenDayGroup;
		EventTriggerListener.Get(_btnDailyTaskGroup).onClick += _OnClickBtnDailyTaskGroup;
		_btnClose.onClick.AddListener(_OnClickBtnClose);
	}

	private void _OnClickBtnAchievementTag(GameObject go)
	{
		MoveOutScreen();

        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAchievementNew", null);
	}

	private void _OnClickBtnSevenDayGroup(GameObject go)
	{
		PrironorAdController.GetInstance().RemoveBannerAd();

		MoveOutScreen();

        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.ShowHPopup(PopupDailySign.NAME, null);
	}

	private void _OnClickBtnDailyTaskGroup(GameObject go)
	{
		PrironorAdController.GetInstance().RemoveBannerAd();

		MoveOutScreen();

        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupOnlineTask", null);
	}

	private void Instance_onStateUpdated()
	{
		if (IsShow)
		{
			_UpdateContent();
		}
	}

	public override void Show(object data)
	{
		MoveInScreen();

		// State is checked before drawing so the rows read current task states.
		HDailyTaskManager.Instance.CheckState();
		_UpdateContent();

		TrackUtil.CustomEvent("Carnival_enter", string.Empty, string.Empty, string.Empty);

		PrironorAdController.GetInstance().CheckAndShowBannerAd(0);
	}

	private void _UpdateContent()
	{
		// Elements and legal types are paired by index up to the shorter list; with 6 elements and
		// 4 types, elements 4 and 5 are hidden.
		int count = Mathf.Min(_elements.Length, HDailyTaskManager.Instance.legalTypes.Length);
		for (int i = 0; i < count; i++)
		{
			_elements[i].UpdateContent(HDailyTaskManager.Instance.legalTypes[i]);
		}

		for (int i = count; i < _elements.Length; i++)
		{
			// Rows that are given a type may still hide themselves in
			// DailyTaskElement.UpdateContent.
			_elements[i].gameObject.SetActive(false);
		}
		
		_imgSevendayTip.enabled = HDailySignManager.Instance.IsReceiveEnable();
		_imgDailyTaskTip.enabled = HDailyOnlineTaskManager.Instance.IsCantReward();
	}

	private void _OnClickBtnClose()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		MoveOutScreen();

		PrironorAdController.GetInstance().RemoveBannerAd();
	}
}
