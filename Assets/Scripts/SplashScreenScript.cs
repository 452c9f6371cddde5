using UnityEngine;

public class SplashScreenScript : MonoBehaviour
{
    /// <summary>
    /// Called by the splash animation's last event; the main menu waits for this flag.
    /// </summary>
    private void onFinishAnimation()
    {
        GameManagerScript.Instance.splashScreenFinished = true;
    }
}
