// Stand-in for Unity's Transform and RectTransform. Rotation is kept but not applied: the game
// moves and scales its objects and never turns them. A UI element's position is its screen
// position in pixels.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionValue;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }

        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }

        /// <summary>
        /// This is the local rotation, with no parent's rotation combined in, where Unity's
        /// rotation is the world rotation.
        /// </summary>
        public Quaternion rotation { get { return localRotationValue; } set { localRotationValue = value; } }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
            set { localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 s = lossyScale;
            Vector3 d = point - position;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        /// <summary>Without rotation, Self and World space move the same way.</summary>
        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += translation;
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (newParent == parentTransform) return;
            Vector3 world = position;
            Vector3 worldScale = lossyScale;
            bool was = go.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else UnityStandIn.roots.Remove(go);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else UnityStandIn.roots.Add(go);
            if (worldPositionStays)
            {
                position = world;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScaleValue = new Vector3(ps.x == 0 ? 0 : worldScale.x / ps.x, ps.y == 0 ? 0 : worldScale.y / ps.y, ps.z == 0 ? 0 : worldScale.z / ps.z);
            }
            UnityStandIn.ActivationChanged(go, was);
        }
    }

    /// <summary>
    /// Anchors, pivot and size as in Unity: anchoredPosition is the pivot's offset from the anchor
    /// point in the parent's rect.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        internal Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        internal Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        internal Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        internal Vector2 sizeDeltaValue = new Vector2(100, 100);

        public Vector2 anchorMin { get { return anchorMinValue; } set { Vector2 a = anchoredPosition; anchorMinValue = value; anchoredPosition = a; } }

        public Vector2 anchorMax { get { return anchorMaxValue; } set { Vector2 a = anchoredPosition; anchorMaxValue = value; anchoredPosition = a; } }

        public Vector2 pivot { get { return pivotValue; } set { pivotValue = value; } }

        /// <summary>
        /// Resizing leaves each child's localPosition as it is, so a child whose anchor point moves
        /// with the resize gets a different anchoredPosition, where Unity keeps the child's
        /// anchoredPosition and moves the child.
        /// </summary>
        public Vector2 sizeDelta { get { return sizeDeltaValue; } set { sizeDeltaValue = value; } }

        Rect ParentRect
        {
            get { return parentTransform is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); }
        }

        Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                Vector2 a = new Vector2(Mathf.Lerp(anchorMinValue.x, anchorMaxValue.x, pivotValue.x), Mathf.Lerp(anchorMinValue.y, anchorMaxValue.y, pivotValue.y));
                return new Vector2(p.x + a.x * p.width, p.y + a.y * p.height);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPositionValue - AnchorReference; }
            set { Vector2 r = AnchorReference; localPositionValue = new Vector3(r.x + value.x, r.y + value.y, localPositionValue.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPositionValue.z); }
            set { anchoredPosition = value; localPositionValue.z = value.z; }
        }

        public Rect rect
        {
            get
            {
                Rect p = ParentRect;
                float w = p.width * (anchorMaxValue.x - anchorMinValue.x) + sizeDeltaValue.x;
                float h = p.height * (anchorMaxValue.y - anchorMinValue.y) + sizeDeltaValue.y;
                return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
            }
        }
    }
}
