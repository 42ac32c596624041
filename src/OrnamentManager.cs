/*
 * Tracks ornament definitions and how many copies of each the player has received, turning those
 * counts into levels and per-cat earning bonuses. LoadFromCache reads OrnamentData.json through
 * HCDNManager or the bundled Table/OrnamentData resource and hands it to _Init, which indexes
 * ornaments by ID and by cat and restores the owned list from PlayerPrefsManager.Ornament.
 * RecevieOrnament adds copies, saves the list and raises onOrnametUpdated. GetRatioByCat sums
 * level times ratio over a cat's ornaments, and CatManager.Earn reads that sum as thousandths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OwnedOrnament
{
    public int id;
    public int totalCount;

    /// <summary>
    /// Each level costs the next LevelCountMap entry in copies, capped at the ornament's maximum
    /// level. With a max of 5 and totalCount 4: 4 is not below 1 (3 left), 3 is not below 2 (1
    /// left), and 1 is below 3, so the level is 2.
    /// </summary>
    public int GetLevel()
    {
        int tempCount = totalCount;
        int[] levelCounts = OrnamentManager.LevelCountMap;
        for (int i = 0; i < OrnamentManager.Instance.MaxLevel(id); i++)
        {
            if (tempCount < levelCounts[i])
                return i;
            else
                tempCount -= levelCounts[i];
        }

        return OrnamentManager.Instance.MaxLevel(id);
    }

    /// <summary>
    /// Copies collected toward the next level, walking all five steps regardless of rarity:
    /// totalCount 4 leaves 1 at the third step, so 1 is returned. At 15 or more copies every step
    /// is used up and 0 is returned.
    /// </summary>
    public int GetCount()
    {
        int tempCount = totalCount;
        int[] levelCounts = OrnamentManager.LevelCountMap;
        for (int i = 0; i < levelCounts.Length; i++)
        {
            if (tempCount < levelCounts[i])
                return tempCount;
            else
                tempCount -= levelCounts[i];
        }

        return 0;
    }
}

[Serializable]
public class AllOwnedOrnament
{
    public List<OwnedOrnament> all;
}

public class OrnamentManager : Singleton<OrnamentManager>
{
    /// <summary>
    /// Copies needed for each successive level. The sum of the first MaxLevel entries is the count
    /// that reaches the cap: 6 for rare ornaments and 15 for normal ones.
    /// </summary>
    public static int[] LevelCountMap = new int[5] { 1, 2, 3, 4, 5 };

    AllOwnedOrnament _ownList;
    List<int> _ornamentIds = new List<int>();
    Dictionary<int, OrnamentData> _ornaments = new Dictionary<int, OrnamentData>();

    List<int> _catIds = new List<int>();
    Dictionary<int, List<int>> _catOrnaments = new Dictionary<int, List<int>>();

    public List<int> ornamentIds
    {
        get { return _ornamentIds; }
    }

    public List<int> catIds
    {
        get { return _catIds; }
    }

    public int MaxLevel(int id)
    {
        return MaxLevelByRare(GetOrnament(id).rare);
    }

    public int MaxLevelByRare(int rare)
    {
        // Any positive rarity caps at level 3; zero or negative caps at 5.
        return rare > 0 ? 3 : 5;
    }

    /// <summary>
    /// Appends to the existing collections and uses Dictionary.Add, so it expects one call per
    /// process and unique ornament IDs. _catIds ends up sorted, while each cat's ornament list
    /// keeps data order.
    /// </summary>
    private void _Init(AllOrnamentData data){
        var all = data.all;
        for (int i = 0; i < all.Length; i++)
        {
            _ornamentIds.Add(all[i].id);
            _ornaments.Add(all[i].id, all[i]);
            if (!_catIds.Contains(all[i].catId))
            {
                _catIds.Add(all[i].catId);
            }
            if (!_catOrnaments.ContainsKey(all[i].catId))
            {
                _catOrnaments.Add(all[i].catId, new List<int>());
            }
            _catOrnaments[all[i].catId].Add(all[i].id);
        }
        _catIds.Sort();

        string saveStr = PlayerPrefsManager.Ornament;
        if (!string.IsNullOrEmpty(saveStr))
        {
            _ownList = JsonUtility.FromJson<AllOwnedOrnament>(saveStr);
        }
        if (_ownList == null)
        {
            _ownList = new AllOwnedOrnament();
            _ownList.all = new List<OwnedOrnament>();
        }
    }

    public IEnumerator LoadFromCache(){
        var isLoading = true;
        SingletonMono<HCDNManager>.Instance.ReadFile<AllOrnamentData>("OrnamentData.json", (isSuccess, data) =>
        {
            if (isSuccess)
            {
                _Init(data);
            } else {
                TextAsset ta = Resources.Load("Table/OrnamentData") as TextAsset;
                // If the resource is also missing, _Init never runs and _ownList stays null, so
                // the ownership calls below need one successful load first.
                if (ta != null)
                {
                    AllOrnamentData ornamentData = JsonUtility.FromJson<AllOrnamentData>(ta.text);
                    _Init(ornamentData);
                }
            }
            isLoading = false;
        }
        );

        while (isLoading)
        {
            yield return null;
        }
    }

    public event System.Action onOrnametUpdated;

    public void RecevieOrnament(int id, int count = 1)
    {
        OwnedOrnament target = GetOwnedOrnament(id);
        if (target != null)
        {
            target.totalCount += count;
        }
        else
        {
            target = new OwnedOrnament();
            target.id = id;
            target.totalCount = count;
            _ownList.all.Add(target);
        }
        // The whole owned list is rewritten on each receipt.
        PlayerPrefsManager.Ornament = JsonUtility.ToJson(_ownList);
        if (onOrnametUpdated != null)
        {
            onOrnametUpdated();
        }

        TrackUtil.CustomEvent("accessories_claim", string.Empty, string.Empty, string.Empty);
    }

    public OrnamentData GetOrnament(int id)
    {
        if (_ornaments.ContainsKey(id))
            return _ornaments[id];
        else
            return default(OrnamentData);
    }

    public List<int> GetCatOrnament(int catId)
    {
        if (_catOrnaments.ContainsKey(catId))
            return _catOrnaments[catId];
        else
            return null;
    }

    public List<int> GetHasOrnamentCats()
    {
        var newList = new List<int>(_catOrnaments.Keys);
        newList.Sort();
        return newList;
    }

    public OwnedOrnament GetOwnedOrnament(int id)
    {
        return _ownList.all.Find(it => it.id == id);
    }

    public bool IsOwned(int id)
    {
        return _ownList.all.Exists(it => it.id == id);
    }

    public bool CanUpgrade(int id)
    {
        OwnedOrnament owned = GetOwnedOrnament(id);
        // An ornament not yet owned counts as upgradable, because its first copy raises it to
        // level 1.
        if (owned == null || owned.GetLevel() < OrnamentManager.Instance.MaxLevel(id))
            return true;

        return false;
    }

    public bool IsCanUpgradeOrnaments()
    {
        // Only ornaments whose catId is at most the player's saved MaxLevel are considered.
        return ornamentIds.Exists(it => GetOrnament(it).catId <= PlayerPrefsManager.MaxLevel && CanUpgrade(it));
    }

    public List<int> GetCanUpgradeOrnaments()
    {
        return ornamentIds.FindAll(it => GetOrnament(it).catId <= PlayerPrefsManager.MaxLevel && CanUpgrade(it));
    }

    public int RandomCanUpgradeOrnament()
    {
        List<int> canUpgradeOrnaments = GetCanUpgradeOrnaments();

        List<int> rare = canUpgradeOrnaments.FindAll(it => GetOrnament(it).rare > 0);
        List<int> normal = canUpgradeOrnaments.FindAll(it => GetOrnament(it).rare == 0);
        if (rare.Count > 0 && normal.Count > 0)
        {
            var randomPar = UnityEngine.Random.Range(0f, 1f);
            // The rare pool is chosen when randomPar is below 2/7, about 29% of draws. The int
            // Range calls exclude their upper bound, so the indexes stay in range.
            if (randomPar * 7 < 2)
            {
                int len = UnityEngine.Random.Range(0, rare.Count);
                return rare[len];
            }
            else
            {
                int len = UnityEngine.Random.Range(0, normal.Count);
                return normal[len];
            }
        }
        else if (canUpgradeOrnaments.Count > 0)
        {
            int len = UnityEngine.Random.Range(0, canUpgradeOrnaments.Count);
            return canUpgradeOrnaments[len];
        }

        // 0 is returned when no ornament is upgradable.
        return 0;
    }

    public int GetRatio(int id)
    {
        OwnedOrnament owned = GetOwnedOrnament(id);
        if (owned != null)
        {
            OrnamentData od = GetOrnament(id);
            return owned.GetLevel() * od.ratio;
        }
        return 0;
    }

    public int GetRatioByCat(int catId)
    {
        List<int> ornaments = GetCatOrnament(catId);
        if (ornaments == null)
            return 0;
        int addValue = 0;
        for (int i = 0; i < ornaments.Count; i++)
        {
            // Ornaments at level 0 add nothing. For example, two ornaments at levels 2 and 1 with
            // ratios 50 and 100 give 2*50 + 1*100 = 200, a 20% rise in CatManager.Earn.
            addValue += GetRatio(ornaments[i]);
        }
        return addValue;
    }
}
