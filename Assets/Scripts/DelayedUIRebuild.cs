using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DelayedUIRebuild : MonoBehaviour
{
    private void OnEnable()
    {
        StartCoroutine(DelayedLayoutRebuild());
    }

    /// <summary>
    /// Deferred by one frame so child layout elements have their sizes before the forced rebuild.
    /// </summary>
    private IEnumerator DelayedLayoutRebuild()
    {
        yield return null; // Wait one frame to ensure all components are initialized
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }
}
