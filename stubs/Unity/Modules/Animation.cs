// Part of the Unity engine stand-in: legacy Animation (named clips, play state by game time) and Animator (state names).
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
        public float normalizedTime => m_NormalizedTime;
    }

    // Mecanim: only the current state's name and the parameters are kept; state lengths and transitions come later.
    public class Animator : Behaviour
    {
        string m_State;
        Dictionary<string, float> m_Floats;

        public void Play(string stateName) => m_State = stateName;
        public void SetFloat(string name, float value) => (m_Floats ??= new Dictionary<string, float>())[name] = value;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(m_State, 0f);
        public bool IsInTransition(int layerIndex) => false;
    }
}
