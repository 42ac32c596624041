/*
 * Fills one cat's row in an ornament list: a two-digit index, the cat icon, up to _items.Length
 * regular ornaments, the ratio bonus text and a flower ornament slot. The cat icon gets the
 * not-discovered material when PlayerPrefsManager.MaxLevel is below the cat id. UpdateContent
 * stores the cat id, which the flower slot and the click handler read later, so it must run before
 * any click. Start attaches one click handler to the two ornament icons and the flower icon. That
 * handler opens ornament info only for owned ornaments. For the flower slot it opens the selection
 * popup or a locked tip, depending on GardenExtend.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class OrnamentItem
{
    public Image imgItemBG;
    public Image imgIcon;
}

public class OrnamentElement : MonoBehaviour
{
    [SerializeField] private Text _txtNum;
    [SerializeField] private Image _imgCatIcon;
    [SerializeField] private Image[] _imgCatOrnaments;
    [SerializeField] private Text _txtAttribute;
    [SerializeField] private Image _imgAttribute;
    [SerializeField] private OrnamentItem[] _items;
    /// <summary>
    /// Indexed as 0 for empty or not owned, 1 for owned normal, and 2 for owned rare (rare &gt; 0).
    /// </summary>
    [SerializeField] private Sprite[] _ornamentItemBGSprites;
    [SerializeField] private OrnamentItem _imgFlowerOrnament;
    [SerializeField] private Image _imgCatFlowerOrnament;
    [SerializeField] private Text _txtFlowerLocked;
    [SerializeField] private Text _txtAddFlower;

    /// <summary>
    /// Applied to the cat icon and to ornament icons that are not yet discovered or owned. Setting
    /// the material to null restores the default look.
    /// </summary>
    [SerializeField] private Material CatNotDiscoverMaterial;

    private int _catId;

    void Start()
    {
        EventTriggerListener.Get(_items[0].imgIcon.gameObject).onClick += OnClickEvent;
        EventTriggerListener.Get(_items[1].imgIcon.gameObject).onClick += OnClickEvent;
        EventTriggerListener.Get(_imgFlowerOrnament.imgIcon.gameObject).onClick += OnClickEvent;
    }

    public void UpdateContent(int catId, int index)
    {
        _catId = catId;
        // Pads to two digits: 7 shows 07, and 12 shows 12.
        _txtNum.text = index < 10 ? "0" + index.ToString() : index.ToString();
        _imgCatIcon.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(_catId);
        if (PlayerPrefsManager.MaxLevel >= _catId)
        {
            _imgCatIcon.material = null;
        }
        else
        {
            _imgCatIcon.material = CatNotDiscoverMaterial;
        }
        // 饰品更新
        List<int> ornaments = Singleton<OrnamentManager>.Instance.GetCatOrnament(catId);
        if (ornaments != null)
        {
            // The loop stops at the shorter of the cat's ornament list and the slot array.
            // _imgCatOrnaments is indexed with the same i, so it needs at least as many entries as
            // the slots used.
            for (int i = 0; i < Mathf.Min(ornaments.Count, _items.Length); i++)
            {
                OrnamentData ornamentData = Singleton<OrnamentManager>.Instance.GetOrnament(ornaments[i]);
                _UpdateOrnamentItem(ornamentData, _items[i], _imgCatOrnaments[i]);
            }
        }

        // 属性加成
        int ratio = Singleton<OrnamentManager>.Instance.GetRatioByCat(_catId);
        // The attribute text and its icon are shown or hidden together, depending on whether the
        // cat has a positive bonus.
        if (ratio > 0)
        {
            _txtAttribute.text = HLocalizationManager.Localize("ornament_ratio_content", SystemTools.PercentStr(ratio, 10));

            _txtAttribute.enabled = true;
            _imgAttribute.enabled = true;
        }
        else
        {
            _txtAttribute.enabled = false;
            _imgAttribute.enabled = false;
        }

        // 花朵饰品
        _UpdateFlowerOrnamentItem();
    }

    private void _UpdateFlowerOrnamentItem()
    {
        // An id above 0 means a flower is equipped. Otherwise the slot shows the empty sprite with
        // either an add hint (GardenExtend unlocked) or a locked label.
        int flowerId = Singleton<HFlowerPlantManager>.Instance.GetCatEquipedFlower(_catId);
        if (flowerId > 0)
        {
            HFlowerPlantManager.HFlowerPlantData plantData = Singleton<HFlowerPlantManager>.Instance.GetPlantData(flowerId);
            _imgFlowerOrnament.imgItemBG.sprite = plantData.rare > 0 ? _ornamentItemBGSprites[2] : _ornamentItemBGSprites[1];
            _imgFlowerOrnament.imgIcon.sprite = AllOtherSprite.Instance.GetFurnitureIconSprite("icon_flower_plant_" + flowerId);
            _txtFlowerLocked.enabled = false;
            _txtAddFlower.enabled = false;
            _imgCatFlowerOrnament.enabled = false;

        }
        else if (Singleton<HApartmentManager>.Instance.IsUnlocked(HCatSceneManager.ApartmentSceneType.GardenExtend))
        {
            // The empty background sprite doubles as the icon when no flower is equipped.
            _imgFlowerOrnament.imgIcon.sprite = _ornamentItemBGSprites[0];
            _txtFlowerLocked.enabled = false;
            _txtAddFlower.enabled = true;
            _imgCatFlowerOrnament.enabled = false;
        }
        else
        {
            _imgFlowerOrnament.imgIcon.sprite = _ornamentItemBGSprites[0];
            _txtFlowerLocked.enabled = true;
            _txtAddFlower.enabled = false;
            _imgCatFlowerOrnament.enabled = false;
        }
    }

    private void _UpdateOrnamentItem(OrnamentData data, OrnamentItem ornamentItem, Image imgCatOrnament)
    {
        ornamentItem.imgIcon.sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentIconSprite(data.icon);
        if (Singleton<OrnamentManager>.Instance.IsOwned(data.id))
        {
            ornamentItem.imgItemBG.sprite = data.rare > 0 ? _ornamentItemBGSprites[2] : _ornamentItemBGSprites[1];
            ornamentItem.imgIcon.material = null;
            imgCatOrnament.enabled = false;
        }
        else
        {
            ornamentItem.imgItemBG.sprite = _ornamentItemBGSprites[0];
            ornamentItem.imgIcon.material = CatNotDiscoverMaterial;
            imgCatOrnament.enabled = false;
        }
    }

    private void OnClickEvent(GameObject gameObjectClick)
    {
        // The list must be non-null and hold an entry for the clicked slot, because it is indexed
        // directly.
        List<int> ornaments = Singleton<OrnamentManager>.Instance.GetCatOrnament(_catId);
        // The clicked icon is identified by its GameObject. A click on an unowned ornament does
        // nothing, not even the sound.
        if (gameObjectClick.Equals(_items[0].imgIcon.gameObject))
        {
            if (Singleton<OrnamentManager>.Instance.IsOwned(ornaments[0]))
            {
                SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
                SingletonMono<PopupManager>.Instance.ShowPopupOrnamentInfo(ornaments[0]);
            }
        }
        else if (gameObjectClick.Equals(_items[1].imgIcon.gameObject))
        {
            if (Singleton<OrnamentManager>.Instance.IsOwned(ornaments[1]))
            {
                SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
                SingletonMono<PopupManager>.Instance.ShowPopupOrnamentInfo(ornaments[1]);
            }
        }
        else if (gameObjectClick.Equals(_imgFlowerOrnament.imgIcon.gameObject))
        {
            // Both branches play the button sound. The unlocked branch passes the cat id to
            // PopupSelectFlowerOrnament.
            if (Singleton<HApartmentManager>.Instance.IsUnlocked(HCatSceneManager.ApartmentSceneType.GardenExtend))
            {
                SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupSelectFlowerOrnament", _catId);
            }
            else
            {
                SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
                PopupFloatingTips.ShowTips(HLocalizationManager.Localize("flower_ornament_locked_tip"));
            }
        }
    }
}
