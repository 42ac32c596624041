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
        // Saved progress first: every later part reads it.
        Singleton<PlayerPrefsExt>.Instance.Init();
        Singleton<HClientManager>.Instance.Init();
        SDKUnityCore.instance.InitBugly();
        yield return StartCoroutine(Singleton<HLocalSwitchManager>.Instance.Init());

        bool isTimeSynced = false;
        Singleton<UnbiasedTime>.Instance.Init(() => isTimeSynced = true);
        Singleton<HOSManager>.Instance.Init();
        Singleton<HSwitchManager>.Instance.Init();
        SingletonMono<HCDNManager>.Instance.CheckAndLoadConfigs();
        yield return new WaitUntil(() => isTimeSynced);

        // With a player id the server copy is reconciled before play; without one there is
        // nothing to sync.
        bool isSynced = string.IsNullOrEmpty(PlayerPrefsManager.PlayerID);
        if (!isSynced)
        {
            Singleton<PlayerPrefsExt>.Instance.LoadFromServer(isSuccess => isSynced = true);
        }
        yield return new WaitUntil(() => isSynced);
        Singleton<PlayerPrefsExt>.Instance.isDataLoaded = true;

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
