/*
 * Shows one plant slot of the apartment: a flowerpot image and a plant image tied to slot index
 * _pos, both made clickable in Awake. The slot redraws when the plant manager raises its
 * state-updated event or when UpdateContent is called. A sown slot (state above 0) shows the plant
 * and enables the component, so Update refreshes the growth sprite once per second. An empty slot
 * hides the plant, disables the component and pulses the pot while any slot is sowable. Clicks
 * open the PopupAccMaturePlant popup, collect hearts and fly them to the home UI, or open the
 * PopupSowPlant popup for an empty pot.
 */
using DG.Tweening;
using Game.UI.Utility;
using UnityEngine;
using UnityEngine.UI;

public class HApartmentPlant : MonoBehaviour
{
	#region Fields
    [SerializeField]
    private Image _imgFlowerpot;
    [SerializeField]
    private Image _imgPlant;
    [SerializeField]
    private int _pos;

    /// <summary>
    /// Accumulates frame time so Update redraws the sprite only about once per second.
    /// </summary>
    private float _time;
    /// <summary>
    /// The looping brightness tween. While it is non-null the pulse is already running, which stops
    /// _ShowBrightness from building a second material and tween.
    /// </summary>
    private Sequence _sequence;
    #endregion

    #region Public method
    #endregion

    #region Protected Method
    #endregion

    #region Delegate
    #endregion

    #region Private Method
    void Awake()
    {
        _RegisterOnClickEvent(_imgPlant, _OnClickPlant);
        _RegisterOnClickEvent(_imgFlowerpot, _OnClickFlowerpot);
        // Subscribed here and removed in OnDestroy, so updates reach this object only while it
        // exists.
        Singleton<HPlantManager>.Instance.onStateUpdated += Instance_onStateUpdated;
    }

    void OnDestroy()
    {
        Singleton<HPlantManager>.Instance.onStateUpdated -= Instance_onStateUpdated;
    }

    private void Instance_onStateUpdated()
    {
        _UpdateContent();
    }

    /// <summary>
    /// Reuses a Button already on the image or adds one with no transition, so pressing does not
    /// change the image's look. raycastTarget is set so the image can receive the click at all.
    /// </summary>
    private void _RegisterOnClickEvent(Image img, UnityEngine.Events.UnityAction listener)
    {
        var button = img.GetComponent<Button>();
        if(button == null)
        {
            button = img.gameObject.AddComponent<Button>();
            button.transition = Selectable.Transition.None;
        }
        button.onClick.AddListener(listener);
        img.raycastTarget = true;
    }

    public void UpdateContent()
    {
        _UpdateContent();
    }

    private void _UpdateContent()
    {
        var posState = Singleton<HPlantManager>.Instance.GetPosPlantState(_pos);

        // A missing entry and state 0 are both treated as an empty pot.
        if (posState != null && posState.state > 0)
        {
            _imgPlant.enabled = true;
            _UpdatePlant();
            // Enabling the component turns on the per-second refresh in Update; disabling it in
            // the other branch stops that refresh.
            enabled = true;
            _HideBrightness(_imgFlowerpot);
		}
		else
		{
			_imgPlant.enabled = false;
			enabled = false;

            // Checks every entry in the manager's list, not only this slot's, so the pot pulses
            // whenever any entry has state 0.
            var sowableList = Singleton<HPlantManager>.Instance.plantStates;
            sowableList = sowableList.FindAll(it => it.state == 0);
            if (sowableList.Count > 0)
            {
                _ShowBrightness(_imgFlowerpot);
            }
            else
            {
                _HideBrightness(_imgFlowerpot);
            }
		}
    }

    private void _ShowBrightness(Image component)
    {
        if(component == null)
        {
            return;
        }

        if(_sequence == null)
        {
            // Copies the shared material so that animating _Brightness changes only this image.
            component.material = new Material(HApartmentSceneGroup.instance.bscMaterial);
            component.material.SetFloat("_Brightness", 1.2f);

            // A 2-second cycle: brightness goes 1.2 to 0.8 over 1 second, then back to 1.2 over 1
            // second, and -1 repeats it forever.
            _sequence = DOTween.Sequence();
            _sequence.Append(component.material.DOFloat(0.8f, "_Brightness", 1f).SetEase(Ease.Linear));
            _sequence.Append(component.material.DOFloat(1.2f, "_Brightness", 1f).SetEase(Ease.Linear));
            _sequence.SetLoops(-1);
        }
    }

    private void _HideBrightness(Image component)
    {
        if (component == null)
        {
            return;
        }

        // Clearing the material returns the image to its default look; the tween is killed so it
        // stops writing to the dropped material, and nulling it lets a later show start a fresh
        // pulse.
        component.material = null;
        if(_sequence != null)
        {
            _sequence.Kill();
            _sequence = null;
        }
    }

    private void _UpdatePlant()
    {
        var posState = Singleton<HPlantManager>.Instance.GetPosPlantState(_pos);

        if (posState != null)
        {
            var plantData = Singleton<HPlantManager>.Instance.GetPlantData(posState.id);
            int nowDate = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            // videoBuff counts as extra elapsed time. For example, sowTime 100, now 160 and
            // videoBuff 30 give elapsed 90.
            int elapsed = nowDate - posState.sowTime + posState.videoBuff;
            int stepIndex = 0;
            // While growing, the step is elapsed / growStepDuration, capped at growStepCount - 1
            // until the first duration is reached, then growStepCount. With growStepDuration 60
            // and growStepCount 4, elapsed 150 gives min(2, 3) = 2.
            if (posState.state == 1)
            {
                if (elapsed >= Singleton<HPlantManager>.Instance.GetFirstPlantDuration(plantData))
                {
                    stepIndex = plantData.growStepCount;
                }
                else
                {
                    stepIndex = Mathf.Min(elapsed / plantData.growStepDuration, plantData.growStepCount - 1);
                }
            }
            else
            {
                // Any other state stays on the second-to-last step until heartDuration has passed,
                // then shows the last step.
                if (elapsed >= plantData.heartDuration)
                {
                    stepIndex = plantData.growStepCount;
                }
                else
                {
                    stepIndex = plantData.growStepCount - 1;
                }
            }
			_imgPlant.sprite = AllOtherSprite.Instance.GetFurniturePhotoSprite("plant_" + posState.id + "_" + stepIndex);
        }
    }

    private void Update()
    {
        _time += Time.deltaTime;
        if (_time < 1f)
        {
            return;
        }
        // Subtracting 1 instead of zeroing keeps the leftover, so a 1.3-second frame leaves 0.3
        // toward the next tick.
        _time -= 1f;
        _UpdatePlant();
    }

    private void _OnClickFlowerpot()
    {
        var posState = Singleton<HPlantManager>.Instance.GetPosPlantState(_pos);

        // A sown pot behaves exactly like a click on the plant.
        if(posState != null && posState.state > 0)
        {
            _OnClickPlant();
        }
		else
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			SingletonMono<PopupManager>.Instance.ShowHPopup("PopupSowPlant", _pos);
		}
    }

    private void _OnClickPlant()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        var posStates = Singleton<HPlantManager>.Instance.plantStates;
        var posState = posStates.Find(it => it.pos == _pos);
        if (posState != null)
        {
            var plantData = Singleton<HPlantManager>.Instance.GetPlantData(posState.id);
            int nowDate = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            // Remaining time is the required duration + sowTime - now - videoBuff. For example,
            // required 300, sowTime 100, now 250 and videoBuff 50 leave 100, which opens the
            // popup; at 0 or less the reward is collected.
            int accDuration = (posState.state == 1 ? Singleton<HPlantManager>.Instance.GetFirstPlantDuration(plantData) : plantData.heartDuration) + posState.sowTime - nowDate - posState.videoBuff;
            if (accDuration > 0)
            {
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAccMaturePlant", _pos);
            }
            else
            {
                int heart = Singleton<HPlantManager>.Instance.ReceivePlantHeartReward(_pos);
                // Hearts fly only when the manager returns a positive amount.
                if (heart > 0)
                {
                    _FlyReward(heart);
                }
            }
        }
    }

    private void _FlyReward(int heart)
    {
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.CatEarnMoney);
		int numLine = FlyUtility.GetNumParticles(heart);
		var sprite = AllOtherSprite.Instance.GetOtherSprite("icon_heart_big");

		var idlePosition = _imgPlant.rectTransform.position;
		var targetPosition = HApartmentHomeUI.instance.heartPosition;

		// The third value is numLine * 3 with a floor of 50, so 10 particles give 50 and 20 give
		// 60.
		var flyLine = new FlyData(0.5f, idlePosition, Mathf.Max(numLine * 3f, 50f));
		var arrivalLine = new FlyData(0.5f, targetPosition);

		FlyUtility.Apply(SingletonMono<PopupManager>.Instance.canvas, sprite, 1000f, numLine, flyLine, arrivalLine);
    }
    #endregion
}
