/*
 * One seed tile. UpdateContent stores the id and selectable flag, then sets the icon, the
 * selection visuals, the name and the grey material from its arguments.
 */
using UnityEngine;
using UnityEngine.UI;

public class HSowPlantSeedItem : MonoBehaviour
{
    [SerializeField] private Image _imgBG;
    [SerializeField] private Image _imgBGSelected;
    [SerializeField] private Image _imgIcon;
    [SerializeField] private Image _imgSelected;
    [SerializeField] private Text _txtName;
    [SerializeField] private Material _matGrey;

    private int _plantId;
    private bool _isCanSelected = false;

    public int plantId
    {
        get { return _plantId; }
    }

    public bool isCanSelected
    {
        get { return _isCanSelected; }
    }

    public void UpdateContent(int plantId, bool isSelected, bool isFlowerPlant = false, bool isCanSelected = true)
    {
        _plantId = plantId;
        _isCanSelected = isCanSelected;
        // The icon key is built from a prefix and the id; plant id 3 gives "icon_plant_3". Flower
        // seeds use the flower prefix and the flower manager for the name.
        _imgIcon.sprite = AllOtherSprite.Instance.GetFurnitureIconSprite(isFlowerPlant ? "icon_flower_seed_" + plantId : "icon_plant_" + plantId);
        // The selected background and the plain background are always set opposite to each other.
        _imgSelected.enabled = isSelected;
        _imgBGSelected.enabled = isSelected;
        _imgBG.enabled = !isSelected;
        _txtName.text = isFlowerPlant ? Singleton<HFlowerPlantManager>.Instance.GetPlantData(plantId).name : Singleton<HPlantManager>.Instance.GetPlantData(plantId).name;
        // A null material falls back to the UI default, so only non-selectable items turn grey.
        _imgIcon.material = isCanSelected ? null : _matGrey;
    }
}
