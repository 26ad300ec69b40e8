// Part of the Unity engine stand-in: Transform (hierarchy and local/world pose) and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform() { }

        // ---- hierarchy ----
        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            if (p is not null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot make " + name + " a child of its own descendant " + p.name);
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            if (p is not null)
            {
                p.m_Children.Add(this);
                if (p.m_GameObject.m_IsAsset != m_GameObject.m_IsAsset) SetAssetFlag(m_GameObject, p.m_GameObject.m_IsAsset);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p is not null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            m_GameObject.UpdateLife();
        }

        static void SetAssetFlag(GameObject go, bool asset)
        {
            go.m_IsAsset = asset;
            if (!asset && go.m_Registered) Engine.Register(go);
            foreach (Transform c in go.m_Transform.m_Children) SetAssetFlag(c.m_GameObject, asset);
        }

        static float Div(float a, float b) => Math.Abs(b) < 1e-12f ? 0f : a / b;

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent is not null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount => m_Children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in cur.m_Children)
                    if (c.m_GameObject.name == part) { next = c; break; }
                if (next is null) return null;
                cur = next;
            }
            return cur;
        }

        public Transform FindChild(string n) => Find(n);

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t is not null; t = t.m_Parent)
                if (ReferenceEquals(t, p)) return true;
            return false;
        }

        /// <summary>
        /// A root transform gives 0 in this stub, unlike Unity, which gives its index among the
        /// scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => m_Parent is not null ? m_Parent.m_Children.IndexOf(this) : 0;

        public void SetSiblingIndex(int index)
        {
            // On a root transform this does nothing in this stub, unlike Unity, which reorders it
            // among the scene's root objects.
            if (m_Parent is null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public void DetachChildren()
        {
            foreach (Transform c in m_Children.ToArray()) c.SetParent(null, true);
        }

        // ---- pose ----
        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = Quaternion.Normalize(value); }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set
            {
                Quaternion v = Quaternion.Normalize(value);
                m_LocalRotation = m_Parent is null ? v : Quaternion.Normalize(Quaternion.Inverse(m_Parent.rotation) * v);
            }
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        /// <summary>
        /// Multiplies the local scales component by component and ignores rotation; Unity reads the
        /// scale off the world matrix, so the two differ under rotated parents with non-uniform
        /// scale.
        /// </summary>
        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
            return m_Parent is null ? v : m_Parent.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = m_Parent is null ? p : m_Parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(m_LocalRotation) * (v - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public Vector3 TransformVector(Vector3 v)
        {
            Vector3 r = m_LocalRotation * Vector3.Scale(m_LocalScale, v);
            return m_Parent is null ? r : m_Parent.TransformVector(r);
        }

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation;
            else position += TransformDirection(translation);
        }
        public void Translate(Vector3 translation, Transform relativeTo)
        {
            if (relativeTo is null) position += translation;
            else position += relativeTo.TransformDirection(translation);
        }

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
        public void Rotate(float x, float y, float z, Space relativeTo) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) { if (target is not null) LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { if (target is not null) LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        // AddComponent<RectTransform>() on a plain object: a RectTransform takes this transform's place
        internal void SwapToRect()
        {
            var r = new RectTransform
            {
                m_GameObject = m_GameObject,
                m_LocalPosition = m_LocalPosition,
                m_LocalRotation = m_LocalRotation,
                m_LocalScale = m_LocalScale,
                m_Parent = m_Parent,
            };
            r.m_Children.AddRange(m_Children);
            foreach (Transform c in m_Children) c.m_Parent = r;
            m_Children.Clear();
            if (m_Parent is not null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = r;
            m_GameObject.m_Components[m_GameObject.m_Components.IndexOf(this)] = r;
            m_GameObject.m_Transform = r;
            m_Destroyed = true;
        }

        internal virtual void CopyPoseFrom(Transform o)
        {
            m_LocalPosition = o.m_LocalPosition;
            m_LocalRotation = o.m_LocalRotation;
            m_LocalScale = o.m_LocalScale;
        }
    }

    public class RectTransform : Transform
    {
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }

        internal RectTransform() { }

        /// <summary>
        /// Reads and writes localPosition directly in this stub; in Unity it is measured from the
        /// anchor reference point, so the two agree only when anchors and the parent's pivot line
        /// up.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        /// <summary>
        /// Size comes from sizeDelta alone in this stub, unlike Unity, which adds the parent rect's
        /// span between anchorMin and anchorMax when they differ.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        internal override void CopyPoseFrom(Transform o)
        {
            base.CopyPoseFrom(o);
            if (o is RectTransform r) { m_SizeDelta = r.m_SizeDelta; m_Pivot = r.m_Pivot; m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; }
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
