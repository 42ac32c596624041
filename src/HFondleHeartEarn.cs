/*
 * Floating heart-count popup. UpdateContent reparents it, shows the amount, slides the container
 * up by _moveDistance and starts _Fly. _Fly plays a mode-dependent sound, waits two tween times,
 * fades heart and text over a third, then destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class HFondleHeartEarn : MonoBehaviour
{
    [SerializeField] private RectTransform _trans;
    [SerializeField] private RectTransform _transContainer;
    [SerializeField] private Image _imgHeart;
    [SerializeField] private Text _txtCount;
    [SerializeField] float _moveDistance;
    [SerializeField] float _tweenTime;

    private int _heart;
    public int heart
    {
        get
        {
            return _heart;
        }
    }

    private bool _isDesposed;

    public void UpdateContent(Transform parent, Vector3 position, int heart)
    {
        _heart = heart;
        _trans.SetParent(parent);
        _trans.localScale = Vector3.one;
        _trans.localPosition = position;
        _txtCount.text = _heart.ToString();
        _transContainer.DOAnchorPosY(_moveDistance, _tweenTime);
        StartCoroutine(_Fly());
    }

    private IEnumerator _Fly()
    {
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Apartment)
        {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.CatEarnMoney);
        }
        else
        {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.ShopButtons);
        }
        // The first wait covers the upward slide and the second keeps the count visible before
        // fading; with _tweenTime 0.5 the popup lives 1.5 seconds.
        yield return new WaitForSeconds(_tweenTime);
        yield return new WaitForSeconds(_tweenTime);
        _imgHeart.DOFade(0, _tweenTime);
        _txtCount.DOFade(0, _tweenTime);
        yield return new WaitForSeconds(_tweenTime);
        // Set before Destroy so the OnDisable that destruction triggers does not call Destroy
        // again.
        _isDesposed = true;
        Destroy(gameObject);
    }

    void OnDisable()
    {
        // Being disabled before _Fly ends stops its coroutine, so the object is removed here
        // instead.
        if (!_isDesposed)
        {
            Destroy(gameObject);
        }
    }
}
