/*
 * Dialog that unlocks the business shop either by paying hearts or by watching rewarded videos.
 * Both buttons work only when the plant inventory holds at least three plant states. The heart
 * price comes from config, falling back to 20000. Either route unlocks the shop and switches the
 * cat scene into business mode at the shop. Until the required video count is reached, the video
 * route redraws its counter instead.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HPopupUnlockShopDialog : HPopup
{
	public const string NAME = "PopupUnlockShopDialog";

	[SerializeField] private Button _btnOK;
	[SerializeField] private Button _btnWatch;
	[SerializeField] private Button _btnClose;
	[SerializeField] private Text _txtContent;
	[SerializeField] private Text _txtHeart;
	[SerializeField] private Text _txtWatch;
	[SerializeField] private Text _txtWatchTip;

	private void Start()
	{
		_btnOK.onClick.AddListener(_OnClickBtnOK);
		_btnWatch.onClick.AddListener(_OnClickBtnWatch);
		_btnClose.onClick.AddListener(_OnClickBtnClose);
	}

	private void _OnClickBtnClose()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		MoveOutScreen();
	}

	private void _OnClickBtnOK()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		// The price is read again at click time rather than taken from the displayed text.
		var needHeart = Singleton<HConfigManager>.Instance.GetOrDefault("bshop_unlock_price", 20000);
		// Hearts are deducted only when the full price is available. For example, 19999 hearts
		// against 20000 shows the not-enough tip and keeps the dialog open.
		if (Singleton<HApartmentManager>.Instance.heart >= needHeart)
		{
			MoveOutScreen();
			Singleton<HApartmentManager>.Instance.IncreaseHeart(-needHeart);
			Singleton<HBusinessShopManager>.Instance.UnlockShop();
			SingletonMono<HCatSceneManager>.Instance.ChangeMode(HCatSceneManager.Mode.Business, HCatSceneManager.ApartmentSceneType.Default, HCatSceneManager.BusinessSceneType.Shop);
			TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "cat_flowershop", "2", string.Empty);
		}
		else
		{
			PopupFloatingTips.ShowTips(HLocalizationManager.Localize("heart_not_enough"), 0f);
		}
	}

	private void _OnClickBtnWatch()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		PrironorAdController.GetInstance().CheckAndShowVideoAd(14, () =>
		{
			// Each finished video adds one to a shared counter. When it reaches
			// BSHOP_UNLOCK_COUNT, the shop unlocks without any heart cost.
			Singleton<HAdShareStateManager>.Instance.DoBShopUnlock();
			TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "cat_flowershop", "3", string.Empty);
			if (Singleton<HAdShareStateManager>.Instance.state.countBShopUnlock >= HAdShareStateManager.BSHOP_UNLOCK_COUNT)
			{
				MoveOutScreen();
				Singleton<HBusinessShopManager>.Instance.UnlockShop();
				SingletonMono<HCatSceneManager>.Instance.ChangeMode(HCatSceneManager.Mode.Business, HCatSceneManager.ApartmentSceneType.Default, HCatSceneManager.BusinessSceneType.Shop);
			}
			else
			{
				_UpdateContent();
			}
		}, null, 34, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
	}

	public override void Show(object data)
	{
		MoveInScreen();
		_UpdateContent();
	}

	void _UpdateContent()
	{
		var needHeart = Singleton<HConfigManager>.Instance.GetOrDefault("bshop_unlock_price", 20000);
		_txtHeart.text = needHeart.ToString();
		_txtWatch.text = "(" + Singleton<HAdShareStateManager>.Instance.state.countBShopUnlock + "/" + HAdShareStateManager.BSHOP_UNLOCK_COUNT + ")";
		_txtWatchTip.text = HLocalizationManager.Localize("txt_unlock_shop_watch_video", HAdShareStateManager.BSHOP_UNLOCK_COUNT);
		var states = Singleton<HBusinessPlantManager>.Instance.GetInventoryPlantStates();
		var conditionInventoryNum = 3;
		// Fewer than three inventory plant states disables both buttons. For example, two states
		// show the plant condition message instead of the unlock tip.
		if (states.Count >= conditionInventoryNum)
		{
			_txtContent.text = HLocalizationManager.Localize("bshop_unlock_tip");
			_btnWatch.interactable = true;
			_btnOK.interactable = true;
		}
		else
		{
			_txtContent.text = HLocalizationManager.Localize("bshop_unlock_plant_condition", conditionInventoryNum);
			_btnWatch.interactable = false;
			_btnOK.interactable = false;
		}
	}
}
