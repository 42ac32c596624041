/*
 * Lists the plants the player holds in inventory so that one of them can be placed on a given
 * rack. Show receives the rack's furniture id as a boxed int and requests a banner ad.
 * _UpdateContent grows or shrinks a pool of item views to match the inventory list and refreshes
 * each view. The pool is kept across showings and is also refreshed whenever the shop manager
 * raises onStateUpdated while the popup is shown. Clicking an item places that plant on the rack,
 * closes the popup and removes the banner. During the BShopUpperShelf tutorial step the first item
 * gets a pointing hand, and choosing an item moves the tutorial on to BShopEquip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HPopupBRackUpperShelf : HPopup
{
    public const string NAME = "PopupBRackUpperShelf";

    [SerializeField]
    private GameObject _prefabItem;
    [SerializeField]
    private Transform _transContainer;
    [SerializeField]
    private Text _txtTip;

    private int _furnitureId;
    /// <summary>
    /// Pool of item views in display order; after _UpdateContent, index i shows inventory entry i.
    /// </summary>
    private List<HBPlantUpperShelfItem> _list = new List<HBPlantUpperShelfItem>();

    private void Start()
    {
        // Refreshes from this event happen only while the popup is shown; changes made while it is
        // hidden are picked up by the refresh in Show.
        Singleton<HBusinessShopManager>.Instance.onStateUpdated += Instance_onStateUpdated;
    }

    private void Instance_onStateUpdated()
    {
        if (IsShow)
        {
            _UpdateContent();
        }
    }

    public override void Show(object data)
    {
        // The argument must be a boxed int furniture id; any other type throws
        // InvalidCastException.
        _furnitureId = (int)data;

        MoveInScreen();

        _UpdateContent();
        PrironorAdController.GetInstance().CheckAndShowBannerAd(20, null, null);
    }

    private void _UpdateContent()
    {
        var inventoryPlantStates = Singleton<HBusinessPlantManager>.Instance.GetInventoryPlantStates();
        // Surplus views are destroyed from the end so that RemoveAt never shifts an index still to
        // be visited; for example, 5 views and 3 plants destroy indices 4 and then 3.
        if (_list.Count > inventoryPlantStates.Count)
        {
            for (int i = _list.Count - 1; i >= inventoryPlantStates.Count; i--)
            {
                Destroy(_list[i].gameObject);
                _list.RemoveAt(i);
            }
        }
        else
        {
            // Missing views are created here, and their click handler is attached only at
            // creation, so a reused view never gets a second subscription.
            for (int i = _list.Count; i < inventoryPlantStates.Count; i++)
            {
                var go = Instantiate(_prefabItem, _transContainer);
                var item = go.GetComponent<HBPlantUpperShelfItem>();
                item.onClick += Item_onClick;
                _list.Add(item);
            }
        }

        for (int i = 0; i < inventoryPlantStates.Count; i++)
        {
            _list[i].UpdateContent(inventoryPlantStates[i]);
        }

        // The empty-inventory tip is shown only when there are no plants at all.
        _txtTip.enabled = inventoryPlantStates.Count <= 0;

        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BShopUpperShelf))
        {
            // After resizing, _list.Count equals the inventory count, so an empty inventory ends
            // the tutorial step and closes its overlay rather than pointing at an item that does
            // not exist.
            if (_list.Count > 0)
            {
                PopupSpecialTutorial.Instance.ShowHand(_list[0].btnUpperShelf.gameObject, new Vector3(60, -60, 0));
            }
            else
            {
                Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
                PopupSpecialTutorial.Instance.Close();
            }
        }
    }

    private void Item_onClick(HBPlantUpperShelfItem item)
    {
        // When this click completes the BShopUpperShelf step, an event is tracked, the hand
        // overlay is closed and the tutorial moves on to BShopEquip before the plant is placed.
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BShopUpperShelf))
        {
            TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "cat_flowershop", "7", "");
            PopupSpecialTutorial.Instance.Close();
            Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.BShopEquip);
        }

        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        
        // The two-argument form places the chosen plant on this rack; the replenish popup uses the
        // one-argument form for the rack's current plant.
        Singleton<HBusinessShopManager>.Instance.UpperShelfPlant(_furnitureId, item.plantId);
        TrackUtil.CustomEvent("flowershop", "flower_sale", _furnitureId.ToString(), item.plantId.ToString());
        MoveOutScreen();
        PrironorAdController.GetInstance().RemoveBannerAd();
    }

    /// <summary>
    /// No listener is added for this in the class; like an item click, it removes the banner ad
    /// requested in Show.
    /// </summary>
    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        PrironorAdController.GetInstance().RemoveBannerAd();
    }
}
