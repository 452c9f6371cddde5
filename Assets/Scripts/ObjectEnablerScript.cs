using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ObjectEnablerScript : MonoBehaviour
{
    public bool OnlyIfInvisible = true;

    public bool ShouldEnable;

    public float TimeBeforeEnable = 10;

    public bool IsEnabled = true;

    public UnityEvent OnDisableEvent, OnEnableEvent;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Only the first call while enabled has any effect. Re-enabling waits both for
    /// TimeBeforeEnable seconds of scaled time and for the renderer to become invisible.
    /// </summary>
    public void DisableObject()
    {
        if (IsEnabled)
        {
            IsEnabled = false;
            ShouldEnable = false;

            OnDisableEvent?.Invoke();

            StartCoroutine(EnableTimer());
        }
    }

    IEnumerator EnableTimer()
    {
        yield return new WaitForSeconds(TimeBeforeEnable);

        ShouldEnable = true;

        // A renderer that already left the view sent its only invisibility call too early.
        Renderer objectRenderer = GetComponent<Renderer>();
        if (objectRenderer != null && !objectRenderer.isVisible)
        {
            OnBecameInvisible();
        }
    }

    /// <summary>
    /// Unity calls this only for a GameObject that has a Renderer, so without one the object never
    /// comes back on.
    /// </summary>
    private void OnBecameInvisible()
    {
        if (!IsEnabled && ShouldEnable)
        {
            ShouldEnable = false;
            IsEnabled = true;

            OnEnableEvent?.Invoke();
        }
    }
}
