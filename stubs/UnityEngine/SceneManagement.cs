// Plain stand-in for the Unity engine's SceneManager, written for this project: a scene load is
// only recorded in UnityHost.SceneRequests and traced; no scene is loaded.
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            UnityHost.SceneRequests.Add(sceneBuildIndex);
            UnityHost.Trace("scene load requested: " + sceneBuildIndex);
        }
    }
}
