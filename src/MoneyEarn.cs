/*
 * Floating earnings label. Either setter parents it, places it, formats the amount and starts
 * FlyUp. FlyUp rises by MoveDistance over TweenTime, holds for another TweenTime, fades the icon
 * and text over a third, then destroys the object. Only the board overload sets isBoardScale. When
 * a setter is called in the same frame as instantiation, Start runs afterwards and applies the
 * level-based scale.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MoneyEarn : MonoBehaviour
{
    
    [SerializeField]
    private RectTransform ThisRectTransform;
    [SerializeField]
    private Image ImageMoney;
    [SerializeField]
    private Text TextEarn;
    [SerializeField]
    private float MoveDistance;
    [SerializeField]
    private float TweenTime;
    private bool isBoardScale;

    private bool _isDesposed = false;

    // Use this for initialization
    void Start()
    {
        if (isBoardScale)
        {
            int _level = PlayerPrefsManager.Level;
            // The player level is clamped to the game's maximum before its camera size is looked
            // up.
            if (_level > SingletonMono<GameInfo>.Instance.GetGameMaxLevel())
            {
                _level = SingletonMono<GameInfo>.Instance.GetGameMaxLevel();
            }
            // Level 1 keeps unit scale. Otherwise the scale is 10 divided by that level's camera
            // size; for example, a camera size of 20 gives 0.5.
            ThisRectTransform.localScale = _level == 1 ? Vector3.one : Vector3.one * (10 / Singleton<PlaceManager>.Instance.CameraSize("Level_" + _level));
        }
    }
	
    public void SetMoenyEarn(Vector2 spawnpos,float earn)
    {
        isBoardScale = true;
        ThisRectTransform.SetParent(SingletonMono<GameSystem>.Instance.MoneyEarnGroupRectTransform,false);
        ThisRectTransform.anchoredPosition = spawnpos;
        TextEarn.text = SystemTools.ToUnitString(earn);
        StartCoroutine(FlyUp());
    }

    public void SetMoneyEarn(Transform parent, Vector2 spawnpos, float earn)
    {
        isBoardScale = false;
        ThisRectTransform.SetParent(parent, false);
        ThisRectTransform.anchoredPosition = spawnpos;
        TextEarn.text = SystemTools.ToUnitString(earn);
        StartCoroutine(FlyUp());
    }

    IEnumerator FlyUp()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.CatEarnMoney);
        // The tween is not awaited. The first wait covers the move and the second is a hold before
        // fading.
        ThisRectTransform.DOAnchorPosY(ThisRectTransform.anchoredPosition.y + MoveDistance, TweenTime);
        yield return new WaitForSeconds(TweenTime);
        yield return new WaitForSeconds(TweenTime);
        ImageMoney.DOFade(0,TweenTime);
        TextEarn.DOFade(0, TweenTime);
        yield return new WaitForSeconds(TweenTime);
        // Set before Destroy so that the OnDisable triggered by destruction does not destroy
        // again. A label disabled early, for example by its parent deactivating, is destroyed at
        // once.
        _isDesposed = true;
        Destroy(gameObject);
    }

    private void OnDisable()
    {
        if (!_isDesposed)
            Destroy(gameObject);
    } 
}
