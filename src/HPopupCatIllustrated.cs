/*
 * Shows one cat's page, picked by an integer ID that the arrow buttons keep between 1 and 5, and
 * passes its buttons on to CatBringUpManager. Show and the arrow buttons call setID, which loads
 * the cat's data and calls updataContent. updataContent picks one of three panels: a lock panel
 * with unlock conditions and price, a feeding panel with growth progress and heart or ad
 * speed-ups, or a grown-up panel with level, skills and a level-up sub-panel. Button handlers
 * check limits locally, then ask the manager to act. The manager's onStateUpdated event redraws
 * both the page and the sub-panel from the shared _catData.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using DG.Tweening;

public class HPopupCatIllustrated : HPopup
{
    public const string NAME = "PopupCatIllustrated";

    [SerializeField] CatBringUpSpineAnimCtrl _catAnimate;
    [SerializeField] Image _catWorkImg;
    [SerializeField] Text _catWorkName;
    [SerializeField] Button _forwardBtn;
    [SerializeField] Button _nextBtn;
    [SerializeField] Button _closeBtn;
    /// <summary>
    /// One model per cat, indexed by cat ID minus one; setModel only touches the first five
    /// entries.
    /// </summary>
    [SerializeField] GameObject[] catModel;
    //成长页组物体
    [HeaderAttribute("growUp")]
    [SerializeField] GameObject _catGrowUpGO;
    [SerializeField] Text _catName;
    [SerializeField] Slider _catProgress;
    [SerializeField] Text _catProgressText;
    [SerializeField] Button _catLevelBtn;
    [SerializeField] Text _catDescText;
    [SerializeField] GameObject _catNowSkillItem1;
    [SerializeField] GameObject _catNowSkillItem2;
    [SerializeField] Text _catNowSkillLevel1Text;
    [SerializeField] Text _catNowSkill1Text;
    [SerializeField] Text _catNowSkill1DescText;
    [SerializeField] Text _catNowSkill2Text;
    [SerializeField] Text _catNowSkill2DescText;
    [SerializeField] Image _jiantouImg;
    [SerializeField] GameObject _nextSkillObj;
    [SerializeField] GameObject _catNextSkillItem1;
    [SerializeField] GameObject _catNextSkillItem2;
    [SerializeField] Text _catNextSkillLevel1Text;
    [SerializeField] Text _catNextSkill1Text;
    [SerializeField] Text _catNextSkill1DescText;
    [SerializeField] Text _catNextSkill2Text;
    [SerializeField] Text _catNextSkill2DescText;
    //喂养页组物体
    [HeaderAttribute("feedCat")]
    [SerializeField] GameObject _feedContainGo;
    /// <summary>
    /// Growth bar split into images of 10% each; updataFeedUp sets each fillAmount.
    /// </summary>
    [SerializeField] Image[] _milkImgs;
    [SerializeField] Text _progressTxt;
    [SerializeField] Button _norSpeedBtn;
    [SerializeField] Text _norSpeedNum;
    [SerializeField] Text _norConsumeNum;
    [SerializeField] Text _norDailyNum;
    [SerializeField] Button _adpeedBtn;
    [SerializeField] Text _adSpeedNum;
    [SerializeField] Text _adDailyNum;
    //解锁页组物体
    [HeaderAttribute("Unlock")]

    [SerializeField] GameObject _unlockCondition;
    /// <summary>
    /// updataLock uses indices 0, 1 and 2 for the MaxLevel, plantLevel and shopLevel conditions, in
    /// that order.
    /// </summary>
    [SerializeField] CatBringConditionItem[] _unlockConditionItems;
    [SerializeField] GameObject _itemContain;
    [SerializeField] Button _openBtn;
    [SerializeField] Text _loveNumText;

    //等级页组物体
    [HeaderAttribute("levelUp")]
    [SerializeField] GameObject _levelContain;
    [SerializeField] Button _closeLevelBtn;
    [SerializeField] Button _norSpeedLevelBtn;
    [SerializeField] Text _norSpeedLevelTxt;
    [SerializeField] Button _adSpeedLevelBtn;
    [SerializeField] Text _levelCatTxt;
    [SerializeField] Text _levelProgressTxt;
    [SerializeField] Slider _levelProgress;
    [SerializeField] Text _AdFeedTxt;
    [SerializeField] Text _AdFeedCountTxt;


    /// <summary>
    /// The arrow buttons keep this between 1 and 5, stopping with a tip at either end.
    /// </summary>
    int _id;                //猫咪ID
    /// <summary>
    /// Replaced on every setID call and read by every handler and both state-event handlers, so
    /// each of them acts on whichever cat is shown at the moment it runs.
    /// </summary>
    CatBringUpData _catData;


    void Awake()
    {
    }

    /// <summary>
    /// Both refresh methods are subscribed to the manager's state event, so any state change
    /// redraws the page and the level sub-panel from the current _catData.
    /// </summary>
    void Start()
    {
        Singleton<CatBringUpManager>.Instance.onStateUpdated += updataContent;
        Singleton<CatBringUpManager>.Instance.onStateUpdated += contentCatLevel;
        _forwardBtn.onClick.AddListener(forwardBtnClick);
        _nextBtn.onClick.AddListener(nextBtnClick);
        _closeBtn.onClick.AddListener(closeBtnClick);
        _norSpeedBtn.onClick.AddListener(OnBringUpByHeartClick);
        _adpeedBtn.onClick.AddListener(OnBringUpByAds);
        _openBtn.onClick.AddListener(OnOpenBtnClick);
        _catLevelBtn.onClick.AddListener(OnCatLevelBtnClick);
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
        // The row for the cat's current level holds the heart cost (consumeLoves), and a needCount
        // of 0 marks the top level. The heart check runs first, so a top-level cat with too few
        // hearts gets the heart tip rather than the max-level tip.
        CatBringLevelUpData data = Singleton<CatBringUpManager>.Instance.catLevelByCatID(_id);
        if (Singleton<HApartmentManager>.Instance.heart < data.consumeLoves)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"));
            return;
        }
        if(data.needCount == 0)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("cat_hightest"));
            return;
        }
        // This handler redraws nothing itself; contentCatLevel and updataContent run only when
        // onStateUpdated fires.
        Singleton<CatBringUpManager>.Instance.normalUpgradeCatLevel(_catData);
    }


    /// <summary>
    /// 广告升级
    /// </summary>
    private void OnAdSpeedLevelClick()
    {
        // Unlike the heart path, the click sound plays here only after both checks pass.
        CatBringLevelUpData data = Singleton<CatBringUpManager>.Instance.catLevelByCatID(_id);
        if (data.needCount == 0)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("cat_hightest"));
            return;
        }
        // Remaining daily ad upgrades are dailyADCcount minus adLevelCount; for example, 3 allowed
        // and 3 used gives 0, which blocks with the time-out tip.
        if (data.dailyADCcount - _catData.adLevelCount <= 0)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("pumkin_time_out"));
            return;
        }
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        Idsky.Debug.Log("OnAdSpeedLevelClick");
        // The upgrade is passed to the ad controller as a callback, so the controller decides
        // whether and when it runs. The lambda reads _catData through this instance, so it
        // upgrades whichever cat is shown when it fires.
        PrironorAdController.GetInstance().CheckAndShowVideoAd(10, () =>
        {
            Singleton<CatBringUpManager>.Instance.adUpgradeCatLevel(_catData);
        }, null, 33, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
    }

    /// <summary>
    /// 升级按钮点击事件
    /// </summary>
    private void OnCatLevelBtnClick()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // setID does not refresh this sub-panel, so it is filled each time it opens.
        _levelContain.SetActive(true);
        contentCatLevel();
    }

    /// <summary>
    /// 关闭升级按钮事件
    /// </summary>
    private void OnCloseLevelBtnClick()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        _levelContain.SetActive(false);
    }

    /// <summary>
    /// Fills the sub-panel only for grown-up cats; for other cats its texts keep their previous
    /// values. Progress is levelExp over the current level's needCount. A needCount of 0 marks the
    /// top level and pins the slider at 1.
    /// </summary>
    private void contentCatLevel()
    {
        if(_catData.IsGrowUped)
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
            // Shows remaining over allowed; for example, 3 allowed with 1 used reads 2/3.
            _AdFeedCountTxt.text = (data.dailyADCcount - _catData.adLevelCount) + "/" + data.dailyADCcount;
        }
    }


    private void OnBringUpByHeartClick()
    {
        // Heart feeding is blocked when hearts are below heartUpgradeConsume, or when
        // norSpeedCount has reached heartUpgradeCount; for example, 5 allowed and 5 used blocks.
        if (Singleton<HApartmentManager>.Instance.heart < _catData.heartUpgradeConsume)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"));
            return;
        }
        if (_catData.heartUpgradeCount <= _catData.norSpeedCount)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("pumkin_time_out"));
            return;
        }
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        Singleton<CatBringUpManager>.Instance.BringUpCatByHeart(_catData);
    }

    /// <summary>
    /// Activates only the current cat's model, at index ID minus one, and hides the others; for
    /// example, ID 3 leaves just catModel[2] active.
    /// </summary>
    private void setModel()
    {
        for (int i = 0; i < 5; i++)
        {
            if (i == _catData.id - 1)
            {
                catModel[i].SetActive(true);
            }
            else
            {
                catModel[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// This handler checks only IsUnlocked. The heart price shown in updataLock is not checked
    /// here, and the result comes back through OnBuyCallback.
    /// </summary>
    private void OnOpenBtnClick()
    {
        if (!_catData.IsUnlocked)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("cat_lock"));
            return;
        }
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        Singleton<CatBringUpManager>.Instance.BuyCat(_catData, OnBuyCallback);
    }

    /// <summary>
    /// On success the page is redrawn, so updataContent picks the panel from the current state of
    /// _catData; on failure the returned message is shown as a tip.
    /// </summary>
    private void OnBuyCallback(bool sucess,string msg)
    {
        if(sucess)
        {
            updataContent();
        }
        else
        {
            PopupFloatingTips.ShowTips(msg);
        }
    }

    /// <summary>
    /// Slides the popup out before the base hide. Unlike closeBtnClick, it does not remove the
    /// banner ad.
    /// </summary>
    public override void Hide()
    {
        MoveOutScreen();
        base.Hide();
    }

    /// <summary>
    /// Compares the daily ad allowance (adsUpgradeCount) with the uses so far (adSpeedCount) before
    /// asking for a video. The feed itself runs in the ad callback with whatever _catData holds at
    /// that time.
    /// </summary>
    private void OnBringUpByAds()
    {
        if (_catData.adsUpgradeCount <= _catData.adSpeedCount)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("pumkin_time_out"));
            return;
        }
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        PrironorAdController.GetInstance().CheckAndShowVideoAd(10, () =>
        {
            Singleton<CatBringUpManager>.Instance.BringUpCatByAds(_catData);
        }, null, 30, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
    }

    /// <summary>
    /// data must be a boxed int cat ID; the unboxing cast throws for null or any other type. A
    /// showing special tutorial is closed first, and a banner ad is requested on every open.
    /// </summary>
    public override void Show(object data)
    {
        if (PopupSpecialTutorial.Instance.IsShow == true)
        {
            PopupSpecialTutorial.Instance.Close();
        }
        MoveInScreen();
        setID((int)data);
        PrironorAdController.GetInstance().CheckAndShowBannerAd(9, null, null);
	}
	
	/// <summary>
	/// Closes by sliding out and removing the banner that Show requested.
	/// </summary>
	void closeBtnClick()
	{
        MoveOutScreen();
        PrironorAdController.GetInstance().RemoveBannerAd();
    }
    void nextBtnClick()
    {
        // 5 is the last cat; forwardBtnClick applies the same limit at 1.
        if (_id == 5)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("forward_over"));
            return;
        }
        ++_id;
        setID(_id);
	}

    void forwardBtnClick()
    {
        if (_id == 1)
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("forward_over"));
            return;
        }
        --_id;
        setID(_id);
    }

    /// <summary>
    /// This is the only method that assigns _catData, so every other method works on the cat chosen
    /// here.
    /// </summary>
    public void setID(int id)
    {
        _id = id;
        _catData = Singleton<CatBringUpManager>.Instance.GetCatBringUpData(_id);
        updataContent();
    }

    //根据状态更新UI
    void updataContent()
    {
        // IsGrowUped is tested before IsBuyed, so a cat that is both grown up and bought shows the
        // grown-up panel. A cat that is neither shows the lock panel.
        setModel();
        if (_catData.IsGrowUped)
        {
            updataGrowUp();
        }
        else if (_catData.IsBuyed)
        {
            updataFeedUp();
        }
        else
        {
            updataLock();
        }
    }

    /// <summary>
    /// Sets the work badge from the scene the cat is in and from whether owner is above 0. The
    /// first colour is the default; Default keeps it, and a value not listed in the switch also
    /// keeps it and leaves the text unchanged.
    /// </summary>
    private void UpdateWork()
    {
        _catWorkImg.color = new Color(67f / 255f,222f / 255f,195f / 255f,255f/255f);
        switch (_catData.InScence)
        {
            case HCatSceneManager.BusinessSceneType.CatBringUp:
                _catWorkImg.color = new Color(201f / 255f,200f / 255f,198f / 255f,255f/255f);
                if(_catData.IsGrowUped)
                    _catWorkName.text = HLocalizationManager.Localize("cat_unwork");
                else if(_catData.IsBuyed)
                    _catWorkName.text = HLocalizationManager.Localize("cat_growuping");
                else
                    _catWorkName.text = HLocalizationManager.Localize("cat_lock");
                break;
            case HCatSceneManager.BusinessSceneType.Default:
                if (_catData.owner > 0)
                    _catWorkName.text = HLocalizationManager.Localize("cat_Gradonowner");
                else _catWorkName.text = HLocalizationManager.Localize("cat_Gradonworker");
                break;
            case HCatSceneManager.BusinessSceneType.Shop:
                _catWorkImg.color = new Color(255f / 255f,161f / 255f ,153f / 255f,255f / 255f);
                if (_catData.owner > 0)
                    _catWorkName.text =  HLocalizationManager.Localize("cat_Shopowner");
                else _catWorkName.text = HLocalizationManager.Localize("cat_Shopworker");
                break;
        }
    }
    /// <summary>
    /// The current level's row gives the progress and current skills, and the row for level + 1
    /// gives the next skills. When that second lookup returns null, the level-up button, the arrow
    /// and the next-skill block are hidden.
    /// </summary>
    private void updataGrowUp()
    {
        _unlockCondition.SetActive(false);
        _catGrowUpGO.SetActive(true);
        _feedContainGo.SetActive(false);
        UpdateWork();
        _catName.text =  _catData.name + "LV." + _catData.level;
        _catDescText.text = HLocalizationManager.Localize(_catData.describe);
        
        CatBringLevelUpData catBringLevelUpData =  Singleton<CatBringUpManager>.Instance.catLevelByCatID(_id);

        if (catBringLevelUpData.needCount > 0)//等级经验
        {
            _catProgressText.text = _catData.levelExp + "/" + catBringLevelUpData.needCount;
            _catProgress.value = _catData.levelExp / catBringLevelUpData.needCount;
        }
        else
        {
            _catProgressText.text = HLocalizationManager.Localize("cat_heightest");
            _catProgress.value = 1;
        }
        _catNowSkillLevel1Text.text = "LV." + _catData.level;

        // A skill row is shown only when its description is non-empty. The description is a format
        // string whose placeholder is filled with the skill parameter.
        if (String.IsNullOrEmpty(catBringLevelUpData.gardenSkillDecs))
        {
            _catNowSkillItem1.SetActive(false);
        }
        else
        {
            _catNowSkillItem1.SetActive(true);
            _catNowSkill1Text.text = catBringLevelUpData.gardenSkillName;
            _catNowSkill1DescText.text = string.Format(catBringLevelUpData.gardenSkillDecs, catBringLevelUpData.gardenSkillParam);
        }

        if (String.IsNullOrEmpty(catBringLevelUpData.floristSkillDecs))
        {
            _catNowSkillItem2.SetActive(false);
        }
        else
        {
            _catNowSkillItem2.SetActive(true);
            _catNowSkill2Text.text = catBringLevelUpData.floristSkillName;
            _catNowSkill2DescText.text = string.Format(catBringLevelUpData.floristSkillDecs, catBringLevelUpData.floristSkillParam);
        }
        
        // The same show/hide and format rule for skills applies here to the next level's row.
        CatBringLevelUpData data = Singleton<CatBringUpManager>.Instance.catLevelByCatIDAndLv(_id, catBringLevelUpData.level + 1);
        if (data == null)
        {
            _catLevelBtn.gameObject.SetActive(false);
            _jiantouImg.gameObject.SetActive(false);
            _nextSkillObj.SetActive(false);
        }
        else
        {
            _catLevelBtn.gameObject.SetActive(true);
            _jiantouImg.gameObject.SetActive(true);
            _nextSkillObj.SetActive(true);
            _catNextSkillLevel1Text.text = "LV." + (_catData.level + 1);

            if (String.IsNullOrEmpty(data.gardenSkillDecs))
            {
                _catNextSkillItem1.SetActive(false);
            }
            else
            {
                _catNextSkillItem1.SetActive(true);
                _catNextSkill1Text.text = data.gardenSkillName;
                _catNextSkill1DescText.text = string.Format(data.gardenSkillDecs, data.gardenSkillParam);
            }

            if (String.IsNullOrEmpty(data.floristSkillDecs))
            {
                _catNextSkillItem2.SetActive(false);
            }
            else
            {
                _catNextSkillItem2.SetActive(true);
                _catNextSkill2Text.text = data.floristSkillName;
                _catNextSkill2DescText.text = string.Format(data.floristSkillDecs, data.floristSkillParam);
            }
        }
    }

    private void updataFeedUp()
    {
        _unlockCondition.SetActive(false);
        _catGrowUpGO.SetActive(false);
        _feedContainGo.SetActive(true);
        UpdateWork();
        // Clamped to 100 so neither the bar nor the label goes past full.
        float percent = _catData.GrowupPercent;
        if (_catData.GrowupPercent > 100f)
        {
            percent = 100;
        }
        // Each milk image covers 10%. For example, 37.5% gives 3 full images, the fourth filled to
        // 0.75 (37.5 % 10 / 10) and the rest empty; at 100% every index below 10 is full.
        int fullGourpCount = Mathf.FloorToInt(percent / 10f);
        float remainPercent = percent % 10f / 10f;
        for (int i = 0; i < _milkImgs.Length; i++)
        {
            if (i < fullGourpCount)
            {
                _milkImgs[i].fillAmount = 1;
            }
            else if (i == fullGourpCount)
            {
                _milkImgs[i].fillAmount = remainPercent;
            }
            else
            {
                _milkImgs[i].fillAmount = 0;
            }
        }
        _progressTxt.text = string.Format(HLocalizationManager.Localize("cat_feedProgress"), percent);
        _norSpeedNum.text = string.Format(HLocalizationManager.Localize("cat_feedSpeed"), _catData.heartUpgradePercent);
        _norConsumeNum.text = "" + _catData.heartUpgradeConsume;
        // Remaining daily uses are the allowance minus the uses so far; for example,
        // heartUpgradeCount 5 and norSpeedCount 2 reads 3/5. The ad row below follows the same
        // rule.
        _norDailyNum.text = HLocalizationManager.Localize("cat_dailyCount") + (_catData.heartUpgradeCount - _catData.norSpeedCount) + "/" + _catData.heartUpgradeCount;

        _adSpeedNum.text = string.Format(HLocalizationManager.Localize("cat_feedSpeed"), _catData.adsUpgradePercent);
        _adDailyNum.text = HLocalizationManager.Localize("cat_dailyCount") + (_catData.adsUpgradeCount - _catData.adSpeedCount) + "/" + _catData.adsUpgradeCount;
    }

    /// <summary>
    /// Builds the lock panel from up to three unlock conditions. A threshold of 0 hides that
    /// condition's row and counts the condition as met.
    /// </summary>
    private void updataLock()
    {
        _unlockCondition.SetActive(true);
        _catGrowUpGO.SetActive(false);
        _feedContainGo.SetActive(false);
        UpdateWork();
        Image _btnColor = _openBtn.GetComponent<Image>();
        bool btn1IsComplete = false;
        if (_catData.unlock_catLevel>0)
        {
            _unlockConditionItems[0].gameObject.SetActive(true);
            btn1IsComplete = PlayerPrefsManager.MaxLevel >= _catData.unlock_catLevel;
            _unlockConditionItems[0].setMsg(string.Format(HLocalizationManager.Localize("cat_lock_condition0"), _catData.unlock_catLevel), btn1IsComplete);
        }
        else
        {
            btn1IsComplete = true;
            _unlockConditionItems[0].gameObject.SetActive(false);
        }
        bool btn2IsComplete = false;
        if (_catData.unlock_gardenLevel>0)
        {
            _unlockConditionItems[1].gameObject.SetActive(true);
            CatBringUpData gardenData = Singleton<CatBringUpManager>.Instance.GetCatBringUpData(1);
            // The garden condition also needs cat 1 to be grown up, not just a high enough plant
            // level.
            btn2IsComplete =  Singleton<HBusinessManager>.Instance.plantLevel >= _catData.unlock_gardenLevel && gardenData.IsGrowUped;
            _unlockConditionItems[1].setMsg(string.Format(HLocalizationManager.Localize("cat_lock_condition1"), _catData.unlock_gardenLevel), btn2IsComplete);
        }
        else
        {
            btn2IsComplete = true;
            _unlockConditionItems[1].gameObject.SetActive(false);
        }
        bool btn3IsComplete = false;
        if (_catData.unlock_gevaluate > 0)
        {
            _unlockConditionItems[2].gameObject.SetActive(true);
            // The shop condition likewise also needs the shop to be unlocked.
            btn3IsComplete = Singleton<HBusinessManager>.Instance.shopLevel >= _catData.unlock_gevaluate && Singleton<HBusinessShopManager>.Instance.states.isUnlocked;
            _unlockConditionItems[2].setMsg(string.Format(HLocalizationManager.Localize("cat_lock_condition2"), _catData.unlock_gevaluate), btn3IsComplete);
        }
        else
        {
            btn3IsComplete = true;
            _unlockConditionItems[2].gameObject.SetActive(false);
        }
        // The buy button turns green only when all three conditions are met and hearts cover
        // purchase_heartCount; otherwise it is grey. The colour is only a visual cue, since
        // OnOpenBtnClick checks IsUnlocked alone.
        if (Singleton<HApartmentManager>.Instance.heart >= _catData.purchase_heartCount
            && btn3IsComplete && btn2IsComplete && btn1IsComplete)
        {
            _btnColor.color = new Color(29f / 255f, 244f / 255f, 21f / 255f, 255f / 255f);
        }
        else _btnColor.color = new Color(178f / 255f, 178f / 255f, 178f / 255f, 255f / 255f);
        _loveNumText.text = "" + _catData.purchase_heartCount;
    }
}
