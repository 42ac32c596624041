/*
 * Serializable rows for the shop guest tables: one class holds per-guest timing values keyed by
 * id, and one holds per-shop-level guest interval and counts. Each row class has a wrapper with an
 * all array, so JsonUtility can read a whole table from one JSON object.
 */
using System;
using UnityEngine;

[Serializable]
public class BFlowerShopGuest_Avator
{
	public int id;
	public string name;
	public int birthToDoorTime;
	public int doorToIdleTime;
	public int idleWaitingTimeMin;
	public int idleWaitingTimeMax;
	public int idleToCheckoutTime;
	public int checkoutTime;
	public int leaveTime;
}

[Serializable]
public class BFlowerShopGuest_Avators
{
	public BFlowerShopGuest_Avator[] all; 
}



[Serializable]
public class BFlowerShopGuest_LevelCount
{
	public int shopLevel;
	public int guestInterval;
	public int guestCount;
	public int guestCountInQueue;
}

[Serializable]
public class BFlowerShopGuest_LevelCounts
{
	public BFlowerShopGuest_LevelCount[] all; 
}
