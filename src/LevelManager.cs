/*
 * Loads level rows keyed by level number from HCDNManager's LevelData.json, falling back to the
 * bundled Table/LevelData resource, and answers required experience and level count for stage 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : Singleton<LevelManager>
{
    Dictionary<int, LevelData> LevelTable = new Dictionary<int, LevelData>();

    public IEnumerator LoadFromCache()
    {
        var isLoading = true;
        SingletonMono<HCDNManager>.Instance.ReadFile<AllLevelData>("LevelData.json", (isSuccess, data) =>
        {
            if (isSuccess)
            {
                for (int index = 0; index < data.LevelData.Length; index++)
                {
                    // Add throws on a repeated level, so each level must appear once and the table
                    // must be empty beforehand.
                    LevelTable.Add(data.LevelData[index].Level, data.LevelData[index]);
                }
            } else {
                SetTable(1, out LevelTable);
            }
            isLoading = false;
        }
        );

        while (isLoading)
        {
            yield return null;
        }
    }

    void SetTable(int stage, out Dictionary<int, LevelData> table)
    {
        string str = stage == 1 ? string.Empty : stage.ToString();
        TextAsset ta = Resources.Load("Table/LevelData" + str) as TextAsset;
        table = new Dictionary<int, LevelData>();
        if (ta != null)
        {
            var testdata = JsonUtility.FromJson<AllLevelData>(ta.text);

            for(int index = 0 ; index < testdata.LevelData.Length ; index++)
            table.Add(testdata.LevelData[index].Level, testdata.LevelData[index]);
        }
    }

    public int Exp(int level, int stage)
    {
        if (stage == 1)
        {
            // The requirement is read from the next level's row: Exp(3, 1) returns the Exp stored
            // for level 4, and the last level returns 0.
            if (!LevelTable.ContainsKey(level + 1))
                return 0;
            else
                return LevelTable[level + 1].Exp;
        }
        else
            return 0;
    }
    public int MaxLevel(int stage)
    {
        if (stage == 1)
        {
            // The number of rows, which equals the top level only when levels are numbered from 1
            // without gaps.
            return LevelTable.Count;
        }
        else return 0;
    }
}
