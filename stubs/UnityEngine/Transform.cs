// Stand-in for the Unity engine: Transform and RectTransform.
// The scenes and prefabs are not written, so Find returns the named child and, where there is none,
// makes a blank child of that name ("a/b/c" paths too).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each transform's local position, rotation and scale and an ordered child list, derives
    /// world values by walking up the parent chain, and on a parent change reports any flip of the
    /// object's hierarchy activity to EngineLoop.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] Transform parent_;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 localPosition_;
        Quaternion localRotation_ = Quaternion.identity;
        Vector3 localScale_ = new Vector3(1f, 1f, 1f);

        public Vector3 localPosition { get { return localPosition_; } set { localPosition_ = value; } }
        public Vector3 localScale { get { return localScale_; } set { localScale_ = value; } }
        public Vector3 localEulerAngles { get { return localRotation_.eulerAngles; } set { localRotation_ = Quaternion.Euler(value.x, value.y, value.z); } }

        public Vector3 position
        {
            get { return parent_ == null ? localPosition_ : parent_.ToWorld(localPosition_); }
            set { localPosition_ = parent_ == null ? value : parent_.ToLocal(value); }
        }

        public Quaternion rotation
        {
            get { return parent_ == null ? localRotation_ : parent_.rotation * localRotation_; }
            set { localRotation_ = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
        }

        Vector3 lossy { get { return parent_ == null ? localScale_ : Vector3.Scale(parent_.lossy, localScale_); } }

        Vector3 ToWorld(Vector3 p)
        {
            p = localRotation_ * Vector3.Scale(localScale_, p) + localPosition_;
            return parent_ == null ? p : parent_.ToWorld(p);
        }

        internal Vector3 ToLocal(Vector3 p)
        {
            if (parent_ != null) p = parent_.ToLocal(p);
            p = Quaternion.Inverse(localRotation_) * (p - localPosition_);
            return new Vector3(p.x / localScale_.x, p.y / localScale_.y, p.z / localScale_.z);
        }

        public Transform parent { get { return parent_; } set { SetParent(value, true); } }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list in this stub,
        /// unlike Unity, which throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parent_)) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossy;
            Quaternion rot = rotation;
            if (parent_ != null) parent_.children.Remove(this);
            parent_ = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossy;
                localScale_ = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (wasActive != gameObject.activeInHierarchy) EngineLoop.ActiveChanged(gameObject, !wasActive);
        }

        /// <summary>
        /// A root object keeps its place in this stub, unlike Unity, where it moves to the front of
        /// the scene's root order; SetAsLastSibling does the same for the end.
        /// </summary>
        public void SetAsFirstSibling()
        {
            if (parent_ == null) return;
            parent_.children.Remove(this);
            parent_.children.Insert(0, this);
        }

        public void SetAsLastSibling()
        {
            if (parent_ == null) return;
            parent_.children.Remove(this);
            parent_.children.Add(this);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform child in t.children)
                    if (child.name == part) { found = child; break; }
                if (found == null)
                {
                    found = new GameObject(part, t is RectTransform, t.gameObject.isAsset).transform;
                    found.SetParent(t, false);
                }
                t = found;
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 sizeDelta_ = new Vector2(100f, 100f);

        // Anchors sit at the parent's centre, so the anchored position is the local position.
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get { return sizeDelta_; } set { sizeDelta_ = value; } }

        public Rect rect { get { return new Rect(-sizeDelta_.x / 2f, -sizeDelta_.y / 2f, sizeDelta_.x, sizeDelta_.y); } }
    }

    public static class RectTransformUtility
    {
        // With no camera the canvas covers the screen in pixels, otherwise the camera maps the point.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.ToLocal(cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint));
            return true;
        }
    }
}
