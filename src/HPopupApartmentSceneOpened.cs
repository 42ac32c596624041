/*
 * Congratulation popup for a newly opened apartment area. Show takes a boxed ApartmentSceneType,
 * then shows that area's image set and text and hides the other two sets. OK switches
 * HCatSceneManager into apartment mode on that area, while Close only hides the popup. While it is
 * shown, a light transform spins continuously.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPopupApartmentSceneOpened : HPopup {

    public const string NAME = "PopupApartmentSceneOpened";

    [SerializeField] private Transform _transLight;
    [SerializeField] private Image[] _imgGarden;
    [SerializeField] private Image[] _imgGardenExtend;
    [SerializeField] private Image[] _imgStudy;
    [SerializeField] private Text _txtContent;

    /// <summary>
    /// Kept from Show so OK switches to the same area.
    /// </summary>
    private HCatSceneManager.ApartmentSceneType _type;

    public override void Show(object data)
    {
        _type = (HCatSceneManager.ApartmentSceneType)data;

        // Any other type keeps the text and images from the previous Show but still moves the
        // popup in.
        switch (_type)
        {
            case HCatSceneManager.ApartmentSceneType.Garden:
                _txtContent.text = HLocalizationManager.Localize("apartment_scene_opened_garden");
                for (int i = 0; i < _imgGarden.Length; i++)
                {
                    _imgGarden[i].enabled = true;
                }
                for (int i = 0; i < _imgStudy.Length; i++)
                {
                    _imgStudy[i].enabled = false;
                }
                for (int i = 0; i < _imgGardenExtend.Length; i++)
                {
                    _imgGardenExtend[i].enabled = false;
                }
                break;
                
            case HCatSceneManager.ApartmentSceneType.GardenExtend:
                _txtContent.text = HLocalizationManager.Localize("apartment_scene_opened_gardenextend");
                for (int i = 0; i < _imgGarden.Length; i++)
                {
                    _imgGarden[i].enabled = false;
                }
                for (int i = 0; i < _imgStudy.Length; i++)
                {
                    _imgStudy[i].enabled = false;
                }
                for (int i = 0; i < _imgGardenExtend.Length; i++)
                {
                    _imgGardenExtend[i].enabled = true;
                }
                break;
                
                
            case HCatSceneManager.ApartmentSceneType.Study:
                _txtContent.text = HLocalizationManager.Localize("apartment_scene_opened_study");
                for (int i = 0; i < _imgGarden.Length; i++)
                {
                    _imgGarden[i].enabled = false;
                }
                for (int i = 0; i < _imgGardenExtend.Length; i++)
                {
                    _imgGardenExtend[i].enabled = false;
                }
                for (int i = 0; i < _imgStudy.Length; i++)
                {
                    _imgStudy[i].enabled = true;
                }
                break;
            default:
                break;
        }

        MoveInScreen();
    }

    void Update()
    {
        if (IsShow)
        {
            // Turns 45 degrees per second regardless of frame rate, one full turn every 8 seconds.
            _transLight.Rotate(Vector3.back, 45 * Time.deltaTime);
        }
    }

    public void OnClickBtnOK()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        // Hides first, then enters apartment mode on the remembered area with the default business
        // type.
        SingletonMono<HCatSceneManager>.Instance.ChangeMode(HCatSceneManager.Mode.Apartment, _type, HCatSceneManager.BusinessSceneType.Default);
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }
}
