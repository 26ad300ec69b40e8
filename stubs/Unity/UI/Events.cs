// Part of the Unity engine stand-in: UnityEvent and UnityAction (runtime listeners only, no persistent calls).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Listeners added at run time are not serialized: a clone made by Instantiate starts without them, as in Unity.
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> m_Calls;

        List<UnityAction> Calls => m_Calls ??= new List<UnityAction>();

        public void AddListener(UnityAction call) { if (call != null) Calls.Add(call); }
        public void RemoveListener(UnityAction call) => Calls.Remove(call);
        public void RemoveAllListeners() => Calls.Clear();

        // listeners run in the order they were added; one added or removed during Invoke takes effect next time
        public void Invoke()
        {
            foreach (UnityAction call in Calls.ToArray()) call();
        }
    }
}
