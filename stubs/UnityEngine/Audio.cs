// Plain stand-in for the Unity engine's audio, written for this project: clips have a name and a
// length only; an AudioSource "plays" by counting time and ends by itself; all is traced.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>
        /// Unity's AudioClip has no public constructor, and clips there come from AudioClip.Create
        /// or imported assets; this stub lets any name and length be given directly.
        /// </summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_PlayOnAwake = true;
        private bool m_Playing;
        private float m_Time;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isPlaying { get { return m_Playing; } }
        public float time { get { return m_Time; } }

        /// <summary>Starts the clip from its beginning.</summary>
        public void Play()
        {
            if (m_Clip == null)
            {
                return;
            }
            m_Playing = true;
            m_Time = 0.0f;
            UnityHost.Trace("audio play " + name + ": " + m_Clip.name);
        }

        public void Stop()
        {
            if (m_Playing)
            {
                m_Playing = false;
                m_Time = 0.0f;
                UnityHost.Trace("audio stop " + name + ": " + m_Clip.name);
            }
        }

        void OnEnable()
        {
            if (m_PlayOnAwake)
            {
                Play();
            }
        }

        void OnDisable()
        {
            Stop();
        }

        internal override void OnEngineFrame()
        {
            if (!m_Playing)
            {
                return;
            }
            m_Time += Time.deltaTime;
            if (m_Time >= m_Clip.length)
            {
                Stop();
            }
        }
    }

    public class AudioListener : Behaviour
    {
        private static float s_Volume = 1.0f;

        public static float volume
        {
            get { return s_Volume; }
            set
            {
                if (value != s_Volume)
                {
                    s_Volume = value;
                    UnityHost.Trace("audio volume " + value);
                }
            }
        }

        internal static void ResetVolume()
        {
            s_Volume = 1.0f;
        }
    }
}
