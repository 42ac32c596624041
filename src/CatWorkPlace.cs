/*
 * One slot where a cat can be put to work, showing either the cat's animated model or a pulsing
 * add button, and opening the hire menu when tapped. CatWorkGroup calls UpdateContent with its
 * scene, and the slot asks CatBringUpManager which cat holds its place id there. The hire menu
 * receives this component and reads PlaceID to know which slot it fills.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CatWorkPlace : MonoBehaviour
{
    [SerializeField]
    private int _placeID;
    [SerializeField]
    private Transform _CatTrans;
    [SerializeField]
    private Image _imgPlaything;
    [SerializeField]
    private Button _addCatBtn;
    [SerializeField]
    private Button _catBtn;

    /// <summary>
    /// Looping scale tween on the add button; null whenever the button is not pulsing.
    /// </summary>
    private Tweener _btnTw;
	/// <summary>
	/// The cat model currently under _CatTrans, replaced on each refresh.
	/// </summary>
	private GameObject _catObj;

    public int PlaceID
    {
        get
        {
            return _placeID;
        }
    }

    private void Start()
    {
        _addCatBtn.onClick.AddListener(OnClickAddCatBtn);
        // Tapping the cat itself opens the same menu as the add button, so an assigned cat can be
        // swapped.
        _catBtn.onClick.AddListener(OnClickAddCatBtn);

    }

    private void _Init()
    {

    }

    public void SetAddCatBtnActive(bool value)
    {
        if (value)
        {
            if (_btnTw == null)
            {
                // Pulses between normal size and 1.4 times over 0.8 seconds each way, looping
                // forever. The null check keeps repeated calls from stacking tweens.
                _btnTw = _addCatBtn.transform.DOScale(Vector3.one * 1.4f, 0.8f).SetLoops(-1, LoopType.Yoyo);
            }
        }
        else
        {
            if (_btnTw != null)
            {
                // Killing the tween leaves the button at whatever scale it had reached, so the
                // scale is reset to one before the reference is dropped.
                _btnTw.Kill();
                _addCatBtn.transform.localScale = Vector3.one;
                _btnTw = null;
            }
        }

        _addCatBtn.gameObject.SetActive(value);
    }

    private void OnClickAddCatBtn()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        bool tip = true;
        var catData = Singleton<CatBringUpManager>.Instance.AllBringUpData;
        for (int i = 0; i < catData.Length; ++i)
        {
            // The same test PopupCatWorkMenu uses for its rows: at least one cat with IsOwner
            // false and IsGrowUped true must exist. Otherwise an alert popup is shown instead of
            // the menu.
            if (catData[i].IsOwner == false && catData[i].IsGrowUped == true)
            {
                tip = false;
                break;
            }
        }

        if (tip == true)
        {
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlertTipsIntroduct", new PopupAlertTips.Data() { title = HLocalizationManager.Localize("txt_cat_hire"), content = HLocalizationManager.Localize("no_Cat_Can_Work") });
        }
        else
        {
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupCatWorkMenu", this);
        }        
    }

    public void UpdateContent(HCatSceneManager.BusinessSceneType scene)
    {
        _UpdateContent(scene);
    }

    private void _UpdateContent(HCatSceneManager.BusinessSceneType scene)
    {
        _imgPlaything.gameObject.SetActive(true);

        // No cat at this place in the scene means an empty slot, with the add button shown and the
        // cat anchor hidden.
        CatBringUpData catData = Singleton<CatBringUpManager>.Instance.GetCatBringUpDataByPlace(scene, _placeID);
        if (catData == null)
        {
            SetAddCatBtnActive(true);
            _CatTrans.gameObject.SetActive(false);
        }
        else
        {
            _CatTrans.gameObject.SetActive(true);
            SetAddCatBtnActive(false);
            _CreateCat(catData.id);
        }
    }

	private void _CreateCat(int catID)
	{

		// The previous model is destroyed first so the slot holds at most one instance, even when
		// the same cat is refreshed.
		if (_catObj != null)
		{
			GameObject.Destroy(_catObj);
		}
		
		// The prefab name pads the id to two digits: cat 7 gives "Cat_07" and cat 12 gives
		// "Cat_12".
		string catIDString = "Cat_" + string.Format("{0:D2}", catID);
		_catObj = GameObject.Instantiate(Resourcer.Instance.GetPrefab(catIDString));
		_catObj.AddComponent<CatBringUpSpineAnimCtrl>();
		// Parenting without keeping the world position, then zeroing the local position, places
		// the model exactly at the anchor.
		_catObj.transform.SetParent(_CatTrans, false);
		_catObj.transform.localPosition = Vector3.zero;

	}
}
