/*
 * Map-style navigation menu. Awake wires five buttons to handlers that hide the menu and then ask
 * HCatSceneManager to switch scene. The shop handler instead opens an unlock dialog while the shop
 * is still locked. Show first brings the popup on screen. It then hides the button for the scene
 * the player is already in. It sets each button's interactable flag and lock tip from unlock
 * conditions held by several managers, and turns on badges for finished travel, shop hunger and
 * plants ready to reap.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPopupMenuItem : HPopup
{
    public const string NAME = "PopupMenuItem";
    [Header("Button")]
    [SerializeField] private Button _btnBoard;
    [SerializeField] private Button _btnApartment;
    [SerializeField] private Button _btnBPlant;
    [SerializeField] public Button _btnCatBringUp;
    [SerializeField] public Button _btnBShop;

    [Header("Tip")]
    [SerializeField] private GameObject _conApartmentUnlockTip;
    [SerializeField] private GameObject _conCatBringUpUnlockTip;
    [SerializeField] private GameObject _conBPlantUnlockTip;
    [SerializeField] private GameObject _conBShopUnlockTip;

    [Header("NewEvent")]
    [SerializeField] private GameObject _conApartmentNewEvent;
    [SerializeField] private GameObject _conBShopHungerTip;
    [SerializeField] private GameObject _conBPlantReapTip;

    /// <summary>
    /// Listeners are added once per instance here rather than in Show, so repeated Show calls do
    /// not stack duplicate handlers.
    /// </summary>
    private void Awake()
    {
        _btnBoard.onClick.AddListener(_OnClickBtnBoard);
        _btnApartment.onClick.AddListener(_OnClickBtnApartment);
        _btnBPlant.onClick.AddListener(_OnClickBtnBusiness);
        _btnCatBringUp.onClick.AddListener(_OnClickBtnCatBringUp);
        _btnBShop.onClick.AddListener(_OnClickBtnBShop);
    }

    /// <summary>
    /// Each navigation handler hides the menu first and then requests the scene change.
    /// </summary>
    private void _OnClickBtnBoard()
    {
        MoveOutScreen();
        SingletonMono<HCatSceneManager>.Instance.GotoBoard();
    }

    private void _OnClickBtnBusiness()
    {
        MoveOutScreen();
        SingletonMono<HCatSceneManager>.Instance.GotoBusiness(HCatSceneManager.BusinessSceneType.Default);
    }

    private void _OnClickBtnApartment()
    {
        MoveOutScreen();
        SingletonMono<HCatSceneManager>.Instance.GotoApartment();
    }

    private void _OnClickBtnCatBringUp()
    {
        MoveOutScreen();
        SingletonMono<HCatSceneManager>.Instance.GotoBusiness(HCatSceneManager.BusinessSceneType.CatBringUp);
    }

    /// <summary>
    /// Only this handler plays the button sound. Show can make the shop button interactable while
    /// the shop is still locked, when three or more plants are in inventory. A click in that state
    /// lands in the else branch and opens the unlock dialog by name.
    /// </summary>
    private void _OnClickBtnBShop()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();

        if (Singleton<HBusinessShopManager>.Instance.states.isUnlocked)
        {
            SingletonMono<HCatSceneManager>.Instance.GotoBusiness(HCatSceneManager.BusinessSceneType.Shop);
        }
        else
        {
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupUnlockShopDialog", null);
        }
    }

    /// <summary>
    /// MoveInScreen runs before any visibility work, so MainGroup is active while the buttons and
    /// tips below are set.
    /// </summary>
    public override void Show(object data)
    {
        MoveInScreen();

        // The board button is hidden in Default mode and also in Business mode with the CatBringUp
        // scene. Business with Shop leaves it visible.
        var isBoardMode = SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Default;
        isBoardMode |= SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business &&
                       SingletonMono<HCatSceneManager>.Instance.businessSceneType ==
                       HCatSceneManager.BusinessSceneType.CatBringUp;

        _btnBoard.gameObject.SetActive(!isBoardMode);
        // Hidden only while already in Apartment mode.
        _btnApartment.gameObject.SetActive(SingletonMono<HCatSceneManager>.Instance.mode !=
                                           HCatSceneManager.Mode.Apartment);
        // Hidden only for Business mode with the Default business scene. In Business with Shop or
        // CatBringUp the plant button stays visible.
        _btnBPlant.gameObject.SetActive(SingletonMono<HCatSceneManager>.Instance.mode != HCatSceneManager.Mode.Business
                                        || SingletonMono<HCatSceneManager>.Instance.businessSceneType !=
                                        HCatSceneManager.BusinessSceneType.Default);
        // This button is always hidden here, though its interactable flag and tip are still set
        // below.
        _btnCatBringUp.gameObject.SetActive(false);
        // Hidden only for Business mode with the Shop scene.
        _btnBShop.gameObject.SetActive(SingletonMono<HCatSceneManager>.Instance.mode != HCatSceneManager.Mode.Business
                                       || SingletonMono<HCatSceneManager>.Instance.businessSceneType !=
                                       HCatSceneManager.BusinessSceneType.Shop);        

        // The apartment unlocks at MaxLevel 5. MaxLevel 4 gives a disabled button with the tip
        // shown; MaxLevel 5 enables it and hides the tip.
        _btnApartment.interactable = PlayerPrefsManager.MaxLevel >= 5;
        _conApartmentUnlockTip.SetActive(PlayerPrefsManager.MaxLevel < 5);

        _btnCatBringUp.interactable = Singleton<CatBringUpManager>.Instance.IsCatBringUpOpen;
        _conCatBringUpUnlockTip.SetActive(!Singleton<CatBringUpManager>.Instance.IsCatBringUpOpen);

        // The plant button needs the owner cat to be grown up, and the tip is the inverse of that
        // flag.
        _btnBPlant.interactable = Singleton<CatBringUpManager>.Instance.GetOwnerCat().IsGrowUped;
        _conBPlantUnlockTip.SetActive(!Singleton<CatBringUpManager>.Instance.GetOwnerCat().IsGrowUped);
        
        // Either condition enables the shop. A locked shop with 2 inventory plants stays disabled
        // with its tip; the same shop with 3 plants is enabled.
        if (Singleton<HBusinessShopManager>.Instance.states.isUnlocked || Singleton<HBusinessPlantManager>.Instance.GetInventoryPlantStates().Count >= 3)
        {
            _btnBShop.interactable = true;
            _conBShopUnlockTip.SetActive(false);
        }
        else
        {
            _btnBShop.interactable = false;
            _conBShopUnlockTip.SetActive(true);           
        }

        _UpdateApartmentNewEvent();
        // The hunger badge needs both a completed upper shelf and a hunger point of zero or below.
        _conBShopHungerTip.SetActive(Singleton<HBusinessShopManager>.Instance.states.isCompleteUpperShelf && Singleton<HBusinessShopManager>.Instance.GetHungerPoint() <= 0);
        _conBPlantReapTip.SetActive(Singleton<HBusinessPlantManager>.Instance.IsReapEnable());

        // While the Apartment special tutorial step runs, a hand is pointed at the apartment
        // button with a fixed offset.
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment))
        {
            PopupSpecialTutorial.Instance.ShowHand(_btnApartment.gameObject, new Vector3(100f, -65f), "tutorial_apartment_unlock");
        }

        // The tutorial route is appended to the event name.
        TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "map", string.Empty, string.Empty);
    }

    /// <summary>
    /// Lights the apartment badge when a travel's remaining time has reached zero, or when the
    /// apartment manager reports its scene-open tip.
    /// </summary>
    private void _UpdateApartmentNewEvent()
    {
        var travelState = Singleton<HTravelManager>.Instance.states;

        // Only a positive travelId is looked up. Zero or less clears the badge before the fallback
        // check.
        if (travelState.travelId > 0)
        {
            var travelData = Singleton<HTravelManager>.Instance.GetTravelData(travelState.travelId);
            var currentTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            var duration = Singleton<HTravelManager>.Instance.GetTravelDuration();
            // remainTime = start + duration - now - videoBuff, in the units DateTimeUtil returns.
            // For example, start 1000, duration 600, now 1500 and videoBuff 100 give 0, so the
            // badge shows.
            var remainTime = travelState.time + duration - currentTime - travelState.videoBuff;

            _conApartmentNewEvent.SetActive(remainTime <= 0);
        }
        else
        {
            _conApartmentNewEvent.SetActive(false);
        }

        // This check runs after the travel check and can only turn the badge on, never off.
        if (!_conApartmentNewEvent.activeSelf && Singleton<HApartmentManager>.Instance.IsSceneOpenTipEnable())
        {
            _conApartmentNewEvent.SetActive(true);
        }
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }
}
