/*
 * Popup for planting a seed of one type at a garden position. Show receives a Data with the
 * position and type, resets the selection and rebuilds the content; during the flower-plant
 * tutorial it points a hand at the Plant button. The content lists every plant of that type and
 * marks which ones the player holds. When none is held, a Shop button replaces the Plant button.
 * Planting passes the selected seed id and position to HFlowerPlantManager and logs it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HPopupSowFlowerPlant : HPopup
{
	public const string NAME = "PopupSowFlowerPlant";

	[SerializeField] private Text _txtTitle;
	[SerializeField] private Text _txtContent;
	[SerializeField] private Text _txtNotExistSeed;
	[SerializeField] private GameObject _conNotExistSeed;
	[SerializeField] private Transform _transSeeds;
	[SerializeField] private GameObject _prefabSowPlantSeedItem;
	[SerializeField] private GameObject _btnShop;
	[SerializeField] private GameObject _btnPlant;

	private Data _data;
	private int _selectedSeedId;
	private List<HSowPlantSeedItem> _list = new List<HSowPlantSeedItem>();

	public override void Show(object data)
	{
		// Reset so each opening picks the first held seed again.
		_selectedSeedId = 0;
		_data = data as Data;

		MoveInScreen();
		_UpdateContent();
		if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.FlowerPlant))
		{
			PopupSpecialTutorial.Instance.ShowHand(_btnPlant, new Vector3(60f, -80f, 0f));
		}
	}

	private void _UpdateContent()
	{
		// Texts are looked up by type; for example, type 2 reads "flower_plant_type_title_2".
		_txtTitle.text = HLocalizationManager.Localize("flower_plant_type_title_" + _data.type);
		_txtContent.text = HLocalizationManager.Localize("flower_plant_type_content_" + _data.type);

		var datas = Array.FindAll(Singleton<HFlowerPlantManager>.Instance.all, it => {
			return it.type == _data.type;
		});
		var states = Singleton<HFlowerPlantManager>.Instance.GetSeedStates(_data.type);
		states = states.FindAll(it => {
			return it.count > 0;
		});

		if (_list.Count > datas.Length) {
			for (int i = _list.Count - 1; i >= datas.Length; --i) {
				Destroy(_list[i].gameObject);
				_list.RemoveAt(i);
			}
		}
		else {
			for (int i = _list.Count; i < datas.Length; ++i) {
				var go = Instantiate(_prefabSowPlantSeedItem, _transSeeds);
				var item = go.GetComponent<HSowPlantSeedItem>();
				// The click handler is attached only when a row is created, so reused rows are not
				// subscribed twice.
				EventTriggerListener.Get(go).onClick += _OnClickItem;
				_list.Add(item);
			}
		}

		// The first held seed is chosen only when nothing is selected yet.
		if (_selectedSeedId <= 0 && states.Count > 0) {
			_selectedSeedId = states[0].id;
		}

		for (int i = 0; i < datas.Length; ++i) {
			// The last argument tells the row whether the player holds at least one of that seed.
			_list[i].UpdateContent(datas[i].id, datas[i].id == _selectedSeedId, true, states.Exists(it => {
				return it.id == datas[i].id;
			}));
		}

		if (states.Count > 0) {
			_conNotExistSeed.SetActive(false);
			_btnShop.SetActive(false);
			_btnPlant.SetActive(true);
		}
		else {
			_txtNotExistSeed.text = HLocalizationManager.Localize("flower_plant_type_not_exist_" + _data.type);
			_conNotExistSeed.SetActive(true);
			_btnShop.SetActive(true);
			_btnPlant.SetActive(false);
		}
	}

	private void _OnClickItem(GameObject go)
	{
		var item = go.GetComponent<HSowPlantSeedItem>();
		if (item != null && item.isCanSelected) {
			_selectedSeedId = item.plantId;
			_UpdateContent();
		}
	}

	public void OnClickBtnPlant()
	{
		// Finishing the tutorial step closes the guide and shows a completion alert; the planting
		// below still runs.
		if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.FlowerPlant))
		{
			Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
			PopupSpecialTutorial.Instance.Close();
			SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlertTips", new PopupAlertTips.Data()
			{
				content = HLocalizationManager.Localize("tutorial_gardenextend_plant_complete"),
				callback = null
			});
		}
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		Singleton<HFlowerPlantManager>.Instance.PlantIn(_selectedSeedId, _data.posId);
		MoveOutScreen();

		TrackUtil.CustomEvent("flower_plant", "plant_in", _selectedSeedId.ToString(), _data.posId.ToString());
	}

	public void OnClickBtnShop()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupFlowerPlantShop", null);
		TrackUtil.CustomEvent("flower_plant", "plant_in_shop", _selectedSeedId.ToString(), _data.posId.ToString());
		MoveOutScreen();
	}

	public void OnClickBtnClose()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		MoveOutScreen();
	}

	public class Data
	{
		public int area;
		public int posId;
		public int type;
	}
}
