/*
 * Fills the business-plant scene: its beds, master and shop button, which it refreshes from plant
 * and business state changes. Content updates run only while the cat scene is in Business mode. A
 * mode change refreshes only the Default business scene, and the per-second tick from the base
 * class is passed on to every bed.
 */
using UnityEngine;
using UnityEngine.UI;

public class HBusinessPlantScene : HBusinessScene
{
	[SerializeField]
	private HBusinessBed[] _beds;
	[SerializeField]
	private HBPlantReapTip _tipReapPrefab;
	[SerializeField]
	private Button _btnShop;
	[SerializeField]
	private HBusinessMaster _master;
	public HBPlantReapTip tipReapPrefab { get { return _tipReapPrefab; } }
	public Transform transShop { get { return _btnShop.transform; } }

	protected override void _Init()
	{
		Singleton<HBusinessManager>.Instance.onStateUpdated += Instance_onStateUpdated;
		Singleton<HBusinessPlantManager>.Instance.onStateUpdated += Instance_onStateUpdated;
		_btnShop.onClick.AddListener(_OnClickBtnShop);
		// The two state events and the mode change all lead to _UpdateContent, each behind its own
		// mode check.
		SingletonMono<HCatSceneManager>.Instance.onModeChanged += Instance_onModeChanged;
	}

	void Instance_onModeChanged()
	{
		if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business) {
			if (SingletonMono<HCatSceneManager>.Instance.businessSceneType == HCatSceneManager.BusinessSceneType.Default) {
				_UpdateContent();
			}
		}
	}

	void _OnClickBtnShop()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

		// A locked shop opens the unlock dialog instead. If the go-to-shop tutorial step is
		// running, that step is also ended and its popup closed.
		if (Singleton<HBusinessShopManager>.Instance.states.isUnlocked) {
			SingletonMono<HCatSceneManager>.Instance.
				ChangeMode(HCatSceneManager.Mode.Business, HCatSceneManager.ApartmentSceneType.Default, HCatSceneManager.BusinessSceneType.Shop);
		} else {
			SingletonMono<PopupManager>.Instance.ShowHPopup("PopupUnlockShopDialog", null);

			if(Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BShopGoToShop)){
				Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
				PopupSpecialTutorial.Instance.Close();
			}
		}
	}

	void Instance_onStateUpdated()
	{
		if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business) {
			_UpdateContent();
		}
	}

	void _UpdateContent()
	{
		for (int i = 0; i < _beds.Length; ++i) {
			_beds[i].UpdateContent();
		}
			
		_master.UpdateContent();

		// Fires once the inventory holds 3 or more plant states and this tutorial type is not yet
		// complete. Complete is called before the step runs, the hand is shown over the shop
		// button and the event is tracked.
		if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.BShopGoToShop) &&
			Singleton<HBusinessPlantManager>.Instance.GetInventoryPlantStates().Count >= 3) {
			Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.BShopGoToShop);
			Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.BShopGoToShop);
			PopupSpecialTutorial.Instance.ShowHand(_btnShop.gameObject, new Vector3(50, 200, 0), "tutorial_bshop_gotoshop", Vector3.up * 400);
			TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "cat_flowershop", "1", string.Empty);
		}
	}

	protected override void _OnSecond()
	{
		for (int i = 0; i < _beds.Length; ++i) {
			_beds[i].OnSecond();
		}
	}
}
