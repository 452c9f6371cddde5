/*
 * Drives the game from its start through the splash, the language choice, the main-menu carousel,
 * options, training and music. Each case is a static method that Fresh runs in a new load context,
 * so the game and engine state begin anew. A step method yields script commands to Play.Run and
 * checks the game between them. Because it is an iterator, each Assert runs only when the runner
 * asks for the step after the one yielded before it. Cases that share a directory from
 * Fresh.NewDirectory run one after another, so a later start reads the PlayerPrefs.json an earlier
 * one wrote. The culture argument sets the UI culture, which the game takes as the system
 * language.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MoorhuhnCore.GameLibrary;
using Steamworks;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>The start, the menu, languages, navigation, settings, training.</summary>
public class MenuTests
{
    /// <summary>
    /// Inside this class the name Fresh means this method, so global:: is needed to reach the Fresh
    /// class; body names a private static method, which Fresh.Run finds by reflection.
    /// </summary>
    static void Fresh(string body, string dir = null, string culture = "en-US") { global::Fresh.Run(typeof(MenuTests), body, dir, culture); }

    [Fact]
    public void WithoutSteamTheGameLogsTheFailedLoginAndQuits() { Fresh(nameof(NoSteam)); }

    static void NoSteam()
    {
        // Time.frameCount staying at 2 shows the game quit after the failed login within the first
        // two frames, and the 100 frames offered next never ran.
        Play p = Play.Run(g => new[] { "frames 2", "frames 100" }, owned: false);
        Assert.Contains("[warning] Login failed.", p.All);
        Assert.Contains("[quit]", p.All);
        Assert.Equal(2, Time.frameCount);
    }

    [Fact]
    public void StartSetsPlatformFrameRatePhysicsLoginStatsAndSystemLanguage()
    {
        // Both starts share one directory: the first, under de-DE, picks German although the
        // player chose nothing, and the second, under en-US, shows that an unchosen language
        // follows the system culture again.
        string dir = global::Fresh.NewDirectory();
        Fresh(nameof(Start), dir, "de-DE");
        Fresh(nameof(SystemLanguageChanged), dir, "en-US");
    }

    static void Start()
    {
        Play p = Play.Run(g => new[] { "frames 2" });
        Assert.Contains("[log] Login successful.", p.All);
        Assert.Equal(PlatformType.Standalone, GameManagerScript.Instance.currentPlatform);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(SimulationMode2D.Script, Physics2D.simulationMode);
        Assert.True(SteamUserStats.GetStat("GamesPlayed", out int _));
        Assert.Equal(LocalizerLanguage.Enum.German, LocalizerResource.Instance.CurrentLanguage);
    }

    static void SystemLanguageChanged()
    {
        Play.Run(g => new[] { "frames 2" });
        Assert.Equal(LocalizerLanguage.Enum.English, LocalizerResource.Instance.CurrentLanguage);
    }

    [Fact]
    public void MenuFlowsFromSplashThroughLanguageToMainAndExitSavesAndQuits() { Fresh(nameof(MenuFlow)); }

    static IEnumerable<string> MenuFlowSteps(Play g)
    {
        // The splash is still up after 30 frames and leaves only when its panel gets
        // onFinishAnimation; the language panel then opens on English, from the en-US culture, and
        // its select button leads to the main menu.
        yield return "frames 2";
        yield return "show";
        Assert.Equal("Get ready!", g.Text("SplashText"));
        Assert.Contains("state SplashScreen", g.Out);
        yield return "frames 30";
        yield return "show";
        Assert.True(g.Shows("SplashText"));
        yield return "send SplashPanel onFinishAnimation";
        yield return "frames 2";
        yield return "show";
        Assert.Equal("English", g.Text("LanguageName"));
        Assert.Contains("state MainMenu", g.Out);
        yield return "click SelectLanguageButton";
        yield return "frames 2";
        yield return "show";
        Assert.Equal("Play", g.Text("PlayText"));
        // On a new save, with nothing bought or unlocked, neither the remove-ads label nor the
        // remake entry is shown.
        Assert.False(g.Shows("RemoveAdsButtonLabel"));
        Assert.False(g.Shows("RemakeText"));
        // Billing never initializes with the purchasing classes these tests load, so restoring
        // fails, and the failure dialog replaces the menu until its OK button is clicked.
        yield return "click RestorePurchaseButton";
        yield return "frames 1";
        yield return "show";
        Assert.Equal("No purchase could be restored.", g.Text("RestoreFailedText"));
        Assert.False(g.Shows("PlayText"));
        yield return "click RestoreFailedOkButton";
        // The first click on an entry brings it to the front of the carousel and the second runs
        // it, so Exit takes two clicks, as Options does in CarouselSteps.
        yield return "click ExitEntry";
        yield return "click ExitEntry";
    }

    static void MenuFlow()
    {
        Play p = Play.Run(MenuFlowSteps);
        Assert.True(p.All.Trim().EndsWith("[quit]") && !p.ReadToEnd);
        // Exit wrote PlayerPrefs.json into the working directory; index 0 is the English chosen on
        // the language panel.
        Assert.Contains("\"SelectedLangIndex\":0", File.ReadAllText("PlayerPrefs.json"));
    }

    [Fact]
    public void AfterARemakeRoundTheMenuOpensOnTheRemakePanel() { Fresh(nameof(AfterRemake)); }

    static IEnumerable<string> AfterRemakeSteps(Play g)
    {
        foreach (string s in Play.ToMainPanel) yield return s;
        // The remake round is loaded directly; leaving it through the pause menu makes the menu
        // open on the remake panel with its splash, not on the carousel.
        yield return "load RemakeGameplayScene";
        yield return "frames 2";
        yield return "press Pause";
        yield return "frames 1";
        yield return "click MainMenuButton";
        yield return "frames 3";
        yield return "show";
        Assert.Equal("The remake", g.Text("RemakeTitle"));
        Assert.False(g.Shows("PlayText"));
        Assert.True(Play.Find("RemakeSplash").activeSelf);
        yield return "send RemakePanel onFinishAnimation";
        // Finishing the panel's animation removes the splash object, so Find gives null from here
        // on.
        Assert.Null(Play.Find("RemakeSplash"));
        yield return "click RemakeBackButton";
        yield return "frames 1";
        yield return "press UIHorizontal";
        yield return "frames 1";
        // The remake is unlocked and button 2 is shown from the test; opening an entry again
        // through the carousel still finds no splash, because it is not rebuilt within this start.
        GameManagerScript.Instance.UnlockMoorhuhnRemake();
        Play.Get<MainMenuButtonSelector>("MenuSelector").ShowButton(2);
        yield return "press UIHorizontal";
        yield return "frames 2";
        yield return "press UISubmit";
        yield return "frames 2";
        Assert.Null(Play.Find("RemakeSplash"));
    }

    static void AfterRemake() { Play.Run(AfterRemakeSteps); }

    [Fact]
    public void LanguagesCycleAndWrapAndTheChoiceWinsOnTheNextStart()
    {
        string dir = global::Fresh.NewDirectory();
        Fresh(nameof(ChooseGerman), dir, "de-DE");
        Fresh(nameof(GermanAgain), dir, "en-US");
    }

    static IEnumerable<string> ChooseGermanSteps(Play g)
    {
        yield return "frames 2";
        yield return "show";
        // Under de-DE the first start already speaks German before any language is chosen.
        Assert.Equal("Mach dich bereit!", g.Text("SplashText"));
        yield return "send SplashPanel onFinishAnimation";
        yield return "frames 2";
        yield return "click PreviousLanguageButton";
        yield return "frames 1";
        yield return "show";
        Assert.Equal("简体中文", g.Text("LanguageName"));
        yield return "click NextLanguageButton";
        yield return "press UIHorizontal";
        yield return "frames 1";
        yield return "show";
        Assert.Equal("Deutsch", g.Text("LanguageName"));
        // The panel title follows the language on show before it is submitted.
        Assert.Equal("Wähle deine Sprache", g.Text("LanguageTitle"));
        // UISubmit acts as the select button: it keeps the choice and opens the main menu, now in
        // German.
        yield return "press UISubmit";
        yield return "frames 2";
        yield return "show";
        Assert.Equal("Spielen", g.Text("PlayText"));
    }

    static void ChooseGerman() { Play.Run(ChooseGermanSteps); }

    static IEnumerable<string> GermanAgainSteps(Play g)
    {
        // Started under en-US in the same directory, the saved German choice wins over the system
        // culture and the language panel is skipped.
        foreach (string s in Play.AgainToMainPanel) yield return s;
        yield return "show";
        Assert.Equal("Spielen", g.Text("PlayText"));
        Assert.False(g.Shows("LanguageName"));
        yield return "load GameplayScene";
        yield return "frames 2";
        yield return "show";
        // The round's opening message is German too, so the choice reaches the gameplay scene.
        Assert.Equal("Los!", g.Text("MessageText"));
    }

    static void GermanAgain() { Play.Run(GermanAgainSteps); }

    [Fact]
    public void TheCarouselMovesSkipsHiddenEntriesWrapsAndRuns() { Fresh(nameof(Carousel)); }

    static IEnumerable<string> CarouselSteps(Play g)
    {
        foreach (string s in Play.ToMainPanel) yield return s;
        Assert.True(Play.Find("SelectorHighlight").activeSelf);
        // UIHorizontal steps the carousel one entry at a time: Play, then Leaderboard, then
        // Achievements.
        yield return "press UIHorizontal";
        yield return "frames 2";
        yield return "show";
        Assert.Equal("Leaderboard", g.Text("LeaderboardText"));
        yield return "press UIHorizontal";
        yield return "frames 2";
        yield return "show";
        Assert.Equal("Achievements", g.Text("AchievementsText"));
        // A rightward drag of 300 pixels steps back one entry, from Achievements to Leaderboard.
        yield return "drag MenuSelector 1200 500 1500 520";
        yield return "frames 1";
        yield return "show";
        Assert.Equal("Leaderboard", g.Text("LeaderboardText"));
        // Leftward drags step the other way; four of them from Leaderboard wrap round to Play.
        yield return "drag MenuSelector 1200 500 900 500";
        yield return "drag MenuSelector 1200 500 900 500";
        yield return "drag MenuSelector 1200 500 900 500";
        yield return "drag MenuSelector 1200 500 900 500";
        yield return "frames 1";
        yield return "show";
        Assert.Equal("Play", g.Text("PlayText"));
        // A vertical drag of the same length leaves the carousel where it is.
        yield return "drag MenuSelector 1200 500 1200 900";
        yield return "frames 1";
        yield return "show";
        Assert.Equal("Play", g.Text("PlayText"));
        // The first click only brings Options to the front; the second opens the options panel and
        // gives the sound slider the EventSystem's selection.
        yield return "click OptionsEntry";
        yield return "frames 1";
        yield return "show";
        Assert.Equal("Options", g.Text("OptionsText"));
        yield return "click OptionsEntry";
        yield return "frames 2";
        yield return "show";
        Assert.Equal(Play.Find("SoundSlider"), UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
        yield return "click OptionsBackButton";
        yield return "frames 2";
        // Back on the carousel with Options in front, one leftward drag brings Exit forward, and a
        // click on the selector runs it; Carousel checks for that quit.
        yield return "drag MenuSelector 1200 500 900 500";
        yield return "click MenuSelector";
    }

    static void Carousel()
    {
        Play p = Play.Run(CarouselSteps);
        Assert.True(p.All.Trim().EndsWith("[quit]") && !p.ReadToEnd);
    }

    [Fact]
    public void SettingsAreSavedKeptInStepAndReadByTheRound()
    {
        string dir = global::Fresh.NewDirectory();
        Fresh(nameof(Settings), dir);
        Fresh(nameof(SettingsKept), dir);
        Fresh(nameof(SettingsKeptAgain), dir);
    }

    static IEnumerable<string> SettingsSteps(Play g)
    {
        foreach (string s in Play.ToMainPanel) yield return s;
        // The mixer is a private static field of GameScenes, so it is read by reflection; it
        // starts at 0 dB.
        AudioMixer mixer = (AudioMixer)typeof(GameScenes).GetField("mixer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        Assert.True(mixer.GetFloat("MasterVolume", out float db) && db == 0);
        yield return "click OptionsEntry";
        yield return "click OptionsEntry";
        yield return "slider SoundSlider 0.1";
        mixer.GetFloat("MasterVolume", out db);
        // A slider value of 0.1 gives -20 dB, which is 20 × log10(0.1), checked to three decimals.
        Assert.Equal(-20, db, 3);
        yield return "slider CrosshairSpeedSlider 7";
        yield return "slider SwipeSpeedSlider 1.5";
        yield return "toggle MotionToggle off";
        // The training panel opens with the option sliders' values, and moving one of its sliders
        // writes the same saved key, so SwipeSpeed becomes 1.
        yield return "click TrainingButton";
        Assert.Equal(7, Play.Get<Slider>("TrainingCrosshairSpeedSlider").value);
        Assert.Equal(1.5f, Play.Get<Slider>("TrainingSwipeSpeedSlider").value);
        yield return "slider TrainingSwipeSpeedSlider 1";
        Assert.Equal(1, PlayerPrefs.GetFloat("SwipeSpeed"));
        Assert.Equal(0, PlayerPrefs.GetInt("EnableMotion"));
        Assert.Equal(0.1f, PlayerPrefs.GetFloat("SoundSlider"));
        // The mixer is reset here, so the -20 dB read after loading proves that the round applies
        // the saved volume again.
        mixer.SetFloat("MasterVolume", 0);
        yield return "load GameplayScene";
        yield return "mouse 960 540";
        yield return "frames 2";
        mixer.GetFloat("MasterVolume", out db);
        Assert.Equal(-20, db, 3);
        float x = Play.Find("Crosshair").transform.position.x;
        // Held at 0.3 for 60 frames with crosshair speed 7, the crosshair should move by 0.3 × 7 =
        // 2.1, checked to one decimal.
        yield return "axis HorizontalMovement 0.3";
        yield return "frames 60";
        yield return "axis HorizontalMovement 0";
        Assert.Equal(x + 0.3f * 7, Play.Find("Crosshair").transform.position.x, 1);
        // This start ends with a quit; the next one in the same directory reads what it saved.
        yield return "quit";
    }

    static void Settings() { Play.Run(SettingsSteps); }

    /// <summary>The next start has the values of the one that quit; the input then runs out, as
    /// when the player closes the game.</summary>
    static IEnumerable<string> SettingsKeptSteps(Play g)
    {
        foreach (string s in Play.AgainToMainPanel) yield return s;
        yield return "click OptionsEntry";
        yield return "click OptionsEntry";
        Assert.Equal(0.1f, Play.Get<Slider>("SoundSlider").value);
        Assert.Equal(7, Play.Get<Slider>("CrosshairSpeedSlider").value);
        Assert.Equal(1, Play.Get<Slider>("SwipeSpeedSlider").value);
        yield return "slider SoundSlider 0.5";
    }

    static void SettingsKept() { Play.Run(SettingsKeptSteps); }

    static void SettingsKeptAgain()
    {
        // The 0.5 was set just before the previous start's input ran out without a quit, and it is
        // still there.
        Play.Run(g => Play.AgainToMainPanel.Concat(new[] { "click OptionsEntry", "click OptionsEntry" }));
        Assert.Equal(0.5f, Play.Get<Slider>("SoundSlider").value);
    }

    [Fact]
    public void MusicFollowsThePanelsAndButtonSoundsAreThrottled() { Fresh(nameof(Audio)); }

    static IEnumerable<string> AudioSteps(Play g)
    {
        foreach (string s in Play.ToMainPanel) yield return s;
        AudioSource original = Play.Get<AudioSource>("OriginalMusic"), remake = Play.Get<AudioSource>("RemakeMusic");
        AudioSource click = Play.Get<AudioSource>("ButtonSound");
        Assert.True(original.isPlaying && !remake.isPlaying);
        // Setting the last level to the remake before reloading the menu makes it open as after a
        // remake round, playing the remake music.
        GameManagerScript.Instance.lastPlayedLevel = LevelsEnum.MoorhuhnRemake;
        yield return "load MainMenuScene";
        yield return "frames 3";
        Assert.True(remake.isPlaying && !original.isPlaying);
        // Going back to the carousel switches to the original music within six frames.
        yield return "click RemakeBackButton";
        yield return "frames 6";
        Assert.True(original.isPlaying && !remake.isPlaying);
        // The back click played the button sound; a click right after it leaves the sound where it
        // was, and a click twelve frames later starts it again from 0.
        float clicked = click.time;
        yield return "click LeaderboardEntry";
        Assert.Equal(clicked, click.time);
        yield return "frames 12";
        yield return "click LeaderboardEntry";
        Assert.Equal(0, click.time);
    }

    static void Audio() { Play.Run(AudioSteps); }

    [Fact]
    public void TrainingCountsHitsAndMisses() { Fresh(nameof(Training)); }

    static IEnumerable<string> TrainingSteps(Play g)
    {
        foreach (string s in Play.ToMainPanel) yield return s;
        yield return "click OptionsEntry";
        yield return "click OptionsEntry";
        yield return "click TrainingButton";
        yield return "frames 1";
        // Clicks go to the chicken before and after EnableCanBeShoot is sent to it, then to an
        // empty spot in the area and twice to the second target; together they make two hits and
        // two misses.
        yield return "click Training1Chicken";
        yield return "send Training1Chicken EnableCanBeShoot";
        yield return "click Training1Chicken";
        yield return "click TrainingArea";
        yield return "frames 300";
        yield return "click Training2Target";
        yield return "click Training2Target";
        yield return "show";
        Assert.Equal("2", g.Text("TrainingHits"));
        Assert.Equal("2", g.Text("TrainingMisses"));
    }

    static void Training() { Play.Run(TrainingSteps); }
}
