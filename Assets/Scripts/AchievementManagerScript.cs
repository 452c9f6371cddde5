/*
 * Holds a list of named achievement entries in a ScriptableObject that is loaded once from
 * Resources and shared through a locked, lazily filled singleton. UnlockAchievement and
 * AddToIncrementAchievement both find the entry by name, choose the id array and enable flag for
 * GameManagerScript.Instance.currentPlatform, call that platform's helper, and log whether it
 * reported success. Standalone and SteamDeck share one path through Steamworks user stats. Every
 * Steam call first checks SteamManager.Initialized. Initialize asks Steam for the user's current
 * stats, and the overlay and reset methods also act only when Steam is up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using MoorhuhnCore.GameLibrary;
using System.Threading.Tasks;

[CreateAssetMenu(fileName = "AchievementManagerAsset.asset", menuName = "Create Achievement Manager Asset", order = 1)]
public class AchievementManagerScript : ScriptableObject
{
    /// <summary>
    /// Guards the first load so two threads reading Instance at once cannot both run
    /// Resources.Load.
    /// </summary>
    private static readonly object _lock = new object();
    private static AchievementManagerScript instance;

    /// <summary>
    /// Loads the asset named "AchievementManagerAsset" from a Resources folder on first use. If no
    /// such asset exists, Resources.Load gives null, so this returns null and tries the load again
    /// on every later get.
    /// </summary>
    public static AchievementManagerScript Instance
    {
        get
        {
            if (instance == null)
            {
                lock (_lock)
                {
                    // check again, this time inside of the lock
                    // in case an instance was created while waiting
                    if (instance == null)
                    {
                        instance = Resources.Load<AchievementManagerScript>("AchievementManagerAsset");
                    }
                }

            }
            return instance;
        }
    }


    /// <summary>
    /// Filled in the inspector. Lookups compare AchievementName exactly and keep the last match, so
    /// with duplicate names the later entry wins.
    /// </summary>
    public List<AchievementData> achievementsData = new List<AchievementData>();

    public void Initialize()
    {
        // The null-conditional makes platform null when no GameManagerScript instance exists, and
        // then nothing is initialized.
        var platform = GameManagerScript.Instance?.currentPlatform;
        if (platform != null)
        {
            switch (platform)
            {
                // Platforms not listed below get no initialization.
                default:
                    break;
                case PlatformType.Android:
                    InitializeAndroid();
                    break;
                case PlatformType.iOS:
                    InitializeIOS();
                    break;
                case PlatformType.NintendoSwitch:
                    InitializeSwitch();
                    break;
                // Standalone and SteamDeck both use Steam.
                case PlatformType.Standalone:
                    InitializeSteam();
                    break;
                case PlatformType.SteamDeck:
                    InitializeSteam();
                    break;
            }

        }
    }

    private void InitializeAndroid()
    {

    }

    private async void InitializeIOS()
    {

    }

    private void InitializeSwitch()
    {

    }

    private void InitializeSteam()
    {
        // Asks Steam to load this user's stats and achievements so that later GetAchievement and
        // GetStat calls can read them.
        if (SteamManager.Initialized) Steamworks.SteamUserStats.RequestCurrentStats();
    }

    /// <summary>
    /// The method is async void, so callers cannot await it or see its result. The outcome only
    /// shows up in the log.
    /// </summary>
    public async void UnlockAchievement(string achievementName)
    {
        AchievementData achievementData = null;
        // The loop does not break, so the last entry with a matching name is used.
        for (int i = 0; i < achievementsData.Count; i++)
        {
            if (achievementsData[i].AchievementName == achievementName)
            {
                achievementData = achievementsData[i];
            }
        }
        if (achievementData == null)
        {
            Debug.Log("Achievement name didn't match any data");
            return;
        }
        // Stays false if the entry is switched off for the current platform or the platform has no
        // case below. Either way the failure warning is logged.
        bool UnlockSucceeded = false;
        switch (GameManagerScript.Instance.currentPlatform)
        {
            case PlatformType.Android:
                if (achievementData.EnableOnAndroid)
                    UnlockSucceeded = await UnlockAchievementAndroid(achievementData.AndroidAchievementID);
                break;
            case PlatformType.iOS:
                if (achievementData.EnableOnIOS)
                    UnlockSucceeded = await UnlockAchievementIOS(achievementData.IOSAchievementID);
                break;
            case PlatformType.NintendoSwitch:
                if (achievementData.EnableOnSwitch)
                    UnlockSucceeded = UnlockAchievementSwitch(achievementData.SwitchAchievementID);
                break;
            case PlatformType.Standalone:
                if (achievementData.EnableOnSteam)
                    UnlockSucceeded = UnlockAchievementSteam(achievementData.SteamAchievementID);
                break;
            case PlatformType.SteamDeck:
                if (achievementData.EnableOnSteam)
                    UnlockSucceeded = UnlockAchievementSteam(achievementData.SteamAchievementID);
                break;
        }


        if (UnlockSucceeded)
        {
            Debug.Log("Achievement Unlocked successfully.");
        }
        else
        {
            Debug.LogWarning("Achievement Unlocked Failed");
        }
    }

    private async Task<bool> UnlockAchievementAndroid(string[] achievementID)
    {
        return false;
    }
    private async Task<bool> UnlockAchievementIOS(IOSAchievementData[] achievementID)
    {
        return false;
    }
    private bool UnlockAchievementSwitch(string[] achievementID)
    {
        return true;
    }
    /// <summary>
    /// Sets each listed Steam achievement that is not already achieved, or whose state could not be
    /// read, and uploads with StoreStats after each successful set. It returns true if at least one
    /// set succeeded. Example: with ids ["A","B"], A already achieved and B not, A is skipped, B is
    /// set and the result is true. If every id is already achieved, or the array is empty, it
    /// returns false and the caller logs a failure.
    /// </summary>
    private bool UnlockAchievementSteam(string[] achievementID)
    {
        bool UnlockSucceeded = false;
        if (SteamManager.Initialized)
        {
            if(achievementID.Length > 0)
            {
                foreach (string Id in achievementID)
                {
                    if (!Steamworks.SteamUserStats.GetAchievement(Id, out bool Achieved) || !Achieved)
                    {
                        if(Steamworks.SteamUserStats.SetAchievement(Id))
                        {
                            UnlockSucceeded = true;
                            Steamworks.SteamUserStats.StoreStats();
                        }
                    }
                }
            }
        }
        return UnlockSucceeded;
    }
    public async void AddToIncrementAchievement(string achievementName, int Value)
    {
        // Rejects negative values as well as zero, although the log message mentions only zero.
        if(Value <= 0)
        {
            Debug.Log("Adding 0 To Increment skipped");
            return;
        }
        AchievementData achievementData = null;
        for (int i = 0; i < achievementsData.Count; i++)
        {
            if (achievementsData[i].AchievementName == achievementName)
            {
                achievementData = achievementsData[i];
            }
        }
        if (achievementData == null)
        {
            Debug.Log("Achievement name didn't match any data");
            return;
        }
        // Only entries marked IsIncremental go on to the platform stat calls.
        if(!achievementData.IsIncremental)
        {
            Debug.Log("Achievement Is Not Incremental");
            return;
        }
        bool UnlockSucceeded = false;
        switch (GameManagerScript.Instance.currentPlatform)
        {
            case PlatformType.Android:
                if (achievementData.EnableOnAndroid)
                    UnlockSucceeded = await SetIncrementalAndroid(achievementData.AndroidAchievementID, Value);
                break;
            case PlatformType.iOS:
                if (achievementData.EnableOnIOS)
                    UnlockSucceeded = await SetIncrementalIOS(achievementData.IOSAchievementID, Value);
                break;
            case PlatformType.NintendoSwitch:
                if (achievementData.EnableOnSwitch)
                    UnlockSucceeded = SetIncrementalSwitch(achievementData.SwitchAchievementID, Value);
                break;
            case PlatformType.Standalone:
                if (achievementData.EnableOnSteam)
                    UnlockSucceeded = SetIncrementalSteam(achievementData.SteamAchievementID, Value);
                break;
            case PlatformType.SteamDeck:
                if (achievementData.EnableOnSteam)
                    UnlockSucceeded = SetIncrementalSteam(achievementData.SteamAchievementID, Value);
                break;
        }


        if (UnlockSucceeded)
        {
            Debug.Log("Adding " + Value + " To Increment " + achievementName + " successfully.");
        }
        else
        {
            Debug.LogWarning("Adding " + Value + " To Increment " + achievementName + " Failed");
        }
    }
    private async Task<bool> SetIncrementalAndroid(string[] achievementID, int value)
    {
        return false;
    }
    private async Task<bool> SetIncrementalIOS(IOSAchievementData[] achievementID, int value)
    {
        return false;
    }
    private bool SetIncrementalSwitch(string[] achievementID, int value)
    {
        return false;
    }
    /// <summary>
    /// For each id, reads the current int stat, writes back the stat plus value, and stores the
    /// stats. Example: a stat at 7 with value 3 is set to 10. If GetStat fails for an id, for
    /// instance because stats are not loaded or the name is unknown, that id is left alone. The
    /// result is true if any write succeeded.
    /// </summary>
    private bool SetIncrementalSteam(string[] achievementID, int value)
    {
        bool UnlockSucceeded = false;
        if (SteamManager.Initialized)
        {
            if (achievementID.Length > 0)
            {
                foreach (string Id in achievementID)
                {
                    int CurrentIncrementAmount = 0;
                    if (Steamworks.SteamUserStats.GetStat(Id, out CurrentIncrementAmount))
                    {
                        if (Steamworks.SteamUserStats.SetStat(Id, value + CurrentIncrementAmount))
                        {
                            UnlockSucceeded = true;
                            Steamworks.SteamUserStats.StoreStats();
                        }
                    }
                }
            }
        }
        return UnlockSucceeded;
    }

    /// <summary>
    /// Opens the Steam overlay on its achievements page. Nothing happens when Steam is not
    /// initialized.
    /// </summary>
    public void ShowAchievementsUI()
    {
        if (SteamManager.Initialized)
            Steamworks.SteamFriends.ActivateGameOverlay("Achievements");
    }

    public void ResetAllAchievements()
    {
        if (SteamManager.Initialized)
        {
            // Passing true clears achievements as well as stats. StoreStats then uploads the
            // reset.
            Steamworks.SteamUserStats.ResetAllStats(true);
            Steamworks.SteamUserStats.StoreStats();
        }
    }

}

/// <summary>
/// Serializable so the list can be edited in the inspector. Each platform has its own enable flag
/// and an array of ids, so one name can drive several platform achievements.
/// </summary>
[System.Serializable]
public class AchievementData
{
    public string AchievementName;
    /// <summary>
    /// Incremental entries are stats that AddToIncrementAchievement adds to.
    /// </summary>
    public bool IsIncremental;
    public bool EnableOnAndroid;
    public string[] AndroidAchievementID;
    public bool EnableOnIOS;
    public IOSAchievementData[] IOSAchievementID;
    public bool EnableOnSwitch;
    public string[] SwitchAchievementID;
    public bool EnableOnSteam;
    public string[] SteamAchievementID;
}

[System.Serializable]
public class IOSAchievementData
{
}
