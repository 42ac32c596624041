/*
 * Keeps the player's level, experience, money and per-second earnings, writing each change to
 * PlayerPrefsManager and to the HUD. The Exp setter compares experience against the LevelManager
 * threshold for the current level and active scene. When that threshold is reached it raises
 * Level, whose setter enforces the scene maximum and may add a cat stand. A coroutine, restarted
 * on each HFloatingManager duration update, tints the earnings text red and shows a countdown
 * while a floating-coin bonus runs. DoFlyExp adds experience at once, or after a flying effect.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class GameInfo : SingletonMono<GameInfo> {

    [SerializeField] private RectTransform _transMoney;
    public RectTransform transMoney { get { return _transMoney; } }

    #region menu
    [SerializeField] private Text TextLevel;
    int level = 1;
    public int Level
    {
        get
        {
            return level;
        }
        set
        {
            // Values above the active scene's maximum are dropped rather than clamped, so the
            // level, its text and the stored value all stay as they were.
            if (value > Singleton<LevelManager>.Instance.MaxLevel(SceneManager.GetActiveScene().buildIndex)){
                return;
            }

            level = value;
            TextLevel.text = "LV" + level.ToString();
            PlayerPrefsManager.Level = level;

			// A cat stand is added only when PlayerPrefsManager.IsSetValue is true and the level
			// is between 2 and the number of cat sprites; level 1 never adds one.
			if( PlayerPrefsManager.IsSetValue && level <= SingletonMono<GameInfo>.Instance.GetGameMaxLevel() && level != 1 )
			{
				SingletonMono<CatObjectGroup>.Instance.AddNewCatStand(PlayerPrefsManager.Level);
			}
        }
    }

    [SerializeField] private Text TextExpLeft, TextExpMid, TextExpRight;
    [SerializeField] private Slider SliderExp;
    int exp;
	bool CanDoExpTween;
    public int Exp
    {
        get
        {
            return exp;
        }
        set
        {
            // At the maximum level the slider is pinned full and the middle text shows a fixed
            // label; the value is still stored.
            if (level >= Singleton<LevelManager>.Instance.MaxLevel(SceneManager.GetActiveScene().buildIndex))
            {
                TextExpLeft.text = string.Empty;
                TextExpMid.text = "最大值";
                TextExpRight.text = string.Empty;
                SliderExp.value = SliderExp.maxValue;
                exp = value;
                PlayerPrefsManager.Exp = exp;
            }
            else
            {
                exp = value;
                // At most one level-up happens per assignment: with a threshold of 100, exp 90
                // plus 250 gives 340, leaving 240 at the next level even if that is above the new
                // threshold. The guard above keeps level below the maximum, so Level += 1 is
                // accepted.
                if (exp >= Singleton<LevelManager>.Instance.Exp(Level, SceneManager.GetActiveScene().buildIndex)){
                    exp -= Singleton<LevelManager>.Instance.Exp(Level, SceneManager.GetActiveScene().buildIndex);
                    Level += 1;
					if(Level == 3)
					{
						SingletonMono<PageClick>.Instance.ShowExclamationShop ();
					}

					Singleton<HUserProfileManager>.Instance.CommitUserProfile();
                }

                // Reaching the maximum through this level-up discards leftover experience.
                if (level >= Singleton<LevelManager>.Instance.MaxLevel(SceneManager.GetActiveScene().buildIndex))
                {
                    exp = 0;
                }

                PlayerPrefsManager.Exp = exp;
				// The first assignment sets the slider directly, so loading saved experience does
				// not animate; later assignments tween over 0.25 seconds.
				if( CanDoExpTween )
				{
					SliderExp.DOValue((float)exp / (float)Singleton<LevelManager>.Instance.Exp(Level, SceneManager.GetActiveScene().buildIndex), 0.25f);
				}
				else
				{
					SliderExp.value = (float)exp / (float)Singleton<LevelManager>.Instance.Exp(Level, SceneManager.GetActiveScene().buildIndex);
					CanDoExpTween = true;
				}

                TextExpLeft.text = exp.ToString();
                TextExpRight.text = Singleton<LevelManager>.Instance.Exp(Level, SceneManager.GetActiveScene().buildIndex).ToString();
            }
        }
    }

    [SerializeField] private Text TextMoney;
    float money;
    public float Money
    {
        get
        {
            return money;
        }
        set
        {
            money = value;
            // Money is clamped to the range 0 to 1e28 before it is displayed and saved.
            if (money > 1e28f)
            {
                money = 1e28f;
            }

            if (money < 0)
            {
                money = 0;
            }

            TextMoney.text = SystemTools.ToUnitString(money);
            PlayerPrefsManager.Money = money;
        }
    }

	[SerializeField] private Text TextMoneyEarn;
    [SerializeField] private Text _txtFloatingRewardTime;
	float moneyearn;
	public float MoneyEarn
	{
		get
		{
			return moneyearn;
		}
		set
		{
			moneyearn = value;
            PlayerPrefsManager.MoneyEarn = moneyearn;
		}
	}
	#endregion

    private void Start()
    {
        Singleton<HFloatingManager>.Instance.onFloatingDurationUpdated += Instance_onFloatingDurationUpdated;
        StartCoroutine(_UpdateTextMoneyEarnColor());
    }

    private void OnDestroy()
    {
        Singleton<HFloatingManager>.Instance.onFloatingDurationUpdated -= Instance_onFloatingDurationUpdated;
    }

    private void Instance_onFloatingDurationUpdated()
    {
        StartCoroutine(_UpdateTextMoneyEarnColor());
    }

    private IEnumerator _UpdateTextMoneyEarnColor()
    {
        // Zero or negative time left means no bonus. Otherwise the loop re-reads the manager once
        // a second and ends only when it reports a negative value, then restores the white text.
        var time = Mathf.Max(0, Singleton<HFloatingManager>.Instance.GetDurationCoinTimeLeft());
        if (time > 0) {
            TextMoneyEarn.color = Color.red;
            _txtFloatingRewardTime.enabled = true;
            while (time >= 0) {
                _txtFloatingRewardTime.text = HLocalizationManager.Localize("txt_money_per_second", SystemTools.TimeStringNoHour(Mathf.Max(0, time)));
                yield return new WaitForSeconds(1f);
                time = Singleton<HFloatingManager>.Instance.GetDurationCoinTimeLeft();
            }
            TextMoneyEarn.color = Color.white;
            _txtFloatingRewardTime.enabled = false;
        }
        else {
            _txtFloatingRewardTime.enabled = false;
        }
    }

    void Update()
    {
        CheckDoubleMoeny();
    }

    /// <summary>
    /// The shown rate multiplies base earnings: with the double-money timer above zero and a
    /// floating multiplier of 3, earnings of 10 show as 60 per second. It is recomputed every frame
    /// from Update.
    /// </summary>
    void CheckDoubleMoeny()
    {
        var multipleValue = 1;
        multipleValue *= PlayerPrefsManager.DoubleMoneyTime > 0 ? 2 : 1;
        multipleValue *= Singleton<HFloatingManager>.Instance.GetDurationCoinMultiply();
        TextMoneyEarn.text = SystemTools.ToUnitString(moneyearn * multipleValue) + "/秒";
    }

    [SerializeField] private GameObject LightSprayPrefab;
    [SerializeField] private RectTransform RectTransformExpIconStar;
    public void DoFlyExp(int addExp, Vector3 spawnPos)
    {
        // Until the Board tutorial is complete, experience is added immediately with no animation.
        if (Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board))
        {
            StartCoroutine(PlayFlyExp(spawnPos));
            StartCoroutine(PlayScaleExp(addExp));
        }
        else
        {
            Exp += addExp;
        }
    }

	public int GetGameMaxLevel()
	{
		return SingletonMono<AllCatSprite>.Instance.GetCatSpriteCount();
	}

    IEnumerator PlayFlyExp(Vector3 spawnPos)
    {
        GameObject cloneFly = Instantiate(LightSprayPrefab, spawnPos, Quaternion.identity);
        string placeID = string.Empty;
        // The effect's scale follows the camera size of the saved level's place: level 1 or below
        // uses "Default_1", level 5 uses "Level_5", and levels past the sprite count use the last
        // level's place.
        if (PlayerPrefsManager.Level <= 1)
        {
            placeID = "Default_1";
        }
		else if (PlayerPrefsManager.Level > 1 && PlayerPrefsManager.Level <= SingletonMono<GameInfo>.Instance.GetGameMaxLevel())
        {
            placeID = "Level_" + PlayerPrefsManager.Level.ToString();
        }
		else if (PlayerPrefsManager.Level > SingletonMono<GameInfo>.Instance.GetGameMaxLevel())
        {
			placeID = "Level_" + SingletonMono<GameInfo>.Instance.GetGameMaxLevel();
        }
        cloneFly.transform.localScale = Vector3.one * Singleton<PlaceManager>.Instance.CameraSize(placeID) / 10;
        cloneFly.transform.DOMove(RectTransformExpIconStar.position, 0.75f);
        string animName = Random.Range(0, 100) < 50 ? "MoveRighter" : "MoveLefter";
        cloneFly.GetComponent<Animator>().Play(animName);
        yield return new WaitForSeconds(1.0f);
        Destroy(cloneFly);
    }

    IEnumerator PlayScaleExp(int addExp)
    {
        // Experience is added 0.65 seconds in, shortly before the 0.75-second flight ends; then
        // the star icon pulses to 1.25 scale and settles back.
        yield return new WaitForSeconds(0.65f);
        Exp += addExp;
        RectTransformExpIconStar.DOScale(Vector3.one * 1.25f, 0.25f);
        yield return new WaitForSeconds(0.25f);
        RectTransformExpIconStar.DOScale(Vector3.one, 0.50f);
    }
}
