/*
 * Serializable save entry for one placed furniture item, its seated cat and its last fondle-heart
 * time in seconds.
 */
using System;

[Serializable]
public class HFurnitureStateItem
{
    public int id;
    public int ace;
    public int catId;
    public int fondleHeartTime;
}
