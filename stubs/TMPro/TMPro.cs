// Stand-in for TextMesh Pro: texts keep their string, size and sorting; the preferred size is
// measured from the text, the font size and the rect's width (a character is about half the
// font size wide, a line 1.2 times its height).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int pageCount = 1;
    }

    public abstract class TMP_Text : Graphic
    {
        public string text = "";
        public float fontSize = 36;
        public TMP_TextInfo textInfo = new TMP_TextInfo();

        public void ForceMeshUpdate() { }

        public Vector2 GetPreferredValues()
        {
            RectTransform rt = transform as RectTransform;
            float width = rt != null ? rt.rect.width : float.MaxValue;
            float charWidth = fontSize * 0.5f;
            float widest = 0;
            int lines = 0;
            foreach (string line in text.Split('\n'))
            {
                float w = line.Length * charWidth;
                widest = Math.Max(widest, Math.Min(w, width));
                lines += Math.Max(1, (int)Math.Ceiling(w / width));
            }
            return new Vector2(widest, lines * fontSize * 1.2f);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text
    {
        public int sortingLayerID;
        public int sortingOrder;
    }
}
