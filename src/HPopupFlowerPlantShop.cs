/*
 * Lists every plant's seed as a shop row, reusing row instances across refreshes and redrawing
 * whenever the popup is shown or the manager's state changes while it is visible. Rows are sorted
 * so unlocked seeds come first, each group by ascending id. Closing the popup removes the banner,
 * records the seed tip state and may start the uproot tutorial.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HPopupFlowerPlantShop : HPopup
{
    public const string NAME = "PopupFlowerPlantShop";

    [SerializeField]
    private GameObject _prefabItem;

    [SerializeField]
    private RectTransform _container;

    private List<HFlowerPlantShopItem> _list = new List<HFlowerPlantShopItem>();

    private void Start()
    {
        Singleton<HFlowerPlantManager>.Instance.onStateUpdated += Instance_onStateUpdated;
    }

    private void Instance_onStateUpdated()
    {
        if (IsShow)
        {
            _UpdateContent();
        }
    }

    public override void Show(object data)
    {
        MoveInScreen();
        _UpdateContent();
        PrironorAdController.GetInstance().CheckAndShowBannerAd(18, null, null);
    }

    private void _UpdateContent()
    {
        HFlowerPlantManager.HFlowerPlantData[] all = Singleton<HFlowerPlantManager>.Instance.all;
        // Sorting a copy leaves the manager's own array order unchanged.
        HFlowerPlantManager.HFlowerPlantData[] aAll = new HFlowerPlantManager.HFlowerPlantData[all.Length];
        all.CopyTo(aAll, 0);
        System.Array.Sort(aAll, _Sort);

        // Rows are only added, never removed, so the pool grows to the largest plant count seen
        // and each row is refreshed with its sorted data and index.
        for (int i = _list.Count; i < aAll.Length; i++)
        {
            HFlowerPlantShopItem item = Instantiate(_prefabItem, _container).GetComponent<HFlowerPlantShopItem>();
            _list.Add(item);
        }
        for (int i = 0; i < aAll.Length; i++)
        {
            _list[i].UpdateContent(aAll[i], this, i);
        }

        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.FlowerPlant))
        {
            // Index 0 is the first sorted row, which is the free purchase during the tutorial.
            PopupSpecialTutorial.Instance.ShowHand(_list[0].gameObject, new Vector3(300f, -100f, 0f));
        }
    }

    private int _Sort(HFlowerPlantManager.HFlowerPlantData a, HFlowerPlantManager.HFlowerPlantData b)
    {
        // A seed with condition 0 has no prerequisite and counts as unlocked.
        bool aMatured = a.condition == 0 || Singleton<HFlowerPlantManager>.Instance.IsMatured(a.condition);
        bool bMatured = b.condition == 0 || Singleton<HFlowerPlantManager>.Instance.IsMatured(b.condition);
        if (aMatured == bMatured)
        {
            return a.id.CompareTo(b.id);
        }
        else
        {
            // Comparing b with a puts unlocked seeds first: true compares above false, so an
            // unlocked a returns -1.
            return bMatured.CompareTo(aMatured);
        }
    }

    public void OnClickBtnClose()
    {
        PrironorAdController.GetInstance().RemoveBannerAd();
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();

        Singleton<HFlowerPlantManager>.Instance.RecordSeedShopTipState();

        if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.UnrootFlowerPlant))
        {
            // Takes the first position that holds a plant (state above zero).
            var item = Singleton<HFlowerPlantManager>.Instance.plantStates.Find(it => it.state > 0);
            if (item != null)
            {
                if (Singleton<HFlowerPlantManager>.Instance.seedStates.Exists(it => it.count > 0))
                {
                    Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.UnrootFlowerPlant);
                    // Integer division keeps the leading digits of the position, so 20101 / 100
                    // gives 201.
                    if (item.pos / 100 == 201)
                    {
                        Singleton<HSpecialTutorialManager>.Instance.Notify(HSpecialTutorialStep.UnrootFlowerPlant, item.pos);
                    }
                }
            }
        }
    }
}
