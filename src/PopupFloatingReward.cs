/*
 * Popup offering a floating reward for watching a video. Show gets the reward type from its
 * caller, fills in the text and icon for it, and logs an ad-display event. Play shows a video
 * whose success callback applies that same reward through HFloatingManager and closes the popup.
 * The ad and tracking ids are 19 for DirectHeart, 20 for DirectHeartFloat and 10 for every other
 * type.
 */
using UnityEngine;
using Game.UI.Utility;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PopupFloatingReward : HPopup
{
    public const string NAME = "PopupFloatingReward";

    [SerializeField]
    private GameObject _btnPlay;

    [SerializeField]
    private GameObject _btnClose;

    [SerializeField]
    private Text _txtCount;

    [SerializeField]
    private Text _txtContent;

    [SerializeField]
    private GameObject _imgHeart;

    [SerializeField]
    private GameObject _imgCoin;

    /// <summary>
    /// Stays DirectCoin until Show sets it.
    /// </summary>
    private HFloatingManager.Type _type = HFloatingManager.Type.DirectCoin;

    private void Start()
    {
        EventTriggerListener.Get(_btnPlay).onClick += _OnClickBtnPlay;
        EventTriggerListener.Get(_btnClose).onClick += _OnClickBtnClose;
    }

    private void _OnClickBtnPlay(GameObject go)
    {
        int adType = 10;
        switch (_type)
        {
            case HFloatingManager.Type.DirectHeart:
                adType = 19;
                break;
            case HFloatingManager.Type.DirectHeartFloat:
                adType = 20;
                break;
        }

        // The reward is applied and the popup closed only from the success callback; no failure
        // callback is given.
        PrironorAdController.GetInstance().CheckAndShowVideoAd(8, () =>
        {
            Singleton<HFloatingManager>.Instance.ApplyReward(_type);
            MoveOutScreen();
        }, null, adType);
    }

    private void _OnClickBtnClose(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }

    public override void Show(object data)
    {
        // data must be a boxed HFloatingManager.Type; any other object throws
        // InvalidCastException, and unboxing null throws NullReferenceException.
        _type = (HFloatingManager.Type)data;
        MoveInScreen();
        _UpdateContent();
        
        int trackType = 10;

        switch (_type)
        {
            case HFloatingManager.Type.DirectHeart:
                trackType = 19;
                break;
            case HFloatingManager.Type.DirectHeartFloat:
                trackType = 20;
                break;
            default:
                break;
        }

        TrackUtil.CustomEvent("AD_display", trackType.ToString());
    }

    private void _UpdateContent()
    {
        // None is shown as DirectCoin and stays DirectCoin for a later Play click, so ApplyReward
        // receives DirectCoin.
        if (_type == HFloatingManager.Type.None)
        {
            _type = HFloatingManager.Type.DirectCoin;
        }

        switch (_type)
        {
            case HFloatingManager.Type.DirectCoin:
                {
                    var coins = Singleton<HFloatingManager>.Instance.CalcDirectMultiplyCoins();
                    var str = SystemTools.ToUnitString(coins);
                    _txtCount.text = str;
                    _txtContent.text = HLocalizationManager.Localize("floating_reward_content_type1", str);
                    _imgCoin.SetActive(true);
                    _imgHeart.SetActive(false);
                    break;
                }
            case HFloatingManager.Type.DurationCoin:
                // The 5x multiplier and 60 are fixed here and passed to the text; they are not
                // read from HFloatingManager.
                _txtCount.text = 5 + "x";
                _txtContent.text = HLocalizationManager.Localize("floating_reward_content_type2", 5, 60);
                _imgCoin.SetActive(true);
                _imgHeart.SetActive(false);
                break;
            case HFloatingManager.Type.DirectHeart:
            // Both heart types share one display; only their ad ids differ.
            case HFloatingManager.Type.DirectHeartFloat:
                {
                    var heart = Singleton<HFloatingManager>.Instance.CalcDirectMultiplyHeart().ToString();
                    _txtCount.text = heart;
                    _txtContent.text = HLocalizationManager.Localize("floating_reward_content_type3", heart);
                    _imgCoin.SetActive(false);
                    _imgHeart.SetActive(true);
                    break;
                }
        }
    }
}
