/*
 * Logs the player in to the current platform's leaderboard service, uploads scores and downloads
 * ranked entries, choosing the platform path from GameManagerScript.Instance.currentPlatform. The
 * public methods resolve a LeaderboardData by name, fall back to the entry at
 * defaultLeaderboardIndex, and pass it to the per-platform method. A score that cannot be sent is
 * saved as JSON under its leaderboard's name and marked by a shared ScoreNotUploaded flag.
 * LoginAsync replays those saved scores whenever the player is logged in. Only the Standalone and
 * SteamDeck paths call Steam; the Android, iOS and Switch methods return fixed results.
 */
using UnityEngine;
using System.Threading.Tasks;
using System.Collections.Generic;
using MoorhuhnCore;
using Steamworks;
using PlatformType = MoorhuhnCore.GameLibrary.PlatformType;
using LeaderboardType = MoorhuhnCore.GameLibrary.LeaderboardType;

[CreateAssetMenu(fileName = "OnlinePlatformManagerAsset.asset", menuName = "Create Online Platform Asset", order = 1)]
public class OnlinePlatformManager : ScriptableObject {
    /// <summary>
    /// Loaded on first access from a Resources asset, so every caller shares that one asset's
    /// configured leaderboards and login state.
    /// </summary>
    private static OnlinePlatformManager instance;
    private static readonly object _lock = new object();
    /// <summary>
    /// This flag is static and lets LoginAsync make overlapping calls wait instead of starting a
    /// second platform login. It is set before the platform await and cleared after it.
    /// </summary>
    private static bool loginInProgress = false;
    private bool isLoggedIn = false;
    private int uploadFailedScore = -1;

    public static OnlinePlatformManager Instance {
        get {
            // Double-checked lock: the outer check skips locking once loaded, and the inner one
            // stops two threads from both loading. If Resources.Load finds no asset it returns
            // null, and the next access tries again.
            if (instance == null) {
                lock (_lock) {
                    if (instance == null) {
                        instance = Resources.Load<OnlinePlatformManager>("OnlinePlatformManagerAsset");
                    }
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Configured in the inspector. Each LeaderboardName is also the save key for that
    /// leaderboard's pending score, and RetryFailedScoreUpload replaces entries with their saved
    /// copies.
    /// </summary>
    public List<LeaderboardData> leaderboardsData = new List<LeaderboardData>();
    /// <summary>
    /// Used whenever a name is empty or matches no entry. A value outside the list makes the List
    /// indexer throw ArgumentOutOfRangeException.
    /// </summary>
    public int defaultLeaderboardIndex = 0;



    /// <summary>
    /// Logs in to the selected store and leaderboard platform (Steam Leaderboards, Nintendo Ranking, Play Games, GameCenter) and retries saved failed score uploads.
    /// </summary>
    public void Login() {
        // The task is not awaited, so the caller moves on before login finishes and never sees the
        // result.
        LoginAsync();
    }

    /// <summary>
    /// Logs in to the selected store and leaderboard platform (Steam Leaderboards, Nintendo Ranking, Play Games, GameCenter) and retries saved failed score uploads (Task version).
    /// </summary>
    /// <returns>True if login succeded, False for errors.</returns>
    public async Task<bool> LoginAsync() {
        // Polls every 100 ms with no timeout. Waiting ends only when the running login clears the
        // flag.
        while (loginInProgress) {
            Debug.LogWarning("loginInProgress");
            await Task.Delay(100);
        }


        // An existing login skips the platform call but still replays saved scores.
        // DownloadLeaderboardAsync calls this method, so each of its calls also does this.
        if (isLoggedIn) {
            await RetryFailedScoreUpload();
            return true;
        }

        // Set before the first await, so a call that arrives during the platform login waits in
        // the loop above.
        loginInProgress = true;

        Debug.Log("Attempting to log in...");

        // Standalone and SteamDeck share the Steam login. Any other enum value counts as a failed
        // login.
        switch (GameManagerScript.Instance.currentPlatform) {
            case PlatformType.Android:
                isLoggedIn = await LoginAndroidAsync();
                break;
            case PlatformType.iOS:
                isLoggedIn = await LoginIOSAsync();
                break;
            case PlatformType.NintendoSwitch:
                isLoggedIn = await LoginSwitchAsync();
                break;
            case PlatformType.Standalone:
                isLoggedIn = await LoginStandaloneAsync();
                break;
            case PlatformType.SteamDeck:
                isLoggedIn = await LoginStandaloneAsync();
                break;
            default:
                isLoggedIn = false;
                break;
        }

        // Cleared before the retry pass, so waiting callers resume as soon as the platform login
        // has settled.
        loginInProgress = false;

        if (isLoggedIn) {
            Debug.Log("Login successful.");
            await RetryFailedScoreUpload();
        } else {
            Debug.LogWarning("Login failed.");
        }

        return isLoggedIn;
    }

    /// <summary>
    /// Uploads a player score on the online leaderboards, or saves it locally if the player is not logged in
    /// </summary>
    /// <param name="score">Score to be uploaded</param>
    public void UploadScore(int score) {
        // An empty name makes UploadScoreAsync use the default leaderboard. The task is not
        // awaited.
        UploadScoreAsync(score, "");
    }

    /// <summary>
    /// Uploads a player score on the specified online leaderboard, or saves it locally if the player is not logged in
    /// </summary>
    /// <param name="score">Score to be uploaded</param>
    public void UploadScore(int score, string LeaderboardName) {
        UploadScoreAsync(score, LeaderboardName);
    }

    /// <summary>
    /// Uploads a player score on the specified online leaderboard, or saves it locally if the player is not logged in (Task version)
    /// </summary>
    /// <param name="score">Score to be uploaded</param>
    /// <returns>True if score was uploaded, False if failed for any reasons.</returns>
    public async Task<bool> UploadScoreAsync(int score, string leaderboardName = "") {
        LeaderboardData leaderboardData = null;

        // Linear search where the first matching name wins. For example, "Weekly" with no such
        // entry falls through to leaderboardsData[defaultLeaderboardIndex].
        if (leaderboardName != string.Empty) {
            for (int i = 0; i < leaderboardsData.Count; i++) {
                if (leaderboardsData[i].LeaderboardName == leaderboardName) {
                    leaderboardData = leaderboardsData[i];
                    break;
                }
            }
        }

        if (leaderboardData == null) {
            leaderboardData = leaderboardsData[defaultLeaderboardIndex];
        }


        // No login is attempted here. The score is stored and only sent by the next successful
        // LoginAsync.
        if (!isLoggedIn) {
            SaveFailedScore(score, leaderboardData.LeaderboardName);
            return false;
        }

        bool result;

        // Same platform split as LoginAsync. Standalone and SteamDeck both go to Steam.
        switch (GameManagerScript.Instance.currentPlatform) {
            case PlatformType.Android:
                result = await UploadScoreAndroidAsync(score, leaderboardData);
                break;
            case PlatformType.iOS:
                result = await UploadScoreIOSAsync(score, leaderboardData);
                break;
            case PlatformType.NintendoSwitch:
                result = await UploadScoreSwitchAsync(score, leaderboardData);
                break;
            case PlatformType.Standalone:
                result = await UploadScoreStandaloneAsync(score, leaderboardData);
                break;
            case PlatformType.SteamDeck:
                result=await UploadScoreStandaloneAsync(score, leaderboardData);
            break;
            default:
                result = false;
                break;
        }

        if (result) {
            Debug.Log("Score uploaded successfully.");
        } else {
            Debug.LogWarning("Score upload failed. Saving locally.");
            // Only one pending score is kept per leaderboard. For example, a failed 120 followed
            // by a failed 90 leaves 90 pending, because each save overwrites ScoreToUpload and the
            // JSON key.
            SaveFailedScore(score, leaderboardData.LeaderboardName);
        }

        return result;
    }

    /// <summary>
    ///  Downloads a set range from the specified online leaderboard (Task version).
    /// </summary>
    /// <param name="leaderboardType">Reference the player's rank to download the leaderboard around the player (LeaderboardType.AroundPlayer) or the nth place (LeaderboardType.TopPlayers)</param>
    /// <param name="rangeStart">The rank number to start the leaderboard entry download from</param>
    /// <param name="rangeEnd">The rank number to stop the leaderboard entry downloading</param>
    /// <returns>A List containing all downloaded entries</returns>
    public async Task<List<LeaderboardEntry>> DownloadLeaderboardAsync(LeaderboardType leaderboardType, int rangeStart = 1, int rangeEnd = 50, string leaderboardName = "") {
        LeaderboardData leaderboardData = null;

        if (leaderboardName != string.Empty) {
            for (int i = 0; i < leaderboardsData.Count; i++) {
                if (leaderboardsData[i].LeaderboardName == leaderboardName) {
                    leaderboardData = leaderboardsData[i];
                    break;
                }
            }
        }

        // Same name-or-default resolution as UploadScoreAsync.
        if (leaderboardData == null) {
            leaderboardData = leaderboardsData[defaultLeaderboardIndex];
        }

        
        // Unlike an upload, a download logs in first, which also replays saved scores, and returns
        // null if login fails.
        if (!await LoginAsync()) {
            Debug.LogWarning("Cannot download leaderboard. User is not logged in.");
            return null;
        }

        // Callers must handle both null (Android, Switch, Steam failures) and an empty list (iOS
        // and unlisted platforms).
        switch (GameManagerScript.Instance.currentPlatform) {
            case PlatformType.Android:
                return await DownloadLeaderboardAndroidAsync(leaderboardType, leaderboardData, rangeStart, rangeEnd);
            case PlatformType.iOS:
                return await DownloadLeaderboardiOSAsync(leaderboardType, leaderboardData, rangeStart, rangeEnd);
            case PlatformType.NintendoSwitch:
                return await DownloadLeaderboardSwitchAsync(leaderboardType, leaderboardData, rangeStart, rangeEnd);
            case PlatformType.Standalone:
                return await DownloadLeaderboardStandaloneAsync(leaderboardType, leaderboardData, rangeStart, rangeEnd);
            case PlatformType.SteamDeck:
                return await DownloadLeaderboardStandaloneAsync(leaderboardType, leaderboardData, rangeStart, rangeEnd);
            default:
                return new List<LeaderboardEntry>();
        }
    }
    /// <summary>
    /// Shows the Android/iOS leaderboard UI (through ISocialPlatform.ShowLeaderboardUI).
    /// </summary>
    public void ShowISocialLeaderboard() {
        // Checks Unity's Social local user directly, independent of isLoggedIn.
        if (!Social.localUser.authenticated) {
            Debug.Log("User not authenticated. Cannot Show Leaderboard.");
            return;
        }

        Social.ShowLeaderboardUI();
    }
    /// <summary>
    /// Runs after each successful login check. Leaderboards are replayed one after another, each
    /// upload awaited before the next begins.
    /// </summary>
    private async Task RetryFailedScoreUpload() {
        
        // ScoreNotUploaded is one flag for all leaderboards. The per-name JSON keys decide which
        // leaderboards are actually replayed.
        if (SaveDataManager.GetObscuredBool("ScoreNotUploaded", false)) {
            // Cleared for this pass; every retry that fails sets it again through SaveFailedScore.
            SaveDataManager.DeleteSave("ScoreNotUploaded");
            for (int i = 0; i < leaderboardsData.Count; i++) {

                // An empty default means no score is saved for this leaderboard.
                string leaderboardDataJSON = SaveDataManager.GetObscuredString(leaderboardsData[i].LeaderboardName, "");

                if (leaderboardDataJSON != string.Empty) {
                    // Replaces the configured entry with the snapshot saved at failure time, so
                    // that snapshot's IDs and Enable flags are used for the retry.
                    leaderboardsData[i] = JsonUtility.FromJson<LeaderboardData>(leaderboardDataJSON);
                    // A failed retry calls SaveFailedScore again through UploadScoreAsync, setting
                    // the flag again and keeping the saved JSON for the next login.
                    if (await UploadScoreAsync(leaderboardsData[i].ScoreToUpload, leaderboardsData[i].LeaderboardName)) {

                        Debug.Log("Retrying to upload saved score to Leaderboard: " + leaderboardsData[i].LeaderboardName);
                        // Reached only on success. After a failure, UploadScoreAsync has already
                        // rewritten this key and the flag.
                        SaveDataManager.DeleteSave(leaderboardsData[i].LeaderboardName);
                        SaveDataManager.SaveAllData();
                        Debug.Log("Saved score uploaded successfully.");
                    }
                }
            }
        }
    }

    /// <summary>
    /// With a name, every entry with that name is updated, since the loop has no break. An
    /// unmatched name saves nothing. An empty name uses the default entry.
    /// </summary>
    private void SaveFailedScore(int score, string leaderboardName) {
        if (leaderboardName != string.Empty) {
            for (int i = 0; i < leaderboardsData.Count; i++) {
                if (leaderboardsData[i].LeaderboardName == leaderboardName) {
                    leaderboardsData[i].FailedUploadingScore = true;
                    leaderboardsData[i].ScoreToUpload = score;


                    // JsonUtility writes all public fields, including the HideInInspector ones, so
                    // FailedUploadingScore and ScoreToUpload travel with the IDs.
                    string json = JsonUtility.ToJson(leaderboardsData[i]);
                    SaveDataManager.SetObscuredString(leaderboardsData[i].LeaderboardName, json);
                    SaveDataManager.SetObscuredBool("ScoreNotUploaded", true);
                    // Written to storage at once, so the pending score survives even without a
                    // later save.
                    SaveDataManager.SaveAllData();
                }
            }
        } else {
            leaderboardsData[defaultLeaderboardIndex].FailedUploadingScore = true;
            leaderboardsData[defaultLeaderboardIndex].ScoreToUpload = score;


            string json = JsonUtility.ToJson(leaderboardsData[defaultLeaderboardIndex]);
            SaveDataManager.SetObscuredString(leaderboardsData[defaultLeaderboardIndex].LeaderboardName, json);
            SaveDataManager.SetObscuredBool("ScoreNotUploaded", true);
            SaveDataManager.SaveAllData();

        }
    }

    /// <summary>
    /// Writes the same JSON key and flag as the name-based overload, for the entry at
    /// LeaderboardIndex. Indexes outside the accepted range save nothing.
    /// </summary>
    private void SaveFailedScore(int score, int LeaderboardIndex) {
        if (LeaderboardIndex > 0 && LeaderboardIndex < leaderboardsData.Count) {
            leaderboardsData[LeaderboardIndex].FailedUploadingScore = true;
            leaderboardsData[LeaderboardIndex].ScoreToUpload = score;


            string json = JsonUtility.ToJson(leaderboardsData[LeaderboardIndex]);
            SaveDataManager.SetObscuredString(leaderboardsData[LeaderboardIndex].LeaderboardName, json);
            SaveDataManager.SetObscuredBool("ScoreNotUploaded", true);
            SaveDataManager.SaveAllData();
        }
    }
    #region Android
    /// <summary>
    /// Resolves to false, so isLoggedIn stays false on Android. Uploads there are saved locally and
    /// downloads return null.
    /// </summary>
    private async Task<bool> LoginAndroidAsync() {
        return false;
    }

    private async Task<bool> UploadScoreAndroidAsync(int score, LeaderboardData leaderboardData) {
        return false;
    }
    private async Task<List<LeaderboardEntry>> DownloadLeaderboardAndroidAsync(LeaderboardType leaderboardType, LeaderboardData leaderboardData, int rangeStart = 1, int rangeEnd = 50) {
        return null;
    }

    private async Task<int> GetAndroidplayerRank(LeaderboardData leaderboardData) {
        return -1;
    }
    #endregion


    #region Standalone
    /// <summary>
    /// Wraps the synchronous Steam check in an already-completed task.
    /// </summary>
    private Task<bool> LoginStandaloneAsync() {
        return Task.FromResult(LoginStandalone());
    }

    private bool LoginStandalone() {
        // Login succeeds exactly when SteamManager reports that Steam is initialized. No separate
        // sign-in step is made.
        if (SteamManager.Initialized) {
            return true;
        }

        // Without Steam the application quits. Unity ignores Application.Quit in the Editor, so
        // there the call simply continues as a failed login.
        Application.Quit();
        return false;
    }
  
    private async Task<bool> UploadScoreStandaloneAsync(int score, LeaderboardData leaderboardData) {


        // A leaderboard not enabled on Steam returns true without any request, so its scores count
        // as uploaded and are never saved as failed.
        if (leaderboardData.EnableOnSteam) {
            // Steam reports results through call-result callbacks that run when
            // SteamAPI.RunCallbacks processes them. This source turns that into the awaited task
            // below.
            var tcs = new TaskCompletionSource<bool>();

            // SteamLeaderboardID is passed as the leaderboard name to look up. The returned handle
            // is only the pending API call.
            var leaderboardHandle = SteamUserStats.FindLeaderboard(leaderboardData.SteamLeaderboardID);

            CallResult<LeaderboardFindResult_t> findResultCallback = CallResult<LeaderboardFindResult_t>.Create((findResult, bIOFailure) => {
                // m_bLeaderboardFound is a byte where 0 means no leaderboard with that name
                // exists.
                if (bIOFailure || findResult.m_bLeaderboardFound == 0) {
                    Debug.LogWarning("Failed to find leaderboard or IO error!");
                    tcs.TrySetResult(false);
                    return;
                }

                CallResult<LeaderboardScoreUploaded_t> uploadCallResult = CallResult<LeaderboardScoreUploaded_t>.Create((uploadCallback, bUploadFailure) => {
                    if (!bUploadFailure && uploadCallback.m_bSuccess != 0) {
                        Debug.Log("Score uploaded successfully!");
                        tcs.TrySetResult(true);
                    } else {
                        Debug.LogWarning("Failed to upload score!");
                        tcs.TrySetResult(false);
                    }
                });

                // KeepBest keeps the higher of the stored and new scores. For example, a stored
                // 500 and an upload of 300 leave 500, yet m_bSuccess can still report success,
                // which is all that is checked here. No detail values are attached.
                SteamAPICall_t uploadHandle = SteamUserStats.UploadLeaderboardScore(findResult.m_hSteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, null, 0);
                // Binds the upload handle to its callback. The callback then completes tcs.
                uploadCallResult.Set(uploadHandle);
            });

            findResultCallback.Set(leaderboardHandle);

            // No timeout applies: the method resumes only after the find and upload callbacks have
            // run.
            return await tcs.Task;
        }
        return true;
    }

    private async Task<List<LeaderboardEntry>> DownloadLeaderboardStandaloneAsync(LeaderboardType leaderboardType, LeaderboardData leaderboardData, int rangeStart = 1, int rangeEnd = 50) {
        // Disabled on Steam gives null, the same result as a failed download.
        if (!leaderboardData.EnableOnSteam) {
            return null;
        }

        var tcs = new TaskCompletionSource<List<LeaderboardEntry>>();

        SteamAPICall_t leaderboardLookupCall = SteamUserStats.FindLeaderboard(leaderboardData.SteamLeaderboardID);

        CallResult<LeaderboardFindResult_t> findResultCallback = CallResult<LeaderboardFindResult_t>.Create((pCallback, failure) => {
            if (!failure) {
                SteamAPICall_t leaderboardEntriesCall;

                // Global is the fallback for any LeaderboardType the switch below does not map.
                ELeaderboardDataRequest LeaderboardRequestType = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;

                //Download and generate a list of LeaderboardEntry from the Steam leaderboard
                CallResult<LeaderboardScoresDownloaded_t> entriesDownloadedCallback = CallResult<LeaderboardScoresDownloaded_t>.Create((entriesDataCallback, entryFailure) => {
                    if (!entryFailure) {
                        List<LeaderboardEntry> leaderboardEntries_temp = new List<LeaderboardEntry>();

                        // Entries are read by index from 0 to m_cEntryCount - 1 out of the
                        // downloaded handle.
                        for (int i = 0; i < entriesDataCallback.m_cEntryCount; i++) {
                            LeaderboardEntry_t leaderboardEntry;
                            // Null details with size 0 means no per-entry detail values are read.
                            SteamUserStats.GetDownloadedLeaderboardEntry(entriesDataCallback.m_hSteamLeaderboardEntries, i, out leaderboardEntry, null, 0);
                            // The rank is Steam's global rank and the name is the persona name for
                            // that Steam ID. isLocalPlayer compares the entry's ID with the
                            // signed-in user, and the score is kept as text.
                            LeaderboardEntry LBE = new LeaderboardEntry {

                                rank = leaderboardEntry.m_nGlobalRank,
                                playerName = SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser),
                                isLocalPlayer = (leaderboardEntry.m_steamIDUser == SteamUser.GetSteamID()),
                                score = leaderboardEntry.m_nScore.ToString()

                            };

                            leaderboardEntries_temp.Add(LBE);
                        }

                        // Completes the task awaited at the end of the method. The list is empty
                        // when no entries came back.
                        tcs.SetResult(leaderboardEntries_temp);
                    } else {
                        tcs.SetResult(null);
                    }
                });

                // Maps the game's leaderboard kinds onto Steam request types.
                switch (leaderboardType) {
                    case LeaderboardType.TopPlayers:
                        LeaderboardRequestType = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
                        break;
                    case LeaderboardType.AroundPlayer:
                        LeaderboardRequestType = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser;
                        break;
                    case LeaderboardType.PlayerFriends:
                        LeaderboardRequestType = ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;
                        break;
                }

                // Ranks are 1-based, as Steam's global range takes them, so rangeStart 1 to 50 is
                // sent as it is. For AroundUser the values are offsets from the player, and for
                // Friends they are ignored.
                leaderboardEntriesCall = SteamUserStats.DownloadLeaderboardEntries(pCallback.m_hSteamLeaderboard, LeaderboardRequestType, rangeStart, rangeEnd);
                // The download only starts once the lookup has returned a leaderboard handle,
                // which is why it is nested in this callback.
                entriesDownloadedCallback.Set(leaderboardEntriesCall);


            } else
                tcs.SetResult(null);
        });

        // Starts the chain. Everything after this happens inside the callbacks, and the final
        // await waits for them.
        findResultCallback.Set(leaderboardLookupCall);

        return await tcs.Task;
    }

    #endregion
    #region iOS
    /// <summary>
    /// Resolves to false, so on iOS uploads are saved locally and downloads return null.
    /// </summary>
    private async Task<bool> LoginIOSAsync() {
        return false;
    }

    private async Task<bool> UploadScoreIOSAsync(int score, LeaderboardData leaderboardData) {
        return false;
    }

    private async Task<List<LeaderboardEntry>> DownloadLeaderboardiOSAsync(LeaderboardType leaderboardType, LeaderboardData leaderboardData, int rangeStart = 1, int rangeEnd = 50) {
        await Task.Delay(1000);

        return new List<LeaderboardEntry>();
    }

    public bool GetNintendoUserHandle() {
        return false;
    }
    #endregion
    #region Switch
    /// <summary>
    /// Resolves to false, so on Switch scores are only kept locally.
    /// </summary>
    private async Task<bool> LoginSwitchAsync() {
        return false;
    }

    private async Task<bool> UploadScoreSwitchAsync(int score, LeaderboardData leaderboardData) {
        return false;
    }
    private async Task<List<LeaderboardEntry>> DownloadLeaderboardSwitchAsync(LeaderboardType leaderboardType, LeaderboardData leaderboardData, int rangeStart = 1, int rangeEnd = 50) {
        return null;
    }

    #endregion




}

/// <summary>
/// Serialized both for the inspector and by JsonUtility for saved pending scores. Each platform has
/// its own enable flag and identifier.
/// </summary>
[System.Serializable]
public class LeaderboardData {
    public string LeaderboardName;
    public bool EnableOnAndroid;
    public string AndroidLeaderboardID;
    public bool EnableOnIOS;
    public string IOSLeaderboardID;
    public bool EnableOnSteam;
    public string SteamLeaderboardID;
    public bool EnableOnSwitch;
    public string SwitchCategoryName;
    public int SwitchCategoryID;
    /// <summary>
    /// Hidden in the inspector but still written to the saved JSON. A ScoreToUpload of -1 marks an
    /// entry with no score assigned yet.
    /// </summary>
    [HideInInspector] public bool FailedUploadingScore = false;
    [HideInInspector] public int ScoreToUpload = -1;
}
