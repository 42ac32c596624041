/*
 * Shows one plant entry on a shelf list from a plant state record and reports clicks to whoever
 * owns the list. UpdateContent stores the plant id and fetches that level's data and icon from the
 * plant manager. The button raises onClick with the item itself, so one handler can serve every
 * entry.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HBPlantUpperShelfItem : MonoBehaviour
{
	[SerializeField] private Text _txtName;
	[SerializeField] private Image _imgIcon;
	[SerializeField] private Image _imgSell;
	[SerializeField] private Text _txtSell;
	[SerializeField] private Button _btnUpperShelf;
	[SerializeField] private Text _txtCount;

	private int _plantId;

	public int plantId { get { return _plantId; } }
	public Button btnUpperShelf { get { return _btnUpperShelf; } }

	public event Action<HBPlantUpperShelfItem> onClick;

	private void Start()
	{
		_btnUpperShelf.onClick.AddListener(_OnClickBtnUpperShelf);
	}

	void _OnClickBtnUpperShelf()
	{
		if (onClick != null)
		{
			onClick(this);
		}
	}

	public void UpdateContent(HBusinessPlantManager.HBPlantStateItem state)
	{
		_plantId = state.id;
		var d = Singleton<HBusinessPlantManager>.Instance.GetPlantData(_plantId, state.level);
		_imgIcon.sprite = Singleton<HBusinessPlantManager>.Instance.GetPlantIcon(this.plantId, state.level);
		_txtName.text = d.name;
		// A positive heart price takes priority. Only when sellHeart is zero or less is the coin
		// price shown, shortened by ToUnitString.
		if (d.sellHeart > 0)
		{
			_imgSell.sprite = AllOtherSprite.Instance.GetOtherSprite("icon_heart_big");
			_txtSell.text = HLocalizationManager.Localize("bplant_sell_price", d.sellHeart);
		}
		else
		{
			_imgSell.sprite = AllOtherSprite.Instance.GetOtherSprite("coin_m");
			_txtSell.text = HLocalizationManager.Localize("bplant_sell_price", SystemTools.ToUnitString(d.sellCoin));
		}
		_txtCount.text = HLocalizationManager.Localize("inventory_count", state.quantity);
	}
}
