/*
 * Level-up popup for one grown-up cat, using the same sub-panel logic as HPopupCatIllustrated.
 * Show takes a boxed int cat ID and calls setID, which loads the cat into _catData and fills the
 * panel. The heart and ad buttons check limits, then ask CatBringUpManager to upgrade, and the
 * panel is redrawn whenever the manager raises onStateUpdated.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class PopupCatLevelUpgrade : HPopup 
{
	public const string NAME = "PopupCatLevelUpgrade";

    //等级页组物体
    [HeaderAttribute("levelUp")]
    [SerializeField] Button _closeLevelBtn;
    [SerializeField] Button _norSpeedLevelBtn;
    [SerializeField] Text _norSpeedLevelTxt;
    [SerializeField] Button _adSpeedLevelBtn;
    [SerializeField] Text _levelCatTxt;
    [SerializeField] Text _levelProgressTxt;
    [SerializeField] Slider _levelProgress;
    [SerializeField] Text _AdFeedTxt;
    [SerializeField] Text _AdFeedCountTxt;


    int _id;                //猫咪ID
    /// <summary>
    /// Assigned only by setID and read by every handler and by the state event, so setID has to run
    /// before any of them.
    /// </summary>
    CatBringUpData _catData;


    void Awake()
    {

    }

	void Start () 
	{
        // Redraws on every manager state change, for whichever cat _catData holds at that moment.
        Singleton<CatBringUpManager>.Instance.onStateUpdated += contentCatLevel;
        _closeLevelBtn.onClick.AddListener(OnCloseLevelBtnClick);
        _norSpeedLevelBtn.onClick.AddListener(OnNorSpeedLeveClick);
        _adSpeedLevelBtn.onClick.AddListener(OnAdSpeedLevelClick);
    }

    /// <summary>
    /// 普通(心）加速升级
    /// </summary>
    private void OnNorSpeedLeveClick()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // A needCount of 0 marks the top level. The heart cost check runs before it, so a
        // top-level cat with too few hearts gets the heart tip.
        CatBringLevelUpData data = Singleton<CatBringUpManager>.Instance.catLevelByCatID(_id);
        if (Singleton<HApartmentManager>.Instance.heart < data.consumeLoves)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"));
            return;
        }
        if (data.needCount == 0)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("cat_hightest"));
            return;
        }
        Singleton<CatBringUpManager>.Instance.normalUpgradeCatLevel(_catData);
    }


    /// <summary>
    /// 广告升级
    /// </summary>
    private void OnAdSpeedLevelClick()
    {
        CatBringLevelUpData data = Singleton<CatBringUpManager>.Instance.catLevelByCatID(_id);
        if (data.needCount == 0)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("cat_hightest"));
            return;
        }
        // Remaining daily ad upgrades are dailyADCcount minus adLevelCount; for example, 2 allowed
        // and 2 used gives 0 and blocks.
        if (data.dailyADCcount - _catData.adLevelCount <= 0)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("pumkin_time_out"));
            return;
        }
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        Idsky.Debug.Log("OnAdSpeedLevelClick");
        // The upgrade runs in the ad callback and reads _catData when the callback fires, not at
        // the time of the click.
        PrironorAdController.GetInstance().CheckAndShowVideoAd(10, () =>
        {
            Singleton<CatBringUpManager>.Instance.adUpgradeCatLevel(_catData);
        }, null, 33, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
    }

    /// <summary>
    /// data must be a boxed int; the cast throws otherwise. Unlike HPopupCatIllustrated.Show, no
    /// banner ad is requested here.
    /// </summary>
    public override void Show(object data)
    {
        if (PopupSpecialTutorial.Instance.IsShow == true)
        {
            PopupSpecialTutorial.Instance.Close();
        }
        MoveInScreen();
        setID((int)data);
    }

    private void contentCatLevel()
    {
        // Only grown-up cats fill the panel; for other cats the texts keep their previous values.
        if (_catData.IsGrowUped)
        {
            _levelCatTxt.text = _catData.name + " LV." + _catData.level;
            CatBringLevelUpData data = Singleton<CatBringUpManager>.Instance.catLevelByCatID(_id);
            if (data.needCount > 0)//等级经验
            {
                _levelProgressTxt.text = _catData.levelExp + "/" + data.needCount;
                _levelProgress.value = _catData.levelExp / data.needCount;
            }
            else
            {
                _levelProgressTxt.text = HLocalizationManager.Localize("cat_heightest");
                _levelProgress.value = 1;
            }
            _norSpeedLevelTxt.text = "" + data.consumeLoves;
            _AdFeedTxt.text = string.Format(HLocalizationManager.Localize("bshop_feed_times"), data.AdFeedCount);
            // Shows remaining over allowed ads; for example, 3 allowed and 1 used shows 2/3.
            _AdFeedCountTxt.text = (data.dailyADCcount - _catData.adLevelCount) + "/" + data.dailyADCcount;
        }
    }

    public void setID(int id)
    {
        _id = id;
        _catData = Singleton<CatBringUpManager>.Instance.GetCatBringUpData(_id);
        contentCatLevel();
    }

    private void OnCloseLevelBtnClick()
    {
        MoveOutScreen();
    }
}
