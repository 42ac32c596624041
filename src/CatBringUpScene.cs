/*
 * Drives the cat-raising screen. Each item is bound to its cat data by ID at init and refreshed
 * when the player switches into this business scene. Every second, each item is told whether the
 * scene is showing, so it can handle fondle hearts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System;

public class CatBringUpScene : HBusinessScene
{
    public Button btnBackground;
    public CatBringUpSceneCatItem[] CatItems;

    protected override void _Init()
    {
        // Tapping the background closes any open menu on every item.
        btnBackground.onClick.AddListener(OnbackgroundClick);

        Init();

        SingletonMono<HCatSceneManager>.Instance.onModeChanged += Instance_onModeChanged;
    }

    public void OnbackgroundClick()
    {
        for (var i = 0; i < CatItems.Length; i++)
        {
            CatItems[i].HideAllMenu();
        }
    }

    private void Instance_onModeChanged()
    {
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business &&
            SingletonMono<HCatSceneManager>.Instance.businessSceneType == HCatSceneManager.BusinessSceneType.CatBringUp)
        {
            // Refreshing first resets expired daily counters, so the items show current values.
            Singleton<CatBringUpManager>.Instance.RefreshCatsData();
            for (int i = 0; i < CatItems.Length; i++)
            {
                CatItems[i].UpdateContent();
            }
        }
    }

    private void Init()
    {
        for (int i = 0; i < CatItems.Length; i++)                   
        {                                                           
            var catUIItem = CatItems[i];
            // If no table row has this ID, null is passed on.
            var catData = Singleton<CatBringUpManager>.Instance.GetCatBringUpData(catUIItem.ID);
            catUIItem.Init(catData);
        }                                                                      
    }

    private CatBringUpSceneCatItem GetCatUIItem(int catId)
    {
        return Array.Find(CatItems, cbui => cbui.ID == catId); 
    }
    
    protected override void _OnSecond()
    {
        // True only in business mode while this scene's own type is active.
        var open = SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business && SingletonMono<HCatSceneManager>.Instance.businessSceneType == type;
            
        for (int i = 0; i < CatItems.Length; i++)
        {
            CatItems[i].CheckFondleHeart(open);
        }
    }
}
