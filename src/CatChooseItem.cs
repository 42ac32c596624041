/*
 * Fills one row of the cat-hiring list with a cat's work state, name, level, description, skill
 * texts and head icon. When its hire button is clicked, it sends that cat to work at a given
 * place. SetData must be called before the first click, because the click handler reads the cat
 * and place that SetData stores. Each refresh rebuilds the row from CatBringUpManager data, so the
 * row shows whatever the manager holds at that moment.
 */
using UnityEngine;
using UnityEngine.UI;

public class CatChooseItem : MonoBehaviour
{	
	public Button hireBtn;
	public Text workStateText;
	public Text catNameText;
	public Text catDescText;
	public Image catHeadImage;
	public Image workStateImage;
	public Text hireBtnText;
    public Text gardenSkillName;
    public Text gardenSkillDes;
    public Text shopSkillName;
    public Text shopSkillDes;

    public GameObject conSkill1;
    public GameObject conSkill2;

    /// <summary>
    /// Cat and place set by SetData; both the hire click and the skill lookup read these.
    /// </summary>
    int _catID;
    int _place;

	private void Start()
	{
        hireBtn.onClick.AddListener(_OnClickHireBtn);
		hireBtnText.text = HLocalizationManager.Localize("btn_hire");
	}

    public void SetData(int catID, int place)
	{
		_catID = catID;
		_place = place;
		_UpdateContent(_catID);
	}

    public void UpdateContent(int catID)
    {
        _UpdateContent(_catID);
    }
	
    void _UpdateContent(int catID)
	{
		// If there is no data for the id, the row keeps its previous content.
		CatBringUpData data = Singleton<CatBringUpManager>.Instance.GetCatBringUpData(catID);
		if (data == null)
		{
			return;
		}
		// A cat counts as idle when it sits in the CatBringUp scene or has no place (-1), whatever
		// else is set. Otherwise the colour and label follow the scene it works in: garden for
		// Default, shop for Shop.
		if (data.InScence == HCatSceneManager.BusinessSceneType.CatBringUp || data.workPlace == -1)
		{
			workStateImage.color = new Color(0.7882353f, 0.78431374f, 0.7764706f);
			workStateText.text = HLocalizationManager.Localize("cat_unwork");
        }
        else if (data.InScence == HCatSceneManager.BusinessSceneType.Default)
        {
            workStateImage.color = new Color(0.2627451f, 0.87058824f, 0.7647059f);
			workStateText.text = HLocalizationManager.Localize("cat_Work_Garden");
        }
        else if (data.InScence == HCatSceneManager.BusinessSceneType.Shop)
		{
			workStateImage.color = new Color(1, 0.6313726f, 0.6f);
			workStateText.text = HLocalizationManager.Localize("cat_Work_Shop");
		}

        // The button is disabled only when the cat already works at this very place in the scene
        // now open. Hiring it again there is blocked, while moving it from another place or scene
        // stays allowed.
        if ((SingletonMono<HCatSceneManager>.Instance.businessSceneType == data.InScence) && (data.workPlace == _place))
		{
			hireBtn.interactable = false;
		}else{
			hireBtn.interactable = true;
		}

		// A level 3 cat shows as its name followed by " LV.3".
		catNameText.text = string.Format("{0} LV.{1}", data.name, data.level);
		catDescText.text = HLocalizationManager.Localize(data.describe);

		CatBringLevelUpData cbLevelUpData = Singleton<CatBringUpManager>.Instance.catLevelByCatID(_catID);
		if (cbLevelUpData != null)
		{
			gardenSkillName.text = cbLevelUpData.gardenSkillName;
			// Each skill description is a format string whose placeholders are filled from the
			// matching skill parameter.
			gardenSkillDes.text = string.Format(cbLevelUpData.gardenSkillDecs, cbLevelUpData.gardenSkillParam);
			shopSkillName.text = cbLevelUpData.floristSkillName;
			shopSkillDes.text = string.Format(cbLevelUpData.floristSkillDecs, cbLevelUpData.floristSkillParam);
		}
		catHeadImage.sprite = GetCatHeadImage(data.id);

        // Only the skill panel for the scene open now is shown: the first for the garden, the
        // second for the shop.
        conSkill1.SetActive(SingletonMono<HCatSceneManager>.Instance.businessSceneType == HCatSceneManager.BusinessSceneType.Default);
        conSkill2.SetActive(SingletonMono<HCatSceneManager>.Instance.businessSceneType == HCatSceneManager.BusinessSceneType.Shop);

    }

    void _OnClickHireBtn()
    {
        Singleton<CatBringUpManager>.Instance.CatToWork(_catID, SingletonMono<HCatSceneManager>.Instance.businessSceneType, _place);
    }

    Sprite GetCatHeadImage(int catID)
    {
        // Head icons are looked up in the "Icon" group by name; for example, cat 5 gives
        // "head_cat_5".
        return Resourcer.Instance.GetSprite("Icon", "head_cat_" + catID);
    }
}
