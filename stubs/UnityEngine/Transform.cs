// Stand-in for UnityEngine.Transform: the parent/child hierarchy with local position, rotation and
// scale, world values derived through the parents, sibling order, Find by name or path.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIns;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        public bool hasChanged { get; set; }

        public virtual Vector3 localPosition { get { return localPos; } set { localPos = value; hasChanged = true; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; hasChanged = true; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentRef == null ? localPosition : parentRef.TransformPoint(localPosition); }
            set { localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentRef == null ? localRot : parentRef.rotation * localRot; }
            set { localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }
        public Vector3 lossyScale { get { return parentRef == null ? LocalScaleSeen : Vector3.Scale(parentRef.lossyScale, LocalScaleSeen); } }
        internal virtual Vector3 LocalScaleSeen { get { return localScl; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        /// <summary>
        /// The product of all scales is applied before the whole rotation, so under a non-uniformly
        /// scaled parent with a rotated child the result differs from Unity's, which composes each
        /// level's matrix.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, q = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x != 0 ? q.x / s.x : 0, s.y != 0 ? q.y / s.y : 0, s.z != 0 ? q.z / s.z : 0);
        }
        public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
        public void Rotate(Vector3 euler, Space space)
        {
            var q = Quaternion.Euler(euler);
            if (space == Space.Self) localRotation = localRot * q; else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public Transform parent { get { return parentRef; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            // Only parenting to itself is turned away, silently; nothing stops making one of its
            // own descendants its parent, which Unity refuses.
            if (ReferenceEquals(p, this)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentRef != null) parentRef.children.Remove(this);
            else Engine.Roots.Remove(this);
            parentRef = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.isAsset) Engine.Roots.Add(this);
            if (worldPositionStays)
            {
                rotation = rot;
                position = pos;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(ps.x != 0 ? scale.x / ps.x : 0, ps.y != 0 ? scale.y / ps.y : 0, ps.z != 0 ? scale.z / ps.z : 0);
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive) Engine.ActiveChanged(gameObject, nowActive);
        }

        List<Transform> Siblings { get { return parentRef != null ? parentRef.children : Engine.Roots; } }
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        // A plain Transform becomes a RectTransform when a UI component needs one.
        internal static RectTransform ToRect(Transform t)
        {
            var r = new RectTransform();
            r.gameObjectRef = t.gameObjectRef;
            r.parentRef = t.parentRef;
            r.children = t.children;
            r.localRot = t.localRot;
            r.localScl = t.localScl;
            if (t.parentRef != null) t.parentRef.children[t.parentRef.children.IndexOf(t)] = r;
            else { int i = Engine.Roots.IndexOf(t); if (i >= 0) Engine.Roots[i] = r; }
            foreach (var c in r.children) c.parentRef = r;
            r.localPosition = t.localPos;
            return r;
        }
    }
}
