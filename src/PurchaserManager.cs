/*
 * Connects the game's in-app purchases to PrironorSDKController and applies what was bought. Awake
 * asks the SDK for info on twelve product IDs and subscribes OnGetRestoreIdSuccess to restore
 * results. BuyUpgradeBuilding and BuySpawnTime store a callback and, only in the scene with build
 * index 1, ask the SDK to buy; a success status runs the matching stored callback through
 * OnPrironorPurchaseProductSuccess. For restores, Prironor_RestorePurchase asks the SDK, and its
 * answer fills _restoreIds. CheckProduct then replays each owned product into PlayerPrefsManager
 * values and upgrades cats and boxes on the stands.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;

public class PurchaserManager : MonoBehaviour
{
    /// <summary>
    /// Each buy call overwrites this field. When purchases overlap, only the callback from the
    /// latest call runs for a success in that product family.
    /// </summary>
    public BuyAfterDo BuyUpgradeBuildingAfterDo;
    public BuyAfterDo BuyReduceSpawnTimeAfterDo;
    /// <summary>
    /// Stays null until a non-empty restore list arrives. ProductHasReceipt reads its Length, so it
    /// may be called only after OnGetRestoreIdSuccess has stored ids.
    /// </summary>
    private string[] _restoreIds;
    /// <summary>
    /// BuyUpgradeBuilding maps levels 1 to 9 onto these fields, but SetBuildingAndSpeed and
    /// Prironor_GetProductInfo build the same IDs from string pieces. Changing a value here needs
    /// the same change in both places.
    /// </summary>
    public static string kProductIDBox1 = "ccbox1";
    public static string kProductIDBox2 = "ccbox2";
    public static string kProductIDBox3 = "ccbox3";
    public static string kProductIDBox4 = "ccbox4";
    public static string kProductIDBox5 = "ccbox5";
    public static string kProductIDBox6 = "ccbox6";
    public static string kProductIDBox7 = "ccbox7";
    public static string kProductIDBox8 = "ccbox8";
    public static string kProductIDBox9 = "ccbox9";

    public static string kProductIDSpeed1 = "ccspeed1";
    public static string kProductIDSpeed2 = "ccspeed2";
    public static string kProductIDSpeed3 = "ccspeed3";

    #region 初始化
    /// <summary>
    /// The subscription must exist before Prironor_RestorePurchase runs, or the restore answer has
    /// no handler here.
    /// </summary>
    void Awake()
    {
        Prironor_GetProductInfo();
        PrironorSDKController.GetInstance().OnGetRestoreProductIdSuccess += OnGetRestoreIdSuccess;
    }

    void Start()
    {
        
    }

    private void CheckProduct()
    {
        bool haveBuyBox = false;
        bool haveBuySpeed = false;
        // The active scene's build index is used as the stage number. It picks the product ID
        // suffix and decides which scene's stands get upgraded.
        int buildSceneId = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;

        int maxLevel = 9;

        // Levels are visited upward, so later receipts overwrite earlier effects. With ccbox2 and
        // ccbox5 owned in stage 1, MinLevel ends at 6 and MaxLevel is raised to at least 6.
        for (int i = 1; i <= maxLevel; i++)
        {
            SetBuildingAndSpeed(buildSceneId, i, ref haveBuyBox, ref haveBuySpeed);
        }

        // With no box receipt, MinLevel drops back to 1. With no speed receipt, SpawnTime falls
        // back to template 0. Owned products keep the values set in the loop.
        PlayerPrefsManager.MinLevel = haveBuyBox ? PlayerPrefsManager.MinLevel : 1;
        PlayerPrefsManager.SpawnTime =haveBuySpeed?PlayerPrefsManager.SpawnTime:SpawnBox.Instance.GetSpawnTimeTpl(0);
    }

    private void SetBuildingAndSpeed(int stage, int level, ref bool haveBuyBox, ref bool haveBuySpeed)
    {
        // Stage 1 uses bare IDs such as ccbox3; every other stage adds b, as in ccbox3b.
        var suffix = stage == 1 ? string.Empty : "b";
        if (ProductHasReceipt("ccbox" + level.ToString()+suffix))
        {
            PlayerPrefsManager.MinLevel = level + 1;
            if (PlayerPrefsManager.MaxLevel < PlayerPrefsManager.MinLevel)
            {
                PlayerPrefsManager.MaxLevel = PlayerPrefsManager.MinLevel;
            }
            // Runs once for each owned box level, each time after MinLevel has been raised, so
            // stands are compared against the newest minimum.
            UpgradeBuildingInGame(stage);
            haveBuyBox= true;
            
        }
        // Only levels 1 to 3 have speed products. Because levels are visited in order, the highest
        // owned one sets SpawnTime: ccspeed1 and ccspeed3 together give template 3.
        switch (level)
        {
            case 1:
                if (ProductHasReceipt("ccspeed" + level.ToString() + suffix))
                {
                    PlayerPrefsManager.SpawnTime = SpawnBox.Instance.GetSpawnTimeTpl(1);
                    haveBuySpeed = true;
                }
                break;
            case 2:
                if (ProductHasReceipt("ccspeed" + level.ToString() + suffix))
                {
                    PlayerPrefsManager.SpawnTime = SpawnBox.Instance.GetSpawnTimeTpl(2);
                    haveBuySpeed = true;
                }
                break;
            case 3:
                if (ProductHasReceipt("ccspeed" + level.ToString() + suffix))
                {
                    PlayerPrefsManager.SpawnTime = SpawnBox.Instance.GetSpawnTimeTpl(3);
                    haveBuySpeed = true;
                }
                break;
            default:
                break;
        }
    }

    private void UpgradeBuildingInGame(int stage)
    {
        // Changes nothing unless stage equals the active build index.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex != stage)
        {
            return;
        }

        CatStand item = null;
        Cat cat = null;
        Box box = null;
        // A stand with a cat upgrades that cat; only a stand without a cat looks at its box. Each
        // stand therefore gets at most one upgrade call per pass.
        for (int i = 0; i < SingletonMono<CatObjectGroup>.Instance.CatStandList.Count; i++)
        {
            item = SingletonMono<CatObjectGroup>.Instance.CatStandList[i];
            if (item.CatSit.childCount > 0)
            {
                cat = item.CatSit.GetChild(0).GetComponent<Cat>();
                if (cat != null && cat.Level < PlayerPrefsManager.MinLevel)
                    cat.IAPUpgradeCat();
                cat = null;
            }
            else if (item.BoxSit.childCount > 0)
            {
                box = item.BoxSit.GetChild(0).GetComponent<Box>();
                if (box != null && box.SpawnLevel < PlayerPrefsManager.MinLevel) { box.IAPUpgradeLevel(); }
                box = null;
            }
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
    }

    private bool IsInitialized()
    {
        return false;
    }
    #endregion

    #region 购买
    public void BuyUpgradeBuilding(int level, BuyAfterDo buyAfterDo)
    {
        // The callback is stored even when no purchase starts, that is, outside build index 1 or
        // for a level outside 1 to 9.
        BuyUpgradeBuildingAfterDo = buyAfterDo;
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1)
        {
            switch (level)
            {
                case 1:
                    Prironor_BuyProductID(kProductIDBox1);
                    break;
                case 2:
                    Prironor_BuyProductID(kProductIDBox2);
                    break;
                case 3:
                    Prironor_BuyProductID(kProductIDBox3);
                    break;
                case 4:
                    Prironor_BuyProductID(kProductIDBox4);
                    break;
                case 5:
                    Prironor_BuyProductID(kProductIDBox5);
                    break;
                case 6:
                    Prironor_BuyProductID(kProductIDBox6);
                    break;
                case 7:
                    Prironor_BuyProductID(kProductIDBox7);
                    break;
                case 8:
                    Prironor_BuyProductID(kProductIDBox8);
                    break;
                case 9:
                    Prironor_BuyProductID(kProductIDBox9);
                    break;
                default:
                    break;
            }
        }
    }

    public void BuySpawnTime(int level, BuyAfterDo buyAfterDo)
    {
        BuyReduceSpawnTimeAfterDo = buyAfterDo;
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1)
        {
            switch (level)
            {
                case 1:
                    Prironor_BuyProductID(kProductIDSpeed1);
                    break;
                case 2:
                    Prironor_BuyProductID(kProductIDSpeed2);
                    break;
                case 3:
                    Prironor_BuyProductID(kProductIDSpeed3);
                    break;
                default:
                    break;
            }
        }
    }

    private void BuyProductID(string productId)
    {
        
    }

    private void Prironor_BuyProductID(string productId)
    {
        // The SDK reports back through this delegate. Status 0 counts as success; any other status
        // only logs, and no stored callback runs.
        PrironorSDKController.GetInstance().PurchaseProduct(productId, delegate (int status, string msg) {
            //购买成功
            if (status == 0)
            {
                OnPrironorPurchaseProductSuccess(productId);
                Weldenex.Debug.Log("Purchase:" + productId + "Success");
            }
            else//购买失败
            {
                Weldenex.Debug.Log("Purchase:" + productId + "Fail");
            }
        });
    }

    private void OnPrironorPurchaseProductSuccess(string productId)
    {
        // The product family picks the callback. IDs in neither list, including b-suffixed ones,
        // do nothing.
        if (productId.Equals(kProductIDSpeed1) || productId.Equals(kProductIDSpeed2) || productId.Equals(kProductIDSpeed3))
        {
            if (BuyReduceSpawnTimeAfterDo != null)
            {
                BuyReduceSpawnTimeAfterDo();
            }
        }else if (productId.Equals(kProductIDBox1) || productId.Equals(kProductIDBox2) || productId.Equals(kProductIDBox3) || productId.Equals(kProductIDBox4) || productId.Equals(kProductIDBox5) || productId.Equals(kProductIDBox6) || productId.Equals(kProductIDBox7) || productId.Equals(kProductIDBox8) || productId.Equals(kProductIDBox9))
        {
            if (BuyUpgradeBuildingAfterDo != null)
            {
                BuyUpgradeBuildingAfterDo();
            }
        }
    }

    private void HandleRequestDelegate4(int status, string msg)
    {
    }

    private void HandleRequestDelegate3(int status, string msg)
    {
    }

    private void HandleRequestDelegate1(int status, string msg)
    {
    }

    private void HandleRequestDelegate2(int status, string msg)
    {
    }

    private void HandleRequestDelegate(int status, string msg)
    {
    }
    #endregion


    #region 恢复购买
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring.
            Weldenex.Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Weldenex.Debug.Log("RestorePurchases started ...");
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Weldenex.Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void Prironor_RestorePurchase()
    {
        // The answer arrives later through OnGetRestoreIdSuccess, which Awake subscribed.
        PrironorSDKController.GetInstance().CheckRestore();
    }

    private void OnGetRestoreIdSuccess(string[] ids)
    {
        // An empty list returns before _restoreIds is touched, so the previous list (or null)
        // stays and CheckProduct does not run.
        if (ids.Length == 0)
        {
            Weldenex.Debug.Log("None restore id");
            return;
        }

        _restoreIds = ids;
        Weldenex.Debug.Log("RestoreIds:" + _restoreIds);
        CheckProduct();
    }

    public bool ProductHasReceipt(string productID)
    {
        bool result = false;
        if (_restoreIds.Length <= 0)
        {
            Weldenex.Debug.Log("RestoreIds is 0");
            return result;
        }

        // Exact, case-sensitive comparison against each restored ID; the first hit ends the scan.
        for (int i = 0; i < _restoreIds.Length; i++)
        {
            if (_restoreIds[i] == productID)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public string ProductPrice(string productID)
    {
        Weldenex.Debug.Log(productID);
        return string.Empty;
    }

    public string Prironor_ProductPrice(string productID)
    {
        return PrironorSDKController.GetInstance().GetProductPrice(productID);
    }

    public void Prironor_GetProductInfo()
    {
        string ids = string.Empty;
        for (int i = 1; i <= 9; i++)
        {
            // Builds the single string ccbox1; through ccbox9; followed by ccspeed1; to ccspeed3;,
            // with each ID ending in a semicolon, and sends it to the SDK.
            ids = ids + "ccbox" + i + ";";
        }
        for (int i = 1; i <= 3; i++)
        {
            ids = ids + "ccspeed" + i + ";";
        }
        Weldenex.Debug.Log("ids:" + ids);
        PrironorSDKController.GetInstance().GetProductInfo(ids);
    }
    #endregion
}
