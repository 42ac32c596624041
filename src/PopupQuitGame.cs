/*
 * Handles quitting. ShowQuitGame hands the exit prompt to the SDK and quits only when its callback
 * reports STATUS "OK", after logging a quit event with the current popup pages and the stay
 * duration. The popup's own Yes button quits at once without those events, and No just slides the
 * popup away.
 */
using System;
using UnityEngine;

public class PopupQuitGame : Popup
{
    [SerializeField]
    private GameObject ButtonYes;
    [SerializeField]
    private GameObject ButtonNo;

    private void Start()
    {
        AddClickEvent(ButtonYes, OnClickEvent);
        AddClickEvent(ButtonNo, OnClickEvent);
    }

    public void ShowQuitGame()
    {
        // This popup is not moved on screen here; the SDK shows its own exit dialog.
        SDKUnityCore.instance.ShowExit(new BFCallback((data) =>
        {
            if (data["STATUS"].ToString() == "OK")
            {
                TrackUtil.CustomEvent("quit_game",
                    PopupManager.Instance.GetCurrentPopupPages(),
                    string.Empty,
                    TrackHelper.BuildNormalExt());

                HCatSceneManager.Instance.TrackStayDuration();
                Application.Quit();
            }
        }));
    }

    private void OnClickEvent(GameObject gameObjectClick)
    {
        if (gameObjectClick.Equals(ButtonYes))
        {
            MusicManager.Instance.PlaySound(SoundName.Buttons);
            Application.Quit();
        }
        else if (gameObjectClick.Equals(ButtonNo))
        {
            MusicManager.Instance.PlaySound(SoundName.Buttons);
            MoveOutScreen();
        }
    }
}
