/*
 * Asks the player to rate the game: ShowRateUs slides the popup in, and each of its two buttons
 * closes it.
 */
using UnityEngine;

public class PopupRateUs : Popup
{
    [SerializeField]
    private GameObject ButtonSure;
    [SerializeField]
    private GameObject ButtonLater;

    private void Start()
    {
        AddClickEvent(ButtonSure, OnClickEvent);
        AddClickEvent(ButtonLater, OnClickEvent);
    }

    public void ShowRateUs()
    {
        MoveInScreen();

    }

    private void OnClickEvent(GameObject gameObjectClick)
    {
        if (gameObjectClick.Equals(ButtonSure))
        {
            MusicManager.Instance.PlaySound(SoundName.Buttons);
            // The rated flag is stored before the store page opens; Later closes without setting
            // it.
            PlayerPrefsManager.IsRateUs = true;
            string appId = "YOUR_STORE_APP_ID";
            Application.OpenURL("market://details?id=" + appId);
            MoveOutScreen();
        }
        else if (gameObjectClick.Equals(ButtonLater))
        {
            MusicManager.Instance.PlaySound(SoundName.Buttons);
            MoveOutScreen();
        }
    }
}
