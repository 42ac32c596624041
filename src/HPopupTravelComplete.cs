/*
 * Shows a finished travel: its name and photo, a per-travel completion tip, and the visitor from
 * the last talk line of the travel's last story. Show takes the travel as an HTravelData, sharing
 * reuses that visitor's icon, and closing goes back to the travel main popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.UI.Utility;

public class HPopupTravelComplete : HPopup
{
    public const string NAME = "PopupTravelComplete";

    [SerializeField]
    private Image _imgName;
    [SerializeField]
    private Image _imgPhoto;
    [SerializeField]
    private Text _txtProgress;
    [SerializeField]
    private Slider _slider;
    [SerializeField]
    private Text _txtContent;
    [SerializeField]
    private Image _imgVisitor;

    private HTravelData _data;

    public override void Show(object data)
    {
        _data = data as HTravelData;
        MoveInScreen();
        _UpdateContent();
    }

    private void _UpdateContent()
    {
        // Progress is filled in here but hidden at the end of the method.
        int complete = Singleton<HTravelManager>.Instance.GetCompleteTravelStoryCount(_data.id);
        int total = Singleton<HTravelManager>.Instance.GetTravelStory(_data.id).Count;
        _txtProgress.text = HLocalizationManager.Localize("travel_main_progress", complete, total);
        _slider.value = (float)complete / (float)total;

        _imgPhoto.sprite = AllOtherSprite.Instance.GetTravelSprite(_data.photo);
        _imgName.sprite = AllOtherSprite.Instance.GetTravelSprite(_data.imgName);
        _imgName.SetNativeSize();

        List<int> story = Singleton<HTravelManager>.Instance.GetTravelStory(_data.id);
        // Requires a non-empty story list and talk array, since it indexes the last story id and
        // that story's last talk line.
        var talks = Singleton<HTravelManager>.Instance.GetStoryTalk(story[story.Count - 1]);
        _imgVisitor.sprite = AllOtherSprite.Instance.GetTravelSprite(talks[talks.Length - 1].talkerIcon);

        _txtContent.text = HLocalizationManager.Localize("travel_complete_tip_" + _data.id);

        _txtProgress.enabled = false;
        _slider.gameObject.SetActive(false);
    }

    public void OnClickBtnShare()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        List<int> story = Singleton<HTravelManager>.Instance.GetTravelStory(_data.id);
        var talks = Singleton<HTravelManager>.Instance.GetStoryTalk(story[story.Count - 1]);
        // Passes cat id 0 and the same last-line visitor icon shown in the popup.
        HCanvasShare.Show(HCanvasShare.Type.Travel, 0, "33", "travel_share_" + _data.id, talks[talks.Length - 1].talkerIcon);
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupTravelMain", null);
    }
}
