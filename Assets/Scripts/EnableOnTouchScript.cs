/*
 * Shows or hides its own GameObject to match the touch mode reported by TouchUIManagerScript, once
 * in Start and again on every toggleTouch event.
 */
using UnityEngine;

public class EnableOnTouchScript : MonoBehaviour
{
    [SerializeField] bool startEnabled;

    private void Awake()
    {

    }

    // Start is called before the first frame update
    void Start()
    {
        if(startEnabled)
        {
            OnToggleTouch(true);
        }
        else
        {
            OnToggleTouch(TouchUIManagerScript.IsCurrentlyUsingTouch());
        }

        // Subscribed in Start and removed only in OnDestroy, so the handler keeps running while
        // the object is inactive and can switch it back on.
        TouchUIManagerScript.toggleTouch += OnToggleTouch;
    }

    private void OnDestroy()
    {
        TouchUIManagerScript.toggleTouch -= OnToggleTouch;
    }

    private void OnToggleTouch(bool UsingTouch)
    {
        Debug.Log(UsingTouch);
        gameObject.SetActive(UsingTouch);
    }
}
