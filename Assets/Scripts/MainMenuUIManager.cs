/*
 * Runs the main menu scene with one GameObject per panel, tracked in activePanel, and keeps
 * several copies of each settings control in sync. Start resets the time scale and game state,
 * loads settings, and plays the splash panel with its animator while the remove-ads button is
 * hidden. It then applies the ad state and opens language selection, the main panel or the remake
 * panel, depending on the last played level. Overlays such as remove-ads, restore-failed and
 * remake-unlocked hide the current panel without clearing activePanel, so ShowCurrentPanel can
 * bring it back. Ad removal closes any open overlays and shows the logo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MoorhuhnCore.GameLibrary;

/// <summary>
/// User Interface manager for the main menu scene
/// </summary>
public class MainMenuUIManager : MonoBehaviour
{
    [SerializeField]
    private UIPanelObject[] UIPanels;

    [SerializeField]
    private Slider[] crosshairSpeedSliders;
    [SerializeField]
    private Slider[] soundSliders;
    [SerializeField]
    private Slider[] SwipeSliders;
    public Toggle[] MotionToggles;
    [SerializeField] private AudioMixer audioMixer;

    /// <summary>
    /// Holds a default struct with a null object until the first ShowPanel call, which the null
    /// checks below rely on.
    /// </summary>
    UIPanelObject activePanel;

    [SerializeField]
    private GameObject removeAdsButton;

    [SerializeField]
    private Animator splashScreenAnimator;

    [SerializeField]
    private GameObject MoorhuhnLogo;

    [SerializeField]
    private GameObject removeAdsPanel, restorePurchaseFailedPanel, remakeUnlockedPanel;

    IEnumerator Start()
    {
        Time.timeScale = 1;
        GameManagerScript.Instance.SetGameState(GameState.MainMenu);
        InitializeUI();

        if (!GameManagerScript.Instance.splashScreenFinished)
        {
            // The button's visibility is saved here and restored after the splash, so it is not
            // shown over the splash screen.
            bool isRemoveAdsButtonActive = removeAdsButton.activeInHierarchy;
            removeAdsButton.SetActive(false);

            if (splashScreenAnimator != null)
            {
                splashScreenAnimator.enabled = true;
            }

            // The game state is SplashScreen only while waiting, and returns to MainMenu once the
            // game manager flags the splash as finished.
            GameManagerScript.Instance.SetGameState(GameState.SplashScreen);

            ShowPanel(UIPanelsEnum.SplashScreen);

            yield return new WaitUntil(() => GameManagerScript.Instance.splashScreenFinished);

            if (splashScreenAnimator != null)
            {
                splashScreenAnimator.enabled = false;
            }

            removeAdsButton.SetActive(isRemoveAdsButtonActive);
            GameManagerScript.Instance.SetGameState(GameState.MainMenu);
        }

        // This runs after the splash has restored the button, so removing ads here hides it for
        // good; running it earlier would let the restore show the button again.
        if (AdManagerScript.Instance == null || AdManagerScript.Instance.disableAds)
        {
            OnAdsRemoved();
        }
        else if (MoorhuhnLogo != null)
        {
            // While ads are active the logo stays hidden; OnAdsRemoved shows it.
            MoorhuhnLogo.SetActive(false);
        }

        if (isLanguageSelected())
        {
            // Any last played level other than Moorhuhn opens the remake panel.
            if (GameManagerScript.Instance.lastPlayedLevel == LevelsEnum.Moorhuhn)
            {
                ShowPanel(UIPanelsEnum.Main);
            }
            else
            {
                ShowPanel(UIPanelsEnum.MoorhuhnRemake);
            }

            InternetConnectionCanvasScript.Instance?.CheckConnection();

            // This message is shown only once: the flag is saved and flushed at once, so it does
            // not return on a later launch. The current panel is hidden rather than replaced, so
            // activePanel still names it.
            if (SaveDataManager.GetObscuredBool("UnlockedMoorhuhnRemake") && !SaveDataManager.GetObscuredBool("UnlockRemakeMessageAppeared"))
            {
                HideCurrentPanel();
                remakeUnlockedPanel.SetActive(true);
                SaveDataManager.SetObscuredBool("UnlockRemakeMessageAppeared", true);
                SaveDataManager.SaveAllData();
            }

        }
        else
        {
            ShowPanel(UIPanelsEnum.LanguageSelection);
        }
    }

    private void InitializeUI()
    {
        foreach (var toggle in MotionToggles)
        {
            toggle.onValueChanged.AddListener(UpdateMotionUI);
            // Each assignment that changes a toggle calls UpdateMotionUI, which stores the value
            // and syncs the other toggles. Toggles that already hold the value fire nothing.
            toggle.isOn = SaveDataManager.GetObscuredBool("EnableMotion", true);
        }

        foreach (var soundSlider in soundSliders)
        {
            soundSlider.onValueChanged.AddListener(ChangeSoundSlider);
            soundSlider.value = SaveDataManager.GetObscuredFloat("SoundSlider", 1);
        }

        foreach (var crosshairSpeedSlider in crosshairSpeedSliders)

        {
            crosshairSpeedSlider.onValueChanged.AddListener(ChangeCrosshairSpeed);
            // The saved crosshair speed defaults to 3 when no value exists.
            crosshairSpeedSlider.value = SaveDataManager.GetObscuredFloat("CrosshairSpeed", 3);
        }

        foreach (var swipeSlider in SwipeSliders)
        {
            swipeSlider.onValueChanged.AddListener(ChangeSwipeSpeed);
            swipeSlider.value = SaveDataManager.GetObscuredFloat("SwipeSpeed", 0.5f);
        }

        // Volume is read from save data rather than from a slider, so the mixer is set even when
        // no sound slider is assigned.
        audioMixer.SetFloat("MasterVolume", Mathf.Log10(SaveDataManager.GetObscuredFloat("SoundSlider", 1)) * 20);
    }

    public void ShowPanel(UIPanelsEnum panelToShow)
    {
        if (activePanel.panelGameObject != null)
        {
            activePanel.panelGameObject.SetActive(false);
        }

        for (int i = 0; i < UIPanels.Length; i++)
        {
            // The first matching type wins. With no match, the previous panel stays hidden and
            // activePanel is unchanged.
            if (UIPanels[i].panelType == panelToShow)
            {
                UIPanels[i].panelGameObject.SetActive(true);

                activePanel = UIPanels[i];
                return;
            }
        }
    }

    public void ShowPanel(int panelIndex)
    {
        if (activePanel.panelGameObject != null)
        {
            activePanel.panelGameObject.SetActive(false);
        }
        // panelIndex must be within the range of UIPanels.
        if (UIPanels[panelIndex].panelGameObject != null)
        {
            UIPanels[panelIndex].panelGameObject.SetActive(true);
            activePanel = UIPanels[panelIndex];
        }
    }
    public void ShowPanel(GameObject panelToShow)
    {
        if (activePanel.panelGameObject != null)
        {
            activePanel.panelGameObject.SetActive(false);
        }

        for (int i = 0; i < UIPanels.Length; i++)
        {
            // Lookup is by reference, so panelToShow must be one of the objects listed in
            // UIPanels; otherwise nothing is shown.
            if (UIPanels[i].panelGameObject == panelToShow)
            {
                UIPanels[i].panelGameObject.SetActive(true);

                activePanel = UIPanels[i];
                return;
            }
        }
    }

    public void ShowRemoveAdsPanel()
    {
        // The overlay sits over a hidden current panel, and activePanel is kept so OnAdsRemoved
        // can restore it.
        HideCurrentPanel();
        removeAdsPanel.SetActive(true);
    }

    public void HideCurrentPanel()
    {
        if (activePanel.panelGameObject != null)
        {
            activePanel.panelGameObject.SetActive(false);
        }
    }

    public void ShowCurrentPanel()
    {
        if (activePanel.panelGameObject != null)
        {
            activePanel.panelGameObject.SetActive(true);
        }
    }

    public void StartNewGame()
    {
        SceneManager.LoadScene("GameplayScene");
    }

    public void StartMoorhuhnRemake()
    {
        SceneManager.LoadScene("RemakeGameplayScene");
    }

    public void ChangeCrosshairSpeed(float value)
    {
        SaveDataManager.SetObscuredFloat("CrosshairSpeed", value);

        // Writes the value to every copy of the control. A copy that changes calls this handler
        // again, but the nested calls stop once every slider holds the value, because Slider
        // ignores assignments equal to its current value.
        foreach (var slider in crosshairSpeedSliders)
        {
            slider.value = value;
        }
    }

    public void ChangeSwipeSpeed(float value)
    {
        SaveDataManager.SetObscuredFloat("SwipeSpeed", value);

        foreach (var slider in SwipeSliders)
        {
            slider.value = value;
        }
    }
    public void UpdateMotionUI(bool UseMotion)
    {
        SaveDataManager.SetObscuredBool("EnableMotion", UseMotion);

        foreach (var toggle in MotionToggles)
        {
            // Toggle likewise ignores an unchanged isOn, which ends the nested UpdateMotionUI
            // calls.
            toggle.isOn = UseMotion;
        }
    }

    public void ChangeSoundSlider(float value)
    {
        SaveDataManager.SetObscuredFloat("SoundSlider", value);
        audioMixer.SetFloat("MasterVolume", Mathf.Log10(value) * 20);

        foreach (var soundSlider in soundSliders)
        {
            soundSlider.value = value;
        }
    }

    public void ShowLeaderboard()
    {
        if (GameManagerScript.Instance.currentPlatform == PlatformType.Android || GameManagerScript.Instance.currentPlatform == PlatformType.iOS)
        {
            OnlinePlatformManager.Instance.ShowISocialLeaderboard();
        }
        else
        {
            ShowPanel(UIPanelsEnum.Leaderboard);
        }
    }

    public void ShowAchievements()
    {
        AchievementManagerScript.Instance.ShowAchievementsUI();
    }

    public void RemoveAds()
    {
        IAPManagerScript.Instance?.BuyRemoveAds();
    }

    public async void RestorePurchase()
    {
        // With no IAP manager, the short-circuit skips the await and counts as a failure. A
        // successful restore changes no UI here.
        bool purchaseRestored = IAPManagerScript.Instance != null && await IAPManagerScript.Instance.RestorePurchasesAsync();

        if (!purchaseRestored)
        {
            // The failure panel overlays a hidden current panel that OnAdsRemoved can restore.
            HideCurrentPanel();
            restorePurchaseFailedPanel.SetActive(true);
        }
    }

    public void ExitGame()
    {
        SaveDataManager.SaveAllData();
        Application.Quit();
    }

    private bool isLanguageSelected()
    {
        // A value of -1 marks no saved language; otherwise the saved int is cast to the language
        // enum and applied.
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

    public void PlayOriginalMusic()
    {
        // Nothing happens when no MusicManagerScript has set Instance.
        MusicManagerScript.Instance?.PlayOriginalMusic();
    }

    public void PlayRemakeMusic()
    {
        MusicManagerScript.Instance?.PlayRemakeMusic();
    }

    #region GameManagerListeners

    private void OnEnable()
    {
        // Both are static events, so unsubscribing in OnDisable stops a disabled or destroyed menu
        // from receiving them.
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
        if (removeAdsButton != null && removeAdsButton.activeInHierarchy)
        {
            removeAdsButton.SetActive(false);
        }

        //Re-enables any panel if it has been disabled for the removal of ads prompt
        if (removeAdsPanel != null && removeAdsPanel.activeInHierarchy)
        {
            // Closing an open overlay brings back the panel it covered, while inactive overlays
            // are left alone.
            removeAdsPanel.SetActive(false);
            ShowCurrentPanel();
        }

        if(restorePurchaseFailedPanel != null && restorePurchaseFailedPanel.activeInHierarchy)
        {
            restorePurchaseFailedPanel.SetActive(false);
            ShowCurrentPanel();
        }

        if(MoorhuhnLogo != null)
        {
            // The logo is shown once ads are off, the counterpart of hiding it in Start.
            MoorhuhnLogo.SetActive(true);
        }
    }
    #endregion
}

/// <summary>
/// One panel: the enum used for lookup and the single GameObject it toggles.
/// </summary>
[System.Serializable]
public struct UIPanelObject
{
    public UIPanelsEnum panelType;
    public GameObject panelGameObject;
}

/// <summary>
/// Unity stores serialized enum fields as numbers, so inserting or reordering members here would
/// change which panel each inspector entry refers to.
/// </summary>
public enum UIPanelsEnum
{
    SplashScreen,
    Main,
    LanguageSelection,
    Leaderboard,
    MoorhuhnRemake
}
