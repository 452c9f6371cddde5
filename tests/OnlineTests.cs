/*
 * Checks the game's online side against the Steam classes the tests load: leaderboard pages and
 * filters, a failed score upload kept in the save and retried at the next start, and the stats and
 * achievements a finished round sets. Scores are seeded through SteamStandIn before the menu
 * opens. The offline and online script steps make requests fail or succeed between frames. Rows
 * and Rank read the leaderboard's row objects, whose first three children hold rank, name and
 * score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoorhuhnCore.GameLibrary;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Leaderboards, stats and achievements on the Steam stand-in.</summary>
public class OnlineTests
{
    /// <summary>
    /// global:: reaches the Fresh class past this method of the same name; no culture is passed, so
    /// every start runs under en-US.
    /// </summary>
    static void Fresh(string body, string dir = null) { global::Fresh.Run(typeof(OnlineTests), body, dir); }

    static List<LeaderboardElementScript> Rows()
    {
        return UnityEngine.Object.FindObjectsByType<LeaderboardElementScript>(FindObjectsSortMode.None).ToList();
    }

    static string Rank(LeaderboardElementScript row) { return row.transform.GetChild(0).GetComponent<TMP_Text>().text; }

    [Fact]
    public void TheLeaderboardShowsItsPagesStatesAndTheLocalRow() { Fresh(nameof(Boards)); }

    static IEnumerable<string> BoardsSteps(Play g)
    {
        // Player i gets 1000 − 20i, so ranks follow i and Player0 leads with 1000; players with i
        // divisible by 5 (0, 5, …, 40) are marked, and later they and the local player make up the
        // friends board.
        for (int i = 0; i < 45; i++) SteamStandIn.AddScore("MoorhuhnOriginal", "Player" + i, 1000 - 20 * i, i % 5 == 0);
        foreach (string s in Play.ToMainPanel) yield return s;
        yield return "offline";
        yield return "click LeaderboardEntry";
        yield return "click LeaderboardEntry";
        yield return "frames 1";
        yield return "show";
        // Offline, the board first shows its loading animation and, five frames later, the error
        // in its place.
        Assert.True(g.Shows("LoadingAnimation"));
        yield return "frames 5";
        yield return "show";
        Assert.Equal("The leaderboard could not be loaded.", g.Text("ErrorText"));
        Assert.False(g.Shows("LoadingAnimation"));
        yield return "online";
        yield return "click AroundPlayerToggle";
        yield return "frames 5";
        yield return "show";
        // Before any round the local player has no score, so the around-player filter shows the
        // empty text.
        Assert.Equal("No scores yet.", g.Text("EmptyText"));
        Assert.False(g.Shows("ErrorText"));
        yield return "click TopPlayersToggle";
        yield return "frames 5";
        // Top players loads one page of 20 rows.
        Assert.Equal(20, Rows().Count);
        yield return "click LeaderboardBackButton";
        yield return "frames 2";

        // A round of 505 points puts the local player between Player24 (520) and Player25 (500),
        // at rank 26.
        foreach (string s in Play.ARound(505)) yield return s;
        yield return "click LeaderboardEntry";
        yield return "click LeaderboardEntry";
        yield return "frames 8";
        Assert.Equal(Enumerable.Range(1, 20).Select(r => r.ToString()), Rows().Select(Rank));
        Assert.NotNull(Play.Find("ScrollDownButton"));
        yield return "offline";
        // Scrolling to the bottom while offline loads nothing more, so 20 rows remain.
        yield return "scroll LeaderboardScroll 0";
        yield return "frames 8";
        Assert.Equal(20, Rows().Count);
        yield return "online";
        // Back online, the view is moved to the top and then to the bottom to ask for the next
        // page; the loading-more animation shows until ranks 1 to 40 are in.
        yield return "scroll LeaderboardScroll 1";
        yield return "scroll LeaderboardScroll 0";
        yield return "show";
        Assert.True(g.Shows("LoadingMoreAnimation"));
        yield return "frames 8";
        Assert.Equal(Enumerable.Range(1, 40).Select(r => r.ToString()), Rows().Select(Rank));
        yield return "scroll LeaderboardScroll 1";
        yield return "click LeaderboardBackButton";
        yield return "frames 2";
        yield return "click LeaderboardEntry";
        yield return "click LeaderboardEntry";
        yield return "frames 8";
        // Reopening the leaderboard starts again with only the first page.
        Assert.Equal(Enumerable.Range(1, 20).Select(r => r.ToString()), Rows().Select(Rank));
        yield return "scroll LeaderboardScroll 0";
        yield return "frames 8";
        // The local row is the one tinted yellow; its children give rank 26, the system user name
        // and 505.
        LeaderboardElementScript mine = Rows().Single(r => r.GetComponent<Image>().color == Color.yellow);
        Assert.Equal("26", Rank(mine));
        Assert.Equal(Environment.UserName, mine.transform.GetChild(1).GetComponent<TMP_Text>().text);
        Assert.Equal("505", mine.transform.GetChild(2).GetComponent<TMP_Text>().text);
        // The shoulder button switches to the around-player filter: ten rows on each side of rank
        // 26, so ranks 16 to 36.
        yield return "press ShoulderButtons1";
        yield return "frames 8";
        Assert.Equal(Enumerable.Range(16, 21).Select(r => r.ToString()), Rows().Select(Rank));
        Assert.True(Play.Get<Toggle>("AroundPlayerToggle").isOn);
        Assert.False(Play.Get<Toggle>("TopPlayersToggle").isOn);
        yield return "click FriendsToggle";
        yield return "frames 8";
        // Friends are the marked players plus the local one; marked players who scored below 505
        // move down one rank, so Player25 shows as 27 and Player40 as 42.
        Assert.Equal(new[] { "1", "6", "11", "16", "21", "26", "27", "32", "37", "42" }, Rows().Select(Rank));
        yield return "offline";
        yield return "click NextLeaderboardButton";
        yield return "frames 2";
        Assert.Equal(20, Rows().Count);
        Assert.True(Play.Get<Toggle>("TopPlayersToggle").isOn);
        yield return "click PreviousLeaderboardButton";
        yield return "frames 2";
        Assert.Equal(10, Rows().Count);
    }

    static void Boards() { Play.Run(BoardsSteps); }

    [Fact]
    public void AFailedUploadIsSavedAndRetriedAtTheNextLogin()
    {
        string dir = global::Fresh.NewDirectory();
        Fresh(nameof(UploadOffline), dir);
        Fresh(nameof(RetryOnline), dir);
    }

    static IEnumerable<string> UploadOfflineSteps(Play g)
    {
        foreach (string s in Play.ToMainPanel) yield return s;
        yield return "offline";
        foreach (string s in Play.ARound(120)) yield return s;
        // The failed upload is kept in the save as a flag plus the score, stored under the board's
        // name.
        Assert.Contains("[warning] Score upload failed. Saving locally.", g.All);
        Assert.True(SaveDataManager.GetObscuredBool("ScoreNotUploaded"));
        Assert.Contains("\"ScoreToUpload\":120", SaveDataManager.GetObscuredString("MoorhuhnOriginal"));
        yield return "load RemakeGameplayScene";
        yield return "frames 2";
        // The remake round ends while the game is still offline; its 90 points are saved under the
        // remake's board once the 5400 frames let the round run out.
        LevelManagerScript.Instance.AddPoints(90);
        yield return "frames 5400";
        Assert.Contains("\"ScoreToUpload\":90", SaveDataManager.GetObscuredString("MoorhuhnRemake"));
    }

    static void UploadOffline() { Play.Run(UploadOfflineSteps); }

    static IEnumerable<string> RetryOnlineSteps(Play g)
    {
        // The original's retry finds its board, then goes offline and fails again; the remake's
        // retry goes through.
        yield return "frames 1";
        yield return "offline";
        yield return "frames 1";
        yield return "online";
        yield return "frames 4";
        Assert.Contains("Retrying to upload saved score to Leaderboard: MoorhuhnRemake", g.All);
        // The flag stays set while a saved score is still not uploaded.
        Assert.True(SaveDataManager.GetObscuredBool("ScoreNotUploaded"));
        // By the time this download is read, the original's retry has gone through; the board
        // holds only 120 because each start begins with empty boards in its new load context.
        var board = OnlinePlatformManager.Instance.DownloadLeaderboardAsync(LeaderboardType.TopPlayers, 1, 10, "MoorhuhnOriginal");
        yield return "frames 6";
        Assert.Contains("Retrying to upload saved score to Leaderboard: MoorhuhnOriginal", g.All);
        Assert.False(SaveDataManager.GetObscuredBool("ScoreNotUploaded"));
        Assert.Equal("120", Assert.Single(board.Result).score);
    }

    static void RetryOnline() { Play.Run(RetryOnlineSteps); }

    [Fact]
    public void TheFinishAddsStatsAndUnlocksAchievementsTheOverlayOpensAndResetClearsThem() { Fresh(nameof(Achievements)); }

    static IEnumerable<string> AchievementsSteps(Play g)
    {
        foreach (string s in Play.ToMainPanel) yield return s;
        yield return "click PlayEntry";
        yield return "mouse 960 540";
        yield return "frames 2";
        yield return "show";
        // Only the pumpkin hat is shot and the points are added directly, so the round ends with
        // 300 points and no chicken killed.
        foreach (string s in g.ShootAt("PumpkinHat")) yield return s;
        LevelManagerScript.Instance.AddPoints(300);
        yield return "frames 5400";
        // The finished original round counts one game, unlocks the vegetarian and 300-point
        // achievements, and leaves the remake's vegetarian achievement locked.
        Assert.True(SteamUserStats.GetStat("STAT_GAMESPLAYED", out int played) && played == 1);
        SteamUserStats.GetStat("STAT_KILLEDCHICKENS", out int killed);
        Assert.Equal(0, killed);
        SteamUserStats.GetAchievement("ACH_VEGETARIAN", out bool vegetarian);
        SteamUserStats.GetAchievement("ACH_SCORE300", out bool score300);
        SteamUserStats.GetAchievement("ACH_SCORE600", out bool score600);
        Assert.True(vegetarian && score300 && !score600);
        SteamUserStats.GetAchievement("ACH_REMAKEVEGETARIAN", out bool remake);
        Assert.False(remake);
        yield return "click FinishMainMenuButton";
        yield return "frames 3";
        bool overlay = false;
        // The callback is held in a local, which the iterator keeps across its yields, so it stays
        // referenced while the overlay is opened.
        Callback<GameOverlayActivated_t> opened = Callback<GameOverlayActivated_t>.Create(c => overlay = c.m_bActive == 1);
        // From Play, two right steps reach Achievements, and its submit opens the overlay.
        yield return "press UIHorizontal";
        yield return "frames 2";
        yield return "press UIHorizontal";
        yield return "frames 2";
        yield return "press UISubmit";
        yield return "frames 2";
        Assert.True(overlay);
        // One more step reaches Options, where a submit opens the panel with the reset button,
        // which clears the stats and achievements.
        yield return "press UIHorizontal";
        yield return "frames 2";
        yield return "press UISubmit";
        yield return "frames 1";
        yield return "click ResetAchievementsButton";
        SteamUserStats.GetStat("STAT_GAMESPLAYED", out played);
        SteamUserStats.GetAchievement("ACH_SCORE300", out score300);
        Assert.True(played == 0 && !score300);
    }

    static void Achievements() { Play.Run(AchievementsSteps); }
}
