/*
 * Loads the guest requirement table from a bundled Resources JSON, then replaces it with data read
 * through HCDNManager when that read succeeds. LoadFromCache is a coroutine that yields each frame
 * until the read callback runs. GetEnableGuests filters entries by shop level. Each requirement
 * carries table fields plus runtime state. That state covers its place in the queue, its guest
 * type, a linked ShopGuest, and a random avatar id parsed from guestid.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;

public class ShopGuestRequireManager : Singleton<ShopGuestRequireManager>
{
    /// <summary>
    /// Null until a load succeeds; AllGuestReqs and GetEnableGuests need it set.
    /// </summary>
    BFlowerShopGuest_Requirements _data;

    public BFlowerShopGuest_Requirement[] AllGuestReqs
    {
        get { return _data.all; }
    }

    private void Init()
    {
        // The bundled table is the fallback if the later read fails.
        var textAsset = Resources.Load("Table/BFlowerShopGuest_Requirement") as TextAsset;
        if (textAsset != null)
            _data = JsonUtility.FromJson<BFlowerShopGuest_Requirements>(textAsset.text);
        else
            Weldenex.Debug.Log("<color=#ff0000>No Find File BFlowerShopGuest_Requirement!! </color>");
    }
    /// <summary>
    /// Run this before asking for guests. The bundled data is loaded at once, and the yields end
    /// only when the read callback clears isLoading.
    /// </summary>
    public IEnumerator LoadFromCache()
    {
        Init();

        var isLoading = true;
        SingletonMono<HCDNManager>.Instance.ReadFile<BFlowerShopGuest_Requirements>(
            "BFlowerShopGuest_Requirement.json",
            (isSuccess, data) =>
            {
                // A failed read keeps the bundled data loaded by Init.
                if (isSuccess)
                    _data = data;

                isLoading = false;
            });

        while (isLoading)
            yield return null;
    }

    public BFlowerShopGuest_Requirement[] GetEnableGuests(int shopLevel)
    {
        // Returns a new array, empty when no entry has this shop level.
        return Array.FindAll(AllGuestReqs, data => data.shopLevel == shopLevel);
    }
}

[Serializable]
public class BFlowerShopGuest_Requirements
{
    /// <summary>
    /// JsonUtility needs this wrapper because it cannot parse a bare top-level array.
    /// </summary>
    public BFlowerShopGuest_Requirement[] all;
}
[Serializable]
public class BFlowerShopGuest_Requirement
{
    /// <summary>
    /// Entries are kept only when this equals the current shop level.
    /// </summary>
    public int shopLevel;
    /// <summary>
    /// The flower count a guest needs. ShopGuestManager accepts only values above 0 and no larger
    /// than the available count.
    /// </summary>
    public int require;
    /// <summary>
    /// A list of avatar ids split on ';' or ',', such as "101;102,103".
    /// </summary>
    public string guestid;
    /// <summary>
    /// Relative chance in the weighted pick; a zero-weight entry is never chosen unless every
    /// weight is zero.
    /// </summary>
    public int weight;
    public int num_min;
    public int num_max;
    public int unlockFlowerWeight;

    /// <summary>
    /// Runtime field, not loaded from JSON because it is private and not marked serializable.
    /// </summary>
    enumBFlowerShopGuest_ReqState reqState;

    public enumBFlowerShopGuest_ReqState ReqState
    {
        get { return reqState; }
        set { reqState = value; }
    }

    ShopGuest _shopGuestInterface;
    public ShopGuest ShopGuestInterface { get { return _shopGuestInterface; } set { _shopGuestInterface = value; } }

    enumShopGuestType _guestType;
    public enumShopGuestType GuestType { get { return _guestType; } set { _guestType = value; } }

    /// <summary>
    /// Parsed on first need and shared by reference with clones made by Clone.
    /// </summary>
    int[] _avatorIds;
    // 获取随机到的 guestId
    int randomGuest;
    /// <summary>
    /// Picks one avatar id at random and stores it for GetGuestId.
    /// </summary>
    public void RandomGuestAvator()
    {
        if (_avatorIds == null)
            initAvatorIds();

        // The int overload excludes its maximum, so every index in the array can be chosen.
        var index = UnityEngine.Random.Range(0, _avatorIds.Length);
        randomGuest = _avatorIds[index];

    }
    void initAvatorIds()
    {
        if (_avatorIds == null)
        {
            // Example: "101;102,103" gives 101, 102 and 103. int.Parse throws on any empty or
            // non-numeric piece.
            var strs = guestid.Split(';', ',');
            _avatorIds = new int[strs.Length];
            for (int i = 0; i < strs.Length; i++)
                _avatorIds[i] = int.Parse(strs[i]);
        }
    }

    /// <summary>
    /// Returns 0 until RandomGuestAvator has run on this object.
    /// </summary>
    public int GetGuestId()
    {
        return randomGuest;
    }

    public BFlowerShopGuest_Avator GetGuestAvatorAI()
    {
        return ShopGuestAvatorManager.Instance.GetShopGuestData(GetGuestId());
    }

    /// <summary>
    /// Copies the table fields into req and shares the parsed avatar array. Runtime fields on req
    /// are left as they were, so a pooled object keeps its old values until the caller overwrites
    /// them.
    /// </summary>
    public BFlowerShopGuest_Requirement Clone(BFlowerShopGuest_Requirement req)
    {
        req.guestid = guestid;
        req.num_max = num_max;
        req.num_min = num_min;
        req.shopLevel = shopLevel;
        req.require = require;
        req.weight = weight;
        req.unlockFlowerWeight = unlockFlowerWeight;

        // Parsing here first means every clone shares one array.
        if (_avatorIds == null)
            initAvatorIds();
        req._avatorIds = _avatorIds;

        return req;
    }

    /// <summary>
    /// Clones into a fresh instance.
    /// </summary>
    public BFlowerShopGuest_Requirement Clone()
    {
        var ret = new BFlowerShopGuest_Requirement();
        return Clone(ret);
    }
}
