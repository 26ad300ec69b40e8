// Part of the Unity engine stand-in: the per-type cache of life-cycle message methods found by reflection.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Messages
    {
        /// <summary>
        /// Only these seven messages are cached. Unity also sends others, such as FixedUpdate and
        /// OnValidate, which have no field here.
        /// </summary>
        public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, OnDestroy;
        public bool HasUpdate => Update != null;

        static readonly ConcurrentDictionary<Type, Messages> s_Cache = new ConcurrentDictionary<Type, Messages>();
        static readonly ConcurrentDictionary<(Type, string, bool), MethodInfo> s_Coroutines = new ConcurrentDictionary<(Type, string, bool), MethodInfo>();
        static readonly ConcurrentDictionary<(Type, string), MethodInfo> s_Named = new ConcurrentDictionary<(Type, string), MethodInfo>();
        static readonly ConcurrentDictionary<Type, Type[]> s_Required = new ConcurrentDictionary<Type, Type[]>();

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Messages For(Type t) => s_Cache.GetOrAdd(t, Build);

        static Messages Build(Type t) => new Messages
        {
            Awake = Find(t, "Awake"),
            OnEnable = Find(t, "OnEnable"),
            OnDisable = Find(t, "OnDisable"),
            Start = Find(t, "Start"),
            Update = Find(t, "Update"),
            LateUpdate = Find(t, "LateUpdate"),
            OnDestroy = Find(t, "OnDestroy"),
        };

        static bool IsEngineBase(Type t)
            => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);

        // a parameterless instance method of that name, public or not, on the type or its bases
        static MethodInfo Find(Type t, string name)
        {
            for (Type cur = t; cur != null && !IsEngineBase(cur); cur = cur.BaseType)
            {
                MethodInfo m = cur.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                if (m != null && !m.IsAbstract && !m.ContainsGenericParameters) return m;
            }
            return null;
        }

        // any instance method by name with no parameters (for Engine.Broadcast and similar)
        public static MethodInfo FindNamed(Type t, string name) => s_Named.GetOrAdd((t, name), k => Find(k.Item1, k.Item2));

        public static MethodInfo FindCoroutineMethod(Type t, string name, bool oneArg)
            => s_Coroutines.GetOrAdd((t, name, oneArg), k =>
            {
                for (Type cur = k.Item1; cur != null && !IsEngineBase(cur); cur = cur.BaseType)
                    foreach (MethodInfo m in cur.GetMethods(Flags))
                        if (m.Name == k.Item2 && typeof(IEnumerator).IsAssignableFrom(m.ReturnType)
                            && m.GetParameters().Length == (k.Item3 ? 1 : 0) && !m.ContainsGenericParameters)
                            return m;
                return null;
            });

        public static Type[] RequiredComponents(Type t)
            => s_Required.GetOrAdd(t, k =>
            {
                var list = new List<Type>();
                foreach (RequireComponent rc in k.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (Type r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (r != null && typeof(Component).IsAssignableFrom(r) && r != k && !list.Contains(r)) list.Add(r);
                return list.ToArray();
            });
    }
}
