using System;

/// <summary>
/// A struct, so an unknown id reads as a blank ornament; ratio is the earn bonus per level in
/// thousandths, pos above 0 draws it behind the cat.
/// </summary>
[Serializable]
public struct OrnamentData
{
    public int id;
    public int catId;
    public string name;
    public string icon;
    public string photo;
    public int rare;
    public int pos;
    public int ratio;
}

[Serializable]
public class AllOrnamentData
{
    public OrnamentData[] all;
}
