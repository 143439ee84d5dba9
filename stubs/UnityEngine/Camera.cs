// Plain stand-in for the Unity engine's Camera, written for this project: perspective and
// orthographic projection used only to turn screen points into rays (nothing is rendered).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60.0f;
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5.0f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_Depth;

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }

        /// <summary>Width over height of the screen.</summary>
        public float aspect
        {
            get { return (float)Screen.width / (float)Screen.height; }
        }

        /// <summary>
        /// Screen origin is bottom-left; the camera looks along its transform's +z. The ray starts on
        /// the near plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = position.x / Screen.width * 2.0f - 1.0f;
            float y = position.y / Screen.height * 2.0f - 1.0f;
            Vector3 localOrigin;
            Vector3 localDir;
            if (m_Orthographic)
            {
                localOrigin = new Vector3(x * m_OrthographicSize * aspect, y * m_OrthographicSize, m_NearClipPlane);
                localDir = new Vector3(0.0f, 0.0f, 1.0f);
            }
            else
            {
                float tanHalf = (float)Math.Tan(m_FieldOfView * 0.5f * Math.PI / 180.0);
                localDir = new Vector3(x * tanHalf * aspect, y * tanHalf, 1.0f);
                localOrigin = localDir * m_NearClipPlane;
            }
            Quaternion rot = transform.rotation;
            return new Ray(transform.position + rot * localOrigin, rot * localDir);
        }
    }
}
