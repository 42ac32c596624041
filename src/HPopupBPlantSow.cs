/*
 * Popup for one plant bed that shows the bed's level, the cost of its next level, and a list of
 * plants to sow into it. Show takes the bed id, then _UpdateContent reads the bed state and data,
 * sizes the scroll area, and grows or shrinks the pooled item views to match the plant ids. The
 * popup subscribes to plant state updates and redraws only while it is shown, so level-ups and
 * video counts refresh it. Picking a valid item plants it in this bed and closes the popup. A
 * banner ad is shown with the popup and removed on close or on an item pick.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using HClickDetector = UnityEngine.UI.Button;

public class HPopupBPlantSow : HPopup
{
	public const string NAME = "PopupBPlantSow";

	[SerializeField] private Text _txtBedLevel;
	[SerializeField] private Text _txtBedNextLevel;
	[SerializeField] private Button _btnBedLevelup;
	[SerializeField] private Image _imgLevelup;
	[SerializeField] private Text _txtLevelup;
	[SerializeField] private GameObject _prefabPlantItem;
	[SerializeField] private Transform _transSeeds;
	[SerializeField] private RectTransform _scrollerRect;
	[SerializeField] private Image _imgBed;

	private int _bedId;

	/// <summary>
	/// Item views kept across redraws; index i always displays the i-th plant id.
	/// </summary>
	private List<HBPlantSowItem> _list = new List<HBPlantSowItem>();

	private void Start()
	{
		Singleton<HBusinessPlantManager>.Instance.onStateUpdated += Instance_onStateUpdated;
		_btnBedLevelup.onClick.AddListener(_OnClickBtnBedLevelup);
	}

	private void _OnClickBtnBedLevelup()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		var s = Singleton<HBusinessPlantManager>.Instance.GetBedState(_bedId);
		// Checks the next level's requirement. A video requirement adds a watched video through
		// the ad callback; any other requirement levels up directly through BedLevelUp.
		var d = Singleton<HBusinessPlantManager>.Instance.GetBBedData(_bedId, s.level + 1);
		if (d.conditionVideo > 0)
		{
			PrironorAdController.GetInstance().CheckAndShowVideoAd(14, () =>
			{
				Singleton<HBusinessPlantManager>.Instance.IncBedVideoTimes(d);
			}, null, 35, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
		}
		else
		{
			Singleton<HBusinessPlantManager>.Instance.BedLevelUp(_bedId);
		}
	}

	private void Instance_onStateUpdated()
	{
		// Updates that arrive while the popup is hidden are ignored, because Show redraws on open
		// anyway.
		if(IsShow)
			_UpdateContent();
	}

	public override void Show(object data)
	{
		// data must be a boxed int bed id; any other type throws on this cast.
		_bedId = (int)data;
		MoveInScreen();
		_UpdateContent();
		PrironorAdController.GetInstance().CheckAndShowBannerAd(23, null, null);
	}

	void _UpdateContent()
	{
		var s = Singleton<HBusinessPlantManager>.Instance.GetBedState(_bedId);
		var d = Singleton<HBusinessPlantManager>.Instance.GetBBedData(_bedId, s.level);
		// nextLevel 0 marks the maximum level. The upgrade controls are hidden and the list height
		// becomes 980 instead of 840.
		if (d.nextLevel == 0)
		{
			_btnBedLevelup.gameObject.SetActive(false);
			_txtBedNextLevel.gameObject.SetActive(false);
			_txtBedLevel.text = HLocalizationManager.Localize("sow_bbed_max_level", 
				HLocalizationManager.Localize("bbed_name_level_" + d.level),
				HLocalizationManager.Localize("bbed_buff_level", d.accDuration));
			_scrollerRect.sizeDelta = new Vector2(840, 980);
		}
		else
		{
			var d2 = Singleton<HBusinessPlantManager>.Instance.GetBBedData(_bedId, s.level + 1);
			if (d2.conditionVideo > 0)
			{
				var s2 = Singleton<HBusinessPlantManager>.Instance.GetBedVideoState(_bedId);
				// Shows watched versus required videos, for example " (1/3)" after one of three. A
				// missing video state counts as 0.
				_txtLevelup.text = string.Format(" ({0}/{1})", null == s2 ? 0 : s2.times, d2.conditionVideo);
				_imgLevelup.sprite = AllOtherSprite.Instance.GetOtherSprite("white_arrow");
				_imgLevelup.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 66);
			}
			else if (d2.conditionHeart > 0)
			{
				_imgLevelup.sprite = AllOtherSprite.Instance.GetOtherSprite("icon_heart_big");
				_txtLevelup.text = d2.conditionHeart.ToString();
				_imgLevelup.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 45);
			}
			else
			{
				_imgLevelup.sprite = AllOtherSprite.Instance.GetOtherSprite("coin_m");
				_txtLevelup.text = SystemTools.ToUnitString(d2.conditionCoin);
				_imgLevelup.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 53);
			}

			_btnBedLevelup.gameObject.SetActive(true);
			_txtBedNextLevel.gameObject.SetActive(true);
			_txtBedLevel.text = HLocalizationManager.Localize("sow_bbed_current_level",
				HLocalizationManager.Localize("bbed_name_level_" + d.level),
				d.level == 1 ? HLocalizationManager.Localize("bbed_buff_level_1") : HLocalizationManager.Localize("bbed_buff_level", d.accDuration));
			_txtBedNextLevel.text = HLocalizationManager.Localize("sow_bbed_next_level",
				HLocalizationManager.Localize("bbed_name_level_" + d2.level),
				HLocalizationManager.Localize("bbed_buff_level", d2.accDuration));
			_scrollerRect.sizeDelta = new Vector2(840, 840);
		}
		var ids = Singleton<HBusinessPlantManager>.Instance.GetBPlantIds();
		// Surplus views are destroyed from the end, keeping lower indices aligned. New views are
		// wired to _OnClickItem once, at creation, so handlers are never added twice.
		if (_list.Count > ids.Count)
		{
			for (int i = _list.Count - 1; i >= ids.Count; i--)
			{
				UnityEngine.Object.Destroy(_list[i].gameObject);
				_list.RemoveAt(i);
			}
		}
		else
		{
			for (int i = _list.Count; i < ids.Count; i++)
			{
				var g = UnityEngine.Object.Instantiate(_prefabPlantItem, _transSeeds) as GameObject;
				var item = g.GetComponent<HBPlantSowItem>();
				item.onClick += _OnClickItem;
				_list.Add(item);
			}
		}
		for (int i = 0; i < ids.Count; i++)
		{
			_list[i].UpdateContent(ids[i]);
		}
		// The bed sprite is chosen by level; for example, level 2 loads "bp_bed_2".
		_imgBed.sprite = Resourcer.Instance.GetSprite("BusinessScene_00", "bp_bed_" + s.level);
	}

	private void _OnClickItem(HBPlantSowItem item)
	{
		// During the BPlant tutorial, any item click advances to the BPlantBook step, even when
		// the item cannot be planted.
		if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BPlant))
		{
			PopupSpecialTutorial.Instance.Close();
			Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.BPlantBook);
		}
		// Items whose plant id or level is zero or less only remove the banner, and the popup
		// stays open.
		if (item.plantId > 0 && item.plantLevel > 0)
		{
			SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
			MoveOutScreen();
			Singleton<HBusinessPlantManager>.Instance.PlantIn(_bedId, item.plantId, item.plantLevel);
		}
		PrironorAdController.GetInstance().RemoveBannerAd();
	}

	public void OnClickBtnClose()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		MoveOutScreen();
		PrironorAdController.GetInstance().RemoveBannerAd();
	}
}
