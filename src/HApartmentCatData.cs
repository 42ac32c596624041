/*
 * Serializable records for per-cat apartment tuning and per-scene cat placement, each with an All
 * wrapper holding the full array. HApartmentCat reads fondle and fondleExt for heart rolls, and x,
 * y and scale for placement.
 */
using LitJson;
using UnityEngine;
using System;

[Serializable]
public class HApartmentCatData
{
    public int id;
    public int storyProbability;
    public int heartBuff;
    public int tourBuff;
    public int floatReward;
    public int shareReward;
    public int fondle;
    public int fondleExt;
    public int video;
    public int videoExt;
}

[Serializable]
public class HAllApartmentCatData
{
    public HApartmentCatData[] all;
}

[Serializable]
public class HApartmentCatPSData
{
    public int sceneId;
    public int catId;
    // position
    public float x;
    public float y;
    // scale
    public float scale;
}

[Serializable]
public class HAllApartmentCatPSData
{
    public HApartmentCatPSData[] all;
}
