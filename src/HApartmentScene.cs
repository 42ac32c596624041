/*
 * Controls one apartment scene: its furniture, cats, plants and flower plants, and whether its
 * canvas is visible. Awake sorts the furniture by HApartmentManager data position, which sets the
 * order _UpdateContent uses to decide which unowned pieces get the true flag. Start refreshes and
 * subscribes to state and mode events, and OnDestroy removes those subscriptions. A mode change
 * shows the canvas only in apartment mode with this scene's type current. OnSecond, called from
 * outside, lets cats check fondle hearts and periodically shows a bubble on a random cat.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class HApartmentScene : MonoBehaviour {
	[SerializeField] private HApartmentFurniture[] _furnitures        = null;
	[SerializeField] private HApartmentPlant[]     _plants            = null;
	[SerializeField] private HApartmentFlowerPlant[]     _flowerPlants            = null;
	[SerializeField] private Canvas       _canvas           = null;
	[SerializeField] private HCatSceneManager.ApartmentSceneType _type    = HCatSceneManager.ApartmentSceneType.Default;
	[SerializeField] private Vector3[]    _vectors          = null;
	[SerializeField] private float[]      _scales           = null;
	private Transform           _transCanvas;
	private RectTransform       _trans;

	
	public float width { get { return _trans.sizeDelta.x; } }
	public HCatSceneManager.ApartmentSceneType type { get { return _type; } }
	public Transform transCanvas { get { return _transCanvas; } }
	
	private void Awake() { 
		_transCanvas = _canvas.transform;
		_trans = transform as RectTransform;
		// The sort needs HApartmentManager furniture data for every id as early as Awake.
		Array.Sort<HApartmentFurniture>(_furnitures, _SortFurniture);
	}
	
	

	private void Start() {
		_UpdateContent();
		Singleton<HApartmentManager>.Instance.onStateUpdated += Instance_onStateUpdated;
		SingletonMono<HCatSceneManager>.Instance.onModeChanged += Instance_onModeChanged;
		Instance_onModeChanged();
		// The first bubble comes after 17 to 22 ticks: Random.Range(10, 15) plus 7.
		_nextBubbleDuration = UnityEngine.Random.Range(10f, 15f) + 7f;
	}

	private void OnDestroy() {
		Singleton<HApartmentManager>.Instance.onStateUpdated -= Instance_onStateUpdated;
		SingletonMono<HCatSceneManager>.Instance.onModeChanged -= Instance_onModeChanged;
	}

	private int _SortFurniture(HApartmentFurniture x, HApartmentFurniture y) {
		var p1 = Singleton<HApartmentManager>.Instance.GetFurnitureData(x.id).position;
		var p2 = Singleton<HApartmentManager>.Instance.GetFurnitureData(y.id).position;
		return p1.CompareTo(p2);
	}
	
	private void Instance_onModeChanged() {
		_canvas.enabled = SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Apartment && SingletonMono<HCatSceneManager>.Instance.apartmentSceneType == _type;
		if ( Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment) && SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Apartment) {
			// While the Apartment tutorial step runs in apartment mode, furniture id 1 in this
			// scene, if present, shows its buy tutorial.
			var furniture = System.Array.Find<HApartmentFurniture>(_furnitures, it=>it.id == 1);
			if (furniture != null) { furniture.ShowFurnitureBuyTutorial(); }
		}
	}
	private void Instance_onStateUpdated() {
		if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Apartment) { _UpdateContent(); }
	}

	#region Cats
	/// <summary>
	/// Cat views keyed by furniture id. Each is created the first time that furniture holds a cat
	/// and kept afterwards.
	/// </summary>
	private Dictionary<int, HApartmentCat> _cats = new Dictionary<int, HApartmentCat>();
	#endregion
	private void _UpdateContent() {
		int unlockedCount = 0;
		HFurnitureData           furnitureData  = null;
		HFurnitureStateItem      furnitureState = null;
		// Sets how many unowned pieces, in sorted position order, get the true flag. It is 3
		// normally, 1 in the Default scene while fewer than two furniture states exist, and 0 in a
		// locked non-Default scene. For example, a player with one state in Default gets true only
		// on the first unowned piece.
		int limitCount = 3;
		if (Singleton<HApartmentManager>.Instance.furnituresState.Count < 2 && _type == HCatSceneManager.ApartmentSceneType.Default) {
			limitCount = 1;
		} else if (!Singleton<HApartmentManager>.Instance.IsUnlocked(_type) && _type != HCatSceneManager.ApartmentSceneType.Default) {
			limitCount = 0;
		}
		for (int i = 0; i < _furnitures.Length; i++) {
			furnitureState = Singleton<HApartmentManager>.Instance.GetFurnitureState(_furnitures[i].id);
			if (furnitureState != null) {
				_furnitures[i].UpdateContent(this, furnitureState, false);
			} else if (unlockedCount < limitCount) {
				unlockedCount += 1;
				_furnitures[i].UpdateContent(this, null, true);
			} else {
				_furnitures[i].UpdateContent(this, null);
			}
			
			furnitureData = Singleton<HApartmentManager>.Instance.GetFurnitureData(_furnitures[i].id);
				
			if (furnitureState != null && furnitureState.catId > 0) {
				// Instantiated under this scene only once per furniture id, then reused.
				if (!_cats.ContainsKey(furnitureData.id)) { _cats[furnitureData.id] = Instantiate(HApartmentSceneGroup.instance.prefabCat, _trans); }
				_cats[furnitureData.id].UpdateContent(this, furnitureState.catId);
			} else {
				// When the furniture has no cat, an existing view is updated with cat id 0 rather
				// than destroyed.
				if (furnitureData.catIds.Length > 0 && _cats.ContainsKey(furnitureData.id)) { _cats[furnitureData.id].UpdateContent(this, 0); }
			}
		}

		if (_plants != null && _plants.Length > 0) {
			for (int i = 0; i < _plants.Length; i++) { _plants[i].UpdateContent(); }
			
			// Applies in the unlocked Garden scene while the Plant tutorial is unfinished, and the
			// tutorial is marked complete in both branches. The hand on conPlants appears only
			// when no plant state has pos above zero, after scrolling the scene group to its right
			// end.
			if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Plant) && SingletonMono<HCatSceneManager>.Instance.apartmentSceneType == HCatSceneManager.ApartmentSceneType.Garden && Singleton<HApartmentManager>.Instance.IsUnlocked(HCatSceneManager.ApartmentSceneType.Garden)) {
				var plantStates = Singleton<HPlantManager>.Instance.plantStates;
				if (plantStates.Exists(it=>it.pos > 0)) {
					Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.Plant);
				} else {
					Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.Plant);
					var transTemp = transform.Find("conPlants");
					if (transTemp != null) {
						HApartmentSceneGroup.instance.scroller.horizontalNormalizedPosition = 1f;
						Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.Plant);
						PopupSpecialTutorial.Instance.ShowHand(transTemp.gameObject, new Vector3(650f, -200f, 0f), "tutorial_garden_plant");
					}
				}
			}
		}
		if (_flowerPlants != null) {
			for (int i = 0; i < _flowerPlants.Length; i++) { _flowerPlants[i].UpdateContent(); }
		}
	}

	private float _time;
	private float _nextBubbleDuration;
	
	/// <summary>
	/// Cats are checked on every call, even while this scene is hidden. The bubble timer advances
	/// only while this scene is current.
	/// </summary>
	public void OnSecond() {
		bool isCurrentApartment = (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Apartment && SingletonMono<HCatSceneManager>.Instance.apartmentSceneType == _type);

		Dictionary<int, HApartmentCat>.Enumerator etor = _cats.GetEnumerator();
		while (etor.MoveNext()) { etor.Current.Value.CheckFondleHeart(isCurrentApartment); }
		
		if (!isCurrentApartment) { return; }
		_time += 1f;
		// The check for more than 1 keeps a zero duration from firing before Start has set it.
		if (_time > _nextBubbleDuration && _nextBubbleDuration > 1f) {
			_time -= _nextBubbleDuration;
			_nextBubbleDuration = UnityEngine.Random.Range(10f, 15f) + 7f;
			
			int sceneHeader = (int)_type;
			var furnitures = Singleton<HApartmentManager>.Instance.furnituresState;
			// Candidates need an id whose hundreds part equals the scene type value, such as id
			// 203 for type value 2. They also need a cat that is not the travelling cat, and an
			// existing cat view.
			furnitures = furnitures.FindAll(it=>(it.id / 100 == sceneHeader && it.catId > 0 && it.catId != Singleton<HTravelManager>.Instance.states.catId && _cats.ContainsKey(it.id)));
			if (furnitures.Count > 0) {
				var rndIndex = UnityEngine.Random.Range(0, furnitures.Count);
				_cats[furnitures[rndIndex].id].ShowBubble();
			}
		}
	}
	
	#region flower
	private List<int> pumkins = new List<int>();
	#endregion
	
	public void OnClickBtnShop() { 
		SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons); 
		SingletonMono<PopupManager>.Instance.ShowHPopup("PopupFlowerPlantShop"); 
	}
}
