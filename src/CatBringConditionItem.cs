/*
 * Displays one condition row: setMsg writes the text, shows _rightImg when isfinish is true and
 * _wrongImg otherwise, and picks between two fixed text colors, the second an equal-channel grey.
 */
using UnityEngine;
using UnityEngine.UI;

public class CatBringConditionItem : MonoBehaviour
{
    [SerializeField]  public Text _conditionText;
    [SerializeField]  public GameObject _rightImg;
    [SerializeField]  public GameObject _wrongImg;

    public void setMsg(string msg, bool isfinish)
    {
        _conditionText.text = msg;

        _rightImg.SetActive(isfinish);
        _wrongImg.SetActive(!isfinish);

        if (isfinish == true)
        {
            _conditionText.color = new Color(0.2509804f, 0.11372549f, 0.10980392f);
        }
        else
        {
            _conditionText.color = new Color(0.69803923f, 0.69803923f, 0.69803923f);
        }
    }
}
