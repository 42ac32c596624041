/*
 * Defines level rows for cat upgrades (costs, daily feed counts, two skill slots, heart
 * production) and a singleton that loads level data. LoadFromCache first loads the bundled
 * resource table synchronously through Init. It then asks HCDNManager for the cached JSON and
 * yields each frame until the read callback runs, replacing the data only on success.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

[Serializable]
public class CatBringLevelUpData
{
    public int id;
    public int level;
    public float needCount;
    public int consumeLoves;
    public float AdFeedCount;
    public float dailyADCcount;
    public CatBringUpSkillType gardenSkillType;
    public string gardenSkillName;
    public string gardenSkillDecs;
    public int gardenSkillParam;
    public CatBringUpSkillType floristSkillType;
    public string floristSkillName;
    public string floristSkillDecs;
    public int floristSkillParam;
    /// <summary>
    /// The heart fields are read by CatBringUpSceneCatItem as the amount granted per fondle.
    /// </summary>
    public int produceHeartInterval;
    public int produceHeartCount;
}

[Serializable]
public class CatBringLevelUpDatas
{
    public CatBringLevelUpData[] all;
}

public class CatBringUpSkillManager : Singleton<CatBringUpSkillManager>
{

    private CatBringLevelUpData _data;

    void Init()
    {
        TextAsset txt = Resources.Load("Table/CatBringUpSkillData") as TextAsset;
        if (txt != null)
        {
            // Bundled copy is read first, so a failed cache read in LoadFromCache still leaves
            // this data in place.
            _data = JsonUtility.FromJson<CatBringLevelUpData>(txt.text);
        }
        else
        {
            Weldenex.Debug.Log("<color=#ff0000>No Find File CatBringUpSkillData!! </color>");
        }
    }

    public IEnumerator LoadFromCache()
	{
        Init();

        bool isLoading = true;
        SingletonMono<HCDNManager>.Instance.ReadFile<CatBringLevelUpData>("CatBringUpSkillData.json", (bool isSuccess, CatBringLevelUpData data) =>
        {
			if (isSuccess)
			{
				_data = data;
			}
            // Cleared on both success and failure; the wait loop below ends only once this
            // callback has run.
            isLoading = false;
		});
		while (isLoading)
		{
			yield return null;
		}
	}

}
