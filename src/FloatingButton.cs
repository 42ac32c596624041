/*
 * Slides a button across the canvas on a timer. After a 60 second wait, if _IsEnable allows it,
 * the button moves horizontally for 8 seconds and is then reset. Clicking resets it and opens the
 * floating reward popup for its _type.
 */
using System;
using UnityEngine;

public class FloatingButton : MonoBehaviour
{
	private const float WAIT_TIME = 60f;

	private const float FLOAT_TIME = 8f;

	private float _time;

	private bool _isFloating;

	private RectTransform _trans;

	private Vector2 _position;

	private Canvas _canvas;

	private RectTransform _transCanvas;

	[SerializeField]
	private HFloatingManager.Type _type;

	private void Start()
	{
		this._time = 0f;
		this._trans = (base.transform as RectTransform);
		this._position = this._trans.anchoredPosition;
		this._canvas = base.GetComponentInParent<Canvas>();
		this._transCanvas = (this._canvas.transform as RectTransform);
		EventTriggerListener.Get(base.gameObject).onClick += new EventTriggerListener.VoidDelegate(this._OnClick);
	}

	private void _OnClick(GameObject go)
	{
		this._InitPosition();
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupFloatingReward", this._type);
	}

	private void Update()
	{
		this._time += Time.deltaTime;
		// 68 is the 60 second wait plus the 8 second float, so passing it ends a pass and restarts
		// the wait.
		if (this._time > 68f)
		{
			this._InitPosition();
		}
		else if (this._isFloating)
		{
			this._DoFloating();
		}
		else if (this._time > 60f)
		{
			if (this._IsEnable())
			{
				this._isFloating = true;
				this._DoFloating();
			}
			else
			{
				// When not enabled the timer restarts, so the next check comes another 60 seconds
				// later.
				this._InitPosition();
			}
		}
	}

	private void _DoFloating()
	{
		// Travel is canvas width plus button width plus 10. For a 1080 wide canvas and a 200 wide
		// button, x goes from -645 to 645 and reaches 0 at 64 seconds.
		float travelWidth = this._transCanvas.sizeDelta.x + this._trans.sizeDelta.x + 10f;
		this._position.x = Mathf.Lerp(-travelWidth / 2f, travelWidth / 2f, (this._time - 60f) / 8f);
		this._trans.anchoredPosition = this._position;
	}

	private void _InitPosition()
	{
		this._time = 0f;
		this._isFloating = false;
		float travelWidth = this._transCanvas.sizeDelta.x + this._trans.sizeDelta.x + 10f;
		this._position.x = -travelWidth / 2f;
		this._trans.anchoredPosition = this._position;
	}

	private bool _IsEnable()
	{
		bool isEnable = PrironorAdController.GetInstance().IsVideoAdReady(8) && !SingletonMono<PopupManager>.Instance.HasOtherPageShow() && PlayerPrefsManager.MaxLevel >= 10;
		if (this._type == HFloatingManager.Type.DirectHeartFloat || this._type == HFloatingManager.Type.DirectHeart)
		{
			isEnable &= Singleton<HApartmentManager>.Instance.furnituresState.Exists((HFurnitureStateItem it) => it.catId > 0);
		}
		return isEnable;
	}
}
