// Stand-in for Steamworks.NET and the Steam client with its servers: an app store, so it answers
// unpaid: SteamAPI.Init fails unless a test sets SteamStandIn.AppOwned. Leaderboards, stats,
// achievements and friends live in memory; call results and callbacks are delivered by
// SteamAPI.RunCallbacks, never inside the call. Without a network connection every call result
// reports an IO failure.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id) { m_SteamID = id; }

        public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
        public static bool operator !=(CSteamID a, CSteamID b) { return a.m_SteamID != b.m_SteamID; }
        public override bool Equals(object other) { return other is CSteamID id && id == this; }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
    }

    public struct SteamAPICall_t { public ulong m_SteamAPICall; }

    public struct SteamLeaderboard_t { public ulong m_SteamLeaderboard; }

    public struct SteamLeaderboardEntries_t { public ulong m_SteamLeaderboardEntries; }

    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal,
        k_ELeaderboardDataRequestGlobalAroundUser,
        k_ELeaderboardDataRequestFriends,
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodNone,
        k_ELeaderboardUploadScoreMethodKeepBest,
        k_ELeaderboardUploadScoreMethodForceUpdate,
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoreUploaded_t
    {
        public byte m_bSuccess;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nScore;
    }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        internal APIDispatchDelegate func;

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T> { func = func };
        }

        /// <summary>
        /// Each Set adds one more waiter, so a CallResult that is set twice fires for both calls.
        /// In Steamworks.NET, Set cancels the call it was waiting on before it takes the new one.
        /// </summary>
        public void Set(SteamAPICall_t hAPICall)
        {
            SteamStandIn.Await(hAPICall.m_SteamAPICall, result => func?.Invoke((T)result.Item1, result.Item2));
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        internal DispatchDelegate func;

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> c = new Callback<T> { func = func };
            SteamStandIn.callbacks.Add(c);
            return c;
        }
    }

    public static class SteamAPI
    {
        public static bool Init()
        {
            SteamStandIn.initialized = SteamStandIn.AppOwned;
            return SteamStandIn.initialized;
        }

        public static void RunCallbacks()
        {
            SteamStandIn.Deliver();
        }
    }

    public static class SteamUtils
    {
        public static bool IsSteamRunningOnSteamDeck() { return SteamStandIn.OnSteamDeck; }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return SteamStandIn.LocalUser; }
    }

    public static class SteamFriends
    {
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            return SteamStandIn.names.TryGetValue(steamIDFriend.m_SteamID, out string name) ? name : "[unknown]";
        }

        /// <summary>Opens the overlay: GameOverlayActivated_t with m_bActive 1 on the next RunCallbacks.</summary>
        public static void ActivateGameOverlay(string pchDialog)
        {
            if (SteamStandIn.initialized) SteamStandIn.Post(new GameOverlayActivated_t { m_bActive = 1 });
        }
    }

    public static class SteamUserStats
    {
        /// <summary>
        /// Stats count as received at once, and no UserStatsReceived_t callback is posted. Steam
        /// loads the stats from its servers and reports through that callback.
        /// </summary>
        public static bool RequestCurrentStats()
        {
            SteamStandIn.statsReceived = SteamStandIn.initialized;
            return SteamStandIn.initialized;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = SteamStandIn.stats.TryGetValue(pchName, out int v) ? v : 0;
            return SteamStandIn.statsReceived;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!SteamStandIn.statsReceived) return false;
            SteamStandIn.stats[pchName] = nData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = SteamStandIn.achievements.Contains(pchName);
            return SteamStandIn.statsReceived;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!SteamStandIn.statsReceived) return false;
            SteamStandIn.achievements.Add(pchName);
            return true;
        }

        /// <summary>
        /// Nothing is sent and no UserStatsStored_t callback follows. In Steam, StoreStats uploads
        /// the values and answers with that callback.
        /// </summary>
        public static bool StoreStats() { return SteamStandIn.statsReceived; }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            SteamStandIn.stats.Clear();
            if (bAchievementsToo) SteamStandIn.achievements.Clear();
            return SteamStandIn.statsReceived;
        }

        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            // Any non-empty name counts as found, and its board is created on the spot. Steam's
            // FindLeaderboard reports an unknown name as not found; only FindOrCreateLeaderboard
            // creates a board.
            bool found = !string.IsNullOrEmpty(pchLeaderboardName);
            return SteamStandIn.Result(new LeaderboardFindResult_t
            {
                m_hSteamLeaderboard = new SteamLeaderboard_t { m_SteamLeaderboard = found ? SteamStandIn.Board(pchLeaderboardName) : 0 },
                m_bLeaderboardFound = (byte)(found ? 1 : 0)
            });
        }

        /// <summary>KeepBest keeps the higher of the stored and the new score.</summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            // pScoreDetails and cScoreDetailsCount are ignored. KeepBest always treats the higher
            // score as better, while Steam judges "best" by the board's sort method, so an
            // ascending board would keep the lower score.
            bool online = Application.internetReachability != NetworkReachability.NotReachable;
            if (online)
            {
                Dictionary<ulong, int> board = SteamStandIn.boards[(int)hSteamLeaderboard.m_SteamLeaderboard - 1].Item2;
                ulong me = SteamStandIn.LocalUser.m_SteamID;
                bool keep = eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest && board.TryGetValue(me, out int old) && old >= nScore;
                if (!keep) board[me] = nScore;
            }
            return SteamStandIn.Result(new LeaderboardScoreUploaded_t { m_bSuccess = 1, m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore });
        }

        /// <summary>Global: ranks nRangeStart to nRangeEnd; around the user: the user's rank plus
        /// start to plus end; friends: the user and the friends. Ranks start at 1.</summary>
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            // Ranks always run from the highest score down, with ties going to the lower ID. Steam
            // ranks by the board's own sort method, which may be ascending.
            List<LeaderboardEntry_t> ranked = SteamStandIn.Ranked((int)hSteamLeaderboard.m_SteamLeaderboard);
            IEnumerable<LeaderboardEntry_t> chosen;
            switch (eLeaderboardDataRequest)
            {
                case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
                    chosen = ranked.Where(e => e.m_nGlobalRank >= nRangeStart && e.m_nGlobalRank <= nRangeEnd);
                    break;
                case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
                    int mine = ranked.FirstOrDefault(e => e.m_steamIDUser == SteamStandIn.LocalUser).m_nGlobalRank;
                    chosen = mine == 0 ? Enumerable.Empty<LeaderboardEntry_t>() : ranked.Where(e => e.m_nGlobalRank >= mine + nRangeStart && e.m_nGlobalRank <= mine + nRangeEnd);
                    break;
                default:
                    chosen = ranked.Where(e => e.m_steamIDUser == SteamStandIn.LocalUser || SteamStandIn.friends.Contains(e.m_steamIDUser.m_SteamID));
                    break;
            }
            SteamStandIn.downloads.Add(chosen.ToArray());
            return SteamStandIn.Result(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = (ulong)SteamStandIn.downloads.Count },
                m_cEntryCount = SteamStandIn.downloads[SteamStandIn.downloads.Count - 1].Length
            });
        }

        /// <summary>
        /// pDetails and cDetailsMax are ignored, so no details are filled in. Steam copies up to
        /// cDetailsMax detail values into pDetails.
        /// </summary>
        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            LeaderboardEntry_t[] entries = SteamStandIn.downloads[(int)hSteamLeaderboardEntries.m_SteamLeaderboardEntries - 1];
            pLeaderboardEntry = index < entries.Length ? entries[index] : default(LeaderboardEntry_t);
            return index < entries.Length;
        }
    }

    /// <summary>The stand-in's client and server state. Only tests set AppOwned, OnSteamDeck and
    /// call AddScore.</summary>
    public static class SteamStandIn
    {
        /// <summary>Whether the running Steam app owns the game; false unless a test sets it.</summary>
        public static bool AppOwned;
        public static bool OnSteamDeck;

        internal static bool initialized;
        internal static bool statsReceived;
        internal static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        internal static readonly HashSet<string> achievements = new HashSet<string>();
        /// <summary>
        /// The local user's persona name is the operating-system account name, not a Steam persona.
        /// </summary>
        internal static readonly Dictionary<ulong, string> names = new Dictionary<ulong, string> { { 76561190000000001, Environment.UserName } };
        internal static readonly HashSet<ulong> friends = new HashSet<ulong>();
        internal static readonly List<(string, Dictionary<ulong, int>)> boards = new List<(string, Dictionary<ulong, int>)>();
        internal static readonly List<LeaderboardEntry_t[]> downloads = new List<LeaderboardEntry_t[]>();
        internal static readonly List<object> callbacks = new List<object>();
        static readonly Dictionary<ulong, (object, bool)> results = new Dictionary<ulong, (object, bool)>();
        static readonly List<(ulong, Action<(object, bool)>)> waiting = new List<(ulong, Action<(object, bool)>)>();
        static readonly List<object> posted = new List<object>();
        static ulong nextCall;

        internal static CSteamID LocalUser { get { return new CSteamID(76561190000000001); } }

        /// <summary>Another player's score on the server's board.</summary>
        public static void AddScore(string leaderboard, string playerName, int score, bool friend)
        {
            ulong id = 76561190000000002 + (ulong)names.Count;
            names[id] = playerName;
            if (friend) friends.Add(id);
            boards[(int)Board(leaderboard) - 1].Item2[id] = score;
        }

        internal static ulong Board(string name)
        {
            int i = boards.FindIndex(b => b.Item1 == name);
            if (i < 0)
            {
                boards.Add((name, new Dictionary<ulong, int>()));
                i = boards.Count - 1;
            }
            return (ulong)(i + 1);
        }

        internal static List<LeaderboardEntry_t> Ranked(int board)
        {
            return boards[board - 1].Item2.OrderByDescending(e => e.Value).ThenBy(e => e.Key)
                .Select((e, i) => new LeaderboardEntry_t { m_steamIDUser = new CSteamID(e.Key), m_nScore = e.Value, m_nGlobalRank = i + 1 }).ToList();
        }

        internal static SteamAPICall_t Result(object result)
        {
            results[++nextCall] = (result, Application.internetReachability == NetworkReachability.NotReachable);
            return new SteamAPICall_t { m_SteamAPICall = nextCall };
        }

        internal static void Await(ulong call, Action<(object, bool)> handler) { waiting.Add((call, handler)); }

        internal static void Post(object callback) { posted.Add(callback); }

        internal static void Deliver()
        {
            foreach ((ulong call, Action<(object, bool)> handler) in waiting.ToArray())
            {
                waiting.Remove((call, handler));
                if (results.Remove(call, out (object, bool) result)) handler(result);
            }
            foreach (object callback in posted.ToArray())
            {
                posted.Remove(callback);
                foreach (object c in callbacks.ToArray())
                {
                    // Only Callback<GameOverlayActivated_t> listeners are ever called. A
                    // Callback<T> of any other type is registered but never dispatched, unlike
                    // Steam, which delivers every callback type it posts.
                    if (c is Callback<GameOverlayActivated_t> overlay && callback is GameOverlayActivated_t data) overlay.func(data);
                }
            }
        }
    }
}
