/*
 * Lays out the apartment scenes for the area HCatSceneManager currently reports, and ticks them
 * once per second. Start clones every prefab in _group under the fitter, then runs _UpdateContent.
 * That method shows one scene, or the two garden scenes side by side. It scales and offsets them
 * from the screen ratio and sizes the AspectRatioFitter to their combined width. The same layout
 * pass reruns on every mode change. In the two-scene garden layout the pager is enabled, and
 * swiping between its pages asks HCatSceneManager for a matching mode change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HApartmentSceneGroup : MonoBehaviour {

    
    [SerializeField] ScrollRectPage _pager;
    /// <summary>
    /// Prefab order is fixed by _UpdateContent: index 0 is shown for Default, 1 for Garden, 2 joins
    /// 1 in the paged garden layout, and 3 for Study, so at least four entries are needed.
    /// </summary>
    [SerializeField] private HApartmentScene[] _group;
    [SerializeField] private AspectRatioFitter _fitter;
    [SerializeField] private ScrollRect _scroller;
    [SerializeField] private Material _bscMaterial;

    public HApartmentCat prefabCat;
    public GameObject furnitureBuyPrefab;
    public GameObject furnitureCatBuyPrefab;
    public GameObject furnitureAddCatPrefab;
    public GameObject furniturePumkinPrefab;

    /// <summary>
    /// Clones made from _group in Start, in the same order; every layout and per-second call goes
    /// through this list.
    /// </summary>
    private List<HApartmentScene> _scenes = new List<HApartmentScene>();

    public Material bscMaterial
    {
        get
        {
            return _bscMaterial;
        }
    }
    public ScrollRect scroller
    {
        get
        {
            return _scroller;
        }
    }
    private static HApartmentSceneGroup _instance;

    public static HApartmentSceneGroup instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        // Assigned in Awake, so a second group awakening later would overwrite it.
        _instance = this;
        // The pager stays off until the two-scene garden layout is built, and _UpdateContent uses
        // its enabled flag to tell whether that layout has already been measured.
        _pager.enabled = false;
    }

	// Use this for initialization
	void Start () {
        // The clones must exist before _UpdateContent indexes _scenes[0] to _scenes[3].
        _InitContent();
        _UpdateContent();
        SingletonMono<HCatSceneManager>.Instance.onModeChanged += Instance_onModeChanged;
        _pager.onPageChanged += _pager_onPageChanged;
	}

    void _pager_onPageChanged(int page)
    {
        // Only the two garden pages map to scene types: page p becomes the enum value p + 1, and a
        // change is requested only when that differs from the current type.
        if (page == 0 || page == 1)
        {
            var targetType = (HCatSceneManager.ApartmentSceneType)(page + 1);
            if (targetType != SingletonMono<HCatSceneManager>.Instance.apartmentSceneType)
            {
                SingletonMono<HCatSceneManager>.Instance.ChangeMode(HCatSceneManager.Mode.Apartment, targetType, HCatSceneManager.BusinessSceneType.Default);
            }
        }
    }

    void Instance_onModeChanged()
    {
        _UpdateContent();
    }

    private void _InitContent()
    {
        for (int i = 0; i < _group.Length; i++)
        {
            _scenes.Add(GameObject.Instantiate(_group[i], _fitter.transform));
        }
        Singleton<HPlantManager>.Instance.CheckPlants();
    }

    private void _UpdateContent()
    {
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Apartment)
        {
            // One factor feeds both the scene transforms and the fitter, so position, scale and
            // aspect stay consistent.
            float par = _CalcRatio();
            float sceneWidth = 0;
            switch (SingletonMono<HCatSceneManager>.Instance.apartmentSceneType)
            {
                case HCatSceneManager.ApartmentSceneType.Default:
                sceneWidth = _scenes[0].width;
                _UpdateAspectRatio(_scenes[0].transform, par);
                _UpateFitter(sceneWidth, par);
                _scenes[0].gameObject.SetActive(true);
                _scenes[1].gameObject.SetActive(false);
                _scenes[2].gameObject.SetActive(false);
                _scenes[3].gameObject.SetActive(false);
                _pager.enabled = false;
                break;
                case HCatSceneManager.ApartmentSceneType.Garden:
                // Garden uses the two-page layout only once the Garden scene is complete; before
                // that it shows the Garden scene alone, without paging.
                if (Singleton<HApartmentManager>.Instance.IsApartmentSceneComplete(HCatSceneManager.ApartmentSceneType.Garden))
                {
                    _scenes[0].gameObject.SetActive(false);
                    _scenes[1].gameObject.SetActive(true);
                    _scenes[2].gameObject.SetActive(true);
                    _scenes[3].gameObject.SetActive(false);
                    // If the pager is already enabled, the pair is already laid out and only the
                    // page changes. The first time, the pair is measured and positioned, the pager
                    // learns the page widths, and PageTo gets true instead of false.
                    if (!_pager.enabled)
                    {
                        sceneWidth = _scenes[1].width + _scenes[2].width;
                        // Each half shifts by half the other's width, before scaling. With widths
                        // 1920 and 1280, the first sits 640 left of the origin and the second 960
                        // right.
                        _UpdateAspectRatio(_scenes[1].transform, par, -_scenes[2].width / 2);
                        _UpdateAspectRatio(_scenes[2].transform, par, _scenes[1].width / 2);
                        _UpateFitter(sceneWidth, par);
                        _pager.UpdatePagePos(sceneWidth, new float[] { _scenes[1].width, _scenes[2].width });
                        _pager.enabled = true;
                        _pager.PageTo(0, true);
                    }
                    else
                    {
                        _pager.PageTo(0, false);
                    }
                }
                else
                {
                    sceneWidth = _scenes[1].width;
                    _UpdateAspectRatio(_scenes[1].transform, par);
                    _UpateFitter(sceneWidth, par);
                    _scenes[0].gameObject.SetActive(false);
                    _scenes[3].gameObject.SetActive(false);
                    _scenes[1].gameObject.SetActive(true);
                    _scenes[2].gameObject.SetActive(false);
                    _pager.enabled = false;
                }
                break;
                case HCatSceneManager.ApartmentSceneType.GardenExtend:
                _scenes[0].gameObject.SetActive(false);
                _scenes[1].gameObject.SetActive(true);
                _scenes[2].gameObject.SetActive(true);
                _scenes[3].gameObject.SetActive(false);
                if (!_pager.enabled)
                {
                    sceneWidth = _scenes[1].width + _scenes[2].width;
                    _UpdateAspectRatio(_scenes[1].transform, par, -_scenes[2].width / 2);
                    _UpdateAspectRatio(_scenes[2].transform, par, _scenes[1].width / 2);
                    _UpateFitter(sceneWidth, par);
                    _pager.UpdatePagePos(sceneWidth, new float[] { _scenes[1].width, _scenes[2].width });
                    _pager.enabled = true;
                    // Same paged layout as a completed Garden, but opened on page 1.
                    _pager.PageTo(1, true);
                }
                else
                {
                    _pager.PageTo(1, false);
                }
                break;
                case HCatSceneManager.ApartmentSceneType.Study:
                sceneWidth = _scenes[3].width;
                _UpdateAspectRatio(_scenes[3].transform, par);
                _UpateFitter(sceneWidth, par);
                _scenes[0].gameObject.SetActive(false);
                _scenes[1].gameObject.SetActive(false);
                _scenes[2].gameObject.SetActive(false);
                _scenes[3].gameObject.SetActive(true);
                _pager.enabled = false;
                break;
                default:
                break;
            }
        }
        else
        {
            // Outside apartment mode every scene is hidden.
            for (int i = 0; i < _scenes.Count; i++)
            {
                _scenes[i].gameObject.SetActive(false);
            }
        }
    }

    private float _CalcRatio()
    {
        // The ratio is 1.8 times the screen aspect, clamped to 0.8..1. For example, 1080x2700
        // gives 0.72 and becomes 0.8; 1080x2160 gives 0.9 and stays; 768x1024 gives 1.35 and
        // becomes 1.
        float par = 1.8f * Screen.width / Screen.height;
        if (par < 0.8f)//1920/1080
        {
            par = 0.8f;
        }
        else if (par > 1f)//768*1024
        {
            par = 1f;
        }
        return par;
    }

    //800*600即开始出现黑边
    //虽然画面横向伸展了，但画面是通过y轴缩放非160x90，若要达到目的应缩放到1.3333，这里就直接缩放到1，缩放时的中心点立于中央(960, 0)
    private void _UpdateAspectRatio(Transform trans, float scaler, float offsetX = 0)
    {
        // Moves the scene down by 960 scaled units and scales its horizontal offset by the same
        // factor. At scaler 0.9, an offset of -640 lands at x -576, y -864.
        trans.localPosition = Vector3.down * scaler * 960 + Vector3.right * offsetX * scaler;
        trans.localScale = Vector3.one * scaler;
    }

    private void _UpateFitter(float sceneWidth, float scaler)
    {
        // The fitter ratio is the scaled scene width over 1920; two scenes totalling 3200 at
        // scaler 0.9 give 1.5.
        _fitter.aspectRatio = sceneWidth * scaler / 1920;
    }

    private float _timer;
    void Update()
    {
        _timer += Time.deltaTime;
        if (_timer < 1)
        {
            return;
        }
        // Subtracting one instead of zeroing keeps the leftover fraction, so ticks average one per
        // second. After a long frame, the extra seconds are paid out one per frame.
        _timer--;

        for (int i = 0; i < _scenes.Count; i++)
        {
            // Every clone gets the tick, including inactive ones.
            _scenes[i].OnSecond();
        }
    }
}
