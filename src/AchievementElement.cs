/*
 * Fills one row of an achievement list. Given an achievement index and the player's current count,
 * it reads the saved claim state of the four tiers from PlayerPrefsManager and picks which tier to
 * display. It then sets the trophy sprite, name, description, reward ornament icon, reward button
 * and progress bar from AchievementManager data, keyed by the index plus one and the active
 * scene's build index. AwardShow switches the reward button between its claimable and inactive
 * look. SetState can be called again on the same element, and the reward icon image is looked up
 * once and cached.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AchievementElement : MonoBehaviour
{
	[SerializeField]
	private Image ImageTrophy;

	[SerializeField]
	private Material MaterialTrophySingleColor;

	[SerializeField]
	private Slider SliderProgress;

	[SerializeField]
	private Text TextProgress;

	[SerializeField]
	private Text TextName;

	[SerializeField]
	private Text TextInfo;

	[SerializeField]
	private Text TextGet;

	[SerializeField]
	private GameObject ButtonReward;

	[SerializeField]
	private Image ImageButtonReward;

	[SerializeField]
	private Button ButtonRewardScript;

	/// <summary>
	/// Indexed 0 to 3 by how far along the tiers the displayed state is: SetState uses index 0 for
	/// tier 1 states, up to index 3 for tier 4 claimable or finished.
	/// </summary>
	[SerializeField]
	private Sprite[] TrophySprite = new Sprite[4];

	/// <summary>
	/// Index 0 is the claimable look and index 1 the inactive look, as chosen by AwardShow.
	/// </summary>
	[SerializeField]
	private Sprite[] SpriteButtonReward = new Sprite[2];

	/// <summary>
	/// Child image named ImageMoneyIcon under ButtonReward, found on the first SetState call that
	/// passes the index guard and reused afterwards.
	/// </summary>
	private Image _imgRewardIcon;

	private void Start()
	{
	}

	public GameObject GetButtonReward()
	{
		return this.ButtonReward;
	}

	/// <summary>
	/// The tier blocks are separate ifs checked from tier 4 down to tier 1, so when several match,
	/// the last one wins and overwrites the earlier values. In each tier, state 0 shows the button
	/// inactive with the previous tier's trophy, and state 1 shows it claimable with that tier's
	/// trophy. Example: Get1 = 2, Get2 = 1, Get3 = 0, Get4 = 0 runs the Get4 == 0 and Get3 == 0
	/// blocks, then Get2 == 1 overwrites them, showing tier 2 claimable with TrophySprite[1].
	/// </summary>
	public void SetState(int id, int now)
	{
		int target = 0;
		int buildIndex = SceneManager.GetActiveScene().buildIndex;
		string progressText = string.Empty;
		// AchievementManager ids start at 1 while id is a 0-based list index, so id 0 reads entry
		// 1.
		int tableId = id + 1;
		// Leaves the element untouched when no saved state exists for id: with 5 saved entries, id
		// 5 gives 4 < 5 and returns before any UI change.
		if (PlayerPrefsManager.AchievementGetState.Count - 1 < id)
		{
			return;
		}
		// TextGet is hidden on every call that passes the guard and nothing here shows it again.
		this.TextGet.enabled = false;
		if (this._imgRewardIcon == null)
		{
			this._imgRewardIcon = ButtonReward.transform.Find("ImageMoneyIcon").GetComponent<Image>();
		}
		if (PlayerPrefsManager.AchievementGetState[id].Get4 == 0)
		{
			AwardShow(false);
			this.ButtonReward.SetActive(true);
			int ornamentId = Singleton<AchievementManager>.Instance.Award4(tableId, buildIndex);
			string icon = Singleton<OrnamentManager>.Instance.GetOrnament(ornamentId).icon;
			_imgRewardIcon.sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentIconSprite(icon);
			this.ImageTrophy.sprite = this.TrophySprite[2];
			this.ImageTrophy.material = null;
			this.TextName.text = Singleton<AchievementManager>.Instance.Name4(tableId, buildIndex);
			this.TextInfo.text = string.Format(Singleton<AchievementManager>.Instance.Info(tableId, buildIndex), Singleton<AchievementManager>.Instance.Times4(tableId, buildIndex));
			target = Singleton<AchievementManager>.Instance.Times4(tableId, buildIndex);
			progressText = string.Format("{0}/{1}", now.ToString(), Singleton<AchievementManager>.Instance.Times4(tableId, buildIndex));
		}
		if (PlayerPrefsManager.AchievementGetState[id].Get4 == 1)
		{
			AwardShow(true);
			this.ButtonReward.SetActive(true);
			int ornamentId = Singleton<AchievementManager>.Instance.Award4(tableId, buildIndex);
			string icon = Singleton<OrnamentManager>.Instance.GetOrnament(ornamentId).icon;
			_imgRewardIcon.sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentIconSprite(icon);
			this.ImageTrophy.sprite = this.TrophySprite[3];
			this.ImageTrophy.material = null;
			this.TextName.text = Singleton<AchievementManager>.Instance.Name4(tableId, buildIndex);
			this.TextInfo.text = string.Format(Singleton<AchievementManager>.Instance.Info(tableId, buildIndex), Singleton<AchievementManager>.Instance.Times4(tableId, buildIndex));
			target = Singleton<AchievementManager>.Instance.Times4(tableId, buildIndex);
			progressText = string.Format("{0}/{1}", now.ToString(), Singleton<AchievementManager>.Instance.Times4(tableId, buildIndex));
		}
		// Tier 4 finished: the button is hidden but tier 4 text and progress still show, unless a
		// lower-tier block below matches, sets the button active again and overwrites them.
		if (PlayerPrefsManager.AchievementGetState[id].Get4 == 2)
		{
			AwardShow(false);
			this.ButtonReward.SetActive(false);
			int ornamentId = Singleton<AchievementManager>.Instance.Award4(tableId, buildIndex);
			string icon = Singleton<OrnamentManager>.Instance.GetOrnament(ornamentId).icon;
			_imgRewardIcon.sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentIconSprite(icon);
			this.ImageTrophy.sprite = this.TrophySprite[3];
			this.ImageTrophy.material = null;
			this.TextName.text = Singleton<AchievementManager>.Instance.Name4(tableId, buildIndex);
			this.TextInfo.text = string.Format(Singleton<AchievementManager>.Instance.Info(tableId, buildIndex), Singleton<AchievementManager>.Instance.Times4(tableId, buildIndex));
			target = Singleton<AchievementManager>.Instance.Times4(tableId, buildIndex);
			progressText = string.Format("{0}/{1}", now.ToString(), Singleton<AchievementManager>.Instance.Times4(tableId, buildIndex));
		}
		if (PlayerPrefsManager.AchievementGetState[id].Get3 == 0)
		{
			AwardShow(false);
			this.ButtonReward.SetActive(true);
			int ornamentId = Singleton<AchievementManager>.Instance.Award3(tableId, buildIndex);
			string icon = Singleton<OrnamentManager>.Instance.GetOrnament(ornamentId).icon;
			_imgRewardIcon.sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentIconSprite(icon);
			this.ImageTrophy.sprite = this.TrophySprite[1];
			this.ImageTrophy.material = null;
			this.TextName.text = Singleton<AchievementManager>.Instance.Name3(tableId, buildIndex);
			this.TextInfo.text = string.Format(Singleton<AchievementManager>.Instance.Info(tableId, buildIndex), Singleton<AchievementManager>.Instance.Times3(tableId, buildIndex));
			target = Singleton<AchievementManager>.Instance.Times3(tableId, buildIndex);
			progressText = string.Format("{0}/{1}", now.ToString(), Singleton<AchievementManager>.Instance.Times3(tableId, buildIndex));
		}
		if (PlayerPrefsManager.AchievementGetState[id].Get3 == 1)
		{
			AwardShow(true);
			this.ButtonReward.SetActive(true);
			int ornamentId = Singleton<AchievementManager>.Instance.Award3(tableId, buildIndex);
			string icon = Singleton<OrnamentManager>.Instance.GetOrnament(ornamentId).icon;
			_imgRewardIcon.sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentIconSprite(icon);
			this.ImageTrophy.sprite = this.TrophySprite[2];
			this.ImageTrophy.material = null;
			this.TextName.text = Singleton<AchievementManager>.Instance.Name3(tableId, buildIndex);
			this.TextInfo.text = string.Format(Singleton<AchievementManager>.Instance.Info(tableId, buildIndex), Singleton<AchievementManager>.Instance.Times3(tableId, buildIndex));
			target = Singleton<AchievementManager>.Instance.Times3(tableId, buildIndex);
			progressText = string.Format("{0}/{1}", now.ToString(), Singleton<AchievementManager>.Instance.Times3(tableId, buildIndex));
		}
		if (PlayerPrefsManager.AchievementGetState[id].Get2 == 0)
		{
			AwardShow(false);
			this.ButtonReward.SetActive(true);
			int ornamentId = Singleton<AchievementManager>.Instance.Award2(tableId, buildIndex);
			string icon = Singleton<OrnamentManager>.Instance.GetOrnament(ornamentId).icon;
			_imgRewardIcon.sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentIconSprite(icon);
			this.ImageTrophy.sprite = this.TrophySprite[0];
			this.ImageTrophy.material = null;
			this.TextName.text = Singleton<AchievementManager>.Instance.Name2(tableId, buildIndex);
			this.TextInfo.text = string.Format(Singleton<AchievementManager>.Instance.Info(tableId, buildIndex), Singleton<AchievementManager>.Instance.Times2(tableId, buildIndex));
			target = Singleton<AchievementManager>.Instance.Times2(tableId, buildIndex);
			progressText = string.Format("{0}/{1}", now.ToString(), Singleton<AchievementManager>.Instance.Times2(tableId, buildIndex));
		}
		if (PlayerPrefsManager.AchievementGetState[id].Get2 == 1)
		{
			AwardShow(true);
			this.ButtonReward.SetActive(true);
			int ornamentId = Singleton<AchievementManager>.Instance.Award2(tableId, buildIndex);
			string icon = Singleton<OrnamentManager>.Instance.GetOrnament(ornamentId).icon;
			_imgRewardIcon.sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentIconSprite(icon);
			this.ImageTrophy.sprite = this.TrophySprite[1];
			this.ImageTrophy.material = null;
			this.TextName.text = Singleton<AchievementManager>.Instance.Name2(tableId, buildIndex);
			this.TextInfo.text = string.Format(Singleton<AchievementManager>.Instance.Info(tableId, buildIndex), Singleton<AchievementManager>.Instance.Times2(tableId, buildIndex));
			target = Singleton<AchievementManager>.Instance.Times2(tableId, buildIndex);
			progressText = string.Format("{0}/{1}", now.ToString(), Singleton<AchievementManager>.Instance.Times2(tableId, buildIndex));
		}
		if (PlayerPrefsManager.AchievementGetState[id].Get1 == 0)
		{
			AwardShow(false);
			this.ButtonReward.SetActive(true);
			int ornamentId = Singleton<AchievementManager>.Instance.Award1(tableId, buildIndex);
			string icon = Singleton<OrnamentManager>.Instance.GetOrnament(ornamentId).icon;
			_imgRewardIcon.sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentIconSprite(icon);
			this.ImageTrophy.sprite = this.TrophySprite[0];
			// Only the tier 1 unclaimed state uses the single-color material; every other block
			// sets the material back to null, so a reused element does not keep it.
			this.ImageTrophy.material = this.MaterialTrophySingleColor;
			this.TextName.text = Singleton<AchievementManager>.Instance.Name1(tableId, buildIndex);
			this.TextInfo.text = string.Format(Singleton<AchievementManager>.Instance.Info(tableId, buildIndex), Singleton<AchievementManager>.Instance.Times1(tableId, buildIndex));
			target = Singleton<AchievementManager>.Instance.Times1(tableId, buildIndex);
			progressText = string.Format("{0}/{1}", now.ToString(), Singleton<AchievementManager>.Instance.Times1(tableId, buildIndex));
		}
		if (PlayerPrefsManager.AchievementGetState[id].Get1 == 1)
		{
			AwardShow(true);
			this.ButtonReward.SetActive(true);
			int ornamentId = Singleton<AchievementManager>.Instance.Award1(tableId, buildIndex);
			string icon = Singleton<OrnamentManager>.Instance.GetOrnament(ornamentId).icon;
			_imgRewardIcon.sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentIconSprite(icon);
			this.ImageTrophy.sprite = this.TrophySprite[0];
			this.ImageTrophy.material = null;
			this.TextName.text = Singleton<AchievementManager>.Instance.Name1(tableId, buildIndex);
			this.TextInfo.text = string.Format(Singleton<AchievementManager>.Instance.Info(tableId, buildIndex), Singleton<AchievementManager>.Instance.Times1(tableId, buildIndex));
			target = Singleton<AchievementManager>.Instance.Times1(tableId, buildIndex);
			progressText = string.Format("{0}/{1}", now.ToString(), Singleton<AchievementManager>.Instance.Times1(tableId, buildIndex));
		}
		// If no block matched, target stays 0 and progressText stays empty, so the bar maximum is
		// 0 and the label is blank. Otherwise, for now = 3 and a target of 10, the label reads
		// 3/10. Now is not clamped, so the label can read 12/10 while the Slider clamps its value
		// to the maximum.
		this.SliderProgress.maxValue = (float)target;
		this.SliderProgress.value = (float)now;
		this.TextProgress.text = progressText;
	}

	/// <summary>
	/// True makes the reward button claimable: it uses sprite 0, receives raycasts and its Button
	/// is enabled. False uses sprite 1 and turns both off, so clicks do nothing even while
	/// ButtonReward is visible.
	/// </summary>
	private void AwardShow(bool show)
	{
		this.ImageButtonReward.sprite = this.SpriteButtonReward[show ? 0 : 1];
		this.ImageButtonReward.raycastTarget = show;
		this.ButtonRewardScript.enabled = show;
	}
}
