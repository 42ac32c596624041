/*
 * Turns saved pumpkins into hearts and moves saved progress onto cat 1, both taken from
 * PlayerPrefsManager values. Start runs the check once. Show credits the pumpkins to hearts and
 * then zeroes them, so each opening pays out only what is stored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HPopupPumkinRecovery : HPopup
{
    public const string NAME = "PopupPumkinRecovery";
    [SerializeField] public Text TextNum;
    [SerializeField] Button _closeBtn;
    [SerializeField] Button _sureBtn;

    void Awake() {
    }

    void Start()
    {
        _closeBtn.onClick.AddListener(closeBtnClick);
        _sureBtn.onClick.AddListener(closeBtnClick);
        ShowPumkinNotice();
    }
    public override void Show(object data)
    {
        MoveInScreen();
        updataContect();
    }

    private void updataContect()
    {
        TextNum.text = "" + PlayerPrefsManager.Pumpkin;
        Singleton<HApartmentManager>.Instance.IncreaseHeart((int)PlayerPrefsManager.Pumpkin);
        PlayerPrefsManager.Pumpkin = 0;
    }
    
	void closeBtnClick()
	{
        MoveOutScreen();
    }
	
    void ShowPumkinNotice() {
        // The popup appears only while progress is under 100 and pumpkins remain; at 100 or more
        // the pumpkins are cleared with no hearts given.
        if (PlayerPrefsManager.HalloweenCatProgress < 100) {
            if (PlayerPrefsManager.Pumpkin > 0)
            {
                Show(null);
            }
        }else
        {
            PlayerPrefsManager.Pumpkin = 0;
        }
        if (PlayerPrefsManager.HalloweenCatProgress > 0)
        {
            // Progress above 0 is copied to cat 1 as an int and saved, then cleared so it moves
            // over only once.
            CatBringUpData catBringUpData = Singleton<CatBringUpManager>.Instance.GetCatBringUpData(1);
            catBringUpData.GrowupPercent = (int)PlayerPrefsManager.HalloweenCatProgress;
            Singleton<CatBringUpManager>.Instance.SaveCatData(catBringUpData);
            PlayerPrefsManager.HalloweenCatProgress = 0;
        }
    }

}
