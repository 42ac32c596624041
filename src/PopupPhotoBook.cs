/*
 * Shows a paged album of photo slots, ten per page, for levels up to the game's maximum level.
 * ShowPhotoBook opens it on page 0 and fills the slots through SetPageData. The Next and Back
 * branches of OnClickEvent move NowPage within the page range and refill the slots. The ornament
 * tag, close and achievement buttons all go through _ClosePanel, which hides the popup, ends the
 * Book or FlowerOrnament tutorial hand that ShowPhotoBook may have shown, and removes the banner
 * ad opened on show.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupPhotoBook : Popup
{
    [SerializeField]
    private GameObject ButtonNext;
    [SerializeField]
    private GameObject ButtonBack;
    [SerializeField]
    private GameObject CloseButton;
    [SerializeField]
    private GameObject AchievementButton;
    [SerializeField]
    private GameObject _btnOrnamentTag;
    [SerializeField]
    private List<PhotoElement> PhotoElementList = new List<PhotoElement>();
    [SerializeField]
    private GameObject _tips;
    /// <summary>
    /// Zero-based page index; page n shows photo ids n*10+1 through n*10+10.
    /// </summary>
    private int NowPage;

    private void Start()
    {
        AddClickEvent(ButtonNext, OnClickEvent);
        AddClickEvent(ButtonBack, OnClickEvent);
        AddClickEvent(CloseButton, OnClickEvent);
        AddClickEvent(AchievementButton, OnClickEvent);
        EventTriggerListener.Get(_btnOrnamentTag).onClick += _OnClickBtnOrnamentTag;
    }

    private void _OnClickBtnOrnamentTag(GameObject go)
    {
        // The panel closes before the ornament book opens, so the tutorial hand and banner ad tied
        // to this popup are cleared first.
        _ClosePanel();

        MusicManager.Instance.PlaySound(SoundName.Buttons);
        PopupManager.Instance.ShowPopupOrnamentBook();
    }

    public void ShowPhotoBook()
    {
        MoveInScreen();
        // Opening always starts on the first page, so Back is hidden. Next stays visible even with
        // a single page, where its click returns without moving.
        NowPage = 0;
        if (NowPage == 0)
        {
            ButtonBack.SetActive(false);
            ButtonNext.SetActive(true);
        }
        SetPageData();

        // Both tutorial steps point the hand at the ornament tag, 70 units below its centre.
        if (HSpecialTutorialManager.Instance.IsRunning(HSpecialTutorialStep.Book))
        {
            PopupSpecialTutorial.Instance.ShowHand(_btnOrnamentTag, new Vector3(0f, -70f, 0f));
        }
        else if (HSpecialTutorialManager.Instance.IsRunning(HSpecialTutorialStep.FlowerOrnament))
        {
            PopupSpecialTutorial.Instance.ShowHand(_btnOrnamentTag, new Vector3(0f, -70f, 0f));
        }

        // The tips marker shows only while an achievement reward can be received.
        _tips.SetActive(HAchievementManager.Instance.IsReceiveEnable());
        PrironorAdController.GetInstance().CheckAndShowBannerAd(2, null, null);
    }

    private void OnClickEvent(GameObject gameObjectClcik)
    {
        if (gameObjectClcik.Equals(ButtonNext))
        {
            MusicManager.Instance.PlaySound(SoundName.Buttons);
            // Page count rounds the max level up to tens: max level 25 gives (24/10)+1 = 3 pages,
            // indices 0 to 2.
            int maxPageCount = ((GameInfo.Instance.GetGameMaxLevel() - 1) / 10) + 1;//maxPageCount为最大页面数
            if (NowPage >= maxPageCount - 1)
            {
                return;
            }
            NowPage++;
            // Moving forward always leaves page 0, so Back is shown; reaching the last page hides
            // Next.
            if (!ButtonBack.activeSelf)
            {
                ButtonBack.SetActive(true);
            }
            if (NowPage >= maxPageCount - 1)
            {
                ButtonNext.SetActive(false);
            }
            SetPageData();
        }
        else if (gameObjectClcik.Equals(ButtonBack))
        {
            MusicManager.Instance.PlaySound(SoundName.Buttons);
            if (NowPage <= 0)
            {
                return;
            }
            NowPage--;
            // Mirror of Next: leaving the last page shows Next, and reaching page 0 hides Back.
            if (!ButtonNext.activeSelf)
            {
                ButtonNext.SetActive(true);
            }
            if (NowPage <= 0)
            {
                ButtonBack.SetActive(false);
            }
            SetPageData();
        }
        else if (gameObjectClcik.Equals(CloseButton))
        {
            MusicManager.Instance.PlaySound(SoundName.Buttons);
            _ClosePanel();
        }
        else if (gameObjectClcik.Equals(AchievementButton))
        {
            MusicManager.Instance.PlaySound(SoundName.Buttons);
            _ClosePanel();
            PopupManager.Instance.ShowHPopup("PopupAchievementNew", null);
        }
    }

    private void SetPageData()
    {
        // Every slot gets its id first. The slot list must hold at least ten entries, because the
        // loops below index up to 9.
        for (int i = 0; i < PhotoElementList.Count; i++)
        {
            PhotoElementList[i].SetElementData((NowPage * 10) + i + 1);
        }
        // On the page holding the max level, slots past the remainder are hidden: max level 25 on
        // page 2 gives remainder 5, so slots 5 to 9 hide and ids 21 to 25 stay. A multiple of ten
        // such as 30 gives page index 3, past the last page, so every page shows all ten.
        int tSurplus = GameInfo.Instance.GetGameMaxLevel() % 10;
        if (tSurplus < 10 && NowPage == (GameInfo.Instance.GetGameMaxLevel() / 10))
        {
            for (int i = tSurplus; i < 10; i++)
            {
                PhotoElementList[i].gameObject.SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < 10; i++)
            {
                PhotoElementList[i].gameObject.SetActive(true);
            }
        }
    }

    private void _ClosePanel()
    {
        MoveOutScreen();



        // The Book step only closes the tutorial hand; the FlowerOrnament step also resets the
        // tutorial step to None.
        if (HSpecialTutorialManager.Instance.IsRunning(HSpecialTutorialStep.Book))
            PopupSpecialTutorial.Instance.Close();
        else if (HSpecialTutorialManager.Instance.IsRunning(HSpecialTutorialStep.FlowerOrnament))
        {
            HSpecialTutorialManager.Instance.Run(HSpecialTutorialStep.None);
            PopupSpecialTutorial.Instance.Close();
        }
        // Pairs with the banner shown in ShowPhotoBook.
        PrironorAdController.GetInstance().RemoveBannerAd();
    }
}
