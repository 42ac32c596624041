using UnityEngine;
using Weldenex;

/// <summary>
/// Sends analytics events through the host bridge.
/// </summary>
public class TrackUtil
{
    
    private static AndroidJavaClass _DlogUtil = null;
    public TrackUtil()
    {
    }

    public static void InitDlog()
    {
        try
        {
            
        }
        catch
        {
            
        }      
    }

    public static void Login()
    {
        
    }
    
    public static void Logout()
    {
        
    }
    
    public static void CustomEvent(string id, string param = "", string value = "", string ext = "")
    {
        // Events go through SDKUnityCore, not _DlogUtil, so they are sent whenever the activity
        // was found.
        SDKUnityCore.instance.DLogToUp(id, param, value, ext);
    }
    
    /// <summary>
    /// 金币的流渠
    /// </summary>
    /// <param name="level"></param>
    /// <param name="iMoneyType">MoneyType表的iMoneyType不要重复</param>
    /// <param name="iMoney"></param>
    /// <param name="afterMoney"></param>
    /// <param name="addOrReduce"></param>
    /// <param name="reason">对应获得途径表枚举</param>
    /// <param name="subReason">对应获得途径表枚举</param>
    /// <param name="extStr1"></param>
    public static void MoneyFlow(int level, int iMoneyType, int iMoney, int afterMoney, int addOrReduce, int reason, int subReason, string extStr1)
    {
        // _DlogUtil is never assigned in this class, so these flow methods do nothing while it
        // stays null.
        if (_DlogUtil != null)
        {
            _DlogUtil.CallStatic("MoneyFlow", level, iMoneyType, iMoney, afterMoney, addOrReduce, reason, subReason, extStr1);    
        }
    }

    /// <summary>
    /// 道具与货币流渠
    /// </summary>
    /// <param name="iGoodsType">对应 GoodsType iGoodsType</param>
    /// <param name="iGoodsId">物品id</param>
    /// <param name="count">数量</param>
    /// <param name="iMoney">消耗的金币数量</param>
    /// <param name="level"></param>
    /// <param name="moneyType">消耗的金币类型 对应 MoneyType 链接iMoneyType</param>
    /// <param name="extStr1"></param>
    public static void ItemMoneyFlow(int iGoodsType, int iGoodsId, int count, int iMoney, int level, int moneyType, string extStr1)
    {
        if (_DlogUtil != null)
        {
            _DlogUtil.CallStatic("ItemMoneyFlow", iGoodsType, iGoodsId, count, iMoney, level, moneyType, extStr1); 
        }
    }
    
    /// <summary>
    /// 道具流渠
    /// </summary>
    /// <param name="iGoodsType"></param>
    /// <param name="iGoodsId"></param>
    /// <param name="afterCount">变化后的数量，修改后的</param>
    /// <param name="count">添加或者减少的数量</param>
    /// <param name="reason">对应获得途径表枚举</param>
    /// <param name="subReason">对应获得途径表枚举</param>
    /// <param name="isAdd">道具的增加还是减少 1. 增加 2.减少</param>
    /// <param name="extStr1"></param>
    public static void ItemFlow(int iGoodsType, int iGoodsId, int afterCount, int count, int reason, int subReason, int isAdd, string extStr1)
    {
        if (_DlogUtil != null)
        {
            _DlogUtil.CallStatic("ItemFlow", iGoodsType, iGoodsId, afterCount, count, reason, subReason, isAdd, extStr1); 
        }
    }

    public static void OnApplicationPause(bool paused, string page)
    {
        if (_DlogUtil != null)
        {
            // paused maps to "PauseGame" when true and "ResumeGame" when false.
            _DlogUtil.CallStatic("EventFlow", paused ?"PauseGame" : "ResumeGame", page, string.Empty, string.Empty);
        }
    }

}
