/*
 * Keeps one persistent player with two music sources, where starting one stops the other. A
 * request for a track that is already playing does nothing, so the track does not restart.
 */
using UnityEngine;

public class MusicManagerScript : MonoBehaviour
{
    public static MusicManagerScript Instance;

    [SerializeField]
    private AudioSource OriginalMusicSource;

    [SerializeField]
    private AudioSource RemakeMusicSource;

    private void Awake()
    {
        // A later copy, such as one from reloading the menu scene, destroys itself so the first
        // instance keeps playing.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        DontDestroyOnLoad(gameObject);
    }

    public void PlayOriginalMusic()
    {
        Debug.Log("Play Original Music");
        if (!OriginalMusicSource.isPlaying)
        {
            RemakeMusicSource.Stop();
            OriginalMusicSource.Play();
        }
    }

    public void PlayRemakeMusic()
    {
        Debug.Log("Play Remake Music");
        if (!RemakeMusicSource.isPlaying)
        {
            OriginalMusicSource.Stop();
            RemakeMusicSource.Play();
        }
    }

    public void StopAllMusic()
    {
        OriginalMusicSource.Stop();
        RemakeMusicSource.Stop();
    }
}
