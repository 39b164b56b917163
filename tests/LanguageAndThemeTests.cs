/*
 * Checks the language selector, the use of cached translations when offline, and how the theme
 * shapes the configuration screen. Text and Flag use GameObject.Find with ?., so they give null
 * while the object is missing, and the Until polls can start before the UI exists. Each test
 * starts the game through Game.Start, or Game.Setup then Host.Start, and closes with Game.End.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[Collection("engine")]
public class LanguageAndThemeTests
{
    readonly Servers servers;
    public LanguageAndThemeTests(Servers servers) => this.servers = servers;

    static string Text(string name) => GameObject.Find(name)?.GetComponent<TMP_Text>().text;
    static Sprite Flag => GameObject.Find("SelectedLangImage")?.GetComponent<Image>().sprite;

    // Translations fetched and cached; the selector opens, picks English with its flag and closes; texts follow each change; an unknown language is logged.
    [Fact]
    public void SelectorSwitchesLanguage()
    {
        var dir = Game.Start(servers);
        Game.Until(() => Flag != null);
        // French is the starting language, and the fetched translations are already cached in
        // langs.json.
        Assert.Equal("flag_french", Flag.name);
        Assert.Contains("Jouer", File.ReadAllText(Path.Combine(dir, "langs.json")));
        Game.Click("LangDropdownButton");
        // While the dropdown is open, its arrow sits at identity rotation.
        Assert.Equal(Quaternion.identity, Game.Find("LangArrow").transform.localRotation);
        Game.Click("LangButton_english");
        Assert.Equal("flag_english", Flag.name);
        // Picking a language closes the list, so the other language's button and the closer are
        // gone.
        Assert.Null(GameObject.Find("LangButton_french"));
        Assert.Null(GameObject.Find("LangDropdownCloser"));
        Game.Until(() => Text("PlayButtonLabel") == "Play", 120);
        Assert.Equal("Congratulations!", Text("HighScoreTitle"));
        var i18n = Object.FindObjectOfType<i18nManager>();
        // Switching back with setLang updates the texts at once, with no frame in between.
        i18n.setLang("french");
        Assert.Equal("Félicitations !", Text("HighScoreTitle"));
        // An unknown language leaves a message in logs.json.
        i18n.setLang("german");
        Game.Frame();
        Assert.Contains("No lang file found for german", File.ReadAllText(Path.Combine(dir, "logs.json")));
        Game.End();
    }

    // With the service down the cached translations are used, and the version label follows them.
    [Fact]
    public void CachedTranslationsUsedOffline()
    {
        var dir = Game.Setup(servers, online: false);
        // The cache holds only the French version label, and the label shows that text followed by
        // " : " and the app version.
        File.WriteAllText(Path.Combine(dir, "langs.json"), "{\"french\":{\"version\":\"Version du jeu\"}}");
        Host.Start();
        Game.Until(() => Text("VersionNumber") == "Version du jeu : 1.0.0");
        Game.End();
    }

    // Themed parts take the theme's colours and logos, toggle labels follow their toggle, the display flags hide their parts.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ThemeShapesConfiguration(bool display)
    {
        Game.Start(servers);
        var theme = Object.FindObjectOfType<AppManager>().Theme;
        // The flags are set before configuration mode is reached, so the configuration screen is
        // built with them.
        theme.DisplayConfigPublic = theme.DisplayConfigDifficulty = theme.DisplayConfigNbPlayers = theme.DisplayConfigConsigne = display;
        Game.Until(() => Object.FindObjectOfType<ModeManager>()?.CurrentMode is ModeConfiguration, 120);
        Game.Frames(0.5f);
        foreach (var part in new[] { "PublicRow", "DifficultyRow", "PlayersRow", "Consigne" })
            Assert.Equal(display, GameObject.Find(part) != null);
        // When the parts are shown, LogoConsigne is absent or has no sprite. When they are hidden,
        // it holds the theme's LogoText.
        Assert.Equal(display ? null : theme.LogoText, GameObject.Find("LogoConsigne")?.GetComponent<Image>().sprite);
        Assert.Equal(theme.Logo, Game.Find("Logo").GetComponent<Image>().sprite);
        Assert.Equal(theme.BackgroundColor, Game.Find("ConfigurationBackground").GetComponent<Image>().color);
        Assert.Equal(theme.SecondaryTextColor, Game.Find("ScoreTitle").GetComponent<TMP_Text>().color);
        var label = Game.Find("LivesToggleLabel").GetComponent<TMP_Text>();
        bool on = Game.Find("LivesToggle").GetComponent<Toggle>().isOn;
        // The lives label takes the accent colour while its toggle is on and the primary colour
        // while it is off, and it swaps after a click.
        Assert.Equal(on ? theme.AccentTextColor : theme.PrimaryTextColor, label.color);
        Game.Click("LivesToggle");
        Assert.Equal(on ? theme.PrimaryTextColor : theme.AccentTextColor, label.color);
        Game.End();
    }
}
