/*
 * Acts as one of the pop-up menus beside a cat slot. The same class serves the work, level and
 * bring-up panels, and which buttons are assigned decides what each instance does.
 * CatBringUpSceneCatItem calls SetSelectId with its slot ID, which loads that cat's
 * CatBringUpData, refreshes the texts and mirrors the panel; onStateUpdated also triggers the
 * refresh. The buttons lead to the garden, the garden shop, info popups, or feeding the cat with
 * hearts or an ad, and the navigation handlers end with CatBringUpManager.closeMenu. Several
 * handlers also advance the feeding and planting tutorials.
 */
using UnityEngine;
using UnityEngine.UI;

public class CatBringUpSceneCatWorkMenu : MonoBehaviour
{
    /// <summary>
    /// ID of the cat slot that currently owns this menu; 0 means closed. CatBringUpSceneCatItem
    /// compares it with its own ID to toggle.
    /// </summary>
    public	int selectId = 0;

    public Button btnGoGarden;
	public Button btnGoGardenShop;
	public Button btnGoWorkInfo;
	public Button btnGoLevelInfo;
	public Button btnGoBringUp;
	public Button btnBringUpByHeart;
	public Text feedDayTxt;
	public Text adDayTxt;
	public Text loveTxt;
	public Image bigBg;

    /// <summary>
    /// Loaded in SetSelectId and kept when the ID is reset to 0, so the last cat's data stays in
    /// place after the menu closes.
    /// </summary>
    private CatBringUpData catData;

    // Use this for initialization
    void Start()
    {
        Singleton<CatBringUpManager>.Instance.onStateUpdated += updataContent;
        // Each listener is added only if its button is assigned, since each menu variant wires a
        // different subset.
        if(btnGoGarden) btnGoGarden.onClick.AddListener(OnGoGardenClick);
        if(btnGoGardenShop)btnGoGardenShop.onClick.AddListener(OnGoGardenShopClick);
        if (btnGoWorkInfo) btnGoWorkInfo.onClick.AddListener(OnInfoClick);

        if(btnGoBringUp)btnGoBringUp.onClick.AddListener(OnBringUpByAds);
        if(btnBringUpByHeart)btnBringUpByHeart.onClick.AddListener(OnBringUpByHeartClick);

        if(btnGoLevelInfo)btnGoLevelInfo.onClick.AddListener(OnLevelInfoClick);
    }
    
    public void OnLevelInfoClick()
    {
        // Opens the upgrade popup for the cat that owns this menu.
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupCatLevelUpgrade", selectId);
        Singleton<CatBringUpManager>.Instance.closeMenu();
        Weldenex.Debug.Log("OnLevelInfoClick");
    }
    
    public void SetSelectId( int id )
    {
		//	设置是哪个cat的menu
		selectId = id;
        if (id == 0)
        {
            // Closing does not reload data or refresh texts.
            return;
        }
        catData = Singleton<CatBringUpManager>.Instance.GetCatBringUpData(selectId);
		updataContent  ();

		changeForward ();

    }

	/// <summary>
	/// Picks the menu variant by its buttons. With a level info button, only the background is
	/// mirrored. With neither level info nor garden button (the bring-up panel), the background is
	/// mirrored and the ad button is shifted. A menu with a garden button is left as is.
	/// </summary>
	public void changeForward()
	{
		int m = selectId % 2;
		if (btnGoLevelInfo != null) {
			// Same odd-but-not-5 rule the slot uses to put the menu at the right anchor, so the
			// background is mirrored on x to face the cat.
			if (m == 1 && selectId != 5) {
				bigBg.gameObject.transform.localScale = new Vector3 (-1, 1, 1);
			} else {
				bigBg.gameObject.transform.localScale = new Vector3 (1, 1, 1);
			}
		} else if (btnGoGarden == null){
			if (m == 1 && selectId != 5) {
				bigBg.gameObject.transform.localScale = new Vector3 (-1, 1, 1);
				// On the mirrored layout the ad button moves 130.5 units along local x; otherwise
				// it returns to the origin.
				btnGoBringUp.gameObject.transform.localPosition = new Vector3 (130.5f,0,0);
			} else {
				bigBg.gameObject.transform.localScale = new Vector3 (1, 1, 1);
				btnGoBringUp.gameObject.transform.localPosition = new Vector3 (0,0,0);
			}
		}


	}

    void OnGoGardenClick()
    {
        // Leaving for the garden during the planting step ends the step, marks it complete, sends
        // tracking event "2" and closes the tutorial hand.
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BPlantGoToPlant))
        {
            Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
            Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.BPlantGoToPlant);
            TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "cat_plant", "2",
                string.Empty);
            PopupSpecialTutorial.Instance.Close();
        }
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        Weldenex.Debug.Log("OnGoGardenClick");
        SingletonMono<HCatSceneManager>.Instance.GotoBusiness(HCatSceneManager.BusinessSceneType.Default);
        Singleton<CatBringUpManager>.Instance.closeMenu();
    }

    void OnGoGardenShopClick ()
	{
		// A locked shop shows a tip and returns before the click sound or any navigation.
		if (!Singleton<HBusinessShopManager> .Instance.states .isUnlocked) {
			PopupFloatingTips.ShowTips (HLocalizationManager.Localize ("cat_lock"));
			return;
		}

		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        Weldenex.Debug.Log("OnGoGardenShopClick");
        SingletonMono<HCatSceneManager>.Instance.GotoBusiness(HCatSceneManager.BusinessSceneType.Shop);
        Singleton<CatBringUpManager>.Instance.closeMenu();
    }

    void OnInfoClick()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        Weldenex.Debug.Log("OnInfoClick");
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupCatIllustrated", selectId);
        Singleton<CatBringUpManager>.Instance.closeMenu();
    }

	void OnBringUpByHeartClick()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // The first feed of an owned cat during the feed tutorial goes through
        // BringUpCatByNewHeart and skips the heart and daily-count checks. This matches
        // updataContent showing a cost of 0 in that case. The tutorial then moves on to the
        // BCat_Show step, which CatBringUpUI answers by pointing at its illustration button.
        if (catData.IsOwner && !Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.BCatFeed_2))
        {
            Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.BCatFeed_2);
            Singleton<CatBringUpManager>.Instance.BringUpCatByNewHeart(catData);
            TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "breed_guide", "2",
                string.Empty);
            PopupSpecialTutorial.Instance.Close();
            Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.BCat_Show);
            Singleton<HSpecialTutorialManager>.Instance.Notify(HSpecialTutorialStep.BCat_Show);
            return;
        }
		// Checked in order: enough hearts first, then remaining daily feeds.
		if(Singleton<HApartmentManager>.Instance.heart < catData.heartUpgradeConsume)
		{
			PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"));
			return;
		}
		// Feeds run out when the used count reaches the allowance; for example, with an allowance
		// of 3 and 3 used, only the tip is shown.
		if ( catData.heartUpgradeCount <= catData.norSpeedCount ){
			PopupFloatingTips.ShowTips (HLocalizationManager.Localize ("pumkin_time_out"));

			return;
		}

        Weldenex.Debug.Log("OnBringUpByHeartClick");
        Singleton<CatBringUpManager>.Instance.BringUpCatByHeart(catData);
	}
	void OnBringUpByAds()
	{
		// The daily limit is checked before the click sound, so an exhausted ad feed makes no
		// sound.
		if ( catData.adsUpgradeCount <= catData.adSpeedCount ){

			PopupFloatingTips.ShowTips (HLocalizationManager.Localize ("pumkin_time_out"));
			return;
		}
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		Weldenex.Debug.Log("OnBringUpByAds");
        // The ad feed is applied only inside the callback passed to CheckAndShowVideoAd, not when
        // the button is pressed.
        PrironorAdController.GetInstance().CheckAndShowVideoAd(10, delegate() {
            Singleton<CatBringUpManager>.Instance.BringUpCatByAds(catData);
        }, null, 30, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
	}

    public void updataContent() {
    	// Menus without a love text skip the refresh entirely, including the tutorial hand.
    	if (loveTxt == null)
    	{
    		return;
    	}
        // The feed cost shows 0 while the owner's feed tutorial is unfinished, matching the free
        // first feed in OnBringUpByHeartClick.
        if (catData.IsOwner && !Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.BCatFeed_2))
        {
            loveTxt.text = "0";
        }
        else
        { 
            loveTxt.text = "" + catData.heartUpgradeConsume;
        }
		// Shows remaining over total; for example, an allowance of 3 with 1 used gives "2/3". The
		// ad line uses the same format.
		feedDayTxt.text = HLocalizationManager.Localize("cat_dailySimpleCount") + (catData.heartUpgradeCount - catData.norSpeedCount) + "/" + catData.heartUpgradeCount;
		adDayTxt.text =  HLocalizationManager.Localize("cat_dailySimpleCount")+ (catData.adsUpgradeCount - catData.adSpeedCount) + "/" + catData.adsUpgradeCount;
        // While feeding is untaught, each refresh points the hand at the heart feed button and
        // sends tracking event "1"; the free feed later sends "2".
        if (catData.IsOwner && !Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.BCatFeed_2))
        {
            PopupSpecialTutorial.Instance.ShowHand(btnBringUpByHeart.gameObject, new Vector3(55, -55, 0),
                "clickHerefeedCat", Vector3.down * 400);
            TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "breed_guide", "1", string.Empty);
        }
    }
}
