/*
 * Holds sprite and texture arrays assigned in one asset and finds entries by asset name, with one
 * getter per array.
 */
using UnityEngine;
using System;

public class AllOtherSprite : ScriptableObject
{
    [SerializeField]
    private Sprite[] _furnitureIconSprite;
    [SerializeField]
    private Sprite[] _furniturePhotoSprite;
    [SerializeField]
    private Sprite[] _travelSprites;
    [SerializeField]
    private Sprite[] _achievementSprites;
    [SerializeField]
    private Sprite[] _others;
    [SerializeField]
    private Texture[] _textures;


    [NonSerialized]

    private static AllOtherSprite _instance;
    /// <summary>
    /// Loads the asset from the Resources path Tpl/AllOtherSprite on first access and caches it. If
    /// the asset is missing, the result is null and the load is tried again on the next access.
    /// </summary>
    public static AllOtherSprite Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<AllOtherSprite>("Tpl/AllOtherSprite");
            }
            return _instance;
        }
    }

    public Sprite GetFurniturePhotoSprite(string name)
    {
        // Scans the array and returns the first element whose asset name exactly equals name, or
        // null when nothing matches. The other getters work the same way on their own arrays.
        return Array.Find(_furniturePhotoSprite, it => it.name == name);
    }

    public Sprite GetFurnitureIconSprite(string name)
    {
        return Array.Find(_furnitureIconSprite, it => it.name == name);
    }

    public Sprite GetTravelSprite(string name)
    {
        return Array.Find(_travelSprites, it => it.name == name);
    }

    public Sprite GetAchievementSprite(string name)
    {
        return Array.Find(_achievementSprites, it => it.name == name);
    }

    public Sprite GetOtherSprite(string name)
    {
        return Array.Find(_others, it => it.name == name);
    }

    public Texture GetTexture(string name)
    {
        return Array.Find(_textures, it => it.name == name);
    }

}
