/*
 * Loads the guest timing table into a singleton. LoadFromCache first parses the bundled Resources
 * JSON, then asks HCDNManager for a downloaded copy and replaces the table only if that read
 * succeeds, yielding each frame until the callback clears isLoading. GetShopGuestData searches the
 * all array by id and returns null when no row matches.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ShopGuestAvatorManager : Singleton<ShopGuestAvatorManager>
{
	private BFlowerShopGuest_Avators _data;

	private void Init()
	{
		TextAsset fileText = Resources.Load("Table/BFlowerShopGuest_Avator") as TextAsset;
		if (fileText != null)
		{
            _data = JsonUtility.FromJson<BFlowerShopGuest_Avators>(fileText.text);
        }
        else
        {
            //load null
            Weldenex.Debug.Log("<color=#ff0000>No Find File BFlowerShopGuest_Avator!! </color>");
        }
    }

    public IEnumerator LoadFromCache()
    {
        Init();


        //加载热更新数据
        var isLoading = true;
        SingletonMono<HCDNManager>.Instance.ReadFile<BFlowerShopGuest_Avators>("BFlowerShopGuest_Avator.json", (isSuccess, data) =>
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

    public BFlowerShopGuest_Avator GetShopGuestData(int id)
    {
        return System.Array.Find(_data.all,(BFlowerShopGuest_Avator d) => { return d.id == id; });
    }
}
