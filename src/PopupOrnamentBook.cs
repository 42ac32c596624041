/*
 * Paged book showing the ids in OrnamentManager.catIds, five per page, in the serialized element
 * cells. ShowOrnamentBook slides the popup in, resets to the first page and shows a banner ad. If
 * the book tutorial step is running, it ends that step and shows the tip text for this opening.
 * Content refreshes on page changes and, while shown, on the flower plant manager's state-updated
 * event. The close and cat-tag buttons remove the banner, and the cat tag switches to the photo
 * book.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupOrnamentBook : Popup
{
    #region Fields
    [SerializeField]
    private List<OrnamentElement> _elements;
    [SerializeField]
    private GameObject _btnNext;
    [SerializeField]
    private GameObject _btnBack;
    [SerializeField]
    private GameObject _btnClose;
    [SerializeField]
    private Text _txtTips;
    [SerializeField]
    private GameObject _btnCatTag;

    /// <summary>
    /// Zero-based page; page n covers list entries n*5 through n*5+4.
    /// </summary>
    private int _pageIndex;
    #endregion

    #region Public method
    
    #endregion

    #region Protected Method
    #endregion

    #region Delegate
    #endregion

    #region Private Method
    private void Start()
    {
        EventTriggerListener.Get(_btnNext).onClick += _OnClickBtnNext;
        EventTriggerListener.Get(_btnBack).onClick += _OnClickBtnBack;
        EventTriggerListener.Get(_btnClose).onClick += _OnClickBtnClose;
        EventTriggerListener.Get(_btnCatTag).onClick += _OnClickBtnCatTag;
        Singleton<HFlowerPlantManager>.Instance.onStateUpdated += Instance_onStateUpdated;
    }

    private void Instance_onStateUpdated()
    {
        if (IsShow)
        {
            _UpdateContent();
        }
    }

    private void _OnClickBtnClose(GameObject go)
    {
        MoveOutScreen();
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        PrironorAdController.GetInstance().RemoveBannerAd();
    }

    private void _OnClickBtnBack(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        if (_pageIndex > 0)
        {
            _pageIndex--;
            _UpdateContent();
        }
    }

    private void _OnClickBtnNext(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // The last page index is (Count - 1) / 5. For example, 11 ids give 2 (three pages) and 10
        // give 1. An empty list gives 0 because C# division truncates toward zero.
        if (_pageIndex < (Singleton<OrnamentManager>.Instance.catIds.Count - 1) / 5)
        {
            _pageIndex++;
            _UpdateContent();
        }
    }

    private void _OnClickBtnCatTag(GameObject go)
    {
        MoveOutScreen();
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        PrironorAdController.GetInstance().RemoveBannerAd();
        SingletonMono<PopupManager>.Instance.ShowPopupPhotoBook();
    }

    public void ShowOrnamentBook()
    {
        MoveInScreen();
        _pageIndex = 0;
        _UpdateContent();

        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Book))
        {
            // Running the None step ends the book tutorial, so the tip appears only on this
            // opening.
            Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
            _txtTips.gameObject.SetActive(true);
        }
        else
        {
            _txtTips.gameObject.SetActive(false);
        }

        PrironorAdController.GetInstance().CheckAndShowBannerAd(21);
    }

    private void _UpdateContent()
    {
        List<int> list = Singleton<OrnamentManager>.Instance.catIds;
        for (int i = 0; i < _elements.Count; ++i)
        {
            // The stride is fixed at 5, matching the page arithmetic of the buttons.
            int index = _pageIndex * 5 + i;
            if (index < list.Count)
            {
                // The second argument is the 1-based position in the whole list, so the first cell
                // of page 1 gets 6.
                _elements[i].UpdateContent(list[index], index + 1);
                _elements[i].gameObject.SetActive(true);
            }
            else
            {
                _elements[i].gameObject.SetActive(false);
            }
        }

        // Back is hidden on the first page and Next on the last, using the same bound as
        // _OnClickBtnNext.
        _btnBack.SetActive(_pageIndex > 0);
        _btnNext.SetActive(_pageIndex < (list.Count - 1) / 5);
    }
    #endregion
}
