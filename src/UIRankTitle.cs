/*
 * Popup for claiming titles earned by last week's rank. Start subscribes _UpdateContent to
 * eventLastWeekRank and requests last week's data. When the event fires, each of the four buttons
 * is enabled and coloured according to whether HRankManager reports that title as claimable.
 * Clicking a claimable title saves lastWeekRank.ctime under that title's key, then greys and
 * disables the button. Titles 1 to 3 are checked with RankTitleIsCanClick and their position, and
 * title 4 with RankTitleIsCanClick2.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRankTitle : HPopup
{
    public const string NAME = "PopupRankTitle"; // 弹窗名

    public Button btnClose;
    public Button btnTitle1;
    public Button btnTitle2;
    public Button btnTitle3;
    public Button btnTitle4;
    /// <summary>
    /// These are the PlayerPrefs keys for the four buttons, in button order; the claim checks read
    /// them and the clicks write them.
    /// </summary>
    private string[] lastWeekRankTitleKey = new string[] {"rankTitle1", "rankTitle2", "rankTitle3", "rankTitle4"};
    /// <summary>
    /// Colour for claimable buttons; unclaimable buttons are grey.
    /// </summary>
    private Color blue = new Color(120 / 255f, 229 / 255f, 11 / 255f);

    void Start()
    {
        // Subscribes before sending the request, so a reply that raises the event is not missed.
        // OnClickBtnClose removes the handler.
        Singleton<HRankManager>.Instance.eventLastWeekRank += _UpdateContent;
        Singleton<HRankManager>.Instance.LastWeekRankRequest();
    }


    public override void Show(object data)
    {
        BtnClick();
        MoveInScreen();
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        Singleton<HRankManager>.Instance.eventLastWeekRank -= _UpdateContent;
    }

    private void BtnClick()
    {
        btnClose.onClick.AddListener(() => { OnClickBtnClose(); });
        btnTitle1.onClick.AddListener(() => { BtnTitleOnClick1(); });
        btnTitle2.onClick.AddListener(() => { BtnTitleOnClick2(); });
        btnTitle3.onClick.AddListener(() => { BtnTitleOnClick3(); });
        btnTitle4.onClick.AddListener(() => { BtnTitleOnClick4(); });
    }

    void BtnTitleOnClick1()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // Checks title 1 against last week's player rank. Nothing is saved when the check fails.
        if (!Singleton<HRankManager>.Instance.RankTitleIsCanClick(lastWeekRankTitleKey[0], Singleton<HRankManager>.Instance.lastWeekRank.my_ranking.rank, 1))
        {
            return;
        }

        // Saving last week's ctime under the title key marks the title as claimed for that week.
        PlayerPrefsExt.SetInt(lastWeekRankTitleKey[0], Singleton<HRankManager>.Instance.lastWeekRank.ctime);
        PlayerPrefsExt.Save();
        btnTitle1.enabled = false;
        btnTitle1.GetComponent<Image>().color = Color.gray;
    }

    void BtnTitleOnClick2()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        if (!Singleton<HRankManager>.Instance.RankTitleIsCanClick(lastWeekRankTitleKey[1], Singleton<HRankManager>.Instance.lastWeekRank.my_ranking.rank, 2))
        {
            return;
        }

        PlayerPrefsExt.SetInt(lastWeekRankTitleKey[1], Singleton<HRankManager>.Instance.lastWeekRank.ctime);
        PlayerPrefsExt.Save();
        btnTitle2.enabled = false;
        btnTitle2.GetComponent<Image>().color = Color.gray;
    }

    void BtnTitleOnClick3()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        if (!Singleton<HRankManager>.Instance.RankTitleIsCanClick(lastWeekRankTitleKey[2], Singleton<HRankManager>.Instance.lastWeekRank.my_ranking.rank, 3))
        {
            return;
        }

        PlayerPrefsExt.SetInt(lastWeekRankTitleKey[2], Singleton<HRankManager>.Instance.lastWeekRank.ctime);
        PlayerPrefsExt.Save();
        btnTitle3.enabled = false;
        btnTitle3.GetComponent<Image>().color = Color.gray;
    }

    void BtnTitleOnClick4()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // Title 4 uses RankTitleIsCanClick2, which takes no position argument.
        if (!Singleton<HRankManager>.Instance.RankTitleIsCanClick2(lastWeekRankTitleKey[3], Singleton<HRankManager>.Instance.lastWeekRank.my_ranking.rank))
        {
            return;
        }

        PlayerPrefsExt.SetInt(lastWeekRankTitleKey[3], Singleton<HRankManager>.Instance.lastWeekRank.ctime);
        PlayerPrefsExt.Save();
        btnTitle4.enabled = false;
        btnTitle4.GetComponent<Image>().color = Color.gray;
    }

    /// <summary>
    /// Runs when last week's data arrives. It recomputes all four claim checks and sets each
    /// button's enabled state and colour to match.
    /// </summary>
    void _UpdateContent()
    {
        bool is1 = Singleton<HRankManager>.Instance.RankTitleIsCanClick(lastWeekRankTitleKey[0], Singleton<HRankManager>.Instance.lastWeekRank.my_ranking.rank, 1);
        bool is2 = Singleton<HRankManager>.Instance.RankTitleIsCanClick(lastWeekRankTitleKey[1], Singleton<HRankManager>.Instance.lastWeekRank.my_ranking.rank, 2);
        bool is3 = Singleton<HRankManager>.Instance.RankTitleIsCanClick(lastWeekRankTitleKey[2], Singleton<HRankManager>.Instance.lastWeekRank.my_ranking.rank, 3);
        bool is4 = Singleton<HRankManager>.Instance.RankTitleIsCanClick2(lastWeekRankTitleKey[3], Singleton<HRankManager>.Instance.lastWeekRank.my_ranking.rank);

        btnTitle1.enabled = is1;
        btnTitle2.enabled = is2;
        btnTitle3.enabled = is3;
        btnTitle4.enabled = is4;

        btnTitle1.GetComponent<Image>().color = is1 ? blue : Color.gray;
        btnTitle2.GetComponent<Image>().color = is2 ? blue : Color.gray;
        btnTitle3.GetComponent<Image>().color = is3 ? blue : Color.gray;
        btnTitle4.GetComponent<Image>().color = is4 ? blue : Color.gray;
    }
}
