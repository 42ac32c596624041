/*
 * Holds one cat's configuration row from the JSON table, plus runtime state that Init copies in
 * from the cat's saved record. The properties combine that state with game-wide progress:
 * IsUnlocked checks player, garden and shop levels. IsBuyed can trigger an automatic purchase of
 * the owner cat.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using Weldenex;

[Serializable]
public class CatBringUpData
{
    public int id;
    public int order;
    public int owner;
    public string name;
    public int level;
    public float levelExp;
    public int unlock_catLevel;
    public int unlock_gardenLevel;
    public int unlock_gevaluate;
    public int purchase_heartCount;
    public float purchase_goldCount;
    public int heartUpgradeCount;
    public int heartUpgradePercent;
    public int heartUpgradeConsume;
    public int adsUpgradeCount;
    public int adsUpgradePercent;
    public int produceHeartCount;
    public int produceHeartInterval;
    public int fondleHeartTime;
    public string describe;

    //runtime
    private bool _isBuyed;
    /// <summary>
    /// Growth in percent. Values of 100 or more count as grown, and nothing caps the increments
    /// that raise it, so it can go past 100.
    /// </summary>
    private int _growupPercent;

    /// <summary>
    /// Stays the CatBringUp scene until Init copies in the saved scene.
    /// </summary>
    private HCatSceneManager.BusinessSceneType _inScene = HCatSceneManager.BusinessSceneType.CatBringUp;
    /// <summary>
    /// -1 means the cat has no work place. The manager writes -1 whenever a cat goes back to the
    /// CatBringUp scene.
    /// </summary>
    public int workPlace;
    public int norSpeedCount;
    public float norSpeedTime;
    public int adSpeedCount;
    public float adSpeedTime;
    public int adLevelCount;
    public float adLevelTime;


    /// <summary>
    /// All three conditions must hold. A garden or shop requirement of 0 or less is skipped: with
    /// unlock_gardenLevel 0, only the player-level and shop checks remain.
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            bool unlock = false;

            if (PlayerPrefsManager.MaxLevel >= this.unlock_catLevel)
            {
                unlock = true;
            }

            bool lvUnlock = false;
            if (this.unlock_gardenLevel > 0)
            {
                // The garden condition also needs the cat with id 1 to be fully grown.
                CatBringUpData ownerCat = CatBringUpManager.Instance.GetCatBringUpData(1);
                if (HBusinessManager.Instance.plantLevel >= this.unlock_gardenLevel && ownerCat.IsGrowUped)
                {
                    lvUnlock = true;
                }
            }
            else
            {
                lvUnlock = true;
            }

            bool shopEvaUnlock = false;
            if (this.unlock_gevaluate > 0)
            {
                if (HBusinessManager.Instance.shopLevel >= this.unlock_gevaluate && HBusinessShopManager.Instance.states.isUnlocked)
                {
                    shopEvaUnlock = true;
                }
            }
            else
            {
                shopEvaUnlock = true;
            }

            return unlock && lvUnlock && shopEvaUnlock;
        }
    }

    public bool IsOwner
    {
        get
        {
            return owner == 1;
        }
    }

    /// <summary>
    /// Reading this can change state. For the owner cat, once it is unlocked and not yet bought,
    /// the getter calls BuyCat. That call sets the flag and deducts gold and hearts only if both
    /// are affordable; otherwise the flag stays false.
    /// </summary>
    public bool IsBuyed
    {
        get
        {
            
            if (IsOwner && IsUnlocked)
            {
                if (!_isBuyed)
                {
                    CatBringUpManager.Instance.BuyCat(this);
                }
            }
                
            return _isBuyed;
        }
        set
        {
            _isBuyed = value;
        }
    }

    public bool IsGrowUped
    {
        get
        {
            if (_growupPercent >= 100)
            {
                return true;
            }

            return false;
        }
    }

    public int GrowupPercent
    {
        get
        {
            return _growupPercent;
        }
        set
        {
            _growupPercent = value;
        }
    }

    public HCatSceneManager.BusinessSceneType InScence
    {
        get
        {
            return _inScene;
        }
        set
        {
            _inScene = value;
        }
    }

    /// <summary>
    /// Copies the persisted state over the runtime fields. id, owner and the other table values
    /// keep what the table loaded.
    /// </summary>
    public void Init(CatBringUpSavedData_SingleCat savedData)
    {
        _isBuyed = savedData.IsBuyed;
        _inScene = savedData.InScene;
        this.order = savedData.orderId;
        _growupPercent = savedData.GrowUpPercent;
        level = savedData.Level;
        levelExp = savedData.levelExp;
        norSpeedTime = savedData.norSpeedTime;
        norSpeedCount = savedData.norSpeedCount;
        adSpeedTime = savedData.adSpeedTime;
        adSpeedCount = savedData.adSpeedCount;
        workPlace = savedData.workPlace;
        adLevelTime = savedData.adLevelTime;
        adLevelCount = savedData.adLevelCount;
        fondleHeartTime = savedData.fondleHeartTime;
    }





}
