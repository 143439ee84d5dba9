// Plain stand-in for the Unity engine's EventSystem (UnityEngine.EventSystems), written for this
// project: no UI raycasting; whether the pointer is over UI is set by the host (UnityHost.PointerOverUI).
using System;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        internal static EventSystem s_Current;

        /// <summary>The last enabled one; made on an object of its own when there is none.</summary>
        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        void OnEnable()
        {
            s_Current = this;
        }

        public bool IsPointerOverGameObject()
        {
            return UnityHost.PointerOverUI;
        }
    }
}
