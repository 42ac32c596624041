/*
 * Holds per-cat scene resources in an inspector array and looks them up by cat ID; the holding
 * object survives scene loads.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
public class CatBringUpResourceDataInfo
{
	public int catId;
    public GameObject go;
    public GameObject goSketch;
}

public class CatBringUpSceneConfig : MonoBehaviour
{
    /// <summary>
    /// Entries are matched by catId only.
    /// </summary>
    [Header("猫咪的Unity相关的配置信息")]
    public CatBringUpResourceDataInfo[] infos;
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

	public CatBringUpResourceDataInfo GetCatBringUpResourceDataInfo(int catId)
    {
		// Returns the first entry with a matching catId, or null when none matches; the array is
		// copied into a new list on each call.
		return infos.ToList().Find(r => r.catId == catId);
    }
}
