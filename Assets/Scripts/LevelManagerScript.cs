/*
 * Runs one timed level: counts the clock down, keeps the score and per-level tallies, and on
 * time-out settles scores, stats and achievements and shows the finish menu. Awake registers the
 * instance and sets the game state to Playing. Start resets the timer, pushes score and time to
 * the UI, hooks the Steam overlay and starts the level sound. Pause and resume move the state
 * between Playing and Paused together with Time.timeScale. FinishLevel ends in GameOver, which
 * stops the timer and makes further finish or resume calls do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.Audio;
using MoorhuhnCore.GameLibrary;
using Steamworks;

public class LevelManagerScript : MonoBehaviour
{
    public static LevelManagerScript Instance;


    [SerializeField]
    private float levelTime =90;
    /// <summary>
    /// Countdown copy of levelTime, reset in Start.
    /// </summary>
    private float levelTimer = 90;

    private int gamePoints;


    [SerializeField]
    private CameraManagerScript cameraManager;

    [SerializeField]
    AudioMixer audioMixer;

    [SerializeField]
    private AudioClip startLevelSound;
    [SerializeField]
    private AudioClip timeRunningSound;
    [SerializeField]
    private AudioClip timeOverSound;


    [SerializeField]
    private UnityEvent onLevelStartEvent;
    [SerializeField]
    private UnityEvent onLevelFinishEvent;


    [SerializeField]
    private LevelsEnum currentLevel;

    [SerializeField]
    private string levelLeaderboardName = string.Empty;

    [SerializeField]
    private string KilledChickensStatName = string.Empty;
    [SerializeField]
    private string ShootedPlanesStatName = string.Empty;
    [SerializeField]
    private string ShootedBalloonsStatName = string.Empty;
    [SerializeField]
    private string GamesPlayedStatName = string.Empty;

    [SerializeField]
    private string Score300AchievementName = string.Empty;
    [SerializeField]
    private string Score600AchievementName = string.Empty;
    [SerializeField]
    private string Score900AchievementName = string.Empty;
    [SerializeField]
    private string Score1200AchievementName = string.Empty;
    [SerializeField]
    private string VegetarianAchievementName = string.Empty;

    private int KilledChickens;
    private int ShootedPlanes;
    private int ShootedBalloons;

    private bool shootedChicken;

    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }


        // Set in Awake so the input and timer code see Playing from the first frame.
        GameManagerScript.Instance.SetGameState(GameState.Playing);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Restores the volume from the sound slider's saved value; the default of 1 maps to 0 dB
        // in ChangeSound.
        ChangeSound(SaveDataManager.GetObscuredFloat(nameof(SliderScript.ESliderType.SoundSlider), 1f));

        levelTimer = levelTime;
        UIManagerScript.Instance?.UpdateScore(gamePoints.ToString());
        UIManagerScript.Instance?.UpdateLevelTime(FormatTime(levelTimer));
        if (SteamManager.Initialized)
        {
            // Only registered when Steam is running; the Callback is kept in a field so it stays
            // referenced for the level's lifetime.
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated); 
        }

        MusicManagerScript.Instance?.StopAllMusic();
        SoundManagerScript.Instance?.PlaySFX(startLevelSound);

        // Resets time in case the previous scene left it frozen by a pause or a finish.
        Time.timeScale = 1;
        GameManagerScript.Instance.lastPlayedLevel = currentLevel;
        onLevelStartEvent?.Invoke();
    }

    // Update is called once per frame
    void Update()
    {

        if (GameManagerScript.Instance.GetCurrentState() == GameState.GameOver)
        {
            return;
        }
        // Time.deltaTime is 0 while timeScale is 0, so pausing and finishing freeze the clock
        // without a separate check.
        levelTimer -= Time.deltaTime;
        if (levelTimer <= 0)
        {
            LevelTimeFinished();
        }
        CheckForTimeRunning();
        UIManagerScript.Instance?.UpdateLevelTime(FormatTime(levelTimer));
    }

    /// <summary>
    /// Rounds up to whole seconds, so 89.3 s and 90 s both show "1:30". At 0 it shows "0:00".
    /// Minutes use integer division: 90 gives 1 and 30.
    /// </summary>
    public string FormatTime(float time)
    {
        int intTime = Mathf.CeilToInt(time);
        float minutes = intTime / 60;
        float seconds = intTime - (60 * minutes);

        // Seconds are padded to two digits, so 65 seconds shows "1:05".
        return string.Format("{0:0}:{1:00}", minutes, seconds);
    }


    /// <summary>
    /// Last whole second that ticked; it starts at 0, so the first value under 10 always differs
    /// and ticks.
    /// </summary>
    int LastTickTime;
    void CheckForTimeRunning()
    {
        // Plays one tick per whole second under 10 s, from 10 down to 1. The first tick, at 10,
        // also turns the timer red.
        if (levelTimer < 10 && levelTimer > 0)
        {
            // CeilToInt turns 9.98 into 10, so the first tick plays as soon as the timer drops
            // below 10.
            if (LastTickTime != Mathf.CeilToInt(levelTimer))
            {
                LastTickTime = Mathf.CeilToInt(levelTimer);
                SoundManagerScript.Instance?.PlaySFX(timeRunningSound);

                if (LastTickTime == 10)
                {
                    UIManagerScript.Instance?.ToggleTimerColor(Color.red);

                }
            }
        }
    }

    void LevelTimeFinished()
    {
        levelTimer = 0;
        FinishLevel();
    }

    public void FinishLevel()
    {
        // Returns once GameOver is set, so a second call cannot repeat uploads, stat increments or
        // the finish menu.
        if (GameManagerScript.Instance.GetCurrentState() == GameState.GameOver)
        {
            return;
        }
        Time.timeScale = 0;
        // Read before SaveIfBestScore may overwrite it, so the finish menu can compare against the
        // old best.
        int lastScore = GameManagerScript.Instance.GetBestScore(levelLeaderboardName);

        // The score is uploaded only when SaveIfBestScore returns true.
        if (GameManagerScript.Instance.SaveIfBestScore(gamePoints, levelLeaderboardName))
        {
            OnlinePlatformManager.Instance.UploadScore(gamePoints, levelLeaderboardName);
        }

        // This level's tallies are added to the running stats, plus one game played.
        AchievementManagerScript.Instance?.AddToIncrementAchievement(KilledChickensStatName, KilledChickens);
        AchievementManagerScript.Instance?.AddToIncrementAchievement(ShootedPlanesStatName, ShootedPlanes);
        AchievementManagerScript.Instance?.AddToIncrementAchievement(ShootedBalloonsStatName, ShootedBalloons);
        AchievementManagerScript.Instance?.AddToIncrementAchievement(GamesPlayedStatName, 1);

        // The no-chicken achievement unlocks for a level finished without a single KilledChicken
        // call.
        if (!shootedChicken)
        {
            AchievementManagerScript.Instance?.UnlockAchievement(VegetarianAchievementName);
        }

        // Thresholds are checked independently, so 950 points unlocks the 300, 600 and 900
        // achievements together.
        if (gamePoints >= 300)
        {
            AchievementManagerScript.Instance?.UnlockAchievement(Score300AchievementName);
        }
        if (gamePoints >= 600)
        {
            AchievementManagerScript.Instance?.UnlockAchievement(Score600AchievementName);
        }
        if (gamePoints >= 900)
        {
            AchievementManagerScript.Instance?.UnlockAchievement(Score900AchievementName);
        }
        if (gamePoints >= 1200)
        {
            AchievementManagerScript.Instance?.UnlockAchievement(Score1200AchievementName);
        }

        UIManagerScript.Instance?.ShowFinishMenu(gamePoints, lastScore);
        // Every AudioSource in the scene is stopped first, so level sounds do not overlap the
        // time-over sound.
        foreach (AudioSource source in GameObject.FindObjectsByType<AudioSource>(FindObjectsSortMode.None))
        {
            source.Stop();
        }
        SoundManagerScript.Instance?.PlaySFX(timeOverSound);
        if (levelLeaderboardName == "MoorhuhnOriginal")
        {
            MusicManagerScript.Instance?.PlayOriginalMusic();
        }
        else
        {
            MusicManagerScript.Instance?.PlayRemakeMusic();
        }

        onLevelFinishEvent?.Invoke();
        // GameOver is set last, after the finish event listeners have run.
        GameManagerScript.Instance.SetGameState(GameState.GameOver);
    }

    public void AddPoints (int Points)
    {
        gamePoints += Points;
        // Penalties can lower the score but never below 0: 20 points minus 50 ends at 0.
        if (gamePoints < 0)
        {
            gamePoints = 0;
        }
        UIManagerScript.Instance?.UpdateScore(gamePoints.ToString());
    }

    public void KilledChicken()
    {
        KilledChickens++;
        if (!shootedChicken)
        {
            shootedChicken = true;
        }
    }

    public void ShootedPlane()
    {
        ShootedPlanes++;
    }
    public void ShootedBalloon()
    {
        ShootedBalloons++;
    }

    public void ShakeCamera(float shakeTime)
    {
        cameraManager.ShakeCamera(shakeTime, .1f);
    }

    public void RecoilCamera()
    {
        cameraManager.CameraRecoil();
    }

    public void TogglePause()
    {
        // Only a timeScale of exactly 1 counts as running; any other value, such as 0 while
        // paused, resumes.
        if (Time.timeScale == 1)
        {
            PauseGame();
        }
        else
        {
            StartCoroutine(ResumeGameDelay());
        }
    }

    public void ResumeGame()
    {
        StartCoroutine(ResumeGameDelay());

    }

    public void PauseGame()
    {
        
        // Only pauses from Playing, so a finished level or an already paused one is left as it is.
        if (GameManagerScript.Instance.GetCurrentState() != GameState.Playing)
        {
            return;
        }

        GameManagerScript.Instance.SetGameState(GameState.Paused);
        Time.timeScale = 0;
        UIManagerScript.Instance?.TogglePauseMenu(true);

    }

    IEnumerator ResumeGameDelay()
    {
        // Resumes only from a state other than GameOver and Playing.
        if (GameManagerScript.Instance.GetCurrentState() == GameState.GameOver || GameManagerScript.Instance.GetCurrentState() == GameState.Playing)
        {
            yield break;
        }

        // Time and state change only at the end of the frame, after this frame's Update calls have
        // run with the game still paused.
        yield return new WaitForEndOfFrame();
        Time.timeScale = 1;
        UIManagerScript.Instance?.TogglePauseMenu(false);

        GameManagerScript.Instance.SetGameState(GameState.Playing);
    }

    public void GoToMainMenu()
    {
        SceneManager.LoadScene("MainMenuScene");
    }

    public void RestartLevel()
    {
        // Reloading the active scene by name restarts the level from Awake, with a fresh timer and
        // score.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void ChangeSound(float value)
    {
        // Converts the linear slider value to decibels: 1 gives 0 dB, 0.5 about -6 dB and 0.1
        // gives -20 dB.
        audioMixer.SetFloat("MasterVolume", Mathf.Log10(value) * 20);

    }

    void OnApplicationFocus(bool focus)
    {
    }

    private void OnEnable()
    {
        // Subscribed only while enabled; the static event is released again in OnDisable.
        GameManagerScript.GameStateChanged += GameManagerScript_GameStateChanged;
    }
    private void OnDisable()
    {
        GameManagerScript.GameStateChanged -= GameManagerScript_GameStateChanged;
    }

    private void GameManagerScript_GameStateChanged(GameState newState)
    {
    }

    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        // Steam overlay opened
        if (pCallback.m_bActive != 0)
        {
            // Pauses only when not already paused; closing the overlay does not resume.
            if (GameManagerScript.Instance.GetCurrentState() != GameState.Paused)
            {
                PauseGame();
            }
        }
    }

}
