// Stand-in for Unity UI (UnityEngine.UI) and the UI event system (UnityEngine.EventSystems):
// graphics keep their values, controls raise their events only on a change, a ScrollRect stacks
// its content's rows and moves the content by its velocity, and the EventSystem keeps the
// selection and sends select and deselect.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        /// <summary>Lays out every scroll list now.</summary>
        public static void ForceUpdateCanvases()
        {
            foreach (UI.ScrollRect s in Object.FindObjectsByType<UI.ScrollRect>(FindObjectsSortMode.None)) s.Layout();
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true; Unity casts the point through
            // the camera onto the rectangle's plane and returns false when that plane is not hit.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public sealed class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        public Sprite sprite;
        public Type type;
        public float alphaHitTestMinimumThreshold;
        public float fillAmount = 1;
        public bool fillCenter = true;
        public bool fillClockwise = true;
        public FillMethod fillMethod;
        public int fillOrigin;
        public bool preserveAspect;
    }

    public sealed class Text : Graphic
    {
        public string text = "";
        public Font font;
        public FontStyle fontStyle;
        public int fontSize = 14;
        public float lineSpacing = 1;
        public bool supportRichText = true;
        public TextAnchor alignment;
        public bool alignByGeometry;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public bool resizeTextForBestFit;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public sealed class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer click counts, where Unity's Button reacts to the left button only.
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public sealed class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    public sealed class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        ToggleGroup toggleGroup;

        public ToggleGroup group
        {
            get { return toggleGroup; }
            // The toggle is only added to the new group's list: the old group keeps it, and null
            // can't be set, where Unity moves the toggle between groups and takes null as no
            // group.
            set { toggleGroup = value; value.toggles.Add(this); }
        }

        /// <summary>In a group, turning one on turns the others off; the one that is on stays on.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
                if (value && toggleGroup != null)
                {
                    foreach (Toggle other in toggleGroup.toggles.ToArray())
                    {
                        if (other != this) other.isOn = false;
                    }
                }
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!interactable || !isActiveAndEnabled || (on && toggleGroup != null)) return;
            isOn = !on;
        }
    }

    public sealed class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue;
        public float maxValue = 1;
        float current;

        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public sealed class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            // The root is ignored: like ForceUpdateCanvases here, this lays out every ScrollRect,
            // where Unity rebuilds the layout under the given root.
            Canvas.ForceUpdateCanvases();
        }
    }

    /// <summary>Vertical scrolling, clamped at both ends. The content's active rows are stacked
    /// from its top and its height grows with them.</summary>
    public sealed class ScrollRect : MonoBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 lastPosition;
        float lastHeight;

        RectTransform View { get { return viewport != null ? viewport : (RectTransform)transform; } }

        float Hidden { get { return content.rect.height - View.rect.height; } }

        public Vector2 normalizedPosition
        {
            get
            {
                float y = content.anchoredPosition.y;
                float hidden = Hidden;
                float v = hidden > 0 ? 1 - y / hidden : (y < hidden ? 1 : 0);
                return new Vector2(0, v);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set
            {
                Layout();
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - value) * Hidden);
                Notify();
            }
        }

        internal void Layout()
        {
            if (content == null) return;
            float top = content.rect.yMax;
            float used = 0;
            foreach (Transform row in content.children)
            {
                if (!row.gameObject.activeSelf || !(row is RectTransform r)) continue;
                float h = r.rect.height;
                // Unity's ScrollRect arranges nothing itself; here each active RectTransform child
                // is stacked below the previous one from the content's top, in child order and at
                // x 0, as a vertical layout group with a size fitter would.
                r.localPosition = new Vector3(0, top - used - h * (1 - r.pivot.y), 0);
                used += h;
            }
            Vector2 a = content.anchoredPosition;
            content.sizeDelta = new Vector2(content.sizeDelta.x, used);
            content.anchoredPosition = a;
        }

        void Notify()
        {
            if (content.anchoredPosition == lastPosition && content.rect.height == lastHeight) return;
            lastPosition = content.anchoredPosition;
            lastHeight = content.rect.height;
            onValueChanged.Invoke(normalizedPosition);
        }

        void LateUpdate()
        {
            Layout();
            // Velocity is never reduced, so the content keeps moving until it reaches an end;
            // Unity's ScrollRect slows it by its deceleration rate.
            float y = content.anchoredPosition.y + velocity.y * Time.unscaledDeltaTime;
            float max = Mathf.Clamp(Hidden, 0, float.MaxValue);
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, Mathf.Clamp(y, 0, max));
            Notify();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public sealed class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable()
        {
            if (current == null) current = this;
        }

        void OnDisable()
        {
            if (current == this) current = null;
        }

        /// <summary>The old selection gets OnDeselect, the new one OnSelect.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            GameObject old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            BaseEventData data = new BaseEventData(this);
            if (old != null)
            {
                foreach (IDeselectHandler h in old.GetComponents<IDeselectHandler>()) h.OnDeselect(data);
            }
            if (selected != null)
            {
                foreach (ISelectHandler h in selected.GetComponents<ISelectHandler>()) h.OnSelect(data);
            }
        }
    }
}
