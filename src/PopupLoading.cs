/*
 * Shows a loading overlay that stays until HideLoading, or hides itself after a given number of
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 加载提示。
/// </summary>
public class PopupLoading : Popup
{
    float _timeLimited;

    private void Start()
    {

    }

    /// <summary>
    /// 进入屏幕。
    /// </summary>
    public void ShowLoading()
    {
        // A zero limit disables the countdown in Update.
        _timeLimited = 0;
        MoveInScreen();
    }

    /// <summary>
    /// 进入屏幕。
    /// </summary>
    public void ShowLoading(float timeLimited)
    {
        _timeLimited = timeLimited;
        MoveInScreen();
    }

    /// <summary>
    /// 离开屏幕。
    /// </summary>
    public void HideLoading()
    {
        MoveOutScreen();
    }

    private void Update()
    {
        // Only a positive limit counts down by frame time; 3 seconds hides on the first frame
        // reaching zero or below.
        if(_timeLimited > 0)
        {
            _timeLimited -= Time.deltaTime;
            if(_timeLimited <= 0)
            {
                HideLoading();
            }
        }
    }

}
