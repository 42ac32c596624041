/*
 * A list cell showing one cat as a candidate for one piece of furniture. UpdateContent must run
 * first: it stores the furniture and cat ids and fills the number, sprite, undiscovered material,
 * buff texts, status badge and red dot. Start wires the button so that a click, using those stored
 * ids, checks the cat into or out of the furniture through HApartmentManager. Locked cats and
 * traveling cats are turned away with a tip.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HApartmentCatElement : MonoBehaviour
{
	[SerializeField]
	private GameObject _btnItem;

	[SerializeField]
	private Text _txtNum;

	[SerializeField]
	private Image _imgCat;

	[SerializeField]
	private Image _imgInApartment;

	[SerializeField]
    private Text _txtTourBuff;

    [SerializeField]
    private Text _txtHeartBuff;

    [SerializeField]
	private Image _imgRedPoint;

	[SerializeField]
	private Material CatNotDiscoverMaterial;

	[SerializeField]
	private Sprite[] _spCheckIn;

	[SerializeField]
	private Sprite _spInTravel;

	private int _furnitureId;
	private int _catId;

	private void Start()
	{
		EventTriggerListener.Get(_btnItem).onClick += _OnClickEvent;
	}

	public void UpdateContent(int furnitureId, HApartmentCatData data, int index, bool isRedPointEnable)
	{
		_furnitureId = furnitureId;
		_catId = data.id;

		// Pads single digits to two characters, so index 7 shows "07" and 12 shows "12".
		_txtNum.text = index < 10 ? "0" + index.ToString() : index.ToString();
		_imgCat.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(_catId);
		
		// A cat counts as discovered when its id is at most MaxLevel. Otherwise the image gets the
		// undiscovered material.
		if(PlayerPrefsManager.MaxLevel >= _catId)
		{
			_imgCat.material = null;
		}else{
			_imgCat.material = CatNotDiscoverMaterial;
		}

		_txtTourBuff.text = "-" + SystemTools.PercentStr(data.tourBuff, 10);
        _txtHeartBuff.text = "+" + SystemTools.PercentStr(data.heartBuff, 10);

        // The travel check comes first, so a traveling cat shows the travel badge even if it is
        // also checked in somewhere.
        if (Singleton<HTravelManager>.Instance.states.catId == _catId)
		{
			_imgInApartment.sprite = _spInTravel;
			_imgInApartment.enabled = true;
		}else{
			HFurnitureStateItem state = Singleton<HApartmentManager>.Instance.GetFurnitureStateByCat(_catId);
			if(state != null)
			{
				// The badge sprite is picked by state.id / 100: furniture state id 203 gives room
				// 2, so _spCheckIn[2].
				int roomIndex = state.id/100;
				_imgInApartment.sprite = _spCheckIn[roomIndex];
				_imgInApartment.enabled = true;
			}else{
				_imgInApartment.enabled = false;
			}
		}

		// Only the newest cat, the one whose id equals MaxLevel, can show the red dot.
		_imgRedPoint.enabled = isRedPointEnable && _catId == PlayerPrefsManager.MaxLevel;
	}

	private void _OnClickEvent(GameObject gameObjectClick)
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

		if(PlayerPrefsManager.MaxLevel < _catId) 
		{
			PopupFloatingTips.ShowTips(HLocalizationManager.Localize("apartment_cat_locked_tip"));
			return;
		}
		// With no state for this furniture, the click only plays the sound and clears the red dot.
		HFurnitureStateItem state = Singleton<HApartmentManager>.Instance.GetFurnitureState(_furnitureId);
		if(state != null)
		{
			if(_catId == Singleton<HTravelManager>.Instance.states.catId)
			{
				PopupFloatingTips.ShowTips(HLocalizationManager.Localize("apartment_cat_is_traveling_tip"));
				return;
			}else if(state.catId > 0 && state.catId == Singleton<HTravelManager>.Instance.states.catId)
			{
				PopupFloatingTips.ShowTips(HLocalizationManager.Localize("apartment_cat_traveling_tip"));
				return;
			}else if(state.catId == _catId)
			{
				// Clicking the cat already seated here passes cat id 0, the value the other code
				// treats as empty (catId > 0 tests).
				Singleton<HApartmentManager>.Instance.CheckIn(_furnitureId, 0);
			}else{
				Singleton<HApartmentManager>.Instance.CheckIn(_furnitureId, _catId);
				TrackUtil.CustomEvent("cats_picked", _catId.ToString(), _furnitureId.ToString());
			}
		}
		// Reached by every click that passes the lock check and is not refused for travel.
		_imgRedPoint.enabled = false;
	}
}
