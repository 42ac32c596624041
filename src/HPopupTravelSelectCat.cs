/*
 * Lets the player choose a checked-in cat to send on a travel: either the travel passed to Show
 * or, when no HTravelData is given, a random one. Show preselects the highest cat id among the
 * checked-in furniture states. _UpdateContent draws the travel header and a pooled list of cat
 * items sorted by descending id, which puts the preselected cat first. Item clicks change
 * _selectedCatId and redraw. The travel button starts the travel through the travel manager, opens
 * PopupTravel and ends the apartment tour tutorial step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HPopupTravelSelectCat : HPopup
{
    public const string NAME = "PopupTravelSelectCat";

    [SerializeField]
    private RectTransform _transContainer;
    [SerializeField]
    private GameObject _prefabTravelSelectCatItem;
    [SerializeField]
    private Button _btnTravel;

    [SerializeField]
    private Image _imgName;
    [SerializeField]
    private Image _imgPhoto;
    [SerializeField]
    private Text _txtProgress;
    [SerializeField]
    private Slider _slider;

    private List<HTravelSelectCatItem> _list = new List<HTravelSelectCatItem>();
    private HTravelData _data;
    /// <summary>
    /// A value of 0 means no cat is selected, and OnClickBtnTravel refuses to start a travel in
    /// that case.
    /// </summary>
    private int _selectedCatId;

    public override void Show(object data)
    {
        // Null data means the random-travel entry opened this popup.
        _data = data as HTravelData;
        // Reset on every showing, so it stays 0 when no states are checked in.
        _selectedCatId = 0;
        List<HFurnitureStateItem> states = Singleton<HApartmentManager>.Instance.GetCheckedInFurnitureStates();
        for(int i=0;i<states.Count;i++)
        {
            if(states[i].catId > _selectedCatId)
            {
                _selectedCatId = states[i].catId;
            }
        }

        MoveInScreen();
        _UpdateContent();

        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment_Tour))
            PopupSpecialTutorial.Instance.ShowHand(_btnTravel.gameObject, new Vector3(50, -70));
    }

    private void _UpdateContent()
    {
        if (_data != null)
        {
            int completedStoryCount = Singleton<HTravelManager>.Instance.GetCompleteTravelStoryCount(_data.id);
            int totalStoryCount = Singleton<HTravelManager>.Instance.GetTravelStory(_data.id).Count;
            _txtProgress.text = HLocalizationManager.Localize("travel_main_progress", completedStoryCount, totalStoryCount);
            // Fill fraction; for example, 2 of 5 stories gives 0.4.
            _slider.value = (float)completedStoryCount / totalStoryCount;
            _imgPhoto.sprite = AllOtherSprite.Instance.GetTravelSprite(_data.photo);
            _imgName.sprite = AllOtherSprite.Instance.GetTravelSprite(_data.imgName);
            _imgName.SetNativeSize();
            _txtProgress.enabled = true;
            _slider.gameObject.SetActive(true);
        }
        else
        {
            // The random entry uses fixed index-0 sprites and hides the progress text and slider.
            _imgPhoto.sprite = AllOtherSprite.Instance.GetTravelSprite("travel_photo_0");
            _imgName.sprite = AllOtherSprite.Instance.GetTravelSprite("travel_name_0");
            _txtProgress.enabled = false;
            _slider.gameObject.SetActive(false);
        }

        List<HFurnitureStateItem> states = Singleton<HApartmentManager>.Instance.GetCheckedInFurnitureStates();
        // Sorted by descending cat id, so the preselected highest id sits at the top.
        states.Sort((HFurnitureStateItem a, HFurnitureStateItem b) => 
        {
            return b.catId.CompareTo(a.catId);
        });
        if(_list.Count > states.Count)
        {
            // Extra items are destroyed from the end. Missing items are created and subscribed
            // once.
            for(int i= _list.Count -1;i>= states.Count;i--)
            {
                GameObject.Destroy(_list[i].gameObject);
                _list.RemoveAt(i);
            }
        }else
        {
            for(int i=_list.Count;i< states.Count;i++)
            {
                GameObject go = GameObject.Instantiate(_prefabTravelSelectCatItem, _transContainer);
                HTravelSelectCatItem item = go.GetComponent<HTravelSelectCatItem>();
                item.onClickEvent += _OnClickItem;
                _list.Add(item);
            }
        }
        for (int i = 0; i < states.Count; i++)
        {
            _list[i].UpdateContent(states[i].catId, states[i].catId == _selectedCatId);
        }
    }

    private void _OnClickItem(HTravelSelectCatItem item)
    {
        if(item != null)
        {
            _selectedCatId = item.catId;
            _UpdateContent();
        }
    }

    public void OnClickBtnTravel()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // Without a selected cat, only the tip below is shown.
        if (_selectedCatId > 0)
        {
            if (_data != null)
            { 
                Singleton<HTravelManager>.Instance.TrggerTravel(_data.id, _selectedCatId);
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupTravel");
                MoveOutScreen();
                TrackUtil.CustomEvent("cats_travel_" + _data.id, _selectedCatId.ToString(), string.Empty, string.Empty);
                TrackUtil.CustomEvent("travel", "cats_travel_" + _data.id, _selectedCatId.ToString(), string.Empty); //流程统计
            }else
            {
                HTravelData[] travels = Singleton<HTravelManager>.Instance.travels;
                // Random.Range with int arguments excludes the upper bound, so any index it
                // returns is valid for a non-empty array.
                int index = UnityEngine.Random.Range(0, travels.Length);
                Singleton<HTravelManager>.Instance.TrggerTravel(travels[index].id, _selectedCatId);
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupTravel");
                MoveOutScreen();
                // Random travels are logged under travel id 0, whichever travel was actually
                // picked.
                TrackUtil.CustomEvent("cats_travel_0", _selectedCatId.ToString(), string.Empty, string.Empty);
                TrackUtil.CustomEvent("travel", "cats_travel_0", _selectedCatId.ToString(), string.Empty); //流程统计
            }
        }
        else
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("travel_not_select_cat"));
        }

        // This cleanup runs after either branch, so the tutorial step ends even when only the
        // no-cat tip was shown.
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment_Tour))
        { 
            Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
            PopupSpecialTutorial.Instance.Close();
            TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "travel_by_cat", _selectedCatId.ToString(), string.Empty);
        }
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }
}
