/*
 * Drives one flower pot slot in the apartment scene from the shared flower plant manager's state
 * for its position id. Awake wires the pot image and plant button to click handlers and subscribes
 * to manager and tutorial events, and each state update runs _UpdateContent to choose which image
 * shows. While a plant is present, Update refreshes its growth sprite once per second. Clicking an
 * empty pot opens the sowing popup. Clicking a plant either opens the acceleration popup or
 * harvests hearts and flies them to the heart counter, depending on the remaining time.
 */
using System.Collections.Generic;
using DG.Tweening;
using Game.UI.Utility;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HApartmentFlowerPlant : MonoBehaviour
{
    [SerializeField]
    private Image _imgFlowerpot;

    [SerializeField]
    private Image _imgPlant;

    [SerializeField]
    private int _areaId;

    [SerializeField]
    private int _posId;

    [SerializeField]
    private int _conditionAreaId;

    [SerializeField]
    private int[] _conditionPosIds;

    /// <summary>
    /// Seed category; the manager's seed list for this type decides whether the empty pot pulses.
    /// </summary>
    [SerializeField]
    private int _type;

    private HButton _btnPlant;

    private float _time;

    /// <summary>
    /// Looping brightness tween on the pot's material; null means no pulse is running, so it is
    /// created at most once until _HideBrightness kills it.
    /// </summary>
    private Sequence _sequence;

    /// <summary>
    /// True only while a plant occupies this position; gates the per-second sprite refresh in
    /// Update.
    /// </summary>
    private bool _isEnabled;

    private float _pointerTime;

    private Vector3 _posMouseDown;

    private void Awake()
    {
        _RegisterOnClickEvent(_imgFlowerpot, _OnClickFlowerpot);
        _btnPlant = _imgPlant.GetComponent<HButton>();
        _btnPlant.onClick += _btnPlant_onClick;

        // Subscribed in Awake and removed in OnDestroy, so the singleton does not keep a reference
        // to this component after it is destroyed.
        Singleton<HFlowerPlantManager>.Instance.onStateUpdated += Instance_onStateUpdated;
        // The tutorial event carries the target position id as its data, which
        // Instance_onTutorialStep compares against _posId.
        Singleton<HSpecialTutorialManager>.Instance.onTutorialStep += Instance_onTutorialStep;
    }

    private void OnDestroy()
    {
        Singleton<HFlowerPlantManager>.Instance.onStateUpdated -= Instance_onStateUpdated;
        Singleton<HSpecialTutorialManager>.Instance.onTutorialStep -= Instance_onTutorialStep;
    }

    private void Instance_onTutorialStep(HSpecialTutorialStep step, object data)
    {
        if (step == HSpecialTutorialStep.UnrootFlowerPlant
            && _posId == (int)data)
        {
            PopupSpecialTutorial.Instance.ShowHand(gameObject,
                Vector3.zero, "tutorial_unroot_flower",
                true, Vector3.down * 400f, 0.3f);
        }
    }
    /// <summary>
    /// A true value with a planted slot (state above zero) opens the uproot popup; a false value
    /// goes to the harvest or accelerate path. In both cases a tutorial hand that is still showing
    /// is closed once the tutorial is no longer running.
    /// </summary>
    private void _btnPlant_onClick(bool value)
    {

        if (value)
        {
            HFlowerPlantManager.HFlowerPlantStateItem item = Singleton<HFlowerPlantManager>.Instance.GetPosPlantState(_posId);
            if (item != null && item.state > 0)
            {
                SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);      
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupUprootFlowerPlant", _posId);
            }
        }
        else
        {
            _OnClickPlant();
        }

        if (!Singleton<HSpecialTutorialManager>.Instance.IsRunning()
            && PopupSpecialTutorial.Instance.IsShow)
        {
            PopupSpecialTutorial.Instance.Close();
        }
    }

    private void _RegisterOnClickEvent(Image img, UnityAction listener)
    {
        // Reuses an existing Button if there is one; otherwise it adds a plain Button with no
        // visual transition, so the image itself stays unchanged when pressed.
        Button button = img.GetComponent<Button>();
        if (button == null)
        {
            button = img.gameObject.AddComponent<Button>();
            button.transition = Selectable.Transition.None;
        }
        button.onClick.AddListener(listener);
        img.raycastTarget = true;
        // Pixels with alpha below 0.1 ignore clicks, so only the visible shape of the image is
        // clickable.
        img.alphaHitTestMinimumThreshold = 0.1f;
    }

    private void Instance_onStateUpdated()
    {
        _UpdateContent();
    }

    public void UpdateContent()
    {
        _UpdateContent();
    }

    /// <summary>
    /// Picks one of three looks. A planted slot hides the pot, shows the plant and stops the pulse.
    /// If any position in _conditionPosIds has no state record, both images are hidden. Otherwise
    /// the empty pot shows and pulses only when some seed of _type has a count above zero.
    /// </summary>
    private void _UpdateContent()
    {
        HFlowerPlantManager.HFlowerPlantStateItem item = Singleton<HFlowerPlantManager>.Instance.GetPosPlantState(_posId);
        if (item != null && item.state > 0)
        {
            _imgFlowerpot.enabled = false;
            _imgPlant.enabled = true;

            _isEnabled = true;

            _UpdatePlant();

            _HideBrightness(_imgFlowerpot);
        }
        else
        {
            // Array.Exists returns false on an empty array, so with no condition positions this
            // branch is never taken and the empty pot is shown.
            bool available = System.Array.Exists(_conditionPosIds, it => Singleton<HFlowerPlantManager>.Instance.GetPosPlantState(it) == null);
            if (available)
            {
                _imgFlowerpot.enabled = false;
                _imgPlant.enabled = false;
                _isEnabled = false;
            }
            else
            {
                _imgFlowerpot.enabled = true;
                _imgPlant.enabled = false;

                _isEnabled = false;

                List<HFlowerPlantManager.HFlowerSeedStateItem> items = Singleton<HFlowerPlantManager>.Instance.GetSeedStates(_type);
                if (items.Exists(it => it.count > 0))
                {
                    _ShowBrightness(_imgFlowerpot);
                }
                else
                {
                    _HideBrightness(_imgFlowerpot);
                }
            }
        }

        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.FlowerPlant)
            && _posId == 20101)
        {
            PopupSpecialTutorial.Instance.ShowHand(gameObject, new Vector3(70f, 60f, 0f));
        }
    }

    private void _ShowBrightness(Image component)
    {
        if (component == null)
        {
            return;
        }

        if (_sequence == null)
        {
            // Copies the shared material so the animated _Brightness value affects only this
            // image.
            component.material = new Material(HApartmentSceneGroup.instance.bscMaterial);
            component.material.SetFloat("_Brightness", 1.2f);

            _sequence = DOTween.Sequence();
            _sequence.Append(component.material.DOFloat(0.8f, "_Brightness", 1f).SetEase(Ease.InOutSine));
            _sequence.Append(component.material.DOFloat(1.2f, "_Brightness", 1f).SetEase(Ease.InOutSine));
            // Loops of -1 repeat forever: 1.2 down to 0.8 over one second, then back up to 1.2,
            // giving a two-second cycle.
            _sequence.SetLoops(-1);
        }
    }

    private void _HideBrightness(Image component)
    {
        if (component == null)
        {
            return;
        }

        // Clearing the material returns the image to its default rendering, dropping the
        // brightness copy.
        component.material = null;

        if (_sequence != null)
        {
            _sequence.Kill();
            _sequence = null;
        }
    }

    private void _UpdatePlant()
    {
        HFlowerPlantManager.HFlowerPlantStateItem item = Singleton<HFlowerPlantManager>.Instance.GetPosPlantState(_posId);
        if (item != null)
        {
            int step = Singleton<HFlowerPlantManager>.Instance.GetPlantStep(item);
            // The sprite key combines plant id and growth step, so a plant with id 3 at step 2
            // loads "flower_plant_3_2".
            _imgPlant.sprite = AllOtherSprite.Instance.GetFurniturePhotoSprite("flower_plant_" + item.id + "_" + step);
        }
    }

    private void Update()
    {
        if (!_isEnabled)
        {
            return;
        }

        _time += Time.deltaTime;
        if (_time < 1f)
        {
            return;
        }
        // Subtracting one second instead of resetting to zero keeps the leftover time; a frame
        // reaching 1.02 leaves 0.02 toward the next tick.
        _time -= 1f;

        _UpdatePlant();
    }

    // Click event
    private void _OnClickFlowerpot()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupSowFlowerPlant", new HPopupSowFlowerPlant.Data { area = _areaId, posId = _posId, type = _type } );
    }

    private void _OnClickPlant()
    {
        // Click harvest
        HFlowerPlantManager.HFlowerPlantStateItem item = Singleton<HFlowerPlantManager>.Instance.GetPosPlantState(_posId);
        if (item != null)
        {
            HFlowerPlantManager.HFlowerPlantData data = Singleton<HFlowerPlantManager>.Instance.GetPlantData(item.id);
            int now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            // Remaining seconds are the duration plus the sow timestamp minus now minus the
            // accumulated boost. Slot state 1 uses the first-growth duration; other states use
            // heartDuration. With heartDuration 600, sowTime 1000, now 1500 and videoBuff 60, 40
            // seconds remain, so the acceleration popup opens.
            int timeSec = (item.state == 1 ? Singleton<HFlowerPlantManager>.Instance.GetFirstPlantDuration(data) : data.heartDuration) + item.sowTime - now - item.videoBuff;
            if (timeSec > 0)
            {
                SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
                SingletonMono<PopupManager>.Instance.ShowHPopup(HPopupAccMatureFlowerPlant.NAME, _posId);
            }
            else
            {
                // A matured plant whose data gives no hearts does nothing on click.
                if (data.heartCount > 0)
                {
                    SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

                    // Harvest
                    int heart = Singleton<HFlowerPlantManager>.Instance.ReceivePlantHeartReward(_posId);
                    // The reward only flies when the manager reports more than zero hearts
                    // received.
                    if (heart > 0)
                    {
                        _FlyReward(heart);
                    }
                }
            }
        }
    }

    private void _FlyReward(int heart)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.CatEarnMoney);

        int numParticles = FlyUtility.GetNumParticles(heart);
        Sprite sprite = AllOtherSprite.Instance.GetOtherSprite("icon_heart_big");
        Vector3 fromPosition = _imgPlant.rectTransform.position;
        Vector3 screenPosition = HApartmentHomeUI.instance.heartPosition;

        FlyUtility.Apply(
            SingletonMono<PopupManager>.Instance.canvas, sprite, 1000f, numParticles,
            new FlyData(0.5f, fromPosition, Mathf.Max(numParticles * 3, 50f)),
            new FlyData(0.5f, screenPosition, 0f));
    }
}
