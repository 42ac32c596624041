/*
 * Seed picker for one planting position, which is passed to Show as data. It lists the plant
 * states whose state is 0 as pooled HSowPlantSeedItem views and keeps one selected id, defaulting
 * to the first seed. Clicking an item changes the selection and rebuilds the list. The Plant
 * button calls PlantIn with the selected id and the position, after ending the Plant tutorial step
 * if it is running.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class HPopupSowPlant : HPopup
{
    public const string NAME = "PopupSowPlant";

    [SerializeField] private GameObject _conNotExistSeed;
    [SerializeField] private Transform _transSeeds;
    [SerializeField] private GameObject _prefabSowPlantSeedItem;
    [SerializeField] private GameObject _btnOK;
    [SerializeField] private GameObject _btnPlant;

    /// <summary>
    /// Pool of item views reused across shows. _UpdateContent grows or shrinks it to the current
    /// seed count.
    /// </summary>
    private List<HSowPlantSeedItem> _list = new List<HSowPlantSeedItem>();
    /// <summary>
    /// Set from Show's data, which must be a boxed int or the cast throws.
    /// </summary>
    private int _pos;
    private int _selectedSeedId;

    public override void Show(object data)
    {
        // Reset on each Show so the first listed seed becomes the default selection.
        _selectedSeedId = 0;
        _pos = (int)data;
        MoveInScreen();
        _UpdateContent();
       
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Plant))
        {
            PopupSpecialTutorial.Instance.ShowHand(this.gameObject, new Vector3(60f, -500f, 0f));
        }
    }

    private void _UpdateContent()
    {
        var data = Singleton<HPlantManager>.Instance.plantStates;
        data = data.FindAll(it => it.state == 0);

        // Surplus items are destroyed from the end. With 5 items and 3 seeds, indices 4 and 3 are
        // removed.
        if (_list.Count > data.Count)
        {
            for (var i = _list.Count - 1; i >= data.Count; i--)
            {
                UnityEngine.Object.Destroy(_list[i].gameObject);
                _list.RemoveAt(i);
            }
        }
        else
        {
            for (var i = _list.Count; i < data.Count; i++)
            {
                var go = Instantiate(_prefabSowPlantSeedItem, _transSeeds);
                var item = go.GetComponent<HSowPlantSeedItem>();
                // The click handler is attached only when an item is created, so reused items keep
                // a single handler.
                EventTriggerListener.Get(go).onClick += _OnClickItem;
                _list.Add(item);
            }
        }

        // With no seeds the selection stays 0.
        if (_selectedSeedId <= 0 && data.Count > 0)
        {
            _selectedSeedId = data[0].id;
        }

        for (var i = 0; i < data.Count; i++)
        {
            _list[i].UpdateContent(data[i].id, data[i].id == _selectedSeedId);
        }

        // With seeds the Plant button shows. With none, the empty-state message and the OK button
        // show instead.
        if (data.Count > 0)
        {
            _conNotExistSeed.SetActive(false);
            _btnOK.SetActive(false);
            _btnPlant.SetActive(true);
        }
        else
        {
            _conNotExistSeed.SetActive(true);
            _btnOK.SetActive(true);
            _btnPlant.SetActive(false);
        }        
    }

    /// <summary>
    /// Any item click rebuilds the whole list so that the highlight moves to the clicked seed.
    /// </summary>
    private void _OnClickItem(GameObject go)
    {
        var item = go.GetComponent<HSowPlantSeedItem>();
        if (item != null)
        {
            _selectedSeedId = item.plantId;
            _UpdateContent();
        }
    }

    /// <summary>
    /// The tutorial step is ended before planting. PlantIn runs before the popup hides, and
    /// tracking runs last.
    /// </summary>
    public void OnClickBtnPlant()
    {
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Plant))
        {
            Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
            PopupSpecialTutorial.Instance.Close();
        }

        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        Singleton<HPlantManager>.Instance.PlantIn(_selectedSeedId, _pos);
        MoveOutScreen();

        TrackUtil.CustomEvent("plant", "plant_in", _selectedSeedId.ToString(), _pos.ToString());
    }

    /// <summary>
    /// Closing without planting also ends the Plant tutorial step.
    /// </summary>
    public void OnClickBtnClose()
    {
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Plant))
        {
            Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
            PopupSpecialTutorial.Instance.Close();
        }

        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
    }
}
