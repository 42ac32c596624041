/*
 * Runs the shop's guest flow on each Update: it counts down an arrival timer, moves queued guests
 * into buying slots, and spawns new guests picked by weight from the current level's requirement
 * table. A guest sits in the queue list, then in the buying list. Both capacities come from level
 * config; buying also adds shop-feature and cat-skill bonuses. ShopGuestReqFinished takes a
 * finished buyer out. The next arrival is saved as an absolute second from UnbiasedTime, so
 * waiting carries over restarts. Guest objects come from a pool refilled through
 * FreeShopGuestReqObjToPool. After a countdown of normal spawns, one guest is marked as an
 * ads-heart guest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class ShopGuestManager : Singleton<ShopGuestManager>
{
    /// <summary>
    /// PlayerPrefsExt key holding the saved next-arrival second.
    /// </summary>
    const string const_Key_ShopGuestNextSecond = "ShopGuestNextSecond";
    /// <summary>
    /// Seconds derived from DateTime ticks of UnbiasedTime.Now, not Unix seconds.
    /// </summary>
    long nextGuestSecond = 0;
    /// <summary>
    /// In-game seconds until the next spawn may happen; Update counts it down and clamps it at
    /// zero.
    /// </summary>
    float waitingTimeForNextGuest = 0;

    public event Action<BFlowerShopGuest_Requirement> event_NewGuestArrived;
    public event Action<BFlowerShopGuest_Requirement> event_GuestStateChanged;

    #region  Config data
    /// <summary>
    /// -1 means not yet read; the first get caches the config value, default 20.
    /// </summary>
    int _guestWaitingTime = -1;
    public int GuestWaitingTimeWhenReqNoEnough
    {
        get
        {
            if (_guestWaitingTime < 0)
                _guestWaitingTime = HConfigManager.Instance.GetOrDefault("shopGuestWaitingTime", 20);

            return _guestWaitingTime;
        }
    }

    public int ShopLevel => HBusinessManager.Instance.shopLevel;
    /// <summary>
    /// Counts the plant ids HBusinessShopManager reports on the shelves.
    /// </summary>
    public int FlowersOnShelvesCount
    {
        get
        {
            var flowerIds = HBusinessShopManager.Instance.GetPlantIds();
            return flowerIds.Count;
        }
    }

    /// <summary>
    /// Builds a new list of unlocked plant ids on every get.
    /// </summary>
    public List<int> AllUnlockFlowers
    {
        get
        {
            var ret = new List<int>();
            var items = HBusinessPlantManager.Instance.plantStates;
            for (int i = 0; i < items.Count; i++)
                ret.Add(items[i].id);

            return ret;
        }
    }
    public BFlowerShopGuest_LevelCount CurrentGuestCountInfo
    {
        get
        {
            return ShopGuestLevelCountManager.Instance.GetFlowerStoreGuestDataByLevel(ShopLevel);
        }
    }

    /// <summary>
    /// Spare requirement objects, reused as clone targets for new guests.
    /// </summary>
    List<BFlowerShopGuest_Requirement> poolGuestReqs = new List<BFlowerShopGuest_Requirement>();
    /// <summary>
    /// Guests currently buying; its size is capped by MaxGuestInShopBuying.
    /// </summary>
    List<BFlowerShopGuest_Requirement> guestInBuying = new List<BFlowerShopGuest_Requirement>();

    public List<BFlowerShopGuest_Requirement> GuestInBuying => guestInBuying;

    /// <summary>
    /// Guests waiting to be promoted into buying, oldest first.
    /// </summary>
    List<BFlowerShopGuest_Requirement> guestInQueue = new List<BFlowerShopGuest_Requirement>();

    public List<BFlowerShopGuest_Requirement> GuestInQueue => guestInQueue;

    /// <summary>
    /// True only when both the queue and the buying slots are at capacity.
    /// </summary>
    public bool IsGuestFull
    {
        get
        {
            if (GuestInQueue.Count < MaxGuestInShopQueue)
                return false;
            if (GuestInBuying.Count < MaxGuestInShopBuying)
                return false;

            return true;
        }
    }
    public float WaitingTimeForNextGuest { 
        get { return waitingTimeForNextGuest; } 
        set {waitingTimeForNextGuest = value;} 
    }
    /// <summary>
    /// Example: a level interval of 30 with a GuestCD feature value of 5 gives 25 seconds.
    /// </summary>
    public int WaitTotalTimeBetweenTwoGuest
    {
        get
        {
            int conductDuration = CurrentGuestCountInfo.guestInterval;

            int featureValue = HBusinessShopManager.Instance.GetFeatureValue(HBusinessShopManager.HBSFFeatureType.GuestCD);
            conductDuration -= featureValue;

            return conductDuration;
        }
    }

    /// <summary>
    /// Example: level guestCount 3, shop feature +1 and cat skill +1 give 5 buying slots.
    /// </summary>
    public int MaxGuestInShopBuying
    {
        get
        {
            var ret = CurrentGuestCountInfo.guestCount;

            int value = HBusinessShopManager.Instance.GetFeatureValue(HBusinessShopManager.HBSFFeatureType.GuestCount);
            ret += value;

            value = CatBringUpManager.Instance.GetFeatureValue(HCatSceneManager.BusinessSceneType.Shop, CatBringUpSkillType.ShopCapacityIncrease);
            ret += value;
            return ret;
        }
    }
    /// <summary>
    /// The queue size comes only from level config, with no bonuses.
    /// </summary>
    public int MaxGuestInShopQueue
    {
        get
        {
            var ret = CurrentGuestCountInfo.guestCountInQueue;
            return ret;
        }
    }

    #endregion
    /// <summary>
    /// Cap, in seconds, on the wait during a conduct duration; read once from config, default 3.
    /// </summary>
    int _conduct_duration_buff = -1;
    int conduct_duration_buff
    {
        get
        {
            if (_conduct_duration_buff < 0)
                _conduct_duration_buff = HConfigManager.Instance.GetOrDefault("ad_bshop_conduct_interval_buff", 3);

            return _conduct_duration_buff;
        }
    }

    /// <summary>
    /// Guests only arrive once the shelf setup is complete.
    /// </summary>
    bool isCompleteUpperShelf
    {
        get { return HBusinessShopManager.Instance.states.isCompleteUpperShelf; }
    }

    #region Ads heart guest
    /// <summary>
    /// Today's stored click count under the same key that IsAdsHeartGuestEnable compares against.
    /// </summary>
    public int AdsHeartGuestShowCount
    {
        get
        {
            return TodayCountManager.Instance.GetCurrentDateClickCount("shopguest_adheart_count");
        }
    }

    /// <summary>
    /// Enabled while today's count is below the configured maximum, default 10.
    /// </summary>
    public bool IsAdsHeartGuestEnable
    {
        get
        {
            var maxMaxCount = HConfigManager.Instance.GetOrDefault("shopguest_adheart_count", 10);
            var count = AdsHeartGuestShowCount;
            if (count < maxMaxCount)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Normal spawns still to go before the next guest is marked as an ads-heart guest.
    /// </summary>
    int _adsHeartGuestQueueIndex;
    public int AdsHeartGuestQueueIndex
    {
        get
        {
            return _adsHeartGuestQueueIndex;
        }
        set
        {
            _adsHeartGuestQueueIndex = value;
        }
    }

    /// <summary>
    /// The ads-heart guest currently out, or null; while it is set, no other heart guest is marked
    /// and the countdown pauses.
    /// </summary>
    BFlowerShopGuest_Requirement _heartShopGuestReq;
    public BFlowerShopGuest_Requirement HeartShopGuestReq
    {
        get
        {
            return _heartShopGuestReq;
        }
        set
        {
            _heartShopGuestReq = value;
        }
    }
    /// <summary>
    /// With both defaults at 100, shop level 3 and plant level 2 give 100*3 + 100*2 = 500.
    /// </summary>
    public int AdsHeartGuestBonusCount
    {
        get
        {
            var value = HConfigManager.Instance.GetOrDefault("shopguest_adheart_awardCount", 100) * ShopLevel;
            value += HConfigManager.Instance.GetOrDefault("shopguest_adheart_awardCount2", 100) * HBusinessManager.Instance.plantLevel;
            return value;
        }
    }
    #endregion
    public int ShopOwnHungerPoint
    {
        get
        {
            return HBusinessShopManager.Instance.GetHungerPoint();
        }
    }
    /// <summary>
    /// Arms the heart countdown and restores the saved arrival time. The config, count, prefs and
    /// time singletons must therefore be usable when this instance is first created.
    /// </summary>
    public ShopGuestManager()
    {
        ResetAdsHeartGuestQueue();
        initGuestArriveTime();
    }
    /// <summary>
    /// Leaves the index unchanged when heart guests are disabled. UnityEngine.Random.Range with
    /// ints excludes its maximum, so the defaults give a first index of 3 to 5. Later rounds use
    /// the fixed interval.
    /// </summary>
    void ResetAdsHeartGuestQueue()
    {
        if (!IsAdsHeartGuestEnable)
            return;

        if (AdsHeartGuestShowCount == 0)
        {
            var min = HConfigManager.Instance.GetOrDefault("shopguest_adheart_firstOccurMin", 3);
            var max = HConfigManager.Instance.GetOrDefault("shopguest_adheart_firstOccurMax", 6);
            var first = UnityEngine.Random.Range(min, max);

            _adsHeartGuestQueueIndex = first;
        }
        else
        {
            var interval = HConfigManager.Instance.GetOrDefault("shopguest_adheart_OccurInterval", 10);
            _adsHeartGuestQueueIndex = interval;
        }

        Weldenex.Debug.Log("<color=#ff0000>_adsHeartGuestQueueIndex: " + _adsHeartGuestQueueIndex + "</color>");
    }
    /// <summary>
    /// The click is counted before the reset, so the reset sees a nonzero count and uses the
    /// interval instead of the first-occurrence range.
    /// </summary>
    public void NewAdsHeartGuestClicked()
    {
        HeartShopGuestReq = null;
        TodayCountManager.Instance.NewCurrentDateClick("shopguest_adheart_count");
        ResetAdsHeartGuestQueue();
    }
    /// <summary>
    /// Must be called every frame by an owner. Tips run in every case. Everything else stops unless
    /// shelves are complete and hunger is at least 10.
    /// </summary>
    public void Update()
    {
        CheckNotEnoughFlowerTips();

        if (!isCompleteUpperShelf)
            return;

        // 商店饥饿值小于10
        // 顾客不再进店
        if (ShopOwnHungerPoint < 10)
            return;

        // The countdown pauses completely while shelves are incomplete or hunger is low, because
        // those checks return first.
        waitingTimeForNextGuest -= Time.deltaTime;
        if (waitingTimeForNextGuest < 0)
            waitingTimeForNextGuest = 0;

        // During a conduct duration, a longer wait is cut to the buff cap, for example 25 down to
        // 3.
        if (HBusinessShopManager.Instance.IsInConductDuration() &&
            waitingTimeForNextGuest > conduct_duration_buff)
            waitingTimeForNextGuest = conduct_duration_buff;

        // Promotion wins over spawning. At most one guest moves per frame, and returning here
        // means no spawn happens in the same frame.
        if (guestInBuying.Count < MaxGuestInShopBuying &&
            guestInQueue.Count > 0)
        {
            var req = guestInQueue[0];
            guestInQueue.RemoveAt(0);

            req.ReqState = enumBFlowerShopGuest_ReqState.InBuying;
            guestInBuying.Add(req);

            if (event_GuestStateChanged != null)
                event_GuestStateChanged(req);

            return;
        }

        // Spawning waits until the countdown reaches zero.
        if (waitingTimeForNextGuest > 0)
            return;

        // With both lists full the timer stays at zero, so a guest spawns on the first frame a
        // slot opens.
        if (guestInQueue.Count >= MaxGuestInShopQueue &&
            guestInBuying.Count >= MaxGuestInShopBuying)
            return;

        // Null when the level has no eligible guest; the timer is not reset then, so the attempt
        // repeats every frame.
        var newReq = GetGuestReq();
        if (newReq == null)
            return;
        // A new guest goes straight to buying if a slot is free, otherwise into the queue.
        if (guestInBuying.Count < MaxGuestInShopBuying)
        {
            newReq.ReqState = enumBFlowerShopGuest_ReqState.InBuying;
            guestInBuying.Add(newReq);

            if (event_NewGuestArrived != null)
                event_NewGuestArrived(newReq);

            // The timer restarts only after a guest is actually placed.
            setNextGuestArriveTime();
            return;
        }

        // The guard above means this branch runs only when buying is full but the queue has room.
        if (guestInQueue.Count < MaxGuestInShopQueue)
        {
            newReq.ReqState = enumBFlowerShopGuest_ReqState.WaitingInQuue;
            guestInQueue.Add(newReq);

            if (event_NewGuestArrived != null)
                event_NewGuestArrived(newReq);

            setNextGuestArriveTime();
            return;
        }
    }
    /// <summary>
    /// Removes the first entry that is the same object as req. It does not return the object to the
    /// pool.
    /// </summary>
    public void ShopGuestReqFinished(BFlowerShopGuest_Requirement req)
    {
        for (int i = 0; i < guestInBuying.Count; i++)
        {
            if (req == guestInBuying[i])
            {
                guestInBuying.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Saves an absolute arrival second using the plain interval, then sets the in-game wait.
    /// </summary>
    private void setNextGuestArriveTime()
    {
        var currentDate = UnbiasedTime.Instance.Now();
        // Example: now at second S with a 25-second interval saves S+25.
        nextGuestSecond = currentDate.Ticks / TimeSpan.TicksPerSecond + WaitTotalTimeBetweenTwoGuest;
        PlayerPrefsExt.SetString(const_Key_ShopGuestNextSecond, nextGuestSecond.ToString());
        PlayerPrefsExt.Save();

        // During a conduct duration the in-game wait is only the buff, while the saved second
        // still uses the full interval.
        if (HBusinessShopManager.Instance.IsInConductDuration())
        {
            waitingTimeForNextGuest = conduct_duration_buff;
            return;
        }

        // Below 50 hunger the wait doubles. With a 25-second interval and hunger 40, the in-game
        // wait is 50 while the saved value is S+25.
        if (HBusinessShopManager.Instance.GetHungerPoint() >= 50)
            waitingTimeForNextGuest = WaitTotalTimeBetweenTwoGuest;
        else
            waitingTimeForNextGuest = WaitTotalTimeBetweenTwoGuest * 2;
    }

    /// <summary>
    /// Restores the wait from the saved arrival second. A missing or unparsable value leaves 0,
    /// which makes the difference negative.
    /// </summary>
    private void initGuestArriveTime()
    {
        long.TryParse(PlayerPrefsExt.GetString(const_Key_ShopGuestNextSecond, "0"), out nextGuestSecond);
        var currentDate = UnbiasedTime.Instance.Now();

        // The long difference is converted to float seconds.
        float deltaSecond = nextGuestSecond - currentDate.Ticks / TimeSpan.TicksPerSecond;

        // May be negative, set this value small, so there is some time for rendering

        if (deltaSecond <= 0)
            waitingTimeForNextGuest = 2;
        else
            waitingTimeForNextGuest = deltaSecond;
    }

    /// <summary>
    /// Picks a guest for the current shop level, clones it into a pooled object and assigns a
    /// random avatar. It also decides whether the guest is normal or the ads-heart guest.
    /// </summary>
    public BFlowerShopGuest_Requirement GetGuestReq()
    {
        BFlowerShopGuest_Requirement targetReq = null;

        var infos = ShopGuestRequireManager.Instance.GetEnableGuests(ShopLevel);

        if (infos != null && infos.Length > 0)
        {
            int flowerCountOnShelves = FlowersOnShelvesCount;
            // With empty shelves, the unlocked plant count sets the limit instead.
            if (flowerCountOnShelves == 0)
            {
                var items = HBusinessPlantManager.Instance.plantStates;
                // A guest qualifies if its require is positive and not above the count. Example:
                // require values 1, 3 and 0 with 2 plants keep only the 1.
                var allAvaileGuest = Array.FindAll(infos, guest => guest.require <= items.Count && guest.require > 0);
                targetReq = getRandomShopGuestReqByWeight(allAvaileGuest);
            }
            else
            {
                var allAvaileGuest = Array.FindAll(infos, guest => guest.require <= flowerCountOnShelves && guest.require > 0);
                targetReq = getRandomShopGuestReqByWeight(allAvaileGuest);
            }
        }
        else
        {
            Weldenex.Debug.Log("<color=#ff0000>No Enable Guests~~~~</color>");
            targetReq = null;
        }

        // The table entry is never handed out itself; callers always get a pooled copy.
        if (targetReq != null)
        {
            var tmpGuestReqObj = GetShopGuestReqObjFromPool();
            targetReq = targetReq.Clone(tmpGuestReqObj);
            targetReq.RandomGuestAvator();
        }

        if (targetReq == null)
            return null;

        // The guest becomes the heart guest once the countdown has reached zero and no heart guest
        // is out.
        if (IsAdsHeartGuestEnable &&
            AdsHeartGuestQueueIndex <= 0 && HeartShopGuestReq == null)
        {
            targetReq.GuestType = enumShopGuestType.AdsHeart;
            HeartShopGuestReq = targetReq;
        }
        else
        {
            // Example: with an index of 3, three normal spawns bring it to 0, and the fourth spawn
            // becomes the heart guest.
            if (HeartShopGuestReq == null) AdsHeartGuestQueueIndex--;
            targetReq.GuestType = enumShopGuestType.Normal;
        }

        return targetReq;
    }

    /// <summary>
    /// Chooses an entry with probability proportional to its weight; returns null for a null or
    /// empty array.
    /// </summary>
    public BFlowerShopGuest_Requirement getRandomShopGuestReqByWeight(BFlowerShopGuest_Requirement[] allAvaileGuest)
    {
        BFlowerShopGuest_Requirement targetReq = null;
        if (allAvaileGuest != null && allAvaileGuest.Length > 0)
        {
            var totalWeight = 0;
            // Default if the loop never matches; an empty array never reaches here.
            targetReq = allAvaileGuest[0];
            for (int i = 0; i < allAvaileGuest.Length; i++)
                totalWeight += allAvaileGuest[i].weight;
            // The maximum is exclusive, so the pivot runs from 0 to totalWeight-1. When the total
            // is 0 the pivot is 0, no entry matches, and the first one is kept.
            var randomPivot = UnityEngine.Random.Range(0, totalWeight);

            // Example: weights 2, 5 and 3 with pivot 6: 6 is not below 2, so the pivot becomes 4;
            // 4 is below 5, so the second entry wins.
            for (int i = 0; i < allAvaileGuest.Length; i++)
            {
                if (randomPivot < allAvaileGuest[i].weight)
                {
                    targetReq = allAvaileGuest[i];
                    break;
                }
                randomPivot -= allAvaileGuest[i].weight;
            }
        }
        return targetReq;
    }

    /// <summary>
    /// Pops the most recently freed object, or makes a new one if the pool is empty.
    /// </summary>
    private BFlowerShopGuest_Requirement GetShopGuestReqObjFromPool()
    {
        if (poolGuestReqs.Count > 0)
        {
            var ret = poolGuestReqs[poolGuestReqs.Count - 1];
            poolGuestReqs.RemoveAt(poolGuestReqs.Count - 1);
            return ret;
        }

        var req = new BFlowerShopGuest_Requirement();
        return req;
    }
    public void FreeShopGuestReqObjToPool(BFlowerShopGuest_Requirement req)
    {
        poolGuestReqs.Add(req);
    }

    Queue<string> queueNotEnoughFlower = new Queue<string>(); // 队列存储  植物不足的名称 ，UI (弹窗)进行显示
    float tipInterval = 0;
    /// <summary>
    /// Stores the display name of the plant's level-1 data.
    /// </summary>
    public void EnqueeNotEnoughFlower(int flowerId)
    {
        var data = HBusinessPlantManager.Instance.GetPlantData(flowerId, 1);
        queueNotEnoughFlower.Enqueue(data.name);
    }

    string DequeeNotEnoughFlower()
    {
        if (queueNotEnoughFlower.Count > 0)
            return queueNotEnoughFlower.Dequeue();
        return string.Empty;
    }
    bool HasNotEnoughFlower()
    {
        return (queueNotEnoughFlower.Count > 0);
    }

    /// <summary>
    /// Shows at most one tip every 2 seconds. tipInterval starts at 0 and the check needs it below
    /// 0, so the first tip comes after one frame's decrement.
    /// </summary>
    void CheckNotEnoughFlowerTips()
    {
        if (tipInterval < 0 && HasNotEnoughFlower())
        {
            string flowerName = DequeeNotEnoughFlower();
            // Outside the shop business scene the name is still dequeued but shows nothing. The
            // timer is not reset then, so the next name is tried on the following frame.
            bool inShopScene = SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business && SingletonMono<HCatSceneManager>.Instance.businessSceneType == HCatSceneManager.BusinessSceneType.Shop;
            if (flowerName != string.Empty && inShopScene)
            {
                var content = string.Format(HLocalizationManager.Localize("notEnoughFlowerTip"), flowerName);
                PopupFloatingTips.ShowTips(content, 900f);
                tipInterval = 2f;
            }
        }
        // Counts down on every call, so a long idle stretch lets the next tip show at once.
        tipInterval -= Time.deltaTime;
    }
}
