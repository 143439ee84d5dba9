/*
 * Moves m_MovingMark along routes chosen by clicking waypoints. OnClickNode is a three-state
 * machine in m_Stat. The first click records a start, and the second has PathNodeManager compute a
 * route over several frames, after which Walk moves the marker. Later clicks reroute from the next
 * waypoint through ModifyRoute while the marker keeps moving. Walk and ModifyRoute share
 * m_WayPoints, m_WalkingIndex and the segment distances, and signal each other through
 * m_bWaitingNextStop and m_bRecalculateWayPoint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 路径规划
/// </summary>
public class RouteManager : MonoBehaviour
{
    HuoJianInteract m_HuoJianInteract;

    private PathNodeManager m_NodeManager;
    public GameObject m_MovingMark;
    public Transform m_Parent;
    public float rotateSpeed;

    private int m_Stat = 0;
    private List<int> m_WayPoints = new List<int>();
    private int[] m_ClickID = new int[3];
    private int m_WalkingIndex = -1;
    private float m_PathDist;
    /// <summary>
    /// Distance still to travel on the current segment, from the marker to the waypoint at
    /// m_WalkingIndex + 1.
    /// </summary>
    private float m_PathRemind;
    private bool m_bInCaculation = false;
    private bool m_bWaitingNextStop = false;
    private bool m_bRecalculateWayPoint = false;

    void Start()
    {
        m_NodeManager = GetComponent<PathNodeManager>();
        m_HuoJianInteract = m_Parent.GetComponent<HuoJianInteract>();
    }

    public void StopWalk()
    {
        m_Stat = 0;
        m_bInCaculation = false;
        m_bWaitingNextStop = false;
        // Also stops any route calculation in progress, since GenRouteCoroutine is started on this
        // component.
        StopAllCoroutines();
    }

    IEnumerator Walk(float spd)
    {
        int[] WalkID = new int[2];
        float delta = 0;
        // m_WayPoints needs at least two entries; CalculateRoute starts a walk only for routes
        // longer than one.
        m_WalkingIndex = 0;
        WalkID[0] = m_WayPoints[m_WalkingIndex];
        WalkID[1] = m_WayPoints[m_WalkingIndex + 1];
        Vector3 CurrentPos = m_NodeManager.GetNodePos(WalkID[0]);
        Vector3 NextPos = m_NodeManager.GetNodePos(WalkID[1]);
        m_PathDist = Vector3.Distance(CurrentPos, NextPos);
        m_PathRemind = m_PathDist;
        float ratio = m_PathRemind / m_PathDist;
        while (true)
        {
            delta = Time.deltaTime * spd;

            // While ModifyRoute is still computing, the marker halts just short of the next
            // waypoint instead of passing it, because the new route branches from that waypoint.
            if (m_bWaitingNextStop && m_PathRemind < delta)
            {
                yield return null;
                continue;
            }

            while (m_PathRemind < delta)
            {
                // Leftover movement carries into the next segment: at speed 25 and 0.02 s per
                // frame, delta is 0.5, so with 0.2 remaining the marker ends 0.3 into the next
                // segment.
                delta -= m_PathRemind;
                // On the last segment the marker snaps to the final waypoint, the state returns to
                // idle and the parent HuoJianInteract is told to stay in the sky.
                if (m_WalkingIndex >= m_WayPoints.Count - 2)
                {
                    m_MovingMark.transform.position = NextPos;

                    m_Stat = 0;
                    m_HuoJianInteract.StayInSky();
                    yield break;
                }
                m_WalkingIndex++;
                WalkID[0] = m_WayPoints[m_WalkingIndex];
                WalkID[1] = m_WayPoints[m_WalkingIndex + 1];
                CurrentPos = m_NodeManager.GetNodePos(WalkID[0]);
                NextPos = m_NodeManager.GetNodePos(WalkID[1]);
                m_bRecalculateWayPoint = false;
                m_PathDist = Vector3.Distance(NextPos, CurrentPos);
                m_PathRemind = m_PathDist;
            }

            m_PathRemind -= delta;
            ratio = m_PathRemind / m_PathDist;

            if (m_bRecalculateWayPoint)
            {
                m_bRecalculateWayPoint = false;
                WalkID[0] = m_WayPoints[m_WalkingIndex];
                WalkID[1] = m_WayPoints[m_WalkingIndex + 1];
                CurrentPos = m_NodeManager.GetNodePos(WalkID[0]);
                NextPos = m_NodeManager.GetNodePos(WalkID[1]);
            }

            // ratio runs from 1 at the segment start to 0 at its end, so lerping from NextPos to
            // CurrentPos moves the marker forward.
            m_MovingMark.transform.position = Vector3.Lerp(NextPos, CurrentPos, ratio);
            m_MovingMark.transform.rotation = Quaternion.Lerp(m_MovingMark.transform.rotation,
                                                                         Quaternion.LookRotation(NextPos- m_MovingMark.transform.position),
                                                                         rotateSpeed * Time.deltaTime);


            yield return null;
        }
    }

    public void OnClickNode(int id)
    {
        if (m_Stat == 0)
        {
            m_Stat = 1;
            m_ClickID[0] = id;
        }
        else if (m_Stat == 1)
        {
            // Clicks on the start node, or clicks made while a route is being computed, are
            // ignored.
            if (id == m_ClickID[0] || m_bInCaculation)
                return;
            m_ClickID[1] = id;
            StartCoroutine(CalculateRoute());
        }
        else if (m_Stat == 2)
        {
            if (id == m_ClickID[1] || m_bInCaculation)
                return;
            m_ClickID[2] = id;
            StartCoroutine(ModifyRoute());
        }
    }

    IEnumerator CalculateRoute()
    {
        List<int> resultlist = new List<int>();
        m_bInCaculation = true;
        yield return StartCoroutine(m_NodeManager.GenRouteCoroutine(m_ClickID[0], m_ClickID[1], resultlist, 50));

        // An empty result means no path was found; the state returns to 0 so the next click picks
        // a new start.
        if (resultlist.Count <= 1)
        {
            m_Stat = 0;
            m_bInCaculation = false;
            yield break;
        }
        m_Stat = 2;
        CreateNewRoute(resultlist);
        m_bInCaculation = false;
    }

    void CreateNewRoute(List<int> route)
    {
        m_WayPoints.Clear();
        for (int i = 0; i < route.Count; i++)
        {
            m_WayPoints.Add(route[i]);
        }

        Vector3[] pos = new Vector3[m_WayPoints.Count];
        for (int i = 0; i < m_WayPoints.Count; i++)
        {
            pos[i] = m_NodeManager.GetNodePos(m_WayPoints[i]);
        }

        StartCoroutine(Walk(25));
    }

    IEnumerator ModifyRoute()
    {
        List<int> resultlist = new List<int>();
        m_bInCaculation = true;
        m_bWaitingNextStop = true;
        // Rerouting starts from the waypoint the marker is heading to, so the current segment is
        // finished before the new path begins.
        yield return StartCoroutine(m_NodeManager.GenRouteCoroutine(m_WayPoints[m_WalkingIndex + 1], m_ClickID[2], resultlist, 50));
        if (resultlist.Count < 1)
        {
            m_bWaitingNextStop = false;
            m_bInCaculation = false;
            yield break;
        }

        // Keeps the waypoints up to the one being approached and drops the rest of the old route.
        for (int i = m_WayPoints.Count - 1; i > m_WalkingIndex + 1; i--)
        {
            m_WayPoints.RemoveAt(i);
        }

        // A one-element result means the new target is that next waypoint, so the shortened route
        // already ends there.
        if (resultlist.Count == 1)
        {
            m_ClickID[1] = m_ClickID[2];
            m_bWaitingNextStop = false;
            m_bInCaculation = false;
            yield break;
        }

        for (int i = 1; i < resultlist.Count; i++)
        {
            m_WayPoints.Add(resultlist[i]);
        }

        Vector3[] pos;
        if (resultlist[1] == m_WayPoints[m_WalkingIndex])
        {
            m_WalkingIndex++;
            // The new path turns back through the current segment's start, so the segment is
            // flipped: the index advances, and the remaining distance becomes what was already
            // covered. With a segment of 10 and 3 left, 7 remains on the way back.
            m_PathRemind = m_PathDist - m_PathRemind;
            m_bRecalculateWayPoint = true;
            pos = new Vector3[m_WayPoints.Count - 2];
            int index = 0;
            for (int i = 0; i < m_WayPoints.Count; i++)
            {
                if (i == m_WalkingIndex || i == m_WalkingIndex + 1)
                {
                    continue;
                }
                pos[index] = m_NodeManager.GetNodePos(m_WayPoints[i]);
                index++;
            }
        }
        else
        {
            pos = new Vector3[m_WayPoints.Count];
            int index = 0;
            for (int i = 0; i < m_WayPoints.Count; i++)
            {
                pos[index] = m_NodeManager.GetNodePos(m_WayPoints[i]);
                index++;
            }
        }
        m_ClickID[1] = m_ClickID[2];
        m_bWaitingNextStop = false;
        m_bInCaculation = false;
    }
}
