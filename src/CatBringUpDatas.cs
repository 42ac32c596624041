/*
 * Wrapper that lets JsonUtility parse the table's array of cat rows.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using Weldenex;

[Serializable]
public class CatBringUpDatas  {
    public CatBringUpData[] all;
}
