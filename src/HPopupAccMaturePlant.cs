/*
 * Popup for one plant slot that counts down the time until the plant matures and offers a rewarded
 * video to shorten it. Show takes the slot index, resets the maturity effect and draws the
 * content. After that, the countdown is recomputed about once per second in Update, and also on
 * the plant manager's state-updated event while the popup is shown. When the remaining time
 * reaches zero, the OK button, countdown texts and slider are hidden, a mature message replaces
 * the tip, and the particle effect starts once per showing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HPopupAccMaturePlant : HPopup
{
    public const string NAME = "PopupAccMaturePlant";

    #region Fields
    [SerializeField]
    private Image _imgIcon;
    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private Text _txtContent;
    [SerializeField]
    private GameObject _btnOK;
    [SerializeField]
    private ParticleSystem _psMature;
    [SerializeField]
    private Slider _slider;
    [SerializeField]
    private Text _txtCountdown;
    [SerializeField]
    private Text _txtAccTip;
    [SerializeField]
    private Text _txtTip;

    /// <summary>
    /// The slot index given to Show; every refresh looks up the slot's state by it.
    /// </summary>
    private int _posId;
    private float _time;
    /// <summary>
    /// Makes the particle effect start only on the first refresh that finds the plant mature; Show
    /// resets it.
    /// </summary>
    private bool _isMatured;
    #endregion

    #region Delegate
    void Start()
    {
        Singleton<HPlantManager>.Instance.onStateUpdated += Instance_onStateUpdated;
    }

    private void Instance_onStateUpdated()
    {
        if (IsShow)
        {
            _UpdateDuration();
        }
    }
    #endregion

    #region Public method
    public override void Show(object data)
    {
        // data must be a boxed int, otherwise the cast throws InvalidCastException.
        _posId = (int)data;
        _isMatured = false;
        _psMature.gameObject.SetActive(false);
        MoveInScreen();
        _UpdateContent();
    }

    private void _UpdateContent()
    {
        var posState = Singleton<HPlantManager>.Instance.GetPosPlantState(_posId);
        // HApartmentPlant opens this popup only when the slot has a state entry, so posState is
        // used here without a null check.
        _txtTitle.text = Singleton<HPlantManager>.Instance.GetPlantData(posState.id).name;
        _UpdateDuration();
    }

    void Update()
    {
        if (!IsShow)
        {
            return;
        }
        _time += Time.deltaTime;
        if (_time < 1f)
        {
            return;
        }
        _time -= 1f;
        _UpdateDuration();
    }

    private void _UpdateDuration()
    {
        var posState = Singleton<HPlantManager>.Instance.GetPosPlantState(_posId);
        var plantData = Singleton<HPlantManager>.Instance.GetPlantData(posState.id);
        int nowDate = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        // The same remaining-time formula as the plant click, clamped to 0 so the display never
        // goes negative.
        int accDuration = (posState.state == 1 ? Singleton<HPlantManager>.Instance.GetFirstPlantDuration(plantData) : plantData.heartDuration) + posState.sowTime - nowDate - posState.videoBuff;
        if (accDuration < 0)
        {
            accDuration = 0;
        }
        // The video offer is available only while time remains.
        _btnOK.SetActive(accDuration > 0);

        _txtContent.text = HLocalizationManager.Localize("flower_plant_next_open_left_time");
        if(accDuration <= 0)
        {
            _slider.value = 0f;
            _txtCountdown.text = SystemTools.TimeString(0);
        }
        else if (posState.state == 1)
        {
            // Fraction of the full growth time still left. For example, growStepDuration 60,
            // growStepCount 4 and heartDuration 120 give a total of 300, so 150 left shows 0.5.
            _slider.value = (float)accDuration / (plantData.growStepDuration * (plantData.growStepCount - 1) + plantData.heartDuration);
            _txtCountdown.text = SystemTools.TimeString(accDuration);
        }
        else 
        {
            _slider.value = (float)accDuration / plantData.heartDuration;
            _txtCountdown.text = SystemTools.TimeString(accDuration);
        }

        int stepIndex = Singleton<HPlantManager>.Instance.GetPlantStep(posState);
        _imgIcon.sprite = AllOtherSprite.Instance.GetFurniturePhotoSprite("plant_" + posState.id + "_" + stepIndex);
        _imgIcon.SetNativeSize();

        // Starts the effect once when maturity is first seen; later ticks skip it because
        // _isMatured is set.
        if(accDuration <= 0 && !_isMatured)
        {
            _isMatured = true;
            _psMature.gameObject.SetActive(true);
            _psMature.Play();
        }

        if(accDuration > 0)
        {
            _txtAccTip.text = HLocalizationManager.Localize("flower_plant_acc_tip");
            _txtTip.enabled = true;
            _txtContent.enabled = true;
            _txtCountdown.enabled = true;
            _slider.gameObject.SetActive(true);
        }
        else
        {
            _txtAccTip.text = HLocalizationManager.Localize("flower_plant_mature_tip", plantData.name);
            _txtTip.enabled = false;
            _txtContent.enabled = false;
            _txtCountdown.enabled = false;
            _slider.gameObject.SetActive(false);
        }
    }

    public void OnClickBtnOK()
    {
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		PrironorAdController.GetInstance().CheckAndShowVideoAd(14, () =>
        {
            // The callback passes only the slot index; videoBuff is subtracted in the
            // remaining-time formula, so the next refresh shows a shorter countdown.
            Singleton<HPlantManager>.Instance.IncreaseVideoBuff(_posId);
        }, null, 26, NetEarnedMgr.AdWatchOverType.ShowRedBag);
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }
    #endregion

    #region Private Method
    #endregion
}
