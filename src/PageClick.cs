/*
 * Drives the home screen's button bar. It wires clicks to popups, and it locks, greys or reveals
 * buttons and tip markers based on PlayerPrefsManager.MaxLevel and the state of several managers.
 * Start registers the handlers, records button positions and subscribes to user-data, background,
 * switch, scene-mode and achievement events, most of which lead into _UpdateContent; OnDestroy
 * removes the same subscriptions. Each _UpdateContent pass ends by starting a coroutine that waits
 * for popups to close and may then point a tutorial hand at one button. Other scripts call the
 * public methods to toggle the shop, the double-money sprites and the exclamation markers.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
public class PageClick : SingletonMono<PageClick>
{
    [SerializeField]
    private GameObject ButtonShop;
    [SerializeField]
    private Button ButtonShopScript;
    [SerializeField]
    private Image ImageButtonShop;
    [SerializeField]
    private Image ImageButtonDoubleMoney;
    [SerializeField]
    private Button ButtonDoubleMoneyScript;
    [SerializeField]
    private GameObject ButtonAchievement;
    [SerializeField]
    private GameObject ButtonBBS;
    [SerializeField]
    private GameObject ButtonOptions;
    [SerializeField]
    private GameObject ButtonUpgrade;
    [SerializeField]
    private GameObject ButtonDoubleMoney;
    [SerializeField]
    private GameObject ButtonAlbum;
    [SerializeField]
    private GameObject ButtonShare;
    [SerializeField]
    private Sprite[] SpriteButtonShop = new Sprite[2];
    [SerializeField]
    private Sprite[] SpriteButtonDoubleMoney = new Sprite[4];
    [SerializeField]
    private RectTransform ImageExclamationShop;
    [SerializeField]
    private RectTransform ImageExclamationAchievement;
    [SerializeField]
    private RectTransform TopCenterGroupRectTransform;
    [SerializeField]
    private RectTransform ImageLogoRectTransform;
    [SerializeField]
    private GameObject ButtonLuckyDraw;
    [SerializeField]
    private GameObject _imgReplaceBGRedPoint;
    [SerializeField]
    private GameObject _btnReplaceBG;
    [SerializeField]
    private GameObject _btnCombine;
    [SerializeField]
    private GameObject _btnCombineHand;
    [SerializeField]
    private Image _btnApartment;
    [SerializeField]
    private GameObject _conApartmentUnlockTip;
    [SerializeField]
    private Material _matGrey;
    [SerializeField]
    private Image _imgAlbumTip;

    /// <summary>
    /// Album button position captured in Start, before ChangeDoubleEarnButtonState reads it.
    /// </summary>
    private Vector3 albumOriginalPos;
    /// <summary>
    /// Double-money button position from Start; ChangeDoubleEarnButtonState offers it as the
    /// album's alternative position.
    /// </summary>
    private Vector3 doubleMoneyOrignialPos;
    [SerializeField]
    private GameObject _conGatherHandAuto;

    private void Start()
    {
        //添加按钮點擊事件
        EventTriggerListener.Get(ButtonShop).onClick += OnClickEvent;
        // Each of these buttons shares OnClickEvent, which tells them apart by comparing the
        // clicked object with each field.
        EventTriggerListener.Get(ButtonAchievement).onClick += OnClickEvent;
        EventTriggerListener.Get(ButtonBBS).onClick += OnClickEvent;
        EventTriggerListener.Get(ButtonOptions).onClick += OnClickEvent;
        EventTriggerListener.Get(ButtonUpgrade).onClick += OnClickEvent;
        EventTriggerListener.Get(ButtonDoubleMoney).onClick += OnClickEvent;
        EventTriggerListener.Get(ButtonAlbum).onClick += OnClickEvent;
        EventTriggerListener.Get(ButtonLuckyDraw).onClick += OnClickEvent;
        EventTriggerListener.Get(_btnReplaceBG).onClick += _OnClickBtnReplaceBG;
        EventTriggerListener.Get(_btnCombine).onClick += _OnClickBtnCombine;
        EventTriggerListener.Get(_btnCombineHand).onClick += _OnClickBtnCombineHand;

        // Both positions must be stored before ChangeDoubleEarnButtonState below, which assigns
        // one of them to the album button.
        albumOriginalPos = ButtonAlbum.transform.localPosition;
        doubleMoneyOrignialPos = ButtonDoubleMoney.transform.localPosition;
        ChangeDoubleEarnButtonState();
        ChangeBBSButtonState();
        // The shop unlocks from MaxLevel 6; below that, ChangeShopState shows the locked sprite
        // and blocks input.
        ChangeShopState(PlayerPrefsManager.MaxLevel >= 6);
        // Runs the first refresh directly, before the event subscriptions below exist.
        _UpdateContent();

        // These subscriptions are removed in OnDestroy, so no source keeps a reference to this
        // object after it is destroyed.
        PlayerPrefsManager.onUserDataUpdated += PlayerPrefsManager_onUserDataUpdated;
        HBGManager.Instance.onStateUpdated += Instance_onStateUpdated;
        HSwitchManager.Instance.onSwitchUpdated += Instance_onSwitchUpdated;
        HCatSceneManager.Instance.onModeChanged += Instance_onModeChanged;
        HAchievementManager.Instance.onStateUpdated += Instance_onStateUpdated;
        SetHandStateAuto(false);
    }

    private void OnDestroy()
    {
        PlayerPrefsManager.onUserDataUpdated -= PlayerPrefsManager_onUserDataUpdated;
        HBGManager.Instance.onStateUpdated -= Instance_onStateUpdated;
        HSwitchManager.Instance.onSwitchUpdated -= Instance_onSwitchUpdated;
        HCatSceneManager.Instance.onModeChanged -= Instance_onModeChanged;
        HAchievementManager.Instance.onStateUpdated -= Instance_onStateUpdated;
    }

    private void Instance_onModeChanged()
    {
        // Refreshes only when the scene returns to Default mode; switches into other modes leave
        // the buttons as they were.
        if (HCatSceneManager.Instance.mode == HCatSceneManager.Mode.Default) {
            _UpdateContent();
        }
    }

    private void Instance_onSwitchUpdated()
    {
        ChangeBBSButtonState();
    }

    /// <summary>
    /// One handler serves both HBGManager and HAchievementManager, because either change can alter
    /// the background red point or the album tip.
    /// </summary>
    private void Instance_onStateUpdated()
    {
        _UpdateContent();
    }

    private void PlayerPrefsManager_onUserDataUpdated()
    {
        _UpdateContent();
    }

    private void _OnClickBtnChaneCat(GameObject go)
    {
    }

    private void _OnClickBtnCombine(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowPopupAutoCombine();
    }

    private void _OnClickBtnCombineHand(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowPopupAutoCombine();
    }

    public void SetHandStateAuto(bool isShow)
    {
        // The container is hidden whatever isShow holds.
        _conGatherHandAuto.SetActive(false);
    }

    private void _OnClickBtnReplaceBG(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowPopupBackgroundBox();
    }

    private void _UpdateContent()
    {
        //lucku draw
        if (PlayerPrefsManager.MaxLevel >= 7) {
            ButtonLuckyDraw.SetActive(true);
        } else {
            ButtonLuckyDraw.SetActive(false);
        }

        //background replace
        if (PlayerPrefsManager.MaxLevel >= 5) {
            if (PlayerPrefsManager.MaxLevel >= 8)
                _imgReplaceBGRedPoint.SetActive(HBGManager.Instance.state.lookedMaxIndex < HBGManager.Instance.types.Length - 1);
            else
                _imgReplaceBGRedPoint.SetActive(HBGManager.Instance.state.lookedMaxIndex < 3);
            _btnReplaceBG.GetComponent<Image>().material = null;
            _btnReplaceBG.GetComponent<Button>().enabled = true;
        } else {
            _imgReplaceBGRedPoint.SetActive(false);
            // While locked, the grey material marks the button and disabling the Button component
            // stops clicks.
            _btnReplaceBG.GetComponent<Image>().material = _matGrey;
            _btnReplaceBG.GetComponent<Button>().enabled = false;
        }

        //apartment apartment
        if (PlayerPrefsManager.MaxLevel >= 5 || HSpecialTutorialManager.Instance.route == 1) {
            _btnApartment.material = null;
            _btnApartment.raycastTarget = true;
            _conApartmentUnlockTip.SetActive(false);
        } else {
            _btnApartment.material = _matGrey;
            _btnApartment.raycastTarget = false;
            _conApartmentUnlockTip.SetActive(true);
        }

        _imgAlbumTip.gameObject.SetActive(HAchievementManager.Instance.IsReceiveEnable());

        // Each refresh starts a new tutorial check, so any data, state or mode event can trigger a
        // tutorial once popups close.
        CheckShowTutorial();
    }

    public void CheckShowTutorial()
    {
        StartCoroutine(_CheckShowTutorial());
    }

    private IEnumerator _CheckShowTutorial()
    {
        //wait ui init
        yield return null;
        //wait home popup
        while (SingletonMono<PopupManager>.Instance.HasOtherPageShow())
            yield return null;

        //check apartment
        if (!HSpecialTutorialManager.Instance.IsRunning()
                && !HSpecialTutorialManager.Instance.IsComplete(HSpecialTutorialType.Apartment)
                && PlayerPrefsManager.MaxLevel == 5) {
            HSpecialTutorialManager.Instance.Run(HSpecialTutorialStep.Apartment);
            // The vector is the hand's offset from the apartment button; the string is passed to
            // ShowHand along with it.
            PopupSpecialTutorial.Instance.ShowHand(_btnApartment.gameObject, new Vector3(100f, -35f), "tutorial_apartment_unlock");
        }
        //check lucky draw
        else if (!HSpecialTutorialManager.Instance.IsRunning()
            && PlayerPrefsManager.MaxLevel == 7
            && PlayerPrefsManager.GainDialFirstReward
            && PlayerPrefsManager.LuckyDrawNumber == 0) {
            HSpecialTutorialManager.Instance.Run(HSpecialTutorialStep.Lottery);
            PopupSpecialTutorial.Instance.ShowHand(ButtonLuckyDraw, new Vector3(0, -50f), "tutorial_lottery", Vector3.up * 400);
        } else if (HSpecialTutorialManager.Instance.IsRunning(HSpecialTutorialStep.Book)) {
            PopupSpecialTutorial.Instance.ShowHand(ButtonAlbum, new Vector3(60f, -80f, 0), "tutorial_book", Vector3.down * 300);
        } else if (!HSpecialTutorialManager.Instance.IsRunning()
                 && !HSpecialTutorialManager.Instance.IsComplete(HSpecialTutorialType.FlowerOrnament)) {
            // Flower-ornament tutorial: when any seed state is matured, the type is marked
            // complete before its step runs, so later checks will not offer it again.
            List<HFlowerPlantManager.HFlowerSeedStateItem> seedStates = HFlowerPlantManager.Instance.seedStates;
            HFlowerPlantManager.HFlowerSeedStateItem matured = seedStates.Find(it => it.isMatured);
            if (matured != null) {
                HSpecialTutorialManager.Instance.Complete(HSpecialTutorialType.FlowerOrnament);
                HSpecialTutorialManager.Instance.Run(HSpecialTutorialStep.FlowerOrnament);
                PopupSpecialTutorial.Instance.ShowHand(ButtonAlbum, new Vector3(60f, -80f, 0), "tutorial_flowerornament", Vector3.down * 300);
            }
        }
    }

    private void OnClickEvent(GameObject gameObjectClick)
    {
        // Runs before dispatch on every registered click.
        ChangeDoubleEarnButtonState();
        if (gameObjectClick.Equals(ButtonShop)) {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            SingletonMono<PopupManager>.Instance.ShowPopupShop();
        } else if (gameObjectClick.Equals(ButtonOptions)) {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            SingletonMono<PopupManager>.Instance.ShowPopupOption();
        } else if (gameObjectClick.Equals(ButtonUpgrade)) {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            SingletonMono<PopupManager>.Instance.ShowPopupUpgradeBox();
        } else if (gameObjectClick.Equals(ButtonDoubleMoney)) {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            SingletonMono<PopupManager>.Instance.ShowPopupDoubleMoney();
        } else if (gameObjectClick.Equals(ButtonAlbum)) {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            SingletonMono<PopupManager>.Instance.ShowPopupPhotoBook();
        } else if (gameObjectClick.Equals(ButtonLuckyDraw)) {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            SingletonMono<PopupManager>.Instance.ShowPopupLuckyDraw();
            // The tracking event goes out only while the Lottery tutorial step is running; its
            // name joins "tutorial" with the tutorial route, so route 1 gives "tutorial1".
            if (HSpecialTutorialManager.Instance.IsRunning(HSpecialTutorialStep.Lottery)) {
                TrackUtil.CustomEvent("tutorial" + HSpecialTutorialManager.Instance.route, "lottery_main", string.Empty, string.Empty);
            }
        } else if (gameObjectClick.Equals(ButtonBBS)) {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            PrironorSDKController.GetInstance().ShowBBS();
        }
    }

    /// <summary>
    /// Both the Button component and the image's raycastTarget are switched, so a locked shop
    /// neither reacts to presses nor takes raycasts.
    /// </summary>
    public void ChangeShopState(bool unlcok)
    {
        ButtonShopScript.enabled = unlcok;
        ImageButtonShop.raycastTarget = unlcok;
        ImageButtonShop.sprite = SpriteButtonShop[unlcok ? 0 : 1];
    }

    private void ChangeDoubleEarnButtonState()
    {
        // Once the double-money button is active, later calls return at once and leave the album
        // position untouched.
        if (ButtonDoubleMoney.activeSelf) {
            return;
        }
        bool enable = true;
        ButtonDoubleMoney.SetActive(enable);
        // With enable true the album returns to its stored original position.
        ButtonAlbum.transform.localPosition = enable ? albumOriginalPos : doubleMoneyOrignialPos;
    }

    private void ChangeBBSButtonState()
    {
        // Called from Start and on every switch update; both calls leave the BBS and achievement
        // buttons inactive.
        ButtonBBS.SetActive(false);
        ButtonAchievement.SetActive(false);
    }

    /// <summary>
    /// time above 0 selects sprites 2 and 3, anything else (zero or negative) selects 0 and 1.
    /// </summary>
    public void ChangeDoubleMoneyState(int time)
    {
        if (time > 0) {
            ImageButtonDoubleMoney.sprite = SpriteButtonDoubleMoney[2];
            // SpriteState is a struct, so it is copied, edited and assigned back; editing the copy
            // alone would not change the button.
            var state = ButtonDoubleMoneyScript.spriteState;
            state.pressedSprite = SpriteButtonDoubleMoney[3];
            ButtonDoubleMoneyScript.spriteState = state;
        } else {
            ImageButtonDoubleMoney.sprite = SpriteButtonDoubleMoney[0];
            var state = ButtonDoubleMoneyScript.spriteState;
            state.pressedSprite = SpriteButtonDoubleMoney[1];
            ButtonDoubleMoneyScript.spriteState = state;
        }
    }

    /// <summary>
    /// 显示商店感叹号
    /// </summary>
    public void ShowExclamationShop()
    {
        // The marker is shown by moving it to a fixed anchored offset (-135, 82) rather than
        // toggling its GameObject.
        ImageExclamationShop.anchoredPosition = Vector2.right * (-135) + Vector2.up * 82;
    }

    /// <summary>
    /// 隐藏商店感叹号
    /// </summary>
    public void HideExclamationShop()
    {
        // Hiding parks the marker at x = 10000, far outside the visible canvas, so the object
        // stays active.
        ImageExclamationShop.anchoredPosition = Vector2.right * 10000;
    }

    /// <summary>
    /// 显示成就感叹号
    /// </summary>
    public void ShowExclamationAchievement()
    {
        // Same show-by-position scheme as the shop marker, at anchored offset (-65, 55).
        ImageExclamationAchievement.anchoredPosition = Vector2.right * (-65) + Vector2.up * 55;
    }

    /// <summary>
    /// 隐藏成就感叹号
    /// </summary>
    public void HideExclamationAchievement()
    {
        ImageExclamationAchievement.anchoredPosition = Vector2.right * 10000;
    }


}
