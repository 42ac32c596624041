/*
 * Turns an Image into a press-aware button. Pointer down records the time and position and, if the
 * press is still held after 0.1 seconds, plays a squash-and-restore scale tween. Pointer up raises
 * onClick only when the pointer moved under 10 pixels, passing whether the press lasted over 0.2
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

public class HButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private Image _imgPhoto;

    private float _pointerTime;
    private Vector3 _posMouseDown;

    public event UnityAction<bool> onClick;

    private void Awake()
    {
        _imgPhoto = GetComponent<Image>();
        _imgPhoto.raycastTarget = true;
        // Only pixels with an alpha of at least 0.1 take raycasts, so transparent parts of the
        // sprite ignore touches.
        _imgPhoto.alphaHitTestMinimumThreshold = 0.1f;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _pointerTime = Time.realtimeSinceStartup;
        _posMouseDown = Input.mousePosition;
        StartCoroutine(_DoScaler());
    }

    private IEnumerator _DoScaler()
    {
        yield return new WaitForSeconds(0.1f);
        // OnPointerUp resets _pointerTime to zero, so a release within 0.1 seconds skips the
        // tween.
        if (_pointerTime > 0)
        {
            DOTween.Sequence()
                .Append(_imgPhoto.transform.DOScaleX(1.1f, 0.2f).SetEase(Ease.InOutSine)).Join(_imgPhoto.transform.DOScaleY(0.9f, 0.2f).SetEase(Ease.InOutSine))
                .Append(_imgPhoto.transform.DOScaleX(1f, 0.2f).SetEase(Ease.InOutSine)).Join(_imgPhoto.transform.DOScaleY(1f, 0.2f).SetEase(Ease.InOutSine));
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        //移动过小的时候才响应按钮
        if ((Input.mousePosition - _posMouseDown).magnitude < 10 )
        {
            if (null != onClick)
            {
                onClick(_pointerTime > 0 && Time.realtimeSinceStartup - _pointerTime > 0.2f);
            }
        }
        _pointerTime = 0;
    }
}
