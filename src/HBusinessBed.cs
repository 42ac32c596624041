/*
 * Drives one farm plot in the business scene: its picture, unlock flag, growth countdown, sow hint
 * and reap bubble, all taken from HBusinessPlantManager state for _bedId. _UpdateContent redraws
 * the whole plot in one of three states: owned with a plant, owned and empty, or not owned with
 * its unlock requirement. OnSecond refreshes only the growth display through _UpdatePlant, and
 * does nothing until _UpdateContent has run once. Clicks on the bed or its flag go to _OnClickBed,
 * which opens the sow or speed-up popup, reaps a ripe plant, or starts the video or currency
 * unlock.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HBusinessBed : MonoBehaviour
{
    /// <summary>
    /// Set per plot in the inspector; every manager lookup in this class uses it, and id 1001 also
    /// triggers the plant tutorial.
    /// </summary>
    [SerializeField]
    private int _bedId;
    [SerializeField]
    private Image _imgBed;
    [SerializeField]
    private Image _imgPlant;
    [SerializeField]
    private GameObject _conFlag;
    [SerializeField]
    private Text _txtFlag;
    [SerializeField]
    private Text _txtPrice;
    [SerializeField]
    private Image _imgPrice;
    [SerializeField]
    private GameObject _conCountdown;
    [SerializeField]
    private Slider _slider;
    [SerializeField]
    private Text _txtCountdown;
    [SerializeField]
    private Transform _transHint;

    /// <summary>
    /// Stays false until the first _UpdateContent, which sets it true in every branch; OnSecond
    /// does nothing before that.
    /// </summary>
    private bool _isEnabled = false;

    /// <summary>
    /// Looping hint tween for an empty owned plot. It is kept so it can be killed when the plot
    /// changes state, and it is null while no hint runs.
    /// </summary>
    private Sequence _hintSequence = null;

    /// <summary>
    /// Created on first need by _UpdatePlant as a child of this bed, then reused.
    /// </summary>
    private HBPlantReapTip _tipReap = null;

    public int bedId { get { return _bedId; } }

    /// <summary>
    /// The flag image and the bed image share one click handler; the flag child is found by the
    /// name imgFlag and skipped if it is absent.
    /// </summary>
    private void Awake()
    {
        // flag
        Transform trans_flag_icon = _conFlag.transform.Find("imgFlag");
        if (trans_flag_icon != null)
        {
            var ImgFlagBtn = trans_flag_icon.GetComponent<Image>();
            ImgFlagBtn.raycastTarget = true;
            _RegisterOnClickEvent(ImgFlagBtn, _OnClickBed);
        }

        // bed
        _RegisterOnClickEvent(_imgBed, _OnClickBed);
    }

    private void _OnClickBed()
    {
        MusicManager.Instance.PlaySound(SoundName.Buttons);

        var bedState = HBusinessPlantManager.Instance.GetBedState(_bedId);

        if (bedState != null)   //已种地
        {
            if (bedState.plantId > 0)   //已种菜
            {
                // Steps run from 0 to growStepCount-1; with 4 steps, steps 0 to 2 open the
                // speed-up popup and step 3 reaps.
                int step = HBusinessPlantManager.Instance.GetBedPlantStep(bedState);

                var data = HBusinessPlantManager.Instance.GetPlantData(bedState.plantId, bedState.plantLevel);

                if (step < data.growStepCount-1)     //未成熟
                {
                    SingletonMono<PopupManager>.Instance.ShowHPopup("PopupBPlantAccMature", _bedId);
                } else  //已成熟
                {
                    // The manager reaps first; the tip then only hides itself and plays the fly
                    // animation, because Reap does not call ReapBed.
                    HBusinessPlantManager.Instance.ReapBed(_bedId);

                    if (_tipReap != null)
                    {
                        _tipReap.Reap();
                    }
                }
            }
            else
            {
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupBPlantSow", _bedId);
            }
        } else  //未种地
        {
            var bed_data = HBusinessPlantManager.Instance.GetBBedData(_bedId, 1);

            // A non-zero conditionId requires that other bed to be owned; conditionId 0 means
            // there is no such requirement.
            HBusinessPlantManager.HBBedStateItem conditionState = bed_data.conditionId > 0 ? HBusinessPlantManager.Instance.GetBedState(bed_data.conditionId) : null;

            if (bed_data.conditionId == 0 || conditionState != null)    //满足了“根据条件开启”的要求999 + 已开启条件床
            {
                if (HBusinessManager.Instance.plantLevel >= bed_data.conditionLevel)    //达到植树等级
                {
                    // Video beds go through the ad controller, and its success callback calls
                    // IncBedVideoTimes with this bed's data.
                    if (bed_data.conditionVideo > 0)    //观看广告解锁
                    {
                        PrironorAdController.GetInstance().CheckAndShowVideoAd(14, delegate
                        {
                            HBusinessPlantManager.Instance.IncBedVideoTimes(bed_data);
                        }, null, 35, NetEarnedMgr.AdWatchOverType.ShowRedBag, true);
                    } else  //花费金币解锁
                    {
                        // Cost beds ask for confirmation first. The text shows the heart cost when
                        // it is positive, otherwise the coin cost, and only Yes calls UnlockBed.
                        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlert", new PopupAlert.Data()
                        {
                            content = bed_data.conditionHeart > 0 ? HLocalizationManager.Localize("bplant_unlock_bed_heart", bed_data.conditionHeart) : HLocalizationManager.Localize("bplant_unlock_bed_icon", SystemTools.ToUnitString(bed_data.conditionCoin)),
                            labelYes = HLocalizationManager.Localize("label_ok"),
                            labelNo = HLocalizationManager.Localize("btn_cancel"),
                            onYesCallback = delegate { HBusinessPlantManager.Instance.UnlockBed(_bedId); },
                            onNoCallback = null
                        });
                    }
                } else  //未达到植树等级
                {
                    
                }
            } else
            {

            }
        }
    }

    /// <summary>
    /// Reuses an existing Button on the image, or adds one with no visual transition. The 0.1 alpha
    /// threshold makes clicks on nearly transparent pixels miss; in Unity this needs a readable
    /// sprite texture.
    /// </summary>
    private void _RegisterOnClickEvent(Image img, UnityEngine.Events.UnityAction listener)
    {
        var bg = img.GetComponent<Button>();
        if (bg == null)
        {
            bg = img.gameObject.AddComponent<Button>();
            bg.transition = Selectable.Transition.None;
        }
        bg.onClick.AddListener(listener);
        img.raycastTarget = true;
        img.alphaHitTestMinimumThreshold = 0.1f;
    }

    public void UpdateContent()
    {
        _UpdateContent();
    }
    private void _UpdateContent()
    {
        var bedState = HBusinessPlantManager.Instance.GetBedState(_bedId);

        if (bedState != null)   //已种地
        {
            if (bedState.plantId > 0)   //已种菜
            {
                _imgPlant.enabled = true;
                _conFlag.SetActive(false);
                _transHint.gameObject.SetActive(false);
                _isEnabled = true;

                _UpdatePlant();

                if (_hintSequence != null)
                {
                    _hintSequence.Kill();
                    _hintSequence = null;
                }
            } else
            {
                _imgPlant.enabled = false;
                _conFlag.SetActive(false);
                _conCountdown.SetActive(false);
                _transHint.gameObject.SetActive(true);
                _isEnabled = true;

                // Created only when absent, so repeated refreshes of an empty plot do not stack
                // tweens. It moves the hint between local y 120 and 240, one second each way, and
                // loops forever.
                if (_hintSequence == null)
                {
                    _transHint.localPosition = Vector3.up * 120f;
                    _hintSequence = DOTween.Sequence();
                    _hintSequence.Append(_transHint.DOLocalMoveY(240f, 1f).SetEase(Ease.InOutSine));
                    _hintSequence.Append(_transHint.DOLocalMoveY(120f, 1f).SetEase(Ease.InOutSine));
                    _hintSequence.SetLoops(-1);
                }
            }

            // The bed sprite is picked by owned level, so level 2 loads bp_bed_2; unowned plots
            // use bp_bed_0 below.
            _imgBed.sprite = Resourcer.Instance.GetSprite("BusinessScene_00", "bp_bed_" + bedState.level);
        } else  //未种地
        {
            var bed_data = HBusinessPlantManager.Instance.GetBBedData(_bedId, 1);

            HBusinessPlantManager.HBBedStateItem conditionState = bed_data.conditionId > 0 ? HBusinessPlantManager.Instance.GetBedState(bed_data.conditionId) : null;

            // The same conditions as in _OnClickBed decide what the flag shows, so the flag and
            // the click action match.
            if (bed_data.conditionId == 0 || conditionState != null)    //满足了“根据条件开启”的要求999 + 已开启条件床
            {
                if (HBusinessManager.Instance.plantLevel >= bed_data.conditionLevel)    //达到植树等级
                {
                    _conFlag.SetActive(true);
                    _txtFlag.enabled = false;
                    _txtPrice.enabled = true;
                    _imgPrice.enabled = true;

                    if (bed_data.conditionVideo > 0)    //观看广告解锁
                    {
                        var video_state = HBusinessPlantManager.Instance.GetBedVideoState(_bedId);
                        // Shows the watched count against the required count; a missing video
                        // state counts as 0 watches.
                        _txtPrice.text = HLocalizationManager.Localize("txt_bplant_unlock_by_video", video_state == null ? 0 : video_state.times, bed_data.conditionVideo);
                        _imgPrice.sprite = AllOtherSprite.Instance.GetOtherSprite("white_arrow");
                        // All three price kinds share one Image, so each icon sets its own height:
                        // 66 for video, 45 for heart, 53 for coin.
                        _imgPrice.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 66f);
                    }
                    else if (bed_data.conditionHeart > 0) //花费红心解锁
                    {
                        _txtPrice.text = bed_data.conditionHeart.ToString();
                        _imgPrice.sprite = AllOtherSprite.Instance.GetOtherSprite("icon_heart_big");
                        _imgPrice.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 45f);
                    } else  //花费金币解锁
                    {
                        _txtPrice.text = SystemTools.ToUnitString(bed_data.conditionCoin);
                        _imgPrice.sprite = AllOtherSprite.Instance.GetOtherSprite("coin_m");
                        _imgPrice.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 53f);
                    }
                }
                else  //未达到植树等级
                {
                    _conFlag.SetActive(true);
                    _txtFlag.enabled = true;
                    _txtPrice.enabled = false;
                    _imgPrice.enabled = false;
                    _txtFlag.text = HLocalizationManager.Localize("unlock_business_bed_level", bed_data.conditionLevel);
                }
            }
            else
            {
                // Plots whose condition bed is not owned show no flag at all.
                _conFlag.SetActive(false);
            }

            _imgBed.sprite = Resourcer.Instance.GetSprite("BusinessScene_00", "bp_bed_0");
            _imgPlant.enabled = false;
            _transHint.gameObject.SetActive(false);
            _conCountdown.SetActive(false);
            _isEnabled = true;

            // Leaving the empty-owned state stops the hint tween.
            if (_hintSequence != null)
            {
                _hintSequence.Kill();
                _hintSequence = null;
            }
        }

        // tutorial
        if (bedId == 1001 && !HSpecialTutorialManager.Instance.IsComplete(HSpecialTutorialType.BPlant))
        {
            TrackUtil.CustomEvent("tutorial" + HSpecialTutorialManager.Instance.route, "cat_plant", "3", string.Empty);
            HSpecialTutorialManager.Instance.Complete(HSpecialTutorialType.BPlant);

            HSpecialTutorialManager.Instance.Run(HSpecialTutorialStep.BPlant);
            PopupSpecialTutorial.Instance.ShowHand(gameObject, new Vector3(50f, -60f, 0f), "tutorial_bplant_plant", Vector3.up * 400);
        }
        // tutorial
    }

    private void _UpdatePlant()
    {
        var bedState = HBusinessPlantManager.Instance.GetBedState(_bedId);
        // Checked again because OnSecond can reach this after the bed was emptied.
        if (bedState != null && bedState.plantId > 0)
        {
            int step = HBusinessPlantManager.Instance.GetBedPlantStep(bedState);
            // The growth sprite and the plant data below both use bedState.plantLevel.
            _imgPlant.sprite = HBusinessPlantManager.Instance.GetPlantPhoto(bedState.plantId, bedState.plantLevel, step);
            _imgPlant.SetNativeSize();

            var data = HBusinessPlantManager.Instance.GetPlantData(bedState.plantId, bedState.plantLevel);
            int now = DateTimeUtil.FromDateTime(UnbiasedTime.Instance.Now());
            // Remaining seconds are total grow time plus sow time minus now minus buff; for
            // example, 600 total, sown at 1000, now 1300 and buff 100 leave 200.
            int duration = HBusinessPlantManager.Instance.GetPlantDuration(data) + bedState.sowTime - now - bedState.buff;
            if (duration < 0)
            {
                duration = 0;
            }

            // When ripe, the slider empties, the can-reap text shows, and a reap bubble appears if
            // CalcReapQuantity reports more than 0.
            if (duration <= 0)
            {
                _slider.value = 0f;
                _slider.fillRect.gameObject.SetActive(false);
                _txtCountdown.text = HLocalizationManager.Localize("bplant_can_reap");
                if (!_conCountdown.activeSelf)
                {
                    _conCountdown.SetActive(true);
                }

                int quantity = HBusinessPlantManager.Instance.CalcReapQuantity(bedId);
                if (quantity > 0)
                {
                    // The tip is instantiated from the plant scene's prefab under this bed once,
                    // with its local transform reset. Init then runs again on each ripe refresh
                    // that has a quantity.
                    if (_tipReap == null)
                    {
                        _tipReap = Instantiate<HBPlantReapTip>(HBusinessSceneGroup.instance.GetScene<HBusinessPlantScene>(HCatSceneManager.BusinessSceneType.Default).tipReapPrefab, transform);
                        _tipReap.transform.localPosition = Vector3.zero;
                        _tipReap.transform.localRotation = Quaternion.identity;
                        _tipReap.transform.localScale = Vector3.one;
                    }
                    _tipReap.Init(_bedId, HBusinessPlantManager.Instance.GetPlantIcon(bedState.plantId, bedState.plantLevel), quantity);
                }
            } else
            {
                // The slider shows remaining time over growStepDuration*(growStepCount-1); with a
                // step of 300 and 3 steps that is 600, so 200 left shows about 0.33 and the bar
                // drains toward 0.
                _slider.value = (float)(duration) / (float)(data.growStepDuration * (data.growStepCount-1));
                _txtCountdown.text = SystemTools.TimeString(duration);
                if (!_slider.fillRect.gameObject.activeSelf)
                {
                    _slider.fillRect.gameObject.SetActive(true);
                }
                if (!_conCountdown.activeSelf)
                {
                    _conCountdown.SetActive(true);
                }
            }
        }
    }

    public void OnSecond()
    {
        if (!_isEnabled)
        {
            return;
        }

        _UpdatePlant();
    }
}
