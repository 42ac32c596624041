/*
 * One row in the flower choice list: it shows a plant's icon and name on a selected or unselected
 * background, and exposes its id and whether it can be picked.
 */
using UnityEngine;
using UnityEngine.UI;

public class HSelectFlowerOrnamentItem : MonoBehaviour
{
	[SerializeField] private Image _imgBG;
	[SerializeField] private Image _imgBGSelected;
	[SerializeField] private Image _imgIcon;
	[SerializeField] private Image _imgSelected;
	[SerializeField] private Text _txtName;
	[SerializeField] private GameObject _goLocked;

	private int _plantId;
	private bool _canSelect;

	public int plantId { get { return _plantId; } }
	public bool canSelect { get { return _canSelect; } }

	public void UpdateContent(HFlowerPlantManager.HFlowerPlantData data, bool isSelected)
	{
		_plantId = data.id;
		var seedState = Singleton<HFlowerPlantManager>.Instance.GetSeedState(plantId);
		// A flower can be picked only when its seed state exists and has matured; otherwise the
		// lock overlay shows.
		_canSelect = seedState != null && seedState.isMatured;
		_imgIcon.sprite = AllOtherSprite.Instance.GetFurnitureIconSprite("icon_flower_plant_" + plantId);
		_imgSelected.enabled = isSelected;
		_imgBGSelected.enabled = isSelected;
		_imgBG.enabled = !isSelected;
		_txtName.text = data.name;
		_goLocked.SetActive(!_canSelect);
	}
}
