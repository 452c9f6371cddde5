/*
 * Keeps hit and miss counts, each shown in its own text label, and sets both to zero whenever the
 * component is enabled. AddHit and AddMiss each raise one count, play the matching clip and
 * refresh that label.
 */
using UnityEngine;
using TMPro;

public class TrainingArea1Manager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI HitsText;
    [SerializeField] private TextMeshProUGUI MissText;
    [SerializeField] private AudioClip hitSound;
    [SerializeField] private AudioClip missSound;
    [SerializeField] private AudioSource audioSource;

    private int HitsCount;
    private int MissCount;
    private void OnEnable()
    {
        HitsCount = 0;
        MissCount = 0;
        HitsText.text = HitsCount.ToString();
        MissText.text = MissCount.ToString();
    }
    public void AddHit()
    {
        HitsCount++;
        // The audio source is optional, and sound is skipped when it is absent. The text labels
        // are not null-checked.
        if (audioSource != null) audioSource.PlayOneShot(hitSound);
        HitsText.text = HitsCount.ToString();
    }
    public void AddMiss()
    {
        MissCount++;
        if (audioSource != null) audioSource.PlayOneShot(missSound);
        MissText.text = MissCount.ToString();
    }
}
