/*
 * Shows a small popup beside a shop rack where the player can restock the rack's plant from
 * inventory or dismiss the popup. Show takes a Data object, stores its furniture id and moves the
 * container to the anchor's world position. _UpdateContent then reads the rack state and plant
 * state from the business managers to fill in the name, counts, icon and sell price. The replenish
 * button is offered only while the rack holds fewer plants than its maximum. Both buttons close
 * the popup after they act, and each click works on the id stored by the last Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPopupBRackReplenish : HPopup
{
    /// <summary>
    /// Argument that Show expects: the rack's furniture id and a Transform whose world position the
    /// popup container is moved to.
    /// </summary>
    public class Data
    {
        public int furnitureId;
        public Transform anchor;
    }
    public const string NAME = "PopupBRackReplenish";

    [SerializeField]
    private RectTransform _transContainer;
    [SerializeField]
    private Text _txtName;
    [SerializeField]
    private Text _txtCount;
    [SerializeField]
    private Text _txtInventoryCount;
    [SerializeField]
    private Image _imgPlantIcon;
    [SerializeField]
    private Button _btnCancel;
    [SerializeField]
    private Button _btnReplenish;
    [SerializeField]
    private Text _txtRackFull;
    [SerializeField]
    private Image _imgSellPrice;
    [SerializeField]
    private Text _txtSellPrice;

    /// <summary>
    /// Furniture id of the rack on display; Show sets it, and _UpdateContent and the replenish
    /// handler read it.
    /// </summary>
    private int _furnitureId;

    /// <summary>
    /// Listeners are attached once in Awake, so each click runs its handler once no matter how
    /// often the popup is shown.
    /// </summary>
    private void Awake()
    {
        _btnCancel.onClick.AddListener(_OnClickBtnCancel);
        _btnReplenish.onClick.AddListener(_OnClickBtnReplenish);
    }
    
    private void _OnClickBtnReplenish()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        var shopRackState = Singleton<HBusinessShopManager>.Instance.GetRackState(_furnitureId);
        var plantState = Singleton<HBusinessPlantManager>.Instance.GetPlantState(shopRackState.plantId);
        // Restocking needs at least one plant of the rack's kind in inventory; with zero, a
        // floating tip naming the plant appears instead and no rack state changes.
        if (plantState.quantity > 0)
        {
            Singleton<HBusinessShopManager>.Instance.UpperShelfPlant(_furnitureId);
        }
        else
        {
            var plantData = Singleton<HBusinessPlantManager>.Instance.GetPlantData(shopRackState.plantId, plantState.level);
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("bshop_not_exist_plant", plantData.name));
        }

        // The popup closes in both branches, so a refused restock does not leave it open.
        MoveOutScreen();
    }

    private void _OnClickBtnCancel()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        MoveOutScreen();
    }

    public override void Show(object data)
    {
        // The as-cast gives null for any argument that is not a Data, so callers must pass a Data
        // with a non-null anchor.
        var showData = data as Data;

        _furnitureId = showData.furnitureId;
        _transContainer.position = showData.anchor.position;

        MoveInScreen();

        _UpdateContent();
    }

    private void _UpdateContent()
    {
        var rackState = Singleton<HBusinessShopManager>.Instance.GetRackState(_furnitureId);
        // With no state for this rack nothing is refreshed, and the texts keep the values from the
        // previous showing.
        if (rackState != null)
        {
            var plantState = Singleton<HBusinessPlantManager>.Instance.GetPlantState(rackState.plantId);
            var plantData = Singleton<HBusinessPlantManager>.Instance.GetPlantData(rackState.plantId, plantState.level);
            _txtName.text = plantData.name;
            _txtCount.text = HLocalizationManager.Localize("bshop_plant_rack_count", rackState.plantCount);
            _txtInventoryCount.text = HLocalizationManager.Localize("bshop_plant_inventory_count", plantState.quantity);
            _imgPlantIcon.sprite = Singleton<HBusinessPlantManager>.Instance.GetPlantIcon(rackState.plantId, plantState.level);

            // A plant with a positive sellHeart shows its price in hearts with the heart icon;
            // otherwise it shows the coin price, formatted by SystemTools.ToUnitString, with the
            // coin icon.
            if (plantData.sellHeart > 0)
            {
                _imgSellPrice.sprite = AllOtherSprite.Instance.GetOtherSprite("icon_heart_big");
                _txtSellPrice.text = HLocalizationManager.Localize("bplant_sell_price", plantData.sellHeart);
            }
            else
            {
                _imgSellPrice.sprite = AllOtherSprite.Instance.GetOtherSprite("coin_m");
                _txtSellPrice.text = HLocalizationManager.Localize("bplant_sell_price", SystemTools.ToUnitString(plantData.sellCoin));
            }

            HBusinessShopManager.HBShopFurnitureType rackType;
            // The returned value serves as the rack's maximum plant count, and the out furniture
            // type is not used here; a rack holding 4 of a maximum 5 shows the replenish button,
            // while at 5 it shows the full label instead.
            int rackCountMax = Singleton<HBusinessShopManager>.Instance.GetFeatureValue(_furnitureId, out rackType);
            if (rackState.plantCount < rackCountMax)
            {
                _btnReplenish.gameObject.SetActive(true);
                _txtRackFull.enabled = false;
            }
            else
            {
                _btnReplenish.gameObject.SetActive(false);
                _txtRackFull.enabled = true;
            }
        }
    }
}
