/*
 * Writes the localized string for the serialized key into the sibling Text at start and on every
 * enable, so re-shown objects pick up the current language.
 */
using UnityEngine;
using UnityEngine.UI;


public class HTextLocalization : MonoBehaviour
{
    [SerializeField]
    private string _key;
    private Text _txt;

    private void Awake()
    {
        _txt = GetComponent<Text>();
    }

    private void Start()
    {
        _UpdateContent();
    }

    private void OnEnable()
    {
        _UpdateContent();
    }

    private void _UpdateContent()
    {
        // Skipped when there is no Text or no key.
        if (_txt != null && !string.IsNullOrEmpty(_key))
        {
            _txt.text = HLocalizationManager.Localize(_key);
        }
    }
}
