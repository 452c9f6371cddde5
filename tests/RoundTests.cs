using System.Collections.Generic;
using System.Linq;
using MoorhuhnCore.GameLibrary;
using Steamworks;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The round, aiming and shooting, the camera, audio, the remake.</summary>
public class RoundTests
{
    static void Fresh(string body, string dir = null) { global::Fresh.Run(typeof(RoundTests), body, dir); }

    static bool Playing(string clip)
    {
        // True if any source is playing a clip of that name.
        return Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);
    }

    [Fact]
    public void ARoundCountsDownPausesFinishesKeepsTheBestAndRestarts() { Fresh(nameof(Round)); }

    static IEnumerable<string> RoundSteps(Play g)
    {
        foreach (string s in Play.ToMainPanel) yield return s;
        yield return "click PlayEntry";
        yield return "mouse 960 540";
        yield return "frames 2";
        yield return "show";
        Assert.Contains("scene GameplayScene state Playing timeScale 1", g.Out);
        // A round starts at 1:30 with time running.
        Assert.Equal("1:30", g.Text("TimeText"));
        Assert.Equal("0", g.Text("ScoreText"));
        foreach (string s in Play.Click(1)) yield return s;
        yield return "show";
        // Reloading at 0 points leaves the score at 0.
        Assert.Equal("0", g.Text("ScoreText"));
        foreach (string s in g.ShootAt("PumpkinHat")) yield return s;
        yield return "press Pause";
        yield return "frames 1";
        yield return "show";
        string pausedAt = g.Text("TimeText");
        yield return "frames 60";
        yield return "show";
        Assert.Contains("state Paused timeScale 0", g.Out);
        Assert.Equal("Paused", g.Text("PausedText"));
        // The clock stands still while paused.
        Assert.Equal(pausedAt, g.Text("TimeText"));
        yield return "click ResumeButton";
        yield return "frames 1";
        yield return "disconnect";
        yield return "show";
        // A disconnect during play pauses the game.
        Assert.Contains("state Paused", g.Out);
        yield return "press UICancel";
        yield return "frames 2";
        yield return "overlay";
        yield return "frames 2";
        yield return "show";
        // The overlay opening leaves the game paused too.
        Assert.Contains("state Paused", g.Out);
        yield return "click ResumeButton";
        yield return "frames 1";
        Assert.Equal(1, Time.timeScale);
        // Waits at most 200 x 30 frames for 0:11 to show.
        for (int i = 0; i < 200 && g.Text("TimeText") != "0:11"; i++)
        {
            yield return "frames 30";
            yield return "show";
        }
        Assert.Equal("0:11", g.Text("TimeText"));
        Assert.False(Playing("Tick"));
        Assert.NotEqual(Color.red, Play.Get<TMP_Text>("TimeText").color);
        // Within 90 frames after 0:11, the clock turns red and the tick starts; neither happens
        // before.
        for (int i = 0; i < 90 && Play.Get<TMP_Text>("TimeText").color != Color.red; i++) yield return "frames 1";
        Assert.True(Playing("Tick"));
        // Up to 620 frames, about ten seconds, for the round to end.
        for (int i = 0; i < 620 && GameManagerScript.Instance.GetCurrentState() != GameState.GameOver; i++) yield return "frames 1";
        Assert.True(Playing("TimeOver") && !Playing("Tick"));
        yield return "show";
        Assert.Contains("state GameOver timeScale 0", g.Out);
        Assert.Equal("0:00", g.Text("TimeText"));
        Assert.Equal("15", g.Text("FinalScoreText"));
        // The best on show is the one from before this round, while the saved best is already 15.
        Assert.Equal("0", g.Text("BestScoreText"));
        Assert.True(Playing("OriginalTheme"));
        Assert.Equal(15, PlayerPrefs.GetInt("MoorhuhnOriginalBestScore"));
        yield return "click FinishRestartButton";
        yield return "frames 2";
        yield return "show";
        Assert.Equal("1:30", g.Text("TimeText"));
        // 5400 frames at 60 a second is the full 1:30, here without points.
        yield return "frames 5400";
        yield return "show";
        Assert.Equal("0", g.Text("FinalScoreText"));
        Assert.Equal("15", g.Text("BestScoreText"));
        // A score of 0 leaves the best at 15.
        Assert.Equal(15, PlayerPrefs.GetInt("MoorhuhnOriginalBestScore"));
        yield return "click FinishMainMenuButton";
        yield return "frames 3";
        yield return "show";
        // Back in the menu, time runs again.
        Assert.Contains("scene MainMenuScene state MainMenu timeScale 1", g.Out);
        Assert.Equal("Play", g.Text("PlayText"));
    }

    static void Round() { Play.Run(RoundSteps); }

    [Fact]
    public void MouseAimsShootsEmptiesTheMagazineAndReloadsWithAPenalty() { Fresh(nameof(Mouse)); }

    static IEnumerable<string> MouseSteps(Play g)
    {
        yield return "load GameplayScene";
        yield return "mouse 960 700";
        yield return "frames 2";
        Vector3 aim = Camera.main.ScreenToWorldPoint(new Vector3(960, 700, 0));
        // The crosshair sits at the mouse's world position.
        Assert.Equal(aim.x, Play.Find("Crosshair").transform.position.x, 3);
        Assert.Equal(aim.y, Play.Find("Crosshair").transform.position.y, 3);
        yield return "show";
        foreach (string s in g.ShootAt("PumpkinHat")) yield return s;
        yield return "show";
        Assert.Equal("15", g.Text("ScoreText"));
        // The floating text shows the points gained.
        Assert.Equal("15", g.Text("FloatingText(Clone)"));
        foreach (string s in Play.Click(1)) yield return s;
        yield return "show";
        Assert.Equal("10", g.Text("ScoreText"));
        // Reloading with bullets left costs 5 points.
        Assert.Contains("FloatingText(Clone): -5", g.Out);
        Assert.True(Playing("Reload"));
        // At the top edge the eight shots hit nothing, and they empty the eight-round magazine.
        yield return "mouse 960 1075";
        for (int i = 0; i < 8; i++)
        {
            foreach (string s in Play.Click(0)) yield return s;
        }
        yield return "show";
        Assert.Equal("Reload!", g.Text("ReloadText"));
        // Bullet1 is the last to go, so its absence means the magazine is empty.
        Assert.Null(Play.Find("Bullet1"));
        yield return "frames 20";
        foreach (string s in Play.Click(0)) yield return s;
        Assert.True(Playing("EmptyClick"));
        foreach (string s in Play.Click(1)) yield return s;
        yield return "show";
        // Reloading an empty magazine costs nothing, so the score stays 10.
        Assert.Equal("10", g.Text("ScoreText"));
        Assert.False(g.Shows("ReloadText"));
        Assert.NotNull(Play.Find("Bullet8"));
    }

    static void Mouse() { Play.Run(MouseSteps); }

    [Fact]
    public void AGamepadAcceleratesCalibratesShootsAndPansTheCamera() { Fresh(nameof(Gamepad)); }

    static IEnumerable<string> GamepadSteps(Play g)
    {
        yield return "load GameplayScene";
        yield return "mouse 960 540";
        yield return "frames 2";
        Transform crosshair = Play.Find("Crosshair").transform;
        yield return "axis HorizontalMovement 1";
        yield return "frames 60";
        yield return "axis HorizontalMovement 0";
        // The menu's first frame saved its default crosshair speed, 3: full stick ramps from 0 by 3 a
        // second, so a second moves 3 x 3 x (60 x 61 / 2) / 3600 = 4.575, where an even speed of 1 moves 3.
        Assert.Equal(4.575f, crosshair.position.x, 2);
        yield return "press Calibrate";
        yield return "frames 1";
        // Calibrate puts the crosshair at the camera's x.
        Assert.Equal(Camera.main.transform.position.x, crosshair.position.x, 3);
        yield return "press Shoot";
        yield return "frames 1";
        // Shots take bullets from Bullet8 downwards.
        Assert.Null(Play.Find("Bullet8"));
        yield return "press Reload";
        yield return "frames 1";
        Assert.NotNull(Play.Find("Bullet8"));
        yield return "axis CameraHorizontalMovement 1";
        yield return "frames 60";
        yield return "axis CameraHorizontalMovement 0";
        // Full stick on the camera for 60 frames, one second, moves the rig 1 unit.
        Assert.Equal(1, Play.Find("CameraRig").transform.position.x, 2);
    }

    static void Gamepad() { Play.Run(GamepadSteps); }

    [Fact]
    public void TouchTapsShootSwipesPanAndReloadAndTheTouchButtonsFollow() { Fresh(nameof(Touching)); }

    static IEnumerable<string> TouchingSteps(Play g)
    {
        yield return "load GameplayScene";
        yield return "frames 2";
        yield return "show";
        Assert.False(g.Shows("ReloadTouchButtonLabel"));
        yield return "touch 960 1000 began";
        yield return "frames 1";
        yield return "touch 960 1000 ended";
        yield return "frames 2";
        yield return "show";
        Assert.Null(Play.Find("Bullet8"));
        // A tap shoots, and the reload label appears.
        Assert.Equal("Reload!", g.Text("ReloadTouchButtonLabel"));
        float camera = Play.Find("CameraRig").transform.position.x;
        yield return "touch 900 500 began";
        yield return "frames 1";
        yield return "touch 1200 500 moved";
        yield return "frames 1";
        yield return "touch 1500 500 moved";
        yield return "frames 1";
        yield return "touch 1500 500 ended";
        yield return "frames 2";
        // A swipe to the right pans the camera left and neither shoots nor reloads.
        Assert.True(Play.Find("CameraRig").transform.position.x < camera);
        Assert.Null(Play.Find("Bullet8"));
        yield return "touch 900 300 began";
        yield return "frames 1";
        yield return "touch 900 700 moved";
        yield return "frames 1";
        yield return "touch 900 700 ended";
        yield return "frames 2";
        // A vertical swipe reloads.
        Assert.NotNull(Play.Find("Bullet8"));
        yield return "touch 960 1000 began";
        yield return "frames 1";
        yield return "touch 960 1000 ended";
        yield return "click ReloadTouchButton";
        yield return "frames 2";
        // The touch reload button reloads as well.
        Assert.NotNull(Play.Find("Bullet8"));
        yield return "press Shoot";
        yield return "frames 1";
        yield return "show";
        Assert.False(g.Shows("ReloadTouchButtonLabel"));
    }

    static void Touching() { Play.Run(TouchingSteps); }

    [Fact]
    public void OnASteamDeckTheMouseActsAsTouch() { Fresh(nameof(Deck)); }

    static IEnumerable<string> DeckSteps(Play g)
    {
        yield return "load GameplayScene";
        yield return "frames 2";
        Assert.Equal(PlatformType.SteamDeck, GameManagerScript.Instance.currentPlatform);
        yield return "show";
        yield return "mouse " + g.At("PumpkinHat");
        yield return "mousedown 0";
        yield return "frames 1";
        yield return "mouseup 0";
        yield return "frames 1";
        yield return "show";
        // A mouse press and release counts as a tap and hits the hat.
        Assert.Equal("15", g.Text("ScoreText"));
        float camera = Play.Find("CameraRig").transform.position.x;
        foreach (string s in new[] { "mouse 500 500", "mousedown 0", "frames 1", "mouse 680 500", "frames 1", "mouse 690 560", "frames 1", "mouse 800 570", "frames 1", "mouseup 0", "frames 1", "show" }) yield return s;
        Assert.Equal("15", g.Text("ScoreText"));
        // A mouse drag pans like a swipe and fires no shot.
        Assert.True(Play.Find("CameraRig").transform.position.x < camera);
    }

    static void Deck()
    {
        // Set before Run, so the platform is a Steam Deck from the start.
        SteamStandIn.OnSteamDeck = true;
        Play.Run(DeckSteps);
    }

    [Fact]
    public void TheCameraScrollsAtTheEdgesStopsAtTheLevelsEndsShakesAndMovesTheParallaxLayers() { Fresh(nameof(Panning)); }

    static IEnumerable<string> PanningSteps(Play g)
    {
        yield return "load GameplayScene";
        yield return "mouse 1910 540";
        yield return "frames 2";
        Transform rig = Play.Find("CameraRig").transform;
        Transform sky = Play.Find("Sky").transform, hills = Play.Find("Hills").transform, meadow = Play.Find("Meadow").transform;
        Assert.True(rig.position.x > 0);
        yield return "frames 900";
        // At the right end the rig stops at 16 - 8.8889 = 7.1111.
        Assert.Equal(16 - 8.8889f, rig.position.x, 2);
        Assert.Equal(rig.position.x, sky.position.x, 2);
        // Hills move 8 / (32 - 17.7778) = 0.5625 of the rig's path, ending near 4; the sky follows
        // fully, and the meadow stays at 0.
        Assert.Equal(rig.position.x * 8 / (32 - 17.7778f), hills.position.x, 2);
        Assert.Equal(0, meadow.position.x, 2);
        yield return "mouse 5 540";
        yield return "frames 1800";
        // The left end mirrors the right.
        Assert.Equal(-(16 - 8.8889f), rig.position.x, 2);
        LevelManagerScript.Instance.ShakeCamera(1);
        yield return "frames 1";
        // A shake moves the camera off its rest point (0, 0, -10) inside the rig; 70 frames later
        // it is back.
        Assert.NotEqual(Vector3.zero, Camera.main.transform.localPosition - new Vector3(0, 0, -10));
        yield return "frames 70";
        Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.localPosition);
    }

    static void Panning() { Play.Run(PanningSteps); }

    [Fact]
    public void EightHundredPointsUnlockTheRemakeWhichHasItsOwnBoardAndMusic()
    {
        string dir = global::Fresh.NewDirectory();
        Fresh(nameof(Unlock), dir);
        Fresh(nameof(UnlockedAgain), dir);
    }

    static IEnumerable<string> UnlockSteps(Play g)
    {
        foreach (string s in Play.ToMainPanel) yield return s;
        // 799 points are one short of the unlock.
        foreach (string s in Play.ARound(799)) yield return s;
        yield return "show";
        Assert.False(g.Shows("RemakeUnlockedText"));
        Assert.Null(Play.Find("RemakeEntry"));
        foreach (string s in Play.ARound(800)) yield return s;
        yield return "show";
        Assert.StartsWith("Congratulations!", g.Text("RemakeUnlockedText"));
        Assert.False(g.Shows("PlayText"));
        yield return "frames 30";
        // The message's font size animates below 60 within 30 frames.
        Assert.True(Play.Get<TextMeshProUGUI>("RemakeUnlockedText").fontSize < 60);
        yield return "click RemakeUnlockedOkButton";
        yield return "frames 2";
        yield return "show";
        Assert.Equal("Play", g.Text("PlayText"));
        Assert.NotNull(Play.Find("RemakeEntry"));
    }

    static void Unlock() { Play.Run(UnlockSteps); }

    static IEnumerable<string> UnlockedAgainSteps(Play g)
    {
        foreach (string s in Play.AgainToMainPanel) yield return s;
        yield return "show";
        // The congratulation shows only once.
        Assert.False(g.Shows("RemakeUnlockedText"));
        yield return "press UIHorizontal";
        yield return "frames 2";
        yield return "press UIHorizontal";
        yield return "frames 2";
        yield return "show";
        // Once unlocked, the remake takes the second press, where Achievements sat while it was
        // hidden.
        Assert.Equal("Remake", g.Text("RemakeText"));
        yield return "press UISubmit";
        yield return "frames 2";
        Assert.True(Playing("RemakeTheme"));
        yield return "click PlayRemakeButton";
        yield return "frames 2";
        LevelManagerScript.Instance.AddPoints(40);
        yield return "frames 5400";
        // The full round, then 3 frames for the finish screen.
        yield return "frames 3";
        // The remake theme plays on through the finish.
        Assert.True(Playing("RemakeTheme"));
        Assert.Equal(40, PlayerPrefs.GetInt("MoorhuhnRemakeBestScore"));
        yield return "click FinishMainMenuButton";
        yield return "frames 3";
        yield return "show";
        Assert.Equal("The remake", g.Text("RemakeTitle"));
        var remakeBoard = OnlinePlatformManager.Instance.DownloadLeaderboardAsync(LeaderboardType.TopPlayers, 1, 10, "MoorhuhnRemake");
        var originalBoard = OnlinePlatformManager.Instance.DownloadLeaderboardAsync(LeaderboardType.TopPlayers, 1, 10, "MoorhuhnOriginal");
        yield return "frames 5";
        Assert.Equal("40", Assert.Single(remakeBoard.Result).score);
        // The remake's score goes to its own board only.
        Assert.Empty(originalBoard.Result);
    }

    static void UnlockedAgain() { Play.Run(UnlockedAgainSteps); }
}
