/*
 * Shows the offline earnings popup and simulates the flower sales of the offline period.
 * ShowBackEarn displays the coins and the heart total from HApartmentManager and
 * CatBringUpManager, runs offLineSellFlower, picks a title sprite by language, slides in and
 * starts polling for a ready video ad. A watched ad adds Earn to money and _heartEarn to hearts,
 * then shows a tips popup with twice those amounts. Close and the single button just slide the
 * popup out.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class PopupBackEarn : Popup
{
	private void Start()
	{
		AddClickEvent(ButtonWatch, OnClickEvent);
		AddClickEvent(ButtonClose, OnClickEvent);
		AddClickEvent(_btnSingle, OnClickEvent);
	}

	/// <summary>
	/// Replays offline selling one guest at a time. Each guest advances elapsedSeconds by the guest
	/// interval, doubled while hunger is below 50. The loop stops when time runs out, the shelf
	/// count is zero or less, hunger drops below 10 or no guest can be drawn.
	/// </summary>
	public void offLineSellFlower(int seconds)
	{
		CatBringLevelUpData catBringLevelUpData = Singleton<CatBringUpManager>.Instance.catLevelByCatID(1);
		if (catBringLevelUpData == null)
		{
			return;
		}
		int hungerPoint = Singleton<HBusinessShopManager>.Instance.GetHungerPoint();
		int elapsedSeconds = 0;
		int flowerCountOnShelves = Singleton<ShopGuestManager>.Instance.FlowersOnShelvesCount;
		int waitTotalTimeBetweenTwoGuest = Singleton<ShopGuestManager>.Instance.WaitTotalTimeBetweenTwoGuest;
		int firstGuestWait = waitTotalTimeBetweenTwoGuest;
		// A hunger below 50 doubles the wait before the first guest; shorter offline times sell
		// nothing and also leave hunger unchanged.
		if (hungerPoint < 50)
		{
			firstGuestWait = waitTotalTimeBetweenTwoGuest * 2;
		}
		if (seconds < firstGuestWait)
		{
			return;
		}
		for (;;)
		{
			// Hunger falls one point per max(6, floristSkillParam) seconds, using integer
			// division. For example, hunger 80, param 10 and 300 s give 80 - 30 = 50.
			int currentHunger = Mathf.Max(0, hungerPoint - elapsedSeconds / Mathf.Max(6, catBringLevelUpData.floristSkillParam));
			// When elapsedSeconds equals seconds, one more guest is still served.
			if (flowerCountOnShelves <= 0 || currentHunger < 10 || elapsedSeconds > seconds)
			{
				break;
			}
			BFlowerShopGuest_Requirement[] enableGuests = Singleton<ShopGuestRequireManager>.Instance.GetEnableGuests(Singleton<ShopGuestManager>.Instance.ShopLevel);
			BFlowerShopGuest_Requirement[] affordableGuests = Array.FindAll<BFlowerShopGuest_Requirement>(enableGuests, new Predicate<BFlowerShopGuest_Requirement>(delegate(BFlowerShopGuest_Requirement guest)
			{
				// Only guests whose positive require fits within the shelf flower count can be
				// drawn.
				return guest.require <= flowerCountOnShelves && guest.require > 0;
			}));
			BFlowerShopGuest_Requirement randomShopGuestReqByWeight = Singleton<ShopGuestManager>.Instance.getRandomShopGuestReqByWeight(affordableGuests);
			if (randomShopGuestReqByWeight == null)
			{
				break;
			}
			int require = randomShopGuestReqByWeight.require;
			int[,] soldPlants = new int[require, 2];
			bool wantsLockedFlower = false;
			// A locked flower is wanted with chance unlockFlowerWeight / total. For example,
			// weights 70 and 30 roll 0..99, and rolls 0..29 choose it.
			int totalWeight = randomShopGuestReqByWeight.weight + randomShopGuestReqByWeight.unlockFlowerWeight;
			int roll = UnityEngine.Random.Range(0, totalWeight);
			if (roll < randomShopGuestReqByWeight.unlockFlowerWeight)
			{
				wantsLockedFlower = true;
			}
			int startIndex = 0;
			// The near-unlock plant takes slot 0, so the loop below fills only the other require -
			// 1 slots. With no plant near unlock, all slots are random.
			if (wantsLockedFlower)
			{
				HBusinessPlantManager.HBPlantData nearUnlockPlantData = Singleton<HBusinessPlantManager>.Instance.GetNearUnlockPlantData();
				if (nearUnlockPlantData != null)
				{
					startIndex++;
					soldPlants[0, 0] = nearUnlockPlantData.id;
					soldPlants[0, 1] = UnityEngine.Random.Range(randomShopGuestReqByWeight.num_min, randomShopGuestReqByWeight.num_max);
				}
			}
			List<int> plantIds = Singleton<HBusinessShopManager>.Instance.GetPlantIds();
			for (int i = startIndex; i < require; i++)
			{
				if (plantIds.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, plantIds.Count);
					int plantId = plantIds[index];
					plantIds.RemoveAt(index);
					soldPlants[i, 0] = plantId;
					// Integer Random.Range excludes num_max, so quantities run from num_min to
					// num_max - 1.
					soldPlants[i, 1] = UnityEngine.Random.Range(randomShopGuestReqByWeight.num_min, randomShopGuestReqByWeight.num_max);
					int plantCount = Singleton<HBusinessShopManager>.Instance.GetPlantCount(plantId);
					// A quantity above the shop count plus the plant's current quantity is cut to
					// the shop count alone; a shop count of zero is never cut.
					if (plantCount > 0 && soldPlants[i, 1] > plantCount + Singleton<HBusinessPlantManager>.Instance.GetPlantState(plantId).quantity)
					{
						soldPlants[i, 1] = plantCount;
					}
				}
				else
				{
					// Once the shop ids run out, the remaining slots draw from unlocked flowers
					// other than ids already placed. Slots left unfilled keep id 0 and quantity 0.
					List<int> unlockFlowers = Singleton<ShopGuestManager>.Instance.AllUnlockFlowers;
					for (int j = 0; j < soldPlants.GetLength(0); j++)
					{
						int soldId = soldPlants[j, 0];
						unlockFlowers.Remove(soldId);
					}
					if (unlockFlowers.Count > 0)
					{
						int index2 = UnityEngine.Random.Range(0, unlockFlowers.Count);
						int flowerId = unlockFlowers[index2];
						soldPlants[i, 0] = flowerId;
						soldPlants[i, 1] = UnityEngine.Random.Range(randomShopGuestReqByWeight.num_min, randomShopGuestReqByWeight.num_max);
					}
				}
			}
			Singleton<HBusinessShopManager>.Instance.SellPlants(soldPlants);
			if (currentHunger >= 50)
			{
				elapsedSeconds += waitTotalTimeBetweenTwoGuest;
			}
			else
			{
				elapsedSeconds += waitTotalTimeBetweenTwoGuest * 2;
			}
		}
		// Final hunger uses the full offline time rather than elapsedSeconds, so it does not
		// depend on how many guests were served.
		int finalHunger = Mathf.Max(0, hungerPoint - seconds / Mathf.Max(6, catBringLevelUpData.floristSkillParam));
		Singleton<HBusinessShopManager>.Instance.OFFLineSetHungerPoint(finalHunger);
	}

	public void ShowBackEarn(float earn, int seconds)
	{
		Earn = earn;
		TextGet.text = SystemTools.ToUnitString(earn);
		_heartEarn = Singleton<HApartmentManager>.Instance.ReceiveOfflineHeartEarn(seconds);
		_heartEarn += Singleton<CatBringUpManager>.Instance.offLineLove(seconds);
		_txtHeart.text = SystemTools.ToUnitString(_heartEarn);
		DoubleText.text = HLocalizationManager.Localize("offline_reward_tip", SystemTools.TimeStringChinese(seconds));
		offLineSellFlower(seconds);
		// Unknown languages fall back to the first title sprite, as EN does.
		string nowLanguage = PlayerPrefsManager.NowLanguage;
		switch (nowLanguage)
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
		StartCoroutine(_DetectAdReady());
		TrackUtil.CustomEvent("AD_display", 1.ToString(), string.Empty, string.Empty);
	}

	/// <summary>
	/// Sets the watch button from ad slot 0 readiness, then rechecks every 0.2 s while the ad is
	/// not ready and IsShow holds, enabling the button once the ad is ready.
	/// </summary>
	private IEnumerator _DetectAdReady()
	{
		if (_btnWatch == null)
		{
			_btnWatch = ButtonWatch.GetComponent<Button>();
		}
		bool isReady = PrironorAdController.GetInstance().IsVideoAdReady(0);
		_btnWatch.interactable = isReady;
		while (!isReady && IsShow)
		{
			yield return new WaitForSeconds(0.2f);
			isReady = PrironorAdController.GetInstance().IsVideoAdReady(0);
			if (isReady)
			{
				_btnWatch.interactable = isReady;
			}
		}
		yield return null;
	}

	private void OnClickEvent(GameObject gameObjectClick)
	{
		if (gameObjectClick.Equals(ButtonWatch))
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				PrironorSDKController.GetInstance().ShowAlert(null);
			}
			else
			{
				PrironorAdController.GetInstance().CheckAndShowVideoAd(0, delegate
				{
					SingletonMono<GameInfo>.Instance.Money += Earn;
					Singleton<HApartmentManager>.Instance.IncreaseHeart(_heartEarn);
					SingletonMono<PopupManager>.Instance.ShowPopupBackEarnDoubleTips(Earn * 2f, _heartEarn * 2);
					MoveOutScreen();
				}, delegate
				{
					MoveOutScreen();
				}, 0, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
			}
		}
		else if (gameObjectClick.Equals(ButtonClose))
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			MoveOutScreen();
		}
		else if (gameObjectClick.Equals(_btnSingle))
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			MoveOutScreen();
		}
	}

	[SerializeField]
	private GameObject ButtonWatch;

	[SerializeField]
	private Text TextGet;

	[SerializeField]
	private Text DoubleText;

	[SerializeField]
	private GameObject ButtonClose;

	private float Earn;

	[SerializeField]
	private Image ImageTitle;

	[SerializeField]
	private Sprite[] SpriteTitle = new Sprite[7];

	[SerializeField]
	private Text _txtHeart;

	private int _heartEarn;

	[SerializeField]
	private GameObject _btnSingle;

	private Button _btnWatch;
}
