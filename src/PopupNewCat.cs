/*
 * Shows the panel for a newly reached cat level, with its sprite, name, a localized title and the
 * score it grants, then leads into the next step of play. The OK button sends the score to the
 * UICritScore HPopup, and the crit button asks for a video ad, each with callbacks back into this
 * panel. Two NetEarnedMgr flags steer a one-time guide: ForceGuideNewCatPanelHand controls the
 * pointing hand, and FirstGuideGetNewCatToScoreDuihuan gates the forced score panel and the top
 * buttons. Next shows the follow-up popups for particular levels and advances the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PopupNewCat : Popup
{
	/// <summary>
	/// Set in Awake, so it refers to whichever instance woke most recently.
	/// </summary>
	public static PopupNewCat Instance;
	[SerializeField] private Image ImageCat;
	[SerializeField] private Text TextName;
	[SerializeField] private GameObject ButtonClose;
	[SerializeField] private GameObject _btnOK;
	[SerializeField] private Image ImageTitle;
	[SerializeField] private Sprite[] SpriteTitle = new Sprite[7];
	[SerializeField] private GameObject LDButtonShare;
	[SerializeField] private PopupLDShareImage _PopupShareImageScript;

	public GameObject btnCritScore;
	public Text lbScore;
	private int ID;
	public GameObject objHand;
	public GameObject objTopBtns;
    public GameObject objForceOpenScorePanel;
    public GameObject objForceOpenScorePanelMask;

    private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		AddClickEvent(_btnOK, OnClickEvent);
		AddClickEvent(ButtonClose, OnClickEvent);
		AddClickEvent(btnCritScore, OnClickEvent);
	}

	private void OnClickGetNormalScore()
	{
		int normalScore = Singleton<NetEarnedMgr>.Instance.GetNormalScore();
		// The score is stored on NetEarnedMgr before UICritScore opens.
		Singleton<NetEarnedMgr>.Instance.getNormalScore = normalScore;
		SingletonMono<PopupManager>.Instance.ShowHPopup("UICritScore", new UICritScore.Data
			{
				dlogID = 39,
                isCrit = false,
                action = ForceGuideScoreOpen,
				actionSoonClickOk = ActiveTopMenus,
				actionClickClose = Next
			}
		);
		MoveOutScreen();
	}

	private void OnClickGetCritScore()
    {
        int normalScore = Singleton<NetEarnedMgr>.Instance.GetNormalScore();
        Singleton<NetEarnedMgr>.Instance.getNormalScore = normalScore;
        // The delegate given as the second argument moves this panel out; ForceGuideScoreOpen,
        // ActiveTopMenus and Next are passed on as further callbacks.
        PrironorAdController.GetInstance().CheckAndShowVideoAd(9, delegate()
			{
				MoveOutScreen();
			}, null, 39, NetEarnedMgr.AdWatchOverType.CritScore, true, ForceGuideScoreOpen, null, ActiveTopMenus, Next);
    }

	public void ShowNewCat(int id)
	{
		// The hand shows only while the guide flag is still 0.
		objHand.SetActive(Singleton<NetEarnedMgr>.Instance.ForceGuideNewCatPanelHand == 0);
		int normalScore = Singleton<NetEarnedMgr>.Instance.GetNormalScore();
		lbScore.text = normalScore.ToString();
		ID = id;
		// Clamps the level into 1 to the game's max level: with a max of 30, an id of 0 becomes 1
		// and an id of 40 becomes 30.
		if (ID < 1)
		{
			ID = 1;
		}
		if (ID > SingletonMono<GameInfo>.Instance.GetGameMaxLevel())
		{
			ID = SingletonMono<GameInfo>.Instance.GetGameMaxLevel();
		}
		ImageCat.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(ID);
		TextName.text = Singleton<CatManager>.Instance.Name(ID, SceneManager.GetActiveScene().buildIndex);
		// Picks the title sprite by language code, and any code not listed falls back to slot 0.
		switch (PlayerPrefsManager.NowLanguage)
		{
			case "EN":
				ImageTitle.sprite = SpriteTitle[0];
				break;

			case "ES":
				ImageTitle.sprite = SpriteTitle[1];
				break;

			case "ZH_TW":
				ImageTitle.sprite = SpriteTitle[2];
				break;

			case "ZH_CH":
				ImageTitle.sprite = SpriteTitle[3];
				break;

			case "JA":
				ImageTitle.sprite = SpriteTitle[4];
				break;

			case "DE":
				ImageTitle.sprite = SpriteTitle[5];
				break;

			case "FR":
				ImageTitle.sprite = SpriteTitle[6];
				break;
			
			case "IT":
				ImageTitle.sprite = SpriteTitle[7];
				break;

			default:
				ImageTitle.sprite = SpriteTitle[0];
				break;
		}
		MoveInScreen();
		bool b = Singleton<HSwitchManager>.Instance.isShareEnable && PlayerPrefsManager.MaxLevel > 5;
		if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board)) {
			TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "new_cat", string.Empty, string.Empty);
		}
	}

	private void OnClickEvent(GameObject gameObjectClick)
	{
		// After any of the three buttons, the hand flag ends at 1. On the first crit press while
		// the flag is 0, the only effect is to hide the hand, so the ad needs a second press.
		if (gameObjectClick.Equals(ButtonClose) || gameObjectClick.Equals(_btnOK) || gameObjectClick.Equals(btnCritScore))
		{
			if (gameObjectClick.Equals(_btnOK))
			{
				OnClickGetNormalScore();
			}
			else if (gameObjectClick.Equals(btnCritScore))
			{
				if (Singleton<NetEarnedMgr>.Instance.ForceGuideNewCatPanelHand == 0)
				{
					objHand.SetActive(false);
					Singleton<NetEarnedMgr>.Instance.ForceGuideNewCatPanelHand = 1;
				}
				else
				{
					OnClickGetCritScore();
				}
			}
			else if (gameObjectClick.Equals(ButtonClose))
			{
				// Setting 99 stops ForceGuideScoreOpen and ActiveTopMenus from acting later, since
				// both check for 0.
				Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan = 99;
				Next();
			}
			Singleton<NetEarnedMgr>.Instance.ForceGuideNewCatPanelHand = 1;
		}
	}

	private void ForceGuideScoreOpen()
	{
		if (Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan == 0)
		{
			objForceOpenScorePanel.SetActive(true);
			objForceOpenScorePanelMask.SetActive(true);
		}
	}
	/// <summary>
	/// Hides only the mask; the forced score panel itself stays active.
	/// </summary>
	public void CloseForceOpenScorePanel(){
		objForceOpenScorePanelMask.SetActive(false);
	}
	private void ActiveTopMenus()
	{
		if (Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan == 0)
		{
			objTopBtns.SetActive(true);
		}
	}

	/// <summary>
	/// Shows extra popups for particular levels: shop tips and the shop state at 6, and the rate
	/// prompt at 13, 20 and 25 if the player has not rated yet. It then closes this panel, shows
	/// tutorial step 5 while the board tutorial is incomplete, and sets fristShowAnimation when the
	/// max level is 9.
	/// </summary>
	public void Next()
	{
		Debug.LogError("猫的ID: " + ID);
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		if (ID == 6)
		{
			SingletonMono<PopupManager>.Instance.ShowPopupShopTips();
			SingletonMono<PageClick>.Instance.ChangeShopState(true);
		}
		if (ID == 13 || ID == 20 || ID == 25)
		{
			if(!PlayerPrefsManager.IsRateUs){
				SingletonMono<PopupManager>.Instance.ShowPopupRateUs();
			
			}

		}
		MoveOutScreen();
		if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board)) {
			Debug.LogError("合成新等级猫，ShowPopupTutorial(5)，ID: " + ID);
			SingletonMono<PopupManager>.Instance.ShowPopupTutorial(5);
		}
		if (PlayerPrefsManager.MaxLevel == 9) {
			Debug.LogError("合成新等级猫，PlayerPrefsManager.MaxLevel == 9，ID: " + ID);
			PlayerPrefsManager.fristShowAnimation = 1;
		}
	}
}
