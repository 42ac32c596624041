/*
 * Loads upgrade-box price rows keyed by level and answers per-level lookups from them.
 * LoadFromCache is a coroutine: it asks HCDNManager to read a JSON file, then yields each frame
 * until the callback fires. If that read fails, it rebuilds the table from the bundled Resources
 * asset through SetTable. The getters only read PurchasePirceDic, so they return 0 until loading
 * has filled it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class LDPurchaseDataManager : Singleton<LDPurchaseDataManager>
{
    Dictionary<int, PriceData> PurchasePirceDic = new Dictionary<int, PriceData>();

    public IEnumerator LoadFromCache()
    {
        bool isLoading = true;
        SingletonMono<HCDNManager>.Instance.ReadFile<AllPriceData>("UpgradeBoxData.json", delegate (bool isSuccess, AllPriceData data)
        {
            if (isSuccess)
            {
                for (int i = 0; i < data.all.Length; i++)
                {
                    // Dictionary.Add throws on a repeated key, so each row in the file needs a
                    // distinct Level.
                    PurchasePirceDic.Add(data.all[i].Level, data.all[i]);
                }
            }
            else
            {
                // The out parameter replaces the whole dictionary, so a failed read leaves only
                // the bundled stage-1 rows.
                SetTable(1, out PurchasePirceDic);
            }
            isLoading = false;
        });
        // Keeps the coroutine alive until the callback clears the flag, so a caller yielding on it
        // resumes only once the table is filled.
        while (isLoading)
        {
            yield return null;
        }
    }
    void SetTable(int stage, out Dictionary<int, PriceData> table)
    {
        // Stage 1 maps to the unsuffixed asset "Table/UpgradeBoxData"; stage 3 would load
        // "Table/UpgradeBoxData3".
        string st = stage == 1 ? string.Empty : stage.ToString();
        TextAsset text = Resources.Load("Table/UpgradeBoxData" + st) as TextAsset;

        table = new Dictionary<int, PriceData>();
        // A missing asset leaves the table empty rather than null, so later ContainsKey calls
        // still work.
        if (text != null)
        {
            AllPriceData priceData = JsonUtility.FromJson<AllPriceData>(text.text);
            for (int i = 0; i < priceData.all.Length; i++)
            {
                table.Add(priceData.all[i].Level, priceData.all[i]);
            }
        }
        Weldenex.Debug.Log("++++" + table);
    }

    ///打开Upgrade BOX需要的金币
    public float UpgradeBox(int level, int stage)
    {
        // Only stage-1 data is held, so any other stage yields 0, as does an unknown level.
        if (stage == 1 )
        {
            if (!PurchasePirceDic.ContainsKey(level))
            {
                return 0;
            }
            return PurchasePirceDic[level].UpgradeBox;
        }
        else
        {
            return 0;
        }
    }

    ///打开SPAWN CAT需要的金币
    public float SpawnTime(int level, int stage)
    {
        if (stage == 1)
        {
            if (!PurchasePirceDic.ContainsKey(level))
            {
                return 0;
            }
            return PurchasePirceDic[level].SpawnTime;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// 获取本级免广告所需的视频次数
    /// </summary>
    public int GetVideoTimes(int level)
    {
        if (PurchasePirceDic.ContainsKey(level))
        {
            return PurchasePirceDic[level].VideoTimes;
        }

        return 0;
    }
    
    public int GetLimitCatLevel(int level)
    {
        if (PurchasePirceDic.ContainsKey(level))
        {
            return PurchasePirceDic[level].LimitCatLevel;
        }

        return 0;
    }

    public int GetLength()
    {
        return PurchasePirceDic.Count;
    }
}
