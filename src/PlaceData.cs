using System;

/// <summary>
/// One cat stand of the board; the X-suffixed fields hold the layout for screens at least twice as
/// tall as wide.
/// </summary>
[Serializable]
public class PlaceData
{
    public string ID;
    public int Type;
    public int TypeX;
    public int SetX;
    public int SetY;
    public int SetXX;
    public int SetYX;
    public string UnderID;
    public string UnderIDX;
    public float BoardWidth;
    public float BoardWidthX;
    public float CameraSize;
    public float CameraSizeX;
    public float MovePosX;
    public float MovePosY;
    public float MovePosXX;
    public float MovePosYX;
    public bool ActiveBallBlue;
    public bool ActiveBallYellow;
    public bool ActiveBell;
    public bool ActiveStairL;
    public bool ActiveStairR;
    public bool ActiveWoolGreen;
    public bool ActiveWoolPurple;
}

[Serializable]
public class AllPlaceData
{
    public PlaceData[] PlaceData;
}
