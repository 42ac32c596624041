/*
 * Shows a countdown for the plant at one position and lets the player shorten it by watching a
 * video or paying hearts. Show stores the position id and resets the mature effect, and then
 * _UpdateDuration recomputes the remaining time from the manager each second and on every manager
 * state update. Both acceleration buttons call IncreaseVideoBuff on the manager, which is
 * subtracted in the remaining-time formula. When the time reaches zero, the popup switches to a
 * mature view and plays a particle effect once per showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPopupAccMatureFlowerPlant : HPopup
{
    public const string NAME = "PopupAccMatureFlowerPlant";

    [SerializeField]
    private Image _imgIcon;

    [SerializeField]
    private Text _txtTitle;

    [SerializeField]
    private Text _txtContent;

    [SerializeField]
    private GameObject _btnOK;

    [SerializeField]
    private GameObject _btnBuy;

    [SerializeField]
    private Text _txtBuy;

    [SerializeField]
    private Image _imgBG;

    [SerializeField]
    private Color[] _clrBGs;

    [SerializeField]
    private Slider _slder;

    [SerializeField]
    private Text _txtCountdown;

    [SerializeField]
    private ParticleSystem _psMature;

    [SerializeField]
    private Text _txtAccTip;

    [SerializeField]
    private Text _txtTip;

    private int _posId;
    private float _time;
    /// <summary>
    /// Set once the mature effect has played, so later refreshes during the same showing do not
    /// restart it; Show clears it.
    /// </summary>
    private bool _isMatured;

    private void Start()
    {
        Singleton<HFlowerPlantManager>.Instance.onStateUpdated += Instance_onStateUpdated;
    }

    private void Instance_onStateUpdated()
    {
        if (IsShow)
        {
            _UpdateDuration();
        }
    }

    public override void Show(object data)
    {
        _posId = (int)data;
        _isMatured = false;
        _psMature.gameObject.SetActive(false);
        MoveInScreen();
        _UpdateContent();
    }

    private void _UpdateContent()
    {
        HFlowerPlantManager.HFlowerPlantStateItem item = Singleton<HFlowerPlantManager>.Instance.GetPosPlantState(_posId);
        HFlowerPlantManager.HFlowerPlantData data = Singleton<HFlowerPlantManager>.Instance.GetPlantData(item.id);
        _txtTitle.text = data.name;

        // Plant type values start at 1, so type 1 picks the first background colour.
        _imgBG.color = _clrBGs[(int)data.type - 1];

        _UpdateDuration();
    }

    private void Update()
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
        HFlowerPlantManager.HFlowerPlantStateItem item = Singleton<HFlowerPlantManager>.Instance.GetPosPlantState(_posId);
        HFlowerPlantManager.HFlowerPlantData data = Singleton<HFlowerPlantManager>.Instance.GetPlantData(item.id);
        int now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        int timeSec = (item.state == 1 ? Singleton<HFlowerPlantManager>.Instance.GetFirstPlantDuration(data) : data.heartDuration) + item.sowTime - now - item.videoBuff;
        // Overdue plants clamp to zero, so the countdown never shows negative time.
        timeSec = timeSec < 0 ? 0 : timeSec;

        // Both acceleration buttons hide once the plant is mature.
        _btnOK.SetActive(timeSec > 0);
        _btnBuy.SetActive(timeSec > 0);
        _txtBuy.text = data.growPrice.ToString();


        _txtContent.text = HLocalizationManager.Localize("flower_plant_next_open_left_time");
        if (timeSec <= 0)
        {
            _slder.value = 0f;
            _txtCountdown.text = SystemTools.TimeString(0);
        }
        else if (item.state == 1)
        {
            // A first-growth plant measures against its full span: growth steps after the first
            // plus heartDuration. With growStepDuration 300, growStepCount 3 and heartDuration 600
            // the span is 1200, so 600 seconds left sets the slider to 0.5.
            _slder.value = timeSec / (float)(data.growStepDuration * (data.growStepCount - 1) + data.heartDuration);
            _txtCountdown.text = SystemTools.TimeString(timeSec);
        }
        else
        {
            // Later cycles measure against heartDuration alone, so 150 of 600 seconds left gives
            // 0.25.
            _slder.value = timeSec / (float)data.heartDuration;
            _txtCountdown.text = SystemTools.TimeString(timeSec);
        }

        int step = Singleton<HFlowerPlantManager>.Instance.GetPlantStep(item);
        _imgIcon.sprite = AllOtherSprite.Instance.GetFurniturePhotoSprite("flower_plant_" + item.id + "_" + step);
        // SetNativeSize resizes the icon to each growth sprite's own dimensions.
        _imgIcon.SetNativeSize();

        if (timeSec <= 0 && !_isMatured)
        {
            _isMatured = true;

            _psMature.gameObject.SetActive(true);
            _psMature.Play();
        }

        if (timeSec > 0)
        {
            _txtAccTip.text = HLocalizationManager.Localize("flower_plant_acc_tip");
            _txtTip.enabled = true;
            _txtContent.enabled = true;
            _txtCountdown.enabled = true;
            _slder.gameObject.SetActive(true);
        }
        else
        {
            _txtAccTip.text = HLocalizationManager.Localize("flower_plant_mature_tip", data.name);
            _txtTip.enabled = false;
            _txtContent.enabled = false;
            _txtCountdown.enabled = false;
            _slder.gameObject.SetActive(false);
        }
    }

    public void OnClickBtnOK()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // Watch video
        PrironorAdController.GetInstance().CheckAndShowVideoAd(14, () =>
        {
            // The boost is applied only inside the ad callback; the manager update then refreshes
            // this popup through Instance_onStateUpdated.
            Singleton<HFlowerPlantManager>.Instance.IncreaseVideoBuff(_posId);
            HFlowerPlantManager.HFlowerPlantStateItem item = Singleton<HFlowerPlantManager>.Instance.GetPosPlantState(_posId);
            TrackUtil.CustomEvent("flower_plant", "watch_acc", item.id.ToString(), item.pos.ToString());
        }, null, 25, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
    }

    public void OnClickBtnBuy()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        HFlowerPlantManager.HFlowerPlantStateItem item = Singleton<HFlowerPlantManager>.Instance.GetPosPlantState(_posId);
        HFlowerPlantManager.HFlowerPlantData data = Singleton<HFlowerPlantManager>.Instance.GetPlantData(item.id);
        // Hearts are deducted only when the balance covers growPrice; otherwise a floating tip
        // shows and nothing changes.
        if (Singleton<HApartmentManager>.Instance.heart >= data.growPrice)
        {
            Singleton<HApartmentManager>.Instance.IncreaseHeart(-data.growPrice);
            Singleton<HFlowerPlantManager>.Instance.IncreaseVideoBuff(_posId);
            TrackUtil.CustomEvent("flower_plant", "buy_acc", item.id.ToString(), item.pos.ToString());
        }
        else
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"), 0f);
        }
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }
}
