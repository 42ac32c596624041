/*
 * Draws one cat choice in the travel cat list: its icon, its owned ornaments layered over it, a
 * selected or plain background, and its tour and heart buffs. A click hands the item back through
 * onClickEvent so the popup can read catId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HTravelSelectCatItem : MonoBehaviour
{
    [SerializeField]
    private Image _imgBG;
    [SerializeField]
    private Image _imgBGSelected;
    [SerializeField]
    private Image _imgCatIcon;
    [SerializeField]
    private Image _imgSelected;
    /// <summary>
    /// Starts as an empty array so the slot loops do nothing when no slots are assigned.
    /// </summary>
    [SerializeField]
    private Image[] _imgCatOrnaments = new Image[] { };
    [SerializeField]
    private Text _txtTourBuff;
    [SerializeField]
    private Text _txtHeartBuff;

    private int _catId;

    public int catId
    {
        get { return _catId; }
    }

    /// <summary>
    /// Subscribed by HPopupTravelSelectCat when the item is created.
    /// </summary>
    public Action<HTravelSelectCatItem> onClickEvent;

    public void UpdateContent(int catId,bool isSelected)
    {
        _catId = catId;
        _imgCatIcon.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(_catId);

        List<int> ornamentIds = Singleton<OrnamentManager>.Instance.GetCatOrnament(catId);
        for (int i = 0; i < _imgCatOrnaments.Length; i++)
        {
            _imgCatOrnaments[i].enabled = false;
        }
        if (ornamentIds != null)
        {
            // Only as many ornaments as there are image slots are drawn. Slots beyond the owned
            // count stay hidden when items are reused.
            for (int i = 0; i < Mathf.Min(ornamentIds.Count, _imgCatOrnaments.Length); i++)
            {
                OrnamentData ornaData = Singleton<OrnamentManager>.Instance.GetOrnament(ornamentIds[i]);
                _UpdateOrnamentItem(ornaData, _imgCatOrnaments[i]);
            }
        }

        _imgSelected.enabled = isSelected;
        _imgBGSelected.enabled = isSelected;
        _imgBG.enabled = !isSelected;

        HApartmentCatData buffData = Singleton<HApartmentManager>.Instance.GetApartmentCatData(_catId);
        // The tour buff is shown with a minus sign and the heart buff with a plus, both formatted
        // by SystemTools.PercentStr with 10.
        _txtTourBuff.text = "-" + SystemTools.PercentStr(buffData.tourBuff, 10);
        _txtHeartBuff.text = "+" + SystemTools.PercentStr(buffData.heartBuff, 10);
    }

    private void _UpdateOrnamentItem(OrnamentData data, Image imgCatOrnament)
    {
        // An unowned ornament leaves its slot hidden.
        if (Singleton<OrnamentManager>.Instance.IsOwned(data.id))
        {
            imgCatOrnament.sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentPhotoSprite(data.photo);
            // A positive pos moves the slot to the first sibling, so it is drawn beneath the
            // others. Otherwise it goes last and is drawn on top.
            if (data.pos > 0)
            {
                imgCatOrnament.transform.SetAsFirstSibling();
            }
            else
            {
                imgCatOrnament.transform.SetAsLastSibling();
            }
            imgCatOrnament.enabled = true;

        }
        else
        {
            imgCatOrnament.enabled = false;
        }
    }

    public void OnClickItem()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // With no subscriber, the click only plays the sound.
        if (onClickEvent != null)
        {
            onClickEvent(this);
        }
    }
}
