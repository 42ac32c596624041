/*
 * Serializable record of per-feature ad, share and reward counters: most features pair an int time
 * with a count, daily video and daily share also keep a rand value and a watched flag, and
 * heartsLottery holds an int array.
 */
using System;
using UnityEngine;

[Serializable]
public class HAdShareState
{
    public int timeGoldBox;
    public int countGoldBox;
    public int timeDailyVideo;
    public int randDailyVideo;
    public bool watchedDailyVideo;
    public int timeDailyShare;
    public int randDailyShare;
    public bool watchedDailyShare;
    public int timeLottery;
    public int countLottery;
    public int[] heartsLottery;
    public int timeDirectHeart;
    public int countDirectHeart;
    public int timeDailyVideoHeartReward;
    public int countDailyVideoHeartReward;
    public int plantLevelDailyVideoHeartReward;
    public int timeBShopConduct;
    public int countBShopConduct;
    public int timeBShopFeed;
    public int countBShopFeed;
    public int countBShopUnlock;
    public int timeBPlantAccMatureAll;
    public int countBPlantAccMatureAll;
    public int countUpgradeBox;
}
