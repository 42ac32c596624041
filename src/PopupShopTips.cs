/*
 * Tutorial tip that points at the shop. ShowShopTips slides the tip in and moves its shop button
 * onto the real shop button's position. Clicking that button closes the tip, opens the shop and
 * logs a tutorial event with the current route.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupShopTips : Popup
{
    [SerializeField]
    private GameObject ButtonShop;
    [SerializeField]
    private RectTransform RectTransformButtonShop;
    [SerializeField]
    private RectTransform RectTransformRealButtonShop;

    private void Start()
    {
        AddClickEvent(ButtonShop, OnClickEvent);
    }

    public void ShowShopTips()
    {
        MoveInScreen();
        // The screen ratio is only logged.
        float tRatio = (float)System.Math.Round((float)Screen.height / Screen.width, 2);
        Weldenex.Debug.Log(tRatio);
        RectTransformButtonShop.position = RectTransformRealButtonShop.position;
    }

    private void OnClickEvent(GameObject gameObjectClick)
    {
        if (gameObjectClick.Equals(ButtonShop))
        {
            MusicManager.Instance.PlaySound(SoundName.Buttons);
            MoveOutScreen();
            PopupManager.Instance.ShowPopupShop();
            TrackUtil.CustomEvent("tutorial" + HSpecialTutorialManager.Instance.route
                , "shop", string.Empty, string.Empty);
        }
    }
}
