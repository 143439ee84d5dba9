using UnityEngine;

/// <summary>
/// A waypoint for PathNodeManager's A* search. m_ConnectNodes are the waypoints reachable from
/// this one; m_H is the straight distance to the current destination.
/// </summary>
public class PathNodeClass : MonoBehaviour
{
    public int m_ID;
    public PathNodeClass[] m_ConnectNodes;
    [HideInInspector]
    public float m_H;

    public int ConnectNodeCount
    {
        get { return m_ConnectNodes.Length; }
    }

    public PathNodeClass GetConnectNode(int index)
    {
        return m_ConnectNodes[index];
    }

    public void ComputeH(PathNodeClass dest)
    {
        m_H = GetDeltaG(dest);
    }

    /// <summary>
    /// The straight distance between the two waypoints.
    /// </summary>
    public float GetDeltaG(PathNodeClass other)
    {
        return Vector3.Distance(transform.position, other.transform.position);
    }
}
