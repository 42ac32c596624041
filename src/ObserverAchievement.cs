/*
 * Achievement observers, each bound to a fixed achievement index and to one counter on
 * SubjectAchievement. Update runs CheckFinish on that counter and then sends the value to the
 * achievement popup slot with the same index. CheckFinish reads the stored claim states and
 * compares the value with four tier thresholds for the active scene. It marks each reached tier
 * that is still unmarked and shows the exclamation once per newly reached tier, then writes all
 * states back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class Observer
{
	protected SubjectAchievement SubjectAchievement;
	protected PopupAchievement PopupAchievement;

	public Observer(SubjectAchievement subjectAchievement, PopupAchievement popupAchievement)
	{
		SubjectAchievement = subjectAchievement;
		PopupAchievement = popupAchievement;
	}

	public abstract void Update();

	/// <summary>
	/// index is zero-based, while the thresholds are looked up with index + 1 and the active
	/// scene's build index. For index 0 with checkValue 12, Times1 10 and Times2 50, Get1 goes from
	/// 0 to 1 and one exclamation shows, while Get2 stays 0. Tiers already nonzero are skipped, so
	/// repeated calls do not show the exclamation again.
	/// </summary>
	protected void CheckFinish(int index, int checkValue)
	{
		var allGetStates = PlayerPrefsManager.AchievementGetState;

        if (checkValue >= Singleton<AchievementManager>.Instance.Times1(index + 1, SceneManager.GetActiveScene().buildIndex) && allGetStates[index].Get1 == 0)
        {
            allGetStates[index].Get1 = 1;
            SingletonMono<PageClick>.Instance.ShowExclamationAchievement();
        }
        if (checkValue >= Singleton<AchievementManager>.Instance.Times2(index + 1, SceneManager.GetActiveScene().buildIndex) && allGetStates[index].Get2 == 0)
        {
            allGetStates[index].Get2 = 1;
            SingletonMono<PageClick>.Instance.ShowExclamationAchievement();
        }
        if (checkValue >= Singleton<AchievementManager>.Instance.Times3(index + 1, SceneManager.GetActiveScene().buildIndex) && allGetStates[index].Get3 == 0)
        {
            allGetStates[index].Get3 = 1;
            SingletonMono<PageClick>.Instance.ShowExclamationAchievement();
        }
        if (checkValue >= Singleton<AchievementManager>.Instance.Times4(index + 1, SceneManager.GetActiveScene().buildIndex) && allGetStates[index].Get4 == 0)
        {
            allGetStates[index].Get4 = 1;
            SingletonMono<PageClick>.Instance.ShowExclamationAchievement();
        }

		// The whole state array is assigned back even when no tier changed.
		PlayerPrefsManager.AchievementGetState = allGetStates;
	}
}

public class ObserverTapBox : Observer
{
	public ObserverTapBox(SubjectAchievement subjectAchievement, PopupAchievement popupAchievement)
		: base(subjectAchievement, popupAchievement)
	{ }

	/// <summary>
	/// The index used here must match both the state array slot and the popup element. TapBox uses
	/// 0, and the later subclasses use 1 to 5 in order.
	/// </summary>
	public override void Update()
	{
		CheckFinish(0, SubjectAchievement.TapBox);
		PopupAchievement.SetElementData(0, SubjectAchievement.TapBox);
	}
}

public class ObserverReachLevel : Observer
{
	public ObserverReachLevel(SubjectAchievement subjectAchievement, PopupAchievement popupAchievement)
		: base(subjectAchievement, popupAchievement)
	{ }

	public override void Update()
	{
		CheckFinish(1, SubjectAchievement.ReachLevel);
		PopupAchievement.SetElementData(1, SubjectAchievement.ReachLevel);
	}
}

public class ObserverBuyCatTimes : Observer
{
	public ObserverBuyCatTimes(SubjectAchievement subjectAchievement, PopupAchievement popupAchievement)
		: base(subjectAchievement, popupAchievement)
	{ }

	public override void Update()
	{
		CheckFinish(2, SubjectAchievement.BuyCatsTimes);
		PopupAchievement.SetElementData(2, SubjectAchievement.BuyCatsTimes);
	}
}

public class ObserverOpenBoxes : Observer
{
	public ObserverOpenBoxes(SubjectAchievement subjectAchievement, PopupAchievement popupAchievement)
		: base(subjectAchievement, popupAchievement)
	{ }

	public override void Update()
	{
		CheckFinish(3, SubjectAchievement.OpenBoxes);
		PopupAchievement.SetElementData(3, SubjectAchievement.OpenBoxes);
	}
}

public class ObserverFuseTimes : Observer
{
	public ObserverFuseTimes(SubjectAchievement subjectAchievement, PopupAchievement popupAchievement)
		: base(subjectAchievement, popupAchievement)
	{ }

	public override void Update()
	{
		CheckFinish(4, SubjectAchievement.FuseTimes);
		PopupAchievement.SetElementData(4, SubjectAchievement.FuseTimes);
	}
}

public class ObserverReachCatLevel : Observer
{
	public ObserverReachCatLevel(SubjectAchievement subjectAchievement, PopupAchievement popupAchievement)
		: base(subjectAchievement, popupAchievement)
	{ }

	public override void Update()
	{
		CheckFinish(5, SubjectAchievement.ReachCatLevel);
		PopupAchievement.SetElementData(5, SubjectAchievement.ReachCatLevel);
	}
}
