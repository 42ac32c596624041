/*
 * Drives one piece of furniture in the apartment scene. UpdateContent stores the scene, ownership
 * state and buy flag, and _UpdateContent then shows one of three looks: owned (photo plus an
 * optional add-cat button), buyable (a buy button instead of the photo), or hidden. Manager events
 * redraw parts of it. A state change swaps in the previewed photo with a pulsing outline while
 * this furniture is being tried. A mode change rebuilds everything. A heart update starts or stops
 * the buy button's pulse depending on affordability. Press and release tell a long press, which
 * tries the ace look, from a short tap, which opens the photo book. Buttons are created on the
 * scene canvas the first time they are needed and then reused.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HApartmentFurniture : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private Image _imgPhoto;

    [SerializeField]
    private Image _imgPhotoExt;

    /// <summary>
    /// Set in the inspector. It is compared with the manager's currentTryFurnitureId and used for
    /// all data lookups. Id 1 drives the tutorial branches and id 12 gets special button placement.
    /// </summary>
    [SerializeField]
    private int _id;
    public int id
    {
        get
        {
            return _id;
        }
    }

    /// <summary>
    /// Null means not owned. It is set only through UpdateContent and also gates pointer release
    /// handling.
    /// </summary>
    private HFurnitureStateItem _state;
    private bool _isBuyEnable;
    /// <summary>
    /// Created when the buy look is first shown and kept afterwards. _UpdateBtnBuy does nothing
    /// while it is null.
    /// </summary>
    private GameObject _btnFurnitureBuy;

    private HApartmentScene _scene;
    private void Start()
    {
        Singleton<HApartmentManager>.Instance.onFurnitureStateChanged += Instance_onFurnitureStateChanged;
        SingletonMono<HCatSceneManager>.Instance.onModeChanged += Instance_onModeChanged;

        _imgPhoto.raycastTarget = true;
        // Taps on photo pixels with alpha below 0.1 do not hit the image.
        _imgPhoto.alphaHitTestMinimumThreshold = 0.1f;

        Singleton<HApartmentManager>.Instance.onHeartUpdated += Instance_onHeartUpdated;
    }

	private void Instance_onHeartUpdated()
	{
		_UpdateBtnBuy();
	}

	/// <summary>
	/// If hearts cover the price, starts an endless pulse of scale 1 to 1.5 and back (2 s per
	/// cycle). The null check stops repeated heart events from stacking pulses. Otherwise it kills
	/// the pulse and resets the scale.
	/// </summary>
	private void _UpdateBtnBuy()
	{
		if(_btnFurnitureBuy != null)
		{
			HFurnitureData furnitureData = Singleton<HApartmentManager>.Instance.GetFurnitureData(_id);
			if(Singleton<HApartmentManager>.Instance.heart >= furnitureData.price)
			{
				if(_buySequence == null)
				{
					_buySequence = DOTween.Sequence();
					_buySequence.Append(_btnFurnitureBuy.transform.DOScale(1.5f, 1f).SetEase(Ease.InOutQuad)).Append(_btnFurnitureBuy.transform.DOScale(1f, 1f).SetEase(Ease.InOutQuad));
					_buySequence.SetLoops(-1);
				}
				
			}else{
				if(_buySequence != null)
				{
					// Kill(false) stops the tween where it is, so the scale is reset by hand on
					// the next line.
					_buySequence.Kill(false);
					_buySequence = null;
				}
				_btnFurnitureBuy.transform.localScale = Vector3.one;
			}
		}
	}

	/// <summary>
	/// The onFurnitureStateChanged, onModeChanged and onHeartUpdated handlers are unsubscribed
	/// when this object is destroyed.
	/// </summary>
	private void OnDestroy()
    {
        Singleton<HApartmentManager>.Instance.onFurnitureStateChanged -= Instance_onFurnitureStateChanged;
        SingletonMono<HCatSceneManager>.Instance.onModeChanged -= Instance_onModeChanged;
        Singleton<HApartmentManager>.Instance.onHeartUpdated -= Instance_onHeartUpdated;
    }
    /// <summary>
    /// Realtime of the current press. 0 means no press is active; OnPointerUp resets it.
    /// </summary>
    private float _time;
    private Vector3 _posMouseDown;
    public void OnPointerDown(PointerEventData eventData)
    {
        _time = Time.realtimeSinceStartup;
        _posMouseDown = Input.mousePosition;
        // The squash plays only if the pointer is still down after 0.1 s. A quicker release has
        // already set _time to 0.
        StartCoroutine(_DoScaler());
    }

	private GameObject _btnFurnitureAddCat;

    private IEnumerator _DoScaler()
    {
        yield return new WaitForSeconds(0.1f);
        if (_time > 0)
        {
            // Squashes to X 1.1 / Y 0.9 over 0.2 s, then back to 1 over 0.2 s.
            DOTween.Sequence()
                .Append(_imgPhoto.transform.DOScaleX(1.1f, 0.2f).SetEase(Ease.InOutQuad))
                .Join(_imgPhoto.transform.DOScaleY(0.9f, 0.2f).SetEase(Ease.InOutQuad))
                .Append(_imgPhoto.transform.DOScaleX(1f, 0.2f).SetEase(Ease.InOutQuad))
                .Join(_imgPhoto.transform.DOScaleY(1f, 0.2f).SetEase(Ease.InOutQuad));
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Acts only on owned furniture, and only if the pointer moved less than 10 pixels since
        // the press, so drags are ignored.
        if (_state != null && (Input.mousePosition - _posMouseDown).magnitude < 10f)
        {
            // Press at 5.00 s and release at 5.35 s: 0.35 > 0.2, so it tries the ace look.
            // Releasing at 5.15 s instead opens the photo book, but only if the furniture accepts
            // cats.
            if (_time > 0 && (Time.realtimeSinceStartup - _time) > 0.2f)
            {
                SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
                Singleton<HApartmentManager>.Instance.TryFurnitureAce(_state.id, _state.ace, Singleton<HApartmentManager>.Instance.isBuyBeforeTryAce);
            }else if(Singleton<HApartmentManager>.Instance.GetFurnitureData(_state.id).catIds.Length > 0){
                SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupApartmentPhotoBook", _state.id);
            }
        }       
        // Clearing this also cancels a pending _DoScaler squash.
        _time = 0;
    }

    private void Instance_onFurnitureStateChanged()
    {
        // The furniture being previewed shows the tried id and ace with an outline. Every other
        // one goes back to its own state, if owned, and drops its outline.
        if (Singleton<HApartmentManager>.Instance.currentTryFurnitureId == _id)
        {
            _UpdatePhoto(Singleton<HApartmentManager>.Instance.currentTryFurnitureId, Singleton<HApartmentManager>.Instance.currentTryFurnitureAce);
            _ShowOutline(_imgPhoto);
            _ShowOutline(_imgPhotoExt);
        }else{
            if (_state != null)
            {
                _UpdatePhoto(_state.id, _state.ace);
            }
            _HideOutline(_imgPhoto);
            _HideOutline(_imgPhotoExt);
        }
    }

    /// <summary>
    /// Ace above 0 selects the ace sprite names and the aceR1/aceR2 rects. Otherwise it uses
    /// photo/photoExt with r1/r2. The extension image is optional and hidden when its sprite name
    /// is empty, yet its rect is still applied.
    /// </summary>
    private void _UpdatePhoto(int id, int ace)
    {
        HFurnitureData data = Singleton<HApartmentManager>.Instance.GetFurnitureData(id);
        HFurniturePSData psData = Singleton<HApartmentManager>.Instance.GetFurniturePSData(id);
        if (ace > 0){
            _imgPhoto.sprite = AllOtherSprite.Instance.GetFurniturePhotoSprite(data.acePhoto);
            _imgPhoto.enabled = true;
            if (_imgPhotoExt != null)
            {
                if (!string.IsNullOrEmpty(data.acePhotoExt))
                {
                    _imgPhotoExt.enabled = true;
                    _imgPhotoExt.sprite = AllOtherSprite.Instance.GetFurniturePhotoSprite(data.acePhotoExt);
                }else{
                    _imgPhotoExt.enabled = false;
                }
            }

            _imgPhoto.rectTransform.sizeDelta = psData.aceR1.size;
            _imgPhoto.rectTransform.localPosition = psData.aceR1.center;
            if (_imgPhotoExt != null)
            {
                _imgPhotoExt.rectTransform.sizeDelta = psData.aceR2.size;
                _imgPhotoExt.rectTransform.localPosition = psData.aceR2.center;
            }
        }else{
            _imgPhoto.sprite = AllOtherSprite.Instance.GetFurniturePhotoSprite(data.photo);
            _imgPhoto.enabled = true;
            if (_imgPhotoExt != null)
            {
                if (!string.IsNullOrEmpty(data.photoExt))
                {
                    _imgPhotoExt.enabled = true;
                    _imgPhotoExt.sprite = AllOtherSprite.Instance.GetFurniturePhotoSprite(data.photoExt);
                }else{
                    _imgPhotoExt.enabled = false;
                }
            }

            _imgPhoto.rectTransform.sizeDelta = psData.r1.size;
            _imgPhoto.rectTransform.localPosition = psData.r1.center;
            if (_imgPhotoExt != null)
            {
                _imgPhotoExt.rectTransform.sizeDelta = psData.r2.size;
                _imgPhotoExt.rectTransform.localPosition = psData.r2.center;
            }
        }
    }

    private void _ShowOutline(Image component)
    {
        if (component == null)
            return;
        // An existing BoxOutline marks the image as already highlighted, so repeated calls add no
        // second material or pulse.
        BoxOutline outline = component.GetComponent<BoxOutline>();
        if(outline == null)
        {
            outline = component.gameObject.AddComponent<BoxOutline>();
            outline.effectColor = Color.red;
            outline.effectDistance = new Vector2(3f, 3f);
            outline.useGraphicAlpha = false;

            // A per-image copy of bscMaterial, so the brightness pulse (1.2 to 0.8 and back, 2 s
            // per cycle) leaves the shared material alone.
            component.material = new Material(HApartmentSceneGroup.instance.bscMaterial);
            component.material.SetFloat("_Brightness", 1.2f);

            // _sequence is shared by both images, so it only points to the one created last;
            // each sequence also targets its material, which _HideOutline kills by target.
            _sequence = DOTween.Sequence();
            _sequence.SetTarget(component.material);
            _sequence.Append(component.material.DOFloat(0.8f, "_Brightness", 1f).SetEase(Ease.InOutQuad));
            _sequence.Append(component.material.DOFloat(1.2f, "_Brightness", 1f).SetEase(Ease.InOutQuad));
            _sequence.SetLoops(-1);
        }
    }

    private void _HideOutline(Image component)
    {
        if (component == null)
            return;
        BoxOutline outline = component.GetComponent<BoxOutline>();
        if (outline != null)
        {
            // Removes the outline, kills tweens targeting the material copy and destroys that
            // copy.
            Object.Destroy(outline);
            DOTween.Kill(component.material);
            Object.Destroy(component.material);
        }
        
        // Runs even without an outline, so the image always falls back to its default material.
        component.material = null;

        if (_sequence != null)
        {
            _sequence.Kill(false);
            _sequence = null;
        }
    }

    private Sequence _sequence;
    private Sequence _buySequence;

    private void Instance_onModeChanged()
    {
        _UpdateContent();
    }

    private void _UpdateContent()
    {
        if (_state != null)
        {
            if(_btnFurnitureBuy != null)
            {
                // Owned furniture never shows the buy button.
                _btnFurnitureBuy.gameObject.SetActive(false);
            }

            // An occupied furniture (catId > 0) hides the add-cat button. An empty one shows it,
            // creating it the first time, but only if its data lists allowed cats.
            if(_state.catId > 0)
            {
                if(_btnFurnitureAddCat != null)
                {
                    _btnFurnitureAddCat.SetActive(false);
                }
            }else{
                if(_btnFurnitureAddCat == null)
                {
                    HFurnitureData data = Singleton<HApartmentManager>.Instance.GetFurnitureData(_state.id);
                    if(data.catIds.Length > 0)
                    {
                        _btnFurnitureAddCat = Instantiate(HApartmentSceneGroup.instance.furnitureAddCatPrefab, _scene.transCanvas);
                        _btnFurnitureAddCat.GetComponent<Button>().onClick.AddListener(_OnClickBtnAddCat);
                        // Position data is looked up by scene type and the first allowed cat.
                        HApartmentCatPSData catPSData = Singleton<HApartmentManager>.Instance.GetApartmentCatPSData((int)_scene.type, data.catIds[0]);
                        HFurniturePSData psData = Singleton<HApartmentManager>.Instance.GetFurniturePSData(_id);

                        // Furniture 12 puts the button at its photo rect centre. All others use
                        // the cat position data.
                        switch(_id)
                        {
                            case 12:
                                _btnFurnitureAddCat.transform.localPosition = psData.r1.center;
                                break;
                            default:
                                _btnFurnitureAddCat.transform.localPosition = new Vector3(catPSData.x, catPSData.y, 0);
                                break;
                        }

                        Sequence _csequence = DOTween.Sequence();
                        // Endless pulse of scale 1 to 1.5 and back, 2 s per cycle.
                        _csequence.Append(_btnFurnitureAddCat.transform.DOScale(1.5f, 1f).SetEase(Ease.InOutQuad)).Append(_btnFurnitureAddCat.transform.DOScale(1f, 1f).SetEase(Ease.InOutQuad));
                        _csequence.SetLoops(-1);
                    }                    
                }

                if(_btnFurnitureAddCat != null)
                {
                    _btnFurnitureAddCat.SetActive(true);
                }
            }

            _UpdatePhoto(_state.id, _state.ace);
        }
        else if (_isBuyEnable)
        {
            if(_btnFurnitureBuy == null)
            {
                HFurnitureData data = Singleton<HApartmentManager>.Instance.GetFurnitureData(_id);
                // Furniture that accepts cats gets the cat-variant buy prefab.
                _btnFurnitureBuy = Instantiate(data.catIds.Length > 0 ? HApartmentSceneGroup.instance.furnitureCatBuyPrefab : HApartmentSceneGroup.instance.furnitureBuyPrefab, _scene.transCanvas);
                _btnFurnitureBuy.GetComponent<Button>().onClick.AddListener(_OnClickBtnBuy);
                HFurniturePSData psData = Singleton<HApartmentManager>.Instance.GetFurniturePSData(_id);
                HFurnitureOtherPSData otherPSData = Singleton<HApartmentManager>.Instance.GetFurnitureOtherPSData(_id);
                if(otherPSData!=null){
                    // The optional extra data shifts the button from the photo centre by vBuy.
                    _btnFurnitureBuy.transform.localPosition = psData.r1.center + otherPSData.vBuy;
                }else{
                    _btnFurnitureBuy.transform.localPosition = psData.r1.center;
                }
                
            }         
            // Moves the button to the end of its sibling list so it draws above earlier canvas
            // children.
            _btnFurnitureBuy.transform.SetAsLastSibling(); 
            _btnFurnitureBuy.gameObject.SetActive(true);
            _imgPhoto.enabled = false;
            if (_imgPhotoExt != null)
            {
                _imgPhotoExt.enabled = false;
            }

			// Sets the pulse now to match current hearts, instead of waiting for the next heart
			// event.
			_UpdateBtnBuy();
        }else{
            if (_btnFurnitureBuy != null)
            {
                _btnFurnitureBuy.gameObject.SetActive(false);
            }

            _imgPhoto.enabled = false;
            if (_imgPhotoExt != null)
            {
                _imgPhotoExt.enabled = false;
            }
        }
        // The tutorial hand appears only for furniture 1, while the Apartment_Book step runs and
        // no other page is showing. It points at the add-cat button.
        if(_id == 1 && Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment_Book) && !SingletonMono<PopupManager>.Instance.HasOtherPageShow())
        {
             PopupSpecialTutorial.Instance.ShowHand(_btnFurnitureAddCat, new Vector3(80, -70f, 0), "tutorial_apartment_checkin", Vector3.down*400);
        }
    }

    private void _OnClickBtnAddCat()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // Uses _state.id; the add-cat button is created only for owned furniture.
        SingletonMono<PopupManager>.Instance.ShowHPopup("PopupApartmentPhotoBook", _state.id);
        if(_id == 1 && Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment_Book))
        {
            TrackUtil.CustomEvent("tutorial"+Singleton<HSpecialTutorialManager>.Instance.route, "apartment_book");
        }
        
    }

    /// <summary>
    /// Public entry point. With a null state and isBuyEnable left false, the furniture is hidden.
    /// </summary>
    public void UpdateContent(HApartmentScene scene, HFurnitureStateItem state, bool isBuyEnable = false)
    {
        _scene = scene;
        _state = state;
        _isBuyEnable = isBuyEnable;   
        _UpdateContent();
    }

    public void ShowFurnitureBuyTutorial()
    {
        if(_btnFurnitureBuy != null)
        {
            PopupSpecialTutorial.Instance.ShowHand(_btnFurnitureBuy.gameObject, new Vector3(50f, -60f, 0), "tutorial_apartment_buy_furniture_route_"+Singleton<HSpecialTutorialManager>.Instance.route);
        }
    }

    private void _OnClickBtnBuy()
    {
        // Checks the stored flag again, since the button can outlive a later UpdateContent that
        // cleared it.
        if (_isBuyEnable)
        {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);   
            // In the tutorial, furniture 1 is equipped and previewed directly and the next
            // tutorial step starts, with no purchase preparation.
            if(Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment) && _id == 1)
            {
                Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.Apartment);
                Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.Apartment_FurnitureAce);
                Singleton<HApartmentManager>.Instance.EquipFurniture(_id, 0, 0);
                Singleton<HApartmentManager>.Instance.TryFurnitureAce(_id, 0, true);
                TrackUtil.CustomEvent("tutorial"+Singleton<HSpecialTutorialManager>.Instance.route, "buy_furniture");
                TrackUtil.CustomEvent("purchase_furniture", _id.ToString());
            }else{
                // Clears any preview (id 0) before preparing the purchase.
                Singleton<HApartmentManager>.Instance.TryFurnitureAce(0, 0, false);
                Singleton<HApartmentManager>.Instance.PrepareBuyFurniture(_id);
                TrackUtil.CustomEvent("purchase_furniture_prepare", _id.ToString());
            }
        }
    }
}
