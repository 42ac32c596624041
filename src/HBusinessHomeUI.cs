/*
 * Business-mode home overlay that shows the panel for the current business sub-scene and routes
 * its plant, cat bring-up and shop buttons to scene changes. It turns itself on only while the
 * scene manager is in Business mode, refreshing its content on each mode change, and greys out the
 * plant and shop buttons while they are not yet available. Awake stores a static instance so other
 * code can reach the heart transforms and the plant panel component.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;

public class HBusinessHomeUI: MonoBehaviour
{
    [SerializeField]
    GameObject      _conCatBringUp;

    [SerializeField]
    GameObject      _conBPlant;

    [SerializeField]
    GameObject      _conBShop;

    [SerializeField]
    Button[]        _btnCatBringUp;

    [SerializeField]
    Button[]        _btnShop;

    [SerializeField]
    Button[]        _btnPlant;

    [SerializeField]
    Material        _matGrey;

    public Transform          heartCatBringUp;

    public Transform          heartBPlant;

    public Transform          heartBShop;

    /// <summary>
    /// Holds the most recently awoken overlay; it stays null until Awake runs.
    /// </summary>
    static HBusinessHomeUI  _instance;

    // ----------------------------------------------
    public HBusinessPlantHomeUI uiBPlant { get { return _conBPlant.GetComponent<HBusinessPlantHomeUI>(); } }
    public static HBusinessHomeUI instance { get { return _instance; } }

    // ----------------------------------------------
    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        
        // Start only subscribes, so visibility and panel content first change on the next
        // mode-change event.
        SingletonMono<HCatSceneManager>.Instance.onModeChanged += Instance_onModeChanged;
        // Each array may hold several buttons for the same action, and every button in it gets the
        // same handler.
        for (int i = 0; i < _btnCatBringUp.Length; ++i) {
            _btnCatBringUp[i].onClick.AddListener(_OnClickBtnBringUp);
        }
        for (int i = 0; i < _btnShop.Length; ++i) {
            _btnShop[i].onClick.AddListener(_OnClickBtnShop);
        }
        for (int i = 0; i < _btnPlant.Length; ++i) {
            _btnPlant[i].onClick.AddListener(_OnClickBtnPlant);
        }
    }

    void _OnClickBtnPlant()
    {
        // The plant scene opens only once the owner cat has grown up; otherwise a localized
        // floating tip is shown instead.
        if (Singleton<CatBringUpManager>.Instance.GetOwnerCat().IsGrowUped) {
            SingletonMono<HCatSceneManager>.Instance.GotoBusiness(HCatSceneManager.BusinessSceneType.Default);
        } else {
            var localizedStr = HLocalizationManager.Localize("menu_item_bplant_tip");
            PopupFloatingTips.ShowTips(localizedStr, 0f);
        }
    }

    void _OnClickBtnBringUp()
    {
        SingletonMono<HCatSceneManager>.Instance.GotoBusiness(HCatSceneManager.BusinessSceneType.CatBringUp);
    }

    void _OnClickBtnShop()
    {   
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // A locked shop opens the unlock dialog instead of switching scenes.
        if (Singleton<HBusinessShopManager>.Instance.states.isUnlocked) {
            SingletonMono<HCatSceneManager>.Instance.GotoBusiness(HCatSceneManager.BusinessSceneType.Shop);
        } else {
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupUnlockShopDialog");
        }
    }

    void Instance_onModeChanged()
    {
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business) {
            _UpdateContent();
            gameObject.SetActive(true);
        } else {
            gameObject.SetActive(false);
        }
    }

    void _UpdateContent()
    {
        // Exactly one panel is shown for each known sub-scene type; any other type leaves the
        // panels as they were.
        switch (SingletonMono<HCatSceneManager>.Instance.businessSceneType) {
        case HCatSceneManager.BusinessSceneType.Default:
            _conBPlant.SetActive(true);
            _conCatBringUp.SetActive(false);
            _conBShop.SetActive(false);
            break;
        case HCatSceneManager.BusinessSceneType.CatBringUp:
            _conBPlant.SetActive(false);
            _conCatBringUp.SetActive(true);
            _conBShop.SetActive(false);
            break;
        case HCatSceneManager.BusinessSceneType.Shop:
            _conBPlant.SetActive(false);
            _conCatBringUp.SetActive(false);
            _conBShop.SetActive(true);
            break;
        default:
            break;
        }
        // Setting the material to _matGrey greys a button, and null restores the image's default.
        // The plant button stays grey until the cat has grown up. The shop button stays grey
        // unless the shop is unlocked or the inventory holds at least the
        // "bshop_unlock_plant_type" count of plant states (default 2). For example, one plant type
        // with the shop locked is grey and two are not. The shop click handler tests isUnlocked
        // alone.
        var bActive = Singleton<CatBringUpManager>.Instance.GetOwnerCat().IsGrowUped;
        for (int i = 0; i < _btnPlant.Length; i++) {
            _btnPlant[i].image.material = bActive ? null : _matGrey;
        }
        bActive = Singleton<HBusinessShopManager>.Instance.states.isUnlocked 
            || Singleton<HBusinessPlantManager>.Instance.GetInventoryPlantStates().Count >= Singleton<HConfigManager>.Instance.GetOrDefault("bshop_unlock_plant_type", 2);
        for (int i = 0; i < _btnShop.Length; i++) {
            _btnShop[i].image.material = bActive ? null : _matGrey;
        }
    }
}
