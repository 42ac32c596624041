/*
 * Fills one row of the seed shop from a plant's data and the manager's seed state. The row is
 * either locked behind a prerequisite plant or shows the owned count with a heart-price or video
 * button. The row keeps its data, parent popup and list index for the click handlers. Buying
 * deducts hearts, or during the first purchase of the tutorial completes it for free, and then
 * asks the manager to add the seed.
 */
using Game.UI.Utility;
using UnityEngine;
using UnityEngine.UI;

public class HFlowerPlantShopItem : MonoBehaviour
{
    [SerializeField]
    private Image _imgIconBG;

    [SerializeField]
    private Image _imgIconRareBG;

    [SerializeField]
    private Image _imgIcon;

    [SerializeField]
    private Image _imgRare;

    [SerializeField]
    private Text _txtName;

    [SerializeField]
    private Text _txtDesc;

    [SerializeField]
    private Text _txtCondition;

    [SerializeField]
    private Text _txtCount;

    [SerializeField]
    private Button _btnBuy;

    [SerializeField]
    private Text _txtBuy;

    [SerializeField]
    private Button _btnWatch;

    [SerializeField]
    private Text _txtWatch;

    [SerializeField]
    private Image _imgTip;

    [SerializeField]
    private Image _imgBG;

    [SerializeField]
    private Sprite[] _spBGs;

    private HFlowerPlantManager.HFlowerPlantData _data;
    private HPopupFlowerPlantShop _popup;
    /// <summary>
    /// Position in the sorted shop list; index 0 is the row that is free during the tutorial.
    /// </summary>
    private int _index;

    public void UpdateContent(HFlowerPlantManager.HFlowerPlantData data, HPopupFlowerPlantShop popup, int index)
    {
        _data = data;
        _popup = popup;
        _index = index;

        // A rare value above zero swaps the plain icon background for the rare background and
        // badge.
        if (_data.rare > 0)
        {
            _imgIconRareBG.enabled = true;
            _imgRare.enabled = true;
            _imgIconBG.enabled = false;
        }
        else
        {
            _imgIconRareBG.enabled = false;
            _imgRare.enabled = false;
            _imgIconBG.enabled = true;
        }

        _imgIcon.sprite = AllOtherSprite.Instance.GetFurnitureIconSprite("icon_flower_seed_" + _data.id);
        _txtName.text = _data.name + HLocalizationManager.Localize("plant_seed");
        _txtDesc.text = _data.desc;
        // A nonzero condition names a plant id that must have matured first; until it has, the row
        // shows only the requirement and hides the count and both buttons.
        if (_data.condition > 0 && !Singleton<HFlowerPlantManager>.Instance.IsMatured(_data.condition))
        {
            _txtCondition.enabled = true;
            _txtCondition.text = HLocalizationManager.Localize("flower_plant_condtion", Singleton<HFlowerPlantManager>.Instance.GetPlantData(_data.condition).name);
            _txtCount.enabled = false;
            _btnBuy.gameObject.SetActive(false);
            _btnWatch.gameObject.SetActive(false);
        }
        else
        {
            _txtCondition.enabled = false;
            HFlowerPlantManager.HFlowerSeedStateItem item = Singleton<HFlowerPlantManager>.Instance.GetSeedState(_data.id);
            _txtCount.enabled = true;
            // A missing seed record counts as zero owned.
            _txtCount.text = HLocalizationManager.Localize("flower_plant_had_count", item != null ? item.count : 0);
            if (_data.priceType == 1)   // Video
            {
                _btnBuy.gameObject.SetActive(false);
                _btnWatch.gameObject.SetActive(true);

                // Video seeds show the seed's recorded video count next to the price.
                _txtWatch.text = HLocalizationManager.Localize("flower_plant_video_times", item != null ? item.videoTimes : 0, _data.price);
            }
            else
            {
                _btnBuy.gameObject.SetActive(true);
                _btnWatch.gameObject.SetActive(false);

                // The tutorial row stays clickable and displays a price of "0" even when hearts
                // are short.
                _btnBuy.interactable = _IsInTutorial() || (Singleton<HApartmentManager>.Instance.heart >= _data.price);
                _txtBuy.text = _IsInTutorial() ? "0" : _data.price.ToString();
            }
        }

        _imgTip.enabled = Singleton<HFlowerPlantManager>.Instance.IsSeedShopTipEnable(_data);
        // Plant type values start at 1, so type 1 selects the first background sprite.
        _imgBG.sprite = _spBGs[(int)data.type - 1];
    }

    private bool _IsInTutorial()
    {
        // Only the first row, and only while the manager reports no seed bought yet, counts as the
        // tutorial purchase.
        return _index == 0 && !Singleton<HFlowerPlantManager>.Instance.isBought;
    }

    public void OnClickBtnBuy()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // Affordability is checked again here because the heart total can change after the row was
        // drawn.
        if (_IsInTutorial() || Singleton<HApartmentManager>.Instance.heart >= _data.price)
        {
            if (!_IsInTutorial())
            {
                Singleton<HApartmentManager>.Instance.IncreaseHeart(-_data.price);
            }
            else
            {
                Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.FlowerPlant);
                TrackUtil.CustomEvent("flower_plant", "buy_thyme", string.Empty, string.Empty);
            }

            Singleton<HFlowerPlantManager>.Instance.BuySeed(_data.id);
            TrackUtil.CustomEvent("flower_plant", "buy_seed", _data.id.ToString(), string.Empty);
        }

        if(Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.FlowerPlant))
        {
            // After buying during the flower plant tutorial step, the hand moves to the popup's
            // close button, found by its path under the popup transform.
            var target = _popup.transform.Find("MainGroup/ButtonX");
            if(target != null)
            {
                PopupSpecialTutorial.Instance.ShowHand(target.gameObject, new Vector3(60f, -80f, 0f));
            }
        }
    }

    public void OnClickBtnWatch()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // Watch video
        PrironorAdController.GetInstance().CheckAndShowVideoAd(14, () =>
        {
            // The seed is granted inside the ad callback, so nothing is added unless that callback
            // runs.
            Singleton<HFlowerPlantManager>.Instance.BuySeed(_data.id);
            TrackUtil.CustomEvent("flower_plant", "watch_seed", _data.id.ToString(), string.Empty);
        }, null, 24, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
    }
}
