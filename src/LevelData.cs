using System;

/// <summary>
/// Exp is what it takes to rise from the level before to this Level.
/// </summary>
[Serializable]
public class LevelData
{
    public int Level;
    public int Exp;
}

[Serializable]
public class AllLevelData
{
    public LevelData[] LevelData;
}
