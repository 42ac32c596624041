using System;

/// <summary>
/// One cat of the merge chain; Name is an id of the localization table, Earn is coins per second.
/// </summary>
[Serializable]
public class CatData
{
    public int ID;
    public uint Name;
    public float Earn;
    public float Cost;
}

[Serializable]
public class AllCatData
{
    public CatData[] CatData;
}
