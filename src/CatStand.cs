/*
 * Draws one stand on the board in the style of the current background and shows which toys it
 * carries. Each ThemeGroup wraps one container object per background type. Only the container
 * matching HBGManager's current background is active, or the Normal one as a fallback. The stand's
 * id, set by CatObjectGroup when cloning, is kept so that every theme change can reapply the toy
 * visibility from PlaceManager for that id. CatSit and BoxSit are the parents under which cats and
 * boxes are seated.
 */
using System;
using UnityEngine;

public class CatStand : MonoBehaviour
{
	/// <summary>
	/// Child renderers and toys of one theme container, found by name on the first access to any
	/// property and cached from then on.
	/// </summary>
	[Serializable]
	public class ThemeGroup
	{
		public HBGManager.Type type;

		public GameObject container;

		private SpriteRenderer _StandSprite;

		private SpriteRenderer _MaskSprite;

		private SpriteRenderer _StandFrontSprite;

		private GameObject _Mask;

		private GameObject _BallBlue;

		private GameObject _BallYellow;

		private GameObject _Bell;

		private GameObject _StairL;

		private GameObject _StairR;

		private GameObject _WoolGreen;

		private GameObject _WoolPurple;

		/// <summary>
		/// Set before the lookups run, so each container is searched only once; children missing at
		/// that time stay null for good.
		/// </summary>
		private bool _isInited;

		public SpriteRenderer StandSprite
		{
			get
			{
				_InitReference();
				return _StandSprite;
			}
		}

		public SpriteRenderer MaskSprite
		{
			get
			{
				_InitReference();
				return _MaskSprite;
			}
		}

		public SpriteRenderer StandFrontSprite
		{
			get
			{
				_InitReference();
				return _StandFrontSprite;
			}
		}

		public GameObject Mask
		{
			get
			{
				_InitReference();
				return _Mask;
			}
		}

		public GameObject BallBlue
		{
			get
			{
				_InitReference();
				return _BallBlue;
			}
		}

		public GameObject BallYellow
		{
			get
			{
				_InitReference();
				return _BallYellow;
			}
		}

		public GameObject Bell
		{
			get
			{
				_InitReference();
				return _Bell;
			}
		}

		public GameObject StairL
		{
			get
			{
				_InitReference();
				return _StairL;
			}
		}

		public GameObject StairR
		{
			get
			{
				_InitReference();
				return _StairR;
			}
		}

		public GameObject WoolGreen
		{
			get
			{
				_InitReference();
				return _WoolGreen;
			}
		}

		public GameObject WoolPurple
		{
			get
			{
				_InitReference();
				return _WoolPurple;
			}
		}

		private void _InitReference()
		{
			if (_isInited)
			{
				return;
			}
			_isInited = true;
			Transform containerTransform = container.transform;
			Transform child = containerTransform.transform.Find("StandSprite");
			if (child != null)
			{
				_StandSprite = child.GetComponent<SpriteRenderer>();
			}
			// The child named Mask supplies both the mask renderer and the mask object that
			// ShowMask toggles.
			child = containerTransform.transform.Find("Mask");
			if (child != null)
			{
				_MaskSprite = child.GetComponent<SpriteRenderer>();
			}
			if (child != null)
			{
				_Mask = child.gameObject;
			}
			child = containerTransform.transform.Find("StandFrontSprite");
			if (child != null)
			{
				_StandFrontSprite = child.GetComponent<SpriteRenderer>();
			}
			child = containerTransform.transform.Find("BallBlue");
			if (child != null)
			{
				_BallBlue = child.gameObject;
			}
			child = containerTransform.transform.Find("BallYellow");
			if (child != null)
			{
				_BallYellow = child.gameObject;
			}
			child = containerTransform.transform.Find("Bell");
			if (child != null)
			{
				_Bell = child.gameObject;
			}
			child = containerTransform.transform.Find("StairL");
			if (child != null)
			{
				_StairL = child.gameObject;
			}
			child = containerTransform.transform.Find("StairR");
			if (child != null)
			{
				_StairR = child.gameObject;
			}
			child = containerTransform.transform.Find("WoolGreen");
			if (child != null)
			{
				_WoolGreen = child.gameObject;
			}
			child = containerTransform.transform.Find("WoolPurple");
			if (child != null)
			{
				_WoolPurple = child.gameObject;
			}
		}
	}

	[SerializeField]
	private ThemeGroup[] _themeGroups;

	[SerializeField]
	private Transform CatStandTransform;

	[SerializeField]
	private SpriteRenderer StandSprite;

	[SerializeField]
	private SpriteRenderer MaskSprite;

	[SerializeField]
	private SpriteRenderer StandFrontSprite;

	[SerializeField]
	private GameObject Mask;

	[SerializeField]
	private GameObject BallBlue;

	[SerializeField]
	private GameObject BallYellow;

	[SerializeField]
	private GameObject Bell;

	[SerializeField]
	private GameObject StairL;

	[SerializeField]
	private GameObject StairR;

	[SerializeField]
	private GameObject WoolGreen;

	[SerializeField]
	private GameObject WoolPurple;

	public Transform CatSit;

	public Transform BoxSit;

	/// <summary>
	/// Last id passed to SetToyObjectAcvie, reused by UpdateTheme; toys are not touched while it is
	/// null or empty.
	/// </summary>
	private string _id;

	private void Start()
	{
		if (CatStandTransform == null)
		{
			CatStandTransform = base.transform;
		}
		// Sorting order follows the stand's local y times 100, e.g. y 1.234 gives 123. The mask
		// gets one more, so it draws over the stand in every theme.
		for (int i = 0; i < _themeGroups.Length; i++)
		{
			if (_themeGroups[i].StandSprite != null)
			{
				_themeGroups[i].StandSprite.sortingOrder = Mathf.RoundToInt(CatStandTransform.localPosition.y * 100f);
			}
			if (_themeGroups[i].MaskSprite != null)
			{
				_themeGroups[i].MaskSprite.sortingOrder = Mathf.RoundToInt(CatStandTransform.localPosition.y * 100f) + 1;
			}
			if (_themeGroups[i].StandFrontSprite != null)
			{
				_themeGroups[i].StandFrontSprite.sortingOrder = Mathf.RoundToInt(CatStandTransform.localPosition.y * 100f);
			}
		}
		// Applies the current theme once the sorting orders are set.
		UpdateTheme();
	}

	public void UpdateTheme()
	{
		if (_themeGroups != null && _themeGroups.Length > 0)
		{
			// Activates only the container of the current group and hides every other theme's
			// container. Toys are then reapplied because the newly active container has its own
			// copies.
			ThemeGroup currentThemeGroup = _GetGroup();
			for (int i = 0; i < _themeGroups.Length; i++)
			{
				_themeGroups[i].container.SetActive(_themeGroups[i].container == currentThemeGroup.container);
			}
			SetToyObjectAcvie(_id);
		}
	}

	private ThemeGroup _GetGroup()
	{
		// Looks up the group whose type equals the current background number, and falls back to
		// the Normal group when none matches.
		int typeIndex = Singleton<HBGManager>.Instance.GetCurrentBackground();
		ThemeGroup themeGroup = Array.Find(_themeGroups, (ThemeGroup it) => (int)it.type == typeIndex);
		if (themeGroup != null)
		{
			return themeGroup;
		}
		return Array.Find(_themeGroups, (ThemeGroup it) => it.type == HBGManager.Type.Normal);
	}

	public void ShowMask(bool show)
	{
		ThemeGroup currentThemeGroup = _GetGroup();
		// Only the current theme's mask is toggled; masks in hidden containers keep their state.
		currentThemeGroup.Mask.SetActive(show);
	}

	public void SetToyObjectAcvie(string id)
	{
		_id = id;
		// The id is stored even when empty, so a later UpdateTheme uses the same value.
		if (string.IsNullOrEmpty(id))
		{
			return;
		}
		ThemeGroup currentThemeGroup = _GetGroup();
		// Each toy that exists in the current theme is shown or hidden by PlaceManager's rule for
		// this id; toys the theme lacks are skipped.
		if (currentThemeGroup.BallBlue != null)
		{
			currentThemeGroup.BallBlue.SetActive(Singleton<PlaceManager>.Instance.ActiveBallBlue(id));
		}
		if (currentThemeGroup.BallYellow != null)
		{
			currentThemeGroup.BallYellow.SetActive(Singleton<PlaceManager>.Instance.ActiveBallYellow(id));
		}
		if (currentThemeGroup.Bell != null)
		{
			currentThemeGroup.Bell.SetActive(Singleton<PlaceManager>.Instance.ActiveBell(id));
		}
		if (currentThemeGroup.StairL != null)
		{
			currentThemeGroup.StairL.SetActive(Singleton<PlaceManager>.Instance.ActiveStairL(id));
		}
		if (currentThemeGroup.StairR != null)
		{
			currentThemeGroup.StairR.SetActive(Singleton<PlaceManager>.Instance.ActiveStairR(id));
		}
		if (currentThemeGroup.WoolGreen != null)
		{
			currentThemeGroup.WoolGreen.SetActive(Singleton<PlaceManager>.Instance.ActiveWoolGreen(id));
		}
		if (currentThemeGroup.WoolPurple != null)
		{
			currentThemeGroup.WoolPurple.SetActive(Singleton<PlaceManager>.Instance.ActiveWoolPurple(id));
		}
	}

	private void OnDrawGizmos()
	{
		// Editor-only outline: a red 3 by 3 square centred on CatSit, drawn as four edges 1.5
		// units from its centre.
		Gizmos.color = Color.red;
		if (CatSit != null)
		{
			Gizmos.DrawLine(new Vector3(CatSit.transform.position.x - 1.5f, CatSit.transform.position.y + 1.5f), new Vector3(CatSit.transform.position.x + 1.5f, CatSit.transform.position.y + 1.5f));
			Gizmos.DrawLine(new Vector3(CatSit.transform.position.x + 1.5f, CatSit.transform.position.y + 1.5f), new Vector3(CatSit.transform.position.x + 1.5f, CatSit.transform.position.y - 1.5f));
			Gizmos.DrawLine(new Vector3(CatSit.transform.position.x + 1.5f, CatSit.transform.position.y - 1.5f), new Vector3(CatSit.transform.position.x - 1.5f, CatSit.transform.position.y - 1.5f));
			Gizmos.DrawLine(new Vector3(CatSit.transform.position.x - 1.5f, CatSit.transform.position.y - 1.5f), new Vector3(CatSit.transform.position.x - 1.5f, CatSit.transform.position.y + 1.5f));
		}
	}
}
