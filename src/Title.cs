using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The first scene: starts the parts the game reads before its own scene, in the order their code
/// needs, then loads the game scene.
/// </summary>
public class Title : MonoBehaviour
{
    public static Title Instance;

    private bool _isLoading;

    private void Awake()
    {
        Instance = this;
    }

    private IEnumerator Start()
    {
        // The clock first: a first run's saved times are stamped with it. Then saved progress:
        // every later part reads it.
        Singleton<HClientManager>.Instance.Init();
        bool isTimeSynced = false;
        Singleton<UnbiasedTime>.Instance.Init(() => isTimeSynced = true);
        Singleton<PlayerPrefsExt>.Instance.Init();
        SDKUnityCore.instance.InitBugly();
        yield return StartCoroutine(Singleton<HLocalSwitchManager>.Instance.Init());

        Singleton<HOSManager>.Instance.Init();
        Singleton<HSwitchManager>.Instance.Init();
        SingletonMono<HCDNManager>.Instance.CheckAndLoadConfigs();
        Singleton<NetEarnedMgr>.Instance.AddScoreConfig();
        yield return new WaitUntil(() => isTimeSynced);

        // With a player id the server copy is reconciled before the managers below load the save;
        // without one there is nothing to sync.
        bool isSynced = string.IsNullOrEmpty(PlayerPrefsManager.PlayerID);
        if (!isSynced)
        {
            Singleton<PlayerPrefsExt>.Instance.LoadFromServer(isSuccess => isSynced = true);
        }
        yield return new WaitUntil(() => isSynced);

        // Each table from its cached CDN copy, else the built-in one; texts and config first.
        IEnumerator[] loads =
        {
            Singleton<HConfigManager>.Instance.LoadFromCache(),
            Singleton<HLocalizationManager>.Instance.LoadFromCache(),
            Singleton<LocaliztionManager>.Instance.LoadFromCache(),
            Singleton<CatManager>.Instance.LoadFromCache(),
            Singleton<LevelManager>.Instance.LoadFromCache(),
            Singleton<PlaceManager>.Instance.LoadFromCache(),
            Singleton<LDPurchaseDataManager>.Instance.LoadFromCache(),
            Singleton<OrnamentManager>.Instance.LoadFromCache(),
            Singleton<AchievementManager>.Instance.LoadFromCache(),
            Singleton<HAchievementManager>.Instance.LoadFromCache(),
            Singleton<HApartmentManager>.Instance.LoadFromCache(),
            Singleton<HPlantManager>.Instance.LoadFromCache(),
            Singleton<HFlowerPlantManager>.Instance.LoadFromCache(),
            Singleton<HTravelManager>.Instance.LoadFromCache(),
            Singleton<HDailySignManager>.Instance.LoadFromCache(),
            Singleton<HDailyTaskManager>.Instance.LoadFromCache(),
            Singleton<HDailyOnlineTaskManager>.Instance.LoadFromCache(),
            Singleton<HBusinessManager>.Instance.LoadFromCache(),
            Singleton<HBusinessPlantManager>.Instance.LoadFromCache(),
            Singleton<HBusinessShopManager>.Instance.LoadFromCache(),
            Singleton<ShopGuestAvatorManager>.Instance.LoadFromCache(),
            Singleton<ShopGuestLevelCountManager>.Instance.LoadFromCache(),
            Singleton<ShopGuestRequireManager>.Instance.LoadFromCache(),
            Singleton<CatBringUpManager>.Instance.LoadFromCache(),
            Singleton<CatBringUpSkillManager>.Instance.LoadFromCache(),
            Singleton<HNoticeManager>.Instance.LoadFromCache(),
        };
        foreach (IEnumerator load in loads)
        {
            yield return StartCoroutine(load);
        }
        Singleton<PlayerPrefsExt>.Instance.isDataLoaded = true;

        // A new player's tutorial route is fixed once from the config: 0 starts on the board, 1 in
        // the apartment, where the board's tutorial unlocks it.
        HSpecialTutorialManager tutorials = Singleton<HSpecialTutorialManager>.Instance;
        if (string.IsNullOrEmpty(PlayerPrefsManager.SpecialTutorial))
        {
            tutorials.ConfirmRoute(Singleton<HConfigManager>.Instance.GetOrDefault("tutorial_route", 0));
        }

        _LoadGame();
    }

    public void _LoadGame()
    {
        if (_isLoading)
        {
            return;
        }
        _isLoading = true;
        SceneManager.LoadScene(1);
    }
}
