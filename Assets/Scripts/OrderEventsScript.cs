/*
 * Runs a list of UnityEvents in order on random timers. The current entry counts down a delay
 * drawn between its MinTime and MaxTime. When the delay is up, the entry may fire by chance and,
 * if it fires, hands over to the next entry. Start and OnEnable re-roll every delay and go back to
 * the first entry. After the last entry, Continuse decides between looping and disabling the
 * component.
 */
using UnityEngine;
using UnityEngine.Events;

public class OrderEventsScript : MonoBehaviour
{
    public bool Continuse = true;
    public bool ScaleWithTime = true;
    /// <summary>
    /// Visibility comes from OnBecameVisible and OnBecameInvisible, which Unity sends only to
    /// objects with a renderer. IsVisible starts false.
    /// </summary>
    public bool OnlyIfVisible;
    private bool IsVisible;
    public EventTimeSetting[] eventTimes;
    int CurrentEventNum;
    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < eventTimes.Length; i++)
        {
            eventTimes[i].CurrentTime = Random.Range(eventTimes[i].MinTime,eventTimes[i].MaxTime);
        }
        CurrentEventNum = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // An empty list does nothing.
        if(eventTimes.Length == 0) return;
        if(ScaleWithTime)
        {
            eventTimes[CurrentEventNum].CurrentTime -= Time.deltaTime;
        }
        else
        {
            eventTimes[CurrentEventNum].CurrentTime -= Time.unscaledDeltaTime;
        }
        if (eventTimes[CurrentEventNum].CurrentTime <= 0)
        {
            // The delay is re-rolled before the visibility and chance checks. A skipped or failed
            // attempt therefore waits a fresh delay on the same entry, and the index moves on only
            // when the event fires.
            eventTimes[CurrentEventNum].CurrentTime = Random.Range(eventTimes[CurrentEventNum].MinTime, eventTimes[CurrentEventNum].MaxTime);
            if (OnlyIfVisible) if (!IsVisible) return;
            // Random.Range for floats includes both ends. With possibility 25, about one try in
            // four fires, and with 100 every try fires.
            if (Random.Range(0f, 100f) <= eventTimes[CurrentEventNum].possibility)
            {
                if(eventTimes[CurrentEventNum].EventToRun != null) eventTimes[CurrentEventNum].EventToRun.Invoke();
                CurrentEventNum++;

                if (CurrentEventNum == eventTimes.Length)
                {
                    if (!Continuse)
                    {
                        // Disabling stops Update. Enabling the component again runs OnEnable,
                        // which re-rolls the timers and starts from the first entry.
                        this.enabled = false;
                    }
                    else
                    {
                        CurrentEventNum = 0;
                    }
                }
            }
        }
    }
    private void OnBecameInvisible()
    {
        IsVisible = false;
    }
    private void OnBecameVisible()
    {
        IsVisible = true;
    }
    private void OnEnable()
    {
        for (int i = 0; i < eventTimes.Length; i++)
        {
            eventTimes[i].CurrentTime = Random.Range(eventTimes[i].MinTime, eventTimes[i].MaxTime);
        }
        CurrentEventNum = 0;
    }
}

[System.Serializable]
public class EventTimeSetting
{
    public float MinTime;
    public float MaxTime;
    /// <summary>
    /// Chance in percent that the event runs when its time is up.
    /// </summary>
    public float possibility = 100;
    public UnityEvent EventToRun;
    [HideInInspector] public float CurrentTime;
}
