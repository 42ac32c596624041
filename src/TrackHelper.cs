/*
 * Builds one comma-separated string of the player's state for tracking and returns an empty string
 * until the player data has loaded. The fields, in order, are level, money, max level, min level,
 * the sum of BuyTimes, hearts, furniture ids, unlocked travel ids and Halloween progress. The two
 * list fields join their items with dots.
 */
using UnityEngine;
using Game.UI.Utility;
using UnityEngine.UI;

public class TrackHelper
{
    public static string BuildNormalExt()
    {
        if (!Singleton<PlayerPrefsExt>.Instance.isDataLoaded) {
            return string.Empty;
        }

        int sumCatLevel = 0;
        // All BuyTimes entries are summed into a single number.
        var sumLevels = PlayerPrefsManager.BuyTimes;
        for(int i = 0; i < sumLevels.Count; i++)
        {
            sumCatLevel += sumLevels[i];
        }

        var ext = PlayerPrefsManager.Level + "," +  //用户当前猫咪最高等级
                    SystemTools.ToUnitString(PlayerPrefsManager.Money) + "," +
                    PlayerPrefsManager.MaxLevel + "," + //用户历史最高猫咪等级
                    PlayerPrefsManager.MinLevel + "," + //当前猫咪等级下限
                    sumCatLevel + "," +  //玩家总共获得猫咪的次数
                    Singleton<HApartmentManager>.Instance.heart + ","; //目前心数量
        
        var curFurnitures = Singleton<HApartmentManager>.Instance.furnituresState;
        // For example, furniture ids 3 and 7 give "3.7". An empty list leaves an empty field
        // between two commas.
        for (int i = 0; i < curFurnitures.Count; i++) {
            ext += curFurnitures[i].id.ToString();
            if (i < curFurnitures.Count - 1) {
                ext += ".";
            }
        }
        ext += ",";

        var unlockTravel = Singleton<HTravelManager>.Instance.states.unlockTravels;
        for(int i = 0; i < unlockTravel.Count; i++)
        {
            ext += unlockTravel[i].ToString();
            if(i < unlockTravel.Count - 1)
            {
                ext += ".";
            }
        }

        ext += ",";
        // This is the last field, so no comma follows it.
        ext += PlayerPrefsManager.HalloweenCatProgress;

        return ext;
    }
}
