/*
 * Popup listing every business plant as a row in a scroll container, with a banner ad shown while
 * it is open. The row list is reconciled with the manager's plant ids on each Show and on plant
 * state changes. Rows are reused, added or destroyed as needed, and then each row is filled with
 * its id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HPopupBPlantBook : HPopup
{
	public const string NAME = "PopupBPlantBook";
	[SerializeField]
	private GameObject _prefabPlantItem;
	[SerializeField]
	private Transform _transContainer;
	private List<HBPlantBookItem> _list = new List<HBPlantBookItem>();

	void Start()
	{
		Singleton<HBusinessPlantManager>.Instance.onStateUpdated += Instance_onStateUpdated;
	}

	void Instance_onStateUpdated()
	{
		if (IsShow) {
			_UpdateContent();
		}
	}

	public override void Show (object data)
	{
		MoveInScreen();
		_UpdateContent();
		PrironorAdController.GetInstance().CheckAndShowBannerAd(7, null, null);
	}

	void _UpdateContent()
	{
		var plantIds = Singleton<HBusinessPlantManager>.Instance.GetBPlantIds();
		// Extra rows are destroyed from the end. For example, 5 rows and 3 ids removes indices 4
		// and 3, while 2 rows and 4 ids creates 2 new ones.
		if (_list.Count > plantIds.Count) {
			for (int i = _list.Count - 1; i >= plantIds.Count; --i) {
				Destroy(_list[i].gameObject);
				_list.RemoveAt(i);
			}
		} else {
			for (int i = _list.Count; i < plantIds.Count; ++i) {
				var obj = Instantiate(_prefabPlantItem, _transContainer);
				var cmp = obj.GetComponent<HBPlantBookItem>();
				_list.Add(cmp);
			}
		}

		for (int i = 0; i < plantIds.Count; ++i) {
			_list[i].UpdateContent(plantIds[i]);
		}
	}

	public void OnClickBtnClose()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		MoveOutScreen();
		// Removes the banner that Show requested.
		PrironorAdController.GetInstance().RemoveBannerAd();
	}
}
