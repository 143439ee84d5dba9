// Plain stand-in for the Unity engine's player loop, written for this project: the host (the example
// program or the tests) runs the frames, feeds the touches, screen and gyro, and reads the trace.
// Lifecycle methods (Awake, OnEnable, Start, Update...) are found by name and may be private.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class UnityHost
    {
        /// <summary>Gets what a person would see or hear, one plain line at a time.</summary>
        public static Action<string> TraceHandler;

        internal static event Action<bool> ApplicationPaused;

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<int, GameObject> s_MouseDown = new Dictionary<int, GameObject>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static bool s_Loading;
        private static double s_FixedTime;

        internal static void Trace(string line)
        {
            if (TraceHandler != null)
            {
                TraceHandler(line);
            }
        }

        static partial void ResetPeripheral();

        /// <summary>Unloads the scene (OnDisable / OnDestroy as a scene unload would) and clears all engine state.</summary>
        public static void Reset()
        {
            s_Loading = false;
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.transform.parent is null)
                {
                    DestroyNow(go);
                }
            }
            s_Objects.Clear();
            s_PendingDestroy.Clear();
            s_MouseDown.Clear();
            Coroutine.s_All.Clear();
            Coroutine.s_Invokes.Clear();
            ApplicationPaused = null;
            s_FixedTime = 0;
            Time.s_Time = 0;
            Time.s_DeltaTime = 0;
            Time.s_FrameCount = 0;
            Screen.s_Width = 1280;
            Screen.s_Height = 720;
            Input.s_Touches = new Touch[0];
            Input.s_Gyro = new Gyroscope();
            // Seed 1 gives the same Random sequence after every reset, while Unity seeds its
            // generator with a different value each run.
            Random.s_Rng = new System.Random(1);
            Application.Reset();
            ResetPeripheral();
        }

        /// <summary>While true, AddComponent and SetActive make no lifecycle calls (and SetActive is not
        /// traced); setting it false wakes every active scene object, as a scene load would.</summary>
        public static bool Loading
        {
            get { return s_Loading; }
            set
            {
                s_Loading = value;
                if (!value)
                {
                    foreach (Behaviour b in LiveBehaviours())
                    {
                        Wake(b);
                    }
                }
            }
        }

        /// <summary>The hierarchy gets no lifecycle calls and is not found by Find / FindObjectOfType;
        /// its Instantiate copies are scene objects. Keep it before adding components, or build it while Loading.</summary>
        public static void KeepAsPrefab(GameObject go)
        {
            go.m_IsPrefab = true;
        }

        /// <summary>Any object by name, inactive ones too (scene objects before prefab parts).</summary>
        public static GameObject FindAny(string name)
        {
            GameObject prefabPart = null;
            foreach (GameObject go in s_Objects)
            {
                if (go.name == name)
                {
                    if (!go.InPrefab)
                    {
                        return go;
                    }
                    prefabPart = prefabPart ?? go;
                }
            }
            return prefabPart;
        }

        public static void SetScreen(int width, int height)
        {
            Screen.s_Width = width;
            Screen.s_Height = height;
        }

        /// <summary>This frame's touches. After each frame Began and Moved turn Stationary (no delta)
        /// and Ended and Canceled are gone, so a finger stays down until the host lifts it.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            Input.s_Touches = touches;
        }

        public static void SetGyro(Quaternion attitude)
        {
            Input.s_Gyro.m_Attitude = attitude;
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.m_Awoken)
                {
                    Call(b, "OnApplicationPause", paused);
                }
            }
            if (ApplicationPaused != null)
            {
                ApplicationPaused(paused);
            }
        }

        /// <summary>One frame: Start, FixedUpdate (0.02 s steps), OnMouseDown / OnMouseUp, the engine parts,
        /// Update, coroutines and Invokes, LateUpdate, then the due Destroys.</summary>
        public static void Step(float dt)
        {
            Time.s_FrameCount++;
            Time.s_Time += dt;
            Time.s_DeltaTime = dt;
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.m_EnableCalled && !b.m_Started && b.m_GameObject.IsLive && !b.m_Destroyed)
                {
                    b.m_Started = true;
                    IEnumerator routine = Call(b, "Start") as IEnumerator;
                    if (routine != null && b is MonoBehaviour)
                    {
                        ((MonoBehaviour)b).StartCoroutine(routine);
                    }
                }
            }
            Time.s_DeltaTime = 0.02f;
            // Catch-up has no cap here, so Step(1.0f) runs 50 FixedUpdates in one frame; Unity
            // stops at its maximum allowed timestep, about a third of a second by default.
            while (s_FixedTime + 0.02 <= Time.s_Time + 1e-6)
            {
                s_FixedTime += 0.02;
                CallAll("FixedUpdate");
            }
            Time.s_DeltaTime = dt;
            SendMouseEvents();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.IsLive)
                {
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        if (!c.m_Destroyed && go.IsLive && (!(c is Behaviour) || ((Behaviour)c).m_Enabled))
                        {
                            c.OnEngineFrame();
                        }
                    }
                }
            }
            CallAll("Update");
            Coroutine.RunFrame();
            CallAll("LateUpdate");
            foreach (KeyValuePair<Object, double> p in s_PendingDestroy.ToArray())
            {
                if (p.Value <= Time.s_Time + 1e-6)
                {
                    s_PendingDestroy.Remove(p);
                    DestroyNow(p.Key);
                }
            }
            List<Touch> left = new List<Touch>();
            foreach (Touch t in Input.s_Touches)
            {
                if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                {
                    left.Add(new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary });
                }
            }
            Input.s_Touches = left.ToArray();
        }

        /// <summary>A touch that begins over a collider seen by an enabled camera (the highest depth first)
        /// sends OnMouseDown to that object's behaviours; its end, or the finger vanishing, OnMouseUp.</summary>
        private static void SendMouseEvents()
        {
            // Only OnMouseDown and OnMouseUp are sent; Unity also sends OnMouseDrag, OnMouseEnter,
            // OnMouseOver, OnMouseExit and OnMouseUpAsButton to such objects.
            List<int> present = new List<int>();
            foreach (Touch t in Input.s_Touches)
            {
                present.Add(t.fingerId);
                GameObject down;
                if (t.phase == TouchPhase.Began && !s_MouseDown.ContainsKey(t.fingerId))
                {
                    GameObject hit = MouseHit(t.position);
                    if (hit != null)
                    {
                        s_MouseDown[t.fingerId] = hit;
                        SendToBehaviours(hit, "OnMouseDown");
                    }
                }
                else if ((t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) && s_MouseDown.TryGetValue(t.fingerId, out down))
                {
                    s_MouseDown.Remove(t.fingerId);
                    SendToBehaviours(down, "OnMouseUp");
                }
            }
            foreach (int id in new List<int>(s_MouseDown.Keys))
            {
                if (!present.Contains(id))
                {
                    GameObject down = s_MouseDown[id];
                    s_MouseDown.Remove(id);
                    SendToBehaviours(down, "OnMouseUp");
                }
            }
        }

        private static GameObject MouseHit(Vector2 position)
        {
            List<Camera> cameras = new List<Camera>(Object.FindObjectsOfType<Camera>());
            cameras = cameras.FindAll(c => c.enabled);
            cameras.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (Camera cam in cameras)
            {
                RaycastHit hit;
                if (Physics.Raycast(cam.ScreenPointToRay(position), out hit))
                {
                    return hit.collider.gameObject;
                }
            }
            return null;
        }

        private static void SendToBehaviours(GameObject go, string method)
        {
            if (go == null)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour && !c.m_Destroyed)
                {
                    Call((Behaviour)c, method);
                }
            }
        }

        private static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.IsLive)
                {
                    foreach (Component c in go.m_Components)
                    {
                        if (c is Behaviour)
                        {
                            list.Add((Behaviour)c);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>Update and the like: started, enabled behaviours of active scene objects.</summary>
        private static void CallAll(string method)
        {
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.m_Started && b.m_Enabled && !b.m_Destroyed && b.m_GameObject.IsLive)
                {
                    Call(b, method);
                }
            }
        }

        /// <summary>Awake once, then OnEnable if enabled; the object must be live.</summary>
        internal static void Wake(Behaviour b)
        {
            if (!b.m_Awoken && !b.m_Destroyed && b.m_GameObject.IsLive)
            {
                b.m_Awoken = true;
                Call(b, "Awake");
            }
            if (b.m_Enabled && !b.m_EnableCalled && b.m_Awoken && !b.m_Destroyed && b.m_GameObject.IsLive)
            {
                b.m_EnableCalled = true;
                Call(b, "OnEnable");
            }
        }

        /// <summary>The object has just become live: wake its behaviours and its active children's.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour)
                {
                    Wake((Behaviour)c);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    Activate(child.m_GameObject);
                }
            }
        }

        /// <summary>The object is no longer live: OnDisable, and its behaviours lose their coroutines.</summary>
        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (!(b is null) && b.m_EnableCalled)
                {
                    b.m_EnableCalled = false;
                    Call(b, "OnDisable");
                }
                if (c is MonoBehaviour)
                {
                    ((MonoBehaviour)c).StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                Deactivate(child.m_GameObject);
            }
        }

        internal static void LiveChanged(GameObject go, bool wasLive)
        {
            if (!s_Loading && wasLive != go.IsLive)
            {
                if (wasLive)
                {
                    Deactivate(go);
                }
                else
                {
                    Activate(go);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (s_Loading || !b.m_Awoken || !b.m_GameObject.IsLive)
            {
                return;
            }
            if (b.m_Enabled)
            {
                Wake(b);
            }
            else if (b.m_EnableCalled)
            {
                b.m_EnableCalled = false;
                Call(b, "OnDisable");
            }
        }

        /// <summary>OnDisable, then OnDestroy for what was awoken; the object then equals null and
        /// leaves its parent.</summary>
        internal static void DestroyNow(Object obj)
        {
            // A Transform is refused silently here, while Unity logs an error that the GameObject
            // should be destroyed instead.
            if (obj is null || obj.m_Destroyed || obj is Transform)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (!(go is null))
            {
                if (go.IsLive && !s_Loading)
                {
                    Deactivate(go);
                }
                Kill(go);
                Transform parent = go.transform.m_Parent;
                if (!(parent is null))
                {
                    parent.m_Children.Remove(go.transform);
                }
            }
            else if (!(comp is null))
            {
                Behaviour b = comp as Behaviour;
                if (!(b is null))
                {
                    if (b.m_EnableCalled)
                    {
                        b.m_EnableCalled = false;
                        Call(b, "OnDisable");
                    }
                    if (b is MonoBehaviour)
                    {
                        ((MonoBehaviour)b).StopAllCoroutines();
                    }
                    if (b.m_Awoken)
                    {
                        Call(b, "OnDestroy");
                    }
                }
                comp.m_Destroyed = true;
                comp.m_GameObject.m_Components.Remove(comp);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void Kill(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour && ((Behaviour)c).m_Awoken)
                {
                    Call((Behaviour)c, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                Kill(child.m_GameObject);
            }
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour)
                {
                    Coroutine.Stop((MonoBehaviour)c, null);
                }
            }
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        /// <summary>Calls a method (public or not, of the type or a base) by name; an exception is reported
        /// as Unity's console would and the frame goes on.</summary>
        internal static object Call(Behaviour b, string method, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), method, args.Length);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException);
                return null;
            }
        }

        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            MethodInfo found;
            if (s_Methods.TryGetValue((type, name, argCount), out found))
            {
                return found;
            }
            for (Type k = type; found == null && k != typeof(Behaviour); k = k.BaseType)
            {
                foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
                    | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_Methods[(type, name, argCount)] = found;
            return found;
        }

        internal static void ReportException(Exception e)
        {
            string at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
            Trace("error: " + e.GetType().Name + ": " + e.Message + " " + at);
        }
    }
}
