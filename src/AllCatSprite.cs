/*
 * Holds the serialized cat and ornament sprites for the scene. Cat sprites are looked up by a
 * 1-based id that is clamped into range, and ornament sprites are found by exact asset name.
 */
using System;
using UnityEngine;

public class AllCatSprite : SingletonMono<AllCatSprite>
{
    #region cat ornaments
    [SerializeField]
    Sprite[] OrnamentIconSprite;

    [SerializeField]
    Sprite[] OrnamentPhotoSprite;

    #endregion

    [SerializeField]
    Sprite[] CatSprite = new Sprite[44];
	// Use this for initialization
	void Start ()
    {
      
    }
	
    /// <summary>
    /// 猫图片数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
	public Sprite GetCatSprite(int id)
    {
        // Ids are 1-based, so an id of 0 or below is clamped to 1 and returns the first sprite;
        // for example, id 0 returns CatSprite[0].
        if (id - 1 < 0)
        {
            id = 1;
        }
        // An id past the end is clamped to the last sprite: with 44 sprites, id 50 becomes 44 and
        // returns CatSprite[43].
        if (id - 1 > CatSprite.Length - 1)
        {
            id = CatSprite.Length;
        }
        return CatSprite[id - 1];
    }
  
    /// <summary>
    /// 猫数量
    /// </summary>
    /// <returns></returns>
    public int GetCatSpriteCount() {
        return CatSprite.Length;
    }
  


    #region 猫咪配饰

    public Sprite GetOrnamentPhotoSprite(string name)
    {
        // Array.Find returns the first sprite whose name matches exactly, or null when none does.
        return Array.Find(OrnamentPhotoSprite, delegate (Sprite it)
        {
            return it.name == name;
        });
    }

    public Sprite GetOrnamentIconSprite(string name)
    {
        return Array.Find(OrnamentIconSprite, delegate (Sprite it)
        {
            return it.name == name;
        });
    }
    #endregion
}
