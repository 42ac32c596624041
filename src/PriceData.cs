using System;

/// <summary>
/// One level of the upgrade box: the coins to reach it, the videos asked instead of coins when
/// VideoTimes is above 0, and the cat level needed first.
/// </summary>
[Serializable]
public class PriceData
{
    public int Level;
    public float UpgradeBox;
    public float SpawnTime;
    public int VideoTimes;
    public int LimitCatLevel;
}

[Serializable]
public class AllPriceData
{
    public PriceData[] all;
}
