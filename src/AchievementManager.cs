/*
 * Holds achievement rows keyed by ID and serves their localized names, info text, target counts
 * and award amounts. LoadFromCache asks HCDNManager for AchievementData.json and, if that read
 * fails, rebuilds the table from the bundled Table/AchievementData resource through SetTable.
 * Every getter answers only for stage 1 and returns an empty string or 0 for any other stage or
 * unknown ID, so callers get a neutral value rather than an exception. The text getters pass
 * stored localization IDs to LocaliztionManager, so its table must be reachable when they run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager : Singleton<AchievementManager>
{
    /// <summary>
    /// Filled by LoadFromCache; until then it is empty and every getter returns its empty or zero
    /// value.
    /// </summary>
    Dictionary<int, AchievementData> AchievementTable = new Dictionary<int, AchievementData>();

    /// <summary>
    /// Coroutine that finishes only after the ReadFile callback has set isLoading to false,
    /// checking once per frame; it ends at once if the callback already ran inside the ReadFile
    /// call.
    /// </summary>
    public IEnumerator LoadFromCache()
    {
        var isLoading = true;
        SingletonMono<HCDNManager>.Instance.ReadFile<AllAchievementData>("AchievementData.json", (isSuccess, data) =>
        {
            if (isSuccess)
            {
                for (int index = 0; index < data.AchievementData.Length; index++)
                {
                   // Rows are added to the existing table, and Dictionary.Add throws on a repeated
                   // ID, so each ID must occur once in the file and must not already be in the
                   // table.
                   AchievementTable.Add(data.AchievementData[index].ID, data.AchievementData[index]);
                }
            } else {
                // The out parameter swaps in a new dictionary, so anything the table held before
                // is dropped.
                SetTable(1, out AchievementTable);
            }
            isLoading = false;
        }
        );

        while (isLoading)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Stage 1 maps to the unsuffixed resource name and any other stage appends its number, e.g.
    /// stage 2 reads Table/AchievementData2. A missing resource leaves an empty table rather than
    /// failing.
    /// </summary>
    void SetTable(int stage, out Dictionary<int, AchievementData> table)
    {
        string str = stage == 1 ? string.Empty : stage.ToString();
        TextAsset ta = Resources.Load("Table/AchievementData" + str) as TextAsset;
        table = new Dictionary<int, AchievementData>();
        if (ta != null)
        {
            var testdata = JsonUtility.FromJson<AllAchievementData>(ta.text);

            for(int index = 0 ; index < testdata.AchievementData.Length ; index++)
            table.Add(testdata.AchievementData[index].ID, testdata.AchievementData[index]);
        }
    }

    /// <summary>
    /// Pattern shared by all getters below: the stage gate comes first, then the key check, so a
    /// missing ID never reaches the indexer.
    /// </summary>
    public string Name1(int id, int stage)
    {
        if (stage == 1)
        {
             if (!AchievementTable.ContainsKey(id))
                    return string.Empty;

            // Name1 holds a localization ID, not display text; the returned text follows the
            // current game language.
            return Singleton<LocaliztionManager>.Instance.LocaliztionText(AchievementTable[id].Name1);
        }
        else
            return string.Empty;
    }
    public string Name2(int id, int stage)
    {
        if (stage == 1)
        {
                       if (!AchievementTable.ContainsKey(id))
                    return string.Empty;

            return Singleton<LocaliztionManager>.Instance.LocaliztionText(AchievementTable[id].Name2);
        }
        else
            return string.Empty;
    }
    public string Name3(int id, int stage)
    {
        if (stage == 1)
        {
                    if (!AchievementTable.ContainsKey(id))
                    return string.Empty;

            return Singleton<LocaliztionManager>.Instance.LocaliztionText(AchievementTable[id].Name3);
        }
        else
            return string.Empty;
    }
    public string Name4(int id, int stage)
    {
        if (stage == 1)
        {
                       if (!AchievementTable.ContainsKey(id))
                    return string.Empty;

            return Singleton<LocaliztionManager>.Instance.LocaliztionText(AchievementTable[id].Name4);
        }
        else
            return string.Empty;
    }
    public string Info(int id, int stage)
    {
        if (stage == 1)
        {
                       if (!AchievementTable.ContainsKey(id))
                    return string.Empty;

            return Singleton<LocaliztionManager>.Instance.LocaliztionText(AchievementTable[id].Info);
        }
        else
            return string.Empty;
    }
    /// <summary>
    /// The Times and Award getters return the raw stored integers, with no localization.
    /// </summary>
    public int Times1(int id, int stage)
    {
        if (stage == 1)
        {
                       if (!AchievementTable.ContainsKey(id))
                    return 0;

            return AchievementTable[id].Times1;
        }
        else
            return 0;
    }
    public int Times2(int id, int stage)
    {
        if (stage == 1)
        {
                       if (!AchievementTable.ContainsKey(id))
                    return 0;

            return AchievementTable[id].Times2;
        }
        else
            return 0;
    }
    public int Times3(int id, int stage)
    {
        if (stage == 1)
        {
                       if (!AchievementTable.ContainsKey(id))
                    return 0;

            return AchievementTable[id].Times3;
        }
        else
            return 0;
    }
    public int Times4(int id, int stage)
    {
        if (stage == 1)
        {
                       if (!AchievementTable.ContainsKey(id))
                    return 0;

            return AchievementTable[id].Times4;
        }
        else
            return 0;
    }
    public int Award1(int id, int stage)
    {
        if (stage == 1)
        {
                       if (!AchievementTable.ContainsKey(id))
                    return 0;

            return AchievementTable[id].Award1;
        }
        else
            return 0;
    }
    public int Award2(int id, int stage)
    {
        if (stage == 1)
        {
                       if (!AchievementTable.ContainsKey(id))
                    return 0;

            return AchievementTable[id].Award2;
        }
        else
            return 0;
    }
    public int Award3(int id, int stage)
    {
        if (stage == 1)
        {
                       if (!AchievementTable.ContainsKey(id))
                    return 0;

            return AchievementTable[id].Award3;
        }
        else
            return 0;
    }
    public int Award4(int id, int stage)
    {
        if (stage == 1)
        {
                       if (!AchievementTable.ContainsKey(id))
                    return 0;

            return AchievementTable[id].Award4;
        }
        else
            return 0;
    }
}
