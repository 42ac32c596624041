/*
 * Shows the travel chapters as tabs, each covering a page of three travel entries, plus a final
 * tab for a random travel. Show first builds any missing tabs and item views and picks the
 * starting tab from progress. _UpdateContent then fills the page for _menuIndex, and tab clicks
 * change _menuIndex and refresh. A banner ad is shown with the popup and removed both on Hide and
 * on close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HPopupTravelMain : HPopup
{
    public const string NAME = "PopupTravelMain";

    private List<MenuItem> _menus = new List<MenuItem>();
    private List<HTravelMainItem> _list = new List<HTravelMainItem>();
    private HTravelMainRandomItem _itemRandom;

    [SerializeField]
    private RectTransform _transContainer;
    [SerializeField]
    private GameObject _prefabTravelMainItem;
    [SerializeField]
    private GameObject _prefabTravelMainRandomItem;

    [SerializeField]
    private RectTransform _transMenuContainer;
    [SerializeField]
    private GameObject _prefabTravelMainMenu;

    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private Sprite[] _spMenu;

    /// <summary>
    /// Entries per page; the tab count, the page offset and the starting tab are all derived from
    /// it.
    /// </summary>
    private int _itemCount = 3;
    /// <summary>
    /// Index of the last tab, the random-travel tab, which shows no regular entries.
    /// </summary>
    private int _maxMenuIndex;
    private int _menuIndex;
    
    public override void Show(object data)
    {
        MoveInScreen();
        _BuildContent();
        _UpdateContent();
        PrironorAdController.GetInstance().CheckAndShowBannerAd(17);
    }

    private void _BuildMenu(int index)
    {
        GameObject go = GameObject.Instantiate(_prefabTravelMainMenu, _transMenuContainer);
        MenuItem menu = new MenuItem()
        {
            gameObject = go,
            imgMenu = go.GetComponent<Image>(),
            txtMenu = go.GetComponentInChildren<Text>()
        };
        _menus.Add(menu);
        // Tabs below _maxMenuIndex are numbered chapters, so index 0 is labelled with num_1.
        if(index < _maxMenuIndex)
        {
            menu.txtMenu.text = HLocalizationManager.Localize("chapter_name", HLocalizationManager.Localize("num_"+(index+1)));
        }else
        {
            menu.txtMenu.text = HLocalizationManager.Localize("chapter_random_travel");
        }
        EventTriggerListener.Get(go).onClick += _OnClickMenu;
    }

    private void _OnClickMenu(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // Tabs are matched by their GameObject. Clicking the tab that is already active skips the
        // redraw.
        int index = _menus.FindIndex(it =>
        {
            return it.gameObject == go;
        });
        if(index != _menuIndex)
        {
            _menuIndex = index;
            _UpdateContent();
        }
    }

    private void _BuildContent()
    {
        HTravelData[] datas = Singleton<HTravelManager>.Instance.travels;
        // Example: 7 travels give (6 / 3) + 1 = 3, so tabs 0–2 hold entries 0–8 and tab 3 is the
        // random tab.
        _maxMenuIndex = (datas.Length - 1) / _itemCount + 1;
        // Only tabs not yet created are built, so showing the popup again does not duplicate them.
        // Labels of existing tabs are not rewritten.
        for(int i = _menus.Count;i<= _maxMenuIndex;i++)
        {
            _BuildMenu(i);
        }

        for (int i = _list.Count; i < _itemCount; i++)
        {
            HTravelMainItem item = GameObject.Instantiate(_prefabTravelMainItem, _transContainer).GetComponent<HTravelMainItem>();
            _list.Add(item);
        }

        if (_itemRandom == null)
        {
            _itemRandom = GameObject.Instantiate(_prefabTravelMainRandomItem, _transContainer).GetComponent<HTravelMainRandomItem>();
        }

        // Opens on the random tab once every travel is complete. Otherwise the page comes from the
        // completed count; for example, 4 completed gives 4 / 3 = page 1, which holds entries 3–5.
        if(Singleton<HTravelManager>.Instance.IsAllCompleted())
        {
            _menuIndex = _maxMenuIndex;
        }
        else
        {
            int complateTravelNumber = Singleton<HTravelManager>.Instance.GetCompleteCount();
            _menuIndex = complateTravelNumber / _itemCount;
        }
    }

    private void _UpdateContent()
    {
        HTravelData[] datas = Singleton<HTravelManager>.Instance.travels;
        for(int i=0;i<_menus.Count;i++)
        {
            // _spMenu[1] marks the active tab and _spMenu[0] every other one.
            _menus[i].imgMenu.sprite = (i == _menuIndex ? _spMenu[1] : _spMenu[0]);
        }

        int dataIndex = _menuIndex * _itemCount;
        for(int i=0;i<_itemCount;i++)
        {
            // Slots past the end of the data are hidden. With 7 travels, page 2 shows only entry
            // 6, and the random tab (offset 9) hides all three slots.
            if (dataIndex + i < datas.Length)
            {
                _list[i].gameObject.SetActive(true);
                _list[i].UpdateContent(datas[dataIndex + i]);
            }
            else
            {
                _list[i].gameObject.SetActive(false);
            }
        }

        if(_menuIndex == _maxMenuIndex)
        {
            _itemRandom.gameObject.SetActive(true);
            _itemRandom.UpdateContent();
            // The random tab keeps a different title until every travel is complete.
            _txtTitle.text = HLocalizationManager.Localize(Singleton<HTravelManager>.Instance.IsAllCompleted() ? "travel_main_title_common" : "travel_main_title_random_limit");
        }else
        {
            _itemRandom.gameObject.SetActive(false);
            _txtTitle.text = HLocalizationManager.Localize("travel_main_title_common");
        }

        // During the apartment tour tutorial, the hand points at the first entry slot of the page.
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment_Tour))
            PopupSpecialTutorial.Instance.ShowHand(_list[0].gameObject, new Vector3(50, -70));
    }

    public override void Hide()
    {
        MoveOutScreen();
        PrironorAdController.GetInstance().RemoveBannerAd();
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        PrironorAdController.GetInstance().RemoveBannerAd();
    }

    /// <summary>
    /// Holds references to one tab's object, its background image and its label.
    /// </summary>
    public class MenuItem
    {
        public GameObject gameObject;
        public Image imgMenu;
        public Text txtMenu;
    }
}
