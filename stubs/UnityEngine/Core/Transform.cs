// Stand-in for Unity's Transform: a real parent/child hierarchy with local pose stored and world pose computed through the parents.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Vector3 lp = Vector3.zero, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;
        Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public bool hasChanged { get; set; } = true;
        void Changed() { hasChanged = true; foreach (var c in children) c.Changed(); }

        // ---- local pose ----
        public Vector3 localPosition { get => lp; set { lp = value; Changed(); } }
        public Quaternion localRotation { get => lr; set { lr = value; Changed(); } }
        public Vector3 localScale { get => ls; set { ls = value; Changed(); } }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        // ---- world pose ----
        public Vector3 position
        {
            get => parentField == null ? lp : parentField.TransformPoint(lp);
            set => localPosition = parentField == null ? value : parentField.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentField == null ? lr : parentField.rotation * lr;
            set => localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale
        {
            get
            {
                var s = ls;
                for (var p = parentField; p != null; p = p.parentField) s = Vector3.Scale(p.ls, s);
                return s;
            }
        }
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
        public void GetPositionAndRotation(out Vector3 position, out Quaternion rotation) { position = this.position; rotation = this.rotation; }

        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        // ---- point/direction/vector conversions ----
        public Vector3 TransformPoint(Vector3 p)
        {
            for (var t = this; t != null; t = t.parentField) p = t.lp + t.lr * Vector3.Scale(t.ls, p);
            return p;
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentField != null) p = parentField.InverseTransformPoint(p);
            return InvScale(Quaternion.Inverse(lr) * (p - lp));
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 InverseTransformDirection(float x, float y, float z) => InverseTransformDirection(new Vector3(x, y, z));
        public Vector3 TransformVector(Vector3 v)
        {
            for (var t = this; t != null; t = t.parentField) v = t.lr * Vector3.Scale(t.ls, v);
            return v;
        }
        public Vector3 TransformVector(float x, float y, float z) => TransformVector(new Vector3(x, y, z));
        public Vector3 InverseTransformVector(Vector3 v)
        {
            if (parentField != null) v = parentField.InverseTransformVector(v);
            return InvScale(Quaternion.Inverse(lr) * v);
        }
        public Vector3 InverseTransformVector(float x, float y, float z) => InverseTransformVector(new Vector3(x, y, z));
        Vector3 InvScale(Vector3 v) => new Vector3(ls.x == 0f ? 0f : v.x / ls.x, ls.y == 0f ? 0f : v.y / ls.y, ls.z == 0f ? 0f : v.z / ls.z);

        public Matrix4x4 localToWorldMatrix => Affine(TransformVector(Vector3.right), TransformVector(Vector3.up), TransformVector(Vector3.forward), position);
        public Matrix4x4 worldToLocalMatrix => Affine(InverseTransformVector(Vector3.right), InverseTransformVector(Vector3.up), InverseTransformVector(Vector3.forward), InverseTransformPoint(Vector3.zero));
        static Matrix4x4 Affine(Vector3 x, Vector3 y, Vector3 z, Vector3 t) =>
            new Matrix4x4(new Vector4(x.x, x.y, x.z, 0f), new Vector4(y.x, y.y, y.z, 0f), new Vector4(z.x, z.y, z.z, 0f), new Vector4(t.x, t.y, t.z, 1f));

        // ---- movement ----
        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : TransformDirection(translation);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);
        public void Translate(Vector3 translation, Transform relativeTo) => position += relativeTo != null ? relativeTo.TransformDirection(translation) : translation;
        public void Translate(float x, float y, float z, Transform relativeTo) => Translate(new Vector3(x, y, z), relativeTo);

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = lr * q;
            else rotation = q * rotation;
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            var worldAxis = relativeTo == Space.Self ? TransformDirection(axis) : axis;
            rotation = Quaternion.AngleAxis(angle, worldAxis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) { if (target != null) LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        // ---- hierarchy ----
        public Transform parent { get => parentField; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays) => SetParentCore(p, worldPositionStays, true);
        internal void SetParentCore(Transform p, bool worldPositionStays, bool refresh)
        {
            if (p == parentField) return;
            for (var a = p; a != null; a = a.parentField)
                if (a == this) { Debug.LogError("Cannot set the parent of " + name + " to one of its own children."); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            var oldRoot = root.gameObject;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (p == null) { go.sceneHandle = oldRoot.sceneHandle; go.assetRoot = oldRoot.assetRoot; }
            if (worldPositionStays)
            {
                lr = p == null ? wr : Quaternion.Inverse(p.rotation) * wr;
                lp = p == null ? wp : p.InverseTransformPoint(wp);
                var ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(ps.x == 0f ? ws.x : ws.x / ps.x, ps.y == 0f ? ws.y : ws.y / ps.y, ps.z == 0f ? ws.z : ws.z / ps.z);
            }
            Changed();
            if (refresh) Engine.RefreshTree(go);
        }

        public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public Transform Find(string n)
        {
            if (n == null) return null;
            if (n.StartsWith("/")) { var raiz = GameObject.Find(n); return raiz != null ? raiz.transform : null; } // an absolute path searches from the scene roots, as GameObject.Find
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.children) if (!c.destroyed && c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);
        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentField) if (t == p) return true;
            return false;
        }
        public int GetSiblingIndex()
        {
            if (parentField != null) return parentField.children.IndexOf(this);
            int i = 0;
            foreach (var g in Engine.Objects)
            {
                if (g == go) return i;
                if (!g.destroyed && g.transform.parentField == null && g.sceneHandle == go.sceneHandle && g.assetRoot == go.assetRoot) i++;
            }
            return 0;
        }
        public void SetSiblingIndex(int index)
        {
            if (parentField == null) return;
            var list = parentField.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null, true); }

        public IEnumerator GetEnumerator() => new ChildEnumerator(this);
        sealed class ChildEnumerator : IEnumerator
        {
            readonly Transform owner; int index = -1;
            public ChildEnumerator(Transform owner) { this.owner = owner; }
            public object Current => owner.GetChild(index);
            public bool MoveNext() => ++index < owner.childCount;
            public void Reset() => index = -1;
        }

        // ---- stand-in internals ----
        internal virtual void CopyLocalFrom(Transform other) { lp = other.lp; lr = other.lr; ls = other.ls; }
        internal void TakeHierarchyFrom(Transform old)
        {
            parentField = old.parentField;
            if (parentField != null) parentField.children[parentField.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (var c in children) c.parentField = this;
            old.children.Clear();
            old.parentField = null;
        }
        internal void AttachChildRaw(Transform child) { child.parentField = this; children.Add(child); }
        internal void DetachRaw()
        {
            parentField?.children.Remove(this);
            parentField = null;
        }
    }
}
