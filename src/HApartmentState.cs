/*
 * Serializable apartment save data: placed furniture, heart total, tip cat and unlocked scene
 * types.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class HApartmentState
{
    public List<HFurnitureStateItem> furnitures;
    public long heart;
    public int tipCatId;
    public List<HCatSceneManager.ApartmentSceneType> unlockedScenes;
}
