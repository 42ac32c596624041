/*
 * Serializable holders for a list of online task entries with counts and times.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class OlineTaskData
{
	public List<OnlineTaskItemData> itemDatas;
}
[Serializable]
public class OnlineTaskItemData
{
	public int id;

	public int count;

	public int time;

	public int rewardTime;

}
