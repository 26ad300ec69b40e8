// Part of the Unity engine stand-in: Instantiate's deep clone and the initial values of serialized fields.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Serialized fields: public or [SerializeField] instance fields that are not [NonSerialized], static, const,
    // readonly or delegates. The stand-in's own built-in types (this assembly) also get their private fields copied
    // (a null there stays the new instance's value) but not defaulted. Values: Object references are remapped into the clone; primitives, enums, strings and this assembly's
    // structs are copied; [Serializable] classes/structs, List<T> and T[] are copied deeply; anything else is
    // not serialized and keeps the new instance's own value.
    internal static class Serialization
    {
        /// <summary>
        /// Nesting stops at 7 levels here. Unity's serializer goes up to 10 levels before it cuts
        /// off and warns.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly ConcurrentDictionary<Type, (FieldInfo, bool)[]> s_Fields = new ConcurrentDictionary<Type, (FieldInfo, bool)[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool IsEngineBase(Type t)
            => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
               || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);

        // the serialized fields of a type; Extra marks a private field of this assembly's own types (copied, not defaulted)
        internal static (FieldInfo Field, bool Extra)[] Fields(Type type) => s_Fields.GetOrAdd(type, t =>
        {
            var list = new List<(FieldInfo, bool)>();
            for (Type cur = t; cur != null && !IsEngineBase(cur); cur = cur.BaseType)
                foreach (FieldInfo f in cur.GetFields(Flags))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType.IsPointer || f.FieldType.IsByRef) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add((f, false));
                    else if (cur.Assembly == s_Engine) list.Add((f, true));
                }
            return list.ToArray();
        });

        static bool IsSystemType(Type t) => t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal));

        static bool IsSerializableClassOrStruct(Type t)
            => !t.IsInterface && !t.IsAbstract && !t.IsPrimitive && !t.IsEnum && !t.IsArray && !IsSystemType(t)
               && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);

        static bool IsListType(Type t, out Type element)
        {
            element = null;
            if (!t.IsGenericType || t.GetGenericTypeDefinition() != typeof(List<>)) return false;
            element = t.GetGenericArguments()[0];
            return true;
        }

        static bool IsElementType(Type t)
        {
            if (t.IsArray || IsListType(t, out _)) return false;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                   || (t.IsValueType && t.Assembly == s_Engine) || IsSerializableClassOrStruct(t);
        }

        static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, nonPublic: true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
            catch (Exception e) { Debug.LogError((e.InnerException ?? e).ToString()); return null; }
        }

        // ---- initial values: serialized list/array/[Serializable]/string fields are never null ----
        internal static void InitDefaults(object obj) => InitDefaults(obj, 0);

        static void InitDefaults(object obj, int depth)
        {
            foreach (var (f, extra) in Fields(obj.GetType()))
            {
                if (extra || f.GetValue(obj) != null) continue;
                object v = EmptyValue(f.FieldType, depth);
                if (v != null) f.SetValue(obj, v);
            }
        }

        static object EmptyValue(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType()) ? Array.CreateInstance(t.GetElementType(), 0) : null;
            if (IsListType(t, out Type et)) return IsElementType(et) ? Activator.CreateInstance(t) : null;
            if (!t.IsValueType && IsSerializableClassOrStruct(t) && depth + 1 < MaxDepth)
            {
                object inst = NewInstance(t);
                if (inst != null) InitDefaults(inst, depth + 1);
                return inst;
            }
            return null;
        }

        // ---- copying ----
        static bool TryCopy(object v, Type t, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = null;
            if (t.IsPrimitive || t.IsEnum) { copy = v; return true; }
            if (t == typeof(string)) { copy = v ?? ""; return true; }
            if (typeof(Object).IsAssignableFrom(t))
            {
                copy = v is Object o && map.TryGetValue(o, out Object m) ? m : v;
                return true;
            }
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                if (t.GetArrayRank() != 1 || !IsElementType(et)) return false;
                if (v == null) { copy = Array.CreateInstance(et, 0); return true; }
                var src = (Array)v;
                var arr = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++)
                    if (TryCopy(src.GetValue(i), et, map, depth + 1, out object e)) arr.SetValue(e, i);
                copy = arr;
                return true;
            }
            if (IsListType(t, out Type lt))
            {
                if (!IsElementType(lt)) return false;
                var list = (IList)Activator.CreateInstance(t);
                if (v != null)
                    foreach (object item in (IList)v)
                        list.Add(TryCopy(item, lt, map, depth + 1, out object e) ? e : (lt.IsValueType ? Activator.CreateInstance(lt) : null));
                copy = list;
                return true;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == s_Engine) { copy = v; return true; }
                if (!IsSerializableClassOrStruct(t)) return false;
                object box = Activator.CreateInstance(t);
                if (v != null && depth < MaxDepth) CopyFields(v, box, map, depth + 1);
                copy = box;
                return true;
            }
            if (!IsSerializableClassOrStruct(t)) return false;
            if (depth >= MaxDepth) return true;
            if (v == null) { copy = EmptyValue(t, depth); return true; }
            // The copy uses the source value's own runtime type when that type is [Serializable].
            // Unity serializes a plain field by its declared type, so there a subclass instance
            // comes back as the declared class and loses the subclass's fields.
            Type rt = v.GetType();
            if (!IsSerializableClassOrStruct(rt)) rt = t;
            object inst = NewInstance(rt);
            if (inst == null) return false;
            CopyFields(v, inst, map, depth + 1);
            copy = inst;
            return true;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var (f, extra) in Fields(dst.GetType()))
            {
                if (!f.DeclaringType.IsInstanceOfType(src)) continue;
                object v = f.GetValue(src);
                if (extra && v == null) continue;
                if (TryCopy(v, f.FieldType, map, depth, out object copy)) f.SetValue(dst, copy);
            }
        }

        // ---- Instantiate ----
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo is null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var created = new List<GameObject>();
            var pairs = new List<(Component src, Component dst)>();
            bool asset = parent is not null ? parent.m_GameObject.m_IsAsset : Engine.InAssetScope;
            GameObject root = CloneTree(srcGo, map, created, pairs, asset);
            root.name = srcGo.name + "(Clone)";

            foreach (var (src, dst) in pairs)
            {
                try
                {
                    CopyFields(src, dst, map, 0);
                    if (src is Behaviour sb && dst is Behaviour db) db.m_Enabled = sb.m_Enabled;
                }
                catch (Exception e) { Debug.LogError(e.ToString()); }
            }
            Func<Object, Object> remap = o => o is not null && map.TryGetValue(o, out Object m) ? m : o;
            foreach (var (src, dst) in pairs)
            {
                try { dst.OnCloned(src, remap); InitDefaults(dst); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
            }

            Transform rt = root.m_Transform, st = srcGo.m_Transform;
            if (parent is not null)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
            }
            if (position.HasValue)
            {
                rt.position = position.Value;
                rt.rotation = rotation ?? Quaternion.identity;
            }
            else if (parent is null || worldSpace)
            {
                rt.position = st.position;
                rt.rotation = st.rotation;
            }

            foreach (GameObject go in created) Engine.Register(go);
            root.UpdateLife();

            return original is Component oc ? map.TryGetValue(oc, out Object r) ? r : null : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> created,
                                    List<(Component, Component)> pairs, bool asset)
        {
            var go = new GameObject(src.name, src.m_Transform.GetType(), asset)
            {
                m_ActiveSelf = src.m_ActiveSelf,
                layer = src.layer,
                tag = src.tag,
            };
            created.Add(go);
            go.m_Transform.CopyPoseFrom(src.m_Transform);
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component clone;
                try { clone = (Component)Activator.CreateInstance(c.GetType(), nonPublic: true); }
                catch (Exception e) { Debug.LogError((e.InnerException ?? e).ToString()); continue; }
                go.Attach(clone, false);
                map[c] = clone;
                pairs.Add((c, clone));
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject cc = CloneTree(child.m_GameObject, map, created, pairs, asset);
                cc.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return go;
        }
    }
}
