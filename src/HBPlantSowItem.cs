/*
 * Draws one seed choice in the sowing list and reports clicks through the onClick event, passing
 * itself so a listener can read plantId and plantLevel. UpdateContent sets both values from
 * HBusinessPlantManager. An owned plant shows its level and sowing price with an enabled plant
 * button. An unowned plant shows a greyed level 1 icon, ??? and a lock.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HBPlantSowItem : MonoBehaviour
{
    [SerializeField]
    private Text _txtName;
    [SerializeField]
    private Image _imgIcon;
    [SerializeField]
    private Image _imgPrice;
    [SerializeField]
    private Text _txtPrice;
    [SerializeField]
    private Image _imgLocked;
    [SerializeField]
    private Button _btnPlant;
    [SerializeField]
    private Material _matGrey;

    private int _plantId;

    /// <summary>
    /// 0 for an unowned plant; otherwise the owned level set by UpdateContent.
    /// </summary>
    private int _plantLevel;

    public int plantId { get { return _plantId; } }

    public int plantLevel { get { return _plantLevel;} }

    public event Action<HBPlantSowItem> onClick;

    private void Start()
    {
        _btnPlant.onClick.AddListener(_OnClickBtnPlant);
    }

    private void _OnClickBtnPlant()
    {
        // With no subscribers the click does nothing.
        if (onClick != null)
        {
            onClick(this);
        }
    }

    public void UpdateContent(int plantId)
    {
        _plantId = plantId;

        var state = HBusinessPlantManager.Instance.GetPlantState(_plantId);

        if (state != null)
        {
            _plantLevel = state.level;
            var data = HBusinessPlantManager.Instance.GetPlantData(_plantId, _plantLevel);

            _imgIcon.sprite = HBusinessPlantManager.Instance.GetPlantIcon(plantId, state.level);
            _imgIcon.material = null;
            _txtName.text = data.name + " Lv." + _plantLevel;

            // Before the first sowing (isSowed false), plant 10001 shows a heart price of 0
            // instead of its table price.
            if (!HBusinessPlantManager.Instance.isSowed && _plantId == 10001)
            {
                _imgPrice.sprite = AllOtherSprite.Instance.GetOtherSprite("icon_heart_big");
                _txtPrice.text = "0";
            }
            else if (data.plantHeart > 0)
            {
                _imgPrice.sprite = AllOtherSprite.Instance.GetOtherSprite("icon_heart_big");
                _txtPrice.text = data.plantHeart.ToString();
            } else
            {
                _imgPrice.sprite = AllOtherSprite.Instance.GetOtherSprite("coin_m");
                _txtPrice.text = SystemTools.ToUnitString(data.plantCoin);
            }

            _btnPlant.gameObject.SetActive(true);
            _imgLocked.gameObject.SetActive(false);
        }
        else
        {
            // Listeners see level 0 for a plant that is not owned, and the plant button is hidden
            // in this case.
            _plantLevel = 0;

            var data = HBusinessPlantManager.Instance.GetPlantData(_plantId, 1);

            _imgIcon.sprite = HBusinessPlantManager.Instance.GetPlantIcon(plantId, 1);
            _imgIcon.material = _matGrey;
            _txtName.text = "???";

            _btnPlant.gameObject.SetActive(false);
            _imgLocked.gameObject.SetActive(true);
        }

        // tutorial
        if (HSpecialTutorialManager.Instance.IsRunning(HSpecialTutorialStep.BPlant) && _plantId == 10001)
        {
            PopupSpecialTutorial.Instance.ShowHand(_btnPlant.gameObject, new Vector3(50f, -60f, 0f));
        }
        // tutorial
    }
}
