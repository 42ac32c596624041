/*
 * Keeps a static table of localization rows by numeric ID, each with text for nine languages, and
 * returns the text for the language stored in PlayerPrefsManager.NowLanguage. Rows come from
 * HCDNManager's LocalizationData.json or the bundled Table/LocalizationData resource. Every lookup
 * calls CheckLoad first, so the bundled table is loaded on demand if nothing has been loaded yet.
 * TextLocalization components register in a static list, and ChangeLanguage saves the new language
 * and has each registered component refresh its text. Line breaks are stored as [r] in the data
 * and turned into newlines on every read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Localization管理器。新建TextLocalization脚本添加到自动本上，可以使用ID加载相应的语言文本
/// </summary>
public class LocaliztionManager : Singleton<LocaliztionManager> {

	/// <summary>
	/// Static, so it is shared by every instance and lasts for the life of the process.
	/// </summary>
	private static Dictionary<uint, Localiztion> LocalizationTable = new Dictionary<uint, Localiztion>();

	/// <summary>
	/// The components that ChangeLanguage refreshes, in registration order.
	/// </summary>
	private static List<TextLocalization> TextLocalizationList = new List<TextLocalization> ();

	public IEnumerator LoadFromCache()
    {
        var isLoading = true;
        SingletonMono<HCDNManager>.Instance.ReadFile<AllLocaliztion>("LocalizationData.json", (isSuccess, data) =>
        {
            if (isSuccess)
            {
                
                foreach(var textData in data.LocaliztionData){
                    // Entries are written into the static table; a second load, or a load after
                    // CheckLoad already filled it, replaces rows with the same ID.
                    LocalizationTable[textData.ID] = textData;
                }

            } else {
                // On a failed read the bundled table is used instead.
                LoadLocaliztionTextAsset();
            }
            isLoading = false;
        }
        );

        while (isLoading)
        {
            yield return null;
        }
    }

    private void LoadLocaliztionTextAsset() {
        TextAsset ta = Resources.Load ("Table/LocalizationData") as TextAsset;
        if (ta != null) {
            var localizationList = JsonUtility.FromJson<AllLocaliztion>(ta.text);
            foreach(var textData in localizationList.LocaliztionData){
                // Indexer assignment, so a repeated ID keeps the last row instead of throwing.
                LocalizationTable[textData.ID] = textData;
            }
        }
    }

    void CheckLoad()
    {
		// Loads the bundled table only while nothing is loaded; after any load, even a partial
		// one, it does nothing.
		if (LocalizationTable.Count <= 0)
        {
            LoadLocaliztionTextAsset();
        }
    }

    /// <summary>
    /// Returns empty when the ID is unknown, when any language column is null, or when the saved
    /// language code is not one of the nine below.
    /// </summary>
    public string LocaliztionText(uint id)
    {
        CheckLoad();
        if (!LocalizationTable.ContainsKey(id)) 
            return string.Empty;
        // Every language column must be non-null, not just the one in use, so a row missing any
        // translation yields an empty string in all languages.
        if (LocalizationTable [id].EN == null)
            return string.Empty;
        if (LocalizationTable [id].ES == null)
            return string.Empty;
        if (LocalizationTable [id].ZH_TW == null)
            return string.Empty;
        if (LocalizationTable [id].ZH_CH == null)
            return string.Empty;
        if (LocalizationTable [id].JA == null)
            return string.Empty;
        if (LocalizationTable [id].KO == null)
            return string.Empty;
        if (LocalizationTable [id].DE == null)
            return string.Empty;
        if (LocalizationTable [id].FR == null)
            return string.Empty;
        if (LocalizationTable [id].IT == null)
            return string.Empty;

        // The stored name must match one of these codes exactly. ChangeLanguage stores
        // Language.ToString(), so the enum names have to spell these same codes.
        switch(PlayerPrefsManager.NowLanguage)
        {
            case "EN": return LocalizationTable[id].EN.Replace("[r]", "\n");
            case "ES": return LocalizationTable[id].ES.Replace("[r]", "\n");
            case "ZH_TW": return LocalizationTable[id].ZH_TW.Replace("[r]", "\n");
            case "ZH_CH": return LocalizationTable[id].ZH_CH.Replace("[r]", "\n");
            case "JA": return LocalizationTable[id].JA.Replace("[r]", "\n");
            case "KO": return LocalizationTable[id].KO.Replace("[r]", "\n");
            case "DE": return LocalizationTable[id].DE.Replace("[r]", "\n");
            case "FR": return LocalizationTable[id].FR.Replace("[r]", "\n");
            case "IT": return LocalizationTable[id].IT.Replace("[r]", "\n");
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Each single-language getter below checks only its own column, so it can return text where
    /// LocaliztionText returns empty.
    /// </summary>
    public string TextEN(uint id)
    {
        CheckLoad();
        if (!LocalizationTable.ContainsKey(id)) 
            return string.Empty;
        if (LocalizationTable [id].EN == null)
            return string.Empty;
        return LocalizationTable[id].EN.Replace("[r]", "\n");
    }
    public string TextES(uint id)
    {
        CheckLoad();
        if (!LocalizationTable.ContainsKey(id)) 
            return string.Empty;
        if (LocalizationTable [id].ES == null)
            return string.Empty;
        return LocalizationTable[id].ES.Replace("[r]", "\n");
    }
    public string TextZH_TW(uint id)
    {
        CheckLoad();
        if (!LocalizationTable.ContainsKey(id)) 
            return string.Empty;
        if (LocalizationTable [id].ZH_TW == null)
            return string.Empty;
        return LocalizationTable[id].ZH_TW.Replace("[r]", "\n");
    }
    public string TextZH_CH(uint id)
    {
        CheckLoad();
        if (!LocalizationTable.ContainsKey(id)) 
            return string.Empty;
        if (LocalizationTable [id].ZH_CH == null)
            return string.Empty;
        return LocalizationTable[id].ZH_CH.Replace("[r]", "\n");
    }
    public string TextJA(uint id)
    {
        CheckLoad();
        if (!LocalizationTable.ContainsKey(id)) 
            return string.Empty;
        if (LocalizationTable [id].JA == null)
            return string.Empty;
        return LocalizationTable[id].JA.Replace("[r]", "\n");
    }
    public string TextKO(uint id)
    {
        CheckLoad();
        if (!LocalizationTable.ContainsKey(id)) 
            return string.Empty;
        if (LocalizationTable [id].KO == null)
            return string.Empty;
        return LocalizationTable[id].KO.Replace("[r]", "\n");
    }
    public string TextDE(uint id)
    {
        CheckLoad();
        if (!LocalizationTable.ContainsKey(id)) 
            return string.Empty;
        if (LocalizationTable [id].DE == null)
            return string.Empty;
        return LocalizationTable[id].DE.Replace("[r]", "\n");
    }
    public string TextFR(uint id)
    {
        CheckLoad();
        if (!LocalizationTable.ContainsKey(id)) 
            return string.Empty;
        if (LocalizationTable [id].FR == null)
            return string.Empty;
        return LocalizationTable[id].FR.Replace("[r]", "\n");
    }
    public string TextIT(uint id)
    {
        CheckLoad();
        if (!LocalizationTable.ContainsKey(id)) 
            return string.Empty;
        if (LocalizationTable [id].IT == null)
            return string.Empty;
        return LocalizationTable[id].IT.Replace("[r]", "\n");
    }

    public static void AddTextLocalization(TextLocalization textlocalization) {
        TextLocalizationList.Add(textlocalization);
    }

    /// <summary>
    /// 切换游戏内语言
    /// </summary>
    /// <param name="language"></param>
    public static void ChangeLanguage(Language language) {
        // The language is stored first; then each registered component gets the enum value in
        // LanguageCheck and is asked to reapply its own ID.
        PlayerPrefsManager.NowLanguage = language.ToString();
        if (TextLocalizationList.Count > 0) {
            for (int i = 0; i < TextLocalizationList.Count; i++) {
                TextLocalizationList [i].LanguageCheck = language;
                TextLocalizationList [i].SetLocalization(TextLocalizationList [i].ID);
            }
        }
    }
}
