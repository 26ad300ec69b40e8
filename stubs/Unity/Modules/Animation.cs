// Part of the Unity engine stand-in: legacy Animation (named clips, play state by game time) and Animator (state name and time against a per-state length).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public AnimationClip() { }
        public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default)
        {
            this.name = name; this.length = length; this.wrapMode = wrapMode;
        }

        // seconds; the host sets it when it registers a clip
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    [Serializable]
    public abstract class TrackedReference
    {
        public static implicit operator bool(TrackedReference r) => !ReferenceEquals(r, null);
    }

    // One clip on one Animation. Its time is game time since it was played, times its speed.
    [Serializable]
    public sealed class AnimationState : TrackedReference
    {
        string m_Name;
        AnimationClip m_Clip;
        float m_Speed = 1f;
        WrapMode m_WrapMode;
        bool m_Enabled;
        float m_StartTime;

        public AnimationState() { }
        internal AnimationState(string name, AnimationClip clip) { m_Name = name; m_Clip = clip; }

        public string name { get => m_Name; set => m_Name = value; }
        public AnimationClip clip => m_Clip;
        public float length => m_Clip != null ? m_Clip.length : 0f;
        public WrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public float speed
        {
            get => m_Speed;
            set { float t = time; m_Speed = value; time = t; }
        }

        public float time
        {
            get => m_Enabled ? (Time.time - m_StartTime) * m_Speed : 0f;
            set => m_StartTime = m_Speed != 0f ? Time.time - value / m_Speed : Time.time;
        }

        WrapMode EffectiveWrap
        {
            get
            {
                WrapMode w = m_WrapMode != WrapMode.Default ? m_WrapMode : (m_Clip != null ? m_Clip.wrapMode : WrapMode.Default);
                return w == WrapMode.Default ? WrapMode.Once : w;
            }
        }

        // a Once clip plays until it has run its length; the other wrap modes play until stopped
        internal bool IsPlaying => m_Enabled && (EffectiveWrap != WrapMode.Once || time < length);

        internal void Restart() { m_Enabled = true; time = 0f; }
    }

    public class Animation : Behaviour
    {
        List<AnimationState> m_States = new List<AnimationState>();

        List<AnimationState> States => m_States ??= new List<AnimationState>();

        // null when there is no clip of that name
        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in States) if (s.name == name) return s;
                return null;
            }
        }

        // for the host: registers a clip under a name (replacing a clip of the same name)
        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState old = this[newName];
            if (old != null) States.Remove(old);
            States.Add(new AnimationState(newName, clip));
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States) if (s.IsPlaying) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.IsPlaying;
        }

        // stops the other clips; a clip that is still playing goes on without rewinding, as in Unity
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState s in States) if (s != state) s.enabled = false;
            if (!state.IsPlaying) state.Restart();
            return true;
        }

        // no blending here: the same as Play
        public void CrossFade(string animation, float fadeLength) => Play(animation);

        public void Stop()
        {
            foreach (AnimationState s in States) s.enabled = false;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;
        readonly float m_NormalizedTime;

        internal AnimatorStateInfo(string name, float normalizedTime) { m_Name = name; m_NormalizedTime = normalizedTime; }

        public bool IsName(string name) => name != null && name == m_Name;
        // whole loops done plus the fraction of the current one: over 1 once the state has run its length
        public float normalizedTime => m_NormalizedTime;
    }

    // Mecanim, plain: the current state is the last one played (no state machine, no transitions), timed by game
    // time since it was played against its length. Lengths are per Animator (the host calls SetStateLength on the
    // prefab; Instantiate copies them); a state without one lasts 1 s.
    public class Animator : Behaviour
    {
        [Serializable]
        struct StateLength { public string name; public float length; }

        public const float DefaultStateLength = 1f;

        string m_State;
        float m_StateStart;
        List<StateLength> m_Lengths = new List<StateLength>();
        Dictionary<string, float> m_Floats;

        // for the host: the length in seconds of a state of this Animator
        public void SetStateLength(string stateName, float seconds)
        {
            m_Lengths ??= new List<StateLength>();
            m_Lengths.RemoveAll(l => l.name == stateName);
            m_Lengths.Add(new StateLength { name = stateName, length = seconds });
        }

        public float GetStateLength(string stateName)
        {
            if (m_Lengths != null) foreach (StateLength l in m_Lengths) if (l.name == stateName) return l.length;
            return DefaultStateLength;
        }

        // playing the current state again does not restart it
        public void Play(string stateName)
        {
            if (stateName == m_State) return;
            m_State = stateName;
            m_StateStart = Time.time;
        }

        public void SetFloat(string name, float value) => (m_Floats ??= new Dictionary<string, float>())[name] = value;
        public float GetFloat(string name) => m_Floats != null && m_Floats.TryGetValue(name, out float v) ? v : 0f;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (m_State == null) return new AnimatorStateInfo(null, 0f);
            float length = GetStateLength(m_State);
            float elapsed = Time.time - m_StateStart;
            return new AnimatorStateInfo(m_State, length > 0f ? elapsed / length : 1f);
        }

        public bool IsInTransition(int layerIndex) => false;
    }
}
