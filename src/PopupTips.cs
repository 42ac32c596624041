using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A one-button tip; the callback given to ShowTips runs once when the player confirms it.
/// </summary>
public class PopupTips : Popup
{
    [SerializeField]
    private Button _btnOk;

    private Action _callback;

    private void Start()
    {
        _btnOk.onClick.AddListener(_OnClickBtnOk);
    }

    public void ShowTips(Action callback)
    {
        _callback = callback;
        MoveInScreen();
    }

    private void _OnClickBtnOk()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        // Cleared first, so a callback that opens this tip again keeps its new callback.
        Action callback = _callback;
        _callback = null;
        if (callback != null)
        {
            callback();
        }
    }
}
