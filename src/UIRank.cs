/*
 * Popup that shows the player and guild leaderboards on two tabs, together with the weekly reward
 * box and its rules. Show copies the current player ranking, guild ranking and week-reward data
 * from HRankManager. _UpdateContent then gives each infinite list only the row indices 0..n-1; the
 * item renderers look up their rows in the manager by that index. Start wires every button once.
 * Claiming the weekly box grants hearts, saves the reward data's ctime under
 * "RankGetWeekRewardTime" and offers a video ad that grants the same amount again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIRank : HPopup
{
    public const string NAME = "PopupRank";

    private enum RankType
    {
        PlayerRank,
        GuildRank
    }

    public Button btnClose;

    public Button btnTips;
    public Image imgBox;
    public Image imgBoxRedPoint;
    public Text txtMyRank;
    public Text txtMyName;
    public Text txtMyCash;

    public GameObject tips;
    public Button btnTipsClose;
    public Transform[] items;

    public Button btnTitle;

    public GameObject weekReward;
    public Button btnWeekClose;
    public Button btnAdvertisement;
    public Text txtTopWeekCash;
    public Text txtBottomWeekCash;

    public DynamicInfinityListRenderer m_Dl;
    private HRankManager.RankData rankingData;
    private HRankManager.WeekRankRewardData weekRankData;

    public DynamicInfinityListRenderer guildDI;
    public Button btnGuildTab, btnPlayerTab;
    public GameObject objGuild, objPlayer;
    public Text txtGuildRank;
    public Text txtGuildName;
    public Text txtGuildCash;

    /// <summary>
    /// Index 0 is the colour of the selected tab and index 1 the colour of the other tab, as
    /// applied in PlayerRankIsShow.
    /// </summary>
    private Color[] btnColors = new Color[] {
        new Color(248 / 255f, 238 / 255f, 216 / 255f),
        new Color(233 / 255f, 145 / 255f, 45 / 255f)
    };

    private HRankManager.RankData guildRankingData;
    private RankType rankType;

    /// <summary>
    /// Listeners are added once here and not in Show, so reopening the popup does not stack
    /// duplicate handlers.
    /// </summary>
    void Start()
    {
        BtnClick();
    }

    public override void Show(object data)
    {
        rankingData = Singleton<HRankManager>.Instance.rankingData;
        weekRankData = Singleton<HRankManager>.Instance.weekRankRewardData;
        guildRankingData = Singleton<HRankManager>.Instance.guildRankingData;
        MoveInScreen();
        _UpdateContent();
        // The banner opened here is removed in OnClickBtnClose.
        PrironorAdController.GetInstance().CheckAndShowBannerAd(3);
    }

    void _UpdateContent()
    {
        var playerList = rankingData.ranking_list;
        // OnSelectHandler is empty, so selecting a row does nothing.
        m_Dl.InitRendererList(OnSelectHandler, null);

        // The list receives indices, not rows. With 3 entries it gets [0, 1, 2], and UIRankItem
        // reads rankingData.ranking_list[idx] from the manager.
        var idxListPlayer = new List<int>();
        for (int i = 0; i < playerList.Length; i++)
        {
            idxListPlayer.Add(i);
        }
        m_Dl.SetDataProvider(idxListPlayer);

        var guildList = guildRankingData.ranking_list;
        // Guild rows render through UIRankGuildItem, which reads guildRankingData by the same kind
        // of index.
        guildDI.InitRendererList(OnSelectHandler, null);

        var idxListGuild = new List<int>();
        for (int i = 0; i < guildList.Length; i++)
        {
            idxListGuild.Add(i);
        }
        guildDI.SetDataProvider(idxListGuild);

        // The player tab is selected each time the popup opens.
        PlayerRankIsShow(true);
        UpdateMyRank();
        UpdateGuildRank();
    }

    private void PlayerRankIsShow(bool isShow)
    {
        objPlayer.SetActive(isShow);
        objGuild.SetActive(!isShow);
        btnPlayerTab.GetComponent<Image>().color = isShow ? btnColors[0] : btnColors[1];
        btnGuildTab.GetComponent<Image>().color = isShow ? btnColors[1] : btnColors[0];
    }

    void OnSelectHandler(DynamicInfinityItem item)
    {
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);


        // Leaves both panels active on close; the next Show selects the player tab again through
        // PlayerRankIsShow(true).
        objPlayer.SetActive(true);
        objGuild.SetActive(true);

        MoveOutScreen();
        PrironorAdController.GetInstance().RemoveBannerAd();
    }

    private void BtnClick()
    {
        btnClose.onClick.AddListener(() => { OnClickBtnClose(); });
        btnTips.onClick.AddListener(() => { UpdateRankTips(); });
        btnTipsClose.onClick.AddListener(() => { tips.SetActive(false); });
        btnWeekClose.onClick.AddListener(() => { weekReward.SetActive(false); });
        imgBox.GetComponent<Button>().onClick.AddListener(() => { UpdateWeekReward(); });

        btnAdvertisement.onClick.AddListener(() => { BtnBoardOnClick(); });

        btnTitle.onClick.AddListener(() => { SingletonMono<PopupManager>.Instance.ShowHPopup("PopupRankTitle", null); });

        btnPlayerTab.onClick.AddListener(() => { PlayerRankIsShow(true); });
        btnGuildTab.onClick.AddListener(() => { PlayerRankIsShow(false); });
    }


    /// <summary>
    /// Hides the ad button first so it cannot be pressed again while the ad plays. The completion
    /// callback grants rewards[0].count hearts again and flies them out from the top reward text.
    /// </summary>
    private void BtnBoardOnClick()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        btnAdvertisement.gameObject.SetActive(false);

        PrironorAdController.GetInstance().CheckAndShowVideoAd(8, () =>
        {
            int heart = weekRankData.rewards[0].count;
            Singleton<HApartmentManager>.Instance.IncreaseHeart(heart);
            _FlyReward(heart, txtTopWeekCash.transform);
            TrackUtil.CustomEvent("daily_sign", "SendLove", "" + heart);//打点
        }, null, 29, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
    }

    /// <summary>
    /// Gets the particle count from the heart amount and flies the icons to the apartment heart
    /// counter by default. In Business mode it retargets to the counter of the current business
    /// scene; any other scene type keeps the apartment target. The start spread is max(n × 3, 50):
    /// 10 particles give 50, and 20 give 60.
    /// </summary>
    private void _FlyReward(int heart, Transform trans)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.CatEarnMoney);

        var numParticles = Game.UI.Utility.FlyUtility.GetNumParticles(heart);
        var icon = AllOtherSprite.Instance.GetOtherSprite("icon_heart_big");

        Vector3 from = trans.position;
        Vector3 to = HApartmentHomeUI.instance.heartPosition;

        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business)
        {
            switch (SingletonMono<HCatSceneManager>.Instance.businessSceneType)
            {
                case HCatSceneManager.BusinessSceneType.Default:
                    to = HBusinessHomeUI.instance.heartBPlant.position;
                    break;
                case HCatSceneManager.BusinessSceneType.CatBringUp:
                    to = HBusinessHomeUI.instance.heartCatBringUp.position;
                    break;
                case HCatSceneManager.BusinessSceneType.Shop:
                    to = HBusinessHomeUI.instance.heartBShop.position;
                    break;
                default:
                    break;
            }
        }

        Game.UI.Utility.FlyUtility.Apply(
            SingletonMono<PopupManager>.Instance.canvas,
            icon,
            1000f,
            numParticles,
            new Game.UI.Utility.FlyData(
                0.5f,
                from,
                Mathf.Max(numParticles * 3f, 50f)
            ),
            new Game.UI.Utility.FlyData(
                0.5f,
                to,
                0f
            ),
            null);
    }

    void UpdateMyRank()
    {
        // A rank of -1 means the player is not ranked and shows the localized "not ranked" text.
        int rank = rankingData.my_ranking.rank;

        if (rank.Equals(-1))
        {
            txtMyRank.text = HLocalizationManager.Localize("tip_not_rank");
        }
        else
        {
            txtMyRank.text = rankingData.my_ranking.rank.ToString();
        }

        txtMyName.text = Singleton<HUserProfileManager>.Instance.profile.nickName;
        txtMyCash.text = rankingData.my_ranking.value.ToString();

        // One check drives the box colour, the red dot and whether the box button responds.
        bool isCanClick = Singleton<HRankManager>.Instance.WeekRewardBoxIsCanClick();
        imgBox.color = isCanClick ? Color.white : Color.gray;
        imgBoxRedPoint.gameObject.SetActive(isCanClick);
        imgBox.GetComponent<Button>().enabled = isCanClick;
    }

    void UpdateGuildRank()
    {
        int rank = guildRankingData.my_ranking.rank;
        // As with the player, -1 means the guild is not ranked. The guild name comes from
        // extrasData.
        if (rank.Equals(-1))
        {
            txtGuildRank.text = HLocalizationManager.Localize("tip_not_rank");
        }
        else
        {
            txtGuildRank.text = guildRankingData.my_ranking.rank.ToString();
        }

        txtGuildName.text = guildRankingData.my_ranking.extrasData.name;
        txtGuildCash.text = guildRankingData.my_ranking.value.ToString();
    }

    void UpdateRankTips()
    {
        tips.SetActive(true);
        // Fills up to 7 fixed slots, so items must hold at least 7 transforms. Slots past
        // rules.Length are hidden. For example, 4 rules fill slots 0 to 3 and hide slots 4 to 6.
        // Each slot shows the first reward count and the rule's ranking label.
        for (var i = 0; i < 7; i++)
        {
            var item = items[i];
            item.gameObject.SetActive(i < weekRankData.rules.Length);
            if (i >= weekRankData.rules.Length)
            {
                continue;
            }
            HRankManager.WeekRankRule data = weekRankData.rules[i];
            item.Find("BG/HeartValue").GetComponent<Text>().text = data.rewards[0].count.ToString();
            item.Find("BgRank/LbRank").GetComponent<Text>().text = data.ranking;
        }
    }

    /// <summary>
    /// Grants the hearts as soon as the panel opens, before any ad is watched. It then saves ctime
    /// and greys and disables the box for this session.
    /// </summary>
    void UpdateWeekReward()
    {
        if (!Singleton<HRankManager>.Instance.WeekRewardBoxIsCanClick())
        {
            return;
        }

        weekReward.SetActive(true);
        btnAdvertisement.gameObject.SetActive(true);

        // The text and the grant are skipped when there are no rewards, but ctime is still saved.
        if (weekRankData.rewards != null && weekRankData.rewards.Length > 0)
        {
            txtTopWeekCash.text = "x" + weekRankData.rewards[0].count.ToString();
            txtBottomWeekCash.text = weekRankData.rewards[0].count.ToString();
            Singleton<HApartmentManager>.Instance.IncreaseHeart(weekRankData.rewards[0].count);
        }

        PlayerPrefsExt.SetInt("RankGetWeekRewardTime", weekRankData.ctime);
        PlayerPrefsExt.Save();

        imgBox.color = Color.gray;
        imgBoxRedPoint.gameObject.SetActive(false);
        imgBox.GetComponent<Button>().enabled = false;
    }
}
