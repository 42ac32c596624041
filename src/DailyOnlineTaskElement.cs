/*
 * Shows one daily online task row: its title, reward text, remaining runs, and one of four widgets
 * (finished label, begin button, get button or countdown), chosen from the task's record in
 * HDailyOnlineTaskManager. _id selects the entry in the manager's itemDatas and in the local time
 * and dailyCount arrays, so it must stay within 0..3. Update counts down only while the countdown
 * text is active. Once the duration has passed it calls updataContent, which switches the row to
 * the get button and hides the countdown, so Update stops ticking.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyOnlineTaskElement : MonoBehaviour
{
    [SerializeField] private Text _txtContent;
    [SerializeField] private Text _txtTitle;
    [SerializeField] private Text _txtTaskIng;
    [SerializeField] private Text _txtFinish;
    [SerializeField] private Text _txtCount;
    [SerializeField] private Button _BtnBegin;
    [SerializeField] private Button _BtnGet;

    public int _id = 0;
    /// <summary>
    /// Required elapsed time per task id, in the units DateTimeUtil.FromDateTime returns. It is
    /// compared against now minus the task's stored start time.
    /// </summary>
    public int[] time = new int[]{300 ,900,1800,7200 };
    /// <summary>
    /// Runs allowed per day for each task id. data.count holds the runs already used.
    /// </summary>
    public int[] dailyCount = new int[] { 5 ,5,3,1};

    void Start()
    {

    }
    void Update()
    {
        if (_txtTaskIng.gameObject.activeSelf == true)
        {
            OnlineTaskItemData data = Singleton<HDailyOnlineTaskManager>.Instance._itemDatas.itemDatas[_id];
            int nowT = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            // Example: task 1 started 600 units ago gives pastT 600, which is below time[1] of
            // 900, so the label shows TimeString(300).
            int pastT = nowT - data.time;
            if (pastT < time[_id])
            {
                _txtTaskIng.text = SystemTools.TimeString(time[_id]- pastT);
            }
            else
            {
                updataContent();
            }
        }
    }
    /// <summary>
    /// Entry point for the owning popup: it sets the index and then redraws the whole row.
    /// </summary>
    public void setItemId(int id)
    {
        _id  = id;
        updataContent();
    }
    public void updataContent()
    {
        _txtTitle.text = HLocalizationManager.Localize("dailyOnlineTask_" + _id);
        _txtContent.text = string.Format(HLocalizationManager.Localize("dailyOnlineReward_" + _id), dailyCount[_id]);
        OnlineTaskItemData data = Singleton<HDailyOnlineTaskManager>.Instance._itemDatas.itemDatas[_id];
        // Shows runs left over the daily limit. For example, a count of 2 against a limit of 5
        // shows 3/5.
        _txtCount.text = (dailyCount[_id] - data.count) + "/" + dailyCount[_id];
        // The order of checks decides the state. Reaching the limit wins over any pending start
        // time. A time of 0 then means the task has not started. Otherwise the elapsed time picks
        // between the get button and the countdown.
        if (data.count >= dailyCount[_id])
        {
            _txtFinish.gameObject.SetActive(true);
            _BtnBegin.gameObject.SetActive(false);
            _BtnGet.gameObject.SetActive(false);
            _txtTaskIng.gameObject.SetActive(false);
        }
        else if(data.time == 0)
        {
            _txtFinish.gameObject.SetActive(false);
            _BtnBegin.gameObject.SetActive(true);
            _BtnGet.gameObject.SetActive(false);
            _txtTaskIng.gameObject.SetActive(false);
        }else
        {
            int nowT = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            int pastT = nowT - data.time;            
            if (pastT >= time[_id])
            {
                _txtFinish.gameObject.SetActive(false);
                _BtnBegin.gameObject.SetActive(false);
                _BtnGet.gameObject.SetActive(true);
                _txtTaskIng.gameObject.SetActive(false);
            }
            else
            {
                _txtFinish.gameObject.SetActive(false);
                _BtnBegin.gameObject.SetActive(false);
                _BtnGet.gameObject.SetActive(false);
                _txtTaskIng.gameObject.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Only forwards to the manager. Redrawing is left to the caller, such as PopupOnlineTask's
    /// onStateUpdated handler.
    /// </summary>
    public void getReward()
    {
        Singleton<HDailyOnlineTaskManager>.Instance.GetReward(_id);
    }
    public void beginTask()
    {
        Singleton<HDailyOnlineTaskManager>.Instance.BeginNow(_id);
    }
}
