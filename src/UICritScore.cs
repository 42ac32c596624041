/*
 * Popup that offers a score reward. Show stores the Data, asks NetEarnedMgr for the score (crit or
 * not) and displays it with its money equivalent. Claiming commits the score, logs a tracking
 * event, hides the claim button and flies reward icons. About 1.5 s later Update closes the popup
 * and runs the Data callbacks. Closing instead resets the score and runs the close callback. Both
 * paths set ForceGuideCritScorePanelHnad to 1, which keeps the guide hand hidden on later Shows.
 */
using Game.UI;
using Game.UI.Utility;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UICritScore : HPopup
{
    /// <summary>
    /// Show must receive a Data instance. Any other object makes the as-cast null, and
    /// UpdateContent then throws on _data.isCrit.
    /// </summary>
    Data _data;
    public const string NAME = "UICritScore";

    public Button btnClose;

    public Button btnGetScore;

    public Text lbGetScore;  //红包积分

    public Text lbGetMoney;  //红包提示语

    int score;
    public GameObject objHand;

    /// <summary>
    /// timer runs every frame but only matters while isCao is true. The claim resets it to 0, so
    /// the delay is measured from the click.
    /// </summary>
    private float timer;
    private bool isCao = false;
    // Use this for initialization
    void Start()
    {
        BtnClick();
    }

    public override void Show(object data)
    {
        _data = data as Data;
        btnGetScore.gameObject.SetActive(true);
        MoveInScreen();
        UpdateContent();

        // The hand appears only while the manager's flag is still 0, that is, before either close
        // or claim has set it to 1.
        objHand.SetActive(Singleton<NetEarnedMgr>.Instance.ForceGuideCritScorePanelHnad == 0);
    }

    void UpdateContent()
    {
        score = Singleton<NetEarnedMgr>.Instance.GetCritScore(_data.isCrit);
        lbGetScore.text = score + "积分";
        lbGetMoney.text = string.Format("可兑换{0}元", Singleton<NetEarnedMgr>.Instance.GetMoneyByScore(score));
    }




    public class Data
    {
        public int dlogID;
        public bool isCrit;
        public Action action;
        public Action actionSoonClickOk;
        public Action actionClickClose;
        public Action RedBagADOverCallBack;
    }

    void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        MoveOutScreen();
        score = 0;

        // Setting this to 99 means that a later completed claim (in Update) also calls
        // actionClickClose.
        Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan = 99;

        if (_data.actionClickClose != null)
        {
            _data.actionClickClose();
        }

        Singleton<NetEarnedMgr>.Instance.ForceGuideCritScorePanelHnad = 1;
    }

    void BtnClick()
    {
        btnClose.onClick.AddListener(() =>
        {
            OnClickBtnClose();
        });
        btnGetScore.onClick.AddListener(() =>
        {
            OnClickGetScore();
        });
    }

    void OnClickGetScore()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        Singleton<NetEarnedMgr>.Instance.GetScoreTipsAndCommitScore(score);

        string dlogKey= "AD_incentive";
        // The tracking key depends only on isCrit. The dlogID goes along as the event value.
        if (_data.isCrit)
        {
            dlogKey = "AD_incentive_crit";
        }
        else
        {
            dlogKey = "AD_incentive";
        }
        TrackUtil.CustomEvent(dlogKey, _data.dlogID.ToString(), string.Empty, string.Empty);
        Debug.LogError("上报领取红包积分dlogID："+ _data.dlogID);
        timer = 0;
        isCao = true;
        btnGetScore.gameObject.SetActive(false);
        _FlyReward(1);

        if (_data.actionSoonClickOk != null)
        {
            _data.actionSoonClickOk();
        }
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        // Fires once, more than 1.5 s after a claim. The callbacks then run in this order: action,
        // actionClickClose (only when the guide flag is 99), RedBagADOverCallBack, then
        // ForceGuide.
        if (timer > 1.5f && isCao)
        {
            timer = 0;
            isCao = false;
            btnGetScore.gameObject.SetActive(true);
            MoveOutScreen();
            if (_data.action != null)
            {
                _data.action();
            }

            if(Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan == 99 && _data.actionClickClose != null)
            {
                //以后获得新猫也要关闭获得猫界面
                Debug.LogError("以后获得新猫，关闭获得猫界面");
                _data.actionClickClose();
            }
            if (_data.RedBagADOverCallBack != null)
            {
                _data.RedBagADOverCallBack();
            }

            Singleton<NetEarnedMgr>.Instance.ForceGuide();
            Singleton<NetEarnedMgr>.Instance.ForceGuideCritScorePanelHnad = 1;
        }
    }

    /// <summary>
    /// heart is turned into a particle count. Two 0.5 s FlyData legs follow: one at the score label
    /// with spread max(count × 3, 50), the other at the menu heart position with no spread. For
    /// example, 10 particles give 50 and 20 give 60.
    /// </summary>
    void _FlyReward(int heart)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.CatEarnMoney);

        var spriteHeart = AllOtherSprite.Instance.GetOtherSprite("icon_jifeng2");
        var toPos = lbGetScore.rectTransform.position;
        var fromPos = MenuButton.Instance.heartPosition;

        var numHeart = FlyUtility.GetNumParticles(heart);

        FlyUtility.Apply(SingletonMono<PopupManager>.Instance.canvas, spriteHeart, 1000f, numHeart,
            new FlyData(0.5f, toPos, Mathf.Max(numHeart * 3f, 50f)),
            new FlyData(0.5f, fromPos, 0f), null);
    }

}
