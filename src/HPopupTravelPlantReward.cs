/*
 * Shows the plant reward for a travel passed to Show as HTravelData: the travel's photo and name
 * images and, when the plant manager knows the travel's plant, that plant's icon and description.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPopupTravelPlantReward : HPopup
{
    public const string NAME = "PopupTravelPlantReward";

    [SerializeField]
    private Image _imgName;
    [SerializeField]
    private Image _imgPhoto;
    [SerializeField]
    private Image _imgPlant;
    [SerializeField]
    private Text _txtContent;

    private HTravelData _data;

    public override void Show(object data)
    {
        _data = data as HTravelData;
        
        MoveInScreen();
        _UpdateContent();
    }

    private void _UpdateContent()
    {
        _imgPhoto.sprite = AllOtherSprite.Instance.GetTravelSprite(_data.photo);
        _imgName.sprite = AllOtherSprite.Instance.GetTravelSprite(_data.imgName);
        // The name is an image, so it is resized to its sprite to let names of different widths
        // fit.
        _imgName.SetNativeSize();

        HPlantManager.HPlantData plantData = Singleton<HPlantManager>.Instance.GetPlantData(_data.plant);
        // With no plant data, the icon and text keep whatever the previous showing set.
        if(plantData != null)
        {
            _imgPlant.sprite = AllOtherSprite.Instance.GetFurnitureIconSprite("icon_plant_" + plantData.id);
            _txtContent.text = plantData.desc;
        }
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }
}
