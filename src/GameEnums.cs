/// <summary>
/// Sound effects; MusicManager plays SoundClip[(int)sound - 1], so 0 is no sound.
/// </summary>
public enum SoundName
{
    None,
    Buttons,
    ShopButtons,
    TapBox,
    OpenBox,
    BoxShow,
    NewStand,
    NewCat,
    DragCat1,
    DragCat2,
    DragCat3,
    FuseCat,
    CatEarnMoney,
    Confetti,
    SpinStart,
    SpinStop
}

/// <summary>
/// Music tracks; MusicManager plays BGMClip[(int)bgm - 1], so 0 is no music.
/// </summary>
public enum BGMName
{
    None,
    Stage1,
    Stage2
}

/// <summary>
/// A shop row starts locked (the default) until PopupShop unlocks it.
/// </summary>
public enum ShopElementState
{
    Lock,
    CanBuy,
    MoneyNotEnough
}

public enum enumShopGuestType
{
    Normal,
    AdsHeart,
    ForShow
}

/// <summary>
/// In walking order: ShopGuest shows requirements from GoToIdleArea up to Leaving.
/// </summary>
public enum enumBFlowerShopGuest_GuestAIState
{
    None,
    GoToDoor,
    WaitingInDoor,
    GoToIdleArea,
    WaitingInIdleArea,
    GoToCheckOut,
    CheckOut,
    Leaving
}

public enum enumBFlowerShopGuest_ReqState
{
    WaitingInQuue,
    InBuying
}

public enum enumGuildState
{
    None,
    Unkonw,
    HasNoGuild,
    HasGuild
}

/// <summary>
/// Read as numbers from the cat level table's skill type columns; 0 is no skill.
/// </summary>
public enum CatBringUpSkillType
{
    GainPlantIncrease = 1,
    PlantGoldReduce = 2,
    PlantPriceIncrease = 3,
    ShopCapacityIncrease = 4
}

/// <summary>
/// Names match the column names of the localization table and the saved NowLanguage value.
/// </summary>
public enum Language
{
    EN,
    ES,
    ZH_TW,
    ZH_CH,
    JA,
    KO,
    DE,
    FR,
    IT
}

public enum HSpecialTutorialStep
{
    None,
    Board,
    Book,
    Lottery,
    Apartment,
    Apartment_Tour,
    Apartment_FurnitureAce,
    Apartment_FurnitureAceOK,
    Apartment_Book,
    Plant,
    FlowerPlant,
    FlowerOrnament,
    UnrootFlowerPlant,
    BCat_Show,
    BPlant,
    BPlantBook,
    BPlantGoToPlant,
    BShop,
    BShopGoToShop,
    BShopUpperShelf,
    BShopEquip,
    BShopEquipLevelUp
}

/// <summary>
/// Saved as numbers in the finished-tutorial list, so members are only ever added at the end.
/// </summary>
public enum HSpecialTutorialType
{
    Board,
    Apartment,
    Plant,
    FlowerPlant,
    FlowerOrnament,
    UnrootFlowerPlant,
    Achievement,
    DailyVideo,
    DailySign,
    BCatFeed_1,
    BCatFeed_2,
    BPlant,
    BPlantGoToPlant,
    BShop,
    BShopGoToShop,
    BShopNormalGuest,
    BShopSpecialGuest
}
