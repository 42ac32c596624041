using System;

/// <summary>
/// One counter with four reward tiers; names and Info are localization ids, Award1 to Award4 are
/// ornament ids.
/// </summary>
[Serializable]
public class AchievementData
{
    public int ID;
    public uint Name1;
    public uint Name2;
    public uint Name3;
    public uint Name4;
    public uint Info;
    public int Times1;
    public int Times2;
    public int Times3;
    public int Times4;
    public int Award1;
    public int Award2;
    public int Award3;
    public int Award4;
}

[Serializable]
public class AllAchievementData
{
    public AchievementData[] AchievementData;
}
