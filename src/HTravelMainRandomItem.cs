/*
 * Draws the random-travel entry, which stays grey until every travel is complete. On click it
 * opens cat selection without travel data, which that popup treats as a random travel.
 */
using UnityEngine;
using UnityEngine.UI;

public class HTravelMainRandomItem : MonoBehaviour
{
    [SerializeField]
    private Image _imgPhoto;
    [SerializeField]
    private Material _matGrey;

    /// <summary>
    /// Adds a plain Button with no transition to the photo when the prefab has none.
    /// </summary>
    private void Start()
    {
        Button btn = _imgPhoto.GetComponent<Button>();
        if (btn == null)
        {
            btn = _imgPhoto.gameObject.AddComponent<Button>();
            btn.transition = Selectable.Transition.None;
        }
        btn.onClick.AddListener(_OnClick);
    }

    public void UpdateContent()
    {
        if(Singleton<HTravelManager>.Instance.IsAllCompleted())
        {
            _imgPhoto.material = null;
        }else
        {
            _imgPhoto.material = _matGrey;
        }
    }

    /// <summary>
    /// The click is not gated on completion, so a greyed entry still opens selection when a cat is
    /// checked in.
    /// </summary>
    private void _OnClick()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        if (Singleton<HApartmentManager>.Instance.GetCheckedInCount() > 0)
        {
            SingletonMono<PopupManager>.Instance.HideHPopup("PopupTravelMain");
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupTravelSelectCat");
            TrackUtil.CustomEvent("travel", "to_select_cat", "0", string.Empty); //流程统计
        }
        else
        {
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("apartment_no_cat_checkin"));
        }
    }
}
