// Plain stand-in for the Unity engine's player (peripheral part), written for this project: the
// host registers Resources assets, reads scene load requests, sets whether the pointer is over UI,
// and Reset clears the peripheral parts' static state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class UnityHost
    {
        /// <summary>Build indexes passed to SceneManager.LoadScene, in order.</summary>
        public static List<int> SceneRequests = new List<int>();

        /// <summary>What EventSystem.IsPointerOverGameObject answers.</summary>
        public static bool PointerOverUI;

        /// <summary>Resources.Load(path) gives asset; a GameObject asset is kept as a prefab.</summary>
        public static void RegisterResource(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null)
            {
                KeepAsPrefab(go);
            }
            Resources.s_Assets[path] = asset;
        }

        static partial void ResetPeripheral()
        {
            Resources.s_Assets.Clear();
            SceneRequests.Clear();
            PointerOverUI = false;
            Shader.ResetGlobals();
            PlayerPrefs.ResetCache();
            AudioListener.ResetVolume();
            UnityEngine.EventSystems.EventSystem.s_Current = null;
            Vuforia.VuforiaBehaviour.ResetStatic();
            Vuforia.TrackerManager.ResetStatic();
            Vuforia.CameraDevice.ResetStatic();
        }
    }
}
