// Plain stand-in for the Vuforia AR SDK's VuforiaBehaviour, CameraDevice and VuforiaRenderer,
// written for this project: no camera is opened; the camera's direction and focus mode are only
// kept and traced, and pause callbacks get the application's pause and resume from the host.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public class VuforiaBehaviour : MonoBehaviour
    {
        private static VuforiaBehaviour s_Instance;
        private List<Action<bool>> m_PauseCallbacks = new List<Action<bool>>();

        /// <summary>The one in the scene.</summary>
        public static VuforiaBehaviour Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType<VuforiaBehaviour>();
                }
                return s_Instance;
            }
        }

        void Awake()
        {
            s_Instance = this;
            UnityHost.ApplicationPaused -= OnApplicationPaused;
            UnityHost.ApplicationPaused += OnApplicationPaused;
        }

        void OnEnable()
        {
            UnityHost.Trace("AR camera on");
        }

        public void RegisterOnPauseCallback(Action<bool> callback)
        {
            m_PauseCallbacks.Add(callback);
        }

        private static void OnApplicationPaused(bool paused)
        {
            if (s_Instance != null)
            {
                foreach (Action<bool> callback in s_Instance.m_PauseCallbacks.ToArray())
                {
                    callback(paused);
                }
            }
        }

        internal static void ResetStatic()
        {
            s_Instance = null;
        }
    }

    public class CameraDevice
    {
        public enum CameraDirection { CAMERA_DEFAULT, CAMERA_BACK, CAMERA_FRONT }

        public enum FocusMode
        {
            FOCUS_MODE_NORMAL,
            FOCUS_MODE_TRIGGERAUTO,
            FOCUS_MODE_CONTINUOUSAUTO
        }

        private static CameraDevice s_Instance;

        public static CameraDevice Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new CameraDevice();
                }
                return s_Instance;
            }
        }

        public CameraDirection CurrentDirection { get; private set; }
        public FocusMode CurrentFocusMode { get; private set; }
        public bool IsStarted { get; private set; }

        /// <summary>Traced as "camera init BACK" / "camera init FRONT".</summary>
        public bool Init(CameraDirection direction)
        {
            CurrentDirection = direction;
            UnityHost.Trace("camera init " + direction.ToString().Replace("CAMERA_", ""));
            return true;
        }

        public bool Deinit()
        {
            IsStarted = false;
            return true;
        }

        public bool Start()
        {
            IsStarted = true;
            return true;
        }

        public bool Stop()
        {
            IsStarted = false;
            return true;
        }

        /// <summary>
        /// Always stores the mode and returns true in this stub, whereas Vuforia's
        /// CameraDevice.SetFocusMode returns false and keeps the old mode when the device does not
        /// support the requested one, so callers here never see that failure.
        /// </summary>
        public bool SetFocusMode(FocusMode mode)
        {
            CurrentFocusMode = mode;
            UnityHost.Trace("camera focus " + mode);
            return true;
        }

        internal static void ResetStatic()
        {
            s_Instance = null;
        }
    }

    public class VuforiaRenderer
    {
        public enum RendererAPI { GL_30, METAL }

        private static VuforiaRenderer s_Instance = new VuforiaRenderer();

        public static VuforiaRenderer Instance { get { return s_Instance; } }

        /// <summary>Always GL_30 here.</summary>
        public RendererAPI GetRendererAPI()
        {
            return RendererAPI.GL_30;
        }
    }
}
