using UnityEngine;
using TMPro;
public class DynamicFontSizeAdjuster : MonoBehaviour
{
    public TextMeshProUGUI textMeshPro;
    public float minimumFontSize = 1f;
    public float fontSizeDecrement = 1f;
    private float originalFontSize;
    private bool wasOverflowing;
    private RectTransform rectTransform;

    private void OnEnable()
    {
        if (textMeshPro == null)
        {
            textMeshPro = GetComponent<TextMeshProUGUI>();
        }

        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }

        originalFontSize = textMeshPro.fontSize;
        wasOverflowing = false;
    }

    /// <summary>
    /// Shrinks the font by one step per frame until the preferred height fits the rect, stopping at
    /// minimumFontSize.
    /// </summary>
    private void Update()
    {
        // Paged text is left alone.
        if (textMeshPro.textInfo.pageCount > 1) return;
        Debug.Log("tttt");
        textMeshPro.ForceMeshUpdate();

        if (!IsTextVisible())
        {
            Debug.Log("oooo");
            // One decrement per frame, so fitting takes several frames; e.g. 36 to 30 with step 1
            // takes six frames.
            textMeshPro.fontSize -= fontSizeDecrement;
            if (textMeshPro.fontSize < minimumFontSize)
            {
                textMeshPro.fontSize = minimumFontSize;
            }

            wasOverflowing = true;
        }
    }

    private bool IsTextVisible()
    {
        var preferredSize = textMeshPro.GetPreferredValues();
        return preferredSize.y <= rectTransform.rect.height;
    }

    /// <summary>
    /// Restores the size read in OnEnable, so every enable starts shrinking from the original size
    /// again.
    /// </summary>
    private void OnDisable()
    {
        textMeshPro.fontSize = originalFontSize;
    }
}
