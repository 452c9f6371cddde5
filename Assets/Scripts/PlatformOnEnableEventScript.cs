/*
 * When enabled, waits one frame and then invokes the OnEnableEvent of the first entry flagged
 * Standalone. When disabled, it invokes that entry's OnDisableEvent straight away.
 */
using UnityEngine;

public class PlatformOnEnableEventScript : MonoBehaviour
{
    [SerializeField]
    private ObjectEventPlatform[] objectEventPlatforms;
    async void OnEnable()
    {
        // Resumes on the next frame, so the enable event runs after the rest of this frame's
        // enable and start calls.
        await Awaitable.NextFrameAsync();

        for(int i = 0; i < objectEventPlatforms.Length; i++)
        {
            if (objectEventPlatforms[i].Standalone)
            {
                // The break means only the first flagged entry is used, even if its event is null.
                if (objectEventPlatforms[i].OnEnableEvent == null) break;
                objectEventPlatforms[i].OnEnableEvent.Invoke();
                break;
            }
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < objectEventPlatforms.Length; i++)
        {
            if (objectEventPlatforms[i].Standalone)
            {
                if (objectEventPlatforms[i].OnDisableEvent == null) break;
                objectEventPlatforms[i].OnDisableEvent.Invoke();
                break;
            }
        }
    }
}

[System.Serializable]
public class ObjectEventPlatform
{
    public bool Standalone;
    public UnityEngine.Events.UnityEvent OnEnableEvent;
    public UnityEngine.Events.UnityEvent OnDisableEvent;
}
