/*
 * Runs a five-step tutorial popup. Each ShowTutorialStepN sets Step, the text and the background,
 * parks unused pieces at x = 10000 and places the active click target and the animated hand.
 * Proportion, the screen's height-to-width ratio, picks one layout for ratios below 2 and another
 * for taller screens. Clicks on steps 1, 2, 3 and 5 spawn or open boxes, slide the popup out and
 * start WaitShow, which asks PopupManager for the next step after half a second. Box1 and Box2
 * link the steps, so Step2Click and Step3Click need the boxes made by the clicks before them.
 */
using Weldenex;

using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupTutorial : Popup
{
	public static PopupTutorial Instance
	{
		get
		{
			return instance;
		}
		set
		{
			instance = value;
		}
	}

	/// <summary>
	/// Set in Awake, so it holds whichever PopupTutorial woke most recently.
	/// </summary>
	private static PopupTutorial instance = null;

	[SerializeField]
	private GameObject BoxPrefab;
	[SerializeField]
	private RectTransform ImageBackStackRectTransform;
	[SerializeField]
	private RectTransform ImageTutorialBackRectTransform;
	[SerializeField]
	private Image ImageTutorialBack;
	[SerializeField]
	private Text TextInfo;
	[SerializeField]
	private GameObject ButtonNext;
	[SerializeField]
	private RectTransform ButtonNextRectTransform;
	[SerializeField]
	private GameObject ImageClickStep2;
	[SerializeField]
	private RectTransform ImageClickStep2RectTransform;
	[SerializeField]
	private GameObject ImageClickStep3;
	[SerializeField]
	private RectTransform ImageClickStep3RectTransform;
	[SerializeField]
	private GameObject ImageClickStep5;
	[SerializeField]
	private RectTransform ImageClickStep5RectTransform;
	[SerializeField]
	private GameObject BottomLeftGroup;
	[SerializeField]
	private GameObject BottomRightGroup;
	[SerializeField]
	private GameObject TopCenterGroup;
	[SerializeField]
	private GameObject ButtonUpgrade;
	[SerializeField]
	private GameObject ButtonSpawnBox;
	[SerializeField]
	private GameObject CenterGrayBack1;
	[SerializeField]
	private GameObject CenterGrayBack2;
	[SerializeField]
	private RectTransform ImageHandRectTransform;
	[SerializeField]
	private Animator ImageHandAnimator;
	[SerializeField]
	private RectTransform RectTransformRealHand;
	[SerializeField]
	private RectTransform RectTransformRealCLickBox;
	[SerializeField]
	private GameObject[] _others;
	[SerializeField]
	private Sprite[] SpriteTutorialBack = new Sprite[4];
	[SerializeField]
	private Sprite[] SpriteTutorialBackX = new Sprite[4];
	[SerializeField]
	private Text _txtInfoSmall;
	[SerializeField]
	private GameObject _conInfo;
	[SerializeField]
	private GameObject _conInfoSmall;

	/// <summary>
	/// Set first thing in each ShowTutorialStepN, so it names the step now on screen.
	/// </summary>
	public int Step;
	/// <summary>
	/// Assigned in Start. A Show method that runs before Start still sees 0 and takes the below-2
	/// layout.
	/// </summary>
	private float Proportion;
	/// <summary>
	/// Created in Step1Click and opened in Step2Click. Step2Click fails if step 1 was skipped.
	/// </summary>
	private Box Box1;
	/// <summary>
	/// Created in Step2Click and opened in Step3Click.
	/// </summary>
	private Box Box2;

	void Awake ()
	{
		instance = this;
	}

	void Start ()
	{
		// Each handler gets the clicked object and acts only if it is its own target. Step 4 has
		// no click target.
		AddClickEvent(ButtonNext, Step1Click);
		AddClickEvent(ImageClickStep2, Step2Click);
		AddClickEvent(ImageClickStep3, Step3Click);
		AddClickEvent(ImageClickStep5, Step5Click);
		// Rounded to two decimals, so 1920x1080 gives 1.78 (normal layout) and 2340x1080 gives
		// 2.17 (tall layout).
		Proportion = (float)System.Math.Round((float)Screen.height / (float)Screen.width, 2);
	}

	public void ShowTutorialStep1 ()
	{
		Step = 1;
		TextInfo.text = LocaliztionManager.Instance.LocaliztionText(1200018u);
		_conInfo.SetActive(true);
		_conInfoSmall.SetActive(false);
		ImageBackStackRectTransform.anchoredPosition = Vector2.zero;
        // An x of 10000 parks an element off screen without deactivating it. Every step uses this
        // to hide the pieces it doesn't need.
        ImageTutorialBackRectTransform.anchoredPosition = Vector2.right * 10000;
        // The Next button sits 575 units below the anchor, centred horizontally.
        ButtonNextRectTransform.anchoredPosition = Vector2.right * 0 + Vector2.up * -575;
		ImageClickStep2RectTransform.anchoredPosition = Vector2.right * 10000;
		ImageClickStep3RectTransform.anchoredPosition = Vector2.right * 10000;
		ImageClickStep5RectTransform.anchoredPosition = Vector2.right * 10000;
		ImageHandRectTransform.anchoredPosition = Vector2.right * 10000;
		BottomLeftGroup.SetActive(false);
		BottomRightGroup.SetActive(false);
		TopCenterGroup.SetActive(false);
		ButtonUpgrade.SetActive(false);
		ButtonSpawnBox.SetActive(false);
		CenterGrayBack1.SetActive(false);
		CenterGrayBack2.SetActive(false);
		// Spawning stays off and the HUD groups stay hidden until Step5Click turns them back on.
		SpawnBox.Instance.enabled = false;
		for (int i = 0; i < _others.Length; i++) {
			_others[i].SetActive(false);
		}
		MoveInScreen();
	}

	public void ShowTutorialStep2 ()
	{
		Step = 2;
		// WaitShow set this flag just before calling this method, and it is cleared here. Steps 1
		// and 5 leave it as it is.
		PlayerPrefsManager.IsRunTutorial = false;
		TextInfo.text = LocaliztionManager.Instance.LocaliztionText(1200019u);
		_txtInfoSmall.text = LocaliztionManager.Instance.LocaliztionText(1200019u);
		_conInfo.SetActive(false);
		_conInfoSmall.SetActive(true);
		ImageBackStackRectTransform.anchoredPosition = Vector2.right * 10000;
		ImageTutorialBackRectTransform.anchoredPosition = Vector2.zero;
		// Step N uses sprite index N-2 from the set that matches the ratio.
		ImageTutorialBack.sprite = Proportion < 2 ? SpriteTutorialBack[0] : SpriteTutorialBackX[0];
		ButtonNextRectTransform.anchoredPosition = Vector2.right * 10000;
		// The click area sits 125 above the anchor on normal screens and 100 below it on tall
		// ones. The hand below follows it at the same height, offset by 125 or 150 less.
		ImageClickStep2RectTransform.anchoredPosition = Proportion < 2 ? Vector2.right * 0 + Vector2.up * 125 : Vector2.right * 0 + Vector2.up * -100;
		ImageClickStep3RectTransform.anchoredPosition = Vector2.right * 10000;
		ImageClickStep5RectTransform.anchoredPosition = Vector2.right * 10000;
		ImageHandRectTransform.anchoredPosition = Proportion < 2 ? Vector2.right * 100 + Vector2.up * 0 : Vector2.right * 100 + Vector2.up * -250;
		MoveInScreen();
		ImageHandAnimator.Play("Beat");
	}

	public void ShowTutorialStep3 ()
	{
		Step = 3;
		PlayerPrefsManager.IsRunTutorial = false;
		TextInfo.text = LocaliztionManager.Instance.LocaliztionText(1200020u);
		_txtInfoSmall.text = LocaliztionManager.Instance.LocaliztionText(1200020u);
		_conInfo.SetActive(false);
		_conInfoSmall.SetActive(true);
		ImageBackStackRectTransform.anchoredPosition = Vector2.right * 10000;
		ImageTutorialBackRectTransform.anchoredPosition = Vector2.zero;
		ImageTutorialBack.sprite = Proportion < 2 ? SpriteTutorialBack[1] : SpriteTutorialBackX[1];
		ButtonNextRectTransform.anchoredPosition = Vector2.right * 10000;
		ImageClickStep2RectTransform.anchoredPosition = Vector2.right * 10000;
		// The step-3 target is 340 units right of the step-2 target. The hand keeps about 105
		// units to its right, at 445.
		ImageClickStep3RectTransform.anchoredPosition = Proportion < 2 ? Vector2.right * 340 + Vector2.up * 125 : Vector2.right * 340 + Vector2.up * -100;
		ImageClickStep5RectTransform.anchoredPosition = Vector2.right * 10000;
		ImageHandRectTransform.anchoredPosition = Proportion < 2 ? Vector2.right * 445 + Vector2.up * 0 : Vector2.right * 445 + Vector2.up * -250;
		MoveInScreen();
		ImageHandAnimator.Play("Beat");
	}

	public void ShowTutorialStep4 ()
	{
		Step = 4;
		PlayerPrefsManager.IsRunTutorial = false;
		TextInfo.text = LocaliztionManager.Instance.LocaliztionText(1200021u);
		_txtInfoSmall.text = LocaliztionManager.Instance.LocaliztionText(1200021u);
		_conInfo.SetActive(false);
		_conInfoSmall.SetActive(true);
		ImageBackStackRectTransform.anchoredPosition = Vector2.right * 10000;
		ImageTutorialBackRectTransform.anchoredPosition = Vector2.zero;
		ImageTutorialBack.sprite = Proportion < 2 ? SpriteTutorialBack[2] : SpriteTutorialBackX[2];
		ButtonNextRectTransform.anchoredPosition = Vector2.right * 10000;
		ImageClickStep2RectTransform.anchoredPosition = Vector2.right * 10000;
		ImageClickStep3RectTransform.anchoredPosition = Vector2.right * 10000;
		ImageClickStep5RectTransform.anchoredPosition = Vector2.right * 10000;
		ImageHandRectTransform.anchoredPosition = Proportion < 2 ? Vector2.right * 100 + Vector2.up * 0 : Vector2.right * 100 + Vector2.up * -250;
		MoveInScreen();
		// Step 4 uses the Move animation, while the other hand steps use Beat.
		ImageHandAnimator.Play("Move");
		// Only step 4 clears IsShow, which comes from Popup.
		IsShow = false;
	}

	public void ShowTutorialStep5 ()
	{
		Step = 5;
		TextInfo.text = LocaliztionManager.Instance.LocaliztionText(1200022u);
		_txtInfoSmall.text = LocaliztionManager.Instance.LocaliztionText(1200022u);
		_conInfo.SetActive(false);
		_conInfoSmall.SetActive(true);
		ImageBackStackRectTransform.anchoredPosition = Vector2.right * 10000;
        // A ratio of 1.8 up to but not including 2 shifts the back image 80 down, so 1.85 gives
        // -80. Any other ratio shifts it 80 up, so 1.78 gives +80.
        ImageTutorialBackRectTransform.anchoredPosition = (Proportion >= 1.8f && Proportion < 2) ? Vector2.down * 80 : Vector2.up * 80;
        ImageTutorialBack.sprite = Proportion < 2 ? SpriteTutorialBack[3] : SpriteTutorialBackX[3];
		ButtonNextRectTransform.anchoredPosition = Vector2.right * 10000;
		ImageClickStep2RectTransform.anchoredPosition = Vector2.right * 10000;
		ImageClickStep3RectTransform.anchoredPosition = Vector2.right * 10000;
		ImageClickStep5RectTransform.anchoredPosition = Proportion < 2 ? Vector2.right * 0 + Vector2.up * -670 : Vector2.right * 0 + Vector2.up * -940;
		// On tall screens a world-space position overrides the anchored offset above, at world x 0
		// and 10.1 above RectTransformRealCLickBox.
		if (Proportion >= 2) {
			ImageTutorialBackRectTransform.position = new Vector2(0, RectTransformRealCLickBox.position.y + 10.1f);
		}
		// The hand is put at the world position of RectTransformRealHand, not at an anchored
		// offset.
		ImageHandRectTransform.position = RectTransformRealHand.position;
		Weldenex.Debug.Log(RectTransformRealCLickBox.position);
		ButtonSpawnBox.SetActive(true);
		ImageHandAnimator.Play("Beat");
		// The spawn button and SpawnBox come back before the final click, so the step-5 target
		// sits over a working spawner.
		SpawnBox.Instance.enabled = true;
		MoveInScreen();
	}

	public void CloseTutorialStep4 ()
	{
		MoveOutScreen();
		// The event name adds the manager's route to "tutorial". Steps 1, 2, 3 and 5 report the
		// same way from their click handlers.
		TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "step_4", string.Empty, string.Empty);
	}

	void Step1Click (GameObject gameObjectClcik)
	{
		if (gameObjectClcik.Equals(ButtonNext)) {
			MusicManager.Instance.PlaySound(SoundName.Buttons);
			Box1 = Instantiate(BoxPrefab).GetComponent<Box>();
			// Reads CatStandList[4], so the list needs at least five entries. Step2Click reads [5]
			// and needs six.
			Box1.SetBoxData(0, 1, CatObjectGroup.Instance.CatStandList[4].BoxSit, CatObjectGroup.Instance.CatStandList[4].CatSit);
			MoveOutScreen();
			// The popup slides out now. WaitShow brings it back as step 2 after 0.5 seconds.
			StartCoroutine(WaitShow(2));
			TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "step_1", string.Empty, string.Empty);
		}
	}

	void Step2Click (GameObject gameObjectClcik)
	{
		if (gameObjectClcik.Equals(ImageClickStep2)) {
			MusicManager.Instance.PlaySound(SoundName.OpenBox);
			Box1.TutorialCommonDo();
			Box2 = Instantiate(BoxPrefab).GetComponent<Box>();
			Box2.SetBoxData(0, 1, CatObjectGroup.Instance.CatStandList[5].BoxSit, CatObjectGroup.Instance.CatStandList[5].CatSit);
			MoveOutScreen();
			StartCoroutine(WaitShow(3));
			TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "step_2", string.Empty, string.Empty);
		}
	}

	void Step3Click (GameObject gameObjectClcik)
	{
		if (gameObjectClcik.Equals(ImageClickStep3)) {
			MusicManager.Instance.PlaySound(SoundName.OpenBox);
			Box2.TutorialCommonDo();
			MoveOutScreen();
			StartCoroutine(WaitShow(4));
			TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "step_3", string.Empty, string.Empty);
		}
	}

	void Step5Click (GameObject gameObjectClcik)
	{
		if (gameObjectClcik.Equals(ImageClickStep5)) {
            MusicManager.Instance.PlaySound(SoundName.TapBox);
			// The step-5 tap adjusts SpawnBox's own timer directly.
			SpawnBox.Instance.SpawnTimer--;
			// The tutorial is marked complete, the manager is set to no step, and the group state
			// is saved before the HUD comes back.
			Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.Board);
			Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
			CatObjectGroup.Instance.SaveGroupState();
			MoveOutScreen();
			// Turns back on everything ShowTutorialStep1 hid, plus the _others list.
			BottomLeftGroup.SetActive(true);
			BottomRightGroup.SetActive(true);
			TopCenterGroup.SetActive(true);
			ButtonUpgrade.SetActive(true);
			ButtonSpawnBox.SetActive(true);
			CenterGrayBack1.SetActive(true);
			CenterGrayBack2.SetActive(true);
			SpawnBox.Instance.enabled = true;
			for (int i = 0; i < _others.Length; i++) {
				_others[i].SetActive(true);
			}
			// Turns automatic hand state on in PageClick once the tutorial ends.
			PageClick.Instance.SetHandStateAuto(true);
			TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "step_5", string.Empty, string.Empty);
		}
	}

	IEnumerator WaitShow (int step)
	{
		// The flag is raised before the delay, so it is already set while the popup is away. Steps
		// 2 to 4 clear it when they show.
		PlayerPrefsManager.IsRunTutorial = true;
		yield return new WaitForSeconds(0.5f);
		// PopupManager picks which ShowTutorialStepN runs from this step number.
		PopupManager.Instance.ShowPopupTutorial(step);
	}
}
