using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// The lucky-draw dial: one free spin a day, then spins paid by a video ad up to the daily count,
/// each followed by GameSystem's short lock. Coins and hearts can be doubled by another video.
/// </summary>
public class PopupLuckyDraw : Popup
{
    // Dial slots, in the order of the dial's faces.
    private const int SLOT_COIN = 0;
    private const int SLOT_HEART_SMALL = 1;
    private const int SLOT_BOX_RARE = 2;
    private const int SLOT_HEART_BIG = 3;
    private const int SLOT_BOX_ORNAMENT = 4;
    private const int SLOT_BACKGROUND = 5;
    private const int SLOT_COUNT = 6;
    /// <summary>
    /// The background won on the dial (PopupBackgroundBox sends it here).
    /// </summary>
    private const int LOTTERY_BACKGROUND = 5;

    [SerializeField]
    private Button _btnDial;
    [SerializeField]
    private Button _btnClose;
    [SerializeField]
    private Transform _dial;
    [SerializeField]
    private GameObject _imgFree;
    [SerializeField]
    private Text _txtCount;
    [SerializeField]
    private GameObject _conClock;
    [SerializeField]
    private Text _txtClock;
    [SerializeField]
    private Text _txtReward;

    private bool _isSpinning;

    private void Start()
    {
        _btnDial.onClick.AddListener(_OnClickBtnDial);
        _btnClose.onClick.AddListener(_OnClickBtnClose);
    }

    public void ShowLuckyDraw()
    {
        MoveInScreen();
        // The free spin comes back on the first show of a new day.
        if (PlayerPrefsManager.LuckyDrawDate.Date != Singleton<UnbiasedTime>.Instance.Now().Date)
        {
            PlayerPrefsManager.DialButtonFreeActive = true;
        }
        _txtReward.text = string.Empty;
        _UpdateContent();
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Lottery))
        {
            PopupSpecialTutorial.Instance.ShowHand(_btnDial.gameObject, Vector3.zero);
        }
    }

    /// <summary>
    /// GameSystem's lock after a video spin, in seconds; the dial cannot turn while it runs.
    /// </summary>
    public void SetDialClockState(int time)
    {
        _conClock.SetActive(time > 0);
        _txtClock.text = SystemTools.TimeString(time);
        if (time > 0)
        {
            SetButtonDialState(false);
        }
    }

    /// <summary>
    /// Even when enabled, the dial turns only while not spinning and with a free or video spin
    /// left.
    /// </summary>
    public void SetButtonDialState(bool enable)
    {
        _btnDial.interactable = enable && !_isSpinning
            && (PlayerPrefsManager.DialButtonFreeActive || Singleton<HAdShareStateManager>.Instance.IsLotteryEnable());
    }

    private void _UpdateContent()
    {
        _imgFree.SetActive(PlayerPrefsManager.DialButtonFreeActive);
        int total = HAdShareStateManager.LOTTERY_DAILY_COUNT;
        _txtCount.text = (total - Singleton<HAdShareStateManager>.Instance.GetLotteryCount()) + "/" + total;
        SetButtonDialState(PlayerPrefsManager.LuckyDrawVideoTime <= 0);
    }

    private void _OnClickBtnDial()
    {
        if (_isSpinning)
        {
            return;
        }
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        if (PlayerPrefsManager.DialButtonFreeActive)
        {
            PlayerPrefsManager.DialButtonFreeActive = false;
            PlayerPrefsManager.LuckyDrawDate = Singleton<UnbiasedTime>.Instance.Now();
            StartCoroutine(_Spin());
        }
        else if (Singleton<HAdShareStateManager>.Instance.IsLotteryEnable() && PlayerPrefsManager.LuckyDrawVideoTime <= 0)
        {
            PrironorAdController.GetInstance().CheckAndShowVideoAd(AD_BLOCKID_INDEX.Lottery, () =>
            {
                // GetHeartLottery rolls the day's heart amounts only before DoLottery stamps the day.
                Singleton<HAdShareStateManager>.Instance.GetHeartLottery();
                Singleton<HAdShareStateManager>.Instance.DoLottery();
                SingletonMono<GameSystem>.Instance.StartLuckyDrawVideoTime();
                StartCoroutine(_Spin());
            });
        }
    }

    private void _OnClickBtnClose()
    {
        if (_isSpinning)
        {
            return;
        }
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Lottery))
        {
            PopupSpecialTutorial.Instance.Close();
        }
    }

    private IEnumerator _Spin()
    {
        _isSpinning = true;
        _btnDial.interactable = false;
        _txtReward.text = string.Empty;
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Lottery))
        {
            Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
            PopupSpecialTutorial.Instance.Close();
        }
        // The very first spin always lands on the first slot.
        int slot = PlayerPrefsManager.GainDialFirstReward ? SLOT_COIN : _PickSlot();
        PlayerPrefsManager.GainDialFirstReward = false;
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.SpinStart);
        yield return new WaitForSeconds(2f);
        _dial.localRotation = Quaternion.Euler(0f, 0f, -360f * slot / SLOT_COUNT);
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.SpinStop);
        PlayerPrefsManager.LuckyDrawNumber++;
        _isSpinning = false;
        _Receive(slot);
        _UpdateContent();
    }

    /// <summary>
    /// Every slot that can be given now has the same chance: boxes need a free stand, and the
    /// background is left out while the player has it.
    /// </summary>
    private int _PickSlot()
    {
        var slots = new List<int> { SLOT_COIN, SLOT_HEART_SMALL, SLOT_HEART_BIG };
        if (SpawnBox.Instance.CheckStandHasEmpty(1))
        {
            slots.Add(SLOT_BOX_RARE);
            slots.Add(SLOT_BOX_ORNAMENT);
        }
        if (!Singleton<HBGManager>.Instance.IsBackgroundEnable(LOTTERY_BACKGROUND))
        {
            slots.Add(SLOT_BACKGROUND);
        }
        return slots[Random.Range(0, slots.Count)];
    }

    /// <summary>
    /// Hearts are the day's two lottery amounts; coins the floating direct-coin amount. A box
    /// that finds no free stand is paid as coins.
    /// </summary>
    private void _Receive(int slot)
    {
        switch (slot)
        {
            case SLOT_HEART_SMALL:
            case SLOT_HEART_BIG:
                int heart = Singleton<HAdShareStateManager>.Instance.GetHeartLottery()[slot == SLOT_HEART_SMALL ? 0 : 1];
                _txtReward.text = heart.ToString();
                _OfferDouble(heart.ToString(), times => Singleton<HApartmentManager>.Instance.IncreaseHeart((long)heart * times));
                break;
            case SLOT_BOX_RARE:
            case SLOT_BOX_ORNAMENT:
                int boxType = slot == SLOT_BOX_RARE ? 1 : 3;
                if (SpawnBox.Instance.CloneBox(boxType))
                {
                    _txtReward.text = HLocalizationManager.Localize("box_name_" + boxType);
                    break;
                }
                goto default;
            case SLOT_BACKGROUND:
                Singleton<HBGManager>.Instance.ReceiveBackground(LOTTERY_BACKGROUND);
                _txtReward.text = HLocalizationManager.Localize("theme_background_" + LOTTERY_BACKGROUND);
                break;
            default:
                float coins = Singleton<HFloatingManager>.Instance.CalcDirectMultiplyCoins();
                _txtReward.text = SystemTools.ToUnitString(coins);
                _OfferDouble(SystemTools.ToUnitString(coins), times => SingletonMono<GameInfo>.Instance.Money += coins * times);
                break;
        }
    }

    /// <summary>
    /// The reward is paid when the double-reward popup closes: twice after its video, else once.
    /// </summary>
    private void _OfferDouble(string content, Action<int> pay)
    {
        HPopup popup = SingletonMono<PopupManager>.Instance.ShowHPopup("PopupDoubleReward", new PopupDoubleReward.Data()
        {
            callback = doubled => pay(doubled ? 2 : 1),
            adIndex = AD_BLOCKID_INDEX.DoubleLottery,
            content = content + " x2",
            txtVideo = HLocalizationManager.Localize("double_reward_btn_video"),
        });
        // Without the double-reward popup the plain reward is paid at once.
        if (!(popup is PopupDoubleReward))
        {
            pay(1);
        }
    }
}
