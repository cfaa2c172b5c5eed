// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy (names, parent, sibling order,
// Find("a/b"), GetChild, childCount) and plain positions; no rendering or layout. Under the scene
// stand-in, Find(path) and GetChild(i) create blank children. Part of the Unity stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parentField;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public bool hasChanged { get; set; }

        public Transform parent { get => parentField; set => SetParent(value, true); }
        public Transform root => parentField == null ? this : parentField.root;
        public int childCount => children.Count;
        public Vector3 position
        {
            // Here the world position adds the parent's position and its scaled local position but
            // applies no parent rotation, unlike Unity.
            get => parentField == null ? localPosition : parentField.position + Vector3.Scale(parentField.lossyScale, localPosition);
            set => localPosition = parentField == null ? value : Vector3.Scale(Inverse(parentField.lossyScale), value - parentField.position);
        }
        public Vector3 lossyScale => parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale);
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// These stay the world axes whatever the rotation, whereas in Unity they turn with the
        /// transform.
        /// </summary>
        public Vector3 forward => Vector3.forward;
        public Vector3 right => Vector3.right;
        public Vector3 up => Vector3.up;

        static Vector3 Inverse(Vector3 v) => new Vector3(v.x == 0 ? 0 : 1 / v.x, v.y == 0 ? 0 : 1 / v.y, v.z == 0 ? 0 : 1 / v.z);

        internal void CopyFrom(Transform src)
        {
            localPosition = src.localPosition; localRotation = src.localRotation; localScale = src.localScale;
            if (src is RectTransform s)
            {
                if (!(this is RectTransform)) ConvertToRect();
                var r = (RectTransform)gameObject.transform;
                r.anchoredPosition = s.anchoredPosition; r.sizeDelta = s.sizeDelta; r.pivot = s.pivot;
                r.anchorMin = s.anchorMin; r.anchorMax = s.anchorMax;
            }
        }

        internal void ConvertToRect()
        {
            var r = new RectTransform { gameObjectField = gameObject, localPosition = localPosition, localRotation = localRotation, localScale = localScale };
            r.parentField = parentField;
            if (parentField != null) parentField.children[parentField.children.IndexOf(this)] = r;
            foreach (var c in children) { c.parentField = r; r.children.Add(c); }
            gameObject.ReplaceTransform(r);
        }

        internal void SetParentRaw(Transform p)
        {
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentField) return;
            bool before = gameObject.activeInHierarchy;
            Vector3 world = position;
            SetParentRaw(p);
            if (worldPositionStays) position = world;
            bool after = gameObject.activeInHierarchy;
            if (before != after) EngineHost.ActivationChanged(gameObject, after);
        }

        public Transform GetChild(int index)
        {
            if (index < 0) throw new UnityException("Transform child out of bounds");
            while (index >= children.Count)
            {
                if (!EngineHost.SceneStandIn) throw new UnityException("Transform child out of bounds");
                EngineHost.CreateBlankChild(this, "Child" + children.Count);
            }
            return children[index];
        }

        internal Transform FindStrict(string path)
        {
            Transform cur = this;
            foreach (var part in path.Split('/'))
            {
                if (part == "") continue;
                if (part == "..") { cur = cur.parentField; if (cur == null) return null; continue; }
                cur = cur.children.FirstOrDefault(c => c.name == part);
                if (cur == null) return null;
            }
            return cur;
        }

        public Transform Find(string path)
        {
            var t = FindStrict(path);
            if (t != null || !EngineHost.SceneStandIn) return t;
            Transform cur = this;
            foreach (var part in path.Split('/'))
            {
                if (part == "") continue;
                var next = cur.children.FirstOrDefault(c => c.name == part);
                cur = next ?? EngineHost.CreateBlankChild(cur, part);
            }
            return cur;
        }
        public Transform FindChild(string path) => Find(path);

        public int GetSiblingIndex() => parentField == null ? EngineHost.RootIndex(gameObject) : parentField.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parentField == null) return;
            parentField.children.Remove(this);
            parentField.children.Insert(Math.Max(0, Math.Min(index, parentField.children.Count)), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentField) if (t == p) return true; return false; }
        public void DetachChildren() { foreach (var c in children.ToList()) c.SetParent(null); }

        public void Translate(Vector3 translation) => localPosition += translation;
        public void Translate(float x, float y, float z) => localPosition += new Vector3(x, y, z);
        public void Rotate(Vector3 eulers) => localEulerAngles += eulers;
        public void Rotate(float x, float y, float z) => localEulerAngles += new Vector3(x, y, z);
        /// <summary>
        /// Both overloads leave the transform unchanged here, whereas Unity turns it to face the
        /// target.
        /// </summary>
        public void LookAt(Transform target) { }
        public void LookAt(Vector3 worldPosition) { }
        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Vector3.Scale(Inverse(lossyScale), p - position);
        /// <summary>
        /// Directions pass through unchanged here, whereas Unity rotates them by the transform's
        /// rotation.
        /// </summary>
        public Vector3 TransformDirection(Vector3 d) => d;
        public Vector3 InverseTransformDirection(Vector3 d) => d;

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Right, Top, Bottom }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
        /// <summary>
        /// Here the rect comes from sizeDelta and pivot alone, whereas Unity also adds the parent's
        /// size scaled by the anchor spread.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public void SetSizeWithCurrentAnchors(Axis axis, float size) => sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size) { }
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect; var p = position;
            corners[0] = p + new Vector3(r.xMin, r.yMin); corners[1] = p + new Vector3(r.xMin, r.yMax);
            corners[2] = p + new Vector3(r.xMax, r.yMax); corners[3] = p + new Vector3(r.xMax, r.yMin);
        }
        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
        }
        public void ForceUpdateRectTransforms() { }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
