/*
 * Persisted per-cat state, serialized by the manager as one JSON string. A fresh entry has no work
 * place and is not bought.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class CatBringUpSavedData
{
    public List<CatBringUpSavedData_SingleCat> CatsData;
}

[Serializable]
public class CatBringUpSavedData_SingleCat
{
    public int id = 0;
    public int orderId = 0;
    public bool IsBuyed;
    public HCatSceneManager.BusinessSceneType InScene;
    public int workPlace = -1;
    public int GrowUpPercent;
    public int Level;
    public float levelExp;
    public int norSpeedCount;
    /// <summary>
    /// Holds seconds at midnight of the day of the last use.
    /// </summary>
    public float norSpeedTime;
    public int adSpeedCount;
    public float adSpeedTime;
    public int adLevelCount;
    public float adLevelTime;
    
    public int fondleHeartTime;
}
