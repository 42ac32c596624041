/*
 * Popup for a gold box. Show rolls a random coin reward, displays it with the day's box count, and
 * records analytics events. The receive button pays the rolled amount only after a rewarded video
 * finishes. Both receiving and closing destroy the box object passed to Show and slide the popup
 * out.
 */
using System;
using UnityEngine;
using Game.UI.Utility;
using UnityEngine.UI;

public class HPopupGoldBox : HPopup
{
    // Each individual popup must contain a const string NAME and must be public.
    public const string NAME = "PopupGoldBox";

    [SerializeField]
    Text _txtCount;

    [SerializeField]
    Text _txtTip;

    /// <summary>
    /// The box object passed to Show; it is null when the data is not a GameObject, and then
    /// nothing is destroyed.
    /// </summary>
    GameObject _readyBox;

    float _count;

    #region method
    public override void Show(object data)
    {
        MoveInScreen();
        _readyBox = data as GameObject;
        // Rolled once per Show, so the amount displayed is the amount that is later paid.
        _count = CalcReward();
        _txtCount.text = HLocalizationManager.Localize("gold_box_count", SystemTools.ToUnitString(_count));
        int count = Singleton<HAdShareStateManager>.Instance.state.countGoldBox;
        // When the daily count is used up but spawning is enabled again, the tip shows 0 instead
        // of the stored count.
        if (count >= HAdShareStateManager.GOLDBOX_DAILY_COUNT && Singleton<HAdShareStateManager>.Instance.IsSpawnGoldBoxEnable())
        {
            count = 0;
        }
        _txtTip.text = HLocalizationManager.Localize("gold_box_tip", count, HAdShareStateManager.GOLDBOX_DAILY_COUNT);
        TrackUtil.CustomEvent("golden_case", "", "", "");

        TrackUtil.CustomEvent(
           "AD_display",
           "15",
           "",
           ""
           );
    }

    public void OnClickBtnReceive()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        PrironorAdController.GetInstance().CheckAndShowVideoAd(15, delegate ()
        {
            Singleton<HAdShareStateManager>.Instance.ReceiveGoldBox();
            SingletonMono<GameInfo>.Instance.Money += _count;
            // The amount is cast to int before dividing by 10000 to size the effect; for example,
            // 250000 coins give 25.
            _FlyReward((int)_count / 10000);
            if (_readyBox != null)
            {
                GameObject.Destroy(_readyBox);
            }
            MoveOutScreen();
        }, null, 0, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        if (_readyBox != null)
        {
            GameObject.Destroy(_readyBox);
        }
        MoveOutScreen();
        TrackUtil.CustomEvent("golden_case_close", "", "", "");
    }
    #endregion

    #region static method
    /// <summary>
    /// Multiplies the stored earnings by 1200, 2400, 3600 or 4800, chosen by a roll from 0 to 99
    /// with odds set by the max level. For example, below level 26 a roll of 80 gives ×2400, and
    /// from level 32 upward a roll of 50 gives ×3600.
    /// </summary>
    public static float CalcReward()
    {
        float per6MinEarn = PlayerPrefsManager.MoneyEarn;
        int rndNum = UnityEngine.Random.Range(0, 100);
        int lv = PlayerPrefsManager.MaxLevel;
        // Odds per tier for the four multipliers: below 26 they are 70/20/10 percent; from 26 to
        // 31 they are 50/25/20/5; from 32 upward they are 10/20/60/10.
        if (lv < 26)
        {
            if (rndNum < 70)
            {
                per6MinEarn = per6MinEarn * (20 * 6 * 10);
            }
            else if (rndNum < 90)
            {
                per6MinEarn = per6MinEarn * (20 * 6 * 20);
            }
            else if (rndNum < 100)
            {
                per6MinEarn = per6MinEarn * (20 * 6 * 30);
            }
            else
            {
                per6MinEarn = per6MinEarn * (20 * 6 * 40);
            }
        }
        else if (lv < 32)
        {
            if (rndNum < 50)
            {
                per6MinEarn = per6MinEarn * (20 * 6 * 10);
            }
            else if (rndNum < 75)
            {
                per6MinEarn = per6MinEarn * (20 * 6 * 20);
            }
            else if (rndNum < 95)
            {
                per6MinEarn = per6MinEarn * (20 * 6 * 30);
            }
            else
            {
                per6MinEarn = per6MinEarn * (20 * 6 * 40);
            }
        }
        else
        {
            if (rndNum < 10)
            {
                per6MinEarn = per6MinEarn * (20 * 6 * 10);
            }
            else if (rndNum < 30)
            {
                per6MinEarn = per6MinEarn * (20 * 6 * 20);
            }
            else if (rndNum < 90)
            {
                per6MinEarn = per6MinEarn * (20 * 6 * 30);
            }
            else
            {
                per6MinEarn = per6MinEarn * (20 * 6 * 40);
            }
        }
        return per6MinEarn;
    }
    #endregion

    #region private method
    void _FlyReward(int coin)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.CatEarnMoney);
        int numParticles = FlyUtility.GetNumParticles(coin);
        Sprite iconSprite = AllOtherSprite.Instance.GetOtherSprite("coin_m");
        // Coins fly from the amount text to the money counter.
        Vector3 fromPosition = _txtCount.rectTransform.position;
        Vector3 toPosition = SingletonMono<GameInfo>.Instance.transMoney.position;
        FlyUtility.Apply(
            SingletonMono<PopupManager>.Instance.canvas,
            iconSprite,
            1000f,
            numParticles,
            new FlyData(1f, fromPosition, Mathf.Max(numParticles * 3f, 50f)),
            new FlyData(1f, toPosition, 0f),
            null,
            true);
    }
    #endregion
}
