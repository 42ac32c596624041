/*
 * Builds a catalogue of shop furniture, split into groups that are each configured in the
 * inspector with one furniture type, a container and an item prefab. The popup's _UpdateContent
 * asks every group to refresh, both on Show and whenever the shop manager raises onStateUpdated
 * while the popup is shown. On its first refresh, each group collects the distinct ids of its type
 * from the manager's furnitureDatas and sorts them. From then on it keeps a pool of item views
 * matched to that id list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class HBShopFurnitureBookGroup
{
    [SerializeField]
    private HBusinessShopManager.HBShopFurnitureType _type;
    [SerializeField]
    private Transform _transContainer;
    [SerializeField]
    private GameObject _prefabItem;

    /// <summary>
    /// Sorted distinct furniture ids of _type; built on the first UpdateContent and reused
    /// afterwards.
    /// </summary>
    private List<int> _ids;
    private List<HBShopFurnitureBookItem> _list = new List<HBShopFurnitureBookItem>();

    public void UpdateContent()
    {
        var furnitureDatas = Singleton<HBusinessShopManager>.Instance.furnitureDatas;
        if (_ids == null)
        {
            _ids = new List<int>();
            for (int i = 0; i < furnitureDatas.Length; i++)
            {
                if (_type == furnitureDatas[i].type)
                {
                    // furnitureDatas may list the same id more than once; the Contains check keeps
                    // each id once, so ids 3, 1, 3 become [1, 3] after the sort.
                    if (!_ids.Contains(furnitureDatas[i].id))
                    {
                        _ids.Add(furnitureDatas[i].id);
                    }
                }
            }
            _ids.Sort();
        }

        // Because _ids is fixed after the first call, only the first refresh creates views; later
        // calls only update the existing ones.
        if (_list.Count > _ids.Count)
        {
            for (int i = _list.Count - 1; i >= _ids.Count; i--)
            {
                GameObject.Destroy(_list[i].gameObject);
                _list.RemoveAt(i);
            }
        }
        else
        {
            for (int i = _list.Count; i < _ids.Count; i++)
            {
                var go = GameObject.Instantiate<GameObject>(_prefabItem, _transContainer);
                var item = go.GetComponent<HBShopFurnitureBookItem>();
                _list.Add(item);
            }
        }
        for (int i = 0; i < _ids.Count; i++)
        {
            _list[i].UpdateContent(_ids[i]);
        }
    }
}

public class HPopupBShopFurnitureBook : HPopup
{
    public const string NAME = "PopupBShopFurnitureBook";

    [SerializeField]
    private HBShopFurnitureBookGroup[] _groups;
    [SerializeField]
    private Button _btnClose;

    private void Start()
    {
        Singleton<HBusinessShopManager>.Instance.onStateUpdated += Instance_onStateUpdated;
        _btnClose.onClick.AddListener(_OnClickBtnClose);
    }

    private void Instance_onStateUpdated()
    {
        if (IsShow)
        {
            _UpdateContent();
        }
    }

    private void _OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        MoveOutScreen();
        PrironorAdController.GetInstance().RemoveBannerAd();
    }

    public override void Show(object data)
    {
        MoveInScreen();

        _UpdateContent();

        // Within this class, the banner requested here is removed only by the close button.
        PrironorAdController.GetInstance().CheckAndShowBannerAd(5, null, null);
    }

    private void _UpdateContent()
    {
        for (int i = 0; i < _groups.Length; i++)
        {
            _groups[i].UpdateContent();
        }
    }
}
