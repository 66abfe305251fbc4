/*
 * Tests the Translations component: lookups by key with an English fallback for unknown languages,
 * replacement of text in UI Text objects named after a key, and a scan of every source file under
 * src for literal getTranslation keys.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TranslationsTests : Scene
{
    Translations load(string language)
    {
        // Each test builds its own component and loads it, so loaded tables are never shared
        // between tests.
        Translations translations = new GameObject("GAME_DIRECTOR").AddComponent<Translations>();
        translations.loadTranslations(language);
        return translations;
    }

    [Fact]
    public void KnownKeysAreTranslatedAndUnknownOnesComeBackAsThemselves()
    {
        Translations translations = load("en");
        Assert.Equal("On", translations.getTranslation("SETTINGS_ON"));
        Assert.Contains("{LAPS}", translations.getTranslation("PITSTOP_IN_TEXT"));
        Assert.Equal("NO_SUCH_KEY", translations.getTranslation("NO_SUCH_KEY"));
    }

    [Fact]
    public void AnUnknownLanguageFallsBackToEnglish()
    {
        Assert.Equal("Off", load("xx").getTranslation("SETTINGS_OFF"));
    }

    [Fact]
    public void TextsNamedAfterAKeyAreReplaced()
    {
        Text named = new GameObject("LOADING_TEXT_CONNECTING").AddComponent<Text>();
        Text other = new GameObject("SCORE").AddComponent<Text>();
        other.text = "12";
        // The named text is inactive yet still replaced, while SCORE is not a key and keeps its
        // text.
        named.gameObject.SetActive(false);

        load("en");

        Assert.Equal("Connecting to the race", named.text);
        Assert.Equal("12", other.text);
    }

    [Fact]
    public void EveryKeyTheSourcesAskForIsInTheFile()
    {
        string src = Path.Combine(Repository.Root, "src");
        var keys = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
            .SelectMany(f => Regex.Matches(File.ReadAllText(f), "getTranslation\\(\"([^\"]+)\"\\)").Select(m => m.Groups[1].Value))
            .Distinct().ToList();
        Translations translations = load("en");

        Assert.NotEmpty(keys);
        // An unknown key comes back unchanged, so a key missing from the file shows up as a
        // translation equal to the key; calls with non-literal arguments are not found by the
        // pattern.
        Assert.All(keys, key => Assert.NotEqual(key, translations.getTranslation(key)));
    }
}
