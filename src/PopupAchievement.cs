using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The board's achievement list: one AchievementElement per counter, in the observers' slot order
/// (boxes tapped, level, cats bought, boxes opened, fusions, cat level).
/// </summary>
public class PopupAchievement : Popup
{
    [SerializeField]
    private AchievementElement[] _elements = new AchievementElement[6];
    [SerializeField]
    private Button _btnClose;

    private static PopupAchievement _instance;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        _btnClose.onClick.AddListener(_OnClickBtnClose);
    }

    public void ShowAchievement()
    {
        MoveInScreen();
        SetElementData(0, PlayerPrefsManager.TapBox);
        SetElementData(1, PlayerPrefsManager.Level);
        SetElementData(2, PlayerPrefsManager.BuyCatsTimes);
        SetElementData(3, PlayerPrefsManager.OpenBoxTimes);
        SetElementData(4, PlayerPrefsManager.FuseTimes);
        SetElementData(5, PlayerPrefsManager.MaxLevel);
    }

    /// <summary>
    /// Updates the row of achievement slot index with the counter value now; does nothing until
    /// the popup exists or for a slot it has no row for.
    /// </summary>
    public static void SetElementData(int index, int now)
    {
        if (_instance == null || index < 0 || index >= _instance._elements.Length || _instance._elements[index] == null)
        {
            return;
        }
        _instance._elements[index].SetState(index, now);
    }

    private void _OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }
}
