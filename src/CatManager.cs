/*
 * Keeps cat rows keyed by ID, loaded from HCDNManager's CatData.json or, when that read fails,
 * from the bundled Table/CatData resource, and answers name, earning, cost and highest index for
 * stage 1 only. Earn folds in the ornament bonus from OrnamentManager, so ornament data should be
 * loaded before earnings are read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CatManager : Singleton<CatManager>
{
    Dictionary<int, CatData> CatTable = new Dictionary<int, CatData>();

    public IEnumerator LoadFromCache()
    {
        var isLoading = true;
        SingletonMono<HCDNManager>.Instance.ReadFile<AllCatData>("CatData.json", (isSuccess, data) =>
        {
            if (isSuccess)
            {
                // A fresh dictionary on each successful load means a repeated load replaces rows
                // instead of colliding with them; IDs must still be unique within one file.
                CatTable = new Dictionary<int, CatData>();
                for (int index = 0; index < data.CatData.Length; index++)
                {
                    CatTable.Add(data.CatData[index].ID, data.CatData[index]);
                }
            } else {
                SetTable(1, out CatTable);
            }
            isLoading = false;
        }
        );

        while (isLoading)
        {
            yield return null;
        }
    }

    void SetTable(int stage, out Dictionary<int, CatData> table)
    {
        string str = stage == 1 ? string.Empty : stage.ToString();
        TextAsset ta = Resources.Load("Table/CatData" + str) as TextAsset;
        table = new Dictionary<int, CatData>();
        if (ta != null)
        {
            var testdata = JsonUtility.FromJson<AllCatData>(ta.text);

            for(int index = 0 ; index < testdata.CatData.Length ; index++)
            table.Add(testdata.CatData[index].ID, testdata.CatData[index]);
        }
    }

    public string Name(int id, int stage)
    {
        if (stage == 1)
        {
            if (!CatTable.ContainsKey(id))
                    return string.Empty;

            return Singleton<LocaliztionManager>.Instance.LocaliztionText(CatTable[id].Name);
        }
        else
            return string.Empty;
    }
    public float Earn(int id, int stage)
    {
        if (stage == 1)
        {
            if (!CatTable.ContainsKey(id))
                return 0;

            float catEarn = CatTable[id].Earn;
            // The ornament ratio is in thousandths: an Earn of 50 with a ratio of 200 gives 50 *
            // 1200 / 1000 = 60. Because catEarn is a float, the fraction is kept.
            catEarn = catEarn * (1000 + OrnamentManager.Instance.GetRatioByCat(id)) /1000;

            return catEarn;
        }
        else
            return 0;
    }
    public float Cost(int id, int stage)
    {
        if (stage == 1)
        {
            if (!CatTable.ContainsKey(id))
                return 0;
            return CatTable[id].Cost;
        }
        else
            return 0;
    }

    public int Max(int stage)
    {
        if (stage == 1)
        {
            // Count minus one, so a table of 10 cats gives 9 and an empty table gives -1.
            return CatTable.Count - 1;
        }
        else return 0;
    }
}
