// Plain stand-in for the Unity engine's animation, written for this project: legacy Animation with
// clips that only have a name, a length and a wrap mode; Animator driven by a plain controller
// description the host builds (states, trigger and int transitions, events sent by name);
// AnimationCurve with linear keys. Nothing is posed: only the clip times run with the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        /// <summary>
        /// Unity's AnimationClip has no such constructor and its length is read-only. Here a clip
        /// is only a name, a length and a wrap mode.
        /// </summary>
        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        internal bool m_Playing;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
            speed = 1.0f;
            wrapMode = clip.wrapMode;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float time { get; set; }
        public float speed { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }
        public bool enabled { get { return m_Playing; } set { m_Playing = value; } }

        public float normalizedTime
        {
            get { return length > 0.0f ? time / length : 0.0f; }
            set { time = value * length; }
        }
    }

    /// <summary>Legacy Animation: one clip plays at a time; CrossFade switches at once.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] private List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] private List<string> m_ClipNames = new List<string>();
        private List<AnimationState> m_States;

        private List<AnimationState> States
        {
            get
            {
                if (m_States == null)
                {
                    m_States = new List<AnimationState>();
                    for (int i = 0; i < m_Clips.Count; i++)
                    {
                        m_States.Add(new AnimationState(m_Clips[i], m_ClipNames[i]));
                    }
                }
                return m_States;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_Clips.Add(clip);
            m_ClipNames.Add(newName);
            States.Add(new AnimationState(clip, newName));
        }

        public AnimationState this[string name]
        {
            get { return States.Find(s => s.name == name); }
        }

        public IEnumerator GetEnumerator()
        {
            return States.GetEnumerator();
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.m_Playing;
        }

        /// <summary>Stops the others; a clip already playing goes on from its time.</summary>
        public bool Play(string name)
        {
            AnimationState state = this[name];
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState s in States)
            {
                if (s != state && s.m_Playing)
                {
                    StopState(s);
                }
            }
            state.m_Playing = true;
            return true;
        }

        public void CrossFade(string name)
        {
            Play(name);
        }

        /// <summary>
        /// fadeLength is ignored and the switch happens at once, unlike Unity, which blends the
        /// clips over fadeLength seconds.
        /// </summary>
        public void CrossFade(string name, float fadeLength)
        {
            Play(name);
        }

        private static void StopState(AnimationState s)
        {
            s.m_Playing = false;
            s.time = 0.0f;
        }

        internal override void OnEngineFrame()
        {
            foreach (AnimationState s in States)
            {
                if (!s.m_Playing)
                {
                    continue;
                }
                s.time += Time.deltaTime * s.speed;
                if (s.time >= s.length)
                {
                    // PingPong wraps forward just like Loop here, while Unity plays the clip
                    // backward on every second pass.
                    if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong)
                    {
                        s.time = s.length > 0.0f ? s.time % s.length : 0.0f;
                    }
                    else if (s.wrapMode == WrapMode.ClampForever)
                    {
                        s.time = s.length;
                    }
                    else
                    {
                        StopState(s);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plain controller description made by the host: states with a length (the first added is the
    /// default), transitions and events.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal class State
        {
            public string Name;
            public float Length;
            public bool Loop;
            public List<KeyValuePair<float, string>> Events = new List<KeyValuePair<float, string>>();
        }

        internal class Transition
        {
            public string From;
            public string To;
            public string Trigger;
            public string IntParam;
            public int IntValue;
        }

        internal List<State> m_States = new List<State>();
        internal List<Transition> m_Transitions = new List<Transition>();

        public void AddState(string name, float length, bool loop = false)
        {
            m_States.Add(new State { Name = name, Length = length, Loop = loop });
        }

        public void AddTriggerTransition(string from, string to, string triggerName)
        {
            m_Transitions.Add(new Transition { From = from, To = to, Trigger = triggerName });
        }

        /// <summary>Taken when the int parameter equals value; from null means from any state.</summary>
        public void AddIntTransition(string from, string to, string paramName, int value)
        {
            m_Transitions.Add(new Transition { From = from, To = to, IntParam = paramName, IntValue = value });
        }

        /// <summary>methodName is called on the Animator's behaviours when the state's time crosses time.</summary>
        public void AddEvent(string state, float time, string methodName)
        {
            FindState(state).Events.Add(new KeyValuePair<float, string>(time, methodName));
        }

        internal State FindState(string name)
        {
            return m_States.Find(s => s.Name == name);
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;

        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }

        public bool IsName(string name)
        {
            return m_Name == name;
        }
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        private RuntimeAnimatorController.State m_State;
        private float m_Time;
        private Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        private HashSet<string> m_Triggers = new HashSet<string>();

        public float speed { get; set; } = 1.0f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                m_State = null;
            }
        }

        private RuntimeAnimatorController.State Current
        {
            get
            {
                if (m_State == null && m_Controller != null && m_Controller.m_States.Count > 0)
                {
                    Enter(m_Controller.m_States[0]);
                }
                return m_State;
            }
        }

        public void SetTrigger(string name)
        {
            m_Triggers.Add(name);
        }

        public void SetInteger(string name, int value)
        {
            m_Ints[name] = value;
        }

        public int GetInteger(string name)
        {
            int v;
            m_Ints.TryGetValue(name, out v);
            return v;
        }

        public void Play(string stateName)
        {
            RuntimeAnimatorController.State s = m_Controller != null ? m_Controller.FindState(stateName) : null;
            if (s != null)
            {
                Enter(s);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            RuntimeAnimatorController.State s = Current;
            if (s != null)
            {
                info.m_Name = s.Name;
                info.length = s.Length;
                info.normalizedTime = s.Length > 0.0f ? m_Time / s.Length : 0.0f;
            }
            return info;
        }

        /// <summary>As keepAnimatorStateOnDisable false: disabled or deactivated, it goes back to its default
        /// state with its parameters and triggers cleared.</summary>
        void OnDisable()
        {
            m_Ints.Clear();
            m_Triggers.Clear();
            if (m_State != null && m_State != m_Controller.m_States[0])
            {
                Enter(m_Controller.m_States[0]);
            }
            m_Time = 0.0f;
        }

        private void Enter(RuntimeAnimatorController.State s)
        {
            m_State = s;
            m_Time = 0.0f;
            UnityHost.Trace("anim " + name + " -> " + s.Name);
        }

        internal override void OnEngineFrame()
        {
            RuntimeAnimatorController.State s = Current;
            if (s == null)
            {
                return;
            }
            float prev = m_Time;
            m_Time += Time.deltaTime * speed;
            SendEvents(s, prev, m_Time);
            if (m_State != s)
            {
                return;
            }
            foreach (RuntimeAnimatorController.Transition t in m_Controller.m_Transitions)
            {
                if (t.From != null && t.From != s.Name || t.To == s.Name)
                {
                    continue;
                }
                bool take;
                if (t.Trigger != null)
                {
                    take = m_Triggers.Remove(t.Trigger);
                }
                else if (t.IntParam != null)
                {
                    take = GetInteger(t.IntParam) == t.IntValue;
                }
                else
                {
                    take = m_Time >= s.Length;
                }
                if (take)
                {
                    Enter(m_Controller.FindState(t.To));
                    return;
                }
            }
        }

        /// <summary>Events with prev &lt;= time &lt; cur, on the looped time for looping states.</summary>
        private void SendEvents(RuntimeAnimatorController.State s, float prev, float cur)
        {
            foreach (KeyValuePair<float, string> e in s.Events)
            {
                bool hit;
                if (s.Loop && s.Length > 0.0f)
                {
                    float loops = (float)Math.Floor(prev / s.Length);
                    float t = loops * s.Length + e.Key;
                    hit = (t >= prev && t < cur) || (t + s.Length >= prev && t + s.Length < cur);
                }
                else
                {
                    hit = e.Key >= prev && e.Key < cur;
                }
                if (hit)
                {
                    SendToBehaviours(e.Value);
                    if (m_State != s)
                    {
                        return;
                    }
                }
            }
        }

        private void SendToBehaviours(string methodName)
        {
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = mb.GetType().GetMethod(methodName,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(mb, null);
                }
            }
        }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }

        public float time { get; set; }
        public float value { get; set; }
    }

    public class AnimationCurve
    {
        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys { get; set; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>Linear between keys, clamped at the ends.</summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
            {
                return 0.0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time < keys[i].time)
                {
                    Keyframe a = keys[i - 1];
                    Keyframe b = keys[i];
                    // Keys are joined by straight lines here. Unity interpolates with each key's
                    // tangents, and Keyframe(time, value) has zero tangents, which gives an eased
                    // curve. Only curves made by Linear match Unity.
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
