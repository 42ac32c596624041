/*
 * Popup for choosing which flower a cat wears. Show takes the cat id, preselects its equipped
 * flower or else the first matured seed, and builds the list. Each click toggles the selection and
 * rebuilds the list, and OK hands the final choice to HFlowerPlantManager and logs it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HPopupSelectFlowerOrnament : HPopup
{
	public const string NAME = "PopupSelectFlowerOrnament";

	[SerializeField] private Image _imgCat;
	[SerializeField] private RectTransform _container;
	[SerializeField] private GameObject _prefabFlowerItem;

	private int _catId;
	private int _selectedFlowerId;
	private List<HSelectFlowerOrnamentItem> _list = new List<HSelectFlowerOrnamentItem>();

	public override void Show(object data)
	{
		_catId = (int)data;
		_selectedFlowerId = Singleton<HFlowerPlantManager>.Instance.GetCatEquipedFlower(_catId);
		// Zero or below means nothing is equipped; if no seed is matured, the selection stays as
		// returned.
		if (_selectedFlowerId <= 0) {
			var states = Singleton<HFlowerPlantManager>.Instance.seedStates;
			var state = states.Find(it => {
				return it.isMatured;
			});
			if (state != null) {
				_selectedFlowerId = state.id;
			}
		}

		MoveInScreen();
		_UpdateContent();
	}

	private void _UpdateContent()
	{
		_imgCat.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(_catId);
		var plantDatas = Singleton<HFlowerPlantManager>.Instance.all;
		// Sorting a copy leaves the manager's array order untouched; matured flowers come first,
		// since true compares above false.
		var datas = new HFlowerPlantManager.HFlowerPlantData[plantDatas.Length];
		plantDatas.CopyTo(datas, 0);
		Array.Sort(datas, (a, b) => {
			return Singleton<HFlowerPlantManager>.Instance.IsMatured(b.id).CompareTo(Singleton<HFlowerPlantManager>.Instance.IsMatured(a.id));
		});

		// Rows are reused: extra ones are destroyed from the end and missing ones created, so only
		// new rows get a click listener.
		if (_list.Count > datas.Length) {
			for (int i = _list.Count - 1; i >= datas.Length; --i) {
				Destroy(_list[i].gameObject);
				_list.RemoveAt(i);
			}
		}
		else {
			for (int i = _list.Count; i < datas.Length; ++i) {
				var go = Instantiate(_prefabFlowerItem, _container);
				var item = go.GetComponent<HSelectFlowerOrnamentItem>();
				var btn = go.GetComponent<Button>();
				if (btn == null) {
					btn = go.AddComponent<Button>();
				}
				btn.onClick.AddListener(() => {
					_OnClickItem(item);
				});
				_list.Add(item);
			}
		}

		for (int i = 0; i < datas.Length; ++i) {
			_list[i].UpdateContent(datas[i], datas[i].id == _selectedFlowerId);
		}
	}

	private void _OnClickItem(HSelectFlowerOrnamentItem item)
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		if (item.canSelect) {
			// Clicking the selected flower clears the selection to 0, which OK then equips.
			if (_selectedFlowerId == item.plantId) {
				_selectedFlowerId = 0;
			}
			else {
				_selectedFlowerId = item.plantId;
			}
			_UpdateContent();
		}
	}

	public void OnClickBtnOK()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		Singleton<HFlowerPlantManager>.Instance.EquipFlowerToCat(_catId, _selectedFlowerId);
		MoveOutScreen();

		TrackUtil.CustomEvent("flower_plant", "equip", _selectedFlowerId.ToString(), _catId.ToString());
	}

	public void OnClickBtnClose()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		MoveOutScreen();
	}
}
