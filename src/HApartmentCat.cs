/*
 * Shows one cat in an apartment scene: its animation, owned ornaments, equipped flower and
 * placement, plus an in-travel image when that cat is away. UpdateContent sets the scene and cat
 * id, then _UpdateContent rebuilds everything. Handlers subscribed in Start re-run all or part of
 * that refresh when ornaments, scene mode, travel or flower state change. Outside apartment mode,
 * or with no cat, the object is moved to 10000 on each axis instead of being disabled. The
 * component also grants fondle hearts after a cooldown and spawns heart and bubble effects at its
 * own position.
 */
using UnityEngine;
using UnityEngine.UI;

public class HApartmentCat : MonoBehaviour
{
    [SerializeField]
    Animator _animator;

    [SerializeField]
    SpriteRenderer _renderer;

    [SerializeField]
    SpriteRenderer[] _ornamentsRenderer;

    [SerializeField]
    SpriteRenderer _flowerOrnamentRenderer;
    //VR上去， 送爱心图片
    [SerializeField]
    GameObject _heartPrefab;
    //VR出气泡图片
    [SerializeField]
    GameObject _bubblePrefab;

    [SerializeField]
    Image _imgInTravel;

    /// <summary>
    /// A value of 0 or below is treated as no cat throughout.
    /// </summary>
    int _catId;

    float _timer;

    Transform _trans;

    HApartmentScene _scene;

    #region monobehaviour
    void Awake()
    {
        _trans = transform;
    }

    void Start()
    {
        // Each subscription here has a matching removal in OnDestroy.
        Singleton<OrnamentManager>.Instance.onOrnametUpdated += Instance_onOrnametUpdated;
        SingletonMono<HCatSceneManager>.Instance.onModeChanged += Instance_onModeChanged;
        Singleton<HTravelManager>.Instance.onStateUpdated += Instance_onStateUpdated;
        Singleton<HFlowerPlantManager>.Instance.onStateUpdated += Instance_onFlowerStateUpdated;
    }

    void Instance_onFlowerStateUpdated()
    {
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Apartment)
        {
            _UpdateFlowerOrnament();
        }
    }

    void Instance_onStateUpdated()
    {
        _UpdateContent();
    }

    void Instance_onModeChanged()
    {
        _UpdateContent();
    }

    void OnDestroy()
    {
        Singleton<OrnamentManager>.Instance.onOrnametUpdated -= Instance_onOrnametUpdated;
        // Only this MonoBehaviour singleton is null-checked before unsubscribing.
        if (SingletonMono<HCatSceneManager>.Instance != null)
        {
            SingletonMono<HCatSceneManager>.Instance.onModeChanged -= Instance_onModeChanged;
        }

        Singleton<HTravelManager>.Instance.onStateUpdated -= Instance_onStateUpdated;
        Singleton<HFlowerPlantManager>.Instance.onStateUpdated -= Instance_onFlowerStateUpdated;
    }
    #endregion

    #region event
    void Instance_onOrnametUpdated()
    {
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Apartment)
        {
            _UpdateCatOrnament();
        }
    }

    #endregion

    #region method
    public void UpdateContent(HApartmentScene scene, int catId)
    {
        // The rebuild is skipped only for an unchanged real cat; a catId of 0 always refreshes, so
        // the hidden state is reapplied.
        if (_scene == scene && _catId == catId && catId > 0)
        {
            return;
        }
        _scene = scene;
        _catId = catId;
        _UpdateContent();
    }

    void _UpdateContent()
    {
        if (_catId > 0)
        {
            // The travelling cat keeps its slot but swaps its sprite for the in-travel image.
            if (Singleton<HTravelManager>.Instance.states.catId == _catId)
            {
                _renderer.enabled = false;
                _imgInTravel.enabled = true;
            }
            else
            {
                // The Animator state name is built from the id, so cat 3 plays Lv3_Wink.
                _animator.Play(string.Format("Lv{0}_Wink", _catId.ToString()));
                _renderer.enabled = true;
                _imgInTravel.enabled = false;
            }
        }
        else
        {
            // With no cat, only the sprite is hidden, and _imgInTravel keeps whatever state it
            // had.
            _renderer.enabled = false;
        }

        _UpdateCatOrnament();
        _UpdateFlowerOrnament();

        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Apartment && _catId > 0)
        {
            // Placement comes from the per-scene, per-cat table, keyed by the scene type cast to
            // int.
            HApartmentCatPSData data = Singleton<HApartmentManager>.Instance.GetApartmentCatPSData((int)_scene.type, _catId);
            _trans.localPosition = new Vector3(data.x, data.y, 0f);
            _trans.localScale = new Vector3(data.scale, data.scale, 1f);
        }
        else
        {
            _trans.localPosition = Vector3.one * 10000f;
        }
    }

    void _UpdateFlowerOrnament()
    {
        int id = Singleton<HFlowerPlantManager>.Instance.GetCatEquipedFlower(_catId);
        if (id > 0)
        {
            _flowerOrnamentRenderer.sprite = AllOtherSprite.Instance.GetFurnitureIconSprite("ornament_flower_plant_" + id);
            _flowerOrnamentRenderer.enabled = true;
        }
        else
        {
            _flowerOrnamentRenderer.enabled = false;
        }
    }

    void _UpdateCatOrnament()
    {
        System.Collections.Generic.List<int> ornaments = Singleton<OrnamentManager>.Instance.GetCatOrnament(_catId);
        int count = 0;
        // Ornaments show only for a present cat that is not travelling. Renderer i serves list
        // entry i, so the list must not be longer than _ornamentsRenderer.
        if (_catId > 0 && ornaments != null && _catId != Singleton<HTravelManager>.Instance.states.catId)
        {
            count = ornaments.Count;
            for (int i = 0; i < count; i++)
            {
                if (Singleton<OrnamentManager>.Instance.IsOwned(ornaments[i]))
                {
                    OrnamentData data = Singleton<OrnamentManager>.Instance.GetOrnament(ornaments[i]);
                    _ornamentsRenderer[i].sprite = AllCatSprite.Instance.GetOrnamentPhotoSprite(data.photo);
                    _ornamentsRenderer[i].enabled = true;
                    // A pos above 0 puts the sprite at z +1; otherwise it goes to z -1.
                    _ornamentsRenderer[i].transform.localPosition = data.pos > 0 ? Vector3.forward : Vector3.back;
                }
                else
                {
                    _ornamentsRenderer[i].enabled = false;
                }
            }
        }

        // Hides the renderers past the list, or all of them when count stayed 0.
        for (int i = count; i < _ornamentsRenderer.Length; i++)
        {
            _ornamentsRenderer[i].enabled = false;
        }
    }

    // 检查爱抚红心
    public void CheckFondleHeart(bool isShowFX)
    {
        if (_catId > 0)
        {
            _CheckFondleHeart(isShowFX);
        }
    }

    void _CheckFondleHeart(bool isShowFX)
    {
        HFurnitureStateItem item = Singleton<HApartmentManager>.Instance.GetFurnitureStateByCat(_catId);
        if (item != null)
        {
            int currSeconds = DateTimeUtil.FromDateTime(UnbiasedTime.Instance.Now());
            // Hearts accrue at most once per 6 seconds since fondleHeartTime, with both values in
            // DateTimeUtil seconds.
            if (currSeconds - item.fondleHeartTime >= 6)
            {
                HApartmentCatData apartmentCat = Singleton<HApartmentManager>.Instance.GetApartmentCatData(_catId);
                // The int Random.Range excludes its max, so fondle 10 with fondleExt 3 gives 7 to
                // 12, and fondleExt 0 gives exactly fondle.
                int count = apartmentCat.fondle + UnityEngine.Random.Range(-apartmentCat.fondleExt, apartmentCat.fondleExt);
                if (count > 0)
                {
                    // Hearts are granted even when no effect is shown.
                    Singleton<HApartmentManager>.Instance.ReceiveFondleCatHeart(_catId, count);
                    // 旅行中的猫，不需要显示爱心
                    if (_catId != Singleton<HTravelManager>.Instance.states.catId && isShowFX)
                    {
                        HFondleHeartEarn fx = GameObject.Instantiate(_heartPrefab).GetComponent<HFondleHeartEarn>();
                        fx.UpdateContent(_trans.parent, _trans.localPosition, count);
                    }
                }
            }
        }
    }

    //VR上气泡图片
    public void ShowBubble()
    {
        HCatBubble cb = GameObject.Instantiate(_bubblePrefab).GetComponent<HCatBubble>();
        cb.UpdateContent(_trans.parent, _trans.localPosition);
    }
    #endregion
}
