/*
 * Defines two numbering schemes for ad placements and converts from one to the other. The outer
 * constants number placements densely from 0 to 17, and the nested DlogID class holds a separate
 * set of logging codes. ConvertToDlogParam translates an outer code into a DlogID code, and the
 * two schemes share names but not values: Accelerate is 4 outside but 2 in DlogID. Most DlogID
 * codes from 18 upward have no outer counterpart, so the converter can never produce them.
 */
using UnityEngine;
using UnityEngine.UI;

public class AD_BLOCKID_INDEX
{
    /// <summary>
    /// Each of these 0–17 values is a case label in ConvertToDlogParam, so a new constant also
    /// needs a case there, or it will convert to 0.
    /// </summary>
    public const int DoubleCoinOffline = 0;
    public const int DoubleCoin = 1;
    public const int GiftBox = 2;
    public const int AdvanceBox = 3;
    public const int Accelerate = 4;
    public const int CoinDiscount = 5;
    public const int ShopBox = 6;
    public const int Lottery = 7;
    public const int FloatingReward = 8;
    public const int SummerBackground = 9;
    public const int AutoCombine = 10;
    public const int DoubleTaskReward = 11;
    public const int DoubleAchievementReward = 12;
    public const int Travel = 13;
    public const int TravelUnlock = 14;
    public const int GoldBox = 15;
    public const int DoubleLottery = 16;
    public const int RedBag = 17;

    /// <summary>
    /// Looks the index up in a switch and returns the matching DlogID code. For example, ShopBox
    /// (6) gives 13 and Travel (13) gives 17. Any index that matches no case, such as a negative
    /// number or anything from 18 up, falls through to default and returns 0, a value no DlogID
    /// constant uses.
    /// </summary>
    public static int ConvertToDlogParam(int index)
    {
        int param = 0;
        switch(index)
        {
            case AD_BLOCKID_INDEX.DoubleCoinOffline:
                param = AD_BLOCKID_INDEX.DlogID.DoubleCoinOffline;
                break;
            case AD_BLOCKID_INDEX.Accelerate:
                param = AD_BLOCKID_INDEX.DlogID.Accelerate;
                break;
            case AD_BLOCKID_INDEX.DoubleCoin:
                param = AD_BLOCKID_INDEX.DlogID.DoubleCoin;
                break;
            case AD_BLOCKID_INDEX.GiftBox:
                param = AD_BLOCKID_INDEX.DlogID.GiftBox;
                break;
            case AD_BLOCKID_INDEX.CoinDiscount:
                param = AD_BLOCKID_INDEX.DlogID.CoinDiscount;
                break;
            case AD_BLOCKID_INDEX.ShopBox:
                param = AD_BLOCKID_INDEX.DlogID.ShopBox;
                break;
            case AD_BLOCKID_INDEX.Lottery:
                param = AD_BLOCKID_INDEX.DlogID.Lottery;
                break;
            case AD_BLOCKID_INDEX.FloatingReward:
                param = AD_BLOCKID_INDEX.DlogID.FloatingReward;
                break;
            case AD_BLOCKID_INDEX.AdvanceBox:
                param = AD_BLOCKID_INDEX.DlogID.AdvanceBox;
                break;
            case AD_BLOCKID_INDEX.DoubleAchievementReward:
                param = AD_BLOCKID_INDEX.DlogID.DoubleAchievementReward;
                break;
            case AD_BLOCKID_INDEX.DoubleTaskReward:
                param = AD_BLOCKID_INDEX.DlogID.DoubleTaskReward;
                break;
            case AD_BLOCKID_INDEX.AutoCombine:
                param = AD_BLOCKID_INDEX.DlogID.AutoCombine;
                break;
            case AD_BLOCKID_INDEX.SummerBackground:
                param = AD_BLOCKID_INDEX.DlogID.SummerBackground;
                break;
            case AD_BLOCKID_INDEX.Travel:
                param = AD_BLOCKID_INDEX.DlogID.Travel;
                break;
            case AD_BLOCKID_INDEX.GoldBox:
                param = AD_BLOCKID_INDEX.DlogID.GoldBox;
                break;
            case AD_BLOCKID_INDEX.TravelUnlock:
                param = AD_BLOCKID_INDEX.DlogID.TravelUnlock;
                break;
            case AD_BLOCKID_INDEX.DoubleLottery:
                param = AD_BLOCKID_INDEX.DlogID.DoubleLottery;
                break;
            // The mapping is by meaning rather than by name, because DlogID has no RedBag and this
            // placement is logged as ScoreRedBag (37).
            case AD_BLOCKID_INDEX.RedBag:
                param = AD_BLOCKID_INDEX.DlogID.ScoreRedBag;
                break;
            // Leaves param at its initial 0, which marks an unmapped index.
            default:
                break;
        }
        return param;
    }

	/// <summary>
	/// DLog 埋点定义
	/// </summary>
	public class DlogID
	{
		/// <summary>
		/// 离线双倍按钮
		/// </summary>
		public const int DoubleCoinOffline = 1;
		/// <summary>
		/// 加速达成
		/// </summary>
		public const int Accelerate = 2;
		/// <summary>
		/// 双倍按钮
		/// </summary>
		public const int DoubleCoin = 3;
		/// <summary>
		/// 礼包
		/// </summary>
		public const int GiftBox = 4;
		/// <summary>
		/// 半价按钮
		/// </summary>
		public const int CoinDiscount = 5;
		/// <summary>
		/// 抽奖
		/// </summary>
		public const int Lottery = 6;
		/// <summary>
		/// 成就领取双倍
		/// </summary>
		public const int DoubleAchievementReward = 7;
		/// <summary>
		/// 日常奖励双倍
		/// </summary>
		public const int DoubleTaskReward = 8;
        /// <summary>
        /// 更换夏日场景
        /// </summary>
        public const int SummerBackground = 9;
        /// <summary>
        /// 浮动奖励
        /// </summary>
        public const int FloatingReward = 10;
        /// <summary>
        /// 自动合并
        /// </summary>
        public const int AutoCombine = 11;

        /// <summary>
        /// The values keep counting up by one, so every DlogID code stays distinct; a new one
        /// should take the next free number, which is 40.
        /// </summary>
        public const int AdvanceBox = 12;
        public const int ShopBox = 13;
        public const int TravelUnlock = 14;
        public const int GoldBox = 15;
        public const int DoubleLottery = 16;
        public const int Travel = 17;
        /// <summary>
        /// Of the codes from here onward, only ScoreRedBag is ever returned by ConvertToDlogParam.
        /// </summary>
        public const int DailyVideo = 18;
        public const int HeartReward = 19;
        public const int DirectHeartFloat = 20;

        public const int GiftBox_Shop = 21;
        public const int GiftBox_Ornament = 22;

        public const int ApartmentSceneUnlock = 23;

        public const int FlowerPlantSeed = 24;
        public const int FlowerPlantAccMature = 25;
        public const int PlantAccMature = 26;
        public const int TryBackground = 27;

        public const int Pumkin = 28;

        public const int DailyVideoHeartReward = 29;

        public const int FeedCat = 30;

        public const int BShopConduct = 31;

        public const int ShopGuestAdsHeart = 32;

        public const int UpgradeCat = 33;
        public const int BShopUnlock = 34;
        public const int BBedUnlock = 35;
        public const int BPlantAccMatureAll = 36;
        /// <summary>
        /// ScoreRedBag is the target for the outer RedBag; ScoreRedBagYu has no mapping.
        /// </summary>
        public const int ScoreRedBag = 37;
        public const int ScoreRedBagYu = 38;
        public const int GetNewCat = 39;
    }
}
