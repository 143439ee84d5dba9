// Plain stand-in for part of the Unity engine, written for this project: Instantiate's deep copy.
// Public and [SerializeField] fields are copied (also through [Serializable] classes and structs,
// arrays and Lists); references into the copied hierarchy point at the copies, others are kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // the Serializable / NonSerialized flags are what Unity's serializer reads

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
            | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, bool hasPose, Vector3 position, Quaternion rotation)
        {
            Component comp = original as Component;
            GameObject go = comp is null ? original as GameObject : comp.gameObject;
            if (go is null)
            {
                // Anything that is neither a GameObject nor a Component is copied member by member
                // here, so its reference fields, such as lists and arrays, stay shared with the
                // original; Unity copies such objects' serialized data instead.
                return original.ShallowCopy();
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> originals = new List<Component>();
            GameObject copy = CopyTree(go, null, map, originals);
            copy.name = go.name + "(Clone)";
            foreach (Component c in originals)
            {
                CopyFields(c, map[c], c.GetType(), map);
            }
            Transform t = copy.transform;
            t.position = hasPose ? position : go.transform.position;
            t.rotation = hasPose ? rotation : go.transform.rotation;
            if (!UnityHost.Loading && copy.IsLive)
            {
                UnityHost.Activate(copy);
            }
            return comp is null ? copy : (Object)map[comp];
        }

        private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map,
            List<Component> originals)
        {
            GameObject dst = new GameObject(src.name);
            if (src.transform.GetType() != typeof(Transform))
            {
                dst.ReplaceTransform(src.transform.GetType());
            }
            dst.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = dst;
            Transform s = src.transform;
            Transform t = dst.transform;
            t.m_LocalPosition = s.m_LocalPosition;
            t.m_LocalRotation = s.m_LocalRotation;
            t.m_LocalScale = s.m_LocalScale;
            t.m_Parent = parent;
            if (!(parent is null))
            {
                parent.m_Children.Add(t);
            }
            foreach (Component c in src.m_Components)
            {
                Component n = c is Transform ? t : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                {
                    n.m_GameObject = dst;
                    dst.m_Components.Add(n);
                }
                if (c is Behaviour)
                {
                    ((Behaviour)n).m_Enabled = ((Behaviour)c).m_Enabled;
                }
                map[c] = n;
                originals.Add(c);
            }
            foreach (Transform child in s.m_Children)
            {
                CopyTree(child.m_GameObject, t, map, originals);
            }
            return dst;
        }

        /// <summary>Serialized fields of the type and its bases, down to the engine's own base classes.</summary>
        private static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (Type k = type; k != typeof(object) && k != typeof(ValueType) && k != typeof(Object)
                && k != typeof(Component) && k != typeof(Behaviour) && k != typeof(MonoBehaviour)
                && k != typeof(Transform); k = k.BaseType)
            {
                foreach (FieldInfo f in k.GetFields(FieldFlags))
                {
                    if (!f.IsInitOnly && !f.IsNotSerialized && CanCopy(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
                    }
                }
            }
        }

        private static bool CanCopy(Type t)
        {
            if (t.IsArray)
            {
                // Arrays of arrays and lists of lists pass this check and are copied here, whereas
                // Unity's serializer skips such nested collections.
                return t.GetArrayRank() == 1 && CanCopy(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return CanCopy(t.GetGenericArguments()[0]);
            }
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t);
        }

        private static bool IsSerializableClass(Type t)
        {
            return (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static object CopyValue(object v, Dictionary<object, object> map)
        {
            object copy;
            // A null value stays null in the copy here, whereas Unity's serializer gives a null
            // field of an array, List or [Serializable] class type an empty or default value.
            if (v is null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
            {
                return v;
            }
            // A plain [Serializable] object reached through several fields maps to one shared copy
            // here; Unity's serializer, without SerializeReference, gives each field its own copy.
            if (map.TryGetValue(v, out copy))
            {
                return copy;
            }
            if (v is Object)
            {
                return v;
            }
            Type t = v.GetType();
            if (v is Array)
            {
                Array a = (Array)v;
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = n;
                for (int i = 0; i < a.Length; i++)
                {
                    n.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return n;
            }
            if (v is IList)
            {
                IList n = (IList)Activator.CreateInstance(t);
                map[v] = n;
                foreach (object e in (IList)v)
                {
                    n.Add(CopyValue(e, map));
                }
                return n;
            }
            if (!IsSerializableClass(t))
            {
                return v;
            }
            if (t.IsValueType)
            {
                CopyFields(v, v, t, map);
                return v;
            }
            object o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            map[v] = o;
            CopyFields(v, o, t, map);
            return o;
        }
    }
}
