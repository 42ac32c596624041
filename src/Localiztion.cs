using System;

/// <summary>
/// One text of the localization table in each language column.
/// </summary>
[Serializable]
public class Localiztion
{
    public uint ID;
    public string DE;
    public string EN;
    public string ES;
    public string FR;
    public string IT;
    public string JA;
    public string KO;
    public string ZH_CH;
    public string ZH_TW;
}

[Serializable]
public class AllLocaliztion
{
    public Localiztion[] LocaliztionData;
}
