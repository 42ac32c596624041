/*
 * Slot-machine reward popup for opening an ornament box. ShowSlotBox slides it in, clears earlier
 * results, remembers the box object and starts a spin at once. Each spin hides the controls, runs
 * the animator for 1.7 seconds, then picks a random ornament that can be upgraded and adds its id
 * to a pending list. After the first spin only, a rewarded-video offer appears if more ornaments
 * can still be collected, and a successful ad runs one more spin. Closing is blocked during a
 * spin. On close, every pending id is granted, the box object is destroyed if anything was won,
 * and the daily open-box task advances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupOrnamentSlotBox : Popup
{
    #region Fields
    [SerializeField]
    private Text _txtContent;
    [SerializeField]
    private Image _imgIcon;
    [SerializeField]
    private Text _txtName;
    [SerializeField]
    private Animator _slotAnimator;
    [SerializeField]
    private GameObject _btnPlay;
    [SerializeField]
    private GameObject _conReward;
    [SerializeField]
    private GameObject _conSlot;
    [SerializeField]
    private GameObject _btnClose;
	[SerializeField]
	private GameObject _fxOpenBox;
    [SerializeField]
    private Image _imgRare;

    /// <summary>
    /// The scene box object, destroyed on close only when at least one ornament was won.
    /// </summary>
    private GameObject _readyBox;
    /// <summary>
    /// True while a spin coroutine runs; close clicks are ignored meanwhile.
    /// </summary>
    private bool _isPlaying;
    /// <summary>
    /// Limits the video offer to the result of the first spin; it is set in ShowSlotBox and cleared
    /// after each result.
    /// </summary>
    private bool _isFirstSpin;
    /// <summary>
    /// Ornaments won but not yet granted; _CloseSlotBox grants them all.
    /// </summary>
    private List<int> _ornamentIds = new List<int>();
    #endregion

    #region Public method
    #endregion

    #region Protected Method
    #endregion

    #region Delegate
    #endregion

    #region Private Method
    private void Start()
    {
        EventTriggerListener.Get(_btnPlay).onClick += _OnClickBtnPlay;
        EventTriggerListener.Get(_btnClose).onClick += _OnClickBtnClose;
    }

    private void _OnClickBtnClose(GameObject go)
    {
        if (!_isPlaying)
        {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            _CloseSlotBox();
        }
    }

    private void _OnClickBtnPlay(GameObject go)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        PrironorAdController.GetInstance().CheckAndShowVideoAd(2, () =>
        {
            // A successful ad starts one more spin; the play button is hidden by then, so it
            // cannot start a second spin in parallel.
            StartCoroutine(_PlaySlot());
        }, null, 22, NetEarnedMgr.AdWatchOverType.ShowRedBag);
    }

    public void ShowSlotBox(GameObject readyBox)
    {
        MoveInScreen();
        _ornamentIds.Clear();
        _readyBox = readyBox;
        _isFirstSpin = true;
        StartCoroutine(_PlaySlot());
    }

    private IEnumerator _PlaySlot()
    {
        _isPlaying = true;
        _UpdateContentBeforeSpin();
        _slotAnimator.SetBool("Spin", true);
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.SpinStart);
        yield return new WaitForSeconds(1.7f);
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.SpinStop);
        // The ornament is chosen only after the 1.7-second wait, when the animation stops.
        _UpdateContentAfterSpin();
        _slotAnimator.SetBool("Spin", false);
        _isPlaying = false;
    }

    private void _UpdateContentBeforeSpin()
    {
        _imgIcon.enabled = false;
        _txtName.text = HLocalizationManager.Localize("ornament_reward_building");
        _txtContent.text = string.Empty;
        _btnClose.SetActive(false);
        _btnPlay.SetActive(false);
        _conReward.SetActive(false);
        _conSlot.SetActive(true);
        _imgRare.enabled = false;
    }

    private void _UpdateContentAfterSpin()
    {
        int id = Singleton<OrnamentManager>.Instance.RandomCanUpgradeOrnament();
        // An id of 0 or less means nothing was available; the icon stays hidden and nothing is
        // added to the pending list.
        if (id > 0)
        {
            OrnamentData data = Singleton<OrnamentManager>.Instance.GetOrnament(id);
            _imgIcon.sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentIconSprite(data.icon);
            _imgIcon.enabled = true;
            _txtName.text = data.name;
            _imgRare.enabled = data.rare > 0;
            _ornamentIds.Add(id);
        }
        _btnClose.SetActive(true);
        _conReward.SetActive(true);
        _conSlot.SetActive(false);
        bool canShow = true;
        // The offer needs the first spin and at least one ornament still below its cap, counting
        // this result.
        if (_isFirstSpin && canShow && _IsCanReceiveMore(id))
        {
            _btnPlay.SetActive(true);
            _txtContent.text = HLocalizationManager.Localize("ornament_reward_more");
            // Logs the display with 22, the same value _OnClickBtnPlay passes to the video ad.
            TrackUtil.CustomEvent("AD_display", 22.ToString());
        }
        else
        {
            _btnPlay.SetActive(false);
            _txtContent.text = string.Empty;
        }
        _isFirstSpin = false;
    }

    /// <summary>
    /// The cap for each rarity is the sum of LevelCountMap over the levels below that rarity's max
    /// level, so [1,2,3] with max 3 gives 6. The method scans ornaments whose cat is reached and
    /// returns true at the first one that is unowned or under its cap. The ornament just won counts
    /// one higher, because its pending win is not granted yet. With a cap of 6, a just-won ornament
    /// at totalCount 5 fails, since 5 &lt; 5 is false.
    /// </summary>
    private bool _IsCanReceiveMore(int id)
    {
        int commonMaxCount = 0;
        int rareMaxCount = 0;
        for (int i = 0; i < Singleton<OrnamentManager>.Instance.MaxLevelByRare(0); ++i)
        {
            commonMaxCount += OrnamentManager.LevelCountMap[i];
        }
        for (int i = 0; i < Singleton<OrnamentManager>.Instance.MaxLevelByRare(1); ++i)
        {
            rareMaxCount += OrnamentManager.LevelCountMap[i];
        }
        List<int> allOrnamentIds = Singleton<OrnamentManager>.Instance.ornamentIds;
        for (int i = 0; i < allOrnamentIds.Count; ++i)
        {
            // Ornaments whose cat is beyond the player's max level cannot be won yet, so they are
            // skipped.
            if (Singleton<OrnamentManager>.Instance.GetOrnament(allOrnamentIds[i]).catId > PlayerPrefsManager.MaxLevel)
                continue;
            int currMax = Singleton<OrnamentManager>.Instance.GetOrnament(allOrnamentIds[i]).rare > 0 ? rareMaxCount : commonMaxCount;
            OwnedOrnament ownedOrnament = Singleton<OrnamentManager>.Instance.GetOwnedOrnament(allOrnamentIds[i]);
            if (ownedOrnament == null)
            {
                return true;
            }
            else
            {
                if (ownedOrnament.id == id)
                {
                    if (ownedOrnament.totalCount < currMax - 1)
                    {
                        return true;
                    }
                }
                else
                {
                    if (ownedOrnament.totalCount < currMax)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private void _CloseSlotBox()
    {
        MoveOutScreen();
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.OpenBox);
        if (_ornamentIds.Count > 0)
        {
            for (int i = 0; i < _ornamentIds.Count; ++i)
            {
                // Granted in the order won; a repeated id is granted once per win.
                Singleton<OrnamentManager>.Instance.RecevieOrnament(_ornamentIds[i]);
            }
            if (_readyBox != null)
                Destroy(_readyBox);
        }
        // The daily task advances on every close, even when nothing was won.
        Singleton<HDailyTaskManager>.Instance.IncProgress(HDailyTaskManager.Type.OpenBox);
    }
    #endregion
}
