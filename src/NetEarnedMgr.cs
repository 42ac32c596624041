/*
 * Keeps the player's score and balance, a money pool value and WX binding state in one singleton,
 * and exchanges them with the /app/Redpacket server routes through HClientManager.Send. Each
 * successful reply replaces netEarnedData, and UINetEarned is told to refresh.
 * RequestNetEarnedData chains into AskJiangchi, CommintAdScore resends itself after a -1 reply up
 * to a limit, and LoginToWX leads into BindPlayerIdOpenId. The guide and record flags live in
 * PlayerPrefsExt int properties whose keys end with temp. ForceGuideTixianStep moves from 1 to 2
 * to 3 to 4 through bind, exchange and withdraw, or to 5 when one of those steps fails.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
public class NetEarnedMgr : Singleton<NetEarnedMgr>
{
    /// <summary>
    /// Reply payload shared by the Query, Send, Exchange and Withdraw routes; each successful reply
    /// replaces the whole object instead of merging fields.
    /// </summary>
    public class NetEarnedData
    {
        public int score;
        public float balance;
    }

    /// <summary>
    /// Reply payload of the MoneyPool route; TixianSuccessGetJiangchi subtracts the balance from
    /// money_pool and divides by 100.
    /// </summary>
    public class JiangchiData
    {
        public int money_pool;
    }

    public class WXUserData
    {
        public string nick;
        public string image;
    }
    
    /// <summary>
    /// Reply of the Bind route; only the exact string "true" in status counts as a fresh binding.
    /// </summary>
    public class BindWXData
    {
        public string status;
    }

    public NetEarnedData netEarnedData { get; set; }
    
    public WXUserData wxUserData { get; protected set; }

    public JiangchiData jiangchiData { get; set; }
    
    public BindWXData bindWXData { get; set; }
    
    public enum AdWatchOverType
    {
        None = 0, //默认
        ShowRedBag = 1, //看广告获得积分红包
        CritScore = 2, //看广告暴击积分
    }

    //服务端最大验证时间
    private int maxSendTimes = 3;
    //当前发送次数
    private int curSendTimes = 0;


    //天时积分商店段位
    private List<float> indexMark = new List<float> { 0.3f, 20f, 50f, 150f, 300f };
    //天时积分商店配置，档位与积分的关联对照表
    private Dictionary<float, int> scoreToMoneyDic = new Dictionary<float, int>();


    /// <summary>
    /// 普通场景下，一次上报获取的普通积分
    /// </summary>
    public int getNormalScore = 0;

    /// <summary>
    /// 过期红包雨，一次上报获取的普通积分
    /// </summary>
    public int redBagYuNormalScore = 0;



    //ForceGuideTixianStep = 2, 强制引导中，积分已经兑换了
    //ForceGuideTixianStep = 3; 强制引导中，积分兑换了的，已经提现
    //ForceGuideTixianStep = 5; 强制引导中，强制引导失败的状态，后面都不会再主动打开这个引导提现的
    /// <summary>
    /// 是否测试观察强制引导提现。开关参数，上线必须写fase
    /// </summary>
    public bool IsTestForceGuideTixian;
    /// <summary>
    /// Suffix appended to every guide and record key below, so a different value makes all those
    /// reads fall back to their defaults.
    /// </summary>
    private string temp = "l100hhh0lpldf00000100020";


    /// <summary>
    /// 请求服务端，获取个人得到的总积分和零钱数据
    /// </summary>
    public void RequestNetEarnedData(Action action = null)
    {
        // Zero placeholders, so reads of netEarnedData and jiangchiData between this call and the
        // reply see zeros instead of null.
        if (netEarnedData == null)
        {
            //初始化一次数据，后面从服务端拿到数据后，开始正式赋值
            netEarnedData = new NetEarnedData()
            {
                score = 0,
                balance = 0f,
            };
        }

        if (jiangchiData == null)
        {
            //初始化一次数据，后面从服务端拿到数据后，开始正式赋值
            jiangchiData = new JiangchiData()
            {
                money_pool = 0,
            };
        }


        //刷新个人数据
        SingletonMono<PopupManager>.Instance.ShowHPopup("UINetEarned");
        Debug.LogError("请求个人看广告的获得的总积分，零钱");
        CmdUp up = new CmdUp();
        up.Add("pid", PlayerPrefsManager.PlayerID);
        // On success the reply replaces netEarnedData, then the optional action runs, then
        // UINetEarned.Cao, then AskJiangchi, so the pool request is sent only after a successful
        // Query.
        Singleton<HClientManager>.Instance.Send<NetEarnedData>("/app/Redpacket/Query", up, (isSuccess, down) =>
        {
            Debug.LogError("返回，请求个人看广告的获得的总积分，零钱---down.code:  " + down.code);
            if (isSuccess && down.code == 0)
            {
                if (down.code == 0)
                {
                    netEarnedData = down.data;
                    Debug.LogError("返回，今日总积分:  " + netEarnedData.score + "  总零钱: " + netEarnedData.balance);
                    if (action != null)
                        action();
                    UINetEarned.Instance.Cao();
                    AskJiangchi();
                }
                else
                {
                    Debug.LogError("返回，请求打开兑换界面报错:  " + down.msg);
                    PopupFloatingTips.ShowTips(down.msg);
                }
            }
            else
            {
                // A transport failure or a nonzero code only shows down.msg as a floating tip, and
                // action is not invoked.
                Debug.LogError("返回，请求打开兑换界面报错2:  " + down.msg);
                PopupFloatingTips.ShowTips(down.msg);
            }
        });
    }

    /// <summary>
    /// Fetches the money pool and, on success, replaces jiangchiData and refreshes the pool
    /// display; it is called after a successful Query and can also be called on its own.
    /// </summary>
    public void AskJiangchi()
    {
        Debug.LogError("发送请求奖池数据");
        CmdUp up = new CmdUp();
        up.Add("pid", PlayerPrefsManager.PlayerID);
        Singleton<HClientManager>.Instance.Send<JiangchiData>("/app/Redpacket/MoneyPool", up, (isSuccess, down) =>
        {
            Debug.LogError("返回，请求奖池数据---down.code:  " + down.code);
            if (isSuccess && down.code == 0)
            {
                jiangchiData = down.data;
                Debug.LogError("返回，请求奖池数据money_pool:  " + jiangchiData.money_pool);
                UINetEarned.Instance.UpdateJiangchi();
            }
            else
            {
                Debug.LogError("返回，请求奖池数据，错误:  " + down.msg);
                PopupFloatingTips.ShowTips(down.msg);
            }
        });
    }

    /// <summary>
    /// 进入229强制去兑换，去提现，引导逻辑，
    /// </summary>
    public void ForceGuide()
    {
        // Threshold for starting the exchange guide: 60 in test mode and 600 otherwise, matching
        // the 600 score that the 0.3 tier costs in AddScoreConfig.
        int shouldGuideScore = 600;
        if(IsTestForceGuideTixian)
        {
            //测试，强制引导提现积分要大于 60
            shouldGuideScore = 60;
        }
        else
        {
            //运营，强制引导提现积分要大于 600 
            shouldGuideScore = 600;
        }
        // Shows the guide entry only when data is loaded, the score reaches the threshold and
        // RecodeForceGuideSixHundredScoreExchange is still 0; for example, score 650 with record 0
        // shows it, while score 599 does not.
        if (netEarnedData != null && netEarnedData.score >= shouldGuideScore && !Singleton<NetEarnedMgr>.Instance.IsForceGuideScoreExchange())
        {
            Debug.LogError("强制引导去提现，一系列步骤引导...");
            MenuButton.Instance.SetForceGuideExchangeIsShow(true);
            return;
        }
    }
    

    /// <summary>
    /// 上报服务端，游戏暂停时候，看完广告获得的积分
    /// </summary>
    /// <param name="score"></param>
    public void CommintAdScore(int score)
    {
        // Counts the attempt before sending; the counter is reset to 0 only by a successful reply,
        // so it spans the whole retry chain.
        curSendTimes++;
        Debug.LogError("上报看广告获得积分score:  " + score);
        CmdUp up = new CmdUp();
        up.Add("pid", PlayerPrefsManager.PlayerID);
        up.Add("score", score);
        up.Add("ctime", DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now()));
        Singleton<HClientManager>.Instance.Send<NetEarnedData>("/app/Redpacket/Send", up, (isSuccess, down) =>
        {
            Debug.LogError("返回，上报看广告获得积分---down.code:  " + down.code);
            if (isSuccess && down.code == 0)
            {
                if (down.code == 0)
                {
                    curSendTimes = 0;
                    netEarnedData = down.data;
                    Debug.LogError("返回，上报看广告获得积分，今日总积分:  " + netEarnedData.score + "  总零钱: " + netEarnedData.balance);
                }
                else
                {
                    PopupFloatingTips.ShowTips(down.msg);
                    Debug.LogError("返回，上报看广告获得积分，错误:  " + down.msg);

                }
            }
            else if (down.code == -1)
            {
                if (curSendTimes <= maxSendTimes)
                {
                    Singleton<UnbiasedTime>.Instance.VerifyTime(()=> 
                    {
                        Debug.LogError("上报看广告获得积分，超时从传score: " + score + "   curSendTimes=== " + curSendTimes);
                        CommintAdScore(score);
                    });
                }
                else
                {
                    Debug.LogError("返回，上报看广告获得积分，错误2:  " + down.msg);
                    PopupFloatingTips.ShowTips(down.msg);
                }
            }
            else
            {
                Debug.LogError("返回，上报看广告获得积分，错误3:  " + down.msg);
                PopupFloatingTips.ShowTips(down.msg);
            }
        });
    }

    /// <summary>
    /// 请求服务端积分兑换成钱，
    /// </summary>
    /// <param name="score"></param>
    public void RequestScoreToMoney(int score, float money)
    {
        Debug.LogError("请求积分兑换，积分: " + score);
        CmdUp up = new CmdUp();
        up.Add("pid", PlayerPrefsManager.PlayerID);
        up.Add("score", score);
        up.Add("ctime", DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now()));
        Singleton<HClientManager>.Instance.Send<NetEarnedData>("/app/Redpacket/Exchange", up, (isSuccess, down) =>
        {
            Debug.LogError("返回，积分兑换---down.code:  " + down.code);
            if (isSuccess)
            {
                if (down.code == 0)
                {
                    netEarnedData = down.data;
                    Debug.LogError("返回，积分兑换成功，今日总积分:  " + netEarnedData.score + "  总零钱: " + netEarnedData.balance);
                    UINetEarned.Instance.UpdateScoreAndMoney();
                    PopupFloatingTips.ShowTips("兑换成功");

                    // Turns the tier into a 1-based event suffix by its position in indexMark: 20f
                    // gives redbagwithdraw2, and an amount not in the list falls back to
                    // redbagwithdraw1.
                    int index = indexMark.IndexOf(money);
                    TrackUtil.CustomEvent("Redbag", "redbagwithdraw" + (index >= 0 ? index + 1 : 1));

                    //600积分的这一档的回调
                    if (money == 0.3f)
                    {
                        Debug.LogError("返回，只记录积分是600积分的这一档,ForceGuideTixianStep: " + ForceGuideTixianStep);
                        // Exchanging the 0.3 tier is stored in RecoreScoreConvert, which makes
                        // IsShowNormalGetScoreBtn return true from then on.
                        RecoreScoreConvert = 1;
                        UINetEarned.Instance.SetBtnConverState();
                        // Moves the guide on to the withdraw step only when it was waiting on this
                        // exchange (step 2).
                        if (ForceGuideTixianStep == 2)
                        {
                            Debug.LogError("强制引导去提现");
                            ForceGuideTixianStep = 3;
                            UINetEarned.Instance.SetForceGuideState();
                        }
                    }
                }
                else
                {
                    PopupFloatingTips.ShowTips(down.msg);
                    Debug.LogError("返回，兑换，错误:  " + down.msg);
                    // A failed exchange during step 2 ends the guide with step 5.
                    if (ForceGuideTixianStep == 2)
                    {
                        Debug.LogError("返回，积分兑换失败，强制积分兑换引导结束");
                        ForceGuideTixianStep = 5;
                        UINetEarned.Instance.SetForceGuideState();
                    }
                }
            }
        });
    }

    /// <summary>
    /// 请求服务端提现微信
    /// </summary>
    public void RequestGetMoney()
    {
        var money = 0f;
        Debug.LogError("上报微信提现");
        CmdUp up = new CmdUp();
        up.Add("pid", PlayerPrefsManager.PlayerID);
        // The openid is the value saved by a successful bind; it reads as an empty string if no
        // bind has saved one.
        up.Add("openid", GetWXUserOpenID());
        up.Add("ctime", DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now()));
        Singleton<HClientManager>.Instance.Send<NetEarnedData>("/app/Redpacket/Withdraw", up, (isSuccess, down) =>
        {
            Debug.LogError("返回，上报微信提现---down.code:  " + down.code);
            if (isSuccess)
            {
                if (down.code == 0)
                {
                    // Captures the balance before the reply replaces netEarnedData, so money is
                    // the amount passed to PullOutMoney.
                    money = netEarnedData.balance;
                    netEarnedData = down.data;
                    Debug.LogError("返回，提现成功，今日总积分:  " + netEarnedData.score + "  总零钱: " + netEarnedData.balance + "  本次提现金额:  " + money);
                    UINetEarned.Instance.UpdateScoreAndMoney();
                    UINetEarned.Instance.PullOutMoney(money);
                    PopupFloatingTips.ShowTips("提现成功");
                    TrackUtil.CustomEvent("Redbag", "redbagwithdraw_success");

                    // A successful withdraw during step 3 moves the guide to step 4; a failed one
                    // during step 3 ends it with step 5.
                    if (ForceGuideTixianStep == 3)
                    {
                        Debug.LogError("强制引导去查看帮助");
                        ForceGuideTixianStep = 4;
                        UINetEarned.Instance.SetForceGuideState();
                    }

                    //奖池数据变化
                    UINetEarned.Instance.UpdateJiangchiTixianSuccess();
                }
                else
                {
                    Debug.LogError("返回，提现失败");
                    PopupFloatingTips.ShowTips(down.msg);
                    TrackUtil.CustomEvent("Redbag", "redbagwithdraw_fail");
                    if (ForceGuideTixianStep == 3)
                    {
                        Debug.LogError("返回，提现失败，强制积分兑换引导结束");
                        ForceGuideTixianStep = 5;
                        UINetEarned.Instance.SetForceGuideState();
                    }
                }
            }
        });
    }

    #region 系统数据

    //----------------------------腾讯微信书----------------------------

    /// <summary>
    /// 判断微信账号是否被记载过
    /// </summary>
    public bool IsWXBinding()
    {
        // In this class the nick is written only after a bind reply with status "true", so a
        // non-empty stored nick is taken as the binding.
        if(GetWXUserNick() != string.Empty)
		{
            return true;
		}
        else
		{
            return false;
		}
    }

    /// <summary>
    /// 获取微信opekid
    /// </summary>
    public string GetWXUserOpenID()
    {
        return PlayerPrefsExt.GetString("wxUserOpenID", string.Empty); ;
    }

    /// <summary>
    /// 从本地获取微信用户昵称
    /// </summary>
    public string GetWXUserNick()
    {
        return PlayerPrefsExt.GetString("wxUserNick", string.Empty);
    }

    /// <summary>
    /// 从本地获取微信用户图片
    /// </summary>
    public string GetWXUserImage()
    {
        return PlayerPrefsExt.GetString("wxUserImage", string.Empty);
    }

    #endregion


    #region 天时积分

    /// <summary>
    /// 只添加一次积分等级相关的配置
    /// </summary>
    public void AddScoreConfig()
    {
        // Dictionary.Add throws on a duplicate key, so this must run once per instance. Every
        // entry is 2000 score per unit of money (0.3 to 600, 20 to 40000), the same rate
        // GetMoneyByScore divides by.
        scoreToMoneyDic.Add(0.3f, 600);
        scoreToMoneyDic.Add(20f, 40000);
        scoreToMoneyDic.Add(50f, 100000);
        scoreToMoneyDic.Add(150f, 300000);
        scoreToMoneyDic.Add(300f, 600000);
    }


    /// <summary>
    /// 获取积分等级配置
    /// </summary>
    public int GetScoreConfig(float money)
    {
        // Returns 0 for an amount that is not in the table or before AddScoreConfig has run. The
        // lookup uses the exact float key, so the caller must pass the same literal; for example,
        // 0.3f gives 600.
        int score = 0;
        if(scoreToMoneyDic.TryGetValue(money, out score))
        {
        }
        return score;
    }

    #endregion

    #region 组装积分数据

    /// <summary>
    /// 上报获得的积分
    /// </summary>
    public void GetScoreTipsAndCommitScore(int score)
    {
        CommintAdScore(score);
    }

    /// <summary>
    /// 根据积分反算现金
    /// </summary>
    public float GetMoneyByScore(int score)
    {
        // Inverse of the AddScoreConfig rate: 600 gives 0.3 and 40000 gives 20.
        var money = (float)score / 2000f;
        return money;
    }


    /// <summary>
    /// 获取普通场景下的获得的积分（服务端配置，玩个人的金币数量多少而发生变化的）
    /// </summary>
    /// <returns></returns>
    public int GetNormalScore(bool isSpecialScore = false)
    {
        // The cast truncates, so the roll is 30 to 49, with 50 only on an exact upper draw.
        if(isSpecialScore)
        {
            //如果是红包向下层落下，随机一个指定范围的积分
            return (int)UnityEngine.Random.Range(30f, 50f);
        }


        int normalScore = 0;
        int tempScore = 0;
        // With no data loaded, the score counts as 0 and falls in the first band.
        if (netEarnedData == null)
        {
            //初始化一次数据，后面从服务端拿到数据后，开始正式赋值
            tempScore = 0;
        }
        else
        {
            tempScore = netEarnedData.score;
        }

        // The bands follow the current score: up to 600 rolls 15 to 24, up to 50000 rolls 10 to
        // 17, up to 100000 rolls 9 to 16, up to 360000 rolls 8 to 15, and above that rolls 2 to
        // 14. For example, score 700 truncates a draw between 10f and 18f.
        if (tempScore <= 600)
        {
            normalScore = (int)UnityEngine.Random.Range(15f, 25f);
        }
        else if(tempScore > 600 && tempScore <= 50000)
        {
            normalScore = (int)UnityEngine.Random.Range(10f, 18f);
        }
        else if (tempScore > 50000 && tempScore <= 100000)
        {
            normalScore = (int)UnityEngine.Random.Range(9f, 17f);
        }
        else if (tempScore > 100000 && tempScore <= 360000)
        {
            normalScore = (int)UnityEngine.Random.Range(8f, 16f);
        }
        else if (tempScore > 360000)
        {
            normalScore = (int)UnityEngine.Random.Range(2f, 15f);
        }
        return normalScore;
    }


    /// <summary>
    /// 获取暴击的倍数的随机数（设计随机倍数）
    /// </summary>
    public int GetCritScore(bool isCrit)
    {
        int finlScore = 0;
        int normalScore = 0;
        // Reads the public getNormalScore field instead of rolling, so the caller must set that
        // field before calling.
        normalScore = getNormalScore;

        // 22 entries made of fifteen 2s, four 3s, two 5s and one 10, so multiplier 2 comes up with
        // odds 15/22 and 10 with odds 1/22.
        int[] critPower = new int[] { 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 3, 3, 3, 3, 5, 5, 10 };
        // The integer Random.Range excludes the max, so the index is 0 to 21.
        int critPowerIndex = UnityEngine.Random.Range(0, critPower.Length);
        if (critPowerIndex >= critPower.Length)
        {
            critPowerIndex = critPower.Length - 1;
        }
        // The multiplier is drawn and logged even when isCrit is false, but it is applied only on
        // crit; for example, getNormalScore 20 with a drawn 3 gives 60 on crit and 20 otherwise.
        if(isCrit)
        {
            finlScore = normalScore * critPower[critPowerIndex];
        }
        else
        {
            finlScore = normalScore;
        }
		Debug.LogError("暴击倍数: " + critPower[critPowerIndex] + "   普通积分:  " + normalScore + "   暴击后总积分: " + finlScore);
		return finlScore;
    }

    #endregion

    #region 强制引导相关功能

    /// <summary>
    /// 第一次积分红包雨相关逻辑
    /// 返回0代表可以正常红包雨，
    /// 返回3代表今天不再尝试去点爆一次这个过期的红包雨下层的红雨了
    /// </summary>
    public int FirstRedBagYuGetTime
    {
        // An unset key reads 0; like every flag property below, the setter saves at once, so
        // values persist across sessions.
        get { return PlayerPrefsExt.GetInt("FirstRedBagYuGetTime" + temp, 0); }
        set
        {
            PlayerPrefsExt.SetInt("FirstRedBagYuGetTime"+ temp, value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// 此用户是否记录过进入了一次强制引导提现兑换到600的数据
    /// 0代表没有，弹出引导， 1代表今天自己没有，但是其他用户记录过 2没有开启强制引导兑换
    /// </summary>
    public int RecodeForceGuideSixHundredScoreExchange
    {
        get { return PlayerPrefsExt.GetInt("RecodeForceGuideSixHundredScoreExchange" + temp, 0); }
        set
        {
            PlayerPrefsExt.SetInt("RecodeForceGuideSixHundredScoreExchange" + temp, value);
            PlayerPrefsExt.Save();
        }
    }

    public bool IsForceGuideScoreExchange()
    {
        // Any positive value counts as recorded and stops ForceGuide from showing the entry.
        return RecodeForceGuideSixHundredScoreExchange > 0;
    }

    /// <summary>
    /// 强制引导提现相关的流程中的步骤，3步完成后，隐藏入口，本地记录永久进行一次提现的行为（停用旧版的步骤数据记录，启用多日的步骤数据记录）
    /// </summary>
    public int ForceGuideTixianStep
    {
        // An unset key reads 0. The values used here are 1 before bind, 2 before exchange, 3
        // before withdraw, 4 after withdraw and 5 after a failure.
        get { return PlayerPrefsExt.GetInt("ForceGuideTixianStep" + temp, 0); }
        set
        {
            PlayerPrefsExt.SetInt("ForceGuideTixianStep" + temp, value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// 第一次上层拿到可以猫咪兑换，数据本地记录：如果是0，那么播出引导动画，如果不是0则不再播引导动画
    /// </summary>
    public int FirstGuideGetNewCatToScoreDuihuan
    {
        get { return PlayerPrefsExt.GetInt("FirstGuideGetNewCatToScoreDuihuan" + temp, 0); }
        set
        {
            PlayerPrefsExt.SetInt("FirstGuideGetNewCatToScoreDuihuan" + temp, value);
            PlayerPrefsExt.Save();
        }
    }

    #endregion

    


    /// <summary>
    /// 登录微信请求与回调，绑定微信请求与回调
    /// </summary>
    public void LoginToWX()
    {
        // In test mode the guide moves from step 1 to step 2 before the login starts, without
        // waiting for the bind result.
        if (Singleton<NetEarnedMgr>.Instance.IsTestForceGuideTixian)
        {
            if (Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep == 1)
            {
                Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep = 2;
                UINetEarned.Instance.SetForceGuideState();
            }
        }
        // The SDK reply is keyed by STATUS, WXOPID, WXNICK and WXICON. Only STATUS "OK" goes on to
        // binding, and a failure at step 1 ends the guide with step 5.
        SDKUnityCore.instance.LoginToWX((data) => 
        {
            if (data["STATUS"].ToString() == "OK")
            {
                Debug.LogError("unity,登录微信成功 1");
                string wxOpenId = data["WXOPID"].ToString();
                string nick = data["WXNICK"].ToString();
                string image = data["WXICON"].ToString();
                Debug.LogError("unity,登录微信成功 2, wxOpenId=== " + wxOpenId + "   nick=== " + nick + "   image=== " + image);


                BindPlayerIdOpenId(wxOpenId, nick, image);
            }
            else
            {
                Debug.LogError("unity,登录微信失败");
                if (Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep == 1)
                {
                    Debug.LogError("unity,登录微信失败，强制积分兑换引导结束");
                    Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep = 5;
                    UINetEarned.Instance.SetForceGuideState();
                }
            }
        });
    }

    /// <summary>
    /// 二次上报绑定微信openid和PlayerId
    /// </summary>
    private void BindPlayerIdOpenId(string wxOpenId, string nick, string image)
    {
        Debug.LogError("发送绑定微信openid和PlayerId,wxOpenId:  " + wxOpenId);
        CmdUp up = new CmdUp();
        up.Add("pid", PlayerPrefsManager.PlayerID);
        up.Add("openid", wxOpenId);

        Singleton<HClientManager>.Instance.Send<BindWXData>("/app/Redpacket/Bind", up, (isSuccess, down) =>
        {
            Debug.LogError("返回，绑定微信openid和PlayerId---down.code:  " + down.code);
            // The unique flag is cleared before the reply is checked and set to 1 only for status
            // "true", so every other outcome leaves it at 0.
            RecorePlayerIdOpenIdUnique = 0;
            if (isSuccess && down.code == 0)
            {
                bindWXData = down.data;
                Debug.LogError("返回，绑定微信openid和PlayerId: 唯一 ,state== " + bindWXData.status);
                if (bindWXData.status == "true")
                {
                    Debug.LogError("返回，绑定微信openid和PlayerId:这个微信 没有绑定过手机");
                    RecorePlayerIdOpenIdUnique = 1;
                    // openid, nick and image are saved only on a fresh bind; IsWXBinding and
                    // RequestGetMoney later read these values.
                    PlayerPrefsExt.SetString("wxUserOpenID", wxOpenId);
                    PlayerPrefsExt.SetString("wxUserNick", nick);
                    PlayerPrefsExt.SetString("wxUserImage", image);
                    PlayerPrefsExt.Save();
                    UINetEarned.Instance.UpdateWXUserData();
                    if (Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep == 1)
                    {
                        Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep = 2;
                        UINetEarned.Instance.SetForceGuideState();
                    }
                }
                else
                {
                    PopupFloatingTips.ShowTips("微信号已经绑定过该游戏，无法重复绑定");
                    Debug.LogError("微信号已经绑定过该游戏，无法重复绑定");
                    RecorePlayerIdOpenIdUnique = 0;
                    return;
                }
            }
            else
            {
                Debug.LogError("返回，绑定微信openid和PlayerId，错误:  " + down.msg);
                RecorePlayerIdOpenIdUnique = 0;
                if (Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep == 1)
                {
                    Debug.LogError("unity,登录微信失败，强制积分兑换引导结束");
                    Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep = 5;
                    UINetEarned.Instance.SetForceGuideState();
                }
                return;
            }
        });
    }

    /// <summary>
    /// 重要，微信上报的微信用户和手机用户是否进行了唯一绑定的历史数据,  1只可以获取数据，0不可获取数据，但是可以调绑定接口，但是绑定接口会告诉你这个微信号是否可以领取积分
    /// </summary>
    private int RecorePlayerIdOpenIdUnique
    {
        // Unlike the other flags, an unset key reads 1, so GetRecorePlayerIdOpenIdIsUnique is true
        // until a bind reply sets the flag.
        get { return PlayerPrefsExt.GetInt("RecorePlayerIdOpenIdUnique" + temp, 1); }
        set
        {
            PlayerPrefsExt.SetInt("RecorePlayerIdOpenIdUnique" + temp, value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// 返回，绑定微信openid和PlayerId:这个微信 返回 1只可以获取数据，0不可获取数据，但是可以调绑定接口，但是绑定接口会告诉你这个微信号是否可以领取积分
    /// </summary>
    public bool GetRecorePlayerIdOpenIdIsUnique()
    {
        return RecorePlayerIdOpenIdUnique == 1;
    }

    /// <summary>
    /// 当前手机用户，今日是否兑换积分到600提现档位，0 代表没有记录，1 代表记录过,关注后变红
    /// </summary>
    public int RecoreScoreConvert
    {
        get { return PlayerPrefsExt.GetInt("RecoreScoreConvert" + temp, 0); }
        set
        {
            PlayerPrefsExt.SetInt("RecoreScoreConvert" + temp, value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// 是否显示普通的获取积分按钮：
    /// 积分等级/兑换微信】按钮，如果用户今天兑换了，或者当前一次性积分1000，那么按钮显示为获取积分，否则为 积分等级
    /// </summary>
    public bool IsShowNormalGetScoreBtn()
    {
        // A recorded exchange or missing data shows the normal button; otherwise the score
        // decides, so 301 gives false and 300 gives true.
        if (RecoreScoreConvert > 0)
        {
            return true;
        }
        if (netEarnedData == null)
        {
            return true;
        }
        if (netEarnedData.score > 300)
        {
            return false;
        }
        return true;
    }


    #region APP新猫猫出现的强制引导和暴击的强制引导，需要服务端判定是用户的第几个弹窗引导   2020年7月23日
    /// <summary>
    /// APP用户自己本地弹出新猫咪界面的弹窗记录，0.代表正常弹出，1.如果记录过一次，再也不显示教育的箭头了
    /// </summary>
    public int ForceGuideNewCatPanelHand
    {
        get { return PlayerPrefsExt.GetInt("ForceGuideNewCatPanelHand" + temp, 0); }
        set
        {
            PlayerPrefsExt.SetInt("ForceGuideNewCatPanelHand" + temp, value);
            PlayerPrefsExt.Save();
        }
    }

    /// <summary>
    /// APP用户自己本地弹出积分暴击界面的弹窗记录，0.代表正常弹出，1.如果记录过一次，再也不显示教育的箭头了
    /// </summary>
    public int ForceGuideCritScorePanelHnad
    {
        get { return PlayerPrefsExt.GetInt("ForceGuideCritScorePanelHnad" + temp, 0); }
        set
        {
            PlayerPrefsExt.SetInt("ForceGuideCritScorePanelHnad" + temp, value);
            PlayerPrefsExt.Save();
        }
    }
    #endregion

    #region 中型奖池相关   2020年7月24日

    //TIPS样式：恭喜您兑换了¥＊＊＊＊＊＊＊元现金（显示兑换总金额，数字为已兑换红包＋奖池）
    public float TixianSuccessGetJiangchi()
    {
        if(netEarnedData != null)
        {
            // Pool minus balance, divided by 100; for example, money_pool 5000 and balance 20 give
            // 49.8.
            return (float)(jiangchiData.money_pool - netEarnedData.balance) / 100;
        }
        return 0;
    }
    #endregion
}
