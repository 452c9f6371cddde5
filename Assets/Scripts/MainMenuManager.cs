/*
 * Runs a main menu built from panels, where each panel is a group of GameObjects switched on and
 * off together, and activePanel tracks the group now shown. The Start coroutine resets the time
 * scale and game state, hides the remove-ads button if ads are off, and loads settings into their
 * controls. It then shows the splash panel until the game manager reports it finished, followed by
 * either the main panel or language selection. Settings changes are written through
 * SaveDataManager, and the volume slider also drives the audio mixer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using MoorhuhnCore.GameLibrary;

/// <summary>
/// Old Main Menu UI mangager. Deprecated.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
    [SerializeField]
    private PanelObject[] UIPanels;
    [SerializeField]
    private Slider crosshairSpeedSlider;
    [SerializeField]
    private Slider soundSlider;
    [SerializeField]
    private Slider SwipeSlider;
    public Toggle MotionToggle;
    [SerializeField] private AudioMixer audioMixer;

    private bool UsingMotion = false, EnableMotion = true;

    PanelObject activePanel;

    [SerializeField]
    private GameObject removeAdsButton;

    // Start is called before the first frame update
    System.Collections.IEnumerator Start()
    {
        // Resets the time scale to 1 in case a previous scene changed it, since scaled-time
        // animations and waits in the menu depend on it.
        Time.timeScale = 1;
        GameManagerScript.Instance.SetGameState(GameState.MainMenu);
        if (AdManagerScript.Instance == null || AdManagerScript.Instance.disableAds)
        {
            OnAdsRemoved();
        }

        InitializeUI();

        if (!GameManagerScript.Instance.splashScreenFinished)
        {
            ShowPanel(UIPanelsEnum.SplashScreen);

            // WaitUntil checks the flag once per frame, so the panel choice below runs only after
            // the splash has finished.
            yield return new WaitUntil(() => GameManagerScript.Instance.splashScreenFinished);
        }

        if (isLanguageSelected())
        {
            ShowPanel(UIPanelsEnum.Main);
            InternetConnectionCanvasScript.Instance?.CheckConnection();
        }
        else
        {
            ShowPanel(UIPanelsEnum.LanguageSelection);
        }
    }

    private void InitializeUI()
    {
        // Listeners are attached before the saved values are assigned. Any assignment that changes
        // a control's value fires its handler, which writes the loaded value straight back to save
        // data.
        MotionToggle.onValueChanged.AddListener(UpdateMotionUI);
        soundSlider.onValueChanged.AddListener(ChangeSoundSlider);
        crosshairSpeedSlider.onValueChanged.AddListener(ChangeCrosshairSpeed);
        SwipeSlider.onValueChanged.AddListener(ChangeSwipeSpeed);

        MotionToggle.isOn = SaveDataManager.GetObscuredBool("EnableMotion", true);
        soundSlider.value = SaveDataManager.GetObscuredFloat("SoundSlider", 1);
        SwipeSlider.value = SaveDataManager.GetObscuredFloat("SwipeSpeed", 0.5f);
        crosshairSpeedSlider.value = SaveDataManager.GetObscuredFloat("CrosshairSpeed", 4);

        // Converts the linear slider value to decibels: 1 gives 0 dB and 0.5 gives about -6 dB.
        audioMixer.SetFloat("MasterVolume", Mathf.Log10(soundSlider.value) * 20);
    }

    public void ShowPanel(UIPanelsEnum panelToShow)
    {
        // activePanel starts as a default struct with a null array, so the first call has nothing
        // to hide.
        if (activePanel.panelGameObject != null)
        {
            foreach (GameObject g in activePanel.panelGameObject)
            {
                g.SetActive(false);
            }
        }

        for (int i = 0; i < UIPanels.Length; i++)
        {
            // The first entry with the requested type wins. If none matches, the old panel stays
            // hidden and activePanel keeps pointing at it.
            if (UIPanels[i].panelType == panelToShow)
            {
                foreach (GameObject g in UIPanels[i].panelGameObject)
                {
                    g.SetActive(true);
                }

                activePanel = UIPanels[i];
                return;
            }
        }
    }

    public void ShowPanel(int panelIndex)
    {
        if (activePanel.panelGameObject != null)
        {
            foreach (GameObject g in activePanel.panelGameObject)
            {
                g.SetActive(false);
            }
        }
        // panelIndex must be a valid array index. An entry without objects leaves the previous
        // panel hidden and activePanel unchanged.
        if (UIPanels[panelIndex].panelGameObject != null)
        {
            foreach (GameObject g in UIPanels[panelIndex].panelGameObject)
            {
                g.SetActive(true);
            }
            activePanel = UIPanels[panelIndex];
        }
    }

    public void StartNewGame()
    {
        SceneManager.LoadScene("GameplayScene");
    }

    public void ChangeCrosshairSpeed(float value)
    {
        SaveDataManager.SetObscuredFloat("CrosshairSpeed", value);
    }

    public void ChangeSwipeSpeed(float value)
    {
        SaveDataManager.SetObscuredFloat("SwipeSpeed", value);
    }

    public void UpdateMotionUI(bool UseMotion)
    {
    }

    public void ChangeSoundSlider(float value)
    {
        SaveDataManager.SetObscuredFloat("SoundSlider", value);
        audioMixer.SetFloat("MasterVolume", Mathf.Log10(value) * 20);
    }

    public void ShowLeaderboard()
    {
        // Mobile platforms use the online platform's own leaderboard UI, and every other platform
        // shows the in-menu leaderboard panel.
        if (GameManagerScript.Instance.currentPlatform == PlatformType.Android || GameManagerScript.Instance.currentPlatform == PlatformType.iOS)
        {
            OnlinePlatformManager.Instance.ShowISocialLeaderboard();
        }
        else
        {
            ShowPanel(UIPanelsEnum.Leaderboard);
        }
    }

    public void RemoveAds()
    {
        IAPManagerScript.Instance?.BuyRemoveAds();
    }

    public void ExitGame()
    {
        // Saving first makes sure settings changes are persisted before the application quits.
        SaveDataManager.SaveAllData();
        Application.Quit();
    }

    bool isLanguageSelected()
    {
        // A value of -1 means no language was ever chosen. Any other saved value is cast to the
        // language enum and applied as a side effect of this check.
        int selectedLang = SaveDataManager.GetObscuredInt("SelectedLangIndex", -1);
        if (selectedLang == -1)
        {
            return false;
        }
        else
        {
            LocalizerResource.Instance.CurrentLanguage = (LocalizerLanguage.Enum)selectedLang;
            return true;
        }
    }

    #region GameManagerListeners

    private void OnEnable()
    {
        // Both are static events, so the handlers are removed in OnDisable to stop a disabled or
        // destroyed menu from being called.
        GameManagerScript.GameStateChanged += GameManagerScript_GameStateChanged;
        AdManagerScript.onAdsRemoved += OnAdsRemoved;
    }

    private void OnDisable()
    {
        GameManagerScript.GameStateChanged -= GameManagerScript_GameStateChanged;
        AdManagerScript.onAdsRemoved -= OnAdsRemoved;
    }

    private void GameManagerScript_GameStateChanged(GameState newState)
    {

    }
    #endregion

    #region AdManagerListeners
    private void OnAdsRemoved()
    {
        // activeInHierarchy is false when the button or one of its parents is already inactive,
        // and then nothing changes.
        if (removeAdsButton != null && removeAdsButton.activeInHierarchy)
        {
            removeAdsButton.SetActive(false);
        }
    }
    #endregion
}

/// <summary>
/// One panel entry: the enum used to look it up, and all GameObjects toggled together for it.
/// </summary>
[System.Serializable]
public struct PanelObject
{
    public UIPanelsEnum panelType;
    public GameObject[] panelGameObject;
}
