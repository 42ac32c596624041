/*
 * Shows one buyable cat level as a shop entry and handles buying it. SetShopElement stores the
 * level, gets a base price from CatManager for the active scene and raises it by 13% for each
 * earlier purchase. Every assignment to the State property redraws the entry through CheckState.
 * Update reassigns State each frame from the player's money unless the entry is Lock. ClickBuy
 * checks for a free stand, spawns a cat through CloneBox, charges the price, records the purchase
 * count in PlayerPrefsManager.BuyTimes and raises Cost for the next purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopElement : MonoBehaviour
{
    [SerializeField] private GameObject BoxPrefab;
    [SerializeField] private GameObject CatPrefab;

    [SerializeField] private RectTransform ImageButtonLockRectTransform;

    [SerializeField] private RectTransform ButtonBuyRectTransform;

    [SerializeField] private Image ImageButtonBuy;
    /// <summary>
    /// Index 0 is the buy button sprite for CanBuy and index 1 is the sprite for MoneyNotEnough, as
    /// chosen in CheckState.
    /// </summary>
    [SerializeField] private Sprite[] SpriteButtonBuy = new Sprite[2];

    [SerializeField] private Button ButtonBuy;
    [SerializeField] private Image ImageCat;
    [SerializeField] private Sprite SpriteUnknown;
    [SerializeField] private RectTransform ImageCatRectTransform;
    [SerializeField] private Text TextName;
    [SerializeField] private Text TextCost;

    private int Level;

    /// <summary>
    /// The setter also rewrites TextCost, so each 13% step shows on screen at once.
    /// </summary>
    public float Cost
    {
        get => cost;
        set
        {
            cost = value;
            TextCost.text = SystemTools.ToUnitString(cost);
        }
    }


    private float cost;

    private ShopElementState state;

    /// <summary>
    /// The setter calls CheckState even when the value has not changed, and Update assigns State
    /// every frame, so the layout is reapplied every frame.
    /// </summary>
    private ShopElementState State
    {
        get => state;

        set
        {
            state = value;
            CheckState(state);
        }
    }


    private Sprite SpriteCat;

    /// <summary>
    /// Applies the current state before any setter call, so the layout matches even if SetShopState
    /// is never called.
    /// </summary>
    private void Start()
    {
        CheckState(State);
    }

    private void Update()
    {
        // Update never leaves Lock; only SetShopState can move an entry out of it.
        if (State != ShopElementState.Lock)
        {
            if (PlayerPrefsManager.Money < Cost)
            {
                State = ShopElementState.MoneyNotEnough;
            }
            else
            {
                State = ShopElementState.CanBuy;
            }
        }
    }

    public void SetShopElement(int level, int buyTimes, Sprite catSprite)
    {
        Level = level;

        Cost = Singleton<CatManager>.Instance.Cost(level, SceneManager.GetActiveScene().buildIndex);
        // The price compounds by 13% per purchase. With a base of 100 and buyTimes 2 it becomes
        // 100 × 1.13 × 1.13 = 127.69, and the text is refreshed on each step.
        for (int i = 0; i < buyTimes; i++)
        {
            Cost *= 1.13f;
        }


        // A null sprite keeps the previous SpriteCat. The bought states then show whatever
        // SpriteCat holds, which is null if no sprite was ever set.
        if (catSprite != null)
        {
            ImageCat.sprite = catSprite;
            SpriteCat = catSprite;
        }
    }

    public void SetShopState(ShopElementState shopElementState)
    {
        State = shopElementState;
    }

    public void ClickBuy()
    {
        if (State != ShopElementState.CanBuy)
        {
            return;
        }

        // Returns with the "not enough land" popup before any money is taken or any count is
        // saved.
        if (!SpawnBox.Instance.CheckStandHasEmpty(1))
        {
            SingletonMono<PopupManager>.Instance.ShowPopupNotEnoughLand();
            return;
        }

        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.ShopButtons);

        CloneBox(Level);

        SingletonMono<GameInfo>.Instance.Money -= Cost;

        // A saved list shorter than MaxLevel - 5 is replaced by an all-zero list of that length,
        // and the counts it held are dropped. For example, MaxLevel 30 gives 25 entries. Level - 1
        // indexes this list, so Level must be from 1 to its length.
        List<int> BList = PlayerPrefsManager.BuyTimes;
        if (BList.Count < PlayerPrefsManager.MaxLevel - 5)
        {
            BList = new List<int>();
            for (int i = 0; i < PlayerPrefsManager.MaxLevel - 5; i++)
            {
                BList.Add(0);
            }
        }

        BList[Level - 1] += 1;

        PlayerPrefsManager.BuyTimes = BList;

        Singleton<HDailyTaskManager>.Instance.IncProgress(HDailyTaskManager.Type.BuyCat);
        PlayerPrefsManager.BuyCatsTimes = PlayerPrefsManager.BuyCatsTimes + 1;

        // Uses the same 13% step as SetShopElement, so rebuilding the entry later with the new buy
        // count gives the same price.
        Cost *= 1.13f;

        // Sets the state right away instead of waiting for the next Update, so the button reflects
        // the new price at once.
        if (PlayerPrefsManager.Money < Cost)
        {
            State = ShopElementState.MoneyNotEnough;
        }
        else
        {
            State = ShopElementState.CanBuy;
        }


        TrackUtil.CustomEvent("shop_buy", string.Empty, string.Empty, string.Empty);
    }

    /// <summary>
    /// Places one cat on the first stand whose CatSit and BoxSit both have no children, then awards
    /// experience, saves the layout and runs the move and merge checks. The loop stops after the
    /// first placement. If no stand is free, nothing is created.
    /// </summary>
    private void CloneBox(int level)
    {
        Weldenex.Debug.Log("++++++++++++++++++++Clone:" + level);
        for (int i = 0; i < SingletonMono<CatObjectGroup>.Instance.CatStandList.Count; i++)
        {
            if (SingletonMono<CatObjectGroup>.Instance.CatStandList[i].CatSit.childCount <= 0 &&
                SingletonMono<CatObjectGroup>.Instance.CatStandList[i].BoxSit.childCount <= 0)
            {
                GameObject catInstance = Instantiate(CatPrefab);

                catInstance.GetComponent<Cat>().SetCatData(level,
                    SingletonMono<CatObjectGroup>.Instance.CatStandList[i].CatSit,
                    SingletonMono<CatObjectGroup>.Instance.CatStandList[i].BoxSit);

                SingletonMono<GameInfo>.Instance.DoFlyExp(level - 1, catInstance.transform.position);


                SingletonMono<CatObjectGroup>.Instance.SaveGroupState();
                SingletonMono<CatObjectGroup>.Instance.CheckNoMoreMove();

                SingletonMono<CatObjectGroup>.Instance.CheckAutoCombine();
                break;
            }
        }
    }


    /// <summary>
    /// Lock moves the buy button off to x = 1000 and the lock image to x = 250, and shows a
    /// placeholder sprite and name. CanBuy and MoneyNotEnough swap those positions and differ only
    /// in the button sprite and in whether ButtonBuy is enabled. Any other value leaves the UI as
    /// it is.
    /// </summary>
    private void CheckState(ShopElementState shopElementState)
    {
        switch (shopElementState)
        {
            case ShopElementState.Lock:
                ButtonBuyRectTransform.anchoredPosition = Vector2.right * 1000f;
                ImageButtonLockRectTransform.anchoredPosition = Vector2.right * 250f;
                ImageCat.sprite = SpriteUnknown;
                // In Lock the image takes the placeholder's native size, while the two bought
                // states force it to 330 × 330.
                ImageCat.SetNativeSize();
                TextName.text = "?????";
                break;
            case ShopElementState.CanBuy:
                ButtonBuyRectTransform.anchoredPosition = Vector2.right * 250f;
                ImageButtonLockRectTransform.anchoredPosition = Vector2.right * 1000f;
                ImageButtonBuy.sprite = SpriteButtonBuy[0];
                ButtonBuy.enabled = true;
                ImageCat.sprite = SpriteCat;
                ImageCatRectTransform.sizeDelta = Vector2.one * 330f;
                TextName.text =
                    Singleton<CatManager>.Instance.Name(Level, SceneManager.GetActiveScene().buildIndex);
                break;
            case ShopElementState.MoneyNotEnough:
                ButtonBuyRectTransform.anchoredPosition = Vector2.right * 250f;
                ImageButtonLockRectTransform.anchoredPosition = Vector2.right * 1000f;
                ImageButtonBuy.sprite = SpriteButtonBuy[1];
                ButtonBuy.enabled = false;
                ImageCat.sprite = SpriteCat;
                ImageCatRectTransform.sizeDelta = Vector2.one * 330f;
                TextName.text =
                    Singleton<CatManager>.Instance.Name(Level, SceneManager.GetActiveScene().buildIndex);
                break;
        }
    }
}
