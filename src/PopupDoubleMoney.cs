/*
 * Offers a double-money boost unlocked by a rewarded video ad, using the same layout as the
 * auto-combine popup. Show slides in and logs an ad display event. A DoIt click while
 * PlayerPrefsManager.DoubleMoneyTime is zero or less plays ad slot 1. When that ad completes, the
 * popup starts the boost, shows the 2X-money popup and closes. No failure callback is passed, so
 * nothing here closes the popup if the ad does not complete.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupDoubleMoney : Popup
{
	private void Start()
	{
		AddClickEvent(ButtonDoIt, OnClickEvent);
		AddClickEvent(ButtonClose, OnClickEvent);
	}

	public void ShowDoubleMoney()
	{
		MoveInScreen();
		TrackUtil.CustomEvent("AD_display", 3.ToString(), string.Empty, string.Empty);
	}

	private void OnClickEvent(GameObject gameObjectClick)
	{
		if (gameObjectClick.Equals(ButtonDoIt) && PlayerPrefsManager.DoubleMoneyTime <= 0)
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			PrironorAdController.GetInstance().CheckAndShowVideoAd(1, delegate
			{
				SingletonMono<GameSystem>.Instance.StartDoubleMoney();
				SingletonMono<PopupManager>.Instance.ShowPopup2XMoneyActive();
				MoveOutScreen();
			}, null, 0, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
		}
		else if (gameObjectClick.Equals(ButtonClose))
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			MoveOutScreen();
		}
	}

	public void SetTextRemainTime(int time)
	{
		// A non-positive time shows the full GameSystem.TIME_DOUBLE_MONEY duration instead of a
		// countdown.
		if (time > 0)
		{
			TextRemainTime.text = SystemTools.TimeString(time);
		}
		else
		{
			TextRemainTime.text = SystemTools.TimeString(GameSystem.TIME_DOUBLE_MONEY);
		}
	}

	public void SetSliderTime(float timeValue)
	{
		SliderTime.value = timeValue;
	}

	public void CheckButtonState(float time)
	{
		// While the boost runs, the light sits at y 275 and DoIt is disabled with sprite 1.
		// Otherwise the light is moved to x 10000, out of view, and DoIt is enabled with sprite 0.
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
}
