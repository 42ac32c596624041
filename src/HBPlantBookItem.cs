/*
 * Renders one plant's encyclopedia card from HBusinessPlantManager data and sends its level-up and
 * unlock clicks back to that manager. Call UpdateContent with a plant id before the buttons are
 * used, since both click handlers send the stored _plantId. An owned plant (non-null state) shows
 * its current level and stock, plus either level-up controls or a max-level label. An unowned
 * plant shows level 1 greyed out, with either its unlock costs or the plant level it needs.
 * _UpdateLevelContent fills the shared current/next price rows for both cases and chooses between
 * the level-up button and the progress lock.
 */
using UnityEngine;
using UnityEngine.UI;

public class HBPlantBookItem : MonoBehaviour
{
    [SerializeField]
    private Text _txtName;
    [SerializeField]
    private Image _imgIcon;
    [SerializeField]
    private Text _txtCount;
    [SerializeField]
    private Text _txtDesc;

    [SerializeField]
    private Button _btnLevelUp;
    [SerializeField]
    private Image _imgLevelUpPrice;
    [SerializeField]
    private Text _txtLevelUpPrice;
    [SerializeField]
    private Image _imgLevelUpLocked; //强化条件
    [SerializeField]
    private Text _txtLevelUpProgress;
    [SerializeField]
    private Text _txtLevelUpCondition;

    [SerializeField]
    private GameObject _conLevel;
    [SerializeField]
    private Text _txtLevel;
    [SerializeField]
    private Text _txtPlantPrice;
    [SerializeField]
    private Text _txtSellPrice;
    [SerializeField]
    private GameObject _conNextLevel;
    [SerializeField]
    private Text _txtNextLevel;
    [SerializeField]
    private Text _txtNextPlantPrice;
    [SerializeField]
    private Text _txtNextSellPrice;
    [SerializeField]
    private GameObject _conUnlock;
    [SerializeField]
    private Text _txtUnlockHeart;
    [SerializeField]
    private GameObject _conUnlockHeart;
    [SerializeField]
    private Text _txtUnlockCoin;
    [SerializeField]
    private GameObject _conUnlockCoin;
    [SerializeField]
    private Button _btnUnlock;
    [SerializeField]
    private Text _txtMaxLevel;
    [SerializeField]
    private GameObject _conLocked;
    [SerializeField]
    private Text _txtLevelLocked;

    [SerializeField]
    private Material _matGrey;

    /// <summary>
    /// Plant shown by this card. Only UpdateContent writes it, and both button handlers read it, so
    /// a click before the first UpdateContent sends 0.
    /// </summary>
    private int _plantId;

    /// <summary>
    /// Listeners are added once here; later refreshes go through UpdateContent without registering
    /// them again.
    /// </summary>
    private void Start()
    {
        _btnLevelUp.onClick.AddListener(_OnClickBtnLevelUp);
        _btnUnlock.onClick.AddListener(_OnClickBtnUnlock);
    }

    private void _OnClickBtnUnlock()
    {
        MusicManager.Instance.PlaySound(SoundName.Buttons);
        // This handler does not call UpdateContent, so the card keeps showing the old state until
        // its owner refreshes it.
        HBusinessPlantManager.Instance.UnlockPlant(_plantId);
    }

    private void _OnClickBtnLevelUp()
    {
        MusicManager.Instance.PlaySound(SoundName.Buttons);
        // As with unlock, the manager decides the outcome and the card is not redrawn here.
        HBusinessPlantManager.Instance.PlantLevelUp(_plantId);
    }

    public void UpdateContent(int plantId)
    {
        _plantId = plantId;

        // A null state means the plant is not owned yet, and that chooses between the two layouts
        // below.
        var state = HBusinessPlantManager.Instance.GetPlantState(_plantId);

        if (state != null)
        {
            // Data for the level the player actually holds, so the name, description and prices
            // match that level.
            var data = HBusinessPlantManager.Instance.GetPlantData(_plantId, state.level);

            _imgIcon.sprite = HBusinessPlantManager.Instance.GetPlantIcon(plantId, state.level);
            _imgIcon.material = null;
            _txtName.text = data.name;
            // The held quantity is passed as the argument of the localized inventory_count string.
            _txtCount.text = HLocalizationManager.Localize("inventory_count", state.quantity);
            _txtDesc.text = data.desc;

            // A nextLevel of 0 or less marks the top level; for example, a level with nextLevel 3
            // loads level 3 data for the next-level column and the level-up rules.
            if (data.nextLevel > 0)
            {
                var nextData = HBusinessPlantManager.Instance.GetPlantData(_plantId, data.nextLevel);
                _UpdateLevelContent(data, nextData, state.times);

                _conNextLevel.SetActive(true);
                _txtMaxLevel.enabled = false;
            } else
            {
                // At max level no next data is passed, so _UpdateLevelContent skips the next-level
                // and level-up part, and the button and lock are hidden here instead.
                _UpdateLevelContent(data, null, 0);

                _conNextLevel.SetActive(false);
                _btnLevelUp.gameObject.SetActive(false);
                _imgLevelUpLocked.gameObject.SetActive(false);
                _txtMaxLevel.enabled = true;
            }

            _conUnlock.SetActive(false);
            _conLocked.SetActive(false);
        }
        else
        {
            // Unowned plants preview their level 1 data.
            var data = HBusinessPlantManager.Instance.GetPlantData(_plantId, 1);

            _imgIcon.sprite = HBusinessPlantManager.Instance.GetPlantIcon(plantId, 1);
            // The grey material and the ??? name hide an unowned plant; the owned branch sets the
            // material back to null so a reused card loses the grey.
            _imgIcon.material = _matGrey;
            _txtName.text = "???";
            _txtCount.text = string.Empty;
            _txtDesc.text = string.Empty;

            if (data.nextLevel > 0)
            {
                var nextData = HBusinessPlantManager.Instance.GetPlantData(_plantId, data.nextLevel);
                // A count of 0 is passed because an unowned plant has no state to read times from.
                _UpdateLevelContent(data, nextData, 0);

                _conNextLevel.SetActive(true);
                _txtMaxLevel.enabled = false;
            } else
            {
                _UpdateLevelContent(data, null, 0);

                _conNextLevel.SetActive(false);
                _btnLevelUp.gameObject.SetActive(false);
                _imgLevelUpLocked.gameObject.SetActive(false);
                _txtMaxLevel.enabled = false;
            }

            // Compares the plant's required level with HBusinessManager.plantLevel: conditionLevel
            // 5 with plantLevel 3 shows the locked row reading Lv.5, while plantLevel 5 shows the
            // unlock costs.
            if (data.conditionLevel > HBusinessManager.Instance.plantLevel)
            {
                _conLocked.SetActive(true);
                _conUnlock.SetActive(false);
                _txtLevelLocked.text = HLocalizationManager.Localize("unlock_business_plant_level", "Lv." + data.conditionLevel);
            }
            else
            {
                _conLocked.SetActive(false);
                _conUnlock.SetActive(true);
                _txtUnlockHeart.text = data.conditionHeart.ToString();
                _txtUnlockCoin.text = SystemTools.ToUnitString(data.conditionCoin);
                // Each cost row appears only when that cost is positive; coin is shown only above
                // 0.01, so a coin cost of 0 hides its row.
                _conUnlockHeart.SetActive(data.conditionHeart > 0);
                _conUnlockCoin.SetActive(data.conditionCoin > 0.01f);
            }
            
        }
    }

    /// <summary>
    /// Fills the current and next level rows and gates leveling up by comparing plantTimes with
    /// nextData.conditionTimes. When nextData is null, the level-up button and lock are left for
    /// the caller to set.
    /// </summary>
    private void _UpdateLevelContent(HBusinessPlantManager.HBPlantData data, HBusinessPlantManager.HBPlantData nextData, int plantTimes)
    {
        _txtLevel.text = "Lv." + data.level;

        // A heart price wins whenever plantHeart is positive; otherwise the coin price is shown,
        // even when it is 0.
        if (data.plantHeart > 0)
        {
            _txtPlantPrice.text = HLocalizationManager.Localize("bplant_plant_heart", data.plantHeart);
        }
        else
        {
            _txtPlantPrice.text = HLocalizationManager.Localize("bplant_plant_coin", data.plantCoin);
        }

        if (data.sellHeart > 0)
        {
            _txtSellPrice.text = HLocalizationManager.Localize("bplant_sell_heart", data.sellHeart);
        }
        else
        {
            _txtSellPrice.text = HLocalizationManager.Localize("bplant_sell_coin", data.sellCoin);
        }

        // Both checks matter: callers pass null nextData at max level, and the next-level texts
        // are left untouched in that case.
        if (data.nextLevel > 0 && nextData != null)
        {
            _txtNextLevel.text = "Lv." + nextData.level;

            if (nextData.plantHeart > 0)
            {
                _txtNextPlantPrice.text = HLocalizationManager.Localize("bplant_plant_heart", nextData.plantHeart);
            }
            else
            {
                _txtNextPlantPrice.text = HLocalizationManager.Localize("bplant_plant_coin", SystemTools.ToUnitString(nextData.plantCoin));
            }

            if (nextData.sellHeart > 0)
            {
                _txtNextSellPrice.text = HLocalizationManager.Localize("bplant_sell_heart", nextData.sellHeart);
            }
            else
            {
                _txtNextSellPrice.text = HLocalizationManager.Localize("bplant_sell_coin", SystemTools.ToUnitString(nextData.sellCoin));
            }

            // For example, times 7 against conditionTimes 10 shows the lock with progress 7/10; at
            // 10 or more the level-up button appears with its price.
            if (plantTimes >= nextData.conditionTimes)
            {
                _btnLevelUp.gameObject.SetActive(true);
                _imgLevelUpLocked.gameObject.SetActive(false);

                // The level-up price icon and amount follow the same heart-before-coin rule as the
                // price rows.
                if (nextData.conditionHeart > 0)
                {
                    _imgLevelUpPrice.sprite = AllOtherSprite.Instance.GetOtherSprite("icon_heart_big");
                    _txtLevelUpPrice.text = nextData.conditionHeart.ToString();
                }
                else
                {
                    _imgLevelUpPrice.sprite = AllOtherSprite.Instance.GetOtherSprite("coin_m");
                    _txtLevelUpPrice.text = SystemTools.ToUnitString(nextData.conditionCoin);
                }
            }
            else
            {
                _btnLevelUp.gameObject.SetActive(false);
                _imgLevelUpLocked.gameObject.SetActive(true);

                _txtLevelUpProgress.text = plantTimes + "/" + nextData.conditionTimes;
                _txtLevelUpCondition.text = HLocalizationManager.Localize("bplant_levelup_condition_times", nextData.conditionTimes);
            }
        }
    }
}
