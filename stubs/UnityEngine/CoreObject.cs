// Plain stand-in for part of the Unity engine, written for this project: Object, GameObject,
// Component, Behaviour, MonoBehaviour and the script attributes. The lifecycle runs in UnityHost.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextID;
        private int m_InstanceID = ++s_NextID;
        private string m_Name = "";
        internal bool m_Destroyed;

        /// <summary>
        /// Reading or setting the name of a destroyed object still works here; Unity throws a
        /// MissingReferenceException instead.
        /// </summary>
        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public int GetInstanceID()
        {
            return m_InstanceID;
        }

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed;
            bool bNull = b is null || b.m_Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object o)
        {
            return ReferenceEquals(this, o);
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        public override string ToString()
        {
            // Only the short type name is used here, so a camera prints as "Main (Camera)"; Unity
            // uses the full type name with its namespace, as in "Main (UnityEngine.Camera)".
            return name + " (" + GetType().Name + ")";
        }

        internal Object ShallowCopy()
        {
            Object o = (Object)MemberwiseClone();
            o.m_InstanceID = ++s_NextID;
            o.m_Name = m_Name + "(Clone)";
            return o;
        }

        /// <summary>Destroyed at the end of the frame (or once the delay has passed).</summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0.0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!(obj is null))
            {
                UnityHost.s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            UnityHost.DestroyNow(obj);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
        }

        /// <summary>Components of active scene objects (prefabs excluded).</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in UnityHost.s_Objects)
            {
                // Only components are searched here, so asking for typeof(GameObject) gives null,
                // while Unity returns an active GameObject.
                if (go.IsLive)
                {
                    Component c = go.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // With T as GameObject the result is empty here, since only components are collected;
            // Unity returns the active GameObjects.
            List<T> found = new List<T>();
            foreach (GameObject go in UnityHost.s_Objects.ToArray())
            {
                if (go.IsLive)
                {
                    found.AddRange(go.GetComponents<T>());
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsPrefab;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            UnityHost.s_Objects.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (m_Transform.m_Parent is null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); }
        }

        /// <summary>Part of a hierarchy kept as a prefab (or a Resources asset).</summary>
        internal bool InPrefab { get { return m_Transform.root.m_GameObject.m_IsPrefab; } }

        /// <summary>Alive, active in the hierarchy and in the scene: gets lifecycle calls.</summary>
        internal bool IsLive { get { return !m_Destroyed && activeInHierarchy && !InPrefab; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool wasLive = IsLive;
            m_ActiveSelf = value;
            if (!UnityHost.Loading && !InPrefab)
            {
                UnityHost.Trace((value ? "shown " : "hidden ") + name);
            }
            UnityHost.LiveChanged(this, wasLive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Non-public constructors too. A Transform type replaces the plain Transform.</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return type.IsInstanceOfType(m_Transform) ? m_Transform : ReplaceTransform(type);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (!UnityHost.Loading && IsLive && c is Behaviour)
            {
                UnityHost.Wake((Behaviour)c);
            }
            return c;
        }

        internal Transform ReplaceTransform(Type type)
        {
            Transform old = m_Transform;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = this;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            if (!(old.m_Parent is null))
            {
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
            }
            t.m_Children.AddRange(old.m_Children);
            foreach (Transform child in t.m_Children)
            {
                child.m_Parent = t;
            }
            m_Components[m_Components.IndexOf(old)] = t;
            m_Transform = t;
            old.m_Destroyed = true;
            return t;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        /// <summary>This object first, then its parents.</summary>
        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too here; Unity's GetComponentInParent without
            // includeInactive returns only components on active GameObjects.
            for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
            {
                Component c = t.m_GameObject.GetComponent(typeof(T));
                if (c != null)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents<T>());
            foreach (Transform child in m_Transform.m_Children)
            {
                child.m_GameObject.CollectInChildren(found, includeInactive);
            }
        }

        /// <summary>An active scene object by name.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in UnityHost.s_Objects)
            {
                if (go.name == name && go.IsLive)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        /// <summary>Called by UnityHost.Step once a frame (before Update) while the object is active and,
        /// for a Behaviour, enabled: the engine's own parts advance here.</summary>
        internal virtual void OnEngineFrame()
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    UnityHost.EnabledChanged(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutine.Stop(this, routine);
        }

        public void StopAllCoroutines()
        {
            Coroutine.Stop(this, null);
        }

        /// <summary>Calls the method (public or not) by name once the delay has passed.</summary>
        public void Invoke(string methodName, float time)
        {
            Coroutine.s_Invokes.Add(new Coroutine.Invocation { m_Owner = this, m_Method = methodName, m_Time = Time.s_Time + time });
        }

        public void CancelInvoke()
        {
            Coroutine.s_Invokes.RemoveAll(i => ReferenceEquals(i.m_Owner, this));
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
