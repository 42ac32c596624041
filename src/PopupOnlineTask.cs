/*
 * Hub popup listing the daily online tasks, with shortcuts to the daily task and daily sign
 * popups. Each DailyOnlineTaskElement gets its array index as its task id. updataContent reruns
 * whenever HDailyOnlineTaskManager raises onStateUpdated, which Start subscribes to. Show adds
 * banner slot 22, and closing or taking either shortcut removes the banner before the popup slides
 * out.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupOnlineTask : HPopup
{
    public const string NAME = "PopupOnlineTask";
    [SerializeField] private DailyOnlineTaskElement[] _elements ;

    [SerializeField] private GameObject _btnLuCatGroup;
    [SerializeField] private GameObject _btnSevenDayGroup;
    [SerializeField] private Image _imgSevendayTip;
    [SerializeField] private Image _imgLuCatTip;
    public Button _btnClose;

    private void Start()
    {
        // Keeps the rows in sync when begin or reward calls change the manager's state.
        Singleton<HDailyOnlineTaskManager>.Instance.onStateUpdated += updataContent;
        EventTriggerListener.Get(_btnLuCatGroup).onClick += _OnClickBtnLuCatGroup;
        EventTriggerListener.Get(_btnSevenDayGroup).onClick += _OnClickBtnSevenDayGroup;
        _btnClose.onClick.AddListener(_OnClickBtnClose);
    }
    /// <summary>
    /// The banner is removed and this popup slides out before PopupDailyTask opens.
    /// </summary>
    private void _OnClickBtnLuCatGroup(GameObject go)
    {
        PrironorAdController.GetInstance().RemoveBannerAd();
        MoveOutScreen();
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupDailyTask", null);
    }
    private void _OnClickBtnSevenDayGroup(GameObject go)
    {
        PrironorAdController.GetInstance().RemoveBannerAd();
        MoveOutScreen();
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupDailySign", null);
    }

    public override void Show(object data)
    {
        MoveInScreen();
        updataContent();
        PrironorAdController.GetInstance().CheckAndShowBannerAd(22, null, null);
    }
    public void updataContent()
    {
        for (int i = 0; i < _elements.Length; i++)
        {
            // Element i gets task id i, so the array order must match the ids 0..3 used by the
            // element's time and dailyCount tables.
            _elements[i].setItemId(i);
        }
        // The tip markers follow whether the sign and daily task managers report something to
        // receive.
        _imgSevendayTip.enabled = Singleton< HDailySignManager>.Instance.IsReceiveEnable();
        _imgLuCatTip.enabled = Singleton<HDailyTaskManager>.Instance.IsReceiveEnable();
    }

    void _OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        PrironorAdController.GetInstance().RemoveBannerAd();
    }
}
