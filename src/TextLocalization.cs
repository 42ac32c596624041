/*
 * Fills a Text with the string for a numeric ID from LocaliztionManager, and registers itself with
 * the manager on Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Text))]
[AddComponentMenu("UI/Effects/TextLocalization")]
public class TextLocalization : MonoBehaviour
{
    public uint ID;

    public Language LanguageCheck;

    private Text ThisText;
    private void Awake()
    {
        LocaliztionManager.AddTextLocalization(this);
        ThisText = GetComponent<Text>();
    }

    // Use this for initialization
    void Start()
    {
        SetLocalization(ID);
    }

    void OnEnable()
    {
        // Refreshes only if the stored language differs from PlayerPrefsManager.NowLanguage.
        // Enum.Parse throws if that name matches no Language member.
        if (LanguageCheck.ToString() != PlayerPrefsManager.NowLanguage)
        {
            LanguageCheck = (Language)System.Enum.Parse(typeof(Language), PlayerPrefsManager.NowLanguage);
            SetLocalization(ID);
        }
    }

    public void SetLocalization(uint id)
    {
        ThisText.text = Singleton<LocaliztionManager>.Instance.LocaliztionText(id);
    }

}
