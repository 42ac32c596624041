/*
 * Hosts the business sub-scene pages, instantiating each prefab in _group once under the
 * aspect-ratio fitter and laying them out again on every scene-mode change. When the shop is
 * unlocked, the plant (Default) and Shop pages sit side by side in a horizontal pager. Swiping
 * between them asks the scene manager for the matching sub-scene through ChangeMode. Update
 * forwards a per-frame tick to every page, and a per-second call each time accumulated frame time
 * reaches one second.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class HBusinessSceneGroup: MonoBehaviour
{
    [SerializeField]
    ScrollRectPage  _pager;

    [SerializeField]
    HBusinessScene[] _group;

    [SerializeField]
    AspectRatioFitter _fitter;

    [SerializeField]
    ScrollRect      _scroller;

    [SerializeField]
    Material        _bscMaterial;

    static HBusinessSceneGroup _instance;

    /// <summary>
    /// The pages are held in the order of _group. The layout code indexes 0 as the plant/default
    /// page, 1 as cat bring-up and 2 as shop, so at least three entries in that order are required.
    /// </summary>
    List<HBusinessScene> _scenes = new List<HBusinessScene>();

    float           _timer;
    bool            _isInited;

    // --------------------------------------
    public Material bscMaterial { get { return _bscMaterial; } }
    public ScrollRect scroller { get { return _scroller; } }
    public static HBusinessSceneGroup instance { get { return _instance; } }

    // --------------------------------------
    void Awake()
    {
        _instance = this;
        // The pager starts disabled; _UpdateContent takes a disabled pager to mean the two-page
        // layout still has to be built.
        _pager.enabled = false;
    }

    void Start()
    {
        SingletonMono<HCatSceneManager>.Instance.onModeChanged += Instance_onModeChanged;
        _pager.onPageChanged    += _pager_onPageChanged;
        _InitContent();
    }

    void _pager_onPageChanged(int page)
    {
        // Page 0 maps to Default and page 1 to Shop, and other pages are ignored. A change is only
        // requested when it differs from the current sub-scene, so a PageTo issued by
        // _UpdateContent for the current scene does not request it again.
        if (page == 0 || page == 1) {
            var targetType  = page == 1 
                ? HCatSceneManager.BusinessSceneType.Shop 
                : HCatSceneManager.BusinessSceneType.Default;

            if (targetType != SingletonMono<HCatSceneManager>.Instance.businessSceneType) {
                SingletonMono<HCatSceneManager>.Instance.ChangeMode(HCatSceneManager.Mode.Business, 
                         HCatSceneManager.ApartmentSceneType.Default, targetType);
            }
        }
    }

    void Instance_onModeChanged()
    {
        _UpdateContent();
    }

    // --------------------------------------
    void _InitContent()
    {
        // Both Start and _UpdateContent call this, so the guard keeps pages from being
        // instantiated twice.
        if (_isInited) {
            return ;
        }

        for (int i = 0; i < _group.Length; ++i) {
            var scene = GameObject.Instantiate(_group[i], _fitter.transform);
            _scenes.Add(scene);
            scene.Init();
        }
        _isInited = true;
    }

    void _UpdateContent()
    {
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business) {
            _InitContent();
            var scaler = _CalcRatio();
            var width = 0f;
            switch (SingletonMono<HCatSceneManager>.Instance.businessSceneType) {
            case HCatSceneManager.BusinessSceneType.Default:
                if (Singleton<HBusinessShopManager>.Instance.states.isUnlocked) {
                    _scenes[0].gameObject.SetActive(true);
                    _scenes[1].gameObject.SetActive(false);
                    _scenes[2].gameObject.SetActive(true);

                    _scroller.enabled     = true;
                    if (!_pager.enabled) {
                        width = _scenes[0].width + _scenes[2].width;
                        // Offsets centre the pair on the container: the plant page moves left by
                        // half the shop width and the shop page right by half the plant width. For
                        // example, two 1920-wide pages end up at -960 and +960, each times scaler.
                        _UpdateAspectRatio(_scenes[0].transform, scaler, -_scenes[2].width / 2f);
                        _UpdateAspectRatio(_scenes[2].transform, scaler, _scenes[0].width / 2f);
                        _UpateFitter(width, scaler);
                        _pager.UpdatePagePos(width, new float[] { _scenes[0].width, _scenes[2].width });
                        _pager.enabled = true;
                        _pager.PageTo(0, true);
                    }
                    else {
                        _pager.PageTo(0, false);
                    }
                } else {
                    // With the shop locked, only the plant page is laid out and the pager is
                    // disabled. If the shop unlocks later, the next call rebuilds the two-page
                    // layout.
                    width = _scenes[0].width;
                    _UpdateAspectRatio(_scenes[0].transform, scaler);
                    _UpateFitter(width, scaler);

                    _scenes[0].gameObject.SetActive(true);
                    _scenes[1].gameObject.SetActive(false);
                    _scenes[2].gameObject.SetActive(false);

                    _pager.enabled = false;
                    _scroller.enabled     = true;
                }

                break;
            case HCatSceneManager.BusinessSceneType.CatBringUp:
                // Cat bring-up turns the fitter off and zeroes the offsets so the container
                // stretches to its anchors, with paging and scrolling off.
                _fitter.aspectMode = AspectRatioFitter.AspectMode.None;
                var trans = _fitter.transform as RectTransform;
                trans.offsetMax = Vector2.zero;
                trans.offsetMin = Vector2.zero;
                _scenes[0].gameObject.SetActive(false);
                _scenes[1].gameObject.SetActive(true);
                _scenes[2].gameObject.SetActive(false);
                _pager.enabled  = false;
                _scroller.enabled     = false;
                break;
            case HCatSceneManager.BusinessSceneType.Shop:
                _scenes[0].gameObject.SetActive(true);
                _scenes[1].gameObject.SetActive(false);
                _scenes[2].gameObject.SetActive(true);

                _scroller.enabled     = true;
                // The two-page layout is built only on the first entry; after that the pager just
                // moves to page 1.
                if (!_pager.enabled) {
                    width = _scenes[0].width + _scenes[2].width;
                    _UpdateAspectRatio(_scenes[0].transform, scaler, -_scenes[2].width / 2f);
                    _UpdateAspectRatio(_scenes[2].transform, scaler, _scenes[0].width / 2f);
                    _UpateFitter(width, scaler);
                    _pager.UpdatePagePos(width, new float[] { _scenes[0].width, _scenes[2].width });
                    _pager.enabled = true;
                    _pager.PageTo(1, true);
                }
                else {
                    _pager.PageTo(1, false);
                }
                break;
            default:
                break;
            }
        } else {
            // Outside Business mode every page is hidden, while the pager and scroller keep their
            // last state.
            for (int i = 0; i < _scenes.Count; ++i) {
                _scenes[i].gameObject.SetActive(false);
            }
        }
    }
    
    float _CalcRatio()
    {
        // Screen aspect times 1.8 is clamped to between 0.8 and 1. For example, 1080x1920 gives
        // 1.0125, which becomes 1; 1080x2400 gives 0.81; 1080x2640 gives 0.736, which becomes 0.8.
        var scaler = (float)Screen.width * 1.8f / Screen.height;
        scaler = scaler < 0.8f ? 0.8f: scaler;
        scaler = scaler > 1f ? 1f: scaler;
        return scaler;
    }

    void _UpdateAspectRatio(Transform trans, float scaler, float offsetX = 0f)
    {
        // The page is moved 960 scaled units below the container origin and across by the scaled
        // offset, then scaled uniformly.
        trans.localPosition = Vector3.down * scaler * 960f + Vector3.right * offsetX * scaler;
        trans.localScale = Vector3.one * scaler;
    }

    void _UpateFitter(float sceneWidth, float scaler)
    {
        _fitter.aspectMode  = AspectRatioFitter.AspectMode.EnvelopeParent;
        // The width-to-height ratio is the scaled total width over 1920. For example, two
        // 1920-wide pages at scaler 1 give a ratio of 2, which the fitter enlarges to cover its
        // parent.
        _fitter.aspectRatio = sceneWidth * scaler / 1920f;
    }

    // --------------------------------------
    void Update()
    {
        for (int i = 0; i < _scenes.Count; ++i) {
            _scenes[i].OnTick();
        }

        _timer += Time.deltaTime;
        if (_timer < 1) {
            return ;
        }
        // Subtracting one instead of resetting keeps the leftover time. At most one OnSecond is
        // sent per frame, so a 2.5 s frame sends one and leaves 1.5 for the next frame.
        _timer--;

        for (int i = 0; i < _scenes.Count; ++i) {
            _scenes[i].OnSecond();
        }
    }

    // --------------------------------------
    public T GetScene<T>(HCatSceneManager.BusinessSceneType type) where T : HBusinessScene
    {
        // Returns the first page with that type, or null if none matches. The cast throws if the
        // matching page is not a T.
        return (T)_scenes.Find(it => it.type == type);
    }
}
