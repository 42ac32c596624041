/*
 * Popup confirming removal of the plant at a garden position: Show takes the position id and shows
 * the plant's name and an icon for its current growth step, and OK removes it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HPopupUprootFlowerPlant : HPopup
{
	public const string NAME = "PopupUprootFlowerPlant";

	[SerializeField] private Image _imgIcon;
	[SerializeField] private Text _txtTitle;

	private int _posId;

	public override void Show(object data)
	{
		_posId = (int)data;
		MoveInScreen();
		_UpdateContent();
	}

	private void _UpdateContent()
	{
		var state = Singleton<HFlowerPlantManager>.Instance.GetPosPlantState(_posId);
		_txtTitle.text = Singleton<HFlowerPlantManager>.Instance.GetPlantData(state.id).name;
		int step = Singleton<HFlowerPlantManager>.Instance.GetPlantStep(state);
		// The icon key joins plant id and step; for example, plant 4 at step 2 gives
		// "flower_plant_4_2".
		_imgIcon.sprite = AllOtherSprite.Instance.GetFurniturePhotoSprite("flower_plant_" + state.id + "_" + step);
		_imgIcon.SetNativeSize();
	}

	public void OnClickBtnOK()
	{
		var state = Singleton<HFlowerPlantManager>.Instance.GetPosPlantState(_posId);
		// The removal is logged only when the position holds a plant state, and before UnrootPlant
		// runs.
		if (state != null) {
			TrackUtil.CustomEvent("flower_plant", "remove", state.id.ToString(), _posId.ToString());
		}

		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		MoveOutScreen();
		Singleton<HFlowerPlantManager>.Instance.UnrootPlant(_posId);
	}

	public void OnClickBtnClose()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		MoveOutScreen();
	}
}
