/*
 * Shows a blocking no-connection canvas while ads are in use and the device reports no network,
 * and freezes time while it is up. CheckConnection decides from the ad manager and reachability.
 * On showing, it saves the time scale and the selected UI object, and each hide path restores
 * both. Ads being disabled or removed hides the canvas. The object survives scene loads, and later
 * duplicates destroy themselves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InternetConnectionCanvasScript : MonoBehaviour
{
    public static InternetConnectionCanvasScript Instance;

    [SerializeField]
    GameObject NoInternetConnectionCanvas;

    /// <summary>
    /// Captured when the canvas opens, so closing it returns to whatever time scale and UI
    /// selection were in place.
    /// </summary>
    float lastTimeScale = 1;
    GameObject lastSelectedGameobject;


    private void Awake()
    {
        // A second copy arriving from another scene load is destroyed, keeping the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void CheckConnection()
    {
        // Without an ad manager, or with ads disabled, no connection is required, so an open
        // canvas is closed and nothing else is checked.
        if (AdManagerScript.Instance == null || AdManagerScript.Instance.disableAds)
        {
            if (NoInternetConnectionCanvas.activeSelf)
            {
                if (lastSelectedGameobject != null)
                {
                    EventSystem.current.SetSelectedGameObject(lastSelectedGameobject);
                }
                NoInternetConnectionCanvas.SetActive(false);
                Time.timeScale = lastTimeScale;
            }
            return;
        }
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Guarded by activeSelf, so repeated checks while offline do not overwrite the saved
            // time scale with 0.
            if (!NoInternetConnectionCanvas.activeSelf)
            {
                lastTimeScale = Time.timeScale;
                Time.timeScale = 0;
                lastSelectedGameobject = EventSystem.current.currentSelectedGameObject;
                NoInternetConnectionCanvas.SetActive(true);

            }
        }
        else
        {
            if (NoInternetConnectionCanvas.activeSelf)
            {
                if (lastSelectedGameobject != null)
                {
                    EventSystem.current.SetSelectedGameObject(lastSelectedGameobject);
                    
                }
                NoInternetConnectionCanvas.SetActive(false);
                // On reconnecting, ads are reloaded before time resumes.
                AdManagerScript.Instance?.ReloadAds();
                Time.timeScale = lastTimeScale;

            }
        }
    }

    public void Upgrade()
    {
        // Does nothing when no IAP manager exists.
        IAPManagerScript.Instance?.BuyRemoveAds();
    }


    private void OnAdsRemoved()
    {
        if (NoInternetConnectionCanvas.activeSelf)
        {
            if (lastSelectedGameobject != null)
            {
                EventSystem.current.SetSelectedGameObject(lastSelectedGameobject);
            }
            NoInternetConnectionCanvas.SetActive(false);
            Time.timeScale = lastTimeScale;
        }
    }

    public void QuitGame()
    {
        // Data is saved before quitting, since Application.Quit ends the app.
        SaveDataManager.SaveAllData();
        Application.Quit();
    }

    private void OnEnable()
    {
        AdManagerScript.onAdsRemoved += OnAdsRemoved;
    }

    private void OnDisable()
    {
        AdManagerScript.onAdsRemoved -= OnAdsRemoved;
    }


}
