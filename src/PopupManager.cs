/*
 * Keeps one scene-level registry of popup panels and is the single entry point other code calls to
 * show, close or query them. Serialized references to fixed panels are gathered into PopupList in
 * Start, and the HPopup panels join both PopupList and _hPopups when registered, so the
 * shown-state queries see both kinds. Most Show methods pass straight through to one panel.
 * HPopups are found by name, and on first use they are loaded from Resources and instantiated
 * under the canvas. The names of the open panels are also joined into a page string that is sent
 * to tracking when the app pauses or resumes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class PopupManager : SingletonMono<PopupManager>
{
	[SerializeField] private Canvas _canvas;
	[SerializeField] private PopupOption PopupOptionScript;
	[SerializeField] private PopupPhotoBook PopupPhotoBookScript;
	[SerializeField] private PopupSharePhoto PopupSharePhotoScript;
	[SerializeField] private PopupShop PopupShopScript;
	[SerializeField] private PopupShopTips PopupShopTipsScript;
	[SerializeField] private PopupAchievement PopupAchievementScript;
	[SerializeField] private PopupUpgradeBox PopupUpgradeBoxScript;
	[SerializeField] private PopupDoubleMoney PopupDoubleMoneyScript;
	[SerializeField] private PopupNewCat PopupNewCatScript;
	[SerializeField] private PopupBackEarn PopupBackEarnScript;
	[SerializeField] private PopupBackEarnDoubleTips PopupBackEarnDoubleTipsScript;
	[SerializeField] private PopupSlotBox PopupSlotBoxScript;
	[SerializeField] private PopupRateUs PopupRateUsScript;
	[SerializeField] private PopupQuitGame PopupQuitGameScript;
	[SerializeField] private PopupLoading PopupLoadingScript;
	[SerializeField] private PopupTips Popup2XMoneyActiveScript;
	[SerializeField] private PopupTips PopupNotEnoughLandScript;
	[SerializeField] private PopupTips PopupNewLandScript;
	[SerializeField] private PopupTips PopupNoMoreMoveScript;
	[SerializeField] private PopupTutorial PopupTutorialScript;
	[SerializeField] private PopupLuckyDraw PopupLuckyDrawScript;
	[SerializeField] private PopupLDShareImage PopupLDShareScript;
	[SerializeField] private PopupOrnamentBook _popupOrnametnBookScript;
	[SerializeField] private PopupOrnamentInfo _popupOrnamentInfoScript;
	[SerializeField] private PopupOrnamentSlotBox _popupOrnamentSlotBoxScript;
	[SerializeField] private PopupBackgroundBox _popupBackgroundBox;
	[SerializeField] private PopupAutoCombine _popupAutoCombine;
	[SerializeField] private PopupAdsHeartComfirm _popupAdsHeartComfirm;

	/// <summary>
	/// Filled in Start in declaration order, and that order sets the order of names in
	/// GetCurrentPopupPages; HasOtherPageShow and IsPopupShown see no fixed panels until Start has
	/// run.
	/// </summary>
	private List<Popup> PopupList = new List<Popup>();
	/// <summary>
	/// Holds only panels added through RegisterHPopup; the name lookups in ShowHPopup, HideHPopup
	/// and IsHPopupShown search this list and take the first match.
	/// </summary>
	private List<HPopup> _hPopups = new List<HPopup>();

	public Canvas canvas { get { return _canvas; } }
	public PopupAutoCombine popupAutoCombine { get { return _popupAutoCombine; } }
	public PopupQuitGame popupQuitGame { get { return PopupQuitGameScript; } }

	private void Start()
	{
		PopupList.Add(PopupOptionScript);
		PopupList.Add(PopupPhotoBookScript);
		PopupList.Add(PopupSharePhotoScript);
		PopupList.Add(PopupShopScript);
		PopupList.Add(PopupShopTipsScript);
		PopupList.Add(PopupAchievementScript);
		PopupList.Add(PopupUpgradeBoxScript);
		PopupList.Add(PopupDoubleMoneyScript);
		PopupList.Add(PopupNewCatScript);
		PopupList.Add(PopupBackEarnScript);
		PopupList.Add(PopupBackEarnDoubleTipsScript);
		PopupList.Add(PopupSlotBoxScript);
		PopupList.Add(PopupRateUsScript);
		PopupList.Add(PopupQuitGameScript);
		PopupList.Add(PopupLoadingScript);
		PopupList.Add(Popup2XMoneyActiveScript);
		PopupList.Add(PopupNotEnoughLandScript);
		PopupList.Add(PopupNewLandScript);
		PopupList.Add(PopupNoMoreMoveScript);
		PopupList.Add(PopupTutorialScript);
		PopupList.Add(PopupLuckyDrawScript);
		PopupList.Add(PopupLDShareScript);
		PopupList.Add(_popupOrnametnBookScript);
		PopupList.Add(_popupOrnamentInfoScript);
		PopupList.Add(_popupOrnamentSlotBoxScript);
		PopupList.Add(_popupBackgroundBox);
		PopupList.Add(_popupAutoCombine);
		PopupList.Add(_popupAdsHeartComfirm);
	}

	/// <summary>
	/// Calls ClosePage on each fixed panel except the loading and tutorial panels, which are left
	/// as they are, and then on every registered HPopup.
	/// </summary>
	public void CloseAllPage()
	{
		PopupOptionScript.ClosePage();
		PopupPhotoBookScript.ClosePage();
		PopupSharePhotoScript.ClosePage();
		PopupShopScript.ClosePage();
		PopupShopTipsScript.ClosePage();
		PopupAchievementScript.ClosePage();
		PopupUpgradeBoxScript.ClosePage();
		PopupDoubleMoneyScript.ClosePage();
		PopupNewCatScript.ClosePage();
		PopupBackEarnScript.ClosePage();
		PopupBackEarnDoubleTipsScript.ClosePage();
		PopupSlotBoxScript.ClosePage();
		PopupRateUsScript.ClosePage();
		PopupQuitGameScript.ClosePage();

		Popup2XMoneyActiveScript.ClosePage();
		PopupNotEnoughLandScript.ClosePage();
		PopupNewLandScript.ClosePage();
		PopupNoMoreMoveScript.ClosePage();
		PopupLuckyDrawScript.ClosePage();
		PopupLDShareScript.ClosePage();

		_popupOrnametnBookScript.ClosePage();
		_popupOrnamentInfoScript.ClosePage();
		_popupOrnamentSlotBoxScript.ClosePage();
		_popupBackgroundBox.ClosePage();
		_popupAutoCombine.ClosePage();
		_popupAdsHeartComfirm.ClosePage();

		for (int i = 0; i < _hPopups.Count; i++) {
			_hPopups[i].ClosePage();
		}
	}

	public bool HasOtherPageShow()
	{
		return HasOtherPageShow(null);
	}

	/// <summary>
	/// Returns true as soon as any non-null shown entry differs from popup; with null, any shown
	/// entry counts, so the parameterless overload asks whether anything at all is open.
	/// </summary>
	public bool HasOtherPageShow(Popup popup)
	{
		for (int i = 0; i < PopupList.Count; i++)
			if (PopupList[i] != null)
				if (PopupList[i].IsShow && PopupList[i] != popup)
					return true;

		return false;
	}

	#region extra

	public void ShowPopupOption()
	{
		PopupOptionScript.ShowSetting();
	}

	public void ShowPopupPhotoBook()
	{
		PopupPhotoBookScript.ShowPhotoBook();
	}

	public void ShowPopupShop()
	{
		PopupShopScript.ShowShop();
	}

	public void ShowPopupShopTips()
	{
		PopupShopTipsScript.ShowShopTips();
	}

	public void ShowPopupAchievement()
	{
		PopupAchievementScript.ShowAchievement();
	}

	public void ShowPopupSharePhoto(int id)
	{
		PopupSharePhotoScript.ShowSharePhoto(id);
	}

	public void ShowPopupUpgradeBox()
	{
		PopupUpgradeBoxScript.ShowUpgradeBox();
	}

	public void ShowPopupDoubleMoney()
	{
		PopupDoubleMoneyScript.ShowDoubleMoney();
	}

	/// <summary>
	/// Plays the new-cat sound before the panel opens.
	/// </summary>
	public void ShowPopupNewCat(int id)
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.NewCat);
		PopupNewCatScript.ShowNewCat(id);
	}

	public void ShowPopupBackEarn(float earn, int seconds)
	{
		PopupBackEarnScript.ShowBackEarn(earn, seconds);
	}

	public void ShowPopupBackEarnDoubleTips(float earn, int heartEarn)
	{
		PopupBackEarnDoubleTipsScript.ShowBackEarnTips(earn, heartEarn);
	}

	public void ShowPopupSlotBox(int boxType, Transform targetCatSit, Transform targetBoxSit, GameObject readyBox)
	{
		PopupSlotBoxScript.ShowSlotBox(boxType, targetCatSit, targetBoxSit, readyBox);
	}

	public void ShowPopupRateUs()
	{
		PopupRateUsScript.ShowRateUs();
	}

	public void ShowPopupQuitGame()
	{
		PopupQuitGameScript.ShowQuitGame();
	}

	public void ShowPopupLoading()
	{
		PopupLoadingScript.ShowLoading();
	}

	public void ShowPopupLoading(float timeLimited)
	{
		PopupLoadingScript.ShowLoading(timeLimited);
	}

	public void ClosePopupLoading()
	{
		PopupLoadingScript.HideLoading();
	}

	public void ShowPopup2XMoneyActive()
	{
		Popup2XMoneyActiveScript.ShowTips(null);
	}

	public void ShowPopupNotEnoughLand()
	{
		PopupNotEnoughLandScript.ShowTips(null);
	}

	public void ShowPopupNewLand()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.NewStand);
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Confetti);
		PopupNewLandScript.ShowTips(null);
	}

	public void ShowPopupNoMoreMove()
	{
		// Hands ShowTips a callback that removes the lowest five buildings through CatObjectGroup;
		// the other tip panels get null.
		PopupNoMoreMoveScript.ShowTips(() => SingletonMono<CatObjectGroup>.Instance.RemoveLowest5Building());
	}

	public void ShowPopupTutorial(int step)
	{
		// Only steps 1 to 5 show anything; any other value does nothing.
		switch (step)
		{
			case 1:
				PopupTutorialScript.ShowTutorialStep1();
				break;

			case 2:
				PopupTutorialScript.ShowTutorialStep2();
				break;

			case 3:
				PopupTutorialScript.ShowTutorialStep3();
				break;

			case 4:
				PopupTutorialScript.ShowTutorialStep4();
				break;

			case 5:
				PopupTutorialScript.ShowTutorialStep5();
				break;
		}
	}

	public void ClosePopupTutorialStep4()
	{
		PopupTutorialScript.CloseTutorialStep4();
	}

	public void ShowPopupLuckyDraw()
	{
		PopupLuckyDrawScript.ShowLuckyDraw();
	}

	public void ShowPopupLDShareImageHome()
	{
		PopupLDShareScript.ShowShareImageHome();
	}

	public void ClosePopupLDShareImage()
	{
		PopupLDShareScript.ClosePage();
	}

	public void ShowPopupOrnamentInfo(int id)
	{
		_popupOrnamentInfoScript.ShowOrnamentInfo(id);
	}

	public void ShowPopupOrnamentBook()
	{
		_popupOrnametnBookScript.ShowOrnamentBook();
	}

	public void ShowPopupOrnamentSlotBox(GameObject readyBox)
	{
		_popupOrnamentSlotBoxScript.ShowSlotBox(readyBox);
	}

	public void ShowPopupBackgroundBox()
	{
		_popupBackgroundBox.Show();
	}

	public void ShowPopupAutoCombine()
	{
		_popupAutoCombine.Show();
	}

	public void ShowAdsHeartConfirm(ShopGuest guest, System.Action okCallback, System.Action cancelCallback)
	{
		// SetData runs first so the guest and both callbacks are in place before the panel shows.
		_popupAdsHeartComfirm.SetData(guest, okCallback, cancelCallback);
		_popupAdsHeartComfirm.Show();
	}

	public void CloseAdsHeartConfirm()
	{
		_popupAdsHeartComfirm.ClosePage();
	}

	#endregion extra

	/// <summary>
	/// Adds the panel to both lists, so it counts in HasOtherPageShow and appears in the tracked
	/// page names.
	/// </summary>
	public void RegisterHPopup(HPopup popup)
	{
		_hPopups.Add(popup);
		PopupList.Add(popup);
	}

	/// <summary>
	/// Returns the existing or newly created panel, or null when no resource exists at "UI/" plus
	/// popupName; data is passed to Show either way.
	/// </summary>
	public HPopup ShowHPopup(string popupName, object data = null)
	{
		var p = _hPopups.Find((HPopup it) => { return it.popupName == popupName; });
		if (p != null) {
			p.Show(data);
		}
		else {
			var res = Resources.Load<GameObject>("UI/" + popupName);
			if (res != null) {
				// The instance is parented to the canvas, then its anchored position, rotation and
				// scale are reset so it sits at the canvas origin whatever the prefab stored.
				var obj = Object.Instantiate(res, canvas.transform);
				if (obj != null) {
					var rectTransform = obj.transform as RectTransform;
					rectTransform.anchoredPosition = Vector3.zero;
					rectTransform.localRotation = Quaternion.identity;
					rectTransform.localScale = Vector3.one;
					p = obj.GetComponent<HPopup>();
					// Init stores the name, which is what later lookups by popupName compare
					// against, so a second call finds this instance instead of loading another.
					p.Init(popupName);
					RegisterHPopup(p);
					p.Show(data);
				}
			}
		}

		return p;
	}

	public void HideHPopup(string popupName)
	{
		var p = _hPopups.Find((HPopup it) => { return it.popupName == popupName; });
		if (p != null) {
			p.Hide();
		}
	}

	public bool IsHPopupShown(string popupName)
	{
		var p = _hPopups.Find((HPopup it) => { return it.popupName == popupName; });
		if (p != null) {
			return p.IsShow;
		}
		return false;
	}

	#region  HPopup methods

	public void ShowPopUpGuildUIManage()
	{
		ShowHPopup("PopGuildUIManager", null);
	}

	public void ShowPopUpGuildNoticeUpdate()
	{
		ShowHPopup("PopGuildUINoticeUpdate", null);
	}

	public void ShowPopGuildUIMain()
	{
		ShowHPopup("PopGuildUIMain", null);
	}

	#endregion

	/// <summary>
	/// Matches on the GameObject name, not on an HPopup's popupName, and covers both fixed panels
	/// and registered HPopups.
	/// </summary>
	public bool IsPopupShown(string name)
	{
		var p = PopupList.Find((Popup it) => { return it.gameObject.name == name; });
		if (p != null) {
			return p.IsShow;
		}
		return false;
	}

	/// <summary>
	/// Runs on both pause and resume, but does nothing in the scene at build index 0. Both
	/// directions report the page string; only pausing also sends the home_page event and the two
	/// stay-duration records.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
		if (scene.buildIndex < 1) {
			return;
		}
		string pageNames = GetCurrentPopupPages();
		TrackUtil.OnApplicationPause(pause, pageNames);
		if (pause) {
			TrackUtil.CustomEvent("home_page", pageNames, string.Empty, TrackHelper.BuildNormalExt());
			SingletonMono<HCatSceneManager>.Instance.TrackStayDuration();
			SingletonMono<HCatSceneManager>.Instance.TrackDetailStayDuration();
		}
	}

	/// <summary>
	/// Starts with a base page and appends each shown panel's name. Example: in Apartment mode with
	/// the Garden scene type and two panels open, the result is "garden" followed by ",", the first
	/// name, ",", the second name, in PopupList order. Any other mode, or a scene type not listed,
	/// keeps "board".
	/// </summary>
	public string GetCurrentPopupPages()
	{
		string pageNames = "board";
		if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Apartment) {
			switch (SingletonMono<HCatSceneManager>.Instance.apartmentSceneType) {
			case HCatSceneManager.ApartmentSceneType.Default:
				pageNames = "apartment";
				break;
			case HCatSceneManager.ApartmentSceneType.Garden:
				pageNames = "garden";
				break;
			case HCatSceneManager.ApartmentSceneType.GardenExtend:
				pageNames = "garden_extend";
				break;
			case HCatSceneManager.ApartmentSceneType.Study:
				pageNames = "study";
				break;
			}
		}
		for (int i = 0; i < PopupList.Count; i++) {
			if (PopupList[i] != null && PopupList[i].IsShow) {
				pageNames += "," + PopupList[i].name;
			}
		}
		return pageNames;
	}
}
