/*
 * Popup that lists the rewards passed to Show as a List<RewardItem>, one OnlineRewardItem per
 * entry, and offers a doubling button. The doubling button first checks network reachability and
 * then plays a rewarded video. The first ad callback grants each listed reward once more and
 * slides the popup out, while the second callback only slides it out. The rewarditems list set by
 * Show is shared by updataContent and the ad callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class PopupOnlineReward : HPopup
{
    public const string NAME = "PopupGetOnlineReward";

    private List<RewardItem> rewarditems;
    [SerializeField] private OnlineRewardItem[] _elements;
    [SerializeField] private Button doubleBtn;

    private void Start()
    {
        doubleBtn.onClick.AddListener(getDouble);
    }
    void getDouble()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // With no network an alert is shown and no ad is attempted.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            PrironorSDKController.GetInstance().ShowAlert(null);
            return;
        }
        // Grants happen only in the first callback, so the second callback closes the popup
        // without granting anything.
        PrironorAdController.GetInstance().CheckAndShowVideoAd(0, () => {
            int count = rewarditems.Count;
            // The ids HDailyOnlineTaskManager.GetReward writes: 0 adds money and 1 adds hearts, both
            // by the given count. 2 and 3 spawn one box each (type 3, type 1), whatever the count.
            // Other ids grant nothing.
            for (int i = 0; i < count; i++)
            {
                switch (rewarditems[i].id)
                {
                    case 0:
                        SingletonMono<GameInfo>.Instance.Money += rewarditems[i].count;
                        break;
                    case 1:
                        Singleton<HApartmentManager>.Instance.IncreaseHeart((long)rewarditems[i].count);
                        break;
                    case 2:
                        SpawnBox.Instance.CloneBox(new int[] { 3 });
                        break;
                    case 3:
                        SpawnBox.Instance.CloneBox(new int[] { 1 });
                        break;
                }
            }
            MoveOutScreen();
        }, ()=> {
            MoveOutScreen();
        },0, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);

    }
    public override void Show(object data)
    {
        // data must be a non-null List<RewardItem>. Any other type makes the cast throw, and null
        // fails in updataContent.
        rewarditems = (List<RewardItem>)data;
        MoveInScreen();
        updataContent();
    }

    public void updataContent()
    {

        int length = _elements.Length;
        int dataCount = rewarditems.Count;
        // Slots beyond the data count are hidden. For example, 4 slots with 2 rewards show only
        // slots 0 and 1. Rewards beyond the slot count are not displayed.
        for (int i = 0; i < length; i++)
        {
            if (i >= dataCount)
            {
                _elements[i].gameObject.SetActive(false);
            }
            else
            {
                _elements[i].gameObject.SetActive(true);
                _elements[i].setItemData(rewarditems[i]);
            }
        }
    }



}
