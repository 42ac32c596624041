/*
 * Asset registry stored as a ScriptableObject and loaded lazily from Resources. It gives
 * name-based access to the sprites in its atlases and to its prefabs, and it parses JSON tables
 * with LitJson.
 */
using UnityEngine;

public class Resourcer : ScriptableObject
{
    [SerializeField] private UnityEngine.U2D.SpriteAtlas[] atlas;
    [SerializeField] private GameObject[] prefabs;

    private static Resourcer _instance;

    public static Resourcer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<Resourcer>("Tpl/Resourcer");
            }

            return _instance;
        }
    }
    
    public Sprite GetSprite(string name)
    {
        Sprite sprite = null;
        // Atlases are searched in array order and the first hit wins; the result is null when no
        // atlas has the sprite.
        for (int i = 0; i < atlas.Length; i++)
        {
            sprite = atlas[i].GetSprite(name);
            if (sprite != null)
            {
                return sprite;
            }
        }
        return sprite;
    }

    public Sprite GetSprite(string atlasName, string name)
    {
        for (int i = 0; i < atlas.Length; i++)
        {
            // Stops at the first atlas with that name and returns null if the sprite is missing
            // there, without trying later atlases.
            if (atlas[i].name == atlasName)
            {
                return atlas[i].GetSprite(name);
            }
        }
        return null;
    }
    
    public GameObject GetPrefab(string name)
    {
        for (int i = 0; i < prefabs.Length; i++)
        {
            if (prefabs[i].name == name)
            {
                return prefabs[i];
            }
        }
        return null;
    }
    
    public T[] LoadDataTabel<T>(string tableName)
    {
        // Expects the JSON to deserialize into HTabel<T>; the result is null when the asset is
        // missing.
        HTabel<T> cfgTable = LoadTabel<HTabel<T>>(tableName);
        if (cfgTable != null)
        {
            return cfgTable.all;
        }
        return null;
    }

    public T LoadTabel<T>(string tabelName)
    {
        // The path is relative to a Resources folder, without extension; a missing or non-text
        // asset gives default(T).
        TextAsset jsonAsset = Resources.Load(tabelName) as TextAsset;
        if (jsonAsset != null)
        {
            var json = LitJson.JsonMapper.ToObject<T>(jsonAsset.text);
            return json;
        }
        return default(T);
    }
}
