/*
 * Serializable furniture catalogue entries and their off and on rectangles for the normal and ace
 * variants. Also holds buy and cat anchor points, each with an All wrapper holding the full table.
 * HFurnitureData turns its slot text into cat ids when first asked.
 */
using System;
using UnityEngine;
using LitJson;

[Serializable]
public class HFurnitureData
{
    public int id;
    public string name;
    public int price;
    public string slot;
    public int position;
    public string icon;
    public string photo;
    public string photoExt;
    public string aceIcon;
    public string acePhoto;
    public string acePhotoExt;

    private int[] _catIds;
    public int[] catIds
    {
        get
        {
            // Parsed once and cached, so slot "[2,5]" becomes {2, 5}. Null, empty or unbracketed
            // text gives an empty array, so this never returns null.
            if (_catIds == null)
            {
                if (!string.IsNullOrEmpty(slot) && slot.StartsWith("[") && slot.EndsWith("]"))
                {
                    _catIds = JsonMapper.ToObject<int[]>(slot);
                }
                else
                {
                    _catIds = new int[0];
                }
            }
            return _catIds;
        }
    }
}

[Serializable]
public class HAllFurnitureData
{
    public HFurnitureData[] all;
}

[Serializable]
public class HFurniturePSData
{
    public int furnitureId;
    // r1: off, r2: on
    // rx,y: position
    // rz,w: size
    public Rect r1;
    public Rect r2;
    // r1: off, r2: on
    // rx,y: position
    // rz,w: size
    public Rect aceR1;
    public Rect aceR2;
}

[Serializable]
public class HAllFurniturePSData
{
    public HFurniturePSData[] all;
}

[Serializable]
public class HFurnitureOtherPSData
{
    public int furnitureId;
    public Vector2 vBuy;
    public Vector2 vCat;
}

[Serializable]
public class HAllFurnitureOtherPSData
{
    public HFurnitureOtherPSData[] all;
}
