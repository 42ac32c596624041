/*
 * Theme-background browser popup. Show uses the player's max level to set how many backgrounds can
 * be browsed. It opens on the current background, or jumps once to the newest unseen one, and
 * shows a banner ad. The tags, the arrows and the HBGManager state event all move or refresh the
 * selected index. From that index, _UpdateContent rebuilds the photo, name, time text, action
 * buttons and tag highlight. The action buttons unlock the selected background through a video, a
 * share, sign-in, the lottery or a trial video, or apply a background the player already owns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupBackgroundBox : Popup
{
    [SerializeField]
    private Sprite[] _spPhotos;

    [SerializeField]
    private Sprite[] _spNames;

    [SerializeField]
    private Image[] _imgTags;

    [SerializeField]
    private GameObject _btnClose;

    [SerializeField]
    private GameObject _btnShare;

    [SerializeField]
    private GameObject _btnVideo;

    [SerializeField]
    private GameObject _btnReplace;

    [SerializeField]
    private GameObject _btnSign;

    [SerializeField]
    private GameObject _btnTry;

    [SerializeField]
    private GameObject _btnLottery;

    [SerializeField]
    private GameObject _btnArrowLeft;

    [SerializeField]
    private GameObject _btnArrowRight;

    [SerializeField]
    private Text _txtContent;

    [SerializeField]
    private Image _imgPhoto;

    [SerializeField]
    private Image _imgName;

    [SerializeField]
    private Text _txtName;

    [SerializeField]
    private Text _txtTime;

    [SerializeField]
    private ScrollRect _scroller;

    /// <summary>
    /// Real time of the last share click; 0 means no share is pending.
    /// </summary>
    private float _shareActionBeginTime;

    /// <summary>
    /// Selected background; the arrows keep it between 0 and _maxIndex.
    /// </summary>
    private int _typeIndex;

    /// <summary>
    /// Last browsable index: the types length minus one, or 3 below max level 8.
    /// </summary>
    private int _maxIndex;

    private void Start()
    {
        EventTriggerListener.Get(_btnClose).onClick += _OnClickBtnClose;
        EventTriggerListener.Get(_btnShare).onClick += _OnClickBtnShare;
        EventTriggerListener.Get(_btnVideo).onClick += _OnClickBtnVideo;
        EventTriggerListener.Get(_btnSign).onClick += _OnClickBtnSign;
        EventTriggerListener.Get(_btnLottery).onClick += _OnClickBtnLottery;
        EventTriggerListener.Get(_btnReplace).onClick += _OnClickBtnReplace;
        EventTriggerListener.Get(_btnArrowLeft).onClick += _OnClickBtnArrowLeft;
        EventTriggerListener.Get(_btnArrowRight).onClick += _OnClickBtnArrowRight;
        EventTriggerListener.Get(_btnTry).onClick += _OnClickBtnTry;

        // A tag without a Button gets one added, so every tag image is clickable.
        for (int i = 0, max = _imgTags.Length; i < max; ++i)
        {
            var btn = _imgTags[i].GetComponent<Button>();
            if (btn == null)
            {
                btn = _imgTags[i].gameObject.AddComponent<Button>();
            }

            // btn is declared inside the loop, so each closure captures its own tag's button
            // rather than the last one.
            btn.onClick.AddListener(() => { _OnClickBtnTag(btn.gameObject); });
        }

        // Refreshes on manager state changes, so a background granted from an ad callback shows up
        // while the popup is open.
        Singleton<HBGManager>.Instance.onStateUpdated += Instance_onStateUpdated;
    }

    private void _OnClickBtnTry(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // Same video flow as the video button, but with its own ad id and true as the second
        // argument to ReceiveBackground.
        PrironorAdController.GetInstance().CheckAndShowVideoAd(9, () => { Singleton<HBGManager>.Instance.ReceiveBackground(_typeIndex, true); }, null, 27);
        TrackUtil.CustomEvent("video_bg_try", _typeIndex.ToString());
    }

    private void _OnClickBtnTag(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // Maps the clicked tag back to its position in _imgTags, which is the background index.
        for (int i = 0, max = _imgTags.Length; i < max; ++i)
        {
            if (_imgTags[i].gameObject == go)
            {
                _typeIndex = i;
                _UpdateContent();
            }
        }
    }

    private void _OnClickBtnArrowRight(GameObject go)
    {
        // At the last index the click is ignored, with no sound.
        if (_typeIndex < _maxIndex)
        {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            ++_typeIndex;
            _UpdateContent();
        }
    }

    private void _OnClickBtnArrowLeft(GameObject go)
    {
        if (_typeIndex > 0)
        {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            --_typeIndex;
            _UpdateContent();
        }
    }

    private void Instance_onStateUpdated()
    {
        if (IsShow)
        {
            _UpdateContent();
        }
    }

    private void _OnClickBtnShare(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        _shareActionBeginTime = Time.realtimeSinceStartup;
        // Indices 0, 1 and anything above 10 keep this default image; indices 2 to 10 each get
        // their own.
        var imgName = "Share_Summer";
        switch (_typeIndex)
        {
            case 2:
                imgName = "Share_MidAutumn";
                break;
            case 3:
                imgName = "Share_Autumn";
                break;
            case 4:
                imgName = "Share_School";
                break;
            case 5:
                imgName = "Share_LateAutumn";
                break;
            case 6:
                imgName = "Share_Halloween";
                break;
            case 7:
                imgName = "Share_Christmas";
                break;
            case 8:
                imgName = "Share_NewYear2020";
                break;
            case 9:
                imgName = "Share_ValentineDay";
                break;
            case 10:
                imgName = "Share_LvYeMiaoZong";
                break;
        }

        HCanvasShare.Show(HCanvasShare.Type.Summer, 0, "18", imgName);
        TrackUtil.CustomEvent("share_bg", _typeIndex.ToString());
    }

    IEnumerator _WaitReward()
    {
        yield return new WaitForSeconds(3f);
        if (IsShow)
        {
            Singleton<HBGManager>.Instance.ReceiveBackground(_typeIndex, false);
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            // Credits the share only for a stamped click, more than 3 real seconds away and the
            // popup still open; the stamp is then cleared so one click counts once.
            if (_shareActionBeginTime > 1f && Time.realtimeSinceStartup - _shareActionBeginTime > 3f && IsShow)
            {
                Singleton<HBGManager>.Instance.ReceiveBackground(_typeIndex, false);
            }

            _shareActionBeginTime = 0f;
        }
    }

    private void _OnClickBtnVideo(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // The background is granted from the success callback, and the state event then refreshes
        // the view.
        PrironorAdController.GetInstance()
            .CheckAndShowVideoAd(9, () => { Singleton<HBGManager>.Instance.ReceiveBackground(_typeIndex, false); }, null, 0);
        TrackUtil.CustomEvent("video_bg", _typeIndex.ToString());
    }

    private void _OnClickBtnSign(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupDailySign");
        // Closes this popup after opening the sign-in popup, which is where index 4 is unlocked.
        MoveOutScreen();
        TrackUtil.CustomEvent("sign_bg", _typeIndex.ToString());
    }

    private void _OnClickBtnLottery(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowPopupLuckyDraw();
        MoveOutScreen();
        TrackUtil.CustomEvent("lottery_bg", _typeIndex.ToString());
    }

    private void _OnClickBtnReplace(GameObject go)
    {
        // Applies the selected background, then closes the popup and removes the banner shown in
        // Show.
        Singleton<HBGManager>.Instance.ChangeBackground(_typeIndex);
        MoveOutScreen();
        PrironorAdController.GetInstance().RemoveBannerAd();
    }

    private void _OnClickBtnClose(GameObject go)
    {
        MoveOutScreen();
        PrironorAdController.GetInstance().RemoveBannerAd();
    }

    public void Show()
    {
        // Starts from the full list; the else branch below caps it at 3 for players below max
        // level 8.
        _maxIndex = Singleton<HBGManager>.Instance.types.Length - 1;

        if (PlayerPrefsManager.MaxLevel >= 8)
        {
            _imgTags[4].gameObject.SetActive(true);
            _imgTags[5].gameObject.SetActive(true);
            _imgTags[6].gameObject.SetActive(true);
            _imgTags[7].gameObject.SetActive(true);
            _imgTags[8].gameObject.SetActive(true);
            _imgTags[9].gameObject.SetActive(true);
            _imgTags[10].gameObject.SetActive(true);
        }
        else
        {
            _imgTags[4].gameObject.SetActive(false);
            _imgTags[5].gameObject.SetActive(false);
            _imgTags[6].gameObject.SetActive(false);
            _imgTags[7].gameObject.SetActive(false);
            _imgTags[8].gameObject.SetActive(false);
            _imgTags[9].gameObject.SetActive(false);
            _imgTags[10].gameObject.SetActive(false);
            _maxIndex = 3;
        }

        _typeIndex = Singleton<HBGManager>.Instance.GetCurrentBackground();

        // If the player has not yet looked at the newest reachable background, the popup opens on
        // it and records it as looked at. Example: lookedMaxIndex 3 and _maxIndex 10 opens on
        // index 10.
        if (Singleton<HBGManager>.Instance.state.lookedMaxIndex < _maxIndex)
        {
            _typeIndex = _maxIndex;
            Singleton<HBGManager>.Instance.TryChangeLookedMaxIndex(_typeIndex);
        }

        _UpdateContent();
        MoveInScreen();
        PrironorAdController.GetInstance().CheckAndShowBannerAd(14);
    }

    private void _UpdateContent()
    {
        // The arrows hide at the ends of the 0.._maxIndex range.
        _btnArrowLeft.SetActive(_typeIndex > 0);
        _btnArrowRight.SetActive(_typeIndex < _maxIndex);

        _imgPhoto.sprite = _spPhotos[_typeIndex];

        if (_spNames[_typeIndex] != null)
        {
            _imgName.sprite = _spNames[_typeIndex];
            _imgName.enabled = true;
        }
        else
        {
            _imgName.enabled = false;
        }

        _txtName.text = HLocalizationManager.Localize("theme_background_" + _typeIndex);

        // Three cases set the action buttons: the selected background is in use, owned but not in
        // use, or locked.
        if (Singleton<HBGManager>.Instance.GetCurrentBackground() == _typeIndex)
        {
            _btnReplace.SetActive(false);
            _btnVideo.SetActive(false);
            _btnShare.SetActive(false);
            _btnSign.SetActive(false);
            _btnLottery.SetActive(false);
            _btnTry.SetActive(false);

            _txtContent.text = HLocalizationManager.Localize("theme_bg_current");
            var day = Singleton<HBGManager>.Instance.GetLeftDays(_typeIndex);
            // GetLeftDays returns -1 for a background with no expiry, which is shown as the
            // forever text.
            _txtTime.text = day == -1 ? HLocalizationManager.Localize("theme_time_left_forever") : HLocalizationManager.Localize("theme_time_left", day);
        }
        else if (Singleton<HBGManager>.Instance.IsBackgroundEnable(_typeIndex))
        {
            _btnReplace.SetActive(true);
            _btnVideo.SetActive(false);
            _btnShare.SetActive(false);
            _btnSign.SetActive(false);
            _btnLottery.SetActive(false);
            _btnTry.SetActive(false);

            _txtContent.text = HLocalizationManager.Localize("theme_bg_to_replace");
            var day = Singleton<HBGManager>.Instance.GetLeftDays(_typeIndex);
            _txtTime.text = day == -1 ? HLocalizationManager.Localize("theme_time_left_forever") : HLocalizationManager.Localize("theme_time_left", day);
        }
        else
        {
            _btnReplace.SetActive(false);
            // Locked backgrounds: index 4 unlocks through sign-in, index 5 through the lottery or
            // a trial video, and every other index through a video or a share, with the share
            // button shown only when the switch manager enables it.
            switch (_typeIndex)
            {
                case 4:
                    _btnSign.SetActive(true);
                    _btnLottery.SetActive(false);
                    _btnVideo.SetActive(false);
                    _btnShare.SetActive(false);
                    _btnTry.SetActive(false);
                    _txtContent.text = HLocalizationManager.Localize("theme_bg_to_receive_" + _typeIndex);
                    break;
                case 5:
                    _btnSign.SetActive(false);
                    _btnLottery.SetActive(true);
                    _btnVideo.SetActive(false);
                    _btnShare.SetActive(false);
                    _btnTry.SetActive(true);
                    _txtContent.text = HLocalizationManager.Localize("theme_bg_to_receive_" + _typeIndex);
                    break;
                default:
                    _btnSign.SetActive(false);
                    _btnLottery.SetActive(false);
                    _btnVideo.SetActive(true);
                    _btnShare.SetActive(Singleton<HSwitchManager>.Instance.isShareEnable);
                    _btnTry.SetActive(false);
                    _txtContent.text = HLocalizationManager.Localize("theme_bg_to_receive");
                    break;
            }

            // Index 5 uses the no-limit text; every other locked background shows the time-limited
            // text.
            _txtTime.text = _typeIndex == 5 ? HLocalizationManager.Localize("theme_time_limit_forever") : HLocalizationManager.Localize("theme_time_limit");

            // Logged each time a locked background is displayed.
            TrackUtil.CustomEvent("AD_display", (9).ToString());
        }

        // Index 0 never shows time text, whichever case filled it above.
        _txtTime.enabled = _typeIndex > 0;

        // The selected tag is full colour at 156 units; the others are grey at 128.
        for (int i = 0, max = _imgTags.Length; i < max; ++i)
        {
            if (i == _typeIndex)
            {
                _imgTags[i].color = Color.white;
                _imgTags[i].rectTransform.sizeDelta = new Vector2(156f, 156f);
            }
            else
            {
                _imgTags[i].color = new Color(0.6f, 0.6f, 0.6f);
                _imgTags[i].rectTransform.sizeDelta = new Vector2(128f, 128f);
            }
        }

        // Scrolling only applies when all tags are visible; with 11 tags, index 5 gives 5 / 10 =
        // 0.5, the middle of the strip.
        if (PlayerPrefsManager.MaxLevel >= 8)
        {
            _scroller.horizontalNormalizedPosition = (float)_typeIndex / (_imgTags.Length - 1);
        }
    }
}
