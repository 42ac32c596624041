/*
 * Daily video popup that grants money plus a box after a rewarded video. Show draws or reuses a
 * stored roll for the box tier and scales the player's earning rate into a money amount. A
 * completed video records the watch and refreshes the popup, so the receive button replaces the
 * watch button. Receiving needs a free stand slot; it then grants the box and money, plays a coin
 * flight and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HPopupDailyVideo : HPopup
{
    public const string NAME = "PopupDailyVideo";

    [SerializeField]
    private Text _txtBoxName;

    [SerializeField]
    private Text _txtCount;

    [SerializeField]
    private GameObject _btnReceive;

    [SerializeField]
    private GameObject _btnWatch;

    private int _boxType;

    private float _count;

    public override void Show(object data)
    {
        MoveInScreen();

        var rand = Singleton<HAdShareStateManager>.Instance.state.randDailyVideo;

        // A stored roll below 1 is read as not yet drawn; otherwise the earlier roll is reused, so
        // the reward stays the same across reopenings.
        if (rand < 1)
        {
            rand = Random.Range(0, 100);
            Singleton<HAdShareStateManager>.Instance.RecordDailyVideoRand(rand);
        }

        _count = PlayerPrefsManager.MoneyEarn;

        // Rolls 0-59 give 1200x and box 1, rolls 60-84 give 1500x and box 3, and rolls 85-99 give
        // 3000x and box 2.
        if (rand < 60)
        {
            _count *= 1200f;
            _boxType = 1;
        }
        else if (rand < 85)
        {
            _count *= 1500f;
            _boxType = 3;
        }
        else
        {
            _count *= 3000f;
            _boxType = 2;
        }

        _UpdateContent();
        TrackUtil.CustomEvent("first_video_reward");
    }

    private void _UpdateContent()
    {
        _txtCount.text = SystemTools.ToUnitString(_count);
        _txtBoxName.text = HLocalizationManager.Localize("box_name_" + _boxType) + "+";

        _btnWatch.SetActive(!Singleton<HAdShareStateManager>.Instance.state.watchedDailyVideo);
        _btnReceive.SetActive(Singleton<HAdShareStateManager>.Instance.state.watchedDailyVideo);

        if (!Singleton<HAdShareStateManager>.Instance.state.watchedDailyVideo)//未看过视频	
        {
            // Logged on every refresh while the video is unwatched, including the refresh made
            // from Show.
            TrackUtil.CustomEvent("AD_display", (18).ToString());
        }
    }

    public void OnClickBtnWatch()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // The success callback records the watch and refreshes the buttons; no failure callback is
        // passed, so a failed video leaves this popup as it was.
        PrironorAdController.GetInstance().CheckAndShowVideoAd(15, () =>
        {
            Singleton<HAdShareStateManager>.Instance.RecordDailyVideoTime();
            _UpdateContent();
        }, null, 18);
    }

    public void OnClickBtnReceive()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // Without one empty stand nothing is granted; the reward stays claimable and the
        // not-enough-land popup shows instead.
        if (SpawnBox.Instance.CheckStandHasEmpty(1))
        {
            Singleton<HAdShareStateManager>.Instance.ReceiveDailyVideo();
            SpawnBox.Instance.CloneBox(new int[] { _boxType });
            SingletonMono<GameInfo>.Instance.Money += _count;
            // The cast runs before the division: a count of 1,200,000 gives 120 for the particle
            // count.
            _FlyReward((int)_count / 10000);
            MoveOutScreen();
        }
        else
        {
            SingletonMono<PopupManager>.Instance.ShowPopupNotEnoughLand();
        }
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }

    private void _FlyReward(int coin)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.CatEarnMoney);
        var particlesCount = Game.UI.Utility.FlyUtility.GetNumParticles(coin);
        var spriteCoin = AllOtherSprite.Instance.GetOtherSprite("coin_m");
        var posFrom = _txtCount.rectTransform.position;
        var posTo = SingletonMono<GameInfo>.Instance.transMoney.position;
        Game.UI.Utility.FlyUtility.Apply(SingletonMono<PopupManager>.Instance.canvas, spriteCoin, 1000f, particlesCount,
            new Game.UI.Utility.FlyData(1f, posFrom, Mathf.Max(particlesCount * 3, 50f)),
            new Game.UI.Utility.FlyData(1f, posTo, 0f));
    }
}
