// Part of the Unity engine stand-in: Component, Behaviour and MonoBehaviour (life cycle state, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;

        public override string name
        {
            get => m_GameObject is not null ? m_GameObject.name : base.name;
            set { if (m_GameObject is not null) m_GameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get => m_GameObject is not null ? m_GameObject.tag : "Untagged";
            set { if (m_GameObject is not null) m_GameObject.tag = value; }
        }
        /// <summary>
        /// Only the tag text is compared here, so a tag that is not defined just gives false,
        /// unlike Unity, which reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public T GetComponent<T>() => m_GameObject is not null ? m_GameObject.GetComponent<T>() : default;
        public Component GetComponent(Type type) => m_GameObject?.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject is not null ? m_GameObject.GetComponents<T>() : Array.Empty<T>();
        public Component[] GetComponents(Type type) => m_GameObject is not null ? m_GameObject.GetComponents(type) : Array.Empty<Component>();
        public T GetComponentInChildren<T>() => m_GameObject is not null ? m_GameObject.GetComponentInChildren<T>(false) : default;
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject is not null ? m_GameObject.GetComponentInChildren<T>(includeInactive) : default;
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
            => m_GameObject is not null ? m_GameObject.GetComponentsInChildren<T>(includeInactive) : Array.Empty<T>();
        public T GetComponentInParent<T>() => m_GameObject is not null ? m_GameObject.GetComponentInParent<T>() : default;

        // Instantiate calls this on each clone after the serialized fields are copied; built-in components may
        // override it to copy state kept outside serialized fields. remap turns an original Object into its clone.
        internal virtual void OnCloned(Component original, Func<Object, Object> remap) { }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken;       // Awake ran
        internal bool m_EnabledState; // OnEnable ran and OnDisable has not since: active, enabled, alive
        internal bool m_Started;      // Start ran (or is running)
        internal bool m_Listed;       // in Engine's update list
        internal Messages m_Messages;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject is null || m_Destroyed) return;
                if (value) { if (m_GameObject.m_LifeActive) Activate(); }
                else if (m_EnabledState)
                {
                    m_EnabledState = false;
                    Engine.Send(this, Msgs.OnDisable);
                }
            }
        }

        public bool isActiveAndEnabled => m_EnabledState && !m_Destroyed;

        internal Messages Msgs => m_Messages ??= Messages.For(GetType());

        internal void Activate()
        {
            if (m_Destroyed) return;
            Engine.ListBehaviour(this);
            if (!m_Awoken)
            {
                m_Awoken = true;
                Engine.Send(this, Msgs.Awake);
            }
            if (m_Enabled && !m_EnabledState && !m_Destroyed && m_GameObject.m_LifeActive)
            {
                m_EnabledState = true;
                Engine.Send(this, Msgs.OnEnable);
            }
        }

        internal void Deactivate()
        {
            if (m_EnabledState)
            {
                m_EnabledState = false;
                Engine.Send(this, Msgs.OnDisable);
            }
            if (this is MonoBehaviour mb) Coroutines.StopAll(mb);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public MonoBehaviour() { }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!CanRunCoroutines()) return null;
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.FindCoroutineMethod(GetType(), methodName, value != null);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!CanRunCoroutines()) return null;
            IEnumerator routine;
            try { routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, value != null ? new[] { value } : null, null); }
            catch (Exception e) { Debug.LogError(e.ToString()); return null; }
            if (routine == null) return null;
            return Coroutines.Start(this, routine, methodName);
        }

        bool CanRunCoroutines()
        {
            if (m_GameObject is not null && !m_GameObject.m_LifeActive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + m_GameObject.name + "' is inactive!");
                return false;
            }
            return !m_Destroyed;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(routine); }
        public void StopCoroutine(IEnumerator routine) { if (routine != null) Coroutines.Stop(this, routine); }
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, methodName);
        public void StopAllCoroutines() => Coroutines.StopAll(this);
    }
}
