/*
 * Shows a text tip that appears at its anchor, stays fully opaque for one second, fades out over
 * about two seconds and then calls MoveOutScreen. The static helpers open it through PopupManager
 * under one of two popup names and then shift the anchor vertically. Show writes the text and
 * restarts the fade coroutine. The OK button, when assigned, cuts the fade short.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 悬浮提示框。
/// </summary>
public class PopupFloatingTips : HPopup
{
    /// <summary>
    /// 物件名称。
    /// </summary>
    public const string NAME = "PopupFloatingTips";

    /// <summary>
    /// 猫咪弹窗
    /// </summary>
    public const string CAT_TIP_NAME = "PopupCatFloatingTips";

    [SerializeField]
    CanvasGroup _container;

    [SerializeField]
    Text _txtContentFitter;

    [SerializeField]
    Text _txtContent;

    [SerializeField]
    Button _btnOK;

    [SerializeField]
    Transform _anchor;

    Vector3 _homePosition;

    void Awake()
    {
        // The anchor's starting position is cached once, so each ShowTips offset is measured from
        // it and does not add to the last offset; offsetY 50 twice still gives home plus 50.
        _homePosition = _anchor.localPosition;
        if (_btnOK != null)
        {
            _btnOK.onClick.AddListener(_OnClickBtnOK);
        }
    }

    void _OnClickBtnOK()
    {
        // Stopping by name only matches coroutines started by name, which is how Show starts it.
        StopCoroutine("_DoFloating");
        _container.alpha = 0f;
        MoveOutScreen();
    }

    #region change the offset of floatingtips
    /// <summary>
    /// 显示浮动框
    /// </summary>
    /// <param name="content"></param>
    public static void ShowTips(string content, float offsetY = 0f)
    {
        PopupFloatingTips _ = SingletonMono<PopupManager>.Instance.ShowHPopup(NAME, content) as PopupFloatingTips;
        // offsetY moves along local up; for example, -80 places the tip 80 units below its cached
        // home.
        _._anchor.localPosition = _._homePosition + Vector3.up * offsetY;
    }

    public static void ShowCatTips(string content, float offsetY = 0f)
    {
        // Uses the same offset rule as ShowTips, but asks the manager for the popup registered
        // under CAT_TIP_NAME.
        PopupFloatingTips _ = SingletonMono<PopupManager>.Instance.ShowHPopup(CAT_TIP_NAME, content) as PopupFloatingTips;
        _._anchor.localPosition = _._homePosition + Vector3.up * offsetY;
    }
    #endregion

    public override void Show(object data)
    {
        _txtContentFitter.text = data as string;
        _txtContent.text = data as string;
        // Stopping before starting restarts the timeline, so a tip shown mid-fade returns to full
        // alpha and gets a fresh one-second hold.
        StopCoroutine("_DoFloating");
        StartCoroutine("_DoFloating");
    }

    IEnumerator _DoFloating()
    {
        _OnlyMoveInScreen();
        _container.alpha = 1f;
        yield return new WaitForSeconds(1f);

        var time = 0f;
        while (time < 2f)
        {
            yield return null;
            // Alpha is 1 - time/2, so at time 0.5 it is 0.75; the loop tests time before adding
            // the frame's delta, which can leave alpha slightly above 0, and the next line forces
            // it.
            _container.alpha = Mathf.Lerp(1f, 0f, time / 2f);
            time += Time.deltaTime;
        }
        _container.alpha = 0f;
        MoveOutScreen();
    }
}
