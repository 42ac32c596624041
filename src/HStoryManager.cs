/*
 * Serializable dialogue row, plus the array wrapper JsonUtility needs to read a whole table of
 * rows.
 */
using UnityEngine;

[System.Serializable]
public class HStoryData
{
    public int talkId;
    public int storyId;
    public int travelId;
    public int talkerType;
    public string talkerName;
    public string talkerIcon;
    public string talkerSpeak;
}

[System.Serializable]
public class HAllStoryData
{
    public HStoryData[] all;
}
