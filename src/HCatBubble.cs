/*
 * Speech bubble placed under a given parent that fades in, stays, fades out and destroys itself.
 * Its text is a random localized line from the apartment set or the business set, chosen by the
 * current mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class HCatBubble : MonoBehaviour {

    [SerializeField] private RectTransform _trans;
    [SerializeField] private CanvasGroup _conBubble;
    [SerializeField] private Text _txtContent;
    [SerializeField] private float _fadeTime = 1;
    [SerializeField] private float _stayTime = 5;

    public void UpdateContent(Transform parent, Vector3 position)
    {
        _trans.SetParent(parent);
        _trans.localScale = Vector3.one;
        _trans.localPosition = position;
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Apartment)
        {
            // Random.Range with int bounds excludes the maximum, so keys run from cat_bubble_0 to
            // cat_bubble_23, and the business keys from 0 to 13.
            _txtContent.text = HLocalizationManager.Localize("cat_bubble_" + Random.Range(0, 24));
        }
        else
        {
            _txtContent.text = HLocalizationManager.Localize("business_cat_bubble_" + Random.Range(0, 14));
        }
        _conBubble.alpha = 0;
        _conBubble.DOFade(1, _fadeTime);
        StartCoroutine(_Fly());
    }

    private IEnumerator _Fly()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.CatEarnMoney);
        yield return new WaitForSeconds(_fadeTime);
        // Total lifetime is fade + stay + fade, 7 seconds with the defaults of 1 and 5.
        yield return new WaitForSeconds(_stayTime);
        _conBubble.DOFade(0, _fadeTime);
        yield return new WaitForSeconds(_fadeTime);
        Destroy(gameObject);
    }

    void OnDisable()
    {
        // Deactivating the bubble or its parent stops the coroutine, so it is destroyed here
        // rather than left half-faded.
        Destroy(gameObject);
    }
}
