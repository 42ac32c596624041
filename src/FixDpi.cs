/*
 * Sets the canvas scalers' reference resolution once at Start, from the screen's height-to-width
 * ratio rounded to two decimals. Taller screens get a taller reference, so the UI scales against
 * the matching shape. There are three bands. From 2.16 up, the top-center groups also move down
 * 100 units. From 2 and from 1.8 up, only the resolution changes. Below 1.8 the scalers keep their
 * inspector values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FixDpi : MonoBehaviour
{
    [SerializeField] private CanvasScaler CanvasScaler1;
    [SerializeField] private CanvasScaler CanvasScaler2;
    [SerializeField] private CanvasScaler[] CanvasScalerOthers;

    [SerializeField] private RectTransform RectTransformTopCenterGroup;

    [SerializeField] private RectTransform[] RectTransformTopCenterGroupOthers;

    void Start()
    {
        // Example: a 1080x2340 screen gives 2.1666…, which rounds to 2.17 and falls in the first
        // band; 1080x1920 gives 1.78 and changes nothing.
        float ratio = (float)Math.Round(((float)Screen.height / (float)Screen.width),2);
        Weldenex.Debug.Log(ratio);
        // 全面屏 + iPhoneX
        if (ratio >= 2.16)
        {
            // Subtracting up*100 lowers the anchored y by 100, moving the group down.
            RectTransformTopCenterGroup.anchoredPosition -= Vector2.up * 100;

            var referenceResolution = Vector2.right * 1125 + Vector2.up * 2436;
            CanvasScaler1.referenceResolution = referenceResolution;
            CanvasScaler2.referenceResolution = referenceResolution;

            // The extra groups and scalers get the same shift and resolution as the two main ones,
            // so the arrays must hold no null entries.
            Array.ForEach(RectTransformTopCenterGroupOthers, it => it.anchoredPosition -= Vector2.up * 100);
            Array.ForEach(CanvasScalerOthers, it => it.referenceResolution = referenceResolution);
        }
        else if (ratio >= 2)
        {
            // 全面屏
            var referenceResolution = Vector2.right * 1440 + Vector2.up * 2560;
            CanvasScaler1.referenceResolution = referenceResolution;
            CanvasScaler2.referenceResolution = referenceResolution;
            Array.ForEach(CanvasScalerOthers, it => it.referenceResolution = referenceResolution);
        }
        else if (ratio >= 1.8)
        {
            // 全面屏
            var referenceResolution = Vector2.right * 1280 + Vector2.up * 2275f;
            CanvasScaler1.referenceResolution = referenceResolution;
            CanvasScaler2.referenceResolution = referenceResolution;
            Array.ForEach(CanvasScalerOthers, it => it.referenceResolution = referenceResolution);
        }
    }
}
