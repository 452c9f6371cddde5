/*
 * Deactivates its GameObject in Awake and then invokes OnDisableEvent whenever the Standalone flag
 * is not set.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlatformDisablerScript : MonoBehaviour
{
    public bool NintendoSwitch;
    public bool Standalone;
    public bool Android;
    public bool IOS;
    public bool WebGL;
    public UnityEvent OnDisableEvent;
    void Awake()
    {

        if (!Standalone)
        {
            gameObject.SetActive(false);
            OnDisableEvent.Invoke();
        }
    }
}
