/*
 * Yes/no popup whose texts and callbacks come from the Data object passed to Show. Either button
 * plays a click sound, slides the popup out and then runs its matching callback if one is set.
 */
using System;
using UnityEngine;

public class HPopupVideoAlert : HPopup
{
    /// <summary>
    /// Either callback may be null; the three strings are assigned to the labels in Show.
    /// </summary>
    public class Data
    {
        public string content;
        public string tip;
        public string labelYes;
        public Action onYesCallback;
        public Action onNoCallback;
    }

    // Each individual popup must contain a const string NAME and must be public.
    public const string NAME = "PopupVideoAlert";

    [SerializeField]
    UnityEngine.UI.Text _txtContent;

    [SerializeField]
    UnityEngine.UI.Text _txtTip;

    [SerializeField]
    UnityEngine.UI.Text _txtYes;

    Data _data;

    #region button
    public void OnClickBtnNo()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // Sliding out happens before the callback runs, so a callback that opens another popup
        // does so after this one has begun leaving.
        MoveOutScreen();
        if (_data != null && _data.onNoCallback != null)
        {
            _data.onNoCallback();
        }
    }

    public void OnClickBtnYes()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        if (_data != null && _data.onYesCallback != null)
        {
            _data.onYesCallback();
        }
    }
    #endregion

    #region method
    public override void Show(object data)
    {
        // Show requires a Data instance: any other value leaves _data null, and the label
        // assignments below then throw.
        _data = data as Data;
        MoveInScreen();
        _txtContent.text = _data.content;
        _txtTip.text = _data.tip;
        _txtYes.text = _data.labelYes;
    }
    #endregion
}
