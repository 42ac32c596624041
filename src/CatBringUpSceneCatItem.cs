/*
 * Drives one cat slot in the bring-up scene. Init supplies the cat's data, and UpdateContent
 * switches the slot between its grown, being raised, for sale and hidden looks and fires tutorial
 * hints; it reruns whenever CatBringUpManager raises onStateUpdated or a purchase succeeds.
 * Clicking the cat toggles one of three CatBringUpSceneCatWorkMenu panels, whose selectId records
 * which slot ID opened it, so a second click on the same slot closes it. CheckFondleHeart grants
 * hearts for a grown cat once enough time has passed since its last fondle. Menu components are
 * fetched in Start, so HideAllMenu and the show methods rely on Start having run.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CatBringUpSceneCatItem : MonoBehaviour
{
    [Header("跟数据的ID对应")] 
    public int ID=0;

	[Header("Cat")] 
    public GameObject goCatShadow;
    public GameObject goCatAnim;

	[Header("Menus")]
    public GameObject goWorkMenuRoot;
	/// <summary>
	/// Anchor used in place of goWorkMenuRoot for odd IDs other than 5 when placing the level and
	/// bring-up menus.
	/// </summary>
	public GameObject goWorkMenuRightRoot;
	public GameObject goWorkMenu;
    
	public GameObject goWorkGoGarden;
	public GameObject goWorkGoGardenShop;
	public GameObject goBuyMenu;
    public GameObject goBringUpMenu;
	public GameObject goLevelMenu;
    
	/// <summary>
	/// The progress text and fill image are switched on only while the cat is bought but not yet
	/// grown.
	/// </summary>
	public Text perTxt;
	public Image perImg;

	[Header("Price")]
    public GameObject goPriceHeart;
    public Text txtPriceHeart;

	[Header("Buttons")]
    public Button btnBuyCat;
	public Button btnCat;
    
    [SerializeField]
    private GameObject _heartPrefab;
    [SerializeField]
    private GameObject _talkPaoPao;

    /// <summary>
    /// Components of the three menu objects, fetched once in Start; their selectId values drive the
    /// open/close toggling in the show methods.
    /// </summary>
    private CatBringUpSceneCatWorkMenu workMenu;
	private CatBringUpSceneCatWorkMenu bringUpMenu;
    private CatBringUpSceneCatWorkMenu levelpMenu;
    
	/// <summary>
	/// Set only through Init; while it is null, UpdateContent and OnCatClick do nothing.
	/// </summary>
	private CatBringUpData catData;
    public CatBringUpData  CatData{get{return catData;}}
    void Start()
    {
        // HideAllMenu is hooked to CatBringUpManager.CloseMenu so that the menus close and their
        // selections reset whenever that event fires.
        CatBringUpManager.CloseMenu+=HideAllMenu;
        Singleton<CatBringUpManager>.Instance.onStateUpdated += UpdateContent;
		btnCat.onClick.AddListener(OnCatClick);
		btnBuyCat.onClick.AddListener (OnBuyCatClick);
        workMenu = goWorkMenu.GetComponent<CatBringUpSceneCatWorkMenu>();
		bringUpMenu = goBringUpMenu.GetComponent<CatBringUpSceneCatWorkMenu> ();
        levelpMenu = goLevelMenu.GetComponent<CatBringUpSceneCatWorkMenu> ();
	}

	void OnBuyCatClick()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // The outcome arrives in OnBuyCallback.
        Singleton<CatBringUpManager>.Instance.BuyCat(catData, OnBuyCallback);
	}

	/// <summary>
	/// On success the slot refreshes at once; on failure the manager's message is shown as a
	/// floating tip and nothing else changes.
	/// </summary>
	void OnBuyCallback (bool sucess,string msg)
	{
		if (sucess) {
			UpdateContent ();
		} else {
			PopupFloatingTips.ShowTips (msg);
		}
	}

    void Update()
    {
	}

	public void Init (CatBringUpData data)
	{
		catData = data;
	}

    public void UpdateContent()
    {
        // Guards calls made before Init, including those from onStateUpdated.
        if (catData == null) return;

		// States are checked in order grown, bought, unlocked, so a grown cat never shows the
		// progress bar or the buy menu even if the later flags are also true.
		if (catData.IsGrowUped) {
			btnCat.gameObject.SetActive (true);
            goCatShadow.SetActive(false);
            goCatAnim.SetActive(true);
			goBuyMenu.SetActive (false);
		} else if (catData.IsBuyed) {
			btnCat.gameObject.SetActive (true);
			goCatShadow.SetActive(true);
			goCatAnim.SetActive(false);
			goBuyMenu.SetActive (false);
			perImg.gameObject.SetActive (true);
			perTxt.gameObject.SetActive (true);
			// Percent is stored as 0 to 100; for example 45 gives a fill of 0.45 and the text ends
			// in "45%".
			perImg.fillAmount = (float)catData.GrowupPercent / 100f;
			perTxt.text = HLocalizationManager.Localize ("cat_feedDuring") + catData.GrowupPercent + "%";
		} else if (catData.IsUnlocked) {
			goCatShadow.SetActive(true);
			goCatAnim.SetActive(false);
			goBuyMenu.SetActive (true);
			perImg.gameObject.SetActive (false);
			perTxt.gameObject.SetActive (false);
            // A price of zero or less hides the heart price badge while still showing the buy
            // menu.
            if (catData.purchase_heartCount > 0)
            {
                txtPriceHeart.text = catData.purchase_heartCount.ToString ();
                goPriceHeart.SetActive(true);
            }
            else
            {
                goPriceHeart.SetActive(false);
            }
		} else {
			goCatShadow.SetActive(false);
			goCatAnim.SetActive(false);
			goBuyMenu.SetActive (false);
		}
        // For owned cats: when grown, the feed tutorial is marked complete and the planting
        // tutorial starts, unless it is already complete or another tutorial is running. When not
        // grown and feeding is still untaught, a hand points at this slot.
        if (catData.IsOwner)
        {
            //如果养成好，派发提示完成事件
            if (catData.IsGrowUped)
            {
                if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.BCatFeed_2))
                    Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.BCatFeed_2);
                if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.BPlantGoToPlant) &&
                    !Singleton<HSpecialTutorialManager>.Instance.IsRunning())
                {
                    // The PopupCatIllustrated popup is closed before the planting step and its
                    // hand are shown.
                    SingletonMono<PopupManager>.Instance.HideHPopup("PopupCatIllustrated");
                    Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.BPlantGoToPlant);
                    PopupSpecialTutorial.Instance.ShowHand(gameObject, new Vector3(-100, 150, 0),
                        "tutorial_bplant_gotoplant", Vector3.down*400);
                }
            }
            else if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.BCatFeed_2))
            {
                PopupSpecialTutorial.Instance.ShowHand(gameObject, new Vector3(-100, 150, 0),
                    "nowHaveAcatletmefeedCat", Vector3.down*400);
            }
        }
    }

	public void OnCatClick()
	{
        if (_talkPaoPao != null)
        {
            _talkPaoPao.SetActive(false);
        }
		// Hides the three menus but keeps their selectId, which lets the show methods below detect
		// a repeat click on the same slot and close instead of reopen.
		HideWorkMenu ();
		if (catData != null) {
			if (catData.IsGrowUped) {
                if (catData.IsOwner)
                {
                    // An owned grown cat toggles both the work menu and the level menu; a grown
                    // cat that is not owned gets only the level menu.
                    showWorkMenu();
                    showCatLevelMenu();
                }
                else
                {
                    showCatLevelMenu();
                }
			} else if (catData.IsBuyed) {
				showBringUpMenu ();
			} else {
                // A cat not yet bought resets every menu and opens the illustrated popup for this
                // slot's ID.
                HideAllMenu();    
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupCatIllustrated", ID);
			}
		}
	}

	public void HideWorkMenu()
	{
        goWorkMenu.SetActive(false);
        goBringUpMenu.SetActive(false);
		goLevelMenu.SetActive (false);
	}
	/// <summary>
	/// Unlike HideWorkMenu, also clears each menu's selectId to 0, so the next click on any slot
	/// opens rather than closes.
	/// </summary>
	public void HideAllMenu()
	{
        goWorkMenu.SetActive(false);
		goBringUpMenu.SetActive (false);
        goLevelMenu.SetActive(false);
        workMenu.SetSelectId(0);
		levelpMenu.SetSelectId(0);
		bringUpMenu.SetSelectId(0);
	}

    void showWorkMenu()
    {
        // A match means this slot already owns the menu, so the click closes it and clears the
        // selection.
        if (workMenu.selectId == ID)
        {
            goWorkMenu.SetActive(false);
            workMenu.SetSelectId(0);
        }
        else
        {
            workMenu.SetSelectId(ID);
            goWorkMenu.SetActive(true);
            // The work menu always sits at goWorkMenuRoot, with no odd and even placement.
            goWorkMenu.transform.position = goWorkMenuRoot.transform.position;
            if (catData.IsOwner &&
                !Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.BPlantGoToPlant) &&
                catData.IsGrowUped && Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BPlantGoToPlant))
            {
                // While the planting tutorial step is running, the hand moves to the garden button
                // and tracking event "1" is sent; OnGoGardenClick in the menu sends the matching
                // "2".
                PopupSpecialTutorial.Instance.ShowHand(goWorkGoGarden, new Vector3(90, -70, 0), "tutorial_bplant_gotoplant",
                    Vector3.down * 400);
                TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "cat_plant", "1",
                    string.Empty);
            }

        }
    }

	void showCatLevelMenu()
	{
		if (levelpMenu.selectId == ID)
		{
			goLevelMenu.SetActive(false);
			levelpMenu.SetSelectId(0);
		}
		else
		{
			levelpMenu.SetSelectId(ID);
			// Odd IDs except 5 use the right anchor: ID 3 goes right, while IDs 4 and 5 use
			// goWorkMenuRoot. CatBringUpSceneCatWorkMenu.changeForward mirrors its background by
			// the same rule.
			if (ID % 2 == 1 && ID != 5) {
				Vector3 big3pos = goWorkMenuRightRoot.transform.position;
				goLevelMenu.transform.position = big3pos;
			} else {
				goLevelMenu.transform.position = goWorkMenuRoot.transform.position;
			}
			goLevelMenu.SetActive(true);
		}
	}

	void showBringUpMenu()
	{
		if (bringUpMenu.selectId == ID)
		{
			goBringUpMenu.SetActive(false);
			bringUpMenu.SetSelectId(0);
		}
		else
		{
			bringUpMenu.SetSelectId(ID);
			// Same placement rule as the level menu, so both panels appear on the same side for a
			// given ID.
			if (ID % 2 == 1 && ID != 5) {
				Vector3 big3pos = goWorkMenuRightRoot.transform.position;
				goBringUpMenu.transform.position = big3pos;
			} else {
				goBringUpMenu.transform.position = goWorkMenuRoot.transform.position;
			}
			goBringUpMenu.SetActive(true);
		}
	}


	/// <summary>
	/// 抚摸产爱心
	/// </summary>
    public void CheckFondleHeart(bool isShowFX)
    {
            _CheckFondleHeart(isShowFX);
    }

    void _CheckFondleHeart(bool isShowFX)
    {
        var catBringUpData = Singleton<CatBringUpManager>.Instance.GetCatBringUpData(ID);
        // Reads the data fresh from the manager by ID rather than using catData; only grown cats
        // produce hearts.
        if (!catBringUpData.IsGrowUped)
        {
            return;
        }
        int nowTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        // The gap is in whatever units DateTimeUtil.FromDateTime returns. For example, with
        // fondleHeartTime 100 a call at 105 gives nothing, and one at 106 pays out.
        if (nowTime - catBringUpData.fondleHeartTime >= 6)
        {
            CatBringLevelUpData catLevel = Singleton<CatBringUpManager>.Instance.catLevelByCatID(ID);
            // A missing level entry counts as zero production, so no hearts are added and the
            // manager is not told.
            int productNum = catLevel == null ? 0 : catLevel.produceHeartCount;
            if (productNum > 0)
            {
                Singleton<HApartmentManager>.Instance.IncreaseHeart(productNum);
                Singleton<CatBringUpManager>.Instance.timePorduceLove(catBringUpData);
                if (isShowFX)
                {
                    // The effect is placed under the cat button's parent at the button's local
                    // position and shows the number of hearts earned.
                    HFondleHeartEarn heartFx = (Instantiate(_heartPrefab)).GetComponent<HFondleHeartEarn>();
                    heartFx.UpdateContent(btnCat.gameObject.transform.parent, btnCat.gameObject.transform.localPosition, productNum);
                }
            }
        }
    }
}
