/*
 * Runs a single cat on the board. It sits on a seat, plays animations for its level, adds coins to
 * GameInfo every three seconds, and can be dragged onto another seat. SetCatData must run first:
 * it fixes Level, parents the cat under its seat and starts the earning coroutine. A drag runs
 * through OnMouseDown, OnMouseDrag and OnMouseUp. On release, CheckStand looks for a nearby seat,
 * and CheckStandChild either swaps places with the cat or box found there or merges two cats of
 * equal level through DoCatCondo. Ornament and flower sprites are refreshed when their managers
 * raise events and after each level change.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// Cat控制.
/// </summary>
public class Cat : MonoBehaviour
{
    [SerializeField]
    private Transform CatTransform;
    [SerializeField]
    private Animator CatAnimator;
    [SerializeField]
    private SpriteRenderer CatSpriteRenderer;
    [SerializeField]
    private SpriteRenderer[] _ornamentsRenderer;
    [SerializeField]
    private SpriteRenderer _flowerOrnamentRenderer;
    [SerializeField]
    private GameObject MoneyEarnPrefab;
    [SerializeField]
    private GameObject FuseLightPrefab;

    /// <summary>
    /// CatSit is the transform the cat is parented under. BoxSit is the box slot paired with it,
    /// and the two are always reassigned together when places are swapped.
    /// </summary>
    public Transform CatSit;
    public Transform BoxSit;

    public int Level { get; private set; }

    /// <summary>
    /// Screen height divided by width, rounded to two decimals. For example, 1920/1080 gives 1.78.
    /// OnMouseDrag uses it to choose a vertical clamp band.
    /// </summary>
    private float Proportion;

    private void Start()
    {
        Proportion = (float)System.Math.Round((float)Screen.height / (float)Screen.width, 2);
        // Both handlers are removed in OnDestroy, so the singletons do not keep calling a
        // destroyed cat.
        Singleton<OrnamentManager>.Instance.onOrnametUpdated += Instance_onOrnametUpdated;
        Singleton<HFlowerPlantManager>.Instance.onStateUpdated += Instance_onFlowerStateUpdated;
    }

    void Instance_onFlowerStateUpdated()
    {
        _UpdateFlowerOrnament();
    }

    void OnDestroy()
    {
        Singleton<OrnamentManager>.Instance.onOrnametUpdated -= Instance_onOrnametUpdated;
        Singleton<HFlowerPlantManager>.Instance.onStateUpdated -= Instance_onFlowerStateUpdated;
    }

    void Instance_onOrnametUpdated()
    {
        _UpdateCatOrnament();
    }

    /// <summary>
    /// 建立新的Cat物件.
    /// </summary>
    /// <param name="level">Level.</param>
    /// <param name="catSit">Cat sit.</param>
    /// <param name="boxSit">Box sit.</param>
    public void SetCatData(int level, Transform catSit, Transform boxSit)
    {
        // Level is clamped to the range 1 to the game's max level. A requested 0 becomes 1, and
        // anything above the max becomes the max.
        Level = level;
        if (Level < 1) Level = 1;
        if (Level > SingletonMono<GameInfo>.Instance.GetGameMaxLevel()) Level = SingletonMono<GameInfo>.Instance.GetGameMaxLevel();
        CatSit = catSit;
        BoxSit = boxSit;
        // The cat becomes a child of the seat, and a zero local position centres it there.
        CatTransform.SetParent(catSit);
        CatTransform.localPosition = Vector3.zero;
        // Animator state names are built as "Lv" + Level + suffix, so every level needs its own
        // _Wink and _Drag states.
        CatAnimator.Play("Lv" + Level + "_Wink");
        SingletonMono<CatObjectGroup>.Instance.CheckEarn();
        // This coroutine loops until the component is destroyed or its object is deactivated.
        StartCoroutine(EarnMoney());
        _UpdateCatOrnament();
        _UpdateFlowerOrnament();
    }

    void _UpdateFlowerOrnament()
    {
        var id = Singleton<HFlowerPlantManager>.Instance.GetCatEquipedFlower(Level);
        // An ID of zero or less means no flower is equipped for this level, so the renderer is
        // hidden.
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
        var ornamentIDs = Singleton<OrnamentManager>.Instance.GetCatOrnament(Level);
        var count = 0;
        if (ornamentIDs != null)
        {
            count = ornamentIDs.Count;
            for (var i = 0; i < count; i++)
            {
                // An ornament that is not owned hides its slot but still occupies that index, so
                // later ornaments keep their slot positions.
                if (Singleton<OrnamentManager>.Instance.IsOwned(ornamentIDs[i]))
                {
                    var ornamentData = Singleton<OrnamentManager>.Instance.GetOrnament(ornamentIDs[i]);
                    _ornamentsRenderer[i].sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentPhotoSprite(ornamentData.photo);
                    _ornamentsRenderer[i].enabled = true;
                    // A positive pos places the slot at local z +1. Zero or negative places it at
                    // z -1.
                    _ornamentsRenderer[i].transform.localPosition = ornamentData.pos > 0 ? Vector3.forward : Vector3.back;
                }
                else
                {
                    _ornamentsRenderer[i].enabled = false;
                }
            }
        }

        // Slots from count onward are hidden. When ornamentIDs is null, count stays 0 and every
        // slot is hidden.
        for (var i = count; i < _ornamentsRenderer.Length; i++)
        {
            _ornamentsRenderer[i].enabled = false;
        }
    }

    private void OnMouseDown()
    {
        // The drag does not start while another page is shown or the tutorial is running.
        if (SingletonMono<PopupManager>.Instance.HasOtherPageShow() || PlayerPrefsManager.IsRunTutorial) return;
        // The integer overload of Random.Range excludes its upper bound, so 0, 1 and 2 each pick
        // one of three sounds.
        switch (Random.Range(0, 3))
        {
            case 0:
                SingletonMono<MusicManager>.Instance.PlaySound(SoundName.DragCat1);
                break;
            case 1:
                SingletonMono<MusicManager>.Instance.PlaySound(SoundName.DragCat2);
                break;
            case 2:
                SingletonMono<MusicManager>.Instance.PlaySound(SoundName.DragCat3);
                break;
        }
        // The cat and its ornament slots move to the "Drag Cat" sorting layer for the duration of
        // the drag. OnMouseUp or the cancel branch of OnMouseDrag sets them back to "Cat".
        CatSpriteRenderer.sortingLayerName = "Drag Cat";
        for (var i = 0; i < _ornamentsRenderer.Length; i++)
        {
            _ornamentsRenderer[i].sortingLayerName = "Drag Cat";
        }
        CatAnimator.Play("Lv" + Level + "_Drag");
        SingletonMono<CatObjectGroup>.Instance.ShowMask(Level, this);
    }

    private void OnMouseDrag()
    {
        // If a page opens or the tutorial starts during the drag, the cat slides back to its seat
        // and the drag visuals are undone, in the same way as on release.
        if (SingletonMono<PopupManager>.Instance.HasOtherPageShow() || PlayerPrefsManager.IsRunTutorial)
        {
            CatTransform.DOLocalMove(Vector3.zero, 0.1f);
            CatSpriteRenderer.sortingLayerName = "Cat";
            for (var i = 0; i < _ornamentsRenderer.Length; i++)
            {
                _ornamentsRenderer[i].sortingLayerName = "Cat";
            }
            CatAnimator.Play("Lv" + Level + "_Wink");
            SingletonMono<CatObjectGroup>.Instance.HideMask();
        }
        else
        {
            CatTransform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // ScreenToWorldPoint returns a point at the camera's depth, so z is reset to 0 to keep
            // the cat in the board plane.
            CatTransform.position = (Vector3.right * CatTransform.position.x) + (Vector3.up * CatTransform.position.y) + (Vector3.forward * 0);
            // Clamping applies only while the Board special tutorial is incomplete. During that
            // time x stays within -1.2 to 5. Once the tutorial is complete, the cat follows the
            // pointer freely.
            if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board))
            {
                if (CatTransform.position.x <= -1.2f)
                {
                    CatTransform.position = (Vector3.right * -1.2f) + (Vector3.up * CatTransform.position.y) + (Vector3.forward * 0);
                }
                if (CatTransform.position.x >= 5f)
                {
                    CatTransform.position = (Vector3.right * 5f) + (Vector3.up * CatTransform.position.y) + (Vector3.forward * 0);
                }
                // Tall screens, such as 2340/1080 = 2.17, limit y to the range -2 to 0. Other
                // screens limit y to 0 to 2.4.
                if (Proportion >= 2)
                {
                    if (CatTransform.position.y <= -2f)
                    {
                        CatTransform.position = (Vector3.right * CatTransform.position.x) + (Vector3.up * -2f) + (Vector3.forward * 0);
                    }
                    if (CatTransform.position.y >= 0)
                    {
                        CatTransform.position = (Vector3.right * CatTransform.position.x) + (Vector3.up * 0) + (Vector3.forward * 0);
                    }
                }
                else
                {
                    if (CatTransform.position.y <= 0)
                    {
                        CatTransform.position = (Vector3.right * CatTransform.position.x) + (Vector3.up * 0) + (Vector3.forward * 0);
                    }
                    if (CatTransform.position.y >= 2.4f)
                    {
                        CatTransform.position = (Vector3.right * CatTransform.position.x) + (Vector3.up * 2.4f) + (Vector3.forward * 0);
                    }
                }
            }
        }


    }

    private void OnMouseUp()
    {
        if (SingletonMono<PopupManager>.Instance.HasOtherPageShow()) return;
        CatSpriteRenderer.sortingLayerName = "Cat";
        for (var i = 0; i < _ornamentsRenderer.Length; i++)
        {
            _ornamentsRenderer[i].sortingLayerName = "Cat";
        }
        CatAnimator.Play("Lv" + Level + "_Wink");
        // Each stand except the one the cat currently sits on is tested against the release
        // position.
        for (int i = 0; i < SingletonMono<CatObjectGroup>.Instance.CatStandList.Count; i++)
        {
            if (CatSit == SingletonMono<CatObjectGroup>.Instance.CatStandList[i].CatSit) continue;
            CheckStand(i);
        }
        // The cat tweens to the local origin of whatever parent it now has. If no stand matched,
        // that is its old seat, so it snaps back.
        CatTransform.DOLocalMove(Vector3.zero, 0.1f);
        SingletonMono<CatObjectGroup>.Instance.HideMask();
        // The board arrangement is saved after every release.
        SingletonMono<CatObjectGroup>.Instance.SaveGroupState();

    }

    private void CheckStand(int index)
    {
        float catSitX = SingletonMono<CatObjectGroup>.Instance.CatStandList[index].CatSit.position.x;
        float catSitY = SingletonMono<CatObjectGroup>.Instance.CatStandList[index].CatSit.position.y;

        // A stand matches when the cat is within 1.5 world units of its seat on both axes, which
        // is a 3 by 3 square centred on the seat.
        if (CatTransform.position.x >= catSitX - 1.5f && CatTransform.position.x <= catSitX + 1.5f)
        {
            if (CatTransform.position.y >= catSitY - 1.5f && CatTransform.position.y <= catSitY + 1.5f)
            {
                CheckStandChild(SingletonMono<CatObjectGroup>.Instance.CatStandList[index].CatSit, SingletonMono<CatObjectGroup>.Instance.CatStandList[index].BoxSit);
            }
        }
    }

    private void CheckStandChild(Transform catSit, Transform boxSit)
    {

        // The current seats are saved before being overwritten, because the occupant of the target
        // seat will be moved onto them.
        var originCatSit = CatSit;
        var originBoxSit = BoxSit;

        Cat cat = null;
        Box box = null;
        if (catSit.childCount > 0)
        {
            // Only the first child of the target seat is checked for a Cat component.
            cat = catSit.GetChild(0).GetComponent<Cat>();
            if (cat != null)
            {
                // The two cats swap seats. The other cat is reparented to this cat's old seat and
                // tweens into place.
                CatSit = cat.CatSit;
                BoxSit = cat.BoxSit;
                cat.CatSit = originCatSit;
                cat.BoxSit = originBoxSit;
                cat.transform.SetParent(cat.CatSit);
                cat.transform.DOLocalMove(Vector3.zero, 0.1f);
                // A merge happens only when both cats have the same level and that level is below
                // the max. The partner is destroyed and this cat rises one level in the target
                // seat.
                if (cat.Level == Level)
                {
                    if (Level < SingletonMono<GameInfo>.Instance.GetGameMaxLevel())
                    {
                        if (IsCondoEnable())
                        {
                            Destroy(cat.gameObject);
                            DoCatCondo();
                        }
                        else
                        {
                            // If merging is still locked for levels 46 to 49, a tip shows the
                            // unlock condition and the name of level Level + 1 instead.
                            switch (Level)
                            {
                                case 46:
                                case 47:
                                    PopupFloatingTips.ShowTips(HLocalizationManager.Localize("cat_47_48_condo_tip", Singleton<CatManager>.Instance.Name(Level + 1, 1)));
                                    break;
                                case 48:
                                    PopupFloatingTips.ShowTips(HLocalizationManager.Localize("cat_49_condo_tip", Singleton<HConfigManager>.Instance.GetOrDefault("unlock_cat_49_bplant_level", 20), Singleton<CatManager>.Instance.Name(Level + 1, 1)));
                                    break;
                                case 49:
                                    PopupFloatingTips.ShowTips(HLocalizationManager.Localize("cat_50_condo_tip", Singleton<HConfigManager>.Instance.GetOrDefault("unlock_cat_49_bshop_level", 5), Singleton<CatManager>.Instance.Name(Level + 1, 1)));
                                    break;
                            }
                        }
                    }
                }
            }
        }
        else if (boxSit.childCount > 0)
        {
            // A box in the target slot swaps seats with this cat in the same way another cat
            // would.
            box = boxSit.GetChild(0).GetComponent<Box>();
            if (box != null)
            {
                CatSit = box.CatSit;
                BoxSit = box.BoxSit;
                box.CatSit = originCatSit;
                box.BoxSit = originBoxSit;
                box.transform.SetParent(box.BoxSit);
                box.transform.DOLocalMove(Vector3.zero, 0.1f);
            }
        }
        else
        {
            // An empty target gives this cat both of its transforms.
            CatSit = catSit;
            BoxSit = boxSit;
        }
        // In all three cases the cat is reparented to the target seat, and the tween in OnMouseUp
        // slides it into place.
        CatTransform.SetParent(catSit);
    }

    public bool IsCondoEnable()
    {
        // Below level 46, merging is always allowed. Levels 46 and 47 need achievements 11 and 14
        // to have been received. Levels 48 and 49 need the plant or shop level to reach a config
        // value, which defaults to 20 and 5. Any other level returns false.
        if (Level < 46) return true;
        switch (Level)
        {
            case 46:
                return Singleton<HAchievementManager>.Instance.IsReceived(11);
            case 47:
                return Singleton<HAchievementManager>.Instance.IsReceived(14);
            case 48:
                return Singleton<HBusinessManager>.Instance.plantLevel >= Singleton<HConfigManager>.Instance.GetOrDefault("unlock_cat_49_bplant_level", 20);
            case 49:
                return Singleton<HBusinessManager>.Instance.shopLevel >= Singleton<HConfigManager>.Instance.GetOrDefault("unlock_cat_49_bshop_level", 5);
        }
        return false;
    }

    public void CatCondo()
    {
        // Public entry point that raises this cat one level without merging it with a partner.
        DoCatCondo();
    }

    private void DoCatCondo()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.FuseCat);
        Instantiate(FuseLightPrefab, CatSit.position, Quaternion.identity);
        // The experience effect uses the level before the increment.
        SingletonMono<GameInfo>.Instance.DoFlyExp(Level, transform.position);
        Level++;
        // The cat pops in by scaling from zero to full size over 0.25 seconds.
        CatTransform.localScale = Vector3.zero;
        CatTransform.DOScale(Vector3.one, 0.25f);
        CatAnimator.Play("Lv" + Level + "_Wink");
        Singleton<HDailyTaskManager>.Instance.IncProgress(HDailyTaskManager.Type.UnlockAdvanceCat, Level);

        // When this is a new record level, it is stored as MaxLevel, a new-cat popup opens and the
        // spawn timer is reset from the current spawn template.
        if (Level > PlayerPrefsManager.MaxLevel)
        {
            PlayerPrefsManager.MaxLevel = Level;
            SingletonMono<PopupManager>.Instance.ShowPopupNewCat(Level);
            // The shop exclamation appears for levels 6 and above, except levels 7 and 11, which
            // are also skipped when shop elements are unlocked below.
            if (Level >= 6 && Level != 7 && Level != 11)
            {
                SingletonMono<PageClick>.Instance.ShowExclamationShop();
            }
            var tpl = SpawnBox.Instance.GetSpawnLevelTpl();
            var time = SpawnBox.Instance.GetSpawnTimeTpl(tpl);
            PlayerPrefsManager.SpawnTime = time; // 新猫升级，重置spawnTimer 20170802
            TrackUtil.CustomEvent("cat_up", Level.ToString(), string.Empty, TrackHelper.BuildNormalExt());

            Singleton<HChannelVerifyManager>.Instance.CheckAndShowLogin();
            Singleton<HChannelVerifyManager>.Instance.CheckAndShowVerifyID();
        }
        // The shop state is re-evaluated on every level-up and turns on once MaxLevel reaches 5.
        SingletonMono<PageClick>.Instance.ChangeShopState(PlayerPrefsManager.MaxLevel >= 5);
        PlayerPrefsManager.FuseTimes++;
        if (Level != 7 && Level != 11)
        {
            PopupShop.Instance.UnlockShopElement(Level);
        }
        SingletonMono<CatObjectGroup>.Instance.CheckEarn();

        if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board))
        {
            SingletonMono<PopupManager>.Instance.ClosePopupTutorialStep4();
        }
        _UpdateCatOrnament();
        _UpdateFlowerOrnament();
    }


    /// <summary>
    /// 升级猫后, 计算产金币.
    /// </summary>
    /// <returns>The money.</returns>
    private IEnumerator EarnMoney()
    {
        while (true)
        {
            yield return new WaitForSeconds(3f);
            // Every 3 seconds this adds Earn(level, scene build index) × 3. For example, if Earn
            // is 10, totalGet is 30. With double money active and a multiplier of 1.5, 90 is
            // added. Level is read on each tick, so the new rate applies right after a level-up.
            var totalGet = Singleton<CatManager>.Instance.Earn(Level, SceneManager.GetActiveScene().buildIndex) * 3f;
            // 20170804 add 内购礼包（金币双倍）
            SingletonMono<GameInfo>.Instance.Money += (float)(totalGet * (PlayerPrefsManager.DoubleMoneyTime > 0 ? 2 : 1)) * Singleton<HFloatingManager>.Instance.GetDurationCoinMultiply();

            // The floating coin effect spawns only on the board (Mode.Default). It shows totalGet before the
            // double and multiplier factors are applied.
            if (SingletonMono<HCatSceneManager>.Instance != null && SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Default)
            {
                var moneyEarn = Object.Instantiate(MoneyEarnPrefab);
                moneyEarn.GetComponent<MoneyEarn>().SetMoenyEarn(UIPosition.WorldToUI(SingletonMono<GameSystem>.Instance.Canvas1RectTransform, CatTransform.position), totalGet);
            }
        }
    }

    /// <summary>
    /// IAPs the upgrade cat.
    /// </summary>
    public void IAPUpgradeCat()
    {
        // Sets Level to the stored MinLevel and replays the wink animation for that level.
        Level = PlayerPrefsManager.MinLevel;
        CatAnimator.Play("Lv" + Level + "_Wink");
    }

    /// <summary>
    /// IAPs the degrade cat.
    /// </summary>
    public void IAPDegradeCat()
    {
        // Does the same as IAPUpgradeCat: sets Level to the stored MinLevel and replays the
        // matching wink animation.
        Level = PlayerPrefsManager.MinLevel;
        CatAnimator.Play("Lv" + Level + "_Wink");
    }
}
