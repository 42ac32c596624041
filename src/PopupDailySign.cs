/*
 * Seven-day sign-in popup. Show moves it on screen, closes a running special tutorial, and draws
 * every day slot from HDailySignManager's next sign day and whether a claim is open. Clicking the
 * claim button or any day button claims the next day through ReceiveReward; coin and heart rewards
 * also play fly and earn effects from that day's slot. HDailySignManager's onStateUpdated redraws
 * the slots while the popup is shown. Two tab groups swap this popup for PopupDailyTask or
 * PopupOnlineTask, removing the banner ad first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupDailySign : HPopup
{
	public const string NAME = "PopupDailySign";

	/// <summary>
	/// Widgets of one day slot. imgReceived and imgIcon may be left empty, since _UpdateItemContent
	/// checks them for null.
	/// </summary>
	[System.Serializable]
	public class SignItem
	{
		public Button btnItem;
		public Image imgItem;
		public Text txtItem;
		public Image imgIcon;
		public Image imgReceived;
	}

	[SerializeField]
	private SignItem[] _items;

	[SerializeField]
	private Button _btnReceive;

	[SerializeField]
	private Button _btnClose;

	/// <summary>
	/// Index 0 is the default reward icon; index 1 is used for reward type 2 when an ornament
	/// upgrade is available.
	/// </summary>
	[SerializeField]
	private Sprite[] _spIcons;
	[SerializeField]
	private GameObject _fxHeart;
	[SerializeField]
	private GameObject _fxCoins;
	[SerializeField]
	private GameObject _btnLuCatGroup;
	[SerializeField]
	private GameObject _btnDailyTaskGroup;
	[SerializeField]
	private Image _imgLuCatTip;
	[SerializeField]
	private Image _imgDailyTaskTip;

	private void Start()
	{
		for (int i = 0; i < _items.Length; i++)
		{
			// Every day button runs the same claim as the main button, so it claims the next sign
			// day rather than the slot that was clicked.
			_items[i].btnItem.onClick.AddListener(_OnClickBtnReceive);
		}
		_btnReceive.onClick.AddListener(_OnClickBtnReceive);
		_btnClose.onClick.AddListener(_OnClickBtnClose);

		EventTriggerListener.Get(_btnLuCatGroup).onClick += _OnClickBtnLuCatGroup;
		EventTriggerListener.Get(_btnDailyTaskGroup).onClick += _OnClickBtnDailyTaskGroup;

		// The handler redraws only while IsShow is true.
		HDailySignManager.Instance.onStateUpdated += Instance_onStateUpdated;
	}

	private void _OnClickBtnLuCatGroup(GameObject go)
	{
		PrironorAdController.GetInstance().RemoveBannerAd();

		MoveOutScreen();

		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.ShowHPopup(PopupDailyTask.NAME, null);
	}

	private void _OnClickBtnDailyTaskGroup(GameObject go)
	{
		PrironorAdController.GetInstance().RemoveBannerAd();

		MoveOutScreen();

		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupOnlineTask", null);
	}

	private void _OnClickBtnClose()
	{
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

		MoveOutScreen();   

		TrackUtil.CustomEvent("daily_sign", "close", string.Empty, string.Empty);

		PrironorAdController.GetInstance().RemoveBannerAd();
	}

	private void Instance_onStateUpdated()
	{
		if (IsShow)
		{
			_UpdateContent();
		}
	}

	private void _OnClickBtnReceive()
	{
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

		// Past the last configured day, the claim wraps back to day 1.
		int day = HDailySignManager.Instance.GetNextSignDay();

		if (day > HDailySignManager.Instance.all.Length)
		{
			day = 1;
		}

		HDailySignData data = HDailySignManager.Instance.GetByDay(day);
		// Reward type 4 pays coins from HPopupGoldBox.CalcReward. The amount is divided by 10000
		// before picking a particle count, so 50000 gives 5.
		if (data.reward == 4)
		{
			float reward = HPopupGoldBox.CalcReward();
			HDailySignManager.Instance.ReceiveReward();
			_FlyReward(day, (int)reward / 10000, "coin_m");
			// The coin earn effect is placed under the slot's parent at its origin and shows the
			// paid amount.
			GameObject go = GameObject.Instantiate(_fxCoins) as GameObject;
			if (go != null)
			{
				MoneyEarn me = go.GetComponent<MoneyEarn>();
				me.SetMoneyEarn(_items[day - 1].imgItem.rectTransform.parent, Vector2.zero, reward);
				me.transform.localScale = Vector3.one;
			}
		}
		else if (data.reward == 6)
		{
			// Type 6 pays hearts, divided by 500 for the particle count, so 1000 hearts give 2.
			int reward = HDailySignManager.Instance.GetHeartReward();
			HDailySignManager.Instance.ReceiveReward();
			_FlyReward(day, reward / 500, "icon_heart_big");
			GameObject go = GameObject.Instantiate(_fxHeart) as GameObject;
			if (go != null)
			{
				HFondleHeartEarn fhe = go.GetComponent<HFondleHeartEarn>();
				// If the heart effect has a canvas, it is moved to the "Popup" sorting layer.
				Canvas canvas = fhe.GetComponent<Canvas>();
				if (canvas != null)
				{
					canvas.sortingLayerName = "Popup";
				}
				fhe.UpdateContent(_items[day - 1].imgItem.rectTransform.parent, (Vector3)Vector2.zero, reward);
				fhe.transform.localScale = Vector3.one;
			}
		}
		else
		{
			// Other reward types are claimed with no effect.
			HDailySignManager.Instance.ReceiveReward();
		}
	}

	/// <summary>
	/// Flies copies of the named sprite from the day slot to GameInfo's money position on the popup
	/// canvas. The start spread is particles*3 with a minimum of 50, so 10 particles give 50 and 20
	/// give 60.
	/// </summary>
	private void _FlyReward(int day, int coin, string spName)
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.CatEarnMoney);

		int particles = Game.UI.Utility.FlyUtility.GetNumParticles(coin);
		Sprite src = AllOtherSprite.Instance.GetOtherSprite(spName);
		Vector3 pos1 = _items[day - 1].imgItem.rectTransform.position;
		Vector3 pos2 = SingletonMono<GameInfo>.Instance.transMoney.position;
		
		Game.UI.Utility.FlyUtility.Apply(SingletonMono<PopupManager>.Instance.canvas, 
		                                 src,
		                                 1000, particles,
		                                 new Game.UI.Utility.FlyData(1.0f, pos1, Mathf.Max(particles * 3, 50.0f)),
		                                 new Game.UI.Utility.FlyData(1.0f, pos2, 0.0f),
		                                 null, true);
	}
	
	public override void Show(object data)
	{
		MoveInScreen();

		if (PopupSpecialTutorial.Instance.IsShow)
		{
			PopupSpecialTutorial.Instance.Close();
			TrackUtil.CustomEvent("tutorial" + HSpecialTutorialManager.Instance.route, "daily_sign", string.Empty, string.Empty);
		}

		_UpdateContent();

		TrackUtil.CustomEvent("daily_sign", "show", string.Empty, string.Empty);

		PrironorAdController.GetInstance().CheckAndShowBannerAd(11);
	}

	/// <summary>
	/// Slots before the next sign day show as received and later ones as locked images. Only while
	/// a claim is open does the next day's slot get an interactable button: day 3 gives slots 1 and
	/// 2 received, slot 3 clickable, and slots 4 to 7 locked.
	/// </summary>
	private void _UpdateContent()
	{
		bool receiveEnable = HDailySignManager.Instance.IsReceiveEnable();
		int day = HDailySignManager.Instance.GetNextSignDay();

		if (receiveEnable)
		{
			// While a claim is open, a day past 7 is mapped back into the week, so day 8 becomes
			// 1.
			if (day > 7)
			{
				day -= 7;
			}

			for (int i = 0; i < _items.Length; i++)
			{
				HDailySignData data = HDailySignManager.Instance.GetByDay(i + 1);
				_items[i].txtItem.text = data.title;

				if (i + 1 == day)
				{
					_UpdateItemContent(_items[i],
					                   true,
					                   true,
					                   false,
					                   false,
					                   data.reward);
				}
				else if (i + 1 < day)
				{
					_UpdateItemContent(_items[i],
					                   true,
					                   false,
					                   false,
					                   true,
					                   data.reward);
				}
				else
				{
					_UpdateItemContent(_items[i],
					                   false,
					                   false,
					                   true,
					                   false,
					                   data.reward);
				}
			}
		}
		else
		{
			for (int i = 0; i < _items.Length; i++)
			{
				HDailySignData data = HDailySignManager.Instance.GetByDay(i + 1);
				_items[i].txtItem.text = data.title;

				// With no claim open, the next sign day's own slot also stays locked.
				if (i + 1 < day)
				{
					_UpdateItemContent(_items[i],
					                   true,
					                   false,
					                   false,
					                   true,
					                   data.reward);
				}
				else
				{
					_UpdateItemContent(_items[i],
					                   false,
					                   false,
					                   true,
					                   false,
					                   data.reward);
				}
			}
		}

		_btnReceive.interactable = receiveEnable;

		// The tip marks on the two tabs follow the claim states of the other two managers.
		_imgLuCatTip.enabled = HDailyTaskManager.Instance.IsReceiveEnable();
		_imgDailyTaskTip.enabled = HDailyOnlineTaskManager.Instance.IsCantReward();
	}

	/// <summary>
	/// btnEnable shows the day button, btnInteractable lets it be clicked, imgEnable shows the
	/// locked image, and isReceived shows the received mark.
	/// </summary>
	private void _UpdateItemContent(SignItem item, bool btnEnable, bool btnInteractable, bool imgEnable, bool isReceived, int rewardType)
	{
		item.btnItem.gameObject.SetActive(btnEnable);
		item.btnItem.interactable = btnInteractable;
		item.imgItem.enabled = imgEnable;

		if (item.imgReceived != null)
		{
			item.imgReceived.enabled = isReceived;
		}

		if (item.imgIcon != null)
		{
			if (rewardType == 2 && OrnamentManager.Instance.IsCanUpgradeOrnaments())
			{
				item.imgIcon.sprite = _spIcons[1];
			}
			else
			{
				item.imgIcon.sprite = _spIcons[0];
			}
		}
	}
}
