/*
 * Shows one achievement row: for a given type it reads the player's state and the next level's
 * data from HAchievementManager, then fills in the texts, reward, trophy sprite, progress slider
 * and an optional unlocked-cat badge. SetState drives all display and caches the state that the
 * reward button later hands to ReceiveReward.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementItem : MonoBehaviour
{
    /// <summary>
    /// 勳章圖標
    /// </summary>
    [SerializeField]
    private Image ImageTrophy;
    [SerializeField]
    private Material MaterialTrophySingleColor;
    //材質順序：灰、銅、銀、金
    [SerializeField]
    private Sprite[] TrophySprite = new Sprite[4];
    /// <summary>
    /// 完成進度
    /// </summary>
    [SerializeField]
    private Slider SliderProgress;
    [SerializeField]
    private Text TextProgress;
    /// <summary>
    /// 領獎說明
    /// </summary>
    [SerializeField]
    private Text TextName;
    [SerializeField]
    private Text TextInfo;
    [SerializeField]
    private Text TextGet;
    /// <summary>
    /// 領獎按鈕
    /// </summary>
    [SerializeField]
    private GameObject ButtonReward;
    [SerializeField]
    private Image ImageButtonReward;
    [SerializeField]
    private Sprite[] SpriteButtonReward = new Sprite[2];
    [SerializeField]
    private Button ButtonRewardScript;

    private Image _imgRewardIcon;

    //成就分類名
    [SerializeField]
    private Text _achievementTitle;
    //解鎖貓咪
    [SerializeField]
    private GameObject _conUnlockCat;
    [SerializeField]
    private Image _imgCat;
    [SerializeField]
    private Text _txtLevel;
    #region 生命週期
    void Start()
    {
        EventTriggerListener.Get(ButtonReward).onClick += onclickButtonReward;
    }
    #endregion

    #region 事件
    private void onclickButtonReward(GameObject gameObjectClick)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // Sends the state cached by the last SetState call, so a row must be set before its button
        // can claim anything.
        Singleton<HAchievementManager>.Instance.ReceiveReward(_state);
    }
    #endregion

    #region 方法
    private HAchievementState _state;

    public void SetState(HAchievementManager.Type type)
    {
        _state = Singleton<HAchievementManager>.Instance.GetState(type);
        // Data is looked up for completeLevel + 1, the level being worked towards, so name, text,
        // condition and reward all describe the next tier.
        HAchievementData data = Singleton<HAchievementManager>.Instance.GetData(type, _state.completeLevel + 1);

        TextName.text = data.titleName;
        _achievementTitle.text = data.typeName;

        if (data.condition == 0)
        {
            TextInfo.text = data.content;
        }
        else
        {
            // Conditions above 10000 are shortened with ToUnitString before going into the content
            // format string; smaller ones go in as float, and a zero condition shows the content
            // unformatted.
            if(data.condition> 10000)
            {
                TextInfo.text = string.Format(data.content, SystemTools.ToUnitString(data.condition));
            }
            else
            {
                TextInfo.text = string.Format(data.content, (float)data.condition);
            }
        }

        TextGet.text = SystemTools.ToUnitString((float)data.reward);

        ImageTrophy.sprite = TrophySprite[2];
        ImageTrophy.material = null; 

        // There are three cases. When all levels are done, the row shows the earned trophy and
        // hides the button. When the target is met, it shows a claimable button. Otherwise the
        // button is shown greyed out.
        if (_state.completeLevel >= data.level)//完成
        {
            ButtonReward.SetActive(false);
            ImageTrophy.sprite = TrophySprite[data.trophy - 1];
            ImageTrophy.material = null;
        }
        else if (_state.conditionValue >= data.condition)//有獎勵可拿
        {
            ButtonReward.SetActive(true);
            setRewardBtn(true);
            if (_state.completeLevel > 0)
            {
                // Rows with earned levels show the previous tier's trophy: with data.trophy 3,
                // index 1 (bronze) is shown while the next tier is in progress. With nothing
                // earned yet, the grey sprite is drawn with the single-colour material.
                ImageTrophy.sprite = TrophySprite[data.trophy - 2];
                ImageTrophy.material = null;
            }
            else
            {
                ImageTrophy.sprite = TrophySprite[0];
                ImageTrophy.material = MaterialTrophySingleColor;
            }
        }
        else//沒獎勵可拿
        {
            ButtonReward.SetActive(true);
            setRewardBtn(false);
            if (_state.completeLevel > 0)
            {
                ImageTrophy.sprite = TrophySprite[data.trophy - 2];
                ImageTrophy.material = null;
            }
            else
            {
                ImageTrophy.sprite = TrophySprite[0];
                ImageTrophy.material = MaterialTrophySingleColor;
            }
        }

        string conditionTxt, needTxt;
        float condition, need;
        if (type == HAchievementManager.Type.Home)
        {
            condition = 1;
            // For the Home type, progress is all-or-nothing: the slider runs from 0 to 1 and fills
            // only once conditionValue reaches data.level.
            need = (_state.conditionValue) >= data.level ? 1 : 0;
            conditionTxt = condition.ToString();
            needTxt = need.ToString();
        }
        else
        {
            condition = data.condition;
            need = _state.conditionValue;            
            if (data.condition > 10000)
            {
                conditionTxt = SystemTools.ToUnitString(data.condition);
            }
            else
            {
                conditionTxt = condition.ToString();
            }
            // The current value uses the same 10000 threshold as the condition, so each side of
            // the label is shortened on its own.
            if (_state.conditionValue > 10000)
            {
                needTxt = SystemTools.ToUnitString(_state.conditionValue);
            }
            else
            {
                needTxt = _state.conditionValue.ToString();
            }
        }
   
        // needTxt holds the current value, so the label reads current/target, for example 3/5 with
        // conditionValue 3 and condition 5.
        var  txt = string.Format("{0}/{1}",needTxt, conditionTxt);
        SliderProgress.maxValue = condition;
        SliderProgress.value = need;
        TextProgress.text = txt;

        #region 顯示解鎖貓咪
        // Only data ids 11 and 14 show the unlocked-cat badge; each passes the same number to both
        // the cat sprite lookup and the level label.
        if (data.id == 11)
        {
            _conUnlockCat.SetActive(true);
            _imgCat.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(47);
            _txtLevel.text = HLocalizationManager.Localize("txt_level", (int)47);
        }
        else if (data.id == 14)
        {
            _conUnlockCat.SetActive(true);
            _imgCat.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(48);
            _txtLevel.text = HLocalizationManager.Localize("txt_level", (int)48);
        }
        else
        {
            _conUnlockCat.SetActive(false);
        }
        #endregion
    }

    /// <summary>
    /// When show is true, sprite 0 is used and clicks are enabled. When it is false, sprite 1 is
    /// used and both the image's raycast target and the Button component are turned off, so the
    /// greyed button ignores taps.
    /// </summary>
    void setRewardBtn(bool show)
    {
        ImageButtonReward.sprite = SpriteButtonReward[show ? 0 : 1];
        ImageButtonReward.raycastTarget = show;
        ButtonRewardScript.enabled = show;
    }
    #endregion
}
