// Plain stand-in for the Unity engine's physics queries, written for this project: Ray, RaycastHit,
// Collider / BoxCollider (a box in its object's local space) and Physics.Raycast. No simulation.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

        public Vector3 GetPoint(float distance)
        {
            return m_Origin + m_Direction * distance;
        }
    }

    public struct RaycastHit
    {
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>The box in local space; a plain Collider has none.</summary>
        internal virtual bool GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.zero;
            return false;
        }

        /// <summary>
        /// The ray is taken into the object's local space (position, rotation, scale of every
        /// level), where the box is tested; the local line keeps the world distance as parameter.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 center;
            Vector3 size;
            if (!m_Enabled || !gameObject.activeInHierarchy || !GetLocalBox(out center, out size))
            {
                return false;
            }
            Vector3 o;
            Vector3 e;
            if (!ToLocal(transform, ray.origin, out o) || !ToLocal(transform, ray.origin + ray.direction, out e))
            {
                return false;
            }
            float[] oa = { o.x, o.y, o.z };
            float[] da = { e.x - o.x, e.y - o.y, e.z - o.z };
            float[] ca = { center.x, center.y, center.z };
            float[] sa = { size.x, size.y, size.z };
            // Starting tMin at 0 lets a ray whose origin lies inside the box hit at distance 0,
            // while Unity's raycasts do not detect a collider that the ray starts inside.
            float tMin = 0.0f;
            float tMax = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float lo = ca[i] - sa[i] * 0.5f;
                float hi = ca[i] + sa[i] * 0.5f;
                if (Math.Abs(da[i]) < 1e-9f)
                {
                    if (oa[i] < lo || oa[i] > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - oa[i]) / da[i];
                float t2 = (hi - oa[i]) / da[i];
                if (t1 > t2)
                {
                    float t = t1;
                    t1 = t2;
                    t2 = t;
                }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            hitInfo.distance = tMin;
            hitInfo.point = ray.GetPoint(tMin);
            hitInfo.collider = this;
            return true;
        }

        private static bool ToLocal(Transform t, Vector3 p, out Vector3 local)
        {
            local = p;
            if (t.parent != null && !ToLocal(t.parent, p, out local))
            {
                return false;
            }
            Vector3 s = t.localScale;
            if (s.x == 0.0f || s.y == 0.0f || s.z == 0.0f)
            {
                return false;
            }
            Vector3 r = Quaternion.Inverse(t.localRotation) * (local - t.localPosition);
            local = new Vector3(r.x / s.x, r.y / s.y, r.z / s.z);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override bool GetLocalBox(out Vector3 c, out Vector3 s)
        {
            c = m_Center;
            s = m_Size;
            return true;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity);
        }

        /// <summary>The nearest hit over the enabled colliders of active scene objects.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            // Every collider found is tested, whatever its layer, while Unity's Physics.Raycast
            // without a layer mask leaves out the Ignore Raycast layer.
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit hit;
                if (c.Raycast(ray, out hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }
    }
}
