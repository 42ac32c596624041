/*
 * Drives a home-board menu button and three notification badges for the scene mode and business
 * sub-scene chosen in the inspector. The badges are shop hunger, plant reap and apartment new
 * event. Start wires the button and subscribes _UpdateTips to travel-state, shop-state and
 * scene-mode change events, so the badges are recomputed whenever any of them fires. Each update
 * switches on at most one badge, trying hunger first, then reap, then the apartment event.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;

public class HBoardHomeUI: MonoBehaviour
{
    [SerializeField]
    Button          _btnMenuItem;

    [SerializeField]
    GameObject      _conApartmentNewEvent;

    [SerializeField]
    GameObject      _conBShopHungerTip;

    [SerializeField]
    GameObject      _conBShopReapTip;

    /// <summary>
    /// Together with _bsType, this names the scene this board belongs to; its badges only show
    /// while the scene manager is in that scene.
    /// </summary>
    [SerializeField]
    HCatSceneManager.Mode               _mode;

    [SerializeField]
    HCatSceneManager.BusinessSceneType  _bsType;

    // ----------------------------------------------
    void Start()
    {
        _btnMenuItem.onClick.AddListener(_OnClickBtnMenuItem);
        Singleton<HTravelManager>.Instance.onStateUpdated     += Instance_onStateUpdated;
        Singleton<HBusinessShopManager>.Instance.onStateUpdated += Instance_onStateUpdated;
        SingletonMono<HCatSceneManager>.Instance.onModeChanged += Instance_onModeChanged;
        
        _UpdateTips();
    }

    // ----------------------------------------------
    void Instance_onModeChanged()
    {
        _UpdateTips();
    }

    void Instance_onStateUpdated()
    {
        _UpdateTips();
    }

    // ----------------------------------------------
    void _OnClickBtnMenuItem()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupMenuItem");
    }

    // ----------------------------------------------
    void _UpdateTips()
    {
        // In Business mode the sub-scene type must also match; in other modes _bsType is ignored.
        bool enabled =  _mode == SingletonMono<HCatSceneManager>.Instance.mode;
        if (enabled && _mode == HCatSceneManager.Mode.Business) {
            enabled &= _bsType == SingletonMono<HCatSceneManager>.Instance.businessSceneType;
        }

        if (enabled) {

            // BShop Hunger Tip
            bool checkHunger    = !(_mode == HCatSceneManager.Mode.Business && _bsType == HCatSceneManager.BusinessSceneType.Shop);
            bool checkReap      = !(_mode == HCatSceneManager.Mode.Business && _bsType == HCatSceneManager.BusinessSceneType.Default);

            // Hunger alerts need the upper-shelf step done and a hunger point under 10, so a value
            // of 9 shows the badge and 10 does not.
            bool hungerEnable   = Singleton<HBusinessShopManager>.Instance.states.isCompleteUpperShelf
                && (Singleton<HBusinessShopManager>.Instance.GetHungerPoint() < 10);

            if (checkHunger && hungerEnable) {
                _conBShopHungerTip.SetActive(true);
                _conBShopReapTip.SetActive(false);
                _conApartmentNewEvent.SetActive(false);

            } else if (checkReap && Singleton<HBusinessPlantManager>.Instance.IsReapEnable()) {
                _conBShopHungerTip.SetActive(false);
                _conBShopReapTip.SetActive(true);
                _conApartmentNewEvent.SetActive(false);

            } else if (_mode != HCatSceneManager.Mode.Apartment) {
                _conBShopHungerTip.SetActive(false);
                _conBShopReapTip.SetActive(false);
                _UpdateApartmentNewEvent();
            } else {
                _conBShopHungerTip.SetActive(false);
                _conBShopReapTip.SetActive(false);
                _conApartmentNewEvent.SetActive(false);
            }

        } else {
            _conBShopHungerTip.SetActive(false);
            _conBShopReapTip.SetActive(false);            
            _conApartmentNewEvent.SetActive(false);
        }
    }

    void _UpdateApartmentNewEvent()
    {
        // A travelId above 0 means a trip is active, and the badge shows once no time remains. For
        // example, with time 1000, duration 600, videoBuff 100 and now 1500, remain is 0 and the
        // badge turns on.
        var states = Singleton<HTravelManager>.Instance.states;
        if (states.travelId > 0) {
            var data = Singleton<HTravelManager>.Instance.GetTravelData(states.travelId);
            var now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            var duration = Singleton<HTravelManager>.Instance.GetTravelDuration();
            var remain = states.time + duration - now - states.videoBuff;
            _conApartmentNewEvent.SetActive(remain <= 0);
        }
        else {
            _conApartmentNewEvent.SetActive(false);
        }

        // If the trip check left the badge off, the apartment manager's scene-open tip can still
        // switch it on.
        if (!_conApartmentNewEvent.activeSelf) {
            _conApartmentNewEvent.SetActive(Singleton<HApartmentManager>.Instance.IsSceneOpenTipEnable());
        }
    }
}
