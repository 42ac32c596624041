/*
 * Base class for a business sub-scene page. It exposes the page's configured sub-scene type and
 * its RectTransform width, and forwards Init, OnSecond and OnTick to protected virtual hooks that
 * are empty here and meant for subclasses to override.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;

public class HBusinessScene: MonoBehaviour
{
    [SerializeField]
    HCatSceneManager.BusinessSceneType       _type;
       
    RectTransform       _trans;

    // -----------------------------------------------------------------
    public HCatSceneManager.BusinessSceneType type { get { return _type; } }
    public float width { get { return _trans.sizeDelta.x; } }

    // -----------------------------------------------------------------
    void Awake()
    {
        _trans = transform as RectTransform;


    }

    public void Init() 
    {
        _Init();
    }

    virtual protected void _Init() { }

    public void OnSecond()
    {
        _OnSecond();
    }

    protected virtual void _OnSecond()
    {
    }

    public void OnTick()
    {
        _OnTick();
    }

    protected virtual void _OnTick()
    {
    }
}
