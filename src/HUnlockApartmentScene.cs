/*
 * Unlock panel for the apartment area HCatSceneManager currently shows. It hides itself once that
 * area is unlocked; otherwise it shows the area's text and heart price and offers unlocking by
 * hearts or by a rewarded video.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUnlockApartmentScene : MonoBehaviour {

    [SerializeField] private Text _txtContent;
    [SerializeField] private Text _txtPrice;

    public void UpdateContent()
    {
        var type = SingletonMono<HCatSceneManager>.Instance.apartmentSceneType;
        if (Singleton<HApartmentManager>.Instance.IsUnlocked(type))
        {
            gameObject.SetActive(false);
        }
        else
        {
            // The key is built from the enum's integer value, so a type whose value is 2 reads
            // apartment_unlock_2.
            _txtContent.text = HLocalizationManager.Localize("apartment_unlock_" + (int)type);
            _txtPrice.text = Singleton<HApartmentManager>.Instance.GetApartmentSceneUnlockPrice(type).ToString();
            gameObject.SetActive(true);
        }
    }

    public void OnClickBtnBuy()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        var type = SingletonMono<HCatSceneManager>.Instance.apartmentSceneType;
        // Hearts are only compared here. UnlockApartmentScene gets true on this path and false on
        // the video path, and only the two garden areas log a tracking event.
        if (Singleton<HApartmentManager>.Instance.heart >= Singleton<HApartmentManager>.Instance.GetApartmentSceneUnlockPrice(type))
        {
            Singleton<HApartmentManager>.Instance.UnlockApartmentScene(SingletonMono<HCatSceneManager>.Instance.apartmentSceneType, true);
            if (type == HCatSceneManager.ApartmentSceneType.Garden)
            {
                TrackUtil.CustomEvent("cat_yard", "unlock_yard", string.Empty, string.Empty);
            }else if(type == HCatSceneManager.ApartmentSceneType.GardenExtend){
                TrackUtil.CustomEvent("cat_yard", "unlock_yard_2", string.Empty, string.Empty);
            }
        }else
        {
                PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"));
        }
    }
	
    public void OnClickBtnVideo()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        PrironorAdController.GetInstance().CheckAndShowVideoAd(AdSceneEnum.HotUnlock, () =>
        {
            // The area is read again when the reward callback runs, so the unlock applies to the
            // area shown then, not at the click.
            Singleton<HApartmentManager>.Instance.UnlockApartmentScene(SingletonMono<HCatSceneManager>.Instance.apartmentSceneType, false);
        
        },null, RewardLogSceneEnum.CatSceneUnlock, NetEarnedMgr.AdWatchOverType.ShowRedBag);
        
    }
}
