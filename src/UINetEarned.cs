/*
 * Earnings popup. Show, and Cao (the same refresh without moving in), update balance and score, WX
 * binding display, the 600-score exchange button, forced-guide overlays, the prize pool and the
 * guide hands. The forced guide follows NetEarnedMgr.ForceGuideTixianStep: 1 bind, 2 exchange, 3
 * withdraw, 4 help, and any other value hides the overlay. Handlers advance it 2→3→4→5. Withdrawal
 * goes OpenTixianUI (binding and 0.3 balance checks) → TixianToWeixin request → PullOutMoney
 * showing success. Manager amounts are in hundredths and are divided by 100 for display.
 */
using Game.UI;
using Weldenex;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class UINetEarned : HPopup
{
    public const string NAME = "UINetEarned";
    public Button btnClose;

    public Button btnOpenTixianUI;

    public Button btnBindWX;

    public Text txtScore;

    public Text txtMoney;

    public Image imgWXIcon;

    public Text txtWXNick;

    public Text txtJiangchi;   //奖池

    public GameObject objTixianRoot;

    public Button btnTixianToWeixin;

    public Button btnCloseTixianToWeixin;

    public Text txtTixianMoney;

    public Text txtTixianToWeixinNick;

    public GameObject objTixianSuccessRoot;

    public Button btnCloseTixianSuccessToWeixin;

    public Text txtTixianSuccessMoney;

    public Text txtTixianSuccessToWeixinNick;


    public Button btnHelp;

    public Button btnHelpClose;

    public GameObject objHelp;

    public Button sixBaiScoreBtn;

    /// <summary>
    /// Assigned in Awake, so it is null until an instance has awakened, and the most recently
    /// awakened instance replaces any earlier one. The handlers use it to re-apply the guide state.
    /// </summary>
    public static UINetEarned Instance;

    public GameObject objFoeceGuideRoot;  //强制绑定微信 兑换积分 提现 引导

    public GameObject objGuideBindWX;  //强制绑定微信点击绑定微信 引导手

    public Button btnGuideBindWX;

    public GameObject objGuideScoreExchange;  //强制绑定微信积分兑换引导手

    public Button btnGuideScoreExchange;


    public GameObject objGuideTixian;

    public Button btnGuideTixian;

    public GameObject objGuideHelp;

    public Button btnGuideHelp;

    public GameObject objHandDuihuan;
    public GameObject objHandClose;
    private void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {
        BtnClick();
    }

    public void UpdateJiangchi()
    {
        // money_pool is in hundredths: 12345 displays as "123.45元".
        txtJiangchi.text = Singleton<NetEarnedMgr>.Instance.jiangchiData.money_pool / 100f + "元";
    }

    public void UpdateJiangchiTixianSuccess()
    {
        // Unlike UpdateJiangchi, the value returned here is shown as-is, without dividing by 100.
        txtJiangchi.text = Singleton<NetEarnedMgr>.Instance.TixianSuccessGetJiangchi() + "元";
    }

    /// <summary>
    /// Repeats Show's refresh without MoveInScreen, so an already open panel can be brought up to
    /// date.
    /// </summary>
    public void Cao()
    {
        UpdateContent();
        UpdateWXUserData();
        SetBtnConverState();
        SetForceGuideState();
        UpdateJiangchi();

        Debug.LogError("引导第一个兑换手显示step:  "+Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan);
        // The exchange hand shows only at step 1 and the close hand only at step 2. objHandDuihuan
        // must carry a Canvas, because GetComponent returns null otherwise and the
        // sortingLayerName assignment throws.
        objHandDuihuan.SetActive(Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan ==1);
        objHandDuihuan.GetComponent<Canvas>().sortingLayerName = "Popup";
        objHandClose.SetActive(Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan == 2);
    }

    public override void Show(object data)
    {
        MoveInScreen();
        UpdateContent();

        UpdateWXUserData();

        SetBtnConverState();

        SetForceGuideState();

        UpdateJiangchi();

        Debug.LogError("引导第一个兑换手显示step:  " + Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan);
        objHandDuihuan.SetActive(Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan == 1);
        objHandDuihuan.GetComponent<Canvas>().sortingLayerName = "Popup";
        objHandClose.SetActive(Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan == 2);
    }
    /// <summary>
    /// Same close-hand rule as Show, plus moving the close hand's Canvas to the Popup sorting
    /// layer. This also requires a Canvas on objHandClose.
    /// </summary>
    public void SetClsoeHand()
    {
        objHandClose.SetActive(Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan == 2);
        objHandClose.GetComponent<Canvas>().sortingLayerName = "Popup";
    }
    /// <summary>
    /// 设置600兑换按钮状态
    /// </summary>
    public void SetBtnConverState()
    {
        // Disabling the Button component stops it handling clicks. That happens whenever
        // RecoreScoreConvert is non-zero, and the button is then tinted gray.
        sixBaiScoreBtn.enabled = Singleton<NetEarnedMgr>.Instance.RecoreScoreConvert==0; //true为正常状态，
        if (sixBaiScoreBtn.enabled)
        {

        }
        else
        {
            sixBaiScoreBtn.GetComponent<Image>().color = Color.gray;
            Debug.LogError("sixBaiScoreBtn.GetComponent<Image>().color:  gray");
        }
    }
    void UpdateContent()
    {
        // balance is in hundredths: 150 displays as "1.5".
        txtMoney.text = (Singleton<NetEarnedMgr>.Instance.netEarnedData.balance / 100f).ToString();
        txtScore.text = (Singleton<NetEarnedMgr>.Instance.netEarnedData.score).ToString();
    }

    public void OnClickBtnClose()
    {
        // At first-guide step 1 or 2, closing ends that guide (sets it to 99) and opens tutorial 5
        // before the panel moves out.
        if(Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan == 1 || Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan == 2)
        {
            Singleton<NetEarnedMgr>.Instance.FirstGuideGetNewCatToScoreDuihuan = 99;
            Debug.LogError("关闭兑换界面，走接下来的原有游戏引导");
            SingletonMono<PopupManager>.Instance.ShowPopupTutorial(5);
        }
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        MoveOutScreen();
    }


    /// <summary>
    /// Called once from Start. Every call adds another full set of listeners, so a second call
    /// would run each handler twice per click.
    /// </summary>
    void BtnClick()
    {
        btnClose.onClick.AddListener(() =>
        {
            OnClickBtnClose();
        });
        btnOpenTixianUI.onClick.AddListener(() =>
        {
            OpenTixianUI();
        });
        btnBindWX.onClick.AddListener(() =>
        {
            BindWX();
        });
        btnHelp.onClick.AddListener(() =>
        {
            Help();
        });
        btnHelpClose.onClick.AddListener(() =>
        {
            HelpClose();
        });
        btnTixianToWeixin.onClick.AddListener(() =>
        {
            TixianToWeixin();
        });
        btnCloseTixianToWeixin.onClick.AddListener(() =>
        {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            objTixianRoot.SetActive(false);
            // Closing the withdraw confirmation at step 3 advances to step 4 whether or not
            // IsTestForceGuideTixian is set.
            if (Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep == 3)
            {
                Debug.LogError("强制引导去查看帮助");
                Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep = 4;
                Instance.SetForceGuideState();
            }
        });
        btnCloseTixianSuccessToWeixin.onClick.AddListener(() =>
        {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            objTixianSuccessRoot.SetActive(false);
        });
        btnGuideBindWX.onClick.AddListener(() =>
        {
            GuideBindWX();
        });
        btnGuideScoreExchange.onClick.AddListener(() =>
        {
            GuideScoreExchange();
        });
        btnGuideTixian.onClick.AddListener(() =>
        {
            GuideTixian();
        });
        btnGuideHelp.onClick.AddListener(() =>
        {
            GuideHelp();
        });
    }

    /// <summary>
    /// Each step from 1 to 4 shows exactly one hand plus the overlay root. Step 0, step 5 and any
    /// other value hide everything.
    /// </summary>
    public void SetForceGuideState()
    {
        var state = Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep;
        if (state == 1)
        {
            SetForceGuideObj(true, false, false, false, true);
        }
        else if (state == 2)
        {
            SetForceGuideObj(false, true, false, false, true);
        }
        else if (state == 3)
        {
            SetForceGuideObj(false, false, true, false, true);
        }
        else if (state == 4)
        {
            SetForceGuideObj(false, false, false, true, true);
        }
        else
        {
            SetForceGuideObj(false, false, false, false, false);
        }
    }

    /// <summary>
    /// Only the overlay root and the four hand objects are touched. The step value itself is never
    /// changed here.
    /// </summary>
    private void SetForceGuideObj(bool bindWXIsShow, bool scoreExchangeIsShow, bool tixianIsShow, bool helpIsShow, bool forceGuideIsShow)
    {
        objFoeceGuideRoot.SetActive(forceGuideIsShow);
        objGuideBindWX.SetActive(bindWXIsShow);
        objGuideScoreExchange.SetActive(scoreExchangeIsShow);
        objGuideTixian.SetActive(tixianIsShow);
        objGuideHelp.SetActive(helpIsShow);
    }

    void GuideBindWX()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // Hides the overlay without changing the step. The step stays 1 until something else
        // changes it, so the next SetForceGuideState shows the bind hand again.
        SetForceGuideObj(false, false, false, false, false);

        Debug.LogError("调用java 绑定微信");
        Singleton<NetEarnedMgr>.Instance.LoginToWX();
    }

    void GuideScoreExchange()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // At step 1 the exchange is refused and the overlay stays as it is.
        if (Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep == 1)
        {
            PopupFloatingTips.ShowTips("请先绑定微信");
            Debug.LogError("请先绑定微信");
            return;
        }
        SetForceGuideObj(false, false, false, false, false);

        // The advance to step 3 happens before the score check, so it takes place even when the
        // exchange is then refused for too few points.
        if (Singleton<NetEarnedMgr>.Instance.IsTestForceGuideTixian&&Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep == 2)
        {
            Debug.LogError("强制引导去提现");
            Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep = 3;
            Instance.SetForceGuideState();
        }
        // Always a fixed request of 600 points for 0.3; any score of 600 or more qualifies.
        if (Singleton<NetEarnedMgr>.Instance.netEarnedData.score < 600)
        {
            Debug.LogError("积分不足，无法兑换，score: 600 ");
            PopupFloatingTips.ShowTips("积分不足，无法兑换");
            return;
        }
        else
        {
            Singleton<NetEarnedMgr>.Instance.RequestScoreToMoney(600, 0.3f);
        }
       
    }

    void GuideTixian()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SetForceGuideObj(false, false, false, false, false);
        OpenTixianUI();
        // OpenTixianUI runs first, and the step advance does not depend on whether it refused for
        // binding or for balance.
        if (Singleton<NetEarnedMgr>.Instance.IsTestForceGuideTixian && Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep == 3)
        {
           Debug.LogError("强制引导去查看帮助");
            Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep = 4;
            Instance.SetForceGuideState();
        }
    }

    void GuideHelp()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SetForceGuideObj(false, false, false, false, false);
        Help();
    }


    /// <summary>
    /// Only sends the request. The success panel is shown by PullOutMoney.
    /// </summary>
    void TixianToWeixin()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        Singleton<NetEarnedMgr>.Instance.RequestGetMoney();
    }
    void OpenTixianUI()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        var isBindWX = Singleton<NetEarnedMgr>.Instance.IsWXBinding();
        if (isBindWX)
        {
            float money = Singleton<NetEarnedMgr>.Instance.netEarnedData.balance / 100f;
            // A balance of 29 gives 0.29 and is refused; 30 gives 0.3 and passes, because 30 /
            // 100f equals the literal 0.3f.
            if (money < 0.3f)
            {
                PopupFloatingTips.ShowTips("余额不足0.3元，无法提现");
                return;
            }
            objTixianRoot.SetActive(true);
            txtTixianMoney.text = "¥ " + money;
            txtTixianToWeixinNick.text = Singleton<NetEarnedMgr>.Instance.GetWXUserNick();
        }
        else
        {
            PopupFloatingTips.ShowTips("请先绑定微信");
        }
    }

    void Help()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        objHelp.gameObject.SetActive(true);
        // Opening help by any path completes step 4 by moving it to 5, after which
        // SetForceGuideState hides every guide object.
        if (Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep == 4)
        {
            Debug.LogError("强制600积分提现引导完成");
            Singleton<NetEarnedMgr>.Instance.ForceGuideTixianStep = 5;
            SetForceGuideState();
        }

    }

    void HelpClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        objHelp.gameObject.SetActive(false);
    }

    void BindWX()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        Debug.LogError("调用java 绑定微信");

        Singleton<NetEarnedMgr>.Instance.LoginToWX();
    }


    /// <summary>
    /// Public entry point for refreshing only the balance and score texts.
    /// </summary>
    public void UpdateScoreAndMoney()
    {
        UpdateContent();
    }

    /// <summary>
    /// money is in hundredths like balance: 30 displays as "¥ 0.3". The balance and score are
    /// refreshed afterwards.
    /// </summary>
    public void PullOutMoney(float money)//提现
    {
        objTixianRoot.SetActive(false);
        objTixianSuccessRoot.SetActive(true);
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        txtTixianSuccessMoney.text = "¥ " + money / 100f;
        txtTixianSuccessToWeixinNick.text = Singleton<NetEarnedMgr>.Instance.GetWXUserNick();
        UpdateContent();
    }

    public void UpdateWXUserData()
    {
        var bind = Singleton<NetEarnedMgr>.Instance.IsWXBinding();

        // The bind button is visible only while the account is not bound.
        btnBindWX.gameObject.SetActive(!bind);

        if (bind)
        {
            txtWXNick.text = Singleton<NetEarnedMgr>.Instance.GetWXUserNick();
        }
        else
        {
            imgWXIcon.sprite.name = string.Empty;
            txtWXNick.text = "未绑定";
        }
    }
}
