/*
 * Buy-confirmation panel for the furniture id that HApartmentManager holds as pending, where 0
 * means nothing is pending. It shows that item's name and heart price and, on Buy, equips it if
 * enough hearts are held.
 */
using UnityEngine;
using UnityEngine.UI;

public class HBuyFurniture : MonoBehaviour {

    [SerializeField] private Text _txtContent;
    [SerializeField] private Text _txtPrice;

    public void UpdateContent()
    {
        // The texts are left unchanged when nothing is pending.
        if (Singleton<HApartmentManager>.Instance.currentPrepareBuyFurnitureId > 0)
        {
            var data = Singleton<HApartmentManager>.Instance.GetFurnitureData(Singleton<HApartmentManager>.Instance.currentPrepareBuyFurnitureId);
            _txtContent.text = HLocalizationManager.Localize("apartment_buy_furniture_content", data.name);
            _txtPrice.text = data.price.ToString();
        }
    }

    public void OnClickBtnBuy()
    {
        // The id is read before PrepareBuyFurniture(0) clears it. The clear happens whether or not
        // the purchase succeeds, so a short balance still dismisses the pending item.
        int id = Singleton<HApartmentManager>.Instance.currentPrepareBuyFurnitureId;
        if (id > 0)
        {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            Singleton<HApartmentManager>.Instance.PrepareBuyFurniture(0);

            var data = Singleton<HApartmentManager>.Instance.GetFurnitureData(id);
                if(Singleton<HApartmentManager>.Instance.heart >= data.price) {
            // The price goes to EquipFurniture, then TryFurnitureAce runs for the same id.
            Singleton<HApartmentManager>.Instance.EquipFurniture(id, 0, data.price);
                Singleton<HApartmentManager>.Instance.TryFurnitureAce(id, 0, true);
                TrackUtil.CustomEvent("purchase_furniture", id.ToString(), string.Empty, string.Empty);
                }else
            {
                PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"));
            }
        }
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        Singleton<HApartmentManager>.Instance.PrepareBuyFurniture(0);
    }
}
