/*
 * Shows the details of one ornament by id. The background and rare marker follow the rare flag,
 * and the ornament and cat icons, a localized ratio text and the level with progress toward the
 * next level are filled in. ShowOrnamentInfo fills the content before sliding the popup in, and
 * the close button only slides it out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupOrnamentInfo : Popup
{
    #region Fields
    [SerializeField]
    private Image _imgOrnament;
    [SerializeField]
    private Image _imgOrnamentBG;
    [SerializeField]
    private Image _imgRare;
    [SerializeField]
    private Image _imgCat;
    [SerializeField]
    private Text _txtDesc;
    [SerializeField]
    private Slider _slider;
    [SerializeField]
    private Text _txtLevel;
    [SerializeField]
    private Text _txtProgress;
    [SerializeField]
    private GameObject _btnClose;
    /// <summary>
    /// Index 0 is used for common ornaments and index 1 when rare is above 0, so at least two
    /// sprites are needed.
    /// </summary>
    [SerializeField]
    private Sprite[] _spOrnamentBG;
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
        EventTriggerListener.Get(_btnClose).onClick += _OnClickBtnClose;
    }

    private void _OnClickBtnClose(GameObject go)
    {
        MoveOutScreen();
    }

    public void ShowOrnamentInfo(int id)
    {
        _UpdateContent(id);
        MoveInScreen();
    }

    private void _UpdateContent(int id)
    {
        OrnamentData data = Singleton<OrnamentManager>.Instance.GetOrnament(id);
        // The result is used without a null check, so the id must already be owned.
        OwnedOrnament ownedOrnament = Singleton<OrnamentManager>.Instance.GetOwnedOrnament(id);
        _imgOrnamentBG.sprite = data.rare > 0 ? _spOrnamentBG[1] : _spOrnamentBG[0];
        _imgOrnament.sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentIconSprite(data.icon);
        _imgRare.enabled = data.rare > 0;
        _imgCat.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(data.catId);
        _txtDesc.text = HLocalizationManager.Localize("ornament_ratio_content", SystemTools.PercentStr(Singleton<OrnamentManager>.Instance.GetRatio(id)));
        int level = ownedOrnament.GetLevel();
        _txtLevel.text = level.ToString();
        // At or above the max level the slider is shown full and the max text replaces the count.
        if (level >= Singleton<OrnamentManager>.Instance.MaxLevel(id))
        {
            _slider.value = 1;
            _txtProgress.text = HLocalizationManager.Localize("ornament_level_max");
		}
        else
        {
            int count = ownedOrnament.GetCount();
            // LevelCountMap[level] is the target count for the current level. For example, 3 of 5
            // gives 0.6 and the text shows both numbers.
            _slider.value = (float)count / OrnamentManager.LevelCountMap[level];
            _txtProgress.text = HLocalizationManager.Localize("ornament_level_progress", count, OrnamentManager.LevelCountMap[level]);
        }
    }
    #endregion
}
