/*
 * Shows one daily task row. UpdateContent reads the task's state and level data from
 * HDailyTaskManager, fills the text, progress bar and claim button, and stores the type. Clicking
 * the claim button opens the double reward popup, and its callback passes a multiplier of 1 or 2
 * to HDailyTaskManager.ReceiveReward. UpdateContent must run before the button is used, because
 * the click reads the stored type.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyTaskElement : MonoBehaviour
{
	[SerializeField]
	private Text _txtContent;

	[SerializeField]
	private Text _txtProgress;

	[SerializeField]
	private Slider _slider;

	[SerializeField]
	private Text _txtReceive;

	[SerializeField]
	private Image _imgReceived;

	[SerializeField]
	private Button _btnReceive;

	[SerializeField]
	private Image _btnImage;

	[SerializeField]
	private Text _txtReward;

	/// <summary>
	/// Set by UpdateContent and read by the click handler and the popup callback.
	/// </summary>
	private HDailyTaskManager.Type _type;


	public void UpdateContent(HDailyTaskManager.Type type)
	{
		_type = type;
		HDailyTaskState state = HDailyTaskManager.Instance.GetState(type);
		HDailyTaskData data = HDailyTaskManager.Instance.GetData(type, state.level);
		// The row is hidden when the task has a limit, no progress is recorded and the player is
		// already at or past that limit. UnlockBoard checks GameInfo.Level and UnlockAdvanceCat
		// checks PlayerPrefsManager.MaxLevel; other types are never hidden here.
		if(data.limit > 0 && state.conditionValue == 0
			&& (type == HDailyTaskManager.Type.UnlockBoard && SingletonMono<GameInfo>.Instance.Level >= data.limit
			|| type == HDailyTaskManager.Type.UnlockAdvanceCat && PlayerPrefsManager.MaxLevel >= data.limit))
		{
			gameObject.SetActive(false);
		}
		else
		{
			// Progress is capped at the target, so a conditionValue of 7 against a condition of 5
			// shows "5/5" and a full slider.
			int progress = Mathf.Min(state.conditionValue, data.condition);
			if(type == HDailyTaskManager.Type.UnlockAdvanceCat)
			{
				// The UnlockAdvanceCat text names the cat held in conditionExt instead of showing
				// the numeric target.
				string catName = Singleton<CatManager>.Instance.Name(state.conditionExt, 1);
				_txtContent.text = string.Format(data.content, catName);
			}
			else
			{
				_txtContent.text = string.Format(data.content, data.condition);
			}

			_txtProgress.text = progress + "/" + data.condition;
			_slider.value = (float)progress / (float)data.condition;

			_txtReceive.enabled = !state.isComplete;
			_imgReceived.enabled = state.isComplete;
			// The button works only while the reward is unclaimed and the target is reached. The
			// colour set below follows this: bright green when claimable, light grey otherwise.
			_btnReceive.enabled = !state.isComplete && progress >= data.condition;

			if(_btnReceive.enabled)
			{
				_btnImage.color = new Color(120.0f / 255.0f, 230.0f / 255.0f, 11.0f / 255.0f, 1.0f);
			}
			else
			{
				_btnImage.color = new Color(200.0f / 255.0f, 200.0f / 255.0f, 200.0f / 255.0f, 1.0f);
			}

			_txtReward.text = SystemTools.ToUnitString(state.reward);

			gameObject.SetActive(true);
		}
	}

	public void OnClickBtnReceive()
	{
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

		// The state is read again at click time so the popup shows the current reward amount.
		HDailyTaskState data = HDailyTaskManager.Instance.GetState(_type);

		// The claim goes through the double reward popup; its callback pays double when isDouble is
		// true and single otherwise.
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupDoubleReward",
		                                                new PopupDoubleReward.Data()
		                                                {
			callback = _OnDoubleRewardCallback,
			adIndex = 11,
			sharePicture = null,
			shareDlogParam = null,
			content = SystemTools.ToUnitString(data.reward) + " x2",
			txtVideo = HLocalizationManager.Localize("double_reward_btn_video"),
		});

		TrackUtil.CustomEvent("Carnival_claim", string.Empty, string.Empty, string.Empty);
	}

	private void _OnDoubleRewardCallback(bool isDouble)
	{
		HDailyTaskManager.Instance.ReceiveReward(_type, isDouble ? 2.0f : 1.0f);
	}
}
