/*
 * Holds floor layout data for the map and answers per-building queries by id. LoadFromCache reads
 * the table through HCDNManager and falls back to a bundled resource. _Init then indexes entries
 * by ID and precomputes each building's world position into a 10x10 grid. The screen's
 * height/width ratio picks the field set for every query: below 2 the plain fields, otherwise the
 * fields ending in X. Unknown ids return 0, false or a zero vector instead of an error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlaceManager : Singleton<PlaceManager>
{
    /// <summary> 所有樓層資料 </summary>
    private AllPlaceData AllPlaceData;
    /// <summary> 螢幕顯示比例 </summary>
    private float Proportion;
    /// <summary> X-Y 軸座標 </summary>
    private Vector2[,] Vector2Array = new Vector2[10, 10];
    /// <summary> 所有樓層字典 </summary>
    private Dictionary<string, PlaceData> PlaceDataTable = new Dictionary<string, PlaceData>();

    /// <summary>
    /// 初始化地圖資料
    /// </summary>
    void _Init()
    {
        //座標顯示計算
        Proportion = (float)System.Math.Round((float)Screen.height / (float)Screen.width, 2);
        // Proportion is rounded to two places: 1080x1920 gives 1.78 and uses the plain fields,
        // while 1080x2340 gives 2.17 and uses the X fields.
        for (int i = 0; i < AllPlaceData.PlaceData.Length; i++)
        {
            // Add throws on a repeated ID. Each entry is added before its position is computed,
            // and AddHeight only sees entries already added, so a building counts its supports
            // only if they appear earlier in the array.
            PlaceDataTable.Add(AllPlaceData.PlaceData[i].ID, AllPlaceData.PlaceData[i]);

            if (Proportion < 2)
            {
                // x = -7.26 + SetX * 3.58 and y = 0.84 + the stacked height of supports; SetX 2
                // with nothing underneath gives (-0.10, 0.84). SetX and SetY must lie in 0..9 to
                // fit the array.
                Vector2Array[AllPlaceData.PlaceData[i].SetX, AllPlaceData.PlaceData[i].SetY] = Vector2.right * -7.26f + Vector2.right * (float)AllPlaceData.PlaceData[i].SetX * 3.58f + Vector2.up * 0.84f + Vector2.up * AddHeight(AllPlaceData.PlaceData[i].UnderID);
            }
            else
            {
                Vector2Array[AllPlaceData.PlaceData[i].SetXX, AllPlaceData.PlaceData[i].SetYX] = Vector2.right * -7.26f + Vector2.right * (float)AllPlaceData.PlaceData[i].SetXX * 3.58f + Vector2.up * 0.84f + Vector2.up * AddHeight(AllPlaceData.PlaceData[i].UnderIDX);
            }
        }
    }
    /// <summary>
    /// 加載快取檔案
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadFromCache()
    {
        bool isLoading = true;
        // The callback may fire later; the loop below keeps the coroutine waiting until it has
        // run.
        SingletonMono<HCDNManager>.Instance.ReadFile<AllPlaceData>("PlaceData.json", (isSuccess, data) =>
        {
            if (isSuccess)
            {
                AllPlaceData = data;
                _Init();
            }
            else
            {
                // load from resource
                var txtAsset = Resources.Load("Table/PlaceData") as TextAsset;
                if (txtAsset != null)
                {
                    AllPlaceData = JsonUtility.FromJson<AllPlaceData>(txtAsset.text);
                    _Init();
                }
            }

            isLoading = false;
        });

        while (isLoading)
            yield return null;
    }
    /// <summary>
    /// 加總樓層高度
    /// </summary>
    /// <param name="underID"></param>
    /// <returns></returns>
    float AddHeight(string underID)
    {
        //最底層，回傳 0
        if (underID == "None")
            return 0;

        //數值不符，回傳 0
        if (!PlaceDataTable.ContainsKey(underID))
            return 0;

        // Walks down the chain of under-links, adding a fixed height for each support according to
        // its type; the building's own type is not counted. For example, a building on a type 2
        // entry that rests on a type 0 entry with UnderID None gets 3.55 + 0.71 = 4.26.
        switch (Proportion < 2 ? PlaceDataTable[underID].Type : PlaceDataTable[underID].TypeX)
        {
            //一層線樓
            case 0:
            case 1:
                return 0.71f + AddHeight(Proportion < 2 ? PlaceDataTable[underID].UnderID : PlaceDataTable[underID].UnderIDX);

            //三層線樓
            case 2:
            case 3:
            case 4:
                return 3.55f + AddHeight(Proportion < 2 ? PlaceDataTable[underID].UnderID : PlaceDataTable[underID].UnderIDX);

            //五層線樓
            case 5:
            case 6:
                return 6.74f + AddHeight(Proportion < 2 ? PlaceDataTable[underID].UnderID : PlaceDataTable[underID].UnderIDX);

            //骨頭堆疊
            case 7:
            case 8:
                return 0.36f + AddHeight(Proportion < 2 ? PlaceDataTable[underID].UnderID : PlaceDataTable[underID].UnderIDX);
        }

        return 0;
    }

    /// <summary>
    /// 建築類型
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int Type(string id)
    {
        //數值不符，回傳 0
        if (!PlaceDataTable.ContainsKey(id))
            return 0;

        // Unknown ids also return 0, which is a valid type, so callers cannot tell the two apart
        // by this value.
        return Proportion < 2 ? PlaceDataTable[id].Type : PlaceDataTable[id].TypeX;
    }
    /// <summary>
    /// 建築座標
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Vector2 SetPosition(string id)
    {
        //數值不符，回傳 0
        if (!PlaceDataTable.ContainsKey(id))
            return Vector2.zero;

        // Reads the grid cell filled in _Init, so the result is the position precomputed there.
        return Vector2Array[Proportion < 2 ? PlaceDataTable[id].SetX : PlaceDataTable[id].SetXX, Proportion < 2 ? PlaceDataTable[id].SetY : PlaceDataTable[id].SetYX];
    }
    /// <summary>
    /// 建築寬度
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public float BoardWidth(string id)
    {
        //數值不符，回傳 0
        if (!PlaceDataTable.ContainsKey(id))
            return 0;

        return Proportion < 2 ? PlaceDataTable[id].BoardWidth : PlaceDataTable[id].BoardWidthX;
    }
    /// <summary>
    /// 相機大小
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public float CameraSize(string id)
    {
        //數值不符，回傳 0
        if (!PlaceDataTable.ContainsKey(id))
            return 0;

        return Proportion < 2 ? PlaceDataTable[id].CameraSize : PlaceDataTable[id].CameraSizeX;
    }
    /// <summary>
    /// 地圖移動座標
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Vector3 MoveTarget(string id)
    {
        //數值不符，回傳 0
        if (!PlaceDataTable.ContainsKey(id))
            return Vector2.zero;

        // The Vector2 converts to a Vector3 with z set to 0.
        return Vector2.right * (Proportion < 2 ? PlaceDataTable[id].MovePosX : PlaceDataTable[id].MovePosXX) + Vector2.up * (Proportion < 2 ? PlaceDataTable[id].MovePosY : PlaceDataTable[id].MovePosYX);
    }

    /// <summary>
    /// 啟用藍線球
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool ActiveBallBlue(string id)
    {
        //數值不符，回傳 false
        if (!PlaceDataTable.ContainsKey(id))
            return false;

        // The Active flags read the same field regardless of screen ratio.
        return PlaceDataTable[id].ActiveBallBlue;
    }
    /// <summary>
    /// 啟用黃線球
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool ActiveBallYellow(string id)
    {
        //數值不符，回傳 false
        if (!PlaceDataTable.ContainsKey(id))
            return false;

        return PlaceDataTable[id].ActiveBallYellow;
    }
    /// <summary>
    /// 啟用鈴鐺
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool ActiveBell(string id)
    {
        //數值不符，回傳 false
        if (!PlaceDataTable.ContainsKey(id))
            return false;

        return PlaceDataTable[id].ActiveBell;
    }
    /// <summary>
    /// 啟用左樓梯
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool ActiveStairL(string id)
    {
        //數值不符，回傳 false
        if (!PlaceDataTable.ContainsKey(id))
            return false;

        return PlaceDataTable[id].ActiveStairL;
    }
    /// <summary>
    /// 啟用右樓梯
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool ActiveStairR(string id)
    {
        //數值不符，回傳 false
        if (!PlaceDataTable.ContainsKey(id))
            return false;

        return PlaceDataTable[id].ActiveStairR;
    }
    /// <summary>
    /// 啟用綠色毛線
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool ActiveWoolGreen(string id)
    {
        //數值不符，回傳 false
        if (!PlaceDataTable.ContainsKey(id))
            return false;

        return PlaceDataTable[id].ActiveWoolGreen;
    }
    /// <summary>
    /// 啟用紫色毛線
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool ActiveWoolPurple(string id)
    {
        //數值不符，回傳 false
        if (!PlaceDataTable.ContainsKey(id))
            return false;

        return PlaceDataTable[id].ActiveWoolPurple;
    }
}
