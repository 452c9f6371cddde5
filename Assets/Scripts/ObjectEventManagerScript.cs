using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ObjectEventManagerScript : MonoBehaviour
{
    public UnityEvent OnEnableEvent, OnDisableEvent;

    public bool RunDelayedEvent;

    public float DelayTime;

    public UnityEvent DelayedOnEnableEvent;

    private async void OnEnable()
    {
        //Timer because sometimes when the list activates, the childs randomly become inactive
        await Awaitable.NextFrameAsync();
        // Switched off again before this frame came: its disable event has run and no enable follows.
        if (!isActiveAndEnabled) return;

         OnEnableEvent?.Invoke();

        if (RunDelayedEvent)
        {
            StartCoroutine(DelayedOnEnableTimer());
        }
    }

    /// <summary>
    /// Uses real time, so the delay still runs out while Time.timeScale is 0.
    /// </summary>
    IEnumerator DelayedOnEnableTimer()
    {
        yield return new WaitForSecondsRealtime(DelayTime);

        DelayedOnEnableEvent?.Invoke();
    }

    private void OnDisable()
    {
        OnDisableEvent?.Invoke();
    }
}
