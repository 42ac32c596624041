/*
 * Runs the cat shop and its gift and discount buttons. Awake publishes the popup as Instance.
 * Start clones one shop row per cat id, fills prices and buy counts, and marks rows buyable from
 * the player's best level. ShowShop checks the daily gift window, which chooses between the video
 * gift button and the free gift button; ads or free claims then place a box on the first empty cat
 * stand. Timer values passed to SetVideoGiftStatus, SetFreeGiftText and SetDiscountTimeText change
 * labels and enable buttons, and gift clicks are routed by the label text those methods set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupShop : Popup
{
    [SerializeField]
    private GameObject ShopElementGameObject;
    [SerializeField]
    private RectTransform ScrollViewContent;
    [SerializeField]
    private GameObject BoxPrefab;
    [SerializeField]
    private GameObject ButtonGift;
    [SerializeField]
    private Image ImageButtonGift;
    [SerializeField]
    private Button ButtonGiftScript;
    [SerializeField]
    private Text TextTime;
    [SerializeField]
    private RectTransform RectTransformLock;
    [SerializeField]
    private RectTransform RectTransformTextTime;
    [SerializeField]
    private GameObject ButtonClose;
    [SerializeField]
    private RectTransform RectTransformLight;
    [SerializeField]
    private Canvas CanvasMoneyGroup; 

    [SerializeField]
    private Button ButtonDiscount;
    [SerializeField]
    private Text DiscountTime;
    [SerializeField]
    private Image ImageButtonDicount;
    [SerializeField]
    private GameObject ImageDiscountClock;
    [SerializeField]
    private Image ImageDiscountAd;

    [SerializeField]
    private GameObject GiftGroup;
    [SerializeField]
    private Text GiftStatus;
    [SerializeField]
    private GameObject ImageClock;
    [SerializeField]
    private GameObject ImageAd;

    [SerializeField]
    private GameObject ButtonFreeGift ;
    [SerializeField]
    private Text TextFreeGift;

    [SerializeField]
    private Sprite[] SpriteButtonGift = new Sprite[2];
    [SerializeField]
    private List<ShopElement> ShopElementList = new List<ShopElement>();
    [SerializeField]
    private Sprite[] SpriteButtonDiscount = new Sprite[2];
    [SerializeField]
    private Sprite[] SpriteDiscountAd = new Sprite[2]; 

    /// <summary>
    /// Set in Awake; holds the last PopupShop that woke, and stays null until one has.
    /// </summary>
    private static PopupShop instance = null;
    public static PopupShop Instance
    {
        get
        {
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    /// <summary>
    /// Next row to mark buyable in CheckLevelUnlcok. It starts at 1 because row 0 is shown or
    /// hidden from MinLevel instead.
    /// </summary>
    private int UnlcokIndex = 1;
    /// <summary>
    /// These three strings are both shown in GiftStatus and compared against it in OnClickEvent, so
    /// changing one changes how gift clicks are routed.
    /// </summary>
    private string StringSpeedUp = "加速打开";
    private string StringOpenNow = "立即打开";
    private string StringFreeGift = "立即领取";

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        AddClickEvent(ButtonGift, OnClickEvent);
        AddClickEvent(ButtonClose, OnClickEvent); 
        AddClickEvent(ButtonFreeGift, OnClickEvent);
        // A Button: disabled while its video cools down, it takes no click.
        ButtonDiscount.onClick.AddListener(() => OnClickEvent(ButtonDiscount.gameObject));

        // Rows must exist before the data and unlock steps index into the list.
        SpawnShopElement();
        SetShpElementData();
        CheckLevelUnlcok();
    }

    private void AddWhiteCat()
    {
        // Runs only from MinLevel 2 onward; the new row is placed first among the scroll content's
        // children.
        if (PlayerPrefsManager.MinLevel >= 2)
        {
            GameObject tClone = Instantiate(ShopElementGameObject);
            tClone.transform.SetParent(ScrollViewContent, false);
            tClone.transform.SetAsFirstSibling();
            ShopElementList.Add(tClone.GetComponent<ShopElement>());
            ShopElementList[0].SetShopElement(1, PlayerPrefsManager.BuyTimes[1], AllCatSprite.Instance.GetCatSprite(1));
        }
    }

    private void SpawnShopElement()
    {
        GameObject tClone = null;
        // Adds one row per cat id from 1 to max level minus 5, after any rows already in the list:
        // max level 20 gives 15 clones.
        int maxCatID = GameInfo.Instance.GetGameMaxLevel() - 5;
        for (int i = 1; i <= maxCatID; i++)
        {
            tClone = Instantiate(ShopElementGameObject);
            tClone.transform.SetParent(ScrollViewContent, false);
            ShopElementList.Add(tClone.GetComponent<ShopElement>());
        }
        // The template row is hidden so only clones show.
        ShopElementGameObject.SetActive(false); 
    }

    private void SetShpElementData()
    {
        // Pads the stored buy counts with zeros so each row has one: 3 stored counts and 5 rows
        // give [b0, b1, b2, 0, 0]. A longer stored list is kept as it is.
        List<int> temp = new List<int>(new int[ShopElementList.Count]);
        if (PlayerPrefsManager.BuyTimes.Count < ShopElementList.Count)
        {
            for (int i = 0; i < ShopElementList.Count; i++)
            {
                if (i < PlayerPrefsManager.BuyTimes.Count)
                {
                    temp[i] = PlayerPrefsManager.BuyTimes[i];
                }
            }
            PlayerPrefsManager.BuyTimes = temp;
        }        
        for (int i = 0; i < ShopElementList.Count; i++)
        {
            // Row i sells cat id i+1 with its own buy count.
            ShopElementList[i].SetShopElement(i + 1, PlayerPrefsManager.BuyTimes[i], 
                AllCatSprite.Instance.GetCatSprite(i + 1));
            // While the discount timer runs, each price is cut to 70%, matching the cut made in
            // OnShowDiscountVideoSuccess.
            if (GameSystem.Instance.ShopDiscountTime > 0)
            {
                ShopElementList[i].Cost *= 0.7f;
            }
            // Row 0 is visible only past MinLevel 1 and is always buyable.
            if (i == 0)
            {
                ShopElementList[i].gameObject.SetActive(PlayerPrefsManager.MinLevel > 1);
                ShopElementList[i].SetShopState(ShopElementState.CanBuy);
            }
        }
    }

    private void CheckLevelUnlcok()
    {
        // Each level from 5 to MaxLevel, capped at the game's max level, unlocks the next row,
        // except levels 7 and 11. MaxLevel 8 unlocks rows 1, 2 and 3 for levels 5, 6 and 8.
        if (PlayerPrefsManager.MaxLevel >= 5)
        {
            for (int i = 5; i <= PlayerPrefsManager.MaxLevel; i++)
            {
                if (i > GameInfo.Instance.GetGameMaxLevel())
                {
                    break;
                }
                if (i != 7 && i != 11)
                    UnlockShopElement();
            }
        }
    }

    /// <summary>
    /// Advances UnlcokIndex, so each call unlocks one more row in list order.
    /// </summary>
    private void UnlockShopElement()
    {
        ShopElementList[UnlcokIndex].SetShopState(ShopElementState.CanBuy);
        UnlcokIndex++;
    }

    /// <summary>
    /// Recomputes from row 1 on every call, with the same skips as CheckLevelUnlcok. Level 12
    /// counts 5, 6, 8, 9, 10 and 12 and unlocks rows 1 to 6; UnlcokIndex is left unchanged.
    /// </summary>
    public void UnlockShopElement(int level)
    {
        int index = 1;
        for (int i = 5; i <= level; i++)
        {
            if (i != 7 && i != 11)
            {
                ShopElementList[index].SetShopState(ShopElementState.CanBuy);
                index++;
            }
        }
    }

    public void ShowShop()
    {
        MoveInScreen();
        // Row 0 is re-checked on every show, so it appears once MinLevel passes 1.
        if (PlayerPrefsManager.MinLevel > 1)
        {
            ShopElementList[0].gameObject.SetActive(true);
            ShopElementList[0].SetShopState(ShopElementState.CanBuy);
        }

        CheckDailyFreeGift();
        // The shop's exclamation marker is hidden while either gift timer is nonzero, or below
        // level 3.
        if (PlayerPrefsManager.VideoGiftTime != 0 || PlayerPrefsManager.Level < 3 || PlayerPrefsManager.FreeGiftTime != 0)
        {
            PageClick.Instance.HideExclamationShop();
        }

        // Lifts the money bar's canvas into the Popup sorting layer while the shop is open; the
        // close branch in OnClickEvent puts it back on UI.
        CanvasMoneyGroup.overrideSorting = true;
        CanvasMoneyGroup.sortingLayerName = "Popup";

        Weldenex.Debug.Log("ShopFreeGiftCount:" + PlayerPrefsManager.ShopVideoGiftCount);
        PrironorAdController.GetInstance().CheckAndShowBannerAd(13, null, null);
    }

    public void CheckDailyFreeGift()
    {
        // Both dates become tick spans, so SubDays is the time elapsed since the stored gift date
        // on the UnbiasedTime clock.
        System.TimeSpan CurrentTime = new System.TimeSpan(PlayerPrefsManager.ShopVideoGiftDate.Ticks);
        System.TimeSpan LocalStateTime = new System.TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks);
        System.TimeSpan SubDays = LocalStateTime.Subtract(CurrentTime);
        Weldenex.Debug.Log("CurrenTime:" + CurrentTime.ToString() + "//" + "LocalStateTime:" + LocalStateTime.ToString() + "SubDays:" + SubDays);
        // Days counts whole days, so 23 hours 59 minutes still falls inside the window while 24
        // hours resets it. Abs treats a stored date up to a day in the future the same way.
        if (Mathf.Abs(SubDays.Days) < 1)
        {
            // 已经可以领取免费礼物了，或者还在倒计时
            if (PlayerPrefsManager.ShopVideoGiftCount > 2)
            {
                // Within the window, a count above 2 swaps the video gift button for the free gift
                // button; lower counts keep the video gift button.
                ButtonFreeGift.SetActive(true);
                ChangeButtonGiftState(false);
            }
            else
            {
                ButtonFreeGift.SetActive(false);
                ChangeButtonGiftState(true);
            }
            Weldenex.Debug.Log("GetFreeGiftCount:" + PlayerPrefsManager.ShopVideoGiftCount);
        }
        else
        {
            // Outside the window the day restarts: the count and both gift timers go to zero, and
            // the date is restamped to now.
            PlayerPrefsManager.ShopVideoGiftCount = 0;
            GameSystem.Instance.VideoGiftTime = 0;
            GameSystem.Instance.FreeGiftTime = 0;
            PlayerPrefsManager.ShopVideoGiftDate = Singleton<UnbiasedTime>.Instance.Now();
            ButtonFreeGift.SetActive(false);
            ChangeButtonGiftState(true);
        }
    }

    private void ChangeButtonGiftState(bool visible)
    {
        bool tNowAbleWatchGiftVideo = true;
        ButtonGift.SetActive(visible && tNowAbleWatchGiftVideo);
        if (visible)
       {
            // Each time the video gift button is made visible, an AD_display event is logged with
            // placement 13.
            TrackUtil.CustomEvent("AD_display", 13.ToString(), string.Empty, string.Empty);
        }
    }

    public void SetVideoGiftStatus(int time)
    {
        // Label thresholds in seconds: above 1800 offers speed-up, 1 to 1800 offers open-now, and
        // exactly 0 offers the free gift; a negative time leaves the label as it was. The clock
        // icon needs more than 1 second, so at 1 second only the ad icon shows.
        TextTime.text = time > 0 ? SystemTools.TimeString(time) : string.Empty;
        ImageClock.SetActive(time > 1 ? true : false);
        ImageAd.SetActive(time > 0 ? true : false);
        if (time > 1800)
        {
            GiftStatus.text = StringSpeedUp;
        }
        else if (time <= 1800 && time >= 1)
        {
            GiftStatus.text = StringOpenNow;
        }
        else if (time == 0)
        {
            GiftStatus.text = StringFreeGift;
        }
    }

    public void SetFreeGiftText(int time)
    {
        // A running countdown shows its time, disables the Button component and uses sprite 1. At
        // 0 or below, the claim label, the enabled button and sprite 0 return.
        TextFreeGift.text = time > 0 ? SystemTools.TimeString(time) : StringFreeGift;
        ButtonFreeGift.GetComponent<Button>().enabled = time > 0 ? false : true;
        ButtonFreeGift.GetComponent<Image>().sprite = SpriteButtonGift[time > 0 ? 1 : 0];
    }

    public void SetDiscountTimeText(int time)
    {
        // While the discount countdown runs, the button is disabled and ignores raycasts, and both
        // images switch to sprite index 1.
        DiscountTime.text = time > 0 ? SystemTools.TimeString(time) : string.Empty;
        ImageDiscountClock.SetActive(time > 0 ? true : false);
        ImageButtonDicount.sprite = SpriteButtonDiscount[time > 0 ? 1 : 0];
        ImageButtonDicount.raycastTarget = time > 0 ? false : true;
        ImageDiscountAd.sprite = SpriteDiscountAd[time > 0 ? 1 : 0];
        ButtonDiscount.GetComponent<Button>().enabled = time > 0 ? false : true;
    }

    private void OnClickEvent(GameObject gameObjectClick)
    {
        if (gameObjectClick.Equals(ButtonClose))
        {
            MusicManager.Instance.PlaySound(SoundName.Buttons);
            // Undoes the sorting change made in ShowShop.
            CanvasMoneyGroup.overrideSorting = false;
            CanvasMoneyGroup.sortingLayerName = "UI";
            MoveOutScreen(); 
            PrironorAdController.GetInstance().RemoveBannerAd();
        }
        else if (gameObjectClick.Equals(ButtonDiscount.gameObject))
        {
            ShowVideoAd(5, 0);
        }
        else if (gameObjectClick.Equals(ButtonGift))
        {
            // Gift clicks are routed by the label SetVideoGiftStatus last set; an empty label only
            // logs.
            if (!string.IsNullOrEmpty(GiftStatus.text))
            {
                if (GiftStatus.text.Equals(StringSpeedUp))
                {
                    // Placement 6 with handler 1: a watched video cuts 1800 seconds off the gift
                    // timer.
                    ShowVideoAd(6, 1);
                }
                else if (GiftStatus.text.Equals(StringOpenNow))
                {
                    // From the third claim of the window on, open-now skips the video; counts 0
                    // and 1 must watch placement 6 first.
                    if (PlayerPrefsManager.ShopVideoGiftCount >= 2)
                    {
                        // 第三次以后免费开启
                        OnShowOpenNowVideoSuccess();
                        return;
                    }
                    if (PlayerPrefsManager.ShopVideoGiftCount <= 1)
                    {
                        ShowVideoAd(6, 2);
                    }
                }
                else if (GiftStatus.text.Equals(StringFreeGift))
                {
                    // With the free label, counts of 2 or more take the open-now path, which also
                    // starts the free gift timer; lower counts take the daily claim.
                    if (PlayerPrefsManager.ShopVideoGiftCount >= 2)
                    {
                        // 第三次以后免费领取
                        OnShowOpenNowVideoSuccess();
                    }
                    else
                    {
                        OnGetDailyFreeGift();
                    }

                }
            }
            else
            {
                Weldenex.Debug.Log(GiftStatus.text);
            }
        }
        else if (gameObjectClick.Equals(ButtonFreeGift))
        {
            // The claim goes ahead only while SetFreeGiftText has left the Button component
            // enabled, that is, with no countdown running.
            if (ButtonFreeGift.GetComponent<Button>().enabled)
            {
                OnGetFreeGift();
            }
        }
    }

    private void ShowVideoAd(int adIndex, int objIndex)
    {
        // objIndex picks the success handler: 0 is discount, 1 is speed-up and 2 is open-now. Any
        // other value does nothing after the video.
        PrironorAdController.GetInstance().CheckAndShowVideoAd(adIndex, delegate
        {
            if (objIndex == 0)
            {
                OnShowDiscountVideoSuccess();
            }
            else if (objIndex == 1)
            {
                OnShowSpeedUpVideoSuccess();
            }
            else if (objIndex == 2)
            {
                OnShowOpenNowVideoSuccess();
            }
        }, null, 0, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);


    }

    private void OnShowDiscountVideoSuccess()
    {
        // Cuts every price to 70%. OnShopDiscountTimeFinish divides by 0.7 to restore it, so the
        // two must stay paired: 100 becomes 70, then about 100 again.
        if (ShopElementList != null && ShopElementList.Count > 0)
        {
            for (int i = 0; i < ShopElementList.Count; i++)
            {
                ShopElementList[i].Cost *= 0.7f;
            }
        }
        else
        {
            Weldenex.Debug.Log("ShopElementList is null");
        }
        GameSystem.Instance.StartShopDiscountTime();
    }

    /// <summary>
    /// 打折时间结束时回调
    /// </summary>
    public void OnShopDiscountTimeFinish()
    {
        if (ShopElementList != null && ShopElementList.Count > 0)
        {
            for (int i = 0; i < ShopElementList.Count; i++)
            {
                ShopElementList[i].Cost /= 0.7f;
            }
        }
        else
        {
            Weldenex.Debug.Log("ShopElementList is null");
        }
        // Ending a discount starts the cooldown before the discount video can be watched again.
        GameSystem.Instance.StartShopDiscountVideoTime();
    }

    private void OnShowSpeedUpVideoSuccess()
    {
        // Takes 30 minutes off the remaining gift time: 5400 seconds becomes 3600.
        GameSystem.Instance.VideoGiftTime -= 1800;
    }

    private void OnShowOpenNowVideoSuccess()
    {
        // The count rises and the timer stops before the stand check, so a click with no free
        // stand still counts once; a placed box adds a second increment.
        PlayerPrefsManager.ShopVideoGiftCount++;
        GameSystem.Instance.StopVideoGiftTime();
        if (SpawnBox.Instance.CheckStandHasEmpty(1))
        {
            CloneBox();
            GameSystem.Instance.VideoGiftTime = 0;
            PlayerPrefsManager.ShopVideoGiftCount++;
            // After a box is placed, the video gift button gives way to the free gift button with
            // its own timer.
            GameSystem.Instance.StartFreeGiftTime();
            ButtonFreeGift.SetActive(true);
            ChangeButtonGiftState(false); 
        }
        else
        {
            PopupManager.Instance.ShowPopupNotEnoughLand();
        }
    }

    private void OnGetDailyFreeGift()
    {
        MusicManager.Instance.PlaySound(SoundName.Buttons);
        if (SpawnBox.Instance.CheckStandHasEmpty(1))
        {
            CloneBox();
            // A daily claim stamps the start of the window and starts the video gift timer for the
            // next gift.
            PlayerPrefsManager.ShopVideoGiftDate = Singleton<UnbiasedTime>.Instance.Now();
            GameSystem.Instance.StartVideoGiftTime();
            PlayerPrefsManager.ShopVideoGiftCount++;
        }
        else
        {
            PopupManager.Instance.ShowPopupNotEnoughLand();
        }
    }

    private void OnGetFreeGift()
    {
        MusicManager.Instance.PlaySound(SoundName.Buttons);

        if (SpawnBox.Instance.CheckStandHasEmpty(1))
        {
            CloneBox();

            // Restarts the free gift countdown after each box.
            GameSystem.Instance.StartFreeGiftTime();
        }
        else
        {
            PopupManager.Instance.ShowPopupNotEnoughLand();
        }
    }

    /// <summary>
    /// 生成一个盒子
    /// </summary>
    private void CloneBox()
    {
        // Uses the first stand holding neither a cat nor a box, saves the stand group, logs
        // shop_gift and stops, so at most one box is made. Callers check CheckStandHasEmpty(1)
        // first; with no empty stand, nothing happens.
        for (int i = 0; i < CatObjectGroup.Instance.CatStandList.Count; i++)
        {
            if (CatObjectGroup.Instance.CatStandList[i].CatSit.childCount <= 0 &&
                CatObjectGroup.Instance.CatStandList[i].BoxSit.childCount <= 0)
            {
                GameObject tCloneBox = Instantiate(BoxPrefab);
                tCloneBox.GetComponent<Box>().SetBoxData(2, 1, CatObjectGroup.Instance.CatStandList[i].BoxSit, CatObjectGroup.Instance.CatStandList[i].CatSit);
                CatObjectGroup.Instance.SaveGroupState();
                TrackUtil.CustomEvent("shop_gift", string.Empty, string.Empty, string.Empty);
                break;
            }
        }
    }
}
