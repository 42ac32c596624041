using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The special tutorials' overlay: a hand that points at a target and follows it, an optional
/// localized tip and an optional mask. HSpecialTutorialManager decides which step runs.
/// </summary>
public class PopupSpecialTutorial : Popup
{
    [SerializeField]
    private RectTransform _hand;
    [SerializeField]
    private RectTransform _conTip;
    [SerializeField]
    private Text _txtTip;
    [SerializeField]
    private GameObject _mask;

    private static PopupSpecialTutorial _instance;

    private GameObject _target;
    private Vector3 _offset;

    /// <summary>
    /// The overlay of the scene, or a new one on the popup canvas when the scene has none.
    /// </summary>
    public static PopupSpecialTutorial Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PopupSpecialTutorial>();
            }
            if (_instance == null)
            {
                GameObject go = new GameObject(typeof(PopupSpecialTutorial).Name);
                Canvas canvas = SingletonMono<PopupManager>.Instance.canvas;
                if (canvas != null)
                {
                    go.transform.SetParent(canvas.transform, false);
                }
                _instance = go.AddComponent<PopupSpecialTutorial>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// offset moves the hand from the target's centre; the tip, shown when tipKey is given, sits
    /// at tipOffset from the overlay's centre.
    /// </summary>
    public void ShowHand(GameObject target, Vector3 offset, string tipKey = null, Vector3 tipOffset = default(Vector3))
    {
        ShowHand(target, offset, tipKey, false, tipOffset, 0f);
    }

    /// <summary>
    /// showMask covers the screen behind the hand; a delay above 0 shows the overlay that many
    /// seconds later.
    /// </summary>
    public void ShowHand(GameObject target, Vector3 offset, string tipKey, bool showMask, Vector3 tipOffset, float delay)
    {
        StopAllCoroutines();
        if (delay > 0f && gameObject.activeInHierarchy)
        {
            StartCoroutine(_ShowLater(target, offset, tipKey, showMask, tipOffset, delay));
        }
        else
        {
            _Show(target, offset, tipKey, showMask, tipOffset);
        }
    }

    public void Close()
    {
        StopAllCoroutines();
        _target = null;
        MoveOutScreen();
    }

    private IEnumerator _ShowLater(GameObject target, Vector3 offset, string tipKey, bool showMask, Vector3 tipOffset, float delay)
    {
        yield return new WaitForSeconds(delay);
        _Show(target, offset, tipKey, showMask, tipOffset);
    }

    private void _Show(GameObject target, Vector3 offset, string tipKey, bool showMask, Vector3 tipOffset)
    {
        _target = target;
        _offset = offset;
        MoveInScreen();
        _mask.SetActive(showMask);
        bool hasTip = !string.IsNullOrEmpty(tipKey);
        _conTip.gameObject.SetActive(hasTip);
        if (hasTip)
        {
            _txtTip.text = HLocalizationManager.Localize(tipKey);
            _conTip.anchoredPosition = tipOffset;
        }
        _PlaceHand();
    }

    private void LateUpdate()
    {
        if (IsShow)
        {
            _PlaceHand();
        }
    }

    /// <summary>
    /// A target that is gone leaves the hand where it was.
    /// </summary>
    private void _PlaceHand()
    {
        if (_target == null)
        {
            return;
        }
        _hand.position = _target.transform.position;
        _hand.localPosition += _offset;
    }
}
