/*
 * Shows a confirmation popup for a heart bonus offered through an ad. SetData puts a 0.4-scaled
 * display copy of a shop guest under adsGuestParent, writes the bonus count from ShopGuestManager
 * and stores the OK and Cancel callbacks. Show then slides the popup in. Start wires both buttons:
 * Cancel runs its callback and closes the page, while OK only runs its callback and does not close
 * the popup itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class PopupAdsHeartComfirm : Popup
{
	[Header("Button Events")]
	[SerializeField]
	private GameObject btnOK;

	[SerializeField]
	private GameObject btnCancel;

	[SerializeField]
	private Text txtBonusCount;

	private ShopGuest adsGuestAvator;

	[SerializeField]
	private RectTransform adsGuestParent;

	public void SetData(ShopGuest shopGuestCmpPrefab, Action onOKEvent, Action onCancelEvent)
	{
		// The avatar is rebuilt only when none exists or the new prefab's Id differs, so repeated
		// SetData calls with the same guest reuse the existing copy.
		bool rebuildAvatar = false;
		if (adsGuestAvator == null)
		{
			rebuildAvatar = true;
		}
		if (adsGuestAvator != null && adsGuestAvator.Id != shopGuestCmpPrefab.Id)
		{
			Destroy(adsGuestAvator.myGameObject);
			rebuildAvatar = true;
		}
		if (rebuildAvatar)
		{
			GameObject avatarObject = Instantiate(shopGuestCmpPrefab.myGameObject);
			adsGuestAvator = avatarObject.GetComponent<ShopGuest>();
			adsGuestAvator.myRect.SetParent(adsGuestParent);
			adsGuestAvator.myRect.localPosition = Vector3.zero;
			adsGuestAvator.myRect.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			adsGuestAvator.GuestType = enumShopGuestType.ForShow;
			adsGuestAvator.RefreshRequirementContent();
			adsGuestAvator.DoIdleAnim();
		}
		txtBonusCount.text = "+" + Singleton<ShopGuestManager>.Instance.AdsHeartGuestBonusCount;
		event_OK = onOKEvent;
		event_Cancel = onCancelEvent;
	}

	private void Start()
	{
		AddClickEvent(btnCancel, OnCancelClick);
		AddClickEvent(btnOK, OnOKButtonClick);
	}

	private void OnCancelClick(GameObject gameObjectClick)
	{
		if (event_Cancel != null)
		{
			event_Cancel();
		}
		ClosePage();
	}

	private void OnOKButtonClick(GameObject gameObjectClick)
	{
		if (event_OK != null)
		{
			event_OK();
		}
	}

	public void Show()
	{
		MoveInScreen();
	}

	private event Action event_OK;

	private event Action event_Cancel;
}
