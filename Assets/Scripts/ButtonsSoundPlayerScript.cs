/*
 * Plays this object's AudioSource on request, but ignores the request while the clip is still
 * within its first MinimumTimeBetweenPlayes seconds, so rapid clicks don't keep restarting it.
 */
using UnityEngine;

public class ButtonsSoundPlayerScript : MonoBehaviour
{
    AudioSource Source;

    public float MinimumTimeBetweenPlayes = 0.2f;

    private void Awake()
    {
        if (Source == null) Source = GetComponent<AudioSource>();
    }

    public void PlaySound()
    {
        if (Source == null) Source = GetComponent<AudioSource>();
        if (Source.isPlaying && Source.time <= MinimumTimeBetweenPlayes)
        {
            return;
        }
            
        Source.Play();
    }
}
