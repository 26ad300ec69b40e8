// Part of the Unity engine stand-in: Object (fake null, Destroy, Instantiate, FindObjectsOfType).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        int m_InstanceId;
        string m_Name = "";
        internal bool m_Destroyed;     // destroyed: compares equal to null from now on
        internal bool m_DestroyQueued; // Destroy was called, takes effect at the end of the frame

        public Object() { m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextId); }

        public virtual string name { get => m_Name; set => m_Name = value; }
        public int GetInstanceID() => m_InstanceId;

        internal bool IsAlive => !m_Destroyed;

        static bool IsNullOrDead(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNullOrDead(a), bn = IsNullOrDead(b);
            // Two different destroyed objects compare equal here. Unity's operator compares two
            // non-null references by instance ID, so there they are unequal. Only a destroyed
            // object against a null reference gives true in both.
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNullOrDead(o);

        public override bool Equals(object other)
        {
            if (other == null) return m_Destroyed;
            return ReferenceEquals(this, other);
        }
        public override int GetHashCode() => m_InstanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // ---- destroy ----
        public static void Destroy(Object obj) => Engine.QueueDestroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.QueueDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj, true);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!ReferenceEquals(go, null)) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // ---- instantiate ----
        public static T Instantiate<T>(T original) where T : Object
            => (T)Serialization.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Serialization.Instantiate(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Serialization.Instantiate(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)Serialization.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => (T)Serialization.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original)
            => Serialization.Instantiate(original, null, false, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
            => Serialization.Instantiate(original, null, false, position, rotation);
        public static Object Instantiate(Object original, Transform parent)
            => Serialization.Instantiate(original, parent, false, null, null);

        // copy of a plain (non scene) object such as a material
        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextId);
            copy.m_Destroyed = false; copy.m_DestroyQueued = false;
            return copy;
        }

        // ---- find ----
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.m_IsAsset || !go.activeInHierarchy) continue;
                if (go is T g) result.Add(g);
                foreach (Component c in go.m_Components)
                    if (c is T t && !c.m_Destroyed) result.Add(t);
            }
            return result.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.m_IsAsset || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) result.Add(c);
            }
            return result.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            var all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }
    }
}
