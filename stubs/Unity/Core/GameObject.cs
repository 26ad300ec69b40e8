// Part of the Unity engine stand-in: GameObject (components, activation, hierarchy queries).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_LifeActive;          // the life cycle's view: Awake/OnEnable ran for this activation
        internal bool m_IsAsset;             // a prefab or other asset: no life cycle, not in the scene
        internal bool m_DontDestroyOnLoad;
        internal bool m_Listed;              // in Engine's scene list
        internal bool m_Registered;          // complete and known to the engine (a clone only once fully built)

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Array.Empty<Type>()) { }

        public GameObject(string name, params Type[] components)
        {
            bool rect = false;
            foreach (Type t in components) if (t == typeof(RectTransform)) rect = true;
            Setup(name, rect ? typeof(RectTransform) : typeof(Transform), Engine.InAssetScope);
            Engine.Register(this);
            UpdateLife();
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        // used by Instantiate: no registration and no life cycle yet
        internal GameObject(string name, Type transformType, bool asset) { Setup(name, transformType, asset); }

        void Setup(string name, Type transformType, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            m_Transform = transformType == typeof(RectTransform) ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t is not null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return !m_Destroyed;
            }
        }

        /// <summary>
        /// Only the strings are compared here, so a tag that is not defined in the project simply
        /// gives false. Unity instead reports an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            UpdateLife();
        }

        // brings Awake/OnEnable/OnDisable up to date after activeSelf, the parent or the asset flag changed
        internal void UpdateLife()
        {
            bool should = !m_Destroyed && !m_IsAsset && m_Registered && activeInHierarchy;
            if (should == m_LifeActive) return;
            m_LifeActive = should;
            if (should)
            {
                foreach (Component c in m_Components.ToArray())
                    if (c is Behaviour b && !b.m_Destroyed && m_LifeActive) b.Activate();
            }
            else
            {
                foreach (Component c in m_Components.ToArray())
                    if (c is Behaviour b) b.Deactivate();
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
                child.m_GameObject.UpdateLife();
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent with a type that is not a Component: " + type);
                return null;
            }
            if (type == typeof(RectTransform))
            {
                if (!(m_Transform is RectTransform)) m_Transform.SwapToRect();
                return m_Transform;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
            if (type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("Cannot add component of abstract type " + type.Name + " to " + name);
                return null;
            }
            foreach (Type req in Messages.RequiredComponents(type))
                if (GetComponent(req) == null && !req.IsAbstract) AddComponent(req);

            Component c;
            try { c = (Component)Activator.CreateInstance(type, nonPublic: true); }
            catch (Exception e)
            {
                Debug.LogError((e.InnerException ?? e).ToString());
                return null;
            }
            Attach(c);
            if (m_LifeActive && c is Behaviour b) b.Activate();
            return c;
        }

        internal void Attach(Component c, bool initDefaults = true)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (initDefaults) Serialization.InitDefaults(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string typeName)
        {
            foreach (Component c in m_Components) if (c.GetType().Name == typeName) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        // self first, then descendants depth-first; without includeInactive only children whose activeSelf is set
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        /// <summary>
        /// The object's own components are searched even when the object itself is inactive. Unity,
        /// without includeInactive, returns nothing from a GameObject that is not active in the
        /// hierarchy. The same holds for the overload below and for the plural search.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in m_Transform.m_Children)
            {
                if (!includeInactive && !child.m_GameObject.m_ActiveSelf) continue;
                found = child.m_GameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            Component found = GetComponent(type);
            if (found != null) return found;
            foreach (Transform child in m_Transform.m_Children)
            {
                if (!includeInactive && !child.m_GameObject.m_ActiveSelf) continue;
                found = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        /// <summary>
        /// The caller's own components are collected whatever its active state. In Unity, without
        /// includeInactive, components on an inactive root are left out as well.
        /// </summary>
        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            foreach (Component c in m_Components) if (c is T t) list.Add(t);
            foreach (Transform child in m_Transform.m_Children)
                if (includeInactive || child.m_GameObject.m_ActiveSelf)
                    child.m_GameObject.CollectInChildren(list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t is not null; t = t.m_Parent)
            {
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        internal void CollectSubtree(List<GameObject> list)
        {
            list.Add(this);
            foreach (Transform child in m_Transform.m_Children) child.m_GameObject.CollectSubtree(list);
        }
    }
}
