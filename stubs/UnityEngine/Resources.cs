// Plain stand-in for the Unity engine's Resources and asynchronous operations, written for this
// project: assets are the objects the host registers by path (UnityHost.RegisterResource); an
// unload of unused assets is only traced.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Done from the frame after it was made; a coroutine yielding it waits for isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private int m_DoneFrame;

        internal AsyncOperation()
        {
            m_DoneFrame = Time.frameCount + 1;
        }

        public bool isDone { get { return Time.frameCount >= m_DoneFrame; } }
    }

    public class ResourceRequest : AsyncOperation
    {
        private Object m_Asset;

        internal ResourceRequest(Object asset)
        {
            m_Asset = asset;
        }

        public Object asset { get { return m_Asset; } }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            s_Assets.TryGetValue(path, out asset);
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return new ResourceRequest(Load(path));
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            UnityHost.Trace("unused assets unloaded");
            return new AsyncOperation();
        }
    }
}
