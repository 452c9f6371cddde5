/*
 * A lazily created singleton, not a MonoBehaviour, that holds the game state, the detected
 * platform and persisted flags. The first read of Instance runs Initialize, which detects the
 * platform, loads the unlock flag, sets frame rate, touch and physics modes, then logs in, sets up
 * the other managers and picks a language. SetGameState publishes each change through the static
 * GameStateChanged event and sets cursor visibility and banner ads per state. Scores, language and
 * unlock writes go to SaveDataManager and are saved right away.
 */
using System;
using GoogleMobileAds;
using UnityEngine;
using MoorhuhnCore.GameLibrary;
using Rewired;
using Rewired.Utils;
using UnityEngine.Serialization;


public class GameManagerScript
{
    public delegate void OnGameStateChanged(GameState newState);

    private static GameManagerScript _instance;
    private static readonly object _lock = new object();

    /// <summary>
    /// This starts at GameState's default value, so setting that same value first raises no event.
    /// </summary>
    private GameState currentState;

    public bool splashScreenFinished;
    public bool remakeSplashScreenFinished;

    public PlatformType currentPlatform;

    public static GameManagerScript Instance
    {
        get
        {
            if (_instance == null)
                lock (_lock)
                {
                    // The second check inside the lock stops two threads that both saw null from
                    // each building an instance.
                    if (_instance == null)
                    {
                        _instance = new GameManagerScript();
                        // _instance is assigned before Initialize, so managers that read Instance
                        // during initialization get this object rather than starting another.
                        _instance.Initialize();
                    }
                }

            return _instance;
        }
    }

    public static event OnGameStateChanged GameStateChanged;

    public LevelsEnum lastPlayedLevel;
    public bool UnlockedMoorhuhnRemake;
    private bool Initialized;

    private void Initialize()
    {
        if (!Initialized)
        {
            // Steam Deck is chosen only when the Steam API is initialized and reports a Deck;
            // every other case is Standalone.
            if (SteamManager.Initialized && Steamworks.SteamUtils.IsSteamRunningOnSteamDeck())
                currentPlatform = PlatformType.SteamDeck;
            else
                currentPlatform = PlatformType.Standalone;

            UnlockedMoorhuhnRemake = SaveDataManager.GetObscuredBool("UnlockedMoorhuhnRemake");

            Application.targetFrameRate = 60;
            // Touches no longer produce mouse input in either Rewired or the built-in Input
            // system.
            ReInput.touch.simulateMouseWithTouches = false;
            Input.simulateMouseWithTouches = false;
            
            // Physics now steps only where code calls Physics2D.Simulate, as CrosshairScript.Shoot
            // does.
            Physics2D.simulationMode = SimulationMode2D.Script;
            
            
            // This is set before the outside calls, so none of them can run the block a second
            // time.
            Initialized = true;
            
            OnlinePlatformManager.Instance.Login();
            if (IAPManagerScript.Instance != null)
                IAPManagerScript.Instance.Initialize();

            if (AdManagerScript.Instance != null)
                AdManagerScript.Instance.Initialize();

            if (AchievementManagerScript.Instance != null)
                AchievementManagerScript.Instance.Initialize();


            SelectDefaultLanguage();   
        }
    }

    public void UnlockMoorhuhnRemake()
    {
        UnlockedMoorhuhnRemake = true;
        SaveDataManager.SetObscuredBool("UnlockedMoorhuhnRemake", true);
        SaveDataManager.SaveAllData();
    }

    private void SelectDefaultLanguage()
    {
        // A saved −1 means no stored choice, so the system language is mapped, with unlisted
        // languages falling back to English. A saved index is cast straight to the enum and must
        // match the numbering SelectLanguage stores.
        if (SaveDataManager.GetObscuredInt("SelectedLangIndex", -1) == -1)
            switch (Application.systemLanguage)
            {
                case SystemLanguage.English:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.English;
                    return;
                case SystemLanguage.French:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.French;
                    return;
                case SystemLanguage.Dutch:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.Dutch;
                    return;
                case SystemLanguage.Japanese:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.Japanese;
                    return;
                case SystemLanguage.Russian:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.Russian;
                    return;
                case SystemLanguage.German:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.German;
                    return;
                case SystemLanguage.Turkish:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.Turkish;
                    return;
                case SystemLanguage.Polish:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.Polish;
                    return;
                case SystemLanguage.Swedish:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.Swedish;
                    return;
                case SystemLanguage.Czech:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.Czech;
                    return;
                case SystemLanguage.Indonesian:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.Indonesian;
                    return;
                case SystemLanguage.Ukrainian:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.Ukraine;
                    return;
                case SystemLanguage.Hungarian:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.Hungary;
                    return;

                case SystemLanguage.Italian:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.Italian;
                    return;
                case SystemLanguage.Korean:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.Korean;
                    return;
                case SystemLanguage.Portuguese:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.PortugueseEU;
                    return;
                case SystemLanguage.Spanish:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.Spanish;
                    return;
                case SystemLanguage.ChineseSimplified:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.ChineseSimplified;
                    return;
                case SystemLanguage.ChineseTraditional:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.ChineseTraditional;
                    return;

                default:
                    LocalizerResource.Instance.CurrentLanguage = LocalizerLanguage.Enum.English;
                    break;
            }
        else
            LocalizerResource.Instance.CurrentLanguage = (LocalizerLanguage.Enum)SaveDataManager.GetObscuredInt("SelectedLangIndex", -1);
    }

    public void SetGameState(GameState newState)
    {
        // Setting the current state again does nothing: no event fires and no cursor or ad change
        // is made.
        if (currentState != newState)
        {
            currentState = newState;
            // Listeners run before the cursor and ad changes below.
            GameStateChanged?.Invoke(currentState);

            switch (currentState)
            {
                case GameState.MainMenu:
                    Cursor.visible = true;
                    AdManagerScript.Instance?.ShowBanner();
                    break;

                case GameState.Playing:
                    AdManagerScript.Instance?.HideBanner();
                    Cursor.visible = false;
                    break;
                case GameState.Paused:
                    AdManagerScript.Instance?.ShowBanner();
                    Cursor.visible = true;
                    break;
                // Freeze leaves the cursor and ads as they were.
                case GameState.Freeze:
                    break;

                case GameState.GameOver:
                    AdManagerScript.Instance?.ShowBanner();
                    AdManagerScript.Instance?.ShowInterstitial();
                    Cursor.visible = true;
                    break;
                case GameState.SplashScreen:
                    // Only HideBanner in the first load scene
                    AdManagerScript.Instance?.HideBanner();
                    break;
                default:
                    break;
            }
        }
    }

    public GameState GetCurrentState()
    {
        return currentState;
    }

    public bool SaveIfBestScore(int newScore, string LevelName)
    {
        // The unlock check runs before the record comparison and whatever its result; 800 itself
        // qualifies.
        if(LevelName == "MoorhuhnOriginal" && newScore >= 800)
        {
            UnlockMoorhuhnRemake();
        }

        // Only a strictly higher score is a record; example: a stored best of 500 and a new 500
        // return false and write nothing.
        if (newScore > GetBestScore(LevelName))
        {
            // Each level's best is stored under its name followed by "BestScore", matching
            // GetBestScore.
            SaveDataManager.SetObscuredInt(LevelName + "BestScore", newScore);
            SaveDataManager.SaveAllData();
            return true;
        }

        return false;
    }

    public int GetBestScore(string LevelName)
    {
        return SaveDataManager.GetObscuredInt(LevelName + "BestScore", 0);
    }

    public void SelectLanguage(int Index)
    {
        // The index is both applied and stored, and SelectDefaultLanguage reads it back on a later
        // start.
        LocalizerResource.Instance.CurrentLanguage = (LocalizerLanguage.Enum)Index;
        SaveDataManager.SetObscuredInt("SelectedLangIndex", Index);
        SaveDataManager.SaveAllData();
    }

}
