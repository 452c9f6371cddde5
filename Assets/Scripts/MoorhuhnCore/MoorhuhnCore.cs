namespace MoorhuhnCore.GameLibrary
{
    public enum GameState
    {
        MainMenu,
        Playing,
        Paused,
        Freeze,
        GameOver,
        SplashScreen
    }

    public enum PlatformType
    {
        Android,
        iOS,
        NintendoSwitch,
        Standalone,
        SteamDeck
    }

    public enum LevelsEnum
    {
        Moorhuhn,
        MoorhuhnRemake
    }

    /// <summary>
    /// The leaderboard UI cycles through these in declaration order.
    /// </summary>
    public enum LeaderboardType
    {
        TopPlayers,
        AroundPlayer,
        PlayerFriends
    }
}

namespace MoorhuhnCore
{
    /// <summary>
    /// One downloaded leaderboard row; the score is kept as text for display.
    /// </summary>
    public class LeaderboardEntry
    {
        public int rank;
        public string playerName;
        public bool isLocalPlayer;
        public string score;
    }
}
