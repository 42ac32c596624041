/*
 * Schedules two local reminders when the app is paused or quit, and cancels them on start and
 * whenever the app regains focus, so they only fire while the player is away. Both use the fixed
 * ids 11 and 12, which is what lets CancelPush remove them. Their texts are loaded from
 * localization in Start.
 */
using System;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    private string PushFreeGiftContent;
    private string PushNotPlayContent;

    void Awake()
    {

    }

    void Start()
    {
        PushFreeGiftContent = LocaliztionManager.Instance.LocaliztionText(1200014u);
        PushNotPlayContent = LocaliztionManager.Instance.LocaliztionText(1200015u);

        CancelPush();
    }

    void CancelPush()
    {
        LocalNotification.CancelNotification(11);
        LocalNotification.CancelNotification(12);
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            PushFreeGift();
            PushNotPlay();
        }
    }

    void OnApplicationQuit()
    {
        PushFreeGift();
        PushNotPlay();
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            CancelPush();
        }
    }

    void TestPush()
    {
        LocalNotification.SendNotification(101, new TimeSpan(0, 0, 10), "Fuse City", "JoJoooooooooooooooooooo", Color.clear, true, true, true, "app_icon");
    }

    void PushFreeGift()
    {
        // With no remaining gift time, no gift reminder is scheduled.
        if (PlayerPrefsManager.VideoGiftTime <= 0)
        {
            return;
        }

        int hh = PlayerPrefsManager.VideoGiftTime / 3600; //h
        int mm = PlayerPrefsManager.VideoGiftTime - hh * 60 * 60 / 60;
        int ss = PlayerPrefsManager.VideoGiftTime - hh * 60 * 60 - mm * 60;

        // Id 11 matches the first CancelPush call, so returning to the app removes this reminder.
        LocalNotification.SendNotification(11, new TimeSpan(hh, mm, ss), "Cat Condo", PushFreeGiftContent, Color.clear, true, true, true, "app_icon");
    }

    void PushNotPlay()
    {
        // Fires ten hours after the app is left unless focus returns first and cancels it.
        LocalNotification.SendNotification(12, new TimeSpan(10, 0, 0), "Cat Condo", PushNotPlayContent, Color.clear, true, true, true, "app_icon");
    }
}
