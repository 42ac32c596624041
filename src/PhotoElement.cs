/*
 * One cell of the cat photo book. SetElementData clamps the id to the range 1 to the game's max
 * level, shows the padded number and the cat sprite, and compares the id with the highest level
 * the player has reached. Reached cats show normally. Unreached cats get the not-discovered
 * material, and ids 47 to 50 also show a panel with their special unlock condition. A click on the
 * background opens the share-photo popup, but only for reached cats.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhotoElement : MonoBehaviour
{
	[SerializeField]
    private GameObject ElementBack;
	[SerializeField]
	private Text TextNum;
	[SerializeField]
	private Image ImageCatIcon;
    [SerializeField]
    private Material CatNotDiscoverMaterial;

    [SerializeField]
    private GameObject _conLocked;
    [SerializeField]
    private Text _txtLockedName;
    [SerializeField]
    private Image _imgLockedIcon;
    [SerializeField]
    private Text _txtLockedCondition;

	/// <summary>
	/// The clamped id, read later by the click handler.
	/// </summary>
	private int ID;

	void Start ()
	{
		EventTriggerListener.Get(ElementBack).onClick += OnClickEvent;
	}

	public void SetElementData(int id)
	{
		ID = id;
		// For example, 0 becomes 1, and 60 becomes 50 when the max level is 50.
		if (ID < 1) {
			ID = 1;
		}
		if (ID > SingletonMono<GameInfo>.Instance.GetGameMaxLevel()) {
			ID = SingletonMono<GameInfo>.Instance.GetGameMaxLevel();
		}

		// Pads single digits, so 7 shows "07" while 12 shows "12".
		TextNum.text = ID<10?"0"+ID.ToString():ID.ToString();
		ImageCatIcon.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite (ID);
        // A cat counts as reached once the player's max level is at least its id.
        if (PlayerPrefsManager.MaxLevel >= ID)
        {
            ImageCatIcon.material = null;
            _conLocked.SetActive(false);
        }
        else
        {
            ImageCatIcon.material = CatNotDiscoverMaterial;
            // Each special cat takes its condition from a different source: 47 and 48 from
            // achievement entries 11 and 14, 49 from a config level with default 20, and 50 from a
            // config shop level with default 5.
            switch (ID)
            {
                case 47:
                    {
                        var data = Singleton<HAchievementManager>.Instance.GetData(11);
                        _txtLockedName.text = data.name;
                        _txtLockedName.rectTransform.anchoredPosition3D = Vector3.up * -6f;
                        // The trophy sprite name is built from the achievement's type as an
                        // integer.
                        _imgLockedIcon.sprite = Resourcer.Instance.GetSprite("Component", "trophy_" + (int)data.type);
                        _txtLockedCondition.text = HLocalizationManager.Localize("txt_unlock_cat_by_achievement");
                        _conLocked.SetActive(true);
                        break;
                    }
                case 48:
                    {
                        var data = Singleton<HAchievementManager>.Instance.GetData(14);
                        _txtLockedName.text = data.name;
                        _txtLockedName.rectTransform.anchoredPosition3D = Vector3.up * -6f;
                        _imgLockedIcon.sprite = Resourcer.Instance.GetSprite("Component", "trophy_" + (int)data.type);
                        _txtLockedCondition.text = HLocalizationManager.Localize("txt_unlock_cat_by_achievement");
                        _conLocked.SetActive(true);
                        break;
                    }
                case 49:
                    {
                        _txtLockedName.text = "Lv." + Singleton<HConfigManager>.Instance.GetOrDefault("unlock_cat_49_bplant_level", 20);
                        _txtLockedName.rectTransform.anchoredPosition3D = Vector3.up * 33f;
                        _imgLockedIcon.sprite = Resourcer.Instance.GetSprite("BusinessScene_00", "bg_ggardenlevel");
                        _txtLockedCondition.text = HLocalizationManager.Localize("txt_unlock_cat_by_bplant", Singleton<HConfigManager>.Instance.GetOrDefault("unlock_cat_49_bplant_level", 20));
                        _conLocked.SetActive(true);
                        break;
                    }
                case 50:
                    {
                        int shopLevel = Singleton<HConfigManager>.Instance.GetOrDefault("unlock_cat_49_bshop_level", 5);
                        _txtLockedName.text = string.Empty;
                        _imgLockedIcon.sprite = Resourcer.Instance.GetSprite("Business_Shop", "icon_shoplevel" + shopLevel);
                        _txtLockedCondition.text = HLocalizationManager.Localize("txt_unlock_cat_by_bshop", shopLevel);
                        _conLocked.SetActive(true);
                        break;
                    }
                default:
                    // Other unreached cats show only the not-discovered material, with no panel.
                    _conLocked.SetActive(false);
                    break;
            }
            
        }

	}

	private void OnClickEvent(GameObject gameObjectClick)
	{
		if (gameObjectClick.Equals (ElementBack)) {
            // Clicks on unreached cats are ignored before the sound plays.
            if (PlayerPrefsManager.MaxLevel < ID)
                return;
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            SingletonMono<PopupManager>.Instance.ShowPopupSharePhoto(ID);
		}
	}
}
