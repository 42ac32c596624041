/*
 * Holds the apartment data: static tables for cats, cats per scene, furniture and two furniture PS
 * sets, plus the player's saved HApartmentState (heart balance, owned furniture, checked-in cats,
 * unlocked scenes). LoadFromCache runs _Init first, which fills the tables from bundled Resources
 * JSON and loads the saved state. It then replaces each table with its CDN copy when that read
 * succeeds. Each lookup scans a table once and caches the result in a dictionary keyed by id. Each
 * state change serializes the whole HApartmentState back to PlayerPrefsManager.Apartment and then
 * raises one of the update events.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class HApartmentManager : Singleton<HApartmentManager> {
	/** Events **/
	public event Action onHeartUpdated;
	public event Action onStateUpdated;
	public event Action onFurnitureStateChanged;
	public event Action onOtherUpdated;

	public const int MAX_CAN_BUY_FURNITURE_COUNT = 3;
	/// <summary>
	/// Minimum gap between two fondle-heart rewards for one checked-in cat, measured in the units
	/// DateTimeUtil.FromDateTime returns.
	/// </summary>
	public const int RECEIVE_CAT_HEART_DURATION = 6;

	/** Member **/
	private HApartmentCatData[] _apartmentCats;
	private HApartmentCatPSData[] _apartmentCatPSs;
	private HFurnitureData[] _furnitures;
	/// <summary>
	/// Furniture rows with position 0, which serve as scene unlock price entries keyed by scene
	/// type times 100.
	/// </summary>
	private HFurnitureData[] _apartmentSceneUnlockDatas;
	private HFurniturePSData[] _furniturePSs;
	private HFurnitureOtherPSData[] _furnitureOtherPSs;
	private HApartmentState _states;

	/// <summary>
	/// Lookup caches filled on demand by the Get...Data methods.
	/// </summary>
	private Dictionary<int, HApartmentCatData> _apartmentCatMap = new Dictionary<int, HApartmentCatData>();
	private Dictionary<int, HApartmentCatPSData> _apartmentCatPSMap = new Dictionary<int, HApartmentCatPSData>();
	private Dictionary<int, HFurnitureData> _furnitureMap = new Dictionary<int, HFurnitureData>();
	private Dictionary<int, HFurniturePSData> _furniturePSMap = new Dictionary<int, HFurniturePSData>();
	private Dictionary<int, HFurnitureOtherPSData> _furnitureOtherPSMap = new Dictionary<int, HFurnitureOtherPSData>();

	/// <summary>
	/// The prepare-buy and try values below live only in memory and are never written to
	/// PlayerPrefs; changes to them are announced through onFurnitureStateChanged.
	/// </summary>
	private int _currentPrepareBuyFurnitureId = 0;
	private int _currentTryFurnitureId = 0;
	private int _currentTryFurnitureAce = 0;
	private bool _isBuyBeforeTryAce;

	public HApartmentCatData[] apartmentCats {
		get { return _apartmentCats; }
	}

    public HFurnitureData[] furnitures {
		get { return _furnitures; }
	}

	public long heart {
		get { return _states.heart; }
	}

    public List<HFurnitureStateItem> furnituresState {
        get { return _states.furnitures; }
    }

    public HApartmentState states {
        get { return _states; }
    }

	public int currentPrepareBuyFurnitureId {
		get { return _currentPrepareBuyFurnitureId; }
	}
	
	public int currentTryFurnitureId {
		get { return _currentTryFurnitureId; }
	}
	
	public int currentTryFurnitureAce {
		get { return _currentTryFurnitureAce; }
	}

	public bool isBuyBeforeTryAce {
		get { return _isBuyBeforeTryAce; }
	}
	
	/** Public Func **/
	private void _Init() {
		var asset = Resources.Load("Table/ApartmentCatData") as TextAsset;
		// When a Resources asset is missing, its field keeps its earlier value, which is null on a
		// first load.
		if (asset != null) {
			var table = JsonUtility.FromJson<HAllApartmentCatData> (asset.text);
			this._apartmentCats = table.all;
		}

		asset = Resources.Load("Table/ApartmentCatPSData") as TextAsset;
		if (asset != null) {
			var table = JsonUtility.FromJson<HAllApartmentCatPSData> (asset.text);
			this._apartmentCatPSs = table.all;
		}

		asset = Resources.Load("Table/FurnitureData") as TextAsset;
		if (asset != null) {
			var table = JsonUtility.FromJson<HAllFurnitureData> (asset.text);
			// Rows are split by position: positive positions are placeable furniture, zero marks
			// scene unlock prices, and negative positions go into neither array.
			this._furnitures = Array.FindAll (table.all, it => it.position > 0);
			this._apartmentSceneUnlockDatas = Array.FindAll (table.all, it => it.position == 0);
		}

		asset = Resources.Load("Table/FurniturePSData") as TextAsset;
		if (asset != null) {
			var table = JsonUtility.FromJson<HAllFurniturePSData> (asset.text);
			this._furniturePSs = table.all;
		}

		asset = Resources.Load("Table/FurnitureOtherPSData") as TextAsset;
		if (asset != null) {
			var table = JsonUtility.FromJson<HAllFurnitureOtherPSData> (asset.text);
			this._furnitureOtherPSs = table.all;
		}

		var content = PlayerPrefsManager.Apartment;
		if (!string.IsNullOrEmpty (content)) {
			this._states = JsonUtility.FromJson<HApartmentState> (content);
		}

		// Runs when there is no save or the JSON gave null; a new player starts with 300 hearts
		// and only the Default scene unlocked.
		if (this._states == null) {
			this._states = new HApartmentState {
				furnitures = new List<HFurnitureStateItem>(),
				heart = 300,
				tipCatId = 0,
                unlockedScenes = new List<HCatSceneManager.ApartmentSceneType> { HCatSceneManager.ApartmentSceneType.Default }
			};
		}

		// Saves without an unlockedScenes list get one containing Default, so Contains and Add
		// further down never see null.
		if (this._states.unlockedScenes == null) {
			this._states.unlockedScenes = new List<HCatSceneManager.ApartmentSceneType> { HCatSceneManager.ApartmentSceneType.Default };
		}
	}

	public IEnumerator LoadFromCache() {
		this._Init ();
		
		var isLoading = true;
		// Each ReadFile callback clears isLoading, and the loop below yields one frame at a time
		// until that happens, so the five tables load one after another; a failed read keeps the
		// bundled data.
		SingletonMono<HCDNManager>.Instance.ReadFile<HAllApartmentCatData>("ApartmentCatData.json", (bool isSuccess, HAllApartmentCatData data) => {
			if (isSuccess) {
				this._apartmentCats = data.all;
			}

			isLoading = false;
		});
		while (isLoading) {
			yield return null;
		}
		
		isLoading = true;
		SingletonMono<HCDNManager>.Instance.ReadFile<HAllApartmentCatPSData>("ApartmentCatPSData.json", (bool isSuccess, HAllApartmentCatPSData data) => {
			if (isSuccess) {
				this._apartmentCatPSs = data.all;
			}
			
			isLoading = false;
		});
		while (isLoading) {
			yield return null;
		}
		
		isLoading = true;
		SingletonMono<HCDNManager>.Instance.ReadFile<HAllFurnitureData>("FurnitureData.json", (bool isSuccess, HAllFurnitureData data) => {
			if (isSuccess) {
				this._furnitures = Array.FindAll (data.all, it => it.position > 0);
				this._apartmentSceneUnlockDatas = Array.FindAll (data.all, it => it.position == 0);
			}
			
			isLoading = false;
		});
		while (isLoading) {
			yield return null;
		}

		isLoading = true;
		SingletonMono<HCDNManager>.Instance.ReadFile<HAllFurniturePSData>("FurniturePSData.json", (bool isSuccess, HAllFurniturePSData data) => {
			if (isSuccess) {
				this._furniturePSs = data.all;
			}
			
			isLoading = false;
		});
		while (isLoading) {
			yield return null;
		}
		
		isLoading = true;
		SingletonMono<HCDNManager>.Instance.ReadFile<HAllFurnitureOtherPSData>("FurnitureOtherPSData.json", (bool isSuccess, HAllFurnitureOtherPSData data) => {
			if (isSuccess) {
				this._furnitureOtherPSs = data.all;
			}
			
			isLoading = false;
		});
		while (isLoading) {
			yield return null;
		}
	}

    //** Apartment Unlock **//
	public int GetApartmentSceneUnlockPrice(HCatSceneManager.ApartmentSceneType type) {
		// Scene unlock rows use id = scene type value × 100, so scene value 2 maps to row 200.
		// When no row matches, the price is 0.
		var unlockPrice = Array.Find<HFurnitureData>(this._apartmentSceneUnlockDatas, it => it.id == ((int)type) * 100);
		if (unlockPrice != null) {
			return unlockPrice.price;
		}
		return 0;
	}

	/** Cats **/
	public HApartmentCatData GetApartmentCatData(int id) {
		// Only hits are cached, so an id that is not found scans the array again on every call.
		if (this._apartmentCatMap.ContainsKey (id)) {
			return this._apartmentCatMap [id];
		}
		var result = Array.Find<HApartmentCatData> (this._apartmentCats, it => it.id == id);

		if (result != null) {
			this._apartmentCatMap.Add (id, result);
		}

		return result;
	}

	public HApartmentCatPSData GetApartmentCatPSData(int sceneId, int catId) {
		// Composite cache key: scene 3 with cat 12 gives 30012; keys stay distinct while catId is
		// below 10000.
		var key = sceneId * 10000 + catId;
		if (this._apartmentCatPSMap.ContainsKey (key)) {
			return this._apartmentCatPSMap [key];
		}
		var result = Array.Find<HApartmentCatPSData> (this._apartmentCatPSs, it => it.sceneId == sceneId && it.catId == catId);
		
		if (result != null) {
			this._apartmentCatPSMap.Add (key, result);
		}
		
		return result;
	}

	/** Furniture **/
	public HFurnitureData GetFurnitureData(int id) {
		if (this._furnitureMap.ContainsKey (id)) {
			return this._furnitureMap [id];
		}

		var result = Array.Find<HFurnitureData> (this._furnitures, it => it.id == id);

		if (result != null) {
			this._furnitureMap.Add (id, result);
		}

		return result;
	}

	public HFurniturePSData GetFurniturePSData(int id) {
		if (this._furniturePSMap.ContainsKey (id)) {
			return this._furniturePSMap [id];
		}
		
		var result = Array.Find<HFurniturePSData> (this._furniturePSs, it => it.furnitureId == id);
		
		if (result != null) {
			this._furniturePSMap.Add (id, result);
		}
		
		return result;
	}

	public HFurnitureOtherPSData GetFurnitureOtherPSData(int id) {
        if (this._furnitureOtherPSMap.ContainsKey(id))
        {
            return this._furnitureOtherPSMap[id];
        }

		var result = Array.Find<HFurnitureOtherPSData> (this._furnitureOtherPSs, it => it.furnitureId == id);

		// Unlike the other lookups, this one also caches a null result, so a missing id keeps
		// returning null from the map without another scan.
		this._furnitureOtherPSMap.Add (id, result);

		return result;
	}

	public HFurnitureStateItem GetFurnitureState(int id) {
        // The state list holds only owned furniture, so this returns null for anything not yet
        // bought.
        return this._states.furnitures.Find(it => it.id == id);
	}

	public HFurnitureStateItem GetFurnitureStateByCat(int catId) {
        return this._states.furnitures.Find(it => it.catId == catId);
	}

	public HFurnitureData[] GetSlotFurnitures(HCatSceneManager.ApartmentSceneType sceneType) {
		var sceneHeader = (int)sceneType;
		// The scene a furniture item belongs to is id / 100 (203 belongs to scene 2); only items
		// that have cat slots are returned.
		return Array.FindAll(this._furnitures, it => it.id / 100 == sceneHeader && it.catIds.Length > 0);
	}

	/** Check in **/
	public bool IsCheckInEnable() {
		// True when some owned item with cat slots has no cat. Every owned id must resolve through
		// GetFurnitureData, because its catIds are read directly.
		return this._states.furnitures.Exists(it => it.catId <= 0 && this.GetFurnitureData(it.id).catIds.Length > 0);
	}

	public List<HFurnitureStateItem> GetCheckedInFurnitureStates() {
		return this._states.furnitures.FindAll(it => it.catId > 0);
	}

	public int GetCheckedInCount() {
		return this._states.furnitures.FindAll(it => it.catId > 0).Count;
	}

	public int GetCanCheckInCount() {
		// Counts owned items with at least one cat slot, which is how many cats can be checked in
		// at once.
		return this._states.furnitures.FindAll(it => this.GetFurnitureData(it.id).catIds.Length > 0).Count;
	}

	/// <summary>
	/// Moves a cat into a piece of furniture. The cat's old furniture is emptied and its timer
	/// reset, so a cat sits in at most one item. A cat already in the target is overwritten.
	/// Nothing happens if the furniture is not owned.
	/// </summary>
	public void CheckIn(int furnitureId, int catId) {
        var state = this._states.furnitures.Find(it => it.id == furnitureId);

		if (state != null) {
			var preState = this.GetFurnitureStateByCat(catId);

			if (preState != null) {
				preState.catId = 0;
				preState.fondleHeartTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
			}
			
			state.catId = catId;
			state.fondleHeartTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());

			this._RecordState();
		}
	}

	/// <summary>
	/// For owned furniture only ace changes, at no cost. Otherwise price is deducted with no
	/// balance check, so callers must check heart first, and a new unoccupied state is added.
	/// </summary>
	public void EquipFurniture(int id, int ace, int price) {
		var state = this._states.furnitures.Find(it => it.id == id);

		if (state != null) {
			state.ace = ace;
		} else {
			this._states.heart -= price;
			
			state = new HFurnitureStateItem {
				id = id,
				ace = ace, 
				catId = 0,
				fondleHeartTime = 0
			};
			this._states.furnitures.Add(state);
		}

		this._RecordState();
	    // Achievement progress gets the number of consecutive complete scenes from
	    // GetCompleteApartmentSceneCount.
	    Singleton<HAchievementManager>.Instance.IncProgress(HAchievementManager.Type.Home,this.GetCompleteApartmentSceneCount());
    }

	/** Heart API **/
	public void ReceiveFondleCatHeart(int catId, int heart) {
		// A reward is paid only for a checked-in cat once RECEIVE_CAT_HEART_DURATION has passed
		// since its fondleHeartTime. The timer restarts only when a reward is actually paid.
		var state = this.GetFurnitureStateByCat (catId);

		if (state != null) {
            var nowTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());

			if (nowTime - state.fondleHeartTime >= RECEIVE_CAT_HEART_DURATION) {
				state.fondleHeartTime = nowTime;
				
				this.IncreaseHeart (heart);
			}
		}
	}

	/// <summary>
	/// The balance is clamped to 0..Int32.MaxValue even though it is stored as a long. For example,
	/// a balance of 100 with -150 becomes 0.
	/// </summary>
	public void IncreaseHeart(long heart) {
        if (heart < 0)
        {
            if (this._states.heart + heart > 0)
                this._states.heart += heart;
            else
                this._states.heart = 0;
        }
        else {
            if (this._states.heart < Int32.MaxValue - heart)
                this._states.heart +=  heart;
            else
                this._states.heart = Int32.MaxValue;
        }
		

		// Raises onHeartUpdated, not onStateUpdated, so listeners of state changes are not told
		// about balance changes.
		this._RecordHeartState ();
	}

	private void _RecordHeartState() {
		PlayerPrefsManager.Apartment = JsonUtility.ToJson (this._states);

		if (this.onHeartUpdated != null) {
			this.onHeartUpdated();
		}
	}

	private void _RecordState() {
		PlayerPrefsManager.Apartment = JsonUtility.ToJson (this._states);
		
		if (this.onStateUpdated != null) {
			this.onStateUpdated();
		}
	}

	/// <summary>
	/// Stores a preview selection only; EquipFurniture is what commits an ace to saved state.
	/// </summary>
	public void TryFurnitureAce(int furnitureId, int ace, bool isBuyBeforeTryAce = false) {
		this._currentTryFurnitureId = furnitureId;
		this._currentTryFurnitureAce = ace;
		this._isBuyBeforeTryAce = isBuyBeforeTryAce;

		if (this.onFurnitureStateChanged != null) {
			this.onFurnitureStateChanged();
		}
	}

	public void PrepareBuyFurniture(int furnitureId) {
		this._currentPrepareBuyFurnitureId = furnitureId;

		if (this.onFurnitureStateChanged != null) {
			this.onFurnitureStateChanged();
		}
	}

	/// <summary>
	/// Adds seconds × (fondle ± random fondleExt) / 6 for each checked-in cat, then scales the
	/// total by 0.025 and truncates it. For example, 600 s with fondle 10 and no spread gives 1000,
	/// then 25 hearts. Every cat's fondle timer is set to now, and IncreaseHeart saves those timers
	/// together with the new balance.
	/// </summary>
	public int ReceiveOfflineHeartEarn(int seconds) {
		var earnPerSecond = 0f;
		var nowTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        for (var i = 0; i < this._states.furnitures.Count; i++) {
            var catId = this._states.furnitures[i].catId;
            if (this._states.furnitures[i].catId > 0) {
                var catType = Singleton<HApartmentManager>.Instance.GetApartmentCatData(catId);
				earnPerSecond += (seconds * (catType.fondle + UnityEngine.Random.Range(-catType.fondleExt, catType.fondleExt))) / 6f;
				this._states.furnitures[i].fondleHeartTime = nowTime;
			}
		}

        float rate = 0.025f;
        earnPerSecond *= rate;
        
		this.IncreaseHeart((int)earnPerSecond);

		return (int)earnPerSecond;
	}

	/// <summary>
	/// Stores the current PlayerPrefsManager.MaxLevel in tipCatId and saves, then raises
	/// onOtherUpdated.
	/// </summary>
	public void RecordTipCatId() {
		this._states.tipCatId = PlayerPrefsManager.MaxLevel;
		PlayerPrefsManager.Apartment = JsonUtility.ToJson (this._states);

		if (this.onOtherUpdated != null) {
			this.onOtherUpdated();
		}
	}

	public bool IsUnlocked(HCatSceneManager.ApartmentSceneType type) {
        // Default counts as unlocked even when it is missing from the saved list.
        return type == HCatSceneManager.ApartmentSceneType.Default || this._states.unlockedScenes.Contains(type);
	}

	/// <summary>
	/// The unlock price is deducted without a balance check, and the type is appended without
	/// checking whether it is already in the list.
	/// </summary>
	public void UnlockApartmentScene(HCatSceneManager.ApartmentSceneType type, bool isByHeart) {
		if (isByHeart) {
            this._states.heart -= this.GetApartmentSceneUnlockPrice(type);
        }

		this._states.unlockedScenes.Add (type);
		this._RecordState ();
	}

	/// <summary>
	/// A scene is complete when the player owns as many items with its id header as it has
	/// placeable furniture; a scene with no furniture is never complete.
	/// </summary>
	public bool IsApartmentSceneComplete(HCatSceneManager.ApartmentSceneType type) {
		var typeHeader = (int)type;
		var equippedCount = this._states.furnitures.FindAll (it => it.id / 100 == typeHeader).Count;
		var total = Array.FindAll(this._furnitures, it => it.id / 100 == typeHeader).Length;

		return total > 0 && equippedCount >= total;
	}

	public int GetCompleteApartmentSceneCount() {
		// Walks enum values 0, 1, 2… in order and stops at the first incomplete scene. If Default
		// is complete but the next scene is not, the result is 1.
		var total = Enum.GetValues (typeof(HCatSceneManager.ApartmentSceneType)).Length;
		var result = 0;
		for (var i = 0; i < total; i++) {
			if (!this.IsApartmentSceneComplete ((HCatSceneManager.ApartmentSceneType)i)) {
				break;
			}

			result++;
		}

		return result;
	}

	/// <summary>
	/// Garden locked: the tip shows when hearts cover Garden's price and Default is complete.
	/// Garden unlocked: the tip shows when hearts cover GardenExtend's price and Garden is
	/// complete. Both unlocked: the tip never shows.
	/// </summary>
	public bool IsSceneOpenTipEnable() {
		if (this.IsUnlocked (HCatSceneManager.ApartmentSceneType.Garden)) {
			if (this.IsUnlocked (HCatSceneManager.ApartmentSceneType.GardenExtend)) {
				return false;
			}

			return this.heart >= this.GetApartmentSceneUnlockPrice (HCatSceneManager.ApartmentSceneType.GardenExtend) &&
				this.IsApartmentSceneComplete (HCatSceneManager.ApartmentSceneType.Garden);
		}

		return this.heart >= this.GetApartmentSceneUnlockPrice (HCatSceneManager.ApartmentSceneType.Garden) &&
			this.IsApartmentSceneComplete (HCatSceneManager.ApartmentSceneType.Default);
	}
}
