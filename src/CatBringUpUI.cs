/*
 * Drives the bring-up scene's top UI: heart and money counters, the cat illustration button and an
 * introduction button. The counters refresh on money, user data and heart events, and on a mode
 * change to Business. The handlers subscribed in Start are removed in OnDestroy. It also answers
 * the BCat_Show tutorial step by pointing at the illustration button, and a click on that button
 * ends the step.
 */
using UnityEngine;
using UnityEngine.UI;

public class CatBringUpUI : MonoBehaviour
{
	[Header("References")]
	[SerializeField]
    private Button btnCatIllus;
    [SerializeField]
	private Button _btnIntroduct;
    [SerializeField]
    private Text txtHeart;
    [SerializeField]
    private Text txtMoney;

    void Start()
    {
        PlayerPrefsManager.onMoneyUpdated += UpdateContent;
        PlayerPrefsManager.onUserDataUpdated += UpdateContent;
        // Every subscription here is undone in OnDestroy in the same set.
        Singleton<HApartmentManager>.Instance.onHeartUpdated += UpdateContent;
        SingletonMono<HCatSceneManager>.Instance.onModeChanged += Instance_onModeChanged;
        Singleton<HSpecialTutorialManager>.Instance.onTutorialStep += Instance_onTutorialStep;

        btnCatIllus.onClick.AddListener(btnCatIllusClick);
		_btnIntroduct.onClick.AddListener(_OnClickBtnIntroduct);
        UpdateContent();
    }

    void OnDestroy()
    {
        PlayerPrefsManager.onMoneyUpdated -= UpdateContent;
        PlayerPrefsManager.onUserDataUpdated -= UpdateContent;
        Singleton<HApartmentManager>.Instance.onHeartUpdated -= UpdateContent;
        SingletonMono<HCatSceneManager>.Instance.onModeChanged -= Instance_onModeChanged;
        Singleton<HSpecialTutorialManager>.Instance.onTutorialStep -= Instance_onTutorialStep;
    }

	void _OnClickBtnIntroduct()
	{
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
		// Opens the introduction popup with a localized title and empty content.
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlertTipsIntroduct_CatBringUp", new PopupAlertTips.Data()
		{
			title = HLocalizationManager.Localize("txt_catbringup_introduction"),
			content = string.Empty,
		});
	}

    private void Instance_onTutorialStep(HSpecialTutorialStep step, object data)
    {
        // Reacts only when the notified step is BCat_Show and that step is also the one running.
        if (step == HSpecialTutorialStep.BCat_Show &&
            Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BCat_Show))
        {
            PopupSpecialTutorial.Instance.ShowHand(btnCatIllus.gameObject, new Vector3(60, -40, 0),
                "clickHereCanlookMoreInformation", Vector3.down * 400);
        }
    }

    void btnCatIllusClick()
    {
        // Clicking during BCat_Show ends the tutorial step before the popup opens.
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BCat_Show))
        {
            Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
        }
        Singleton<CatBringUpManager>.Instance.closeMenu();
        //播放音效
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupCatIllustrated", 1);
    }

    private void Instance_onModeChanged()
    {
        // Other modes leave the counters as they are.
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business)
        {
            UpdateContent();
        }
    }

    private void UpdateContent()
    {
        txtHeart.text = Singleton<HApartmentManager>.Instance.heart.ToString();
        // Money is formatted by SystemTools.ToUnitString; hearts are shown as a plain integer.
        txtMoney.text = SystemTools.ToUnitString(PlayerPrefsManager.Money);
    }
}
