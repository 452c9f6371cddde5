/*
 * OnEnable resets the splash scale and fires OnStartSplash unless GameManagerScript records the
 * splash as finished. onFinishAnimation fires OnFinishSplash and sets that flag, so later enables
 * skip the start event.
 */
using UnityEngine;
using UnityEngine.Events;

public class RemakeSplashScreenScript : MonoBehaviour
{
    public UnityEvent OnStartSplash;
    public UnityEvent OnFinishSplash;
    public RectTransform SplashScreenRect;
    private void OnEnable()
    {
        SplashScreenRect.localScale = Vector3.one;
        if (GameManagerScript.Instance.remakeSplashScreenFinished) return;
        OnStartSplash?.Invoke();
    }
    private void onFinishAnimation()
    {
        OnFinishSplash?.Invoke();
        GameManagerScript.Instance.remakeSplashScreenFinished = true;
    }
}
