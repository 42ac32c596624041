/*
 * Draws one entry in the furniture catalogue and opens its detail popup on click. UpdateContent
 * reads the owned state, which is null when the furniture is not owned. Owned furniture gets the
 * equipped, owned or upgradable badges. Unowned furniture is locked and greyed while the shop
 * level is too low. While the equip/level-up tutorial step runs, the tutorial hand is pointed at
 * furniture id 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class HBShopFurnitureBookItem : MonoBehaviour
{
	[SerializeField] private Image _imgBG;
	[SerializeField] private Text _txtName;
	[SerializeField] private Text _txtLevel;
	[SerializeField] private Image _imgFurniture;
	[SerializeField] private Image _imgEquiped;
	[SerializeField] private Image _imgLocked;
	[SerializeField] private Image _imgHad;
	[SerializeField] private Image _imgCanUpgrade;
	[SerializeField] private Material _matGrey;

	private int _furnitureId;

	public void UpdateContent(int furnitureId)
	{
		_furnitureId = furnitureId;
		HBusinessShopManager.HBShopFurnitureStateItem s = Singleton<HBusinessShopManager>.Instance.GetFurnitureState(_furnitureId);
		// Unowned furniture has no state, so its level-1 data and icon are shown.
		int lv = s != null ? s.level : 1;
		var d = Singleton<HBusinessShopManager>.Instance.GetFurnitureData(_furnitureId, lv);
		_txtName.text = d.name + " Lv." + lv;
		_imgFurniture.sprite = Singleton<HBusinessShopManager>.Instance.GetFurnitureIcon(_furnitureId, lv);
		if (s != null)
		{
			_imgEquiped.enabled = s.isEquiped;
			_imgLocked.enabled = false;
			
			if (d.nextLevel > 0)
			{
				var nextD = Singleton<HBusinessShopManager>.Instance.GetFurnitureData(_furnitureId, d.nextLevel);
				// The upgrade badge replaces the owned badge once the shop level meets the next
				// level's requirement. For example, shop level 3 against conditionShopLevel 3
				// shows it, while shop level 2 shows the owned badge.
				if (Singleton<HBusinessManager>.Instance.shopLevel >= nextD.conditionShopLevel)
				{
					_imgHad.enabled = false;
					_imgCanUpgrade.enabled = true;
				}
				else
				{
					_imgHad.enabled = true;
					_imgCanUpgrade.enabled = false;
				}
			}
			else
			{
				_imgHad.enabled = true;
				_imgCanUpgrade.enabled = false;
			}
			
			// The level text is hidden only for single-level furniture, meaning level 1 with no
			// next level.
			_txtLevel.enabled = d.level > 1 || d.nextLevel > 0;
			
			// Materials are reset here because an earlier call on this item may have set the grey
			// material.
			_imgFurniture.material = null;
			_imgBG.material = null;
			_txtName.material = null;
		}
		else
		{
			_imgEquiped.enabled = false;
			_imgHad.enabled = false;
			_imgCanUpgrade.enabled = false;
			_txtLevel.enabled = false;
			// Unowned furniture is greyed and locked only while the shop level is below its
			// requirement. Otherwise it looks normal but carries no badges.
			if (d.conditionShopLevel > Singleton<HBusinessManager>.Instance.shopLevel)
			{
				_imgLocked.enabled = true;
				_imgFurniture.material = _matGrey;
				_imgBG.material = _matGrey;
				_txtName.material = _matGrey;
			}
			else
			{
				_imgLocked.enabled = false;
				_imgFurniture.material = null;
				_imgBG.material = null;
				_txtName.material = null;
			}
		}
		if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BShopEquipLevelUp))
		{
			if (_furnitureId == 1)
			{
				PopupSpecialTutorial.Instance.ShowHand(gameObject, new Vector3(60, -40, 0), "tutorial_bshop_equip_first", Vector3.down * 400);	
			}
		}
	}

	public void OnClick()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupBShopFurnitureDetail", _furnitureId);
	}
}
