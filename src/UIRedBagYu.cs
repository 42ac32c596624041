/*
 * Popup that shows a random score from 30 to 50 and a claim button that plays a rewarded video.
 * UpdateContent stores the score in NetEarnedMgr.redBagYuNormalScore, where UIRedBagScore reads it
 * when its Data.isSpecialScore is set. Show must receive a non-null Data for the title, dlogID and
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Game.UI.Utility;
using System;
/// <summary>
/// 红包余额界面
/// </summary>
public class UIRedBagYu : HPopup
{
    public const string NAME = "UIRedBagYu";
    public Button btnClose;
    public Button btnGetScore;
    public Text lbGetScoreUp;
    public Text lbGetScoreDown;

    public Text lbTitle;
    private Data _data;
    public class Data
    {
        public int dlogID;
        public string title;
        public Action RedBagADOverCallBack;
    }

    void Start()
    {
        BtnClick();
    }

    public override void Show(object data)
    {
        Debug.LogError("打开天降红包界面2");
        _data = data as Data;
        MoveInScreen();
        UpdateContent();

    }

    void UpdateContent()
    {     
        // The float Range includes both ends and the cast truncates, so 42.7 becomes 42. The
        // result is 50 only for an exact 50.0.
        int score = (int)UnityEngine.Random.Range(30f, 50f);
        Singleton<NetEarnedMgr>.Instance.redBagYuNormalScore = score;
        lbGetScoreUp.text = score.ToString();
        lbGetScoreDown.text = score.ToString();
        lbTitle.text = _data.title;
    }

    void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }

    void BtnClick()
    {
        btnClose.onClick.AddListener(() => { OnClickBtnClose(); });
        btnGetScore.onClick.AddListener(() => { OnClickGetScore(); });
    }

    void OnClickGetScore()
    {

        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // No score is granted here. The ad controller receives dlogID, the ShowRedBag type and the
        // callback, and this popup only slides out in the first callback.
        PrironorAdController.GetInstance().CheckAndShowVideoAd(9, () =>
        {

            
            MoveOutScreen();

        },null, _data.dlogID, NetEarnedMgr.AdWatchOverType.ShowRedBag, true,null,_data.RedBagADOverCallBack, null, null ,true);


    }
}
