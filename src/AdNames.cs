/// <summary>
/// Video placements whose finish GameSystem checks, by the AD_BLOCKID_INDEX they are shown with.
/// </summary>
public static class AdSpace
{
    public const int DoubleMoney = AD_BLOCKID_INDEX.DoubleCoin;
    public const int VideoCombine = AD_BLOCKID_INDEX.AutoCombine;
    public const int UpgradeFree = AD_BLOCKID_INDEX.ShopBox;
    public const int VideoSpawnCat = AD_BLOCKID_INDEX.Accelerate;
    public const int VideoDraw = AD_BLOCKID_INDEX.Lottery;
}

/// <summary>
/// HotUnlock takes an AD_BLOCKID_INDEX value, while Book is the literal 1 and is not taken from
/// that index.
/// </summary>
public static class AdSceneEnum
{
    public const int HotUnlock = AD_BLOCKID_INDEX.TravelUnlock;
    public const int Book = 1;
}

public static class AdPosition
{
    public const int vCity_1 = AD_BLOCKID_INDEX.Travel;
}

/// <summary>
/// The enum's only member carries the DlogID value, so casting TravelFast to int yields
/// AD_BLOCKID_INDEX.DlogID.Travel.
/// </summary>
public enum AdSource
{
    TravelFast = AD_BLOCKID_INDEX.DlogID.Travel
}

public static class RewardLogSceneEnum
{
    /// <summary>
    /// Takes its value from the DlogID ids, not from the block indexes used above.
    /// </summary>
    public const int CatSceneUnlock = AD_BLOCKID_INDEX.DlogID.ApartmentSceneUnlock;
}
