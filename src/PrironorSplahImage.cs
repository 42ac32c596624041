/*
 * Loads Image assets from three Resources paths in Start. SetSplashImage computes the screen
 * height-to-width ratio rounded to two decimals, logs it and branches on it, with branches for
 * exactly 2.17 and for 2 or more.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PrironorSplahImage : MonoBehaviour
{
    private Image _x_splash;
    private Image _splash;
    private Image _ipad_splash;

    public Image splashImage;

    public string iphonex_splash_path = "PrironorSplash/splash-1080x1920";

    public string iphone_splash_path = "PrironorSplash/splash-1125x2436";

    public string ipad_splash_path = "PrironorSplash/splash-1536x2048";

    // Use this for initialization
    void Start()
    {

        _x_splash = Resources.Load<Image>(iphonex_splash_path);
        _splash = Resources.Load<Image>(iphonex_splash_path);
        _ipad_splash = Resources.Load<Image>(ipad_splash_path);
    }

    void SetSplashImage()
    {
        // Rounding lets the exact comparison match. A 1125x2436 screen gives 2.1653, which rounds
        // to 2.17, while 1080x1920 gives 1.78 and matches neither branch.
        var rate = (float)Math.Round(((float)Screen.height / (float)Screen.width),2);
        Weldenex.Debug.Log(rate);
        if (rate == 2.17f)
        {
        }
        else if (rate >= 2f)
        {
        }
    }
}
