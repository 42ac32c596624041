/*
 * Computes and grants the rewards named by Type: a one-off coin amount scaled by progress, a
 * one-off heart amount taken from the best apartment cat, and a timed coin multiplier. The timed
 * reward stores its start in PlayerPrefsManager.LastFloatingDurationTime and raises
 * onFloatingDurationUpdated. GetDurationCoinMultiply then returns 5 until 60 seconds have passed,
 * and 1 after that.
 */
using System;
using UnityEngine;

public class HFloatingManager : Singleton<HFloatingManager>
{
    public const int DURATION_COIN_MULTIPLY = 5;
    public const int DURATION_COIN_TIME = 60;

    public enum Type
    {
        None,
        DirectCoin,
        DurationCoin,
        DirectHeart,
        DirectHeartFloat,
    }

    public event Action onFloatingDurationUpdated;

    public float CalcDirectMultiplyCoins()
    {
        int level = PlayerPrefsManager.MaxLevel;
        // Tiers by max level: below 26 the earn rate times 2000 (earn 10 gives 20000), and below
        // 32 the earn rate times 2400. From 32 to 49 one hour of earnings is passed through
        // CalcValueUp35. From 50 on, CatManager.Earn(50, 1) times 1.5 for an hour is passed
        // through CalcValueUp35.
        if (level < 26)
        {
            return PlayerPrefsManager.MoneyEarn * 2000;
        }
        else if (level < 32)
        {
            return PlayerPrefsManager.MoneyEarn * 2400;
        }
        else if (level >= 50)
        {
            float value = Singleton<CatManager>.Instance.Earn(50, 1) * 1.5f * 60 * 60;
            return SystemTools.CalcValueUp35(level, value);
        }
        else
        {
            float value = PlayerPrefsManager.MoneyEarn * 60 * 60;
            return SystemTools.CalcValueUp35(level, value);
        }
    }

    public int CalcDirectMultiplyHeart()
    {
        var states = HApartmentManager.Instance.furnituresState;
        int bestCatId = 0;
        // Takes the highest catId among furniture states, so ids 3, 0 and 7 give 7; with no cat
        // placed the reward is 0.
        for (int i = 0; i < states.Count; i++)
        {
            if (states[i].catId > bestCatId)
                bestCatId = states[i].catId;
        }
        if (bestCatId > 0)
        {
            return HApartmentManager.Instance.GetApartmentCatData(bestCatId).floatReward;
        }
        return 0;
    }

    public void ApplyReward(Type type)
    {
        switch (type)
        {
            case Type.DirectCoin:
                GameInfo.Instance.Money += this.CalcDirectMultiplyCoins();
                break;

            case Type.DurationCoin:
                PlayerPrefsManager.LastFloatingDurationTime = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
                if (this.onFloatingDurationUpdated != null)
                {
                    this.onFloatingDurationUpdated();
                }
                break;

            case Type.DirectHeart:
                // DirectHeart differs from DirectHeartFloat only by calling DoDirectHeart first.
                HAdShareStateManager.Instance.DoDirectHeart();
                HApartmentManager.Instance.IncreaseHeart(this.CalcDirectMultiplyHeart());
                break;

            case Type.DirectHeartFloat:
                HApartmentManager.Instance.IncreaseHeart(this.CalcDirectMultiplyHeart());
                break;
        }
    }

    public int GetDurationCoinTimeLeft()
    {
        // The result goes negative once expired: started at 1000 and read at 1045 it gives 15, and
        // at 1070 it gives -10.
        return PlayerPrefsManager.LastFloatingDurationTime + HFloatingManager.DURATION_COIN_TIME - DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
    }

    public int GetDurationCoinMultiply()
    {
        if (this.GetDurationCoinTimeLeft() > 0)
        {
            return DURATION_COIN_MULTIPLY;
        }
        return 1;
    }
}
