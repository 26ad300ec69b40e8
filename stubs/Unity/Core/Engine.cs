// Part of the Unity engine stand-in: the driver (frame loop, destroy queue, reset) for the host and the tests.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step = 1f / 30f;

        static readonly List<GameObject> s_Objects = new List<GameObject>();     // scene objects, creation order
        static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();    // behaviours that have been activated
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<(Object obj, double due)> s_Delayed = new List<(Object, double)>();
        static readonly List<Action> s_EndOfFrame = new List<Action>();
        static int s_AssetDepth;

        public static bool InFrame { get; private set; }
        internal static bool InEndOfFrame { get; private set; }
        internal static bool InAssetScope => s_AssetDepth > 0;

        // per-frame hooks for the modules: BeforeUpdate runs first in a frame (before Start/Update),
        // AfterUpdate after coroutines, end-of-frame coroutines and destroys. Reset does not clear them.
        public static event Action BeforeUpdate;
        public static event Action AfterUpdate;
        // run by Reset (after the scene is gone) so modules can clear their own state
        public static event Action ResetHooks;

        // ---- frames ----
        public static void RunFrame()
        {
            if (InFrame) throw new InvalidOperationException("Engine.RunFrame called inside a frame");
            InFrame = true;
            try
            {
                Time.frameCount++;
                // sped up (timeScale > 1), the device draws frames faster, so that a frame never covers more than
                // Step of game time (shots would fly past what they hit)
                Time.unscaledDeltaTime = Step / Math.Max(1f, Time.timeScale);
                Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
                Time.s_Time += Time.deltaTime;
                Time.s_Unscaled += Time.unscaledDeltaTime;
                Hook(BeforeUpdate);

                Behaviour[] list = s_Behaviours.FindAll(b => b.m_EnabledState).ToArray(); // enabled during this frame: first Update next frame
                foreach (Behaviour b in list)
                    if (b.m_EnabledState && !b.m_Started) CallStart(b);
                foreach (Behaviour b in list)
                {
                    if (!b.m_EnabledState) continue;
                    if (!b.m_Started) { CallStart(b); if (!b.m_EnabledState) continue; }
                    Messages m = b.Msgs;
                    if (m.Update != null) Send(b, m.Update);
                }
                foreach (Behaviour b in list)
                {
                    if (!b.m_EnabledState || !b.m_Started) continue;
                    Messages m = b.Msgs;
                    if (m.LateUpdate != null) Send(b, m.LateUpdate);
                }

                Coroutines.Resume(false);
                InEndOfFrame = true;
                Coroutines.Resume(true);
                ProcessDestroys();
                if (s_EndOfFrame.Count > 0)
                {
                    Action[] actions = s_EndOfFrame.ToArray();
                    s_EndOfFrame.Clear();
                    foreach (Action a in actions) Hook(a);
                }
                Hook(AfterUpdate);

                s_Behaviours.RemoveAll(b => { if (!b.m_Destroyed) return false; b.m_Listed = false; return true; });
                s_Objects.RemoveAll(g => { if (!g.m_Destroyed && !g.m_IsAsset) return false; g.m_Listed = false; return true; });
            }
            finally
            {
                InFrame = false;
                InEndOfFrame = false;
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        // frames until that much scaled game time has passed; frames at timeScale 0 count one unscaled step
        public static void RunSeconds(float seconds)
        {
            double done = 0;
            while (done < seconds - 1e-6)
            {
                RunFrame();
                done += Time.deltaTime > 0f ? Time.deltaTime : Step;
            }
        }

        // an action to run once at the end of the current frame (or of the next one, when called between frames)
        public static void AtEndOfFrame(Action action) { if (action != null) s_EndOfFrame.Add(action); }

        // ---- scene ----
        // the live root GameObjects of the scene, in creation order
        public static GameObject[] Roots
        {
            get
            {
                var list = new List<GameObject>();
                foreach (GameObject g in s_Objects)
                    if (!g.m_Destroyed && !g.m_IsAsset && g.m_Transform.m_Parent is null) list.Add(g);
                return list.ToArray();
            }
        }

        // destroys every scene object now (OnDisable/OnDestroy run), as loading a level does; DontDestroyOnLoad objects stay
        public static void ClearScene()
        {
            foreach (GameObject g in Roots)
                if (!g.m_DontDestroyOnLoad) DestroyNow(g, true);
            Time.s_LevelLoadTime = Time.s_Time;
        }

        // everything back to the start: scene objects dropped without messages, coroutines, queues, time,
        // Random (fixed seed) and Debug.Lines cleared, then ResetHooks run. Assets (AssetScope/MakeAsset) stay.
        public static void Reset()
        {
            foreach (GameObject g in s_Objects.ToArray())
            {
                if (g.m_IsAsset) { g.m_Listed = false; continue; }
                g.m_Destroyed = true;
                g.m_LifeActive = false;
                g.m_Listed = false;
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is Behaviour b) { b.m_EnabledState = false; b.m_Listed = false; }
                }
            }
            foreach (Behaviour b in s_Behaviours) { b.m_Listed = false; b.m_EnabledState = false; }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_DestroyQueue.Clear();
            s_Delayed.Clear();
            s_EndOfFrame.Clear();
            s_AssetDepth = 0;
            Coroutines.Clear();
            InFrame = false;
            InEndOfFrame = false;
            Time.Reset();
            Random.InitState(Random.DefaultSeed);
            Debug.ClearLines();
            Hook(ResetHooks);
        }

        // ---- assets (prefabs): no life cycle, not in the scene, not found, not destroyed by ClearScene/Reset ----
        // GameObjects created (and Instantiated) while the scope is open are assets.
        public static IDisposable AssetScope()
        {
            s_AssetDepth++;
            return new ScopeEnd();
        }

        sealed class ScopeEnd : IDisposable
        {
            bool m_Done;
            public void Dispose() { if (!m_Done && s_AssetDepth > 0) s_AssetDepth--; m_Done = true; }
        }

        // turns a built hierarchy into an asset (it leaves the scene: OnDisable runs, coroutines stop)
        public static void MakeAsset(GameObject go)
        {
            if (go is null) return;
            if (go.m_Transform.m_Parent is not null) go.m_Transform.SetParent(null, true);
            var list = new List<GameObject>();
            go.CollectSubtree(list);
            foreach (GameObject g in list) g.m_IsAsset = true;
            go.UpdateLife();
        }

        public static bool IsAsset(Object o)
        {
            GameObject g = o as GameObject ?? (o as Component)?.m_GameObject;
            return g is not null && g.m_IsAsset;
        }

        // calls the named method (public or not, with args.Length parameters) on every MonoBehaviour of active
        // scene objects, as SendMessage would (e.g. OnApplicationPause(true))
        public static void Broadcast(string method, params object[] args)
        {
            args ??= Array.Empty<object>();
            foreach (GameObject g in s_Objects.ToArray())
            {
                if (g.m_Destroyed || !g.m_LifeActive) continue;
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || c.m_Destroyed) continue;
                    MethodInfo m = FindMethod(c.GetType(), method, args.Length);
                    if (m == null) continue;
                    try { m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null); }
                    catch (Exception e) { Debug.LogError(e.ToString()); }
                }
            }
        }

        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> s_Methods = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        static MethodInfo FindMethod(Type t, string name, int argc) => s_Methods.GetOrAdd((t, name, argc), k =>
        {
            for (Type cur = k.Item1; cur != null && cur != typeof(MonoBehaviour); cur = cur.BaseType)
                foreach (MethodInfo m in cur.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == k.Item2 && m.GetParameters().Length == k.Item3 && !m.ContainsGenericParameters) return m;
            return null;
        });

        // ---- internals used by the other core types ----
        internal static void Register(GameObject go)
        {
            go.m_Registered = true;
            if (!go.m_IsAsset && !go.m_Listed)
            {
                go.m_Listed = true;
                s_Objects.Add(go);
            }
        }

        internal static void ListBehaviour(Behaviour b)
        {
            if (b.m_Listed) return;
            b.m_Listed = true;
            s_Behaviours.Add(b);
        }

        internal static List<GameObject> LiveObjects() => s_Objects;

        internal static object Send(Behaviour b, MethodInfo m)
        {
            if (m == null) return null;
            try { return m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                return null;
            }
        }

        static void CallStart(Behaviour b)
        {
            b.m_Started = true;
            object r = Send(b, b.Msgs.Start);
            if (r is IEnumerator routine && b is MonoBehaviour mb && !mb.m_Destroyed)
                Coroutines.Start(mb, routine, "Start");
        }

        static void Hook(Action hooks)
        {
            if (hooks == null) return;
            foreach (Action a in hooks.GetInvocationList())
            {
                try { a(); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
            }
        }

        static bool IsSceneAsset(Object o, out string what)
        {
            what = null;
            if (IsAsset(o)) { what = "Destroying assets is not permitted to avoid data loss."; return true; }
            if (o is Transform) { what = "Destroying the transform component is not permitted. Destroy the GameObject instead."; return true; }
            return false;
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (IsSceneAsset(obj, out string why)) { Debug.LogError(why); return; }
            if (delay > 0f) { s_Delayed.Add((obj, Time.s_Time + delay)); return; }
            if (obj.m_DestroyQueued) return;
            obj.m_DestroyQueued = true;
            s_DestroyQueue.Add(obj);
        }

        static void ProcessDestroys()
        {
            if (s_Delayed.Count > 0)
            {
                for (int i = 0; i < s_Delayed.Count; i++)
                {
                    var (obj, due) = s_Delayed[i];
                    if (obj.m_Destroyed) { s_Delayed.RemoveAt(i--); continue; }
                    if (Time.s_Time >= due - 1e-6)
                    {
                        s_Delayed.RemoveAt(i--);
                        if (!obj.m_DestroyQueued) { obj.m_DestroyQueued = true; s_DestroyQueue.Add(obj); }
                    }
                }
            }
            for (int round = 0; s_DestroyQueue.Count > 0 && round < 100; round++)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o, true);
            }
        }

        internal static void DestroyNow(Object obj, bool messages)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (IsSceneAsset(obj, out string why)) { Debug.LogError(why); return; }
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go, messages); break;
                case Component c: DestroyComponent(c, messages); break;
                // Any other Object is only marked destroyed here and gets no OnDisable or
                // OnDestroy, unlike Unity, which sends those to a destroyed ScriptableObject.
                default: obj.m_Destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject go, bool messages)
        {
            var list = new List<GameObject>();
            go.CollectSubtree(list);
            if (messages)
            {
                foreach (GameObject g in list)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is Behaviour b && !b.m_Destroyed) b.Deactivate();
                foreach (GameObject g in list)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed) Send(b, b.Msgs.OnDestroy);
            }
            foreach (GameObject g in list)
            {
                if (g.m_Destroyed) continue;
                g.m_Destroyed = true;
                g.m_LifeActive = false;
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is Behaviour b) b.m_EnabledState = false;
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
            }
            go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
        }

        static void DestroyComponent(Component c, bool messages)
        {
            if (c is Behaviour b)
            {
                if (messages)
                {
                    b.Deactivate();
                    if (b.m_Awoken) Send(b, b.Msgs.OnDestroy);
                }
                b.m_EnabledState = false;
                if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }
    }
}
