/*
 * Runs a marquee: queued strings scroll right to left one at a time, and the popup calls
 * MoveOutScreen when the queue is empty. Show appends to the queue and starts playback only when
 * the popup is not already showing. Update moves the text each frame and calls _Next once it
 * passes the left edge. Start lowers the strip on tall screens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupHorselightTips : HPopup
{

    #region Fields

    /// <summary>
    /// 物件名称。
    /// </summary>
    public const string NAME = "PopupHorselightTips";

    [SerializeField]
    RectTransform _transContainer;

    [SerializeField]
    RectTransform _transContent;

    [SerializeField]
    Text _txtContent;

    Vector3 _v;
    [SerializeField]
    float _speed = 200;
    readonly List<string> _contents = new List<string>();
    Vector3 _vOffset = Vector3.zero;

    #endregion
    private void Start()
    {
        // The ratio is rounded to two decimals; 2340 by 1080 gives 2.17 and gets the 100-unit
        // drop, while 1920 by 1080 gives 1.78 and gets none.
        var fRatio = (float)Math.Round(Screen.height / (float)Screen.width, 2);

        if (fRatio >= 2.16f)
        {
            _vOffset = Vector3.down * 100f;
        }

    }

    /// <summary>
    /// 显示走马灯
    /// </summary>
    public static void ShowTips(string content)
    {
        SingletonMono<PopupManager>.Instance.ShowHPopup(NAME, content);
    }

    public override void Show(object data)
    {
        _contents.Add(data as string);
        // While showing, new text only waits in the queue until Update reaches _Next.
        if (!IsShow)
        {
            _Next();
            _OnlyMoveInScreen();
        }
    }

    void _Next()
    {
        if (_contents.Count > 0)
        {
            _txtContent.text = _contents[0];
            _v = _transContent.localPosition;
            _v.x = (Screen.width + _txtContent.preferredWidth) / 2f;
            _transContent.localPosition = _v;
            _contents.RemoveAt(0);
        }
        else
        {
            MoveOutScreen();
        }
    }

    void Update()
    {

        // Reapplied every frame from the scene mode: 200 units down in Apartment, 430 otherwise,
        // plus the tall-screen offset.
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Apartment)
        {
            _transContainer.localPosition = Vector3.down * 200f + _vOffset;
        }
        else
        {
            _transContainer.localPosition = Vector3.down * 430f + _vOffset;
        }

        _v = _transContent.localPosition;
        // At speed 200, the 1480 units in the example above take 7.4 seconds.
        _v.x -= Time.deltaTime * _speed;
        _transContent.localPosition = _v;

        if (_v.x < -(Screen.width + _txtContent.preferredWidth) / 2f)
        {
            _Next();
        }
    }
}
