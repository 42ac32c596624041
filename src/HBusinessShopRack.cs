/*
 * Shop rack furniture that shows the plant stocked on it and opens the matching popup when tapped.
 * Awake wires taps on the furniture image to _OnClickRack. _UpdateContent, overriding
 * HBusinessShopFurniture, reads furniture and rack state from HBusinessShopManager to decide
 * visibility and whether to show the plant with its count or the add icon.
 */
using UnityEngine;
using UnityEngine.UI;


public class HBusinessShopRack : HBusinessShopFurniture
{
    [SerializeField] Image _imgPlant;
    [SerializeField] Image _imgAdd;
    [SerializeField] Text _txtCount;

    private void Awake()
    {
        _RegisterOnClickEvent(_imgFurniture, _OnClickRack, false);
    }

    /// <summary>
    /// Chooses by rack state. A rack holding a plant opens the replenish popup anchored on this
    /// rack. An empty rack opens the shelving popup if the inventory has any plants; otherwise a
    /// floating tip is shown.
    /// </summary>
    private void _OnClickRack()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        HBusinessShopManager.HBShopRackStateItem state = Singleton<HBusinessShopManager>.Instance.GetRackState(furnitureId);
        if (state != null && state.plantId > 0 && state.plantCount > 0)
        {
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupBRackReplenish", new HPopupBRackReplenish.Data
            {
                furnitureId = furnitureId,
                anchor = transform
            });
        }
        else if (Singleton<HBusinessPlantManager>.Instance.GetInventoryPlantStates().Count > 0)
        {
            // Logs tutorial progress only while the shelving tutorial step is running.
            if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BShopUpperShelf))
            {
                TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "cat_flowershop", "6", string.Empty);
            }
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupBRackUpperShelf", furnitureId);
        }
        else
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("bshop_not_exist_inventory_plant"));
        }
    }

    /// <summary>
    /// Missing or unequipped furniture hides the whole object. Equipped furniture shows the photo
    /// for its level, at native size scaled by 2.
    /// </summary>
    protected override void _UpdateContent()
    {
        HBusinessShopManager.HBShopFurnitureStateItem state = Singleton<HBusinessShopManager>.Instance.GetFurnitureState(furnitureId);
        if (state != null && state.isEquiped)
        {
            gameObject.SetActive(true);
            _imgFurniture.sprite = Singleton<HBusinessShopManager>.Instance.GetFurniturePhoto(furnitureId, state.level);
            _imgFurniture.SetNativeSize();
            _imgFurniture.transform.localScale = Vector3.one * 2;

            HBusinessShopManager.HBShopRackStateItem rackState = Singleton<HBusinessShopManager>.Instance.GetRackState(furnitureId);
            // A rack counts as stocked only with a positive plant id and count, the same test as
            // in _OnClickRack. The count reads like x5.
            if (rackState != null && rackState.plantId > 0 && rackState.plantCount > 0)
            {
                _imgPlant.sprite = Singleton<HBusinessShopManager>.Instance.GetPlantInRackIcon(rackState.plantId, 1);
                _txtCount.text = "x" + rackState.plantCount;
                _imgPlant.enabled = true;
                _txtCount.enabled = true;
                _imgAdd.enabled = false;
            }
            else
            {
                _imgPlant.enabled = false;
                _txtCount.enabled = false;
                _imgAdd.enabled = true;
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Racks do nothing on the per-second tick.
    /// </summary>
    protected override void _OnSecond()
    {
    }
}
