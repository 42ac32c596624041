/*
 * Popup for choosing a cat to work at a given CatWorkPlace. It lists each cat with IsOwner false
 * and IsGrowUped true, sorted, as a CatChooseItem bound to the place's id. Show must receive the
 * place. The list is rebuilt on Show and whenever CatBringUpManager raises onStateUpdated, so each
 * row's state and hire button are re-evaluated. Rows are created once per cat id and reused
 * afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupCatWorkMenu : HPopup
{
    public const string NAME = "PopupCatWorkMenu";

    [SerializeField]
    private GameObject _catItem;
    [SerializeField]
    private Transform _contentTrans;
    [SerializeField]
    private GameObject _btnClose;
    [SerializeField]
    private Text _emptyText;

    /// <summary>
    /// The place passed to Show; every row reads its PlaceID.
    /// </summary>
    private CatWorkPlace _CatWorkPlace;

    /// <summary>
    /// Rows are keyed by cat id, so each cat gets one row for the popup's lifetime.
    /// </summary>
    private Dictionary<int, CatChooseItem> itemDict = new Dictionary<int, CatChooseItem>();

    private void Start()
    {
        EventTriggerListener.Get(_btnClose).onClick += _OnClickBtnClose;
        Singleton<CatBringUpManager>.Instance.onStateUpdated += Instance_onStateUpdated;
    }

    private void Instance_onStateUpdated()
    {
        _UpdateContent();
    }

    public override void Show(object data)
    {
        // The data must be a CatWorkPlace; anything else makes the cast throw.
        _CatWorkPlace = (CatWorkPlace)data;

        _ShowEmptyTip();

        _UpdateContent();
        // Resets the scroll content to the top each time the popup opens.
        _contentTrans.localPosition = Vector3.zero;
        MoveInScreen();
    }

    void _OnClickBtnClose(GameObject go)
    {
        MoveOutScreen();
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
    }

    void _UpdateContent()
    {
        var catData = Singleton<CatBringUpManager>.Instance.AllBringUpData;
        // The array is sorted in place before rows are built, so row order follows it.
        _SortCatData(catData);       

        for (int i = 0; i < catData.Length; ++i)
        {
            if (catData[i].IsOwner == false && catData[i].IsGrowUped == true)
            {
                if (itemDict.ContainsKey(catData[i].id))
                {
                    CatChooseItem item = itemDict[catData[i].id];
                    item.SetData(catData[i].id, _CatWorkPlace.PlaceID);
                    // A reused row moves to the cat's index in the sorted array, while a new row
                    // is appended at the end of the content.
                    item.transform.SetSiblingIndex(i);
                }
                else
                {
                    // New rows are instantiated from a template object and activated.
                    GameObject go = Instantiate(_catItem, _contentTrans);
                    go.SetActive(true);
                    CatChooseItem item = go.GetComponent<CatChooseItem>();
                    item.SetData(catData[i].id, _CatWorkPlace.PlaceID);
                    itemDict.Add(catData[i].id, item);
                }
            }
        }

    }

    /// <summary>
    /// 猫排序 工作优先级 > 等级优先级
    /// </summary>
    /// <param name="catData"></param>
    private void _SortCatData(CatBringUpData[] catData)
    {
        for (int i = 0; i < catData.Length; i++)
        {
            for (int j = i+1; j < catData.Length; j++)
            {
                // A cat with no place (-1) is moved ahead of a cat that has one.
                if (catData[j].workPlace == -1 && catData[i].workPlace > -1)
                {
                    var _t = catData[i];
                    catData[i] = catData[j];
                    catData[j] = _t;
                }
                else if ((catData[j].workPlace == -1 && catData[i].workPlace == -1) || (catData[j].workPlace != -1 && catData[i].workPlace != -1))
                {
                    // Within the same group, the higher level moves forward. For example, two idle
                    // cats at levels 2 and 5 end with the level 5 cat first. Cats in different
                    // groups are not swapped here.
                    if (catData[j].level > catData[i].level)
                    {
                        var _t = catData[i];
                        catData[i] = catData[j];
                        catData[j] = _t;
                    }
                }
            }
        }
    }

    private void _ShowEmptyTip()
    {
        // Shows the empty text when no cat passes the same test used for listing rows.
        bool tip = true;
        var catData = Singleton<CatBringUpManager>.Instance.AllBringUpData;
        for (int i = 0; i < catData.Length; ++i)
        {
            if (catData[i].IsOwner == false && catData[i].IsGrowUped == true)
            {
                tip = false;
                break;
            }
        }

        if (tip == true)
        {
            _emptyText.gameObject.SetActive(true);
        }
        else
        {
            _emptyText.gameObject.SetActive(false);
        }
    }

}
