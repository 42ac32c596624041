/*
 * Runs the business shop scene. It refreshes the furniture and shop master when shop or business
 * state changes, spawns a pooled avatar for each new guest requirement, ticks the guest manager
 * and live guests, and shows a heart effect after each sale. _Init subscribes to the manager
 * events; _OnSecond and _OnTick forward to furniture and guests only once the shop is unlocked.
 * Avatars live in shopGuestsInQueue while active and in guestPool, keyed by guest Id, after
 * FreeShopGuestToPool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class HBusinessShopScene : HBusinessScene
{
    [Header("Furnitures")]
    [SerializeField]
    HBusinessShopFurniture[] _furnitures;
    [SerializeField]
    HBusinessMaster _master;
    [SerializeField]
    GameObject _fondleHeartPrefab;
    public GameObject fondleHeartPrefab
    {
        get { return _fondleHeartPrefab; }
    }

    [Header("Guest Settings")]
    public RectTransform transGuestParent;
    public RectTransform transPlaceBirth;
    public RectTransform transPlaceDoor;
    public RectTransform[] transPlaceAreas;
    public RectTransform transPlaceCheckOut;
    public RectTransform transAdsIdlePlace;

    /// <summary>
    /// Each read picks a new uniformly random area.
    /// </summary>
    public RectTransform RandomIdelPlace
    {
        get
        {
            int randRandom = UnityEngine.Random.Range(0, transPlaceAreas.Length);
            RectTransform getRec = transPlaceAreas[randRandom];
            return getRec;
        }
    }


    [Header("All Guests Prefabs")]
    public ShopGuest[] AllGuestAvators;

    private ShopGuest _adsHeartGuestPrefab;
    /// <summary>
    /// Cached lazily on the first read by searching AllGuestAvators for the AdsHeart type. While
    /// none exists it stays null and is searched again on each read.
    /// </summary>
    private ShopGuest AdsHeartGuestPrefab
    {
        get
        {
            if (_adsHeartGuestPrefab == null)
            {
                _adsHeartGuestPrefab = Array.Find(AllGuestAvators, guest => guest.GuestType == enumShopGuestType.AdsHeart);
            }
            return _adsHeartGuestPrefab;
        }
    }

    protected override void _Init()
    {
        Singleton<HBusinessManager>.Instance.onStateUpdated += Instance_onStateUpdated;
        Singleton<HBusinessShopManager>.Instance.onStateUpdated += Instance_onStateUpdated;
        Singleton<ShopGuestManager>.Instance.event_NewGuestArrived += ShopGuestManager_Instance_event_NewGuestArrived;
        Singleton<ShopGuestManager>.Instance.event_GuestStateChanged += ShopGuestManager_Instance_event_GuestStateChanged;
        Singleton<HBusinessShopManager>.Instance.onRackPlantUpdated += onRackPlantUpdatedFuns;
        Singleton<HSpecialTutorialManager>.Instance.onTutorialStep += Instance_onTutorialStep;
        SingletonMono<HCatSceneManager>.Instance.onModeChanged += Instance_onModeChanged;

        Singleton<HBusinessShopManager>.Instance.onSellPlantEvent += Instance_onSellPlantEvent;
    }

    /// <summary>
    /// Only the heart amount is used. The coroutine is started on HBusinessSceneGroup.instance
    /// rather than on this component.
    /// </summary>
    private void Instance_onSellPlantEvent(int heart, float coin, int shopExp)
    {
        HBusinessSceneGroup.instance.StartCoroutine(_ShowHeartEart(heart));
    }

    private IEnumerator _ShowHeartEart(int heart)
    {
        // The delay is the checkout duration cut by the checkout-time buff percent; e.g. 2 with a
        // buff of 25 waits 2 * 75 / 100 = 1.5 s.
        float duration = Singleton<HBusinessShopManager>.Instance.GetFeatureValue(HBusinessShopManager.HBSFFeatureType.CheckoutDuration);
        int buff = Singleton<HBusinessShopManager>.Instance.GetFeatureValue(HBusinessShopManager.HBSFFeatureType.CheckoutTime);
        duration = duration * (100 - buff) / 100f;
        yield return new WaitForSeconds(duration);
        // After the wait, the effect appears only if the shop is still on screen in business mode,
        // placed at the furniture with id 8 when that exists.
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business &&
            SingletonMono<HCatSceneManager>.Instance.businessSceneType == HCatSceneManager.BusinessSceneType.Shop)
        {
            HBusinessShopFurniture furniture = Array.Find(_furnitures, it => it.furnitureId == 8);
            if (furniture != null)
            {
                HFondleHeartEarn fondleHeart = Instantiate(fondleHeartPrefab).GetComponent<HFondleHeartEarn>();
                fondleHeart.UpdateContent(transform, furniture.transform.localPosition, heart);
            }
        }
    }

    private void Instance_onModeChanged()
    {
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business &&
            SingletonMono<HCatSceneManager>.Instance.businessSceneType == HCatSceneManager.BusinessSceneType.Shop)
        {
            _UpdateContent();
            // Entering the shop after shelving is complete with no hunger left prompts the feed
            // popup.
            if (Singleton<HBusinessShopManager>.Instance.states.isCompleteUpperShelf && Singleton<HBusinessShopManager>.Instance.GetHungerPoint() <= 0)
            {
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupFeedShopCat");
            }
        }
    }

    private void Instance_onTutorialStep(HSpecialTutorialStep step, object data)
    {
        if (step == HSpecialTutorialStep.BShopUpperShelf)
        {
            _UpdateContent();
        }
    }

    /// <summary>
    /// Any change to rack plants makes every active guest refresh its requirement display.
    /// </summary>
    private void onRackPlantUpdatedFuns()
    {
        if (shopGuestsInQueue.Count > 0)
        {
            for (int i = 0; i < shopGuestsInQueue.Count; i++)
            {
                shopGuestsInQueue[i].RefreshRequirementContent();
            }
        }
    }

    private void ShopGuestManager_Instance_event_GuestStateChanged(BFlowerShopGuest_Requirement guestRequirement)
    {
    }

    private void ShopGuestManager_Instance_event_NewGuestArrived(BFlowerShopGuest_Requirement guestRequirement)
    {
        // AdsHeart requirements use the cached ads prefab; other types look up the prefab by the
        // requirement's guest id. The avatar is initialized, linked back on the requirement, and
        // added to the active list that _OnTick and onRackPlantUpdatedFuns walk.
        ShopGuest getShopGuest = null;

        if (guestRequirement.GuestType == enumShopGuestType.AdsHeart)
        {
            ShopGuest adsPrefab = AdsHeartGuestPrefab;
            getShopGuest = GetShopGuestAvatorFromPool(adsPrefab);
        }
        else
        {
            int guestId = guestRequirement.GetGuestId();
            ShopGuest shopResPrefab = GetShopGuestAvatorPrefab(guestId);
            getShopGuest = GetShopGuestAvatorFromPool(shopResPrefab);
        }

        getShopGuest.Init(guestRequirement, this);
        guestRequirement.ShopGuestInterface = getShopGuest;
        shopGuestsInQueue.Add(getShopGuest);
    }

    // Set while the shelf hint holds the input, from the hint's start to its end.
    EventSystem _blockedEventSystem;

    /// <summary>
    /// Idle avatars per prefab Id; shopGuestsInQueue holds the active ones.
    /// </summary>
    Dictionary<int, Queue<ShopGuest>> guestPool = new Dictionary<int, Queue<ShopGuest>>();
    List<ShopGuest> shopGuestsInQueue = new List<ShopGuest>();

    /// <summary>
    /// Reuses a freed avatar queued for the prefab's Id, or instantiates a new copy. The first
    /// request for an Id also creates that Id's empty queue.
    /// </summary>
    public ShopGuest GetShopGuestAvatorFromPool(ShopGuest cmpPrefab)
    {
        if (guestPool.ContainsKey(cmpPrefab.Id))
        {
            Queue<ShopGuest> queGuestAvatr = guestPool[cmpPrefab.Id];
            if (queGuestAvatr.Count > 0)
            {
                ShopGuest shopGuest = queGuestAvatr.Dequeue();
                return shopGuest;
            }
            else
            {
                GameObject copyCmp = Instantiate(cmpPrefab.myGameObject);
                return copyCmp.GetComponent<ShopGuest>();
            }
        }
        Queue<ShopGuest> newGuestQues = new Queue<ShopGuest>();
        guestPool.Add(cmpPrefab.Id, newGuestQues);
        GameObject copyCmpNew = Instantiate(cmpPrefab.myGameObject);
        return copyCmpNew.GetComponent<ShopGuest>();
    }

    /// <summary>
    /// Removes the first matching active entry and creates the Id's queue if needed. It then
    /// deactivates and queues the avatar and returns its requirement object to the guest manager's
    /// pool.
    /// </summary>
    public void FreeShopGuestToPool(ShopGuest guest)
    {
        for (int i = 0; i < shopGuestsInQueue.Count; i++)
        {
            if (shopGuestsInQueue[i] == guest)
            {
                shopGuestsInQueue.RemoveAt(i); ;
                break;
            }
        }
        Queue<ShopGuest> thisTypeGuests;
        if (guestPool.ContainsKey(guest.Id))
        {
            thisTypeGuests = guestPool[guest.Id];
        }
        else
        {
            thisTypeGuests = new Queue<ShopGuest>();
            guestPool.Add(guest.Id, thisTypeGuests);
        }
        guest.myGameObject.SetActive(false);
        thisTypeGuests.Enqueue(guest);
        Singleton<ShopGuestManager>.Instance.FreeShopGuestReqObjToPool(guest.GuestReq);

    }

    private ShopGuest GetShopGuestAvatorPrefab(int guestId)
    {
        // Array.Find returns null when no prefab has that Id.
        ShopGuest guest = Array.Find(AllGuestAvators, data => data.Id == guestId);
        return guest;
    }

    private void Instance_onStateUpdated()
    {
        // Refreshes in any business scene type, not only the shop.
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business)
        {
            _UpdateContent();
        }
    }

    private void _UpdateContent()
    {
        // Nothing is refreshed until the shop is unlocked. The tutorial coroutine starts only when
        // no earlier one is holding input, which _blockedEventSystem tracks.
        if (!Singleton<HBusinessShopManager>.Instance.states.isUnlocked)
        {
            return;
        }

        for (int i = 0; i < _furnitures.Length; i++)
        {
            _furnitures[i].UpdateContent();
        }
        _master.UpdateContent();

        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BShopUpperShelf) && _blockedEventSystem == null)
        {
            StartCoroutine(_DelayShowUpperShelfTutorial());
        }
    }

    private IEnumerator _DelayShowUpperShelfTutorial()
    {
        // Saves and disables the current EventSystem so taps are ignored for two seconds, then
        // re-enables it and points the hand at the first furniture.
        EventSystem es = EventSystem.current;
        _blockedEventSystem = es;
        es.enabled = false;
        yield return new WaitForSeconds(2f);
        es.enabled = true;
        _blockedEventSystem = null;
        PopupSpecialTutorial.Instance.ShowHand(_furnitures[0].gameObject, new Vector3(60, -40, 0f), "tutorial_bshop_uppershelf", Vector3.up * 400);
    }

    private void OnDisable()
    {
        // Deactivating the object stops the coroutine before it can re-enable input, so input is
        // restored here instead.
        if (_blockedEventSystem != null)
        {
            _blockedEventSystem.enabled = true;
        }
        _blockedEventSystem = null;
    }

    protected override void _OnSecond()
    {
        if (!Singleton<HBusinessShopManager>.Instance.states.isUnlocked)
        {
            return;
        }

        for (int i = 0; i < _furnitures.Length; i++)
        {
            _furnitures[i].OnSecond();
        }
        _master.OnSecond();
    }

    protected override void _OnTick()
    {
        if (!Singleton<HBusinessShopManager>.Instance.states.isUnlocked)
        {
            return;
        }
        // The guest manager updates before the avatars tick, so each avatar sees the manager's
        // state for this tick.
        Singleton<ShopGuestManager>.Instance.Update();

        for (int i = 0; i < shopGuestsInQueue.Count; i++)
        {
            shopGuestsInQueue[i].OnTick();
        }
    }

}
