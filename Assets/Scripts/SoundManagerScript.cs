using UnityEngine;
using System.Collections.Generic;

public class SoundManagerScript : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; with two instances, the last to wake wins and
    /// destroying either clears it.
    /// </summary>
    public static SoundManagerScript Instance;
    

    public List<AudioSource> SFXAudioSources;
    private void Awake() {
        Instance = this;
    }

    /// <summary>
    /// Plays the SFX over SoundManager's SFX Audio Sources.
    /// </summary>
    /// <param name="clip">Audio Clip to play</param>
    public void PlaySFX(AudioClip clip) {

        // Uses the first idle source; if every source is busy the clip is silently dropped.
        for (int i = 0; i < SFXAudioSources.Count; i++) {
            if (!SFXAudioSources[i].isPlaying) {
                // Reset to full volume because the other overload may have left a lower volume on
                // this source.
                SFXAudioSources[i].volume = 1;
                SFXAudioSources[i].clip = clip;
                SFXAudioSources[i].Play();
                break;
            }
        }
        
    }
    /// <summary>
    /// Plays the SFX over SoundManager's SFX Audio Sources.
    /// </summary>
    /// <param name="clip">Audio Clip to play</param>
    /// <param name="volume">Volume at which to play the clip</param>
    public void PlaySFX(AudioClip clip, float volume) {
        for (int i = 0; i < SFXAudioSources.Count; i++) {
            if (!SFXAudioSources[i].isPlaying) {
                SFXAudioSources[i].volume = volume;
                SFXAudioSources[i].clip = clip;
                SFXAudioSources[i].Play();
                break;
            }
        }
    }

    private void OnDestroy() {
        Instance = null;
    }
}
