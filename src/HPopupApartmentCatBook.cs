/*
 * Photo book popup for the current apartment area. A strip of furniture slots sits on top, with a
 * paged grid of cat cards below showing _elements.Count cats of the selected furniture per page.
 * Show loads that area's slot furniture into _fs, picks the starting slot in _CheckIndex and draws
 * in _UpdateContent. Slot clicks, Back, Next and manager state updates change _furnitureIndex or
 * _pageIndex and redraw through the same method. It also steers the Apartment_Book tutorial step
 * and shows a banner ad while open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HPopupApartmentCatBook : HPopup
{
    public const string NAME = "PopupApartmentPhotoBook";

    /// <summary>
    /// Images for one slot; slot i of _furnitures displays _fs[i].
    /// </summary>
    [System.Serializable]
    public class FurnitureMenu
    {
        public Image imgItem;
        public Image imgIcon;
        public Image imgLock;
        public Image imgTip;
    }

    [SerializeField]
    private List<HApartmentCatElement> _elements;
    [SerializeField]
    private GameObject _btnNext;
    [SerializeField]
    private GameObject _btnBack;
    [SerializeField]
    private GameObject _btnClose;
    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private List<FurnitureMenu> _furnitures;
    [SerializeField]
    private GameObject _tip;
    [SerializeField]
    private Text _txtTip;

    [SerializeField]
    private Color _colorFurnitureSelected;

    /// <summary>
    /// Refreshed on each Show. _UpdateContent reads _fs[i] for every slot, so it must hold at least
    /// _furnitures.Count entries.
    /// </summary>
    private HFurnitureData[] _fs;

    private int _furnitureIndex;
    private int _pageIndex;
    /// <summary>
    /// Slot that gets the tip marker on the next redraw; -1 means none.
    /// </summary>
    private int _furnitureTipIndex = -1;

    void Start()
    {
        EventTriggerListener.Get(_btnNext).onClick += _OnClickBtnNext;
        EventTriggerListener.Get(_btnBack).onClick += _OnClickBtnBack;
        EventTriggerListener.Get(_btnClose).onClick += _OnClickBtnClose;
        for (int i = 0; i < _furnitures.Count; i++)
        {
            EventTriggerListener.Get(_furnitures[i].imgItem.gameObject).onClick += _OnClickFurnitureItem;
        }
        // Redraws on manager state changes only while the popup is shown.
        Singleton<HApartmentManager>.Instance.onStateUpdated += Instance_onStateUpdated;
    }

    void _OnClickFurnitureItem(GameObject go)
    {
        // Maps the clicked object back to its slot, falling back to slot 0 if it is not found. The
        // page resets because the new furniture has its own cat list.
        _furnitureIndex = _furnitures.FindIndex(it => it.imgItem.gameObject == go);
        if (_furnitureIndex < 0)
        {
            _furnitureIndex = 0;
        }
        _pageIndex = 0;
        _UpdateContent();
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment_Book))
        {
            TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "apartment_book_item", string.Empty, string.Empty);
        }
    }

    void Instance_onStateUpdated()
    {
        if (IsShow)
        {
            _UpdateContent();
        }
    }

    void _OnClickBtnClose(GameObject go)
    {
        MoveOutScreen();
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment_Book))
        {
            // Closing during Apartment_Book moves the tutorial on to Apartment_Tour.
            Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.Apartment_Tour);
            Singleton<HSpecialTutorialManager>.Instance.Notify(HSpecialTutorialStep.Apartment_Tour);
            TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "apartment_book_close", string.Empty, string.Empty);
        }
        // Removes the banner that Show requested.
        PrironorAdController.GetInstance().RemoveBannerAd();
    }

    void _OnClickBtnBack(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        if (_pageIndex > 0)
        {
            _pageIndex--;
            _UpdateContent();
        }
    }

    void _OnClickBtnNext(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // The last page index is (cats - 1) / cards per page in integer division, so 7 cats with 3
        // cards give pages 0 to 2.
        if (_pageIndex < (_fs[_furnitureIndex].catIds.Length - 1) / _elements.Count)
        {
            _pageIndex++;
            _UpdateContent();
        }
    }

    public override void Show(object data)
    {
        // data must be a boxed int furniture id; 0 lets _CheckIndex choose.
        int furnitureId = (int)data;
        // Must come before _CheckIndex and _UpdateContent, which both index _fs.
        _fs = Singleton<HApartmentManager>.Instance.GetSlotFurnitures(SingletonMono<HCatSceneManager>.Instance.apartmentSceneType);
        MoveInScreen();
        _CheckIndex(furnitureId);
        _UpdateContent();
        PrironorAdController.GetInstance().CheckAndShowBannerAd(AdSceneEnum.Book);
    }

    private void _CheckIndex(int furnitureId)
    {
        _furnitureTipIndex = -1;
        _furnitureIndex = 0;
        int tipCatId = Singleton<HApartmentManager>.Instance.states.tipCatId;
        int maxLevel = PlayerPrefsManager.MaxLevel;
        Singleton<HApartmentManager>.Instance.RecordTipCatId();
        // With id 0 outside any tutorial, the first owned furniture in _fs order is selected.
        // Otherwise, or if none is owned, the slot matching the id is used, defaulting to 0.
        if (furnitureId == 0 && !Singleton<HSpecialTutorialManager>.Instance.IsRunning())
        {
            for (int i = 0; i < _fs.Length; i++)
            {
                if (Singleton<HApartmentManager>.Instance.states.furnitures.Exists(it => it.id == _fs[i].id))
                {
                    _furnitureIndex = i;
                    _pageIndex = 0;
                    return;
                }
            }
        }
        _furnitureIndex = System.Array.FindIndex(_fs, it => it.id == furnitureId);
        if (_furnitureIndex < 0)
        {
            _furnitureIndex = 0;
        }
        _pageIndex = 0;
    }

    private void _UpdateContent()
    {
        for (int i = 0; i < _furnitures.Count; i++)
        {
            var item = Singleton<HApartmentManager>.Instance.GetFurnitureState(_fs[i].id);
            // Owned furniture with ace above zero shows aceIcon, otherwise icon. The lock shows
            // only when the furniture has no state.
            _furnitures[i].imgIcon.sprite = AllOtherSprite.Instance.GetFurnitureIconSprite(item != null && item.ace > 0 ? _fs[i].aceIcon : _fs[i].icon);
            _furnitures[i].imgLock.enabled = item == null;
            _furnitures[i].imgItem.color = _furnitureIndex == i ? _colorFurnitureSelected : Color.white;
            // Icon alpha separates three cases: selected is 1 with the slot enlarged 1.1 times,
            // owned is 0.6, not owned is 0.2.
            Color col = Color.white;
            if (_furnitureIndex == i)
            {
                col.a = 1;
                _furnitures[i].imgItem.transform.localScale = Vector3.one * 1.1f;
            }
            else if (item != null)
            {
                col.a = 0.6f;
                _furnitures[i].imgItem.transform.localScale = Vector3.one;
            }
            else
            {
                col.a = 0.2f;
                _furnitures[i].imgItem.transform.localScale = Vector3.one;
            }
            _furnitures[i].imgIcon.color = col;

            _furnitures[i].imgTip.enabled = _furnitureTipIndex == i;
        }
        var catIds = _fs[_furnitureIndex].catIds;
        // Sorts the selected furniture's cat ids ascending in place, so cards and their numbers
        // follow id order.
        System.Array.Sort(catIds);
        for (int i = 0; i < _elements.Count; i++)
        {
            // Card i on page p shows cat p * cards + i, numbered from 1. With 3 cards, page 2 card
            // 0 is index 6, shown as number 7; cards past the end are hidden.
            int targetIndex = _pageIndex * _elements.Count + i;
            if (targetIndex < catIds.Length)
            {
                _elements[i].UpdateContent(_fs[_furnitureIndex].id, Singleton<HApartmentManager>.Instance.GetApartmentCatData(catIds[targetIndex]), targetIndex + 1, _furnitureTipIndex >= 0);
                _elements[i].gameObject.SetActive(true);
            }
            else
            {
                _elements[i].gameObject.SetActive(false);
            }
        }
        _btnBack.SetActive(_pageIndex > 0);
        // With no cats, (-1) / cards is 0 in C# integer division, so Next stays hidden along with
        // every card.
        _btnNext.SetActive(_pageIndex < (catIds.Length - 1) / _elements.Count);
        _txtTitle.text = HLocalizationManager.Localize("apartment_cat_book_title", Singleton<HApartmentManager>.Instance.GetCheckedInCount(), Singleton<HApartmentManager>.Instance.GetCanCheckInCount());
        var furniture = Singleton<HApartmentManager>.Instance.GetFurnitureState(_fs[_furnitureIndex].id);
        // The unlock tip appears only when the selected furniture has no state.
        _tip.SetActive(furniture == null);
        _txtTip.text = HLocalizationManager.Localize("apartment_book_unlock_tip", _fs[_furnitureIndex].name);
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment_Book))
        {
            var fur = Singleton<HApartmentManager>.Instance.GetFurnitureState(_fs[_furnitureIndex].id);
            // During the book tutorial, the hand points at Close once the selected furniture has a
            // cat, otherwise at the first card.
            if (fur.catId > 0)
            {
                PopupSpecialTutorial.Instance.ShowHand(_btnClose, new Vector3(60, -80));
            }
            else
            {
                PopupSpecialTutorial.Instance.ShowHand(_elements[0].gameObject, new Vector3(100, -50));
            }
        }
        // So a tip marker lasts for one redraw only.
        _furnitureTipIndex = -1;
    }
}
