// Part of the Unity engine stand-in: coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // waited for until isDone; the asset requests derive from it
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
        public virtual float progress => isDone ? 1f : 0f;
        /// <summary>
        /// This stub only stores the value and never reads it, so setting it to false holds nothing
        /// back; in Unity it keeps a scene load at progress 0.9 with isDone false until it is set
        /// back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// This stub only stores the value; Unity uses it to order pending asynchronous operations.
        /// </summary>
        public int priority { get; set; }
    }

    // waited for while keepWaiting; also an IEnumerator, as in Unity (WWW derives from it)
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Routine, Async, Custom }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Method;
        internal bool m_Done, m_Running;
        internal Wait m_Wait;
        internal int m_ResumeFrame;
        internal double m_ResumeTime;
        internal object m_Target;
        internal List<Coroutine> m_Waiters;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static void Clear() => s_All.Clear();
        internal static int Count => s_All.Count;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_Method = method };
            s_All.Add(c);
            Step(c);
            return c;
        }

        static bool OwnerAlive(Coroutine c)
        {
            MonoBehaviour o = c.m_Owner;
            if (o is null) return true;
            if (o.m_Destroyed) return false;
            return o.m_GameObject is null || o.m_GameObject.m_LifeActive;
        }

        // run the routine up to its next wait
        static void Step(Coroutine c)
        {
            if (c.m_Done || c.m_Running) return;
            c.m_Running = true;
            try
            {
                while (true)
                {
                    bool more;
                    try { more = c.m_Routine.MoveNext(); }
                    catch (Exception e)
                    {
                        Debug.LogError(e.ToString());
                        more = false;
                    }
                    if (c.m_Done) return;
                    if (!more) { c.m_Running = false; Finish(c); return; }
                    if (SetWait(c, c.m_Routine.Current)) return;
                }
            }
            finally { c.m_Running = false; }
        }

        static int NextFrame => Time.frameCount + 1;

        // false when there is nothing to wait for and the routine goes on at once
        static bool SetWait(Coroutine c, object y)
        {
            c.m_Target = null;
            c.m_ResumeFrame = NextFrame;
            switch (y)
            {
                case null:
                    c.m_Wait = Coroutine.Wait.NextFrame; return true;
                case WaitForSeconds w:
                    c.m_Wait = Coroutine.Wait.Seconds;
                    c.m_ResumeTime = Time.s_Time + w.m_Seconds;
                    return true;
                case WaitForEndOfFrame _:
                    c.m_Wait = Coroutine.Wait.EndOfFrame;
                    c.m_ResumeFrame = Engine.InFrame && !Engine.InEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                    return true;
                case Coroutine other:
                    return WaitFor(c, other);
                case AsyncOperation op:
                    c.m_Wait = Coroutine.Wait.Async; c.m_Target = op; return true;
                case CustomYieldInstruction cy:
                    c.m_Wait = Coroutine.Wait.Custom; c.m_Target = cy; return true;
                case IEnumerator nested:
                    var sub = new Coroutine { m_Owner = c.m_Owner, m_Routine = nested };
                    s_All.Add(sub);
                    Step(sub);
                    return WaitFor(c, sub);
                default:
                    c.m_Wait = Coroutine.Wait.NextFrame; return true;
            }
        }

        static bool WaitFor(Coroutine c, Coroutine other)
        {
            if (other.m_Done || ReferenceEquals(other, c)) return false;
            c.m_Wait = Coroutine.Wait.Routine;
            c.m_Target = other;
            (other.m_Waiters ??= new List<Coroutine>()).Add(c);
            return true;
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            List<Coroutine> waiters = c.m_Waiters;
            c.m_Waiters = null;
            if (waiters == null) return;
            foreach (Coroutine w in waiters)
            {
                if (w.m_Done || w.m_Wait != Coroutine.Wait.Routine || !ReferenceEquals(w.m_Target, c)) continue;
                if (OwnerAlive(w)) Step(w); else w.m_Done = true;
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.m_Wait)
            {
                case Coroutine.Wait.NextFrame: return Time.frameCount >= c.m_ResumeFrame;
                case Coroutine.Wait.Seconds: return Time.frameCount >= c.m_ResumeFrame && Time.s_Time >= c.m_ResumeTime - 1e-6;
                case Coroutine.Wait.EndOfFrame: return false;
                case Coroutine.Wait.Routine: return ((Coroutine)c.m_Target).m_Done;
                case Coroutine.Wait.Async: return Time.frameCount >= c.m_ResumeFrame && ((AsyncOperation)c.m_Target).isDone;
                case Coroutine.Wait.Custom: return Time.frameCount >= c.m_ResumeFrame && !((CustomYieldInstruction)c.m_Target).keepWaiting;
            }
            return true;
        }

        // the coroutine phase of a frame (endOfFrame: the WaitForEndOfFrame phase)
        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done || c.m_Running) continue;
                if (!OwnerAlive(c)) { c.m_Done = true; continue; }
                bool ready;
                if (endOfFrame) ready = c.m_Wait == Coroutine.Wait.EndOfFrame && Time.frameCount >= c.m_ResumeFrame;
                else
                {
                    try { ready = Ready(c); }
                    catch (Exception e) { Debug.LogError(e.ToString()); c.m_Done = true; continue; }
                }
                if (ready) Step(c);
            }
            if (endOfFrame) s_All.RemoveAll(c => c.m_Done);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_All)
                if (ReferenceEquals(c.m_Owner, owner)) c.m_Done = true;
        }

        internal static void Stop(Coroutine c) => c.m_Done = true;

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_All)
                if (ReferenceEquals(c.m_Owner, owner) && ReferenceEquals(c.m_Routine, routine)) c.m_Done = true;
        }

        internal static void Stop(MonoBehaviour owner, string method)
        {
            foreach (Coroutine c in s_All)
                if (ReferenceEquals(c.m_Owner, owner) && c.m_Method == method) c.m_Done = true;
        }
    }
}
