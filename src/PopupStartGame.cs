using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The user agreement asked for at the first start. Agreeing is kept on the device and lets the
/// board tutorial begin; refusing quits the game.
/// </summary>
public class PopupStartGame : Popup
{
    private const string KEY_PROTOCOL_AGREED = "ProtocolAgreed";

    [SerializeField]
    private Button _btnAgree;
    [SerializeField]
    private Button _btnRefuse;
    [SerializeField]
    private Button _btnProtocol;

    public static bool IsProtocolAgreed()
    {
        return PlayerPrefs.GetInt(KEY_PROTOCOL_AGREED, 0) == 1;
    }

    /// <summary>
    /// Shows the scene's agreement popup, or a new one on the popup canvas, until it is agreed.
    /// </summary>
    public static void CheckShowPopup()
    {
        if (IsProtocolAgreed())
        {
            return;
        }
        PopupStartGame popup = FindObjectOfType<PopupStartGame>();
        if (popup == null)
        {
            GameObject go = new GameObject(typeof(PopupStartGame).Name);
            Canvas canvas = SingletonMono<PopupManager>.Instance.canvas;
            if (canvas != null)
            {
                go.transform.SetParent(canvas.transform, false);
            }
            popup = go.AddComponent<PopupStartGame>();
        }
        popup.MoveInScreen();
    }

    private void Start()
    {
        _btnAgree.onClick.AddListener(_OnClickBtnAgree);
        _btnRefuse.onClick.AddListener(_OnClickBtnRefuse);
        _btnProtocol.onClick.AddListener(_OnClickBtnProtocol);
    }

    private void _OnClickBtnAgree()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        PlayerPrefs.SetInt(KEY_PROTOCOL_AGREED, 1);
        PlayerPrefs.Save();
        MoveOutScreen();
        // The board tutorial waited for the agreement (HCatSceneManager.Start).
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Default
            && !Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board))
        {
            SingletonMono<PopupManager>.Instance.ShowPopupTutorial(1);
        }
    }

    private void _OnClickBtnRefuse()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        Application.Quit();
    }

    private void _OnClickBtnProtocol()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SDKUnityCore.instance.ShowProtocolView(data => { }, 0);
    }
}
