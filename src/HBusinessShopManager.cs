/*
 * Keeps the business shop's furniture and plant racks. It loads furniture rows from a bundled
 * table, which a cached download may replace. It restores player state from PlayerPrefs JSON and
 * writes the whole state back after every change through _RecordState, which also raises
 * onStateUpdated. Racks draw plants from HBusinessPlantManager inventory up to the rack
 * furniture's featureValue, and selling removes them from racks and pays hearts, coins and shop
 * experience. A hunger value decays from feedTime and Feed refills it. The state is only created
 * by LoadFromCache, so it must run before the other members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class HBusinessShopManager : Singleton<HBusinessShopManager>
{
	/// <summary>
	/// One table row per furniture id and level; lookups match both, so an upgrade means finding
	/// the row for level + 1. conditionHeart is the heart price charged for buying (level 1 row) or
	/// for upgrading to that row's level.
	/// </summary>
	[SerializeField]
	public class HBShopFurnitureData
	{
		public int id;
		public HBShopFurnitureType type;
		public int level;
		public int nextLevel;
		public string name;
		public string desc;
		public HBSFFeatureType featureType;
		/// <summary>
		/// For racks this is the plant capacity; for other furniture
		/// GetFeatureValue(HBSFFeatureType) sums it over the equipped pieces.
		/// </summary>
		public int featureValue;
		/// <summary>
		/// A value above zero makes _CheckInitialFurnitures grant this furniture, equipped, when it
		/// is not yet owned.
		/// </summary>
		public int isInitial;
		public int conditionHeart;
		public int conditionShopLevel;
		public string iconName;
		public string photoName;
	}

	/// <summary>
	/// Owned furniture holds one entry per id with its current level; only equipped pieces count
	/// toward feature totals.
	/// </summary>
	[Serializable]
	public class HBShopFurnitureStateItem
	{
		public int id;
		public int level;
		public bool isEquiped;
	}

	/// <summary>
	/// id is the rack's furniture id; a plantId of 0 or a plantCount of 0 means the rack is empty.
	/// </summary>
	[Serializable]
	public class HBShopRackStateItem
	{
		public int id;
		public int plantId;
		public int plantCount;
	}

	/// <summary>
	/// The whole persisted shop state, serialized as one JSON string by _RecordState.
	/// </summary>
	[Serializable]
	public class HBShopState
	{
		public List<HBShopFurnitureStateItem> furnitures;
		public List<HBShopRackStateItem> racks;
		public bool isUnlocked;
		public bool isCompleteUpperShelf;
		/// <summary>
		/// Set by DoBShopConduct; IsInConductDuration measures a buff window from it.
		/// </summary>
		public int conductTime;
		/// <summary>
		/// Hunger as it stood at feedTime, kept within 0..100 by Feed and the decay code;
		/// GetHungerPoint gives the current value.
		/// </summary>
		public int hungerPoint;
		/// <summary>
		/// Base time for hunger decay; a negative value pauses decay, so GetHungerPoint returns
		/// hungerPoint unchanged.
		/// </summary>
		public int feedTime;
	}

	public enum HBShopFurnitureType
	{
		None,
		Rack,
		Cashier,
		Ornament
	}

	public enum HBSFFeatureType
	{
		None,
		UpperShelfPlant,
		CheckoutTime,
		ExtraIncome,
		GuestCount,
		GuestCD,
		CheckoutDuration
	}

	private const string DB_KEY = "BusinessShop";

	public const int FIRST_FURNITURE_ID = 1;

	public const int CASH_REGISTER_FURNITURE_ID = 8;

	private HBShopFurnitureData[] _furnitureDatas;

	public HBShopFurnitureData[] furnitureDatas => _furnitureDatas;

	private HBShopState _states;

	public HBShopState states => _states;

	public event Action onStateUpdated;

	public event Action onRackPlantUpdated;

	/// <summary>
	/// Raised after a sale with the hearts, coins and shop experience just granted.
	/// </summary>
	public event Action<int, float, int> onSellPlantEvent;

	private void _Init()
	{
		// Bundled table first; LoadFromCache may swap in a downloaded copy after this returns.
		_furnitureDatas = Resourcer.Instance.LoadDataTabel<HBShopFurnitureData>("Table/BShopFurnitureData");
		string savedJson = PlayerPrefsExt.GetString(DB_KEY);
		if (!string.IsNullOrEmpty(savedJson))
		{
			_states = JsonUtility.FromJson<HBShopState>(savedJson);
		}
		// Covers both a missing saved JSON and a parse that yields null, starting a fresh locked
		// shop.
		if (_states == null)
		{
			_states = new HBShopState
			{
				furnitures = new List<HBShopFurnitureStateItem>(),
				racks = new List<HBShopRackStateItem>(),
				isUnlocked = false
			};
		}
		_CheckInitialFurnitures();
	}

	/// <summary>
	/// Grants each isInitial furniture id once, equipped at its row's level. The Exists check reads
	/// the list being filled, so several initial rows with the same id add only one entry. Always
	/// saves, even when nothing was added.
	/// </summary>
	private void _CheckInitialFurnitures()
	{
		for (int i = 0; i < _furnitureDatas.Length; i++)
		{
			if (_furnitureDatas[i].isInitial <= 0 || _states.furnitures.Exists((HBShopFurnitureStateItem it) => it.id == _furnitureDatas[i].id))
			{
				continue;
			}
			_states.furnitures.Add(new HBShopFurnitureStateItem
			{
				id = _furnitureDatas[i].id,
				level = _furnitureDatas[i].level,
				isEquiped = true
			});
		}
		_RecordState();
	}

	/// <summary>
	/// Creates state from the bundled table, then waits for the cached BShopFurnitureData.json; a
	/// failed read keeps the bundled rows. Initial furniture is checked only against the bundled
	/// rows.
	/// </summary>
	public IEnumerator LoadFromCache()
	{
		_Init();
		bool isLoading = true;
		SingletonMono<HCDNManager>.Instance.ReadFile("BShopFurnitureData.json", delegate(bool isSuccess, HTabel<HBShopFurnitureData> data)
		{
			if (isSuccess)
			{
				_furnitureDatas = data.all;
			}
			isLoading = false;
		});
		// The file read can call back before the first yield, in which case the loop ends without
		// waiting.
		while (isLoading)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Returns null when no row has this id and level, for example level + 1 past the top level.
	/// </summary>
	public HBShopFurnitureData GetFurnitureData(int id, int level)
	{
		return Array.Find(_furnitureDatas, (HBShopFurnitureData it) => it.id == id && it.level == level);
	}

	/// <summary>
	/// Returns null for furniture the player does not own.
	/// </summary>
	public HBShopFurnitureStateItem GetFurnitureState(int id)
	{
		return _states.furnitures.Find((HBShopFurnitureStateItem it) => it.id == id);
	}

	public HBShopRackStateItem GetRackState(int id)
	{
		return _states.racks.Find((HBShopRackStateItem it) => it.id == id);
	}

	/// <summary>
	/// Applies hunger decay for time spent away: elapsed is the leave time minus feedTime, divided
	/// by cat 1's floristSkillParam with a floor of 6. Example: hungerPoint 80, 600 elapsed and
	/// param 10 give 80 - 60 = 20. feedTime then moves to now, so GetHungerPoint decays from here.
	/// Skipped while feedTime is negative or cat 1 has no level data.
	/// </summary>
	public void MathBackEarn()
	{
		if (_states.feedTime >= 0)
		{
			CatBringLevelUpData catBringLevelUpData = Singleton<CatBringUpManager>.Instance.catLevelByCatID(1);
			if (catBringLevelUpData != null)
			{
				int elapsed = DateTimeUtil.FromDateTime(PlayerPrefsManager.LeaveTime);
				int now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
				elapsed -= _states.feedTime;
				if (elapsed > 0)
				{
					_states.hungerPoint = Mathf.Max(0, _states.hungerPoint - elapsed / Mathf.Max(6, catBringLevelUpData.floristSkillParam));
					_states.feedTime = now;
					_RecordState();
				}
			}
		}
	}

	/// <summary>
	/// Overwrites hunger with the given value and restarts the decay clock, even when decay was
	/// paused.
	/// </summary>
	public void OFFLineSetHungerPoint(int hungerPoint)
	{
		int now = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
		_states.hungerPoint = hungerPoint;
		_states.feedTime = now;
		_RecordState();
	}

	public void UnlockShop()
	{
		_states.isUnlocked = true;
		_RecordState();
	}

	/// <summary>
	/// Requires owned furniture with a row for its level. The out value is the furniture type, not
	/// the feature type, and the return is that level's featureValue, used as rack capacity.
	/// </summary>
	public int GetFeatureValue(int furnitureId, out HBShopFurnitureType featureType)
	{
		HBShopFurnitureStateItem furnitureState = GetFurnitureState(furnitureId);
		HBShopFurnitureData furnitureData = GetFurnitureData(furnitureId, furnitureState.level);
		featureType = furnitureData.type;
		return furnitureData.featureValue;
	}

	/// <summary>
	/// Returns a new list, but its items are the live rack states; edits to them are not saved
	/// until _RecordState runs.
	/// </summary>
	public List<HBShopRackStateItem> GetOnShelvesPlants()
	{
		return _states.racks.FindAll((HBShopRackStateItem it) => it.plantId > 0 && it.plantCount > 0);
	}

	/// <summary>
	/// Refills a rack with its current plant up to capacity. Example: capacity 10, 4 on the rack
	/// and 3 in inventory adds 3; with 20 in inventory it adds 6.
	/// </summary>
	public void UpperShelfPlant(int furnitureId)
	{
		HBShopRackStateItem rackState = GetRackState(furnitureId);
		if (rackState != null && rackState.plantId > 0)
		{
			HBShopFurnitureType featureType;
			int featureValue = GetFeatureValue(furnitureId, out featureType);
			HBusinessPlantManager.HBPlantStateItem plantState = Singleton<HBusinessPlantManager>.Instance.GetPlantState(rackState.plantId);
			// If the rack is already above capacity, added is negative and plants go back to
			// inventory.
			int added = Mathf.Min(featureValue - rackState.plantCount, plantState.quantity);
			Singleton<HBusinessPlantManager>.Instance.RemovePlantInventory(rackState.plantId, added);
			rackState.plantCount += added;
			_RecordState();
			if (this.onRackPlantUpdated != null)
			{
				this.onRackPlantUpdated();
			}
		}
	}

	/// <summary>
	/// Puts a plant on a rack, creating the rack state if needed, and sets its count to
	/// min(capacity, inventory); the previous count is replaced, not added to.
	/// </summary>
	public void UpperShelfPlant(int furnitureId, int plantId)
	{
		HBShopRackStateItem rackState = GetRackState(furnitureId);
		if (rackState == null)
		{
			rackState = new HBShopRackStateItem
			{
				id = furnitureId
			};
			_states.racks.Add(rackState);
		}
		HBShopFurnitureType featureType;
		int featureValue = GetFeatureValue(furnitureId, out featureType);
		HBusinessPlantManager.HBPlantStateItem plantState = Singleton<HBusinessPlantManager>.Instance.GetPlantState(plantId);
		int stocked = Mathf.Min(featureValue, plantState.quantity);
		Singleton<HBusinessPlantManager>.Instance.RemovePlantInventory(plantId, stocked);
		rackState.plantId = plantId;
		rackState.plantCount = stocked;
		// The first stocking ever starts hunger at 100 with the clock at now; later stockings only
		// restart a paused clock.
		if (!_states.isCompleteUpperShelf)
		{
			_states.isCompleteUpperShelf = true;
			_states.hungerPoint = 100;
			_states.feedTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
		}
		else if (_states.feedTime < 0)
		{
			_states.feedTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
		}
		_RecordState();
		if (this.onRackPlantUpdated != null)
		{
			this.onRackPlantUpdated();
		}
	}

	/// <summary>
	/// Buying is level 1 only and does nothing for owned ids or ids without a level-1 row. Hearts
	/// are checked and deducted before the entry is added, then EquipFurniture equips and saves it.
	/// </summary>
	public void BuyFurniture(int furnitureId)
	{
		HBShopFurnitureStateItem furnitureState = GetFurnitureState(furnitureId);
		if (furnitureState != null)
		{
			return;
		}
		HBShopFurnitureData furnitureData = GetFurnitureData(furnitureId, 1);
		if (furnitureData != null)
		{
			if (Singleton<HApartmentManager>.Instance.heart >= furnitureData.conditionHeart)
			{
				Singleton<HApartmentManager>.Instance.IncreaseHeart(-furnitureData.conditionHeart);
				_states.furnitures.Add(new HBShopFurnitureStateItem
				{
					id = furnitureId,
					level = 1,
					isEquiped = false
				});
				EquipFurniture(furnitureId);
				TrackUtil.CustomEvent("cat_decoratation", furnitureId.ToString(), string.Empty, string.Empty);
			}
			else
			{
				PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"), 0f);
			}
		}
	}

	/// <summary>
	/// Only one Cashier may be equipped: equipping one unequips every other owned cashier id. Other
	/// types stay equipped side by side, and unowned ids are ignored.
	/// </summary>
	public void EquipFurniture(int furnitureId)
	{
		HBShopFurnitureStateItem furnitureState = GetFurnitureState(furnitureId);
		if (furnitureState != null)
		{
			HBShopFurnitureData furnitureData = GetFurnitureData(furnitureId, furnitureState.level);
			if (furnitureData.type == HBShopFurnitureType.Cashier)
			{
				// Searches data rows, so an id appears once per level; unequipping it more than
				// once is harmless.
				HBShopFurnitureData[] otherCashiers = Array.FindAll(_furnitureDatas, (HBShopFurnitureData it) => it.type == HBShopFurnitureType.Cashier && it.id != furnitureId);
				for (int i = 0; i < otherCashiers.Length; i++)
				{
					HBShopFurnitureStateItem cashierState = GetFurnitureState(otherCashiers[i].id);
					if (cashierState != null)
					{
						cashierState.isEquiped = false;
					}
				}
			}
			furnitureState.isEquiped = true;
			_RecordState();
		}
	}

	/// <summary>
	/// Upgrades one level when a row for level + 1 exists and hearts cover that row's
	/// conditionHeart; at the top level nothing happens.
	/// </summary>
	public void LevelUpFurniture(int furnitureId)
	{
		HBShopFurnitureStateItem furnitureState = GetFurnitureState(furnitureId);
		if (furnitureState == null)
		{
			return;
		}
		HBShopFurnitureData furnitureData = GetFurnitureData(furnitureId, furnitureState.level + 1);
		if (furnitureData != null)
		{
			if (Singleton<HApartmentManager>.Instance.heart >= furnitureData.conditionHeart)
			{
				Singleton<HApartmentManager>.Instance.IncreaseHeart(-furnitureData.conditionHeart);
				furnitureState.level = furnitureData.level;
				_RecordState();
				TrackUtil.CustomEvent("bshop", "levelup", furnitureId.ToString(), furnitureData.level.ToString());
			}
			else
			{
				PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"), 0f);
			}
		}
	}

	public void DoBShopConduct()
	{
		_states.conductTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
		_RecordState();
	}

	/// <summary>
	/// True while now is within ad_bshop_conduct_duration_buff seconds (default 60) of the last
	/// DoBShopConduct.
	/// </summary>
	public bool IsInConductDuration()
	{
		DateTime now = Singleton<UnbiasedTime>.Instance.Now();
		DateTime conductStart = DateTimeUtil.ToDateTime(_states.conductTime);
		int durationSeconds = Singleton<HConfigManager>.Instance.GetOrDefault("ad_bshop_conduct_duration_buff", 60);
		return now < conductStart.AddSeconds(durationSeconds);
	}

	/// <summary>
	/// Distinct ids of plants that have stock on some rack, in rack order.
	/// </summary>
	public List<int> GetPlantIds()
	{
		List<int> plantIds = new List<int>();
		for (int i = 0; i < _states.racks.Count; i++)
		{
			if (_states.racks[i].plantId > 0 && _states.racks[i].plantCount > 0 && !plantIds.Contains(_states.racks[i].plantId))
			{
				plantIds.Add(_states.racks[i].plantId);
			}
		}
		return plantIds;
	}

	/// <summary>
	/// Total of one plant across every rack it sits on.
	/// </summary>
	public int GetPlantCount(int plantId)
	{
		int count = 0;
		for (int i = 0; i < _states.racks.Count; i++)
		{
			if (_states.racks[i].plantId == plantId)
			{
				count += _states.racks[i].plantCount;
			}
		}
		return count;
	}

	/// <summary>
	/// plants is n×2: column 0 is a plant id and column 1 a required count; each row is checked on
	/// its own.
	/// </summary>
	public bool IsPlantsEnough(int[,] plants)
	{
		int length = plants.GetLength(0);
		for (int i = 0; i < length; i++)
		{
			if (GetPlantCount(plants[i, 0]) < plants[i, 1])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Sells the counts in plants (same layout as IsPlantsEnough) all or nothing: if any row lacks
	/// stock, nothing changes.
	/// </summary>
	public void SellPlants(int[,] plants)
	{
		if (!IsPlantsEnough(plants))
		{
			return;
		}
		int hearts = 0;
		float coins = 0f;
		int shopExp = 0;
		int length = plants.GetLength(0);
		for (int i = 0; i < length; i++)
		{
			List<HBShopRackStateItem> plantRacks = _states.racks.FindAll((HBShopRackStateItem it) => it.plantId == plants[i, 0]);
			// Orders racks by ascending plantCount, so the smallest racks empty first. Example:
			// racks of 3 and 5, selling 6: the 3-rack is cleared with 3 remaining, then the 5-rack
			// keeps 2.
			plantRacks.Sort(_SortRackByCountDescending);
			int remaining = plants[i, 1];
			for (int j = 0; j < plantRacks.Count; j++)
			{
				if (plantRacks[j].plantCount < remaining)
				{
					remaining -= plantRacks[j].plantCount;
					plantRacks[j].plantId = 0;
					plantRacks[j].plantCount = 0;
					continue;
				}
				if (plantRacks[j].plantCount == remaining)
				{
					remaining = 0;
					plantRacks[j].plantId = 0;
					plantRacks[j].plantCount = 0;
				}
				else
				{
					plantRacks[j].plantCount -= remaining;
					remaining = 0;
				}
				break;
			}
			// Percentage bonus from the cat skill plus the equipped ExtraIncome furniture.
			int bonusPercent = Singleton<CatBringUpManager>.Instance.GetFeatureValue(HCatSceneManager.BusinessSceneType.Shop, CatBringUpSkillType.PlantPriceIncrease);
			bonusPercent += GetFeatureValue(HBSFFeatureType.ExtraIncome);
			HBusinessPlantManager.HBPlantStateItem plantState = Singleton<HBusinessPlantManager>.Instance.GetPlantState(plants[i, 0]);
			HBusinessPlantManager.HBPlantData plantData = Singleton<HBusinessPlantManager>.Instance.GetPlantData(plantState.id, plantState.level);
			// Integer math rounds hearts down per row: sellHeart 5, count 6 and bonus 20 give
			// 5*6*120/100 = 36. Coins use float division and keep fractions. Prices come from the
			// plant's current level.
			hearts += plantData.sellHeart * plants[i, 1] * (100 + bonusPercent) / 100;
			coins += plantData.sellCoin * plants[i, 1] * (100 + bonusPercent) / 100f;
			shopExp += plantData.sellShopExp * plants[i, 1];
		}
		// Rack changes are saved before the rewards are paid out.
		_RecordState();
		Singleton<HApartmentManager>.Instance.IncreaseHeart(hearts);
		SingletonMono<GameInfo>.Instance.Money += coins;
		Singleton<HBusinessManager>.Instance.IncShopExp(shopExp);
		Singleton<HRankManager>.Instance.UpdateCurWeekCash(hearts);
		if (this.onSellPlantEvent != null)
		{
			this.onSellPlantEvent(hearts, coins, shopExp);
		}
		if (this.onRackPlantUpdated != null)
		{
			this.onRackPlantUpdated();
		}
	}

	/// <summary>
	/// Ascending by plantCount.
	/// </summary>
	private int _SortRackByCountDescending(HBShopRackStateItem x, HBShopRackStateItem y)
	{
		return x.plantCount.CompareTo(y.plantCount);
	}

	/// <summary>
	/// Sum of featureValue over equipped furniture whose current-level row has this feature type; 0
	/// when there is none.
	/// </summary>
	public int GetFeatureValue(HBSFFeatureType type)
	{
		int total = 0;
		for (int i = 0; i < _states.furnitures.Count; i++)
		{
			if (_states.furnitures[i].isEquiped)
			{
				HBShopFurnitureData furnitureData = GetFurnitureData(_states.furnitures[i].id, _states.furnitures[i].level);
				if (furnitureData != null && furnitureData.featureType == type)
				{
					total += furnitureData.featureValue;
				}
			}
		}
		return total;
	}

	/// <summary>
	/// Adds bshop_feed_inc_point (default 10) per time to the decayed hunger and caps it at 100.
	/// The decay is folded into hungerPoint, so feedTime moves to now to avoid counting it twice. A
	/// feedTime of 0 or below is left unchanged.
	/// </summary>
	public void Feed(int times)
	{
		_states.hungerPoint = Mathf.Min(GetHungerPoint() + Singleton<HConfigManager>.Instance.GetOrDefault("bshop_feed_inc_point", 10) * times, 100);
		if (_states.feedTime > 0)
		{
			_states.feedTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
		}
		_RecordState();
	}

	/// <summary>
	/// Returns 0 when cat 1 has no level data and 100 before the first rack is stocked. While the
	/// clock is paused it returns the stored value. Otherwise it returns stored hunger minus
	/// elapsed time divided by max(6, floristSkillParam), floored at 0.
	/// </summary>
	public int GetHungerPoint()
	{
		CatBringLevelUpData catBringLevelUpData = Singleton<CatBringUpManager>.Instance.catLevelByCatID(1);
		if (catBringLevelUpData == null)
		{
			return 0;
		}
		if (!_states.isCompleteUpperShelf)
		{
			return 100;
		}
		if (_states.feedTime < 0)
		{
			return _states.hungerPoint;
		}
		int elapsed = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
		elapsed -= _states.feedTime;
		return Mathf.Max(0, _states.hungerPoint - elapsed / Mathf.Max(6, catBringLevelUpData.floristSkillParam));
	}

	/// <summary>
	/// Every state change ends here: the whole state is written and saved, then listeners are
	/// notified.
	/// </summary>
	private void _RecordState()
	{
		PlayerPrefsExt.SetString(DB_KEY, JsonUtility.ToJson(_states));
		PlayerPrefsExt.Save();
		if (this.onStateUpdated != null)
		{
			this.onStateUpdated();
		}
	}

	public Sprite GetFurniturePhoto(int id, int level)
	{
		HBShopFurnitureData furnitureData = GetFurnitureData(id, level);
		if (furnitureData != null)
		{
			return Resourcer.Instance.GetSprite("Business_Shop", furnitureData.photoName);
		}
		return null;
	}

	public Sprite GetFurnitureIcon(int id, int level)
	{
		HBShopFurnitureData furnitureData = GetFurnitureData(id, level);
		if (furnitureData != null)
		{
			return Resourcer.Instance.GetSprite("Business_Shop", furnitureData.iconName);
		}
		return null;
	}

	/// <summary>
	/// The sprite name is built from id alone, for example id 3 gives bplant_inrack_3.
	/// </summary>
	public Sprite GetPlantInRackIcon(int id, int level)
	{
		return Resourcer.Instance.GetSprite("Business_Shop", "bplant_inrack_" + id);
	}
}
