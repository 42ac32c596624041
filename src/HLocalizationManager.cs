/*
 * Maps string keys to text, starting from the bundled Table/HLocalizationCN table, which is
 * replaced by HCDNManager's HLocalizationCN.json when that read succeeds. The static Localize
 * calls look a key up and, unless the result parses as an integer, record it once: the string is
 * added to a list persisted in PlayerPrefsExt under ChineseTxt and appended as a line to
 * CatChineseText.txt in the persistent data folder. The constructor builds that list, so it must
 * run before anything is recorded.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class HLocalizationManager : Singleton<HLocalizationManager>
{
    private Dictionary<string, string> _all;

    private static string txtPath = Application.persistentDataPath + "/CatChineseText.txt";

    private static GameChinese gameChinese;
    private const string ChineseKey = "ChineseTxt";

    [Serializable]
    public class GameChinese{
        public List<string> content;
    }

    public HLocalizationManager()
    {
        // The bundled resource must exist, because its text is read without a null check.
        _Init();
        InitChineseTxt();
    }

    private void _Init()
    {
        TextAsset textAsset = Resources.Load("Table/HLocalizationCN") as TextAsset;
        _all = JsonMapper.ToObject<Dictionary<string, string>>(textAsset.text);
    }

    public IEnumerator LoadFromCache()
    {
        var isLoading = true;
        SingletonMono<HCDNManager>.Instance.ReadFile<Dictionary<string, string>>("HLocalizationCN.json", (isSuccess, data) =>
        {
            if (isSuccess)
            {
                try{
                    // On success the downloaded map replaces the bundled one wholesale; on failure
                    // the bundled map stays.
                    _all = data;
                }catch{

                }
            }
            isLoading = false;
        });

        while (isLoading)
        {
            yield return null;
        }
    }

    /// <summary>
    /// A missing key returns the key itself, so unknown keys show up as their own name.
    /// </summary>
    public string Get(string key)
    {
        if (_all != null && _all.ContainsKey(key))
            return _all[key];
        else
            return key;
    }

    public string Get(string key, params object[] args)
    {
        string str = Get(key);
        // For a missing key, the key itself is used as the format string.
        return string.Format(str, args);
    }

    public static string Localize(string key)
    {
        string content = Instance.Get(key);

        int number;
        if(!int.TryParse(content, out number)){
            AddTxtTextByContent(content);
        }

        return content;
    }

    public static string Localize(string key, params object[] args)
    {
        string content = Instance.Get(key, args);

        int number;
        if(!int.TryParse(content, out number)){
            AddTxtTextByContent(content);
        }

        return content;
    }

    /// <summary>
    /// 把内容写到文件里。
    /// </summary>
    /// <param name="txtText">Txt text.</param>
    public static void AddTxtTextByContent(string txtText)
    {
        // Empty strings and strings already recorded stop here, so each text reaches the file at
        // most once across sessions.
        if (!RecordChineseTxtToLocal(txtText)) {
            return;
        }

        StreamWriter sw;
        FileInfo t = new FileInfo(txtPath);
        if (!File.Exists(txtPath))
        {
            sw = t.CreateText();
        }
        else
        {
            sw = t.AppendText();
        }


        //以行的形式写入Text
        sw.WriteLine(txtText);
        //关闭流
        sw.Close();
        //销毁流
        sw.Dispose();
    }

    private void InitChineseTxt() {
        string saveString = PlayerPrefsExt.GetString(ChineseKey);
        if (!string.IsNullOrEmpty(saveString)) {
            gameChinese = JsonUtility.FromJson<GameChinese>(saveString);
        }
        if (gameChinese == null) {
            gameChinese = new GameChinese ();
            gameChinese.content = new List<string>();
        }
    }

    /// <summary>
    /// Adds the text to the saved list and writes the whole list back before reporting true.
    /// </summary>
    private static bool RecordChineseTxtToLocal(string content) {
        if (string.IsNullOrEmpty(content)) {
            return false;
        }
        if (gameChinese.content.Contains(content)) {
            return false;
        }
        gameChinese.content.Add(content);

        PlayerPrefsExt.SetString (ChineseKey, JsonUtility.ToJson (gameChinese));
        PlayerPrefsExt.Save ();

        return true;
    }
}
