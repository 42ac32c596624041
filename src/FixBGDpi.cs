/*
 * Places the background at one of two anchored positions by the screen's height-to-width ratio,
 * rounded to two decimals: 1920x1080 gives 1.78, below 2, while exactly 2.00 takes the second
 * position.
 */
using UnityEngine;

public class FixBGDpi : MonoBehaviour
{
    [SerializeField]
    private Vector2 _posLessThan2;
    [SerializeField]
    private Vector2 _posGreaterThan2;

    // Use this for initialization
    void Start ()
    {
        RectTransform rt = GetComponent<RectTransform>();
        float dpi = (float)System.Math.Round(((float)Screen.height / Screen.width), 2);
        if (dpi < 2)
        {
            rt.anchoredPosition = _posLessThan2;
        }
        else
        {
            rt.anchoredPosition = _posGreaterThan2;
        }
    }

}
