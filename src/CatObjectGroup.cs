/*
 * Builds and maintains the board of cat stands. On start it clamps the saved level, spawns six
 * default stands plus one stand per unlocked level, restores each stand's saved cat or box, and
 * spawns extra boxes for time spent away. CatStandList holds the stands in creation order, and
 * that order is also the index into the saved StandState list, so spawning, saving and restoring
 * must all keep it. Gameplay callers use the group to highlight merge targets, save state, total
 * earnings, detect a full board with no merges, remove low cats and run auto-combine passes one
 * frame at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CatObjectGroup : SingletonMono<CatObjectGroup>
{
	/// <summary>
	/// Pairs a background type with the board sprite that is used while that background is current.
	/// </summary>
	[Serializable]
	public class ThemeGroup
	{
		public HBGManager.Type type;

		public Sprite sprite;
	}

	[SerializeField]
	private ThemeGroup[] _themeGroups;

	[SerializeField]
	private Transform ThisTransform;

	[SerializeField]
	private GameObject CatPrefab;

	[SerializeField]
	private GameObject BoxPrefab;

	[SerializeField]
	private Camera MainCamera;

	[SerializeField]
	private Transform BoardTransform;

	[SerializeField]
	private SpriteRenderer BoardSpriteRenderer;

	[SerializeField]
	private SpriteRenderer _sprBackground1;

	[SerializeField]
	private SpriteRenderer _sprBackground2;

	[SerializeField]
	private GameObject[] CatStandPrefab = new GameObject[9];

	/// <summary>
	/// Stands in spawn order; stand i matches entry i of PlayerPrefsManager.StandState.
	/// </summary>
	public List<CatStand> CatStandList = new List<CatStand>();

	/// <summary>
	/// Level whose stand was added last; AddNewCatStand compares against it to ignore repeated
	/// calls.
	/// </summary>
	private int NowLevel;

	/// <summary>
	/// Number of boxes still to hand out to empty stands during restore; RecoverState counts it
	/// down.
	/// </summary>
	private int SpawnBoxTime;

	/// <summary>
	/// Kept so that a running board-width tween can be killed before a new one starts.
	/// </summary>
	private Tweener BoardSizeTweener;

	private void Awake()
	{
		SingletonMono<CatObjectGroup>.Instance = this;
	}

	private void Start()
	{
		if (ThisTransform == null)
		{
			ThisTransform = base.transform;
		}
		// Stands must exist before the no-move check and the theme update, because both walk
		// CatStandList.
		RecoverCatStand();
		SingletonMono<CatObjectGroup>.Instance.CheckNoMoreMove();
		// Both subscriptions are removed again in OnDestroy.
		Singleton<HBGManager>.Instance.onStateUpdated += Instance_onStateUpdated;
		Singleton<OrnamentManager>.Instance.onOrnametUpdated += Instance_onOrnametUpdated;
		_UpdateBackground();
	}

	private void OnDestroy()
	{
		Singleton<HBGManager>.Instance.onStateUpdated -= Instance_onStateUpdated;
		Singleton<OrnamentManager>.Instance.onOrnametUpdated -= Instance_onOrnametUpdated;
	}

	private void Instance_onOrnametUpdated()
	{
		SingletonMono<CatObjectGroup>.Instance.CheckEarn();
	}

	private void Instance_onStateUpdated()
	{
		_UpdateBackground();
	}

	private void _UpdateBackground()
	{
		// The background sprites are shown only for background 0; any other background hides both.
		if (Singleton<HBGManager>.Instance.GetCurrentBackground() == 0)
		{
			_sprBackground1.enabled = true;
			_sprBackground2.enabled = true;
		}
		else
		{
			_sprBackground1.enabled = false;
			_sprBackground2.enabled = false;
		}
		for (int i = 0; i < CatStandList.Count; i++)
		{
			CatStandList[i].UpdateTheme();
		}
		// Falls back to the first theme group. When several groups share the current type, the
		// last one wins.
		int themeIndex = 0;
		if (_themeGroups != null && _themeGroups.Length > 0)
		{
			int currentBackground = Singleton<HBGManager>.Instance.GetCurrentBackground();
			for (int j = 0; j < _themeGroups.Length; j++)
			{
				if (currentBackground == (int)_themeGroups[j].type)
				{
					themeIndex = j;
				}
			}
		}
		BoardSpriteRenderer.sprite = _themeGroups[themeIndex].sprite;
	}

	private void RecoverCatStand()
	{
		// Clamps the saved level to at least 1 and the working level to at most the game's max
		// level, e.g. saved 0 becomes 1, and saved 12 with max 10 becomes 10.
		if (PlayerPrefsManager.Level < 1)
		{
			PlayerPrefsManager.Level = 1;
		}
		NowLevel = PlayerPrefsManager.Level;
		if (NowLevel > SingletonMono<GameInfo>.Instance.GetGameMaxLevel())
		{
			NowLevel = SingletonMono<GameInfo>.Instance.GetGameMaxLevel();
		}
		SpawnCatStand();
		// Level 1 uses the layout of the last default stand and higher levels use that level's
		// layout. The board is shifted by the negated x of the move target and resized in width
		// only, keeping its current height.
		if (NowLevel > 1)
		{
			MainCamera.orthographicSize = Singleton<PlaceManager>.Instance.CameraSize("Level_" + NowLevel);
			ThisTransform.position = Singleton<PlaceManager>.Instance.MoveTarget("Level_" + NowLevel);
			BoardTransform.localPosition = Vector2.right * Singleton<PlaceManager>.Instance.MoveTarget("Level_" + NowLevel).x * -1f;
			BoardSpriteRenderer.size = Vector2.right * Singleton<PlaceManager>.Instance.BoardWidth("Level_" + NowLevel) + Vector2.up * BoardSpriteRenderer.size.y;
		}
		else
		{
			MainCamera.orthographicSize = Singleton<PlaceManager>.Instance.CameraSize("Default_1");
			ThisTransform.position = Singleton<PlaceManager>.Instance.MoveTarget("Default_1");
			BoardTransform.localPosition = Vector2.right * Singleton<PlaceManager>.Instance.MoveTarget("Default_1").x * -1f;
			BoardSpriteRenderer.size = Vector2.right * Singleton<PlaceManager>.Instance.BoardWidth("Default_1") + Vector2.up * BoardSpriteRenderer.size.y;
		}
	}

	private void SpawnCatStand()
	{
		// One box per full ten seconds between the last leave time and now, e.g. 95 seconds away
		// gives 9. Before the Board tutorial is complete, no boxes are given.
		SpawnBoxTime = (int)(new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PlayerPrefsManager.LeaveTime.Ticks).TotalSeconds / 10.0);
		if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board))
		{
			SpawnBoxTime = 0;
		}
		// The six default stands fill save slots 0 to 5, and each Level_j stand follows at slot 6
		// + j - 2, so Level_2 is slot 6. A level above the game max stops the loop.
		for (int i = 1; i <= 6; i++)
		{
			CloneCatStandPrefab("Default_" + i);
			RecoverState(i - 1);
		}
		for (int j = 2; j <= PlayerPrefsManager.Level; j++)
		{
			if (j <= SingletonMono<GameInfo>.Instance.GetGameMaxLevel())
			{
				CloneCatStandPrefab("Level_" + j);
				RecoverState(6 + j - 2);
				continue;
			}
			break;
		}
		// Saves the restored layout at once, including any boxes just spawned, then starts
		// auto-combine.
		SaveGroupState();
		SingletonMono<CatObjectGroup>.Instance.CheckAutoCombine();
	}

	private void CloneCatStandPrefab(string id)
	{
		// The prefab variant comes from PlaceManager's type for the id, and the local position
		// comes from its layout.
		GameObject standObject = UnityEngine.Object.Instantiate(CatStandPrefab[Singleton<PlaceManager>.Instance.Type(id)]);
		standObject.name = "CatStand_" + id;
		standObject.transform.SetParent(ThisTransform, false);
		standObject.transform.localPosition = Singleton<PlaceManager>.Instance.SetPosition(id);
		CatStand catStand = standObject.GetComponent<CatStand>();
		catStand.SetToyObjectAcvie(id);
		CatStandList.Add(catStand);
	}

	private void RecoverState(int index)
	{
		// Slots with no saved entry, such as a newly unlocked stand, stay empty.
		if (index >= PlayerPrefsManager.StandState.Count)
		{
			return;
		}
		if (PlayerPrefsManager.StandState.Count > 0)
		{
			// A saved box type 5, or an empty slot while away-time boxes remain, becomes a new
			// box. With max level 5 or more there is a 7 in 100 chance of box type 1 at a level
			// from MinLevel+1 to MinLevel+4, because the integer Random.Range excludes its upper
			// bound; otherwise the box is type 0 at MinLevel.
			if (PlayerPrefsManager.StandState[index].BoxType == 5 || (PlayerPrefsManager.StandState[index].State == 0 && SpawnBoxTime > 0))
			{
				int boxType = 0;
				int spawnLevel = PlayerPrefsManager.MinLevel;
				if (PlayerPrefsManager.MaxLevel >= 5 && UnityEngine.Random.Range(0, 100) < 7)
				{
					boxType = 1;
					spawnLevel = UnityEngine.Random.Range(PlayerPrefsManager.MinLevel + 1, PlayerPrefsManager.MinLevel + 5);
				}
				GameObject boxObject = UnityEngine.Object.Instantiate(BoxPrefab);
				boxObject.GetComponent<Box>().SetBoxData(boxType, spawnLevel, CatStandList[index].BoxSit, CatStandList[index].CatSit);
				SpawnBoxTime--;
			}
			else if (PlayerPrefsManager.StandState[index].State == 1)
			{
				// State 1 restores the saved box and state 2 the saved cat. Both use the last
				// stand in the list, which is the stand at index only because RecoverState runs
				// right after CloneCatStandPrefab.
				GameObject boxObject = UnityEngine.Object.Instantiate(BoxPrefab);
				boxObject.GetComponent<Box>().SetBoxData(PlayerPrefsManager.StandState[index].BoxType, PlayerPrefsManager.StandState[index].Level, CatStandList[CatStandList.Count - 1].BoxSit, CatStandList[CatStandList.Count - 1].CatSit);
			}
			else if (PlayerPrefsManager.StandState[index].State == 2)
			{
				GameObject catObject = UnityEngine.Object.Instantiate(CatPrefab);
				catObject.GetComponent<Cat>().SetCatData(PlayerPrefsManager.StandState[index].Level, CatStandList[CatStandList.Count - 1].CatSit, CatStandList[CatStandList.Count - 1].BoxSit);
			}
		}
	}

	public void AddNewCatStand(int level)
	{
		// Repeat calls for the current level do nothing, so the popup, task progress and event
		// fire once per level.
		if (NowLevel == level)
		{
			return;
		}
		NowLevel = level;
		CloneCatStandPrefab("Level_" + level);
		// The camera, position, board offset and board width tweens each start only when the
		// current value differs from the level's target, and each runs over one second.
		if (MainCamera.orthographicSize != Singleton<PlaceManager>.Instance.CameraSize("Level_" + level))
		{
			MainCamera.DOOrthoSize(Singleton<PlaceManager>.Instance.CameraSize("Level_" + level), 1f);
		}
		if (ThisTransform.position != Singleton<PlaceManager>.Instance.MoveTarget("Level_" + level))
		{
			ThisTransform.DOMove(Singleton<PlaceManager>.Instance.MoveTarget("Level_" + level), 1f);
		}
		if (BoardTransform.localPosition != Vector3.right * Singleton<PlaceManager>.Instance.MoveTarget("Level_" + level).x * -1f)
		{
			BoardTransform.DOLocalMove(Vector3.right * Singleton<PlaceManager>.Instance.MoveTarget("Level_" + level).x * -1f, 1f);
		}
		if (BoardSpriteRenderer.size != (Vector2.right * Singleton<PlaceManager>.Instance.BoardWidth("Level_" + level) + Vector2.up * BoardSpriteRenderer.size.y))
		{
			// Killing an active size tween stops two tweens from writing the board size at the
			// same time.
			if (BoardSizeTweener != null && BoardSizeTweener.IsPlaying())
			{
				BoardSizeTweener.Kill();
			}
			BoardSizeTweener = DOTween.To(() => BoardSpriteRenderer.size, delegate(Vector2 x)
			{
				BoardSpriteRenderer.size = x;
			}, Vector2.right * Singleton<PlaceManager>.Instance.BoardWidth("Level_" + level) + Vector2.up * BoardSpriteRenderer.size.y, 1f);
		}
		SingletonMono<PopupManager>.Instance.ShowPopupNewLand();
		Singleton<HDailyTaskManager>.Instance.IncProgress(HDailyTaskManager.Type.UnlockBoard, 0);
		TrackUtil.CustomEvent("level_up", PlayerPrefsManager.Level.ToString(), string.Empty, string.Empty);
	}

	public void ShowMask(int level, Cat dragCat)
	{
		Cat cat = null;
		for (int i = 0; i < CatStandList.Count; i++)
		{
			// A stand is highlighted when its seated cat has the dragged cat's level. The dragged
			// cat itself is skipped, so its own stand stays unmasked.
			if (CatStandList[i].CatSit.childCount > 0)
			{
				cat = CatStandList[i].CatSit.GetChild(0).GetComponent<Cat>();
				if (cat != null && cat.Level == level && dragCat != cat)
				{
					CatStandList[i].ShowMask(true);
				}
			}
		}
	}

	public void HideMask()
	{
		for (int i = 0; i < CatStandList.Count; i++)
		{
			CatStandList[i].ShowMask(false);
		}
	}

	public void SaveGroupState()
	{
		// Nothing is saved until the Board tutorial is complete, so the saved layout is left
		// untouched during it.
		if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board))
		{
			return;
		}
		Cat cat = null;
		Box box = null;
		List<PlayerPrefsManager.StandStateStruct> standStates = new List<PlayerPrefsManager.StandStateStruct>();
		for (int i = 0; i < CatStandList.Count; i++)
		{
			// Each stand maps to one entry: state 2 with the cat level, state 1 with box type and
			// spawn level, or the default entry for an empty stand. A cat takes precedence over a
			// box on the same stand.
			if (CatStandList[i].CatSit.childCount > 0)
			{
				cat = CatStandList[i].CatSit.GetChild(0).GetComponent<Cat>();
				if (cat != null)
				{
					standStates.Add(new PlayerPrefsManager.StandStateStruct(2, 0, cat.Level));
				}
			}
			else if (CatStandList[i].BoxSit.childCount > 0)
			{
				box = CatStandList[i].BoxSit.GetChild(0).GetComponent<Box>();
				if (box != null)
				{
					standStates.Add(new PlayerPrefsManager.StandStateStruct(1, box.BoxType, box.SpawnLevel));
				}
			}
			else if (CatStandList[i].CatSit.childCount == 0 && CatStandList[i].BoxSit.childCount == 0)
			{
				standStates.Add(default(PlayerPrefsManager.StandStateStruct));
			}
		}
		// The whole list is replaced, so its order follows CatStandList.
		PlayerPrefsManager.StandState = standStates;
	}

	public void CheckEarn()
	{
		Cat cat = null;
		float moneyEarn = 0f;
		// Sums per-cat earnings for the active scene's build index and overwrites
		// GameInfo.MoneyEarn rather than adding to it.
		for (int i = 0; i < CatStandList.Count; i++)
		{
			if (CatStandList[i].CatSit.childCount > 0)
			{
				cat = CatStandList[i].CatSit.GetChild(0).GetComponent<Cat>();
				if (cat != null)
				{
					moneyEarn += Singleton<CatManager>.Instance.Earn(cat.Level, SceneManager.GetActiveScene().buildIndex);
				}
			}
		}
		SingletonMono<GameInfo>.Instance.MoneyEarn = moneyEarn;
	}

	public void CheckNoMoreMove()
	{
		Cat cat = null;
		Cat otherCat = null;
		// Returns as soon as any stand is empty or two cats share a level, so only a full board of
		// cats with all-distinct levels reaches the popup. Sits holding a child without a Cat are
		// skipped.
		for (int i = 0; i < CatStandList.Count; i++)
		{
			if (CatStandList[i].CatSit.childCount > 0)
			{
				cat = CatStandList[i].CatSit.GetChild(0).GetComponent<Cat>();
				if (cat == null)
				{
					continue;
				}
				for (int j = i + 1; j < CatStandList.Count; j++)
				{
					if (CatStandList[j].CatSit.childCount > 0)
					{
						otherCat = CatStandList[j].CatSit.GetChild(0).GetComponent<Cat>();
						if (otherCat != null && cat.Level == otherCat.Level)
						{
							return;
						}
					}
					else
					{
						return;
					}
				}
			}
			else
			{
				return;
			}
		}
		SingletonMono<PopupManager>.Instance.ShowPopupNoMoreMove();
	}

	public void RemoveLowest5Building()
	{
		Cat cat = null;
		List<Cat> cats = new List<Cat>();
		// Collection stops without destroying anything if a seated child has no Cat component.
		for (int i = 0; i < CatStandList.Count; i++)
		{
			if (CatStandList[i].CatSit.childCount > 0)
			{
				cat = CatStandList[i].CatSit.GetChild(0).GetComponent<Cat>();
				if (cat != null)
				{
					cats.Add(cat);
					continue;
				}
				return;
			}
		}
		// Pairwise swaps sort the list by ascending level, e.g. levels 4,2,3 become 2,3,4, so the
		// first five entries are the lowest.
		for (int j = 0; j < cats.Count; j++)
		{
			for (int k = j + 1; k < cats.Count; k++)
			{
				if (cats[j].Level > cats[k].Level)
				{
					cats = SwapCat(cats, j, k);
				}
			}
		}
		UnityEngine.Object.Destroy(cats[0].gameObject);
		UnityEngine.Object.Destroy(cats[1].gameObject);
		UnityEngine.Object.Destroy(cats[2].gameObject);
		UnityEngine.Object.Destroy(cats[3].gameObject);
		UnityEngine.Object.Destroy(cats[4].gameObject);
		// Destroy takes effect at the end of the frame, so saving waits one frame for the
		// destroyed cats to leave their sits.
		StartCoroutine(WaitSave());
	}

	private List<Cat> SwapCat(List<Cat> catList, int a, int b)
	{
		Cat value = catList[a];
		catList[a] = catList[b];
		catList[b] = value;
		return catList;
	}

	private IEnumerator WaitSave()
	{
		yield return null;
		SaveGroupState();
	}

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
		}
	}

	public void CheckAutoCombine()
	{
		StartCoroutine(_ToCheckAutoCombine());
	}

	/// <summary>
	/// Runs one combine pass per frame until a pass reports nothing left, so each pass's destroys
	/// finish before the next scan. Earnings are then recomputed.
	/// </summary>
	private IEnumerator _ToCheckAutoCombine()
	{
		bool isContinue = true;
		while (isContinue)
		{
			yield return null;
			isContinue = _CheckAutoCombine();
		}
		yield return null;
		SingletonMono<CatObjectGroup>.Instance.CheckEarn();
	}

	private bool _CheckAutoCombine()
	{
		// No pass runs while AutoCombineTime is zero or less.
		if (SingletonMono<GameSystem>.Instance.AutoCombineTime <= 0)
		{
			return false;
		}
		int gameMaxLevel = SingletonMono<GameInfo>.Instance.GetGameMaxLevel();
		Cat cat = null;
		List<Cat> cats = new List<Cat>();
		// Only cats below the game max level whose IsCondoEnable returns true take part.
		for (int i = 0; i < CatStandList.Count; i++)
		{
			cat = CatStandList[i].GetComponentInChildren<Cat>();
			if (cat != null && cat.Level < gameMaxLevel && cat.IsCondoEnable())
			{
				cats.Add(cat);
			}
		}
		List<Cat> firstOfLevel = new List<Cat>();
		for (int j = 0; j < cats.Count; j++)
		{
			if (!firstOfLevel.Exists((Cat it) => it.Level == cats[j].Level))
			{
				firstOfLevel.Add(cats[j]);
			}
		}
		// Equal counts mean every level appears once, so there is nothing to combine and the loop
		// ends.
		if (firstOfLevel.Count == cats.Count)
		{
			return false;
		}
		List<Cat> secondOfLevel = new List<Cat>();
		// Pairs the first and second cat of each level in stand order. With levels 3,5,3,3, the
		// cats at stands 0 and 2 pair, and the third level-3 cat waits for the next pass.
		for (int k = 0; k < cats.Count; k++)
		{
			if (!firstOfLevel.Exists((Cat it) => it == cats[k]) && !secondOfLevel.Exists((Cat it) => it.Level == cats[k].Level))
			{
				secondOfLevel.Add(cats[k]);
			}
		}
		for (int num = secondOfLevel.Count - 1; num >= 0; num--)
		{
			Cat destOne = secondOfLevel[num];
			Cat keptCat = firstOfLevel.Find((Cat it) => it.Level == secondOfLevel[num].Level);
			if (keptCat != null)
			{
				// The second cat is destroyed and the first cat runs CatCondo; the pass returns
				// true so the coroutine scans again.
				UnityEngine.Object.Destroy(destOne.gameObject);
				keptCat.CatCondo();
			}
		}
		return true;
	}
}
