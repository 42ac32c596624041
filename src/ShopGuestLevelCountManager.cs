/*
 * Loads the per-shop-level guest table the same way: the bundled Resources JSON first, then a
 * downloaded copy from HCDNManager that replaces it only on a successful read, while the coroutine
 * yields each frame until the callback arrives.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ShopGuestLevelCountManager : Singleton<ShopGuestLevelCountManager>
{
	private BFlowerShopGuest_LevelCounts _data;

	private void Init()
	{
		TextAsset fileText = Resources.Load("Table/BFlowerShopGuest_LevelCount") as TextAsset;
		if (fileText != null)
		{
            _data = JsonUtility.FromJson<BFlowerShopGuest_LevelCounts>(fileText.text);
        }
        else
        {
            //load null
            Weldenex.Debug.Log("<color=#ff0000>No Find File BFlowerShopGuest_LevelCount!! </color>");
        }
    }

    public IEnumerator LoadFromCache()
    {
        Init();


        //加载热更新数据
        var isLoading = true;
        SingletonMono<HCDNManager>.Instance.ReadFile<BFlowerShopGuest_LevelCounts>("BFlowerShopGuest_LevelCount.json", (isSuccess, data) =>
        {
            if (isSuccess)
            {
                _data = data;
            }
            isLoading = false;
        });

        while (isLoading)
        {
            yield return null;
        }
    }

    public BFlowerShopGuest_LevelCount GetFlowerStoreGuestDataByLevel(int shopLevel)
    {
        // Needs _data, so LoadFromCache must have run; it returns null when no row has that
        // shopLevel, and the first row wins if a level appears more than once.
        return System.Array.Find(_data.all,(BFlowerShopGuest_LevelCount data)=> { return data.shopLevel == shopLevel; });
	}
}
