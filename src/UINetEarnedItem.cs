/*
 * One exchange button that converts score into money. The money field sets the amount, and
 * NetEarnedMgr.GetScoreConfig gives its score cost. Start wires the button and fills the money and
 * cost labels. A click passes a guide check, hides the guide hand, and requests the exchange only
 * when the player's score covers the cost.
 */
using Game.UI.Utility;
using UnityEngine;
using UnityEngine.UI;

public class UINetEarnedItem : MonoBehaviour
{
    public Button btnExchange;
    public Text txtMoney;
    public Text txtScore;
    public GameObject conGatherHand; 
    /// <summary>
    /// Money amount for this item, set per instance. The score cost is looked up from it.
    /// </summary>
    public float money = 0.3f;



    private void Start()
    {
        //红包兑换按钮
        btnExchange.onClick.AddListener(() =>
        {
            ConverOnClick();
        });

        UpdateData();

        SetScoreConversionHandState();
    }
    private void OnEnable()
    {
        SetScoreConversionHandState();
    }
    void ConverOnClick()
    {
        Debug.LogError("当前600积分强制引导步：" + Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep);
        // While the forced guide is at step 1, the 0.3 item shows a tip and returns before
        // anything else runs.
        if(Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep == 1 && money == 0.3f)
        {
            PopupFloatingTips.ShowTips("请先绑定微信");
            Debug.LogError("请先绑定微信");
            return;
        }
        int score = Singleton<NetEarnedMgr>.Instance.GetScoreConfig(money);
        #region 转盘红点手
        // When a hand is assigned, it is hidden on every click. Guide step 1 moves to 2 only once,
        // which also closes the progress panel's hand.
        if (conGatherHand!=null)
        {
            conGatherHand.SetActive(false);
            Debug.LogError("引导关闭手显示step:  " + Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan);
            if (Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan == 1)
            {
                Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan = 2;
                //关闭进度条信息界面手显示
                UINetEarned.Instance.SetClsoeHand();
            }
        }
        #endregion
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // The cost check comes after the guide step changes, so a click the player cannot afford
        // still advances the guide.
        if (Singleton<NetEarnedMgr>.Instance.netEarnedData.score < score)
        {
            Debug.LogError("积分不足，无法兑换，score:  "+score);
            PopupFloatingTips.ShowTips("积分不足，无法兑换");
            return;
        }
        Singleton<NetEarnedMgr>.Instance.RequestScoreToMoney(score,money);
    }
    //更新数据
    void UpdateData()
    {
        // For example, a money value of 0.3 shows 0.3元.
        txtMoney.text =string.Format("{0}元",money);
        int score = Singleton<NetEarnedMgr>.Instance.GetScoreConfig(money);
        txtScore.text = $"消耗{score}积分";
    }
    //是否显示红点手
    void SetScoreConversionHandState()
    {
        if (conGatherHand != null)
        {
        }
    }
}
