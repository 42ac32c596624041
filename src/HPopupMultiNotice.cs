/*
 * Notice popup that slides in together with a banner ad in slot 6. On close it plays the button
 * sound, slides out and removes the banner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HPopupMultiNotice : HPopup {
    public const string NAME = "PopupMultiNotice";
	[SerializeField] private GameObject _itemPrefab;
    [SerializeField] private Transform _transContainer;

    private List<GameObject> _list = new List<GameObject>();


    public override void Show(object data)
    {
        base.Show(data);
        MoveInScreen();
        PrironorAdController.GetInstance().CheckAndShowBannerAd(6, null, null);
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        PrironorAdController.GetInstance().RemoveBannerAd();
    }
}
