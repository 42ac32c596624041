/*
 * Shows or hides the direct heart button and keeps its look current. Visibility follows _IsEnable
 * and is rechecked on each apartment state change. The look is refreshed every second from Update
 * and on each ad-share state change, choosing among a receive state, a two-minute countdown and a
 * come-back-tomorrow state. A click opens the floating reward popup with the DirectHeart type only
 * while the reward is available.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DirectHeartButton : MonoBehaviour
{
	[SerializeField]
	private Button _btnDirectHeart;

	[SerializeField]
	private Image _imgDirectHeart;

	[SerializeField]
	private Text _txtContent;

	[SerializeField]
	private GameObject _conContent;

	[SerializeField]
	private Image _imgReceive;

	[SerializeField]
	private Image _imgTomorrow;

	[SerializeField]
	private Material _matGrey;

	private float _time;

	private void Start()
	{
		this._btnDirectHeart.onClick.AddListener(new UnityEngine.Events.UnityAction(this._OnClick));
		Singleton<HApartmentManager>.Instance.onStateUpdated += this.Instance_onStateUpdated;
		Singleton<HAdShareStateManager>.Instance.onAdShareStateUpdated += this.Instance_onAdShareStateUpdated;
		// Handlers are registered before the object may be deactivated here, so a later apartment
		// state change can turn it back on. Start does not refresh the content; that first happens
		// on an ad-share event or the first one-second tick.
		base.gameObject.SetActive(this._IsEnable());
	}

	private void OnDestroy()
	{
		Singleton<HApartmentManager>.Instance.onStateUpdated -= this.Instance_onStateUpdated;
		Singleton<HAdShareStateManager>.Instance.onAdShareStateUpdated -= this.Instance_onAdShareStateUpdated;
	}

	/// <summary>
	/// True only when fewer furniture states exist than furniture entries and at least one existing
	/// state has a catId above 0.
	/// </summary>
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
		base.gameObject.SetActive(this._IsEnable());
	}

	private void Update()
	{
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
		if (Singleton<HAdShareStateManager>.Instance.IsDirectHeartEnable())
		{
			this._imgDirectHeart.material = null;
			this._btnDirectHeart.interactable = true;
			this._conContent.SetActive(false);
			this._imgReceive.enabled = true;
			this._imgTomorrow.enabled = false;
		}
		else if (Singleton<HAdShareStateManager>.Instance.state.countDirectHeart < HAdShareStateManager.DIRECT_HEART_DAILY_COUNT)
		{
			this._imgDirectHeart.material = this._matGrey;
			this._btnDirectHeart.interactable = false;
			DateTime now = Singleton<UnbiasedTime>.Instance.Now();
			DateTime readyTime = DateTimeUtil.ToDateTime(Singleton<HAdShareStateManager>.Instance.state.timeDirectHeart).AddMinutes(2.0);
			this._txtContent.text = SystemTools.TimeStringNoHour((int)(readyTime - now).TotalSeconds);
			this._conContent.SetActive(true);
			this._imgReceive.enabled = false;
			this._imgTomorrow.enabled = false;
		}
		else
		{
			this._imgDirectHeart.material = this._matGrey;
			this._btnDirectHeart.interactable = false;
			this._txtContent.text = HLocalizationManager.Localize("pls_tomorrow_come_back");
			this._conContent.SetActive(false);
			this._imgReceive.enabled = false;
			this._imgTomorrow.enabled = true;
		}
	}

	private void _OnClick()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		if (Singleton<HAdShareStateManager>.Instance.IsDirectHeartEnable())
		{
			SingletonMono<PopupManager>.Instance.ShowHPopup("PopupFloatingReward", HFloatingManager.Type.DirectHeart);
		}
	}
}
