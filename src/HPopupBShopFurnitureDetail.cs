/*
 * Shows one piece of shop furniture and lets the player buy it, level it up or equip it. Show
 * takes the furniture id as a boxed int. _UpdateContent reads the owned state, picks the data row
 * for the current level (level 1 when not owned), and sets texts, icon, buttons and panel height
 * for one of three cases: not owned, owned with a next level it can reach now, or owned with no
 * next level reachable. The buy, level-up and equip handlers only call the shop manager and never
 * redraw the popup themselves. Redrawing relies on the manager's onStateUpdated event, subscribed
 * in Start, while the popup is shown. During the BShopEquipLevelUp tutorial step, viewing
 * furniture id 1 ends the step and points a hand at the level-up button.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPopupBShopFurnitureDetail : HPopup
{
    public const string NAME = "PopupBShopFurnitureDetail";

    [SerializeField]
    private RectTransform _transContainer;
    [SerializeField]
    private Image _imgFurniture;
    [SerializeField]
    private Text _txtName;
    [SerializeField]
    private Text _txtDesc;
    [SerializeField]
    private GameObject _conCondition;
    [SerializeField]
    private Text _txtCondition;
    [SerializeField]
    private Text _txtConditionHeader;
    [SerializeField]
    private GameObject _conLevel;
    [SerializeField]
    private Text _txtFeature;
    [SerializeField]
    private GameObject _conNextLevel;
    [SerializeField]
    private Text _txtNextLevelFeature;
    [SerializeField]
    private Text _txtHeartLevelUp;
    [SerializeField]
    private Text _txtHeartBuy;
    [SerializeField]
    private Button _btnBuy;
    [SerializeField]
    private Button _btnLevelUp;
    [SerializeField]
    private Button _btnEquip;
    [SerializeField]
    private Text _txtEquiped;
    [SerializeField]
    private Button _btnClose;

    /// <summary>
    /// Id of the furniture on display, set in Show; every button handler acts on it.
    /// </summary>
    private int _furnitureId;

    private void Start()
    {
        Singleton<HBusinessShopManager>.Instance.onStateUpdated += Instance_onStateUpdated;
        _btnClose.onClick.AddListener(_OnClickBtnClose);
        _btnBuy.onClick.AddListener(_OnClickBtnBuy);
        _btnLevelUp.onClick.AddListener(_OnClickBtnLevelUp);
        _btnEquip.onClick.AddListener(_OnClickBtnEquip);
    }

    private void _OnClickBtnBuy()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        Singleton<HBusinessShopManager>.Instance.BuyFurniture(_furnitureId);
    }

    private void _OnClickBtnLevelUp()
    {
        // The tutorial hand may be pointing at this button (set at the end of _UpdateContent), so
        // it is closed before the level-up.
        if (PopupSpecialTutorial.Instance.IsShow)
        {
            PopupSpecialTutorial.Instance.Close();
        }

        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        Singleton<HBusinessShopManager>.Instance.LevelUpFurniture(_furnitureId);
    }

    private void _OnClickBtnEquip()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        Singleton<HBusinessShopManager>.Instance.EquipFurniture(_furnitureId);
    }

    private void Instance_onStateUpdated()
    {
        if (IsShow)
        {
            _UpdateContent();
        }
    }

    private void _OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        MoveOutScreen();
    }

    public override void Show(object data)
    {
        _furnitureId = (int)data;

        MoveInScreen();

        _UpdateContent();
    }

    private void _UpdateContent()
    {
        var furnitureState = Singleton<HBusinessShopManager>.Instance.GetFurnitureState(_furnitureId);
        // Furniture that is not owned has no state, so the level 1 data supplies its name, icon
        // and unlock condition.
        int furnitureLevel = furnitureState != null ? furnitureState.level : 1;
        var featureData = Singleton<HBusinessShopManager>.Instance.GetFurnitureData(_furnitureId, furnitureLevel);
        _txtName.text = featureData.name;
        _txtDesc.text = featureData.desc;
        _imgFurniture.sprite = Singleton<HBusinessShopManager>.Instance.GetFurnitureIcon(_furnitureId, furnitureLevel);
        // The localization key is built from the feature type's integer value; a featureType of 2
        // reads "bshop_furniture_feature_2" and formats featureValue into it.
        _txtFeature.text = HLocalizationManager.Localize("bshop_furniture_feature_" + (int)featureData.featureType, featureData.featureValue);

        if (furnitureState != null)
        {
            // The level suffix appears only for furniture with more than one level, meaning its
            // level is above 1 or it has a next level; an item at level 2 named X shows "XLv.2",
            // while a single-level item shows its plain name.
            if(featureData.level > 1 || featureData.nextLevel > 0)
            {
                _txtName.text = featureData.name + "Lv." + furnitureLevel;
            }

            // Owned furniture shows either the equip button or the equipped label, never both, and
            // never shows the buy button.
            _btnEquip.gameObject.SetActive(!furnitureState.isEquiped);
            _txtEquiped.enabled = furnitureState.isEquiped;
            _btnBuy.gameObject.SetActive(false);

            // A nextLevel of 0 or less means there is no further level.
            if (featureData.nextLevel > 0)
            {
                var nextLevelFeatureData = Singleton<HBusinessShopManager>.Instance.GetFurnitureData(_furnitureId, featureData.nextLevel);
                // The level-up section and the taller 1046-high panel appear only once the shop
                // level reaches the next level's conditionShopLevel; below that, the panel uses
                // the same 830 height as the no-next-level case.
                if (Singleton<HBusinessManager>.Instance.shopLevel >= nextLevelFeatureData.conditionShopLevel)
                {
                    _txtCondition.text = HLocalizationManager.Localize("bshop_furniture_levelup_condition", nextLevelFeatureData.conditionShopLevel);
                    _txtConditionHeader.text = HLocalizationManager.Localize("bshop_furniture_levelup_condition_header");
                    _txtCondition.enabled = true;
                    _conCondition.SetActive(true);
                    // The level-up price shown is the next level's conditionHeart, not the current
                    // level's.
                    _txtHeartLevelUp.text = nextLevelFeatureData.conditionHeart.ToString();

                    _btnLevelUp.gameObject.SetActive(true);
                    _conNextLevel.SetActive(true);
                    _txtNextLevelFeature.text = HLocalizationManager.Localize("bshop_furniture_feature_" + (int)nextLevelFeatureData.featureType, nextLevelFeatureData.featureValue);
                    _transContainer.sizeDelta = new Vector2(900, 1046);
                }
                else
                {
                    _txtCondition.enabled = false;
                    _conCondition.SetActive(false);
                    _btnLevelUp.gameObject.SetActive(false);
                    _conNextLevel.SetActive(false);
                    _transContainer.sizeDelta = new Vector2(900, 830);
                }
            }
            else
            {
                _txtCondition.enabled = false;
                _conCondition.SetActive(false);
                _btnLevelUp.gameObject.SetActive(false);
                _conNextLevel.SetActive(false);
                _transContainer.sizeDelta = new Vector2(900, 830);
            }
        }
        else
        {
            // Not owned: the unlock condition and the buy price come from the level 1 data.
            _txtCondition.text = HLocalizationManager.Localize("bshop_furniture_unlock_condition", featureData.conditionShopLevel);
            _txtConditionHeader.text = HLocalizationManager.Localize("bshop_furniture_unlock_condition_header");
            _txtCondition.enabled = true;
            _conCondition.SetActive(true);
            _btnEquip.gameObject.SetActive(false);
            _txtEquiped.enabled = false;
            _txtHeartBuy.text = featureData.conditionHeart.ToString();
            _btnBuy.gameObject.SetActive(true);
            _btnLevelUp.gameObject.SetActive(false);
            _conNextLevel.SetActive(false);
            _transContainer.sizeDelta = new Vector2(900, 830);
            // The buy button stays visible but cannot be used until the shop level reaches
            // conditionShopLevel; a requirement of 3 with shop level 2 leaves it non-interactable.
            _btnBuy.interactable = featureData.conditionShopLevel <= Singleton<HBusinessManager>.Instance.shopLevel;
        }

        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BShopEquipLevelUp))
        {
            // Only furniture id 1 advances this step, and the step is set to None before the hand
            // is shown, so later refreshes do not show the hand again.
            if (_furnitureId == 1)
            {
                Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
                PopupSpecialTutorial.Instance.ShowHand(_btnLevelUp.gameObject, new Vector3(60, -40));
            }
        }
    }
}
