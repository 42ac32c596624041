/*
 * Draws one travel entry on the travel main page and routes clicks on it. UpdateContent sets one
 * of four looks: greyed and unclickable while the travel's condition is unmet; locked with an
 * unlock button; unlocked with progress, duration, heart reward and plant icon; or complete.
 * _OnClick reads the travel manager state to either unlock through a rewarded video ad, open the
 * completion popup or open cat selection. Before opening either popup, it hides PopupTravelMain.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HTravelMainItem : MonoBehaviour
{
    [SerializeField]
    private Image _imgName;
    [SerializeField]
    private Image _imgPhoto;
    [SerializeField]
    private Image _imgLock;
    [SerializeField]
    private Image _imgComplete;
    [SerializeField]
    private Image _imgCompleteTitle;
    [SerializeField]
    private Text _txtProgress;
    [SerializeField]
    private Slider _slider;
    [SerializeField]
    private GameObject _btnLock;
    [SerializeField]
    private Text _txtDuration;
    [SerializeField]
    private Text _txtReward;
    [SerializeField]
    private Material _matGrey;

    [SerializeField]
    private GameObject _conCompleteReward;
    [SerializeField]
    private Image _imgCompleteReward;

    private HTravelData _data;

    /// <summary>
    /// The photo gets a Button with no transition when the prefab lacks one. Both the photo and the
    /// lock button call _OnClick.
    /// </summary>
    private void Start()
    {
        Button btn = _imgPhoto.GetComponent<Button>();
        if (btn == null)
        {
            btn = _imgPhoto.gameObject.AddComponent<Button>();
            btn.transition = Selectable.Transition.None;
        }
        btn.onClick.AddListener(_OnClick);
        _btnLock.GetComponent<Button>().onClick.AddListener(_OnClick);
    }

    public void UpdateContent(HTravelData data)
    {
        _data = data;
        // Progress counts stories; for example, 2 of 5 completed sets the slider to 0.4.
        int completedStoryCount = Singleton<HTravelManager>.Instance.GetCompleteTravelStoryCount(_data.id);
        int totalStoryCount = Singleton<HTravelManager>.Instance.GetTravelStory(_data.id).Count;
        _txtProgress.text = HLocalizationManager.Localize("travel_main_progress", completedStoryCount, totalStoryCount);
        _slider.value = (float)completedStoryCount / totalStoryCount;
        _imgPhoto.sprite = AllOtherSprite.Instance.GetTravelSprite(_data.photo);
        _imgName.sprite = AllOtherSprite.Instance.GetTravelSprite(_data.imgName);
        _imgName.SetNativeSize();
        _txtDuration.text = HLocalizationManager.Localize("travel_main_item_duration", SystemTools.TimeStringChinese(_data.duration));
        _txtReward.text = HLocalizationManager.Localize("travel_main_item_reward", _data.noStoryHeart);

        // The travel's condition must be met before anything other than a greyed lock is shown.
        if (Singleton<HTravelManager>.Instance.IsCompleted(_data.condition))
        {
            if (completedStoryCount >= totalStoryCount)//全部完成
            {
                _imgComplete.enabled = true;
                _imgCompleteTitle.enabled = true;
                _txtDuration.enabled = false;
                _txtReward.enabled = false;
                _imgLock.enabled = false;
                _btnLock.SetActive(false);
                _imgPhoto.raycastTarget = true;
                _txtProgress.enabled = false;
                _imgName.enabled = true;
                _slider.gameObject.SetActive(false);
                _conCompleteReward.SetActive(false);
            }
            else if (Singleton<HTravelManager>.Instance.states.unlockTravels.Contains(_data.id))//解锁
            {
                _imgComplete.enabled = false;
                _imgCompleteTitle.enabled = false;
                _txtDuration.enabled = true;
                _txtReward.enabled = true;
                _imgLock.enabled = false;
                _btnLock.SetActive(false);
                _imgPhoto.raycastTarget = true;
                _txtProgress.enabled = true;
                _imgName.enabled = true;
                _slider.gameObject.SetActive(true);
                // A plant reward icon appears only for travels with a positive plant id.
                if(_data.plant > 0)
                {
                    _conCompleteReward.SetActive(true);
                    _imgCompleteReward.sprite = AllOtherSprite.Instance.GetFurnitureIconSprite("icon_plant_" + _data.plant);
                }else
                {
                    _conCompleteReward.SetActive(false);
                }
            }
            else
            {
                _imgComplete.enabled = false;
                _imgCompleteTitle.enabled = false;
                _txtDuration.enabled = false;
                _txtReward.enabled = false;
                _imgLock.enabled = true;
                _btnLock.SetActive(true);
                _imgPhoto.raycastTarget = true;
                _txtProgress.enabled = false;
                _imgName.enabled = false;
                _slider.gameObject.SetActive(false);
                _conCompleteReward.SetActive(false);
                // A display event with id 14 is logged every time a locked entry is drawn.
                TrackUtil.CustomEvent("AD_display", 14.ToString(), string.Empty, string.Empty);
            }
            // Clears any grey material left by an earlier unmet-condition draw, since item views
            // are reused across pages.
            _imgPhoto.material = null;
            _imgLock.material = null;
        }
        else
        {
            _imgComplete.enabled = false;
            _imgCompleteTitle.enabled = false;
            _txtDuration.enabled = false;
            _txtReward.enabled = false;
            _imgLock.enabled = true;
            _btnLock.SetActive(false);
            // The photo stops receiving raycasts and the lock button is hidden, so clicks cannot
            // reach _OnClick in this state.
            _imgPhoto.raycastTarget = false;
            _txtProgress.enabled = false;
            _imgName.enabled = false;
            _slider.gameObject.SetActive(false);
            _imgPhoto.material = _matGrey;
            _imgLock.material = _matGrey;
            _conCompleteReward.SetActive(false);
        }
    }

    private void _OnClick()
    {
        // Clicks do nothing until the condition is met.
        if (Singleton<HTravelManager>.Instance.IsCompleted(_data.condition))
        {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            if (!Singleton<HTravelManager>.Instance.states.unlockTravels.Contains(_data.id))
            {
                // Unlocking and the redraw happen only inside the callback passed to the ad
                // controller.
                PrironorAdController.GetInstance().CheckAndShowVideoAd(14, () =>
                {
                    Singleton<HTravelManager>.Instance.Unlock(_data.id);
                    UpdateContent(_data);
                }, null, 0, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
            }
            else if (Singleton<HTravelManager>.Instance.IsCompleted(_data.id))
            {
                SingletonMono<PopupManager>.Instance.HideHPopup("PopupTravelMain");
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupTravelComplete", _data);
            }
            else if (Singleton<HApartmentManager>.Instance.GetCheckedInCount() > 0)
            {
                SingletonMono<PopupManager>.Instance.HideHPopup("PopupTravelMain");
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupTravelSelectCat", _data);
                TrackUtil.CustomEvent("travel", "to_select_cat", _data.id.ToString(), string.Empty); //流程统计
            }
            else
            {
                PopupFloatingTips.ShowTips(HLocalizationManager.Localize("apartment_no_cat_checkin"));
            }

            // The tutorial click is logged whichever branch above was taken.
            if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment_Tour))
            { 
                TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "travel_item", _data.id.ToString(), string.Empty); //点击区域
            }
        }
    }
}
