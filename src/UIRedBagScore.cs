/*
 * Popup that offers score from a red bag through a plain claim button and a crit claim backed by a
 * rewarded video. UpdateContent picks the score: UIRedBagYu's redBagYuNormalScore when
 * Data.isSpecialScore is set, otherwise GetNormalScore. It stores that score in getNormalScore and
 * shows its money value. A plain claim commits the score, reports dlogID, hides both buttons and
 * flies particles. Update then closes the popup after 1.5 seconds, runs the forced guide and
 * invokes the Data callback. Show needs a non-null Data, since UpdateContent and both claim
 * handlers read it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Game.UI.Utility;
using System;
/// <summary>
/// 特殊红包奖励界面(红包余额界面领取)
/// </summary>
public class UIRedBagScore : HPopup
{
    public const string NAME = "UIRedBagScore";
    public Button btnClose;
    public Button btnGetScore;
    public Button btnGetBaojiScore;
    public Text lbGetScore;
    public Text lbGetMoney;
    /// <summary>
    /// Score picked in UpdateContent, shared by the label and OnClickGetScore, and reset to 0 on
    /// close.
    /// </summary>
    int score;

    private Data _data;
    public class Data
    {
        public int dlogID;
        public Action RedBagADOverCallBack;
        public bool isSpecialScore;
    }

    void Start()
    {
        BtnClick();
    }

    public override void Show(object data)
    {
        // The plain claim button's visibility depends on NetEarnedMgr. The crit button is shown on
        // every open.
        var vis = Singleton<NetEarnedMgr>.Instance.IsShowNormalGetScoreBtn();
        btnGetScore.gameObject.SetActive(vis);
        btnGetBaojiScore.gameObject.SetActive(true);
        _data = data as Data;
        MoveInScreen();
        UpdateContent();

    }

    void UpdateContent()
    {
        if (_data.isSpecialScore)
        {
            score = Singleton<NetEarnedMgr>.Instance.redBagYuNormalScore;
        }
        else
        {
            score = Singleton<NetEarnedMgr>.Instance.GetNormalScore();
        }
        Singleton<NetEarnedMgr>.Instance.getNormalScore = score;
        lbGetScore.text = score + "积分";
        lbGetMoney.text = string.Format("可兑换{0}元", Singleton<NetEarnedMgr>.Instance.GetMoneyByScore(score));
    }

    void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        score = 0;
    }

    void BtnClick()
    {
        btnClose.onClick.AddListener(() => { OnClickBtnClose(); });
        btnGetScore.onClick.AddListener(() => { OnClickGetScore(); });
        btnGetBaojiScore.onClick.AddListener(() => { OnClickGetBaojiScore(); });
    }

    /// <summary>
    /// ******************暴击领取积分
    /// </summary>
    void OnClickGetBaojiScore()
    {
        
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // No score is committed here. The ad controller receives dlogID, CritScore and
        // RedBagADOverCallBack, and this popup only slides out in the first callback.
        PrironorAdController.GetInstance().CheckAndShowVideoAd(9, () =>
        {
            MoveOutScreen();
          
        }, null, _data.dlogID, NetEarnedMgr.AdWatchOverType.CritScore, true, null,_data.RedBagADOverCallBack, null, null, false);
    }
    void OnClickGetScore()
    {
       
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        Singleton<NetEarnedMgr>.Instance.GetScoreTipsAndCommitScore(score);
        TrackUtil.CustomEvent("AD_incentive", _data.dlogID.ToString());
        Debug.LogError("上报领取红包积分dlogID：" + _data.dlogID);

        // Zeroing timer and setting isCao starts the 1.5 second delayed close in Update, counted
        // from this click.
        timer = 0;
        isCao = true;
        btnGetScore.gameObject.SetActive(false);
        btnGetBaojiScore.gameObject.SetActive(false) ;
        _FlyReward(1);

    }
    /// <summary>
    /// timer grows every frame, but it only acts while isCao is set.
    /// </summary>
    float timer = 0;
    bool isCao = false;
    private void Update()
    {
        timer += Time.deltaTime;
        if (timer > 1.5f && isCao == true)
        {
            timer = 0;
            isCao = false;
            // Shows the plain button again before closing. Show sets its visibility anew on the
            // next open.
            btnGetScore.gameObject.SetActive(true);
            MoveOutScreen();
            Singleton<NetEarnedMgr>.Instance.ForceGuide();
            if (_data.RedBagADOverCallBack!=null)
            {
                _data.RedBagADOverCallBack();
            }
        }
    }
    private void _FlyReward(int heart)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.CatEarnMoney);
        // The particle count comes from FlyUtility for an amount of 1. The start spread is
        // particles times 3, with a minimum of 50.
        int particles = FlyUtility.GetNumParticles(heart);

        Sprite sprite = AllOtherSprite.Instance.GetOtherSprite("icon_jifeng2");
        // Particles start at the score label and fly to MenuButton's heart position.
        FlyData catData = new FlyData(0.5f, lbGetScore.rectTransform.position, Mathf.Max(particles * 3.0f, 50.0f));
        FlyData heartData = new FlyData(0.5f, MenuButton.Instance.heartPosition, 0.0f);
        FlyUtility.Apply(SingletonMono<PopupManager>.Instance.canvas, sprite, 1000.0f, particles, catData, heartData);

    }

}
