/*
 * Tests localization. Labels and the tutorial popup follow the saved language, and a change made
 * with ChangeLanguage survives a restart. HLocalizationManager falls back to the key and records
 * each new formatted text once in CatChineseText.txt. TextSpacing shifts characters within each
 * line.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageTests
{
    [Fact]
    public void ShownTextsFollowTheSavedLanguage()
    {
        using (var run = new GameRun())
        {
            // OldSave writes an earlier-format save that sets only the language.
            SettingsAndChannelTests.OldSave(run, "", "\"NowLanguage\":\"JA\"");
            Assert.Contains("TextInfo: Welcome!", Player.Show("PopupTutorial"));
            var label = new GameObject("CatName", typeof(Text)).AddComponent<TextLocalization>();
            label.ID = 1100002;
            // The text is checked only after a frame has run.
            Player.Wait(0.1f);
            Assert.Equal("Tabby", label.GetComponent<Text>().text);
            // Blanking the text first shows that ChangeLanguage rewrites a live label at once,
            // with no frame in between, and also updates the label's LanguageCheck.
            label.GetComponent<Text>().text = "";
            LocaliztionManager.ChangeLanguage(Language.EN);
            Assert.Equal("Tabby", label.GetComponent<Text>().text);
            Assert.Equal(Language.EN, label.LanguageCheck);
            Player.Wait(0.1f);
            // Reading the setting back after a restart shows the change was saved.
            run.Restart();
            Assert.Equal("EN", PlayerPrefsManager.NowLanguage);

            // A language the table has no column for shows no text.
            SettingsAndChannelTests.OldSave(run, "", "\"NowLanguage\":\"PT\"");
            Assert.Contains("TextInfo: \n", Player.Show("PopupTutorial"));
        }
    }

    [Fact]
    public void KeyedTextsFallBackToTheKeyAndAreRecordedOnce()
    {
        using (var run = new GameRun())
        {
            // An unknown key comes back unchanged.
            Assert.Equal("no_such_key", HLocalizationManager.Localize("no_such_key"));
            Assert.Equal("Buy the Sofa?", HLocalizationManager.Localize("apartment_buy_furniture_content", "Sofa"));
            // Localizing the same text twice must leave a single line in the file, and the numeric
            // key 42 is never written.
            HLocalizationManager.Localize("apartment_buy_furniture_content", "Sofa");
            HLocalizationManager.Localize("42");
            var lines = File.ReadAllLines(Path.Combine(run.DataDir, "CatChineseText.txt"));
            Assert.Single(lines, l => l == "Buy the Sofa?");
            Assert.DoesNotContain("42", lines);
        }
    }

    [Fact]
    public void TextSpacingWidensEachLineFromItsFirstCharacter()
    {
        using (new GameRun())
        {
            var text = new GameObject("Spaced").AddComponent<Text>();
            text.text = "ab\ncd";
            text.gameObject.AddComponent<TextSpacing>()._textSpacing = 10f;
            Player.Wait(0.1f);
            // The private _vertices list holds four vertices per character, so a takes 0 to 3, b 4
            // to 7, the newline 8 to 11, c 12 to 15 and d 16 to 19. The gap from a's vertex 1 to
            // b's vertex 0 is the 10-unit spacing. c starts exactly where a does, so the shift
            // begins again on each line.
            var v = ((List<UIVertex>)typeof(Graphic).GetField("_vertices", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(text)).Select(x => x.position.x).ToArray();
            Assert.Equal(10f, v[4] - v[1], 3);
            Assert.Equal(v[0], v[12]);
            Assert.Equal(10f, v[16] - v[13], 3);
        }
    }
}
