/*
 * Offers an auto-combine boost that is unlocked by watching a rewarded video ad. Show slides the
 * popup in and logs an ad display event. A DoIt click while PlayerPrefsManager.AutoCombineTime is
 * zero or less plays ad slot 10. When that ad completes, the popup starts auto-combine, shows a
 * start tip and closes. SetTextRemainTime, SetSliderTime and CheckButtonState are public setters
 * for the countdown display, driven by callers.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupAutoCombine : Popup
{
	private void Start()
	{
		AddClickEvent(ButtonDoIt, OnClickEvent);
		AddClickEvent(ButtonClose, OnClickEvent);
	}

	private void AdScanOverBack()
	{
		conGatherHand.SetActive(false);
	}

	private void IsShowGuildByShowUI()
	{
		conGatherHand.SetActive(false);
	}

	public void Show()
	{
		MoveInScreen();
		TrackUtil.CustomEvent("AD_display", 11.ToString(), string.Empty, string.Empty);
		IsShowGuildByShowUI();
	}

	private void OnClickEvent(GameObject gameObjectClick)
	{
		// A DoIt click while the boost is still running falls through to the Close check, which
		// does not match, so the click does nothing.
		if (gameObjectClick.Equals(ButtonDoIt) && PlayerPrefsManager.AutoCombineTime <= 0)
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			PrironorAdController.GetInstance().CheckAndShowVideoAd(10, delegate
			{
				AdScanOverBack();
				SingletonMono<GameSystem>.Instance.StartAutoCombine();
				SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlertTips", new PopupAlertTips.Data
				{
					content = HLocalizationManager.Localize("cat_autocombine_start_tip")
				});
				MoveOutScreen();
			}, delegate
			{
				AdScanOverBack();
			}, 0, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
		}
		else if (gameObjectClick.Equals(ButtonClose))
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			MoveOutScreen();
		}
	}

	public void SetTextRemainTime(int time)
	{
		// A zero or negative time shows the full GameSystem.TIME_AUTO_COMBINE duration instead of
		// a countdown.
		if (time > 0)
		{
			TextRemainTime.text = SystemTools.TimeString(time);
		}
		else
		{
			TextRemainTime.text = SystemTools.TimeString(GameSystem.TIME_AUTO_COMBINE);
		}
	}

	public void SetSliderTime(float timeValue)
	{
		SliderTime.value = timeValue;
	}

	public void CheckButtonState(float time)
	{
		// SpriteButtonDoIt needs at least two entries: index 1 for the running state and index 0
		// for the idle state. Moving the light to x 10000 takes it out of view without
		// deactivating it.
		if (time > 0f)
		{
			RectTransformLight.anchoredPosition = Vector2.up * 275f;
			ImageButtonDoIt.sprite = SpriteButtonDoIt[1];
			ButtonDoItScript.enabled = false;
		}
		else
		{
			RectTransformLight.anchoredPosition = Vector2.right * 10000f;
			ImageButtonDoIt.sprite = SpriteButtonDoIt[0];
			ButtonDoItScript.enabled = true;
		}
	}

	[SerializeField]
	private GameObject ButtonDoIt;

	[SerializeField]
	private GameObject ButtonClose;

	[SerializeField]
	private Image ImageButtonDoIt;

	[SerializeField]
	private Sprite[] SpriteButtonDoIt;

	[SerializeField]
	private Button ButtonDoItScript;

	[SerializeField]
	private Text TextRemainTime;

	[SerializeField]
	private Slider SliderTime;

	[SerializeField]
	private RectTransform RectTransformLight;

	public GameObject conGatherHand;
}
