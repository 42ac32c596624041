/*
 * Daily share popup that offers money plus a box for sharing the game. Show draws or reuses a
 * stored roll to pick the box tier, and multiplies the player's earning rate into a money amount.
 * The share button opens the share canvas and stamps the time. Coming back to the app more than
 * three seconds later marks the share as done, which swaps the share button for the receive
 * button. Receiving needs a free stand slot; it then grants the box and money, plays a coin flight
 * and closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HPopupDailyShare : HPopup
{
    public const string NAME = "PopupDailyShare";

    [SerializeField]
    private Text _txtBoxName;

    [SerializeField]
    private Text _txtCount;

    [SerializeField]
    private GameObject _btnReceive;

    [SerializeField]
    private GameObject _btnShare;

    /// <summary>
    /// Box tier chosen in Show; it is passed to CloneBox and used in the box_name_ localization
    /// key.
    /// </summary>
    private int _boxType;

    /// <summary>
    /// Money reward: the earning rate times 1200, 1500 or 3000, depending on the roll.
    /// </summary>
    private float _count;

    /// <summary>
    /// Real time of the last share click; 0 means no share is pending.
    /// </summary>
    private float _shareActionBeginTime;

    public override void Show(object data)
    {
        MoveInScreen();

        // The roll is kept in the share state, so reopening the popup shows the same reward; a
        // stored value below 1 is read as not yet drawn.
        var rand = Singleton<HAdShareStateManager>.Instance.state.randDailyShare;

        if (rand < 1)
        {
            // Random.Range with int bounds returns 0 to 99, so the branches below split 60, 25 and
            // 15 percent.
            rand = Random.Range(0, 100);
            Singleton<HAdShareStateManager>.Instance.RecordDailyShareRand(rand);
        }
        
        _count = PlayerPrefsManager.MoneyEarn;

        // Example: rand 70 fails this test and passes the next, so an earning rate of 2000 becomes
        // 3,000,000 and box type 3.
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

        TrackUtil.CustomEvent("first_share_reward");
    }

    private void _UpdateContent()
    {
        _txtCount.text = SystemTools.ToUnitString(_count);
        _txtBoxName.text = HLocalizationManager.Localize("box_name_" + _boxType) + "+";

        _btnShare.SetActive(!Singleton<HAdShareStateManager>.Instance.state.watchedDailyShare);
        _btnReceive.SetActive(Singleton<HAdShareStateManager>.Instance.state.watchedDailyShare);
    }

    public void OnClickBtnShare()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        _shareActionBeginTime = Time.realtimeSinceStartup;
        HCanvasShare.Show(HCanvasShare.Type.Common, 0, "31");
    }

    IEnumerator _WaitReward()
    {
        yield return new WaitForSeconds(3f);
        if (IsShow)
        {
            Singleton<HAdShareStateManager>.Instance.RecordDailyShareTime();
            _UpdateContent();
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            // Counts the share only if a click was stamped, more than 3 real seconds have passed
            // and the popup is still open; realtimeSinceStartup keeps counting while the app is in
            // the background.
            if (_shareActionBeginTime > 1f && Time.realtimeSinceStartup - _shareActionBeginTime > 3f && IsShow)
            {
                Singleton<HAdShareStateManager>.Instance.RecordDailyShareTime();
                _UpdateContent();
            }

            // Cleared on every resume, so one share click is credited at most once.
            _shareActionBeginTime = 0f;
        }
    }

    public void OnClickBtnReceive()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // The box needs one empty stand; without it nothing is granted, the reward stays claimable
        // and the not-enough-land popup shows.
        if (SpawnBox.Instance.CheckStandHasEmpty(1))
        {
            Singleton<HAdShareStateManager>.Instance.ReceiveDailyShare();
            SpawnBox.Instance.CloneBox(new int[] { _boxType });
            SingletonMono<GameInfo>.Instance.Money += _count;
            // The cast applies before the division, so this is integer division: 3,000,000 becomes
            // 300 for the particle count.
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
