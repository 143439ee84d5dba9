// Plain stand-in for part of the Unity engine, written for this project: Time, Screen, Input (touches
// and gyro fed by UnityHost), Application and Debug (printed through UnityHost.Trace).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static float s_DeltaTime;
        internal static int s_FrameCount;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static int frameCount { get { return s_FrameCount; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 unless the host sets them; Unity reports the actual screen or
        /// window size.
        /// </summary>
        internal static int s_Width = 1280;
        internal static int s_Height = 720;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    /// <summary>Settable so the host can build touches; positions in pixels, origin bottom-left.</summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public sealed class Gyroscope
    {
        internal Quaternion m_Attitude = Quaternion.identity;

        public Quaternion attitude { get { return m_Attitude; } }
    }

    public static class Input
    {
        internal static Touch[] s_Touches = new Touch[0];
        internal static Gyroscope s_Gyro = new Gyroscope();

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Gyroscope gyro { get { return s_Gyro; } }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }
    }

    public enum RuntimePlatform
    {
        Android
    }

    /// <summary>The host may point the paths anywhere; UnityHost.Reset puts them back.</summary>
    public static class Application
    {
        /// <summary>
        /// Settable here, and Android after Reset; Unity's platform is read-only and names the
        /// platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get; set; }
        public static string streamingAssetsPath { get; set; }
        public static string persistentDataPath { get; set; }

        internal static void Reset()
        {
            platform = RuntimePlatform.Android;
            streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        }

        static Application()
        {
            Reset();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            UnityHost.Trace("log: " + message);
        }

        public static void LogError(object message)
        {
            UnityHost.Trace("error: " + message);
        }
    }
}
