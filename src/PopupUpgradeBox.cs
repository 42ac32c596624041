/*
 * Runs the upgrade popup, where the player raises PlayerPrefsManager.MinLevel (the lowest level
 * the generator produces) with coins or a rewarded video, or shortens PlayerPrefsManager.SpawnTime
 * by video or purchase. ShowUpgradeBox slides the popup in, records the active scene's build
 * index, refreshes the coin button, the coin panel and the video spawn panel, and then asks for a
 * banner. Every click goes through OnClickEvent. The upgrade paths raise MinLevel, lift MaxLevel
 * to match when it falls behind, and re-run the matching refresh methods. The shared flag
 * CanDoTweenScale decides whether those refreshes also play the badge pop animation.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PopupUpgradeBox : Popup 
{
	[SerializeField]	private PurchaserManager PurchaserManagerScript;

	[SerializeField]	private GameObject ButtonBuy1;
	[SerializeField]	private RectTransform RectTransformButtonBuy1;
	[SerializeField]	private GameObject ButtonBuy2;
	[SerializeField]	private RectTransform RectTransformButtonBuy2;
	
	[SerializeField]	private Image ImageBadge1;
	[SerializeField]	private RectTransform RectTransformBadge1;
	[SerializeField]	private Text TextTitle1;
	[SerializeField]	private Text TextFrom1;
	[SerializeField]	private Text TextTo1;
	[SerializeField]	private RectTransform RectTransformArrow1;
	[SerializeField]	private Text TextPrice1;

	[SerializeField]    private Animator AnimatorLightGroup1;
	[SerializeField]	private Image ImageBadge2;
	[SerializeField]	private RectTransform RectTransformBadge2;
	[SerializeField]	private Text TextTitle2;
	[SerializeField]	private Text TextContent2;
	[SerializeField]	private Text TextPrice2;
	[SerializeField]    private Animator AnimatorLightGroup2;
	[SerializeField]	private GameObject ButtonClose;

	/// <summary>
	/// Badge sprites. The level panels index this array with MinLevel - 1 and the spawn panels with
	/// the spawn level template. A level past the end gets a null sprite, which is hidden by a
	/// clear colour.
	/// </summary>
	[SerializeField]	private Sprite[] SpriteBadge = new Sprite[11];
	
	//激励视频升级猫咪合成器
	public GameObject ButtonVideo1;
	public GameObject ContenGroup1;
	public Image ImageButtonVideo1;
	public Image ImageVideoAd1;
	public Sprite[] SpriteButtonVideo = new Sprite[2];
	public Sprite[] SpriteVideoAd = new Sprite[2];
	
	public Image ImageVideoBadge1;
	public Text TextVideoTime1;
	public Text TextFrom_video;
	public Text TextTo_video;
	public Animator AnimationLightGroup_video1;
	
	//金币升级猫咪合成器
	public GameObject ButtonCoin1;
	public GameObject CoinConten1;
	public GameObject ImageCoin1;
	public GameObject TextInfo;
	public Image ImageButtonCoin1;
	public Image ImageCoinBadge1;
	public Text TextTitleCoin1;
	public Text TextCoinPrice1;
	public Text TextFrom1_coin;
	public Text TextTo1_coin;
	public Animator AnimationLightGroup_coin1;

    /// <summary>
    /// Alternate button on the coin panel that upgrades through a rewarded video. Its label reads
    /// either the immediate text or a progress counter.
    /// </summary>
    public Button _btnVideoHackButtonCoin1;
    public Text _txtVideoHackButtonCoin1;
	public Image _imgFrom;
	public Image _imgTo;
	
	/// <summary>
	/// Cached from TextInfo in Start. It shows the "unlock by cat level" message when the coin
	/// upgrade is locked.
	/// </summary>
	private Text _txtCoinInfo;
	
	
	//激励视频免费降低猫咪生产间隔
	public GameObject ButtonVideo2;
	public GameObject ContenGroup2;
	public Image ImageButtonVideo2;
	public Image ImageVideoAd2;
	
	public Image ImageVideoBadge2;
	public Text TextVideoTime2;
	public Text TextContent_video;
	public Animator AnimationLightGroup_video2;

	/// <summary>
	/// Build index captured in ShowUpgradeBox. Index 1 gives product ids with no suffix; any other
	/// index appends "b".
	/// </summary>
	private int Stage;//判断场景
	/// <summary>
	/// Gate read by DoBadgeTweenScale. It stays false while ShowUpgradeBox fills the panels, so
	/// they don't animate on opening. It is cleared again when the popup closes.
	/// </summary>
	private bool CanDoTweenScale;

	//猫合成提升次数显示限制
	private int limitedUpgradeLevel = 28;

	//视频显示限制
	private int limitedUpgradeLevelByVideo = 6;
	
	/// <summary>
	/// Every registered button shares OnClickEvent, which picks the action by comparing the clicked
	/// GameObject.
	/// </summary>
	private void Start () 
	{
		_txtCoinInfo = TextInfo.GetComponent<Text>();
		AddClickEvent(ButtonVideo2, OnClickEvent);
		AddClickEvent(ButtonCoin1, OnClickEvent);
        AddClickEvent(_btnVideoHackButtonCoin1.gameObject, OnClickEvent);
		AddClickEvent(ButtonClose, OnClickEvent);
	}

	/// <summary>
	/// The badge always comes from SpriteBadge[0], whatever the current spawn level. The method
	/// then logs an ad-display event with id 2.
	/// </summary>
	private void SetButtonVideo2State()
	{
		ImageVideoBadge2.sprite = SpriteBadge[0];
		if (ImageVideoBadge2.sprite == null)
		{
			ImageVideoBadge2.color = Color.clear;
		}
		else
		{
			ImageVideoBadge2.color = Color.white;
		}
		
		TextContent_video.text = Singleton<LocaliztionManager>.Instance.LocaliztionText(1200023);			
		TrackUtil.CustomEvent("AD_display", 2.ToString(),string.Empty,string.Empty);
	}
	
	public void ShowUpgradeBox()
	{
		// Refreshes in the calls below start no badge coroutine while this is false. Setting it
		// true at the end lets later refreshes, after clicks, animate the badges.
		CanDoTweenScale = false;
		
		MoveInScreen();
		
		Stage = SceneManager.GetActiveScene().buildIndex;

		CheckButtonCoinState();
		
		CheckBoxLevel_Coin();

		SetButtonVideo2State();

		CanDoTweenScale = true;

		PrironorAdController.GetInstance().CheckAndShowBannerAd(15);
	}
	
	
	
	//===金币升级猫咪合成器===
	private void CheckButtonCoinState()
	{
		// Video counter for the next level. Zero means the coin button or the immediate video
		// button is used. A positive value shows the video button with a progress label built from
		// countUpgradeBox and this number.
		int nowLevel = Singleton<LDPurchaseDataManager>.Instance.GetVideoTimes(PlayerPrefsManager.MinLevel+1);	
		//本级升下一级需要的金币数量
		var coin = Singleton<LDPurchaseDataManager>.Instance.UpgradeBox(PlayerPrefsManager.MinLevel + 1, 1);
		
		// There are three states below the cap: locked by cat level, affordable with coins, or the
		// video/disabled fallback. At or above the cap, the locked message is shown instead.
		if (PlayerPrefsManager.MinLevel < limitedUpgradeLevel)
		{
			//需要达到等级解锁下上级合成器的等级
			int requiredLevel = Singleton<LDPurchaseDataManager>.Instance.GetLimitCatLevel(PlayerPrefsManager.MinLevel+1);
			// The player has not yet reached the cat level this upgrade needs. The coin button
			// stays visible but its image ignores raycasts, and the price is replaced by the
			// unlock message.
			if (PlayerPrefsManager.MaxLevel < requiredLevel)
			{
				ImageButtonCoin1.sprite = SpriteButtonVideo [1];
				ImageButtonCoin1.raycastTarget = false;
				ButtonCoin1.SetActive(true);
                _btnVideoHackButtonCoin1.gameObject.SetActive(false);
				TextInfo.SetActive (true);
				//达到解鎖猫咪后才能解锁下级合成器
				_txtCoinInfo.text = HLocalizationManager.Localize("upgrade_box_by_cat_level", requiredLevel);
				_txtCoinInfo.fontSize = 32;
				TextCoinPrice1.text = string.Empty; 
				ImageCoin1.SetActive (false);
			}
			else if (SingletonMono<GameInfo>.Instance.Money >= coin && nowLevel == 0)
			{
				ImageButtonCoin1.sprite = SpriteButtonVideo [0];
				ImageButtonCoin1.raycastTarget = true;
				ButtonCoin1.SetActive(true);
                _btnVideoHackButtonCoin1.gameObject.SetActive(false);
				TextInfo.SetActive (false);
				TextCoinPrice1.text = SystemTools.ToUnitString (Singleton<LDPurchaseDataManager>.Instance.UpgradeBox (PlayerPrefsManager.MinLevel + 1, 1));
				ImageCoin1.SetActive (true);	
			}
			else
			{
				ImageButtonCoin1.sprite = SpriteButtonVideo [1];
				ImageButtonCoin1.raycastTarget = false;
				
				// Requires ad slot 3 to be ready, MinLevel below 6, and MinLevel below MaxLevel.
				// Example: MinLevel 3, MaxLevel 5, ad ready, nowLevel 0 hides the coin button and
				// shows the video button with the immediate text.
				bool isShowHackButton = PrironorAdController.GetInstance().IsVideoAdReady(3)
                    && PlayerPrefsManager.MinLevel < limitedUpgradeLevelByVideo 
                                        && PlayerPrefsManager.MinLevel < PlayerPrefsManager.MaxLevel
				                        ;
				// These two conditions are exact complements, so exactly one of the coin button
				// and the video button is visible. When nowLevel is above 0, the video button
				// shows even if no ad is ready.
				ButtonCoin1.SetActive(!isShowHackButton && nowLevel == 0);
                _btnVideoHackButtonCoin1.gameObject.SetActive(isShowHackButton || nowLevel > 0);

				if (nowLevel == 0)
				{
					_txtVideoHackButtonCoin1.text = HLocalizationManager.Localize("btn_immediately");
				}
				else
				{
					_txtVideoHackButtonCoin1.text = HLocalizationManager.Localize(
						"txt_bplant_upgrade_by_video", 
                        Singleton<HAdShareStateManager>.Instance.state.countUpgradeBox, 
                        nowLevel
					);
				}

				TextInfo.SetActive (false);
				TextCoinPrice1.text = SystemTools.ToUnitString (Singleton<LDPurchaseDataManager>.Instance.UpgradeBox (PlayerPrefsManager.MinLevel + 1, 1));
				ImageCoin1.SetActive (true);

                if (isShowHackButton)
                {
                    // The display event is logged only when ad readiness, and not a running
                    // counter, caused the button to show.
                    TrackUtil.CustomEvent("AD_display", 12.ToString(), string.Empty, string.Empty);
                }
			}
		}
		else
		{
			// Cap reached: the button stays disabled and the message names limitedUpgradeLevel
			// itself.
			ImageButtonCoin1.sprite = SpriteButtonVideo [1];
			ImageButtonCoin1.raycastTarget = false;
			ButtonCoin1.SetActive(true);
            _btnVideoHackButtonCoin1.gameObject.SetActive(false);
			TextInfo.SetActive (true);
			_txtCoinInfo.text = HLocalizationManager.Localize("upgrade_box_by_cat_level", limitedUpgradeLevel);
			_txtCoinInfo.fontSize = 32;
			TextCoinPrice1.text = string.Empty; 
			ImageCoin1.SetActive (false);
		}
	}
	
	#region 点击事件
	private void OnClickEvent(GameObject gameObjectClick) 
	{
		if (gameObjectClick.Equals(ButtonClose)) 
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);			
			CanDoTweenScale = false;
			MoveOutScreen();
			// Removes the banner requested in ShowUpgradeBox.
			PrironorAdController.GetInstance().RemoveBannerAd();
		} 
		
		//购买合成器
		else if (gameObjectClick.Equals(ButtonBuy1)) {
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

            // The purchase receives the current MinLevel and a callback that runs
            // UpgradeCatLevel_Buy.
            PurchaserManagerScript.BuyUpgradeBuilding (PlayerPrefsManager.MinLevel, () => {//Call Back	
                UpgradeCatLevel_Buy();
			}
			);
		} 
		
		// 购买-生产棒减少
		else if (gameObjectClick.Equals(ButtonBuy2)) {			
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

			// The current spawn level template chooses what BuySpawnTime is called with.
			int spawnLevelTpl = SpawnBox.Instance.GetSpawnLevelTpl();
			PurchaserManagerScript.BuySpawnTime(spawnLevelTpl, new BuyAfterDo(() => {
				UpgradeSpawnTime_Buy();
			}));

		} 
		
		// 激励视频免费合成 
		else if (gameObjectClick.Equals(ButtonVideo1)) {				
			// Ad slot 3 with state 0 leads to OnFreeUpgradeCatSuccess.
			OnShowVideoAd(3, 0);
			
		} 
		// 激励视频免费-生产棒减少
		else if (gameObjectClick.Equals(ButtonVideo2)) {				
			// Ad slot 4 with state 1 leads to OnUpgradeSpawnTimeSuccess.
			OnShowVideoAd(4, 1);
		}
		
		//金币升级合成器
		else if (gameObjectClick.Equals(ButtonCoin1)) {	
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.ShopButtons);				
			
			// Money is not checked here; in every state except the affordable one,
			// CheckButtonCoinState turns off raycastTarget on this button's image. The cost is
			// read for MinLevel + 1 before the increment, so MinLevel 4 pays UpgradeBox(5, 1) and
			// becomes 5.
			SingletonMono<GameInfo>.Instance.Money -= Singleton<LDPurchaseDataManager>.Instance.UpgradeBox (PlayerPrefsManager.MinLevel + 1, 1);
			PlayerPrefsManager.MinLevel ++;

			// Keeps MaxLevel at least MinLevel. The shop state learns whether MaxLevel has reached
			// the cap.
			if (PlayerPrefsManager.MaxLevel < PlayerPrefsManager.MinLevel){
				PlayerPrefsManager.MaxLevel = PlayerPrefsManager.MinLevel;
				SingletonMono<PageClick>.Instance.ChangeShopState (PlayerPrefsManager.MaxLevel >= limitedUpgradeLevel);
			}

			CheckButtonCoinState();
			CheckBoxLevel_Coin();						
			TrackUtil.CustomEvent("upgrade_box", PlayerPrefsManager.MinLevel.ToString(), string.Empty, string.Empty);
		}
		//金币升级合成器-看视频免费升级
        else if (gameObjectClick.Equals(_btnVideoHackButtonCoin1.gameObject))
        {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			// After the ad, a zero counter upgrades at once. Otherwise
			// IncreaseUpgradeBox(nowLevel) decides whether this view completes the upgrade. Both
			// panels are refreshed either way, so the progress label updates.
			PrironorAdController.GetInstance().CheckAndShowVideoAd(3, () =>
			{
			    var nowLevel = Singleton<LDPurchaseDataManager>.Instance.GetVideoTimes(PlayerPrefsManager.MinLevel+1);
                if (nowLevel == 0 || Singleton<HAdShareStateManager>.Instance.IncreaseUpgradeBox(nowLevel))
                {
                    PlayerPrefsManager.MinLevel ++;

                    if (PlayerPrefsManager.MaxLevel < PlayerPrefsManager.MinLevel){
                        PlayerPrefsManager.MaxLevel = PlayerPrefsManager.MinLevel;
						SingletonMono<PageClick>.Instance.ChangeShopState (PlayerPrefsManager.MaxLevel >= limitedUpgradeLevel);
                    }
                }

                CheckBoxLevel_Coin();
                CheckButtonCoinState();
			}, null, 0, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
        }
	}
	/// <summary>
	/// state 0 upgrades the level and state 1 lowers the spawn time; any other value only plays the
	/// sound and shows the ad.
	/// </summary>
	private void OnShowVideoAd(int adIndex, int state)
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		
		PrironorAdController.GetInstance().CheckAndShowVideoAd(adIndex, () => {
			if (state == 0)
			{
				OnFreeUpgradeCatSuccess();
			}
			else if (state == 1)
			{
				OnUpgradeSpawnTimeSuccess();
			}
		}, null, 0, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
	}
	#endregion

	#region 视频免费合成
	private void OnFreeUpgradeCatSuccess () 
	{
		UpgradeCatLevel_Video();
	}
	#endregion
	
	#region 视频免费减低生产间隔
	/// <summary>
	/// After lowering SpawnTime, GameSystem starts the timed effect. When it ends,
	/// OnUpgradeSpawnTimeFinish restores the slower time.
	/// </summary>
	private void OnUpgradeSpawnTimeSuccess () 
	{
		UpgradeSpawnTime_Video();
		
		SingletonMono<GameSystem>.Instance.StartUpgradeSpawnTime();
	}
	
	public void OnUpgradeSpawnTimeFinish()
	{
		DegradeSpawnTime();
	}
	#endregion
	
	#region 视频-合成器
	/// <summary>
	/// A positive time shows the countdown, hides the ad icon, uses sprite index 1 and blocks
	/// clicks. Zero or less shows the fixed ready text, uses index 0 and allows clicks.
	/// </summary>
	public void SetUpgradeCatLevelTime (int time)
	{
		TextVideoTime1.text= time>0 ? SystemTools.TimeString(time) : "马上执行!";
		ImageVideoAd1.gameObject.SetActive(time>0 ? false : true);			
		ImageVideoAd1.sprite = SpriteVideoAd[time>0 ? 1 : 0];
		ImageButtonVideo1.sprite = SpriteButtonVideo[time>0 ? 1 : 0];			
		ImageButtonVideo1.raycastTarget = time>0 ? false : true;
	}
	#endregion
	
	#region 视频-生产棒减少
	public void SetFreeSpawnLevelTime (int time)
	{
		TextVideoTime2.text= time>0 ? SystemTools.TimeString(time) : "马上执行!";
		ImageVideoAd2.gameObject.SetActive(time>0 ? false : true);
		ImageVideoAd2.sprite = SpriteVideoAd[time>0 ? 1 : 0];
		ImageButtonVideo2.sprite = SpriteButtonVideo[time>0 ? 1 : 0];			
		ImageButtonVideo2.raycastTarget = time>0 ? false : true;
	}
	#endregion

	#region 合成器升级
	/// <summary>
	/// The purchase path refreshes both the paid panel and the video panel.
	/// </summary>
	private void UpgradeCatLevel_Buy()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.NewCat);
		AnimatorLightGroup1.Play("DoLight");
		UpgradeCatLevel();
		CheckBoxLevel();
		CheckBoxLevel_Video();
	}
	
	private void UpgradeCatLevel_Video()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.NewCat);
		AnimationLightGroup_video1.Play("DoLight");
		UpgradeCatLevel();
		CheckBoxLevel_Video();
	}
	
	/// <summary>
	/// Raises MinLevel, then walks every stand. A stand holding a cat is handled before a box. Only
	/// the first child of each slot is checked. Example: MinLevel 3→4 upgrades a level-3 cat and
	/// leaves a level-5 cat.
	/// </summary>
	private void UpgradeCatLevel()
	{
		PlayerPrefsManager.MinLevel ++;

		if (PlayerPrefsManager.MaxLevel < PlayerPrefsManager.MinLevel){
			PlayerPrefsManager.MaxLevel = PlayerPrefsManager.MinLevel;			
			SingletonMono<PageClick>.Instance.ChangeShopState (PlayerPrefsManager.MaxLevel >= limitedUpgradeLevel);
		}

		CatStand catStand;
		Cat cat;
		Box box;
		for (int i = 0; i < SingletonMono<CatObjectGroup>.Instance.CatStandList.Count; i++)
		{
			catStand = SingletonMono<CatObjectGroup>.Instance.CatStandList[i];
			if (catStand.CatSit.childCount > 0)
			{
				cat = catStand.CatSit.GetChild(0).GetComponent<Cat>();
				if (cat != null && cat.Level < PlayerPrefsManager.MinLevel)
				{
					cat.IAPUpgradeCat();
				}
				cat = null;
			}
			else if (catStand.BoxSit.childCount > 0)
			{
				box = catStand.BoxSit.GetChild(0).GetComponent<Box>();
				if (box != null && box.SpawnLevel < PlayerPrefsManager.MinLevel)
				{
					box.IAPUpgradeLevel();
				}
				box = null;
			}
		}
	}
	#endregion
	
	
	#region 生产间隔减少
	private void UpgradeSpawnTime_Buy()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.NewCat);
		AnimatorLightGroup2.Play("DoLight");
		
		UpgradeSpawnTime();
		CheckSpawnTime();
		CheckSpawnTime_Video();

		// If a timed spawn-time effect is counting, the purchase stops it.
		if (SingletonMono<GameSystem>.Instance.UpgradeSpawnTime > 0)
		{
			SingletonMono<GameSystem>.Instance.StopUpgradeSpawnTime();
		}
	}
	
	private void UpgradeSpawnTime_Video()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.NewCat);
		AnimationLightGroup_video2.Play("DoLight");
		UpgradeSpawnTime();
		CheckSpawnTime_Video();
	}
	
	/// <summary>
	/// Only ever lowers SpawnTime, to template 1's value. DegradeSpawnTime only raises it, to
	/// template 0's value.
	/// </summary>
	private void UpgradeSpawnTime()
	{
		if (PlayerPrefsManager.SpawnTime > SpawnBox.Instance.GetSpawnTimeTpl(1))
		{
			PlayerPrefsManager.SpawnTime = SpawnBox.Instance.GetSpawnTimeTpl(1);
		}
	}
	
	private void DegradeSpawnTime()
	{
		if (PlayerPrefsManager.SpawnTime < SpawnBox.Instance.GetSpawnTimeTpl(0))
		{
			PlayerPrefsManager.SpawnTime = SpawnBox.Instance.GetSpawnTimeTpl(0);
		}
	}
	#endregion
	
	#region 合成器升级显示UI
	private void CheckBoxLevel()
	{
		// The level number is added to the title only above 1, wrapped in a red colour tag.
		string strAdd = PlayerPrefsManager.MinLevel > 1 ? PlayerPrefsManager.MinLevel.ToString() : string.Empty;
		TextTitle1.text = string.Format(Singleton<LocaliztionManager>.Instance.LocaliztionText(1200001), "<color=#ff0000>"+strAdd+"</color>");
		
		if (PlayerPrefsManager.MinLevel >= 10)
		{
			// At level 10 or above, the button and arrow are moved off-screen to x = 10000 instead
			// of being deactivated.
			RectTransformButtonBuy1.anchoredPosition = Vector2.right*10000;
			RectTransformArrow1.anchoredPosition = Vector2.right*10000;
			TextFrom1.text= string.Empty;
			TextTo1.text= string.Empty;
			TextPrice1.text = string.Empty;
		}
		else
		{
			TextFrom1.text= string.Format(Singleton<LocaliztionManager>.Instance.LocaliztionText(1200003), PlayerPrefsManager.MinLevel.ToString());
			TextTo1.text= string.Format(Singleton<LocaliztionManager>.Instance.LocaliztionText(1200003), (PlayerPrefsManager.MinLevel + 1).ToString());
			// Example product ids: MinLevel 3 gives "ccbox3" in scene index 1 and "ccbox3b"
			// elsewhere.
			TextPrice1.text = PurchaserManagerScript.Prironor_ProductPrice("ccbox" + PlayerPrefsManager.MinLevel.ToString()+(Stage==1 ? string.Empty : "b"));
		}

		// With 11 sprites, MinLevel 11 uses index 10 and MinLevel 12 gets a null sprite, which is
		// then hidden.
		if (PlayerPrefsManager.MinLevel <= SpriteBadge.Length)
		{
			ImageBadge1.sprite = SpriteBadge[PlayerPrefsManager.MinLevel - 1];			
		}
		else 
		{
			ImageBadge1.sprite = null;
		}

		if (ImageBadge1.sprite == null)
		{
			ImageBadge1.color = Color.clear;
		}
		else
		{
			ImageBadge1.color = Color.white;
		}			
		
		// The coroutine ends at once while CanDoTweenScale is false.
		StartCoroutine(DoBadgeTweenScale(RectTransformBadge1));
	}
	
	private void CheckBoxLevel_Video()
	{
		string strAdd = PlayerPrefsManager.MinLevel > 1 ? PlayerPrefsManager.MinLevel.ToString() : string.Empty;
		TextTitle1.text = string.Format(Singleton<LocaliztionManager>.Instance.LocaliztionText(1200001), "<color=#ff0000>"+strAdd+"</color>");

		if (PlayerPrefsManager.MinLevel >= 10)
		{
			ContenGroup1.SetActive(false);
		}
		else
		{
			TextFrom_video.text= string.Format(Singleton<LocaliztionManager>.Instance.LocaliztionText(1200003), PlayerPrefsManager.MinLevel.ToString());
			TextTo_video.text= string.Format(Singleton<LocaliztionManager>.Instance.LocaliztionText(1200003), (PlayerPrefsManager.MinLevel + 1).ToString());
		}		

		if (PlayerPrefsManager.MinLevel <= SpriteBadge.Length)
		{
			ImageVideoBadge1.sprite = SpriteBadge[PlayerPrefsManager.MinLevel - 1];			
		}
		else 
		{
			ImageVideoBadge1.sprite = null;
		}
		
		if (ImageVideoBadge1.sprite == null)
		{
			ImageVideoBadge1.color = Color.clear;
		}
		else
		{
			ImageVideoBadge1.color = Color.white;
		}			
		
		StartCoroutine(DoBadgeTweenScale(ImageVideoBadge1.GetComponent<RectTransform>()));
	}	

	private void CheckBoxLevel_Coin()
	{
		string strAdd = PlayerPrefsManager.MinLevel > 1 ? PlayerPrefsManager.MinLevel.ToString() : string.Empty;
		TextTitleCoin1.text = string.Format(Singleton<LocaliztionManager>.Instance.LocaliztionText(1200001), "<color=#ff0000>"+strAdd+"</color>");
		
		// The coin panel hides at limitedUpgradeLevel, not at 10 as in the other two level panels.
		if (PlayerPrefsManager.MinLevel >= limitedUpgradeLevel)
		{
			CoinConten1.SetActive(false);
		}
		else
		{
			// Shows the cat sprites for the current level and the next one.
			_imgFrom.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(PlayerPrefsManager.MinLevel);
		    _imgTo.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(PlayerPrefsManager.MinLevel+1);
            TextFrom1_coin.text= string.Format(Singleton<LocaliztionManager>.Instance.LocaliztionText(1200003), PlayerPrefsManager.MinLevel.ToString());
			TextTo1_coin.text= string.Format(Singleton<LocaliztionManager>.Instance.LocaliztionText(1200003), (PlayerPrefsManager.MinLevel + 1).ToString());
		}		
		
		if (PlayerPrefsManager.MinLevel <= SpriteBadge.Length)
		{
			ImageCoinBadge1.sprite = SpriteBadge[PlayerPrefsManager.MinLevel - 1];			
		}
		else 
		{
			ImageCoinBadge1.sprite = null;
		}
		
		if (ImageCoinBadge1.sprite == null)
		{
			ImageCoinBadge1.color = Color.clear;
		}
		else
		{
			ImageCoinBadge1.color = Color.white;
		}			
		
		StartCoroutine(DoBadgeTweenScale(ImageCoinBadge1.GetComponent<RectTransform>()));
	}
	#endregion
	
	#region 生产间隔减少显示UI
	private void CheckSpawnTime()
	{
		string strAdd = string.Empty;
		int spawnLevelTpl = SpawnBox.Instance.GetSpawnLevelTpl();
		// Any template above 0 adds "2" to the title.
		strAdd = spawnLevelTpl > 0 ? "2" : string.Empty;
		ImageBadge2.sprite = SpriteBadge[spawnLevelTpl]; 			
		if (ImageBadge2.sprite == null)
		{
			ImageBadge2.color = Color.clear;
		}
		else
		{
			ImageBadge2.color = Color.white;
		}			
		StartCoroutine(DoBadgeTweenScale(RectTransformBadge2));
		TextTitle2.text = string.Format(Singleton<LocaliztionManager>.Instance.LocaliztionText(1200002), "<color=#ff0000>"+strAdd+"</color>");
		
		// At a SpawnTime of 2 or below, the purchase button goes off-screen and the texts are
		// cleared.
		if (PlayerPrefsManager.SpawnTime <= 2)
		{
			RectTransformButtonBuy2.anchoredPosition = Vector2.right*10000;
			TextContent2.text= string.Empty;
			TextPrice2.text = string.Empty;
		}
		else
		{
			TextContent2.text= Singleton<LocaliztionManager>.Instance.LocaliztionText(1200023);
			string snum = "1";
			// Product id example: "ccspeed1" in scene index 1 and "ccspeed1b" elsewhere.
			TextPrice2.text = PurchaserManagerScript.Prironor_ProductPrice("ccspeed"+snum+(Stage == 1 ? string.Empty : "b"));
		}		
	}
	
	private void CheckSpawnTime_Video()
	{
		int level = SpawnBox.Instance.GetSpawnLevelTpl();
		ImageVideoBadge2.sprite = SpriteBadge[level];			
		if (ImageVideoBadge2.sprite == null)
		{
			ImageVideoBadge2.color = Color.clear;
		}
		else
		{
			ImageVideoBadge2.color = Color.white;
		}			
		StartCoroutine(DoBadgeTweenScale(RectTransformBadge2));
		
		if (PlayerPrefsManager.SpawnTime <= 2)
		{
			ContenGroup2.SetActive(false);
		}
		else
		{
			TextContent_video.text= Singleton<LocaliztionManager>.Instance.LocaliztionText(1200023);
		}		
	}	
	#endregion
	
	#region DoTweenScale
	/// <summary>
	/// Pops the badge from zero scale to 1.3 over 0.6 s, then settles it at 1.2 over 0.2 s, 0.8 s
	/// in all.
	/// </summary>
	private IEnumerator DoBadgeTweenScale(RectTransform rectTransformBadge)
	{				
		if (!CanDoTweenScale)
		{
			yield break;
		}
		
		rectTransformBadge.localScale=Vector3.zero;			
		rectTransformBadge.DOScale(Vector3.one * 1.3f, 0.6f);
		yield return new WaitForSeconds(0.6f);
		
		rectTransformBadge.DOScale(Vector3.one * 1.2f, 0.2f);
		yield return new WaitForSeconds(0.2f);
	}
	#endregion
}
