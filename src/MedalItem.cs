/*
 * One medal row in the medal popup: upDataItem binds it to an achievement's data once, and
 * updataState decides whether the row shows a wear button, a worn label, or neither. Pressing wear
 * asks HAchievementManager to wear this medal's id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MedalItem : MonoBehaviour
{
   #region 生命週期
   void Start(){
       EventTriggerListener.Get(ButtonWear).onClick += onclickButtonWear;
   }
   #endregion

    #region 事件
    private void onclickButtonWear(GameObject gameObjectClick)
    {
        // Uses _data, so upDataItem must have run before the button is clicked.
        Singleton<HAchievementManager>.Instance.WearMedal(_data.id);
    }
    #endregion  
    
    #region 方法
    [SerializeField]
    private Text TextName;
    [SerializeField]
    private Text TextInfo;

    [SerializeField]
    private Image _imgMedalIcon;

    [SerializeField]
    private GameObject ButtonWear;

    [SerializeField]
    private GameObject TxtWear;

    private HAchievementData _data;

    public void upDataItem(HAchievementData data)
    {
        _data = data;
        _imgMedalIcon.sprite = AllOtherSprite.Instance.GetAchievementSprite(data.medalImg);
        TextName.text = data.titleName;
        if (data.condition == 0)
        {
            TextInfo.text = data.content;
        }
        else
        {
            // Uses the same formatting as the achievement rows: above 10000 via ToUnitString,
            // otherwise as float; a zero condition leaves the content unformatted.
            if (data.condition > 10000)
            {
                TextInfo.text = string.Format(data.content, SystemTools.ToUnitString(data.condition));
            }
            else
            {
                TextInfo.text = string.Format(data.content, (float)data.condition);
            }
        }
        updataState();
    }

    public void updataState()
    {
        var achievementData = Singleton<HAchievementManager>.Instance.GetTitleAchivement();
        // The currently worn medal shows only the worn label.
        if(achievementData!=null && achievementData.id == _data.id)
        {
            ButtonWear.SetActive(false);
            TxtWear.gameObject.SetActive(true);
        }
        else
        {
            var _state = Singleton<HAchievementManager>.Instance.GetState(_data.type);
            if (_state.type == HAchievementManager.Type.Rank)
            {
                int rank = Singleton<HRankManager>.Instance.lastWeekRank.my_ranking.rank;
                // Rank medals depend on last week's ranking, not completeLevel. Levels 1 to 3 need
                // the rank to equal data.condition, while level 4 accepts any rank from 4 to 20.
                // For example, rank 7 can wear only the level 4 medal.
                if ((rank == _data.condition && _data.level <= 3) || (rank >= 4 && rank <= 20 && _data.level == 4))
                {
                    TxtWear.gameObject.SetActive(false);
                    ButtonWear.SetActive(true);
                }
                else
                {
                    ButtonWear.SetActive(false);
                    TxtWear.gameObject.SetActive(false);
                }
            }
            else
            {
                // Other medals become wearable once their level has been completed.
                if (_state.completeLevel >= _data.level)
                {
                    TxtWear.gameObject.SetActive(false);
                    ButtonWear.SetActive(true);
                }
                else
                {
                    ButtonWear.SetActive(false);
                    TxtWear.gameObject.SetActive(false);
                }
            }
        }
    }
    #endregion
}
