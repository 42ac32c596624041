/*
 * Drives the daily video heart reward button. Every second, and whenever the apartment or ad-share
 * state changes, _UpdateContent reads HAdShareStateManager and puts the button into one of three
 * states. A click opens the reward popup only if the reward is still available.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyVideoHeartRewardButton : MonoBehaviour
{
	[SerializeField]
	private Button _btnWatch;

	[SerializeField]
	private Text _txtName;

	[SerializeField]
	private Material _matGrey;

	private float _time;

	private void Start()
	{
		this._btnWatch.onClick.AddListener(new UnityEngine.Events.UnityAction(this._OnClick));
		// These handlers are added here and removed in OnDestroy.
		Singleton<HApartmentManager>.Instance.onStateUpdated += this.Instance_onStateUpdated;
		Singleton<HAdShareStateManager>.Instance.onAdShareStateUpdated += this.Instance_onAdShareStateUpdated;
		this._UpdateContent();
	}

	private void OnDestroy()
	{
		Singleton<HApartmentManager>.Instance.onStateUpdated -= this.Instance_onStateUpdated;
		Singleton<HAdShareStateManager>.Instance.onAdShareStateUpdated -= this.Instance_onAdShareStateUpdated;
	}

	private bool _IsEnable()
	{
		return Singleton<HApartmentManager>.Instance.furnituresState.Count < Singleton<HApartmentManager>.Instance.furnitures.Length && Singleton<HApartmentManager>.Instance.furnituresState.Exists((HFurnitureStateItem it) => it.catId > 0);
	}

	private void Instance_onAdShareStateUpdated()
	{
		this._UpdateContent();
	}

	private void Instance_onStateUpdated()
	{
		this._UpdateContent();
	}

	private void Update()
	{
		// Accumulates frame time and refreshes once per second; subtracting 1 instead of zeroing
		// keeps the leftover fraction, so ticks do not drift.
		this._time += Time.deltaTime;
		if (this._time < 1f)
		{
			return;
		}
		this._time -= 1f;
		this._UpdateContent();
	}

	private void _UpdateContent()
	{
		// States are checked in order: reward available, cooling down with uses left for the day,
		// or daily limit reached.
		if (Singleton<HAdShareStateManager>.Instance.IsDailyVideoHeartRewardEnable())
		{
			this._btnWatch.targetGraphic.material = null;
			this._btnWatch.interactable = true;
			this._txtName.text = HLocalizationManager.Localize("icon_name_txt_receive_heart");
		}
		else if (Singleton<HAdShareStateManager>.Instance.GetCountDailyVideoHeartReward() < HAdShareStateManager.DAILY_VIDEO_HEART_REWARD_COUNT)
		{
			this._btnWatch.targetGraphic.material = this._matGrey;
			this._btnWatch.interactable = false;
			int cooldownSeconds = 5;
			DateTime now = Singleton<UnbiasedTime>.Instance.Now();
			// Ready time is the stored last-reward time plus cooldownSeconds; for a reward taken
			// at 12:00:00 and now 12:00:02, the label gets 3 seconds.
			DateTime readyTime = DateTimeUtil.ToDateTime(Singleton<HAdShareStateManager>.Instance.state.timeDailyVideoHeartReward).AddSeconds((double)cooldownSeconds);
			this._txtName.text = SystemTools.TimeStringNoHour((int)(readyTime - now).TotalSeconds);
		}
		else
		{
			this._btnWatch.targetGraphic.material = this._matGrey;
			this._btnWatch.interactable = false;
			this._txtName.text = HLocalizationManager.Localize("pls_tomorrow_come_back");
		}
	}

	private void _OnClick()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		// Checked again because the label and interactable state can be up to a second old.
		if (Singleton<HAdShareStateManager>.Instance.IsDailyVideoHeartRewardEnable())
		{
			SingletonMono<PopupManager>.Instance.ShowHPopup("PopupDailyVideoHeartReward", null);
		}
	}
}
