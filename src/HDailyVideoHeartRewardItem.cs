/*
 * Fills one row of a daily heart reward list: the one-based day number, the localized heart
 * amount, and a received mark shown only when already claimed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HDailyVideoHeartRewardItem : MonoBehaviour
{
    [SerializeField]
    private Text _txtNum;

    [SerializeField]
    private Text _txtReward;

    [SerializeField]
    private Image _imgReceived;

    public void UpdateContent(int numIndex, int rewardCount, bool isReceived)
    {
        _txtNum.text = (numIndex + 1).ToString();
        _txtReward.text = HLocalizationManager.Localize("daily_heart_reward", rewardCount);
        _imgReceived.gameObject.SetActive(isReceived);
    }
}
