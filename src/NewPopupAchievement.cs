/*
 * Achievement popup showing four AchievementItem rows, the completed/total count and per-type
 * trophy counts. Start subscribes to manager updates, which refresh only while the popup is shown.
 * Show also refreshes and closes the special tutorial if it is open. A tag button swaps this popup
 * for the daily task popup.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class NewPopupAchievement : HPopup
{
    public const string NAME = "PopupAchievementNew";

    #region 獎牌區域
    //坐墊貓的每日任務按鈕 = 獎牌按鈕
    [SerializeField]
    private GameObject _btnCatDailyTag;
    [SerializeField]
    private Text _achievementTxt;
    [SerializeField]
    private Text _titleTxt;
    //成就收集數量
    [SerializeField]
    private Text _achievementNumTxt;

    #endregion

    [SerializeField]
    private GameObject ButtonClose;

    [SerializeField]
    private GameObject ButtonShow;

    [SerializeField]
    private AchievementItem[] _elements = new AchievementItem[4];

    [SerializeField]
    private Text[] _tropyNumTxts = new Text[4];

    /// <summary>
    /// Paired by index with _elements, so _elements must not be longer than this array.
    /// </summary>
    private HAchievementManager.Type[] showAchievementType = {
        HAchievementManager.Type.CatLevel,
        HAchievementManager.Type.Menoy,
        HAchievementManager.Type.Home,
        HAchievementManager.Type.Travel
    };

    private void Start()
    {
        Singleton<HAchievementManager>.Instance.onStateUpdated += Instance_onStateUpdated;

        EventTriggerListener.Get(_btnCatDailyTag).onClick += _OnClickBtnAchievementTag;
        EventTriggerListener.Get(ButtonClose).onClick += _OnClickButtonClose;
    }

    private void Instance_onStateUpdated()
    {
        // Updates arriving while hidden are ignored; Show catches up by refreshing.
        if (IsShow)
        {
            _UpdateContent();
        }
    }

    public void _UpdateContent()
    {
        // The daily-task tag appears only once MaxLevel reaches 8.
        _btnCatDailyTag.SetActive(PlayerPrefsManager.MaxLevel >= 8);

        for (var i = 0; i < _elements.Length; i++)
        {
            _elements[i].SetState(showAchievementType[i]);
        }

        _achievementNumTxt.text = Singleton<HAchievementManager>.Instance.GetCompleteAchievementCount() + "/" + Singleton<HAchievementManager>.Instance.GetMaxAchievementCount();
        for (int i = 0; i < 4; i++)
        {
            // Casts i + 1 to the enum, so the four labels read the types whose values are 1 to 4,
            // showing each one's completeLevel.
            _tropyNumTxts[i].text = "x" + Singleton<HAchievementManager>.Instance.GetState((HAchievementManager.Type)(i + 1)).completeLevel;
        }
    }

    public override void Show(object data)
    {
        MoveInScreen();

        if (PopupSpecialTutorial.Instance.IsShow)
        {
            PopupSpecialTutorial.Instance.Close();
        }

        _UpdateContent();
    }

    private void _OnClickBtnAchievementTag(GameObject go)
    {
        MoveOutScreen();
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupDailyTask",null);
    }
    private void _OnClickButtonClose(GameObject go)
    {
        MoveOutScreen();
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
    }
}
