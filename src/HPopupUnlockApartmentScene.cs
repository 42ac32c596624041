/*
 * Notice popup for an apartment area that is still locked. Show casts its data to an
 * ApartmentSceneType, enables exactly one of the three area images with the matching localized
 * text, and moves in; Close only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPopupUnlockApartmentScene : HPopup {

    public const string NAME = "PopupUnlockApartmentScene";

    [SerializeField] private Image _imgGarden;
    [SerializeField] private Image _imgGardenExtend;
    [SerializeField] private Image _imgStudy;
    [SerializeField] private Text _txtContent;

    public override void Show(object data)
    {
        var desType = (HCatSceneManager.ApartmentSceneType)data;
        switch (desType)
        {
            case HCatSceneManager.ApartmentSceneType.Garden:
                _txtContent.text = HLocalizationManager.Localize("apartment_scene_locked_garden");
                _imgGarden.enabled = true;
                _imgGardenExtend.enabled = false;
                _imgStudy.enabled = false;
                break;
                
            case HCatSceneManager.ApartmentSceneType.GardenExtend:
                _txtContent.text = HLocalizationManager.Localize("apartment_scene_locked_gardenextend");
                _imgGarden.enabled = false;
                _imgGardenExtend.enabled = true;
                _imgStudy.enabled = false;
                break;
            case HCatSceneManager.ApartmentSceneType.Study:
                _txtContent.text = HLocalizationManager.Localize("apartment_scene_locked_study");
                _imgGarden.enabled = false;
                _imgGardenExtend.enabled = false;
                _imgStudy.enabled = true;
                break;
            // Other types keep the image and text left by the previous Show, and the popup still
            // moves in.
            default:
                break;
        }
        MoveInScreen();
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }
}
