/*
 * Keeps the work places of one business scene in step with game state, refreshing them whenever
 * CatBringUpManager or HBusinessManager reports a change. Places are refreshed only once the
 * scene's unlock level is reached: garden places are checked against the plant level, shop places
 * against the shop level.
 */
using UnityEngine;

public class CatWorkGroup : MonoBehaviour
{
    [SerializeField]
    private HCatSceneManager.BusinessSceneType _scene;
    [SerializeField]
    private CatWorkPlace[] _places;

    private bool _unLock;

    /// <summary>
    /// Stays -1 until Start reads a configured level, and remains -1 outside Business mode or for
    /// other scene types.
    /// </summary>
    private int _unLockLevel = -1;

    private void Start()
    {
        // Both subscriptions are undone in OnDestroy, so a destroyed group no longer receives
        // updates.
        Singleton<CatBringUpManager>.Instance.onStateUpdated += Instance_onStateUpdated;
        Singleton<HBusinessManager>.Instance.onStateUpdated += Instance_onStateUpdated;

        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business)
        {
            if (_scene == HCatSceneManager.BusinessSceneType.Default)
            {
                // Defaults used when the config has no entry: 3 for the garden and 2 for the shop.
                _unLockLevel = Singleton<HConfigManager>.Instance.GetOrDefault("garden_cat_work_unLock_level", 3);
            }
            else if (_scene == HCatSceneManager.BusinessSceneType.Shop)
            {                
                _unLockLevel = Singleton<HConfigManager>.Instance.GetOrDefault("shop_cat_work_unLock_level", 2);
            }
        }

        _UpdateContent();
    }

    private void OnDestroy()
    {
        Singleton<CatBringUpManager>.Instance.onStateUpdated -= Instance_onStateUpdated;
        Singleton<HBusinessManager>.Instance.onStateUpdated -= Instance_onStateUpdated;
    }

    /// <summary>
    /// Updates from either manager refresh places only in Business mode, while Start refreshes once
    /// regardless of mode.
    /// </summary>
    private void Instance_onStateUpdated()
    {
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business)
        {
            _UpdateContent();
        }
    }

    private bool IsUnLock()
    {
        // Example: with the garden level at its default of 3, a plant level of 2 leaves the places
        // untouched and a level of 3 unlocks them. Any scene other than Default or Shop stays
        // locked.
        if (_scene == HCatSceneManager.BusinessSceneType.Default)
        {
            if (Singleton<HBusinessManager>.Instance.plantLevel >= _unLockLevel)
            {
                return true;
            }
            return false;
        }
        else if (_scene == HCatSceneManager.BusinessSceneType.Shop)
        {
            if (Singleton<HBusinessManager>.Instance.shopLevel >= _unLockLevel)
            {
                return true;
            }
            return false;
        }

        return false;
    }

    private void _UpdateContent()
    {
        // While the scene is locked the places are not refreshed, so they keep whatever state they
        // last showed.
        if (IsUnLock())
        {
            for (int i = 0; i < _places.Length; ++i)
            {
                _places[i].UpdateContent(_scene);
            }
        }
    }
}
