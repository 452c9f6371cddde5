/*
 * Swaps a UI object's layout, text and sound per language by keeping one LanguageRecord for each
 * language, each a snapshot of the sibling RectTransform, legacy Text, Image and AudioSource
 * settings, while the visible string itself lives in LocalizerResource under Key. Init gathers the
 * components, takes Key from the current text when it is empty, and grows or trims Languages to
 * one record per language. Enabled instances sit in the static Objects set. When
 * LocalizerResource.CurrentLanguage changes, each one first saves the live component state into
 * the outgoing language's record and then applies the incoming one. Public boolean flags choose
 * which property groups are saved and applied, and Update keeps the text in step with the string
 * table every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

[ExecuteInEditMode]
[AddComponentMenu( "Localizer/Localizer" )]
public class Localizer : MonoBehaviour
{
    /// <summary>
    /// Snapshot of one language's component settings, saved by StoreIntoLanguage and written back
    /// by ApplyCurrentLanguage; no text string is kept here.
    /// </summary>
    [System.Serializable]
    public class LanguageRecord {
        /// <summary>
        /// Rect_AnchoredPosition holds anchoredPosition3D, Rect_Size holds sizeDelta, and
        /// Rect_Rotation holds the world-space rotation rather than localRotation.
        /// </summary>
        public Vector3   Rect_AnchoredPosition;
        public Vector2   Rect_AnchorMin;
        public Vector2   Rect_AnchorMax;
		public Vector2   Rect_Pivot;
		public Vector2   Rect_Size;
		public Quaternion  Rect_Rotation;
        public Vector3   Rect_Scale;

        /// <summary>
        /// These attribute fields are only read and written for a legacy Text component;
        /// TextMeshPro gets only its string from this class.
        /// </summary>
        public Font      Text_Font;
        public FontStyle Text_FontStyle;
        public int       Text_FontSize;
        public float     Text_LineSpacing;
        public bool      Text_SupportRichText;
        public TextAnchor Text_Alignment;
        public bool      Text_AlignByGeometry;
        public HorizontalWrapMode Text_HorizontalOverflow;
        public VerticalWrapMode Text_VerticalOverflow;
        public bool      Text_ResizeTextForBestFit;
        public Color     Text_Color;
        public Material  Text_Material;
        public bool      Text_RaycastTarget;

        public Sprite    Image_SourceImage;
        public Color     Image_Color;
        public Material  Image_Material;
        public bool      Image_RaycastTarget;
        public Image.Type Image_ImageType;
        public float     Image_AlphaHitTestMinimumThreshold;
        public float     Image_FillAmount;
        public bool      Image_FillCenter;
        public bool      Image_FillClockwise;
        public Image.FillMethod Image_FillMethod;
        public int       Image_FillOrigin;
        public bool      Image_PreserveAspect;

        public AudioClip AudioSource_AudioClip;

        /// <summary>
        /// Shallow copy: structs and enums are copied by value, while Font, Material, Sprite and
        /// AudioClip references are shared with the source record.
        /// </summary>
        public LanguageRecord Clone() {
            return new LanguageRecord() {
                Rect_AnchoredPosition = this.Rect_AnchoredPosition,
                Rect_AnchorMin = this.Rect_AnchorMin,
                Rect_AnchorMax = this.Rect_AnchorMax,
                Rect_Pivot = this.Rect_Pivot,
                Rect_Size = this.Rect_Size,
                Rect_Rotation = this.Rect_Rotation,
                Rect_Scale = this.Rect_Scale,
                Text_Font = this.Text_Font,
                Text_FontStyle = this.Text_FontStyle,
                Text_FontSize = this.Text_FontSize,
                Text_LineSpacing = this.Text_LineSpacing,
                Text_SupportRichText = this.Text_SupportRichText,
                Text_Alignment = this.Text_Alignment,
                Text_AlignByGeometry = this.Text_AlignByGeometry,
                Text_HorizontalOverflow = this.Text_HorizontalOverflow,
                Text_VerticalOverflow = this.Text_VerticalOverflow,
                Text_ResizeTextForBestFit = this.Text_ResizeTextForBestFit,
                Text_Color = this.Text_Color,
                Text_Material = this.Text_Material,
                Text_RaycastTarget = this.Text_RaycastTarget,
                Image_SourceImage = this.Image_SourceImage,
                Image_Color = this.Image_Color,
                Image_Material = this.Image_Material,
                Image_RaycastTarget = this.Image_RaycastTarget,
                Image_ImageType = this.Image_ImageType,
                Image_AlphaHitTestMinimumThreshold = this.Image_AlphaHitTestMinimumThreshold,
                Image_FillAmount = this.Image_FillAmount,
                Image_FillCenter = this.Image_FillCenter,
                Image_FillClockwise = this.Image_FillClockwise,
                Image_FillMethod = this.Image_FillMethod,
                Image_FillOrigin = this.Image_FillOrigin,
                Image_PreserveAspect = this.Image_PreserveAspect,
                AudioSource_AudioClip = this.AudioSource_AudioClip
            };
        }
    }

    /// <summary>
    /// The RectTransform flags are consulted only when RectTransform_UseAttributes is true, and
    /// that flag defaults to false.
    /// </summary>
    public bool RectTransform_AnchoredPosition = true;
    public bool RectTransform_Pivot = true;
    public bool RectTransform_Rotation = true;
    public bool RectTransform_Size = true;
    public bool RectTransform_Scale = true;
    public bool RectTransform_UseAttributes;

    /// <summary>
    /// Text_Text drives the string sync on its own; the Character, Paragraph, Color, Material and
    /// RaycastTarget flags act only when Text_UseAttributes is true.
    /// </summary>
    public bool Text_Text = true;
    public bool Text_Character = true;
    public bool Text_Paragraph = true;
    public bool Text_Color = true;
    public bool Text_Material = true;
    public bool Text_RaycastTarget = true;
    public bool Text_UseAttributes;

    /// <summary>
    /// Image_SourceImage acts even when Image_UseAttributes is false; the other Image flags need
    /// Image_UseAttributes.
    /// </summary>
    public bool Image_SourceImage = true;
    public bool Image_UseAttributes = true;
    public bool Image_Color = true;
    public bool Image_Material = true;
    public bool Image_RaycastTarget = true;
    public bool Image_ImageType = true;
    /// <summary>
    /// Despite its name, this flag gates the whole fill group, including
    /// alphaHitTestMinimumThreshold and preserveAspect.
    /// </summary>
    public bool Image_FillCenter = true;

    public bool AudioSource_AudioClip = true;

    /// <summary>
    /// While true, Init leaves Key alone and Update stops overwriting the displayed text.
    /// </summary>
    public bool KeyChanging;
    public string Key;
    /// <summary>
    /// Indexed by (int)LocalizerLanguage.Enum, so Init must have sized it to NumOfLanguages before
    /// any apply or store call.
    /// </summary>
    public List<LanguageRecord> Languages = new List<LanguageRecord>(10);

    /// <summary>
    /// Set at the end of Init; OnEnable checks it so nothing is applied before the components are
    /// fetched and the list is sized.
    /// </summary>
    bool   initialized;
    Text   text_;
    TextMeshProUGUI textMeshPro_;
    Image  image_;
    AudioSource  audio_;
    RectTransform rect_;

    /// <summary>
    /// Not serialized by Unity, so it holds only what Init last copied from Key.
    /// </summary>
    public string Key4Inspector { get; set; }
    public bool ShowOverrideAllRectTransforms { get; set; }
    public bool ShowOverrideAllImages { get; set; }
    public bool ShowImagesInInspector { get; set; }
    public bool ShowOverrideAllText { get; set; }
    public bool ShowAudioInInspector { get; set; }
    public bool ShowStringsInInspector { get; set; }

    /// <summary>
    /// Called by the CurrentLanguage setter before the language field changes, so the save goes
    /// into the outgoing language's record.
    /// </summary>
    public void OnLanguageChanging() {
        StoreCurrentLanguage();
    }

    /// <summary>
    /// Called after the new language is stored, so the record applied is the incoming language's.
    /// </summary>
    public void OnLanguageChanged() {
        ApplyCurrentLanguage();
    }

    public void OnLanguageUpdate() {
        ApplyCurrentLanguage();
    }

    /// <summary>
    /// Runs from Start; with ExecuteInEditMode this also happens in the editor.
    /// </summary>
    void Init() {
        text_ = GetComponent<Text>();
        textMeshPro_ = GetComponent<TextMeshProUGUI>();
        image_ = GetComponent<Image>();
        audio_ = GetComponent<AudioSource>();
        rect_ = GetComponent<RectTransform>();
        // With an empty Key, the current label text becomes the lookup key, so the authored text
        // seeds the string table.
        if (!KeyChanging) {
            if (text_ || textMeshPro_) {
                if (string.IsNullOrEmpty(Key)) {
                    // TextMeshPro takes precedence when both text components are present.
                    if (textMeshPro_) Key = textMeshPro_.text;
                    else if (text_) Key = text_.text;
                    Key4Inspector = Key;
                } else {
                    Key4Inspector = Key;
                }
            }
        }
        if (Languages == null)
        {
            Languages = new List<LanguageRecord>(LocalizerResource.NumOfLanguages);
        }
        // Example with 20 languages and an empty list: the first record snapshots the current
        // state, and 19 clones of it follow, giving 20 identical records.
        while (Languages.Count < LocalizerResource.NumOfLanguages)
        {
            if (Languages.Count == 0)
            {
                LanguageRecord first = new LanguageRecord();
                StoreIntoLanguage(first, true, true, true, true);
                Languages.Add(first);
            }
            else
            {
                Languages.Add(Languages[0].Clone());
            }
        }
        // Example: 25 records and 20 languages gives RemoveRange(20, 5), dropping the trailing 5.
        if (Languages.Count > LocalizerResource.NumOfLanguages)
        {
            Languages.RemoveRange(LocalizerResource.NumOfLanguages, Languages.Count - LocalizerResource.NumOfLanguages);
        }
        initialized = true;
    }

    void Start() {
        Init();
        ApplyCurrentLanguage();
    }

    /// <summary>
    /// Registry walked by the CurrentLanguage setter; OnEnable adds and OnDisable removes, so only
    /// enabled instances are notified.
    /// </summary>
    static public HashSet<Localizer> Objects = new HashSet<Localizer>();

    void OnEnable () {
        Objects.Add(this);
        // OnEnable runs before Start, so on the first enable this is skipped and Start applies
        // instead.
        if (initialized)
            ApplyCurrentLanguage();
    }

    void OnDisable () {
        Objects.Remove(this);
    }

    /// <summary>
    /// Re-reads the string each frame, so edits to the string table show up without a language
    /// change.
    /// </summary>
    void Update () {
        if (!KeyChanging)
        {
            if (Text_Text && textMeshPro_) {
                // Regex.Unescape turns backslash escape sequences stored in the table into real
                // characters; the legacy Text path below shows the raw string.
                string v = System.Text.RegularExpressions.Regex.Unescape(LocalizerResource.GetString(Key));
                if (textMeshPro_.text != v)
                    textMeshPro_.text = v;
            } else if (Text_Text && text_) {
                string v = LocalizerResource.GetString(Key);
                if (text_.text != v)
                    text_.text = v;
            }
        }
    }

    void ApplyCurrentLanguage() {
        // The first read of CurrentLanguage may load it from PlayerPrefs; its integer value picks
        // the record.
        LanguageRecord rec = Languages[(int)(LocalizerResource.Instance.CurrentLanguage)];
        if (rect_ != null && RectTransform_UseAttributes) {
            if (RectTransform_AnchoredPosition) {
                rect_.anchoredPosition3D = rec.Rect_AnchoredPosition;
                rect_.anchorMin = rec.Rect_AnchorMin;
                rect_.anchorMax = rec.Rect_AnchorMax;
            }
            if (RectTransform_Pivot) {
                rect_.pivot = rec.Rect_Pivot;
            }
            if (RectTransform_Rotation) {
                rect_.rotation = rec.Rect_Rotation;
            }
            if (RectTransform_Scale) {
                rect_.localScale = rec.Rect_Scale;
            }
            if (RectTransform_Size) {
                rect_.sizeDelta = rec.Rect_Size;
            }
        }
        // Text, attributes and TextMeshPro are checked separately, so an object with both text
        // components updates both strings.
        if (text_) {
            if (Text_Text) {
                string v = LocalizerResource.GetString(Key);
                if (text_.text != v) text_.text = v;
            }
            if (Text_UseAttributes) {
                if (Text_Character) {
                    text_.font = rec.Text_Font;
                    text_.fontStyle = rec.Text_FontStyle;
                    text_.fontSize = rec.Text_FontSize;
                    text_.lineSpacing = rec.Text_LineSpacing;
                    text_.supportRichText = rec.Text_SupportRichText;
                }
                if (Text_Paragraph) {
                    text_.alignment = rec.Text_Alignment;
                    text_.alignByGeometry = rec.Text_AlignByGeometry;
                    text_.horizontalOverflow = rec.Text_HorizontalOverflow;
                    text_.verticalOverflow = rec.Text_VerticalOverflow;
                    text_.resizeTextForBestFit = rec.Text_ResizeTextForBestFit;
                }
                if (Text_Color) {
                    text_.color = rec.Text_Color;
                }
                if (Text_Material) {
                    text_.material = rec.Text_Material;
                }
                if (Text_RaycastTarget) {
                    text_.raycastTarget = rec.Text_RaycastTarget;
                }
            }
        }
        
        if (textMeshPro_) {
            if (Text_Text) {
                string v = System.Text.RegularExpressions.Regex.Unescape(LocalizerResource.GetString(Key));
                if (textMeshPro_.text != v) textMeshPro_.text = v;
            }
        }
        if (image_) {
            // The sprite is applied without checking Image_UseAttributes.
            if (Image_SourceImage) {
                image_.sprite = rec.Image_SourceImage;
            }
            if (Image_UseAttributes) {
                if (Image_Color) {
                    image_.color = rec.Image_Color;
                }
                if (Image_Material) {
                    image_.material = rec.Image_Material;
                }
                if (Image_RaycastTarget) {
                    image_.raycastTarget = rec.Image_RaycastTarget;
                }
                if (Image_ImageType) {
                    image_.type = rec.Image_ImageType;
                }
                if (Image_FillCenter) {
                    image_.alphaHitTestMinimumThreshold = rec.Image_AlphaHitTestMinimumThreshold;
                    image_.fillAmount = rec.Image_FillAmount;
                    image_.fillCenter = rec.Image_FillCenter;
                    image_.fillClockwise = rec.Image_FillClockwise;
                    image_.fillMethod = rec.Image_FillMethod;
                    image_.fillOrigin = rec.Image_FillOrigin;
                    image_.preserveAspect = rec.Image_PreserveAspect;
                }
            }
        }
        if (audio_ != null) {
            if (AudioSource_AudioClip) {
                audio_.clip = rec.AudioSource_AudioClip;
            }
        }
    }

    /// <summary>
    /// Saves all four groups into the record of the language that is still current.
    /// </summary>
    void StoreCurrentLanguage() {
        LanguageRecord rec = Languages[(int)(LocalizerResource.Instance.CurrentLanguage)];
        StoreIntoLanguage(rec, true, true, true, true);
    }

    /// <summary>
    /// The four bools narrow which groups are saved, on top of the per-component flags; a group
    /// runs only if both allow it.
    /// </summary>
    void StoreIntoLanguage(LanguageRecord lang, bool rectTransform, bool text, bool image, bool audio) {
        if (rectTransform && rect_ != null && RectTransform_UseAttributes) {
            if (RectTransform_AnchoredPosition) {
                lang.Rect_AnchoredPosition = rect_.anchoredPosition3D;
                lang.Rect_AnchorMin = rect_.anchorMin;
                lang.Rect_AnchorMax = rect_.anchorMax;
            }
            if (RectTransform_Pivot) {
                lang.Rect_Pivot = rect_.pivot;
            }
            if (RectTransform_Rotation) {
                lang.Rect_Rotation = rect_.rotation;
            }
            if (RectTransform_Scale) {
                lang.Rect_Scale = rect_.localScale;
            }
            if (RectTransform_Size) {
                lang.Rect_Size = rect_.sizeDelta;
            }
        }
        if (text && text_) {
            // The string goes into the shared table for the current language, whatever record lang
            // is; only legacy Text is read back here, not TextMeshPro.
            if (Text_Text) LocalizerResource.PutString(Key, text_.text);
            if (Text_UseAttributes) {
                if (Text_Character) {
                    lang.Text_Font = text_.font;
                    lang.Text_FontStyle = text_.fontStyle;
                    lang.Text_FontSize = text_.fontSize;
                    lang.Text_LineSpacing = text_.lineSpacing;
                    lang.Text_SupportRichText = text_.supportRichText;
                }
                if (Text_Paragraph) {
                    lang.Text_Alignment = text_.alignment;
                    lang.Text_AlignByGeometry = text_.alignByGeometry;
                    lang.Text_HorizontalOverflow = text_.horizontalOverflow;
                    lang.Text_VerticalOverflow = text_.verticalOverflow;
                    lang.Text_ResizeTextForBestFit = text_.resizeTextForBestFit;
                }
                if (Text_Color) {
                    lang.Text_Color = text_.color;
                }
                if (Text_Material) {
                    lang.Text_Material = text_.material;
                }
                if (Text_RaycastTarget) {
                    lang.Text_RaycastTarget = text_.raycastTarget;
                }
            }
        }
        if (image && image_ != null) {
            if (Image_SourceImage) {
                lang.Image_SourceImage = image_.sprite;
            }
            if (Image_UseAttributes) {
                if (Image_Color) {
                    lang.Image_Color = image_.color;
                }
                if (Image_Material) {
                    lang.Image_Material = image_.material;
                }
                if (Image_RaycastTarget) {
                    lang.Image_RaycastTarget = image_.raycastTarget;
                }
                if (Image_ImageType) {
                    lang.Image_ImageType = image_.type;
                }
                if (Image_FillCenter) {
                    lang.Image_AlphaHitTestMinimumThreshold = image_.alphaHitTestMinimumThreshold;
                    lang.Image_FillAmount = image_.fillAmount;
                    lang.Image_FillCenter = image_.fillCenter;
                    lang.Image_FillClockwise = image_.fillClockwise;
                    lang.Image_FillMethod = image_.fillMethod;
                    lang.Image_FillOrigin = image_.fillOrigin;
                    lang.Image_PreserveAspect = image_.preserveAspect;
                }
            }
        }
        if (audio && audio_ != null) {
            if (AudioSource_AudioClip) {
                lang.AudioSource_AudioClip = audio_.clip;
            }
        }
    }

    /// <summary>
    /// Copies the live state into every record, so all languages match the current one for the
    /// chosen groups; nothing happens when the object has no RectTransform.
    /// </summary>
    public void OverrideAllWithCurrentLanguage (bool rectTransform, bool text, bool image, bool audio) {
        if (rect_ != null) {
            // Each pass repeats the same PutString for the same key and language, so only the
            // first can change the table.
            foreach (LanguageRecord lang in Languages) {
                StoreIntoLanguage(lang, rectTransform, text, image, audio);
            }
        }
    }
}
